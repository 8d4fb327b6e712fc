/*
 * Defines a menu ScriptableObject asset, created from the ImmersiveUI/Menu Object menu, and the
 * serializable data classes nested in it. The asset holds levels, option categories split into
 * subcategories of parametters, and in-game event categories. The classes hold data only; display
 * texts are LanguageCode values, and most entries carry an activated flag. Parametter and
 * IngameEventData keep the fields for every widget kind side by side: toggle, slider, text,
 * dropdown and custom prefab. The UI behaviour components read a Parametter's parametterID and its
 * per-widget defaults.
 */
using NorviMex.Tools.Localization;
using System.Collections.Generic;
using UnityEngine;

namespace NorviMex.Tools.UI
{
    [CreateAssetMenu(fileName = "MenuObject", menuName = "ImmersiveUI/Menu Object", order = 1)]
    public class ImmersiveUI_MenuObject : ScriptableObject
    {
        public LanguageCode simulationTitle;
        public Sprite background;
        public Sprite companyLogo;

        public List<Level> levels = new List<Level>();
        public bool levelNumber = true;
        
        public List<Option_Category> options = new List<Option_Category>();

        public List<EventCategoryData> ingameEventCategories = new List<EventCategoryData>();
    }

    [System.Serializable]
    public class Level
    {
        public Sprite image;
        public bool activated = true;
        public LanguageCode levelName = new LanguageCode();
        public LanguageCode levelDescription = new LanguageCode();
        public string levelID = "";
    }

    [System.Serializable]
    public class Option_Category
    {
        public bool custom;

        public GameObject customPrefab;

        public bool activated = true;

        public LanguageCode optionName = new LanguageCode();

        public List<Option_SubCategory> subCategories = new List<Option_SubCategory>();
    }

    [System.Serializable]
    public class Option_SubCategory
    {
        public bool activated = true;

        public LanguageCode subcategoryName = new LanguageCode();

        public List<Parametter> parametters = new List<Parametter>();
    }

    [System.Serializable]
    public class Parametter
    {
        /// <summary>
        /// Used by the UIParametterBehaviour subclasses as the UIPlayerPrefs key for this setting.
        /// </summary>
        public string parametterID; //player prefs Line
        public bool activated = true;

        public ImmersiveUI_ParametterType type;
        public LanguageCode parametterName = new LanguageCode();
        /// <summary>
        /// Defaults to Everything.
        /// </summary>
        public ImmersiveUI_PlatformType allowedPlatforms = ImmersiveUI_PlatformType.Everything;
        
        public bool generateParametterID = true;
        public List<string> blockingPasswords = new List<string>(); //Other parametters using the same entered value in their textfield that block this parametter from being applied

        /// <summary>
        /// Default for the toggle behaviour, used when nothing is stored and on ResetValue.
        /// </summary>
        public bool toggleValue;

        //Slider
        public float sliderValue = 0.5f;
        public bool sliderInt;
        public float sliderMin;
        public float sliderMax = 1f;

        //TextField
        public bool textIsPassword;
        /// <summary>
        /// Passed to CYDATO.Instance.EnteredPassword by the text field behaviour when
        /// textIsPassword is set.
        /// </summary>
        public List<string> acceptedPasswords = new List<string>();
        /// <summary>
        /// Default text for non-password fields, used when nothing is stored and on ResetValue.
        /// </summary>
        public string textValue = "";

        //Dropdown
        public int dropdownValue;
        /// <summary>
        /// UIDropdownBehaviour writes entry i onto the Dropdown's option i, so the Dropdown needs
        /// at least as many options as this list has. Each LanguageCode is converted implicitly to
        /// string.
        /// </summary>
        public List<LanguageCode> dropdownOptions = new List<LanguageCode>();

        //Custom
        public GameObject customPrefab;
    }

    [System.Serializable]
    public class EventCategoryData
    {
        public bool displayName = true;
        public LanguageCode categoryName = new LanguageCode();
        public List<IngameEventData> events = new List<IngameEventData>();
    }

    [System.Serializable]
    public class IngameEventData
    {
        public ImmersiveUI_IngameEventType type;

        public int eventID;

        public LanguageCode eventName = new LanguageCode();
        /// <summary>
        /// Defaults to Everything.
        /// </summary>
        public ImmersiveUI_PlatformType allowedPlatforms = ImmersiveUI_PlatformType.Everything;

        public bool closeIngameMenuOnClick;

        //Toggle
        public bool toggleValue;

        //Slider
        public float sliderValue = 0.5f;
        public bool sliderInt;
        public float sliderMin;
        public float sliderMax = 1f;

        //Text
        public string textValue;

        //Dropdown
        public int dropdownValue;
        /// <summary>
        /// Labels for the dropdown options, one LanguageCode per option.
        /// </summary>
        public List<LanguageCode> dropdownOptions = new List<LanguageCode>();

        //Custom
        public GameObject customPrefab;
    }
}
