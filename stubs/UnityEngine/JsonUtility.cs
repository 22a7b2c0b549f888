// Stand-in for Unity's JsonUtility (the Unity engine is not here): System.Text.Json over the fields Unity serializes (public or [SerializeField], not [NonSerialized]).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions s_compact = new JsonSerializerOptions
        {
            IncludeFields = true,
            AllowTrailingCommas = true,
            ReadCommentHandling = JsonCommentHandling.Skip,
            NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowNamedFloatingPointLiterals,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { UnityFields } },
        };

        // Objects are read and written through their serialized fields only (no properties), as Unity does.
        static void UnityFields(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object) return;
            Type type = info.Type;
            info.Properties.Clear();
            var seen = new HashSet<string>();
            foreach (FieldInfo f in Serialization.SerializedFields(type))
            {
                if (typeof(Object).IsAssignableFrom(f.FieldType) || !seen.Add(f.Name)) continue;
                JsonPropertyInfo p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                p.Get = f.GetValue;
                p.Set = f.SetValue;
                info.Properties.Add(p);
            }
            if (!type.IsAbstract && !type.IsInterface) info.CreateObject = () => Serialization.Create(type);
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrWhiteSpace(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (typeof(MonoBehaviour).IsAssignableFrom(type) || typeof(ScriptableObject).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            // Any type System.Text.Json can read is accepted, including a top-level array or
            // number. Unity rejects these with ArgumentException because its JSON must represent
            // an object type.
            return JsonSerializer.Deserialize(json, type, s_compact);
        }

        /// <summary>Sets the serialized fields named in the JSON on an existing object; the others keep their values.</summary>
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            if (string.IsNullOrWhiteSpace(json)) return;
            using JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            List<FieldInfo> fields = Serialization.SerializedFields(objectToOverwrite.GetType());
            foreach (JsonProperty prop in doc.RootElement.EnumerateObject())
            {
                FieldInfo f = fields.Find(x => x.Name == prop.Name);
                if (f == null || typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                f.SetValue(objectToOverwrite, prop.Value.Deserialize(f.FieldType, s_compact));
            }
        }
    }
}
