/*
 * Reads a mote's network id as a ushort by sending one configuration request and recognising its
 * reply. CreateCommand builds a routed message for the SMIP mote manager whose map body names the
 * MoteNetworkId key. Both IsCorrespondingResponse overrides and ParseResponse rely on the private
 * check that a reply's body is a map keyed by MoteNetworkId. NumAttempts is set to three.
 */
using System;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Enumerations.Default;
using SyveVik.Devices.ESeries.Messages.Default.Extensions;
using SyveVik.Devices.ESeries.Messages.Default.Values;
using Pelvario.DeviceInstaller.Services.NFC.Jobs.Abstract;

namespace Pelvario.DeviceInstaller.Services.NFC.Jobs
{
    public class GetMoteNetworkIdJob : ESeriesCommandAndResponseJob<ushort>
    {
        public override int NumAttempts => 3;

        public GetMoteNetworkIdJob(
            IESeriesNfcDevice device,
            System.Threading.CancellationToken cancellationToken) : base(device, cancellationToken)
        {
        }

        protected override IESeriesRoutedMessage CreateCommand()
        {
            var message = ESeriesRoutedMessageFactory.Create();

            // Stamps the request with the current UTC time in Unix milliseconds.
            message.DeviceTimestamp = (ulong)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

            message.MessageHeader.MessageType = MessageType.Configuration;
            message.MessageHeader.Class = Class.Middleware.SmipMoteManager;
            message.MessageHeader.Interface = Interface.Middleware;
            message.MessageHeader.Component = Component.Default;
            message.MessageHeader.LocationNumber = 0xFE;
            message.MessageHeader.LocationPrefix = Location.Default;
            message.MessageHeader.Instance = 0xFE;

            // The request body is a single-entry map whose key names the wanted value and whose
            // value is a default placeholder.
            message.TypedMessage = new ESeriesTypedMessage(
                MessageValueType.Map,
                new ESeriesMap(MessageMapKey.MoteNetworkId, ESeriesTypedMessage.Default));

            return message;
        }

        protected override bool IsCorrespondingResponse(IESeriesRoutedMessage message)
        {
            return IsCorrespondingResponse(message, out _);
        }

        protected override ushort ParseResponse(IESeriesRoutedMessage message)
        {
            // Parsing needs both the key match and a UInt16 payload; otherwise it throws, for
            // example "Unable to parse response for GetMoteNetworkIdJob."
            if (IsCorrespondingResponse(message, out var eMap) &&
                eMap.MessageIs(out ESeriesUInt16 moteNetworkId))
            {
                return moteNetworkId.Value;
            }

            throw new Exception($"Unable to parse response for {GetType().Name}.");
        }

        private bool IsCorrespondingResponse(IESeriesRoutedMessage message, out ESeriesMap eMap)
        {
            eMap = null;

            // The && short-circuits, so KeyIs is only called when BodyIs reports a map body.
            return message.BodyIs(out eMap) &&
                   eMap.KeyIs(MessageMapKey.MoteNetworkId);
        }
    }
}
