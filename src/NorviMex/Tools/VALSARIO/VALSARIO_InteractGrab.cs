/*
 * Turns one controller button into grabs: on press it takes the object that the sibling
 * VALSARIO_InteractTouch currently touches, and on release or disable it lets go. The hold is one
 * reference on each side, kept in step by the object's Grabbed and Ungrabbed. As a result each
 * controller holds at most one object and each object has at most one holder. On both grab and
 * release, the controller's event fires before the object's.
 */
using UnityEngine;

namespace NorviMex.Tools.VALSARIO
{
    /// <summary>
    /// Put on a controller beside its VALSARIO_InteractTouch: the grab button grabs the touched object when it is
    /// grabbable and nobody holds it; the object follows the controller until the button is released.
    /// </summary>
    public class VALSARIO_InteractGrab : MonoBehaviour
    {
        [Tooltip("The button held to hold the touched object.")]
        [SerializeField] protected VALSARIO_ControllerEvents.ButtonAlias grabButton = VALSARIO_ControllerEvents.ButtonAlias.GripPress;

        public event ObjectInteractEventHandler ControllerStartGrabInteractableObject;
        public event ObjectInteractEventHandler ControllerStartUngrabInteractableObject;

        protected VALSARIO_ControllerEvents controllerEvents;
        protected VALSARIO_InteractTouch interactTouch;
        protected VALSARIO_InteractableObject grabbedObject;

        internal VALSARIO_InteractableObject GetGrabbedObject()
        {
            return grabbedObject;
        }

        protected virtual void OnEnable()
        {
            // Both components must exist, the events on this object or a parent and the touch on
            // this object, because they are used below without null checks.
            controllerEvents = GetComponentInParent<VALSARIO_ControllerEvents>();
            interactTouch = GetComponent<VALSARIO_InteractTouch>();
            controllerEvents.SubscribeToButtonAliasEvent(grabButton, true, DoGrab);
            controllerEvents.SubscribeToButtonAliasEvent(grabButton, false, DoRelease);
        }

        protected virtual void OnDisable()
        {
            controllerEvents.UnsubscribeToButtonAliasEvent(grabButton, true, DoGrab);
            controllerEvents.UnsubscribeToButtonAliasEvent(grabButton, false, DoRelease);
            // Releasing here keeps a disabled controller from leaving an object following it.
            ForceRelease();
        }

        protected virtual void DoGrab(object sender, ControllerInteractionEventArgs e)
        {
            VALSARIO_InteractableObject touched = interactTouch.GetTouchedObject();
            // A press while already holding, an empty hand, a non-grabbable object, or one another
            // controller holds all do nothing.
            if (grabbedObject != null || touched == null || !touched.isGrabbable || touched.IsGrabbed())
            {
                return;
            }
            grabbedObject = touched;
            ControllerStartGrabInteractableObject?.Invoke(this, new ObjectInteractEventArgs { target = touched.gameObject });
            touched.Grabbed(this);
        }

        protected virtual void DoRelease(object sender, ControllerInteractionEventArgs e)
        {
            ForceRelease();
        }

        internal void ForceRelease()
        {
            if (grabbedObject == null)
            {
                return;
            }
            // The field is cleared before the events fire, so a handler that calls ForceRelease
            // again finds nothing held and returns.
            VALSARIO_InteractableObject released = grabbedObject;
            grabbedObject = null;
            ControllerStartUngrabInteractableObject?.Invoke(this, new ObjectInteractEventArgs { target = released.gameObject });
            released.Ungrabbed(this);
        }
    }
}
