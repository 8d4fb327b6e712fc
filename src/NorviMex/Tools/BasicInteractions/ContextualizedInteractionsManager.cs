/*
 * Each physics step casts a ray from an origin transform, and the first contextualized interactor
 * in list order that accepts the hit becomes the single active one. While any interactor accepts
 * the hit, every non-contextualized activable is switched off. When none does, they are all
 * switched back on. Start deactivates the contextualized interactors and collects and activates
 * the IActivable components of the listed objects. Update forwards a key press to the current
 * interactor, so input acts on the state set by the latest FixedUpdate.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NorviMex.Tools.BasicInteractions
{
    public class ContextualizedInteractionsManager : MonoBehaviour
    {
        [SerializeField]
        protected KeyCode _keyCode = KeyCode.Mouse1;
        [SerializeField]
        protected float _maxDistanceToCheck = 20f;

        [SerializeField]
        protected List<ContextualizedInteractor> _contextualizedInteractors;
        [SerializeField]
        protected List<GameObject> _nonContextualizedInteractorObjects;

        [SerializeField]
        protected Transform _raycastOrigin;
        [SerializeField]
        protected LayerMask _layerMask;
        [SerializeField]
        protected QueryTriggerInteraction _queryTriggerInteraction;

        protected RaycastHit _hit;
        protected ContextualizedInteractor _currentContextualizedInteractor;
        
        /// <summary>
        /// Filled only in Start, from listed objects that carry an IActivable; objects without one
        /// are skipped silently.
        /// </summary>
        protected List<IActivable> _nonContextualizedActivableInteractors = new List<IActivable>();

        private void Start()
        {
            foreach (var interactor in _contextualizedInteractors)
            {
                interactor.Deactivate();
            }

            foreach (var interactorObj in _nonContextualizedInteractorObjects)
            {
                var activable = interactorObj.GetComponent<IActivable>();

                if(activable != null)
                {
                    _nonContextualizedActivableInteractors.Add(activable);
                    activable.Activate();
                }
            }
        }

        protected void FixedUpdate()
        {
            bool validContext = false;
            // The ray points along _raycastOrigin.forward, and _hit is overwritten on every step.
            bool hitDuringFrame = Physics.Raycast(_raycastOrigin.position, _raycastOrigin.forward, out _hit, _maxDistanceToCheck, _layerMask.value, _queryTriggerInteraction);

            if (hitDuringFrame)
            {
                foreach (var ci in _contextualizedInteractors)
                {
                    if (ci.IsValidContext(_hit))
                    {
                        validContext = true;

                        // This runs on each step that has a valid context; the IsActivated guard
                        // keeps Deactivate, and its events, from firing again on objects that are
                        // already off.
                        foreach(var ni in _nonContextualizedActivableInteractors)
                        {
                            if (ni.IsActivated())
                                ni.Deactivate();
                        }

                        // The same interactor was already current, so it stays active without
                        // another Activate and its OnActivated event.
                        if (_currentContextualizedInteractor == ci)
                            break;

                        // The previous interactor is deactivated before the new one is activated,
                        // so at most one is ever active.
                        _currentContextualizedInteractor?.Deactivate();

                        ci.Activate();
                        _currentContextualizedInteractor = ci;

                        break;
                    }
                }
            }

            // Reached when the ray hit nothing or no interactor accepted the hit.
            if (!validContext)
            {
                if (_currentContextualizedInteractor != null)
                {
                    _currentContextualizedInteractor.Deactivate();
                    _currentContextualizedInteractor = null;
                }

                foreach (var ni in _nonContextualizedActivableInteractors)
                {
                    if (!ni.IsActivated())
                        ni.Activate();
                }
            }
        }

        private void Update()
        {
            if(_currentContextualizedInteractor != null)
            {
                // Read in Update because GetKeyDown is true for a single frame only and could fall
                // between two physics steps.
                if (Input.GetKeyDown(_keyCode))
                {
                    _currentContextualizedInteractor.Interact();
                }
            }
        }
    }
}
