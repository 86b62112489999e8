// Part of the stand-in for the Unity engine.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    // Unity's object lifecycle: Awake, OnEnable/OnDisable on activation, OnDestroy on destruction.
    internal static class Lifecycle
    {
        internal static void SendMessageSafe(Object target, string name) { Messages.Send(target, name); }

        internal static void SendAwake(Behaviour b) { Messages.Send(b, "Awake"); }

        internal static void Enable(Behaviour b)
        {
            b.enableSent = true;
            Messages.Send(b, "OnEnable");
        }

        internal static void Disable(Behaviour b)
        {
            b.enableSent = false;
            Messages.Send(b, "OnDisable");
        }

        // Start runs once, before the first Update; an IEnumerator Start runs as a coroutine.
        internal static void SendStart(MonoBehaviour b)
        {
            b.started = true;
            object result = Messages.Send(b, "Start");
            IEnumerator routine = result as IEnumerator;
            if (routine != null && b.isActiveAndEnabled) Coroutines.Start(b, routine, "Start");
        }

        internal static void ComponentAdded(Component c)
        {
            if (c.gameObject.activeInHierarchy) c.OnHierarchyActivated();
        }

        internal static void HierarchyActiveChanged(GameObject go, bool active)
        {
            if (active) Activate(go); else Deactivate(go);
        }

        static void Activate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c.isDestroyed || !go.activeInHierarchy) continue;
                c.OnHierarchyActivated();
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf && go.activeInHierarchy) Activate(child.gameObject);
        }

        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c.isDestroyed) continue;
                c.OnHierarchyDeactivated();
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null) Coroutines.StopAll(mb);
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        internal static void DestroyGameObject(GameObject go)
        {
            if (go.isDestroyed) return;
            if (go.activeInHierarchy) Deactivate(go);
            Transform parent = go.transform.parentTransform;
            DestroyHierarchy(go);
            if (parent != null) parent.children.Remove(go.transform);
        }

        static void DestroyHierarchy(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) TearDown(c);
            foreach (Transform child in go.transform.children.ToArray()) DestroyHierarchy(child.gameObject);
            foreach (Component c in go.components) c.isDestroyed = true;
            go.isDestroyed = true;
            Host.UnregisterGameObject(go);
        }

        static void TearDown(Component c)
        {
            if (c.isDestroyed) return;
            c.OnComponentDestroyed();
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                Coroutines.StopAll(mb);
                Host.CancelInvoke(mb, null);
                Host.UnregisterBehaviour(mb);
            }
        }

        internal static void DestroyComponent(Component c)
        {
            if (c.isDestroyed) return;
            if (c is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            TearDown(c);
            c.isDestroyed = true;
            c.gameObject.components.Remove(c);
        }

        // SendMessage: every MonoBehaviour on the GameObject with a method of that name receives it.
        internal static bool SendMessageTo(GameObject go, string methodName, object value)
        {
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.isDestroyed) continue;
                MethodInfo chosen = null;
                object[] args = null;
                foreach (MethodInfo m in Messages.Find(mb.GetType(), methodName))
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
                    {
                        if (chosen == null || value != null) { chosen = m; args = new[] { value }; }
                        if (value != null) break;
                    }
                    else if (ps.Length == 0 && (chosen == null || value == null))
                    {
                        chosen = m; args = null;
                        if (value == null) break;
                    }
                }
                if (chosen == null) continue;
                Messages.Invoke(chosen, mb, args);
                received = true;
            }
            return received;
        }
    }
}
