/*
 * Default identifier factory: a system identifier is built from a class and a device identifier,
 * and the device identifier from a location identifier, each filled with GenericEnum.NA and 0.
 * Every method is virtual and the composing methods call the others virtually, so a subclass that
 * overrides one part changes every identifier built from it.
 */
using System.Buffers;
using SyveVik.Devices.ESeries.Abstractions.Identifiers;
using SyveVik.Devices.ESeries.Abstractions.Messages.Enumerations;
using SyveVik.Devices.ESeries.Abstractions.Messages.Encryption;

namespace SyveVik.Devices.ESeries.Messaging.External.Factories
{
    public class SystemIdentifierFactory
    {
        public virtual ESeriesSystemIdentifier CreateSystemIdentifier()
        {
            return new ESeriesSystemIdentifier(CreateClassIdentifier(), CreateDeviceIdentifier());
        }

        public virtual LocationIdentifier CreateLocationIdentifier()
        {
            return new LocationIdentifier(GenericEnum.NA, 0);
        }

        public virtual DeviceIdentifier CreateDeviceIdentifier()
        {
            return new DeviceIdentifier(CreateLocationIdentifier(), GenericEnum.NA, 0);
        }

        public virtual ClassIdentifier CreateClassIdentifier()
        {
            return new ClassIdentifier(GenericEnum.NA, GenericEnum.NA);
        }
    }
}
