using System;
using System.Security.Cryptography;
using Microsoft.Extensions.ObjectPool;
using Microsoft.Extensions.Options;

namespace SyveVik.Devices.Cryptography.AlgProviders
{
    /// <summary>
    /// Static instance of a default pool for AES
    /// </summary>
    public class AesPool : ObjectPool<Aes>
    {
        /// <summary>
        /// Lazy defaults to thread-safe creation, so every caller shares a single default pool.
        /// </summary>
        private static readonly Lazy<AesPool> _default = new Lazy<AesPool>(() => new AesPool());
        
        private readonly ObjectPool<Aes> _pool;

        public static AesPool Default { get => _default.Value; }

        /// <summary>
        /// Default constructor for an aes algorithm pool
        /// </summary>
        public AesPool()
        {
            // This uses the default options: managed AES objects, at most 10, no logging.
            _pool = new DefaultObjectPool<Aes>(new AesAlgorithmPooledObjectPolicy(Options.Create(new AesAlgorithmPoolingOptions())));
        }
        
        /// <summary>
        /// Constructor for AES algorithm pool with a logging-provider and policy
        /// </summary>
        /// <param name="provider">The object pool provider to be used for generating this pool</param>
        /// <param name="pooledObjectPolicy">The object policy to be used when interacting with this pool</param>
        public AesPool(ObjectPoolProvider provider, AesAlgorithmPooledObjectPolicy pooledObjectPolicy)
        {
            // The policy decides whether returned objects are kept or destroyed.
            _pool = provider.Create(pooledObjectPolicy);
        }
        
        /// <inheritdoc />
        public override Aes Get()
        {
            // When the pool is empty, the policy creates a new AES object.
            return _pool.Get();
        }

        /// <inheritdoc />
        public override void Return(Aes obj)
        {
            // The policy may dispose the object here, so callers must not use it after returning
            // it.
            _pool.Return(obj);
        }
    }
}
