/*
 * Holds a network's id and join key and decides whether they count as default. The IsDefault
 * overloads narrow step by step: a null info, a null key or a zero id counts as default. Otherwise
 * the key is Base64-encoded and compared, ignoring case, with the two listed id and key pairs.
 */
using System;
using System.Collections.Generic;
using Pelvario.DeviceInstaller.Core.Models;

namespace Pelvario.DeviceInstaller.Core.NFC.Models
{
    public abstract class NetworkInfo
    {
        public ushort NetworkId { get; set;}

        public byte[] JoinKey { get; set; }

        public static bool IsDefault(NetworkInfo networkInfo) => networkInfo == null || IsDefault(networkInfo.NetworkId, networkInfo.JoinKey);

        public static bool IsDefault(ushort networkId, byte[] joinKey) => joinKey == null || IsDefault(networkId, Convert.ToBase64String(joinKey));

        public static bool IsDefault(ushort networkId, string base64JoinKey)
        {
            if (networkId == default(ushort) || base64JoinKey == null 
                || networkId == 1229 && base64JoinKey.Equals("DEFAULT_JOIN_KEY_1_BASE64", StringComparison.OrdinalIgnoreCase)
                || networkId == 1234 && base64JoinKey.Equals("DEFAULT_JOIN_KEY_2_BASE64", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return false;
        }
    }

    public class ManagerNetworkInfo : NetworkInfo
    {
        public IEnumerable<DeviceIdentifier> Participants { get; set; }
    }

    public class MoteNetworkInfo : NetworkInfo
    {
    }
}
