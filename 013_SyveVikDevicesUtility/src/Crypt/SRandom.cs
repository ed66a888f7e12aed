using System;

namespace SyveVik.Devices.Utility.Crypt
{
    /// <summary>
    /// The shared random source of the device libraries. It is seeded unpredictably by the runtime
    /// and is safe to use from several threads at once.
    /// </summary>
    public static class SRandom
    {
        /// <summary>
        /// The shared <see cref="System.Random"/> instance.
        /// </summary>
        public static Random Random => Random.Shared;

        /// <summary>
        /// Returns a random double in [-1, 1).
        /// </summary>
        public static double NextDoubleSigned(this Random random)
        {
            return random.NextDouble() * 2.0 - 1.0;
        }
    }
}
