/*
 * Drives the hands scene through Host commands and checks what the hand system does. It covers
 * which hand or controller model each side shows, and the pose the hand poser takes from
 * controllers, held objects and pointers. It also covers hand processors such as dirt and mud that
 * stay on when the hand model is swapped, the legacy animated hands, shared UI pointers, and an
 * interactable configured with haptics, tooltip, sound and sleep state. Each test starts the scene
 * fresh in the constructor with the start-up back-end ping skipped, and every command is followed
 * by a few frames before assertions read the state.
 */
using NorviMex.Example;
using NorviMex.Tools.BasicInteractions;
using BNG;
using NorviMex.Tools.Hands;
using NorviMex.Tools.Hands.Usage;
using NorviMex.Tools.VALSARIO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR;
using Xunit;

namespace NorviMex.Tests
{
    /// <summary>008's hands and 005's UIPointersEnabler and InteractableConfig in the hands scene, driven by the rig.</summary>
    public class HandsTests : EngineTest
    {
        /// <summary>
        /// Sends the movement, button and click commands that act as the player's rig.
        /// </summary>
        private readonly Host m_Host = new Host();

        public HandsTests()
        {
            SkipBackendPingAtStart();
            Start("hands");
        }

        // Each command, then a few frames, as a hand would.
        private void Do(params string[] commands)
        {
            foreach (string command in commands)
            {
                m_Host.Execute(command);
                PlayerLoopStandIn.RunFrames(3);
            }
        }

        /// <summary>
        /// Each read asks HandsManager again, so a swapped hand model is seen at once.
        /// </summary>
        private static HandsController.HandReferences Left => HandsManager.GetLocalPlayerLeftHandReferences();

        private static HandsController.HandReferences Right => HandsManager.GetLocalPlayerRightHandReferences();

        /// <summary>
        /// Name of the pose asset the hand poser currently holds, such as Ready, Point or Fist.
        /// </summary>
        private static string Pose(HandsController.HandReferences hand) => hand.handPoser.CurrentPose.name;

        /// <summary>
        /// Shared material of the current hand model's skinned mesh, which the dirt processor marks
        /// with a keyword and a colour.
        /// </summary>
        private static Material Skin(HandsController.HandReferences hand) => hand.currentlyInstancedHand.GetComponentInChildren<SkinnedMeshRenderer>().sharedMaterial;

        /// <summary>
        /// Tells whether the current hand model's Mud child is active.
        /// </summary>
        private static bool Muddy(HandsController.HandReferences hand) => hand.currentlyInstancedHand.transform.Find("Mud").gameObject.activeSelf;

        /// <summary>
        /// "Left" selects the legacy ControllerHand's left hand and any other text selects its
        /// right hand; the hand is returned as its Animator.
        /// </summary>
        private static Animator Animated(string side)
        {
            ControllerHand hands = Object.FindObjectOfType<ControllerHand>();
            return (side == "Left" ? hands.leftHand : hands.rightHand).GetComponent<Animator>();
        }


        [Fact]
        public void TheBeaconsCommandsWaitForTheRigAndTheProxySwapsAndShowsTheHands()
        {
            // At start the left side shows the bare hand rather than the controller. The right
            // hand model is mirrored by a -1 x scale, and no sound has played yet.
            Assert.True(Left.handRoot.activeSelf);
            Assert.False(Left.controllerRoot.activeSelf);
            Assert.Equal("BareHand(Clone)", Left.currentlyInstancedHand.name);
            Assert.Equal(1f, Left.currentlyInstancedHand.transform.localScale.x);
            Assert.Equal(-1f, Right.currentlyInstancedHand.transform.localScale.x);
            Assert.Null(Left.audioSource.lastOneShot);

            // The left hand is moved to the buttons before clicking LeftGlove; ShowRightController
            // affects only the right side.
            Do("move left -0.5 1 0.45", "click LeftGlove", "click ShowRightController");
            Assert.Equal("Glove(Clone)", Left.currentlyInstancedHand.name);
            // The swap changes the left hand's ID, sets the Ready pose and plays the swap sound on
            // the left hand's audio source only.
            Assert.Equal(2, HandsManager.GetLocalPlayerLeftHandID());
            Assert.Equal("Ready", Pose(Left));
            Assert.Equal("swap", Left.audioSource.lastOneShot.name);
            Assert.Null(Right.audioSource.lastOneShot);
            Assert.True(Right.controllerRoot.activeSelf);
            Assert.False(Right.handRoot.activeSelf);
            Assert.True(Left.handRoot.activeSelf);
        }

