/*
 * Counter-mode transform behind ICryptoTransform: each 16-byte input block is XORed with a
 * keystream block that the IAesCounterBlock provider fills for a running block index.
 * TransformBlock handles whole blocks and moves the index forward in _lastBlock;
 * TransformFinalBlock carries on from that index for the remaining bytes. Because XOR with the
 * same keystream undoes itself, one transform both encrypts and decrypts. Disposing it disposes
 * the block provider.
 */
using SyveVik.Devices.Cryptography.Blocks;
using System;
using System.Buffers.Binary;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace SyveVik.Devices.Cryptography
{

    public class ESeriesCryptoTransform : ICryptoTransform, IDisposable
    {
        public int InputBlockSize => _blockProvider.BlockSize;
        public int OutputBlockSize => _blockProvider.BlockSize;
        public bool CanTransformMultipleBlocks { get; } = true;
        public bool CanReuseTransform { get; } = true;

        /// <summary>
        /// Next block index; TransformBlock advances it and TransformFinalBlock resets it to 0.
        /// </summary>
        int _lastBlock;

        private IAesCounterBlock _blockProvider;

        public ESeriesCryptoTransform(IAesCounterBlock blockProvider)
        {
            _blockProvider = blockProvider ?? throw new ArgumentNullException(nameof(blockProvider));
        }

        public void Dispose()
        {
            _blockProvider.Dispose();
        }

        public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            if (inputBuffer == null)
                throw new ArgumentNullException(nameof(inputBuffer));

            if (outputBuffer == null)
                throw new ArgumentNullException(nameof(outputBuffer));

            if (inputOffset < 0)
                throw new ArgumentOutOfRangeException(nameof(inputOffset));

            // Only whole blocks are accepted here; partial trailing bytes belong to
            // TransformFinalBlock.
            if (inputCount <= 0 || inputCount % InputBlockSize != 0 || inputCount > inputBuffer.Length)
                throw new ArgumentException(nameof(inputCount));

            if (inputBuffer.Length - inputCount < inputOffset)
                throw new ArgumentException(nameof(inputCount));

            int blocks = inputCount / InputBlockSize;
            int firstBlock = _lastBlock;

            Span<byte> keyStream = stackalloc byte[16];

            for (int i = 0; i < blocks; i++)
            {
                // Counter indexes continue from the previous call. On a fresh transform, 3 blocks use
                // counters 0, 1 and 2 and _lastBlock ends at 3, ready for TransformFinalBlock.
                _lastBlock = firstBlock + i;
                int o = i * InputBlockSize;
                _blockProvider.FillWithBlock(_lastBlock++, keyStream);
                // Viewing the 16 keystream bytes as two ulongs lets each block be XORed in two
                // 64-bit operations.
                var keystreamBytes = MemoryMarshal.Cast<byte, ulong>(keyStream);
                unsafe
                {
                    // Pins both buffers so the 16 bytes at each block offset can be read and
                    // written as ulongs.
                    fixed (byte* ptrToOutput = &outputBuffer[outputOffset + o])
                    fixed (byte* tChunk = &inputBuffer[inputOffset + o])
                    {
                        ulong* outputPtr = (ulong*)ptrToOutput;
                        ulong* chunkPtr = (ulong*)tChunk;
                        *outputPtr = keystreamBytes[0] ^ *chunkPtr;
                        outputPtr[1] = keystreamBytes[1] ^ chunkPtr[1];
                    }
                }
            }
            // Reports all input as processed, since inputCount is a whole number of blocks.
            return blocks * InputBlockSize;
        }

        public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
        {
            if (inputBuffer == null)
                throw new ArgumentNullException(nameof(inputBuffer));
            if (inputOffset < 0)
                throw new ArgumentOutOfRangeException("Cannot specify a negative input offset", nameof(inputOffset));
            if (inputCount < 0 || inputCount > inputBuffer.Length)
                throw new ArgumentException("Input count is out of bounds", nameof(inputCount));
            if (inputBuffer.Length - inputCount < inputOffset)
                throw new ArgumentException("Count exceeds available space");

            // A new 16-byte keystream block is produced for every 16 bytes of input.
            // Zero bytes return an empty array.
            Span<byte> b = stackalloc byte[16];
            // Example: after two TransformBlock blocks, 20 final bytes use index 2 for bytes 0 to
            // 15 and index 3 for bytes 16 to 19.
            _blockProvider.FillWithBlock(_lastBlock++, b);

            byte[] result = new byte[inputCount];
            for (int i = 0; i < inputCount; i++)
            {
                if (i > 0 && i % 16 == 0)
                    _blockProvider.FillWithBlock(_lastBlock++, b);
                result[i] = (byte)(b[i % 16] ^ inputBuffer[inputOffset + i]);
            }
            // Resetting lets the reused transform start the next message from index 0 again.
            _lastBlock = 0;
            return result;
        }
    }
}
