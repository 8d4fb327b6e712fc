/*
 * Drives one level entry in the menu: Initialize prefixes its number, joins the scroll content's
 * toggle group, turns on if it is the saved selected level, and sets the localized level name.
 * Clicking, or the toggle turning on, selects the level through the manager; hovering calls
 * SetLevel instead.
 */
using UnityEngine;
using UnityEngine.UI;
using NorviMex.Tools.Localization;

namespace NorviMex.Tools.UI
{
    public class LevelButton : MonoBehaviour
    {
        public UIMainMenuManager manager;
        public int level;
        public LocalizationText localization;

        public void Initialize()
        {

            if (manager.MenuObject.levelNumber)
            {
                // Levels are zero-based, so level 2 shows "3 - " before its name.
                localization.AddBefore = (level + 1).ToString() + " - ";
            }

            if (manager.references.levelScrollContent.GetComponent<ToggleGroup>()!=null)
            {
                GetComponentInChildren<Toggle>().group = manager.references.levelScrollContent.GetComponent<ToggleGroup>();
            }

            if (level==UIPlayerPrefs.GetSelectedLevelID())
            {
                GetComponentInChildren<Toggle>().isOn = true;
            }

            localization.SetCode(manager.MenuObject.levels[level].levelName.Code, true);

        }

        public void SelectLevel()
        {
            manager.SelectLevel(level);
        }

        public void SelectLevel(bool value)
        {
            // Only the turning-on event selects, so a toggle switched off by its group triggers
            // nothing.
            if (value)
            {
                manager.SelectLevel(level);
            }
        }

        public void HoverLevel()
        {
            manager.SetLevel(level);
        }
    }

}
