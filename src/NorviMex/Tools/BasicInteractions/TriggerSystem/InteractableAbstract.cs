/*
 * Base for components that react to an interactable on the same GameObject. Enabling looks it up
 * and subscribes its grab, ungrab, use, unuse, touch and untouch events to virtual handlers, and
 * disabling unsubscribes them. The handlers do nothing here, so a subclass overrides only the ones
 * it needs.
 */
using NorviMex.Tools.VALSARIO;
using UnityEngine;

namespace NorviMex.Tools.BasicInteractions.TriggerSystem
{
    public abstract class InteractableAbstract : MonoBehaviour
    {
        protected VALSARIO_InteractableObject interactable;


        /// <summary>
        /// The lookup is repeated on every enable, and nothing is hooked without the component.
        /// Overrides must call this base so the subscriptions stay paired with OnDisable.
        /// </summary>
        protected virtual void OnEnable()
        {
            interactable = GetComponent<VALSARIO_InteractableObject>();

            if (interactable)
            {
                interactable.InteractableObjectGrabbed += ObjectGrabbed;
                interactable.InteractableObjectUngrabbed += ObjectUngrabbed;
                interactable.InteractableObjectUsed += ObjectUsed;
                interactable.InteractableObjectUnused += ObjectUnused;
                interactable.InteractableObjectTouched += ObjectTouched;
                interactable.InteractableObjectUntouched += ObjectUntouched;
            }
        }


        protected virtual void OnDisable()
        {
            if (interactable)
            {
                interactable.InteractableObjectGrabbed -= ObjectGrabbed;
                interactable.InteractableObjectUngrabbed -= ObjectUngrabbed;
                interactable.InteractableObjectUsed -= ObjectUsed;
                interactable.InteractableObjectUnused -= ObjectUnused;
                interactable.InteractableObjectTouched -= ObjectTouched;
                interactable.InteractableObjectUntouched -= ObjectUntouched;
            }
        }


        protected virtual void ObjectUntouched(object sender, InteractableObjectEventArgs e) {}

        protected virtual void ObjectTouched(object sender, InteractableObjectEventArgs e) {}

        protected virtual void ObjectUnused(object sender, InteractableObjectEventArgs e) {}

        protected virtual void ObjectUsed(object sender, InteractableObjectEventArgs e) {}

        protected virtual void ObjectUngrabbed(object sender, InteractableObjectEventArgs e) {}

        protected virtual void ObjectGrabbed(object sender, InteractableObjectEventArgs e) {}
    }
}
