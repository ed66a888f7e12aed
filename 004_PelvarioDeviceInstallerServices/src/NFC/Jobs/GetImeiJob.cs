/*
 * Reads the modem's IMEI from the device over NFC. CreateCommand sends a command to the modem
 * manager whose map carries only the Imei key. The private IsCorrespondingResponse overload
 * accepts a map body with that key, and ParseResponse returns the map's inner string value.
 */
using System;
using System.Threading;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Enumerations.Default;
using SyveVik.Devices.ESeries.Messages.Default;
using SyveVik.Devices.ESeries.Messages.Default.Extensions;
using SyveVik.Devices.ESeries.Messages.Default.Values;
using Pelvario.DeviceInstaller.Services.NFC.Jobs.Abstract;
using Serilog;

namespace Pelvario.DeviceInstaller.Services.NFC.Jobs
{
    public class GetImeiJob : ESeriesCommandAndResponseJob<string>
    {
        CancellationToken _cancellationToken;
        public GetImeiJob(IESeriesNfcDevice device, CancellationToken cancellationToken) : base(device, cancellationToken)
        {
            _cancellationToken = cancellationToken;
        }

        protected override IESeriesRoutedMessage CreateCommand()
        {
            var routedMessage = ESeriesRoutedMessageFactory.Create();

            routedMessage.DeviceTimestamp = (ulong) DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            routedMessage.MessageHeader.MessageType = MessageType.Command;
            routedMessage.MessageHeader.Class = Class.Middleware.ModemManager;
            routedMessage.MessageHeader.Interface = Interface.Middleware;
            routedMessage.MessageHeader.Component = Component.Default;
            routedMessage.MessageHeader.LocationNumber = 0xfe;
            routedMessage.MessageHeader.LocationPrefix = Location.Default;
            routedMessage.MessageHeader.Instance = 0xfe;

            // As in the other request jobs, the value under the key is typed Invalid and wraps a
            // zero UInt32, while the key names the item requested.
            var map = new ESeriesMap(key: MessageMapKey.Imei,
                                      value: new ESeriesTypedMessage(valueType: MessageValueType.Invalid,
                                                                      message: new ESeriesUInt32(0)));
            routedMessage.TypedMessage = new ESeriesTypedMessage(valueType: MessageValueType.Map, message: map);

            return routedMessage;
        }

        protected override bool IsCorrespondingResponse(IESeriesRoutedMessage message)
        {
            return IsCorrespondingResponse(message, out _);
        }

        bool IsCorrespondingResponse(IESeriesRoutedMessage message, out ESeriesMap eSeriesMap)
        {
            eSeriesMap = default;

            // Only the key is checked here, and the value's type is checked later in
            // ParseResponse.
            return message.BodyIs(out eSeriesMap)
                && eSeriesMap.KeyIs(MessageMapKey.Imei);
        }

        protected override string ParseResponse(IESeriesRoutedMessage message)
        {
            // The map is cast to ESeriesTypedMessage to reach its value, which must be an
            // ESeriesMessage<string> holding a string.
            if (IsCorrespondingResponse(message, out var eSeriesMap) && ((ESeriesTypedMessage)eSeriesMap).Message.Is(out ESeriesMessage<string> eSeriesMessage)) {
                if (eSeriesMessage.Value is string response) {
                    // The IMEI is written to the log in full at Information level.
                    Log.Information("Returning IMEI: " + response);
                    return response;
                }
            }
            Log.Error("Did not receive GetImeiJob response");
            // Null signals that no IMEI could be read, and callers must handle it.
            return null;
        }
    }
}
