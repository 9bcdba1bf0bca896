// Stand-in for the Unity engine (UnityEngine.Random): plain random numbers written for this project.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random rng = new System.Random();

        // Restarts the sequence from a fixed seed (the tests use it for repeatable runs).
        internal static void Seed(int seed)
        {
            rng = new System.Random(seed);
        }

        // A number in [0, 1], both ends included.
        public static float value => rng.Next(0, (1 << 24) + 1) / (float)(1 << 24);

        // min included, max excluded; equal bounds give min.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive > minInclusive)
            {
                return rng.Next(minInclusive, maxExclusive);
            }
            if (maxExclusive == minInclusive)
            {
                return minInclusive;
            }
            return rng.Next(maxExclusive + 1, minInclusive + 1);
        }

        // Both ends included.
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }
    }
}
