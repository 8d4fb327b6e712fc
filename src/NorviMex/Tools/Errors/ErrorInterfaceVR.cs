/*
 * Shows an error in VR and holds it until the player releases a tracked button on either hand
 * controller. Show sets static flags and events, turns off VALSARIO_ControllerEvents input and
 * starts one polling coroutine; Hide undoes these and stops it. The coroutine waits for a valid
 * controller, waits three more frames and resets both per-hand state tables. It then advances the
 * tables once per frame through SetButtonState. On a counted release it reads forceExit to choose
 * between ExitApp and Continue.
 */
using NorviMex.Tools.VALSARIO;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace NorviMex.Tools.Errors
{
    public class ErrorInterfaceVR : ErrorInterface
    {
        /// <summary>
        /// Static, so these events and the flag are shared by every instance and readable without a
        /// reference to this component.
        /// </summary>
        public static Action OnErrorShowedInVR;
        public static Action OnErrorHiddenInVR;
        public static bool ErrorShownInVR;
        /// <summary>
        /// Handle of the running poll loop, or null; Show and Hide use it so at most one loop runs.
        /// </summary>
        private Coroutine _coroutine;

        /// <summary>
        /// The getter rebuilds the left-hand wrapper whenever the cached one is not valid, so an
        /// invalid device is retried on each access.
        /// </summary>
        protected InputDeviceWrapper _inputDeviceLeftHand;
        protected InputDeviceWrapper InputDeviceLeftHand
        {
            get
            {
                if (!_inputDeviceLeftHand.isValid)
                {
                    _inputDeviceLeftHand = new InputDeviceWrapper(UnityEngine.XR.XRNode.LeftHand);
                }
                return _inputDeviceLeftHand;
            }
        }

        protected InputDeviceWrapper _inputDeviceRightHand;
        protected InputDeviceWrapper InputDeviceRightHand
        {
            get
            {
                if (!_inputDeviceRightHand.isValid)
                {
                    _inputDeviceRightHand = new InputDeviceWrapper(UnityEngine.XR.XRNode.RightHand);
                }
                return _inputDeviceRightHand;
            }
        }

        /// <summary>
        /// SetButtonState indexes this table directly, so every button polled in
        /// CheckHandInputStates needs a key here; the right-hand table mirrors it.
        /// </summary>
        protected Dictionary<InputHelpers.Button, ButtonState> _leftControllerButtonsActivationStates
            = new Dictionary<InputHelpers.Button, ButtonState>()
        {
            { InputHelpers.Button.TriggerPressed, ButtonState.Deactivated },
            { InputHelpers.Button.GripPressed, ButtonState.Deactivated },
            { InputHelpers.Button.PrimaryButton, ButtonState.Deactivated },
            { InputHelpers.Button.SecondaryButton, ButtonState.Deactivated },
            { InputHelpers.Button.MenuButton, ButtonState.Deactivated },
            { InputHelpers.Button.Primary2DAxisClick, ButtonState.Deactivated },
            { InputHelpers.Button.Secondary2DAxisClick, ButtonState.Deactivated }
        };

        protected Dictionary<InputHelpers.Button, ButtonState> _rightControllerButtonsActivationStates
            = new Dictionary<InputHelpers.Button, ButtonState>()
        {
            { InputHelpers.Button.TriggerPressed, ButtonState.Deactivated },
            { InputHelpers.Button.GripPressed, ButtonState.Deactivated },
            { InputHelpers.Button.PrimaryButton, ButtonState.Deactivated },
            { InputHelpers.Button.SecondaryButton, ButtonState.Deactivated },
            { InputHelpers.Button.MenuButton, ButtonState.Deactivated },
            { InputHelpers.Button.Primary2DAxisClick, ButtonState.Deactivated },
            { InputHelpers.Button.Secondary2DAxisClick, ButtonState.Deactivated }
        };

        /// <summary>
        /// The ThisFrame values last one poll: unchanged input turns them into Activated or
        /// Deactivated on the next poll.
        /// </summary>
        protected enum ButtonState { Activated, Deactivated, ActivatedThisFrame, DeactivatedThisFrame }

        public override void Show(ErrorData error)
        {
            base.Show(error);

            ErrorShownInVR = true;
            VALSARIO.VALSARIO_ControllerEvents.InputsEnabled = false;
            OnErrorShowedInVR?.Invoke();

            // Stopping first makes a second Show restart the wait and reset, not run two loops on
            // the same tables.
            if (_coroutine != null) StopCoroutine(_coroutine);
            _coroutine = StartCoroutine(CheckInputCoroutine());
        }

        public override void Hide()
        {
            base.Hide();
            ErrorShownInVR = false;
            VALSARIO.VALSARIO_ControllerEvents.InputsEnabled = true;
            OnErrorHiddenInVR?.Invoke();
            // Stopping here keeps a release after hiding from reaching ExitApp or Continue.
            if (_coroutine != null)
            {
                StopCoroutine(_coroutine);
                _coroutine = null;
            }
        }

        protected IEnumerator CheckInputCoroutine()
        {
            // Wait until at least 1 controller is valid
            while (!InputDeviceLeftHand.isValid && !InputDeviceRightHand.isValid)
            {
                yield return null;
            }

            // Wait a few frames to make sure the input devices are fully operational
            yield return null;
            yield return null;
            yield return null;

            // Reset so states left from an earlier error count as neither press nor release now.
            ClearActivationStates(_leftControllerButtonsActivationStates);
            ClearActivationStates(_rightControllerButtonsActivationStates);
            bool firstFrame = true;

            bool letOneReleasePass = false;

            while (true)
            {
                yield return null;
                CheckHandInputStates(InputDeviceLeftHand, _leftControllerButtonsActivationStates);
                CheckHandInputStates(InputDeviceRightHand, _rightControllerButtonsActivationStates);

                if (firstFrame)
                {
                    // Example: trigger held when the error opens; after the reset the first poll
                    // makes it ActivatedThisFrame, so this is true. Its release only clears the
                    // flag, and the next press and release ends the loop.
                    letOneReleasePass = HasAnyButtonBeenThisState(ButtonState.Activated) || HasAnyButtonBeenThisState(ButtonState.ActivatedThisFrame);
                }
                firstFrame = false;

                // Any release on either hand counts; with two buttons held at the start and
                // released on different frames, the second release ends the wait.
                if (HasAnyButtonBeenThisState(ButtonState.DeactivatedThisFrame))
                {
                    if (!letOneReleasePass)
                    {
                        break;
                    }
                    else
                    {
                        letOneReleasePass = false;
                    }
                }
            }
            // Cleared before calling out so a later Show or Hide does not try to stop a finished
            // loop.
            _coroutine = null;

            if (_currentErrorData.forceExit)
            {
                ExitApp();
            }
            else
            {
                Continue();
            }
        }

        protected void CheckHandInputStates(InputDeviceWrapper device, Dictionary<InputHelpers.Button, ButtonState> controllerActivationStates)
        {
            // Skipping an invalid device leaves its buttons in their previous states.
            if (!device.isValid) return;

            // Need to check thumbStick, Menu, Primary, Secondary, and Trigger
            SetButtonState(InputHelpers.Button.TriggerPressed, device, controllerActivationStates);
            SetButtonState(InputHelpers.Button.GripPressed, device, controllerActivationStates);
            SetButtonState(InputHelpers.Button.PrimaryButton, device, controllerActivationStates);
            SetButtonState(InputHelpers.Button.SecondaryButton, device, controllerActivationStates);
            SetButtonState(InputHelpers.Button.MenuButton, device, controllerActivationStates);
            SetButtonState(InputHelpers.Button.Primary2DAxisClick, device, controllerActivationStates);
            SetButtonState(InputHelpers.Button.Secondary2DAxisClick, device, controllerActivationStates);
        }
        /// <summary>
        /// Advances one button by one poll: from Deactivated or DeactivatedThisFrame, pressed gives
        /// ActivatedThisFrame, else Deactivated; from Activated or ActivatedThisFrame, pressed
        /// gives Activated, else DeactivatedThisFrame.
        /// </summary>
        protected void SetButtonState(InputHelpers.Button button, InputDeviceWrapper device, Dictionary<InputHelpers.Button, ButtonState> controllerActivationStates, float buttonPressThreshold = -1f)
        {
            bool isPressed = false;
            try
            {
                InputHelpers.IsPressed(device, button, out isPressed, buttonPressThreshold);
            }
            catch (ArgumentException e)
            {
                // A button the device rejects is logged and counted as not pressed, so its state
                // still advances.
                Debug.LogWarning(e);
                isPressed = false;
            }

            switch (controllerActivationStates[button])
            {
                case ButtonState.Deactivated:
                case ButtonState.DeactivatedThisFrame:
                    controllerActivationStates[button] = isPressed ? ButtonState.ActivatedThisFrame : ButtonState.Deactivated;
                    break;

                case ButtonState.Activated:
                case ButtonState.ActivatedThisFrame:
                    controllerActivationStates[button] = isPressed ? ButtonState.Activated : ButtonState.DeactivatedThisFrame;
                    break;
            }
        }

        /// <summary>
        /// Checks left then right and returns on the first match.
        /// </summary>
        protected bool HasAnyButtonBeenThisState(ButtonState stateToCheck)
        {
            if (HasAnyButtonBeenThisState(_leftControllerButtonsActivationStates, stateToCheck))
            {
                return true;
            }

            if (HasAnyButtonBeenThisState(_rightControllerButtonsActivationStates, stateToCheck))
            {
                return true;
            }
            return false;
        }
        protected bool HasAnyButtonBeenThisState(Dictionary<InputHelpers.Button, ButtonState> controllerActivationStates, ButtonState stateToCheck)
        {
            foreach (ButtonState state in controllerActivationStates.Values)
            {
                if (state == stateToCheck)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Keys are copied first so the dictionary is not written while being enumerated; every key
        /// ends as Deactivated.
        /// </summary>
        protected void ClearActivationStates(Dictionary<InputHelpers.Button, ButtonState> controllerActivationStates)
        {
            List<InputHelpers.Button> keys = new List<InputHelpers.Button>();
            foreach (KeyValuePair<InputHelpers.Button, ButtonState> entry in controllerActivationStates)
            {
                keys.Add(entry.Key);
            }

            foreach (InputHelpers.Button key in keys)
            {
                controllerActivationStates[key] = ButtonState.Deactivated;
            }
        }
    }

    /// <summary>
    /// Only forceExit is read in this class, to choose between ExitApp and Continue.
    /// </summary>
    [Serializable]
    public struct ErrorData
    {
        public string code;
        public string message;
        public string externalLink;
        public bool forceExit;
    }
}
