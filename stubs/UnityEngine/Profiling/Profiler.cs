// Part of the stand-in for the Unity engine. The mono sizes are the runtime's own (used: the managed
// heap, heap: the process's working set); a texture takes 4 bytes a pixel, other objects hold no native memory.
namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static long GetMonoUsedSizeLong()
        {
            return System.GC.GetTotalMemory(false);
        }

        public static long GetMonoHeapSizeLong()
        {
            return System.Diagnostics.Process.GetCurrentProcess().WorkingSet64;
        }

        public static int GetRuntimeMemorySize(Object o)
        {
            var texture = o as Texture;
            return texture != null ? texture.width * texture.height * 4 : 0;
        }
    }
}
