using SyveVik.Devices.Utility.Enumerations;
using System.Runtime.Serialization;

namespace SyveVik.Devices.ESeries.Enumerations.Default
{
    /// <summary>
    /// Class of a routed message, always read within its <see cref="Interface"/>: codes are unique
    /// per interface only. NA is 0 and Wildcard 255 as for Interface; each group below numbers its
    /// classes from 1 in the order its interface lists them (codes decided for this library).
    /// </summary>
    [DataContract]
    [KnownType(typeof(Enumeration))]
    public class Class : Enumeration
    {
        /// <summary>
        /// NA
        /// </summary>
        public static readonly Class NA = new Class("NA", "CLASS_NA", 0);

        /// <summary>
        /// Wildcard
        /// </summary>
        public static readonly Class Wildcard = new Class("Wildcard", "CLASS_WILDCARD", 255);

        /// <summary>
        /// Creates a new instance of <see cref="Class"/>
        /// </summary>
        public Class(string name, string originalName, int id)
            : base(name, originalName, id)
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="Class"/>
        /// </summary>
        public Class()
        {
        }

        /// <summary>
        /// Classes of <see cref="Interface.SystemTest"/>
        /// </summary>
        public static class SystemTest
        {
            /// <summary>
            /// SystemTestManager
            /// </summary>
            public static readonly Class SystemTestManager = new Class("SystemTestManager", "CLASS_SYSTEM_TEST_SYSTEM_TEST_MANAGER", 1);

            /// <summary>
            /// Ad7797AdcTestDriver
            /// </summary>
            public static readonly Class Ad7797AdcTestDriver = new Class("Ad7797AdcTestDriver", "CLASS_SYSTEM_TEST_AD7797_ADC_TEST_DRIVER", 2);

            /// <summary>
            /// Adis16227AccelerometerTestDriver
            /// </summary>
            public static readonly Class Adis16227AccelerometerTestDriver = new Class("Adis16227AccelerometerTestDriver", "CLASS_SYSTEM_TEST_ADIS16227_ACCELEROMETER_TEST_DRIVER", 3);

            /// <summary>
            /// Adxl362AccelerometerTestDriver
            /// </summary>
            public static readonly Class Adxl362AccelerometerTestDriver = new Class("Adxl362AccelerometerTestDriver", "CLASS_SYSTEM_TEST_ADXL362_ACCELEROMETER_TEST_DRIVER", 4);

            /// <summary>
            /// Adxl372AccelerometerTestDriver
            /// </summary>
            public static readonly Class Adxl372AccelerometerTestDriver = new Class("Adxl372AccelerometerTestDriver", "CLASS_SYSTEM_TEST_ADXL372_ACCELEROMETER_TEST_DRIVER", 5);

            /// <summary>
            /// Adxl375AccelerometerTestDriver
            /// </summary>
            public static readonly Class Adxl375AccelerometerTestDriver = new Class("Adxl375AccelerometerTestDriver", "CLASS_SYSTEM_TEST_ADXL375_ACCELEROMETER_TEST_DRIVER", 6);

            /// <summary>
            /// Drv5053ProximitySensorTestDriver
            /// </summary>
            public static readonly Class Drv5053ProximitySensorTestDriver = new Class("Drv5053ProximitySensorTestDriver", "CLASS_SYSTEM_TEST_DRV5053_PROXIMITY_SENSOR_TEST_DRIVER", 7);

            /// <summary>
            /// Efm32AdcTestDriver
            /// </summary>
            public static readonly Class Efm32AdcTestDriver = new Class("Efm32AdcTestDriver", "CLASS_SYSTEM_TEST_EFM32_ADC_TEST_DRIVER", 8);

            /// <summary>
            /// Efm32AnalogComparatorTestDriver
            /// </summary>
            public static readonly Class Efm32AnalogComparatorTestDriver = new Class("Efm32AnalogComparatorTestDriver", "CLASS_SYSTEM_TEST_EFM32_ANALOG_COMPARATOR_TEST_DRIVER", 9);

