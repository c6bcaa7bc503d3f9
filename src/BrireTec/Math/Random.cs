namespace BrireTec.Math
{
    /// <summary>
    /// A seeded random sequence shared by the whole game. resetSeed starts it over, so the same
    /// calls after a reset give the same numbers on every run.
    /// </summary>
    public static class Random
    {
        private const int SEED = 12345;

        private static System.Random _random = new System.Random(SEED);

        /// <summary>
        /// A whole number from min to max, both included. With max not above min it returns min.
        /// </summary>
        public static int randRange(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }
            return _random.Next(min, max + 1);
        }

        public static void resetSeed()
        {
            _random = new System.Random(SEED);
        }
    }
}
