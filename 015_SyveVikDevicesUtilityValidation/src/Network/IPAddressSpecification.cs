/*
 * Each class holds one IPAddress or IPEndPoint and matches items that are equal to it by that
 * type's Equals, so an endpoint must match in both address and port.
 */
using System;
using System.Net;

namespace SyveVik.Devices.Utility.Validation.Network
{
    public class IPAddressSpecification
        : Specification<IPAddress>
    {
        private readonly IPAddress _value;

        public IPAddressSpecification(IPAddress value)
        {
            _value = value;
        }

        /// <summary>
        /// Equals is called on the item, so the item must not be null.
        /// </summary>
        public override bool Matches(IPAddress item) => item.Equals(_value);
    }

    public class IPv4EndPointSpecification
        : Specification<IPEndPoint>
    {
        private readonly IPEndPoint _value;

        public IPv4EndPointSpecification(IPEndPoint value)
        {
            _value = value;
        }

        public override bool Matches(IPEndPoint item) => item.Equals(_value);
    }
}
