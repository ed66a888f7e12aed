/*
 * Accumulates one system identifier across chained calls. The identifier is created at
 * construction. Each setter writes one field into its location, device or class part and returns
 * this, so calls chain in any order; a later call to the same setter overwrites the earlier value.
 * Build hands out the accumulated identifier. The setters are virtual, so a subclass can intercept
 * them.
 */
using System.Buffers;
using SyveVik.Devices.ESeries.Abstractions.Identifiers;
using SyveVik.Devices.ESeries.Abstractions.Messages.Enumerations;
using SyveVik.Devices.Utility.Enumerations;
using SyveVik.Devices.ESeries.Abstractions.Messages.Encryption;

namespace SyveVik.Devices.ESeries.Messaging.External.Factories
{
    public class SystemIdentifierBuilder
    {
        public static SystemIdentifierBuilder New() => new SystemIdentifierBuilder();

        private ESeriesSystemIdentifier _systemIdentifier;

        public SystemIdentifierBuilder()
        {
            _systemIdentifier = new ESeriesSystemIdentifier();
        }

        /// <summary>
        /// Starts over with a fresh identifier; it is private, so only this class can call it.
        /// </summary>
        private void Reset()
        {
            _systemIdentifier = new ESeriesSystemIdentifier();
        }


        public virtual SystemIdentifierBuilder LocationPrefix(Enumeration prefix)
        {
            _systemIdentifier.DeviceIdentifier.Location.LocationPrefix = prefix;
            return this;
        }

        public virtual SystemIdentifierBuilder LocationNumber(byte number)
        {
            _systemIdentifier.DeviceIdentifier.Location.LocationNumber = number;
            return this;
        }

        public virtual SystemIdentifierBuilder Component(Enumeration component)
        {
            _systemIdentifier.DeviceIdentifier.Component = component;
            return this;
        }

        public virtual SystemIdentifierBuilder Instance(byte instance)
        {
            _systemIdentifier.DeviceIdentifier.Instance = instance;
            return this;
        }

        public virtual SystemIdentifierBuilder Class(Enumeration cls)
        {
            _systemIdentifier.ClassIdentifier.Class = cls;
            return this;
        }

        public virtual SystemIdentifierBuilder Interface(Enumeration iface)
        {
            _systemIdentifier.ClassIdentifier.Interface = iface;
            return this;
        }

        /// <summary>
        /// The builder keeps its identifier, so setters called after Build keep writing into it,
        /// and a later Build returns it again.
        /// </summary>
        public virtual ESeriesSystemIdentifier Build()
        {
            return _systemIdentifier;
        }
    }
}
