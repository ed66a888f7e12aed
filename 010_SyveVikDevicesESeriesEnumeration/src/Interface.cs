/*
 * Defines a fixed set of named interface identifiers and pairs each one with the Class values that
 * belong to it. Each identifier is an Enumeration built from a display name, an upper-case
 * original name and an integer id. GetAssociatedClasses yields the two shared default classes,
 * then the list supplied by the instance's own type. Both TryGetClass overloads scan that sequence
 * and return the first Class whose Id matches. Plain identifiers are base Interface objects and
 * carry only the defaults. Group identifiers are nested subclasses that override _interfaceClasses
 * with a static array. The static constructor calls CacheTypeMembers only after every identifier
 * field has been assigned.
 */
using SyveVik.Devices.Utility.Enumerations;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace SyveVik.Devices.ESeries.Enumerations.Default
{
    /// <summary>
    /// Ids across the class are distinct. Each value from 0 to 86 is used exactly once, by a plain
    /// field or by a nested subclass constructor, and Wildcard alone uses 255, so an id picks out
    /// at most one of these identifiers. No member declared here carries [DataMember], so the
    /// serialized form depends on Enumeration's own contract. Static fields are named Array, List,
    /// Dictionary, Encoding, Task and String. Those simple names, written as expressions inside
    /// this class or its nested types, therefore bind to the fields rather than to library types.
    /// </summary>
    [DataContract]
    [KnownType(typeof(Enumeration))]
    public class Interface : Enumeration
    {
        #region Default Interfaces
        
        /// <summary>
        /// Not available
        /// </summary>
        public static readonly Interface Na = new Interface("Na", "INTERFACE_NA", 0);

        /// <summary>
        /// All interfaces
        /// </summary>
        public static readonly Interface Wildcard = new Interface("Wildcard", "INTERFACE_WILDCARD", 255);

        #endregion

        #region Associated Classes

        /// <summary>
        /// Gets the classes that are part of the default interfaces
        /// </summary>
        protected static IEnumerable<Class> _defaultClasses = new Class[]
        {
            Class.NA,
            Class.Wildcard,
        };

        /// <summary>
        /// Gets the classes for the derived interfaces
        /// </summary>
        protected virtual IEnumerable<Class> _interfaceClasses { get; } = Enumerable.Empty<Class>();

        #endregion

        /// <summary>
        /// Creates a new instance of <see cref="Interface"/>
        /// </summary>
        public Interface(string name, string originalName, int id)
            : base(name, originalName, id)
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="Interface"/>
        /// </summary>
        public Interface()
        {
        }

        /// <summary>
        /// Attemps to get an associated <see cref="Class"/>
        /// </summary>
        public bool TryGetClass(Enumeration e, out Class cls)
        {
            // Matches on Id alone, so e may be any Enumeration, including another Interface or a
            // Class; its concrete type is ignored. The lambda reads e.Id for every candidate, so a
            // null e throws NullReferenceException when the first candidate is tested, rather than
            // returning false. Candidates are tried in GetAssociatedClasses order and the scan
            // stops at the first hit. For Interface.Accelerometer that order is NA, Wildcard,
            // Adxl362Accelerometer, Adxl372Accelerometer, Adxl375Accelerometer,
            // Adis16227Accelerometer.
            cls = GetAssociatedClasses()
                        .FirstOrDefault(c => c.Id == e.Id);
            // FirstOrDefault gives null when nothing matches, so a false result comes with cls set
            // to null. On success cls is the earliest matching entry, and any later entry with the
            // same Id is never reached.
            return cls != null;
        }

        /// <summary>
        /// Attemps to get an associated <see cref="Class"/>
        /// </summary>
        public bool TryGetClass(int id, out Class cls)
        {
            // Same scan as the overload above, but against a raw integer, so a caller holding only
            // a number needs no Enumeration object and no null check applies. On a plain
            // identifier such as Interface.AdcChannel the sequence holds only Class.NA and
            // Class.Wildcard, so only their ids can succeed. On Interface.SystemTest up to 38
            // entries are compared before a miss returns false.
            cls = GetAssociatedClasses()
                        .FirstOrDefault(c => c.Id == id);
            // A miss always costs a full pass over every associated class, because the sequence is
            // produced lazily by the iterator and is not indexed by id. Repeated lookups of the
            // same id repeat the whole walk.
            return cls != null;
        }

        /// <summary>
        /// Gets all classes associated with the interface and default interfaces
        /// </summary>
        public virtual IEnumerable<Class> GetAssociatedClasses()
        {
            // The method is an iterator, so nothing runs until the result is enumerated, and each
            // new enumeration re-reads both sources. Default classes are yielded before the type's
            // own list. An interface-specific class sharing an Id with NA or Wildcard would
            // therefore lose to the default in TryGetClass. _defaultClasses is static, so every
            // instance of every subclass yields the same two leading entries.
            foreach (Class dc in _defaultClasses) yield return dc;

            // _interfaceClasses is read through the virtual property at enumeration time, so the
            // override of the runtime type is used even when the object is held as a plain
            // Interface. For base Interface objects the property returns an empty sequence and
            // this loop yields nothing. Entries are not deduplicated against the defaults or each
            // other, so Accelerometer yields 2 + 4 = 6 items.
            foreach (Class c in _interfaceClasses) yield return c;
        }

        #region Derived Interfaces
        
        /// <summary>
        /// Derived interface for class group SystemTest
        /// </summary>
        public class SystemTestInterface : Interface
        {
            /// <summary>
            /// Id 66 fills the gap between the plain fields Application (65) and Search (67). Name,
            /// original name and id are fixed inside this constructor, so every SystemTestInterface
            /// created, including the Interface.SystemTest field, carries the same identity and the
            /// same class list.
            /// </summary>
            public SystemTestInterface() : 
                    base("SystemTest", "INTERFACE_SYSTEM_TEST", 66)
            {
            }

            #region Classes

            /// <summary>
            /// Being static, these properties are reached as
            /// Interface.SystemTestInterface.SystemTestManager; C# does not allow them to be read
            /// through the Interface.SystemTest instance. Each access reads Class.SystemTest
            /// afresh, while _classes below holds the values read once during this nested type's
            /// static initialization.
            /// </summary>
            public static Class SystemTestManager => Class.SystemTest.SystemTestManager;

            public static Class Ad7797AdcTestDriver => Class.SystemTest.Ad7797AdcTestDriver;

            public static Class Adis16227AccelerometerTestDriver => Class.SystemTest.Adis16227AccelerometerTestDriver;

            public static Class Adxl362AccelerometerTestDriver => Class.SystemTest.Adxl362AccelerometerTestDriver;

            public static Class Adxl372AccelerometerTestDriver => Class.SystemTest.Adxl372AccelerometerTestDriver;

            public static Class Adxl375AccelerometerTestDriver => Class.SystemTest.Adxl375AccelerometerTestDriver;

            public static Class Drv5053ProximitySensorTestDriver => Class.SystemTest.Drv5053ProximitySensorTestDriver;

            public static Class Efm32AdcTestDriver => Class.SystemTest.Efm32AdcTestDriver;

            public static Class Efm32AnalogComparatorTestDriver => Class.SystemTest.Efm32AnalogComparatorTestDriver;

            public static Class Efm32DmaTestDriver => Class.SystemTest.Efm32DmaTestDriver;

            public static Class Efm32I2cTestDriver => Class.SystemTest.Efm32I2cTestDriver;

            public static Class Efm32I2sTestDriver => Class.SystemTest.Efm32I2sTestDriver;

            public static Class Efm32LeuartSerialTestDriver => Class.SystemTest.Efm32LeuartSerialTestDriver;

            public static Class Efm32SpiTestDriver => Class.SystemTest.Efm32SpiTestDriver;

            public static Class Efm32UartSerialTestDriver => Class.SystemTest.Efm32UartSerialTestDriver;

            public static Class Efm32WatchdogTimeTestDriver => Class.SystemTest.Efm32WatchdogTimeTestDriver;

            public static Class GenericGpioDeviceTestDriver => Class.SystemTest.GenericGpioDeviceTestDriver;

            public static Class ModemTestDriver => Class.SystemTest.ModemTestDriver;

            /// <summary>
            /// The property name mirrors the Class.SystemTest member exactly, and _classes refers
            /// to the property by that same name.
            /// </summary>
            public static Class Adau7002PdmToI2sConverterDriverTestDriver => Class.SystemTest.Adau7002PdmToI2sConverterDriverTestDriver;

            public static Class Jesd216StandardNorFlashTestDriver => Class.SystemTest.Jesd216StandardNorFlashTestDriver;

            public static Class Ltc5800SmipManagerTestDriver => Class.SystemTest.Ltc5800SmipManagerTestDriver;

            public static Class Ltc5800SmipMoteTestDriver => Class.SystemTest.Ltc5800SmipMoteTestDriver;

            public static Class M25p32NorFlashTestDriver => Class.SystemTest.M25p32NorFlashTestDriver;

            public static Class Mag3110MagnetometerTestDriver => Class.SystemTest.Mag3110MagnetometerTestDriver;

            public static Class Mc23lc1024BufferTestDriver => Class.SystemTest.Mc23lc1024BufferTestDriver;

            public static Class ReedSwitchProxySensorTestDriver => Class.SystemTest.ReedSwitchProxySensorTestDriver;

            public static Class Se873GnssTestDriver => Class.SystemTest.Se873GnssTestDriver;

            public static Class Sm353ltProximitySensorTestDriver => Class.SystemTest.Sm353ltProximitySensorTestDriver;

            public static Class Stm24sr64yNfcTestDriver => Class.SystemTest.Stm24sr64yNfcTestDriver;

            public static Class Efm32ClockTestDriver => Class.SystemTest.Efm32ClockTestDriver;

            public static Class Efm32AdcTemperatureTestDriver => Class.SystemTest.Efm32AdcTemperatureTestDriver;

            public static Class StrainGaugeAdcTestDriver => Class.SystemTest.StrainGaugeAdcTestDriver;

            public static Class Mcp9600ThermocoupleTestDriver => Class.SystemTest.Mcp9600ThermocoupleTestDriver;

            public static Class VibrationSensorTestDriver => Class.SystemTest.VibrationSensorTestDriver;

            public static Class Efm32ProcessorTestDriver => Class.SystemTest.Efm32ProcessorTestDriver;

            /// <summary>
            /// Last of the 36 properties, matching the last entry of _classes below.
            /// </summary>
            public static Class Mx25u3232fFlashTestDriver => Class.SystemTest.Mx25u3232fFlashTestDriver;

            #endregion

            #region Associated Classes

            /// <summary>
            /// Holds all 36 properties above in the same order, which is the order
            /// GetAssociatedClasses yields them after the two defaults. A TryGetClass hit therefore
            /// returns the earliest entry with that Id. A new test-driver class must be added both
            /// as a property and here, because lookups consult only this array.
            /// </summary>
            private static readonly Class[] _classes = new Class[]
            {
                SystemTestManager,
                Ad7797AdcTestDriver,
                Adis16227AccelerometerTestDriver,
                Adxl362AccelerometerTestDriver,
                Adxl372AccelerometerTestDriver,
                Adxl375AccelerometerTestDriver,
                Drv5053ProximitySensorTestDriver,
                Efm32AdcTestDriver,
                Efm32AnalogComparatorTestDriver,
                Efm32DmaTestDriver,
                Efm32I2cTestDriver,
                Efm32I2sTestDriver,
                Efm32LeuartSerialTestDriver,
                Efm32SpiTestDriver,
                Efm32UartSerialTestDriver,
                Efm32WatchdogTimeTestDriver,
                GenericGpioDeviceTestDriver,
                ModemTestDriver,
                Adau7002PdmToI2sConverterDriverTestDriver,
                Jesd216StandardNorFlashTestDriver,
                Ltc5800SmipManagerTestDriver,
                Ltc5800SmipMoteTestDriver,
                M25p32NorFlashTestDriver,
                Mag3110MagnetometerTestDriver,
                Mc23lc1024BufferTestDriver,
                ReedSwitchProxySensorTestDriver,
                Se873GnssTestDriver,
                Sm353ltProximitySensorTestDriver,
                Stm24sr64yNfcTestDriver,
                Efm32ClockTestDriver,
                Efm32AdcTemperatureTestDriver,
                StrainGaugeAdcTestDriver,
                Mcp9600ThermocoupleTestDriver,
                VibrationSensorTestDriver,
                Efm32ProcessorTestDriver,
                Mx25u3232fFlashTestDriver,
            };

            /// <summary>
            /// Replaces the base's empty sequence, so GetAssociatedClasses on SystemTest yields 2 +
            /// 36 = 38 items. The array is static, so all SystemTestInterface objects share one
            /// list.
            /// </summary>
            protected override IEnumerable<Class> _interfaceClasses => _classes;

            #endregion
        }

        /// <summary>
        /// Derived interface for class group Accelerometer
        /// </summary>
        public class AccelerometerInterface : Interface
        {
            /// <summary>
            /// Id 1 is the lowest id after Na (0). The arguments pass straight through to
            /// Enumeration, as with every other identifier in this class.
            /// </summary>
            public AccelerometerInterface() : 
                    base("Accelerometer", "INTERFACE_ACCELEROMETER", 1)
            {
            }

            #region Classes

            /// <summary>
            /// Reads Class.Accelerometer on each access. The array below captures the same four
            /// members once, when this nested type's statics initialize.
            /// </summary>
            public static Class Adxl362Accelerometer => Class.Accelerometer.Adxl362Accelerometer;

            public static Class Adxl372Accelerometer => Class.Accelerometer.Adxl372Accelerometer;

            public static Class Adxl375Accelerometer => Class.Accelerometer.Adxl375Accelerometer;

            /// <summary>
            /// Adis16227Accelerometer is declared last and is also last in the lookup order.
            /// </summary>
            public static Class Adis16227Accelerometer => Class.Accelerometer.Adis16227Accelerometer;

            #endregion

            #region Associated Classes

            /// <summary>
            /// Four entries, so TryGetClass on Interface.Accelerometer compares at most six
            /// classes: NA, Wildcard, then these in this order.
            /// </summary>
            private static readonly Class[] _classes = new Class[]
            {
                Adxl362Accelerometer,
                Adxl372Accelerometer,
                Adxl375Accelerometer,
                Adis16227Accelerometer,
            };

            /// <summary>
            /// Without this override the subclass would inherit the empty base sequence and offer
            /// only the two default classes, like a plain identifier.
            /// </summary>
            protected override IEnumerable<Class> _interfaceClasses => _classes;

            #endregion
        }

        /// <summary>
        /// Derived interface for class group Adc
        /// </summary>
        public class AdcInterface : Interface
        {
            /// <summary>
            /// Id 2 sits just after Accelerometer (1) and before the plain AdcChannel (3).
            /// AdcChannel, AdcReference and AdcExcitation are plain Interface objects, so they
            /// carry no classes of their own.
            /// </summary>
            public AdcInterface() : 
                    base("Adc", "INTERFACE_ADC", 2)
            {
            }

            #region Classes

            /// <summary>
            /// Resolved through Class.Adc. The SystemTest group's Ad7797AdcTestDriver is a separate
            /// member reached through Class.SystemTest, so the two are listed under different
            /// identifiers.
            /// </summary>
            public static Class Adc7797 => Class.Adc.Adc7797;

            #endregion

            #region Associated Classes

            /// <summary>
            /// A single-entry list, so Interface.Adc yields three classes in total: the two
            /// defaults and Adc7797.
            /// </summary>
            private static readonly Class[] _classes = new Class[]
            {
                Adc7797,
            };

            /// <summary>
            /// Supplies the array to GetAssociatedClasses. Both TryGetClass overloads on
            /// Interface.Adc see this entry third.
            /// </summary>
            protected override IEnumerable<Class> _interfaceClasses => _classes;

            #endregion
        }

        /// <summary>
        /// Derived interface for class group I2s
        /// </summary>
        public class I2sInterface : Interface
        {
            /// <summary>
            /// Id 71 lies between the plain String (70) and Flash (72) fields.
            /// </summary>
            public I2sInterface() : 
                    base("I2s", "INTERFACE_I2S", 71)
            {
            }

            #region Classes

            public static Class Efm32I2sDriver => Class.I2s.Efm32I2sDriver;

            #endregion

            #region Associated Classes

            /// <summary>
            /// One entry, so an id lookup on Interface.I2s succeeds for NA, Wildcard or
            /// Efm32I2sDriver only.
            /// </summary>
            private static readonly Class[] _classes = new Class[]
            {
                Efm32I2sDriver,
            };

            protected override IEnumerable<Class> _interfaceClasses => _classes;

            #endregion
        }

        /// <summary>
        /// Derived interface for class group VibrationSensor
        /// </summary>
        public class VibrationSensorInterface : Interface
        {
            /// <summary>
            /// Id 73 lies between the plain Flash (72) and Stopwatch (74) fields.
            /// </summary>
            public VibrationSensorInterface() : 
                    base("VibrationSensor", "INTERFACE_VIBRATION_SENSOR", 73)
            {
            }

            #region Classes

            public static Class Wm8731AudioCodec => Class.VibrationSensor.Wm8731AudioCodec;

            public static Class Ics43432 => Class.VibrationSensor.Ics43432;

            #endregion

            #region Associated Classes

            /// <summary>
            /// Two entries in declaration order, so Wm8731AudioCodec is compared before Ics43432,
            /// and a shared Id would resolve to Wm8731AudioCodec.
            /// </summary>
            private static readonly Class[] _classes = new Class[]
            {
                Wm8731AudioCodec,
                Ics43432,
            };

            /// <summary>
            /// Gives Interface.VibrationSensor four associated classes in all.
            /// </summary>
            protected override IEnumerable<Class> _interfaceClasses => _classes;

            #endregion
        }

        /// <summary>
        /// Derived interface for class group Dictionary
        /// </summary>
        public class DictionaryInterface : Interface
        {
            /// <summary>
            /// Id 16 lies between the plain Device (15) and Dma (17) fields.
            /// </summary>
            public DictionaryInterface() : 
                    base("Dictionary", "INTERFACE_DICTIONARY", 16)
            {
            }

            #region Classes

            public static Class StandardDictionary => Class.Dictionary.StandardDictionary;

            #endregion

            #region Associated Classes

            /// <summary>
            /// One entry; Interface.Dictionary yields three classes.
            /// </summary>
            private static readonly Class[] _classes = new Class[]
            {
                StandardDictionary,
            };

            protected override IEnumerable<Class> _interfaceClasses => _classes;

            #endregion
        }

        /// <summary>
        /// Derived interface for class group DigitalComparator
        /// </summary>
        public class DigitalComparatorInterface : Interface
        {
            /// <summary>
            /// Id 77 lies between the plain Led (76) and SequentialWriter (78) fields.
            /// </summary>
            public DigitalComparatorInterface() : 
                    base("DigitalComparator", "INTERFACE_DIGITAL_COMPARATOR", 77)
            {
            }

            #region Classes

            public static Class Mcp3600Thermocouple => Class.DigitalComparator.Mcp3600Thermocouple;

            #endregion

            #region Associated Classes

            /// <summary>
            /// A single entry taken from Class.DigitalComparator, so Interface.DigitalComparator
            /// yields three classes.
            /// </summary>
            private static readonly Class[] _classes = new Class[]
            {
                Mcp3600Thermocouple,
            };

            protected override IEnumerable<Class> _interfaceClasses => _classes;

            #endregion
        }

        /// <summary>
        /// Derived interface for class group Encoding
        /// </summary>
        public class EncodingInterface : Interface
        {
            /// <summary>
            /// Id 20 lies between the plain DynamicMemory (19) and EnergyManager (21) fields.
            /// </summary>
            public EncodingInterface() : 
                    base("Encoding", "INTERFACE_ENCODING", 20)
            {
            }

            #region Classes

            public static Class Efm32AesCtrEncoding => Class.Encoding.Efm32AesCtrEncoding;

            #endregion

            #region Associated Classes

            /// <summary>
            /// One entry; Interface.Encoding yields three classes.
            /// </summary>
            private static readonly Class[] _classes = new Class[]
            {
                Efm32AesCtrEncoding,
            };

            protected override IEnumerable<Class> _interfaceClasses => _classes;

            #endregion
        }

        /// <summary>
        /// Derived interface for class group Filter
        /// </summary>
        public class FilterInterface : Interface
        {
            /// <summary>
            /// Id 24 lies between the plain FileManager (23) and Gpio (25) fields.
            /// </summary>
            public FilterInterface() : 
                    base("Filter", "INTERFACE_FILTER", 24)
            {
            }

            #region Classes

            /// <summary>
            /// The three numbered decimation variants and ArmFirFilter all come from Class.Filter.
            /// Each property re-reads its member on access.
            /// </summary>
            public static Class ArmFirDecimationFilter1 => Class.Filter.ArmFirDecimationFilter1;

            public static Class ArmFirDecimationFilter2 => Class.Filter.ArmFirDecimationFilter2;

            public static Class ArmFirDecimationFilter3 => Class.Filter.ArmFirDecimationFilter3;

            public static Class ArmFirFilter => Class.Filter.ArmFirFilter;

            #endregion

            #region Associated Classes

            /// <summary>
            /// Three numbered decimation variants followed by ArmFirFilter. The lookup tries them
            /// in this order after the defaults, so Interface.Filter compares at most six classes.
            /// </summary>
            private static readonly Class[] _classes = new Class[]
            {
                ArmFirDecimationFilter1,
                ArmFirDecimationFilter2,
                ArmFirDecimationFilter3,
                ArmFirFilter,
            };

            protected override IEnumerable<Class> _interfaceClasses => _classes;

            #endregion
        }

        /// <summary>
        /// Derived interface for class group Gnss
        /// </summary>
        public class GnssInterface : Interface
        {
            /// <summary>
            /// Id 27 lies between the plain GpioPin (26) and I2c (28) fields.
            /// </summary>
            public GnssInterface() : 
                    base("Gnss", "INTERFACE_GNSS", 27)
            {
            }

            #region Classes

            public static Class Se873Gnss => Class.Gnss.Se873Gnss;

            /// <summary>
            /// ModemGnss is taken from Class.Gnss, not from the Modem group, so it is reachable
            /// only through Interface.Gnss here.
            /// </summary>
            public static Class ModemGnss => Class.Gnss.ModemGnss;

            #endregion

            #region Associated Classes

            /// <summary>
            /// Se873Gnss precedes ModemGnss, so it is compared first after NA and Wildcard.
            /// </summary>
            private static readonly Class[] _classes = new Class[]
            {
                Se873Gnss,
                ModemGnss,
            };

            protected override IEnumerable<Class> _interfaceClasses => _classes;

            #endregion
        }

        /// <summary>
        /// Derived interface for class group Log
        /// </summary>
        public class LogInterface : Interface
        {
            /// <summary>
            /// Id 34 lies between the plain List (33) and the Magnetometer subclass (35).
            /// </summary>
            public LogInterface() : 
                    base("Log", "INTERFACE_LOG", 34)
            {
            }

            #region Classes

            public static Class MessagingLog => Class.Log.MessagingLog;

            #endregion

            #region Associated Classes

            /// <summary>
            /// One entry; Interface.Log yields three classes.
            /// </summary>
            private static readonly Class[] _classes = new Class[]
            {
                MessagingLog,
            };

            protected override IEnumerable<Class> _interfaceClasses => _classes;

            #endregion
        }

        /// <summary>
        /// Derived interface for class group Magnetometer
        /// </summary>
        public class MagnetometerInterface : Interface
        {
            /// <summary>
            /// Id 35 lies between Log (34) and the plain MemoryAccess (36).
            /// </summary>
            public MagnetometerInterface() : 
                    base("Magnetometer", "INTERFACE_MAGNETOMETER", 35)
            {
            }

            #region Classes

            public static Class Mag3110Magnetometer => Class.Magnetometer.Mag3110Magnetometer;

            public static Class Iis2mdcMagnetometer => Class.Magnetometer.Iis2mdcMagnetometer;

            #endregion

            #region Associated Classes

            /// <summary>
            /// Mag3110Magnetometer is compared before Iis2mdcMagnetometer, and
            /// Interface.Magnetometer yields four classes.
            /// </summary>
            private static readonly Class[] _classes = new Class[]
            {
                Mag3110Magnetometer,
                Iis2mdcMagnetometer,
            };

            protected override IEnumerable<Class> _interfaceClasses => _classes;

            #endregion
        }

        /// <summary>
        /// Derived interface for class group MessageRouter
        /// </summary>
        public class MessageRouterInterface : Interface
        {
            /// <summary>
            /// Id 38 lies between the plain MemoryAllocation (37) and Modem (39).
            /// </summary>
            public MessageRouterInterface() : 
                    base("MessageRouter", "INTERFACE_MESSAGE_ROUTER", 38)
            {
            }

            #region Classes

            public static Class StandardMessageRouter => Class.MessageRouter.StandardMessageRouter;

            #endregion

            #region Associated Classes

            /// <summary>
            /// One entry; Interface.MessageRouter yields three classes.
            /// </summary>
            private static readonly Class[] _classes = new Class[]
            {
                StandardMessageRouter,
            };

            protected override IEnumerable<Class> _interfaceClasses => _classes;

            #endregion
        }

        /// <summary>
        /// Derived interface for class group Modem
        /// </summary>
        public class ModemInterface : Interface
        {
            /// <summary>
            /// Id 39 is directly followed by ModemSocket (40), so the two modem groups hold
            /// consecutive ids.
            /// </summary>
            public ModemInterface() : 
                    base("Modem", "INTERFACE_MODEM", 39)
            {
            }

            #region Classes

            public static Class He910Modem => Class.Modem.He910Modem;

            public static Class Me910c1Modem => Class.Modem.Me910c1Modem;

            #endregion

            #region Associated Classes

            /// <summary>
            /// He910Modem precedes Me910c1Modem in the lookup order; Interface.Modem yields four
            /// classes.
            /// </summary>
            private static readonly Class[] _classes = new Class[]
            {
                He910Modem,
                Me910c1Modem,
            };

            protected override IEnumerable<Class> _interfaceClasses => _classes;

            #endregion
        }

        /// <summary>
        /// Derived interface for class group ModemSocket
        /// </summary>
        public class ModemSocketInterface : Interface
        {
            /// <summary>
            /// Id 40 lies between Modem (39) and the plain Nfc (41).
            /// </summary>
            public ModemSocketInterface() : 
                    base("ModemSocket", "INTERFACE_MODEM_SOCKET", 40)
            {
            }

            #region Classes

            public static Class He910UdpSocket => Class.ModemSocket.He910UdpSocket;

            public static Class He910TcpSocket => Class.ModemSocket.He910TcpSocket;

            public static Class He910SecureSocket => Class.ModemSocket.He910SecureSocket;

            public static Class Me910c1UdpSocket => Class.ModemSocket.Me910c1UdpSocket;

            public static Class Me910c1TcpSocket => Class.ModemSocket.Me910c1TcpSocket;

            public static Class Me910c1SecureSocket => Class.ModemSocket.Me910c1SecureSocket;

            #endregion

            #region Associated Classes

            /// <summary>
            /// Six sockets: He910 UDP, TCP and secure, then the same three for Me910c1.
            /// Interface.ModemSocket therefore yields eight classes, and a lookup compares them in
            /// exactly this order.
            /// </summary>
            private static readonly Class[] _classes = new Class[]
            {
                He910UdpSocket,
                He910TcpSocket,
                He910SecureSocket,
                Me910c1UdpSocket,
                Me910c1TcpSocket,
                Me910c1SecureSocket,
            };

            /// <summary>
            /// Like the other overrides, returns the shared static array rather than building a
            /// sequence per call.
            /// </summary>
            protected override IEnumerable<Class> _interfaceClasses => _classes;

            #endregion
        }

        /// <summary>
        /// Derived interface for class group ProximitySensor
        /// </summary>
        public class ProximitySensorInterface : Interface
        {
            /// <summary>
            /// Id 42 lies between the plain Nfc (41) and Queue (43) fields.
            /// </summary>
            public ProximitySensorInterface() : 
                    base("ProximitySensor", "INTERFACE_PROXIMITY_SENSOR", 42)
            {
            }

            #region Classes

            public static Class Sm353ltProximitySensor => Class.ProximitySensor.Sm353ltProximitySensor;

            public static Class ReedSwitchProximitySensor => Class.ProximitySensor.ReedSwitchProximitySensor;

            public static Class Drv5053ProximitySensor => Class.ProximitySensor.Drv5053ProximitySensor;

            #endregion

            #region Associated Classes

            /// <summary>
            /// Three entries in declaration order, so Interface.ProximitySensor yields five classes
            /// with Sm353ltProximitySensor compared first after the defaults.
            /// </summary>
            private static readonly Class[] _classes = new Class[]
            {
                Sm353ltProximitySensor,
                ReedSwitchProximitySensor,
                Drv5053ProximitySensor,
            };

            protected override IEnumerable<Class> _interfaceClasses => _classes;

            #endregion
        }

        /// <summary>
        /// Derived interface for class group SmipManager
        /// </summary>
        public class SmipManagerInterface : Interface
        {
            /// <summary>
            /// Id 52 lies between the plain Serial (51) and SmipMote (53).
            /// </summary>
            public SmipManagerInterface() : 
                    base("SmipManager", "INTERFACE_SMIP_MANAGER", 52)
            {
            }

            #region Classes

            public static Class Ltc5800SmipManager => Class.SmipManager.Ltc5800SmipManager;

            #endregion

            #region Associated Classes

            /// <summary>
            /// One entry; Interface.SmipManager yields three classes.
            /// </summary>
            private static readonly Class[] _classes = new Class[]
            {
                Ltc5800SmipManager,
            };

            protected override IEnumerable<Class> _interfaceClasses => _classes;

            #endregion
        }

        /// <summary>
        /// Derived interface for class group SmipMote
        /// </summary>
        public class SmipMoteInterface : Interface
        {
            /// <summary>
            /// Id 53 lies between SmipManager (52) and the plain Spi (54).
            /// </summary>
            public SmipMoteInterface() : 
                    base("SmipMote", "INTERFACE_SMIP_MOTE", 53)
            {
            }

            #region Classes

            public static Class Ltc5800SmipMote => Class.SmipMote.Ltc5800SmipMote;

            #endregion

            #region Associated Classes

            /// <summary>
            /// One entry; Interface.SmipMote yields three classes.
            /// </summary>
            private static readonly Class[] _classes = new Class[]
            {
                Ltc5800SmipMote,
            };

            protected override IEnumerable<Class> _interfaceClasses => _classes;

            #endregion
        }

        /// <summary>
        /// Derived interface for class group FileTransfer
        /// </summary>
        public class FileTransferInterface : Interface
        {
            /// <summary>
            /// Id 75 lies between the plain Stopwatch (74) and Led (76) fields.
            /// </summary>
            public FileTransferInterface() : 
                    base("FileTransfer", "INTERFACE_FILE_TRANSFER", 75)
            {
            }

            #region Classes

            public static Class Fota => Class.FileTransfer.Fota;

            #endregion

            #region Associated Classes

            /// <summary>
            /// One entry; Interface.FileTransfer yields three classes.
            /// </summary>
            private static readonly Class[] _classes = new Class[]
            {
                Fota,
            };

            protected override IEnumerable<Class> _interfaceClasses => _classes;

            #endregion
        }

        /// <summary>
        /// Derived interface for class group Middleware
        /// </summary>
        public class MiddlewareInterface : Interface
        {
            /// <summary>
            /// Id 64 lies between the plain WatchdogTimer (63) and Application (65) fields.
            /// </summary>
            public MiddlewareInterface() : 
                    base("Middleware", "INTERFACE_MIDDLEWARE", 64)
            {
            }

            #region Classes

            /// <summary>
            /// All 23 properties read Class.Middleware on every access. Being static, they are
            /// reached through Interface.MiddlewareInterface, not through the Interface.Middleware
            /// instance.
            /// </summary>
            public static Class AccelerometerImpactManager => Class.Middleware.AccelerometerImpactManager;

            public static Class AccelerometerMotionManager => Class.Middleware.AccelerometerMotionManager;

            public static Class AccelerometerTiltManager => Class.Middleware.AccelerometerTiltManager;

            public static Class DiagnosticManager => Class.Middleware.DiagnosticManager;

            public static Class FileServerManager => Class.Middleware.FileServerManager;

            public static Class GeofenceManager => Class.Middleware.GeofenceManager;

            public static Class GnssManager => Class.Middleware.GnssManager;

            public static Class ModemManager => Class.Middleware.ModemManager;

            public static Class NfcManager => Class.Middleware.NfcManager;

            public static Class ProximityManager => Class.Middleware.ProximityManager;

            public static Class ScriptingManager => Class.Middleware.ScriptingManager;

            /// <summary>
            /// Inside MiddlewareInterface the name SmipManager binds to this property, not to the
            /// inherited Interface.SmipManager field. The SmipManager entry in _classes below is
            /// therefore this Class value, not the SmipManagerInterface identifier.
            /// </summary>
            public static Class SmipManager => Class.Middleware.SmipManager;

            public static Class SmipMoteManager => Class.Middleware.SmipMoteManager;

            public static Class SystemManager => Class.Middleware.SystemManager;

            public static Class HubMonitorManager => Class.Middleware.HubMonitorManager;

            public static Class SerialManager => Class.Middleware.SerialManager;

            public static Class AnalogToDigitalConverterManager => Class.Middleware.AnalogToDigitalConverterManager;

            public static Class TemperatureMonitor => Class.Middleware.TemperatureMonitor;

            public static Class VibrationManager => Class.Middleware.VibrationManager;

            public static Class WheelHealthSystemManager => Class.Middleware.WheelHealthSystemManager;

            public static Class VibrationLoadStatusManager => Class.Middleware.VibrationLoadStatusManager;

            public static Class PowerMeasurementManager => Class.Middleware.PowerMeasurementManager;

            /// <summary>
            /// Last of the 23 properties, matching the last array entry below.
            /// </summary>
            public static Class MicrophoneManager => Class.Middleware.MicrophoneManager;

            #endregion

            #region Associated Classes

            /// <summary>
            /// Lists all 23 properties in declaration order, so Interface.Middleware yields 2 + 23
            /// = 25 classes. A lookup miss walks all of them.
            /// </summary>
            private static readonly Class[] _classes = new Class[]
            {
                AccelerometerImpactManager,
                AccelerometerMotionManager,
                AccelerometerTiltManager,
                DiagnosticManager,
                FileServerManager,
                GeofenceManager,
                GnssManager,
                ModemManager,
                NfcManager,
                ProximityManager,
                ScriptingManager,
                SmipManager,
                SmipMoteManager,
                SystemManager,
                HubMonitorManager,
                SerialManager,
                AnalogToDigitalConverterManager,
                TemperatureMonitor,
                VibrationManager,
                WheelHealthSystemManager,
                VibrationLoadStatusManager,
                PowerMeasurementManager,
                MicrophoneManager,
            };

            /// <summary>
            /// Supplies the middleware list to GetAssociatedClasses; without it these 23 classes
            /// would be unreachable by id through this identifier.
            /// </summary>
            protected override IEnumerable<Class> _interfaceClasses => _classes;

            #endregion
        }

        /// <summary>
        /// Derived interface for class group Compression
        /// </summary>
        public class CompressionInterface : Interface
        {
            /// <summary>
            /// Id 80 lies between the plain SequentialWriterController (79) and Io (81) fields.
            /// </summary>
            public CompressionInterface() : 
                    base("Compression", "INTERFACE_COMPRESSION", 80)
            {
            }

            #region Classes

            public static Class Bzip2 => Class.Compression.Bzip2;

            #endregion

            #region Associated Classes

            /// <summary>
            /// One entry; Interface.Compression yields three classes.
            /// </summary>
            private static readonly Class[] _classes = new Class[]
            {
                Bzip2,
            };

            protected override IEnumerable<Class> _interfaceClasses => _classes;

            #endregion
        }

        /// <summary>
        /// Derived interface for class group Scripting
        /// </summary>
        public class ScriptingInterface : Interface
        {
            /// <summary>
            /// Id 48 lies between the plain RtosSemaphore (47) and ScriptingModule (49) fields.
            /// ScriptingModule and ScriptingContext are plain identifiers with only the default
            /// classes.
            /// </summary>
            public ScriptingInterface() : 
                    base("Scripting", "INTERFACE_SCRIPTING", 48)
            {
            }

            #region Classes

            public static Class ScriptingAccelerometerImpact => Class.Scripting.ScriptingAccelerometerImpact;

            public static Class ScriptingVibrationLoadStatus => Class.Scripting.ScriptingVibrationLoadStatus;

            #endregion

            #region Associated Classes

            /// <summary>
            /// ScriptingAccelerometerImpact precedes ScriptingVibrationLoadStatus, so
            /// Interface.Scripting yields four classes in that order after the defaults.
            /// </summary>
            private static readonly Class[] _classes = new Class[]
            {
                ScriptingAccelerometerImpact,
                ScriptingVibrationLoadStatus,
            };

            protected override IEnumerable<Class> _interfaceClasses => _classes;

            #endregion
        }

        /// <summary>
        /// Derived interface for class group FuelGauge
        /// </summary>
        public class FuelGaugeInterface : Interface
        {
            /// <summary>
            /// Id 84 lies between the plain File (83) and Gyroscope (85).
            /// </summary>
            public FuelGaugeInterface() : 
                    base("FuelGauge", "INTERFACE_FUEL_GAUGE", 84)
            {
            }

            #region Classes

            public static Class Max17261FuelGauge => Class.FuelGauge.Max17261FuelGauge;

            #endregion

            #region Associated Classes

            /// <summary>
            /// One entry; Interface.FuelGauge yields three classes.
            /// </summary>
            private static readonly Class[] _classes = new Class[]
            {
                Max17261FuelGauge,
            };

            protected override IEnumerable<Class> _interfaceClasses => _classes;

            #endregion
        }

        /// <summary>
        /// Derived interface for class group Gyroscope
        /// </summary>
        public class GyroscopeInterface : Interface
        {
            /// <summary>
            /// Id 85 is followed only by the plain NextIndex (86), the highest id below Wildcard's
            /// 255.
            /// </summary>
            public GyroscopeInterface() : 
                    base("Gyroscope", "INTERFACE_GYROSCOPE", 85)
            {
            }

            #region Classes

            public static Class Icg20330Gyroscope => Class.Gyroscope.Icg20330Gyroscope;

            #endregion

            #region Associated Classes

            /// <summary>
            /// One entry; Interface.Gyroscope yields three classes.
            /// </summary>
            private static readonly Class[] _classes = new Class[]
            {
                Icg20330Gyroscope,
            };

            /// <summary>
            /// Last subclass override; every nested subclass follows this same pattern of a static
            /// array returned through _interfaceClasses.
            /// </summary>
            protected override IEnumerable<Class> _interfaceClasses => _classes;

            #endregion
        }

        #endregion

        /// <summary>
        /// Type-specific read-only properties
        /// </summary>
        #region - Interfaces -

        /// <summary>
        /// AdcChannel
        /// </summary>
        public static readonly Interface AdcChannel = new Interface("AdcChannel", "INTERFACE_ADC_CHANNEL", 3);

        /// <summary>
        /// AdcReference
        /// </summary>
        public static readonly Interface AdcReference = new Interface("AdcReference", "INTERFACE_ADC_REFERENCE", 4);

        /// <summary>
        /// AdcExcitation
        /// </summary>
        public static readonly Interface AdcExcitation = new Interface("AdcExcitation", "INTERFACE_ADC_EXCITATION", 5);

        /// <summary>
        /// AnalogComparator
        /// </summary>
        public static readonly Interface AnalogComparator = new Interface("AnalogComparator", "INTERFACE_ANALOG_COMPARATOR", 6);

        /// <summary>
        /// Array
        /// </summary>
        public static readonly Interface Array = new Interface("Array", "INTERFACE_ARRAY", 7);

        /// <summary>
        /// Atomic
        /// </summary>
        public static readonly Interface Atomic = new Interface("Atomic", "INTERFACE_ATOMIC", 8);

        /// <summary>
        /// Base
        /// </summary>
        public static readonly Interface Base = new Interface("Base", "INTERFACE_BASE", 9);

        /// <summary>
        /// Buffer
        /// </summary>
        public static readonly Interface Buffer = new Interface("Buffer", "INTERFACE_BUFFER", 10);

        /// <summary>
        /// BufferController
        /// </summary>
        public static readonly Interface BufferController = new Interface("BufferController", "INTERFACE_BUFFER_CONTROLLER", 11);

        /// <summary>
        /// Clock
        /// </summary>
        public static readonly Interface Clock = new Interface("Clock", "INTERFACE_CLOCK", 12);

        /// <summary>
        /// Configuration
        /// </summary>
        public static readonly Interface Configuration = new Interface("Configuration", "INTERFACE_CONFIGURATION", 13);

        /// <summary>
        /// Crc
        /// </summary>
        public static readonly Interface Crc = new Interface("Crc", "INTERFACE_CRC", 14);

        /// <summary>
        /// Device
        /// </summary>
        public static readonly Interface Device = new Interface("Device", "INTERFACE_DEVICE", 15);

        /// <summary>
        /// Dma
        /// </summary>
        public static readonly Interface Dma = new Interface("Dma", "INTERFACE_DMA", 17);

        /// <summary>
        /// DmaChannel
        /// </summary>
        public static readonly Interface DmaChannel = new Interface("DmaChannel", "INTERFACE_DMA_CHANNEL", 18);

        /// <summary>
        /// DynamicMemory
        /// </summary>
        public static readonly Interface DynamicMemory = new Interface("DynamicMemory", "INTERFACE_DYNAMIC_MEMORY", 19);

        /// <summary>
        /// EnergyManager
        /// </summary>
        public static readonly Interface EnergyManager = new Interface("EnergyManager", "INTERFACE_ENERGY_MANAGER", 21);

        /// <summary>
        /// EnergyManagerResource
        /// </summary>
        public static readonly Interface EnergyManagerResource = new Interface("EnergyManagerResource", "INTERFACE_ENERGY_MANAGER_RESOURCE", 22);

        /// <summary>
        /// FileManager
        /// </summary>
        public static readonly Interface FileManager = new Interface("FileManager", "INTERFACE_FILE_MANAGER", 23);

        /// <summary>
        /// Gpio
        /// </summary>
        public static readonly Interface Gpio = new Interface("Gpio", "INTERFACE_GPIO", 25);

        /// <summary>
        /// GpioPin
        /// </summary>
        public static readonly Interface GpioPin = new Interface("GpioPin", "INTERFACE_GPIO_PIN", 26);

        /// <summary>
        /// I2c
        /// </summary>
        public static readonly Interface I2c = new Interface("I2c", "INTERFACE_I2C", 28);

        /// <summary>
        /// I2cBus
        /// </summary>
        public static readonly Interface I2cBus = new Interface("I2cBus", "INTERFACE_I2C_BUS", 29);

        /// <summary>
        /// InterruptDriver
        /// </summary>
        public static readonly Interface InterruptDriver = new Interface("InterruptDriver", "INTERFACE_INTERRUPT_DRIVER", 30);

        /// <summary>
        /// Interrupt
        /// </summary>
        public static readonly Interface Interrupt = new Interface("Interrupt", "INTERFACE_INTERRUPT", 31);

        /// <summary>
        /// StringIo
        /// </summary>
        public static readonly Interface StringIo = new Interface("StringIo", "INTERFACE_STRING_IO", 32);

        /// <summary>
        /// List
        /// </summary>
        public static readonly Interface List = new Interface("List", "INTERFACE_LIST", 33);

        /// <summary>
        /// MemoryAccess
        /// </summary>
        public static readonly Interface MemoryAccess = new Interface("MemoryAccess", "INTERFACE_MEMORY_ACCESS", 36);

        /// <summary>
        /// MemoryAllocation
        /// </summary>
        public static readonly Interface MemoryAllocation = new Interface("MemoryAllocation", "INTERFACE_MEMORY_ALLOCATION", 37);

        /// <summary>
        /// Nfc
        /// </summary>
        public static readonly Interface Nfc = new Interface("Nfc", "INTERFACE_NFC", 41);

        /// <summary>
        /// Queue
        /// </summary>
        public static readonly Interface Queue = new Interface("Queue", "INTERFACE_QUEUE", 43);

        /// <summary>
        /// RawDataConversion
        /// </summary>
        public static readonly Interface RawDataConversion = new Interface("RawDataConversion", "INTERFACE_RAW_DATA_CONVERSION", 44);

        /// <summary>
        /// Rtos
        /// </summary>
        public static readonly Interface Rtos = new Interface("Rtos", "INTERFACE_RTOS", 45);

        /// <summary>
        /// RtosTask
        /// </summary>
        public static readonly Interface RtosTask = new Interface("RtosTask", "INTERFACE_RTOS_TASK", 46);

        /// <summary>
        /// RtosSemaphore
        /// </summary>
        public static readonly Interface RtosSemaphore = new Interface("RtosSemaphore", "INTERFACE_RTOS_SEMAPHORE", 47);

        /// <summary>
        /// ScriptingModule
        /// </summary>
        public static readonly Interface ScriptingModule = new Interface("ScriptingModule", "INTERFACE_SCRIPTING_MODULE", 49);

        /// <summary>
        /// ScriptingContext
        /// </summary>
        public static readonly Interface ScriptingContext = new Interface("ScriptingContext", "INTERFACE_SCRIPTING_CONTEXT", 50);

        /// <summary>
        /// Serial
        /// </summary>
        public static readonly Interface Serial = new Interface("Serial", "INTERFACE_SERIAL", 51);

        /// <summary>
        /// Spi
        /// </summary>
        public static readonly Interface Spi = new Interface("Spi", "INTERFACE_SPI", 54);

        /// <summary>
        /// SpiBus
        /// </summary>
        public static readonly Interface SpiBus = new Interface("SpiBus", "INTERFACE_SPI_BUS", 55);

        /// <summary>
        /// SystemDiagnostic
        /// </summary>
        public static readonly Interface SystemDiagnostic = new Interface("SystemDiagnostic", "INTERFACE_SYSTEM_DIAGNOSTIC", 56);

        /// <summary>
        /// SystemNotification
        /// </summary>
        public static readonly Interface SystemNotification = new Interface("SystemNotification", "INTERFACE_SYSTEM_NOTIFICATION", 57);

        /// <summary>
        /// SystemNotificationEvent
        /// </summary>
        public static readonly Interface SystemNotificationEvent = new Interface("SystemNotificationEvent", "INTERFACE_SYSTEM_NOTIFICATION_EVENT", 58);

        /// <summary>
        /// TemperatureSensor
        /// </summary>
        public static readonly Interface TemperatureSensor = new Interface("TemperatureSensor", "INTERFACE_TEMPERATURE_SENSOR", 59);

        /// <summary>
        /// Time
        /// </summary>
        public static readonly Interface Time = new Interface("Time", "INTERFACE_TIME", 60);

        /// <summary>
        /// Timer
        /// </summary>
        public static readonly Interface Timer = new Interface("Timer", "INTERFACE_TIMER", 61);

        /// <summary>
        /// VectorMath
        /// </summary>
        public static readonly Interface VectorMath = new Interface("VectorMath", "INTERFACE_VECTOR_MATH", 62);

        /// <summary>
        /// WatchdogTimer
        /// </summary>
        public static readonly Interface WatchdogTimer = new Interface("WatchdogTimer", "INTERFACE_WATCHDOG_TIMER", 63);

        /// <summary>
        /// Application
        /// </summary>
        public static readonly Interface Application = new Interface("Application", "INTERFACE_APPLICATION", 65);

        /// <summary>
        /// Search
        /// </summary>
        public static readonly Interface Search = new Interface("Search", "INTERFACE_SEARCH", 67);

        /// <summary>
        /// TaskManager
        /// </summary>
        public static readonly Interface TaskManager = new Interface("TaskManager", "INTERFACE_TASK_MANAGER", 68);

        /// <summary>
        /// Task
        /// </summary>
        public static readonly Interface Task = new Interface("Task", "INTERFACE_TASK", 69);

        /// <summary>
        /// String
        /// </summary>
        public static readonly Interface String = new Interface("String", "INTERFACE_STRING", 70);

        /// <summary>
        /// Flash
        /// </summary>
        public static readonly Interface Flash = new Interface("Flash", "INTERFACE_FLASH", 72);

        /// <summary>
        /// Stopwatch
        /// </summary>
        public static readonly Interface Stopwatch = new Interface("Stopwatch", "INTERFACE_STOPWATCH", 74);

        /// <summary>
        /// Led
        /// </summary>
        public static readonly Interface Led = new Interface("Led", "INTERFACE_LED", 76);

        /// <summary>
        /// SequentialWriter
        /// </summary>
        public static readonly Interface SequentialWriter = new Interface("SequentialWriter", "INTERFACE_SEQUENTIAL_WRITER", 78);

        /// <summary>
        /// SequentialWriterController
        /// </summary>
        public static readonly Interface SequentialWriterController = new Interface("SequentialWriterController", "INTERFACE_SEQUENTIAL_WRITER_CONTROLLER", 79);

        /// <summary>
        /// Io
        /// </summary>
        public static readonly Interface Io = new Interface("Io", "INTERFACE_IO", 81);

        /// <summary>
        /// StreamIo
        /// </summary>
        public static readonly Interface StreamIo = new Interface("StreamIo", "INTERFACE_STREAM_IO", 82);

        /// <summary>
        /// File
        /// </summary>
        public static readonly Interface File = new Interface("File", "INTERFACE_FILE", 83);

        /// <summary>
        /// NextIndex
        /// </summary>
        public static readonly Interface NextIndex = new Interface("NextIndex", "INTERFACE_NEXT_INDEX", 86);

        /// <summary>
        /// SystemTest
        /// </summary>
        public static readonly Interface.SystemTestInterface SystemTest = new Interface.SystemTestInterface();

        /// <summary>
        /// Accelerometer
        /// </summary>
        public static readonly Interface.AccelerometerInterface Accelerometer = new Interface.AccelerometerInterface();

        /// <summary>
        /// Adc
        /// </summary>
        public static readonly Interface.AdcInterface Adc = new Interface.AdcInterface();

        /// <summary>
        /// I2s
        /// </summary>
        public static readonly Interface.I2sInterface I2s = new Interface.I2sInterface();

        /// <summary>
        /// VibrationSensor
        /// </summary>
        public static readonly Interface.VibrationSensorInterface VibrationSensor = new Interface.VibrationSensorInterface();

        /// <summary>
        /// Dictionary
        /// </summary>
        public static readonly Interface.DictionaryInterface Dictionary = new Interface.DictionaryInterface();

        /// <summary>
        /// DigitalComparator
        /// </summary>
        public static readonly Interface.DigitalComparatorInterface DigitalComparator = new Interface.DigitalComparatorInterface();

        /// <summary>
        /// Encoding
        /// </summary>
        public static readonly Interface.EncodingInterface Encoding = new Interface.EncodingInterface();

        /// <summary>
        /// Filter
        /// </summary>
        public static readonly Interface.FilterInterface Filter = new Interface.FilterInterface();

        /// <summary>
        /// Gnss
        /// </summary>
        public static readonly Interface.GnssInterface Gnss = new Interface.GnssInterface();

        /// <summary>
        /// Log
        /// </summary>
        public static readonly Interface.LogInterface Log = new Interface.LogInterface();

        /// <summary>
        /// Magnetometer
        /// </summary>
        public static readonly Interface.MagnetometerInterface Magnetometer = new Interface.MagnetometerInterface();

        /// <summary>
        /// MessageRouter
        /// </summary>
        public static readonly Interface.MessageRouterInterface MessageRouter = new Interface.MessageRouterInterface();

        /// <summary>
        /// Modem
        /// </summary>
        public static readonly Interface.ModemInterface Modem = new Interface.ModemInterface();

        /// <summary>
        /// ModemSocket
        /// </summary>
        public static readonly Interface.ModemSocketInterface ModemSocket = new Interface.ModemSocketInterface();

        /// <summary>
        /// ProximitySensor
        /// </summary>
        public static readonly Interface.ProximitySensorInterface ProximitySensor = new Interface.ProximitySensorInterface();

        /// <summary>
        /// SmipManager
        /// </summary>
        public static readonly Interface.SmipManagerInterface SmipManager = new Interface.SmipManagerInterface();

        /// <summary>
        /// SmipMote
        /// </summary>
        public static readonly Interface.SmipMoteInterface SmipMote = new Interface.SmipMoteInterface();

        /// <summary>
        /// FileTransfer
        /// </summary>
        public static readonly Interface.FileTransferInterface FileTransfer = new Interface.FileTransferInterface();

        /// <summary>
        /// Middleware
        /// </summary>
        public static readonly Interface.MiddlewareInterface Middleware = new Interface.MiddlewareInterface();

        /// <summary>
        /// Compression
        /// </summary>
        public static readonly Interface.CompressionInterface Compression = new Interface.CompressionInterface();

        /// <summary>
        /// Scripting
        /// </summary>
        public static readonly Interface.ScriptingInterface Scripting = new Interface.ScriptingInterface();

        /// <summary>
        /// FuelGauge
        /// </summary>
        public static readonly Interface.FuelGaugeInterface FuelGauge = new Interface.FuelGaugeInterface();

        /// <summary>
        /// Gyroscope
        /// </summary>
        public static readonly Interface.GyroscopeInterface Gyroscope = new Interface.GyroscopeInterface();
        #endregion

        /// <summary>
        /// Caches the members of the type
        /// </summary>
        static Interface()
        {
            // C# runs all static field initializers of the class, in textual order, before this
            // body. Na, Wildcard, _defaultClasses and every plain and subclass identifier
            // therefore already hold their values when CacheTypeMembers is called. A field added
            // anywhere in the class is also in place by then. The generic argument is Interface
            // itself.
            CacheTypeMembers<Interface>(null);
        }
    }
}
