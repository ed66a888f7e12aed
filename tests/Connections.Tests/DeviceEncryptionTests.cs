/*
 * Checks the device AES-CTR encryption against the NIST counter-mode vector, and the pools behind
 * it. The first tests go through DeviceEncryptorFactory and ConfiguredTransformFactory, which get
 * the device's key from a key provider. Another test builds the bare counter transform by hand to
 * see how it keeps its counter between calls. Wrong keys, wrong counters and bad key input must
 * fail, and the pools are checked for how many algorithms they keep and for wiping returned key
 * memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SyveVik.Devices.Cryptography;
using SyveVik.Devices.Cryptography.AlgProviders;
using SyveVik.Devices.Cryptography.Blocks;
using SyveVik.Devices.Cryptography.Device.Encryption;
using SyveVik.Devices.Cryptography.Device.KeyProviders;
using SyveVik.Devices.Cryptography.Device.Transform;

namespace Connections.Tests
{
    /// <summary>
    /// The device encryptor, its key providers, counter blocks, key stream and pools.
    /// </summary>
    public class DeviceEncryptionTests
    {
        private static byte[] Hex(string hex) => Convert.FromHexString(hex);

        // NIST SP 800-38A F.5.1 (CTR-AES128): the initial counter's last 32 bits count up per block.
        private const string NistKey = "2b7e151628aed2a6abf7158809cf4f3c";
        private const string NistCounter = "f0f1f2f3f4f5f6f7f8f9fafbfcfdfeff";
        /// <summary>
        /// Plain and cipher text are 64 bytes each, four AES blocks; the tests take 61-byte
        /// prefixes to reach a partial last block.
        /// </summary>
        private const string NistPlain = "6bc1bee22e409f96e93d7e117393172aae2d8a571e03ac9c9eb76fac45af8e5130c81c46a35ce411e5fbc1191a0a52eff69f2445df4f9b17ad2b417be66c3710";
        private const string NistCipher = "874d6191b620e3261bef6864990db6ce9806f66b7970fdff8617187bb9fffdff5ae4df3edbd5d35e5b4f09020db03eab1e031dda2fbe03d1792170a0f3009cee";

        [Fact]
        public async Task Encryptor_from_key_provider_gives_AES_CTR_and_decrypts_back()
        {
            // The provider holds each device's key as base64, so the raw key bytes are encoded
            // before they are stored under the device ID.
            var keys = new Dictionary<string, string> { ["E4AC00042"] = Convert.ToBase64String(Hex(NistKey)) };
            var factory = new DeviceEncryptorFactory(ConfiguredTransformFactory.CreateFromKeyProvider(new DictionaryEncodedKeyProvider(keys)));
            using var encryptor = await factory.CreateDeviceEncryptorAsync("E4AC00042");
            // A device it holds no key for gets none.
            Assert.Null(await new DictionaryEncodedKeyProvider(keys).GetPrivateKeyByDeviceIdAsync("E4AD00043"));

            // 61 bytes: three whole blocks and a partial one
            var plain = Hex(NistPlain).AsSpan(0, 61).ToArray();
            var cipher = new byte[plain.Length];
            encryptor.Encrypt(Hex(NistCounter), plain, cipher);
            // Counter mode XORs each byte with its own keystream byte, so a 61-byte prefix of the
            // plain text must encrypt to the same 61-byte prefix of the vector's cipher text.
            Assert.Equal(Hex(NistCipher).AsSpan(0, 61).ToArray(), cipher);

            var back = new byte[cipher.Length];
            // Decrypting with the same counter reproduces the keystream and XORs it away again.
            encryptor.Decrypt(Hex(NistCounter), cipher, back);
            Assert.Equal(plain, back);
            Assert.Equal("E4AC00042", encryptor.DeviceId);
        }

        [Fact]
        public void Counter_mode_transform_counts_on_across_calls_and_starts_again_after_the_final_block()
        {
            using var aes = System.Security.Cryptography.Aes.Create();
            aes.Key = Hex(NistKey);
            // ECB without padding turns one 16-byte counter block into one keystream block, which
            // is how counter mode is built out of the block cipher here.
            aes.Mode = System.Security.Cryptography.CipherMode.ECB;
            aes.Padding = System.Security.Cryptography.PaddingMode.None;
            var transform = new ESeriesCryptoTransform(new AesEncryptingCounterBlock(aes.CreateEncryptor(), new SeededAesCounterBlock(Hex(NistCounter))));
            var plain = Hex(NistPlain).AsSpan(0, 61).ToArray();
            var expected = Hex(NistCipher).AsSpan(0, 61).ToArray();

            var cipher = new byte[61];
            // These two whole blocks use counters seed+0 and seed+1; the next call must go on from
            // seed+2 rather than restart, or bytes 32 to 47 would not match.
            transform.TransformBlock(plain, 0, 32, cipher, 0);
            transform.TransformBlock(plain, 32, 16, cipher, 32);
            // The last 13 bytes use counter seed+3 and only 13 bytes of its keystream; the
            // returned array is copied into place.
            transform.TransformFinalBlock(plain, 48, 13).CopyTo(cipher, 48);
            Assert.Equal(expected, cipher);
            // After the final block the counter is back at the seed, so one final call over all 61
            // bytes gives the same cipher text.
            Assert.Equal(expected, transform.TransformFinalBlock(plain, 0, 61));
        }

        [Fact]
        public async Task Wrong_key_or_counter_does_not_give_the_plain_text()
        {
            var plain = Hex(NistPlain);
            var cipher = new byte[plain.Length];
            var right = await new DeviceEncryptorFactory(ConfiguredTransformFactory.CreateFromKeyProvider(
                new ConstantBase64EncodedKeyProvider(Hex(NistKey)))).CreateDeviceEncryptorAsync("E4AC00042");
            right.Encrypt(Hex(NistCounter), plain, cipher);

            // The default provider's key is not the one used
            var wrong = await new DeviceEncryptorFactory(ConfiguredTransformFactory.Default).CreateDeviceEncryptorAsync("E4AC00042");
            var back = new byte[cipher.Length];
            wrong.Decrypt(Hex(NistCounter), cipher, back);
            Assert.NotEqual(plain, back);

            var otherCounter = Hex(NistCounter);
            // Raising the last counter byte changes every keystream block, so the decrypted bytes
            // cannot equal the plain text.
            otherCounter[15]++;
            right.Decrypt(otherCounter, cipher, back);
            Assert.NotEqual(plain, back);

            // xUnit's Throws matches the exact type, so the string constructor must throw a plain
            // Exception on text that is not base64.
            Assert.Throws<Exception>(() => new ConstantBase64EncodedKeyProvider("not base64!"));
            // An 8-byte key is no valid AES key length, and building the transform from it must
            // end in exactly an ArgumentException.
            await Assert.ThrowsAsync<ArgumentException>(() => ConfiguredTransformFactory.CreateFromKeyProvider(
                new ConstantBase64EncodedKeyProvider(new byte[8])).CreateTransformAsync("E4AC00042"));
        }

        [Fact]
        public void Pools_clear_returned_keys_and_keep_at_most_MaxObjects_algorithms()
        {
            var aesPool = new AesPool(new Microsoft.Extensions.ObjectPool.DefaultObjectPoolProvider(), new AesAlgorithmPooledObjectPolicy(
                Microsoft.Extensions.Options.Options.Create(new AesAlgorithmPoolingOptions { MaxObjects = 1 })));
            var first = aesPool.Get();
            var second = aesPool.Get();
            // With MaxObjects at 1 the test expects only the last algorithm returned to be kept:
            // second comes back, and the Get after it is not first, so first was dropped.
            aesPool.Return(first);
            aesPool.Return(second);
            Assert.Same(second, aesPool.Get());
            Assert.NotSame(first, aesPool.Get());


            var pool = new AesPrivateKeyPool(new Microsoft.Extensions.ObjectPool.DefaultObjectPoolProvider(),
                new AesPrivateKeyPooledObjectPolicy(Microsoft.Extensions.Options.Options.Create(new AesPrivateKeyPoolOptions())));
            // Default options give 16-byte key buffers, the AES-128 key size.
            var key = pool.Rent();
            Assert.Equal(16, key.Memory.Length);
            key.Memory.Span.Fill(0xAB);
            pool.Return(key);
            // Returning a key must zero its memory, so no key bytes stay behind in the pool.
            Assert.True(key.Memory.Span.ToArray().All(b => b == 0));
        }
    }
}
