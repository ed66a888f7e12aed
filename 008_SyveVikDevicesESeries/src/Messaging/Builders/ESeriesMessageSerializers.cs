/*
 * Wraps a configured data contract serializer so routed messages go to and from byte arrays; one
 * class writes UTF-8 XML text and the other writes JSON. Deserialize returns null when the object
 * it reads isn't a routed message.
 */
using System.Buffers;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Exceptions;

namespace SyveVik.Devices.ESeries.Messaging.Builders
{
    public class ESeriesRoutedMessageDataContractSerializer
    {
        private readonly DataContractSerializer _dcs;

        public ESeriesRoutedMessageDataContractSerializer(DataContractSerializer dcs)
        {
            _dcs = dcs;
        }

        public byte[] Serialize(IESeriesRoutedMessage message)
        {
            using var memoryStream = new MemoryStream();
            using var xw = XmlDictionaryWriter.CreateTextWriter(memoryStream, Encoding.UTF8);
            _dcs.WriteObject(xw, message);
            // The XML writer buffers, so it is flushed before the stream is copied out; both are
            // disposed only after the return value is taken.
            xw.Flush();

            return memoryStream.ToArray();
        }

        public IESeriesRoutedMessage Deserialize(byte[] data)
        {
            // Max quotas lift the reader's size and depth limits for the whole array.
            using var xr = XmlDictionaryReader.CreateTextReader(data, 0, data.Length, XmlDictionaryReaderQuotas.Max);
            var obj = _dcs.ReadObject(xr);
            return obj as IESeriesRoutedMessage ?? null;
        }
    }

    public class ESeriesRoutedMessageDataContractJsonSerializer
    {
        private readonly DataContractJsonSerializer _dcs;

        public ESeriesRoutedMessageDataContractJsonSerializer(DataContractJsonSerializer dcs)
        {
            _dcs = dcs;
        }

        public byte[] Serialize(IESeriesRoutedMessage message)
        {
            using var memoryStream = new MemoryStream();
            // JSON is written straight to the stream, with no separate writer to flush.
            _dcs.WriteObject(memoryStream, message);
            return memoryStream.ToArray();
        }

        public IESeriesRoutedMessage Deserialize(byte[] data)
        {
            using var ms = new MemoryStream(data);
            var obj = _dcs.ReadObject(ms);
            return obj as IESeriesRoutedMessage ?? null;
        }
    }
}
