/*
 * Tests for the VALSARIO rig. They cover loading the SDK setup, the finder and bridge lookups,
 * controller button alias events, teleports with and without a fade, cursor turning and the
 * outline highlighter copy. Each test starts the "launcher" scene and drives tracking and buttons
 * through text commands sent by Run. It then checks transforms, events and registrations against
 * numbers worked out from the start point.
 */
using System.Collections.Generic;
using NorviMex.Example;
using NorviMex.Tools.BasicInteractions;
using NorviMex.Tools.VALSARIO;
using NorviMex.Tools.VALSARIO.Highlighters;
using UnityEngine;
using Xunit;
using Hand = NorviMex.Tools.VALSARIO.SDK_BaseController.ControllerHand;

namespace NorviMex.Tests
{
    public class VALSARIOTests : SauronTest
    {
        /// <summary>
        /// Runs the text commands such as "move head" and "press right trigger". xUnit creates a
        /// new test class instance for every Fact, so each test gets its own Host.
        /// </summary>
        private readonly Host m_Host = new Host();

        /// <summary>
        /// Runs before every Fact, so each test starts with the backend ping skipped and the local
        /// backend argument set.
        /// </summary>
        public VALSARIOTests()
        {
            SkipBackendPingAtStart();
            StartWith("--backendweb=local");
        }

        /// <summary>
        /// Reads the headset through the currently loaded setup on every access, so it follows
        /// whatever setup is loaded; if none is loaded, the member access throws.
        /// </summary>
        private static Transform Head => VALSARIO_SDKManager.GetLoadedSDKSetup().actualHeadset.transform;


        /// <summary>
        /// DeltaAngle compares yaw on the circle, so an expected 350 passes for a reported 350.02
        /// and also for -10; the tolerance is 0.05 degrees.
        /// </summary>
        private static void AssertYaw(float expected, Transform t) => Assert.True(Mathf.Abs(Mathf.DeltaAngle(expected, t.eulerAngles.y)) < 0.05f, "expected yaw " + expected + ", got " + t.eulerAngles.y);


        /// <summary>
        /// Runs the command, then one PlayerLoopStandIn frame, so the command's effect is in place
        /// before the next assertion reads the transforms.
        /// </summary>
        private void Run(string command)
        {
            m_Host.Execute(command);
            PlayerLoopStandIn.Frame();
        }

        /// <summary>
        /// The subscription comes before Start so the first announcement is captured: exactly one
        /// entry, the loaded setup. Every finder must return the same head and hand objects as the
        /// setup.
        /// </summary>
        [Fact]
        public void RigStartLoadsTheSetupAndEachFinderReachesTheSameHeadAndHands()
        {
            var announced = new List<VALSARIO_SDKSetup>();
            VALSARIO_SDKManager.SubscribeLoadedSetupChanged((sender, e) => announced.Add(e.currentSetup));
            Start("launcher");

            VALSARIO_SDKSetup setup = VALSARIO_SDKManager.GetLoadedSDKSetup();
            Assert.True(VALSARIO_SDKManager.ValidInstance());
            Assert.Equal(new[] { setup }, announced);
            Assert.Same(setup, VALSARIO_SDKManager.instance.loadedSetup);
            Assert.Same(Head, VALSARIO_SDK_Bridge.GetHeadset());
            Assert.Same(Head, VALSARIO_DeviceFinder.HeadsetTransform());
            Assert.NotNull(VALSARIO_SDK_Bridge.GetHeadsetCamera().GetComponentInChildren<Camera>());
            Assert.Same(setup.actualLeftController, VALSARIO_SDK_Bridge.GetControllerByHand(Hand.Left, true));
            Assert.Same(setup.actualLeftController, VALSARIO_DeviceFinder.GetControllerLeftHand());
            Assert.Same(setup.actualRightController, VALSARIO_SDK_Bridge.GetControllerByHand(Hand.Right));
            Assert.Equal(Hand.Right, VALSARIO_ControllerReference.GetControllerReference(setup.actualRightController).hand);
            Assert.Equal(Hand.None, VALSARIO_ControllerReference.GetControllerReference(Head.gameObject).hand);
            Assert.Equal(SDK_BaseController.ControllerType.Custom, setup.controllerSDK.GetCurrentControllerType(null));

            // The tracking moves the head and the hands inside the play area.
            Run("move head 0.5 1.7 0.25");
            // The trailing 0 0 90 is the rotation, checked as a local z Euler angle of 90 to two
            // decimal places.
            Run("move left -0.3 1 0.4 0 0 90");
            AssertNear(new Vector3(0.5f, 1.7f, 0.25f), Head.localPosition);
            Assert.Equal(90f, setup.actualLeftController.transform.localEulerAngles.z, 2);

            // Disabling the manager announces a second setup change, with a null current setup,
            // and the bridge lookups then return null.
            VALSARIO_SDKManager.instance.enabled = false;
            Assert.Null(announced[1]);
            Assert.Null(VALSARIO_SDK_Bridge.GetHeadset());
            Assert.Null(VALSARIO_SDK_Bridge.GetControllerByHand(Hand.Left));
        }

