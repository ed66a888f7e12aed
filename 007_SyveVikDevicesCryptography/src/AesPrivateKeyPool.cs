using Microsoft.Extensions.ObjectPool;
using Microsoft.Extensions.Options;

namespace SyveVik.Devices.Cryptography
{
    /// <summary>
    /// Rents and returns AesPrivateKey holders through an ObjectPool driven by the given policy.
    /// </summary>
    public class AesPrivateKeyPool
    {
        /// <summary>
        /// Uses the shared ArrayPool and a limit of 16 available keys.
        /// </summary>
        public static readonly AesPrivateKeyPool Default = new AesPrivateKeyPool(
            new DefaultObjectPoolProvider(),
            new AesPrivateKeyPooledObjectPolicy(Options.Create(new AesPrivateKeyPoolOptions())));

        private readonly ObjectPool<AesPrivateKey> _pool;

        public AesPrivateKeyPool(ObjectPoolProvider provider, IPooledObjectPolicy<AesPrivateKey> policy)
        {
            _pool = provider.Create(policy);
        }

        public AesPrivateKey Rent() => _pool.Get();
        /// <summary>
        /// Returning hands the key back to the object pool so a later rent can reuse it.
        /// </summary>
        public void Return(AesPrivateKey key) => _pool.Return(key);
    }
}
