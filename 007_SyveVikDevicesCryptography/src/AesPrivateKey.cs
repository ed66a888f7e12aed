/*
 * Holds a 16-byte AES key in a byte segment and exposes it as owned memory. Dispose passes the key
 * to the callback supplied at construction; with a null callback, as on EmptyKey, Dispose does
 * nothing.
 */
using System;
using System.Buffers;

namespace SyveVik.Devices.Cryptography
{
    public class AesPrivateKey : IMemoryOwner<byte>
    {
        public ArraySegment<byte> Key => _segment;
        public Memory<byte> Memory => _segment;

        public static AesPrivateKey EmptyKey { get; } = new AesPrivateKey(null, new ArraySegment<byte>(new byte[16]));

        private readonly Action<AesPrivateKey> _dispose;
        internal ArraySegment<byte> _segment;

        /// <summary>
        /// Rented arrays can be longer than 16 bytes, so the key covers only the first 16.
        /// </summary>
        internal AesPrivateKey(Action<AesPrivateKey> dispose, byte[] store)
        {
            _dispose = dispose;
            _segment = new ArraySegment<byte>(store, 0, 16);
        }

        internal AesPrivateKey(Action<AesPrivateKey> dispose, ArraySegment<byte> store)
        {
            _dispose = dispose;
            _segment = store;
        }

        internal void SetData(Span<byte> keyData)
        {
            if (keyData.Length < 16) throw new ArgumentOutOfRangeException();
            keyData.CopyTo(Memory.Span);
        }

        internal void Clear()
        {
            Array.Clear(_segment.Array, _segment.Offset, _segment.Count);
        }

        public void Dispose()
        {
            _dispose?.Invoke(this);
        }
    }
}
