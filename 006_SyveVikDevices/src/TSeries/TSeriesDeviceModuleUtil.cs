using System.Collections.Generic;

namespace SyveVik.Devices.TSeries
{
    public static class TSeriesDeviceModuleUtil
    {
        public static string GetFriendlyName(TSeriesDeviceModule module)
        {
            // This relies on the enum's numeric order. Named modules sit below
            // MOD_WIRELESS_NODE_16, nodes run up to MOD_WIRELESS_SENSOR_0, and everything from
            // there up is a sensor. A value below the node range with no dictionary entry is shown
            // as "CMU".
            if (module < TSeriesDeviceModule.MOD_WIRELESS_NODE_16)
                return _moduleNames.ContainsKey(module) ? _moduleNames[module] : "CMU";
            else if (module < TSeriesDeviceModule.MOD_WIRELESS_SENSOR_0)
                return $"Node {TSeriesUtil.ModuleToNodeNumber(module)}";
            else
                return $"Sensor {TSeriesUtil.ModuleToSensorNumber(module)}";
        }

        /// <summary>
        /// Several modules share a display name: "GPS", "Onboard Weighing" and "Sensor Radio" each
        /// appear more than once. Because of this, a name cannot be mapped back to a single module.
        /// Node and sensor modules are not listed here because their names are built from their
        /// numbers.
        /// </summary>
        private static Dictionary<TSeriesDeviceModule, string> _moduleNames = new Dictionary<TSeriesDeviceModule, string>
        {
            { TSeriesDeviceModule.MOD_SYSTEM, "System" },
            { TSeriesDeviceModule.MOD_RADIO, "Radio" },
            { TSeriesDeviceModule.MOD_EVENTS, "Event" },
            { TSeriesDeviceModule.MOD_CELL, "Cellular" },
            { TSeriesDeviceModule.MOD_SATELLITE, "Satellite" },
            { TSeriesDeviceModule.MOD_GPS, "GPS" },
            { TSeriesDeviceModule.MOD_NFC, "Near-Field" },
            { TSeriesDeviceModule.MOD_IMPACT, "Impact" },
            { TSeriesDeviceModule.MOD_SENSOR_SUBNET, "Sensor Subnet" },
            { TSeriesDeviceModule.MOD_CLIENT_INTERFACE, "Client Interface" },
            { TSeriesDeviceModule.MOD_LOCATION_SERVICES, "Location Services" },
            { TSeriesDeviceModule.MOD_LOG, "Log" },
            { TSeriesDeviceModule.MOD_CM_BEARING, "Condition Monitoring (Bearing)" },
            { TSeriesDeviceModule.MOD_CM_VEHICLE_DYNAMICS, "Condition Monitoring (Vehicle Dynamics)" },
            { TSeriesDeviceModule.MOD_FOTA, "FOTA" },
            { TSeriesDeviceModule.MOD_EXTENSIONS, "Extensions" },
            { TSeriesDeviceModule.MOD_MESSAGE_SUBSYSTEM, "Message Subsystem" },
            { TSeriesDeviceModule.MOD_ACCELEROMETER, "Accelerometer" },
            { TSeriesDeviceModule.MOD_TILT_SENSOR, "Tilt" },
            { TSeriesDeviceModule.MOD_ACCELEROMETER_16G, "Accelerometer (16g)" },
            { TSeriesDeviceModule.MOD_MODEM, "Modem" },
            { TSeriesDeviceModule.MOD_SYSACK, "System Acknowledgment" },
            { TSeriesDeviceModule.MOD_SYSACK_LOW, "System Acknowledgment (Low)" },
            { TSeriesDeviceModule.MOD_MAGNET, "Magnet" },
            { TSeriesDeviceModule.MOD_MOTION, "Motion" },
            { TSeriesDeviceModule.MOD_BATTERYINCALL, "Battery (In-Call)" },
            { TSeriesDeviceModule.MOD_HALL_EFFECT, "Hall Effect" },
            { TSeriesDeviceModule.MOD_GPS_DRIVER, "GPS" },
            { TSeriesDeviceModule.MOD_ACCELEROMETER_DRIVER, "Accelerometer (Driver)" },
            { TSeriesDeviceModule.MOD_TIMER, "Timer" },
            { TSeriesDeviceModule.MOD_SENSORRADIO, "Sensor Radio" },
            { TSeriesDeviceModule.MOD_ODOMETER, "Odometer" },
            { TSeriesDeviceModule.MOD_COUNTER, "Counter" },
            { TSeriesDeviceModule.MOD_TEMPERATURE, "Temperature" },
            { TSeriesDeviceModule.MOD_ERROR, "Error" },
            { TSeriesDeviceModule.MOD_TEST, "Test" },
            { TSeriesDeviceModule.MOD_BLUETOOTH, "Bluetooth" },
            { TSeriesDeviceModule.MOD_ONBOARD_WEIGHING, "Onboard Weighing" },
            { TSeriesDeviceModule.MOD_AUXILIARY, "Auxiliary" },
            { TSeriesDeviceModule.MOD_ONBOARD_WEIGHING_B1, "Onboard Weighing" },
            { TSeriesDeviceModule.MOD_SENSOR_RADIO_B1, "Sensor Radio" }, 
            { TSeriesDeviceModule.MOD_COUNTERINP_HUBOX, "Sensor Radio" },
            { TSeriesDeviceModule.MOD_NODE_ALIAS, "Node Alias" }
        };
    }
}
