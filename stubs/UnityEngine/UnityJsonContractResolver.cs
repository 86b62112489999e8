// Part of the stand-in for the Unity engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    // Unity's serialization rules for JsonUtility: fields only (public, or [SerializeField]; not static, readonly,
    // const or [NonSerialized]), of serializable types; nested classes only when [Serializable]; a null nested
    // object, string, list or array is written as a default object, "", or []; references to engine objects
    // are written as {"instanceID":n}; ISerializationCallbackReceiver is called around (de)serialization.
    internal sealed class UnityJsonContractResolver : DefaultContractResolver
    {
        const BindingFlags FieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>
        /// Newtonsoft.Json asks for the members of a value's runtime type, so a subclass instance
        /// held in a base-typed field is written with the subclass's fields as well, whereas
        /// Unity's JsonUtility writes only the fields of the declared type.
        /// </summary>
        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            var chain = new List<Type>();
            for (Type t = objectType; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(ValueType); t = t.BaseType)
                chain.Insert(0, t);
            var members = new List<MemberInfo>();
            var names = new HashSet<string>();
            foreach (Type t in chain)
                foreach (FieldInfo f in t.GetFields(FieldFlags))
                    if (Cloning.IsSerializedField(f) && IsSerializableFieldType(f.FieldType) && names.Add(f.Name)) members.Add(f);
            return members;
        }

        internal static bool IsSerializableFieldType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableElementType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableElementType(t.GetGenericArguments()[0]);
            return IsSerializableElementType(t);
        }

        static bool IsSerializableElementType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return t != typeof(IntPtr) && t != typeof(UIntPtr);
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray || t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) && (t.Namespace == null || !t.Namespace.StartsWith("System", StringComparison.Ordinal));
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty p = base.CreateProperty(member, memberSerialization);
            var field = (FieldInfo)member;
            p.Readable = true;
            p.Writable = true;
            p.ShouldSerialize = null;
            p.DefaultValueHandling = DefaultValueHandling.Include;
            p.NullValueHandling = NullValueHandling.Include;
            Type type = field.FieldType;
            if (typeof(Object).IsAssignableFrom(type)) p.Converter = ObjectReferenceConverter.Instance;
            else if (IsObjectList(type)) p.Converter = ObjectReferenceListConverter.Instance;
            p.ValueProvider = new NullAsDefaultValueProvider(p.ValueProvider, type);
            return p;
        }

        static bool IsObjectList(Type t)
        {
            Type element = t.IsArray ? t.GetElementType()
                : (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null);
            return element != null && typeof(Object).IsAssignableFrom(element);
        }

        protected override JsonContract CreateContract(Type objectType)
        {
            JsonContract contract = base.CreateContract(objectType);
            if (objectType == typeof(Rect)) contract.Converter = RectConverter.Instance;
            return contract;
        }

        protected override JsonObjectContract CreateObjectContract(Type objectType)
        {
            JsonObjectContract contract = base.CreateObjectContract(objectType);
            if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
            {
                contract.OnSerializingCallbacks.Add((o, c) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
                contract.OnDeserializedCallbacks.Add((o, c) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
            }
            if (contract.DefaultCreator == null && !objectType.IsAbstract && !objectType.IsInterface)
                contract.DefaultCreator = () => System.Runtime.Serialization.FormatterServices.GetUninitializedObject(objectType);
            return contract;
        }

        // Serializes null as Unity would show it: a default object, "", or an empty list or array.
        sealed class NullAsDefaultValueProvider : IValueProvider
        {
            readonly IValueProvider inner;
            readonly Type type;

            public NullAsDefaultValueProvider(IValueProvider inner, Type type) { this.inner = inner; this.type = type; }

            public void SetValue(object target, object value) { inner.SetValue(target, value); }

            public object GetValue(object target)
            {
                object value = inner.GetValue(target);
                if (value != null || typeof(Object).IsAssignableFrom(type)) return value;
                if (type == typeof(string)) return "";
                if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
                if (type.IsClass && !IsRecursive(type, new HashSet<Type>())) return CreateDefault(type);
                return null;
            }

            static object CreateDefault(Type t)
            {
                ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                return ctor != null ? ctor.Invoke(null) : System.Runtime.Serialization.FormatterServices.GetUninitializedObject(t);
            }

            // A class that holds (through its serialized fields) a field of its own type would nest for ever.
            static bool IsRecursive(Type t, HashSet<Type> seen)
            {
                if (!seen.Add(t)) return true;
                for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
                    foreach (FieldInfo f in b.GetFields(FieldFlags))
                    {
                        if (!Cloning.IsSerializedField(f)) continue;
                        Type ft = f.FieldType;
                        if (ft.IsClass && ft != typeof(string) && !ft.IsArray && !ft.IsGenericType && !typeof(Object).IsAssignableFrom(ft)
                            && IsSerializableFieldType(ft) && IsRecursive(ft, seen)) return true;
                    }
                seen.Remove(t);
                return false;
            }
        }

        // Engine objects are referenced by instance id; reading one back keeps the field as it was.
        sealed class ObjectReferenceConverter : JsonConverter
        {
            public static readonly ObjectReferenceConverter Instance = new ObjectReferenceConverter();

            public override bool CanConvert(Type objectType) { return typeof(Object).IsAssignableFrom(objectType); }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                var o = value as Object;
                writer.WriteStartObject();
                writer.WritePropertyName("instanceID");
                writer.WriteValue(o == null ? 0 : o.GetInstanceID());
                writer.WriteEndObject();
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                reader.Skip();
                return existingValue;
            }
        }

        sealed class ObjectReferenceListConverter : JsonConverter
        {
            public static readonly ObjectReferenceListConverter Instance = new ObjectReferenceListConverter();

            public override bool CanConvert(Type objectType) { return true; }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteStartArray();
                foreach (object item in (IEnumerable)value) ObjectReferenceConverter.Instance.WriteJson(writer, item, serializer);
                writer.WriteEndArray();
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                reader.Skip();
                return existingValue;
            }
        }

        sealed class RectConverter : JsonConverter
        {
            public static readonly RectConverter Instance = new RectConverter();

            public override bool CanConvert(Type objectType) { return objectType == typeof(Rect); }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                var r = (Rect)value;
                writer.WriteStartObject();
                writer.WritePropertyName("x"); writer.WriteValue(r.x);
                writer.WritePropertyName("y"); writer.WriteValue(r.y);
                writer.WritePropertyName("width"); writer.WriteValue(r.width);
                writer.WritePropertyName("height"); writer.WriteValue(r.height);
                writer.WriteEndObject();
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                var r = existingValue is Rect ? (Rect)existingValue : new Rect();
                if (reader.TokenType == JsonToken.Null) return r;
                var obj = Newtonsoft.Json.Linq.JObject.Load(reader);
                Newtonsoft.Json.Linq.JToken v;
                if (obj.TryGetValue("x", out v)) r.x = (float)v;
                if (obj.TryGetValue("y", out v)) r.y = (float)v;
                if (obj.TryGetValue("width", out v)) r.width = (float)v;
                if (obj.TryGetValue("height", out v)) r.height = (float)v;
                return r;
            }
        }
    }
}
