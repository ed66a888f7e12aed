/*
 * Asks the device to reset with a SystemReset command, and treats a reply whose body is a map
 * keyed Version as the device's startup report. That report becomes a StartupInfo holding the
 * sender's header identifier and the version string. One private overload does the recognition for
 * both the public IsCorrespondingResponse and ParseResponse, and also hands back the map. The
 * timing values are longer than the defaults used by the other shown jobs.
 */
using Pelvario.DeviceInstaller.Core.Models;
using Pelvario.DeviceInstaller.Core.NFC.Models;
using Pelvario.DeviceInstaller.Services.NFC.Jobs.Abstract;
using Pelvario.DeviceInstaller.Services.NFC.Jobs.Extensions;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Enumerations.Default;
using SyveVik.Devices.ESeries.Messages.Default.Extensions;
using SyveVik.Devices.ESeries.Messages.Default.Values;
using SyveVik.Devices.ESeries.Messages.Default.Walkers.Mapper;
using System;
using System.Threading;

namespace Pelvario.DeviceInstaller.Services.NFC.Jobs
{
    public class ResetJob : ESeriesCommandAndResponseJob<StartupInfo>
    {
        /// <summary>
        /// SendAndReconnect waits up to 30 seconds for the reconnect here, instead of the 5-second
        /// default.
        /// </summary>
        public override TimeSpan ReconnectDelay => TimeSpan.FromSeconds(30);

        /// <summary>
        /// Polls for the startup reply every 5 seconds instead of every 3.
        /// </summary>
        protected override TimeSpan ReceiveIntervalDelay => TimeSpan.FromSeconds(5);
        protected override TimeSpan AttemptTimeout => TimeSpan.FromMinutes(2);
        public override int NumAttempts => 3;

        public ResetJob(IESeriesNfcDevice device, CancellationToken cancellationToken) : base(device,
            cancellationToken)
        {
        }

        protected override IESeriesRoutedMessage CreateCommand()
        {
            var msg = ESeriesRoutedMessageFactory.Create();

            // Stamped with the current UTC time in Unix milliseconds.
            msg.DeviceTimestamp = (ulong)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

            msg.MessageHeader.MessageType = MessageType.Command;
            msg.MessageHeader.Class = Class.Middleware.SystemManager;
            msg.MessageHeader.Interface = Interface.Middleware;
            msg.MessageHeader.Component = Component.Default;
            msg.MessageHeader.LocationPrefix = Location.Default;
            msg.MessageHeader.LocationNumber = OutgoingLocationNumber;
            msg.MessageHeader.Instance = OutgoingInstance;

            msg.TypedMessage = new ESeriesTypedMessage(MessageValueType.Map,
                new ESeriesMap(MessageMapKey.SystemReset,
                    new ESeriesTypedMessage(MessageValueType.Uint32, new ESeriesUInt32(0))));

            return msg;
        }

        protected override bool IsCorrespondingResponse(IESeriesRoutedMessage message)
        {
            return IsCorrespondingResponse(message, out ESeriesMap _);
        }

        protected override StartupInfo ParseResponse(IESeriesRoutedMessage message)
        {
            // A Version map whose value is not a string fails the second test and falls through to
            // the exception.
            if (IsCorrespondingResponse(message, out ESeriesMap versionMap) &&
                versionMap.MessageIs(out ESeriesString versionString))
                return new StartupInfo
                {
                    DeviceIdentifier = new DeviceIdentifier
                    {
                        LocationPrefix = (byte)message.MessageHeader.LocationPrefix.Id,
                        LocationNumber = message.MessageHeader.LocationNumber,
                        Component = (byte)message.MessageHeader.Component.Id,
                        Instance = message.MessageHeader.Instance
                    },
                    Version = versionString.Value
                };

            throw new Exception($"Unable to parse response for {GetType().Name}.");
        }

        private bool IsCorrespondingResponse(IESeriesRoutedMessage message, out ESeriesMap eMap)
        {
            eMap = null;
            // Both conditions must hold; a map body keyed with anything but Version is not treated
            // as a reply to this job.
            return message.BodyIs(out eMap) && eMap.KeyIs(MessageMapKey.Version);
        }
    }
}