            /// <summary>
            /// Efm32DmaTestDriver
            /// </summary>
            public static readonly Class Efm32DmaTestDriver = new Class("Efm32DmaTestDriver", "CLASS_SYSTEM_TEST_EFM32_DMA_TEST_DRIVER", 10);

            /// <summary>
            /// Efm32I2cTestDriver
            /// </summary>
            public static readonly Class Efm32I2cTestDriver = new Class("Efm32I2cTestDriver", "CLASS_SYSTEM_TEST_EFM32_I2C_TEST_DRIVER", 11);

            /// <summary>
            /// Efm32I2sTestDriver
            /// </summary>
            public static readonly Class Efm32I2sTestDriver = new Class("Efm32I2sTestDriver", "CLASS_SYSTEM_TEST_EFM32_I2S_TEST_DRIVER", 12);

            /// <summary>
            /// Efm32LeuartSerialTestDriver
            /// </summary>
            public static readonly Class Efm32LeuartSerialTestDriver = new Class("Efm32LeuartSerialTestDriver", "CLASS_SYSTEM_TEST_EFM32_LEUART_SERIAL_TEST_DRIVER", 13);

            /// <summary>
            /// Efm32SpiTestDriver
            /// </summary>
            public static readonly Class Efm32SpiTestDriver = new Class("Efm32SpiTestDriver", "CLASS_SYSTEM_TEST_EFM32_SPI_TEST_DRIVER", 14);

            /// <summary>
            /// Efm32UartSerialTestDriver
            /// </summary>
            public static readonly Class Efm32UartSerialTestDriver = new Class("Efm32UartSerialTestDriver", "CLASS_SYSTEM_TEST_EFM32_UART_SERIAL_TEST_DRIVER", 15);

            /// <summary>
            /// Efm32WatchdogTimeTestDriver
            /// </summary>
            public static readonly Class Efm32WatchdogTimeTestDriver = new Class("Efm32WatchdogTimeTestDriver", "CLASS_SYSTEM_TEST_EFM32_WATCHDOG_TIME_TEST_DRIVER", 16);

            /// <summary>
            /// GenericGpioDeviceTestDriver
            /// </summary>
            public static readonly Class GenericGpioDeviceTestDriver = new Class("GenericGpioDeviceTestDriver", "CLASS_SYSTEM_TEST_GENERIC_GPIO_DEVICE_TEST_DRIVER", 17);

            /// <summary>
            /// ModemTestDriver
            /// </summary>
            public static readonly Class ModemTestDriver = new Class("ModemTestDriver", "CLASS_SYSTEM_TEST_MODEM_TEST_DRIVER", 18);

            /// <summary>
            /// Adau7002PdmToI2sConverterDriverTestDriver
            /// </summary>
            public static readonly Class Adau7002PdmToI2sConverterDriverTestDriver = new Class("Adau7002PdmToI2sConverterDriverTestDriver", "CLASS_SYSTEM_TEST_ADAU7002_PDM_TO_I2S_CONVERTER_DRIVER_TEST_DRIVER", 19);

            /// <summary>
            /// Jesd216StandardNorFlashTestDriver
            /// </summary>
            public static readonly Class Jesd216StandardNorFlashTestDriver = new Class("Jesd216StandardNorFlashTestDriver", "CLASS_SYSTEM_TEST_JESD216_STANDARD_NOR_FLASH_TEST_DRIVER", 20);

            /// <summary>
            /// Ltc5800SmipManagerTestDriver
            /// </summary>
            public static readonly Class Ltc5800SmipManagerTestDriver = new Class("Ltc5800SmipManagerTestDriver", "CLASS_SYSTEM_TEST_LTC5800_SMIP_MANAGER_TEST_DRIVER", 21);

