/*
 * Polls the controller found from its GameObject each frame and turns changes in its buttons'
 * states into press and release events, with one handler chain per alias and direction.
 * Subscribers may add or remove callbacks at any time. The pressed set keeps the last seen state,
 * so IsButtonPressed still reflects it while InputsEnabled is off and no event fires.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NorviMex.Tools.VALSARIO
{
    /// <summary>
    /// The controllers' events. Put on a controller (or under it), it reads that controller's buttons each frame and
    /// raises a press or release event per button alias to its subscribers.
    /// InputsEnabled mutes them all (e.g. while an error is shown in VR).
    /// </summary>
    public class VALSARIO_ControllerEvents : MonoBehaviour
    {
        /// <summary>
        /// Undefined has no device button, so it is never polled or raised.
        /// </summary>
        public enum ButtonAlias
        {
            Undefined,
            TriggerPress,
            GripPress,
            PrimaryButton,
            SecondaryButton,
            Menu,
            Primary2DAxisClick,
            Secondary2DAxisClick
        }

        /// <summary>
        /// Static, so it mutes every instance at once; states still update while muted, and a
        /// button held across unmuting raises no press.
        /// </summary>
        public static bool InputsEnabled { get; set; } = true;

        // The device's button behind each alias.
        protected static readonly Dictionary<ButtonAlias, InputHelpers.Button> _buttons = new Dictionary<ButtonAlias, InputHelpers.Button>
        {
            { ButtonAlias.TriggerPress, InputHelpers.Button.TriggerPressed },
            { ButtonAlias.GripPress, InputHelpers.Button.GripPressed },
            { ButtonAlias.PrimaryButton, InputHelpers.Button.PrimaryButton },
            { ButtonAlias.SecondaryButton, InputHelpers.Button.SecondaryButton },
            { ButtonAlias.Menu, InputHelpers.Button.MenuButton },
            { ButtonAlias.Primary2DAxisClick, InputHelpers.Button.Primary2DAxisClick },
            { ButtonAlias.Secondary2DAxisClick, InputHelpers.Button.Secondary2DAxisClick },
        };

        /// <summary>
        /// The aliases seen pressed at the last Update; comparing the new state with it makes each
        /// change fire once.
        /// </summary>
        protected readonly HashSet<ButtonAlias> _pressedButtons = new HashSet<ButtonAlias>();
        protected readonly Dictionary<ButtonAlias, ControllerInteractionEventHandler> _pressEvents = new Dictionary<ButtonAlias, ControllerInteractionEventHandler>();
        protected readonly Dictionary<ButtonAlias, ControllerInteractionEventHandler> _releaseEvents = new Dictionary<ButtonAlias, ControllerInteractionEventHandler>();
        protected VALSARIO_ControllerReference _controllerReference;

        public void SubscribeToButtonAliasEvent(ButtonAlias givenButton, bool startEvent, ControllerInteractionEventHandler callbackMethod)
        {
            Dictionary<ButtonAlias, ControllerInteractionEventHandler> events = startEvent ? _pressEvents : _releaseEvents;
            events.TryGetValue(givenButton, out ControllerInteractionEventHandler handlers);
            // Adding to a missing entry starts from null, so the first subscriber creates the
            // chain; subscribing the same method twice calls it twice.
            events[givenButton] = handlers + callbackMethod;
        }

        public void UnsubscribeToButtonAliasEvent(ButtonAlias givenButton, bool startEvent, ControllerInteractionEventHandler callbackMethod)
        {
            Dictionary<ButtonAlias, ControllerInteractionEventHandler> events = startEvent ? _pressEvents : _releaseEvents;
            if (events.TryGetValue(givenButton, out ControllerInteractionEventHandler handlers))
            {
                // Removing the last callback leaves a null entry, which Update skips through the
                // null-conditional call; removing a method not in the chain changes nothing.
                events[givenButton] = handlers - callbackMethod;
            }
        }

        public bool IsButtonPressed(ButtonAlias buttonType)
        {
            return _pressedButtons.Contains(buttonType);
        }

        protected virtual void Update()
        {
            // The reference is looked up again while invalid, so events start once the controller
            // becomes available.
            if (!VALSARIO_ControllerReference.IsValid(_controllerReference))
            {
                _controllerReference = VALSARIO_ControllerReference.GetControllerReference(gameObject);
                if (!VALSARIO_ControllerReference.IsValid(_controllerReference))
                {
                    return;
                }
            }

            InputDeviceWrapper device = _controllerReference.device;
            foreach (KeyValuePair<ButtonAlias, InputHelpers.Button> button in _buttons)
            {
                // A device that can't give a value leaves pressed false, so losing the device
                // reads as a release of every held button.
                InputHelpers.IsPressed(device, button.Value, out bool pressed);
                // No change since last frame means no event.
                if (pressed == _pressedButtons.Contains(button.Key))
                {
                    continue;
                }
                if (pressed)
                {
                    _pressedButtons.Add(button.Key);
                }
                else
                {
                    _pressedButtons.Remove(button.Key);
                }
                // The press table is used when the button went down, the release table when it
                // went up.
                if (InputsEnabled && (pressed ? _pressEvents : _releaseEvents).TryGetValue(button.Key, out ControllerInteractionEventHandler handlers))
                {
                    handlers?.Invoke(this, new ControllerInteractionEventArgs { controllerReference = _controllerReference });
                }
            }
        }
    }
}
