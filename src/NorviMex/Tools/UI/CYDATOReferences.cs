/*
 * Holds, filled in the Inspector, the two parallel UI sets, overlay and VR, plus a shared skybox
 * and an optional dev UI. CYDATO fetches it from the same GameObject and copies one set into its
 * working fields. Only the overlay set has a header.
 */
using UnityEngine;
using UnityEngine.UI;

namespace NorviMex.Tools.UI
{
    public class CYDATOReferences : MonoBehaviour
    {
        [Header("Overlay References")]
        public UIMainMenuManager menuManagerOverlay;
        public UIIngameManager ingameManagerOverlay;
        public GameObject containerOverlay;
        public GameObject menuOverlay;
        public GameObject ingameOverlay;
        public GameObject loadingOverlay;
        public GameObject notifOverlay;
        public GameObject headerOverlay;

        [Header("VR References")]
        public UIMainMenuManager menuManagerVR;
        public UIIngameManager ingameManagerVR;
        public GameObject containerVR;
        public GameObject menuVR;
        public GameObject ingameVR;
        public GameObject loadingVR;
        public GameObject notifVR;

        [Header("Other References")]
        public GameObject skybox;
        public GameObject devUI;
    }
}
