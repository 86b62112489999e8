// Part of the stand-in for the Unity engine. A placeholder: a shader is only its name (nothing is compiled or drawn);
// like an asset it outlives Host.Reset.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> propertyIds = new Dictionary<string, int>();
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        Shader() { Host.UnregisterObject(this); }

        // The placeholder shader of that name (the same object while it lives).
        public static Shader Find(string name)
        {
            lock (shaders)
            {
                Shader shader;
                // Any name gets a placeholder here; Unity's Find returns null for a name no shader
                // has.
                if (!shaders.TryGetValue(name, out shader) || shader == null)
                {
                    shader = new Shader { name = name };
                    shaders[name] = shader;
                }
                return shader;
            }
        }

        public static int PropertyToID(string name)
        {
            lock (propertyIds)
            {
                int id;
                if (!propertyIds.TryGetValue(name, out id))
                {
                    id = propertyIds.Count + 1;
                    propertyIds[name] = id;
                }
                return id;
            }
        }

        static readonly System.Collections.Generic.Dictionary<string, object> globals = new System.Collections.Generic.Dictionary<string, object>();

        public static void SetGlobalVector(string name, Vector4 value) { globals[name] = value; }
        public static void SetGlobalColor(string name, Color value) { globals[name] = value; }
        public static void SetGlobalFloat(string name, float value) { globals[name] = value; }
        public static void SetGlobalTexture(string name, Texture value) { globals[name] = value; }

        /// <summary>
        /// A name set by SetGlobalColor reads as zero here; in Unity colors and vectors share one
        /// global property.
        /// </summary>
        public static Vector4 GetGlobalVector(string name) { object v; return globals.TryGetValue(name, out v) && v is Vector4 ? (Vector4)v : Vector4.zero; }
        public static float GetGlobalFloat(string name) { object v; return globals.TryGetValue(name, out v) && v is float ? (float)v : 0f; }
        public static Texture GetGlobalTexture(string name) { object v; return globals.TryGetValue(name, out v) ? v as Texture : null; }
    }
}
