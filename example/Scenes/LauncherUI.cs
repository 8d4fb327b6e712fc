using System.Collections.Generic;
using NorviMex.Tools.Core.AddSystem;
using NorviMex.Tools.UI;
using UnityEngine;

namespace NorviMex.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// 009's start: the CYDATO prefab (CYDATO, its references and menu object, the skybox, the dev UI, and the
        /// overlay and VR UI sets, each the view ImmersiveUI/UISet: loading screen and warning, header, popups, main menu
        /// with its language choice and updater, in-game menu), the scene's beacon (Launcher), the tooltip, and the
        /// scene's start event that sets the platform (Android: the VR UI). An in-game menu listener (id 1, "Back to
        /// the start") sits on the StartPoint. The main menu's Start is heard by a CYDATOOnStartEvent that loads the menu's
        /// level scenes by address (Hall, fallback Workshop).
        /// </summary>
        private static void BuildLauncherUI(GameObject startPoint)
        {
            GameObject root = Create("CYDATO");
            CYDATOReferences references = root.AddComponent<CYDATOReferences>();
            CYDATO cydato = root.AddComponent<CYDATO>();
            SetField(cydato, "_menuObject", Resources.Load<ImmersiveUI_MenuObject>("ImmersiveUI/MenuObject"));
            references.skybox = Create("Skybox", root.transform);
            references.devUI = Create("DevUI", root.transform);
            references.devUI.SetActive(false);

            Transform overlay = UISet("Overlay", root);
            references.containerOverlay = overlay.gameObject;
            references.menuOverlay = overlay.Find("MainMenu").gameObject;
            references.menuManagerOverlay = references.menuOverlay.GetComponent<UIMainMenuManager>();
            references.ingameOverlay = overlay.Find("IngameMenu").gameObject;
            references.ingameManagerOverlay = references.ingameOverlay.GetComponent<UIIngameManager>();
            references.loadingOverlay = overlay.Find("Loading").gameObject;
            references.notifOverlay = overlay.Find("Popups").gameObject;
            references.headerOverlay = overlay.Find("Header").gameObject;

            Transform vr = UISet("VR", root);
            references.containerVR = vr.gameObject;
            references.menuVR = vr.Find("MainMenu").gameObject;
            references.menuManagerVR = references.menuVR.GetComponent<UIMainMenuManager>();
            references.ingameVR = vr.Find("IngameMenu").gameObject;
            references.ingameManagerVR = references.ingameVR.GetComponent<UIIngameManager>();
            references.loadingVR = vr.Find("Loading").gameObject;
            references.notifVR = vr.Find("Popups").gameObject;

            Create("Beacon").AddComponent<CYDATOBeacon>().beaconType = BeaconType.Launcher;
            Object.Instantiate(Resources.Load<GameObject>("ImmersiveUI/Tooltip")).name = "Tooltip";
            Create("Platform").AddComponent<SceneStartEvent>().onStart.AddPersistentCall(cydato, nameof(CYDATO.SetCurrentPlatformToAndroid));

            CYDATO_InGameButtonListener backToStart = startPoint.AddComponent<CYDATO_InGameButtonListener>();
            backToStart.id = 1;
            backToStart.onTriggered.AddPersistentCall(startPoint, "Teleport");

            GameObject levels = Create("LevelLoader");
            LoadSceneByAddress loader = levels.AddComponent<LoadSceneByAddress>();
            SetField(loader, "_addressableName", "Hall");
            SetField(loader, "_fallbackAddressableNames", new List<string> { "Workshop" });
            levels.AddComponent<CYDATOOnStartEvent>().onStartClic.AddPersistentCall(levels, nameof(LoadSceneByAddress.Load));
        }

        private static Transform UISet(string name, GameObject parent)
        {
            GameObject set = Object.Instantiate(Resources.Load<GameObject>("ImmersiveUI/UISet"), parent.transform);
            set.name = name;
            return set.transform;
        }
    }
}
