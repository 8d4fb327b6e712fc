using UnityEngine;
using UnityEngine.UI;

namespace NorviMex.Tools.UI.Keyboard
{
    /// <summary>
    /// The VR keyboard: its keys (buttons calling ClickKey or Backspace) type into its own text box, at the text box's caret.
    /// Setup starts it on a field's text; GetText gives what was typed (IFKeyboardHandler puts it in the field).
    /// </summary>
    public class UI_Keyboard : MonoBehaviour
    {
        [SerializeField]
        protected InputField _textBox;

        public void Setup(InputField inputField)
        {
            _textBox.contentType = inputField.contentType;
            _textBox.characterLimit = inputField.characterLimit;
            _textBox.text = inputField.text;
            MoveCaret(_textBox.text.Length);
        }

        public string GetText()
        {
            return _textBox.text;
        }

        public void ClickKey(string character)
        {
            int caret = _textBox.caretPosition;
            _textBox.text = _textBox.text.Insert(caret, character);
            MoveCaret(caret + character.Length);
        }

        public void Backspace()
        {
            int caret = _textBox.caretPosition;
            if (caret > 0)
            {
                _textBox.text = _textBox.text.Remove(caret - 1, 1);
                MoveCaret(caret - 1);
            }
        }

        protected void MoveCaret(int position)
        {
            _textBox.caretPosition = position;
            _textBox.ForceLabelUpdate();
        }
    }
}
