using UnityEngine;
using UnityEngine.UI;
using NorviMex.Tools.Localization;

namespace NorviMex.Tools.UI
{
    public class UILanguageChoice : MonoBehaviour
    {
        string[] languagesNames;

        public RectTransform container;
        public RectTransform mask;
        public GameObject itemPrefab;

        /// <summary>
        /// Optional: Image on the language button (e.g. parent Toggle) that shows the current language flag.
        /// Assign in Inspector. Flags from LanguageManager.GetFlag(). If the flag is missing, the original sprite is kept.
        /// </summary>
        public Image toggleFlagImage;

        private Sprite _cachedOriginalFlagSprite;

        void Start()
        {
            if (toggleFlagImage != null)
            {
                _cachedOriginalFlagSprite = toggleFlagImage.sprite;
            }

            // Get the name of each language, and create a button for each one of them
            languagesNames = LanguageManager.GetLanguagesName();
            System.Array.Sort(languagesNames);
            for(int i = 0; i < languagesNames.Length; i++) {
                GameObject language = Instantiate(itemPrefab, container);
                UILanguageToggle languageToggle = language.GetComponent<UILanguageToggle>();
                languageToggle.group = container.GetComponent<ToggleGroup>();
                languageToggle.manager = this;
                languageToggle.languageID = i;
                Sprite flag = null;
                string rawLangName = languagesNames[i];
                if (rawLangName.Length < 3)
                {
                    Debug.LogError("A language has been ignored, name length too short");
                    Destroy(language);
                    continue;
                }

                // First letter in upper case since it will be the button text
                language.GetComponentInChildren<Text>().text = rawLangName[0].ToString().ToUpper()+rawLangName.Substring(1);

                // Turn on the toggle if CurrentLanguage is this one
                languageToggle.isOn = languagesNames[i] == LanguageManager.CurrentLanguage.ToString();

                flag = LanguageManager.GetFlag(languagesNames[i]);

                // If the flag exists, set it to the item image on the toggle
                if(flag != null) {
                    foreach (Image itemImage in language.GetComponentsInChildren<Image>())
                    {
                        if(itemImage.name == "Item Image")
                        {
                            itemImage.sprite = flag;
                        }
                    }
                    // Make the flag appear on the button when it's the currently selected language
                    if (toggleFlagImage != null && languageToggle.isOn)
                        toggleFlagImage.sprite = flag;
                }
            }

            container.offsetMin = new Vector2(container.offsetMin.x, -45 * (languagesNames.Length + 1));
        }

        public void ToggleVisibility(bool on)
        {
            if (!on)
            {
                container.parent = mask;
            }
            else
            {
                container.parent = GetComponent<RectTransform>();
                container.SetSiblingIndex(0);
            }
        }

        public void ValueChanged(int index)
        {
            LanguageManager.CurrentLanguage = languagesNames[index];

            // Optional: update toggle flag only. If no flag is found for CurrentLanguage, the original sprite is restored.
            if (toggleFlagImage != null)
            {
                Sprite current = LanguageManager.GetFlag(LanguageManager.CurrentLanguage);
                toggleFlagImage.sprite = current != null ? current : _cachedOriginalFlagSprite;
            }
        }
    }
}
