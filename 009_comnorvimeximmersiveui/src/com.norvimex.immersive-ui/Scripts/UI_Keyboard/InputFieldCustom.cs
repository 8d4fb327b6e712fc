using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace NorviMex.Tools.UI
{
    /// <summary>
    /// An InputField whose inner workings (kept private in Unity's) its subclasses override and call: selection,
    /// the start of editing, the choice of the on-screen keyboard, the caret moves and the label. While editing, the
    /// label shows the caret as "|".
    /// </summary>
    public abstract class InputFieldCustom : InputField
    {
        protected TouchScreenKeyboard m_Keyboard;
        protected bool m_TouchKeyboardAllowsInPlaceEditing;
        protected bool m_AllowInput;
        protected string m_OriginalText = "";
        protected bool m_WasCanceled;
        private bool m_CaretVisible;

        protected abstract void OnEnable();

        protected abstract void OnDisable();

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

        protected abstract bool TouchScreenKeyboardShouldBeUsed();

        protected abstract bool InPlaceEditing();

        protected abstract bool InPlaceEditingChanged();

        protected abstract void ActivateInputFieldInternal();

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