            /// <summary>
            /// Ltc5800SmipMoteTestDriver
            /// </summary>
            public static readonly Class Ltc5800SmipMoteTestDriver = new Class("Ltc5800SmipMoteTestDriver", "CLASS_SYSTEM_TEST_LTC5800_SMIP_MOTE_TEST_DRIVER", 22);

            /// <summary>
            /// M25p32NorFlashTestDriver
            /// </summary>
            public static readonly Class M25p32NorFlashTestDriver = new Class("M25p32NorFlashTestDriver", "CLASS_SYSTEM_TEST_M25P32_NOR_FLASH_TEST_DRIVER", 23);

            /// <summary>
            /// Mag3110MagnetometerTestDriver
            /// </summary>
            public static readonly Class Mag3110MagnetometerTestDriver = new Class("Mag3110MagnetometerTestDriver", "CLASS_SYSTEM_TEST_MAG3110_MAGNETOMETER_TEST_DRIVER", 24);

            /// <summary>
            /// Mc23lc1024BufferTestDriver
            /// </summary>
            public static readonly Class Mc23lc1024BufferTestDriver = new Class("Mc23lc1024BufferTestDriver", "CLASS_SYSTEM_TEST_MC23LC1024_BUFFER_TEST_DRIVER", 25);

            /// <summary>
            /// ReedSwitchProxySensorTestDriver
            /// </summary>
            public static readonly Class ReedSwitchProxySensorTestDriver = new Class("ReedSwitchProxySensorTestDriver", "CLASS_SYSTEM_TEST_REED_SWITCH_PROXY_SENSOR_TEST_DRIVER", 26);

            /// <summary>
            /// Se873GnssTestDriver
            /// </summary>
            public static readonly Class Se873GnssTestDriver = new Class("Se873GnssTestDriver", "CLASS_SYSTEM_TEST_SE873_GNSS_TEST_DRIVER", 27);

            /// <summary>
            /// Sm353ltProximitySensorTestDriver
            /// </summary>
            public static readonly Class Sm353ltProximitySensorTestDriver = new Class("Sm353ltProximitySensorTestDriver", "CLASS_SYSTEM_TEST_SM353LT_PROXIMITY_SENSOR_TEST_DRIVER", 28);

            /// <summary>
            /// Stm24sr64yNfcTestDriver
            /// </summary>
            public static readonly Class Stm24sr64yNfcTestDriver = new Class("Stm24sr64yNfcTestDriver", "CLASS_SYSTEM_TEST_STM24SR64Y_NFC_TEST_DRIVER", 29);

            /// <summary>
            /// Efm32ClockTestDriver
            /// </summary>
            public static readonly Class Efm32ClockTestDriver = new Class("Efm32ClockTestDriver", "CLASS_SYSTEM_TEST_EFM32_CLOCK_TEST_DRIVER", 30);

            /// <summary>
            /// Efm32AdcTemperatureTestDriver
            /// </summary>
            public static readonly Class Efm32AdcTemperatureTestDriver = new Class("Efm32AdcTemperatureTestDriver", "CLASS_SYSTEM_TEST_EFM32_ADC_TEMPERATURE_TEST_DRIVER", 31);

            /// <summary>
            /// StrainGaugeAdcTestDriver
            /// </summary>
            public static readonly Class StrainGaugeAdcTestDriver = new Class("StrainGaugeAdcTestDriver", "CLASS_SYSTEM_TEST_STRAIN_GAUGE_ADC_TEST_DRIVER", 32);

            /// <summary>
            /// Mcp9600ThermocoupleTestDriver
            /// </summary>
            public static readonly Class Mcp9600ThermocoupleTestDriver = new Class("Mcp9600ThermocoupleTestDriver", "CLASS_SYSTEM_TEST_MCP9600_THERMOCOUPLE_TEST_DRIVER", 33);

