/*
 * Rebuilds an ESeries message tree from a byte span by moving a single offset from front to back.
 * The public entry point starts with a typed message: it reads a one-byte type code, asks the
 * resolver for an empty message of that type and recurses into it. Maps and all array kinds
 * recurse the same way, so the shape of the result comes from the resolver's answers. Integers are
 * little-endian, and strings and raw data carry a two-byte length prefix. Each fixed-size read
 * first checks that enough bytes remain, and Used reports how many bytes the message took.
 */
using System;
using System.Buffers;
using System.Buffers.Binary;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using SyveVik.Devices.ESeries.Abstractions.Exceptions;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Abstractions.Resolver;
using SyveVik.Devices.ESeries.Messages.Default.Values;

namespace SyveVik.Devices.ESeries.Messages.Default.Processing
{
    /// <summary>
    /// As a ref struct it can hold the span as a field, and it cannot be boxed or kept on the heap.
    /// </summary>
    public ref struct ESeriesMessageDeserializer
    {
        private int _remaining => _buffer.Length - _commited;

        private ReadOnlySpan<byte> _buffer;
        /// <summary>
        /// Offset of the next unread byte. Each case advances it by exactly what it read, so nested
        /// calls carry on from where the inner one stopped.
        /// </summary>
        private int _commited;

        /// <summary>
        /// Hands back the empty message instance for a numeric type code, and that instance decides
        /// how the following bytes are read.
        /// </summary>
        private IESeriesMessageResolver _resolver;

        /// <summary>
        /// Bytes consumed so far. For example, a typed message holding a UInt16 gives 3: one type
        /// byte plus two value bytes.
        /// </summary>
        public int Used => _commited;

        /// <summary>
        /// Only the buffer and resolver are set here. The offset keeps its current value, which is
        /// zero on a fresh instance.
        /// </summary>
        public ESeriesTypedMessage Deserialize(IESeriesMessageResolver resolver, ReadOnlySpan<byte> buffer)
        {
            _buffer = buffer;
            _resolver = resolver;
            ESeriesTypedMessage message = new ESeriesTypedMessage();
            Deserialize(message);
            return message;
        }

        private void Deserialize(ESeriesMessage message)
        {
            // Maps, typed messages and arrays recurse once per nesting level, so very deep input
            // throws InsufficientExecutionStackException here.
            RuntimeHelpers.EnsureSufficientExecutionStack();
            switch (message ?? throw new ArgumentNullException(nameof(message)))
            {
                // An invalid message takes no bytes and leaves the offset unchanged.
                case ESeriesInvalidMessage invalid:
                    break;
                case ESeriesBoolean boolean:
                    ThrowIfOverflow(1);
                    // Any nonzero byte becomes true.
                    boolean.Value = Convert.ToBoolean(_buffer[_commited]);
                    ++_commited;
                    break;
                case ESeriesInt8 int8:
                    ThrowIfOverflow(1);
                    int8.Value = (sbyte)_buffer[_commited];
                    ++_commited;
                    break;
                case ESeriesUInt8 uint8:
                    ThrowIfOverflow(1);
                    uint8.Value = _buffer[_commited];
                    ++_commited;
                    break;
                case ESeriesInt16 int16:
                    ThrowIfOverflow(2);
                    // Read little-endian on any host, so 34 12 gives 0x1234.
                    int16.Value = BinaryPrimitives.ReadInt16LittleEndian(_buffer.Slice(_commited));
                    _commited += 2;
                    break;
                case ESeriesUInt16 uint16:
                    ThrowIfOverflow(2);
                    uint16.Value = BinaryPrimitives.ReadUInt16LittleEndian(_buffer.Slice(_commited));
                    _commited += 2;
                    break;
                case ESeriesInt32 int32:
                    ThrowIfOverflow(4);
                    int32.Value = BinaryPrimitives.ReadInt32LittleEndian(_buffer.Slice(_commited));
                    _commited += 4;
                    break;
                case ESeriesUInt32 uint32:
                    ThrowIfOverflow(4);
                    uint32.Value = BinaryPrimitives.ReadUInt32LittleEndian(_buffer.Slice(_commited));
                    _commited += 4;
                    break;
                case ESeriesInt64 int64:
                    ThrowIfOverflow(8);
                    int64.Value = BinaryPrimitives.ReadInt64LittleEndian(_buffer.Slice(_commited));
                    _commited += 8;
                    break;
                case ESeriesUInt64 uint64:
                    ThrowIfOverflow(8);
                    uint64.Value = BinaryPrimitives.ReadUInt64LittleEndian(_buffer.Slice(_commited));
                    _commited += 8;
                    break;
                case ESeriesFloat32 float32:
                    ThrowIfOverflow(4);
                    // The raw bytes are reinterpreted in host byte order, at any alignment.
                    float32.Value = Unsafe.ReadUnaligned<float>(ref MemoryMarshal.GetReference(_buffer.Slice(_commited)));
                    _commited += 4;
                    break;
                case ESeriesFloat64 float64:
                    ThrowIfOverflow(8);
                    float64.Value = Unsafe.ReadUnaligned<double>(ref MemoryMarshal.GetReference(_buffer.Slice(_commited)));
                    _commited += 8;
                    break;
                case ESeriesString str:
                    // The instance from the resolver must already have a Length that matches its
                    // Value, or it is rejected before any byte is read.
                    if (str.Length != str.Value.Length)
                        throw new ArgumentException("Message length field did not match actual length of value");
                    ThrowIfOverflow(2);
                    // The value is a two-byte length followed by that many bytes, so "AB" is 02 00
                    // 41 42.
                    ushort length = BinaryPrimitives.ReadUInt16LittleEndian(_buffer.Slice(_commited));
                    _commited += 2;
                    ThrowIfOverflow(length);
                    ReadOnlySpan<byte> roBuffer = _buffer.Slice(_commited, (int)length);
                    // ASCII decoding yields one char per byte, so the decoded length equals the
                    // prefix.
                    AllocateString(in roBuffer, length, out string val);
                    str.Value = val ?? string.Empty;
                    if (str.Length != length || str.Length != val.Length) throw new ArgumentException("Length");
                    _commited += length;
                    break;
                // The two-byte key and one-byte type code are followed directly by the value, with
                // no further type byte.
                case ESeriesMap map:
                    ThrowIfOverflow(3);
                    map.NumericKey = BinaryPrimitives.ReadUInt16LittleEndian(_buffer.Slice(_commited));
                    map.NumericType = _buffer[_commited + 2];
                    _commited += 3;
                    map.Message = _resolver.Resolve(map.NumericType);
                    Deserialize(map.Message);
                    break;
                case ESeriesDynamicArray dynArray:
                    ThrowIfOverflow(2);
                    ushort count = BinaryPrimitives.ReadUInt16LittleEndian(_buffer.Slice(_commited));
                    _commited += 2;
                    // Every element carries its own type byte, so at least count bytes must
                    // remain. Checking this before allocating rejects an oversized count early.
                    ThrowIfOverflow(count);
                    ESeriesTypedMessage[] values = new ESeriesTypedMessage[count];
                    for (int i = 0; i < values.Length; ++i)
                    {
                        values[i] = new ESeriesTypedMessage();
                        Deserialize(values[i]);
                    }
                    dynArray.Value = values;
                    if (dynArray.Length != count) throw new ArgumentException("Array length was not set");
                    break;
                // The 7-byte header holds a four-byte frequency, a two-byte count and a one-byte
                // element type.
                case ESeriesTimeArray timeArray:
                    ThrowIfOverflow(7);
                    timeArray.Frequency = Unsafe.ReadUnaligned<float>(ref MemoryMarshal.GetReference(_buffer.Slice(_commited)));
                    _commited += 4;
                    ushort count02 = BinaryPrimitives.ReadUInt16LittleEndian(_buffer.Slice(_commited));
                    timeArray.NumericElementType = _buffer[_commited + 2];
                    _commited += 3;
                    // The elements have no type bytes of their own. Each one is a fresh instance
                    // resolved from the shared element code.
                    ESeriesMessage[] values02 = new ESeriesMessage[count02];
                    for (int i = 0; i < values02.Length; ++i)
                    {
                        values02[i] = _resolver.Resolve(timeArray.NumericElementType);
                        // Every type except the invalid one takes at least one byte, so count
                        // bytes must remain. This check runs once, before the first element is
                        // read. If the element type resolves to invalid, nothing is read at all.
                        if (i == 0 && !(values02[0] is ESeriesInvalidMessage)) ThrowIfOverflow(count02);
                        Deserialize(values02[i]);
                    }
                    timeArray.Value = values02;
                    if (timeArray.Length != count02) throw new ArgumentException("Array length was not set");
                    break;
                // Same layout as the time array, minus the frequency.
                case ESeriesArray array:
                    ThrowIfOverflow(3);
                    ushort count03 = BinaryPrimitives.ReadUInt16LittleEndian(_buffer.Slice(_commited));
                    array.NumericElementType = _buffer[_commited + 2];
                    _commited += 3;
                    ESeriesMessage[] values03 = new ESeriesMessage[count03];
                    for (int i = 0; i < values03.Length; ++i)
                    {
                        values03[i] = _resolver.Resolve(array.NumericElementType);
                        if (i == 0 && !(values03[0] is ESeriesInvalidMessage)) ThrowIfOverflow(count03);
                        Deserialize(values03[i]);
                    }
                    array.Value = values03;
                    if (array.Length != count03) throw new ArgumentException("Array length was not set");
                    break;
                // A two-byte length followed by that many bytes, copied into a new array.
                case ESeriesRawData rawData:
                    ThrowIfOverflow(2);
                    ushort count04 = BinaryPrimitives.ReadUInt16LittleEndian(_buffer.Slice(_commited));
                    _commited += 2;
                    ThrowIfOverflow(count04);
                    byte[] values04 = new byte[count04];
                    _buffer.Slice(_commited, count04).CopyTo(values04);
                    rawData.Value = values04;
                    if (rawData.Length != count04) throw new ArgumentException("Array length was not set");
                    _commited += rawData.Value.Length;
                    break;
                // One type byte, then the resolved message's payload. The public entry point
                // starts in this case.
                case ESeriesTypedMessage typed:
                    ThrowIfOverflow(1);
                    typed.NumericType = _buffer[_commited];
                    ++_commited;
                    typed.Message = _resolver.Resolve(typed.NumericType);
                    Deserialize(typed.Message);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        /// <summary>
        /// Under 512 bytes the copy is made on the stack; larger strings use a pooled buffer that
        /// is returned when the using block ends.
        /// </summary>
        private void AllocateString(in ReadOnlySpan<byte> roBuffer, int length, out string value)
        {
            if (length == 0)
            {
                value = string.Empty;
            }
            else if (length < 512)
            {
                Span<byte> buffer = stackalloc byte[length];
                roBuffer.CopyTo(buffer);
                UnsafeEncodingGetString(in buffer, length, out value);
            }
            else
            {
                // The rented block may be longer than length, but only the first length bytes are
                // decoded.
                using (IMemoryOwner<byte> buffer = MemoryPool<byte>.Shared.Rent(length))
                {
                    Span<byte> bufferMem = buffer.Memory.Span;
                    roBuffer.CopyTo(bufferMem);
                    UnsafeEncodingGetString(in bufferMem, length, out value);
                }
            }
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void ThrowIfOverflow(int size)
        {
            // Throws one shared exception instance before the item's bytes are read.
            if (_remaining < size)
            {
                throw FrameBufferSizeOutOfRangeException.Instance;
            }
        }

        /// <summary>
        /// Pins the span so its first byte has a fixed address, then decodes len bytes from that
        /// address as ASCII.
        /// </summary>
        internal unsafe static void UnsafeEncodingGetString(in Span<byte> buffer, int len, out string val)
        {
            fixed (byte* p = &MemoryMarshal.GetReference(buffer))
            {
                val = Encoding.ASCII.GetString(p, len);
            }
        }
    }
}
