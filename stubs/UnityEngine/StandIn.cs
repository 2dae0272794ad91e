// Stand-in for the Unity engine (not Unity's code): the host's side. StandIn.Frame runs one frame
// of the life cycle (Start, FixedUpdate, Update, coroutines, LateUpdate, end of frame, deferred
// destroys, scene loads); Press/Release set keys; RegisterScene/RegisterResource give scenes and
// Resources their content; Reset clears everything.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class StandIn
    {
        internal static List<GameObject> gameObjects = new List<GameObject>();
        internal static List<Object> pendingDestroys = new List<Object>();
        internal static List<Routine> routines = new List<Routine>();
        internal static List<(MonoBehaviour target, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>Content built when a scene of that name loads.</summary>
        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        /// <summary>
        /// What Resources.Load returns for that path. A game object becomes an asset: it leaves
        /// the scenes, so it gets no messages, is not found and no load removes it.
        /// </summary>
        public static void RegisterResource(string path, Object asset)
        {
            resources[path] = asset;
            var go = asset as GameObject ?? (asset as Component)?.gameObject;
            if (go != null)
                foreach (var t in go.GetComponentsInChildren<Transform>(true)) gameObjects.Remove(t.gameObject);
        }

        public static void Press(KeyCode key) { Input.held.Add(key); Input.down.Add(key); }
        public static void Release(KeyCode key) { Input.held.Remove(key); Input.up.Add(key); }

        /// <summary>Runs frames until the given seconds of scaled time have passed.</summary>
        public static void Run(float seconds, float deltaTime = 1f / 60f)
        {
            float end = Time.time + seconds;
            while (Time.time < end - 1e-5f) Frame(deltaTime);
        }

        public static void Frame(float deltaTime = 1f / 60f)
        {
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.frameCount++;

            RunStarts();
            // FixedUpdate runs exactly once per frame here, with the frame's scaled delta in
            // Time.deltaTime, unlike Unity, which runs it zero or more times per frame and gives
            // Time.fixedDeltaTime inside it.
            ForEachBehaviour("FixedUpdate");
            Resume(r => r.waiting is WaitForFixedUpdate);
            ForEachBehaviour("Update");
            foreach (var inv in invokes.Where(i => i.at <= Time.time).ToList())
            {
                invokes.Remove(inv);
                if (inv.target != null) Call(inv.target, inv.method);
            }
            Resume(r => r.Ready());
            ForEachBehaviour("LateUpdate");
            Resume(r => r.waiting is WaitForEndOfFrame);
            foreach (var o in pendingDestroys.ToList()) DestroyImmediateQueued(o);
            pendingDestroys.Clear();
            SceneManager.ProcessPending();
            Input.down.Clear();
            Input.up.Clear();
            Input.inputString = "";
        }

        static void DestroyImmediateQueued(Object o)
        {
            o.destroyQueued = false;
            Object.DestroyImmediate(o);
        }

        /// <summary>Drops every object, scene, routine, key and registration, and rewinds time.</summary>
        public static void Reset()
        {
            foreach (var go in gameObjects.Where(g => g.transform.parent == null).ToList()) go.DestroyNow();
            gameObjects.Clear();
            pendingDestroys.Clear();
            routines.Clear();
            invokes.Clear();
            scenes.Clear();
            resources.Clear();
            SceneManager.ResetScenes();
            Input.held.Clear(); Input.down.Clear(); Input.up.Clear();
            Input.inputString = "";
            Input.touches = new Touch[0];
            Input.acceleration = Vector3.zero;
            Time.time = 0; Time.deltaTime = 0; Time.frameCount = 0; Time.timeScale = 1;
            Microphone.recording.Clear();
            Application.quitRequested = false;
            RenderSettings.skybox = new Material((Shader)null) { name = "Skybox" };
        }

        static IEnumerable<Behaviour> LiveBehaviours() =>
            gameObjects.ToList().Where(g => !g.destroyed && g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<Behaviour>().ToList()).Where(b => !b.destroyed && b.enabled && b.awoken);

        static void RunStarts()
        {
            foreach (var b in LiveBehaviours().Where(b => !b.started).ToList())
            {
                if (b.destroyed || b.started || !b.enabled || !b.gameObject.activeInHierarchy) continue;
                b.started = true;
                Call(b, "Start");
            }
        }

        static void ForEachBehaviour(string message)
        {
            foreach (var b in LiveBehaviours().Where(b => b.started).ToList())
                if (!b.destroyed && b.enabled && b.gameObject.activeInHierarchy) Call(b, message);
        }

        internal static void Awaken(Behaviour b)
        {
            if (b.awoken || !b.gameObject.activeInHierarchy) return;
            b.awoken = true;
            Call(b, "Awake");
            if (!b.destroyed && b.enabled && b.gameObject.activeInHierarchy) Call(b, "OnEnable");
        }

        internal static void ActivateHierarchy(GameObject go)
        {
            foreach (var b in go.GetComponentsInChildren<Behaviour>(false))
            {
                if (!b.awoken) Awaken(b);
                else if (b.enabled) Call(b, "OnEnable");
            }
        }

        internal static void DeactivateHierarchy(GameObject go)
        {
            foreach (var b in AllBehaviours(go.transform))
            {
                StopCoroutines(b.gameObject);
                if (b.awoken && b.enabled) Call(b, "OnDisable");
            }
        }

        static IEnumerable<Behaviour> AllBehaviours(Transform t) =>
            t.gameObject.components.OfType<Behaviour>().ToList().Concat(t.children.Where(c => c.gameObject.activeSelf).ToList().SelectMany(AllBehaviours));

        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            if (methodCache.TryGetValue((type, name, args), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
            return methodCache[(type, name, args)] = m;
        }

        /// <summary>
        /// Calls a message by name, as the engine does: a coroutine message is started, and an
        /// exception is logged and does not stop the frame.
        /// </summary>
        internal static void Call(Behaviour b, string name, object arg = null)
        {
            var m = FindMethod(b.GetType(), name, arg == null ? 0 : 1) ?? (arg == null ? null : FindMethod(b.GetType(), name, 0));
            if (m == null) return;
            object result;
            try
            {
                result = m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return;
            }
            if (result is IEnumerator e2 && b is MonoBehaviour mb) StartCoroutine(mb, e2);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var r = new Routine { owner = owner, handle = new Coroutine() };
            r.stack.Push(routine);
            routines.Add(r);
            r.Step();
            return r.handle;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var r in routines.Where(r => r.owner == (object)owner).ToList()) r.Stop();
        }

        internal static void StopCoroutines(GameObject go)
        {
            foreach (var r in routines.Where(r => r.owner.m_gameObject == go).ToList()) r.Stop();
        }

        static void Resume(Func<Routine, bool> ready)
        {
            foreach (var r in routines.ToList())
            {
                if (r.handle.done || !ready(r)) continue;
                if (r.owner.destroyed || !r.owner.gameObject.activeInHierarchy) { r.Stop(); continue; }
                r.Step();
            }
        }

        internal class Routine
        {
            public MonoBehaviour owner;
            public Coroutine handle;
            public Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public object waiting;
            public float resumeAt;
            public int startedFrame;

            public void Stop()
            {
                handle.done = true;
                routines.Remove(this);
            }

            public bool Ready()
            {
                switch (waiting)
                {
                    case null: return startedFrame < Time.frameCount;
                    case WaitForSeconds _: return startedFrame < Time.frameCount && Time.time >= resumeAt - 1e-5f;
                    case Coroutine c: return c.done;
                    case AsyncOperation op: return op.isDone;
                    case WWW www: return www.isDone;
                    case WaitForFixedUpdate _: case WaitForEndOfFrame _: return false;
                    default: return startedFrame < Time.frameCount;
                }
            }

            public void Step()
            {
                while (stack.Count > 0)
                {
                    bool more;
                    try
                    {
                        more = stack.Peek().MoveNext();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        break;
                    }
                    if (!more)
                    {
                        stack.Pop();
                        continue;
                    }
                    var y = stack.Peek().Current;
                    if (y is IEnumerator nested)
                    {
                        stack.Push(nested);
                        continue;
                    }
                    waiting = y;
                    startedFrame = Time.frameCount;
                    if (y is WaitForSeconds w) resumeAt = Time.time + w.seconds;
                    if (y is Coroutine c && c.done) continue;
                    return;
                }
                Stop();
            }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal bool done;
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// In this stub progress is only ever 0 or 1, unlike Unity, which reports partial progress
        /// while an operation is still loading.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
    }

    internal static class Cloner
    {
        public static GameObject Clone(GameObject source, Transform parent, bool underParent)
        {
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(source, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
            copy.name = source.name + "(Clone)";
            if (underParent && parent != null) copy.transform.SetParentRaw(parent);
            else
            {
                copy.transform.localPosition = source.transform.position;
                copy.transform.localRotation = source.transform.rotation;
            }
            if (copy.activeInHierarchy) StandIn.ActivateHierarchy(copy);
            return copy;
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, true);
            map[source] = copy;
            CopyField(typeof(GameObject), "m_active", source, copy);
            copy.layer = source.layer;
            copy.tag = source.tag;
            foreach (var c in source.components.Where(c => !c.destroyed))
            {
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.AttachComponent(cc);
                map[c] = cc;
            }
            foreach (var child in source.transform.children)
                ((GameObject)CopyTree(child.gameObject, map)).transform.SetParentRaw(copy.transform);
            return copy;
        }

        static void CopyField(Type t, string name, object from, object to)
        {
            var f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            f.SetValue(to, f.GetValue(from));
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && f.Name != "m_name")
                        yield return f;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(from.GetType()))
                if (Serializable(f.FieldType)) f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (t.IsGenericType) return false;
            if (t.Namespace == "UnityEngine" && t.IsValueType) return true;
            return t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t);
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: return v;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map), i);
                    return arr;
                case IList list:
                    var l = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var item in list) l.Add(CopyValue(item, map));
                    return l;
            }
            var type = v.GetType();
            if (type.IsPrimitive || type.IsEnum || (type.IsValueType && type.Namespace == "UnityEngine")) return v;
            var copy = type.IsValueType ? v : Activator.CreateInstance(type, true);
            CopyFields(v, copy, map);
            return copy;
        }

        public static T Counterpart<T>(T original, GameObject sourceGo, GameObject copy) where T : Object
        {
            if (original is GameObject) return (T)(Object)copy;
            var c = (Component)(Object)original;
            return (T)(Object)copy.components[sourceGo.components.IndexOf(c)];
        }
    }
}
