/*
 * Reads a device's mote join key over NFC with one command and one response. CreateCommand builds
 * a Configuration message for the SmipMoteManager class that carries a MoteJoinKey map key with a
 * default value. A reply counts as corresponding only when its body is a map keyed MoteJoinKey,
 * and ParseResponse turns that map's array of unsigned-byte elements into a byte array.
 */
using System;
using System.Linq;
using System.Threading;
using Pelvario.DeviceInstaller.Services.NFC.Jobs.Abstract;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Enumerations.Default;
using SyveVik.Devices.ESeries.Messages.Default.Extensions;
using SyveVik.Devices.ESeries.Messages.Default.Values;

namespace Pelvario.DeviceInstaller.Services.NFC.Jobs
{
    public class GetMoteJoinKeyJob : ESeriesCommandAndResponseJob<byte[]>
    {
        /// <summary>
        /// Fixed at three, unlike GetMoteArrayJob where the caller chooses the count.
        /// </summary>
        public override int NumAttempts => 3;

        public GetMoteJoinKeyJob(IESeriesNfcDevice device, CancellationToken cancellationToken) 
            : base(device, cancellationToken)
        {
        }

        #region Overrides of ESeriesCommandAndResponseJob<byte[]>

        protected override IESeriesRoutedMessage CreateCommand()
        {
            var command = ESeriesRoutedMessageFactory.Create();
            // Stamped with the current UTC time in Unix milliseconds when the command is built.
            command.DeviceTimestamp = (ulong) DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            command.MessageHeader.MessageType = MessageType.Configuration;
            command.MessageHeader.Class = Class.Middleware.SmipMoteManager;
            command.MessageHeader.Interface = Interface.Middleware;
            command.MessageHeader.Component = Component.Default;
            command.MessageHeader.LocationNumber = 254;
            command.MessageHeader.LocationPrefix = Location.Default;
            command.MessageHeader.Instance = 254;
            command.TypedMessage = new ESeriesTypedMessage(MessageValueType.Map, new ESeriesMap(MessageMapKey.MoteJoinKey, ESeriesTypedMessage.Default));
            return command;
        }

        protected override bool IsCorrespondingResponse(IESeriesRoutedMessage message)
        {
            return IsCorrespondingResponse(message, out _);
        }

        /// <summary>
        /// Runs the key check again before unpacking the body. The length is not checked, so an
        /// array of N unsigned-byte elements becomes a key of N bytes.
        /// </summary>
        protected override byte[] ParseResponse(IESeriesRoutedMessage message)
        {
            if (IsCorrespondingResponse(message, out var eMap) && 
                eMap.MessageIs(out ESeriesArray eJoinKeyArray) && eJoinKeyArray.ElementsAre(out ESeriesUInt8[] eJoinKeyArrayElements))
            {
                return eJoinKeyArrayElements.Select(x => x.Value).ToArray();
            }

            // Any other body shape throws instead of returning null or an empty key.
            throw new Exception($"Unable to parse response for {GetType().Name}.");
        }

        #endregion

        /// <summary>
        /// Shared by IsCorrespondingResponse and ParseResponse; the out map lets ParseResponse read
        /// the value without unpacking the body a second time.
        /// </summary>
        private bool IsCorrespondingResponse(IESeriesRoutedMessage message, out ESeriesMap eMap)
        {
            eMap = null;
            return message.BodyIs(out eMap) && eMap.KeyIs(MessageMapKey.MoteJoinKey);
        }
    }
}
