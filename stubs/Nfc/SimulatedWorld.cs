// Stand-in for the units and sensors the phone's NFC reader touches: each reads the ESeries frames
// the app writes to its tag with the project's own frame readers, acts on them as the unit's
// firmware would (activation, reset, identifier, network, ACL, ...) and answers with frames made
// by the project's own writers, in the messaging version of its model.
using System;
using System.Buffers;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Pelvario.DeviceInstaller.Core.Models;
using Pelvario.DeviceInstaller.Core.NFC;
using Pelvario.DeviceInstaller.Core.NFC.Models;
using Pelvario.DeviceInstaller.Services.NFC;
using Serilog;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Abstractions.Messages.Enumerations;
using SyveVik.Devices.ESeries.Abstractions.Messages.Headers;
using SyveVik.Devices.ESeries.Abstractions.Messages.Options;
using SyveVik.Devices.ESeries.Enumerations.Default;
using SyveVik.Devices.ESeries.Enumerations.Default.Factories;
using SyveVik.Devices.ESeries.Messages.Default.Extensions;
using SyveVik.Devices.ESeries.Messages.Default.Processing;
using SyveVik.Devices.ESeries.Messages.Default.Values;
using SyveVik.Devices.ESeries.Messaging.Processing;
using SyveVik.Devices.ESeries.Util.CommonMessages;
using SyveVik.Devices.Utility.Enumerations;
using SyveVik.Devices.Utility.Pipelines.Framing;

namespace Nfc.Stub
{
    /// <summary>
    /// The simulated units and sensors, loaded from a data file.
    /// </summary>
    public class SimulatedWorld
    {
        private const byte AnyNumber = 254;
        private readonly object _lock = new object();

        public List<SimulatedNode> Units { get; set; } = new List<SimulatedNode>();
        public List<SimulatedNode> Sensors { get; set; } = new List<SimulatedNode>();

        /// <summary>
        /// Loads the units and sensors from a data file (by default units.json beside this
        /// assembly).
        /// </summary>
        public static SimulatedWorld Load(string path = null)
        {
            path ??= Path.Combine(AppContext.BaseDirectory, "units.json");
            return JsonConvert.DeserializeObject<SimulatedWorld>(File.ReadAllText(path));
        }

        /// <summary>
        /// Writes the current state back to a data file.
        /// </summary>
        public void Save(string path)
        {
            lock (_lock)
            {
                File.WriteAllText(path, JsonConvert.SerializeObject(this, Formatting.Indented));
            }
        }

        public SimulatedNode Find(string serialNumber)
        {
            return Units.Concat(Sensors).FirstOrDefault(x => x.SerialNumber == serialNumber);
        }

