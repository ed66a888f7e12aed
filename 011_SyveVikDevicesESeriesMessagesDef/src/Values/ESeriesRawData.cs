/*
 * Holds a byte payload as ReadOnlyMemory with a ushort Length kept by the constructors and the
 * Value setter. The payload can come from an array, from existing memory, or from a leased
 * IMemoryOwner buffer. For a leased buffer, Dispose hands the lease back, so the payload must not
 * be used after disposal.
 */
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.Utility.JsonConverters;
using Newtonsoft.Json;
using System;
using System.Buffers;
using System.Composition;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Text;

namespace SyveVik.Devices.ESeries.Messages.Default.Values
{
    [DataContract]
    [Export(typeof(ESeriesMessage))]
    [ESeriesMessageMetadata(TypeCode = 0x11)]
    public class ESeriesRawData : ESeriesMessage<ReadOnlyMemory<byte>>, IDisposable
    {
        [DataMember]
        public ushort Length { get; set; }

        /// <summary>
        /// Holds FakeDisposable.Default unless the leased-buffer constructor stores the buffer
        /// owner, which Dispose then releases.
        /// </summary>
        readonly private IDisposable _leaseOwner = FakeDisposable.Default;

        [DataMember, JsonConverter(typeof(ReadOnlyMemoryJsonConverter))]
        public override ReadOnlyMemory<byte> Value
        {
            get => _value;
            set
            {
                Length = (ushort)value.Length;
                _value = value;
            }
        }

        public ESeriesRawData() : this(ReadOnlyMemory<byte>.Empty) { }

        public ESeriesRawData(IMemoryOwner<byte> leasedBuffer, int length)
            : this(leasedBuffer.Memory.Slice(0, length))
        {
            _leaseOwner = leasedBuffer;
        }

        public ESeriesRawData(ReadOnlyMemory<byte> memory) : base(memory)
        {
            Length = (ushort)memory.Length;
        }

        public ESeriesRawData(byte[] value) : base(value)
        {
            Length = (ushort)value.Length;
        }

        public void Dispose()
        {
            _leaseOwner?.Dispose();
        }

        /// <summary>
        /// Copies into a new array, so the clone holds no lease and stays valid after the original
        /// is disposed.
        /// </summary>
        public override object Clone() => new ESeriesRawData(Value.ToArray());

        public override string ToString()
        {
            // Array-backed memory is formatted by BitConverter, for example "0A-FF". Other memory
            // is formatted byte by byte in the same style, and the final dash is dropped.
            if (MemoryMarshal.TryGetArray(Value, out var segment))
            {
                return BitConverter.ToString(segment.Array, segment.Offset, segment.Count);
            }
            else
            {
                var builder = new StringBuilder();

                foreach (var value in Value.Span)
                {
                    builder.Append($"{value:X2}-");
                }

                if (builder.Length > 0)
                {
                    builder.Remove(builder.Length - 1, 1);
                }

                return builder.ToString();
            }
        }
    }
}
