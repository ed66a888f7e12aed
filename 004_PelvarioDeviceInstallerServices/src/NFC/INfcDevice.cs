using System.Diagnostics.CodeAnalysis;
using System.Threading;
using static Pelvario.DeviceInstaller.Core.NFC.Messages.Apdu;

namespace Pelvario.DeviceInstaller.Services.NFC
{
    /// <summary>
    /// Raw transport below the eSeries wrapper. Reconnected may be null here, so check it before
    /// waiting on it.
    /// </summary>
    public interface INfcDevice
    {
        /// <summary>
        /// Wait handle that is signaled when the connection has been
        /// automatically re-connected
        /// </summary>
        [SuppressMessage("ReSharper", "WaitHandleIssues")]
        WaitHandle? Reconnected { get; }

        /// <summary>
        /// Transmits a command and waits for the response
        /// </summary>
        /// <param name="command">Command</param>
        /// <returns>Encoded response</returns>
        Response Transceive(byte[] command);

        /// <summary>
        /// Called when the connection has been re-connected
        /// </summary>
        void OnReconnected();
    }
}
