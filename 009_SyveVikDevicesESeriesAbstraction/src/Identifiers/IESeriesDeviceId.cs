using System;

namespace SyveVik.Devices.ESeries.Abstractions.Identifiers
{
    /// <summary>
    /// An E-series device id: series, model, hardware revision, checksum, then the sequence number.
    /// </summary>
    public interface IESeriesDeviceId
    {
        /// <summary>
        /// The id characters
        /// </summary>
        ReadOnlyMemory<char> DeviceId { get; }

        /// <summary>
        /// Id length in bytes
        /// </summary>
        int Size { get; }

        /// <summary>
        /// Series prefix (first character)
        /// </summary>
        char Series { get; }

        /// <summary>
        /// Model (second character)
        /// </summary>
        char Model { get; }

        /// <summary>
        /// Hardware revision (third character)
        /// </summary>
        char HardwareRevision { get; }

        /// <summary>
        /// Checksum (fourth character)
        /// </summary>
        char Checksum { get; }

        /// <summary>
        /// The number after the four prefix characters
        /// </summary>
        int SequenceNumber { get; }
    }
}
