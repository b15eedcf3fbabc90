// Plain stand-in for Unity's Input System package: device controls by path, the frame's input update, text input.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public static class InputSystem
    {
        static readonly Dictionary<string, Vector2> s_Controls = new Dictionary<string, Vector2>();
        static readonly string[] s_VectorControls = { "leftstick", "rightstick", "dpad", "delta", "position", "scroll" };
        internal static readonly List<InputActionMap> s_EnabledMaps = new List<InputActionMap>();
        internal static readonly List<InputActionRebindingExtensions.RebindingOperation> s_Rebinds = new List<InputActionRebindingExtensions.RebindingOperation>();

        // stand-in: sets a device control, e.g. SetControl("<Keyboard>/space", 1) or ("<Gamepad>/leftStick", x, y).
        public static void SetControl(string path, float x, float y = 0f)
        {
            if (x != 0f || y != 0f)
                foreach (var op in s_Rebinds.ToArray()) if (op.Offer(path)) return; // the rebinding takes (and suppresses) it
            string p = Norm(path);
            if (Component(p, out string parent, out int c))
            {
                s_Controls.TryGetValue(parent, out Vector2 v);
                s_Controls[parent] = c == 0 ? new Vector2(x, v.y) : new Vector2(v.x, x);
            }
            else s_Controls[p] = new Vector2(x, y);
        }

        // stand-in: keyboard text input, raising Keyboard.current.onTextInput per character.
        public static void TypeText(string text)
        {
            foreach (char ch in text ?? "") Keyboard.current.RaiseText(ch);
        }

        // Unity's manual update; the stand-in's frame loop calls it at the start of every frame.
        public static void Update()
        {
            foreach (var op in s_Rebinds.ToArray()) op.Process();
            s_EnabledMaps.RemoveAll(m => m.asset == null);
            foreach (var map in s_EnabledMaps.ToArray())
                foreach (var a in map.m_Actions) a.Tick();
            foreach (var pi in PlayerInput.s_All.ToArray()) pi.Send();
        }

        internal static string Norm(string path) => (path ?? "").Trim().ToLowerInvariant();

        static bool Component(string p, out string parent, out int c)
        {
            int i = p.LastIndexOf('/');
            string seg = p.Substring(i + 1);
            parent = i > 0 ? p.Substring(0, i) : "";
            c = seg == "x" ? 0 : seg == "y" ? 1 : -1;
            return c >= 0 && parent.IndexOf('/') >= 0;
        }

        internal static Vector2 Read(string path, out bool isVector)
        {
            isVector = false;
            string p = Norm(path);
            if (p.Length == 0) return default;
            if (Component(p, out string parent, out int c))
            {
                s_Controls.TryGetValue(parent, out Vector2 pv);
                return new Vector2(c == 0 ? pv.x : pv.y, 0f);
            }
            isVector = s_VectorControls.Contains(p.Substring(p.LastIndexOf('/') + 1));
            s_Controls.TryGetValue(p, out Vector2 v);
            return v;
        }

        // a path pattern matches the control itself or any control under it ("<Gamepad>" matches "<Gamepad>/buttonSouth")
        internal static bool Matches(string pattern, string path)
        {
            string q = Norm(pattern), p = Norm(path);
            return q.Length > 0 && (p == q || p.StartsWith(q + "/"));
        }
    }

    public class InputDevice { }

    public class Keyboard : InputDevice
    {
        /// <summary>
        /// Always the same non-null instance here, whereas Unity's Keyboard.current is null while
        /// no keyboard device has been added.
        /// </summary>
        public static Keyboard current { get; } = new Keyboard();
        public event Action<char> onTextInput;
        internal void RaiseText(char ch) => onTextInput?.Invoke(ch);
    }

    public static class InputControlPath
    {
        [Flags] public enum HumanReadableStringOptions { None = 0, OmitDevice = 1 << 1 }

        public static string ToHumanReadableString(string path, HumanReadableStringOptions options = HumanReadableStringOptions.None)
        {
            if (string.IsNullOrEmpty(path)) return "";
            int i = path.IndexOf('/');
            if (i < 0) return path;
            string control = path.Substring(i + 1);
            // The control part is returned exactly as written in the path, so "<Keyboard>/space"
            // gives "space [Keyboard]", whereas Unity uses the control's display name and gives
            // "Space [Keyboard]".
            return (options & HumanReadableStringOptions.OmitDevice) != 0 ? control : control + " [" + path.Substring(0, i).Trim('<', '>') + "]";
        }
    }
}
