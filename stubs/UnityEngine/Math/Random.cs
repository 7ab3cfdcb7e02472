// Stand-in for UnityEngine.Random (Unity engine).

namespace UnityEngine
{
    public static class Random
    {
        static System.Random s_Rng = new System.Random();

        /// <summary>
        /// NextDouble stays below 1, so unlike Unity's inclusive float range this never aims at
        /// maxInclusive itself.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (maxInclusive - minInclusive) * (float)(s_Rng.NextDouble());

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            if (minInclusive < maxExclusive) return s_Rng.Next(minInclusive, maxExclusive);
            return maxExclusive + 1 + s_Rng.Next(minInclusive - maxExclusive);
        }
    }
}
