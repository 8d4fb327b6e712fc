/*
 * Builds the interactions example on the interactive rig. Each object is either a small
 * box-collider interactable or a plain object, and its behaviour component gets its private
 * serialized fields through reflection. Most events get a log listener, so a run shows what fired,
 * and LogChanges reduces per-frame events to their changes. The helpers at the end create the rig,
 * the interactables, levers, grips, trigger zones and positioned transforms. The final loop
 * subscribes touch logs to every interactable, so it must run after all of them exist.
 */
using System.Collections.Generic;
using System.Globalization;
using NorviMex.Tools.BasicInteractions;
using NorviMex.Tools.BasicInteractions.Gameplays.Detection;
using NorviMex.Tools.BasicInteractions.Lever;
using NorviMex.Tools.BasicInteractions.TriggerSystem;
using NorviMex.Tools.VALSARIO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace NorviMex.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// 005's interactions in front of the VR rig, whose controllers touch, grab (grip), use (trigger) and point
        /// (2D axis click). Row z=0.6 (y=1): Torch 0, Button -0.5, LightButton -1, Switch -1.5, Lever 0.5 (grab zone
        /// at y=1.3), StepLever 1 (grab zone at y=1.3), Knob 1.5, Slider 2 (slides along z). Row z=1.5: Valve 0 (left
        /// grip at x=-0.25, right grip at x=0.25), SimpleValve 1 (handle at x=1.2). Row z=2.5: Stone -2, Key -1.5,
        /// Lock -1 (takes the key), Lamp 0 (rim on while used), SlotA 1 and SlotB 1.5 (the Cartridge starts in SlotA).
        /// The right primary button detects what the right hand points at (Target at 0, 1.2, 4). On the desktop, the
        /// head looking at the Door (0, 1.6, -3) lets Mouse1 open it. The canvas's buttons set the levers.
        /// </summary>
        private static void BuildInteractions()
        {
            // The rig is built first because its right controller carries the detector and its
            // headset is the desktop raycast origin.
            VALSARIO_SDKSetup setup = BuildInteractiveRig().GetComponentInChildren<VALSARIO_SDKSetup>();
            // The key and the stone share this layer, and the lock turns it into the mask 1 << 8 =
            // 256, which only objects on layer 8 match.
            const int interactableLayer = 8;

            // Grabbable and usable, so all four of the logged grab and use events can fire.
            InteractableEvent torch = Interactable("Torch", new Vector3(0f, 1f, 0.6f), true, true).gameObject.AddComponent<InteractableEvent>();
            Log(torch.OnObjectGrabbed, "Torch grabbed");
            Log(torch.OnObjectUngrabbed, "Torch ungrabbed");
            Log(torch.OnObjectUsed, "Torch used");
            Log(torch.OnObjectUnused, "Torch unused");

            // Graphs returns the component itself, so the button can be created, given its two
            // graph children and a click sound, and have its event logged in one expression.
            Log(Graphs(Interactable("Button", new Vector3(-0.5f, 1f, 0.6f), false, false).gameObject.AddComponent<LAS_Button>(), "upGraph", "downGraph").OnButtonDown, "Button down");
            LAS_Button_Light lightButton = Graphs(Interactable("LightButton", new Vector3(-1f, 1f, 0.6f), false, false).gameObject.AddComponent<LAS_Button_Light>(), "upGraph", "downGraph");
            lightButton.lightOnStart = true;
            Log(lightButton.OnButtonDown, "LightButton down");
            Log(Graphs(Interactable("Switch", new Vector3(-1.5f, 1f, 0.6f), false, true).gameObject.AddComponent<LAS_Switch>(), "onGraph", "offGraph").OnSwitchChanged, "Switch on");

            LAS_Lever lever = Lever<LAS_Lever>("Lever", new Vector3(0.5f, 1f, 0.6f));
            LogChanges(lever.OnValueUpdate, "Lever value");
            Log(lever.OnLeverReleased, "Lever released at");
            // With three steps, the StepLeverToFirst and StepLeverToLast buttons below use indices
            // 0 and 2, and the default index 1 is the middle step.
            LAS_LeverStep stepLever = Lever<LAS_LeverStep>("StepLever", new Vector3(1f, 1f, 0.6f));
            SetField(stepLever, "stepCount", 3);
            SetField(stepLever, "stepDefaultIndex", 1);
            SetField(stepLever, "fakeLeverBase", Create("FakeBase", stepLever.transform).transform);
            Log(stepLever.OnStepLocked, "StepLever locked on step");
            Log(stepLever.OnLeverReleased, "StepLever released at");

            GameObject knob = Create("Knob");
            knob.transform.position = new Vector3(1.5f, 1f, 0.6f);
            LAS_Knob knobScript = knob.AddComponent<LAS_Knob>();
            SetField(knobScript, "knobBase", Create("Base", knob.transform));
            // The grab zone is given Vector3.zero, which Interactable applies as a local position,
            // so it sits on the knob's own origin.
            SetField(knobScript, "grabZone", Interactable("GrabZone", Vector3.zero, true, false, knob.transform));
            Log(knobScript.OnKnobGrabbed, "Knob grabbed");

            GameObject slider = Create("Slider");
            slider.transform.position = new Vector3(2f, 1f, 0.6f);
            LAS_Slider sliderScript = slider.AddComponent<LAS_Slider>();
            SetField(sliderScript, "knob", Create("Knob", slider.transform));
            SetField(sliderScript, "grabZone", Interactable("GrabZone", Vector3.zero, true, false, slider.transform));
            // The stops lie 0.15 either side of the slider along its local z, so the knob travels
            // 0.3 between them.
            SetField(sliderScript, "topStop", At("TopStop", slider.transform, new Vector3(0f, 0f, 0.15f)));
            SetField(sliderScript, "bottomStop", At("BottomStop", slider.transform, new Vector3(0f, 0f, -0.15f)));

            GameObject valve = Create("Valve");
            valve.transform.position = new Vector3(0f, 1f, 1.5f);
            IF_Interactable_Valve valveScript = valve.AddComponent<IF_Interactable_Valve>();
            // Keys that match no serialized field are ignored by FromJsonOverwrite, so a respelt
            // name here silently leaves that field at its default.
            JsonUtility.FromJsonOverwrite("{\"distanceBackForce\": 1, \"nbTurnsMaxLeft\": 0.25, \"nbTurnsMaxRight\": 0.25, \"distancePointsVibration\": 30,"
                + " \"hapticStrenght\": 0.5, \"hapticStrenghtBlock\": 1, \"limitActionWheel\": 0.4}", valveScript);
            SetField(valveScript, "rootRotationTrsm", Create("Wheel", valve.transform).transform);
            // Both wheel grips sit at the valve's origin, and Grip moves only their colliders, to
            // x = -0.25 and x = 0.25, so the hands take the wheel on opposite sides.
            SetField(valveScript, "wheelLeft", Grip(Interactable("WheelLeft", Vector3.zero, false, true, valve.transform), new Vector3(-0.25f, 0f, 0f)));
            SetField(valveScript, "wheelRight", Grip(Interactable("WheelRight", Vector3.zero, false, true, valve.transform), new Vector3(0.25f, 0f, 0f)));
            Log(valveScript.OnBlockedLeft, "Valve blocked left");
            Log(valveScript.OnBlockedRight, "Valve blocked right");
            Log(valveScript.OnUnblockedAny, "Valve unblocked");

            GameObject simpleValve = Create("SimpleValve");
            simpleValve.transform.position = new Vector3(1f, 1f, 1.5f);
            IF_Interactable_Simple_Valve simpleValveScript = simpleValve.AddComponent<IF_Interactable_Simple_Valve>();
            // The collider is offset 0.2 from the valve at x = 1, which puts the handle at world x
            // = 1.2.
            simpleValveScript.interactableObject = Grip(Interactable("Handle", Vector3.zero, false, true, simpleValve.transform), new Vector3(0.2f, 0f, 0f));
            simpleValveScript.minLimit = -90f;
            simpleValveScript.maxLimit = 90f;
            // Rotation is reported each frame, so only changes in its formatted value are logged.
            LogChanges(simpleValveScript.OnRotationChanged, "SimpleValve rotation");

            VALSARIO_InteractableObject key = Interactable("Key", new Vector3(-1.5f, 1f, 2.5f), true, false);
            key.gameObject.tag = "Key";
            key.gameObject.layer = interactableLayer;
            // The stone shares the key's layer but not its tag or collider, so it meets the lock's
            // layer condition and neither of the other two.
            Interactable("Stone", new Vector3(-2f, 1f, 2.5f), true, false).gameObject.layer = interactableLayer;
            GameObject lockZone = Create("Lock");
            lockZone.transform.position = new Vector3(-1f, 1f, 2.5f);
            Trigger(lockZone, 0.3f);
            // The lock checks three things: the layer mask, the tag "Key" and the key's own
            // collider.
            lockZone.AddComponent<LayerCondition>().layermask = 1 << interactableLayer;
            lockZone.AddComponent<TagCondition>().tag = "Key";
            lockZone.AddComponent<ObjectCondition>().colliders = new[] { key.GetComponent<Collider>() };
            TriggerUnityEvent lockTrigger = lockZone.AddComponent<TriggerUnityEvent>();
            // The entering and leaving objects are passed to the listeners, and only their names
            // are logged.
            lockTrigger.OnEnter.AddListener(entered => Debug.Log("Lock entered by " + entered.name));
            lockTrigger.OnExit.AddListener(exited => Debug.Log("Lock left by " + exited.name));

            VALSARIO_InteractableObject lamp = Interactable("Lamp", new Vector3(0f, 1f, 2.5f), false, true);
            lamp.holdButtonToUse = false;
            lamp.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("IF/Standard/Lit")) { name = "LampGlass" };
            IM_Highlight highlight = lamp.gameObject.AddComponent<IM_Highlight>();
            // The highlight does not run at start. Use starts it and unuse stops it, so it shows
            // only while the lamp is used.
            SetField(highlight, "_mustHighlightAtStart", false);
            InteractableEvent lampEvents = lamp.gameObject.AddComponent<InteractableEvent>();
            lampEvents.OnObjectUsed.AddListener(highlight.ExecuteHighlight);
            lampEvents.OnObjectUnused.AddListener(highlight.Stop);
            Immersive_OutlineObjectCopyHighlighter outline = lamp.gameObject.AddComponent<Immersive_OutlineObjectCopyHighlighter>();
            // Initialise is called on every touch, not once.
            lamp.InteractableObjectTouched += (sender, e) => outline.Initialise();

            // At is given a null parent, so its local position is a world position. Trigger
            // returns the zone itself, so the snap zone can be added in the same expression.
            VALSARIO_SnapDropZone slotA = Trigger(At("SlotA", null, new Vector3(1f, 1f, 2.5f)).gameObject, 0.2f).AddComponent<VALSARIO_SnapDropZone>();
            Trigger(At("SlotB", null, new Vector3(1.5f, 1f, 2.5f)).gameObject, 0.2f).AddComponent<VALSARIO_SnapDropZone>();
            // The cartridge is placed at x = 2, but slotA is named as its starting snap zone.
            SetField(Interactable("Cartridge", new Vector3(2f, 1f, 2.5f), true, false).gameObject.AddComponent<SwapSnapDropZone>(), "startingSnapDropZone", slotA);

            Detector detector = Create("Detector", setup.actualRightController.transform).AddComponent<Detector>();
            // A mask of -1 sets every bit, so all layers are queried. Trigger colliders such as
            // the lock and the slots are ignored.
            SetField(detector, "_layerMask", (LayerMask)(-1));
            SetField(detector, "_queryTriggerInteraction", QueryTriggerInteraction.Ignore);
            Log(detector.OnSuccessfulDetection, "Detection successful");
            Log(detector.OnFailedDetection, "Detection failed");
            Log(detector.OnNoDetectableFound, "Detection found no detectable");
            Log(detector.OnNothingHit, "Detection hit nothing");
            // Each press of the right primary button runs one detection.
            setup.actualRightController.GetComponent<VALSARIO_ControllerEvents>()
                .SubscribeToButtonAliasEvent(VALSARIO_ControllerEvents.ButtonAlias.PrimaryButton, true, (sender, e) => detector.Detect());
            GameObject target = Create("Target");
            target.transform.position = new Vector3(0f, 1.2f, 4f);
            // The target gets a collider so it can be hit, here a sphere of radius 0.2.
            target.AddComponent<SphereCollider>().radius = 0.2f;
            Log(target.AddComponent<Detectable>().OnDetected, "Target detected");

            // The headset transform becomes the raycast origin of the desktop interactions.
            BuildDesktopInteractions(setup.actualHeadset.transform);

            GameObject canvas = Create("Canvas");
            // These buttons reach the levers through the variables captured above, after the
            // levers are fully set up.
            Button(canvas, "LeverToMax", () => lever.SetLeverToValue(0.5f));
            Button(canvas, "LeverToMiddle", () => lever.SetLeverToValue(0f));
            Button(canvas, "StepLeverToFirst", () => stepLever.SetLeverToIndex(0));
            Button(canvas, "StepLeverToLast", () => stepLever.SetLeverToIndex(2));

            // FindObjectsOfType returns only active objects, including the grab zones and grips
            // created above. The path is read once per interactable, and each handler keeps its
            // own copy in the loop variable.
            foreach (VALSARIO_InteractableObject interactable in Object.FindObjectsOfType<VALSARIO_InteractableObject>())
            {
                string name = Host.PathOf(interactable.transform);
                interactable.InteractableObjectTouched += (sender, e) => Debug.Log(name + " touched by " + e.interactingObject.name);
                interactable.InteractableObjectUntouched += (sender, e) => Debug.Log(name + " untouched by " + e.interactingObject.name);
            }
        }

        /// <summary>The rig whose two controllers touch, near touch, grab, use and point.</summary>
        public static VALSARIO_SDKManager BuildInteractiveRig()
        {
            // Every controller gets touch, near touch, grab, use and pointer components, which the
            // touch logs and the pose components in the other scenes work with.
            VALSARIO_SDKManager manager = BuildRig();
            VALSARIO_SDKSetup setup = manager.GetComponentInChildren<VALSARIO_SDKSetup>();
            foreach (GameObject controller in new[] { setup.actualLeftController, setup.actualRightController })
            {
                controller.AddComponent<VALSARIO_InteractTouch>();
                controller.AddComponent<VALSARIO_InteractNearTouch>();
                controller.AddComponent<VALSARIO_InteractGrab>();
                controller.AddComponent<VALSARIO_InteractUse>();
                controller.AddComponent<VALSARIO_Pointer>();
            }
            return manager;
        }

        // Desktop interactions: looking at the door puts the hand in context (the crosshair otherwise), Mouse1 opens it.
        private static void BuildDesktopInteractions(Transform head)
        {
            GameObject door = Create("Door");
            door.transform.position = new Vector3(0f, 1.6f, -3f);
            // The door needs a collider to be hit, here a box 1 wide, 2 high and 0.1 deep.
            door.AddComponent<BoxCollider>().size = new Vector3(1f, 2f, 0.1f);
            // The door's event is a private field, so Event reads it by reflection.
            Log(Event(door.AddComponent<GenericContextualizedInteractable>(), "OnInteraction"), "Door opened");

            GenericContextualizedInteractor hand = Create("HandInteractor").AddComponent<GenericContextualizedInteractor>();
            Log(Event(hand, "OnActivated"), "HandInteractor activated");
            Log(Event(hand, "OnDeactivated"), "HandInteractor deactivated");
            Log(Event(hand, "OnInteraction"), "HandInteractor interacted");
            GenericNonContextualizedInteractor crosshair = Create("Crosshair").AddComponent<GenericNonContextualizedInteractor>();
            Log(Event(crosshair, "OnActivated"), "Crosshair activated");
            Log(Event(crosshair, "OnDeactivated"), "Crosshair deactivated");

            // The manager casts from the head over all layers and ignores triggers. It lists the
            // hand as its contextualized interactor and the crosshair as a non-contextualized one.
            ContextualizedInteractionsManager manager = Create("[ContextualizedInteractions]").AddComponent<ContextualizedInteractionsManager>();
            SetField(manager, "_raycastOrigin", head);
            SetField(manager, "_layerMask", (LayerMask)(-1));
            SetField(manager, "_queryTriggerInteraction", QueryTriggerInteraction.Ignore);
            SetField(manager, "_contextualizedInteractors", new List<ContextualizedInteractor> { hand });
            SetField(manager, "_nonContextualizedInteractorObjects", new List<GameObject> { crosshair.gameObject });
        }

        private static VALSARIO_InteractableObject Interactable(string name, Vector3 position, bool grabbable, bool usable, Transform parent = null)
        {
            GameObject go = Create(name, parent);
            // The position is set as a local position, so it is relative to the parent, or a world
            // position when the parent is null.
            go.transform.localPosition = position;
            // Each interactable's collider is a cube 0.1 on a side.
            go.AddComponent<BoxCollider>().size = Vector3.one * 0.1f;
            VALSARIO_InteractableObject interactable = go.AddComponent<VALSARIO_InteractableObject>();
            interactable.isGrabbable = grabbable;
            interactable.isUsable = usable;
            return interactable;
        }

        // A lever turning about its pivot's z axis from -45 to 45 degrees; its grab zone 0.3 above the pivot.
        private static T Lever<T>(string name, Vector3 position) where T : LAS_Lever
        {
            GameObject root = Create(name);
            root.transform.position = position;
            // The pivot is the root, so the lever turns between -45 and 45 about the root, which
            // stands at the given position.
            T lever = root.AddComponent<T>();
            lever.min = -45f;
            lever.max = 45f;
            Transform leverBase = Create("Base", root.transform).transform;
            SetField(lever, "pivot", root.transform);
            SetField(lever, "leverBase", leverBase);
            // The base sits on the root's origin, so the grab point and the grab zone are both 0.3
            // above it. For a lever at y = 1 that is y = 1.3.
            SetField(lever, "grabZoneStartPoint", At("GrabPoint", leverBase, new Vector3(0f, 0.3f, 0f)));
            SetField(lever, "grabZone", Interactable("GrabZone", new Vector3(0f, 0.3f, 0f), true, false, root.transform));
            return lever;
        }

        // A grip moved off the interactable's centre (its collider and where the hand takes it).
        private static VALSARIO_InteractableObject Grip(VALSARIO_InteractableObject interactable, Vector3 center)
        {
            // Only the collider's centre moves, and the object's transform stays where it was
            // placed.
            interactable.GetComponent<BoxCollider>().center = center;
            return interactable;
        }

        private static T Graphs<T>(T component, string firstField, string secondField) where T : Component
        {
            // The child names are the field names without "Graph", for example "upGraph" gives
            // "up" and "onGraph" gives "on".
            SetField(component, firstField, Create(firstField.Replace("Graph", ""), component.transform));
            SetField(component, secondField, Create(secondField.Replace("Graph", ""), component.transform));
            // A clip of 4410 samples at 44100 Hz lasts 0.1 s.
            component.gameObject.AddComponent<AudioSource>().clip = AudioClip.Create("click", 4410, 1, 44100, false);
            return component;
        }

        private static GameObject Trigger(GameObject zone, float size)
        {
            BoxCollider box = zone.AddComponent<BoxCollider>();
            box.size = Vector3.one * size;
            // The box is a trigger, so objects pass into the zone rather than colliding with it.
            box.isTrigger = true;
            return zone;
        }

        private static Transform At(string name, Transform parent, Vector3 localPosition)
        {
            Transform t = Create(name, parent).transform;
            t.localPosition = localPosition;
            return t;
        }

        /// <summary>
        /// Only non-public instance fields are searched. A public field or a misspelt name makes
        /// GetField return null, and the call then fails.
        /// </summary>
        public static UnityEvent Event(object component, string field)
            => (UnityEvent)component.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(component);

        private static void Log(UnityEvent unityEvent, string message) => unityEvent.AddListener(() => Debug.Log(message));

        /// <summary>
        /// The event's value is appended to the message through Format.
        /// </summary>
        private static void Log<T>(UnityEvent<T> unityEvent, string message) => unityEvent.AddListener(value => Debug.Log(message + " " + Format(value)));

        // Events raised each frame: logged when their value changes.
        private static void LogChanges(UnityEvent<float> unityEvent, string message)
        {
            // last starts as null, so the first value is always logged. The comparison uses the
            // formatted text, so 0.501 and 0.503 both read "0.5" and the second is not logged.
            string last = null;
            unityEvent.AddListener(value =>
            {
                string text = Format(value);
                if (text != last) Debug.Log(message + " " + (last = text));
            });
        }

        /// <summary>
        /// Floats use the invariant culture with at most two decimals, so 1f gives "1" and 0.456f
        /// gives "0.46". Any other value uses its own ToString.
        /// </summary>
        private static string Format(object value) => value is float f ? f.ToString("0.##", CultureInfo.InvariantCulture) : value.ToString();
    }
}
