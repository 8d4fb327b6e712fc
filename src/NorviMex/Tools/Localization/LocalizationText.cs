/*
 * Writes AddBefore plus the current-language sentence of its code into the sibling Text. It
 * refreshes on enable, on each language change while enabled, and on SetCode when asked; setting
 * AddBefore alone does not refresh.
 */
using UnityEngine;
using UnityEngine.UI;

namespace NorviMex.Tools.Localization
{
    /// <summary>Shows a sentence, after a prefix, on the Text beside it and follows the language changes.</summary>
    [RequireComponent(typeof(Text))]
    public class LocalizationText : MonoBehaviour
    {
        [SerializeField] private LanguageCode code = new LanguageCode();
        private Text _text;

        /// <summary>Shown before the sentence.</summary>
        public string AddBefore { get; set; } = "";

        private void Awake()
        {
            _text = GetComponent<Text>();
        }

        private void OnEnable()
        {
            Refresh();
            LanguageManager.LanguageChanged += Refresh;
        }

        private void OnDisable()
        {
            LanguageManager.LanguageChanged -= Refresh;
        }

        public void SetCode(int code, bool refresh)
        {
            this.code = new LanguageCode(code);
            if (refresh)
            {
                Refresh();
            }
        }

        private void Refresh()
        {
            // Adding the LanguageCode to a string converts it through its implicit string
            // operator, so an unknown code leaves only the prefix.
            _text.text = AddBefore + code;
        }
    }
}
