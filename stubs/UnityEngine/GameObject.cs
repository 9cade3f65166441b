// Stand-in for UnityEngine.GameObject: components, active state, lookups; prefab placeholders materialise children and components on demand.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool inScene;      // false for assets loaded from a bundle (prefabs): no messages, not found by Find
        internal bool onDemand;     // prefab placeholder: Transform.Find and GetComponent create what is missing
        internal bool active = true;
        Transform tr;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            this.inScene = inScene;
            tr = new Transform();
            tr.go = this;
            components.Add(tr);
            if (inScene) StandInPlayer.sceneObjects.Add(this);
        }

        // A blank prefab placeholder (an asset, not in the scene) whose parts materialise on demand.
        internal static GameObject CreatePlaceholder(string name)
        {
            return new GameObject(name, false) { onDemand = true };
        }

        public Transform transform { get { return tr; } }
        public GameObject gameObject { get { return this; } }
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get { return active && (tr.parent == null || tr.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            RefreshTree(this);
        }

        // Re-evaluates Awake/OnEnable/OnDisable for every behaviour below (after an active or parent change).
        internal static void RefreshTree(GameObject root)
        {
            foreach (var g in root.SelfAndDescendants().ToArray())
            {
                if (!g.inScene) continue;
                bool act = g.activeInHierarchy;
                foreach (var c in g.components.ToArray())
                    if (c is MonoBehaviour mb)
                    {
                        mb.Refresh();
                        if (!act) mb.StopAllCoroutines();
                    }
            }
        }

        internal IEnumerable<GameObject> SelfAndDescendants()
        {
            yield return this;
            foreach (var c in tr.children.ToArray())
                foreach (var g in c.gameObject.SelfAndDescendants()) yield return g;
        }

        // AddComponent
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return tr;
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && !req.IsAbstract && Find(req) == null) AddComponent(req);
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour mb) mb.Refresh();
            return c;
        }

        // Adds a component without messages (used while cloning).
        internal Component AddComponentSilently(Type componentType)
        {
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.go = this;
            components.Add(c);
            return c;
        }

        Component Find(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c) && c) return c;
            return null;
        }

        static bool CanMaterialise(Type t)
        {
            return typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface && !t.ContainsGenericParameters;
        }

        // GetComponent
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            var c = Find(type);
            // On a placeholder, a missing component is added and returned, where Unity gives null.
            if (c == null && onDemand && CanMaterialise(type)) c = AddComponent(type);
            return c;
        }
        public T[] GetComponents<T>() { return components.Where(c => c is T && c).Cast<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            var found = GetComponentsInChildren(type, includeInactive).FirstOrDefault();
            // On a placeholder, a type that is found nowhere below is added to this object rather
            // than returning null as Unity does.
            if (found == null && onDemand && CanMaterialise(type)) found = AddComponent(type);
            return found;
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var list = new List<Component>();
            Collect(type, includeInactive, list, true);
            return list.ToArray();
        }
        // As Unity: the object asked is always searched; below it, inactive objects are skipped.
        void Collect(Type type, bool includeInactive, List<Component> list, bool root = false)
        {
            if (!root && !includeInactive && !activeSelf) return;
            foreach (var c in components) if (type.IsInstanceOfType(c) && c) list.Add(c);
            foreach (var ch in tr.children) ch.gameObject.Collect(type, includeInactive, list);
        }
        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
        public Component GetComponentInParent(Type type)
        {
            for (var t = tr; t != null; t = t.parent)
            {
                var c = t.gameObject.Find(type);
                if (c != null) return c;
            }
            return null;
        }

        // Messages
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool any = false;
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && c && Messages.Has(mb, methodName)) { any = true; Messages.Call(mb, methodName, value, value != null); }
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // Finds an active scene object by name, or by "a/b/c" path from a root.
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.Contains("/"))
            {
                var path = name.TrimStart('/');
                var first = path.Split('/')[0];
                var rest = path.Substring(first.Length).TrimStart('/');
                foreach (var g in StandInPlayer.sceneObjects.ToArray())
                {
                    if (!g || g.transform.parent != null || g.name != first) continue;
                    var t = rest.Length == 0 ? g.transform : g.transform.FindStrict(rest);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            foreach (var g in StandInPlayer.sceneObjects.ToArray())
                if (g && g.name == name && g.activeInHierarchy) return g;
            return null;
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            foreach (var ch in tr.children.ToArray()) ch.gameObject.DestroyNow();
            foreach (var c in components.ToArray()) if (!(c is Transform)) c.DestroyNow();
            if (tr.parent != null) tr.parent.children.Remove(tr);
            tr.parentT = null;
            StandInPlayer.sceneObjects.Remove(this);
            tr.destroyed = true;
            destroyed = true;
        }
    }
}
