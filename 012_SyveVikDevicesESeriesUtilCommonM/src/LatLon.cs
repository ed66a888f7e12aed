/*
 * Immutable pair of single-precision latitude and longitude values, set once through the
 * constructor and exposed as readonly fields; no range checks are made, so any float, NaN
 * included, is stored as given.
 */
using SyveVik.Devices.ESeries.Messages.Default.Values;
using SyveVik.Devices.ESeries.Util.CommonMessages;
using static SyveVik.Devices.ESeries.Enumerations.Default.MessageValueType;
using static SyveVik.Devices.ESeries.Enumerations.Default.MessageMapKey;
using SyveVik.Devices.ESeries.Messages.Default.Extensions;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;

namespace SyveVik.Devices.ESeries.Util.CommonMessages
{
    public readonly struct LatLon
    {
        public readonly float Latitude, Longitude;
        public LatLon(float lat, float lon)
        {
            Latitude = lat;
            Longitude = lon;
        }
    }
}
