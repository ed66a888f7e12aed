/*
 * Checks the text forms of routed messages: the JSON writer and reader, the condensed JSON visitor
 * and the colon-separated CMsg deserializer. The JSON tests write a message with ToJson, read it
 * back with ESeriesRoutedMessageJsonReader and compare texts or values. ReadContent reads single
 * values placed under content.Imei to show how each JSON number or suffixed string is typed. The
 * CMsg test reads one line of text and checks each header field it fills in.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Abstractions.Messages.Headers;
using SyveVik.Devices.ESeries.Enumerations.Default;
using SyveVik.Devices.ESeries.Messages.Default.Extensions;
using SyveVik.Devices.ESeries.Messages.Default.Processing.CMsg;
using SyveVik.Devices.ESeries.Messages.Default.Processing.Json;
using SyveVik.Devices.ESeries.Messages.Default.Processing.Visitors;
using SyveVik.Devices.ESeries.Messages.Default.Values;

namespace ESeries.Tests
{
    public class TextTests
    {
        /// <summary>
        /// Removes each "id" property with its value and following comma so two texts can be
        /// compared apart from ids; the pattern needs exactly one space after the colon, so an id
        /// in another layout, or last with no comma, stays in.
        /// </summary>
        private static string WithoutId(string json) => Regex.Replace(json, "\"id\": \"[^\"]*\",", string.Empty);

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        public void Message_written_as_json_reads_back(int version)
        {
            var sent = Frames.Command(version, Frames.Map(MessageMapKey.Imei, MessageValueType.String, new ESeriesString("356938035643809")));
            // Flags, device id, server time and metadata are set so the comparison below covers
            // the server header as well as the body.
            sent.MessageHeader.Flags = MessageFlags.Upstream | MessageFlags.Acknowledge;
            sent.ServerHeader.DeviceId = "E5-0001";
            sent.ServerHeader.ServerTime = DateTimeOffset.FromUnixTimeMilliseconds(1_700_000_001_000);
            sent.ServerHeader.AddOrUpdateMetadata("ConnectionId", "c1");
            var json = sent.ToJson();

            Assert.True(new ESeriesRoutedMessageJsonReader(Frames.Enums, Frames.Resolver).TryRead(Encoding.UTF8.GetBytes(json), out var read));

            Assert.Same(Class.Middleware.GnssManager, read.MessageHeader.Class);
            Assert.True(read.BodyIs(out ESeriesMap map) && map.KeyIs(MessageMapKey.Imei));
            // Comparing the text written from the read message with the first text shows that
            // every written field came back, apart from the id.
            Assert.Equal(WithoutId(json), WithoutId(read.ToJson()));
            // Cut-off JSON makes TryRead return false rather than throw.
            Assert.False(new ESeriesRoutedMessageJsonReader(Frames.Enums, Frames.Resolver).TryRead(Encoding.UTF8.GetBytes("{\"deviceId\": 5"), out _));
        }

        [Fact]
        public void Json_body_is_written_as_a_named_string()
        {
            var json = Frames.Command(1, Frames.Map(MessageMapKey.Imei, MessageValueType.Json, new ESeriesJson { Json = new { a = 1 } })).ToJson();

            using var document = System.Text.Json.JsonDocument.Parse(json);
            // The body sits under content, named by its map key, and holds the inner JSON as one
            // string, so that string is parsed a second time.
            var body = document.RootElement.GetProperty("content").GetProperty("Imei").GetString();
            Assert.Equal(1, System.Text.Json.JsonDocument.Parse(body).RootElement.GetProperty("a").GetInt32());
        }

        private static ESeriesMessage ReadContent(string value)
        {
            // Wraps the value as the body of a message whose only map key is Imei, so the returned
            // message shows the type the reader chose for that value.
            var json = "{\"content\": {\"Imei\": " + value + "}}";
            Assert.True(new ESeriesRoutedMessageJsonReader(Frames.Enums, Frames.Resolver).TryRead(Encoding.UTF8.GetBytes(json), out var read));
            Assert.True(read.BodyIs(out ESeriesMap map));
            return map.Message;
        }

        [Fact]
        public void Json_numbers_read_back_with_their_value()
        {
            var culture = CultureInfo.CurrentCulture;
            try
            {
                // German culture uses a comma as the decimal separator; reading "1.5f" as 1.5
                // under it shows suffixed numbers are parsed regardless of the current culture.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                // The suffix names the type: "us" gives a UInt16 and "f" a Float32.
                Assert.Equal((ushort)5, Assert.IsType<ESeriesUInt16>(ReadContent("\"5us\"")).Value);
                Assert.Equal(1.5f, Assert.IsType<ESeriesFloat32>(ReadContent("\"1.5f\"")).Value);
            }
            finally
            {
                // Restored in finally so a failed assert does not leave the culture changed for
                // later tests on the thread.
                CultureInfo.CurrentCulture = culture;
            }

            // Plain JSON numbers: 1E-05 fits a float and reads as Float32, while 1E+300 is beyond
            // the float range of about 3.4E+38 and reads as Float64.
            Assert.Equal(1E-05f, Assert.IsType<ESeriesFloat32>(ReadContent("1E-05")).Value);
            Assert.Equal(1E+300, Assert.IsType<ESeriesFloat64>(ReadContent("1E+300")).Value);
        }

        [Fact]
        public void Condensed_json_writes_a_dynamic_array_as_an_array()
        {
            var text = new StringWriter();
            using (var writer = new Newtonsoft.Json.JsonTextWriter(text))
            {
                // The visitor writes a property name and a value, so it must run inside an open
                // object.
                writer.WriteStartObject();
                new ESeriesTypedMessageCondensedJsonVisitor(writer).Visit(new ESeriesDynamicArray(new[]
                {
                    new ESeriesTypedMessage(MessageValueType.Uint8, new ESeriesUInt8(1)),
                    new ESeriesTypedMessage(MessageValueType.Uint8, new ESeriesUInt8(2)),
                }));
                writer.WriteEndObject();
            }

            // The dynamic array is written under the name payload with its elements as bare
            // numbers, without their type tags.
            Assert.Equal("{\"payload\":[1,2]}", text.ToString());
        }

        [Fact]
        public void CMsg_text_reads_into_a_routed_message()
        {
            ESeriesRoutedMessageFactory.SetVersion(1);
            var cmsg = ESeriesCMsgDeserializer.Create(Frames.Enums, Frames.Resolver);

            // Text before the bar becomes the Message Title metadata; the colon fields fill the
            // header, asserted below as Top, 3, Hatch, Gnss, Se873Gnss and Location, then the
            // body, a Map under GnssFixLatlon holding an Array of 2 Floats.
            var message = cmsg.DeserializeCMsg("Fix|1:1:Top:3:Hatch:2:Gnss:Se873Gnss:Location:Map:GnssFixLatlon:Array:2:Float:45.5:-73.25");

            var header = message.MessageHeader;
            Assert.Equal(MessageFlags.Upstream, header.Flags);
            Assert.Same(Location.Top, header.LocationPrefix);
            Assert.Equal(3, header.LocationNumber);
            Assert.Same(Component.Hatch, header.Component);
            Assert.Same(Interface.Gnss, header.Interface);
            Assert.Same(Class.Gnss.Se873Gnss, header.Class);
            Assert.Same(MessageType.Location, header.MessageType);
            Assert.Equal("Fix", message.ServerHeader.Metadata["Message Title"]);
            Assert.True(message.BodyIs(out ESeriesMap map) && map.KeyIs(MessageMapKey.GnssFixLatlon));
            Assert.True(map.MessageIs(out ESeriesArray latLon));
            // ElementsAre hands the elements back as a typed array, here two Float32 values.
            Assert.True(latLon.ElementsAre(out ESeriesFloat32[] values));
            Assert.Equal(new[] { 45.5f, -73.25f }, Array.ConvertAll(values, v => v.Value));

            // A class the interface does not have is refused by name.
            Assert.Throws<CMsgDeserializationException>(() => cmsg.DeserializeCMsg("1:1:Top:3:Hatch:2:Gnss:NfcManager:Location:Bool:true"));
        }
    }
}
