// Part of the stand-in for the Unity engine.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        static int lastInstanceId;

        readonly int instanceId;
        string objectName = "";
        internal bool isDestroyed;
        internal bool destroyPending;

        public Object()
        {
            instanceId = Interlocked.Decrement(ref lastInstanceId);
            if (!(this is GameObject) && !(this is Component)) Host.RegisterObject(this);
        }

        public string name
        {
            get { return GetObjectName(); }
            set { SetObjectName(value); }
        }

        internal virtual string GetObjectName() { return objectName; }
        internal virtual void SetObjectName(string value) { objectName = value; }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() { return instanceId; }

        public override int GetHashCode() { return instanceId; }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null && !(other is Object)) return false;
            return Compare(this, o);
        }

        public override string ToString()
        {
            return (isDestroyed ? "null" : name) + " (" + GetType().FullName + ")";
        }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.isDestroyed; }

        static bool Compare(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an && bn) return true;
            if (an || bn) return false;
            return ReferenceEquals(a, b);
        }

        public static bool operator ==(Object x, Object y) { return Compare(x, y); }
        public static bool operator !=(Object x, Object y) { return !Compare(x, y); }
        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        // Destruction: deferred to the end of the frame (or after t seconds).
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Host.ScheduleDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
        /// <summary>
        /// allowDestroyingAssets is ignored in this stub, so any live object is destroyed at once,
        /// whereas Unity refuses to destroy an asset this way unless the flag is true and logs an
        /// error instead.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj)) return;
            obj.DestroyNow();
        }

        // Subclasses tear themselves down here (OnDisable/OnDestroy); the base just marks the object dead.
        internal virtual void DestroyNow()
        {
            isDestroyed = true;
            Host.UnregisterObject(this);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component) go = ((Component)target).gameObject;
            if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        // Instantiate: GameObjects are cloned with their children and components (serialized fields copied).
        public static Object Instantiate(Object original)
        {
            CheckOriginal(original);
            return original.CloneForInstantiate(null, false, null, null);
        }
        public static Object Instantiate(Object original, Transform parent) { return Instantiate(original, parent, false); }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            CheckOriginal(original);
            return original.CloneForInstantiate(parent, instantiateInWorldSpace, null, null);
        }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            CheckOriginal(original);
            return original.CloneForInstantiate(null, false, position, rotation);
        }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            CheckOriginal(original);
            return original.CloneForInstantiate(parent, false, position, rotation);
        }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent, false); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Instantiate((Object)original, parent, worldPositionStays);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation, parent);
        }

        static void CheckOriginal(Object original)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
        }

        // Plain objects (assets) are copied field by field; GameObject and Component override this.
        internal virtual Object CloneForInstantiate(Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            Object copy = (Object)Activator.CreateInstance(GetType(), true);
            Cloning.CopySerializedFields(this, copy, null);
            copy.name = name + "(Clone)";
            copy.hideFlags = hideFlags;
            return copy;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            Object[] found = FindObjectsOfType(typeof(T));
            T[] result = new T[found.Length];
            for (int i = 0; i < found.Length; i++) result[i] = (T)found[i];
            return result;
        }
        public static Object FindObjectOfType(Type type)
        {
            Object[] found = FindObjectsOfType(type);
            return found.Length > 0 ? found[0] : null;
        }
        public static Object[] FindObjectsOfType(Type type)
        {
            return Host.FindObjects(type, false).ToArray();
        }
    }
}
