/*
 * Options for the key policy: the array source for keys and the retained-key limit.
 */
using System.Buffers;

namespace SyveVik.Devices.Cryptography
{
    public class AesPrivateKeyPoolOptions
    {
        public ArrayPool<byte> ArrayPool { get; set; } = ArrayPool<byte>.Shared;
        public int MaxAvailableKeys { get; set; } = 16;
    }
}
