/*
 * Implements IActivable as a plain flag plus inspector events fired on each Activate and
 * Deactivate. The manager switches these objects on whenever no contextual interaction is valid.
 */
using UnityEngine;
using UnityEngine.Events;

namespace NorviMex.Tools.BasicInteractions
{
    public class GenericNonContextualizedInteractor : MonoBehaviour, IActivable
    {
        [SerializeField] 
        protected UnityEvent OnActivated = null;
        [SerializeField] 
        protected UnityEvent OnDeactivated = null;

        protected bool _isActivated;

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
    }
}
