namespace SyveVik.Devices.ESeries.Abstractions.Messages.Body
{
    /// <summary>
    /// Visits a message value tree.
    /// </summary>
    public interface IESeriesMessageVisitor
    {
        /// <summary>
        /// Visits <paramref name="message"/>.
        /// </summary>
        void Visit(ESeriesMessage message, object context = null);
    }
}
