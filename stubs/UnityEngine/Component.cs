// Part of the stand-in for the Unity engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go == null ? null : go.transform; } }

        internal override string GetObjectName() { return go == null ? "" : go.name; }
        internal override void SetObjectName(string value) { if (go != null) go.name = value; }

        public string tag { get { return go.tag; } set { go.tag = value; } }
        public bool CompareTag(string tag) { return go.CompareTag(tag); }

        /// <summary>
        /// Unlike Unity's Component, this stub has no TryGetComponent.
        /// </summary>
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public Component GetComponent(string type) { return go.GetComponent(type); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public void GetComponents<T>(List<T> results) { go.GetComponents(results); }
        public Component[] GetComponents(Type type) { return go.GetComponents(type); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return go.GetComponentInChildren<T>(includeInactive); }
        public Component GetComponentInChildren(Type t) { return go.GetComponentInChildren(t); }
        public Component GetComponentInChildren(Type t, bool includeInactive) { return go.GetComponentInChildren(t, includeInactive); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { go.GetComponentsInChildren(includeInactive, results); }
        public Component[] GetComponentsInChildren(Type t) { return go.GetComponentsInChildren(t); }
        public Component[] GetComponentsInChildren(Type t, bool includeInactive) { return go.GetComponentsInChildren(t, includeInactive); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
        public Component GetComponentInParent(Type t) { return go.GetComponentInParent(t); }
        public T[] GetComponentsInParent<T>() { return go.GetComponentsInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool includeInactive) { return go.GetComponentsInParent<T>(includeInactive); }
        public Component[] GetComponentsInParent(Type t, bool includeInactive = false) { return go.GetComponentsInParent(t, includeInactive); }

        public void SendMessage(string methodName) { go.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
        public void BroadcastMessage(string methodName) { go.BroadcastMessage(methodName); }
        public void BroadcastMessage(string methodName, object parameter) { go.BroadcastMessage(methodName, parameter); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { go.BroadcastMessage(methodName, options); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { go.BroadcastMessage(methodName, parameter, options); }

        // Called when the GameObject becomes active in the hierarchy, or inactive; Behaviour handles messages.
        internal virtual void OnHierarchyActivated() { }
        internal virtual void OnHierarchyDeactivated() { }
        // Called when the component is destroyed, after it was deactivated; Behaviour sends OnDestroy.
        internal virtual void OnComponentDestroyed() { }

        internal override void DestroyNow() { Lifecycle.DestroyComponent(this); }

        internal override Object CloneForInstantiate(Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            var clone = (GameObject)Cloning.CloneGameObject(go, parent, worldSpace, position, rotation);
            return clone.components[go.components.IndexOf(this)];
        }
    }
}
