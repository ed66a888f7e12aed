namespace SyveVik.Devices.Cryptography.Blocks
{
    /// <summary>
    /// Creates aes counter blocks
    /// </summary>
    /// <typeparam name="TSeed">The type of seed required</typeparam>
    public interface IAesCounterBlockFactory<in TSeed>
    {
        /// <summary>
        /// Creates the counter block
        /// </summary>
        IAesCounterBlock Create(TSeed seed);
    }
}
