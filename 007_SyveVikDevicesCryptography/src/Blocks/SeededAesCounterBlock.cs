namespace SyveVik.Devices.Cryptography.Blocks
{
    /// <summary>
    /// A counter block that consists of a 16-byte seed and a 4 byte counter - XorAccumulated at each block
    /// </summary>
    public unsafe partial struct SeededAesCounterBlock : IAesCounterBlock
    {
        /// <summary>
        /// The seed bytes live inside the struct, so each copy carries its own seed.
        /// </summary>
        private fixed byte _seed[16];
        private readonly uint _initialValue;

        /// <inheritdoc />
        public int BlockSize => 16;

        /// <inheritdoc />
        public void Dispose() {}
    }
}
