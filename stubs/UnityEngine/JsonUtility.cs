// Stand-in for Unity's UnityEngine.JsonUtility (public and [SerializeField] fields only, no properties or dictionaries).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private sealed class FieldsOnlyResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var result = new List<MemberInfo>();
                for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly)
                            continue;
                        // The field's type is not checked here. Unity serializes a field of a
                        // custom class only when that class is marked [Serializable], and it skips
                        // nested collections such as List<List<T>>. This stub includes all such
                        // fields.
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
                            continue;
                        if (typeof(System.Collections.IDictionary).IsAssignableFrom(f.FieldType))
                            continue;
                        result.Add(f);
                    }
                return result;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = true;
                p.Writable = true;
                // Unity writes null strings as "" and null arrays/lists as [].
                if (p.PropertyType == typeof(string) || p.PropertyType.IsArray ||
                    (p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(List<>)))
                    p.ValueProvider = new EmptyForNullProvider(p.ValueProvider, p.PropertyType);
                return p;
            }
        }

        private sealed class EmptyForNullProvider : IValueProvider
        {
            private readonly IValueProvider m_Inner;
            private readonly Type m_Type;

            public EmptyForNullProvider(IValueProvider inner, Type type)
            {
                m_Inner = inner;
                m_Type = type;
            }

            public void SetValue(object target, object value)
            {
                m_Inner.SetValue(target, value);
            }

            public object GetValue(object target)
            {
                object v = m_Inner.GetValue(target);
                if (v != null)
                    return v;
                if (m_Type == typeof(string))
                    return "";
                if (m_Type.IsArray)
                    return Array.CreateInstance(m_Type.GetElementType(), 0);
                return Activator.CreateInstance(m_Type);
            }
        }

        private static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsOnlyResolver(),
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            NullValueHandling = NullValueHandling.Include,
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
                return "";
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, s_Settings);
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
                return null;
            return JsonConvert.DeserializeObject(json, type, s_Settings);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null)
                return;
            JsonConvert.PopulateObject(json, objectToOverwrite, s_Settings);
        }
    }
}
