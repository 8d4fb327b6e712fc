/*
 * Shows or hides the assigned option content GameObject to match the bool passed to
 * OptionSelected.
 */
using UnityEngine;

namespace NorviMex.Tools.UI
{
    public class ImmersiveUI_OptionButton : MonoBehaviour
    {
        public GameObject immersive_UI_OptionContent;

        public void OptionSelected(bool onOff)
        {
            immersive_UI_OptionContent.SetActive(onOff);
        }
    }
}
