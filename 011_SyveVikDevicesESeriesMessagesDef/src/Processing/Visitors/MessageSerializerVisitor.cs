/*
 * Writes an ESeries message tree to a stream in binary, using BinaryWriter's little-endian
 * encoding. Serialize stores the stream and a writer in fields and starts the walk. From there
 * each Visit overload writes its own header fields and sends any children back through
 * Visit(ESeriesMessage), which picks the overload by runtime type. Time arrays, maps, XML and JSON
 * write their extra fields and then cast to reuse a more general overload. The fields are per-call
 * state that every overload shares.
 */
using System;
using System.Buffers;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Messages.Default.Values;

namespace SyveVik.Devices.ESeries.Messages.Default.Processing.Visitors
{
    public class MessageSerializerVisitor : IESeriesMessageVisitor
    {
        private Stream _stream;
        private BinaryWriter _writer;

        public MessageSerializerVisitor()
        { }

        public void Serialize(ESeriesTypedMessage message, Stream s)
        {
            _stream = s;

            using BinaryWriter writer = _writer = new BinaryWriter(_stream, Encoding.UTF8, true);
            Visit(message);
        }
        
        /// <summary>
        /// Binds at run time to the overload for the message's own type.
        /// </summary>
        public void Visit(ESeriesMessage message, object context = null)
        {
            // The dynamic cast moves overload resolution to run time, so a child typed only as
            // ESeriesMessage reaches the overload for its actual type, such as
            // Visit(ESeriesInt32).
            Visit((dynamic)message);
        }

        void Visit(ESeriesTypedMessage message)
        {
            // The numeric type tag goes ahead of the payload, and the wrapped message is then
            // dispatched by its runtime type.
            _writer.Write(message.NumericType);
            Visit(message.Message);
        }

        /// <summary>
        /// Invalid messages add no bytes to the output.
        /// </summary>
        void Visit(ESeriesInvalidMessage message)
        { }

        public void Visit(ESeriesBoolean message)
        {
            _writer.Write(message.Value);
        }

        public void Visit(ESeriesUInt8 message)
        {
            _writer.Write(message.Value);
        }

        public void Visit(ESeriesInt8 message)
        {
            _writer.Write(message.Value);
        }

        public void Visit(ESeriesUInt16 message)
        {
            _writer.Write(message.Value);
        }

        public void Visit(ESeriesInt16 message)
        {
            _writer.Write(message.Value);
        }

        public void Visit(ESeriesUInt32 message)
        {
            _writer.Write(message.Value);
        }

        public void Visit(ESeriesInt32 message)
        {
            _writer.Write(message.Value);
        }

        public void Visit(ESeriesUInt64 message)
        {
            _writer.Write(message.Value);
        }

        public void Visit(ESeriesInt64 message)
        {
            _writer.Write(message.Value);
        }

        public void Visit(ESeriesFloat32 message)
        {
            _writer.Write(message.Value);
        }

        public void Visit(ESeriesFloat64 message)
        {
            _writer.Write(message.Value);
        }

        public void Visit(ESeriesString message)
        {
            // The Length value is written with the width of its declared type. Write(byte[]) then
            // emits the ASCII bytes raw, without BinaryWriter's own string length prefix, and
            // characters outside ASCII become '?'.
            _writer.Write(message.Length);
            _writer.Write(Encoding.ASCII.GetBytes(message.Value));
        }

        public void Visit(ESeriesRawData message)
        {
            _writer.Write(message.Length);

            // Takes the array segment behind Value so that only the Offset..Offset+Count slice
            // goes to the writer.
            MemoryMarshal.TryGetArray(message.Value, out ArraySegment<byte> seg);
            _writer.Write(seg.Array, seg.Offset, seg.Count);
        }

        public void Visit(ESeriesDynamicArray message)
        {
            _writer.Write(message.Length);

            // Each item goes back through the dynamic dispatcher, so items of different kinds each
            // get their own overload.
            foreach (var item in message.Value)
                Visit(item);
        }
        
        public void Visit(ESeriesArray message)
        {
            _writer.Write(message.Length);
            // The element type is written once for the whole array, and the elements follow as
            // bare payloads. For example, three UInt8 elements give the length, the type code,
            // then three single bytes.
            _writer.Write(message.NumericElementType);

            foreach (var item in message.Value)
                Visit(item);
        }

        public void Visit(ESeriesTimeArray message)
        {
            // Frequency comes first. The cast then binds this call at compile time to
            // Visit(ESeriesArray), which adds the length, element type and elements; without the
            // cast the call would bind to this same overload.
            _writer.Write(message.Frequency);
            Visit((ESeriesArray) message);
        }

        public void Visit(ESeriesMap message)
        {
            // The key goes ahead of the typed-message layout. The cast makes the call bind to
            // Visit(ESeriesTypedMessage), which writes the type tag and the inner message.
            _writer.Write(message.NumericKey);
            Visit((ESeriesTypedMessage) message);
        }

        public void Visit(ESeriesXml message)
        {
            // XML and JSON use the raw-data layout: a length prefix followed by the bytes.
            Visit((ESeriesRawData) message);
        }

        public void Visit(ESeriesJson message)
        {
            Visit((ESeriesRawData) message);
        }

        /// <summary>
        /// Picks the BinaryWriter overload by comparing T against each listed type. The cast
        /// through object lets the unboxing to that type compile, a type not listed writes nothing,
        /// and strings go out as raw ASCII bytes with no length prefix.
        /// </summary>
        void Write<T>(T value)
        {
            var t = typeof (T);

            if (t == typeof (byte))
                _writer.Write((byte) (object) value);
            else if (t == typeof (sbyte))
                _writer.Write((sbyte) (object) value);
            else if (t == typeof (ushort))
                _writer.Write((ushort) (object) value);
            else if (t == typeof (short))
                _writer.Write((short) (object) value);
            else if (t == typeof (uint))
                _writer.Write((uint) (object) value);
            else if (t == typeof (int))
                _writer.Write((int) (object) value);
            else if (t == typeof (ulong))
                _writer.Write((ulong) (object) value);
            else if (t == typeof (long))
                _writer.Write((long) (object) value);
            else if (t == typeof (float))
                _writer.Write((float) (object) value);
            else if (t == typeof (double))
                _writer.Write((double) (object) value);
            else if (t == typeof (bool))
                _writer.Write((bool) (object) value);
            else if (t == typeof (string))
            {
                var b = Encoding.ASCII.GetBytes((string) (object) value);
                _writer.Write(b);
            }
        }
    }
}
