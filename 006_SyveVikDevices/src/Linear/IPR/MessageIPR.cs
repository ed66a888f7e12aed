namespace SyveVik.Devices.Linear.IPR
{
    /// <summary>
    /// A Linear IPR message, handed to a <see cref="TSeries.Messages.TSeriesMessageIPRUtilDelegate"/>
    /// to choose its type.
    /// </summary>
    public class MessageIPR
    {
    }
}