        /// <summary>
        /// Only the right controller's TriggerPress alias has handlers. Presses on the left trigger
        /// and the right grip therefore add nothing to heard.
        /// </summary>
        [Fact]
        public void ControllerButtonsRaiseTheirAliasEventsUnlessInputsAreMuted()
        {
            Start("launcher");
            var right = VALSARIO_SDK_Bridge.GetControllerByHand(Hand.Right).GetComponent<VALSARIO_ControllerEvents>();
            var heard = new List<string>();
            ControllerInteractionEventHandler onPress = (sender, e) => heard.Add("press " + e.controllerReference.hand);
            right.SubscribeToButtonAliasEvent(VALSARIO_ControllerEvents.ButtonAlias.TriggerPress, true, onPress);
            right.SubscribeToButtonAliasEvent(VALSARIO_ControllerEvents.ButtonAlias.TriggerPress, false, (sender, e) => heard.Add("release"));

            Run("press right trigger");
            Assert.Equal(new[] { "press Right" }, heard);
            Assert.True(right.IsButtonPressed(VALSARIO_ControllerEvents.ButtonAlias.TriggerPress));
            Assert.False(right.IsButtonPressed(VALSARIO_ControllerEvents.ButtonAlias.GripPress));
            Run("press left trigger");
            Run("press right grip");
            Run("release right trigger");
            Assert.Equal(new[] { "press Right", "release" }, heard);
            Assert.False(right.IsButtonPressed(VALSARIO_ControllerEvents.ButtonAlias.TriggerPress));

            // While InputsEnabled is false, the press and release add nothing. After the press
            // handler is unsubscribed, only the release handler fires, which gives the final
            // single extra "release".
            VALSARIO_ControllerEvents.InputsEnabled = false;
            Run("press right trigger");
            Run("release right trigger");
            VALSARIO_ControllerEvents.InputsEnabled = true;
            right.UnsubscribeToButtonAliasEvent(VALSARIO_ControllerEvents.ButtonAlias.TriggerPress, true, onPress);
            Run("press right trigger");
            Run("release right trigger");
            Assert.Equal(new[] { "press Right", "release", "release" }, heard);
        }

        /// <summary>
        /// The start point puts the head at (1, 1.6, -2) with yaw 90. Each later step checks that
        /// the head or play area lands on its target and that yaw is kept or set as the step
        /// requires.
        /// </summary>
        [Fact]
        public void TeleportsMoveThePlayAreaPlainlyAsChildWithTheHeadCentredAndWithAFade()
        {
            Start("launcher");
            // ForceTeleport at Start: the head on the start point, looking its way.
            AssertNear(new Vector3(1f, 1.6f, -2f), Head.position);
            AssertYaw(90f, Head);

            Transform playArea = VALSARIO_SDKManager.GetLoadedSDKSetup().actualBoundaries.transform;
            // Looking along Vector3.back means yaw 180 for the play area itself.
            TeleportationUtils.PlayerRigTeleportAndLook(new Vector3(3f, 0f, 3f), Vector3.back);
            AssertNear(new Vector3(3f, 0f, 3f), playArea.position);
            AssertYaw(180f, playArea);

            // The player stands off the play area's centre and looks aside.
            Run("move head 0.5 1.6 0.3 0 30 0");
            var target = new GameObject("Target").transform;
            target.SetPositionAndRotation(new Vector3(-4f, 1f, 2f), Quaternion.Euler(0f, 45f, 0f));
            // The head sits 0.5, 0.3 off centre with local yaw 30, and the teleport cancels both.
            // The head's world y is 1 + 1.6 = 2.6, and its yaw equals the target's 45.
            TeleportationUtils.TeleportWithHeadAtCenter(target);
            AssertNear(new Vector3(-4f, 2.6f, 2f), Head.position);
            AssertYaw(45f, Head);

            var force = Host.Find<ForceTeleport>("StartPoint");
            // Only the position changes, so the yaw of 45 from the previous step survives.
            force.TeleportOnlyPosition(new Vector3(6f, 0f, 6f));
            AssertNear(new Vector3(6f, 0f, 6f), Flat(Head.position));
            AssertYaw(45f, Head);

            // The play area becomes a child of the target at the target's height, with the head's
            // Flat position over the target's.
            TeleportationUtils.TeleportAsChild(target, true, false);
            Assert.Same(target, playArea.parent);
            AssertNear(Flat(target.position), Flat(Head.position));
            Assert.Equal(target.position.y, playArea.position.y, 3);
            AssertYaw(45f, Head);

            // With a fade: the view is black when the rig moves, then clear again.
            force.Teleport(new Vector3(8f, 0f, 8f), 0.6f);
            var fade = VALSARIO_SDK_Bridge.GetHeadsetCamera().GetComponent<VALSARIO_ScreenFade>();
            // The head must reach the Flat destination within the limit of 2. The colour is black
            // at that moment and clear again 20 frames later.
            Assert.True(PlayerLoopStandIn.RunUntil(() => Vector3.Distance(Flat(Head.position), new Vector3(8f, 0f, 8f)) < 1e-3f, 2f));
            Assert.Equal(Color.black, fade.currentColor);
            PlayerLoopStandIn.RunFrames(20);
            Assert.Equal(Color.clear, fade.currentColor);
        }

