// Stand-in for the Unity engine (not Unity's code): objects, game objects and components with
// the engine's life cycle, run by StandIn.Frame. It draws, simulates and plays nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] internal bool destroyQueued;
        [SerializeField] string m_name = "";

        public virtual string name { get => m_name; set => m_name = value; }

        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override bool Equals(object other) => ReferenceEquals(this, other) || (other == null && destroyed);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed, bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;

        public static void Destroy(Object obj)
        {
            if (obj == null || obj.destroyQueued) return;
            obj.destroyQueued = true;
            StandIn.pendingDestroys.Add(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go) go.DestroyNow();
            else if (obj is Component c) c.DestroyNow();
            else obj.destroyed = true;
        }

        /// <summary>
        /// The root of whatever hierarchy the target sits in moves to the DontDestroyOnLoad scene,
        /// even when the target is a child; Unity only accepts root game objects or components on
        /// them and logs a warning otherwise.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            go.transform.root.gameObject.m_scene = SceneManager.dontDestroyScene;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            // Asking for GameObject or Object gives only active game objects here, whereas Unity's
            // FindObjectsOfType<Object> also returns the components on them.
            if (typeof(T) == typeof(GameObject) || typeof(T) == typeof(Object))
                return StandIn.gameObjects.Where(g => g.activeInHierarchy && !g.destroyed).Cast<T>().ToArray();
            return StandIn.gameObjects.Where(g => g.activeInHierarchy && !g.destroyed)
                .SelectMany(g => g.components).Where(c => !c.destroyed).OfType<T>().ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is GameObject || original is Component)
            {
                var sourceGo = original as GameObject ?? ((Component)(Object)original).gameObject;
                var copy = Cloner.Clone(sourceGo, null, false);
                return Cloner.Counterpart(original, sourceGo, copy);
            }
            var clone = original is Material material ? (T)(Object)new Material(material) : (T)original.MemberwiseClone();
            clone.name = original.name + "(Clone)";
            return clone;
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var sourceGo = original as GameObject ?? ((Component)(Object)original).gameObject;
            var copy = Cloner.Clone(sourceGo, parent, true);
            return Cloner.Counterpart(original, sourceGo, copy);
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> components = new List<Component>();
        [NonSerialized] internal Scene m_scene;
        [SerializeField] bool m_active = true;
        [NonSerialized] Transform m_transform;
        public int layer;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            m_scene = SceneManager.sceneBeingBuilt ?? SceneManager.GetActiveScene();
            StandIn.gameObjects.Add(this);
            AddComponent<Transform>();
        }

        internal GameObject(string name, bool bare)
        {
            this.name = name;
            m_scene = SceneManager.sceneBeingBuilt ?? SceneManager.GetActiveScene();
            StandIn.gameObjects.Add(this);
        }

        public Transform transform => m_transform;
        public GameObject gameObject => this;
        public bool activeSelf => m_active;
        public bool activeInHierarchy => m_active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public Scene scene => transform.root.gameObject.m_scene;

        /// <summary>
        /// Only a whole-name match is found here; Unity also reads a name containing '/' as a path
        /// down the hierarchy.
        /// </summary>
        public static GameObject Find(string name) =>
            StandIn.gameObjects.FirstOrDefault(g => !g.destroyed && g.name == name && g.activeInHierarchy);

        /// <summary>
        /// Every shape other than Sphere gets a BoxCollider and the mesh holds no geometry, whereas
        /// Unity gives capsules and cylinders a CapsuleCollider and planes and quads a
        /// MeshCollider, on real meshes.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = type.ToString() };
            go.AddComponent<MeshRenderer>();
            if (type == PrimitiveType.Sphere) go.AddComponent<SphereCollider>();
            else go.AddComponent<BoxCollider>();
            return go;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            AttachComponent(c);
            if (c is Behaviour b) StandIn.Awaken(b);
            return c;
        }

        internal void AttachComponent(Component c)
        {
            c.m_gameObject = this;
            if (c is Transform t)
            {
                var old = m_transform;
                m_transform = t;
                if (old != null)
                {
                    t.TakeOver(old);
                    components[components.IndexOf(old)] = t;
                    old.destroyed = true;
                    return;
                }
            }
            components.Add(c);
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T GetComponentInParent<T>() => transform.GetComponentInParent<T>();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            GetComponentsInChildren(includeInactive, result);
            return result.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            result.Clear();
            Collect(transform, includeInactive, result);
        }

        static void Collect<T>(Transform t, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            result.AddRange(t.gameObject.components.Where(c => !c.destroyed).OfType<T>());
            foreach (var child in t.children.ToList()) Collect(child, includeInactive, result);
        }

        public void SetActive(bool value)
        {
            if (m_active == value) return;
            bool wasActive = activeInHierarchy;
            m_active = value;
            if (wasActive == activeInHierarchy) return;
            if (value) StandIn.ActivateHierarchy(this);
            else StandIn.DeactivateHierarchy(this);
        }

        public void SendMessage(string methodName, object value = null)
        {
            foreach (var c in components.ToList())
                if (c is MonoBehaviour mb && !c.destroyed) StandIn.Call(mb, methodName, value);
        }

        internal void DestroyNow()
        {
            if (destroyed) return;
            foreach (var child in transform.children.ToList()) child.gameObject.DestroyNow();
            if (activeInHierarchy)
                foreach (var b in components.OfType<Behaviour>().Where(b => b.enabled && b.awoken).ToList()) StandIn.Call(b, "OnDisable");
            foreach (var b in components.OfType<Behaviour>().Where(b => b.awoken).ToList()) StandIn.Call(b, "OnDestroy");
            StandIn.StopCoroutines(this);
            transform.SetParentRaw(null);
            foreach (var c in components) c.destroyed = true;
            destroyed = true;
            StandIn.gameObjects.Remove(this);
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject m_gameObject;

        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject.transform;
        public override string name { get => m_gameObject.name; set => m_gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(List<T> result) => gameObject.GetComponentsInChildren(false, result);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) => gameObject.GetComponentsInChildren(includeInactive, result);

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        public void SendMessage(string methodName, object value = null) => gameObject.SendMessage(methodName, value);

        internal virtual void DestroyNow()
        {
            if (destroyed) return;
            if (this is Transform) { gameObject.DestroyNow(); return; }
            if (this is Behaviour b && b.awoken)
            {
                if (b.enabled && gameObject.activeInHierarchy) StandIn.Call(b, "OnDisable");
                StandIn.Call(b, "OnDestroy");
            }
            if (this is MonoBehaviour mb) StandIn.StopCoroutines(mb);
            destroyed = true;
            gameObject.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_enabled = true;
        [NonSerialized] internal bool awoken, started;

        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (!awoken || !gameObject.activeInHierarchy) return;
                StandIn.Call(this, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine) => StandIn.StartCoroutine(this, routine);

        public Coroutine StartCoroutine(string methodName)
        {
            var m = StandIn.FindMethod(GetType(), methodName, 0);
            return StartCoroutine((IEnumerator)m.Invoke(this, null));
        }

        public void StopAllCoroutines() => StandIn.StopCoroutines(this);

        public void Invoke(string methodName, float time) =>
            StandIn.invokes.Add((this, methodName, Time.time + time));
    }
}
