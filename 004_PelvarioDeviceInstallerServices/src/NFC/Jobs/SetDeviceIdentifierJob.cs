/*
 * Writes a new DeviceIdentifier to the device as a configuration message, sending the identifier's
 * four bytes as an array of single-key maps. Success means only that the send was accepted and the
 * device reconnected within the inherited 5-second ReconnectDelay.
 */
using Pelvario.DeviceInstaller.Core.Models;
using Pelvario.DeviceInstaller.Services.NFC.Jobs.Abstract;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Enumerations.Default;
using SyveVik.Devices.ESeries.Messages.Default.Values;
using System;
using System.Threading;

namespace Pelvario.DeviceInstaller.Services.NFC.Jobs
{
    public class SetDeviceIdentifierJob : ESeriesCommandJob
    {
        /// <summary>
        /// Captured at construction and read by CreateCommand, so every call to CreateCommand sends
        /// the same values.
        /// </summary>
        private readonly DeviceIdentifier _deviceIdentifier;

        public SetDeviceIdentifierJob(IESeriesNfcDevice device, DeviceIdentifier deviceIdentifier,
            CancellationToken cancellationToken) : base(device, cancellationToken)
        {
            _deviceIdentifier = deviceIdentifier;
        }

        protected override IESeriesRoutedMessage CreateCommand()
        {
            var msg = ESeriesRoutedMessageFactory.Create();

            msg.DeviceTimestamp = (ulong)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

            // The header matches the other configuration jobs: Application interface, no class,
            // default component and location, and the shared outgoing location number and
            // instance.
            msg.MessageHeader.MessageType = MessageType.Configuration;
            msg.MessageHeader.Class = Class.NA;
            msg.MessageHeader.Interface = Interface.Application;
            msg.MessageHeader.Component = Component.Default;
            msg.MessageHeader.LocationNumber = OutgoingLocationNumber;
            msg.MessageHeader.LocationPrefix = Location.Default;
            msg.MessageHeader.Instance = OutgoingInstance;

            // For LocationPrefix 3, LocationNumber 7, Component 2 and Instance 1, the body is the
            // array [LocationPrefix: 3, LocationNumber: 7, Component: 2, Instance: 1], with each
            // value typed Uint8 and in this order.
            msg.TypedMessage = new ESeriesTypedMessage(MessageValueType.Array, new ESeriesArray(MessageValueType.Map,
                new ESeriesMap(MessageMapKey.LocationPrefix,
                    new ESeriesTypedMessage(MessageValueType.Uint8, new ESeriesUInt8(_deviceIdentifier.LocationPrefix))),
                new ESeriesMap(MessageMapKey.LocationNumber,
                    new ESeriesTypedMessage(MessageValueType.Uint8,
                        new ESeriesUInt8(_deviceIdentifier.LocationNumber))),
                new ESeriesMap(MessageMapKey.Component,
                    new ESeriesTypedMessage(MessageValueType.Uint8, new ESeriesUInt8(_deviceIdentifier.Component))),
                new ESeriesMap(MessageMapKey.Instance,
                    new ESeriesTypedMessage(MessageValueType.Uint8, new ESeriesUInt8(_deviceIdentifier.Instance)))));

            return msg;
        }
    }
}
