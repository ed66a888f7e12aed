/*
 * Plain sensor record implementing ISensorIdentifier that holds identity fields, its
 * DeviceIdentifier and a sequence of typed readings.
 */
using Pelvario.DeviceInstaller.Core.Models;
using System.Collections.Generic;

namespace Pelvario.DeviceInstaller.Core.Entities
{
    public class Sensor : ISensorIdentifier
    {
        public virtual string SerialNumber { get; set; }
        public virtual string Model { get; set; }
        public virtual DeviceIdentifier DeviceIdentifier { get; set; }
        public virtual string SoftwareVersion { get; set; }
        public virtual ushort NetworkId { get; set; }
        public virtual string JoinKey { get; set; }
        /// <summary>
        /// Label is the only property not marked virtual, so a derived type cannot override it.
        /// </summary>
        public string Label { get; set; }
        public virtual IEnumerable<SensorReading> SensorReadings { get; set; }
    }
}
