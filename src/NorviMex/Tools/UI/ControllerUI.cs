/*
 * Shows, for the controller type the loaded SDK setup reports, only the views that contain the
 * chosen button, and in them only that button. Start applies the current setup and subscribes to
 * setup changes, and OnDestroy unsubscribes. Each change reruns ActivateOnlyLoadedController,
 * which toggles the controller references by type and then refreshes the buttons. The Display
 * methods and SetButtonToDisplay store the new button and refresh at once.
 */
using NorviMex.Tools.VALSARIO;
using System.Collections.Generic;
using UnityEngine;

namespace NorviMex.Tools.UI
{
    public class ControllerUI : MonoBehaviour
    {
        #region Exposed fields

        [SerializeField]
        protected SDK_BaseController.ButtonTypes    _buttonToShow               = SDK_BaseController.ButtonTypes.Trigger;
        [SerializeField]
        protected List<ControllerReferences>        _controllerReferences       = new List<ControllerReferences>();

        #endregion

        #region Unity methods : Lifecycle

        private void Start()
        {
            // Without a valid manager nothing is toggled or subscribed, so every reference keeps
            // its scene state.
            if (VALSARIO_SDKManager.ValidInstance()) {
                VALSARIO_SDKSetup currentSetup = VALSARIO_SDKManager.GetLoadedSDKSetup();
                if (currentSetup != null) { ActivateOnlyLoadedController(currentSetup); }

                VALSARIO_SDKManager.instance.LoadedSetupChanged += OnLoadedSetupChanged;
            }
        }
        /// <summary>
        /// OnValidate runs in the editor when a field changes, so picking a button in the inspector
        /// previews it on the active references.
        /// </summary>
        private void OnValidate() { RefreshDisplayedButton(); }
        private void Reset() { _controllerReferences = new List<ControllerReferences>(GetComponentsInChildren<ControllerReferences>()); }
        private void OnDestroy()
        {
            // The same check guards the unsubscribe, so no call reaches a manager that is not
            // valid.
            if (VALSARIO_SDKManager.ValidInstance()) {
                VALSARIO_SDKManager.instance.LoadedSetupChanged -= OnLoadedSetupChanged;
            }
        }

        #endregion

        #region Public methods : Custom

        public void DisplayTrigger()            { SetButtonToDisplay(SDK_BaseController.ButtonTypes.Trigger); }
        public void DisplayGrip()               { SetButtonToDisplay(SDK_BaseController.ButtonTypes.Grip); }
        public void DisplayTouchpadJoystick()   { SetButtonToDisplay(SDK_BaseController.ButtonTypes.TouchpadJoystick); }
        public void DisplayMenuButton()         { SetButtonToDisplay(SDK_BaseController.ButtonTypes.Menu); }
        public void DisplayButtonOne()          { SetButtonToDisplay(SDK_BaseController.ButtonTypes.A); }
        public void DisplayButtonTwo()          { SetButtonToDisplay(SDK_BaseController.ButtonTypes.B); }

        public void SetButtonToDisplay(SDK_BaseController.ButtonTypes button)
        {
            _buttonToShow = button;
            RefreshDisplayedButton();
        }

        #endregion

        #region Protected methods

        protected void OnLoadedSetupChanged(VALSARIO_SDKManager sender, VALSARIO_SDKManager.LoadedSetupChangeEventArgs e) { ActivateOnlyLoadedController(e.currentSetup); }
        protected void ActivateOnlyLoadedController(VALSARIO_SDKSetup currentSetup)
        {
            // A null setup hides every controller, so nothing shows until a setup loads.
            if (currentSetup == null) {
                foreach (ControllerReferences controllerReferences in _controllerReferences) {
                    controllerReferences.gameObject.SetActive(false);
                }
                return;
            }

            // Only references whose type equals the reported type stay active; if several share
            // it, all are shown.
            SDK_BaseController.ControllerType currentControllerType = currentSetup.controllerSDK.GetCurrentControllerType(null);
            foreach (ControllerReferences controllerReferences in _controllerReferences) {
                controllerReferences.gameObject.SetActive(controllerReferences.ControllerType == currentControllerType);
            }

            // The refresh must follow the toggling because RefreshDisplayedButton skips inactive
            // references, so newly activated ones would keep stale buttons.
            RefreshDisplayedButton();
        }

        protected void RefreshDisplayedButton()
        {
            foreach (ControllerReferences controllerReferences in _controllerReferences) {
                if (!controllerReferences.gameObject.activeSelf) { continue; }

                foreach (ControllerPerspectiveReference controllerPerspectiveReference in controllerReferences.ControllerPerspectiveReferences) {
                    bool hasButtonToDisplay = false;
                    foreach (ButtonReference buttonReference in controllerPerspectiveReference.ButtonReferences) {
                        bool isButtonToShow = (buttonReference.ButtonType == _buttonToShow);
                        buttonReference.gameObject.SetActive(isButtonToShow);

                        // With Grip chosen and buttons Trigger and Grip, Trigger turns off, Grip
                        // turns on and the flag ends true; a view with no Grip button is hidden.
                        hasButtonToDisplay |= isButtonToShow;
                    }

                    controllerPerspectiveReference.gameObject.SetActive(hasButtonToDisplay);
                }
            }
        }

        #endregion
    }
}
