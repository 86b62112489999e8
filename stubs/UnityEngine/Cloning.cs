// Part of the stand-in for the Unity engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // Instantiate's copying: serialized fields are copied as Unity's serializer would (nested serializable
    // classes, arrays and lists by value), and references to objects inside the cloned hierarchy are remapped.
    internal static class Cloning
    {
        internal static Object CloneGameObject(GameObject original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            var map = new Dictionary<Object, Object>();
            GameObject clone = CopyHierarchy(original, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                var source = pair.Key as Component;
                if (source != null) CopySerializedFields(source, pair.Value, map);
                // Only OnAfterDeserialize runs here, on each clone; Unity's Instantiate also calls
                // OnBeforeSerialize on the original before copying.
                var receiver = pair.Value as ISerializationCallbackReceiver;
                if (receiver != null) receiver.OnAfterDeserialize();
            }
            clone.name = original.name + "(Clone)";

            Transform t = clone.transform;
            if (position.HasValue)
            {
                if (parent != null) t.SetParentWithoutNotify(parent);
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            else if (parent != null)
            {
                t.SetParentWithoutNotify(parent);
                if (worldSpace)
                {
                    t.position = original.transform.position;
                    t.rotation = original.transform.rotation;
                }
            }
            if (clone.activeInHierarchy) Lifecycle.HierarchyActiveChanged(clone, true);
            return clone;
        }

        static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, false);
            var t = (Transform)Activator.CreateInstance(source.transform.GetType(), true);
            go.SetTransform(t);
            go.layer = source.layer;
            go.tag = source.tag;
            go.hideFlags = source.hideFlags;
            if (!source.activeSelf) go.SetActiveWithoutNotify(false);
            t.localPosition = source.transform.localPosition;
            t.localRotation = source.transform.localRotation;
            t.localScale = source.transform.localScale;
            map[source] = go;
            map[source.transform] = t;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.isDestroyed) continue;
                map[c] = go.AddComponentWithoutLifecycle(c.GetType());
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CopyHierarchy(child.gameObject, map);
                childCopy.transform.SetParentWithoutNotify(t);
            }
            return go;
        }

        static bool IsStopType(Type t)
        {
            return t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component)
                || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(ScriptableObject);
        }

        internal static bool IsSerializedField(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        internal static void CopySerializedFields(object source, object target, Dictionary<Object, Object> map)
        {
            var behaviour = source as Behaviour;
            if (behaviour != null) ((Behaviour)target).enabledFlagForCopy = behaviour.enabled;
            for (Type t = source.GetType(); !IsStopType(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerializedField(f)) continue;
                    object value;
                    if (TryCopyValue(f.GetValue(source), f.FieldType, map, out value)) f.SetValue(target, value);
                }
            }
        }

        static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
                && !typeof(Delegate).IsAssignableFrom(t);
        }

        // Returns false for values Unity would not serialize (the target keeps what its constructor set).
        static bool TryCopyValue(object value, Type fieldType, Dictionary<Object, Object> map, out object result)
        {
            result = value;
            if (value == null) return fieldType.IsClass && (typeof(Object).IsAssignableFrom(fieldType) || fieldType == typeof(string));
            var obj = value as Object;
            if (obj != null)
            {
                Object mapped;
                if (map != null && map.TryGetValue(obj, out mapped)) result = mapped;
                return true;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string) return true;
            // Every struct is copied whole here, marked serializable or not, and Object references
            // inside it are not remapped; Unity copies only [Serializable] structs and its own
            // value types, so other struct fields keep their constructor value.
            if (type.IsValueType) return true;
            var array = value as Array;
            // Arrays of arrays or lists are copied level by level here; Unity's serializer drops
            // such nested containers.
            if (array != null && type.GetArrayRank() == 1)
            {
                Type element = type.GetElementType();
                Array copy = Array.CreateInstance(element, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object item;
                    if (TryCopyValue(array.GetValue(i), element, map, out item)) copy.SetValue(item, i);
                }
                result = copy;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = type.GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object entry in (IList)value)
                {
                    object item;
                    copy.Add(TryCopyValue(entry, element, map, out item) ? item : null);
                }
                result = copy;
                return true;
            }
            if (IsSerializableClass(type))
            {
                object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true) : System.Runtime.Serialization.FormatterServices.GetUninitializedObject(type);
                CopySerializedFields(value, copy, map);
                result = copy;
                return true;
            }
            return false;
        }
    
        // Unity's serializer leaves no serialized field of a serializable class, array or list null: a new
        // component gets empty instances where its constructor set none.
        internal static void FillSerializedDefaults(object target, int depth)
        {
            // Filling stops once depth exceeds 7 here; Unity's serializer allows 10 levels of
            // nesting.
            if (depth > 7) return;
            for (Type t = target.GetType(); !IsStopType(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerializedField(f) || f.GetValue(target) != null) continue;
                    Type type = f.FieldType;
                    object value = null;
                    if (type.IsArray && type.GetArrayRank() == 1) value = Array.CreateInstance(type.GetElementType(), 0);
                    else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(type);
                    else if (IsSerializableClass(type) && !type.IsAbstract && (type.Namespace == null || !type.Namespace.StartsWith("System")))
                    {
                        value = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                            ? Activator.CreateInstance(type, true) : System.Runtime.Serialization.FormatterServices.GetUninitializedObject(type);
                        FillSerializedDefaults(value, depth + 1);
                    }
                    if (value != null) f.SetValue(target, value);
                }
            }
        }
    }
}
