using System;

namespace Pelvario.DeviceInstaller.Core.Models
{
    /// <summary>
    /// A unit's four-byte mesh address. Two identifiers are equal when all four bytes are equal.
    /// </summary>
    public class DeviceIdentifier : IEquatable<DeviceIdentifier>
    {
        public byte LocationPrefix { get; set; }
        public byte LocationNumber { get; set; }
        public byte Component { get; set; }
        public byte Instance { get; set; }

        /// <summary>
        /// The four bytes in the order SetDeviceIdentifierJob sends them: prefix, number, component,
        /// instance.
        /// </summary>
        public byte[] GetBytes()
        {
            return new[] { LocationPrefix, LocationNumber, Component, Instance };
        }

        public bool Equals(DeviceIdentifier other)
        {
            return !(other is null)
                   && LocationPrefix == other.LocationPrefix
                   && LocationNumber == other.LocationNumber
                   && Component == other.Component
                   && Instance == other.Instance;
        }

        public override bool Equals(object obj) => Equals(obj as DeviceIdentifier);

        public override int GetHashCode() => HashCode.Combine(LocationPrefix, LocationNumber, Component, Instance);

        public static bool operator ==(DeviceIdentifier left, DeviceIdentifier right) => left is null ? right is null : left.Equals(right);

        public static bool operator !=(DeviceIdentifier left, DeviceIdentifier right) => !(left == right);

        public override string ToString() => $"{LocationPrefix}.{LocationNumber}.{Component}.{Instance}";
    }
}
