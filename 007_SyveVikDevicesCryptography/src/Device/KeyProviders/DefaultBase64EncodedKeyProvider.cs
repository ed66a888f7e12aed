/*
 * Constant key provider built from a fixed 16-byte array, exposed as one lazily created shared
 * instance.
 */
using System;

namespace SyveVik.Devices.Cryptography.Device.KeyProviders
{
    public class DefaultBase64EncodedKeyProvider : ConstantBase64EncodedKeyProvider
    {
        // Placeholder: supply the default 16-byte device key here.
        private static readonly byte[] _key = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        private static readonly Lazy<DefaultBase64EncodedKeyProvider> _default = new Lazy<DefaultBase64EncodedKeyProvider>(() => new DefaultBase64EncodedKeyProvider());
        public static DefaultBase64EncodedKeyProvider Default => _default.Value;

        /// <summary>
        /// The base constructor base64-encodes _key once, so every device id gets that encoding.
        /// </summary>
        internal DefaultBase64EncodedKeyProvider() : base(_key)
        {
        }
    }
}
