using System;

namespace Pelvario.DeviceInstaller.Core.NFC.Exceptions
{
    /// <summary>
    /// Thrown when the phone is connected to another unit or model than the one expected.
    /// </summary>
    public class UnexpectedNfcConnectionException : Exception
    {
        public UnexpectedNfcConnectionException(string message) : base(message)
        {
        }
    }
}
