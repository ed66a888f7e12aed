/*
 * Maps between node or sensor numbers and TSeriesDeviceModule values by byte arithmetic on fixed
 * bases, and parses such numbers from text with MOD_SYSTEM as the fallback for non-numeric input.
 * It also tests whether a message carries a peripheral command code. Each number-to-module method
 * and its module-to-number partner undo each other for in-range values.
 */
using SyveVik.Devices.TSeries;
using SyveVik.Devices.TSeries.Messages;

namespace SyveVik.Devices.Util
{
    public static class IonxGeneralUtil
    {
        private static byte NodeMSB = 16;
        public static TSeriesDeviceModule FirstNode = (TSeriesDeviceModule)(byte)(112 - NodeMSB);
        public static TSeriesDeviceModule LastNode = TSeriesDeviceModule.MOD_WIRELESS_NODE_15;

        public static TSeriesDeviceModule FirstSensor = TSeriesDeviceModule.MOD_WIRELESS_SENSOR_0;
        public static TSeriesDeviceModule LastSensor = TSeriesDeviceModule.MOD_WIRELESS_SENSOR_127;


        public static TSeriesDeviceModule NodeNumberToModule(int nodeNumber)
        {
            // The module is FirstNode (96) plus (number XOR 16). Node 0 gives 112, node 15 gives
            // 127 and node 16 gives 96.
            return (TSeriesDeviceModule)((byte)FirstNode + ((byte)nodeNumber ^ NodeMSB));
        }

        public static int ModuleToNodeNumber(TSeriesDeviceModule module)
        {
            // Reverses NodeNumberToModule: module 112 gives (112 - 96) XOR 16 = 0.
            return (byte)((byte)module - (byte)FirstNode) ^ NodeMSB;
        }

        public static TSeriesDeviceModule ParseNodeNumber(string number)
        {
            int nodeNumber = 0;
            if (int.TryParse(number, out nodeNumber))
                return NodeNumberToModule(nodeNumber);

            return TSeriesDeviceModule.MOD_SYSTEM;
        }

        public static TSeriesDeviceModule SensorNumberToModule(int sensorNumber)
        {
            return (TSeriesDeviceModule)((byte)FirstSensor + sensorNumber);
        }

        public static int ModuleToSensorNumber(TSeriesDeviceModule module)
        {
            // The byte cast wraps a module below FirstSensor to a large number rather than a
            // negative one.
            return (byte)((byte)module - (byte)FirstSensor);
        }

        public static TSeriesDeviceModule ParseSensorNumber(string number)
        {
            int sensorNumber = 0;
            if (int.TryParse(number, out sensorNumber))
                return SensorNumberToModule(sensorNumber);

            return TSeriesDeviceModule.MOD_SYSTEM;
        }

        public static bool IsPeripheralCommandCode(IonxMessage message)
        {
            if ((byte)message.ModuleSource < 128)
                return false;
            // A null Payload makes command null, and the comparison with null then yields false.
            // Otherwise first bytes of 32 and above count as command codes.
            var command = message.Payload?[0];
            return command >= 32 && command != null;
        }
    }
}
