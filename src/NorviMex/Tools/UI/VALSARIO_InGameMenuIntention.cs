/*
 * A ScriptableObject that holds which controller button opens the in-game menu, on which hands,
 * and whether it opens on press or release. ApplyIntention looks up a named intention in the
 * current control scheme of VALSARIO_ControllersData.Instance and copies its four settings onto a
 * UIIngameManager. A blank name returns quietly. A missing data asset, control scheme or intention
 * logs an error and leaves the menu unchanged.
 */
using UnityEngine;
using NorviMex.Tools.VALSARIO;

namespace NorviMex.Tools.UI
{
    /// <summary>
    /// For in-game menu tied to a specific device
    /// </summary>
    [System.Serializable]
    [CreateAssetMenu(menuName = "Tools/VALSARIO/InGame Menu Intention", fileName = "New InGameMenuIntention")]
    public class VALSARIO_InGameMenuIntention : VALSARIO_InteractionIntention
    {
        public VALSARIO_ControllerEvents.ButtonAlias showButtonAlias = VALSARIO_ControllerEvents.ButtonAlias.Primary2DAxisClick;
        [UnityEngine.Tooltip("If true show IG Menu on press of button, if false show it on release of button")]
        public bool showButtonOnPress;
        public bool showButtonOnLeftHand;
        /// <summary>
        /// By default only the right hand opens the menu.
        /// </summary>
        public bool showButtonOnRightHand = true;

        /// <summary>
        /// Applies an InGameMenu intention from VALSARIO_ControllersData on an UIIngameManager
        /// </summary>
        public static void ApplyIntention(UIIngameManager ingameMenu, string intentionName)
        {
            // A blank or whitespace name returns without logging, unlike the failed lookups below.
            if (string.IsNullOrWhiteSpace(intentionName))
            {
                return;
            }

            VALSARIO_ControllersData controllersData = VALSARIO_ControllersData.Instance;
            if (controllersData == null)
            {
                Debug.LogError($"No ControllersData found, generate it with Tools/VALSARIO Utility/Create ControllersData");
                return;
            }
            VALSARIO_ControlSchemeData controlSchemeData = controllersData.GetCurrentControlSchemeData();
            if (controlSchemeData == null)
            {
                Debug.LogError($"No ControlSchemeData found for current controllers", controllersData);
                return;
            }

            // Looked up by both name and type within the current control scheme.
            VALSARIO_InGameMenuIntention inGameMenuIntention = controlSchemeData.GetIntention<VALSARIO_InGameMenuIntention>(intentionName);
            if (inGameMenuIntention == null)
            {
                Debug.LogError($"No InGameMenuIntention found with name \"{intentionName}\" in current ControlSchemeData", controlSchemeData);
                return;
            }

            // Reached only after every lookup succeeds; all four settings are then copied.
            ingameMenu.ShowButtonAlias = inGameMenuIntention.showButtonAlias;
            ingameMenu.ShowButtonOnPress = inGameMenuIntention.showButtonOnPress;
            ingameMenu.ShowButtonOnLeftHand = inGameMenuIntention.showButtonOnLeftHand;
            ingameMenu.ShowButtonOnRightHand = inGameMenuIntention.showButtonOnRightHand;
        }
    }
}
