/*
 * Holds the scene objects and prefabs of the main menu, set in the inspector and read by the menu
 * manager as it builds and wires the menu; it has no behaviour of its own.
 */
using NorviMex.Tools.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace NorviMex.Tools.UI
{
    /// <summary>The parts of a main menu and the prefabs its manager builds it with.</summary>
    public class UIMainMenuReferences : MonoBehaviour
    {
        [Header("Header")]
        public LocalizationText title;
        public Image background;
        public Image companyLogo;

        [Header("Levels")]
        public GameObject levelsPanel;
        public Transform levelScrollContent;
        /// <summary>
        /// Instantiated once per activated level; it needs a LevelButton component.
        /// </summary>
        public GameObject levelButtonPrefab;
        public LocalizationText levelDescription;
        public Image levelImage;
        public Button startButton;
        public Button optionsButton;

        [Header("Options")]
        public GameObject optionsPanel;
        public Transform categoryButtonsParent;
        /// <summary>
        /// Needs an ImmersiveUI_OptionButton, a Toggle and a LocalizationText among its children,
        /// and categoryButtonsParent needs a ToggleGroup.
        /// </summary>
        public GameObject categoryButtonPrefab;
        public Transform categoryContentsParent;
        public GameObject categoryContentPrefab;
        public GameObject subCategoryPrefab;
        /// <summary>
        /// Each widget prefab should carry a UIParametterBehaviour, else the widget is built but
        /// not managed.
        /// </summary>
        public GameObject togglePrefab;
        public GameObject sliderPrefab;
        public GameObject textfieldPrefab;
        public GameObject dropdownPrefab;
        public Button applyButton;
        public Button defaultButton;
        public Button returnButton;

        [Header("Warnings (their No button closes them)")]
        public GameObject applyWarning;
        public Button applyYes;
        public GameObject defaultWarning;
        public Button defaultYes;
    }
}
