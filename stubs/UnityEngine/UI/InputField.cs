// Stand-in for Unity's InputField: keeps its text and caret, fires onValueChanged while typing and
// onEndEdit when editing ends; its text component shows the text, or the placeholder when empty.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public enum ContentType { Standard = 0, Autocorrected = 1, IntegerNumber = 2, DecimalNumber = 3, Alphanumeric = 4, Name = 5, EmailAddress = 6, Password = 7, Pin = 8, Custom = 9 }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] protected Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] private ContentType m_ContentType;
        [SerializeField] private int m_CharacterLimit;
        [SerializeField] protected string m_Text = "";
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        protected int m_CaretPosition;
        private bool m_Focused;

        public Text textComponent { get => m_TextComponent; set { m_TextComponent = value; UpdateLabel(); } }
        public Graphic placeholder { get => m_Placeholder; set { m_Placeholder = value; UpdateLabel(); } }
        public ContentType contentType { get => m_ContentType; set => m_ContentType = value; }
        public int characterLimit { get => m_CharacterLimit; set => m_CharacterLimit = value; }
        public bool isFocused => m_Focused;
        /// <summary>
        /// Always false in this stub, unlike Unity, where it is true whenever the line type is not
        /// single line; the stub has no line type.
        /// </summary>
        public bool multiLine => false;
        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }
        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public string text
        {
            get => m_Text;
            set => SetText(value, true);
        }

        public int caretPosition
        {
            get => m_CaretPosition;
            set => m_CaretPosition = Mathf.Clamp(value, 0, m_Text.Length);
        }

        public enum InputType { Standard = 0, AutoCorrect = 1, Password = 2 }

        // How an on-screen keyboard would show and type; there is none here (see TouchScreenKeyboard).
        public bool shouldHideMobileInput { get; set; }
        public TouchScreenKeyboardType keyboardType { get; set; }
        public InputType inputType { get; set; }

        // The input module's input, which tells whether a touch screen is there.
        protected BaseInput input => EventSystem.current != null && EventSystem.current.currentInputModule != null ? EventSystem.current.currentInputModule.input : null;

        public void SetTextWithoutNotify(string input) => SetText(input, false);

        /// <summary>
        /// Only the character limit is applied here, unlike Unity, which also filters the
        /// characters by the field's content type and character validation, so text such as letters
        /// in an IntegerNumber field is kept as given.
        /// </summary>
        protected virtual void SetText(string value, bool sendCallback)
        {
            value = value ?? "";
            if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit) value = value.Substring(0, m_CharacterLimit);
            if (m_Text == value) return;
            m_Text = value;
            m_CaretPosition = Mathf.Clamp(m_CaretPosition, 0, m_Text.Length);
            UpdateLabel();
            if (sendCallback) m_OnValueChanged.Invoke(m_Text);
        }

        protected virtual void Start() => UpdateLabel();

        public void ForceLabelUpdate() => UpdateLabel();

        // Each frame, after the updates.
        protected virtual void LateUpdate() { }

        // What the label shows: the text (masked for passwords), or the placeholder when empty.
        protected void UpdateLabel()
        {
            if (m_Placeholder != null) m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
            if (m_TextComponent != null)
                m_TextComponent.text = m_ContentType == ContentType.Password || m_ContentType == ContentType.Pin ? new string('*', m_Text.Length) : m_Text;
        }

        /// <summary>
        /// Focus takes effect at once in this stub, unlike Unity, which activates the field on its
        /// next LateUpdate.
        /// </summary>
        public void ActivateInputField()
        {
            if (!IsInteractable()) return;
            m_Focused = true;
            m_CaretPosition = m_Text.Length;
        }

        /// <summary>
        /// Only a direct call ends editing here: this InputField does not override OnDeselect,
        /// unlike Unity, where deselecting the field deactivates it and sends onEndEdit.
        /// </summary>
        public void DeactivateInputField()
        {
            if (!m_Focused) return;
            m_Focused = false;
            m_OnEndEdit.Invoke(m_Text);
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable())
            {
                Select();
                ActivateInputField();
            }
        }

        /// <summary>What typing a whole entry does: focus, the characters, then leaving the field.</summary>
        public void TypeText(string input)
        {
            ActivateInputField();
            if (!m_Focused) return;
            SetText(input, true);
            m_CaretPosition = m_Text.Length;
            DeactivateInputField();
        }
    }
}
