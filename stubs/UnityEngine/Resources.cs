// Part of the stand-in for the Unity engine.
using System;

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

        // Only shaders are found (a placeholder named by the path); other resources are not packed in this stand-in.
        public static T Load<T>(string path) where T : Object
        {
            return typeof(T) == typeof(Shader) ? (T)(Object)Shader.Find(path) : null;
        }
    }
}