            /// <summary>
            /// VibrationSensorTestDriver
            /// </summary>
            public static readonly Class VibrationSensorTestDriver = new Class("VibrationSensorTestDriver", "CLASS_SYSTEM_TEST_VIBRATION_SENSOR_TEST_DRIVER", 34);

            /// <summary>
            /// Efm32ProcessorTestDriver
            /// </summary>
            public static readonly Class Efm32ProcessorTestDriver = new Class("Efm32ProcessorTestDriver", "CLASS_SYSTEM_TEST_EFM32_PROCESSOR_TEST_DRIVER", 35);

            /// <summary>
            /// Mx25u3232fFlashTestDriver
            /// </summary>
            public static readonly Class Mx25u3232fFlashTestDriver = new Class("Mx25u3232fFlashTestDriver", "CLASS_SYSTEM_TEST_MX25U3232F_FLASH_TEST_DRIVER", 36);
        }

        /// <summary>
        /// Classes of <see cref="Interface.Accelerometer"/>
        /// </summary>
        public static class Accelerometer
        {
            /// <summary>
            /// Adxl362Accelerometer
            /// </summary>
            public static readonly Class Adxl362Accelerometer = new Class("Adxl362Accelerometer", "CLASS_ACCELEROMETER_ADXL362_ACCELEROMETER", 1);

            /// <summary>
            /// Adxl372Accelerometer
            /// </summary>
            public static readonly Class Adxl372Accelerometer = new Class("Adxl372Accelerometer", "CLASS_ACCELEROMETER_ADXL372_ACCELEROMETER", 2);

            /// <summary>
            /// Adxl375Accelerometer
            /// </summary>
            public static readonly Class Adxl375Accelerometer = new Class("Adxl375Accelerometer", "CLASS_ACCELEROMETER_ADXL375_ACCELEROMETER", 3);

            /// <summary>
            /// Adis16227Accelerometer
            /// </summary>
            public static readonly Class Adis16227Accelerometer = new Class("Adis16227Accelerometer", "CLASS_ACCELEROMETER_ADIS16227_ACCELEROMETER", 4);
        }

        /// <summary>
        /// Classes of <see cref="Interface.Adc"/>
        /// </summary>
        public static class Adc
        {
            /// <summary>
            /// Adc7797
            /// </summary>
            public static readonly Class Adc7797 = new Class("Adc7797", "CLASS_ADC_ADC7797", 1);
        }

        /// <summary>
        /// Classes of <see cref="Interface.I2s"/>
        /// </summary>
        public static class I2s
        {
            /// <summary>
            /// Efm32I2sDriver
            /// </summary>
            public static readonly Class Efm32I2sDriver = new Class("Efm32I2sDriver", "CLASS_I2S_EFM32_I2S_DRIVER", 1);
        }

        /// <summary>
        /// Classes of <see cref="Interface.VibrationSensor"/>
        /// </summary>
        public static class VibrationSensor
        {
            /// <summary>
            /// Wm8731AudioCodec
            /// </summary>
            public static readonly Class Wm8731AudioCodec = new Class("Wm8731AudioCodec", "CLASS_VIBRATION_SENSOR_WM8731_AUDIO_CODEC", 1);

            /// <summary>
            /// Ics43432
            /// </summary>
            public static readonly Class Ics43432 = new Class("Ics43432", "CLASS_VIBRATION_SENSOR_ICS43432", 2);
        }

        /// <summary>
        /// Classes of <see cref="Interface.Dictionary"/>
        /// </summary>
        public static class Dictionary
        {
            /// <summary>
            /// StandardDictionary
            /// </summary>
            public static readonly Class StandardDictionary = new Class("StandardDictionary", "CLASS_DICTIONARY_STANDARD_DICTIONARY", 1);
        }

        /// <summary>
        /// Classes of <see cref="Interface.DigitalComparator"/>
        /// </summary>
        public static class DigitalComparator
        {
            /// <summary>
            /// Mcp3600Thermocouple
            /// </summary>
            public static readonly Class Mcp3600Thermocouple = new Class("Mcp3600Thermocouple", "CLASS_DIGITAL_COMPARATOR_MCP3600_THERMOCOUPLE", 1);
        }

