/*
 * Writes a latitude and longitude position, single named location properties, and a geofence's
 * name-value property set.
 */
using System.Collections.Generic;

namespace SyveVik.Devices.TSeries.Processing {
    public interface ILocationWriter {
        void WriteLocation(double latitude, double longitude);
        void WriteLocationProperty(string name, string value);
        void WriteGeofencePropertySet(IDictionary<string, string> properties);
    }
}
