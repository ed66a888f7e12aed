using System;
using System.Security.Cryptography;

namespace SyveVik.Devices.Cryptography.AlgProviders
{
    /// <summary>
    /// Options for managing the creation of aes algorithm objects in a pool
    /// </summary>
    public class AesAlgorithmPoolingOptions
    {
        /// <summary>
        /// A factor delegate that can create an AES object on-demand
        /// </summary>
        public Func<Aes> AlgorithmFactory { get; set; } = StandardAesProviders.ManagedAesFactory;
        
        /// <summary>
        /// Value indicating the maximum number of objects to be created before destroying instead of returning to the pool
        /// </summary>
        public int MaxObjects { get; set; } = 10;
        
        /// <summary>
        /// Value indicating whether or not to enable logging
        /// </summary>
        public bool EnableLogging { get; set; } = false;
    }
}
