/*
 * Drives the interactions scene through Host commands for the controllers and head, and checks
 * each interaction against its events and transforms. The interactions are grab and use, touch and
 * near touch, buttons and a switch, levers, a knob, a slider, valves, a trigger with tag, layer
 * and denial conditions, a ray detector, a contextual door, snap zones, and the lamp's rim and
 * outline materials. Each test starts the scene anew with the back-end ping skipped and records
 * events as text in m_Heard through the Hear helpers. Whole lists are compared, so both which
 * events fired and their order are checked.
 */
using System;
using System.Collections.Generic;
using NorviMex.Example;
using NorviMex.Rendering;
using NorviMex.Tools.BasicInteractions;
using NorviMex.Tools.BasicInteractions.Gameplays.Detection;
using NorviMex.Tools.BasicInteractions.Lever;
using NorviMex.Tools.BasicInteractions.TriggerSystem;
using NorviMex.Tools.VALSARIO;
using UnityEngine;
using Xunit;

namespace NorviMex.Tests
{
    /// <summary>005's interactions in the interactions scene, driven by the rig's controllers.</summary>
    public class InteractionsTests : EngineTest
    {
        private readonly Host m_Host = new Host();
        /// <summary>
        /// Event names in the order they fired, each followed by the event's value after a space
        /// when it has one.
        /// </summary>
        private readonly List<string> m_Heard = new List<string>();

