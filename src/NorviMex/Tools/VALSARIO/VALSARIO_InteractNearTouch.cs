/*
 * On each physics step, gathers the enabled interactable objects that have a collider within
 * colliderRadius of the controller. It compares them with the previous step's set, raising a
 * near-touch event for each newcomer and a near-untouch event for each one gone. Two lists are
 * swapped back and forth so that no list is allocated per step. Disabling compares against an
 * empty list, so every object still near gets its untouch event.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NorviMex.Tools.VALSARIO
{
    /// <summary>
    /// Put on a controller: it tells when interactable objects come within a radius of it, and when they leave it,
    /// before they are touched.
    /// </summary>
    public class VALSARIO_InteractNearTouch : MonoBehaviour
    {
        [Tooltip("How near the controller an interactable object is near touched.")]
        [SerializeField] protected float colliderRadius = 0.2f;

        public event ObjectInteractEventHandler ControllerNearTouchInteractableObject;
        public event ObjectInteractEventHandler ControllerNearUntouchInteractableObject;

        protected List<VALSARIO_InteractableObject> nearTouchedObjects = new List<VALSARIO_InteractableObject>();
        // The list each physics step fills: the previous step's, once it is compared.
        private List<VALSARIO_InteractableObject> nearNow = new List<VALSARIO_InteractableObject>();

        protected virtual void OnDisable()
        {
            SetNearTouchedObjects(new List<VALSARIO_InteractableObject>());
        }

        protected virtual void FixedUpdate()
        {
            List<VALSARIO_InteractableObject> near = nearNow;
            near.Clear();
            // Looking up the parent from each collider lets an object with several colliders count
            // once; the Contains check drops the repeats.
            foreach (Collider collider in Physics.OverlapSphere(transform.position, colliderRadius))
            {
                VALSARIO_InteractableObject interactable = collider.GetComponentInParent<VALSARIO_InteractableObject>();
                if (interactable != null && interactable.isActiveAndEnabled && !near.Contains(interactable))
                {
                    near.Add(interactable);
                }
            }
            // The old list becomes the next step's scratch list before the new one is stored, so
            // the two lists never alias.
            nearNow = nearTouchedObjects;
            SetNearTouchedObjects(near);
        }

        protected void SetNearTouchedObjects(List<VALSARIO_InteractableObject> near)
        {
            List<VALSARIO_InteractableObject> previous = nearTouchedObjects;
            nearTouchedObjects = near;
            // All untouch events fire before any touch event; a destroyed object left in the old
            // list compares equal to null and is skipped without an event.
            foreach (VALSARIO_InteractableObject interactable in previous)
            {
                if (interactable != null && !near.Contains(interactable))
                {
                    ControllerNearUntouchInteractableObject?.Invoke(this, new ObjectInteractEventArgs { target = interactable.gameObject });
                }
            }
            foreach (VALSARIO_InteractableObject interactable in near)
            {
                // With previous [A, B] and near [B, C], A gets an untouch, C gets a touch, and B
                // gets neither.
                if (!previous.Contains(interactable))
                {
                    ControllerNearTouchInteractableObject?.Invoke(this, new ObjectInteractEventArgs { target = interactable.gameObject });
                }
            }
        }
    }
}
