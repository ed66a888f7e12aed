/*
 * Checks the helpers that turn received E-series messages into app data: the location visitor,
 * impact parsing, the V2 acknowledgement match, mote info and the enumeration lookups the reader
 * depends on. Most bodies are built from the model and passed through Received, so each helper
 * sees a message that went through a V1 frame and numeral resolution rather than the object that
 * was built. The remaining tests cover array length bookkeeping, cloning of JSON and XML values,
 * and a reflection sweep showing that no two enumeration entries share a code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Abstractions.Messages.Headers;
using SyveVik.Devices.ESeries.Enumerations.Default;
using SyveVik.Devices.ESeries.Messages.Default.Extensions;
using SyveVik.Devices.ESeries.Messages.Default.Values;
using SyveVik.Devices.ESeries.Util.CommonMessages;
using SyveVik.Devices.ESeries.Util.CommonMessages.Known;
using SyveVik.Devices.ESeries.Util.CommonMessages.Messages.Network;
using SyveVik.Devices.Utility.Enumerations;

namespace ESeries.Tests
{
    public class CommonMessageTests
    {
        /// <summary>
        /// Keeps only what the test asserts: the position, the fix time, the satellite count and
        /// every property by key, while the speed, HDOP and altitude callbacks do nothing. A field
        /// that no callback reached keeps its default, such as (0, 0) for LatLon.
        /// </summary>
        private sealed class RecordingLocationVisitor : LocationVisitor
        {
            public (double Lat, double Lon) LatLon;
            public DateTimeOffset FixTime;
            public byte Satellites;
            public readonly Dictionary<string, object> Properties = new Dictionary<string, object>();

            public override void OnSpeedOverGround(in float speed) { }
            public override void OnSatelliteCount(in byte satellites) => Satellites = satellites;
            public override void OnHdop(in float time) { }
            public override void OnAltitude(in float altitude) { }
            public override void OnGnssFixTime(in DateTimeOffset time) => FixTime = time;
            public override void OnLatLon(in double lat, in double lon) => LatLon = (lat, lon);
            /// <summary>
            /// A later property with the same key replaces the earlier value.
            /// </summary>
            public override void OnProperty<T>(string key, T value) => Properties[key] = value;
        }

        /// <summary>
        /// Built from the model, sent as a V1 frame and read back with its codes resolved, as the
        /// app receives it.
        /// </summary>
        private static IESeriesRoutedMessage Received(ESeriesTypedMessage body)
        {
            // The frame bytes go through the V1 reader just as bytes off the wire would; the
            // discarded out value is the read exception, so a failed read reaches the caller as a
            // null message.
            var read = Frames.Read(Frames.Reader(1), Frames.Write(Frames.Command(1, body), 1), out _);
            // Numerals must be resolved before the tests compare keys or types by reference, since
            // a message straight off the reader still carries bare codes.
            EnumerationResolver.ResolveNumerals(Frames.Enums, read);
            return read;
        }

        /// <summary>
        /// Picks Uint16 for an ESeriesUInt16 value and Uint8 for anything else, so UtcYear 2024 and
        /// UtcSecond 9500 are tagged as 16-bit while month, day, hour and minute are 8-bit.
        /// </summary>
        private static ESeriesMap UtcMap(MessageMapKey key, ESeriesMessage value) =>
            new ESeriesMap(key, new ESeriesTypedMessage(value is ESeriesUInt16 ? MessageValueType.Uint16 : MessageValueType.Uint8, value));

        [Fact]
        public void Location_visitor_reports_the_gnss_fix()
        {
            // The second is carried in thousandths: UtcSecond 9500 is expected back as 9 seconds
            // and 500 milliseconds in the fix time asserted below.
            var fixTime = new ESeriesArray(MessageValueType.Map,
                UtcMap(MessageMapKey.UtcYear, new ESeriesUInt16(2024)), UtcMap(MessageMapKey.UtcMonth, new ESeriesUInt8(5)),
                UtcMap(MessageMapKey.UtcDay, new ESeriesUInt8(6)), UtcMap(MessageMapKey.UtcHour, new ESeriesUInt8(7)),
                UtcMap(MessageMapKey.UtcMinute, new ESeriesUInt8(8)), UtcMap(MessageMapKey.UtcSecond, new ESeriesUInt16(9500)));
            // The body is an array of maps: latitude and longitude as a two-float array, the time
            // as its own map array, and the satellite count as a byte.
            var message = Received(Frames.MapArray(
                Frames.Map(MessageMapKey.GnssFixLatlon, MessageValueType.Array, new ESeriesArray(MessageValueType.Float, new ESeriesFloat32(45.5f), new ESeriesFloat32(-73.25f))),
                Frames.Map(MessageMapKey.GnssFixTime, MessageValueType.Array, fixTime),
                Frames.Map(MessageMapKey.GnssFixSatellites, MessageValueType.Uint8, new ESeriesUInt8(9))));
            var visitor = new RecordingLocationVisitor();

            visitor.Visit(message.TypedMessage);

            // 45.5 and -73.25 are exact in binary, so the float values compare equal after
            // widening to double.
            Assert.Equal((45.5, -73.25), visitor.LatLon);
            Assert.Equal(new DateTimeOffset(2024, 5, 6, 7, 8, 9, 500, TimeSpan.Zero), visitor.FixTime);
            Assert.Equal(9, visitor.Satellites);
            // The value is compared boxed, so it must be stored as a byte; an int 9 would not be
            // equal.
            Assert.Equal((byte)9, visitor.Properties["GnssFixSatellites"]);
            // Assert.Throws matches the exact type, so visiting a bare value that is not a map
            // array must throw Exception itself, not a subclass.
            Assert.Throws<Exception>(() => visitor.Visit(new ESeriesUInt8(1)));
        }

        /// <summary>
        /// Each short becomes an Int16 element; the impact parser is expected to hand them back as
        /// floats.
        /// </summary>
        private static ESeriesArray Axis(params short[] values) =>
            new ESeriesArray(MessageValueType.Int16, values.Select(v => new ESeriesInt16(v)).ToArray());

        [Fact]
        public void Impact_is_parsed_from_three_axes()
        {
            // Three axes of two samples each, inside a time array whose first argument, 1600,
            // comes back as the frequency.
            var impact = Received(new ESeriesTypedMessage(MessageValueType.TimeArray,
                new ESeriesTimeArray(1600f, MessageValueType.Array, new ESeriesMessage[] { Axis(1, 2), Axis(3, 4), Axis(5, 6) })));

            Assert.True(Impact.TryCreateImpact(impact.TypedMessage.Message, out var parsed));
            Assert.Equal(1600f, parsed.Frequency);
            Assert.Equal(new[] { 1f, 2f }, parsed.X);
            Assert.Equal(new[] { 3f, 4f }, parsed.Y);
            Assert.Equal(new[] { 5f, 6f }, parsed.Z);

            // Refused cases: axes of unequal length (2, 1, 2), only two axes, and a plain array
            // that is not a time array.
            Assert.False(Impact.TryCreateImpact(new ESeriesTimeArray(1600f, MessageValueType.Array, new ESeriesMessage[] { Axis(1, 2), Axis(3), Axis(5, 6) }), out _));
            Assert.False(Impact.TryCreateImpact(new ESeriesTimeArray(1600f, MessageValueType.Array, new ESeriesMessage[] { Axis(1), Axis(3) }), out _));
            Assert.False(Impact.TryCreateImpact(Axis(1, 2), out _));
        }

        [Fact]
        public void V2_ack_answers_only_the_message_that_asked_for_it()
        {
            // The cast holds because a version 2 command is a V2 routed message, the type the ack
            // helpers work on.
            var sent = (ESeriesRoutedMessageV2)Frames.Command(2, Frames.Map(MessageMapKey.Clear, MessageValueType.Invalid, ESeriesInvalidMessage.Default));
            // The Acknowledge flag and sequence number 7 are what the ack is built from and later
            // matched against.
            sent.MessageHeader.Flags = MessageFlags.Acknowledge;
            sent.MessageHeader.SequenceNumber = 7;

            // The positive ack goes through a V2 frame and resolution, so the match is tested on a
            // reply as it looks after reading.
            var ack = Frames.Read(Frames.Reader(2), Frames.Write(sent.CreateV2Ack(true), 2), out _);
            EnumerationResolver.ResolveNumerals(Frames.Enums, ack);
            Assert.True(ack.IsV2AckFor(sent, out var good));
            Assert.True(good);
            // A negative ack still counts as an answer to the message; only the out value reports
            // it as not good.
            Assert.True(sent.CreateV2Ack(false).IsV2AckFor(sent, out good));
            Assert.False(good);

            // Changing only the sequence number on the sent message is enough for the same ack to
            // stop matching.
            sent.MessageHeader.SequenceNumber = 8;
            Assert.False(ack.IsV2AckFor(sent, out _));
        }

        [Fact]
        public void Mote_info_gives_the_mac_address()
        {
            // The mote info body is a map whose value is an array of maps; the MAC address map
            // holds its bytes as a Uint8 array.
            var message = Received(Frames.Map(MessageMapKey.Getmoteinfo, MessageValueType.Array, new ESeriesArray(MessageValueType.Map,
                new ESeriesMap(MessageMapKey.GetmoteinfoMacaddress, new ESeriesTypedMessage(MessageValueType.Array,
                    new ESeriesArray(MessageValueType.Uint8, new ESeriesUInt8(0x0A), new ESeriesUInt8(0xFF)))))));

            Assert.True(NetworkMessageFactory.TryProcessMoteInfoMessage(message, out var fields));
            // Each byte is written as two uppercase hex digits joined by colons: 0x0A and 0xFF
            // give "0A:FF".
            Assert.Equal("0A:FF", fields["mac"]);
            // A field absent from the message is left out of the result rather than filled with a
            // default.
            Assert.False(fields.ContainsKey("moteInfoState"));
        }

        [Fact]
        public void Array_length_follows_added_and_removed_elements()
        {
            var element = new ESeriesMap(MessageMapKey.UtcDay, new ESeriesTypedMessage(MessageValueType.Uint8, new ESeriesUInt8(6)));
            var array = new ESeriesArray(MessageValueType.Map, new ESeriesMap(MessageMapKey.UtcYear, new ESeriesTypedMessage(MessageValueType.Uint16, new ESeriesUInt16(2024))));

            // Length starts at 1 from the constructor element, and Add makes it 2.
            array.Add(element);
            Assert.Equal(2, array.Length);
            array.Remove(element);
            // Removing an element that is no longer present leaves the length alone, so the second
            // Remove does not drop it to 0.
            array.Remove(element);
            Assert.Equal(1, array.Length);
        }

        [Fact]
        public void Json_and_xml_clones_keep_their_type()
        {
            // The cast fails at run time unless Clone returns an object of the same subclass.
            var json = (ESeriesJson)new ESeriesJson { Json = new { a = 1 } }.Clone();
            var xml = (ESeriesXml)new ESeriesXml { Element = new System.Xml.Linq.XElement("a", 1) }.Clone();

            // The cloned anonymous object still serialises, giving the compact text {"a":1}.
            Assert.Equal("{\"a\":1}", Newtonsoft.Json.JsonConvert.SerializeObject(json.Json));
            Assert.Equal("<a>1</a>", xml.Element.ToString());
        }

        [Fact]
        public void Enumerations_resolve_by_id_and_by_name()
        {
            // NameResolver works from text names and NumeralResolver from numeric codes; both hand
            // back the shared enumeration instances, which is why Assert.Same is used.
            var names = Frames.Enums.NameResolver;
            var ids = Frames.Enums.NumeralResolver;

            Assert.Same(Component.Hatch, names.GetComponent("Hatch"));
            Assert.Same(Location.Default, ids.GetLocationPrefix(254));
            Assert.Same(Class.Middleware.NfcManager, names.GetClass(Interface.Middleware, "NfcManager"));
            // Class codes are looked up within an interface: the same code finds NfcManager under
            // Middleware but, further down, nothing under Gpio.
            Assert.Same(Class.Middleware.NfcManager, ids.GetClass(Interface.Middleware, Class.Middleware.NfcManager.Id));
            Assert.Same(MessageValueType.Map, ids.GetMessageValueType(0x0D));
            Assert.Same(MessageMapKey.MagnetPresent, Enumeration.FromValue<MessageMapKey.Phenomenon>(MessageMapKey.MagnetPresent.Id));
            // A key read from the wire (not resolved yet) still matches by its code, as the app's
            // activation job checks it.
            var received = new ESeriesMap((ushort)MessageMapKey.MagnetPresent.Id, new ESeriesTypedMessage(MessageValueType.Bool, new ESeriesBoolean(true)));
            Assert.True(received.KeyIs<MessageMapKey.Phenomenon>(MessageMapKey.MagnetPresent));
            Assert.False(received.KeyIs<MessageMapKey.Phenomenon>(MessageMapKey.OpenClose));

            // Misses differ by call: name and class lookups return null, an unknown map key
            // returns an entry named "unknown", and Enumeration.FromValue throws
            // ArgumentOutOfRangeException.
            Assert.Null(names.GetMessageType("NoSuchType"));
            Assert.Null(ids.GetClass(Interface.Gpio, Class.Middleware.NfcManager.Id));
            Assert.Equal("unknown", ids.GetMapKey(9999).Name);
            Assert.Throws<ArgumentOutOfRangeException>(() => Enumeration.FromValue<MessageType>(200));
        }

        [Fact]
        public void Codes_are_unique_within_each_enumeration()
        {
            foreach (var type in new[] { typeof(Location), typeof(Component), typeof(MessageType), typeof(MessageValueType), typeof(MessageMapKey), typeof(Interface) })
            {
                // Only public static fields typed as Enumeration count; nested classes such as
                // those under Class are not reached here, so classes are checked per interface
                // below.
                var values = type.GetFields().Where(f => f.IsStatic && typeof(Enumeration).IsAssignableFrom(f.FieldType)).Select(f => (Enumeration)f.GetValue(null)).ToList();
                Assert.Equal(values.Count, values.Select(v => v.Id).Distinct().Count());
            }

            foreach (var iface in typeof(Interface).GetFields().Where(f => f.IsStatic && typeof(Interface).IsAssignableFrom(f.FieldType)).Select(f => (Interface)f.GetValue(null)))
            {
                var classes = iface.GetAssociatedClasses().ToList();
                // Class codes only have to be unique within one interface, matching how GetClass
                // takes both the interface and the code.
                Assert.Equal(classes.Count, classes.Select(c => c.Id).Distinct().Count());
            }
        }
    }
}
