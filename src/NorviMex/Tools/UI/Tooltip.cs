/*
 * Single persistent tooltip: the first instance registers as the static Instance and survives
 * scene loads, and later duplicates destroy themselves. Callers set plain or LanguageCode text
 * through the static Try helpers or the instance. The string overload of TrySetLocalizedText sets
 * plain text. Text is word-wrapped to _maxCharactersPerLine, then a coroutine waits
 * _timeBeforeShowing and fades the CanvasGroup in over _timeToGoOpaque. Localized text subscribes
 * to LanguageManager.LanguageChanged so it is re-read on a language switch.
 * _listeningToLanguageChange tracks that subscription so it is added once and removed by plain
 * text, ResetAndHide or destruction.
 */
using NorviMex.Tools.Localization;
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace NorviMex.Tools.UI
{
    public class Tooltip : MonoBehaviour
    {
        public static Tooltip Instance
        {
            get
            {
                return _instance;
            }
        }

        public string CurrentText
        {
            get
            {
                return _text.text;
            }
        }

        protected static Tooltip _instance;

        [SerializeField]
        protected Text _text;
        [SerializeField]
        protected CanvasGroup _canvasGroup;
        [SerializeField]
        protected int _maxCharactersPerLine = 25;
        [SerializeField]
        protected string _debugText;

        [Header("Timings")]
        [SerializeField]
        protected float _timeBeforeShowing = 1.5f;
        [SerializeField]
        protected float _timeToGoOpaque = 0.5f;

        protected LanguageCode _localizedText;
        protected bool _listeningToLanguageChange;

        protected Coroutine _showCoroutine;

        #region Init
        private void Awake()
        {
            if (_instance != null)
            {
                // A second instance removes its whole GameObject and stops, leaving the existing
                // Instance in place.
                Destroy(gameObject);
                return;
            }

            _instance = this;
            DontDestroyOnLoad(gameObject);

            // Starts with empty text and fully transparent.
            ResetAndHide();
        }

        private void Start()
        {
            // A non-blank _debugText is shown as plain text at start, which also starts the
            // delayed fade-in.
            if (!string.IsNullOrWhiteSpace(_debugText))
            {
                SetSimpleText(_debugText);
            }
        }

        private void OnDestroy()
        {
            // Only the registered instance clears the static field, so a destroyed duplicate
            // cannot unset the live one.
            if (_instance == this)
            {
                _instance = null;
            }

            // Unsubscribes so the static LanguageChanged event stops calling this destroyed
            // component.
            if (_listeningToLanguageChange)
            {
                RemoveLanguageChangeListener();
            }
        }
        #endregion

        #region Show/Hide Tooltip
        public static void TryResetAndHide()
        {
            if (_instance != null)
            {
                _instance.ResetAndHide();
            }
            else
            {
                UnityEngine.Debug.LogError("No Tooltip instance in scene");
            }
        }

        public void ResetAndHide()
        {
            if (_listeningToLanguageChange)
            {
                RemoveLanguageChangeListener();
            }

            // Stops a pending fade so it cannot raise alpha after the hide. Nulling the handle
            // lets ShowAfterDelay start a new fade later.
            if (_showCoroutine != null)
            {
                StopCoroutine(_showCoroutine);
                _showCoroutine = null;
            }

            _text.text = "";
            _localizedText = null;
            _canvasGroup.alpha = 0f;
        }
        #endregion

        #region Set Text
        public static void TrySetLocalizedText(string simpleText)
        {
            if (_instance != null)
            {
                _instance.SetSimpleText(simpleText);
            }
            else
            {
                UnityEngine.Debug.LogError("No Tooltip instance in scene");
            }
        }

        public void SetSimpleText(string simpleText)
        {
            if (_listeningToLanguageChange)
            {
                RemoveLanguageChangeListener();
            }

            // Null becomes an empty string, which ShowAfterDelay treats as nothing to show.
            _text.text = simpleText ?? "";
            _localizedText = null;
            WrapLines();
            ShowAfterDelay();
        }

        public static void TrySetLocalizedText(LanguageCode localizedText)
        {
            if (_instance != null)
            {
                _instance.SetLocalizedText(localizedText);
            }
            else
            {
                UnityEngine.Debug.LogError("No Tooltip instance in scene");
            }
        }

        /// <summary>
        /// Also the language-change handler's path, so a switch re-reads, re-wraps and possibly
        /// re-shows the same code.
        /// </summary>
        public void SetLocalizedText(LanguageCode localizedText)
        {
            _localizedText = localizedText;
            // LanguageCode converts implicitly to string here; a null code shows empty text.
            _text.text = localizedText == null ? "" : localizedText;
            WrapLines();

            // The guard stops the handler from being added twice, since OnLanguageChanged
            // re-enters this method.
            if (!_listeningToLanguageChange)
            {
                AddLanguageChangedListener();
            }

            ShowAfterDelay();
        }

        protected void ShowAfterDelay()
        {
            if (!string.IsNullOrWhiteSpace(CurrentText))
            {
                // Starts only when fully hidden and no fade is running. So new text on a visible
                // tooltip swaps in place without another delay. Repeated calls during the wait do
                // not restart the timer either, because alpha is still 0 but the coroutine handle
                // is set.
                if (_canvasGroup.alpha == 0f && _showCoroutine == null)
                {
                    _showCoroutine = StartCoroutine(ShowAfterDelayCoroutine());
                }
            }
            else
            {
                // Blank text hides immediately.
                _canvasGroup.alpha = 0f;
            }
        }

        //Wraps this.CurrentText with line breaks for every line above _maxCharactersPerLine
        protected void WrapLines()
        {
            if (string.IsNullOrWhiteSpace(CurrentText))
            {
                return;
            }

            // Whole text shorter than the limit needs no wrapping, so the split is skipped.
            if (CurrentText.Length < _maxCharactersPerLine)
            {
                return;
            }

            StringBuilder stringBuilder = new StringBuilder();

            // Existing line breaks are kept. Each Environment.NewLine-separated line is wrapped on
            // its own and rejoined with the same separator.
            string[] lines = CurrentText.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];
                if (line.Length < _maxCharactersPerLine)
                {
                    stringBuilder.Append(line);
                }
                else
                {
                    string[] words = line.Split(' ');
                    int charCount = 0;
                    for (int word = 0; word < words.Length; word++)
                    {
                        string wordLine = words[word];
                        int wordCharLength = wordLine.Length;
                        // Running length of the current output line: the word, plus one for the
                        // space before it when the line already has text.
                        charCount += (charCount > 0 ? 1 : 0) + wordCharLength;
                        // Overflow starts a new line holding just this word, and a word longer
                        // than the limit is not split. With a limit of 25, "The quick brown fox
                        // jumps over the lazy dog" breaks before "over". Reaching exactly 25 at
                        // "jumps" is allowed, but 25 + 1 + 4 = 30 is not.
                        if (charCount > _maxCharactersPerLine)
                        {
                            stringBuilder.Append(Environment.NewLine);
                            charCount = wordCharLength;
                        }
                        stringBuilder.Append(wordLine);
                        if (word < words.Length - 1)
                        {
                            stringBuilder.Append(" ");
                        }
                    }
                }

                if (i < lines.Length - 1)
                {
                    stringBuilder.Append(Environment.NewLine);
                }
            }

            _text.text = stringBuilder.ToString();
            // Rebuilds the text's layout at once so its size matches the wrapped text without
            // waiting for the next layout pass.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_text.transform as RectTransform);
        }
        #endregion

        #region Language Change Listener
        protected void AddLanguageChangedListener()
        {
            LanguageManager.LanguageChanged += OnLanguageChanged;
            _listeningToLanguageChange = true;
        }

        protected void RemoveLanguageChangeListener()
        {
            LanguageManager.LanguageChanged -= OnLanguageChanged;
            _listeningToLanguageChange = false;
        }

        protected void OnLanguageChanged()
        {
            // Re-applies the stored code so the text is re-read in the new language and
            // re-wrapped.
            SetLocalizedText(_localizedText);
        }
        #endregion

        #region Timings
        protected IEnumerator ShowAfterDelayCoroutine()
        {
            // Alpha is held at 0 for the whole wait.
            _canvasGroup.alpha = 0f;
            float timer = 0f;

            while (timer < _timeBeforeShowing)
            {
                yield return null;
                timer += Time.deltaTime;
            }

            // Carries the overshoot from the last wait frame into the fade. For example, a 1.5 s
            // wait that ends at 1.52 s starts the fade at 0.02.
            timer -= _timeBeforeShowing;

            while (timer < _timeToGoOpaque)
            {
                yield return null;
                timer += Time.deltaTime;
                // Mathf.Lerp clamps its factor, so a final frame that overshoots _timeToGoOpaque
                // still gives at most 1.
                _canvasGroup.alpha = Mathf.Lerp(0f, 1f, timer / _timeToGoOpaque);
            }
            // Forces full opacity. This also covers a zero or negative _timeToGoOpaque, where the
            // fade loop never runs.
            _canvasGroup.alpha = 1f;
            // Clearing the handle lets ShowAfterDelay start a new fade after the next hide.
            _showCoroutine = null;
        }
        #endregion
    }
}
