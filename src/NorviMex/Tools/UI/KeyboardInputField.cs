/*
 * Turns an input field into one that edits while the component is enabled and moves its caret with
 * horizontal scroll input. Selection follows the component's lifetime: enabling runs the base
 * select logic and raises onSelect with the current text, and disabling runs the base deselect
 * logic and raises onDeselect. Activation always edits in place and selects this object in the
 * current EventSystem. OnScroll moves the caret one character on each change of direction, then
 * repeats that move at a delay that shrinks the longer the same direction is held.
 */
using System;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace NorviMex.Tools.UI
{
    public class KeyboardInputField : InputFieldCustom, IScrollHandler
    {
        [Serializable]
        public class SelectionEvent : UnityEvent<string>
        {
        }

        /// <summary>
        /// Direction currently being repeated; NONE means no step has been taken since the last
        /// reset.
        /// </summary>
        protected enum DirectionEnum
        {
            NONE,
            LEFT,
            RIGHT
        }

        /// <summary>
        /// Scroll values strictly between -_deadzone and +_deadzone count as released and reset the
        /// repeat state; a value of exactly ±_deadzone still moves the caret.
        /// </summary>
        [SerializeField]
        [Range(0, 1)]
        protected float _deadzone = 0.1f;
        [SerializeField]
        protected float _minScrollingDelay = 0.05f;
        [SerializeField]
        protected float _maxScrollingDelay = 0.3f;
        /// <summary>
        /// Maps seconds held in one direction to a 0..1 blend from the maximum to the minimum
        /// delay; the default curve reaches 1 after 3 seconds.
        /// </summary>
        [SerializeField]
        protected AnimationCurve _scrollingDelayMinToMaxCurve = AnimationCurve.EaseInOut(0, 0, 3, 1);

        /// <summary>
        /// Seconds spent scrolling in the current direction, fed to the curve.
        /// </summary>
        protected float _scrollingTimer = 0;
        /// <summary>
        /// Seconds since the last repeated step; leftover time is kept after each step.
        /// </summary>
        protected float _scrollingDelayTimer = 0;
        protected DirectionEnum _scrollingDirection = DirectionEnum.NONE;

        [SerializeField]
        protected SelectionEvent m_OnSelect = new SelectionEvent();
        public SelectionEvent onSelect { get { return m_OnSelect; } set { SetPropertyUtility.SetClass(ref m_OnSelect, value); } }
        [SerializeField]
        protected SelectionEvent m_OnDeselect = new SelectionEvent();
        public SelectionEvent onDeselect { get { return m_OnDeselect; } set { SetPropertyUtility.SetClass(ref m_OnDeselect, value); } }

        /// <summary>
        /// Calls base.OnSelect directly because this class's own OnSelect override is empty.
        /// </summary>
        protected override void OnEnable() {
            base.OnSelect(null);
            onSelect?.Invoke(text);

        }

        protected override void OnDisable() {
            base.OnDeselect(null);
            onDeselect?.Invoke(text);
        }

		/// <summary>
		/// Left empty so event-system selection changes are ignored; the base handlers run only
		/// from OnEnable and OnDisable.
		/// </summary>
		public override void OnDeselect(BaseEventData eventData) {

		}

        public override void OnSelect(BaseEventData eventData) {

        }

        /// <summary>
        /// Returning false makes ActivateInputFieldInternal skip its touch keyboard branch unless a
        /// subclass overrides this.
        /// </summary>
        protected override bool TouchScreenKeyboardShouldBeUsed() {
            return false;
        }

        protected override bool InPlaceEditing() {
            return true;
        }

        protected override bool InPlaceEditingChanged() {
            // Activation sets m_TouchKeyboardAllowsInPlaceEditing to true, so this reports false
            // after it.
            return !m_TouchKeyboardAllowsInPlaceEditing;
        }

        protected override void ActivateInputFieldInternal() {
            // Without an EventSystem nothing is selected and input is not enabled.
            if (EventSystem.current == null) {
                return;
            }

            if (EventSystem.current.currentSelectedGameObject != gameObject) {
                EventSystem.current.SetSelectedGameObject(gameObject);
            }

            m_TouchKeyboardAllowsInPlaceEditing = true;

            if (TouchScreenKeyboardShouldBeUsed()) {
                if (input != null && input.touchSupported) {
                    TouchScreenKeyboard.hideInput = shouldHideMobileInput;
                }
                m_Keyboard = (inputType == InputType.Password)
                    ? TouchScreenKeyboard.Open(m_Text, keyboardType, false, multiLine, true, false, "", characterLimit)
                    : TouchScreenKeyboard.Open(m_Text, keyboardType, inputType == InputType.AutoCorrect, multiLine, false, false, "", characterLimit);

                if (!m_TouchKeyboardAllowsInPlaceEditing) {
                    MoveTextEnd(false);
                }
            }

            m_AllowInput = true;
            m_OriginalText = text;
            m_WasCanceled = false;
            SetCaretVisible();
            UpdateLabel();
        }

        public virtual void OnScroll(PointerEventData eventData) {
            float scroll = eventData.scrollDelta.x;
            if (scroll < _deadzone && scroll > -_deadzone) {
                _scrollingTimer = 0;
                _scrollingDelayTimer = 0;
                _scrollingDirection = DirectionEnum.NONE;
                return;
            }

            // A new direction moves one character at once and restarts both timers, so a reversal
            // never waits for the delay.
            if (scroll < 0 && _scrollingDirection != DirectionEnum.LEFT) {
                _scrollingTimer = 0;
                _scrollingDelayTimer = 0;
                _scrollingDirection = DirectionEnum.LEFT;
                MoveLeft(false, false);
                UpdateLabel();
                return;
            }

            if (scroll > 0 && _scrollingDirection != DirectionEnum.RIGHT) {
                _scrollingTimer = 0;
                _scrollingDelayTimer = 0;
                _scrollingDirection = DirectionEnum.RIGHT;
                MoveRight(false, false);
                UpdateLabel();
                return;
            }

            // Time.deltaTime is added once per call, so the timers track held time only when
            // OnScroll arrives every frame.
            _scrollingTimer += Time.deltaTime;
            _scrollingDelayTimer += Time.deltaTime;

            // With the default values, at 0 s held the curve gives 0 and the delay is 0.3 s, and
            // after 3 s it gives 1 and the delay is 0.05 s; Lerp clamps its blend, so the delay
            // stays within that range.
            float currentDelay = Mathf.Lerp(_maxScrollingDelay, _minScrollingDelay, _scrollingDelayMinToMaxCurve.Evaluate(_scrollingTimer));

            if (_scrollingDelayTimer > currentDelay) {
                // Subtracting the delay instead of zeroing the timer keeps leftover time, so the
                // repeat rate does not drift with frame length.
                _scrollingDelayTimer -= currentDelay;

                if (_scrollingDirection == DirectionEnum.LEFT) {
                    MoveLeft(false, false);
                } else {
                    MoveRight(false, false);
                }
                UpdateLabel();
            }
        }
    }
}
