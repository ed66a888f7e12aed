/*
 * Connects a Stream to a pipe pair so callers can use pipe readers and writers instead of the
 * stream. RunAsync starts two loops at once: the receive loop reads the stream into the
 * application pipe's writer, and the send loop writes whatever the application pipe's reader
 * yields to the stream. Each loop moves its Status side from Idle to Running, then to Completed,
 * Cancelled or Faulted. Completion finishes once both loops end, Abort cancels both through a
 * shared token source, and Dispose waits for RunAsync to finish before disposing the stream.
 */
using System;
using System.Buffers;
using System.IO;
using System.IO.Pipelines;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using SyveVik.Devices.Abstractions.Connections;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace SyveVik.Devices.Utility.Pipelines.Processing
{
    public class DuplexPipeStream : TransportConnection, IDuplexPipeTransport, IDuplexPipe, IDisposable
    {
        /// <summary>
        /// Used only by the two loops; _transport is the side handed to consumers through
        /// IDuplexPipe, Application and Transport.
        /// </summary>
        private readonly IDuplexPipe _application;
        private readonly IDuplexPipe _transport;
        
        private readonly Stream _stream;

        private ILogger _logger;

        private bool _isDisposed = false;

        private bool _started = false;

        /// <summary>
        /// Set only at the end of RunAsync, once both loops have ended.
        /// </summary>
        private readonly ManualResetEventSlim _disposeWait = new ManualResetEventSlim(false);
        
        private readonly CancellationTokenSource _cts = new CancellationTokenSource();
        
        /// <summary>
        /// A mutable struct field, so assignments in RunAsync change it in place; Status hands out
        /// copies.
        /// </summary>
        private DuplexPipeStatus _status = new DuplexPipeStatus
        {
            ReceiveStatus = PipeTaskStatus.Idle, SendStatus = PipeTaskStatus.Idle
        };
        
        /// <summary>
        /// Only ever given a result, so Completion finishes successfully even when a loop faults;
        /// the failure shows only in Status. A second RunAsync would throw at SetResult.
        /// </summary>
        private TaskCompletionSource<object> _tcs = new TaskCompletionSource<object>();

        public DuplexPipeStream(Stream stream, string name = "", ILogger logger = null)
        {
            _logger = logger ?? NullLogger.Instance;
            
            // With an empty or blank name and a MemoryStream, the id becomes
            // "MemoryStreamDuplexPipe".
            TransportId = string.IsNullOrWhiteSpace(name) ? $"{stream.GetType().Name}DuplexPipe" : name;

            _stream = stream ?? throw new ArgumentNullException(nameof(stream));

            var pair = DuplexPipe.CreateConnectionPair(PipeOptions.Default, PipeOptions.Default);

            _application = pair.Application;
            _transport = pair.Transport;
            
            Application = _application;

            Transport = _transport;
            
            // Registers this object in the connection's features so it can be found as
            // IDuplexPipeTransport.
            Features.Set((IDuplexPipeTransport)this);
        }

        PipeReader IDuplexPipe.Input => _transport.Input;

        PipeWriter IDuplexPipe.Output => _transport.Output;

        public override string ConnectionId { get => TransportId; set => TransportId = value; }

        public string TransportId { get; set; }

        public DuplexPipeStatus Status => _status;

        public Task Completion => _tcs.Task;

        public async Task RunAsync(CancellationToken taskToken)
        {
            _started = true;

            // Abort cancels both loops through the linked token.
            using var linked = CancellationTokenSource.CreateLinkedTokenSource(taskToken, _cts.Token);

            // Both loop tasks are started before either is awaited, so receiving and sending run
            // concurrently.
            var rx = ReceiveAsync(linked.Token);

            _status.ReceiveStatus = PipeTaskStatus.Running;

            var tx = SendAsync(linked.Token);

            _status.SendStatus = PipeTaskStatus.Running;

            try
            {
                await rx;
            }
            catch (Exception e)
            {
                // Cancellation maps to Cancelled and any other exception to Faulted.
                _status.ReceiveStatus = e is OperationCanceledException ? PipeTaskStatus.Cancelled : PipeTaskStatus.Faulted;
            }
            finally
            {
                // Still Running means the loop ended without an exception, so it is marked
                // Completed; the catch has already set any other outcome.
                if (_status.ReceiveStatus == PipeTaskStatus.Running)
                    _status.ReceiveStatus = PipeTaskStatus.Completed;
            }

            try
            {
                await tx;
            }
            catch (Exception e)
            {
                _status.SendStatus = e is OperationCanceledException ? PipeTaskStatus.Cancelled : PipeTaskStatus.Faulted;
            }
            finally
            {
                if (_status.SendStatus == PipeTaskStatus.Running)
                    _status.SendStatus = PipeTaskStatus.Completed;
            }

            // Released before Completion finishes, so a Dispose blocked on this wait returns no
            // later than awaiters of Completion.
            _disposeWait.Set();
            
            _tcs.SetResult(true);
        }

        private async Task ReceiveAsync(CancellationToken token)
        {
            Exception ex = null;

            var writer = _application.Output;

            try
            {
                while (true)
                {
                    // Reads go straight into the pipe's own buffer through its backing array
                    // segment, and the whole free segment is offered to ReadAsync.
                    var buffer = writer.GetMemory();

                    MemoryMarshal.TryGetArray<byte>(buffer, out var segment);

                    int rx = await _stream.ReadAsync(segment.Array, segment.Offset, segment.Count, token);
                    
                    _logger.LogInformation("RX : " + BitConverter.ToString(segment.Array, segment.Offset, rx));
                    
                    // A zero-byte read means the stream has ended; throwing completes the writer
                    // with that error and leaves ReceiveStatus Faulted.
                    if (rx == 0)
                    {
                        throw new Exception("0 bytes received");
                    }
                    
                    writer.Advance(rx);

                    var result = await writer.FlushAsync(token);

                    // A completed flush means the reading side has finished, so the loop ends and
                    // the writer completes with no error.
                    if (result.IsCanceled || result.IsCompleted)
                    {
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e.Message);
                
                ex = e;

                throw;
            }
            finally
            {
                // Passes the loop's exception, or null, on to whoever reads the application pipe.
                writer.Complete(ex);
            }
        }

        private async Task SendAsync(CancellationToken token)
        {
            Exception ex = null;

            var reader = _application.Input;

            try
            {
                while (true)
                {
                    var result = await reader.ReadAsync(token);

                    System.Diagnostics.Trace.WriteLine($"Send reader read {result.Buffer.Length}");

                    // A cancelled read ends the loop quietly, so SendStatus becomes Completed
                    // rather than Cancelled.
                    if (result.IsCanceled)
                    {
                        break;
                    }

                    var buffer = result.Buffer;

                    // An empty buffer is marked consumed; the loop ends only if the writing side
                    // has completed.
                    if (buffer.IsEmpty)
                    {
                        reader.AdvanceTo(buffer.End);

                        if (result.IsCompleted)
                            break;

                        continue;
                    }

                    // One segment is written directly from its array; several segments are first
                    // copied into one array by ToArray.
                    if (buffer.IsSingleSegment)
                    {
                        var mem = buffer.First;

                        MemoryMarshal.TryGetArray(mem, out var segment);

                        _logger.LogInformation("[TX]" + BitConverter.ToString(segment.Array, segment.Offset, segment.Count));

                        await _stream.WriteAsync(segment.Array, segment.Offset, segment.Count, token);
                    }
                    else
                    {
                        var ba = buffer.ToArray();
                        await _stream.WriteAsync(ba, 0, ba.Length);
                    }

                    await _stream.FlushAsync();

                    // Marks everything sent as consumed. A completed result that still carried
                    // data is written first; the next read then returns empty and completed,
                    // ending the loop above.
                    reader.AdvanceTo(buffer.End);
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e.Message);
                
                ex = e;

                throw;
            }
            finally
            {
                reader.Complete(ex);
            }
        }

        /// <summary>
        /// After Dispose this does nothing; otherwise cancellation reaches both loops through the
        /// linked token.
        /// </summary>
        public override void Abort()
        {
            if (_isDisposed) return;
            
            _cts.Cancel();
        }

        public void Dispose()
        {
            if (_isDisposed) return;

            // Blocks until RunAsync has finished both loops, then disposes the stream; a stream
            // that never ran has no loops to wait for.
            if (_started)
                _disposeWait.Wait();

            // Set only after the wait, so an Abort made while Dispose is waiting still cancels the
            // loops.
            _isDisposed = true;
            
            _stream.Dispose();
        }
    }
}
