/*
 * Keeps a flag that is on while the controller's activation button is held, and relays the
 * button's press and release as this component's own events after updating the flag. Subscriptions
 * follow enable and disable. Disabling clears the flag without raising ActivationButtonReleased.
 */
using UnityEngine;

namespace NorviMex.Tools.VALSARIO
{
    /// <summary>
    /// Put on a controller: the controller's pointer, on while its activation button is held.
    /// </summary>
    public class VALSARIO_Pointer : MonoBehaviour
    {
        [Tooltip("The button held to turn the pointer on.")]
        [SerializeField] protected VALSARIO_ControllerEvents.ButtonAlias activationButton = VALSARIO_ControllerEvents.ButtonAlias.Primary2DAxisClick;

        public event ControllerInteractionEventHandler ActivationButtonPressed;
        public event ControllerInteractionEventHandler ActivationButtonReleased;

        protected VALSARIO_ControllerEvents controllerEvents;
        protected bool pointerActive;

        public bool IsPointerActive()
        {
            return pointerActive;
        }

        protected virtual void OnEnable()
        {
            // Looked up on each enable, on this object or a parent, and used without a null check.
            controllerEvents = GetComponentInParent<VALSARIO_ControllerEvents>();
            controllerEvents.SubscribeToButtonAliasEvent(activationButton, true, DoActivationButtonPressed);
            controllerEvents.SubscribeToButtonAliasEvent(activationButton, false, DoActivationButtonReleased);
        }

        protected virtual void OnDisable()
        {
            controllerEvents.UnsubscribeToButtonAliasEvent(activationButton, true, DoActivationButtonPressed);
            controllerEvents.UnsubscribeToButtonAliasEvent(activationButton, false, DoActivationButtonReleased);
            pointerActive = false;
        }

        protected virtual void DoActivationButtonPressed(object sender, ControllerInteractionEventArgs e)
        {
            // The flag is set before the event, so handlers that read IsPointerActive see the new
            // state.
            pointerActive = true;
            ActivationButtonPressed?.Invoke(this, e);
        }

        protected virtual void DoActivationButtonReleased(object sender, ControllerInteractionEventArgs e)
        {
            pointerActive = false;
            ActivationButtonReleased?.Invoke(this, e);
        }
    }
}
