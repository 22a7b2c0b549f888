// Stand-in for Unity's Random (the Unity engine is not here): seedable random numbers from one generator.

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random rng = new System.Random();

        // Restarts the sequence; the same seed gives the same numbers.
        public static void InitState(int seed)
        {
            rng = new System.Random(seed);
        }

        // A float in 0..1, both ends included.
        public static float value => (float)(rng.Next() / (double)(int.MaxValue - 1));

        // A float between min and max, both included.
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        // An int from min up to max, max excluded; min when they are equal. When min > max the
        // result lies in (max, min].
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive)
                return (int)(minInclusive + (long)(rng.NextDouble() * ((long)maxExclusive - minInclusive)));
            if (minInclusive > maxExclusive)
                return (int)(minInclusive - (long)(rng.NextDouble() * ((long)minInclusive - maxExclusive)));
            return minInclusive;
        }
    }
}
