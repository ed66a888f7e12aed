namespace SyveVik.Devices.Utility.Misc
{
    /// <summary>
    /// A value that is released together with whatever owns it when disposed.
    /// </summary>
    public interface IDisposable<out T> : System.IDisposable
    {
        /// <summary>
        /// The wrapped value.
        /// </summary>
        T Value { get; }
    }
}
