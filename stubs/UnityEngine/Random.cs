// Part of the stand-in for the Unity engine.
namespace UnityEngine
{
    // Seeded so that runs repeat; Host.Reset re-seeds it.
    public static class Random
    {
        static System.Random rng = new System.Random(0);

        public static void InitState(int seed) { rng = new System.Random(seed); }

        public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (max < min) return max + 1 + rng.Next(min - max);
            return rng.Next(min, max);
        }
    }
}