        /// <summary>
        /// Classes of <see cref="Interface.Encoding"/>
        /// </summary>
        public static class Encoding
        {
            /// <summary>
            /// Efm32AesCtrEncoding
            /// </summary>
            public static readonly Class Efm32AesCtrEncoding = new Class("Efm32AesCtrEncoding", "CLASS_ENCODING_EFM32_AES_CTR_ENCODING", 1);
        }

        /// <summary>
        /// Classes of <see cref="Interface.Filter"/>
        /// </summary>
        public static class Filter
        {
            /// <summary>
            /// ArmFirDecimationFilter1
            /// </summary>
            public static readonly Class ArmFirDecimationFilter1 = new Class("ArmFirDecimationFilter1", "CLASS_FILTER_ARM_FIR_DECIMATION_FILTER1", 1);

            /// <summary>
            /// ArmFirDecimationFilter2
            /// </summary>
            public static readonly Class ArmFirDecimationFilter2 = new Class("ArmFirDecimationFilter2", "CLASS_FILTER_ARM_FIR_DECIMATION_FILTER2", 2);

            /// <summary>
            /// ArmFirDecimationFilter3
            /// </summary>
            public static readonly Class ArmFirDecimationFilter3 = new Class("ArmFirDecimationFilter3", "CLASS_FILTER_ARM_FIR_DECIMATION_FILTER3", 3);

            /// <summary>
            /// ArmFirFilter
            /// </summary>
            public static readonly Class ArmFirFilter = new Class("ArmFirFilter", "CLASS_FILTER_ARM_FIR_FILTER", 4);
        }

        /// <summary>
        /// Classes of <see cref="Interface.Gnss"/>
        /// </summary>
        public static class Gnss
        {
            /// <summary>
            /// Se873Gnss
            /// </summary>
            public static readonly Class Se873Gnss = new Class("Se873Gnss", "CLASS_GNSS_SE873_GNSS", 1);

            /// <summary>
            /// ModemGnss
            /// </summary>
            public static readonly Class ModemGnss = new Class("ModemGnss", "CLASS_GNSS_MODEM_GNSS", 2);
        }

        /// <summary>
        /// Classes of <see cref="Interface.Log"/>
        /// </summary>
        public static class Log
        {
            /// <summary>
            /// MessagingLog
            /// </summary>
            public static readonly Class MessagingLog = new Class("MessagingLog", "CLASS_LOG_MESSAGING_LOG", 1);
        }

        /// <summary>
        /// Classes of <see cref="Interface.Magnetometer"/>
        /// </summary>
        public static class Magnetometer
        {
            /// <summary>
            /// Mag3110Magnetometer
            /// </summary>
            public static readonly Class Mag3110Magnetometer = new Class("Mag3110Magnetometer", "CLASS_MAGNETOMETER_MAG3110_MAGNETOMETER", 1);

            /// <summary>
            /// Iis2mdcMagnetometer
            /// </summary>
            public static readonly Class Iis2mdcMagnetometer = new Class("Iis2mdcMagnetometer", "CLASS_MAGNETOMETER_IIS2MDC_MAGNETOMETER", 2);
        }

        /// <summary>
        /// Classes of <see cref="Interface.MessageRouter"/>
        /// </summary>
        public static class MessageRouter
        {
            /// <summary>
            /// StandardMessageRouter
            /// </summary>
            public static readonly Class StandardMessageRouter = new Class("StandardMessageRouter", "CLASS_MESSAGE_ROUTER_STANDARD_MESSAGE_ROUTER", 1);
        }

