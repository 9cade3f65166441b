// Stand-in for UnityEngine.JsonUtility on Newtonsoft.Json, with Unity's rules: public and [SerializeField] fields only, [Serializable] nested classes, lists and arrays, enums as numbers, defaults for missing fields.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            MaxDepth = 64,
        };

        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var s = JsonSerializer.Create(settings);
            s.Formatting = prettyPrint ? Formatting.Indented : Formatting.None;
            var w = new System.IO.StringWriter(System.Globalization.CultureInfo.InvariantCulture);
            s.Serialize(w, obj);
            return w.ToString();
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
            // Types derived from UnityEngine.Object are not refused here, unlike Unity, whose
            // FromJson throws for them.
            return JsonConvert.DeserializeObject(json, type, settings);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null) return;
            JsonConvert.PopulateObject(json, objectToOverwrite, settings);
        }

        // Which fields Unity's serializer writes.
        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElementType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsElementType(t.GetGenericArguments()[0]);
            if (typeof(Object).IsAssignableFrom(t)) return false;
            if (t.Namespace == "System" || (t.Namespace ?? "").StartsWith("System.")) return false;
            if (t.Namespace == "UnityEngine" && t.IsValueType) return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract;
        }
        static bool IsElementType(Type e) { return !e.IsArray && !(e.IsGenericType && e.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializableType(e); }
    }

    internal sealed class UnityContractResolver : DefaultContractResolver
    {
        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            var members = new List<MemberInfo>();
            var chain = new List<Type>();
            for (var t = objectType; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                 && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                chain.Insert(0, t);
            foreach (var t in chain)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    // Auto-property backing fields are always skipped, unlike Unity, which writes
                    // those marked [field: SerializeField].
                    if (f.Name.Contains("<")) continue;
                    if (!JsonUtility.IsSerializableType(f.FieldType)) continue;
                    members.Add(f);
                }
            return members;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var p = base.CreateProperty(member, memberSerialization);
            p.Readable = true;
            p.Writable = true;
            p.ValueProvider = new UnityValueProvider((FieldInfo)member);
            return p;
        }

        protected override JsonObjectContract CreateObjectContract(Type objectType)
        {
            var c = base.CreateObjectContract(objectType);
            if (c.DefaultCreator == null && !objectType.IsAbstract && !objectType.IsInterface)
                c.DefaultCreator = objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? () => Activator.CreateInstance(objectType, true)
                    : () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(objectType);   // as Unity, without a constructor
            return c;
        }

        // Unity never writes null: a null string is "", a null list or array is empty, a null class is its defaults.
        sealed class UnityValueProvider : IValueProvider
        {
            readonly FieldInfo field;
            public UnityValueProvider(FieldInfo field) { this.field = field; }
            public void SetValue(object target, object value) { field.SetValue(target, value); }
            public object GetValue(object target)
            {
                var v = field.GetValue(target);
                if (v != null) return v;
                var t = field.FieldType;
                if (t == typeof(string)) return "";
                if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
                if (t.IsGenericType || !t.IsAbstract) return Activator.CreateInstance(t, true);
                return null;
            }
        }
    }
}
