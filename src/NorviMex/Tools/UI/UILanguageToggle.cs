using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace NorviMex.Tools.UI {
    public class UILanguageToggle : Toggle {
        public int languageID;
        public UILanguageChoice manager;

        // Called when this toggle is clicked
        public override void OnPointerClick(PointerEventData eventData)
        {
            base.OnPointerClick(eventData);

            // This is the ON state since the base default behaviour has already been done in base.OnPointerClick()
            // "return" if OFF state to not call manager.ValueChanged() twice when switching from toggle ON to another
            if (!isOn)
                return;

            if (manager != null)
                manager.ValueChanged(languageID);
        }

        public void OnValChanged()
        {

        }
    }
}
