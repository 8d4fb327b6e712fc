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

        public override void OnSelect(BaseEventData eventData)
        {
            ActivateInputFieldInternal();
        }

        public override void OnDeselect(BaseEventData eventData)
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

        // The input field's UpdateLabel is not virtual: the caret goes into the label each frame, after its own update,
        // within what the label shows (a scrolled part of a long text may be shorter than the caret's index).
        protected override void LateUpdate()
        {
            base.LateUpdate();
            if (m_CaretVisible && m_TextComponent != null)
            {
                UpdateLabel();
                m_TextComponent.text = m_TextComponent.text.Insert(Mathf.Min(caretPosition, m_TextComponent.text.Length), "|");
            }
        }
    }
}
