/*
 * Drives the launcher scene's VR panels frame by frame through typed commands, and checks their
 * positions, angles, colours and texts against worked geometry. Each test boots the scene and
 * waits for the Mail field as the sign that the UI is up. It then alternates Run, which executes a
 * command on the test's Host and steps a given number of frames, with assertions. Head and
 * controller transforms come from VALSARIO_SDK_Bridge, and the keyboard's band and angle are
 * measured from the headset. The frame counts after commands matter because panels lerp or
 * animate, so asserting sooner would catch them midway.
 */
using System.Collections.Generic;
using System.Linq;
using NorviMex.Example;
using NorviMex.Tools.UI;
using NorviMex.Tools.VALSARIO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace NorviMex.Tests
{
    /// <summary>
    /// 009's VR panels in the launcher scene: the panels that follow the player, the framed panel, the VR keyboard,
    /// the controller help, the canvases' camera and the frame rate, driven with the typed commands.
    /// </summary>
    public class LauncherPanelsTests : SauronTest
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own Host.
        /// </summary>
        private readonly Host m_Host = new Host();

        public LauncherPanelsTests()
        {
            // The constructor runs before every test, so each one starts with the back-end ping
            // skipped and the local back-end argument set.
            SkipBackendPingAtStart();
            StartWith("--backendweb=local");
        }

        /// <summary>
        /// Read on every access, so it reflects the latest head move or teleport.
        /// </summary>
        private static Transform Head => VALSARIO_SDK_Bridge.GetHeadset();

        /// <summary>
        /// Tests compare the result with null to see that a panel, such as the keyboard board, is
        /// gone.
        /// </summary>
        private static Transform Find(string path) => Host.Find<Transform>(path);

        /// <summary>The panel's angle from where the head looks, seen from above.</summary>
        private static float AngleFromHead(Transform panel) => Vector3.SignedAngle(Flat(Head.forward), Flat(panel.position - Head.position), Vector3.up);

        private static void StartLauncher()
        {
            PlayerLoopStandIn.Boot("launcher");
            // RunUntil steps frames until the Mail field exists.
            RunUntil(() => Host.Find<InputField>("Mail") != null);
            PlayerLoopStandIn.RunFrames(10); // as a user, who clicks no sooner
        }

        /// <summary>
        /// With frames set to 0 the command takes effect with no frame stepped, which is how
        /// HideNow's immediate snap is checked.
        /// </summary>
        private void Run(string command, int frames = 1)
        {
            m_Host.Execute(command);
            PlayerLoopStandIn.RunFrames(frames);
        }

        [Fact]
        public void KeyboardStaysInItsBandInFrontOfTheHeadTurnsPastTheThresholdAndKeepsItsAngleThroughATeleport()
        {
            StartLauncher();
            Transform keyboard = Find("Keyboard");
            // 200 frames let the keyboard settle, 1 to 1.5 m away on the ground plane, at 1.6 m
            // high and within 45° of the gaze.
            PlayerLoopStandIn.RunFrames(200);
            Assert.InRange(Vector3.Distance(Flat(keyboard.position), Flat(Head.position)), 1f - 1e-3f, 1.5f + 1e-3f);
            Assert.Equal(1.6f, keyboard.position.y, 3);
            Assert.InRange(AngleFromHead(keyboard), -45f, 45f);

            // A 30° yaw stays under the turn threshold, so the keyboard holds still and its angle
            // from the head becomes about -30°, inside -45 to -25.
            Run("move head 0 1.6 0 0 30 0", 100); // under the threshold: it stays
            Assert.InRange(AngleFromHead(keyboard), -45f, -25f);
            // A 90° yaw passes the threshold, and 200 frames give it time to swing back to within
            // 5° of straight ahead.
            Run("move head 0 1.6 0 0 90 0", 200); // past it: it comes round in front
            Assert.InRange(AngleFromHead(keyboard), -5f, 5f);

            // The angle is recorded before the jump, because a teleport must carry the keyboard
            // along at that same angle and at the band's far edge of 1.5 m.
            float angle = AngleFromHead(keyboard);
            Run("teleport -3 0 -6");
            AssertNear(new Vector3(-3f, 1.6f, -6f), Head.position);
            Assert.Equal(angle, AngleFromHead(keyboard), 1);
            Assert.Equal(1.5f, Vector3.Distance(Flat(keyboard.position), Flat(Head.position)), 3);

            // Pitching the head 30° up must not change the kept angle, because AngleFromHead
            // ignores height.
            Run("move head 0 1.6 0 -30 90 0", 5); // looking up as the player teleports
            angle = AngleFromHead(keyboard);
            Run("teleport 0 0 0");
            Assert.Equal(angle, AngleFromHead(keyboard), 1);
        }

        [Fact]
        public void HandMenuSitsAtTheEndOfItsStickAndTheRightMenuButtonPinsAndFreesIt()
        {
            StartLauncher();
            Transform menu = Find("HandMenu"), hand = VALSARIO_SDK_Bridge.GetControllerByHand(SDK_BaseController.ControllerHand.Right).transform;
            LineRenderer stick = Find("HandMenu/Stick").GetComponent<LineRenderer>();
            // 60 frames let the menu lerp to one metre along the right controller's forward axis.
            Run("move right 0.3 1.2 0.4", 60);
            AssertNear(hand.position + hand.forward, menu.position);
            Assert.True(stick.enabled);
            // The stick's two points run from the menu to the hand.
            Assert.Equal(new[] { menu.position, hand.position }, Enumerable.Range(0, 2).Select(stick.GetPosition));
            Assert.Equal(Color.white, stick.startColor);

            // A press held for two frames, then a release, toggles pinning once.
            Run("press right menu", 2);
            Run("release right menu");
            // Once pinned, the menu stays where it was when the hand moves, while the stick's
            // second point keeps tracking the hand and its end colour turns grey.
            Vector3 pinned = menu.position;
            Run("move right -0.3 1.2 0.4", 60);
            AssertNear(pinned, menu.position);
            Assert.Equal(Color.grey, stick.endColor);
            Assert.Equal(hand.position, stick.GetPosition(1));

            // A second press and release frees the menu, and 60 frames bring it back to the
            // stick's end.
            Run("press right menu", 2);
            Run("release right menu", 60);
            AssertNear(hand.position + hand.forward, menu.position);

            // One on a stick from its set transform, first enabled before its Start.
            var errors = new List<string>();
            // Exceptions logged during the frames that follow are collected, so an empty list
            // shows that enabling before Start threw nothing.
            Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Exception) errors.Add(text); };
            GameObject attached = Scenes.Create("Attached");
            // The object is built inactive so that its private fields can be set before
            // activation, and Unity then calls OnEnable ahead of Start.
            attached.SetActive(false);
            BezierStickAttach attach = attached.AddComponent<BezierStickAttach>();
            Scenes.SetField(attach, "_settedTransform", hand);
            Scenes.SetField(attach, "_stickRenderer", Scenes.Create("Stick", attached.transform).AddComponent<LineRenderer>());
            Scenes.SetField(attach, "_lerpSpeed", 0.2f);
            attached.SetActive(true);
            PlayerLoopStandIn.RunFrames(60);
            Assert.Empty(errors);
            AssertNear(hand.position + hand.forward, attached.transform.position);
        }

        [Fact]
        public void TooltipLooksAtThePlayerLoadingScreenSticksToTheHeadAndTheBoardGivesWayToTheRightHand()
        {
            // Boots without StartLauncher's wait, so the loading screen can be checked while it
            // shows.
            PlayerLoopStandIn.Boot("launcher");
            RunUntil(() => CYDATO.Instance.References.loadingVR.activeSelf);
            // After one more frame, the loading screen sits at the head's position.
            PlayerLoopStandIn.Frame();
            AssertNear(Head.position, CYDATO.Instance.References.loadingVR.transform.position);

            RunUntil(() => Host.Find<InputField>("Mail") != null);
            Run("move head 0.5 1.7 -0.5 0 20 0", 2);
            Transform tooltip = Find("Tooltip");
            // A dot product above 0.9999 means the tooltip's forward points along the line from
            // the head to it.
            Assert.True(Vector3.Dot(tooltip.forward, (tooltip.position - Head.position).normalized) > 0.9999f, "the tooltip faces " + tooltip.forward);

            // Clicking Mail opens the keyboard, and bringing the right hand close pushes the board
            // back to a local z of -0.2.
            Run("click Mail");
            Run("move right 0.1 1.1 0.4", 30);
            Assert.Equal(-0.2f, Find("Keyboard/Board").localPosition.z, 3);
        }

        [Fact]
        public void FramedPanelShowsAndHidesItsFrameAnimatedToItsPresets()
        {
            StartLauncher();
            VRUIPannelReferences frame = Find("HandMenu").GetComponent<VRUIPannelReferences>();
            Transform corner = frame.cornerLU, bar = frame.barU;
            // Before the first Show, the corners have zero scale and the canvas has no size.
            Assert.Equal(Vector3.zero, corner.localScale); // hidden on start
            Assert.Equal(Vector2.zero, frame.canvas.sizeDelta);

            // Five frames into Show, a corner scale strictly between 0 and 1 proves the frame
            // animates, and 150 more frames let it finish.
            Run("click HandMenu/Show", 5);
            Assert.InRange(corner.localScale.x, 0.01f, 0.99f);
            PlayerLoopStandIn.RunFrames(150);
            // Medium (0.5) and Landscape (1.5 by 1): the frame is 1.5 by 1 m, the canvas 1500 by 1000 at 0.001.
            AssertNear(new Vector3(-0.75f, 0.5f, 0f), corner.localPosition);
            AssertNear(Vector3.one, corner.localScale);
            // The bar's z scale of -1.5 matches the frame's 1.5 m width.
            AssertNear(new Vector3(0.015f, 0.015f, -1.5f), bar.localScale);
            Assert.Equal(new Vector2(1500f, 1000f), frame.canvas.sizeDelta);
            Assert.Equal(1f, frame.mask.fillAmount);
            Assert.Equal(0.78f, frame.background.color.a, 3);

            // Five frames into Hide the mask is partly filled, and after 150 more the corners sit
            // at zero and the bar is deactivated.
            Run("click HandMenu/Hide", 5);
            Assert.InRange(frame.mask.fillAmount, 0.01f, 0.99f);
            PlayerLoopStandIn.RunFrames(150);
            Assert.Equal(Vector3.zero, corner.localPosition);
            Assert.Equal(Vector3.zero, corner.localScale);
            Assert.False(bar.gameObject.activeSelf);

            // After a full Show, HideNow run with zero frames must zero the scale and fill at
            // once, with no animation.
            Run("click HandMenu/Show", 150);
            Run("click HandMenu/HideNow", 0);
            Assert.Equal(Vector3.zero, corner.localScale);
            Assert.Equal(0f, frame.mask.fillAmount);
        }

        [Fact]
        public void ClickingAVRFieldOpensTheKeyboardWhoseTypingSubmitOrCloseEndsInTheField()
        {
            StartLauncher();
            InputField mail = Host.Find<InputField>("Mail");
            // Three frames let the keyboard open, and the field is blocked so it cannot take input
            // of its own meanwhile.
            Run("click Mail", 3);
            Assert.False(mail.interactable); // blocked while the keyboard types for it
            // Each key click appends its character before the caret, which the label draws as '|'.
            foreach (string key in new[] { "b", "o", "b", "@" }) Run("click " + key);
            Text label = Find("TextBox/Text").GetComponent<Text>();
            Assert.Equal("bob@|", label.text);

            Run("scroll TextBox -1"); // the thumbstick left: the caret moves at once, then waits
            // The second -1 is the same held stick; 5 frames are too few for a repeat, so the
            // caret has moved only once.
            Run("scroll TextBox -1", 5);
            Assert.Equal("bob|@", label.text);
            // Returning to 0 releases the hold, and 0.05 then moves nothing.
            Run("scroll TextBox 0");
            Run("scroll TextBox 0.05"); // inside the dead zone
            Assert.Equal("bob|@", label.text);
            // Held for 60 frames, the caret repeats three more steps and stops at the start of the
            // text.
            Run("scroll TextBox -1", 60); // held: it repeats, faster and faster
            Assert.Equal("|bob@", label.text);
            // One step right gives "b|ob@"; x gives "bx|ob@", Backspace gives "b|ob@" and Space
            // gives "b |ob@".
            Run("scroll TextBox 1", 2);
            Run("scroll TextBox 0");
            Run("click x");
            Run("click Backspace");
            Run("click Space");
            Assert.Equal("b |ob@", label.text);

            // Submit writes the text without its caret into the field, removes the board and
            // unblocks the field.
            Run("click Submit", 10);
            Assert.Equal("b ob@", mail.text);
            Assert.Null(Find("Keyboard/Board"));
            Assert.True(mail.interactable);

            Run("click Password", 3);
            Run("click z");
            // A password field's label masks each character as '*'.
            Assert.Equal("*|", label.text);
            // Close discards the typing, so the password stays empty.
            Run("click Close", 10);
            Assert.Null(Find("Keyboard/Board"));
            Assert.Equal("", Host.Find<InputField>("Password").text);
        }

        [Fact]
        public void ControllerHelpShowsOnlyTheLoadedControllerWithTheAskedButton()
        {
            StartLauncher();
            // Lists each visible ButtonReference as controller/side/button from its two parent
            // names.
            string Shown() => string.Join(" ", Find("ControllerHelp").GetComponentsInChildren<ButtonReference>().Select(b => b.transform.parent.parent.name + "/" + b.transform.parent.name + "/" + b.name));
            Assert.Equal("Custom/Front/Trigger Custom/Side/Trigger", Shown()); // the stand-in's controllers are Custom ones
            // Asking for one button leaves only that button's entries shown.
            Run("click DisplayGrip");
            Assert.Equal("Custom/Side/Grip", Shown());
            Run("click DisplayButtonTwo");
            Assert.Equal("Custom/Front/B", Shown());
        }

        [Fact]
        public void WorldCanvasesSeeThroughTheHeadsetCameraAndTheLeftHandShowsTheFrameRate()
        {
            StartLauncher();
            Camera camera = Head.GetComponent<Camera>();
            // Both world-space canvases use the headset's camera as their event camera.
            Assert.Same(camera, Find("Keyboard").GetComponent<Canvas>().worldCamera);
            Assert.Same(camera, Find("HandMenu/Canvas").GetComponent<Canvas>().worldCamera);

            // After 30 frames the stats panel matches the left controller's position and rotation,
            // including its 45° roll.
            Run("move left -0.2 1 0.3 0 0 45", 30);
            Transform stats = Find("Stats/Panel"), hand = VALSARIO_SDK_Bridge.GetControllerByHand(SDK_BaseController.ControllerHand.Left).transform;
            AssertNear(hand.position, stats.position);
            Assert.Equal(hand.rotation, stats.rotation);
            Assert.Equal("50 fps", Find("Stats/Panel/Text").GetComponent<Text>().text);
        }
    }
}
