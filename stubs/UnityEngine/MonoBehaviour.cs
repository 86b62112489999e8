// Part of the stand-in for the Unity engine.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's MonoBehaviour, this stub has no InvokeRepeating or StopAllCoroutines; Invoke,
    /// CancelInvoke and IsInvoking are its only ways to schedule a call by name.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            return Coroutines.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Messages.FindWithParameterCount(GetType(), methodName, value == null ? 0 : 1)
                ?? Messages.FindWithParameterCount(GetType(), methodName, 1);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
            var routine = (IEnumerator)m.Invoke(this, args);
            return Coroutines.Start(this, routine, methodName);
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null) Coroutines.Stop(routine); }
        public void StopCoroutine(IEnumerator routine) { if (routine != null) Coroutines.StopByRoutine(this, routine); }
        public void StopCoroutine(string methodName) { Coroutines.StopByName(this, methodName); }

        public void Invoke(string methodName, float time) { Host.AddInvoke(this, methodName, time, -1f); }
        public void CancelInvoke() { Host.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { Host.CancelInvoke(this, methodName); }
        public bool IsInvoking() { return Host.IsInvoking(this, null); }
        public bool IsInvoking(string methodName) { return Host.IsInvoking(this, methodName); }

        public static void print(object message) { Debug.Log(message); }
    }
}
