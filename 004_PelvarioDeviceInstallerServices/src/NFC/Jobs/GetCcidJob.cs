/*
 * Asks the modem manager for the CCID over NFC and returns it as a string. CreateCommand sends a
 * map keyed Ccid with a placeholder value, and any reply whose body is a map keyed Ccid is treated
 * as the answer. ParseResponse extracts its string; a reply that holds no string, or a null one,
 * is logged as an error and yields null instead of an exception.
 */
using System;
using System.Threading;
using Serilog;
using Pelvario.DeviceInstaller.Services.NFC.Jobs.Abstract;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Enumerations.Default;
using SyveVik.Devices.ESeries.Messages.Default;
using SyveVik.Devices.ESeries.Messages.Default.Extensions;
using SyveVik.Devices.ESeries.Messages.Default.Values;

namespace Pelvario.DeviceInstaller.Services.NFC.Jobs
{
    public class GetCcidJob : ESeriesCommandAndResponseJob<string>
    {
        private CancellationToken _cancellationToken;

        public GetCcidJob(IESeriesNfcDevice device, CancellationToken cancellationToken) : base(device, cancellationToken)
        {
            _cancellationToken = cancellationToken;
        }

        protected override IESeriesRoutedMessage CreateCommand()
        {
            var command = ESeriesRoutedMessageFactory.Create();
            command.DeviceTimestamp = (ulong) DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            command.MessageHeader.MessageType = MessageType.Command;
            command.MessageHeader.Class = Class.Middleware.ModemManager;
            command.MessageHeader.Interface = Interface.Middleware;
            command.MessageHeader.Component = Component.Default;
            command.MessageHeader.LocationNumber = 254;
            command.MessageHeader.LocationPrefix = Location.Default;
            command.MessageHeader.Instance = 254;
            // The request value is a typed message marked Invalid wrapping an unsigned zero, which
            // only fills the slot; the key alone names the requested item.
            command.TypedMessage = new ESeriesTypedMessage(
                MessageValueType.Map,
                new ESeriesMap(
                    MessageMapKey.Ccid, new ESeriesTypedMessage(MessageValueType.Invalid, new ESeriesUInt32(0)))
            );
            
            return command;
        }

        protected override bool IsCorrespondingResponse(IESeriesRoutedMessage message)
        {
            return IsCorrespondingResponse(message, out _);   
        }

        private bool IsCorrespondingResponse(IESeriesRoutedMessage message, out ESeriesMap eSeriesMap)
        {
            eSeriesMap = null;
            
            // Matching uses only the body's map key, not any header field, so any Ccid-keyed map
            // reply is accepted.
            return message.BodyIs(out eSeriesMap) && eSeriesMap.KeyIs(MessageMapKey.Ccid);
        }

        protected override string ParseResponse(IESeriesRoutedMessage message)
        {
            // The value must be a string message; any other type falls through to the error log
            // and a null result.
            if (IsCorrespondingResponse(message, out ESeriesMap eSeriesMap) &&
                eSeriesMap.Message.Is(out ESeriesMessage<string> eSeriesString))
            {
                var ccid = eSeriesString.Value;
                if (ccid != null)
                {
                    Log.Information($"Returning CCID: {ccid}");
                    return ccid;
                }
            }

            // Callers get null here rather than an exception, so they must check the result.
            Log.Error("Unable to parse response for CCID");
            return null;
        }
    }
}
