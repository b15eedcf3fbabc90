// Stand-in for Unity's player loop, coroutines, time, scenes and application (UnityEngine): not the engine,
// just enough for this project's code to run. Frames are stepped by the host (Time.Step).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedUnscaledDeltaTime => fixedDeltaTime / (timeScale > 0f ? timeScale : 1f);
        public static float timeScale { get; set; } = 1f;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }
        static float fixedAcc, fixedTime, frameTime;

        // stand-in: runs one frame of dt unscaled seconds (Unity's player loop, in its order).
        public static void Step(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt; unscaledTime += dt;
            float scaled = Mathf.Min(dt, 1f / 3f) * timeScale;
            InputSystem.InputSystem.Update();
            Engine.Each("Start");
            fixedAcc += scaled;
            while (fixedDeltaTime > 0f && fixedAcc >= fixedDeltaTime && timeScale > 0f)
            {
                fixedAcc -= fixedDeltaTime;
                fixedTime += fixedDeltaTime;
                time = fixedTime; deltaTime = fixedDeltaTime;
                Engine.Each("FixedUpdate");
                Physics.Simulate(fixedDeltaTime); // then its trigger and collision messages
                Engine.RunRoutines(Engine.Wait.Fixed);
            }
            frameTime += scaled;
            time = frameTime; deltaTime = scaled;
            Engine.Each("Update");
            Engine.RunRoutines(Engine.Wait.Frame);
            Engine.RunInvokes();
            Engine.Each("LateUpdate");
            Engine.RunRoutines(Engine.Wait.EndOfFrame);
            Engine.EndOfFrame();
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float t; public WaitForSeconds(float seconds) { t = seconds; } }
    public sealed class WaitForSecondsRealtime : YieldInstruction { internal float t; public WaitForSecondsRealtime(float time) { t = time; } }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal Engine.Wait wait;
        internal int readyFrame;
        internal float until;
        internal bool realtime, done;
        internal Func<bool> cond;
    }

    public static class Application
    {
        /// <summary>
        /// Only stored; frames run when the host calls Time.Step, so unlike Unity no frame rate is
        /// kept to.
        /// </summary>
        public static int targetFrameRate = -1;
        public static bool isFocused = true;
        public static bool runInBackground;
        public static event Action quitting;
        /// <summary>
        /// Taken from the PERSISTENT_DATA_PATH environment variable when set, else a fixed folder
        /// under local application data, and created on each read; Unity builds the path from the
        /// company and product names.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SpaceShooter");
                Directory.CreateDirectory(p);
                return p;
            }
        }
        /// <summary>
        /// Only raises quitting and the process keeps running; Unity shuts the player down.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        /// <summary>
        /// Goes to standard output just like Log; Unity marks it as an error in its console and
        /// log.
        /// </summary>
        public static void LogError(object message) => Console.WriteLine(message);
    }

    internal static class Engine
    {
        internal enum Wait { Frame, Fixed, EndOfFrame }
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Object> assets = new List<Object>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<(float due, MonoBehaviour owner, string method)> invokes = new List<(float, MonoBehaviour, string)>();
        internal static readonly List<Object> pendingDestroys = new List<Object>();
        internal static readonly List<(float due, Object obj)> timedDestroys = new List<(float, Object)>();
        internal static bool deferLifecycle;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static void Attach(GameObject go, Component c)
        {
            c.gameObject = go;
            go.comps.Add(c);
            components.Add(c);
        }

        internal static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null && t != typeof(Object); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return methods[(type, name)] = m;
        }

        internal static object Call(object target, string name, object arg)
        {
            var m = Find(target.GetType(), name);
            if (m == null) return null;
            try
            {
                var ps = m.GetParameters();
                return m.Invoke(target, ps.Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
                return null;
            }
        }

        internal static void RefreshSelf(GameObject go)
        {
            if (deferLifecycle || go.destroyed) return;
            foreach (var c in go.comps.ToArray())
            {
                if (c.destroyed || c is Transform) continue;
                if (!c.awoken && go.activeInHierarchy) { c.awoken = true; Call(c, "Awake", null); }
                if (!c.enabledCalled && c.awoken && c.Live) { c.enabledCalled = true; Call(c, "OnEnable", null); }
                else if (c.enabledCalled && !c.Live) { c.enabledCalled = false; Call(c, "OnDisable", null); }
            }
        }

        internal static void RefreshTree(GameObject go)
        {
            RefreshSelf(go);
            foreach (var t in go.transform.children.ToArray()) RefreshTree(t.gameObject);
        }

        internal static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents<T>());
            foreach (var t in go.transform.children) Collect(t.gameObject, includeInactive, list);
        }

        internal static void Each(string message)
        {
            foreach (var c in components.ToArray())
            {
                if (c.destroyed || !c.enabledCalled || !c.Live) continue;
                if (!c.started) { c.started = true; Call(c, "Start", null); if (message == "Start" || c.destroyed || !c.Live) continue; }
                if (message != "Start") Call(c, message, null);
            }
        }

        internal static void StopCoroutinesIn(GameObject go)
        {
            var owners = new HashSet<Component>(go.GetComponentsInChildren<MonoBehaviour>(true));
            routines.RemoveAll(r => owners.Contains(r.owner));
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            // Returns null silently for an inactive object; Unity logs an error that the coroutine
            // couldn't be started.
            if (routine == null || !owner.gameObject.activeInHierarchy) return null;
            var co = new Coroutine { owner = owner, root = routine };
            co.stack.Push(routine);
            routines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            while (co.stack.Count > 0)
            {
                var e = co.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Console.Error.WriteLine(ex); more = false; co.stack.Clear(); }
                if (!routines.Contains(co)) return;
                if (!more) { co.stack.Pop(); continue; }
                co.wait = Wait.Frame; co.readyFrame = Time.frameCount + 1; co.until = 0; co.cond = null;
                switch (e.Current)
                {
                    case IEnumerator nested: co.stack.Push(nested); continue;
                    case WaitForSeconds w: co.until = Time.time + w.t; co.realtime = false; break;
                    case WaitForSecondsRealtime w: co.until = Time.unscaledTime + w.t; co.realtime = true; break;
                    case WaitForFixedUpdate _: co.wait = Wait.Fixed; break;
                    case WaitForEndOfFrame _: co.wait = Wait.EndOfFrame; co.readyFrame = Time.frameCount; break;
                    case Coroutine other: co.cond = () => other.done || !routines.Contains(other); break;
                }
                return;
            }
            co.done = true;
            routines.Remove(co);
        }

        internal static void RunRoutines(Wait wait)
        {
            foreach (var co in routines.ToArray())
            {
                if (co.wait != wait || !routines.Contains(co) || co.owner.destroyed) continue;
                if (wait == Wait.Frame && co.readyFrame > Time.frameCount) continue;
                if (co.until > 0 && (co.realtime ? Time.unscaledTime : Time.time) < co.until) continue;
                if (co.cond != null && !co.cond()) continue;
                Advance(co);
            }
        }

        internal static void RunInvokes()
        {
            foreach (var i in invokes.Where(i => i.due <= Time.time).OrderBy(i => i.due).ToArray())
            {
                if (!invokes.Remove(i) || i.owner.destroyed) continue;
                Call(i.owner, i.method, null);
            }
        }

        internal static void EndOfFrame()
        {
            foreach (var t in timedDestroys.Where(t => t.due <= Time.time).ToArray()) { timedDestroys.Remove(t); Object.Destroy(t.obj); }
            while (pendingDestroys.Count > 0)
            {
                var o = pendingDestroys[0];
                pendingDestroys.RemoveAt(0);
                DestroyNow(o);
            }
            SceneManager.LoadPending();
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                foreach (var t in go.transform.children.ToArray()) DestroyNow(t.gameObject);
                foreach (var c in go.comps.ToArray()) DestroyNow(c);
                go.transform.parentT?.children.Remove(go.transform);
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (o is Component c)
            {
                if (c.enabledCalled) { c.enabledCalled = false; Call(c, "OnDisable", null); }
                if (c.awoken) Call(c, "OnDestroy", null);
                c.destroyed = true;
                routines.RemoveAll(r => r.owner == c);
                invokes.RemoveAll(i => i.owner == c);
                components.Remove(c);
                if (!(c is Transform)) c.gameObject.comps.Remove(c);
            }
            else { o.destroyed = true; assets.Remove(o); }
        }

        // Instantiate: clones the hierarchy, copies serialised fields, remaps references into the clone.
        internal static Object Clone(Object original, Vector3? pos, Quaternion? rot)
        {
            GameObject src = original is Component oc ? oc.gameObject : original as GameObject;
            var map = new Dictionary<object, object>();
            bool wasDeferred = deferLifecycle;
            deferLifecycle = true;
            var copy = CloneTree(src, map);
            copy.name = src.name + "(Clone)";
            var t = copy.transform;
            foreach (var kv in map) if (kv.Key is Component c && !(c is Transform)) CopyFields(c, kv.Value, map);
            t.localPosition = pos ?? src.transform.position;
            t.localRotation = rot ?? src.transform.rotation;
            t.localScale = src.transform.lossyScale;
            deferLifecycle = wasDeferred;
            RefreshTree(copy);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer, activeSelfFlag = src.activeSelfFlag };
            map[src] = go;
            if (src.transform is RectTransform) go.AddComponent<RectTransform>();
            map[src.transform] = go.transform;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            foreach (var c in src.comps.Skip(1)) map[c] = go.AddComponent(c.GetType());
            foreach (Transform child in src.transform)
            {
                var cc = CloneTree(child.gameObject, map);
                cc.transform.parentT = go.transform;
                go.transform.children.Add(cc.transform);
            }
            return go;
        }

        static bool StandIn(Type t) => t.Assembly == typeof(Engine).Assembly;

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (var t = from.GetType(); t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    if (!StandIn(t) && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (!StandIn(t) && !Serialisable(f.FieldType)) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
        }

        static bool Serialisable(Type t)
        {
            if (t.IsArray) return Serialisable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serialisable(t.GetGenericArguments()[0]);
            return t.IsPrimitive || StandIn(t) || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && !t.IsGenericType;
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            switch (v)
            {
                // A null stays null in the clone; Unity's serialiser gives a field of a
                // [Serializable] class type a default-built instance instead.
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Array a:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                    return na;
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in l) nl.Add(CopyValue(e, map));
                    return nl;
            }
            var type = v.GetType();
            if (type.IsPrimitive || type.IsEnum || !type.IsSerializable || typeof(Delegate).IsAssignableFrom(type) || type.IsGenericType) return v;
            var copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(copy, f.IsNotSerialized ? f.GetValue(v) : CopyValue(f.GetValue(v), map));
            return copy;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene { public string name; }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static string pending, active = "";

        // stand-in: registers the code that builds a scene (Unity would load it from an asset).
        public static void Register(string sceneName, Action build) => builders[sceneName] = build;
        public static Scene GetActiveScene() => new Scene { name = active };
        public static void LoadScene(string sceneName) => pending = sceneName;

        internal static void LoadPending()
        {
            if (pending == null) return;
            string name = pending;
            pending = null;
            // Every root object is destroyed before the builder is looked up, so an unregistered
            // name leaves an empty scene under that name; Unity reports an unknown scene when
            // LoadScene is called and keeps the current one.
            foreach (var go in Engine.objects.Where(g => g.transform.parent == null).ToArray()) Engine.DestroyNow(go);
            Engine.routines.RemoveAll(r => r.owner.destroyed);
            active = name;
            if (!builders.TryGetValue(name, out var build)) { Debug.LogError("Scene '" + name + "' couldn't be loaded: no builder registered."); return; }
            int first = Engine.objects.Count;
            Engine.deferLifecycle = true;
            try { build(); }
            finally { Engine.deferLifecycle = false; }
            foreach (var go in Engine.objects.Skip(first).ToArray()) Engine.RefreshSelf(go);
        }
    }
}
