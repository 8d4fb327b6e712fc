/*
 * Builds the launcher's VR panels in code and binds every button to a component method, so none of
 * them needs setting up in the editor. BuildLauncherPanels makes the keyboard, the hand menu with
 * its controller help, and the stats panel. It relies on three helpers: WorldCanvas for canvases,
 * PanelButton for labelled buttons bound by method name, and ControllerPerspective for each
 * controller view. VRField builds the credentials fields that open the keyboard. The only rig
 * state it reads is the right controller of the setup passed in. Its last two steps look up the
 * Tooltip and CYDATO objects by name, so it has to run after BuildLauncherUI has made them, as
 * BuildLauncher orders it.
 */
using System.Collections.Generic;
using System.Linq;
using NorviMex.Tools.UI;
using NorviMex.Tools.UI.Keyboard;
using NorviMex.Tools.VALSARIO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace NorviMex.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// 009's VR panels in the launcher, their canvases seen through the headset's camera: the VR keyboard (kept in front
        /// of the player; the credentials' fields open it; keys a-z, 0-9, @ . - _, Space, Backspace, then Submit or Close;
        /// its text box's caret moves on horizontal scroll; its board gives way as the right hand pushes in), the hand menu
        /// (a framed panel, hidden at start, with Show, Hide and HideNow, on a stick from the right hand that the right menu
        /// button pins or frees) holding the controller help (its buttons Display*), the frame rate on the left controller.
        /// The tooltip turns to the player and the VR loading screen sticks to the head.
        /// </summary>
        private static void BuildLauncherPanels(VALSARIO_SDKSetup setup)
        {
            // Unity UI buttons receive clicks only through an EventSystem in the scene; this one
            // serves every panel built below.
            Create("EventSystem").AddComponent<EventSystem>();

            // A null parent leaves the keyboard canvas at the scene root rather than under the
            // rig.
            GameObject keyboardCanvas = WorldCanvas("Keyboard", null);
            keyboardCanvas.AddComponent<TangentFollow>();
            IFKeyboardHandler handler = keyboardCanvas.AddComponent<IFKeyboardHandler>();
            handler._VALSARIOCanvas = keyboardCanvas.AddComponent<VALSARIO_UICanvas>();
            // The board is a child of the canvas, and the text box and every key are built under
            // it, so whatever moves or hides the board takes all of them along.
            handler.container = Create("Board", keyboardCanvas.transform);
            // The give-way component sits on the board, not on the canvas, and follows the right
            // controller of the setup passed in; 0.5 is its factor as given.
            InverseFollow giveWay = handler.container.AddComponent<InverseFollow>();
            giveWay.followTarget = setup.actualRightController.transform;
            giveWay.factor = 0.5f;
            handler.keyboard = handler.container.AddComponent<UI_Keyboard>();
            // The text box is built before the keys, and its Text child is attached before the box
            // is handed to the keyboard's _textBox field.
            KeyboardInputField textBox = Create("TextBox", handler.container.transform).AddComponent<KeyboardInputField>();
            textBox.textComponent = Create("Text", textBox.transform).AddComponent<Text>();
            SetField(handler.keyboard, "_textBox", textBox);
            // 26 letters, 10 digits and 4 symbols give 40 keys. Select turns each char into a
            // string because PanelButton takes a string argument, so the "a" button is labelled
            // "a" and calls ClickKey("a").
            foreach (string key in "abcdefghijklmnopqrstuvwxyz0123456789@.-_".Select(c => c.ToString()))
                PanelButton(handler.container, key, handler.keyboard, nameof(UI_Keyboard.ClickKey), key);
            // Space is labelled by its name but sends a single blank character to ClickKey.
            PanelButton(handler.container, "Space", handler.keyboard, nameof(UI_Keyboard.ClickKey), " ");
            // With no argument given, PanelButton passes null along for Backspace.
            PanelButton(handler.container, "Backspace", handler.keyboard, nameof(UI_Keyboard.Backspace));
            // Submit and Close target the handler rather than the keyboard, so they call the
            // handler's methods.
            PanelButton(handler.container, "Submit", handler, nameof(IFKeyboardHandler.Submit));
            PanelButton(handler.container, "Close", handler, nameof(IFKeyboardHandler.Hide));

            GameObject handMenu = Create("HandMenu");
            VRUIPannelReferences frame = handMenu.AddComponent<VRUIPannelReferences>();
            // Each of the eight names serves both as the child's name and as the field name given
            // to SetField.
            foreach (string part in new[] { "cornerLU", "cornerRU", "cornerLD", "cornerRD", "barL", "barR", "barU", "barD" })
                SetField(frame, part, Create(part, handMenu.transform).transform);
            GameObject canvas = WorldCanvas("Canvas", handMenu.transform);
            // The cast holds because adding a Canvas gives the object a RectTransform in place of
            // its plain Transform.
            frame.canvas = (RectTransform)canvas.transform;
            frame.background = Create("Background", canvas.transform).AddComponent<Image>();
            frame.mask = Create("Mask", canvas.transform).AddComponent<Image>();
            // The panel is added only after every frame reference is set, and GetReferences and
            // the resize run only after its three settings are in place.
            VRUIPannel panel = handMenu.AddComponent<VRUIPannel>();
            panel.ratio = VRUIRatio.Landscape;
            panel.hiddenOnStart = true;
            panel.solidBorders = true;
            panel.GetReferences();
            panel.ResizeWithRealValues(null, null); // the frame at its presets, as the editor leaves it
            // These three buttons are children of the hand menu itself, not of its canvas.
            PanelButton(handMenu, "Show", panel, nameof(VRUIPannel.Show));
            PanelButton(handMenu, "Hide", panel, nameof(VRUIPannel.Hide));
            PanelButton(handMenu, "HideNow", panel, nameof(VRUIPannel.HideImmediate));
            // The stick hangs from the right hand; white and grey are the colours given for on and
            // off, and 0.2 is its lerp speed.
            BezierStickAttach stick = handMenu.AddComponent<BezierStickAttach>();
            SetField(stick, "_transformToAttachToEnum", BezierStickAttach.TransformToAttachToEnum.RightHand);
            SetField(stick, "_stickRenderer", Create("Stick", handMenu.transform).AddComponent<LineRenderer>());
            SetField(stick, "_stickColorOn", Color.white);
            SetField(stick, "_stickColorOff", Color.grey);
            SetField(stick, "_lerpSpeed", 0.2f);

            // The help is built under the hand menu's canvas, so it shows inside that panel.
            ControllerUI help = Create("ControllerHelp", canvas.transform).AddComponent<ControllerUI>();
            var models = new List<ControllerReferences>();
            // Each of the two controller types gets one model with a Front view of five buttons
            // and a Side view of two. Trigger appears in both views, so each model holds seven
            // button references.
            foreach (SDK_BaseController.ControllerType type in new[] { SDK_BaseController.ControllerType.Custom, SDK_BaseController.ControllerType.OculusTouch })
            {
                ControllerReferences model = Create(type.ToString(), help.transform).AddComponent<ControllerReferences>();
                SetField(model, "_controllerType", type);
                model.ControllerPerspectiveReferences.Add(ControllerPerspective(model, "Front", SDK_BaseController.ButtonTypes.Trigger,
                    SDK_BaseController.ButtonTypes.TouchpadJoystick, SDK_BaseController.ButtonTypes.Menu, SDK_BaseController.ButtonTypes.A, SDK_BaseController.ButtonTypes.B));
                model.ControllerPerspectiveReferences.Add(ControllerPerspective(model, "Side", SDK_BaseController.ButtonTypes.Trigger, SDK_BaseController.ButtonTypes.Grip));
                models.Add(model);
            }
            // The list is handed over only once both models are in it.
            SetField(help, "_controllerReferences", models);
            // Each name is both the button's label and the ControllerUI method it calls, so
            // "DisplayGrip" runs DisplayGrip.
            foreach (string display in new[] { "DisplayTrigger", "DisplayGrip", "DisplayTouchpadJoystick", "DisplayMenuButton", "DisplayButtonOne", "DisplayButtonTwo" })
                PanelButton(help.gameObject, display, help, display);

            // The stats panel is made at the scene root, with its text inside a Panel child.
            StatsScreen stats = Create("Stats").AddComponent<StatsScreen>();
            stats.containerTransform = Create("Panel", stats.transform).transform;
            stats.textUI = Create("Text", stats.containerTransform).AddComponent<Text>();

            // GameObject.Find returns null when no active object has that name, so this line needs
            // the Tooltip instance that BuildLauncherUI names.
            GameObject.Find("Tooltip").AddComponent<LookAtPlayer>();
            // VR/Loading is the Loading child of the UI set that UISet named VR under the CYDATO
            // root.
            GameObject.Find("CYDATO").transform.Find("VR/Loading").gameObject.AddComponent<StickToPlayerHead>();
        }

        /// <summary>A field whose click opens the VR keyboard on it.</summary>
        private static InputFieldVR VRField(string name, Transform parent)
        {
            InputFieldVR field = Create(name, parent).AddComponent<InputFieldVR>();
            // The event handler is added to the field's own object and pointed back at that field.
            SetField(field.gameObject.AddComponent<InputFieldVREventHandler>(), "inputFieldVR", field);
            return field;
        }

        private static GameObject WorldCanvas(string name, Transform parent)
        {
            GameObject canvas = Create(name, parent);
            canvas.AddComponent<Canvas>();
            // Every world canvas gets a Canvas and a UI_CanvasCameraSetter and nothing more.
            canvas.AddComponent<UI_CanvasCameraSetter>();
            return canvas;
        }

        private static void PanelButton(GameObject parent, string name, Object target, string method, string argument = null)
        {
            GameObject button = Create(name, parent.transform);
            // The label Text sits on the button's own object and reads the button's name.
            button.AddComponent<Text>().text = name;
            // The click is bound to the method named by the string on target, with argument passed
            // along, which is null when the caller gives none.
            button.AddComponent<Button>().onClick.AddPersistentCall(target, method, argument);
        }

        /// <summary>One view of a controller's picture: the controller and its buttons, each shown when asked.</summary>
        private static ControllerPerspectiveReference ControllerPerspective(ControllerReferences model, string name, params SDK_BaseController.ButtonTypes[] buttons)
        {
            ControllerPerspectiveReference perspective = Create(name, model.transform).AddComponent<ControllerPerspectiveReference>();
            // The Controller image is built first, then one ButtonReference for each button type
            // passed, each named after its type.
            SetField(perspective, "_controllerImageGO", Create("Controller", perspective.transform).AddComponent<Image>().gameObject);
            foreach (SDK_BaseController.ButtonTypes type in buttons)
            {
                ButtonReference button = Create(type.ToString(), perspective.transform).AddComponent<ButtonReference>();
                SetField(button, "_buttonType", type);
                perspective.ButtonReferences.Add(button);
            }
            return perspective;
        }
    }
}
