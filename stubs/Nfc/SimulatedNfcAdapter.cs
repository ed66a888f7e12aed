// Stand-in for the phone platform's NFC adapter (Android NfcAdapter/IsoDep). Placing the phone on
// a simulated unit or sensor "discovers" its tag; taking it away makes the tag unreachable.
using System;
using System.IO;
using System.Threading.Tasks;
using Pelvario.DeviceInstaller.Services.NFC;

namespace Nfc.Stub
{
    /// <summary>
    /// An NfcAdapter whose tags are the units and sensors of a SimulatedWorld.
    /// </summary>
    public class SimulatedNfcAdapter : NfcAdapter
    {
        private SimulatedNfcDevice _current;

        public SimulatedNfcAdapter(SimulatedWorld world)
        {
            World = world;
        }

        public SimulatedWorld World { get; }

        /// <summary>
        /// The tag the phone lies on, or null.
        /// </summary>
        public SimulatedNfcDevice Current => _current;

        /// <summary>
        /// Puts the phone on the unit or sensor with this serial number.
        /// </summary>
        public SimulatedNfcDevice Place(string serialNumber)
        {
            var node = World.Find(serialNumber) ?? throw new ArgumentException($"No simulated unit or sensor {serialNumber}");
            TakeAway();
            _current = new SimulatedNfcDevice(World, node);
            OnDeviceDiscovered(_current);
            return _current;
        }

        /// <summary>
        /// Takes the phone away: the tag stops answering.
        /// </summary>
        public void TakeAway()
        {
            var current = _current;
            _current = null;
            if (current != null)
            {
                current.IsPresent = false;
            }
        }

        public override bool IsAvailable() => true;

        protected override Task<INfcDevice> Connect(INfcDevice device)
        {
            return device is SimulatedNfcDevice simulated && simulated.IsPresent
                ? Task.FromResult(device)
                : Task.FromException<INfcDevice>(new IOException("Tag was lost"));
        }
    }
}
