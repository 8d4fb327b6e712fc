/*
 * Builds the main menu from a menu object, on Setup when the component is active or else on Start,
 * and then wires its buttons. Each activated level gets a button, and each activated category gets
 * a button and a hidden content panel filled with subcategory headers and widgets for the
 * activated options allowed on the platform. Apply, ResetToDefault, Return and RefreshPaswords all
 * walk the list of widgets. The static changed flag, cleared by these methods, tells Return
 * whether there are edits to undo.
 */
using System.Collections.Generic;
using System.Linq;
using NorviMex.Tools.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace NorviMex.Tools.UI
{
    /// <summary>
    /// Builds the main menu from the menu object: the level list, and the options (per category and subcategory)
    /// as widgets that save to PlayerPrefs. Apply saves them, default restores their default values, and return
    /// cancels the changes not applied. Options guarded by passwords show once one of them is entered.
    /// </summary>
    public class UIMainMenuManager : MonoBehaviour
    {
        // True when an option was changed since the last apply, default or cancel.
        public static bool changed;

        public UIMainMenuReferences references;

        protected ImmersiveUI_MenuObject _menuObject;
        public ImmersiveUI_MenuObject MenuObject => _menuObject;

        protected ImmersiveUI_PlatformType _platform;
        protected bool _built;
        /// <summary>
        /// Only widgets whose behaviour exists and is not self-managed are listed; the others are
        /// built but never saved, reset or hidden by passwords.
        /// </summary>
        protected List<UIParametterBehaviour> _parametters = new List<UIParametterBehaviour>();
        /// <summary>
        /// Starts empty, so Build hides every password-guarded option until RefreshPaswords is
        /// called with a matching password.
        /// </summary>
        protected List<string> _passwords = new List<string>();

        // The menu is built once it shows (the first time it starts): its widgets need to be active to set themselves up.
        public void Setup(ImmersiveUI_MenuObject menuObject, ImmersiveUI_PlatformType platform)
        {
            _menuObject = menuObject;
            _platform = platform;
            // When inactive, Start builds the menu later instead; _built keeps Start from building
            // again after Setup already did.
            if (isActiveAndEnabled)
            {
                Build();
            }
        }

        private void Start()
        {
            // Without a prior Setup there is no menu object and nothing is built; a later Setup
            // while active builds then.
            if (_menuObject != null && !_built)
            {
                Build();
            }
        }

        protected void Build()
        {
            _built = true;
            references.title.SetCode(_menuObject.simulationTitle.Code, true);
            references.background.sprite = _menuObject.background;
            references.companyLogo.sprite = _menuObject.companyLogo;

            for (int i = 0; i < _menuObject.levels.Count; i++)
            {
                // The button keeps the level's index in the full list, not among the activated
                // ones, so SelectLevel and SetLevel index _menuObject.levels directly; e.g. with
                // level 0 off and level 1 on, the only button holds 1.
                if (_menuObject.levels[i].activated)
                {
                    LevelButton levelButton = Instantiate(references.levelButtonPrefab, references.levelScrollContent).GetComponent<LevelButton>();
                    levelButton.name = _menuObject.levels[i].levelID;
                    levelButton.manager = this;
                    levelButton.level = i;
                    levelButton.Initialize();
                }
            }

            foreach (Option_Category category in _menuObject.options.Where(c => c.activated))
            {
                // A custom category uses its own prefab as content and gets nothing from the loop
                // below, whose filter is false for every subcategory when category.custom is set.
                GameObject content = Instantiate(category.custom ? category.customPrefab : references.categoryContentPrefab, references.categoryContentsParent);
                GameObject categoryButton = Instantiate(references.categoryButtonPrefab, references.categoryButtonsParent);
                categoryButton.GetComponent<ImmersiveUI_OptionButton>().immersive_UI_OptionContent = content;
                categoryButton.GetComponentInChildren<LocalizationText>(true).SetCode(category.optionName.Code, true);
                // Sharing the parent's toggle group keeps at most one category button on at a
                // time.
                categoryButton.GetComponent<Toggle>().group = references.categoryButtonsParent.GetComponent<ToggleGroup>();

                foreach (Option_SubCategory subCategory in category.subCategories.Where(s => s.activated && !category.custom))
                {
                    Instantiate(references.subCategoryPrefab, content.transform).GetComponentInChildren<LocalizationText>(true).SetCode(subCategory.subcategoryName.Code, true);
                    // HasFlag passes when the option's allowed platforms contain every bit of the
                    // current platform; a platform value of zero passes for every option.
                    foreach (Parametter parametter in subCategory.parametters.Where(p => p.activated && p.allowedPlatforms.HasFlag(_platform)))
                    {
                        AddParametter(parametter, content.transform);
                    }
                }
                // Hidden only after its widgets were added, since they set themselves up while
                // active.
                content.SetActive(false);
            }

            references.startButton.onClick.AddListener(StartClic);
            references.optionsButton.onClick.AddListener(() => ShowOptions(true));
            // Apply and default only open a confirmation; their Yes buttons do the work, and
            // ShowOptions closes both warnings.
            references.applyButton.onClick.AddListener(() => references.applyWarning.SetActive(true));
            references.applyYes.onClick.AddListener(Apply);
            references.defaultButton.onClick.AddListener(() => references.defaultWarning.SetActive(true));
            references.defaultYes.onClick.AddListener(ResetToDefault);
            references.returnButton.onClick.AddListener(Return);

            // The menu opens on the levels panel with both warnings closed.
            ShowOptions(false);
            RefreshPaswords(_passwords);
            // Cleared last, so the menu starts with no pending change whatever building the
            // widgets did.
            changed = false;
        }

        protected void AddParametter(Parametter parametter, Transform parent)
        {
            // Unknown types use the option's custom prefab; if it is null, Instantiate throws.
            GameObject prefab = parametter.type switch
            {
                ImmersiveUI_ParametterType.Toggle => references.togglePrefab,
                ImmersiveUI_ParametterType.Slider => references.sliderPrefab,
                ImmersiveUI_ParametterType.TextField => references.textfieldPrefab,
                ImmersiveUI_ParametterType.Dropdown => references.dropdownPrefab,
                _ => parametter.customPrefab
            };
            GameObject widget = Instantiate(prefab, parent);
            widget.name = parametter.parametterID;
            UIParametterBehaviour behaviour = widget.GetComponent<UIParametterBehaviour>();
            // A widget without the behaviour, or one that manages itself, keeps only its name: no
            // label, range or options, and it is not listed.
            if (behaviour == null || behaviour.selfManaged)
            {
                return;
            }
            behaviour.parametter = parametter;
            LocalizationText label = widget.GetComponentInChildren<LocalizationText>(true);
            if (label != null)
            {
                label.SetCode(parametter.parametterName.Code, true);
            }

            if (behaviour is UISliderBehaviour slider)
            {
                slider.slider.minValue = parametter.sliderMin;
                slider.slider.maxValue = parametter.sliderMax;
                slider.slider.wholeNumbers = parametter.sliderInt;
            }
            else if (behaviour is UIDropdownBehaviour dropdown)
            {
                dropdown.dropdown.ClearOptions();
                // The old entries are cleared first so only the option's own entries remain, each
                // cast to string.
                dropdown.dropdown.AddOptions(parametter.dropdownOptions.Select(option => (string)option).ToList());
            }

            _parametters.Add(behaviour);
            // Loading and then saving at once writes the loaded value back, so the stored and
            // shown values match before any edit.
            behaviour.LoadValue();
            behaviour.SaveValue();
        }

        // Shows the options guarded by one of the entered passwords, hides the other guarded ones.
        public void RefreshPaswords(List<string> passwords)
        {
            _passwords = passwords;
            foreach (UIParametterBehaviour behaviour in _parametters)
            {
                // Options with no blocking password are never shown or hidden here.
                if (behaviour.parametter.blockingPasswords.Count > 0)
                {
                    // Shown when any of its passwords was entered; e.g. guarded by A and B with
                    // only B entered, it shows.
                    behaviour.gameObject.SetActive(behaviour.parametter.blockingPasswords.Any(passwords.Contains));
                }
            }
        }

        // The level chosen in the list: it is saved and will be started.
        public void SelectLevel(int level)
        {
            // The index in the levels list is saved, not the level's ID.
            UIPlayerPrefs.SaveSelectedLevelID(level);
            SetLevel(level);
        }

        // The level pointed at: its description and image are shown.
        public void SetLevel(int level)
        {
            // level must be a valid index into the full levels list, activated or not.
            Level shown = _menuObject.levels[level];
            references.levelDescription.SetCode(shown.levelDescription.Code, true);
            references.levelImage.sprite = shown.image;
        }

        public void ShowOptions(bool show)
        {
            references.levelsPanel.SetActive(!show);
            references.optionsPanel.SetActive(show);
            references.applyWarning.SetActive(false);
            references.defaultWarning.SetActive(false);
        }

        public void Apply()
        {
            _parametters.ForEach(p => p.SaveValue());
            changed = false;
            references.applyWarning.SetActive(false);
        }

        public void ResetToDefault()
        {
            // Every value is reset before any is saved, so the defaults are what gets stored.
            _parametters.ForEach(p => p.ResetValue());
            _parametters.ForEach(p => p.SaveValue());
            changed = false;
            references.defaultWarning.SetActive(false);
        }

        // Back to the levels; the changes not applied are cancelled.
        public void Return()
        {
            // Without a pending change the widgets are left as they are.
            if (changed)
            {
                _parametters.ForEach(p => p.SoftResetValue());
                changed = false;
            }
            ShowOptions(false);
        }

        protected void StartClic()
        {
            Get.Event.Trigger(new OnStartClic());
        }
    }
}
