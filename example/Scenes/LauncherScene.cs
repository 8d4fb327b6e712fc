using NorviMex.Tools.BasicInteractions;
using NorviMex.Tools.VALSARIO;
using UnityEngine;
using UnityEngine.SpatialTracking;

namespace NorviMex.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// The product app: CYDATO's start with the launcher UI, Sauron's credentials UI, the VR rig, where the scene puts
        /// the player, a cursor that follows the head, and the VR panels.
        /// </summary>
        private static void BuildLauncher()
        {
            BuildLauncherSauron();
            VALSARIO_SDKSetup setup = BuildRig().GetComponentInChildren<VALSARIO_SDKSetup>();
            GameObject start = Create("StartPoint");
            start.transform.SetPositionAndRotation(new Vector3(1f, 0f, -2f), Quaternion.Euler(0f, 90f, 0f));
            SetField(start.AddComponent<ForceTeleport>(), "_teleportAtStart", true);
            BuildLauncherUI(start);
            Create("Cursor").AddComponent<CursorOrientation>().fidelity = 0.2f;
            BuildLauncherPanels(setup);
        }

        /// <summary>
        /// The VALSARIO rig: the SDK manager with its Unity XR setup, whose play area holds the tracked head (the camera)
        /// and the two controllers with their controller events; the play area's teleporter.
        /// </summary>
        public static VALSARIO_SDKManager BuildRig()
        {
            GameObject manager = Create("[VALSARIO_SDKManager]");
            GameObject setupObject = Create("UnityXR", manager.transform);
            GameObject playArea = Create("PlayArea", setupObject.transform);
            playArea.AddComponent<VALSARIO_BasicTeleport>();
            VALSARIO_SDKSetup setup = setupObject.AddComponent<VALSARIO_SDKSetup>();
            setup.actualBoundaries = playArea;
            setup.actualHeadset = Tracked("Head", playArea, TrackedPoseDriver.TrackedPose.Head);
            setup.actualHeadset.AddComponent<Camera>();
            setup.actualLeftController = Tracked("LeftController", playArea, TrackedPoseDriver.TrackedPose.LeftPose);
            setup.actualRightController = Tracked("RightController", playArea, TrackedPoseDriver.TrackedPose.RightPose);
            setup.actualLeftController.AddComponent<VALSARIO_ControllerEvents>();
            setup.actualRightController.AddComponent<VALSARIO_ControllerEvents>();
            return manager.AddComponent<VALSARIO_SDKManager>();
        }

        private static GameObject Tracked(string name, GameObject playArea, TrackedPoseDriver.TrackedPose pose)
        {
            GameObject tracked = Create(name, playArea.transform);
            tracked.AddComponent<TrackedPoseDriver>().poseSource = pose;
            return tracked;
        }
    }
}
