/*
 * Sends the mote network id and join key to the device as a configuration message. It uses the
 * same header as the other configuration jobs and succeeds when the send is accepted and the
 * device reconnects in time.
 */
using Pelvario.DeviceInstaller.Core.NFC.Models;
using Pelvario.DeviceInstaller.Services.NFC.Jobs.Abstract;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Enumerations.Default;
using SyveVik.Devices.ESeries.Messages.Default.Values;
using System;
using System.Linq;
using System.Threading;

namespace Pelvario.DeviceInstaller.Services.NFC.Jobs
{
    public class SetMoteNetworkInfoJob : ESeriesCommandJob
    {
        /// <summary>
        /// Captured at construction and read on every CreateCommand call.
        /// </summary>
        private readonly MoteNetworkInfo _networkInfo;

        public SetMoteNetworkInfoJob(IESeriesNfcDevice device, MoteNetworkInfo networkInfo,
            CancellationToken cancellationToken) : base(device, cancellationToken)
        {
            _networkInfo = networkInfo;
        }

        protected override IESeriesRoutedMessage CreateCommand()
        {
            var msg = ESeriesRoutedMessageFactory.Create();

            msg.DeviceTimestamp = (ulong)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

            msg.MessageHeader.MessageType = MessageType.Configuration;
            msg.MessageHeader.Class = Class.NA;
            msg.MessageHeader.Interface = Interface.Application;
            msg.MessageHeader.Component = Component.Default;
            msg.MessageHeader.LocationNumber = OutgoingLocationNumber;
            msg.MessageHeader.LocationPrefix = Location.Default;
            msg.MessageHeader.Instance = OutgoingInstance;

            // The body is an array of two maps, the network id as Uint16 and then the join key as
            // a Uint8 array; unlike the manager job, there is no participant list.
            msg.TypedMessage = new ESeriesTypedMessage(MessageValueType.Array, new ESeriesArray(MessageValueType.Map,
                new ESeriesMap(MessageMapKey.MoteNetworkId,
                    new ESeriesTypedMessage(MessageValueType.Uint16, new ESeriesUInt16(_networkInfo.NetworkId))),
                new ESeriesMap(MessageMapKey.MoteJoinKey, new ESeriesTypedMessage(MessageValueType.Array,
                    new ESeriesArray(MessageValueType.Uint8,
                        _networkInfo.JoinKey.Select(x => new ESeriesUInt8(x)).ToArray())))));

            return msg;
        }
    }
}
