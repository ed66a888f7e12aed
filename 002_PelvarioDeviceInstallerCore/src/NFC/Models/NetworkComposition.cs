/*
 * Describes a network as one device plus a list of sensors, and starts with an empty sensor list.
 * Both element kinds share a model, a serial number and a DeviceIdentifier that the base
 * constructor creates, so a new element starts with a non-null identifier.
 */
using System.Collections.Generic;
using Pelvario.DeviceInstaller.Core.Models;

namespace Pelvario.DeviceInstaller.Core.NFC.Models
{
    public class NetworkComposition
    {
        public NetworkElement.Device Device { get; set; }

        public IList<NetworkElement.Sensor> Sensors { get; set; }

        public NetworkComposition()
        {
            Sensors = new List<NetworkElement.Sensor>();
        }
    }
    
    public abstract class NetworkElement
    {
        public string Model { get; set; }
        public string SerialNumber { get; set; }
        public DeviceIdentifier DeviceIdentifier { get; set; }

        protected NetworkElement()
        {
            DeviceIdentifier = new DeviceIdentifier();
        }

        public class Device : NetworkElement
        {
            public Device() { }
        }

        public class Sensor : NetworkElement, ISensorIdentifier
        {
            public Sensor() { }
        }
    }
}
