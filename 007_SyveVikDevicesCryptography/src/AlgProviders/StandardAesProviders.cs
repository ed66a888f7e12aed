using System;
using System.Security.Cryptography;

namespace SyveVik.Devices.Cryptography.AlgProviders
{
    /// <summary>
    /// A standardized set of AES providers that are declared as func generators - so they can be injected through options
    /// </summary>
    public static class StandardAesProviders
    {
        /// <summary>
        /// Creates the standard Windows CAPI AES object
        /// </summary>
        public static Func<Aes> WinCAPIAesFactory = () =>
        {
            var aes = Aes.Create();
            // ECB with no padding encrypts each 16-byte counter block on its own for the counter
            // mode built on top.
            aes.Padding = PaddingMode.None;
            aes.Mode = CipherMode.ECB;
            // AES supports only a 128-bit block, and the key is 128 bits.
            aes.KeySize = 128;
            aes.BlockSize = 128;
            return aes;
        };
        
        /// <summary>
        /// Creates a managed AesManaged instance
        /// </summary>
        public static Func<Aes> ManagedAesFactory = () => new AesManaged
        {
            Padding = PaddingMode.None,
            Mode = CipherMode.ECB,
            KeySize = 128,
            BlockSize = 128
        };
    }
}
