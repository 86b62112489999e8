// Part of the stand-in for the Unity engine. Real bundles are an engine format; the stand-in reads a
// placeholder bundle instead: a UTF-8 text file whose first line is "AssetBundle" and whose further
// lines each name one asset (e.g. "assets/models/cube.prefab"). Each asset loads as a blank
// GameObject named after the file name without extension.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        const string Magic = "AssetBundle";
        readonly List<string> names = new List<string>();
        readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        bool unloaded;

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            if (binary == null) return null;
            string[] lines = Encoding.UTF8.GetString(binary).Replace("\r", "").Split('\n');
            if (lines[0].Trim() != Magic)
            {
                Debug.LogError("Failed to read data for the AssetBundle.");
                return null;
            }
            var bundle = new AssetBundle();
            for (int i = 1; i < lines.Length; i++)
                if (lines[i].Trim().Length > 0) bundle.names.Add(lines[i].Trim().ToLowerInvariant());
            return bundle;
        }

        public static AssetBundle LoadFromFile(string path)
        {
            return File.Exists(path) ? LoadFromMemory(File.ReadAllBytes(path)) : null;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            var request = new AssetBundleCreateRequest(LoadFromFile(path));
            request.Complete();
            return request;
        }

        public string[] GetAllAssetNames()
        {
            return unloaded ? new string[0] : names.ToArray();
        }

        // A name matches the full asset path or the file name without extension, ignoring case.
        string Find(string name)
        {
            if (unloaded || name == null) return null;
            string lower = name.ToLowerInvariant();
            foreach (string n in names)
                if (n == lower || Path.GetFileNameWithoutExtension(n) == lower) return n;
            return null;
        }

        public bool Contains(string name) { return Find(name) != null; }

        public Object LoadAsset(string name)
        {
            string n = Find(name);
            if (n == null) return null;
            Object asset;
            if (!loaded.TryGetValue(n, out asset) || !asset)
            {
                var go = new GameObject(Path.GetFileNameWithoutExtension(n));
                Host.UnregisterGameObject(go);
                asset = go;
                loaded[n] = asset;
            }
            return asset;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
                foreach (Object asset in loaded.Values) DestroyImmediate(asset);
            loaded.Clear();
            unloaded = true;
        }
    }
}
