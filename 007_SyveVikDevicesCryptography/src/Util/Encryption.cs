/*
 * XORs a source span with a keystream into a destination, which both encrypts and decrypts in
 * counter mode. ApplyKeyStream picks word-sized XOR by native pointer size, 4 or 8 bytes, and any
 * other size throws. Key and destination must be at least as long as the source.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace SyveVik.Devices.Cryptography.Util
{
    public static class Encryption
    {
        public static void ApplyKeyStream(Span<byte> keyStream, ReadOnlySpan<byte> source, Span<byte> destination)
        {
            switch (IntPtr.Size)
            {
                case 4:
                    Encrypt32(keyStream, source, destination);
                    break;
                case 8:
                    Encrypt64(keyStream, source, destination);
                    break;
                default:
                    throw new InvalidOperationException("Wack native pointer size");
            }
        }


        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void Encrypt32(Span<byte> key, ReadOnlySpan<byte> src, Span<byte> dest)
        {
            // Example: 21 bytes give 5 uints covering 20 bytes, and the tail loop handles byte 20.
            var keyAligned = MemoryMarshal.Cast<byte, uint>(key);
            var destAligned = MemoryMarshal.Cast<byte, uint>(dest);
            var srcAligned = MemoryMarshal.Cast<byte, uint>(src);
            // The loop runs over the source word count, so extra key or destination words are left
            // untouched.
            for (int i = 0; i < srcAligned.Length; i++)
            {
                destAligned[i] = (uint)(keyAligned[i] ^ srcAligned[i]);
            }

            for (int i = srcAligned.Length * 4; i < src.Length; i++)
            {
                dest[i] = (byte)(key[i] ^ src[i]);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void Encrypt64(Span<byte> key, ReadOnlySpan<byte> src, Span<byte> dest)
        {
            // Example: 21 bytes give 2 ulongs covering 16 bytes, and the tail loop handles bytes
            // 16 to 20.
            var keyAligned = MemoryMarshal.Cast<byte, ulong>(key);
            var destAligned = MemoryMarshal.Cast<byte, ulong>(dest);
            var srcAligned = MemoryMarshal.Cast<byte, ulong>(src);

            for (int i = 0; i < srcAligned.Length; i++)
            {
                destAligned[i] = (ulong)(keyAligned[i] ^ srcAligned[i]);
            }

            for (int i = srcAligned.Length * 8; i < src.Length; i++)
            {
                dest[i] = (byte)(key[i] ^ src[i]);
            }
        }
    }
}
