// Part of the stand-in for the Unity engine.
namespace UnityEngine
{
    // Seeded so that runs repeat; Host.Reset re-seeds it.
    public static class Random
    {
        static System.Random rng = new System.Random(0);
        static int currentSeed;

        public static void InitState(int seed) { currentSeed = seed; rng = new System.Random(seed); }
        public static int seed { get { return currentSeed; } set { InitState(value); } }

        public static float value { get { return (float)rng.NextDouble(); } }

        public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (max < min) return max + 1 + rng.Next(min - max);
            return rng.Next(min, max);
        }

        public static Vector3 insideUnitSphere { get { return onUnitSphere * Mathf.Pow(value, 1f / 3f); } }
        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = value * 2f * Mathf.PI;
                float r = Mathf.Sqrt(value);
                return new Vector2(Mathf.Cos(angle) * r, Mathf.Sin(angle) * r);
            }
        }
        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f);
                float angle = value * 2f * Mathf.PI;
                float r = Mathf.Sqrt(1f - z * z);
                return new Vector3(Mathf.Cos(angle) * r, Mathf.Sin(angle) * r, z);
            }
        }
        public static Quaternion rotation
        {
            get
            {
                float u1 = value, u2 = value * 2f * Mathf.PI, u3 = value * 2f * Mathf.PI;
                float a = Mathf.Sqrt(1f - u1), b = Mathf.Sqrt(u1);
                return new Quaternion(a * Mathf.Sin(u2), a * Mathf.Cos(u2), b * Mathf.Sin(u3), b * Mathf.Cos(u3));
            }
        }
    }
}
