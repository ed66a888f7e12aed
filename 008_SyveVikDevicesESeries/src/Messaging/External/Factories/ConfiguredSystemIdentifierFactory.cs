/*
 * Runs an optional callback on each identifier the base factory creates, before returning it. The
 * base composes through the virtual methods, so CreateSystemIdentifier runs the class callback
 * first. The location and device callbacks follow, and the system callback runs last on the
 * finished identifier. A callback left null is skipped.
 */
using System;
using System.Buffers;
using SyveVik.Devices.ESeries.Abstractions.Identifiers;
using SyveVik.Devices.ESeries.Abstractions.Messages.Enumerations;
using SyveVik.Devices.ESeries.Abstractions.Messages.Encryption;

namespace SyveVik.Devices.ESeries.Messaging.External.Factories
{
    public class ConfiguredSystemIdentifierFactory : SystemIdentifierFactory
    {
        private Action<ESeriesSystemIdentifier> SystemIdentifierConfig { get; set; }
        private Action<LocationIdentifier> LocationIdentifierConfig { get; set; }
        private Action<DeviceIdentifier> DeviceIdentifierConfig { get; set; }
        private Action<ClassIdentifier> ClassIdentifierConfig { get; set; }

        public override ClassIdentifier CreateClassIdentifier()
        {
            var cid = base.CreateClassIdentifier();
            // The callback receives the instance that is then returned.
            ClassIdentifierConfig?.Invoke(cid);
            return cid;
        }

        public override DeviceIdentifier CreateDeviceIdentifier()
        {
            var did = base.CreateDeviceIdentifier();
            DeviceIdentifierConfig?.Invoke(did);
            return did;
        }

        public override LocationIdentifier CreateLocationIdentifier()
        {
            var lid = base.CreateLocationIdentifier();
            LocationIdentifierConfig?.Invoke(lid);
            return lid;
        }

        public override ESeriesSystemIdentifier CreateSystemIdentifier()
        {
            var uid = base.CreateSystemIdentifier();
            SystemIdentifierConfig?.Invoke(uid);
            return uid;
        }
    }
}
