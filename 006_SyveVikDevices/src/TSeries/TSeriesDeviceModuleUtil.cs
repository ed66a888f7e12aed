/*
 * Builds a display name for a device module by splitting the enum into three ranges in declaration
 * order. Values below the first wireless node are looked up in a fixed name table. Node values
 * become "Node n" and sensor values become "Sensor n", with the numbers computed by TSeriesUtil.
 */
using System.Collections.Generic;

namespace SyveVik.Devices.TSeries
{
    public static class TSeriesDeviceModuleUtil
    {
        public static string GetFriendlyName(TSeriesDeviceModule module)
        {
            // Any module below MOD_WIRELESS_NODE_16 that has no table entry is named "CMU", so
            // adding an enum member without adding a table entry silently gets that name.
            if (module < TSeriesDeviceModule.MOD_WIRELESS_NODE_16)
                return _moduleNames.ContainsKey(module) ? _moduleNames[module] : "CMU";
            else if (module < TSeriesDeviceModule.MOD_WIRELESS_SENSOR_0)
                return $"Node {TSeriesUtil.ModuleToNodeNumber(module)}";
            else
                return $"Sensor {TSeriesUtil.ModuleToSensorNumber(module)}";
        }

        /// <summary>
        /// Names are not unique ("GPS", "Onboard Weighing" and "Sensor Radio" each appear more than
        /// once), so a name cannot be mapped back to a single module. The field is static but not
        /// readonly, so its contents can be replaced at runtime.
        /// </summary>
        private static Dictionary<TSeriesDeviceModule, string> _moduleNames = new Dictionary<TSeriesDeviceModule, string>
        {
            { TSeriesDeviceModule.MOD_SYSTEM, "System" },
            { TSeriesDeviceModule.MOD_RADIO, "Radio" },
            { TSeriesDeviceModule.MOD_EVENT, "Event" },
            { TSeriesDeviceModule.MOD_CELL, "Cellular" },
            { TSeriesDeviceModule.MOD_SAT, "Satellite" },
            { TSeriesDeviceModule.MOD_GPS, "GPS" },
            { TSeriesDeviceModule.MOD_NFC, "Near-Field" },
            { TSeriesDeviceModule.MOD_IMPACT, "Impact" },
            { TSeriesDeviceModule.MOD_NET_SENSORS, "Sensor Subnet" },
            { TSeriesDeviceModule.MOD_HMI, "Client Interface" },
            { TSeriesDeviceModule.MOD_LBS, "Location Services" },
            { TSeriesDeviceModule.MOD_LOGGING, "Log" },
            { TSeriesDeviceModule.MOD_BCM, "Condition Monitoring (Bearing)" },
            { TSeriesDeviceModule.MOD_ACM, "Condition Monitoring (Vehicle Dynamics)" },
            { TSeriesDeviceModule.MOD_FOTA, "FOTA" },
            { TSeriesDeviceModule.MOD_EXTEND, "Extensions" },
            { TSeriesDeviceModule.MOD_MESSAGE, "Message Subsystem" },
            { TSeriesDeviceModule.MOD_ACCEL, "Accelerometer" },
            { TSeriesDeviceModule.MOD_TILT, "Tilt" },
            { TSeriesDeviceModule.MOD_ADXL345, "Accelerometer (16g)" },
            { TSeriesDeviceModule.MOD_MODEM, "Modem" },
            { TSeriesDeviceModule.MOD_ACKHIGH, "System Acknowledgment" },
            { TSeriesDeviceModule.MOD_ACKLOW, "System Acknowledgment (Low)" },
            { TSeriesDeviceModule.MOD_REED_SWITCH, "Magnet" },
            { TSeriesDeviceModule.MOD_MOTION, "Motion" },
            { TSeriesDeviceModule.MOD_BATTERY_CAP, "Battery (In-Call)" },
            { TSeriesDeviceModule.MOD_HALL_EFFECT, "Hall Effect" },
            { TSeriesDeviceModule.MOD_SIRF_RX, "GPS" },
            { TSeriesDeviceModule.MOD_ACCEL_DRV, "Accelerometer (Driver)" },
            { TSeriesDeviceModule.MOD_TIMER, "Timer" },
            { TSeriesDeviceModule.MOD_LM2610, "Sensor Radio" },
            { TSeriesDeviceModule.MOD_ODOMETER, "Odometer" },
            { TSeriesDeviceModule.MOD_COUNTER, "Counter" },
            { TSeriesDeviceModule.MOD_TEMP_SENSOR, "Temperature" },
            { TSeriesDeviceModule.MOD_ERROR, "Error" },
            { TSeriesDeviceModule.MOD_TEST, "Test" },
            { TSeriesDeviceModule.MOD_BLUETOOTH, "Bluetooth" },
            { TSeriesDeviceModule.MOD_OBS411, "Onboard Weighing" },
            { TSeriesDeviceModule.MOD_AUX, "Auxiliary" },
            { TSeriesDeviceModule.MOD_OWS, "Onboard Weighing" },
            { TSeriesDeviceModule.MOD_IPM, "Sensor Radio" }, 
            { TSeriesDeviceModule.MOD_IPRADIO, "Sensor Radio" },
            { TSeriesDeviceModule.MOD_NODE_ALIAS, "Node Alias" }
        };
    }
}
