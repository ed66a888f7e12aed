/*
 * Requests cell information from the device's application interface over NFC and returns it as a
 * list of strings. CreateCommand sends a map keyed SystemGetCellInformation with a placeholder
 * value, IsCorrespondingResponse accepts any reply whose body is a map with that key, and
 * ParseResponse expects a three-element array under it. Each element is converted with ToString in
 * array order; any other shape is logged and returns null.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Serilog;
using Pelvario.DeviceInstaller.Services.NFC.Jobs.Abstract;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Enumerations.Default;
using SyveVik.Devices.ESeries.Messages.Default;
using SyveVik.Devices.ESeries.Messages.Default.Extensions;
using SyveVik.Devices.ESeries.Messages.Default.Values;
using Component = SyveVik.Devices.ESeries.Enumerations.Default.Component;

namespace Pelvario.DeviceInstaller.Services.NFC.Jobs
{
    public class GetCellInfoJob : ESeriesCommandAndResponseJob<IEnumerable<string>>
    {
        public GetCellInfoJob(IESeriesNfcDevice device, CancellationToken cancellationToken) : base(device, cancellationToken)
        {
        }

        protected override IESeriesRoutedMessage CreateCommand()
        {
            var command = ESeriesRoutedMessageFactory.Create();
            command.DeviceTimestamp = (ulong) DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            command.MessageHeader.MessageType = MessageType.Command;
            command.MessageHeader.Class = Class.NA;
            command.MessageHeader.Interface = Interface.Application;
            command.MessageHeader.Component = Component.Default;
            command.MessageHeader.LocationNumber = 254;
            command.MessageHeader.LocationPrefix = Location.Default;
            command.MessageHeader.Instance = 254;
            // The Invalid-typed unsigned zero only fills the map value; the key selects the
            // request.
            command.TypedMessage = new ESeriesTypedMessage(
                MessageValueType.Map,
                new ESeriesMap(
                    MessageMapKey.SystemGetCellInformation, new ESeriesTypedMessage(MessageValueType.Invalid, new ESeriesUInt32(0)))
            );
            
            return command;
        }

        protected override bool IsCorrespondingResponse(IESeriesRoutedMessage message)
        {
            return IsCorrespondingResponse(message, out _);
        }

        private bool IsCorrespondingResponse(IESeriesRoutedMessage message, out ESeriesMap eMap)
        {
            eMap = null;
            
            // Only the body's map key is checked, not header fields.
            return message.BodyIs(out eMap) && eMap.KeyIs(MessageMapKey.SystemGetCellInformation);
        }

        protected override IEnumerable<string> ParseResponse(IESeriesRoutedMessage message)
        {
            // Only an array of exactly three elements is accepted; an array of two or four fails
            // and reaches the error log below.
            if (IsCorrespondingResponse(message, out ESeriesMap eMap) && 
                eMap.Message.Is(out ESeriesArray eArray) &&
                eArray.Length == 3)
            {
                // The as cast yields null when the array's raw value is not an ESeriesMessage
                // array, which also ends in the null result.
                ESeriesMessage[] eSeriesMessageArray = eArray.Value as ESeriesMessage[];
                if (eSeriesMessageArray != null)
                {
                    var arrayElements = new List<string>();
                    foreach (var eSeriesMessage in eSeriesMessageArray)
                    {
                        // Each string comes from the element's own ToString, so its text depends
                        // on the element's type.
                        arrayElements.Add(eSeriesMessage.ToString());
                    }
                    return arrayElements;
                }
            }

            // Null, not an exception, signals failure to the caller.
            Log.Error("Unable to parse response for GetCellInfo");
            return null;
        }
    }
}
