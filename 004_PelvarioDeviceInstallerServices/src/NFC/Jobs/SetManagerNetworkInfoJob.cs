/*
 * Sends the manager's network settings to the device as one configuration message whose body is
 * the array of maps built by GetMaps. Network id and join key are always included. Provisioning
 * details are added only when there are participants, each one encoded as a raw blob from its own
 * GetBytes. The job succeeds when the send is accepted and the device reconnects in time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Pelvario.DeviceInstaller.Core.NFC.Models;
using Pelvario.DeviceInstaller.Services.NFC.Jobs.Abstract;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Enumerations.Default;
using SyveVik.Devices.ESeries.Messages.Default.Values;

namespace Pelvario.DeviceInstaller.Services.NFC.Jobs
{
    public class SetManagerNetworkInfoJob : ESeriesCommandJob
    {
        private readonly ManagerNetworkInfo _networkInfo;

        public SetManagerNetworkInfoJob(IESeriesNfcDevice device, ManagerNetworkInfo networkInfo,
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
            msg.MessageHeader.Instance = OutgoingInstance;
            msg.MessageHeader.LocationPrefix = Location.Default;

            msg.TypedMessage = new ESeriesTypedMessage(MessageValueType.Array,
                new ESeriesArray(MessageValueType.Map, GetMaps()));

            return msg;
        }

        private ESeriesMap[] GetMaps()
        {
            // The join key becomes a Uint8 array with one element per key byte; a null JoinKey
            // makes Select throw ArgumentNullException before anything is sent.
            var maps = new List<ESeriesMap>
            {
                new ESeriesMap(MessageMapKey.ManagerNetworkId, new ESeriesTypedMessage(MessageValueType.Uint16,
                    new ESeriesUInt16(_networkInfo.NetworkId))),
                new ESeriesMap(MessageMapKey.ManagerJoinKey, new ESeriesTypedMessage(MessageValueType.Array,
                    new ESeriesArray(MessageValueType.Uint8,
                        _networkInfo.JoinKey.Select(x => new ESeriesUInt8(x))
                )))
            };

            // A null list and an empty list are treated alike and both drop the
            // SystemProvisioningDetails entry, so two participants give three maps and none gives
            // two.
            if (_networkInfo.Participants != null && _networkInfo.Participants.Any())
                maps.Add(new ESeriesMap(MessageMapKey.SystemProvisioningDetails,
                    new ESeriesTypedMessage(MessageValueType.Array,
                        new ESeriesArray(MessageValueType.Raw, GetNetworkParticipants()))));

            return maps.ToArray();
        }

        private ESeriesRawData[] GetNetworkParticipants()
        {
            // Only reached after the null and empty check in GetMaps, so Participants is non-empty
            // here.
            return _networkInfo.Participants.Select(x => new ESeriesRawData(x.GetBytes())).ToArray();
        }
    }
}
