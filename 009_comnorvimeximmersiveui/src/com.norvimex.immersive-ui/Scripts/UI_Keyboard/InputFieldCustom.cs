using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace NorviMex.Tools.UI
{
    /// <summary>
    /// An InputField whose inner workings (kept private in Unity's) its subclasses can override and call: selection,
    /// the start of editing, the choice of the on-screen keyboard, the caret moves and the label. While editing, the
    /// label shows the caret as "|".
    /// </summary>
    public class InputFieldCustom : InputField
    {
        protected TouchScreenKeyboard m_Keyboard;
        protected bool m_TouchKeyboardAllowsInPlaceEditing;
        protected bool m_AllowInput;
        protected string m_OriginalText = "";
        protected bool m_WasCanceled;
        private bool m_CaretVisible;

        protected virtual void OnEnable()
        {
            UpdateLabel();
        }

        protected virtual void OnDisable()
        {
            DeactivateInputField();
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
            ActivateInputFieldInternal();
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
            m_AllowInput = false;
            m_CaretVisible = false;
            DeactivateInputField();
            UpdateLabel();
        }

        // No on-screen keyboard here: the text is edited in the field itself.
        protected virtual bool TouchScreenKeyboardShouldBeUsed()
        {
            return false;
        }

        protected virtual bool InPlaceEditing()
        {
            return true;
        }

        protected virtual bool InPlaceEditingChanged()
        {
            return false;
        }

        protected virtual void ActivateInputFieldInternal()
        {
            ActivateInputField();
            m_AllowInput = true;
            m_OriginalText = text;
            m_WasCanceled = false;
            SetCaretVisible();
            UpdateLabel();
        }

        protected void SetCaretVisible()
        {
            m_CaretVisible = true;
        }

        // There is no selection here: shift moves the caret as without it, and ctrl moves it one character too.
        protected void MoveTextEnd(bool shift)
        {
            caretPosition = m_Text.Length;
        }

        protected void MoveLeft(bool shift, bool ctrl)
        {
            caretPosition = caretPosition - 1;
        }

        protected void MoveRight(bool shift, bool ctrl)
        {
            caretPosition = caretPosition + 1;
        }

        protected override void UpdateLabel()
        {
            base.UpdateLabel();
            if (m_CaretVisible && m_TextComponent != null)
            {
                m_TextComponent.text = m_TextComponent.text.Insert(caretPosition, "|");
            }
        }
    }
}
