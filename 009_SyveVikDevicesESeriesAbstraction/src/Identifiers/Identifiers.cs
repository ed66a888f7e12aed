using SyveVik.Devices.ESeries.Abstractions.Messages.Enumerations;
using SyveVik.Devices.Utility.Enumerations;

namespace SyveVik.Devices.ESeries.Abstractions.Identifiers
{
    /// <summary>
    /// Location part of a device address.
    /// </summary>
    public class LocationIdentifier
    {
        /// <summary>
        /// Creates a location with prefix NA and number 0.
        /// </summary>
        public LocationIdentifier() : this(GenericEnum.NA, 0)
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="LocationIdentifier"/>
        /// </summary>
        public LocationIdentifier(Enumeration prefix, byte number)
        {
            LocationPrefix = prefix;
            LocationNumber = number;
        }

        /// <summary>
        /// Location prefix.
        /// </summary>
        public Enumeration LocationPrefix { get; set; }

        /// <summary>
        /// Location number.
        /// </summary>
        public byte LocationNumber { get; set; }
    }

    /// <summary>
    /// Address of a device: location, component and instance.
    /// </summary>
    public class DeviceIdentifier
    {
        /// <summary>
        /// Creates an address of NA values.
        /// </summary>
        public DeviceIdentifier() : this(new LocationIdentifier(), GenericEnum.NA, 0)
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="DeviceIdentifier"/>
        /// </summary>
        public DeviceIdentifier(LocationIdentifier location, Enumeration component, byte instance)
        {
            Location = location;
            Component = component;
            Instance = instance;
        }

        /// <summary>
        /// Location of the device.
        /// </summary>
        public LocationIdentifier Location { get; set; }

        /// <summary>
        /// Component of the device.
        /// </summary>
        public Enumeration Component { get; set; }

        /// <summary>
        /// Instance of the device.
        /// </summary>
        public byte Instance { get; set; }
    }

    /// <summary>
    /// Class and interface a message is meant for.
    /// </summary>
    public class ClassIdentifier
    {
        /// <summary>
        /// Creates an identifier of NA values.
        /// </summary>
        public ClassIdentifier() : this(GenericEnum.NA, GenericEnum.NA)
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="ClassIdentifier"/>
        /// </summary>
        public ClassIdentifier(Enumeration @class, Enumeration @interface)
        {
            Class = @class;
            Interface = @interface;
        }

        /// <summary>
        /// The class.
        /// </summary>
        public Enumeration Class { get; set; }

        /// <summary>
        /// The interface.
        /// </summary>
        public Enumeration Interface { get; set; }
    }

    /// <summary>
    /// Class identifier and device address together.
    /// </summary>
    public class ESeriesSystemIdentifier
    {
        /// <summary>
        /// Creates an identifier of NA values.
        /// </summary>
        public ESeriesSystemIdentifier() : this(new ClassIdentifier(), new DeviceIdentifier())
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="ESeriesSystemIdentifier"/>
        /// </summary>
        public ESeriesSystemIdentifier(ClassIdentifier classIdentifier, DeviceIdentifier deviceIdentifier)
        {
            ClassIdentifier = classIdentifier;
            DeviceIdentifier = deviceIdentifier;
        }

        /// <summary>
        /// Class and interface.
        /// </summary>
        public ClassIdentifier ClassIdentifier { get; set; }

        /// <summary>
        /// Device address.
        /// </summary>
        public DeviceIdentifier DeviceIdentifier { get; set; }
    }
}
