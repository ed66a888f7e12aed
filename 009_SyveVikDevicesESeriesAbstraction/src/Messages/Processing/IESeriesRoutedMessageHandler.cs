namespace SyveVik.Devices.ESeries.Abstractions.Messages.Processing
{
    /// <summary>
    /// Defines the ESeries message handler interface contract.
    /// </summary>
    public interface IESeriesRoutedMessageHandler
    {
        /// <summary>
        /// Handles the specified routed message.
        /// </summary>
        /// <param name="message">The message to handle.</param>
        /// <param name="context">Optional context supplied by the caller.</param>
        void Handle(IESeriesRoutedMessage message, object context = null);
    }
}
