// Part of the stand-in for the Unity engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        string goName;
        bool activeSelfFlag = true;
        Transform transformComponent;
        int layerValue;
        internal bool dontDestroyOnLoad;
        internal bool isPrefabAsset;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type t in components) AddComponent(t);
        }

        // withTransform false: the caller (cloning) supplies the transform itself.
        internal GameObject(string name, bool withTransform)
        {
            goName = name;
            if (withTransform) SetTransform(new Transform());
            Host.RegisterGameObject(this);
        }

        internal void SetTransform(Transform t)
        {
            t.go = this;
            if (transformComponent != null)
            {
                int index = components.IndexOf(transformComponent);
                components[index] = t;
                transformComponent.isDestroyed = true;
            }
            else components.Insert(0, t);
            transformComponent = t;
        }

        internal override string GetObjectName() { return goName; }
        internal override void SetObjectName(string value) { goName = value; }

        public Transform transform { get { return transformComponent; } }
        public GameObject gameObject { get { return this; } }

        public int layer
        {
            get { return layerValue; }
            set
            {
                if (value < 0 || value > 31) { Debug.LogError("A game object can only be in one layer. The layer needs to be in the range [0...31]"); return; }
                layerValue = value;
            }
        }

        string tagValue = "Untagged";
        /// <summary>
        /// This stub accepts any string as a tag and turns null into "Untagged", while Unity's
        /// setter throws for a tag that is not defined in the project.
        /// </summary>
        public string tag { get { return tagValue; } set { tagValue = value ?? "Untagged"; } }
        public bool CompareTag(string tag) { return tagValue == tag; }

        public bool activeSelf { get { return activeSelfFlag; } }
        public bool activeInHierarchy
        {
            get
            {
                if (!activeSelfFlag || isDestroyed || isPrefabAsset) return false;
                Transform p = transformComponent.parentTransform;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value || isDestroyed) return;
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            bool now = activeInHierarchy;
            if (was != now) Lifecycle.HierarchyActiveChanged(this, now);
        }

        internal void SetActiveWithoutNotify(bool value) { activeSelfFlag = value; }

        // Components
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            // Unity throws a MissingReferenceException with this message, while this stub throws
            // an InvalidOperationException.
            if (isDestroyed) throw new InvalidOperationException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
            if (componentType == typeof(Transform)) { Debug.LogError("Can't add component 'Transform' because it already exists."); return null; }
            if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + componentType.FullName);
                return null;
            }
            // Required components come first, as in Unity.
            foreach (object attr in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                var req = (RequireComponent)attr;
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && GetComponent(t) == null)
                        AddComponent(t);
            }
            Component c = AddComponentWithoutLifecycle(componentType);
            if (c is Transform) return c;
            Lifecycle.ComponentAdded(c);
            return c;
        }

        internal Component AddComponentWithoutLifecycle(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                // A RectTransform (or other Transform kind) replaces the plain Transform, keeping place and hierarchy.
                if (componentType.IsInstanceOfType(transformComponent)) return transformComponent;
                var t = (Transform)Activator.CreateInstance(componentType, true);
                transformComponent.MoveInto(t);
                SetTransform(t);
                return t;
            }
            var c = (Component)Activator.CreateInstance(componentType, true);
            Cloning.FillSerializedDefaults(c, 0);
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour) Host.RegisterBehaviour((MonoBehaviour)c);
            return c;
        }

        public T GetComponent<T>()
        {
            Component c = GetComponent(typeof(T));
            return c == null ? default(T) : (T)(object)c;
        }
        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (!c.isDestroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (Component c in components)
                if (!c.isDestroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
            return null;
        }

        public T[] GetComponents<T>() { return Convert<T>(GetComponents(typeof(T))); }
        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponents<T>());
        }
        public Component[] GetComponents(Type type)
        {
            var list = new List<Component>();
            CollectOwn(type, list);
            return list.ToArray();
        }

        void CollectOwn(Type type, List<Component> list)
        {
            foreach (Component c in components)
                if (!c.isDestroyed && type.IsInstanceOfType(c)) list.Add(c);
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            Component c = GetComponentInChildren(typeof(T), includeInactive);
            return c == null ? default(T) : (T)(object)c;
        }
        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (includeInactive || activeInHierarchy)
            {
                Component own = GetComponent(type);
                if (own != null) return own;
            }
            foreach (Transform child in transformComponent.children.ToArray())
            {
                Component c = child.gameObject.GetComponentInChildren(type, includeInactive);
                if (c != null) return c;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return Convert<T>(GetComponentsInChildren(typeof(T), includeInactive)); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponentsInChildren<T>(includeInactive));
        }
        public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            CollectInChildren(type, includeInactive, list);
            return list.ToArray();
        }

        void CollectInChildren(Type type, bool includeInactive, List<Component> list)
        {
            if (includeInactive || activeInHierarchy) CollectOwn(type, list);
            foreach (Transform child in transformComponent.children)
                child.gameObject.CollectInChildren(type, includeInactive, list);
        }

        public T GetComponentInParent<T>()
        {
            Component c = GetComponentInParent(typeof(T));
            return c == null ? default(T) : (T)(object)c;
        }
        public Component GetComponentInParent(Type type)
        {
            for (Transform t = transformComponent; t != null; t = t.parentTransform)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                Component c = t.gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
        public T[] GetComponentsInParent<T>(bool includeInactive) { return Convert<T>(GetComponentsInParent(typeof(T), includeInactive)); }
        public Component[] GetComponentsInParent(Type type) { return GetComponentsInParent(type, false); }
        public Component[] GetComponentsInParent(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            for (Transform t = transformComponent; t != null; t = t.parentTransform)
                if (includeInactive || t.gameObject.activeInHierarchy) t.gameObject.CollectOwn(type, list);
            return list.ToArray();
        }

        static T[] Convert<T>(Component[] found)
        {
            var result = new T[found.Length];
            for (int i = 0; i < found.Length; i++) result[i] = (T)(object)found[i];
            return result;
        }

        // Messages: sent to the MonoBehaviours of an active GameObject, disabled ones included, as Unity does.
        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = activeInHierarchy && Lifecycle.SendMessageTo(this, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool received = Broadcast(methodName, parameter);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        bool Broadcast(string methodName, object parameter)
        {
            if (!activeInHierarchy) return false;
            bool received = Lifecycle.SendMessageTo(this, methodName, parameter);
            foreach (Transform child in transformComponent.children.ToArray())
                received |= child.gameObject.Broadcast(methodName, parameter);
            return received;
        }

        // Finding
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.Contains("/"))
            {
                bool fromRoot = name.StartsWith("/");
                string path = fromRoot ? name.Substring(1) : name;
                int slash = path.IndexOf('/');
                string first = slash < 0 ? path : path.Substring(0, slash);
                string rest = slash < 0 ? null : path.Substring(slash + 1);
                foreach (GameObject go in Host.LiveGameObjects())
                {
                    if (go.name != first || !go.activeInHierarchy) continue;
                    if (fromRoot && go.transform.parent != null) continue;
                    if (rest == null) return go;
                    Transform found = go.transform.Find(rest);
                    if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
                }
                return null;
            }
            foreach (GameObject go in Host.LiveGameObjects())
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        internal override void DestroyNow() { Lifecycle.DestroyGameObject(this); }

        internal override Object CloneForInstantiate(Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            return Cloning.CloneGameObject(this, parent, worldSpace, position, rotation);
        }

        // A primitive: mesh (unit bounds), MeshRenderer with the default Standard material, and a Collider.
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            // Unity gives each primitive real geometry and a collider of its own kind: a
            // BoxCollider, SphereCollider or CapsuleCollider, or a MeshCollider for Plane and
            // Quad. This stub gives every primitive an empty mesh with unit bounds and a plain
            // Collider.
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = type.ToString(), bounds = new Bounds(Vector3.zero, Vector3.one) };
            var material = new Material(Shader.Find("Standard")) { name = "Default-Material" };
            material.color = Color.white;
            go.AddComponent<MeshRenderer>().sharedMaterial = material;
            go.AddComponent<Collider>();
            return go;
        }

        internal string sceneName = SceneManagement.SceneManager.buildingScene;

        public SceneManagement.Scene scene { get { return new SceneManagement.Scene(sceneName); } }
    }
}
