// Part of the stand-in for the Unity engine. This is a desktop player: there is no Java VM, so
// creating a Java object throws, as Unity does off Android.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            throw new Exception("AndroidJavaObject is not available on this platform: " + className);
        }

        public T Call<T>(string methodName, params object[] args) { throw new Exception("No Java VM"); }
        public T GetStatic<T>(string fieldName) { throw new Exception("No Java VM"); }
        public void Dispose() { }
        public T CallStatic<T>(string methodName, params object[] args) { throw new Exception("No Java VM"); }
    }
}
