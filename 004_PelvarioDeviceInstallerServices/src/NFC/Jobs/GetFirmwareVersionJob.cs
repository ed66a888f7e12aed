/*
 * Reads the device firmware version string over NFC. CreateCommand sends an Application-interface
 * command whose map carries only the Version key. The private IsCorrespondingResponse overload
 * accepts a body that reads both as a typed message and as a map keyed Version. ParseResponse
 * returns that typed message's inner string.
 */
using System;
using System.Threading;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Enumerations.Default;
using SyveVik.Devices.ESeries.Messages.Default;
using SyveVik.Devices.ESeries.Messages.Default.Extensions;
using SyveVik.Devices.ESeries.Messages.Default.Values;
using SyveVik.Devices.Utility.Enumerations;
using Pelvario.DeviceInstaller.Services.NFC.Jobs.Abstract;
using Serilog;

namespace Pelvario.DeviceInstaller.Services.NFC.Jobs
{
    public class GetFirmwareVersionJob : ESeriesCommandAndResponseJob<string>
    {
        /// <summary>
        /// This overrides the attempt count with 3 for this job.
        /// </summary>
        public override int NumAttempts { get => 3; }

        CancellationToken _cancellationToken;

        public GetFirmwareVersionJob(IESeriesNfcDevice device, CancellationToken cancellationToken) : base(device, cancellationToken)
        {
            _cancellationToken = cancellationToken;
        }

        protected override IESeriesRoutedMessage CreateCommand()
        {
            var routedMessage = ESeriesRoutedMessageFactory.Create();

            routedMessage.DeviceTimestamp = (ulong) DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            routedMessage.MessageHeader.MessageType = MessageType.Command;
            routedMessage.MessageHeader.Class = Class.NA;
            routedMessage.MessageHeader.Interface = Interface.Application;
            routedMessage.MessageHeader.Component = Component.Default;
            routedMessage.MessageHeader.LocationNumber = 0xfe;
            routedMessage.MessageHeader.LocationPrefix = Location.Default;
            routedMessage.MessageHeader.Instance = 0xfe;

            var map = new ESeriesMap(key: MessageMapKey.Version,
                                      value: new ESeriesTypedMessage(valueType: MessageValueType.Invalid,
                                                                      message: new ESeriesUInt32(0)));
            routedMessage.TypedMessage = new ESeriesTypedMessage(valueType: MessageValueType.Map, message: map);
            return routedMessage;
        }

        protected override bool IsCorrespondingResponse(IESeriesRoutedMessage message)
        {
            return IsCorrespondingResponse(message, out _);
        }

        bool IsCorrespondingResponse(IESeriesRoutedMessage message, out ESeriesTypedMessage eSeriesTypedMessage)
        {
            eSeriesTypedMessage = default;

            // The body is read twice: once as the typed message handed back to ParseResponse, and
            // once as a map so its key can be checked against Version.
            return message.BodyIs(out eSeriesTypedMessage) && message.BodyIs(out ESeriesMap eSeriesMap)
                && eSeriesMap.KeyIs(MessageMapKey.Version);
        }

        protected override string ParseResponse(IESeriesRoutedMessage message)
        {
            // Success needs the inner message to be an ESeriesMessage<string> whose Value is a
            // string, and any other shape falls through to the error log.
            if (IsCorrespondingResponse(message, out var eSeriesTypedMessage) && eSeriesTypedMessage.Message.Is(out ESeriesMessage<string> eSeriesString))
            {
                if (eSeriesString.Value is string versionString)
                {
                    return versionString;
                }
            }
            Log.Error("Did not recieve response for VersionString");
            // Callers get null, not an empty string, when no version could be read.
            return null;
        }
    }
}
