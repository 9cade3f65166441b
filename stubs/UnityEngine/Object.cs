// Stand-in for UnityEngine.Object, Component, Behaviour and MonoBehaviour: identity, destroyed == null, Instantiate/Destroy, message calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { HideAndDontSave = 61 }

    public class Object
    {
        static int nextId;
        internal bool destroyed;
        readonly int instanceId = ++nextId;
        string objName = "";

        public virtual string name { get { return objName; } set { objName = value; } }
        public HideFlags hideFlags { get; set; }

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            bool xn = !x, yn = !y;
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) { return !(x == y); }
        public override bool Equals(object other) { return other is Object o ? this == o : (other == null && destroyed); }
        public override int GetHashCode() { return instanceId; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // Instantiate
        public static Object Instantiate(Object original) { return Cloner.Clone(original, null); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent); }

        // Destroy
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        /// <summary>
        /// The delay t is ignored, and the object is queued for destruction at once, unlike Unity,
        /// which destroys it after t seconds.
        /// </summary>
        public static void Destroy(Object obj, float t)
        {
            if (!obj) return;
            StandInPlayer.ScheduleDestroy(obj);
        }
        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { if (obj) obj.DestroyNow(); }
        /// <summary>
        /// Does nothing in this stub, unlike Unity, which moves the target's root object into a
        /// scene that survives scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        internal virtual void DestroyNow() { destroyed = true; }

        public static Object FindObjectOfType(Type type)
        {
            foreach (var go in StandInPlayer.sceneObjects.ToArray())
            {
                if (!go || !go.activeInHierarchy) continue;
                foreach (var c in go.components)
                    if (type.IsInstanceOfType(c) && c) return c;
            }
            return null;
        }
        public static Object[] FindObjectsOfType(Type type)
        {
            var list = new List<Object>();
            foreach (var go in StandInPlayer.sceneObjects.ToArray())
                if (go && go.activeInHierarchy)
                    foreach (var c in go.components) if (type.IsInstanceOfType(c)) list.Add(c);
            return list.ToArray();
        }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go?.transform; } }
        public override string name { get { return go?.name; } set { if (go != null) go.name = value; } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }

        public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            if (this is Transform) { go?.DestroyNow(); return; }
            var mb = this as MonoBehaviour;
            if (mb != null)
            {
                if (mb.onState) { mb.onState = false; Messages.Call(mb, "OnDisable"); }
                if (mb.awakened) Messages.Call(mb, "OnDestroy");
                mb.StopAllCoroutines();
                StandInPlayer.behaviours.Remove(mb);
            }
            go?.components.Remove(this);
            destroyed = true;
        }
    }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public class Behaviour : Component
    {
        internal bool isEnabled = true;
        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (this is MonoBehaviour mb) mb.Refresh();
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awakened, onState, started;

        // Awake on first activation, then OnEnable/OnDisable following enabled && activeInHierarchy.
        internal void Refresh()
        {
            if (destroyed || go == null || !go.inScene) return;
            bool active = go.activeInHierarchy;
            if (!awakened && active)
            {
                awakened = true;
                if (GetType() == StandInPlayer.runsFirst) StandInPlayer.behaviours.Insert(0, this);
                else StandInPlayer.behaviours.Add(this);
                Messages.Call(this, "Awake");
                if (destroyed) return;
            }
            bool on = active && enabled && awakened;
            if (on && !onState) { onState = true; Messages.Call(this, "OnEnable"); }
            else if (!on && onState) { onState = false; Messages.Call(this, "OnDisable"); }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (!gameObject || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }
        public void StopAllCoroutines() { Coroutines.Stop(this, c => true); }
    }

    // Finds and calls Unity message methods (Awake, Start, Update...) by reflection, private or public, anywhere in the class hierarchy.
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            var key = (type, name);
            if (cache.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition)
                     .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            cache[key] = m;
            return m;
        }

        // Calls the message; exceptions are logged and the frame goes on, as in Unity. Returns the method's result.
        internal static object Call(Component target, string name, object arg = null, bool hasArg = false)
        {
            var m = Find(target.GetType(), name);
            if (m == null) return null;
            var ps = m.GetParameters();
            if (ps.Length == 1 && !hasArg && !ps[0].HasDefaultValue && ps[0].ParameterType.IsValueType) return null;
            try
            {
                return m.Invoke(target, ps.Length == 0 ? null : new[] { hasArg ? arg : (ps[0].HasDefaultValue ? ps[0].DefaultValue : null) });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        internal static bool Has(Component target, string name) { return Find(target.GetType(), name) != null; }
    }
}
