/*
 * Input field that raises OnSelection, with itself as sender, after each pointer click;
 * InputFieldVREventHandler forwards that to open the VR keyboard.
 */
namespace NorviMex.Tools.UI.Keyboard
{
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    public class InputFieldVR : InputField
    {
        public event InputFieldWithKeyboardEventHandler OnSelection;


        public override void OnPointerClick(PointerEventData eventData)
        {
            // Base first, so the field has handled the click before listeners run.
            base.OnPointerClick(eventData);
            OnSelection?.Invoke(this, System.EventArgs.Empty);
        }


        public delegate void InputFieldWithKeyboardEventHandler(object sender, System.EventArgs e);


        public class LoginEventArgs : System.EventArgs
        {
            public InputField SelectedInputField { get; set; }

        }
    }
}
