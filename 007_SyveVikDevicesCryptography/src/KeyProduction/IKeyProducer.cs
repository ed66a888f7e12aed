namespace SyveVik.Devices.Cryptography.KeyProduction
{
    /// <summary>
    /// Given elements of a key, produces a crypto key
    /// </summary>
    public interface IKeyProducer
    {
        /// <summary>
        /// Creates a crypto key from elements
        /// </summary>
        byte[] CreateKey(params string[] elements);
    }
}