        public InteractionsTests()
        {
            SkipBackendPingAtStart();
            Start("interactions");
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
        /// The value is appended in its default string form, so a GameObject shows as "Key
        /// (UnityEngine.GameObject)".
        /// </summary>
        private void Hear<T>(UnityEngine.Events.UnityEvent<T> unityEvent, string name) => unityEvent.AddListener(value => m_Heard.Add(name + " " + value));

        private void Hear(UnityEngine.Events.UnityEvent unityEvent, string name) => unityEvent.AddListener(() => m_Heard.Add(name));

        private static T Find<T>(string name) where T : Component => Host.Find<T>(name);


        /// <summary>
        /// DeltaAngle turns the world Y angle into the -180 to 180 range, so a reading of 270 comes
        /// back as -90.
        /// </summary>
        private static float Yaw(string name) => Mathf.DeltaAngle(0f, Find<Transform>(name).eulerAngles.y);

        [Fact]
        public void TouchedObjectIsGrabbedFollowsTheHandAndIsUsedWhileHeld()
        {
            InteractableEvent torch = Find<InteractableEvent>("Torch");
            Hear(torch.OnObjectGrabbed, "grabbed");
            Hear(torch.OnObjectUngrabbed, "ungrabbed");
            Hear(torch.OnObjectUsed, "used");
            Hear(torch.OnObjectUnused, "unused");

            // The third move also turns the controller 90 degrees about Y, and the held torch
            // copies that turn.
            Do("move right 0 1 0.6", "press right grip", "move right 0.3 1.2 0.5 0 90 0");
            AssertNear(new Vector3(0.3f, 1.2f, 0.5f), torch.transform.position);
            Assert.Equal(90f, torch.transform.eulerAngles.y, 2);
            Do("press right trigger", "release right trigger", "release right grip", "move right 0.2 1.1 0.3");
            // The trigger press and release while held are use and unuse, and the grip release is
            // ungrab. The torch stays where it was let go when the hand moves on.
            Assert.Equal(new[] { "grabbed", "used", "unused", "ungrabbed" }, m_Heard);
            AssertNear(new Vector3(0.3f, 1.2f, 0.5f), torch.transform.position);
        }

        [Fact]
        public void GrabAndUseFollowTheObjectsSettingsAndEachInteractionIsTold()
        {
            // Hooks the right controller's touch, near-touch, use and pointer events so their
            // reports land in m_Heard beside the key's OnPressed event.
            GameObject right = VALSARIO_SDK_Bridge.GetControllerByHand(SDK_BaseController.ControllerHand.Right);
            right.GetComponent<VALSARIO_InteractTouch>().ControllerStartTouchInteractableObject += (s, e) => m_Heard.Add("touch " + e.target.name);
            right.GetComponent<VALSARIO_InteractNearTouch>().ControllerNearTouchInteractableObject += (s, e) => m_Heard.Add("near " + e.target.name);
            right.GetComponent<VALSARIO_InteractNearTouch>().ControllerNearUntouchInteractableObject += (s, e) => m_Heard.Add("far " + e.target.name);
            right.GetComponent<VALSARIO_InteractUse>().ControllerStartUseInteractableObject += (s, e) => m_Heard.Add("use " + e.target.name);
            right.GetComponent<VALSARIO_InteractUse>().UseButtonReleased += (s, e) => m_Heard.Add("use released " + e.controllerReference.hand);
            VALSARIO_Pointer pointer = right.GetComponent<VALSARIO_Pointer>();
            pointer.ActivationButtonPressed += (s, e) => m_Heard.Add("pointer on " + pointer.IsPointerActive());
            VALSARIO_InteractableObject lamp = Find<VALSARIO_InteractableObject>("Lamp"), key = Find<VALSARIO_InteractableObject>("Key");
            key.SubscribeToInteractionEvent(VALSARIO_InteractableObject.InteractionType.OnPressed, (s, e) => m_Heard.Add("pressed Key by " + e.interactingObject.name));

            // The lamp is used from one press to the next; the key is not usable, the button not grabbable.
            Do("move right 0 1 2.35", "move right 0 1 2.5", "press right trigger", "release right trigger");
            // The lamp stays in use after the trigger is released and stops with the next press,
            // yet every release still raises UseButtonReleased.
            Assert.True(lamp.IsUsing());
            Assert.Same(right, lamp.GetUsingObject());
            Do("press right trigger");
            Assert.False(lamp.IsUsing());
            // The key is pressed rather than used, and the thumbstick click then turns the pointer
            // on.
            Do("release right trigger", "move right -1.5 1 2.5", "press right trigger", "release right trigger", "press right primary2DAxisClick");
            Assert.False(key.IsUsing());
            Assert.True(pointer.IsPointerActive());
            // The button cannot be grabbed, and releasing the thumbstick has turned the pointer
            // off.
            Do("release right primary2DAxisClick", "move right -0.5 1 0.6", "press right grip", "move right -0.5 1.3 0.6");
            Assert.False(Find<VALSARIO_InteractableObject>("Button").IsGrabbed());
            Assert.False(pointer.IsPointerActive());
            // Near comes before touch, at z 2.35 and then 2.5, and far comes when the hand leaves.
            Assert.Equal(new[] { "near Lamp", "touch Lamp", "use Lamp", "use released Right", "use released Right", "far Lamp", "near Key", "touch Key",
                "pressed Key by RightController", "use released Right", "pointer on True", "far Key", "near Button", "touch Button", "far Button" }, m_Heard);

            // An object that is turned off is let go.
            Do("release right grip", "move right -1.5 1 2.5", "press right grip");
            Assert.True(key.IsGrabbed());
            // Deactivating a held object releases it at once, and later hand moves no longer carry
            // it.
            key.gameObject.SetActive(false);
            Assert.False(key.IsGrabbed());
            Do("move right -1.4 1 2.5");
            Assert.Equal(new Vector3(-1.5f, 1f, 2.5f), key.transform.position);
        }

        [Fact]
        public void ButtonsToggleWithASoundAndTheSwitchTurnsOnEachUse()
        {
            LAS_Button button = Find<LAS_Button>("Button");
            LAS_Button_Light lightButton = Find<LAS_Button_Light>("LightButton");
            Hear(button.OnButtonDown, "Button");
            Hear(lightButton.OnButtonDown, "LightButton");
            Hear(Find<LAS_Switch>("Switch").OnSwitchChanged, "Switch");

            // The first press puts the button down with its sound at pitch 1, and only the down
            // model is found. The second press puts it up with pitch 0.9.
            Do("move right -0.5 1 0.6", "press right trigger");
            AudioSource sound = button.GetComponent<AudioSource>();
            Assert.True(sound.isPlaying);
            Assert.Equal(1f, sound.pitch);
            Assert.True(Find<Transform>("Button/down").gameObject.activeInHierarchy);
            Assert.Null(Find<Transform>("Button/up"));
            Do("release right trigger", "press right trigger", "release right trigger");
            Assert.Equal(0.9f, sound.pitch);
            Assert.True(Find<Transform>("Button/up").gameObject.activeInHierarchy);
            // The light button's value turns on with its own sound. The switch turns on at its
            // first use and off at its second, leaving its off model showing.
            Do("move right -1 1 0.6", "press right trigger");
            Assert.True(lightButton.GetLightValue());
            Assert.True(lightButton.GetComponent<AudioSource>().isPlaying);
            Do("release right trigger");
            Do("move right -1.5 1 0.6", "press right trigger", "release right trigger", "press right trigger", "release right trigger");
            Assert.Equal(new[] { "Button True", "Button False", "LightButton True", "Switch True", "Switch False" }, m_Heard);
            Assert.True(Find<Transform>("Switch/off").gameObject.activeInHierarchy);
        }

        [Fact]
        public void LeversFollowTheHandWithinTheirLimitsAndTheStepLeverLocksToItsSteps()
        {
            LAS_Lever lever = Find<LAS_Lever>("Lever");
            LAS_LeverStep stepLever = Find<LAS_LeverStep>("StepLever");
            Hear(lever.OnValueUpdate, "value");
            Hear(lever.OnLeverReleased, "released");
            Hear(stepLever.OnStepLocked, "step");
            Hear(stepLever.OnLeverReleased, "step released");

            // 20 degrees toward the hand, then held at the 45 degrees limit.
            Do("move right 0.5 1.3 0.6", "press right grip", "move right 0.6026 1.2819 0.6");
            // The lever's value is its angle over 90 degrees, since -0.5 reads as 315 and 0.5 as
            // 45 on the base's Z. The hand moves 20 degrees along a 0.3 circle about (0.5, 1): 0.3
            // sin 20 ≈ 0.1026 and 0.3 cos 20 ≈ 0.2819. That gives -20 / 90 ≈ -0.222.
            Assert.Equal(-0.222f, lever.value, 2);
            // Pulling far past the side stops the lever at -45 degrees, value -0.5, and the single
            // released event carries that value.
            Do("move right 0.9 1 0.6", "release right grip");
            Assert.Equal(315f, Find<Transform>("Lever/Base").eulerAngles.z, 1);
            Assert.Equal("released -0.5", m_Heard[m_Heard.Count - 1]);
            Assert.Equal(1, m_Heard.FindAll(h => h.StartsWith("released")).Count);
            Assert.Contains("value -0.5", m_Heard);
            // SetLeverToValue moves the base without a hand.
            lever.SetLeverToValue(0.5f);
            Assert.Equal(45f, Find<Transform>("Lever/Base").eulerAngles.z, 1);

            m_Heard.Clear();
            // Dragging the step lever shows its FakeBase while moving and locks step 0. On release
            // it reports -0.5, the value of index 0, just as index 2 gives 0.5 below.
            Do("move right 1 1.3 0.6", "press right grip", "move right 1.15 1.27 0.6", "move right 1.25 1.18 0.6");
            Assert.True(Find<Transform>("StepLever/FakeBase").gameObject.activeInHierarchy);
            Do("release right grip");
            Assert.Equal(new[] { "step 0", "step released -0.5" }, m_Heard);
            Assert.Equal(315f, Find<Transform>("StepLever/Base").eulerAngles.z, 1);
            stepLever.SetLeverToIndex(2);
            Assert.Equal(0.5f, stepLever.value);
            // Grabbing at index 2 and moving slightly adds only a release report of 0.5, with no
            // new step lock.
            Do("move right 1.2 1.2 0.6", "press right grip", "move right 1.21 1.21 0.6");
            Assert.Equal(new[] { "step 0", "step released -0.5", "step released 0.5" }, m_Heard);
        }

        [Fact]
        public void KnobAndSliderValuesFollowTheirHandles()
        {
            LAS_Knob knob = Find<LAS_Knob>("Knob");
            // A 90 degree turn about Z gives 0.25, so a full turn spans a value of 1.
            Do("move right 1.5 1 0.6", "press right grip", "move right 1.5 1 0.6 0 0 90");
            Assert.Equal(0.25f, knob.value, 3);
            Assert.Equal(90f, Find<Transform>("Knob/Base").localEulerAngles.z, 1);
            // The slider's value moves 0.25 for each 0.075 the hand moves along Z, one unit per
            // 0.3. The hand goes on to 0.9, but the grab zone stops at 0.75, value 0.5.
            Do("release right grip", "move right 2 1 0.6", "press right grip", "move right 2 1 0.675");
            LAS_Slider slider = Find<LAS_Slider>("Slider");
            Assert.Equal(0.25f, slider.value, 3);
            Do("move right 2 1 0.9", "release right grip");
            Assert.Equal(0.5f, slider.value, 3);
            AssertNear(new Vector3(2f, 1f, 0.75f), Find<Transform>("Slider/GrabZone").position);
        }

        [Fact]
        public void ValvesTurnWithTheHandsWithinTheirLimits()
        {
            IF_Interactable_Valve valve = Find<IF_Interactable_Valve>("Valve");
            Hear(valve.OnBlockedLeft, "blocked left");
            Hear(valve.OnUnblockedAny, "unblocked");
            // Turned off and on again, it still hears the hands let go.
            valve.gameObject.SetActive(false);
            valve.gameObject.SetActive(true);

            // Both hands turn the wheel by 30 degrees together, then the right one alone past the quarter turn.
            Do("move left -0.25 1 1.5", "move right 0.25 1 1.5", "press left trigger", "press right trigger",
                "move left -0.2165 1 1.375", "move right 0.2165 1 1.625");
            // The hands sit 0.25 either side of the wheel's centre at x 0, z 1.5. Moving to 0.25
            // cos 30 ≈ 0.2165 and 0.25 sin 30 = 0.125 off that centre turns the wheel 30 degrees,
            // read as -30.
            Assert.Equal(-30f, valve.currentAngleWheel, 1);
            // With the left hand gone, the right goes 90 and then 135 degrees round, using 0.25
            // cos 45 ≈ 0.1768. The wheel stops at -90 and reports blocked left.
            Do("release left trigger", "move right 0 1 1.75", "move right -0.1768 1 1.6768");
            Assert.Equal(-90f, valve.currentAngleWheel, 1);
            Assert.Equal(-90f, Yaw("Valve/Wheel"), 1);
            // Moving back off the limit reports unblocked, and after release and 100 frames the
            // wheel is back at 0.
            Do("move right 0 1 1.75", "release right trigger");
            Assert.Equal(new[] { "blocked left", "unblocked" }, m_Heard);
            PlayerLoopStandIn.RunFrames(100);
            Assert.Equal(0f, valve.currentAngleWheel);

            // The simple valve turns at most 10 degrees a frame, up to its limit.
            IF_Interactable_Simple_Valve simple = Find<IF_Interactable_Simple_Valve>("SimpleValve");
            Do("move right 1.2 1 1.5", "press right trigger");
            // The hand goes round a 0.2 circle about x 1, z 1.5 in 8 degree steps, under the 10
            // degree limit, up to 120 degrees, and the valve stops at 90.
            // FormattableString.Invariant writes the numbers with a dot whatever the culture.
            for (int angle = 8; angle <= 120; angle += 8)
                Do(FormattableString.Invariant($"move right {1f + 0.2f * Mathf.Cos(angle * Mathf.Deg2Rad)} 1 {1.5f - 0.2f * Mathf.Sin(angle * Mathf.Deg2Rad)}"));
            Assert.Equal(90f, simple.rotation, 1);
            Assert.Equal(90f, Yaw("SimpleValve/Handle"), 1);
        }

        [Fact]
        public void WhenTheValvesSecondHandLetsGoTheFirstKeepsTurningIt()
        {
            IF_Interactable_Valve valve = Find<IF_Interactable_Valve>("Valve");

            // The right hand takes the wheel first and the left lets go at once, so the right hand
            // alone turns it 30 degrees.
            Do("move left -0.25 1 1.5", "move right 0.25 1 1.5", "press right trigger", "press left trigger", "release left trigger",
                "move right 0.2165 1 1.625");
            Assert.Equal(-30f, valve.currentAngleWheel, 1);
            Do("release right trigger");
            PlayerLoopStandIn.RunFrames(100);
            // The same case reversed once the wheel is back at 0: the left grabs first, the right
            // grabs and lets go, and the left alone still turns it to -30.
            Do("press left trigger", "move right 0.25 1 1.5", "press right trigger", "release right trigger", "move left -0.2165 1 1.375");
            Assert.Equal(-30f, valve.currentAngleWheel, 1);
        }

        [Fact]
        public void AStepLeverWaitingForTheReleaseLocksWhenLetGoAndOnTheStepItReturnsTo()
        {
            LAS_LeverStep stepLever = Find<LAS_LeverStep>("StepLever");
            // waitForRelease is set through reflection; with it on, the step locks only when the
            // lever is let go.
            Scenes.SetField(stepLever, "waitForRelease", true);
            stepLever.returnToStart = true;
            Hear(stepLever.OnStepLocked, "step");

            Do("move right 1 1.3 0.6", "press right grip", "move right 1.15 1.27 0.6", "move right 1.25 1.18 0.6");
            Assert.Empty(m_Heard);
            Do("release right grip");
            Assert.Equal(new[] { "step 0" }, m_Heard);
            // returnToStart moves the lever back over the following frames, locking step 1, its
            // start position.
            PlayerLoopStandIn.RunFrames(300);
            Assert.Equal(new[] { "step 0", "step 1" }, m_Heard);
            Assert.True(stepLever.IsAtStartPos());
        }

        [Fact]
        public void TriggerFiresOnlyWhenEveryConditionHolds()
        {
            TriggerUnityEvent lockTrigger = Find<TriggerUnityEvent>("Lock");
            Hear(lockTrigger.OnEnter, "enter");
            Hear(lockTrigger.OnExit, "exit");
            GameObject key = Find<Transform>("Key").gameObject;

            // The stone lacks the tag, the hand the layer; the key holds every condition.
            Do("move right -2 1 2.5", "press right grip", "move right -1 1 2.5", "move right -2 1 2.5", "release right grip");
            // The held key then goes into the lock and out, firing enter and exit.
            Do("move right -1.5 1 2.5", "press right grip", "move right -1 1 2.5", "move right -1.5 1 2.5");
            var keyInAndOut = new[] { "enter Key (UnityEngine.GameObject)", "exit Key (UnityEngine.GameObject)" };
            Assert.Equal(keyInAndOut, m_Heard);
            // With the key's layer changed, going in and out is ignored. Restoring the layer but
            // setting isDenied on the lock's condition also leaves the list unchanged.
            key.layer = 0;
            Do("move right -1 1 2.5", "move right -1.5 1 2.5");
            key.layer = 8;
            Find<ObjectCondition>("Lock").isDenied = true;
            Do("move right -1 1 2.5");
            Assert.Equal(keyInAndOut, m_Heard);
        }

        [Fact]
        public void DetectorDetectsWhatIsStraightAheadOnce()
        {
            Detector detector = Find<Detector>("Detector");
            Hear(detector.OnSuccessfulDetection, "successful");
            Hear(detector.OnFailedDetection, "failed");
            Hear(detector.OnNoDetectableFound, "no detectable");
            Hear(detector.OnNothingHit, "nothing hit");
            Hear(Find<Detectable>("Target").OnDetected, "target detected");

            // From (0, 1.2, 0), the first press detects the target, raising the target's own event
            // before the detector's success. The second press fails.
            Do("move right 0 1.2 0", "press right primary", "release right primary", "press right primary", "release right primary");
            // Facing back from higher up hits something without a Detectable, and from z 5 nothing
            // is hit at all.
            Do("move right 0 1.6 0 0 180 0", "press right primary", "release right primary", "move right 0 1.2 5", "press right primary");
            Assert.Equal(new[] { "target detected", "successful", "failed", "no detectable", "nothing hit" }, m_Heard);
            // With CanDetect off, DetectWithResult returns Unavailable.
            detector.CanDetect = false;
            Assert.Equal(DetectionInfo.Unavailable, detector.DetectWithResult());
        }

        [Fact]
        public void LookingAtTheDoorPutsTheHandInContextAndTheKeyOpensItAfterTheCooldown()
        {
            var hand = Find<GenericContextualizedInteractor>("HandInteractor");
            // Scenes.Event fetches each event by its name.
            Hear(Scenes.Event(hand, "OnActivated"), "hand on");
            Hear(Scenes.Event(hand, "OnDeactivated"), "hand off");
            Hear(Scenes.Event(Find<GenericNonContextualizedInteractor>("Crosshair"), "OnActivated"), "crosshair on");
            Hear(Scenes.Event(Find<GenericNonContextualizedInteractor>("Crosshair"), "OnDeactivated"), "crosshair off");
            Hear(Scenes.Event(Find<GenericContextualizedInteractable>("Door"), "OnInteraction"), "door");
            Hear(Scenes.Event(hand, "OnInteraction"), "interaction");

            // The first click, facing away, does nothing. Turning to the door swaps the crosshair
            // for the hand, the next click interacts, and the click right after it is ignored by
            // the cooldown.
            Do("key Mouse1", "move head 0 1.6 0 0 180 0", "key Mouse1", "key Mouse1");
            // After 100 frames the cooldown is over and a click interacts again; looking away then
            // swaps back to the crosshair.
            PlayerLoopStandIn.RunFrames(100);
            Do("key Mouse1", "move head 0 1.6 0");
            Assert.Equal(new[] { "crosshair off", "hand on", "interaction", "door", "interaction", "door", "hand off", "crosshair on" }, m_Heard);
        }

        [Fact]
        public void CartridgeSnapsIntoItsStartZoneThenBackIntoTheLastZoneItEntered()
        {
            VALSARIO_InteractableObject cartridge = Find<VALSARIO_InteractableObject>("Cartridge");
            cartridge.InteractableObjectEnteredSnapDropZone += (s, e) => m_Heard.Add("entered " + e.interactingObject.name);
            cartridge.InteractableObjectExitedSnapDropZone += (s, e) => m_Heard.Add("left " + e.interactingObject.name);
            // The cartridge begins snapped in SlotA.
            AssertNear(new Vector3(1f, 1f, 2.5f), cartridge.transform.position);

            // Released above SlotB and turned, it snaps to SlotB's spot and rotation.
            Do("move right 1 1 2.5", "press right grip", "move right 1.5 1 2.5", "move right 1.5 1.4 2.4 0 30 0", "release right grip");
            AssertNear(new Vector3(1.5f, 1f, 2.5f), cartridge.transform.position);
            Assert.Equal(0f, cartridge.transform.eulerAngles.y, 2);
            // Let go outside any zone, it returns to SlotB, the last zone it entered, rather than
            // its start zone.
            Do("move right 1.5 1 2.5", "press right grip", "move right 1.3 1 2.5", "release right grip");
            AssertNear(new Vector3(1.5f, 1f, 2.5f), cartridge.transform.position);
            Assert.Equal(new[] { "entered SlotA", "entered SlotB", "left SlotA", "left SlotB", "entered SlotB", "left SlotB" }, m_Heard);

            // Turned off and on again, it still snaps back.
            cartridge.gameObject.SetActive(false);
            cartridge.gameObject.SetActive(true);
            Do("move right 1.5 1 2.5", "press right grip", "move right 1.3 1.2 2.5", "release right grip");
            AssertNear(new Vector3(1.5f, 1f, 2.5f), cartridge.transform.position);
        }

        [Fact]
        public void UsingTheLampLightsItsRimAndTouchingItPreparesItsOutline()
        {
            // Before use, the lamp material has a pulse intensity of 0.75 and the rim keyword off.
            Material material = Find<MeshRenderer>("Lamp").sharedMaterial;
            Assert.Equal(0.75f, material.GetFloat("_RimPulseIntensity"));
            Assert.False(material.IsKeywordEnabled(IFShaderKeyword.Rim_ON));

            // Using the lamp turns the rim on at 1. By then an outline child with its own cloned
            // outline material exists but is left inactive.
            Do("move right 0 1 2.5", "press right trigger");
            Assert.True(material.IsKeywordEnabled("_RIM_ON"));
            Assert.Equal(1f, material.GetFloat("_Rim"));
            Renderer outline = Find<Transform>("Lamp").Find("[Outline]Lamp").GetComponent<MeshRenderer>();
            Assert.False(outline.gameObject.activeSelf);
            Assert.Equal("Immersive_OutlineBasic(Clone)", outline.sharedMaterial.name);
            Assert.Equal("VALSARIO/OutlineBasic", outline.sharedMaterial.shader.name);
            // The next press ends use, turning the rim keyword off and the rim value back to 0.
            Do("release right trigger", "press right trigger");
            Assert.False(material.IsKeywordEnabled(IFShaderKeyword.Rim_ON));
            Assert.Equal(0f, material.GetFloat("_Rim"));
        }
    }
}
