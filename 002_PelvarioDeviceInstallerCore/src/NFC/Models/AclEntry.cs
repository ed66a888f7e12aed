using System;
using System.Linq;
using Pelvario.DeviceInstaller.Core.Models;

namespace Pelvario.DeviceInstaller.Core.NFC.Models
{
    /// <summary>
    /// One entry of a unit's mote array: a sensor's MAC address and mesh address. Equal when both
    /// are equal.
    /// </summary>
    public class AclEntry : IEquatable<AclEntry>
    {
        public byte[] MacAddress { get; set; }
        public DeviceIdentifier DeviceIdentifier { get; set; }

        public bool Equals(AclEntry other)
        {
            return !(other is null)
                   && (MacAddress ?? new byte[0]).SequenceEqual(other.MacAddress ?? new byte[0])
                   && DeviceIdentifier == other.DeviceIdentifier;
        }

        public override bool Equals(object obj) => Equals(obj as AclEntry);

        public override int GetHashCode() => HashCode.Combine(MacAddress?.ToHexString(), DeviceIdentifier);
    }
}
