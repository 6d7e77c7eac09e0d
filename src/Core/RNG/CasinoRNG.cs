using System.Security.Cryptography;

namespace LionOfNemea.Core.RNG
{
    /// <summary>
    /// The game's random numbers, from the system's cryptographic generator (thread-safe).
    /// </summary>
    public static class CasinoRNG
    {
        private const int FloatSteps = 1 << 24;

        /// <summary>
        /// A number from min to max, both included.
        /// </summary>
        public static int GetNumber(int min, int max)
        {
            return RandomNumberGenerator.GetInt32(min, max + 1);
        }

        /// <summary>
        /// A number from min up to max, max excluded.
        /// </summary>
        public static int GetNumberRange(int min, int max)
        {
            return RandomNumberGenerator.GetInt32(min, max);
        }

        /// <summary>
        /// A float from min up to max, max excluded.
        /// </summary>
        public static float GetNumberRangeF(float min, float max)
        {
            return min + (max - min) * RandomNumberGenerator.GetInt32(FloatSteps) / FloatSteps;
        }
    }
}