        [Fact]
        public void EachProcessorRunsWhenAllItsModifiersAreOnAndTheyStayOnANewHand()
        {
            // After the right trigger press here, the left hand wears a glove and the right hand's
            // skin has dirt tinted brown, but no mud.
            Do("move right -0.5 1 0.6", "press right trigger", "release right trigger");
            Assert.Equal("Glove(Clone)", Left.currentlyInstancedHand.name);
            Assert.True(Skin(Right).IsKeywordEnabled("_DIRT_ON"));
            Assert.Equal(new Color(0.4f, 0.25f, 0.1f), Skin(Right).GetColor("_Color"));
            Assert.False(Muddy(Right));
            Assert.False(Skin(Left).IsKeywordEnabled("_DIRT_ON"));

            // The left secondary button turns on both dirt and mud for the left hand.
            Do("press left secondary", "release left secondary");
            Assert.True(Skin(Left).IsKeywordEnabled("_DIRT_ON"));
            Assert.True(Muddy(Left));
            // Swapping to the bare hand builds a new model, whose material and Mud child still
            // show the modifiers that were on.
            Do("click BareHands");
            Assert.Equal("BareHand(Clone)", Left.currentlyInstancedHand.name);
            Assert.True(Skin(Left).IsKeywordEnabled("_DIRT_ON"));
            Assert.True(Muddy(Left));
        }

        [Fact]
        public void TheHandTakesThePoseOfItsControllersInteractionObjectAndPointer()
        {
            // At z 0.45 the hand is Ready; at z 0.6 it points.
            Do("move right 0 1 0.45");
            Assert.Equal("Ready", Pose(Right));
            Do("move right 0 1 0.6");
            Assert.Equal("Point", Pose(Right));
            // Grip makes a fist and grip plus trigger a squeeze. Releasing both returns to Point,
            // while the idle left hand stays Open.
            Do("press right grip");
            Assert.Equal("Fist", Pose(Right));
            Do("press right trigger");
            Assert.Equal("Squeeze", Pose(Right));
            Do("release right trigger", "release right grip");
            Assert.Equal("Point", Pose(Right));
            Assert.Equal("Open", Pose(Left));

            // The pen asks for a pinch and holds the hand on its grip.
            Do("move right 0.5 1 0.6", "press right grip", "move right 0.5 1.2 0.7");
            Assert.Equal("Pinch", Pose(Right));
            // The hand root's parent is the offset the pen moves: while held it sits 0.05 along x
            // from the controller, and after release it is back at the controller's position.
            Transform offset = Right.handRoot.transform.parent;
            AssertNear(new Vector3(0.55f, 1.2f, 0.7f), offset.position);
            Do("release right grip");
            AssertNear(new Vector3(0.5f, 1.2f, 0.7f), offset.position);
            // Pressing the thumbstick at this spot gives Aim, and releasing it gives Open.
            Do("move right 0.2 1.1 0.3", "press right primary2DAxisClick");
            Assert.Equal("Aim", Pose(Right));
            Do("release right primary2DAxisClick");
            Assert.Equal("Open", Pose(Right));

            // A pointer modifier added while the game runs woke before it was given its pointer: enabled, it still sets the hand.
            GameObject left = VALSARIO_SDKManager.GetLoadedSDKSetup().actualLeftController;
            // The component is added at run time, so it has already woken with no pointer when
            // reflection sets its fields.
            ModifyHandOnPointer added = left.AddComponent<ModifyHandOnPointer>();
            HandDataSO relaxed = ScriptableObject.CreateInstance<HandDataSO>();
            relaxed.data = new HandData { handPose = ScriptableObject.CreateInstance<HandPose>() };
            relaxed.data.handPose.name = "Relaxed";
            Scenes.SetField(added, "_pointer", left.GetComponent<VALSARIO_Pointer>());
            Scenes.SetField(added, "_deactivatedPointerHandData", relaxed);
            // Turning it off and on runs its enable step again, now with the pointer set.
            added.enabled = false;
            added.enabled = true;
            PlayerLoopStandIn.RunFrames(3);
            Assert.Equal("Relaxed", Pose(Left));
        }

        [Fact]
        public void TheGloveBoxPutsGlovesOnThatShowOnlyWhileTouching()
        {
            // The glove box gloves the other hand: a left trigger press here puts a glove on the
            // right hand.
            Do("move left -0.5 1 0.6");
            Assert.True(Left.handRoot.activeSelf);
            Do("press left trigger", "release left trigger");
            Assert.Equal("Glove(Clone)", Right.currentlyInstancedHand.name);
            Assert.True(Right.handRoot.activeSelf);
            // Away from the box the left side shows its controller, and coming back shows the hand
            // again.
            Do("move left -0.2 1.1 0.3");
            Assert.True(Left.controllerRoot.activeSelf);
            Assert.False(Left.handRoot.activeSelf);
            Do("move left 0 1 0.6");
            Assert.True(Left.handRoot.activeSelf);
        }

