/*
 * Builds a modem-manager command that asks the device for its IMSI, recognises the reply by its
 * map key, and turns the reply into a string. The three protected overrides supply the request,
 * the filter for incoming messages and the parser, and the parser reuses the private key check so
 * that matching and parsing agree. Unlike the sibling jobs, a parse failure is reported by logging
 * an error and returning null rather than by throwing.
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
    public class GetImsiJob : ESeriesCommandAndResponseJob<string>
    {
        private CancellationToken _cancellationToken;
        public GetImsiJob(IESeriesNfcDevice device, CancellationToken cancellationToken) : base(device, cancellationToken)
        {
            _cancellationToken = cancellationToken;
        }

        protected override IESeriesRoutedMessage CreateCommand()
        {
            var request = ESeriesRoutedMessageFactory.Create();
            // Stamps the request with the current UTC time in milliseconds since the Unix epoch;
            // the signed long from ToUnixTimeMilliseconds is cast to the unsigned field.
            request.DeviceTimestamp = (ulong)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            request.MessageHeader.MessageType = AmsMessageType.Command;
            request.MessageHeader.Class = AmsClass.ModemManager;
            request.MessageHeader.Interface = AmsInterface.Middleware;
            request.MessageHeader.Component = AmsComponent.Default;
            request.MessageHeader.LocationNumber = 0xFE;
            request.MessageHeader.LocationPrefix = AmsLocation.Default;
            request.MessageHeader.Instance = 0xFE;
            // The body is a map keyed Imsi whose value is typed Invalid and holds a uint 0, so the
            // key alone says what is being asked for.
            request.TypedMessage = new SyveVik.Devices.ESeries.Abstractions.Messages.Body.ESeriesTypedMessage(
                                       AmsMessageValueType.Map,
                                       new AmsMessageValues.ESeriesMap(AmsKey.Imsi,
                                           new SyveVik.Devices.ESeries.Abstractions.Messages.Body.ESeriesTypedMessage(
                                               AmsMessageValueType.Invalid,
                                               new AmsMessageValues.ESeriesUInt32(0))));
            return request;
        }

        protected override bool IsCorrespondingResponse(IESeriesRoutedMessage message)
        {
            AmsMessageValues.ESeriesMap outMap;
            return IsCorrespondingResponse(message, out outMap);
        }

        /// <summary>
        /// A message corresponds only when its body is an ESeriesMap keyed Imsi; the value inside
        /// the map is not checked here, so a reply with the right key but a non-string value still
        /// matches and is left for ParseResponse to reject.
        /// </summary>
        private bool IsCorrespondingResponse(IESeriesRoutedMessage message, out AmsMessageValues.ESeriesMap eSeriesMap)
        {
            eSeriesMap = null;

            return message.BodyIs(out eSeriesMap)
                   && eSeriesMap.KeyIs(AmsKey.Imsi);
        }

        protected override string ParseResponse(IESeriesRoutedMessage message)
        {
            // Succeeds only when the key matches, the map value is an ESeriesMessage<string>, and
            // that string is non-null, since the is-string pattern rejects null; a reply keyed
            // Imsi whose value is not a string message falls through to the error branch.
            if (IsCorrespondingResponse(message, out var eSeriesMap) &&
                eSeriesMap.Message.Is(out SyveVik.Devices.ESeries.Abstractions.Messages.Body.ESeriesMessage<string> eString) &&
                eString.Value is string imsi)
            {
                Serilog.Log.Information("Returning IMSI: " + imsi);
                return imsi;
            }
            Serilog.Log.Error("Did not recieve resonse for GetImsiJob");
            return null;
        }
    }
}
