/*
 * Turns one controller button into use and unuse of an interactable object. A press targets the
 * object held by a sibling VALSARIO_InteractGrab, or else the touched object, and tells it of the
 * press. The press then stops a use already on that object, or starts one when nothing else is in
 * use and the object is usable and free. On release the use ends only if the object's
 * holdButtonToUse is set, so other objects toggle from press to press.
 */
using UnityEngine;

namespace NorviMex.Tools.VALSARIO
{
    /// <summary>
    /// Put on a controller beside its VALSARIO_InteractTouch: the use button uses the held object, or else the touched
    /// one, when it is usable and nobody uses it. The object is used while the button is held, or until the next press
    /// when it is not to be held.
    /// </summary>
    public class VALSARIO_InteractUse : MonoBehaviour
    {
        [Tooltip("The button that uses the touched or held object.")]
        [SerializeField] protected VALSARIO_ControllerEvents.ButtonAlias useButton = VALSARIO_ControllerEvents.ButtonAlias.TriggerPress;

        public event ObjectInteractEventHandler ControllerStartUseInteractableObject;
        public event ObjectInteractEventHandler ControllerStartUnuseInteractableObject;
        public event ControllerInteractionEventHandler UseButtonReleased;

        protected VALSARIO_ControllerEvents controllerEvents;
        protected VALSARIO_InteractTouch interactTouch;
        protected VALSARIO_InteractGrab interactGrab;
        protected VALSARIO_InteractableObject usingObject;

        protected virtual void OnEnable()
        {
            controllerEvents = GetComponentInParent<VALSARIO_ControllerEvents>();
            interactTouch = GetComponent<VALSARIO_InteractTouch>();
            // The grab component may be absent; then only touched objects can be used.
            interactGrab = GetComponent<VALSARIO_InteractGrab>();
            controllerEvents.SubscribeToButtonAliasEvent(useButton, true, DoStartUse);
            controllerEvents.SubscribeToButtonAliasEvent(useButton, false, DoStopUse);
        }

        protected virtual void OnDisable()
        {
            controllerEvents.UnsubscribeToButtonAliasEvent(useButton, true, DoStartUse);
            controllerEvents.UnsubscribeToButtonAliasEvent(useButton, false, DoStopUse);
            // Ending the use here keeps an object from staying in use by a disabled controller.
            ForceStopUsing();
        }

        /// <summary>Stops using the object in use, if any.</summary>
        public void ForceStopUsing()
        {
            if (usingObject == null)
            {
                return;
            }
            // The field is cleared before the events, so a re-entrant call does not stop the same
            // use twice.
            VALSARIO_InteractableObject unused = usingObject;
            usingObject = null;
            ControllerStartUnuseInteractableObject?.Invoke(this, new ObjectInteractEventArgs { target = unused.gameObject });
            unused.StopUsing(this);
        }

        protected virtual void DoStartUse(object sender, ControllerInteractionEventArgs e)
        {
            // A held object takes precedence over a touched one.
            VALSARIO_InteractableObject target = interactGrab != null ? interactGrab.GetGrabbedObject() : null;
            if (target == null)
            {
                target = interactTouch.GetTouchedObject();
            }
            if (target == null)
            {
                return;
            }
            // Pressed fires on every press that finds a target, usable or not, before any change
            // to the use.
            target.Pressed(this);
            // A hold-to-use object normally ends its use on release, so this branch mainly serves
            // objects with holdButtonToUse off: the first press starts the use and the second
            // stops it.
            if (target == usingObject)
            {
                ForceStopUsing();
            }
            else if (usingObject == null && target.isUsable && !target.IsUsing())
            {
                // A new use is refused while another object is in use, for an unusable object, or
                // for one another controller is using.
                usingObject = target;
                ControllerStartUseInteractableObject?.Invoke(this, new ObjectInteractEventArgs { target = target.gameObject });
                target.StartUsing(this);
            }
        }

        protected virtual void DoStopUse(object sender, ControllerInteractionEventArgs e)
        {
            if (usingObject != null && usingObject.holdButtonToUse)
            {
                ForceStopUsing();
            }
            // Raised on every release, whether or not anything was in use.
            UseButtonReleased?.Invoke(this, e);
        }
    }
}