        [Fact]
        public void LegacyHandsAnimateOnGrabFollowTheHandleAndChangeGloves()
        {
            // The grab plays GrabBig on the left legacy hand, which then follows the handle: the
            // controller rises to 1.3, but the hand stops at 1.2.
            Do("move left 1 1 0.6", "press left grip", "move left 1 1.3 0.6");
            Assert.Equal("GrabBig", Animated("Left").lastTrigger);
            AssertNear(new Vector3(1f, 1.2f, 0.6f), Animated("Left").transform.position);
            // Release plays Idle and puts the hand back at its local origin, while the right hand
            // has played nothing.
            Do("release left grip");
            Assert.Equal("Idle", Animated("Left").lastTrigger);
            Assert.Equal(Vector3.zero, Animated("Left").transform.localPosition);
            Assert.Null(Animated("Right").lastTrigger);

            // LegacyGloves changes both hands' material and mesh.
            Do("click LegacyGloves");
            foreach (string side in new[] { "Left", "Right" })
            {
                SkinnedMeshRenderer skin = Animated(side).GetComponentInChildren<SkinnedMeshRenderer>();
                Assert.Equal("Leather", skin.sharedMaterial.name);
                Assert.Equal("GloveMesh", skin.sharedMesh.name);
            }
        }

        [Fact]
        public void PointersShowTheRaysAndControllersUntilTheLastAskerIsDoneThenEachHandIsBackAsItWas()
        {
            // PointersOn is clicked twice, and PointersOff must be clicked twice before the rays
            // go off, so requests are counted. While any request is active, the ball and glove box
            // are not found and the left side shows its controller.
            UIPointersEnabler pointers = Host.Find<UIPointersEnabler>("Canvas");
            Assert.False(pointers.LeftHandUIRay.activeSelf);
            Do("click ShowRightController", "click PointersOn", "click PointersOn");
            Assert.True(pointers.LeftHandUIRay.activeSelf);
            Assert.True(Left.controllerRoot.activeSelf);
            Assert.Null(Host.Find<Transform>("Ball"));
            Assert.Null(Host.Find<Transform>("GloveBox"));
            Do("click PointersOff");
            Assert.True(pointers.RightHandUIRay.activeSelf);
            Do("click PointersOff");
            Assert.False(pointers.RightHandUIRay.activeSelf);
            // Afterwards each side shows what it showed before: the left hand, and the right
            // controller chosen by ShowRightController.
            Assert.True(Left.handRoot.activeSelf);
            Assert.True(Right.controllerRoot.activeSelf);
            Assert.False(Right.handRoot.activeSelf);
            Assert.NotNull(Host.Find<Transform>("Ball"));
            Assert.NotNull(Host.Find<Transform>("GloveBox"));
        }

        [Fact]
        public void TheConfiguredInteractableBuzzesShowsItsTooltipSoundsAndAnimatesTheHandAndSleeps()
        {
            InteractableConfig cup = Host.Find<InteractableConfig>("Cup");
            VALSARIO_InteractHaptics haptics = cup.GetComponent<VALSARIO_InteractHaptics>();
            // The grab strength on the component is 1, while touching alone gives an amplitude of
            // 0.2 on the right hand's device.
            Assert.Equal(1f, haptics.strengthOnGrab);

            Do("move right 1.5 1 0.6");
            Assert.Equal(0.2f, InputDevices.GetHapticAmplitude(XRNode.RightHand));
            Assert.Equal("Welcome!", Host.Find<Text>("Cup/Tooltip/Content").text);
            Assert.Equal("Touch", Animated("Right").lastTrigger);
            // Grabbing hides the tooltip, plays the cup clip through a one-shot AudioSource and
            // triggers Grab. Release triggers Idle, and the left hand is untouched.
            Do("press right grip");
            Assert.Null(Host.Find<Transform>("Cup/Tooltip"));
            Assert.Equal("cup", Host.Find<AudioSource>("One shot audio").clip.name);
            Assert.Equal("Grab", Animated("Right").lastTrigger);
            Do("release right grip");
            Assert.Equal("Idle", Animated("Right").lastTrigger);
            Assert.Null(Animated("Left").lastTrigger);

            // With no sound to play, a grab still animates the hand.
            Scenes.SetField(cup, "_soundGrab", null);
            Do("press right grip");
            Assert.Equal("Grab", Animated("Right").lastTrigger);
            Do("release right grip");

            // Setting Sleeping replaces the Awake child with the Asleep one.
            cup.Sleeping = true;
            Assert.Null(Host.Find<Transform>("Cup/Awake"));
            Assert.NotNull(Host.Find<Transform>("Cup/Asleep"));
        }
    }
}
