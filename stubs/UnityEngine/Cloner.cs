// Stand-in for Unity's Instantiate: deep copy of the object tree; component fields copied shallowly by reflection (lists and arrays as new copies), references into the tree re-pointed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Clone(Object original, Transform parent)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null) return CloneAsset(original);

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var copy = CopyTree(srcGo, map);
            copy.name = srcGo.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, typeof(Component), map);
            if (parent != null)
            {
                copy.transform.parentT = parent;
                parent.children.Add(copy.transform);
            }
            GameObject.RefreshTree(copy);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name, true) { onDemand = src.onDemand, layer = src.layer, tag = src.tag };
            g.active = src.active;
            var t = g.transform;
            t.localPosition = src.transform.localPosition;
            t.localRotation = src.transform.localRotation;
            t.localScale = src.transform.localScale;
            map[src] = g;
            map[src.transform] = t;
            foreach (var c in src.components)
            {
                if (c is Transform || !c) continue;
                var cc = g.AddComponentSilently(c.GetType());
                if (c is Behaviour b) ((Behaviour)cc).isEnabled = b.isEnabled;
                map[c] = cc;
            }
            foreach (var child in src.transform.children)
            {
                if (!child) continue;
                var cg = CopyTree(child.gameObject, map);
                cg.transform.parentT = t;
                t.children.Add(cg.transform);
            }
            return g;
        }

        static Object CloneAsset(Object original)
        {
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            // Without a map, lists and arrays stay shared with the original, unlike Unity, which
            // gives the copied asset its own.
            CopyFields(original, copy, typeof(Object), null);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        // Copies the fields declared below 'stop' (and not in the engine's own base classes).
        static void CopyFields(object src, object dst, Type stop, Dictionary<Object, Object> map)
        {
            for (var type = src.GetType(); type != null && type != stop; type = type.BaseType)
            {
                if (type == typeof(Behaviour) || type == typeof(MonoBehaviour)) continue;
                // Every instance field is copied, including private ones without [SerializeField],
                // unlike Unity, which copies only serialized fields.
                foreach (var f in type.GetFields(Fields))
                    if (!f.IsLiteral) f.SetValue(dst, Repoint(f.GetValue(src), map));
            }
        }

        static object Repoint(object value, Dictionary<Object, Object> map)
        {
            if (map == null || value == null) return value;
            if (value is Object o) return map.TryGetValue(o, out var n) ? n : o;
            var vt = value.GetType();
            if (vt.IsArray)
            {
                var a = (Array)((Array)value).Clone();
                if (!vt.GetElementType().IsValueType)
                    for (int i = 0; i < a.Length; i++) a.SetValue(Repoint(a.GetValue(i), map), i);
                return a;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                if (vt.GetGenericArguments()[0].IsValueType) return Activator.CreateInstance(vt, value);
                var l = (IList)Activator.CreateInstance(vt);
                foreach (var x in (IList)value) l.Add(Repoint(x, map));
                return l;
            }
            // Instances of plain [Serializable] classes stay shared with the original, unlike
            // Unity, which gives the clone its own copy.
            return value;
        }
    }
}
