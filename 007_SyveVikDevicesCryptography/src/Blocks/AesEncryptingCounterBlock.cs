/*
 * Produces keystream blocks by taking each block from an inner counter block and encrypting it
 * with the given transform, using one rented scratch buffer per instance.
 */
using System;
using System.Buffers;
using System.Security.Cryptography;

namespace SyveVik.Devices.Cryptography.Blocks
{
    /// <summary>
    /// A counter block that auto-encrypts the counter block and returns the resulting block
    /// </summary>
    public readonly struct AesEncryptingCounterBlock : IAesCounterBlock
    {
        private readonly ICryptoTransform _aes;
        private readonly IAesCounterBlock _counter;
        private readonly byte[] _encryptionBuffer;

        public AesEncryptingCounterBlock(ICryptoTransform aes, in IAesCounterBlock ctrBlock)
        {
            // The first 16 bytes take the plain counter block and the next 16 receive its
            // encrypted form; Dispose returns the buffer to the pool cleared.
            _encryptionBuffer = ArrayPool<byte>.Shared.Rent(32);
            _aes = aes; 
            _counter = ctrBlock;
        }
        
        /// <inheritdoc />       
        public void Dispose() => ArrayPool<byte>.Shared.Return(_encryptionBuffer, clearArray: true);

        /// <inheritdoc />
        public int BlockSize => _counter.BlockSize;

        /// <inheritdoc />
        public void FillWithBlock(int blockNumber, Span<byte> destination)
        {
            var bfView1 = new Span<byte>(_encryptionBuffer, 0, 16);
            var bfView2 = new Span<byte>(_encryptionBuffer, 16, 16);

            _counter.FillWithBlock(blockNumber, bfView1);
            _aes.TransformBlock(_encryptionBuffer, 0, 16, _encryptionBuffer, 16);
            
            // Only the 16 encrypted bytes are copied, so destination must hold at least 16 bytes.
            bfView2.CopyTo(destination);
        }
    }
}
