/*
 * Accepts a raycast hit that lies within an optional maximum distance and lands on an object
 * carrying a GenericContextualizedInteractable that accepts this interactor's ID. An accepted
 * interaction also triggers that interactable. The component lookup is cached for the last object
 * hit.
 */
using UnityEngine;
using UnityEngine.Events;

namespace NorviMex.Tools.BasicInteractions
{
    public class GenericContextualizedInteractor : ContextualizedInteractor
    {
        [SerializeField]
        protected int _interactorID = 0;

        [SerializeField]
        protected float _maxDistance = 0f;

        protected GameObject _lastHitObject;
        protected bool _wasValidHit;
        protected GenericContextualizedInteractable _interactable;

        protected override void Interaction()
        {
            base.Interaction();
            _interactable.Interact();
        }

        public override bool IsValidContext(RaycastHit hit)
        {
            // Zero or a negative value turns the distance limit off.
            if (_maxDistance > 0 && hit.distance > _maxDistance)
                return false;

            if (_lastHitObject == hit.collider.gameObject)
            {
                // Same object as the last check: the cached component is reused, but
                // CanInteractWith is asked again because its condition can change.
                return _interactable != null && _interactable.CanInteractWith(_interactorID);
            }
            else
            {
                _lastHitObject = hit.collider.gameObject;
                _interactable = _lastHitObject.GetComponent<GenericContextualizedInteractable>();
                _wasValidHit = _interactable != null && _interactable.CanInteractWith(_interactorID);
                return _wasValidHit;
            }
        }
    }
}
