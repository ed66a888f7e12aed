/*
 * Writes an ESeries message tree into a span supplied by the caller, using the layout the
 * deserializer reads. Starting from a typed message, it writes each node's header at the current
 * offset and then recurses into any nested messages, so the bytes come out depth-first in tree
 * order. Integers are little-endian, and strings and raw data get a two-byte length prefix. Arrays
 * write their count and element type once, followed by bare elements. Used reports how many bytes
 * were produced.
 */
using System;
using System.Buffers.Binary;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Messages.Default.Values;

namespace SyveVik.Devices.ESeries.Messages.Default.Processing
{
    public ref struct ESeriesMessageSerializer
    {
        private int _remaining => _buffer.Length - _committed;

        private Span<byte> _buffer;
        /// <summary>
        /// Offset of the next free byte. Nested calls write from where the previous one stopped.
        /// </summary>
        private int _committed;
        private int _originalLength;

        public int Used => _committed;

        /// <summary>
        /// The offset is not reset here; a fresh instance starts at zero.
        /// </summary>
        public void Serialize(ESeriesTypedMessage message, Span<byte> buffer)
        {
            _buffer = buffer;
            _originalLength = _buffer.Length;
            Serialize(message);
        }

        private void Serialize(ESeriesMessage message)
        {
            switch (message ?? throw new ArgumentNullException(nameof(message)))
            {
                case ESeriesInvalidMessage invalid:
                    break;
                case ESeriesBoolean boolean:
                    ThrowIfOverflow(1);
                    // true is written as 1 and false as 0.
                    _buffer[_committed] = Convert.ToByte(boolean.Value);
                    ++_committed;
                    break;
                case ESeriesInt8 int8:
                    ThrowIfOverflow(1);
                    _buffer[_committed] = (byte)(int8.Value);
                    ++_committed;
                    break;
                case ESeriesUInt8 uint8:
                    ThrowIfOverflow(1);
                    _buffer[_committed] = uint8.Value;
                    ++_committed;
                    break;
                case ESeriesInt16 int16:
                    ThrowIfOverflow(2);
                    // Written little-endian on any host, so 0x1234 becomes 34 12.
                    BinaryPrimitives.WriteInt16LittleEndian(_buffer.Slice(_committed), int16.Value);
                    _committed += 2;
                    break;
                case ESeriesUInt16 uint16:
                    ThrowIfOverflow(2);
                    BinaryPrimitives.WriteUInt16LittleEndian(_buffer.Slice(_committed), uint16.Value);
                    _committed += 2;
                    break;
                case ESeriesInt32 int32:
                    ThrowIfOverflow(4);
                    BinaryPrimitives.WriteInt32LittleEndian(_buffer.Slice(_committed), int32.Value);
                    _committed += 4;
                    break;
                case ESeriesUInt32 uint32:
                    ThrowIfOverflow(4);
                    BinaryPrimitives.WriteUInt32LittleEndian(_buffer.Slice(_committed), uint32.Value);
                    _committed += 4;
                    break;
                case ESeriesInt64 int64:
                    ThrowIfOverflow(8);
                    BinaryPrimitives.WriteInt64LittleEndian(_buffer.Slice(_committed), int64.Value);
                    _committed += 8;
                    break;
                case ESeriesUInt64 uint64:
                    ThrowIfOverflow(8);
                    BinaryPrimitives.WriteUInt64LittleEndian(_buffer.Slice(_committed), uint64.Value);
                    _committed += 8;
                    break;
                case ESeriesFloat32 float32:
                    ThrowIfOverflow(4);
                    // The raw bytes are written in host byte order.
                    Unsafe.WriteUnaligned(ref MemoryMarshal.GetReference(_buffer.Slice(_committed)), float32.Value);
                    _committed += 4;
                    break;
                case ESeriesFloat64 float64:
                    ThrowIfOverflow(8);
                    Unsafe.WriteUnaligned(ref MemoryMarshal.GetReference(_buffer.Slice(_committed)), float64.Value);
                    _committed += 8;
                    break;
                case ESeriesString str:
                    // The prefix plus one byte per char is checked before writing; "AB" needs 4
                    // bytes: 02 00 41 42.
                    ThrowIfOverflow(str.Length + 2);
                    if (str.Length != str.Value.Length)
                        throw new ArgumentException("Message length field did not match actual length of value");
                    BinaryPrimitives.WriteUInt16LittleEndian(_buffer.Slice(_committed), str.Length);
                    _committed += 2;
                    ReadOnlySpan<char> strSpan = str.Value.AsSpan();
                    for (int i = 0; i < strSpan.Length; ++i)
                    {
                        // The cast keeps only the low 8 bits of each char, which matches the
                        // reader's ASCII decoding for chars below 128.
                        _buffer[_committed + i] = (byte)strSpan[i];
                    }
                    _committed += strSpan.Length;
                    break;
                // The stored type code is written as-is and is not compared with the value's
                // actual type.
                case ESeriesMap map:
                    ThrowIfOverflow(3);
                    BinaryPrimitives.WriteUInt16LittleEndian(_buffer.Slice(_committed), map.NumericKey);
                    _buffer[_committed + 2] = map.NumericType;
                    _committed += 3;
                    Serialize(map.Message);
                    break;
                case ESeriesDynamicArray dynArray:
                    // Count() enumerates the sequence so it can be compared with the Length that
                    // goes into the header.
                    if (dynArray.Length != dynArray.Value.Count()) throw new ArgumentException("Message length field did not match actual length of value");
                    ThrowIfOverflow(2);
                    BinaryPrimitives.WriteUInt16LittleEndian(_buffer.Slice(_committed), dynArray.Length);
                    _committed += 2;
                    // Each element is a typed message, so it writes its own type byte.
                    foreach (ESeriesTypedMessage value in dynArray.Value)
                    {
                        Serialize(value);
                    }
                    break;
                case ESeriesTimeArray timeArray:
                    if (timeArray.Length != timeArray.Value.Count()) throw new ArgumentException("Message length field did not match actual length of value");
                    // The 7-byte header is frequency, count and element type. Two UInt8 elements
                    // make 9 bytes in total.
                    ThrowIfOverflow(7);
                    Unsafe.WriteUnaligned(ref MemoryMarshal.GetReference(_buffer.Slice(_committed)), timeArray.Frequency);
                    _committed += 4;
                    BinaryPrimitives.WriteUInt16LittleEndian(_buffer.Slice(_committed), timeArray.Length);
                    _buffer[_committed + 2] = timeArray.NumericElementType;
                    _committed += 3;
                    // Elements are written bare. The reader resolves every element from
                    // NumericElementType, so the elements must be of that type to read back.
                    foreach (ESeriesMessage value in timeArray.Value)
                    {
                        Serialize(value);
                    }
                    break;
                case ESeriesArray array:
                    // Only the header is checked here; each element checks its own space as it is
                    // written.
                    ThrowIfOverflow(3);
                    if (array.Length != array.Value.Count()) throw new ArgumentException("Message length field did not match actual length of value");
                    BinaryPrimitives.WriteUInt16LittleEndian(_buffer.Slice(_committed), array.Length);
                    _buffer[_committed + 2] = array.NumericElementType;
                    _committed += 3;
                    foreach (ESeriesMessage value in array.Value)
                    {
                        Serialize(value);
                    }
                    break;
                case ESeriesRawData rawData:
                    ThrowIfOverflow(2 + rawData.Value.Length);
                    if (rawData.Length != rawData.Value.Length) throw new ArgumentException("Message length field did not match actual length of value");
                    BinaryPrimitives.WriteUInt16LittleEndian(_buffer.Slice(_committed), rawData.Length);
                    _committed += 2;
                    rawData.Value.Span.CopyTo(_buffer.Slice(_committed));
                    _committed += rawData.Value.Length;
                    break;
                case ESeriesTypedMessage typed:
                    ThrowIfOverflow(1);
                    // This type code is what the reader passes to its resolver.
                    _buffer[_committed] = typed.NumericType;
                    ++_committed;
                    Serialize(typed.Message);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void ThrowIfOverflow(int size)
        {
            // Logs a trace line before throwing. Bytes already written stay in the buffer.
            if (_remaining < size)
            {
                Trace.WriteLine("FRAMEWRITER OVERFLOWED");
                throw new ArgumentOutOfRangeException();
            }
        }
    }
}