        /// <summary>
        /// Teleporting sees the old head position and Teleported the new one. The event's
        /// destinationPosition keeps the requested y of 0.5, while the head ends at 0.5 + 1.6 =
        /// 2.1.
        /// </summary>
        [Fact]
        public void TeleporterRaisesTeleportingThenTeleportedAroundTheMove()
        {
            Start("launcher");
            VALSARIO_BasicTeleport teleporter = Assert.Single(VALSARIO_ObjectCache.registeredTeleporters);
            var heard = new List<string>();
            teleporter.Teleporting += (sender, e) => heard.Add("teleporting from " + Flat(Head.position));
            teleporter.Teleported += (sender, e) => heard.Add("teleported to " + Flat(Head.position) + " for " + e.destinationPosition);

            teleporter.Teleport(new Vector3(2f, 0.5f, 5f));
            Assert.Equal(new[] { "teleporting from " + new Vector3(1f, 0f, -2f), "teleported to " + new Vector3(2f, 0f, 5f) + " for " + new Vector3(2f, 0.5f, 5f) }, heard);
            Assert.Equal(2.1f, Head.position.y, 3);

            // Disabling the teleporter removes it from the object cache's registered teleporters.
            teleporter.enabled = false;
            Assert.Empty(VALSARIO_ObjectCache.registeredTeleporters);
        }

        /// <summary>
        /// After 100 frames the cursor matches the head's yaw of 90.
        /// </summary>
        [Fact]
        public void CursorTurnsTheShortWayTowardTheHeadsYaw()
        {
            Start("launcher");
            Transform cursor = Host.Find<CursorOrientation>("Cursor").transform;
            PlayerLoopStandIn.RunFrames(100);
            AssertYaw(90f, cursor);

            // The head turns to 350: the cursor turns left through 0, not right through 180.
            Run("move head 0 1.6 0 0 -100 0");
            Assert.InRange(Mathf.DeltaAngle(90f, cursor.eulerAngles.y), -25f, -15f);
            PlayerLoopStandIn.RunFrames(100);
            AssertYaw(350f, cursor);
        }

        /// <summary>
        /// Initialise is called explicitly on the new highlighter. The copy is a child named
        /// "[Outline]" plus the object's name, starts inactive, shares the same mesh and renders
        /// with the OutlineBasic shader.
        /// </summary>
        [Fact]
        public void TheOutlineCopyCarriesTheObjectsMeshInTheOutlineMaterialAndStartsHidden()
        {
            Start("launcher");
            var box = new GameObject("Box");
            var mesh = new Mesh { name = "BoxMesh" };
            box.AddComponent<MeshFilter>().sharedMesh = mesh;
            box.AddComponent<MeshRenderer>();
            box.AddComponent<VALSARIO_OutlineObjectCopyHighlighter>().Initialise();

            Transform outline = box.transform.Find("[Outline]Box");
            Assert.False(outline.gameObject.activeSelf);
            Assert.Same(mesh, outline.GetComponent<MeshFilter>().sharedMesh);
            Assert.Equal("VALSARIO/OutlineBasic", outline.GetComponent<MeshRenderer>().sharedMaterial.shader.name);
        }
    }
}
