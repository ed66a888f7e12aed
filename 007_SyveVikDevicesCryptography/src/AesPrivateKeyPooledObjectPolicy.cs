/*
 * Pooled-object policy whose Create rents a key array from the configured ArrayPool, and whose
 * Return wipes each key before deciding whether the object pool may keep it.
 */
using System;
using Microsoft.Extensions.ObjectPool;
using Microsoft.Extensions.Options;

namespace SyveVik.Devices.Cryptography
{
    public class AesPrivateKeyPooledObjectPolicy : IPooledObjectPolicy<AesPrivateKey>
    {
        private readonly AesPrivateKeyPoolOptions _keyPoolOptions;
        private System.Buffers.ArrayPool<byte> _pool => _keyPoolOptions.ArrayPool;
        private int _createdCount = 0;

        public AesPrivateKeyPooledObjectPolicy(IOptions<AesPrivateKeyPoolOptions> keyPoolOptions)
        {
            _keyPoolOptions = keyPoolOptions.Value;
        }

        public AesPrivateKey Create()
        {
            var arr = _pool.Rent(16);
            AesPrivateKey key = new AesPrivateKey(Disposal, arr);
            return key;
        }
        public bool Return(AesPrivateKey obj)
        {
            obj.Clear();
            // Above MaxAvailableKeys the array goes back to the ArrayPool and false tells the
            // object pool to drop the key.
            if (_createdCount > _keyPoolOptions.MaxAvailableKeys)
            {
                _pool.Return(obj._segment.Array, false);
                System.Threading.Interlocked.Decrement(ref _createdCount);
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Dispose on a key lands here: the key is wiped but not put back into the object pool.
        /// </summary>
        public void Disposal(AesPrivateKey key)
        {
            Return(key);
        }
    }
}
