// Part of the stand-in for the Unity engine.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public ScriptableObject() { }

        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type)
        {
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("Instance of " + (type == null ? "null" : type.Name) + " couldn't be created.");
                return null;
            }
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.Awaken();
            return so;
        }

        public static ScriptableObject CreateInstance(string className)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = assembly.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types; }
                foreach (Type t in types)
                    if (t != null && t.Name == className && typeof(ScriptableObject).IsAssignableFrom(t)) return CreateInstance(t);
            }
            Debug.LogError("Instance of " + className + " couldn't be created because there is no script with that name.");
            return null;
        }

        void Awaken()
        {
            Messages.Send(this, "Awake");
            Messages.Send(this, "OnEnable");
        }

        internal override Object CloneForInstantiate(Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            var copy = (ScriptableObject)base.CloneForInstantiate(parent, worldSpace, position, rotation);
            copy.Awaken();
            return copy;
        }

        internal override void DestroyNow()
        {
            Messages.Send(this, "OnDisable");
            Messages.Send(this, "OnDestroy");
            base.DestroyNow();
        }
    }
}
