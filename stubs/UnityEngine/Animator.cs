// Part of the stand-in for the Unity engine. No animation is played: the animator holds its controller's parameters
// (given by the host, Host.SetAnimatorParameters) and their values.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        AnimatorControllerParameter[] controllerParameters = new AnimatorControllerParameter[0];
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public AnimatorControllerParameter[] parameters { get { return (AnimatorControllerParameter[])controllerParameters.Clone(); } }

        /// <summary>
        /// Unlike Unity, which reads the parameters from the assigned controller, this list starts
        /// empty, so until the host calls this, each Set or Get only logs that the parameter does
        /// not exist.
        /// </summary>
        internal void SetParameters(AnimatorControllerParameter[] parameters)
        {
            controllerParameters = (AnimatorControllerParameter[])parameters.Clone();
            values.Clear();
            foreach (AnimatorControllerParameter p in controllerParameters)
                values[p.name] = p.type == AnimatorControllerParameterType.Float ? (object)p.defaultFloat
                    : p.type == AnimatorControllerParameterType.Int ? (object)p.defaultInt : p.defaultBool;
        }

        public void SetBool(string name, bool value) { Set(name, value); }
        public void SetFloat(string name, float value) { Set(name, value); }
        public void SetInteger(string name, int value) { Set(name, value); }
        public bool GetBool(string name) { object v = Get(name); return v is bool && (bool)v; }
        public float GetFloat(string name) { object v = Get(name); return v is float ? (float)v : 0f; }
        public int GetInteger(string name) { object v = Get(name); return v is int ? (int)v : 0; }

        void Set(string name, object value)
        {
            if (!values.ContainsKey(name)) { Debug.LogWarning("Parameter '" + name + "' does not exist."); return; }
            values[name] = value;
        }

        object Get(string name)
        {
            object v;
            if (!values.TryGetValue(name, out v)) Debug.LogWarning("Parameter '" + name + "' does not exist.");
            return v;
        }
    }
}
