namespace SyveVik.Devices.TSeries.Messages
{
    /// <summary>
    /// A T-Series device message: the module it comes from and its payload bytes.
    /// </summary>
    public class IonxMessage
    {
        /// <summary>
        /// The module that sent the message.
        /// </summary>
        public TSeriesDeviceModule ModuleSource { get; set; }

        /// <summary>
        /// The message bytes; for a peripheral module the first one is the command code.
        /// </summary>
        public byte[] Payload { get; set; }
    }
}