        /// <summary>
        /// Classes of <see cref="Interface.Modem"/>
        /// </summary>
        public static class Modem
        {
            /// <summary>
            /// He910Modem
            /// </summary>
            public static readonly Class He910Modem = new Class("He910Modem", "CLASS_MODEM_HE910_MODEM", 1);

            /// <summary>
            /// Me910c1Modem
            /// </summary>
            public static readonly Class Me910c1Modem = new Class("Me910c1Modem", "CLASS_MODEM_ME910C1_MODEM", 2);
        }

        /// <summary>
        /// Classes of <see cref="Interface.ModemSocket"/>
        /// </summary>
        public static class ModemSocket
        {
            /// <summary>
            /// He910UdpSocket
            /// </summary>
            public static readonly Class He910UdpSocket = new Class("He910UdpSocket", "CLASS_MODEM_SOCKET_HE910_UDP_SOCKET", 1);

            /// <summary>
            /// He910TcpSocket
            /// </summary>
            public static readonly Class He910TcpSocket = new Class("He910TcpSocket", "CLASS_MODEM_SOCKET_HE910_TCP_SOCKET", 2);

            /// <summary>
            /// He910SecureSocket
            /// </summary>
            public static readonly Class He910SecureSocket = new Class("He910SecureSocket", "CLASS_MODEM_SOCKET_HE910_SECURE_SOCKET", 3);

            /// <summary>
            /// Me910c1UdpSocket
            /// </summary>
            public static readonly Class Me910c1UdpSocket = new Class("Me910c1UdpSocket", "CLASS_MODEM_SOCKET_ME910C1_UDP_SOCKET", 4);

            /// <summary>
            /// Me910c1TcpSocket
            /// </summary>
            public static readonly Class Me910c1TcpSocket = new Class("Me910c1TcpSocket", "CLASS_MODEM_SOCKET_ME910C1_TCP_SOCKET", 5);

            /// <summary>
            /// Me910c1SecureSocket
            /// </summary>
            public static readonly Class Me910c1SecureSocket = new Class("Me910c1SecureSocket", "CLASS_MODEM_SOCKET_ME910C1_SECURE_SOCKET", 6);
        }

        /// <summary>
        /// Classes of <see cref="Interface.ProximitySensor"/>
        /// </summary>
        public static class ProximitySensor
        {
            /// <summary>
            /// Sm353ltProximitySensor
            /// </summary>
            public static readonly Class Sm353ltProximitySensor = new Class("Sm353ltProximitySensor", "CLASS_PROXIMITY_SENSOR_SM353LT_PROXIMITY_SENSOR", 1);

            /// <summary>
            /// ReedSwitchProximitySensor
            /// </summary>
            public static readonly Class ReedSwitchProximitySensor = new Class("ReedSwitchProximitySensor", "CLASS_PROXIMITY_SENSOR_REED_SWITCH_PROXIMITY_SENSOR", 2);

            /// <summary>
            /// Drv5053ProximitySensor
            /// </summary>
            public static readonly Class Drv5053ProximitySensor = new Class("Drv5053ProximitySensor", "CLASS_PROXIMITY_SENSOR_DRV5053_PROXIMITY_SENSOR", 3);
        }

        /// <summary>
        /// Classes of <see cref="Interface.SmipManager"/>
        /// </summary>
        public static class SmipManager
        {
            /// <summary>
            /// Ltc5800SmipManager
            /// </summary>
            public static readonly Class Ltc5800SmipManager = new Class("Ltc5800SmipManager", "CLASS_SMIP_MANAGER_LTC5800_SMIP_MANAGER", 1);
        }

        /// <summary>
        /// Classes of <see cref="Interface.SmipMote"/>
        /// </summary>
        public static class SmipMote
        {
            /// <summary>
            /// Ltc5800SmipMote
            /// </summary>
            public static readonly Class Ltc5800SmipMote = new Class("Ltc5800SmipMote", "CLASS_SMIP_MOTE_LTC5800_SMIP_MOTE", 1);
        }

