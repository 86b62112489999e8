// Part of the stand-in for the Unity engine. Find gives a placeholder shader of the given name.
namespace UnityEngine
{
    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }

        static readonly System.Collections.Generic.Dictionary<string, object> globals = new System.Collections.Generic.Dictionary<string, object>();

        public static void SetGlobalVector(string name, Vector4 value) { globals[name] = value; }
        public static void SetGlobalColor(string name, Color value) { globals[name] = value; }
        public static void SetGlobalFloat(string name, float value) { globals[name] = value; }
        public static void SetGlobalTexture(string name, Texture value) { globals[name] = value; }

        public static Vector4 GetGlobalVector(string name) { object v; return globals.TryGetValue(name, out v) && v is Vector4 ? (Vector4)v : Vector4.zero; }
        public static Color GetGlobalColor(string name) { object v; return globals.TryGetValue(name, out v) && v is Color ? (Color)v : default(Color); }
        public static float GetGlobalFloat(string name) { object v; return globals.TryGetValue(name, out v) && v is float ? (float)v : 0f; }
        public static Texture GetGlobalTexture(string name) { object v; return globals.TryGetValue(name, out v) ? v as Texture : null; }
    }
}
