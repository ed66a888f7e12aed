/*
 * Reads the manager network ID from the SmipManager middleware class as a 16-bit unsigned value.
 * It follows the same three steps as the join-key job. First comes a configuration request whose
 * map names ManagerNetworkId, then a response match on that key through the private overload, and
 * finally a parse that reuses the match and requires a ushort payload. NumAttempts is overridden
 * to 3.
 */
using System;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Messages.Default.Extensions;

using AmsClass = SyveVik.Devices.ESeries.Enumerations.Default.Class.Middleware;
using AmsComponent = SyveVik.Devices.ESeries.Enumerations.Default.Component;
using AmsInterface = SyveVik.Devices.ESeries.Enumerations.Default.Interface;
using AmsLocation = SyveVik.Devices.ESeries.Enumerations.Default.Location;
using AmsKey = SyveVik.Devices.ESeries.Enumerations.Default.MessageMapKey;
using AmsMessageType = SyveVik.Devices.ESeries.Enumerations.Default.MessageType;
using AmsMessageValueType = SyveVik.Devices.ESeries.Enumerations.Default.MessageValueType;
using AmsMessageValues = SyveVik.Devices.ESeries.Messages.Default.Values;
using System.Threading;
using Pelvario.DeviceInstaller.Services.NFC.Jobs.Abstract;

namespace Pelvario.DeviceInstaller.Services.NFC.Jobs
{
    public class GetManagerNetworkIdJob : ESeriesCommandAndResponseJob<ushort>
    {
        public override int NumAttempts
        {
            get { return 3; }
        }

        public GetManagerNetworkIdJob(IESeriesNfcDevice device, CancellationToken cancellationToken) : base(device, cancellationToken)
        {
        }

        protected override IESeriesRoutedMessage CreateCommand()
        {
            var request = ESeriesRoutedMessageFactory.Create();
            request.DeviceTimestamp = (ulong)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            request.MessageHeader.MessageType = AmsMessageType.Configuration;
            request.MessageHeader.Class = AmsClass.SmipManager;
            request.MessageHeader.Interface = AmsInterface.Middleware;
            request.MessageHeader.Component = AmsComponent.Default;
            request.MessageHeader.LocationNumber = 0xFE;
            request.MessageHeader.LocationPrefix = AmsLocation.Default;
            request.MessageHeader.Instance = 0xFE;
            // The request map carries ESeriesTypedMessage.Default as its value, so the
            // ManagerNetworkId key alone selects the setting.
            request.TypedMessage = new SyveVik.Devices.ESeries.Abstractions.Messages.Body.ESeriesTypedMessage(
                                       AmsMessageValueType.Map, new AmsMessageValues.ESeriesMap(AmsKey.ManagerNetworkId,
                                                                    SyveVik.Devices.ESeries.Abstractions.Messages.Body.ESeriesTypedMessage.Default));
            return request;
        }

        protected override bool IsCorrespondingResponse(IESeriesRoutedMessage message)
        {
            AmsMessageValues.ESeriesMap eMap;
            return IsCorrespondingResponse(message, out eMap);
        }

        protected override ushort ParseResponse(IESeriesRoutedMessage message)
        {
            // The map value must be an ESeriesUInt16, and its value is returned as is: for a reply
            // holding 0x1234 the job returns 4660.
            if (IsCorrespondingResponse(message, out var eMap) &&
                eMap.MessageIs(out AmsMessageValues.ESeriesUInt16 eValue))
            {
                return eValue.Value;
            }

            // A ushort cannot be null, so every mismatch throws; any returned value, including 0,
            // therefore came from an ESeriesUInt16 in the reply.
            throw new Exception("Unable to parse response for " + GetType().Name + ".");
        }

        /// <summary>
        /// Only the body type and the key are checked, so a reply keyed ManagerNetworkId whose
        /// value has another width, such as an ESeriesUInt32, still counts as the response and is
        /// left for ParseResponse to reject.
        /// </summary>
        private bool IsCorrespondingResponse(IESeriesRoutedMessage message, out AmsMessageValues.ESeriesMap eMap)
        {
            eMap = null;

            return message.BodyIs(out eMap)
                   && eMap.KeyIs(AmsKey.ManagerNetworkId);
        }
    }
}
