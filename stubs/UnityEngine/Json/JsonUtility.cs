// Stand-in for the Unity engine (not rebuilt here): JsonUtility, with Unity's field rules, over Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializer writer = JsonSerializer.Create(new JsonSerializerSettings { ContractResolver = new FieldResolver(true) });
        static readonly JsonSerializer reader = JsonSerializer.Create(new JsonSerializerSettings { ContractResolver = new FieldResolver(false) });

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var text = new StringWriter();
            using (var json = new JsonTextWriter(text) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
                writer.Serialize(json, obj);
            return text.ToString();
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (type.IsAbstract || typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException($"Cannot deserialize JSON to new instances of type '{type.Name}.'");
            object result = FieldResolver.Create(type);
            Read(json, result);
            return result;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            Read(json, objectToOverwrite);
        }

        static void Read(string json, object target)
        {
            try
            {
                using (var text = new JsonTextReader(new StringReader(json)))
                {
                    if (!text.Read() || text.TokenType != JsonToken.StartObject)
                        throw new ArgumentException("JSON must represent an object type.");
                    reader.Populate(text, target);
                }
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

        class FieldResolver : DefaultContractResolver
        {
            readonly bool writing;

            public FieldResolver(bool writing) { this.writing = writing; }

            internal static object Create(Type type) =>
                type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true)
                    : FormatterServices.GetUninitializedObject(type);

            static object Blank(Type type)
            {
                if (type == typeof(string)) return "";
                if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
                return Create(type);
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var contract = base.CreateObjectContract(objectType);
                contract.DefaultCreator = () => Create(objectType);
                contract.DefaultCreatorNonPublic = false;
                return contract;
            }

            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var engine = typeof(Object).Assembly;
                return Cloner.SerializedFields(type)
                    .Where(f => !(f.DeclaringType.Assembly == engine && typeof(Object).IsAssignableFrom(f.DeclaringType)))
                    .Where(f => !typeof(Object).IsAssignableFrom(f.FieldType) && !typeof(Delegate).IsAssignableFrom(f.FieldType) && f.FieldType.IsSerializable)
                    .Select(f =>
                    {
                        var property = CreateProperty(f, memberSerialization);
                        property.Readable = property.Writable = true;
                        if (typeof(IEnumerable).IsAssignableFrom(f.FieldType) && f.FieldType != typeof(string))
                            property.ObjectCreationHandling = ObjectCreationHandling.Replace;
                        if (writing && !f.FieldType.IsValueType)
                            property.ValueProvider = new BlankForNull(property.ValueProvider, f.FieldType);
                        return property;
                    })
                    .ToList();
            }

            class BlankForNull : IValueProvider
            {
                readonly IValueProvider inner;
                readonly Type type;

                public BlankForNull(IValueProvider inner, Type type) { this.inner = inner; this.type = type; }

                public object GetValue(object target) => inner.GetValue(target) ?? Blank(type);
                public void SetValue(object target, object value) => inner.SetValue(target, value);
            }
        }
    }
}
