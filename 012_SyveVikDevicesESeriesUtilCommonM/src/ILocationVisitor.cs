/*
 * Declares typed callbacks for location fields (speed, satellite count, HDOP, altitude, fix time
 * and a latitude/longitude pair) on top of the generic property callback.
 */
using System;

namespace SyveVik.Devices.ESeries.Util.CommonMessages
{
    public interface ILocationVisitor : IPropertyVisitor
    {
        void OnSpeedOverGround(in float speed);
        void OnSatelliteCount(in byte satellites);
        void OnHdop(in float time);
        void OnAltitude(in float altitude);
        void OnGnssFixTime(in DateTimeOffset time);
        void OnLatLon(in double lat, in double lon);
    }
}
