/*
 * Reads framed packets from a PipeReader. ReadAsync first claims its AsyncOperation and throws
 * InvalidOperationException if TryOwnAndReset fails. It then loops over pipe reads: cancellation,
 * or end of input with no full header, completes the reader and returns null, while short buffers
 * wait for more data. Complete headers go to TryParsePacket, which checks the length field against
 * the configured overflow size. It reports a corrupt header through the instance field ex, and
 * ReadAsync inspects ex to decide whether to drop the buffered bytes or keep waiting.
 */
using System;
using System.Buffers;
using System.Buffers.Binary;
using System.Threading;
using System.IO.Pipelines;
using System.Threading.Tasks;
using SyveVik.Devices.Cryptography.Device.Encryption;
using SyveVik.Devices.ESeries.Abstractions.Exceptions;
using SyveVik.Devices.ESeries.Abstractions.Messages.Packet;
using SyveVik.Devices.Utility.Pipelines.Extensions;
using SyveVik.Devices.Utility.Pipelines.Operations;

namespace SyveVik.Devices.ESeries.Abstractions.Messages.Processing
{
    public class RoutedMessageReceiveAsyncOperation
    {
        private readonly IDeviceEncryptorFactory _encryptorFactory;
        private AsyncOperation<IESeriesRoutedMessage> _readOperation;
        private ushort _valueTaskToken;

        private readonly int _idLength;
        private readonly int _headerSize;
        private readonly int _overflow;
        private MemoryPool<byte> _pool = MemoryPool<byte>.Shared;

        public RoutedMessageReceiveAsyncOperation(
            PacketReceiveOptions options, 
            IDeviceEncryptorFactory encryptorFactory,
            CancellationToken token)
        {
            _idLength = options.HeaderIdLength;
            // 2 length bytes + id + 4 counter bytes; with an id length of 9 this is 15.
            _headerSize = options.HeaderIdLength + 6;
            _overflow = options.HeaderOverflowSize;
            _encryptorFactory = encryptorFactory;
            _readOperation = new AsyncOperation<IESeriesRoutedMessage>(true, token, true);
        }

        public async ValueTask<IESeriesRoutedMessage> ReadAsync(
            PipeReader reader,
            CancellationToken token)
        {
            if(!_readOperation.TryOwnAndReset())
            {
                throw new InvalidOperationException("Read operation is in progress for this reader");
            }

            while (true)
            {
                var result = await reader.ReadAsync(token);
                if (result.IsCanceled)
                {
                    _readOperation.TrySetCanceled();
                    reader.Complete();
                    return null;
                }

                var readableBuffer = result.Buffer;
                if (readableBuffer.IsEmpty)
                {
                    // An empty buffer is marked fully consumed. If the writer has not finished,
                    // the short-buffer check below continues the loop.
                    reader.AdvanceTo(readableBuffer.End);
                    if (result.IsCompleted)
                    {
                        reader.Complete();
                        return null;
                    }
                }

                var readableLength = (int)readableBuffer.Length;
                if (readableLength < _headerSize)
                {
                    // Nothing is consumed but everything is marked examined, so the next ReadAsync
                    // waits for new data instead of returning the same bytes straight away.
                    reader.AdvanceTo(readableBuffer.Start, readableBuffer.End);
                    if (result.IsCompleted)
                    {
                        reader.Complete();
                        return null;
                    }
                    continue;
                }

                IMemoryOwner<byte> memOwner = null;
                var isInSequence = !readableBuffer.TryGetSingleSegment(out var memBuffer, ref memOwner);

                if (!TryParsePacket(in memBuffer, out var used, ref ex))
                {
                    // A corrupt length field discards all buffered bytes. Any other parse failure
                    // keeps them and waits for more input.
                    if (ex is CorruptedPacketHeaderException)
                    {
                        reader.AdvanceTo(readableBuffer.End);
                        continue;
                    }

                    reader.AdvanceTo(readableBuffer.Start, readableBuffer.End);
                    continue;
                }

                // Only the header bytes reported in used are consumed; the rest stays in the pipe.
                reader.AdvanceTo(readableBuffer.GetPosition(used));
                
                var payload = memBuffer.Slice(_headerSize);
            }
        }

        /// <summary>
        /// Shared by reference with TryParsePacket, which is the only place it is assigned.
        /// </summary>
        System.Exception ex = null;

        private bool TryParsePacket(in ReadOnlyMemory<byte> memBuffer, out int used, ref Exception exception)
        {
            used = 0;
            var bufferSpan = memBuffer.Span;
            if (bufferSpan.Length < _headerSize)
            {
                return false;
            }

            var psize = BinaryPrimitives.ReadUInt16LittleEndian(bufferSpan);
            // For example, with an overflow size of 1024, the bytes 00 05 read as 1280 and are
            // rejected as a corrupt header.
            if (psize > _overflow)
            {
                exception = new CorruptedPacketHeaderException("Header length");
                return false;
            }

            var idBytes = new byte[_idLength];
            bufferSpan.Slice(2, _idLength).CopyTo(idBytes);
            
            var id = new ReadOnlyMemory<byte>(idBytes);
            // Reads the id and counter at the same offsets ESeriesPacketHeader uses: id from byte
            // 2, counter right after it.
            var threeByteIV = BinaryPrimitives.ReadUInt32LittleEndian(bufferSpan.Slice(2 + _idLength));
            used = _headerSize;
            return true;
        }

        /// <summary>
        /// Overridable hooks whose default versions complete immediately.
        /// </summary>
        protected virtual Task OnEncryptedReceived(ReadOnlyMemory<byte> received)
        {
            return Task.CompletedTask;
        }

        protected virtual Task OnPlaintextReceived(ReadOnlyMemory<byte> received)
        {
            return Task.CompletedTask;
        }
    }
}
