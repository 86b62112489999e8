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
    }
}
