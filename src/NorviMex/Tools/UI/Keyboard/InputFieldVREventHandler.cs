/*
 * Forwards clicks on one InputFieldVR to the static OnKeyboardShow event, so a subscriber hears
 * selections from every handler instance. SetInputFieldVR moves the OnSelection subscription from
 * the old field to the new one.
 */
namespace NorviMex.Tools.UI.Keyboard
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    public class InputFieldVREventHandler : MonoBehaviour
    {
        public static event LoginCanvasEventHandler OnKeyboardShow;

        [SerializeField]
        private InputFieldVR inputFieldVR;


        private void Start()
        {
            if (inputFieldVR != null)
                inputFieldVR.OnSelection += ShowVirtualKeyboard;
        }


        private void OnDestroy()
        {
            if (inputFieldVR != null)
                inputFieldVR.OnSelection -= ShowVirtualKeyboard;
        }


        public void SetInputFieldVR(InputFieldVR inputFieldVR)
        {
            // Unsubscribing first stops the old field from still opening the keyboard.
            if (this.inputFieldVR != null)
                this.inputFieldVR.OnSelection -= ShowVirtualKeyboard;

            this.inputFieldVR = inputFieldVR;

            if (this.inputFieldVR != null)
                this.inputFieldVR.OnSelection += ShowVirtualKeyboard;
        }


        public void ShowVirtualKeyboard(object source, EventArgs e)
        {
            // The field arrives as the event source, because InputFieldVR passes itself; the
            // sender handed on is this handler, not the field.
            OnKeyboardShow?.Invoke(this, new LoginEventArgs()
            {
                SelectedInputField = source as InputField
            });
        }


        public delegate void LoginCanvasEventHandler(object sender, LoginEventArgs e);


        public class LoginEventArgs : EventArgs
        {
            public InputField SelectedInputField { get; set; }
        }
    }
}