        /// <summary>
        /// The sensors that have joined the unit's network: listed in its ACL (by MAC) or among its
        /// participants (by address), set to its network id and join key, and awake.
        /// </summary>
        public IEnumerable<SimulatedNode> JoinedSensors(SimulatedNode unit)
        {
            return Sensors.Where(s => !s.NfcDeactivated && s.MacAddress != null
                                      && (unit.Acl.Contains(s.MacAddress, StringComparer.OrdinalIgnoreCase) || unit.Participants.Contains(s.DeviceIdentifier))
                                      && s.NetworkId == unit.NetworkId
                                      && string.Equals(s.JoinKey, unit.JoinKey, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Hands the frames written to a node's tag to the node and returns its reply frames (empty
        /// when it has nothing to say).
        /// </summary>
        public byte[] Receive(SimulatedNode node, byte[] frames)
        {
            lock (_lock)
            {
                var version = UnitInfo.Models.GetMessagingVersion(node.Model);
                var replies = new List<IESeriesRoutedMessage>();

                foreach (var request in Read(version, frames))
                {
                    Log.Information("Simulated {Model} {SerialNumber} received {Type} {Message}", node.Model, node.SerialNumber, request.TypedMessage.Type, request.TypedMessage.Message);

                    if (node.Answers)
                    {
                        Handle(node, version, request, replies);
                    }
                }

                var writer = CreateWriter(version);
                var buffer = new ArrayBufferWriter<byte>();
                foreach (var reply in replies)
                {
                    writer.WriteFrame(reply, buffer);
                }

                return buffer.WrittenMemory.ToArray();
            }
        }

        #region Commands

        private void Handle(SimulatedNode node, int version, IESeriesRoutedMessage request, List<IESeriesRoutedMessage> replies)
        {
            var header = request.MessageHeader;

            if (request.BodyIs(out ESeriesArray configuration) && configuration.ElementsAre(out ESeriesMap[] settings))
            {
                Configure(node, settings);
                return;
            }

            if (!request.BodyIs(out ESeriesMap map))
            {
                return;
            }

            void Reply(SimulatedNode from, ESeriesTypedMessage body) =>
                replies.Add(CreateReply(version, request, header.MessageType, from.DeviceIdentifier, body));

            void ReplyStatus(ESeriesTypedMessage body) =>
                replies.Add(CreateReply(version, request, MessageType.SensorStatus, AddressOf(header), body));

            var addressee = Addressee(node, header);

            if (map.KeyIs(MessageMapKey.SystemGetUnitInformation))
            {
                if (addressee != null)
                {
                    Reply(addressee, Map(MessageMapKey.SystemGetUnitInformation, Array(MessageValueType.String,
                        new[] { addressee.SerialNumber, addressee.BoardNumber, addressee.Model }.Select(x => new ESeriesString(x ?? string.Empty)))));
                }
            }
            else if (map.KeyIs(MessageMapKey.Deactivate))
            {
                var proximity = header.Class == Class.Middleware.ProximityManager;

                if (map.MessageIs(out ESeriesBoolean deactivate))
                {
                    if (proximity) node.ProximityDeactivated = deactivate.Value;
                    else node.NfcDeactivated = deactivate.Value;

                    if (!deactivate.Value)
                    {
                        Reply(node, Map(MessageMapKey.Version, MessageValueType.String, new ESeriesString(node.Firmware)));
                    }
                }
                else
                {
                    Reply(node, Map(MessageMapKey.Deactivate, MessageValueType.Bool, new ESeriesBoolean(proximity ? node.ProximityDeactivated : node.NfcDeactivated)));
                }
            }
            else if (map.KeyIs(MessageMapKey.Clear))
            {
                node.Acl.Clear();
                node.Participants.Clear();
            }
            else if (map.KeyIs(MessageMapKey.SystemReset))
            {
                // A restart: what was configured stays; the unit reports its version from its
                // (possibly new) address.
                Reply(node, Map(MessageMapKey.Version, MessageValueType.String, new ESeriesString(node.Firmware)));
            }
            else if (map.KeyIs(MessageMapKey.ManagerNetworkId) || map.KeyIs(MessageMapKey.MoteNetworkId))
            {
                Reply(node, Map(map.Key, MessageValueType.Uint16, new ESeriesUInt16(node.NetworkId)));
            }
            else if (map.KeyIs(MessageMapKey.ManagerJoinKey) || map.KeyIs(MessageMapKey.MoteJoinKey))
            {
                // A join key is always 16 bytes; a node without one answers zeros.
                Reply(node, Map(map.Key, Bytes((node.JoinKey ?? new string('0', 32)).ToByteArray())));
            }
            else if (map.KeyIs(MessageMapKey.NodeMacAddress))
            {
                Reply(node, Map(MessageMapKey.NodeMacAddress, Bytes((node.MacAddress ?? string.Empty).ToByteArray())));
            }
            else if (map.KeyIs(MessageMapKey.MeshNetworkFormingMode) && map.MessageIs(out ESeriesBoolean formingMode))
            {
                node.NetworkFormingMode = formingMode.Value;
            }
            else if (map.KeyIs(MessageMapKey.SmipGetMoteArray))
            {
                foreach (var sensor in JoinedSensors(node))
                {
                    var id = sensor.DeviceIdentifier;
                    Reply(node, Map(MessageMapKey.SmipGetMoteArray, Array(MessageValueType.Map, new[]
                    {
                        new ESeriesMap(MessageMapKey.NodeMacAddress, Bytes(sensor.MacAddress.ToByteArray())),
                        new ESeriesMap(MessageMapKey.Component, Typed(MessageValueType.Uint8, new ESeriesUInt8(id.Component))),
                        new ESeriesMap(MessageMapKey.LocationPrefix, Typed(MessageValueType.Uint8, new ESeriesUInt8(id.LocationPrefix))),
                        new ESeriesMap(MessageMapKey.LocationNumber, Typed(MessageValueType.Uint8, new ESeriesUInt8(id.LocationNumber))),
                        new ESeriesMap(MessageMapKey.Instance, Typed(MessageValueType.Uint8, new ESeriesUInt8(id.Instance))),
                    })));
                }

                Reply(node, Map(MessageMapKey.SmipGetMoteArray, Array(MessageValueType.Map, new ESeriesMessage[0])));
            }
            else if ((map.KeyIs(MessageMapKey.AddAclEntry) || map.KeyIs(MessageMapKey.DeleteAclEntry))
                     && map.MessageIs(out ESeriesArray macArray) && macArray.ElementsAre(out ESeriesUInt8[] macBytes))
            {
                var mac = macBytes.Select(x => x.Value).ToArray().ToHexString();
                node.Acl.RemoveAll(x => string.Equals(x, mac, StringComparison.OrdinalIgnoreCase));
                if (map.KeyIs(MessageMapKey.AddAclEntry))
                {
                    node.Acl.Add(mac);
                }
            }
            else if (map.KeyIs(MessageMapKey.Activate) && header.Class == Class.Middleware.AnalogToDigitalConverterManager)
            {
                if (addressee != null)
                {
                    ReplyStatus(AnalogReadings(addressee));
                }
            }
            else if (map.KeyIs(MessageMapKey.RequestData))
            {
                if (addressee != null)
                {
                    ReplyStatus(ProximityReadings(addressee, addressee == node && !node.IsSensor));
                }
            }
            else if (map.KeyIs(MessageMapKey.Activate) && header.Class == Class.Middleware.ModemManager)
            {
                Reply(node, new ESeriesTypedMessage(MessageValueType.Array, Array(MessageValueType.Map, new[]
                {
                    new ESeriesMap(MessageMapKey.CallFailure, Typed(MessageValueType.String, new ESeriesString(node.CallInFailure != null ? "true" : "false"))),
                    new ESeriesMap(MessageMapKey.Error, Typed(MessageValueType.String, new ESeriesString(node.CallInFailure ?? string.Empty))),
                })));
            }
            else if (map.KeyIs(MessageMapKey.Activate) && header.Class == Class.Middleware.GnssManager)
            {
                if (node.Latitude == null)
                {
                    Reply(node, Map(MessageMapKey.Error, MessageValueType.String, new ESeriesString("GNSS fix timeout")));
                }
                else
                {
                    Reply(node, new ESeriesTypedMessage(MessageValueType.Array, Array(MessageValueType.Map, new[]
                    {
                        new ESeriesMap(MessageMapKey.GnssFixLatlon, Typed(MessageValueType.Array, Array(MessageValueType.String, new[] { new ESeriesString(node.Latitude), new ESeriesString(node.Longitude) }))),
                        new ESeriesMap(MessageMapKey.GnssDiagnosticTimeToFix, Typed(MessageValueType.Uint32, new ESeriesUInt32((uint)node.SecondsToFix))),
                    })));
                }
            }
            else if (map.KeyIs(MessageMapKey.Imei) || map.KeyIs(MessageMapKey.Ccid) || map.KeyIs(MessageMapKey.Imsi))
            {
                var value = map.KeyIs(MessageMapKey.Imei) ? node.Imei : map.KeyIs(MessageMapKey.Ccid) ? node.Ccid : node.Imsi;
                Reply(node, Map(map.Key, MessageValueType.String, new ESeriesString(value ?? string.Empty)));
            }
            else if (map.KeyIs(MessageMapKey.SystemGetCellInformation))
            {
                Reply(node, Map(MessageMapKey.SystemGetCellInformation, Array(MessageValueType.String,
                    new[] { node.Apn, node.PrimaryDns, node.SecondaryDns }.Select(x => new ESeriesString(x ?? string.Empty)))));
            }
            else if (map.KeyIs(MessageMapKey.Version))
            {
                Reply(node, Map(MessageMapKey.Version, MessageValueType.String, new ESeriesString(node.Firmware)));
            }
            else if (map.KeyIs(MessageMapKey.AsciiFileList) || map.KeyIs(MessageMapKey.FileList))
            {
                Reply(node, Map(MessageMapKey.AsciiFileList, Array(MessageValueType.Map, node.Files.Select(file =>
                    new ESeriesMap(MessageMapKey.FileStatus, Typed(MessageValueType.Array, Array(MessageValueType.Map, new[]
                    {
                        new ESeriesMap(MessageMapKey.FileList, Typed(MessageValueType.String, new ESeriesString(file.Name))),
                        new ESeriesMap(MessageMapKey.Activate, Typed(MessageValueType.Bool, new ESeriesBoolean(file.Active))),
                    })))))));
            }
        }

        /// <summary>
        /// Configuration sent as an array of maps: the device identifier, the manager network (with
        /// its participants) or the mote network.
        /// </summary>
        private static void Configure(SimulatedNode node, ESeriesMap[] settings)
        {
            foreach (var setting in settings)
            {
                if (setting.MessageIs(out ESeriesUInt8 u8))
                {
                    if (setting.KeyIs(MessageMapKey.LocationPrefix)) node.DeviceIdentifier.LocationPrefix = u8.Value;
                    if (setting.KeyIs(MessageMapKey.LocationNumber)) node.DeviceIdentifier.LocationNumber = u8.Value;
                    if (setting.KeyIs(MessageMapKey.Component)) node.DeviceIdentifier.Component = u8.Value;
                    if (setting.KeyIs(MessageMapKey.Instance)) node.DeviceIdentifier.Instance = u8.Value;
                }
                else if ((setting.KeyIs(MessageMapKey.ManagerNetworkId) || setting.KeyIs(MessageMapKey.MoteNetworkId)) && setting.MessageIs(out ESeriesUInt16 networkId))
                {
                    node.NetworkId = networkId.Value;
                }
                else if ((setting.KeyIs(MessageMapKey.ManagerJoinKey) || setting.KeyIs(MessageMapKey.MoteJoinKey))
                         && setting.MessageIs(out ESeriesArray key) && key.ElementsAre(out ESeriesUInt8[] keyBytes))
                {
                    node.JoinKey = keyBytes.Select(x => x.Value).ToArray().ToHexString();
                }
                else if (setting.KeyIs(MessageMapKey.SystemProvisioningDetails) && setting.MessageIs(out ESeriesArray participants)
                         && participants.ElementsAre(out ESeriesRawData[] identifiers))
                {
                    node.Participants = identifiers.Select(x => x.Value.ToArray()).Where(x => x.Length == 4)
                        .Select(x => new DeviceIdentifier { LocationPrefix = x[0], LocationNumber = x[1], Component = x[2], Instance = x[3] })
                        .ToList();
                }
            }
        }

        /// <summary>
        /// The node a request is addressed to: the node itself at the "any" address (254/254) or
        /// its own, a sensor on a unit's network at that sensor's address, else nobody.
        /// </summary>
        private SimulatedNode Addressee(SimulatedNode node, IESeriesMessageHeader header)
        {
            var address = AddressOf(header);

            if (header.LocationNumber == AnyNumber && header.Instance == AnyNumber || address == node.DeviceIdentifier)
            {
                return node;
            }

            return node.IsSensor ? null : JoinedSensors(node).FirstOrDefault(x => x.DeviceIdentifier == address);
        }

        private static DeviceIdentifier AddressOf(IESeriesMessageHeader header) => new DeviceIdentifier
        {
            LocationPrefix = (byte)header.LocationPrefix.Id,
            LocationNumber = header.LocationNumber,
            Component = (byte)header.Component.Id,
            Instance = header.Instance,
        };

        private static ESeriesTypedMessage AnalogReadings(SimulatedNode sensor)
        {
            var readings = new List<ESeriesMap>();

            if (sensor.TemperatureCelsius.HasValue)
                readings.Add(new ESeriesMap(MessageMapKey.TemperatureCelsius, Map(MessageMapKey.InThreshold, MessageValueType.Float, new ESeriesFloat32(sensor.TemperatureCelsius.Value))));
            if (sensor.InternalTemperatureCelsius.HasValue)
                readings.Add(new ESeriesMap(MessageMapKey.InternalTemperatureCelsius, Typed(MessageValueType.Float, new ESeriesFloat32(sensor.InternalTemperatureCelsius.Value))));
            if (sensor.Kilograms.HasValue)
                readings.Add(new ESeriesMap(MessageMapKey.Kilograms, Map(MessageMapKey.InThreshold, MessageValueType.Float, new ESeriesFloat32(sensor.Kilograms.Value))));

            return new ESeriesTypedMessage(MessageValueType.Array, Array(MessageValueType.Map, readings));
        }

        private static ESeriesTypedMessage ProximityReadings(SimulatedNode node, bool unitMagnet)
        {
            var readings = new List<ESeriesMap>();

            if (unitMagnet)
                readings.Add(new ESeriesMap(MessageMapKey.MagnetPresent, Typed(MessageValueType.Bool, new ESeriesBoolean(node.MagnetPresent))));
            if (node.OpenClose.HasValue)
                readings.Add(new ESeriesMap(MessageMapKey.OpenClose, Typed(MessageValueType.Bool, new ESeriesBoolean(node.OpenClose.Value))));
            if (node.LoadedUnloaded.HasValue)
                readings.Add(new ESeriesMap(MessageMapKey.LoadedUnloaded, Typed(MessageValueType.Bool, new ESeriesBoolean(node.LoadedUnloaded.Value))));

            return new ESeriesTypedMessage(MessageValueType.Array, Array(MessageValueType.Map, readings));
        }

        #endregion

        #region Messages

        private static ESeriesTypedMessage Typed(Enumeration type, ESeriesMessage value) => new ESeriesTypedMessage(type, value);

        private static ESeriesTypedMessage Map(Enumeration key, Enumeration type, ESeriesMessage value) =>
            new ESeriesTypedMessage(MessageValueType.Map, new ESeriesMap(key, Typed(type, value)));

        private static ESeriesTypedMessage Map(Enumeration key, ESeriesTypedMessage value) =>
            new ESeriesTypedMessage(MessageValueType.Map, new ESeriesMap(key, value));

        private static ESeriesTypedMessage Map(Enumeration key, ESeriesArray value) => Map(key, MessageValueType.Array, value);

        private static ESeriesArray Array(Enumeration elementType, IEnumerable<ESeriesMessage> elements) => new ESeriesArray(elementType, elements);

        private static ESeriesTypedMessage Bytes(byte[] bytes) =>
            Typed(MessageValueType.Array, Array(MessageValueType.Uint8, bytes.Select(x => new ESeriesUInt8(x))));

        private static IESeriesRoutedMessage CreateReply(int version, IESeriesRoutedMessage request, Enumeration messageType, DeviceIdentifier from, ESeriesTypedMessage body)
        {
            IESeriesRoutedMessage reply = version == 2 ? new ESeriesRoutedMessageV2() : new ESeriesRoutedMessageV1();

            reply.DeviceTimestamp = (ulong)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            reply.MessageHeader.MessageType = messageType;
            reply.MessageHeader.Class = request.MessageHeader.Class;
            reply.MessageHeader.Interface = request.MessageHeader.Interface;
            reply.MessageHeader.Component = UnknownName.FromValue(from.Component);
            reply.MessageHeader.LocationPrefix = UnknownName.FromValue(from.LocationPrefix);
            reply.MessageHeader.LocationNumber = from.LocationNumber;
            reply.MessageHeader.Instance = from.Instance;
            reply.TypedMessage = body;

            return reply;
        }

        #endregion

        #region Frames

        private static IList<IESeriesRoutedMessage> Read(int version, byte[] frames)
        {
            var reader = CreateReader(version);
            var messages = new List<IESeriesRoutedMessage>();
            var sequence = new ReadOnlySequence<byte>(frames);

            while (!sequence.IsEmpty)
            {
                IESeriesRoutedMessage message = version == 2 ? new ESeriesRoutedMessageV2() : new ESeriesRoutedMessageV1();

                if (!reader.ReadFrame(sequence, out var consumed, out _, ref message, out var exception))
                {
                    // A frame of another messaging version, or garbled: the unit ignores the rest.
                    Log.Warning(exception, "Simulated unit could not read a frame");
                    break;
                }

                if (message != null)
                {
                    EnumerationResolver.ResolveNumerals(ESeriesEnumerationResolver.Default, message);
                    messages.Add(message);
                }

                sequence = sequence.Slice(consumed);
            }

            return messages;
        }

        private static IFrameWriter<IESeriesRoutedMessage> CreateWriter(int version)
        {
            var options = new RoutedMessageFrameWriterOptions
            {
                MessageFrameWriter = new ESeriesMessageBufferWriter(),
                SegmentBufferPool = MemoryPool<byte>.Shared,
                SegmentSize = 2048,
            };

            return version == 2 ? new ESeriesRoutedMessageWriterV2(options) : new ESeriesRoutedMessageWriterV1(options);
        }

        private static IFrameReader<IESeriesRoutedMessage> CreateReader(int version)
        {
            var options = new RoutedMessageFrameReaderOptions
            {
                MessageParser = new ESeriesMessageBufferReader(ESeriesParserFactory.MessageResolver),
                MessageResolver = ESeriesParserFactory.MessageResolver,
                SegmentBufferPool = MemoryPool<byte>.Shared,
            };

            return version == 2 ? new ESeriesRoutedMessageReaderV2(options) : new ESeriesRoutedMessageReaderV1(options);
        }

        #endregion
    }
}