        /// <summary>
        /// Classes of <see cref="Interface.FileTransfer"/>
        /// </summary>
        public static class FileTransfer
        {
            /// <summary>
            /// Fota
            /// </summary>
            public static readonly Class Fota = new Class("Fota", "CLASS_FILE_TRANSFER_FOTA", 1);
        }

        /// <summary>
        /// Classes of <see cref="Interface.Middleware"/>
        /// </summary>
        public static class Middleware
        {
            /// <summary>
            /// AccelerometerImpactManager
            /// </summary>
            public static readonly Class AccelerometerImpactManager = new Class("AccelerometerImpactManager", "CLASS_MIDDLEWARE_ACCELEROMETER_IMPACT_MANAGER", 1);

            /// <summary>
            /// AccelerometerMotionManager
            /// </summary>
            public static readonly Class AccelerometerMotionManager = new Class("AccelerometerMotionManager", "CLASS_MIDDLEWARE_ACCELEROMETER_MOTION_MANAGER", 2);

            /// <summary>
            /// AccelerometerTiltManager
            /// </summary>
            public static readonly Class AccelerometerTiltManager = new Class("AccelerometerTiltManager", "CLASS_MIDDLEWARE_ACCELEROMETER_TILT_MANAGER", 3);

            /// <summary>
            /// DiagnosticManager
            /// </summary>
            public static readonly Class DiagnosticManager = new Class("DiagnosticManager", "CLASS_MIDDLEWARE_DIAGNOSTIC_MANAGER", 4);

            /// <summary>
            /// FileServerManager
            /// </summary>
            public static readonly Class FileServerManager = new Class("FileServerManager", "CLASS_MIDDLEWARE_FILE_SERVER_MANAGER", 5);

            /// <summary>
            /// GeofenceManager
            /// </summary>
            public static readonly Class GeofenceManager = new Class("GeofenceManager", "CLASS_MIDDLEWARE_GEOFENCE_MANAGER", 6);

            /// <summary>
            /// GnssManager
            /// </summary>
            public static readonly Class GnssManager = new Class("GnssManager", "CLASS_MIDDLEWARE_GNSS_MANAGER", 7);

            /// <summary>
            /// ModemManager
            /// </summary>
            public static readonly Class ModemManager = new Class("ModemManager", "CLASS_MIDDLEWARE_MODEM_MANAGER", 8);

            /// <summary>
            /// NfcManager
            /// </summary>
            public static readonly Class NfcManager = new Class("NfcManager", "CLASS_MIDDLEWARE_NFC_MANAGER", 9);

            /// <summary>
            /// ProximityManager
            /// </summary>
            public static readonly Class ProximityManager = new Class("ProximityManager", "CLASS_MIDDLEWARE_PROXIMITY_MANAGER", 10);

            /// <summary>
            /// ScriptingManager
            /// </summary>
            public static readonly Class ScriptingManager = new Class("ScriptingManager", "CLASS_MIDDLEWARE_SCRIPTING_MANAGER", 11);

            /// <summary>
            /// SmipManager
            /// </summary>
            public static readonly Class SmipManager = new Class("SmipManager", "CLASS_MIDDLEWARE_SMIP_MANAGER", 12);

            /// <summary>
            /// SmipMoteManager
            /// </summary>
            public static readonly Class SmipMoteManager = new Class("SmipMoteManager", "CLASS_MIDDLEWARE_SMIP_MOTE_MANAGER", 13);

            /// <summary>
            /// SystemManager
            /// </summary>
            public static readonly Class SystemManager = new Class("SystemManager", "CLASS_MIDDLEWARE_SYSTEM_MANAGER", 14);

            /// <summary>
            /// HubMonitorManager
            /// </summary>
            public static readonly Class HubMonitorManager = new Class("HubMonitorManager", "CLASS_MIDDLEWARE_HUB_MONITOR_MANAGER", 15);

