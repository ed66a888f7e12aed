using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using Pelvario.DeviceInstaller.Core.NFC;

namespace Pelvario.DeviceInstaller.Services.NFC
{
    /// <summary>
    /// Message-level wrapper over a raw INfcDevice. Unlike INfcDevice, its Reconnected handle is
    /// not nullable.
    /// </summary>
    public interface IESeriesNfcDevice
    {
        /// <summary>
        /// Wraps a given INfcDevice. INfcHelper.GetESeriesDevice takes the same input and returns
        /// the same type.
        /// </summary>
        public delegate IESeriesNfcDevice Factory(INfcDevice nfcDevice);

        /// <summary>
        /// Wait handle that is signaled when the connection has been automatically re-connected
        /// </summary>
        [SuppressMessage("ReSharper", "WaitHandleIssues")]
        WaitHandle Reconnected { get; }

        /// <summary>
        /// Encodes messages and transmits them
        /// </summary>
        /// <param name="message">Request</param>
        /// <returns>True on success, otherwise false</returns>
        bool Send(IESeriesRoutedMessage message);

        /// <summary>
        /// Receives the available messages
        /// </summary>
        /// <returns>The routed messages</returns>
        IList<IESeriesRoutedMessage> ReceiveAny();

        /// <summary>
        /// Verifies the system file of the device
        /// </summary>
        /// <returns>True if the system file is valid</returns>
        bool VerifySystemFile();

        /// <summary>
        /// Reads the NDEF system info
        /// </summary>
        /// <returns>A populated info object</returns>
        SystemInfo ReadNDefInfo();
    }
}
