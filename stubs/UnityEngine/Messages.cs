// Part of the stand-in for the Unity engine.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // Finds Unity messages (Awake, Update, ...) by name, private and inherited-private ones too, and calls them.
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> cache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

        // All instance methods of that name from the most derived type down to (not including) Object, Component, Behaviour, MonoBehaviour, ScriptableObject.
        internal static MethodInfo[] Find(Type type, string name)
        {
            lock (cache)
            {
                Dictionary<string, MethodInfo[]> byName;
                if (!cache.TryGetValue(type, out byName)) { byName = new Dictionary<string, MethodInfo[]>(); cache[type] = byName; }
                MethodInfo[] found;
                if (byName.TryGetValue(name, out found)) return found;
                var list = new List<MethodInfo>();
                for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(Flags))
                        if (m.Name == name && !m.IsGenericMethodDefinition) list.Add(m);
                }
                found = list.ToArray();
                byName[name] = found;
                return found;
            }
        }

        static bool IsEngineBase(Type t)
        {
            return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);
        }

        internal static MethodInfo FindWithParameterCount(Type type, string name, int count)
        {
            foreach (MethodInfo m in Find(type, name))
                if (m.GetParameters().Length == count) return m;
            return null;
        }

        internal static bool Has(object target, string name)
        {
            return FindWithParameterCount(target.GetType(), name, 0) != null;
        }

        // Calls a parameterless message; exceptions are logged as Unity does. Returns the method's result.
        internal static object Send(object target, string name)
        {
            MethodInfo m = FindWithParameterCount(target.GetType(), name, 0);
            if (m == null) return null;
            return Invoke(m, target, null);
        }

        internal static object Send(object target, string name, object arg)
        {
            MethodInfo m = FindWithParameterCount(target.GetType(), name, 1);
            if (m == null) return null;
            return Invoke(m, target, new[] { arg });
        }

        internal static object Invoke(MethodInfo m, object target, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }
    }
}
