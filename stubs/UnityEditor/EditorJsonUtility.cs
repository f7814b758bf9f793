// Stand-in for Unity's UnityEditor.EditorJsonUtility (the Unity Editor is not available here).
// Like Unity's serializer it reads fields only: public ones and [SerializeField] private ones.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace UnityEditor
{
    public static class EditorJsonUtility
    {
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonConvert.PopulateObject(json, objectToOverwrite, new JsonSerializerSettings
            {
                ContractResolver = new FieldsOnlyResolver(),
                ObjectCreationHandling = ObjectCreationHandling.Replace
            });
        }
    }

    /// <summary>Unity's serialization rule: public fields and [SerializeField] non-public fields, no properties.</summary>
    internal class FieldsOnlyResolver : DefaultContractResolver
    {
        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            var members = new List<MemberInfo>();
            // Fields named with "<", such as [field: SerializeField] auto-property backing fields,
            // are skipped here, though Unity serializes them.
            for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.Name.Contains("<"))
                        members.Add(f);
            return members;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);
            property.Readable = true;
            property.Writable = true;
            return property;
        }
    }
}
