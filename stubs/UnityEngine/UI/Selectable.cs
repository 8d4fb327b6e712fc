// Stand-in for Unity's UI widgets: each keeps its state and fires its UnityEvents; the host's
// "click" and "type" commands drive them as a pointer and a keyboard would.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;

        public bool interactable
        {
            get => m_Interactable;
            set => m_Interactable = value;
        }

        public Graphic targetGraphic
        {
            get => m_TargetGraphic;
            set => m_TargetGraphic = value;
        }

        public Image image
        {
            get => m_TargetGraphic as Image;
            set => m_TargetGraphic = value;
        }

        /// <summary>
        /// Any CanvasGroup above with interactable off blocks the widget in this stub, unlike
        /// Unity, where a group with ignoreParentGroups set stops the search at that group.
        /// </summary>
        public virtual bool IsInteractable()
        {
            foreach (CanvasGroup group in GetComponentsInParent<CanvasGroup>())
                if (!group.interactable) return false;
            return m_Interactable;
        }

        public virtual void Select()
        {
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
        }

        /// <summary>What a pointer click on the widget does.</summary>
        public virtual void OnPointerClick(PointerEventData eventData) { }

        /// <summary>What the event system's selection and deselection of the widget do.</summary>
        public virtual void OnSelect(BaseEventData eventData) { }

        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get => m_OnClick;
            set => m_OnClick = value;
        }

        /// <summary>
        /// The pointer button is ignored in this stub, unlike Unity, where only a left-button click
        /// invokes onClick. Toggle's click likewise ignores it.
        /// </summary>
        public override void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleGroup m_Group;
        public Graphic graphic;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                m_Group?.UnregisterToggle(this);
                m_Group = value;
                if (value != null && isActiveAndEnabled) value.RegisterToggle(this);
                if (value != null && m_IsOn && isActiveAndEnabled) value.NotifyToggleOn(this);
            }
        }

        public bool isOn
        {
            get => m_IsOn;
            set => Set(value, true);
        }

        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        /// <summary>
        /// Setting isOn to false always switches the toggle off in this stub, unlike Unity, which
        /// keeps the last toggle of a group on when allowSwitchOff is false. Only a click is
        /// refused here.
        /// </summary>
        private void Set(bool value, bool notify)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && isActiveAndEnabled && m_IsOn) m_Group.NotifyToggleOn(this, notify);
            if (notify) onValueChanged.Invoke(m_IsOn);
        }

        protected virtual void OnEnable()
        {
            if (m_Group == null) return;
            m_Group.RegisterToggle(this);
            if (m_IsOn) m_Group.NotifyToggleOn(this);
        }

        protected virtual void OnDisable() => m_Group?.UnregisterToggle(this);

        public override void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            if (m_IsOn && m_Group != null && !m_Group.allowSwitchOff) return;
            isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] private bool m_AllowSwitchOff;
        private readonly List<Toggle> m_Toggles = new List<Toggle>();

        public bool allowSwitchOff
        {
            get => m_AllowSwitchOff;
            set => m_AllowSwitchOff = value;
        }

        public void RegisterToggle(Toggle toggle)
        {
            if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle);
        }

        public void UnregisterToggle(Toggle toggle) => m_Toggles.Remove(toggle);

        /// <summary>
        /// A toggle that is not registered is accepted here, unlike Unity, which throws an
        /// ArgumentException for a toggle that is not in the group.
        /// </summary>
        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            foreach (Toggle other in m_Toggles.ToArray())
                if (other != toggle)
                {
                    if (sendCallback) other.isOn = false;
                    else other.SetIsOnWithoutNotify(false);
                }
        }

        public IEnumerable<Toggle> ActiveToggles() => m_Toggles.Where(t => t.isOn);
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] protected float m_Value;
        public SliderEvent onValueChanged = new SliderEvent();

        /// <summary>
        /// Changing the range re-clamps the value without invoking onValueChanged in this stub,
        /// unlike Unity, where the clamped value is set with the callback. For example, a value of
        /// 0.8 with maxValue set to 0.5 becomes 0.5 silently here. maxValue and wholeNumbers behave
        /// the same way.
        /// </summary>
        public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value, false); } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value, false); } }
        public bool wholeNumbers { get => m_WholeNumbers; set { m_WholeNumbers = value; Set(m_Value, false); } }

        public float value
        {
            get => m_WholeNumbers ? Mathf.Round(m_Value) : m_Value;
            set => Set(value, true);
        }

        public float normalizedValue
        {
            get => Mathf.Approximately(m_MinValue, m_MaxValue) ? 0f : Mathf.InverseLerp(m_MinValue, m_MaxValue, value);
            set => this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value);
        }

        public void SetValueWithoutNotify(float input) => Set(input, false);

        protected virtual void Set(float input, bool sendCallback)
        {
            float clamped = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_WholeNumbers) clamped = Mathf.Round(clamped);
            if (m_Value == clamped) return;
            m_Value = clamped;
            if (sendCallback) onValueChanged.Invoke(clamped);
        }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }
        public enum FillMethod { Horizontal = 0, Vertical = 1, Radial90 = 2, Radial180 = 3, Radial360 = 4 }
        public enum Origin360 { Bottom = 0, Right = 1, Top = 2, Left = 3 }

        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Type m_Type;
        [SerializeField] private FillMethod m_FillMethod = FillMethod.Radial360;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Type type { get => m_Type; set => m_Type = value; }
        public FillMethod fillMethod { get => m_FillMethod; set => m_FillMethod = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        public bool fillClockwise { get; set; } = true;
        public int fillOrigin { get; set; }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;
            [SerializeField] private Sprite m_Image;

            public OptionData() { }
            public OptionData(string text) { m_Text = text; }
            public OptionData(Sprite image) { m_Image = image; }
            public OptionData(string text, Sprite image) { m_Text = text; m_Image = image; }

            public string text { get => m_Text; set => m_Text = value; }
            public Sprite image { get => m_Image; set => m_Image = value; }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] private Text m_CaptionText = null;
        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private int m_Value;
        public DropdownEvent onValueChanged = new DropdownEvent();

        public List<OptionData> options
        {
            get => m_Options;
            set { m_Options = value; RefreshShownValue(); }
        }

        public int value
        {
            get => m_Value;
            set => Set(value, true);
        }

        public void SetValueWithoutNotify(int input) => Set(input, false);

        private void Set(int input, bool sendCallback)
        {
            int clamped = m_Options.Count == 0 ? 0 : Mathf.Clamp(input, 0, m_Options.Count - 1);
            if (m_Value == clamped) return;
            m_Value = clamped;
            RefreshShownValue();
            if (sendCallback) onValueChanged.Invoke(m_Value);
        }

        public void AddOptions(List<OptionData> options) { m_Options.AddRange(options); RefreshShownValue(); }
        public void AddOptions(List<string> options) => AddOptions(options.Select(o => new OptionData(o)).ToList());
        public void AddOptions(List<Sprite> options) => AddOptions(options.Select(o => new OptionData(o)).ToList());

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        // The opened list is not modelled: there is nothing to close.
        public void Hide() { }

        public void RefreshShownValue()
        {
            OptionData shown = m_Options.Count > 0 ? m_Options[Mathf.Clamp(m_Value, 0, m_Options.Count - 1)] : new OptionData();
            if (m_CaptionText != null) m_CaptionText.text = shown.text ?? "";
        }

        // A click picks the next option here, as choosing in the opened list would.
        public override void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable() && m_Options.Count > 0) value = (m_Value + 1) % m_Options.Count;
        }
    }
}

namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;

        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public bool blocksRaycasts { get => m_BlocksRaycasts; set => m_BlocksRaycasts = value; }
    }
}
