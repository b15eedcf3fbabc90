// Plain stand-in for Unity's Input System package: action assets, maps, actions, bindings (no composites).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button, PassThrough }

    public struct InputBinding
    {
        public Guid id { get; set; }
        public string path { get; set; }
        public string overridePath { get; set; }
        public string processors { get; set; }
        public string overrideProcessors { get; set; }
        public string groups { get; set; }
        public string action { get; set; }
        public string effectivePath => overridePath ?? path;
        public string effectiveProcessors => overrideProcessors ?? processors;
    }

    public class InputActionAsset : ScriptableObject
    {
        InputActionMap[] m_Maps = new InputActionMap[0];

        public ReadOnlyArray<InputActionMap> actionMaps => new ReadOnlyArray<InputActionMap>(m_Maps);

        public static InputActionAsset FromJson(string json)
        {
            var asset = CreateInstance<InputActionAsset>();
            asset.LoadFromJson(json);
            return asset;
        }

        public void LoadFromJson(string json)
        {
            using var doc = JsonDocument.Parse(json);
            var root = doc.RootElement;
            if (Str(root, "name").Length > 0) name = Str(root, "name");
            m_Maps = Arr(root, "maps").Select(m =>
            {
                var map = new InputActionMap { name = Str(m, "name"), id = Id(m), asset = this };
                map.m_Bindings = Arr(m, "bindings").Select(b => new InputBinding
                {
                    id = Id(b), path = Str(b, "path"), processors = Str(b, "processors"), groups = Str(b, "groups"), action = Str(b, "action")
                }).ToArray();
                map.m_Actions = Arr(m, "actions").Select(a =>
                {
                    var act = new InputAction { name = Str(a, "name"), id = Id(a), actionMap = map };
                    Enum.TryParse(Str(a, "type"), true, out InputActionType t);
                    act.type = t;
                    act.m_BindingIdx = Enumerable.Range(0, map.m_Bindings.Length).Where(i => act.Is(map.m_Bindings[i].action)).ToArray();
                    return act;
                }).ToArray();
                return map;
            }).ToArray();
        }

        static IEnumerable<JsonElement> Arr(JsonElement e, string prop) =>
            e.TryGetProperty(prop, out var v) && v.ValueKind == JsonValueKind.Array ? v.EnumerateArray().ToArray() : new JsonElement[0];
        static string Str(JsonElement e, string prop) =>
            e.TryGetProperty(prop, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : "";
        static Guid Id(JsonElement e) => Guid.TryParse(Str(e, "id"), out Guid g) ? g : Guid.NewGuid();

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            var map = m_Maps.FirstOrDefault(m => string.Equals(m.name, nameOrId, StringComparison.OrdinalIgnoreCase) || m.id.ToString() == nameOrId);
            if (map == null && throwIfNotFound) throw new ArgumentException("No action map '" + nameOrId + "' in '" + name + "'");
            return map;
        }
    }

    public sealed class InputActionMap
    {
        internal InputAction[] m_Actions = new InputAction[0];
        internal InputBinding[] m_Bindings = new InputBinding[0];

        public string name { get; internal set; }
        public Guid id { get; internal set; }
        public InputActionAsset asset { get; internal set; }
        public bool enabled { get; private set; }
        public ReadOnlyArray<InputBinding> bindings => new ReadOnlyArray<InputBinding>(m_Bindings);
        public InputAction this[string actionNameOrId] => FindAction(actionNameOrId, true);

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            var a = m_Actions.FirstOrDefault(x => x.Is(actionNameOrId));
            if (a == null && throwIfNotFound) throw new ArgumentException("No action '" + actionNameOrId + "' in map '" + name + "'");
            return a;
        }

        public void Enable()
        {
            if (enabled) return;
            enabled = true;
            InputSystem.s_EnabledMaps.Add(this);
            foreach (var a in m_Actions) a.Reset(true);
        }

        // disabling cancels what is in progress; a canceled Value action reaches PlayerInput at once
        public void Disable()
        {
            if (!enabled) return;
            enabled = false;
            InputSystem.s_EnabledMaps.Remove(this);
            foreach (var a in m_Actions)
            {
                bool cancel = a.type == InputActionType.Value && InputAction.Mag(a.m_Value) > 0f;
                a.Reset(false);
                if (cancel) foreach (var pi in PlayerInput.s_All.ToArray()) pi.Message(this, a);
            }
        }
    }

    public sealed class InputAction
    {
        internal int[] m_BindingIdx = new int[0];
        internal Vector2 m_Value;
        internal bool m_IsVector;

        public string name { get; internal set; }
        public Guid id { get; internal set; }
        public InputActionType type { get; internal set; }
        public InputActionMap actionMap { get; internal set; }
        public bool enabled => actionMap.enabled;
        public bool triggered { get; private set; } // performed this frame
        internal bool m_Canceled;                    // a Value action back to zero this frame
        public ReadOnlyArray<InputBinding> bindings =>
            new ReadOnlyArray<InputBinding>(Array.ConvertAll(m_BindingIdx, i => actionMap.m_Bindings[i]));

        public TValue ReadValue<TValue>() where TValue : struct => InputValue.Convert<TValue>(m_Value, m_IsVector);

        internal bool Is(string nameOrId) => string.Equals(name, nameOrId, StringComparison.OrdinalIgnoreCase) || id.ToString() == nameOrId;

        // on enable a Button or PassThrough starts from what is held now (Unity checks the initial state of Value actions only), a Value from zero
        internal void Reset(bool enabling)
        {
            triggered = m_Canceled = false;
            m_Value = enabling && type != InputActionType.Value ? Compute(out m_IsVector) : default;
        }

        // performed: a Button when pressed (press point 0.5), a PassThrough on each change, a Value on each change while actuated
        internal void Tick()
        {
            Vector2 v = Compute(out m_IsVector);
            bool changed = v.x != m_Value.x || v.y != m_Value.y;
            triggered = type == InputActionType.Button ? Mag(m_Value) < 0.5f && Mag(v) >= 0.5f
                : changed && (type == InputActionType.PassThrough || Mag(v) > 0f);
            m_Canceled = type == InputActionType.Value && changed && Mag(v) == 0f;
            m_Value = v;
        }

        // the value of the binding with the largest magnitude, from its effective path and processors
        Vector2 Compute(out bool isVector)
        {
            Vector2 best = default;
            isVector = false;
            foreach (int i in m_BindingIdx)
            {
                var b = actionMap.m_Bindings[i];
                Vector2 v = InputSystem.Read(b.effectivePath, out bool vec);
                // Only processors named scale and invert change the value here, and every other
                // name is skipped, whereas Unity applies every processor in the list, such as
                // clamp or normalize.
                foreach (var p in NameAndParameters.ParseMultiple(b.effectiveProcessors))
                {
                    if (p.name.Equals("scale", StringComparison.OrdinalIgnoreCase))
                    {
                        float f = 1f;
                        foreach (var nv in p.parameters)
                            if (nv.name.Equals("factor", StringComparison.OrdinalIgnoreCase)) float.TryParse(nv.m_Value, NumberStyles.Float, CultureInfo.InvariantCulture, out f);
                        v = new Vector2(v.x * f, v.y * f);
                    }
                    else if (p.name.Equals("invert", StringComparison.OrdinalIgnoreCase)) v = new Vector2(-v.x, -v.y);
                }
                if (Mag(v) > Mag(best)) { best = v; isVector = vec; }
            }
            return best;
        }

        internal static float Mag(Vector2 v) => (float)Math.Sqrt(v.x * v.x + v.y * v.y);
    }

    public class InputActionReference : ScriptableObject
    {
        InputAction m_Action;
        public InputAction action => m_Action;

        public static InputActionReference Create(InputAction action)
        {
            var r = CreateInstance<InputActionReference>();
            r.m_Action = action;
            return r;
        }
    }

    public class InputValue
    {
        readonly Vector2 m_Value;
        readonly bool m_IsVector;
        internal InputValue(Vector2 value, bool isVector) { m_Value = value; m_IsVector = isVector; }

        public TValue Get<TValue>() where TValue : struct => Convert<TValue>(m_Value, m_IsVector);
        public bool isPressed => InputAction.Mag(m_Value) >= 0.5f;

        internal static T Convert<T>(Vector2 v, bool isVector)
        {
            if (typeof(T) == typeof(Vector2)) return (T)(object)v;
            // Reading a float from a vector control gives its magnitude here, whereas Unity throws
            // InvalidOperationException when the requested value type does not match the
            // control's.
            if (typeof(T) == typeof(float)) return (T)(object)(isVector ? InputAction.Mag(v) : v.x);
            throw new InvalidOperationException("Cannot read value of type " + typeof(T).Name + " from an input action");
        }
    }
}
