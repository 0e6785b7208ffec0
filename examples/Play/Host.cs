/*
 * Plays the game from text commands, one line at a time. Execute splits each line into a verb and
 * an argument. Tap, hold and release find an active object by its hierarchy path, press or lift a
 * finger in Input, and send pointer events through ExecuteEvents. The stick command starts a drag
 * on the AnalogController and keeps the direction in stickDirection and stickEvent, which
 * FeedStick reads before every frame to drag again. Show walks the root canvases and the living
 * characters and returns them as text. Release expects an earlier Hold, and a zero stick ends only
 * a drag that a nonzero stick started.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Play
{
    /// <summary>
    /// Does the player's part of Unity: reads input commands (wait, tap, hold, release, stick, show), feeds them to the
    /// event system and Input as touches, and runs the frame loop.
    /// </summary>
    public class Host
    {
        /// <summary>
        /// Stick and buttons use separate finger ids, so the stick can stay held while a button is
        /// tapped; Input.Press turns the finger into an index that becomes the pointerId.
        /// </summary>
        const int StickFinger = 0;
        const int ButtonFinger = 1;
        /// <summary>
        /// Reads GameScreen's private initial area size through reflection, so ShowUi can print the
        /// area indicator as a percentage of it.
        /// </summary>
        static readonly FieldInfo AreaFirstSize = typeof(GameScreen).GetField("initialAreaIndicatorSize", BindingFlags.Instance | BindingFlags.NonPublic);

        readonly TextWriter output;
        AnalogController stick;
        Vector2 stickDirection;
        PointerEventData stickEvent;

        public Host(TextWriter output)
        {
            this.output = output;
            // Subscribing here lets the stick keep dragging during "wait", because Engine.Run
            // raises BeforeUpdate each frame.
            Engine.BeforeUpdate += FeedStick;
        }

        /// <summary>Runs one command line; false when the line is not a command.</summary>
        public bool Execute(string line)
        {
            line = line.Trim();
            // Blank lines and "#" comments count as success, so they never turn the exit code to
            // 1.
            if (line.Length == 0 || line.StartsWith("#")) return true;
            // The line splits at the first run of blanks into at most two parts, so "stick 1 0"
            // gives "stick" and "1 0"; the argument is trimmed in case leading blanks remain.
            var parts = line.Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
            string arg = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                case "wait":
                    // Seconds use the invariant format, for example "wait 0.5".
                    Engine.Run(float.Parse(arg, CultureInfo.InvariantCulture));
                    return true;
                case "tap":
                    return Tap(arg);
                case "hold":
                    return Hold(arg);
                case "release":
                    return Release(arg);
                case "stick":
                    // "stick 3 4" parses to (3, 4), which Stick normalizes to (0.6, 0.8); "stick 0
                    // 0" lets the stick go.
                    var xy = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                    Stick(new Vector2(xy[0], xy[1]));
                    return true;
                case "pause":
                    // The app goes to the background for S seconds of real time (the session rule reads the clock).
                    Engine.ApplicationPause(true);
                    Thread.Sleep(TimeSpan.FromSeconds(float.Parse(arg, CultureInfo.InvariantCulture)));
                    Engine.ApplicationPause(false);
                    return true;
                case "show":
                    output.Write(Show());
                    return true;
                default:
                    output.WriteLine("unknown command: " + line);
                    return false;
            }
        }

        public static GameObject Find(string path)
        {
            // A path matches in full or as a suffix after a "/": "PlayButton" finds
            // "Canvas/MenuScreen/PlayButton". Only active objects are searched, and the first
            // match wins.
            var found = Object.FindObjectsOfType<Transform>().Select(t => t.gameObject)
                .FirstOrDefault(g => PathOf(g) == path || PathOf(g).EndsWith("/" + path));
            return found;
        }

        static string PathOf(GameObject go)
        {
            var parts = new List<string>();
            // Walks up to the root and inserts each name at the front, so the root comes first, as
            // in "Canvas/GameScreen/TopLeft".
            for (var t = go.transform; t != null; t = t.parent) parts.Insert(0, t.gameObject.name);
            return string.Join("/", parts);
        }

        /// <summary>
        /// The pointer sits at the object's world position and names the object as entered and
        /// pressed, so handlers treat it as pressed on that object.
        /// </summary>
        PointerEventData Pointer(GameObject go, int pointerId) => new PointerEventData(EventSystem.current)
        {
            pointerId = pointerId,
            position = go.transform.position,
            pressPosition = go.transform.position,
            pointerEnter = go,
            pointerPress = go,
        };

        GameObject Target(string path)
        {
            var go = Find(path);
            // The caller returns false, so the command fails and the run ends with exit code 1.
            if (go == null) output.WriteLine("no active object at " + path);
            return go;
        }

        public bool Tap(string path)
        {
            if (!Hold(path)) return false;
            // One frame passes between down and up, so the press lasts a frame.
            Engine.Step();
            return Release(path);
        }

        public bool Hold(string path)
        {
            var go = Target(path);
            if (go == null) return false;
            int index = Input.Press(ButtonFinger, go.transform.position);
            var e = Pointer(go, index);
            // Enter comes before down, in the order a real pointer would produce.
            ExecuteEvents.ExecuteHierarchy(go, e, ExecuteEvents.pointerEnterHandler);
            ExecuteEvents.ExecuteHierarchy(go, e, ExecuteEvents.pointerDownHandler);
            return true;
        }

        public bool Release(string path)
        {
            var go = Target(path);
            if (go == null) return false;
            // The index is read before Lift removes the finger. A negative index, when no button
            // finger is down, becomes 0.
            var e = Pointer(go, Math.Max(0, Input.IndexOf(ButtonFinger)));
            Input.Lift(ButtonFinger);
            // Up, click, then exit: the click comes between up and leaving the object.
            ExecuteEvents.ExecuteHierarchy(go, e, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.ExecuteHierarchy(go, e, ExecuteEvents.pointerClickHandler);
            ExecuteEvents.ExecuteHierarchy(go, e, ExecuteEvents.pointerExitHandler);
            return true;
        }

        /// <summary>Pushes the analog stick in a direction; (0, 0) lets it go.</summary>
        public void Stick(Vector2 direction)
        {
            // Only the direction counts: (5, 0) and (1, 0) push the same way, and (0, 0) stays
            // zero.
            stickDirection = direction.normalized;
            if (stickDirection == Vector2.zero)
            {
                // End drag is sent only if a drag began, then the finger is lifted and the event
                // cleared, so the next nonzero stick starts a new drag.
                if (stick != null && stickEvent != null) ExecuteEvents.Execute(stick.gameObject, stickEvent, ExecuteEvents.endDragHandler);
                Input.Lift(StickFinger);
                stickEvent = null;
                return;
            }
            // A drag is already running, so only the new direction is kept; FeedStick applies it
            // on the next frame.
            if (stickEvent != null) return;
            // The stick is looked up again for each new drag, taking the first active
            // AnalogController.
            stick = Object.FindObjectOfType<AnalogController>();
            if (stick == null)
            {
                output.WriteLine("no analog stick on screen");
                return;
            }
            var origin = (Vector2)stick.transform.position;
            // The finger goes down on the stick's own position before the drag begins.
            int index = Input.Press(StickFinger, origin);
            stickEvent = new PointerEventData(EventSystem.current) { pointerId = index, position = origin, pointerEnter = stick.gameObject };
            ExecuteEvents.Execute(stick.gameObject, stickEvent, ExecuteEvents.beginDragHandler);
            // The first drag happens at once, so the stick has moved before the next frame.
            FeedStick();
        }

        /// <summary>Each frame the held finger drags the stick to the full reach of its direction.</summary>
        void FeedStick()
        {
            // Nothing happens without a drag or while the stick or its screen is inactive, but the
            // drag state is kept.
            if (stickEvent == null || stick == null || !stick.gameObject.activeInHierarchy) return;
            // The origin is the stick's parent, the AnalogBackground built in Hud, or (0, 0) if
            // the stick has no parent.
            var origin = stick.transform.parent != null ? (Vector2)stick.transform.parent.position : Vector2.zero;
            // The target lies far past the stick in its direction: with direction (1, 0) and
            // CanvasScale 2 it is origin + (5000, 0).
            var target = origin + stickDirection * 10000f / Values.Instance.CanvasScale;
            Input.Move(StickFinger, target);
            // The pointerId is re-read each frame, so the event carries whatever index Input now
            // gives finger 0.
            stickEvent.pointerId = Input.IndexOf(StickFinger);
            stickEvent.position = target;
            ExecuteEvents.Execute(stick.gameObject, stickEvent, ExecuteEvents.dragHandler);
        }

        /// <summary>What the screen shows: active UI objects with their texts, and the live characters.</summary>
        public static string Show()
        {
            var sb = new StringBuilder();
            // Each dump starts with game time to one decimal, as "--- t=12.3s".
            sb.AppendLine($"--- t={Time.time:F1}s");
            // Only root canvases start a walk; a nested canvas is reached through its parent, so
            // nothing prints twice.
            foreach (var canvas in Object.FindObjectsOfType<Canvas>().Where(c => c.transform.parent == null || c.transform.parent.GetComponentInParent<Canvas>() == null))
                ShowUi(canvas.transform, sb);
            // Only living characters are listed, in Index order.
            foreach (var c in Object.FindObjectsOfType<Character>().Where(c => c.IsAlive).OrderBy(c => c.Index))
            {
                // A ranged character with a weapon shows its type and ammo; otherwise the melee
                // type, or "-" with no melee data.
                string weapon = c.Mode == WeaponMode.Range && c.rangeWeapon.Weapon != null
                    ? c.rangeWeapon.Weapon.Data.type + " ammo " + c.rangeWeapon.Weapon.Data.ammo
                    : c.meleeWeapon.Data != null ? c.meleeWeapon.Data.type.ToString() : "-";
                // An empty name text falls back to the class name; the player gets " (player)".
                sb.AppendLine($"character {(c.nameText.text == "" ? c.GetType().Name : c.nameText.text)} at ({c.position.x:F1}, {c.position.y:F1}) health {c.Health} weapon {weapon} kills {c.KillCount}{(c is PlayerCharacter ? " (player)" : "")}");
            }
            return sb.ToString();
        }

        static void ShowUi(Transform t, StringBuilder sb)
        {
            var go = t.gameObject;
            if (!go.activeInHierarchy) return;
            var group = go.GetComponent<CanvasGroup>();
            // An inactive object, or a CanvasGroup with alpha at or below 0, hides its whole
            // subtree.
            if (group != null && group.alpha <= 0f) return;
            // A UI Text is preferred; TextMeshPro text is used only when there is no Text.
            string text = go.GetComponent<Text>()?.text ?? go.GetComponent<TMPro.TMP_Text>()?.text;
            // Any enabled, interactable Selectable counts as a button except a Slider, which
            // prints as a bar below.
            bool button = go.GetComponent<Selectable>() is Selectable s && s.enabled && s.IsInteractable() && !(s is Slider);
            if (button || !string.IsNullOrEmpty(text))
                sb.AppendLine((button ? "[button] " : "") + PathOf(go) + (string.IsNullOrEmpty(text) ? "" : ": " + text.Replace("\n", " ")));
            if (go.GetComponent<Toggle>() is Toggle toggle)
                sb.AppendLine($"[toggle] {PathOf(go)}: {(toggle.isOn ? "on" : "off")}");
            if (go.GetComponent<Slider>() is Slider slider)
                sb.AppendLine($"[bar] {PathOf(go)}: {slider.value}/{slider.maxValue}");
            // An Image prints as a bar only when partly filled; a full one (fillAmount 1) is left
            // out.
            if (go.GetComponent<Image>() is Image bar && bar.fillAmount < 1f)
                sb.AppendLine($"[bar] {PathOf(go)}: {bar.fillAmount:F2}");
            // Percent is current width over initial width: 75 over 150 prints "50%". The check
            // first.x > 0 avoids dividing by zero.
            if (go.GetComponent<GameScreen>() is GameScreen screen && AreaFirstSize.GetValue(screen) is Vector2 first && first.x > 0f)
                sb.AppendLine($"[area] {PathOf(screen.areaIndicator.gameObject)}: {screen.areaIndicator.sizeDelta.x / first.x * 100f:F0}%");
            // Children are visited depth first, in sibling order.
            foreach (Transform child in t) ShowUi(child, sb);
        }
    }
}
