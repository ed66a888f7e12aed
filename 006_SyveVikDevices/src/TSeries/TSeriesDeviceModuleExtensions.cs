using System.Runtime.CompilerServices;

namespace SyveVik.Devices.TSeries
{
    /// <summary>
    /// TSeries Device Module Extensions
    /// </summary>
    public static class TSeriesDeviceModuleExtensions
    {
        /// <summary>
        /// Is the provided module a sensor
        /// </summary>
        /// <returns>true/false</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsSensor(this TSeriesDeviceModule module)
        {
            // Every value at or above MOD_WIRELESS_SENSOR_0 counts as a sensor, with no upper
            // limit.
            return module >= TSeriesDeviceModule.MOD_WIRELESS_SENSOR_0;
        }

        /// <summary>
        /// Is the provided module a node
        /// </summary>
        /// <returns>true/false</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsNode(this TSeriesDeviceModule module)
        {
            // Half-open range: MOD_WIRELESS_NODE_16 is a node and MOD_WIRELESS_SENSOR_0 is not.
            return (module >= TSeriesDeviceModule.MOD_WIRELESS_NODE_16) && (module < TSeriesDeviceModule.MOD_WIRELESS_SENSOR_0);
        }
    }
}
