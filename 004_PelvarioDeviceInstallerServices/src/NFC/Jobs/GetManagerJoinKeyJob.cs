/*
 * Reads the manager join key from the SmipManager middleware class with a configuration request
 * and returns it as a byte array. CreateCommand builds a map keyed ManagerJoinKey, and
 * IsCorrespondingResponse matches replies on that key alone. ParseResponse repeats the key check
 * through the shared private overload before demanding an array of unsigned bytes. NumAttempts is
 * overridden to 3.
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

namespace Pelvario.DeviceInstaller.Services.NFC.Jobs
{
    public class GetManagerJoinKeyJob : ESeriesCommandAndResponseJob<byte[]>
    {
        public override int NumAttempts
        {
            get { return 3; }
        }

        public GetManagerJoinKeyJob(IESeriesNfcDevice device, CancellationToken cancellationToken) : base(device, cancellationToken)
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
            // Only the key is meaningful in the request; the map value is
            // ESeriesTypedMessage.Default.
            request.TypedMessage = new SyveVik.Devices.ESeries.Abstractions.Messages.Body.ESeriesTypedMessage(
                                       AmsMessageValueType.Map, new AmsMessageValues.ESeriesMap(AmsKey.ManagerJoinKey,
                                           SyveVik.Devices.ESeries.Abstractions.Messages.Body.ESeriesTypedMessage.Default));
            return request;
        }

        protected override bool IsCorrespondingResponse(IESeriesRoutedMessage message)
        {
            AmsMessageValues.ESeriesMap eMap;
            return IsCorrespondingResponse(message, out eMap);
        }

        protected override byte[] ParseResponse(IESeriesRoutedMessage message)
        {
            // Both layers must match: the map value must be an ESeriesArray, and each of its
            // elements an ESeriesUInt8, whose values are copied in order, so an array of four such
            // elements gives a four-byte key.
            if (IsCorrespondingResponse(message, out var eMap) &&
                eMap.MessageIs(out AmsMessageValues.ESeriesArray eArray) &&
                eArray.ElementsAre(out AmsMessageValues.ESeriesUInt8[] eSeriesUInt8Array))
            {
                return eSeriesUInt8Array
                    .Select(x => x.Value)
                    .ToArray();
            }

            // Any mismatch throws, with the runtime type name in the message, rather than
            // returning null or an empty key.
            throw new Exception("Unable to parse response for " + GetType().Name + ".");
        }

        /// <summary>
        /// Matching checks the map key but not the value's type, so a reply keyed ManagerJoinKey
        /// that holds a single integer is accepted here and then throws in ParseResponse.
        /// </summary>
        private bool IsCorrespondingResponse(IESeriesRoutedMessage message, out AmsMessageValues.ESeriesMap eMap)
        {
            eMap = null;

            return message.BodyIs(out eMap)
                   && eMap.KeyIs(AmsKey.ManagerJoinKey);
        }
    }
}
