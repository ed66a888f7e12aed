/*
 * Base for a connected NFC tag: subclasses implement the raw command exchange in Transceive, and
 * waiters can block on Reconnected until OnReconnected signals.
 */
using System.Threading;
using static Pelvario.DeviceInstaller.Core.NFC.Messages.Apdu;



namespace Pelvario.DeviceInstaller.Services.NFC
{
    public abstract class NfcDevice : INfcDevice
    {
        /// <summary>
        /// Each OnReconnected call releases a single waiter, after which the event resets itself.
        /// </summary>
        private readonly AutoResetEvent _reconnected;

        public WaitHandle Reconnected => _reconnected;

        protected NfcDevice()
        {
            _reconnected = new AutoResetEvent(false);
        }

        public void OnReconnected()
        {
            _reconnected.Set();
        }

        public abstract Response Transceive(byte[] command);
    }
}
