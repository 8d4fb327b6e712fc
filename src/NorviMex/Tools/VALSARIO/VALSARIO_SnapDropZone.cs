using System.Collections.Generic;
using UnityEngine;

namespace NorviMex.Tools.VALSARIO
{
    /// <summary>
    /// A place an interactable object snaps into, with a trigger collider: a held object that enters it is told so
    /// (the zone being the interacting object), and snaps onto the zone's pose when it is released there.
    /// </summary>
    public class VALSARIO_SnapDropZone : MonoBehaviour
    {
        // The held objects inside the zone.
        protected readonly List<VALSARIO_InteractableObject> hoveringObjects = new List<VALSARIO_InteractableObject>();

        /// <summary>Puts the object into the zone.</summary>
        public void ForceSnap(GameObject objectToSnap)
        {
            StopHovering(objectToSnap.GetComponent<VALSARIO_InteractableObject>());
            objectToSnap.transform.SetPositionAndRotation(transform.position, transform.rotation);
        }

        protected virtual void OnTriggerEnter(Collider collider)
        {
            OnTriggerStay(collider);
        }

        protected virtual void OnTriggerStay(Collider collider)
        {
            VALSARIO_InteractableObject interactable = collider.GetComponentInParent<VALSARIO_InteractableObject>();
            if (interactable != null && interactable.IsGrabbed() && !hoveringObjects.Contains(interactable))
            {
                hoveringObjects.Add(interactable);
                interactable.InteractableObjectUngrabbed += SnapReleased;
                interactable.EnteredSnapDropZone(this);
            }
        }

        protected virtual void OnTriggerExit(Collider collider)
        {
            VALSARIO_InteractableObject interactable = collider.GetComponentInParent<VALSARIO_InteractableObject>();
            if (StopHovering(interactable))
            {
                interactable.ExitedSnapDropZone(this);
            }
        }

        protected virtual void SnapReleased(object sender, InteractableObjectEventArgs e)
        {
            ForceSnap(((VALSARIO_InteractableObject)sender).gameObject);
        }

        protected bool StopHovering(VALSARIO_InteractableObject interactable)
        {
            if (interactable == null || !hoveringObjects.Remove(interactable))
            {
                return false;
            }
            interactable.InteractableObjectUngrabbed -= SnapReleased;
            return true;
        }
    }
}
