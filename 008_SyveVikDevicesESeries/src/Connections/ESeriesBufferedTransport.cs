/*
 * Adapts the E-series frame reader and writer to a buffered transport of routed messages, and also
 * acts as the connection's middleware call trace. Reading goes through ReadFrame, which skips over
 * stored segments of segmented messages, and writing hands each message to the frame writer.
 * InstallContext needs a context whose features carry a known device id; it copies that id into
 * DeviceId and registers this object as the IMiddlewareCallTrace feature. Push, Pop and
 * LogMiddlewareTrace share one lock-guarded trace string and a stack of its earlier values.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using SyveVik.Devices.Abstractions.Connections;
using SyveVik.Devices.ESeries.Abstractions.Exceptions;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Abstractions.Messages.Enumerations;
using SyveVik.Devices.ESeries.Abstractions.Messages.Packet.Features;
using SyveVik.Devices.ESeries.Abstractions.Processing;
using SyveVik.Devices.ESeries.Abstractions.Resolver;
using SyveVik.Devices.Utility.Crypt;
using SyveVik.Devices.Utility.Pipelines;
using SyveVik.Devices.Utility.Pipelines.DataFlow;
using SyveVik.Devices.Utility.Pipelines.Exceptions;
using Microsoft.Extensions.Logging;
using SyveVik.Devices.ESeries.Abstractions.Messages.Status;

namespace SyveVik.Devices.ESeries.Connections
{
    public abstract class ESeriesBufferedTransport : BufferedTransport<IESeriesRoutedMessage>, IMiddlewareCallTrace
    {
        protected readonly ESeriesRoutedMessageFrameWriterBase _frameWriter;
        protected readonly ESeriesRoutedMessageFrameReaderBase _frameReader;

        protected const string _connectionIdMetadataKey = "ConnectionId";

        public virtual string DeviceId { get; set; }

        public IESeriesMessageResolver Resolver => _frameReader.Resolver;

        public ESeriesBufferedTransport(
            ESeriesRoutedMessageFrameWriterBase frameWriter,
            ESeriesRoutedMessageFrameReaderBase frameReader,
            PipeExceptionHandlers pipeExceptionHandlers = null)
            : base(pipeExceptionHandlers)
        {
            _frameWriter = frameWriter;
            _frameReader = frameReader;

            // Frame-size errors mean more bytes are needed: the bytes are kept, nothing is logged or
            // rethrown.
            _pipeExceptionHandlers.Add<FrameBufferSizeOutOfRangeException>(resetToStart: true, log: false, throwException: false);
        }

        /// <summary>
        /// Reads routed messages with the frame reader. A stored segment of a segmented message is
        /// consumed without an element, and reading goes on after it.
        /// </summary>
        protected override bool ReadFrame(ReadOnlySequence<byte> readableBuffer, out SequencePosition consumed,
            out SequencePosition examined, ref IESeriesRoutedMessage element, out Exception ex)
        {
            // Each call reads from the remaining slice, so consumed and examined come from the
            // last call. A slice shares the segments of the sequence, so these are positions the
            // caller can advance by.
            while (_frameReader.ReadFrame(readableBuffer, out consumed, out examined, ref element, out ex)
                   && ex is PartialMessageConsumedException)
            {
                readableBuffer = readableBuffer.Slice(consumed);
                // When the stored segment ended exactly at the buffer's end there is no element
                // yet, so this reports no frame and no error and the caller waits for more bytes.
                if (readableBuffer.IsEmpty)
                {
                    ex = null;
                    return false;
                }
            }

            // The loop ends on a false result, or on a true result with any other exception; an
            // element is reported only when no exception is set.
            return ex == null && element != null;
        }

        /// <summary>
        /// Writes routed messages with the frame writer.
        /// </summary>
        protected override int WriteFrame(IESeriesRoutedMessage element, IBufferWriter<byte> writer)
        {
            return _frameWriter.WriteFrame(element, writer);
        }

        /// <summary>
        /// Lets an override of InstallContext install the base context without the device id check
        /// below.
        /// </summary>
        protected void InstallContextBase(ConnectionContext context)
        {
            base.InstallContext(context);
        }

        public override void InstallContext(ConnectionContext context)
        {
            // The base context is installed before the device id check runs.
            InstallContextBase(context);

            var devIdFeature = context.Features.Get<IDeviceIdFeature>();
            if (devIdFeature is null || !devIdFeature.HasId)
                throw new InvalidOperationException("Cannot install context without known device id");

            DeviceId = devIdFeature.DeviceId;

            context.Features.Set<IMiddlewareCallTrace>(this);
        }

        private readonly Stack<string> _middlewareStack = new Stack<string>();
        private readonly object _lock = new object();
        /// <summary>
        /// Holds one "-&gt;name" per open Push, outermost first, and is empty when no Push is open.
        /// </summary>
        private string _currentTrace = string.Empty;

        public void Push(string name)
        {
            lock (_lock)
            {
                _middlewareStack.Push(_currentTrace);
                // Example: from an empty trace, Push("A") then Push("B") gives "->A->B", and the
                // stack holds "" and "->A" for Pop to restore.
                _currentTrace += $"->{name}";
            }
        }

        public void LogMiddlewareTrace(LogLevel level)
        {
            lock (_lock)
            {
                _logger.Log(level, _currentTrace);
            }
        }

        public void Pop()
        {
            lock (_lock)
            {
                // Each Pop must match an earlier Push; on an empty stack Stack.Pop throws
                // InvalidOperationException.
                _currentTrace = _middlewareStack.Pop();
            }
        }
    }
}
