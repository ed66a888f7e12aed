/*
 * Reads whether a manager on the device is deactivated by sending a Deactivate-keyed request over
 * NFC to either the proximity manager or the NFC manager. The constructor picks the target class
 * once, and CreateCommand puts it in the header. IsCorrespondingResponse matches any reply whose
 * body is a map keyed Deactivate, and ParseResponse returns the boolean inside. A matching reply
 * without a boolean raises an exception rather than returning false.
 */
using System;
using System.Threading;
using Pelvario.DeviceInstaller.Services.NFC.Jobs.Abstract;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Enumerations.Default;
using SyveVik.Devices.ESeries.Messages.Default;
using SyveVik.Devices.ESeries.Messages.Default.Extensions;
using SyveVik.Devices.ESeries.Messages.Default.Values;
using Class = SyveVik.Devices.ESeries.Enumerations.Default.Class;

namespace Pelvario.DeviceInstaller.Services.NFC.Jobs
{
    public class GetDeactivatedStateJob : ESeriesCommandAndResponseJob<bool>
    {
        /// <summary>
        /// Header class chosen at construction and reused for every command this job builds.
        /// </summary>
        private Class _messageClass;

        /// <summary>
        /// Overrides the base attempt count, allowing up to three tries.
        /// </summary>
        public override int NumAttempts => 3;

        public GetDeactivatedStateJob(IESeriesNfcDevice device, string desiredManager, CancellationToken cancellationToken) : base(device, cancellationToken)
        {
            // Only an exact match with the ProximityManager constant selects the proximity
            // manager; any other string, including null, selects the NFC manager.
            _messageClass =  desiredManager == NfcJobConstants.ProximityManager ? Class.Middleware.ProximityManager : Class.Middleware.NfcManager;
        }

        protected override IESeriesRoutedMessage CreateCommand()
        {
            var command = ESeriesRoutedMessageFactory.Create();
            command.DeviceTimestamp = (ulong) DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            command.MessageHeader.MessageType = MessageType.Command;
            command.MessageHeader.Class = _messageClass;
            command.MessageHeader.Interface = Interface.Middleware;
            command.MessageHeader.Component = Component.Default;
            command.MessageHeader.LocationNumber = 254;
            command.MessageHeader.LocationPrefix = Location.Default;
            command.MessageHeader.Instance = 254;
            // The body is a single-entry map keyed Deactivate holding the library's default typed
            // message.
            command.TypedMessage = new ESeriesTypedMessage(MessageValueType.Map, new ESeriesMap(MessageMapKey.Deactivate, ESeriesTypedMessage.Default));
            
            return command;
        }

        protected override bool IsCorrespondingResponse(IESeriesRoutedMessage message)
        {
            return IsCorrespondingResponse(message, out _);
        }

        protected override bool ParseResponse(IESeriesRoutedMessage message)
        {
            if (IsCorrespondingResponse(message, out ESeriesMap eMap) &&
                eMap.Message.Is(out ESeriesBoolean eSeriesBool))
            {
                // The device's boolean is returned as given.
                return eSeriesBool.Value;
            }
            
            throw new Exception($"Unable to parse response for {GetType().Name}.");
        }

        private bool IsCorrespondingResponse(IESeriesRoutedMessage message, out ESeriesMap eMap)
        {
            eMap = null;
            // Replies are matched by the Deactivate key alone, so the header class is not compared
            // with the one sent.
            return message.BodyIs(out eMap) && eMap.KeyIs(MessageMapKey.Deactivate);
        }
    }
}
