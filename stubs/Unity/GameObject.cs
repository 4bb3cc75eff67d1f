// Stand-in for the Unity engine (GameObject).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;                 // root marked by DontDestroyOnLoad
        bool _activeSelf = true;
        /// <summary>
        /// Any string is accepted as a tag here, and CompareTag never complains, while Unity raises
        /// an error for a tag that is not defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public Transform transform { get; private set; }
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }
        /// <summary>
        /// Through the chained constructor, every object here gets a RectTransform as its
        /// transform, so GetComponent&lt;RectTransform&gt;() finds one on any object, while Unity
        /// gives a plain Transform to objects that are not UI elements.
        /// </summary>
        public GameObject(string name, params Type[] components) : this(name, true)
        {
            Engine.Register(this);
            foreach (var t in components) AddComponent(t);
        }
        // an asset (Resources.Load): belongs to no scene until instantiated
        internal GameObject(string name, bool asset) { this.name = name; transform = new RectTransform { go = this }; this.components.Add(transform); }

        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed) return false;
                for (var t = transform; t != null; t = t.parentT)
                    if (!t.go._activeSelf) return false;
                return true;
            }
        }
        public void SetActive(bool value)
        {
            if (_activeSelf == value || destroyed) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            bool now = activeInHierarchy;
            if (was == now) return;
            if (now) Engine.Activate(this); else Engine.Deactivate(this);
        }
        internal void SetActiveRaw(bool v) => _activeSelf = v;
        public bool CompareTag(string t) => tag == t;

        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform)) return transform;
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour mb) Engine.RegisterScript(mb);
            if (activeInHierarchy && c is MonoBehaviour m) Engine.AwakeAndEnable(m);
            return c;
        }
        internal void AddCopied(Component c) { c.go = this; components.Add(c); if (c is MonoBehaviour mb) Engine.RegisterScript(mb); }

        public T GetComponent<T>() { foreach (var c in components) if (!c.destroyed && c is T t) return t; return default; }
        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        public Component GetComponent(string type) => components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type);
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            void Walk(GameObject g)
            {
                if (!includeInactive && !g.activeInHierarchy) return;
                list.AddRange(g.GetComponents<T>());
                foreach (var ch in g.transform.children) Walk(ch.go);
            }
            Walk(this);
            return list.ToArray();
        }
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parentT) { var c = t.go.GetComponent<T>(); if (c != null) return c; }
            return default;
        }

        // ---- messages ----
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!activeInHierarchy) return;
            bool found = false;
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) found |= Engine.Call(mb, methodName, value, true);
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // ---- static lookups over active objects of the loaded scene and the kept ones ----
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            bool rooted = name.StartsWith("/");
            var parts = name.Trim('/').Split('/');
            foreach (var g in Engine.AllObjects())
            {
                if (!g.activeInHierarchy) continue;
                var t = g.transform;
                bool ok = true;
                for (int i = parts.Length - 1; i >= 0; i--, t = t.parentT)
                    if (t == null || t.go.name != parts[i]) { ok = false; break; }
                if (ok && (!rooted || t == null)) return g;
            }
            return null;
        }
        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        public static GameObject[] FindGameObjectsWithTag(string tag)
            => Engine.AllObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
    }
}
