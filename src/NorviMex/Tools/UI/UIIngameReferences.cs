/*
 * Holds the in-game menu's panel, the parent and prefab for its categories, its font and one
 * prefab per built-in entry type; GetPrefabForEventType picks the prefab that an entry of a given
 * type is built from.
 */
using UnityEngine;

namespace NorviMex.Tools.UI
{
    /// <summary>The parts of an in-game menu and the prefabs its entries are made from.</summary>
    public class UIIngameReferences : MonoBehaviour
    {
        public GameObject panel;
        public Transform categoriesParent;
        public UIIngameEventsContainer categoryPrefab;
        public Font font;

        [Header("Entry prefabs")]
        public GameObject buttonPrefab;
        public GameObject togglePrefab;
        public GameObject sliderPrefab;
        public GameObject textPrefab;
        public GameObject dropdownPrefab;

        /// <summary>
        /// Each built-in type maps to the prefab set on this component and ignores customPrefab
        /// even when one is passed; any other type returns customPrefab, which may be null.
        /// </summary>
        public GameObject GetPrefabForEventType(ImmersiveUI_IngameEventType type, GameObject customPrefab)
        {
            switch (type)
            {
                case ImmersiveUI_IngameEventType.Button:
                    return buttonPrefab;
                case ImmersiveUI_IngameEventType.Toggle:
                    return togglePrefab;
                case ImmersiveUI_IngameEventType.Slider:
                    return sliderPrefab;
                case ImmersiveUI_IngameEventType.Text:
                    return textPrefab;
                case ImmersiveUI_IngameEventType.Dropdown:
                    return dropdownPrefab;
                default:
                    return customPrefab;
            }
        }
    }
}