            /// <summary>
            /// SerialManager
            /// </summary>
            public static readonly Class SerialManager = new Class("SerialManager", "CLASS_MIDDLEWARE_SERIAL_MANAGER", 16);

            /// <summary>
            /// AnalogToDigitalConverterManager
            /// </summary>
            public static readonly Class AnalogToDigitalConverterManager = new Class("AnalogToDigitalConverterManager", "CLASS_MIDDLEWARE_ANALOG_TO_DIGITAL_CONVERTER_MANAGER", 17);

            /// <summary>
            /// TemperatureMonitor
            /// </summary>
            public static readonly Class TemperatureMonitor = new Class("TemperatureMonitor", "CLASS_MIDDLEWARE_TEMPERATURE_MONITOR", 18);

            /// <summary>
            /// VibrationManager
            /// </summary>
            public static readonly Class VibrationManager = new Class("VibrationManager", "CLASS_MIDDLEWARE_VIBRATION_MANAGER", 19);

            /// <summary>
            /// WheelHealthSystemManager
            /// </summary>
            public static readonly Class WheelHealthSystemManager = new Class("WheelHealthSystemManager", "CLASS_MIDDLEWARE_WHEEL_HEALTH_SYSTEM_MANAGER", 20);

            /// <summary>
            /// VibrationLoadStatusManager
            /// </summary>
            public static readonly Class VibrationLoadStatusManager = new Class("VibrationLoadStatusManager", "CLASS_MIDDLEWARE_VIBRATION_LOAD_STATUS_MANAGER", 21);

            /// <summary>
            /// PowerMeasurementManager
            /// </summary>
            public static readonly Class PowerMeasurementManager = new Class("PowerMeasurementManager", "CLASS_MIDDLEWARE_POWER_MEASUREMENT_MANAGER", 22);

            /// <summary>
            /// MicrophoneManager
            /// </summary>
            public static readonly Class MicrophoneManager = new Class("MicrophoneManager", "CLASS_MIDDLEWARE_MICROPHONE_MANAGER", 23);
        }

        /// <summary>
        /// Classes of <see cref="Interface.Compression"/>
        /// </summary>
        public static class Compression
        {
            /// <summary>
            /// Bzip2
            /// </summary>
            public static readonly Class Bzip2 = new Class("Bzip2", "CLASS_COMPRESSION_BZIP2", 1);
        }

        /// <summary>
        /// Classes of <see cref="Interface.Scripting"/>
        /// </summary>
        public static class Scripting
        {
            /// <summary>
            /// ScriptingAccelerometerImpact
            /// </summary>
            public static readonly Class ScriptingAccelerometerImpact = new Class("ScriptingAccelerometerImpact", "CLASS_SCRIPTING_SCRIPTING_ACCELEROMETER_IMPACT", 1);

            /// <summary>
            /// ScriptingVibrationLoadStatus
            /// </summary>
            public static readonly Class ScriptingVibrationLoadStatus = new Class("ScriptingVibrationLoadStatus", "CLASS_SCRIPTING_SCRIPTING_VIBRATION_LOAD_STATUS", 2);
        }

        /// <summary>
        /// Classes of <see cref="Interface.FuelGauge"/>
        /// </summary>
        public static class FuelGauge
        {
            /// <summary>
            /// Max17261FuelGauge
            /// </summary>
            public static readonly Class Max17261FuelGauge = new Class("Max17261FuelGauge", "CLASS_FUEL_GAUGE_MAX17261_FUEL_GAUGE", 1);
        }

        /// <summary>
        /// Classes of <see cref="Interface.Gyroscope"/>
        /// </summary>
        public static class Gyroscope
        {
            /// <summary>
            /// Icg20330Gyroscope
            /// </summary>
            public static readonly Class Icg20330Gyroscope = new Class("Icg20330Gyroscope", "CLASS_GYROSCOPE_ICG20330_GYROSCOPE", 1);
        }
    }
}
