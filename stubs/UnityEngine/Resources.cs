// Part of the stand-in for the Unity engine. Load reads <Application.dataPath>/Resources/<path>.<ext>:
// a TextAsset from any file, a ScriptableObject from a .json file; a Shader is a placeholder of that name.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        public static AsyncOperation UnloadUnusedAssets()
        {
            GC.Collect();
            var operation = new AsyncOperation();
            operation.Complete();
            return operation;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            // Any path gives a placeholder shader here; Unity returns null where no such shader
            // asset exists.
            if (systemTypeInstance == typeof(Shader)) return Shader.Find(path);
            string folder = Path.Combine(Path.Combine(Application.dataPath ?? "", "Resources"), Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(folder)) return null;
            foreach (string file in Directory.GetFiles(folder, Path.GetFileName(path) + ".*"))
            {
                Object asset = null;
                if (typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance) && file.EndsWith(".json"))
                {
                    asset = ScriptableObject.CreateInstance(systemTypeInstance);
                    JsonUtility.FromJsonOverwrite(File.ReadAllText(file), asset);
                }
                else if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) asset = new TextAsset(File.ReadAllBytes(file));
                else if (systemTypeInstance == typeof(Font)) asset = new Font();
                // Other types, such as textures, load nothing here and Load returns null, where
                // Unity would load the asset.
                if (asset != null)
                {
                    asset.name = Path.GetFileName(path);
                    return asset;
                }
            }
            return null;
        }

        // A built-in font is a placeholder font of that name.
        public static T GetBuiltinResource<T>(string path) where T : Object
        {
            if (typeof(T) != typeof(Font)) return null;
            return new Font { name = path } as T;
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return Host.FindObjects(typeof(T), true).ConvertAll(o => (T)o).ToArray();
        }
    }
}
