/*
 * Serves as the base for interactors that the manager switches by raycast context. Subclasses
 * decide IsValidContext, Activate and Deactivate set a flag and fire inspector events, and
 * Interact runs Interaction only while activated and once the cooldown has passed.
 */
using UnityEngine;
using UnityEngine.Events;

namespace NorviMex.Tools.BasicInteractions
{
    public abstract class ContextualizedInteractor : MonoBehaviour, IActivable
    {
        [SerializeField]
        protected float _cooldown = 2f;

        [SerializeField]
        protected UnityEvent OnInteraction = null;
        [SerializeField]
        protected UnityEvent OnActivated = null;
        [SerializeField] 
        protected UnityEvent OnDeactivated = null;

        protected bool _isActivated;
        /// <summary>
        /// Starts at negative infinity so that the first interaction always passes the cooldown
        /// check.
        /// </summary>
        protected float _lastInteractionTime = Mathf.NegativeInfinity;

        public abstract bool IsValidContext(RaycastHit hit);

        public virtual bool IsActivated()
        {
            return _isActivated;
        }

        public virtual void Activate()
        {
            _isActivated = true;
            OnActivated?.Invoke();
        }

        public virtual void Deactivate()
        {
            _isActivated = false;
            OnDeactivated?.Invoke();
        }

        public virtual void Interact()
        {
            if (CanInteract())
            {
                Interaction();
            }
        }

        protected virtual bool CanInteract()
        {
            // The comparison is strict: with a cooldown of 2 and a last interaction at 10,
            // Time.time must be above 12.
            return _isActivated && _lastInteractionTime < Time.time - _cooldown;
        }

        protected virtual void Interaction()
        {
            _lastInteractionTime = Time.time;
            OnInteraction?.Invoke();
        }
    }
}
