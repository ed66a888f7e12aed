/*
 * Produces counter-mode keystreams: it rents pooled memory, fills it block by block from counter
 * blocks seeded with the initial counter and built over the supplied transform, and returns an
 * owner that wipes the buffer on dispose. The counter blocks are disposed before the keystream is
 * returned, so only the memory outlives the call.
 */
using System;
using System.Buffers;
using System.Security.Cryptography;
using SyveVik.Devices.Cryptography.Blocks;

namespace SyveVik.Devices.Cryptography.KeyStream
{
    public class KeyStreamFactory : IKeyStreamFactory
    {
        public static KeyStreamFactory Default { get; } = new KeyStreamFactory();
        private readonly MemoryPool<byte> _memoryPool;

        public KeyStreamFactory(MemoryPool<byte> memoryPool = null)
        {
            this._memoryPool = memoryPool ?? MemoryPool<byte>.Shared;
        }

        public IMemoryOwner<byte> CreateKeyStream(ICryptoTransform transform, Span<byte> initialCounter, int messageLength)
        {
            // Rounds up to whole blocks: 20 bytes give 2 blocks and a 32-byte keystream; 0 bytes
            // give none.
            int numBlocks = messageLength / 16;
            if (messageLength % 16 > 0) numBlocks++;
            var store = _memoryPool.Rent(numBlocks * 16);
            var streamSpan = store.Memory.Span;
            using (IAesCounterBlock store2 = new SeededAesCounterBlock(initialCounter))
            using (IAesCounterBlock counter = new AesEncryptingCounterBlock(transform, in store2))
            {
                for (int i = 0; i < numBlocks; i++)
                {
                    counter.FillWithBlock(i, streamSpan.Slice(i * 16, 16));
                }
            }
            return new KeyStream(store, numBlocks * 16);
        }

        private struct KeyStream : IMemoryOwner<byte>
        {
            public Memory<byte> Memory { get; }
            private readonly IMemoryOwner<byte> _store;

            public KeyStream(IMemoryOwner<byte> store, int used)
            {
                this._store = store;
                // Pools may hand out more than asked, so Memory is cut to the block-rounded
                // length.
                this.Memory = _store.Memory.Slice(0, used);
            }

            public void Dispose()
            {
                _store.Memory.Span.Clear();
                _store.Dispose();
            }
        }
    }
}
