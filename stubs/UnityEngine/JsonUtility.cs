// Part of the stand-in for the Unity engine.
using System;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    // Hands on to Newtonsoft.Json with Unity's rules (see UnityJsonContractResolver).
    public static class JsonUtility
    {
        static readonly JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new UnityJsonContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            NullValueHandling = NullValueHandling.Include,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            TypeNameHandling = TypeNameHandling.None,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor
        });

        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            CheckTopLevel(obj.GetType());
            var sw = new StringWriter(System.Globalization.CultureInfo.InvariantCulture);
            using (var writer = new JsonTextWriter(sw))
            {
                writer.Formatting = prettyPrint ? Formatting.Indented : Formatting.None;
                writer.Indentation = 4;
                serializer.Serialize(writer, obj);
            }
            return sw.ToString();
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (type == null) throw new ArgumentNullException("type");
            CheckTopLevel(type);
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            try
            {
                using (var reader = new JsonTextReader(new StringReader(json)))
                {
                    object result = serializer.Deserialize(reader, type);
                    if (result == null && type.IsValueType) result = Activator.CreateInstance(type);
                    return result;
                }
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            if (objectToOverwrite == null) throw new ArgumentNullException("objectToOverwrite");
            try
            {
                using (var reader = new JsonTextReader(new StringReader(json)))
                    serializer.Populate(reader, objectToOverwrite);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

        static void CheckTopLevel(Type type)
        {
            if (type.IsPrimitive || type == typeof(string) || type.IsEnum || type.IsArray
                || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>)))
                throw new ArgumentException("JSON must represent an object type.");
        }
    }
}
