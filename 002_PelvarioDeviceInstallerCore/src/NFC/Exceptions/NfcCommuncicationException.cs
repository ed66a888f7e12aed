using System;

namespace Pelvario.DeviceInstaller.Core.NFC.Exceptions
{
    /// <summary>
    /// Thrown when a unit cannot be reached or woken over NFC.
    /// </summary>
    public class NfcCommuncicationException : Exception
    {
        public NfcCommuncicationException(string message) : base(message)
        {
        }
    }
}
