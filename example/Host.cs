/*
 * Drives a running scene from typed command lines in place of a user's clicks, keys and tracked
 * controllers. Execute splits each line and dispatches on its first word. Each helper locates its
 * target through Find, which matches active components by name, hierarchy path or path suffix, and
 * prints a usage line when the arguments do not parse. Show and Where report scene state as text.
 * Scroll keeps state between frames, resending its delta from an early-update hook.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using NorviMex.Tools.Localization;
using NorviMex.Tools.UI;
using NorviMex.Tools.VALSARIO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR;
using Object = UnityEngine.Object;

namespace NorviMex.Example
{
    /// <summary>The typed commands: what a user's clicks, keys and controllers would do to the scene.</summary>
    public class Host
    {
        /// <summary>
        /// Set by the frames command to its count, or to 1 when the count is missing or not an
        /// integer; Execute never resets it.
        /// </summary>
        public int FramesToRun;

        /// <summary>Runs one command line; false when it asks to quit.</summary>
        public bool Execute(string line)
        {
            // The line splits into at most three words: the command, its first argument and the
            // whole rest of the line, so type and popup keep the spaces in their text. Commands
            // that need more words split the line again.
            string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return true;
            switch (words[0])
            {
                case "quit":
                    return false;
                case "frames":
                    // For example, "frames 30" sets 30, while "frames" alone or "frames x" sets 1.
                    FramesToRun = words.Length > 1 && int.TryParse(words[1], out int n) ? n : 1;
                    break;
                case "show":
                    Console.Write(Show());
                    break;
                case "click":
                    // The name is everything after click, so a label with spaces such as "Start
                    // game" still matches.
                    Click(words.Length > 1 ? string.Join(" ", words.Skip(1)) : "");
                    break;
                case "type":
                    Type(words.Length > 1 ? words[1] : "", words.Length > 2 ? words[2] : "");
                    break;
                case "key":
                    // Key names parse case-insensitively against KeyCode, and the key goes down
                    // and straight back up in one step.
                    if (words.Length > 1 && Enum.TryParse(words[1], true, out KeyCode key))
                    {
                        Input.SimulateKey(key, true);
                        Input.SimulateKey(key, false);
                    }
                    else Console.WriteLine("unknown key: " + (words.Length > 1 ? words[1] : ""));
                    break;
                case "press":
                case "release":
                    Press(words.Length > 1 ? words[1] : "", words.Length > 2 ? words[2] : "", words[0] == "press");
                    break;
                case "move":
                    // The line is split again because move takes up to seven words, which the
                    // three-word split would lump together.
                    Move(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries).Skip(1).ToArray());
                    break;
                case "scroll":
                    Scroll(words.Length > 1 ? words[1] : "", words.Length > 2 ? words[2] : "");
                    break;
                case "teleport":
                    Teleport(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries).Skip(1).ToArray());
                    break;
                case "where":
                    Where(words.Length > 1 ? string.Join(" ", words.Skip(1)) : "");
                    break;
                case "beacon":
                    if (words.Length > 1 && Enum.TryParse(words[1], true, out BeaconType beacon)) CYDATOBeacon.ChangeBeaconType(beacon);
                    else Console.WriteLine("usage: beacon <" + string.Join("|", Enum.GetNames(typeof(BeaconType))) + ">");
                    break;
                case "popup":
                    // Needs a popup type and a text; the text is the rest of the line, spaces
                    // included.
                    if (words.Length > 2 && Enum.TryParse(words[1], true, out PopupType popup)) Get.Event.Trigger(new OnNewPopup(words[2], popup));
                    else Console.WriteLine("usage: popup <" + string.Join("|", Enum.GetNames(typeof(PopupType))) + "> <text>");
                    break;
                case "tooltip":
                    // "off" hides the tooltip. Otherwise the word must be a sentence key in the
                    // language table, and the tooltip shows that sentence.
                    if (words.Length > 1 && words[1] == "off") Tooltip.TryResetAndHide();
                    else if (words.Length > 1 && LanguageManager.GetCode(words[1]) >= 0) Tooltip.TrySetLocalizedText(new LanguageCode(LanguageManager.GetCode(words[1])));
                    else Console.WriteLine("usage: tooltip <sentence key>|off");
                    break;
                default:
                    Console.WriteLine("unknown command: " + words[0] + " (click, type, key, press, release, move, scroll, teleport, where, beacon, popup, tooltip, frames, show, quit)");
                    break;
            }
            // Every command, whether it failed or not, keeps the loop going; only quit returns
            // false.
            return true;
        }

        public static void Click(string name)
        {
            // By name or path, else by the label it shows (the nearest one around that label).
            Selectable target = Find<Selectable>(name) ?? Object.FindObjectsOfType<Text>().Where(t => t.text == name).Select(t => t.GetComponentInParent<Selectable>()).FirstOrDefault(c => c != null);
            // The click goes straight to the Selectable's OnPointerClick with a fresh pointer
            // event, without any raycast.
            if (target == null) Console.WriteLine("nothing to click named " + name);
            else target.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));
        }

        public static void Type(string name, string text)
        {
            // TypeText gets the whole text after the field name, spaces included.
            InputField field = Find<InputField>(name);
            if (field == null) Console.WriteLine("no input field named " + name);
            else field.TypeText(text);
        }

        /// <summary>Presses or releases a controller button (trigger, grip, primary, secondary, menu, primary2DAxisClick, ...).</summary>
        public static void Press(string hand, string button, bool pressed)
        {
            // Finds the bool usages of CommonUsages by field name, case-insensitively, with or
            // without the Button suffix, so "primary" finds primaryButton.
            FieldInfo usage = typeof(CommonUsages).GetFields().FirstOrDefault(f => f.FieldType == typeof(InputFeatureUsage<bool>)
                && (f.Name.Equals(button, StringComparison.OrdinalIgnoreCase) || f.Name.Equals(button + "Button", StringComparison.OrdinalIgnoreCase)));
            // Hand must be lowercase left or right. InputDevices.SetButton receives the usage's
            // own name, not the field name.
            if ((hand != "left" && hand != "right") || usage == null)
                Console.WriteLine("usage: press|release <left|right> <trigger|grip|primary|secondary|menu|primary2DAxisClick|secondary2DAxisClick>");
            else InputDevices.SetButton(hand == "left" ? XRNode.LeftHand : XRNode.RightHand, ((InputFeatureUsage<bool>)usage.GetValue(null)).name, pressed);
        }

        // The numbers a command's words give (NaN where a word is none).
        private static float[] Floats(IEnumerable<string> words)
            => words.Select(a => float.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : float.NaN).ToArray();

        /// <summary>
        /// Moves the player's head or a controller to a position (and rotation, in degrees) in the play area's space,
        /// as the tracking would.
        /// </summary>
        public static void Move(string[] args)
        {
            // The node word is skipped, so "move left 0 1 0.5" gives 0, 1 and 0.5. Numbers parse
            // with the invariant culture, so a decimal point is expected, not a comma.
            float[] values = Floats(args.Skip(1));
            XRNode? node = args.Length == 0 ? (XRNode?)null : args[0] == "head" ? XRNode.Head : args[0] == "left" ? XRNode.LeftHand : args[0] == "right" ? XRNode.RightHand : (XRNode?)null;
            // Three numbers give a position with no rotation; six add Euler angles in degrees, so
            // 0 90 0 turns a quarter about y.
            if (node == null || (values.Length != 3 && values.Length != 6) || values.Any(float.IsNaN))
                Console.WriteLine("usage: move <head|left|right> <x> <y> <z> [<x angle> <y angle> <z angle>]");
            else InputDevices.SetPose(node.Value, new Vector3(values[0], values[1], values[2]),
                values.Length == 6 ? Quaternion.Euler(values[3], values[4], values[5]) : Quaternion.identity);
        }

        /// <summary>
        /// The handler to scroll and its delta. Scroll sets them, SendScroll reads them, and the
        /// target is cleared after a zero delta has been sent.
        /// </summary>
        private UnityEngine.EventSystems.IScrollHandler m_ScrollTarget;
        private Vector2 m_ScrollDelta;

        /// <summary>
        /// Tilts the thumbstick (x, then y) while pointing at an object: the event system sends it that scroll each frame,
        /// until a scroll of 0 there.
        /// </summary>
        public void Scroll(string name, string amount)
        {
            // amount is the rest of the line, so x and y both come from it; a single number leaves
            // y at 0.
            float[] values = Floats(amount.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            var target = Find<Transform>(name)?.GetComponent<UnityEngine.EventSystems.IScrollHandler>();
            if (target == null || values.Length == 0 || values.Length > 2 || values.Any(float.IsNaN))
            {
                Console.WriteLine("usage: scroll <object with a scroll handler> <x> [<y>]");
                return;
            }
            m_ScrollTarget = target;
            m_ScrollDelta = new Vector2(values[0], values.Length > 1 ? values[1] : 0f);
            // Removing the handler before adding it keeps a single SendScroll subscription however
            // many scroll commands arrive; a new command only replaces the target and delta.
            PlayerLoopStandIn.EarlyUpdate -= SendScroll;
            PlayerLoopStandIn.EarlyUpdate += SendScroll;
        }

        private void SendScroll()
        {
            // Unity's overloaded null test on the Component catches a destroyed handler, which the
            // plain interface check misses.
            if (m_ScrollTarget == null || (m_ScrollTarget is Component c && c == null)) return;
            m_ScrollTarget.OnScroll(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { scrollDelta = m_ScrollDelta });
            // A zero delta is still sent once, which releases the tilt, and then the target is
            // cleared so later frames do nothing; the subscription stays.
            if (m_ScrollDelta == Vector2.zero) m_ScrollTarget = null;
        }

        /// <summary>Takes the player there (x y z) with the play area's teleporter, as a teleport pointer would.</summary>
        public static void Teleport(string[] args)
        {
            float[] values = Floats(args);
            // Only the first registered teleporter is used; with none, the usage line is printed.
            VALSARIO_BasicTeleport teleporter = VALSARIO_ObjectCache.registeredTeleporters.FirstOrDefault();
            if (teleporter == null || values.Length != 3 || values.Any(float.IsNaN)) Console.WriteLine("usage: teleport <x> <y> <z> (in a scene with a teleporter)");
            else teleporter.Teleport(new Vector3(values[0], values[1], values[2]));
        }

        /// <summary>Prints where an object is: its world position and rotation (in degrees).</summary>
        public static void Where(string name)
        {
            Transform target = Find<Transform>(name);
            // Position and rotation are in world space, rounded to two and one decimals. Scale is
            // local and is shown only when it is not (1, 1, 1).
            if (target == null) Console.WriteLine("no object named " + name);
            else Console.WriteLine(FormattableString.Invariant($"{PathOf(target)}  position=({target.position.x:0.##}, {target.position.y:0.##}, {target.position.z:0.##})  rotation=({target.eulerAngles.x:0.#}, {target.eulerAngles.y:0.#}, {target.eulerAngles.z:0.#})")
                + (target.localScale == Vector3.one ? "" : FormattableString.Invariant($"  scale=({target.localScale.x:0.##}, {target.localScale.y:0.##}, {target.localScale.z:0.##})")));
        }

        /// <summary>
        /// An active object named so (or at that path, or at the end of its path) with such a component; "name#n" is the
        /// n-th of that name.
        /// </summary>
        public static T Find<T>(string name) where T : Component
        {
            // A # counts as an index only after the first character, so "Door#2" looks for the
            // second Door.
            int hash = name.LastIndexOf('#'), n = 1;
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out n)) name = name.Substring(0, hash);
            // A path match needs the full path, or a suffix that starts at a slash. For example,
            // Panel/OK matches Canvas/Panel/OK but not Canvas/MyPanel/OK. The n-th match is
            // counted in the order FindObjectsOfType returns.
            return Object.FindObjectsOfType<T>().Where(c => c.name == name || PathOf(c.transform) is string path && (path == name || path.EndsWith("/" + name))).Skip(n - 1).FirstOrDefault();
        }

        /// <summary>What the screen would show: each active object's path with its widget's value.</summary>
        public static string Show()
        {
            var sb = new StringBuilder();
            // Roots come from active transforms only, and Append skips inactive subtrees, so only
            // active objects are listed.
            foreach (GameObject root in GameObject.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.gameObject))
                Append(sb, root.transform);
            return sb.ToString();
        }

        private static void Append(StringBuilder sb, Transform t)
        {
            if (!t.gameObject.activeInHierarchy) return;
            sb.Append(PathOf(t));
            Text text = t.GetComponent<Text>();
            // Each widget adds a name=value part on the object's line, such as text="OK"; a
            // disabled Text is left out.
            if (text != null && text.enabled) sb.Append("  text=\"").Append(text.text).Append('"');
            InputField input = t.GetComponent<InputField>();
            if (input != null) sb.Append("  input=\"").Append(input.text).Append('"');
            Toggle toggle = t.GetComponent<Toggle>();
            if (toggle != null) sb.Append("  toggle=").Append(toggle.isOn ? "on" : "off");
            Slider slider = t.GetComponent<Slider>();
            if (slider != null) sb.Append("  slider=").Append(slider.value.ToString(CultureInfo.InvariantCulture));
            AudioSource audio = t.GetComponent<AudioSource>();
            if (audio != null && audio.clip != null) sb.Append("  clip=").Append(audio.clip.name).Append(audio.isPlaying ? " (playing)" : "");
            if (audio != null && audio.lastOneShot != null) sb.Append("  heard=").Append(audio.lastOneShot.name);
            Animator animator = t.GetComponent<Animator>();
            if (animator != null && animator.lastTrigger != null) sb.Append("  trigger=").Append(animator.lastTrigger);
            BNG.HandPoser poser = t.GetComponent<BNG.HandPoser>();
            if (poser != null && poser.CurrentPose != null) sb.Append("  pose=").Append(poser.CurrentPose.name);
            Renderer renderer = t.GetComponent<Renderer>();
            // Only a skinned mesh renderer shows material and mesh. The texture and keywords below
            // apply to any renderer with a shared material.
            if (renderer is SkinnedMeshRenderer skin)
                sb.Append("  material=").Append(skin.sharedMaterial?.name).Append("  mesh=").Append(skin.sharedMesh?.name);
            Canvas canvas = t.GetComponent<Canvas>();
            if (canvas != null && canvas.worldCamera != null) sb.Append("  camera=").Append(canvas.worldCamera.name);
            CanvasGroup group = t.GetComponent<CanvasGroup>();
            if (group != null) sb.Append("  alpha=").Append(group.alpha.ToString("0.##", CultureInfo.InvariantCulture));
            Image image = t.GetComponent<Image>();
            if (image != null && image.sprite != null) sb.Append("  sprite=").Append(image.sprite.name);
            if (renderer != null && renderer.sharedMaterial?.mainTexture != null) sb.Append("  texture=").Append(renderer.sharedMaterial.mainTexture.name);
            if (renderer != null && renderer.sharedMaterial != null && renderer.sharedMaterial.shaderKeywords.Length > 0)
                sb.Append("  keywords=").Append(string.Join(",", renderer.sharedMaterial.shaderKeywords));
            VALSARIO_ControllerEvents controller = t.GetComponent<VALSARIO_ControllerEvents>();
            // Lists every ButtonAlias for which IsButtonPressed is true, comma-separated, or
            // nothing when none is pressed.
            if (controller != null)
                sb.Append("  pressed=").Append(string.Join(",", Enum.GetValues(typeof(VALSARIO_ControllerEvents.ButtonAlias)).Cast<VALSARIO_ControllerEvents.ButtonAlias>().Where(controller.IsButtonPressed)));
            sb.Append('\n');
            // Depth first: each child is listed right after its parent, below it.
            foreach (Transform child in t) Append(sb, child);
        }

        /// <summary>
        /// Names are joined by slashes from the root, as in Canvas/Panel/OK. Objects with the same
        /// name give equal paths, which Find tells apart only by #n.
        /// </summary>
        public static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }
}
