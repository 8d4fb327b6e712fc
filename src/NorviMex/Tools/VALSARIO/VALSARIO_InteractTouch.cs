/*
 * Tracks, through Unity's trigger callbacks, the single interactable object that this controller's
 * collider touches. The first enabled interactable to overlap becomes the touched object and
 * raises the controller's event, then the object's. The touched object's overlapping colliders are
 * counted, and touching ends when the last of them exits, or at once on disable or
 * ForceStopTouching. While one object is touched, colliders of other objects are ignored.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NorviMex.Tools.VALSARIO
{
    /// <summary>
    /// Put on a controller: it touches the interactable object its collider overlaps (one at a time, a trigger sphere
    /// around the controller when it has no collider of its own), until their colliders part.
    /// </summary>
    public class VALSARIO_InteractTouch : MonoBehaviour
    {
        // The radius of the controller's own collider when it has none.
        private const float DefaultColliderRadius = 0.05f;

        public event ObjectInteractEventHandler ControllerStartTouchInteractableObject;
        public event ObjectInteractEventHandler ControllerStartUntouchInteractableObject;

        protected VALSARIO_InteractableObject touchedObject;
        // The touched object's colliders that the controller overlaps.
        protected readonly HashSet<Collider> touchedColliders = new HashSet<Collider>();

        internal VALSARIO_InteractableObject GetTouchedObject()
        {
            return touchedObject;
        }

        protected virtual void Awake()
        {
            // Trigger callbacks need a collider here; a small trigger sphere is added only when
            // the object has none.
            if (GetComponent<Collider>() == null)
            {
                SphereCollider sphere = gameObject.AddComponent<SphereCollider>();
                sphere.isTrigger = true;
                sphere.radius = DefaultColliderRadius;
            }
        }

        protected virtual void OnDisable()
        {
            ForceStopTouching();
        }

        protected virtual void OnTriggerEnter(Collider collider)
        {
            // Enter runs the same checks as Stay, and Stay retries every step, so an object
            // overlapped while another was touched is picked up once the first is let go.
            OnTriggerStay(collider);
        }

        protected virtual void OnTriggerStay(Collider collider)
        {
            // Colliders already counted return early, so the parent lookup below runs only for new
            // or ignored colliders.
            if (touchedColliders.Contains(collider))
            {
                return;
            }
            VALSARIO_InteractableObject interactable = collider.GetComponentInParent<VALSARIO_InteractableObject>();
            if (interactable == null || !interactable.isActiveAndEnabled)
            {
                return;
            }
            if (touchedObject == null)
            {
                touchedObject = interactable;
                ControllerStartTouchInteractableObject?.Invoke(this, new ObjectInteractEventArgs { target = interactable.gameObject });
                interactable.StartTouching(this);
            }
            // This also runs right after a new touch starts, so its first collider is counted; a
            // collider of a different object is not.
            if (interactable == touchedObject)
            {
                touchedColliders.Add(collider);
            }
        }

        protected virtual void OnTriggerExit(Collider collider)
        {
            // Remove is false for a collider never counted, so exits of ignored colliders leave
            // the touch alone; with two counted colliders, only the second exit ends it.
            if (touchedColliders.Remove(collider) && touchedColliders.Count == 0)
            {
                ForceStopTouching();
            }
        }

        internal void ForceStopTouching()
        {
            touchedColliders.Clear();
            if (touchedObject == null)
            {
                return;
            }
            // The field is cleared before the events, so a re-entrant call returns early.
            VALSARIO_InteractableObject untouched = touchedObject;
            touchedObject = null;
            ControllerStartUntouchInteractableObject?.Invoke(this, new ObjectInteractEventArgs { target = untouched.gameObject });
            untouched.StopTouching(this);
        }
    }
}
