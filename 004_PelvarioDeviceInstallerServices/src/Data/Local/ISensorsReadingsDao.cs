/*
 * Local store of sensor readings, loaded by device serial number and saved in batches under a
 * sensor serial number.
 */
using System.Collections.Generic;
using Pelvario.DeviceInstaller.Core.Models;

namespace Pelvario.DeviceInstaller.Services.Data.Local
{
    public interface ISensorsReadingsDao
    {
        IEnumerable<SensorReading> LoadSensorReadings(string deviceSerialNumber);
        IEnumerable<SensorReading> SaveSensorReading(string sensorSerialNumber, IEnumerable<SensorReading> sensorReading);
    }
}
