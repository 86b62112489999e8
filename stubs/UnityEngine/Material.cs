// Part of the stand-in for the Unity engine. Keeps the shader, properties, keywords and tags set on it so they can
// be read back; a property counts as present (HasProperty) once it has a value, as in a saved material asset.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<int, object> properties = new Dictionary<int, object>();
        readonly List<string> keywords = new List<string>();
        readonly Dictionary<string, string> tags = new Dictionary<string, string>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = "";
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            renderQueue = source.renderQueue;
            foreach (KeyValuePair<int, object> p in source.properties) properties[p.Key] = p.Value;
            keywords.AddRange(source.keywords);
            foreach (KeyValuePair<string, string> t in source.tags) tags[t.Key] = t.Value;
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public void EnableKeyword(string keyword) { if (!keywords.Contains(keyword)) keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return keywords.Contains(keyword); }

        public bool HasProperty(string name) { return HasProperty(Shader.PropertyToID(name)); }
        public bool HasProperty(int nameID) { return properties.ContainsKey(nameID); }

        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public void SetFloat(int nameID, float value) { properties[nameID] = value; }
        public void SetInt(string name, int value) { SetFloat(name, value); }
        public void SetInt(int nameID, int value) { SetFloat(nameID, value); }
        public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
        public void SetColor(int nameID, Color value) { properties[nameID] = value; }
        public void SetVector(string name, Vector4 value) { SetVector(Shader.PropertyToID(name), value); }
        public void SetVector(int nameID, Vector4 value) { properties[nameID] = value; }
        public void SetMatrix(string name, Matrix4x4 value) { SetMatrix(Shader.PropertyToID(name), value); }
        public void SetMatrix(int nameID, Matrix4x4 value) { properties[nameID] = value; }
        public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }
        public void SetTexture(int nameID, Texture value) { properties[nameID] = value; }

        public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
        public float GetFloat(int nameID) { object v; return properties.TryGetValue(nameID, out v) && v is float ? (float)v : 0f; }
        public int GetInt(string name) { return (int)GetFloat(name); }
        public int GetInt(int nameID) { return (int)GetFloat(nameID); }
        public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
        public Color GetColor(int nameID) { return GetVector(nameID); }
        public Vector4 GetVector(string name) { return GetVector(Shader.PropertyToID(name)); }
        public Vector4 GetVector(int nameID)
        {
            object v;
            if (!properties.TryGetValue(nameID, out v)) return Vector4.zero;
            if (v is Color) return (Color)v;
            return v is Vector4 ? (Vector4)v : Vector4.zero;
        }
        public Matrix4x4 GetMatrix(string name) { return GetMatrix(Shader.PropertyToID(name)); }
        public Matrix4x4 GetMatrix(int nameID) { object v; return properties.TryGetValue(nameID, out v) && v is Matrix4x4 ? (Matrix4x4)v : Matrix4x4.identity; }
        public Texture GetTexture(string name) { return GetTexture(Shader.PropertyToID(name)); }
        public Texture GetTexture(int nameID) { object v; return properties.TryGetValue(nameID, out v) ? v as Texture : null; }

        public void SetOverrideTag(string tag, string val) { tags[tag] = val; }
        /// <summary>
        /// searchFallbacks is ignored, and only tags set through SetOverrideTag are found, with an
        /// empty value counting as unset; Unity's GetTag also reads the shader's own tags.
        /// </summary>
        public string GetTag(string tag, bool searchFallbacks, string defaultValue)
        {
            string v;
            return tags.TryGetValue(tag, out v) && v != "" ? v : defaultValue;
        }

        /// <summary>
        /// Stored apart from the property table, so it is not tied to _MainTex as in Unity;
        /// mainTextureOffset and mainTextureScale are separate in the same way.
        /// </summary>
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureOffset { get; set; }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;

        /// <summary>
        /// Does nothing and always returns true; Unity's SetPass activates the shader pass for
        /// rendering and can return false.
        /// </summary>
        public bool SetPass(int pass) { return true; }
    }
}
