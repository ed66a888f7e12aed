/*
 * Asks the SmipMoteManager middleware class for the node MAC address through a configuration
 * message and returns the reply as raw bytes. CreateCommand builds the request, and
 * IsCorrespondingResponse accepts only replies whose map carries the NodeMacAddress key with an
 * array value. ParseResponse reuses that same private check before converting the array.
 * NumAttempts is overridden to 2.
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
using System.Linq;
using System.Threading;
using Pelvario.DeviceInstaller.Services.NFC.Jobs.Abstract;
using Pelvario.DeviceInstaller.Core.ViewModels.SubViewModels.Commissioning;

namespace Pelvario.DeviceInstaller.Services.NFC.Jobs
{
    public class GetMacAddressJob : ESeriesCommandAndResponseJob<byte[]>
    {
        public override int NumAttempts
        {
            get { return 2; }
        }

        public GetMacAddressJob(IESeriesNfcDevice device, CancellationToken cancellationToken) : base(device, cancellationToken)
        {
        }

        protected override IESeriesRoutedMessage CreateCommand()
        {
            var request = ESeriesRoutedMessageFactory.Create();
            request.DeviceTimestamp = (ulong)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            request.MessageHeader.MessageType = AmsMessageType.Configuration;
            request.MessageHeader.Class = AmsClass.SmipMoteManager;
            request.MessageHeader.Interface = AmsInterface.Middleware;
            request.MessageHeader.Component = AmsComponent.Default;
            request.MessageHeader.LocationNumber = 0xFE;
            request.MessageHeader.LocationPrefix = AmsLocation.Default;
            request.MessageHeader.Instance = 0xFE;
            // The map value is ESeriesTypedMessage.Default, so only the NodeMacAddress key tells
            // the device what is wanted.
            request.TypedMessage = new SyveVik.Devices.ESeries.Abstractions.Messages.Body.ESeriesTypedMessage(
                                       AmsMessageValueType.Map, new AmsMessageValues.ESeriesMap(AmsKey.NodeMacAddress,
                                                                    SyveVik.Devices.ESeries.Abstractions.Messages.Body.ESeriesTypedMessage.Default));
            return request;
        }

        protected override bool IsCorrespondingResponse(IESeriesRoutedMessage message)
        {
            AmsMessageValues.ESeriesArray eseriesArray;
            return IsCorrespondingResponse(message, out eseriesArray);
        }

        protected override byte[] ParseResponse(IESeriesRoutedMessage message)
        {
            // Every array element must be an ESeriesUInt8, and their values are copied in order,
            // so elements 0x00, 0x17, 0x0D yield the three-byte array {0x00, 0x17, 0x0D}.
            if (IsCorrespondingResponse(message, out var eseriesArray) &&
                eseriesArray.ElementsAre(out AmsMessageValues.ESeriesUInt8[] eSeriesUInt8Array))
            {
                return eSeriesUInt8Array
                    .Select(x => x.Value)
                    .ToArray();
            }

            // Any other shape throws instead of returning an empty array; GetType().Name puts the
            // runtime type in the message, for example "Unable to parse response for
            // GetMacAddressJob."
            throw new Exception("Unable to parse response for " + GetType().Name + ".");
        }

        /// <summary>
        /// This check is stricter than in the sibling jobs: the body must be a map keyed
        /// NodeMacAddress, and the map value must also be an ESeriesArray, so a reply with the
        /// right key but a scalar value is not treated as the response at all.
        /// </summary>
        private bool IsCorrespondingResponse(IESeriesRoutedMessage message, out AmsMessageValues.ESeriesArray eArray)
        {
            eArray = null;

            return message.BodyIs(out AmsMessageValues.ESeriesMap eMap)
                   && eMap.KeyIs(AmsKey.NodeMacAddress)
                   && eMap.MessageIs(out eArray);
        }
    }
}
