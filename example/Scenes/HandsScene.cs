using System.Collections.Generic;
using System.Reflection;
using BNG;
using NorviMex.Tools.BasicInteractions;
using NorviMex.Tools.Hands;
using NorviMex.Tools.Hands.Usage;
using NorviMex.Tools.Localization;
using NorviMex.Tools.VALSARIO;
using UnityEngine;
using UnityEngine.UI;

namespace NorviMex.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// 008's hands on the interactive rig. Each controller holds its Model (shown as the controller), its
        /// HandOffset/HandRoot (where the rig's HandsController puts the hand prefab; the swap sound plays on HandOffset),
        /// its UIRay and the legacy AnimatedHand. The HandsBeacon puts the BareHand prefab (ID 1) on and shows the hands.
        /// A hand's pose follows its controller: Open, Ready near an object, Point touching it, Fist grabbing it (Pinch
        /// for the Pen), Press using it, Squeeze grabbing and using it, Aim while its pointer is on (2D axis click). The
        /// left secondary button makes the left hand muddy (modifiers Dirt and Water: Dirt turns the skin's _DIRT_ON
        /// keyword on, Dirt with Water shows the Mud drops). Row z=0.6 (y=1): GloveBox -0.5 (the trigger on it puts the
        /// Glove prefab, ID 2, on both hands and dirt on the pressing one; gloved hands show only while touching), Ball 0
        /// (grab, use), Pen 0.5 (the hand is pinned to its grip while held), Hammer 1 (legacy: the animated hand takes
        /// GrabBig and is pinned to the handle), Cup 1.5 (its InteractableConfig: haptics, a tooltip on touch, a sound and
        /// the legacy hand's Touch/Grab/Idle animations). The Canvas's buttons: ShowHands, ShowControllers,
        /// ShowRightController, BareHands, LeftGlove (HandsManagerProxy), PointersOn, PointersOff (UIPointersEnabler:
        /// rays on, controllers shown, GloveBox, Ball and Pen off), CupSleep, CupWake, LegacyGloves (leather on the
        /// animated hands).
        /// </summary>
        private static void BuildHands()
        {
            var poses = new Dictionary<string, HandDataSO>();
            foreach (string pose in new[] { "Open", "Ready", "Point", "Fist", "Press", "Squeeze", "Pinch", "Aim" })
                poses[pose] = HandDataAsset(pose, new HandData { handPose = Asset<HandPose>(pose) });
            Modifier dirt = Asset<Modifier>("Dirt"), water = Asset<Modifier>("Water");
            ModifierGroup mud = Asset<ModifierGroup>("Mud");
            mud.modifiers.AddRange(new[] { dirt, water });
            AudioClip swap = AudioClip.Create("swap", 4410, 1, 44100, false);
            HandPairData bareHands = HandPair("BareHands", new HandData { basePrefab = HandPrefab("BareHand", 1, dirt, water), soundOnSwap = swap });
            HandPairData gloves = HandPair("Gloves", new HandData { basePrefab = HandPrefab("Glove", 2, dirt, water), soundOnSwap = swap });

            // The beacon wakes first: its commands wait for the rig's hands controller.
            Set(Create("HandsBeacon").AddComponent<ImmersiveHandsBeacon>(), ("_handPairData", bareHands), ("_show", ShowEnum.Hand));

            VALSARIO_SDKManager manager = BuildInteractiveRig();
            VALSARIO_SDKSetup setup = manager.GetComponentInChildren<VALSARIO_SDKSetup>();
            Set(manager.gameObject.AddComponent<HandsController>(), ("_leftHandReferences", HandReferences(setup.actualLeftController)),
                ("_rightHandReferences", HandReferences(setup.actualRightController)));
            ControllerHand legacyHands = Create("ImmersiveHands").AddComponent<ControllerHand>();
            legacyHands.leftHand = AnimatedHand(setup.actualLeftController);
            legacyHands.rightHand = AnimatedHand(setup.actualRightController);
            foreach (GameObject controller in new[] { setup.actualLeftController, setup.actualRightController })
            {
                Set(Added<ModifyHandOnInteraction>(controller), ("_defaultHandData", poses["Open"]), ("_nearTouchHandData", poses["Ready"]),
                    ("_touchHandData", poses["Point"]), ("_grabHandData", poses["Fist"]), ("_useHandData", poses["Press"]), ("_grabAndUseHandData", poses["Squeeze"]));
                Set(Added<ModifyHandOnPointer>(controller), ("_activatedPointerHandData", poses["Aim"]), ("_deactivatedPointerHandData", poses["Open"]));
                Set(Added<ShowHandsOnTouch>(controller), ("_handIDWhitelist", new List<int> { 2 }));
                Create("UIRay", controller.transform);
            }
            Set(Added<ModifyHandOnControllerEvents>(setup.actualLeftController), ("_buttonToListen", VALSARIO_ControllerEvents.ButtonAlias.SecondaryButton),
                ("_handData", HandDataAsset("Muddy", new HandData { modifiersToAdd = new List<Modifier> { mud } })));

            VALSARIO_InteractableObject gloveBox = Interactable("GloveBox", new Vector3(-0.5f, 1f, 0.6f), false, false);
            Set(Added<ModifyHandsOnInteractableObjectInteraction>(gloveBox.gameObject), ("_handPairData", gloves), ("_showModifiedHands", true),
                ("_interactingHandData", HandDataAsset("Dirty", new HandData { modifiersToAdd = new List<Modifier> { dirt } })));
            VALSARIO_InteractableObject ball = Interactable("Ball", new Vector3(0f, 1f, 0.6f), true, true);
            VALSARIO_InteractableObject pen = Interactable("Pen", new Vector3(0.5f, 1f, 0.6f), true, false);
            Set(pen.gameObject.AddComponent<OverrideGrabModifyHandOnInteraction>(), ("_override", poses["Pinch"]));
            Set(pen.gameObject.AddComponent<GrabFixHandOnPosition>(), ("_interactableObject", pen),
                ("_leftFixedHandTransform", At("LeftGrip", pen.transform, new Vector3(-0.05f, 0f, 0f))),
                ("_rightFixedHandTransform", At("RightGrip", pen.transform, new Vector3(0.05f, 0f, 0f))));
            VALSARIO_InteractableObject hammer = Interactable("Hammer", new Vector3(1f, 1f, 0.6f), true, false);
            InteractableHandPose hammerPose = hammer.gameObject.AddComponent<InteractableHandPose>();
            hammerPose.interactableObject = hammer;
            hammerPose.pose = ControllerHand.AnimationPose.GrabBig;
            hammerPose.fixedHandTransform = At("Handle", hammer.transform, new Vector3(0f, -0.1f, 0f));
            InteractableConfig cup = Cup(Interactable("Cup", new Vector3(1.5f, 1f, 0.6f), true, false));

            GameObject canvas = Create("Canvas");
            HandsManagerProxy proxy = canvas.AddComponent<HandsManagerProxy>();
            Button(canvas, "ShowHands", () => proxy.ShowBoth(ShowEnum.Hand));
            Button(canvas, "ShowControllers", () => proxy.ShowBoth(ShowEnum.Controller));
            Button(canvas, "ShowRightController", () => proxy.ShowRight(ShowEnum.Controller));
            Button(canvas, "BareHands", () => proxy.ModifyBothHands(bareHands));
            Button(canvas, "LeftGlove", () => proxy.ModifyLeftHand(gloves.leftData));
            UIPointersEnabler pointers = canvas.AddComponent<UIPointersEnabler>();
            Set(pointers, ("_leftHandUIRay", setup.actualLeftController.transform.Find("UIRay").gameObject),
                ("_rightHandUIRay", setup.actualRightController.transform.Find("UIRay").gameObject),
                ("_leftHandInteractables", new List<GameObject> { gloveBox.gameObject }), ("_rightHandInteractables", new List<GameObject> { ball.gameObject, pen.gameObject }),
                ("_leftHandShowOnDisplay", ShowEnum.Controller), ("_rightHandShowOnDisplay", ShowEnum.Controller));
            Button(canvas, "PointersOn", () => pointers.Toggle(true));
            Button(canvas, "PointersOff", () => pointers.Toggle(false));
            Button(canvas, "CupSleep", () => cup.Sleeping = true);
            Button(canvas, "CupWake", () => cup.Sleeping = false);
            Material leather = new Material(Shader.Find("IF/Standard/Lit")) { name = "Leather" };
            Mesh gloveMesh = new Mesh { name = "GloveMesh" };
            Button(canvas, "LegacyGloves", () => Get.Event.Trigger(new OnGlovesUpdate(leather, ControllerHand.TypeSwap.BOTH, gloveMesh, ControllerHand.TypeSwap.BOTH)));
        }

        // A hand prefab: its ID (the right one mirrored), poser and skin; Dirt turns the skin's dirt keyword on and
        // makes it brown, Dirt with Water shows the Mud drops.
        private static GameObject HandPrefab(string name, int id, Modifier dirt, Modifier water)
        {
            GameObject hand = Prefab(name);
            Set(hand.AddComponent<AdditionalHandInfo>(), ("_ID", id));
            hand.AddComponent<HandPoser>();
            SkinnedMeshRenderer skin = Skin(hand, name == "Glove" ? "Leather" : "Skin", name + "Mesh");
            GameObject drops = Create("Mud", hand.transform);
            drops.SetActive(false);
            ShaderModifierProcessor dirtOnSkin = hand.AddComponent<ShaderModifierProcessor>();
            dirtOnSkin.AddPropertyChange(new ShaderModifierProcessor.KeywordPropertyChange { skinnedMeshRendererToAffect = skin, propertyName = "_DIRT_ON" });
            dirtOnSkin.AddPropertyChange(new ShaderModifierProcessor.ColorPropertyChange { skinnedMeshRendererToAffect = skin, propertyName = "_Color", valueToApply = new Color(0.4f, 0.25f, 0.1f) });
            UnityEventModifierProcessor mudDrops = hand.AddComponent<UnityEventModifierProcessor>();
            mudDrops.OnProcessed.AddPersistentCall(drops, "SetActive", "true");
            Set(hand.AddComponent<ModifierController>(), ("_modifierCorrespondances", new List<ModifierController.ModifierCorrespondance>
            {
                new ModifierController.ModifierCorrespondance { modifiers = new List<Modifier> { dirt }, modifierProcessor = dirtOnSkin },
                new ModifierController.ModifierCorrespondance { modifiers = new List<Modifier> { dirt, water }, modifierProcessor = mudDrops },
            }));
            return hand;
        }

        private static HandsController.HandReferences HandReferences(GameObject controller)
        {
            GameObject offset = Create("HandOffset", controller.transform);
            return new HandsController.HandReferences
            {
                controllerRoot = Create("Model", controller.transform),
                handRoot = Create("HandRoot", offset.transform),
                audioSource = offset.AddComponent<AudioSource>(),
            };
        }

        // The legacy hand: an animator over a skinned mesh.
        private static GameObject AnimatedHand(GameObject controller)
        {
            GameObject hand = Create("AnimatedHand", controller.transform);
            hand.AddComponent<Animator>();
            Skin(hand, "Skin", "LowPolyHand");
            return hand;
        }

        private static SkinnedMeshRenderer Skin(GameObject hand, string material, string mesh)
        {
            SkinnedMeshRenderer skin = Create("Mesh", hand.transform).AddComponent<SkinnedMeshRenderer>();
            skin.sharedMaterial = new Material(Shader.Find("IF/Standard/Lit")) { name = material };
            skin.sharedMesh = new Mesh { name = mesh };
            return skin;
        }

        // An interactable set up by its InteractableConfig: the Awake model, the Asleep one (off), the Tooltip and its
        // Content text (the table's "example_welcome"), the haptics and a sound on grab; its data asset holds the defaults.
        private static InteractableConfig Cup(VALSARIO_InteractableObject cup)
        {
            InteractableConfig config = Added<InteractableConfig>(cup.gameObject);
            InteractableConfigReferences references = cup.GetComponent<InteractableConfigReferences>();
            references.VALSARIOInteractable = cup;
            references.GrabbableObject = Create("Awake", cup.transform);
            references.SleepingObject = Create("Asleep", cup.transform);
            references.SleepingObject.SetActive(false);
            references.TooltipContainer = Create("Tooltip", cup.transform);
            references.ContentText = Create("Content", references.TooltipContainer.transform).AddComponent<Text>();
            references.InteractableHaptics = cup.gameObject.AddComponent<VALSARIO_InteractHaptics>();
            references.InteractableConfigData = Asset<InteractableConfigData>("ConfigurationInteractable");
            Set(config, ("_soundGrab", AudioClip.Create("cup", 22050, 1, 44100, false)), ("_tooltipCode", new LanguageCode(LanguageManager.GetCode("example_welcome"))));
            return config;
        }

        private static T Asset<T>(string name) where T : ScriptableObject
        {
            T asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            return asset;
        }

        private static HandDataSO HandDataAsset(string name, HandData data)
        {
            HandDataSO asset = Asset<HandDataSO>(name);
            asset.data = data;
            return asset;
        }

        private static HandPairData HandPair(string name, HandData data)
        {
            HandPairData pair = Asset<HandPairData>(name);
            pair.leftData = HandDataAsset(name + "Left", data);
            pair.rightData = HandDataAsset(name + "Right", data);
            return pair;
        }

        // What the editor does when a component is added: its Reset takes the references it finds.
        private static T Added<T>(GameObject go) where T : Component
        {
            T component = go.AddComponent<T>();
            typeof(T).GetMethod("Reset", BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(component, null);
            return component;
        }

        private static void Set(object target, params (string field, object value)[] fields)
        {
            foreach (var (field, value) in fields) SetField(target, field, value);
        }
    }
}
