/*
 * Maps exception types to flag sets that decide, after a failure while reading a pipe buffer,
 * whether to log, where the reader should advance, and whether to rethrow. Lookups use the exact
 * runtime type, so a subclass of a registered type is not matched and takes the unregistered path,
 * which consumes the whole buffer and rethrows. Apply only reports the chosen positions through
 * out parameters, while Handle calls AdvanceTo on the reader itself; both read the flags the same
 * way.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.IO.Pipelines;
using SyveVik.Devices.Utility.Pipelines.Framing;
using Microsoft.Extensions.Logging;

namespace SyveVik.Devices.Utility.Pipelines.Exceptions
{
    public class PipeExceptionHandlers
    {
        /// <summary>
        /// Keyed by exact exception Type; matching compares exc.GetType() with the key and ignores
        /// inheritance.
        /// </summary>
        private readonly Dictionary<Type, PipeExceptionAction> _handlers;

        public PipeExceptionHandlers()
        {
            _handlers = new Dictionary<Type, PipeExceptionAction>();
        }

        /// <summary>
        /// Uses Dictionary.Add, so passing the same exception type twice throws ArgumentException.
        /// </summary>
        public PipeExceptionHandlers(
            params (Type exceptionType, PipeExceptionAction action)[] handlers)
        {
            _handlers = new Dictionary<Type, PipeExceptionAction>();
            foreach (var h in handlers)
            {
                _handlers.Add(h.exceptionType, h.action);
            }
        }

        /// <summary>
        /// resetToStart picks AdvanceToBufferStart, otherwise AdvanceToBufferEnd; throwException
        /// removes Log and adds AdvanceToBufferEnd and Throw. Example: Add&lt;X&gt;(true, true,
        /// true) gives 2|4|8 = 14, and because Apply and Handle test the start flag first, that
        /// handler still rewinds to the start before throwing. Registering a type again replaces
        /// its earlier flags; returns this for chaining.
        /// </summary>
        public PipeExceptionHandlers Add<T>(bool resetToStart, bool log, bool throwException) where T : Exception
        {
            var eType = typeof(T);
            var action = PipeExceptionAction.None;
            if(log)
            {
                action |= PipeExceptionAction.Log;
            }

            if (resetToStart)
            {
                action |= PipeExceptionAction.AdvanceToBufferStart;
            }
            else
            {
                action |= PipeExceptionAction.AdvanceToBufferEnd;
            }

            if (throwException)
            {
                action &= ~PipeExceptionAction.Log;
                action |= PipeExceptionAction.AdvanceToBufferEnd | PipeExceptionAction.Throw;
            }

            if (_handlers.ContainsKey(eType))
            {
                _handlers[eType] = action;
            }
            else
            {
                _handlers.Add(eType, action);
            }

            return this;
        }
        
        /// <summary>
        /// AdvanceToBufferStart consumes nothing but examines everything, so a PipeReader advanced
        /// to these positions waits for new bytes before returning the same data again; any other
        /// registered setting consumes the whole buffer.
        /// </summary>
        public void Apply(Exception exc, in ReadOnlySequence<byte> buffer, out SequencePosition consumed, out SequencePosition examined, ILogger logger = null)
        {
            Type exceptionType = exc.GetType();
            if (_handlers.ContainsKey(exceptionType))
            {
                var exceptionSettings = _handlers[exceptionType];
                if (exceptionSettings.HasFlag(PipeExceptionAction.Log))
                {
                    logger?.LogError(exc, exc.Message);
                }

                if ((exceptionSettings & PipeExceptionAction.AdvanceToBufferStart) != 0)
                {
                    consumed = buffer.Start;
                    examined = buffer.End;
                }
                else
                {
                    consumed = examined = buffer.End;
                }

                if (exceptionSettings.HasFlag(PipeExceptionAction.Throw))
                {
                    throw exc;
                }
            }
            else
            {
                // Unregistered types drop the whole buffer and are rethrown, so the caller still
                // sees the exception.
                consumed = examined = buffer.End;
                throw exc;
            }
        }
        
        /// <summary>
        /// Same decision as Apply, but the reader is advanced here, so the caller must not advance
        /// it again for the same read.
        /// </summary>
        public void Handle<T>(T exc, PipeReader reader, ReadOnlySequence<byte> buffer, ILogger logger) where T: Exception
        {
            Type exceptionType = exc.GetType();
            if (_handlers.ContainsKey(exceptionType))
            {
                var exceptionSettings = _handlers[exceptionType];
                if (exceptionSettings.HasFlag(PipeExceptionAction.Log))
                {
                    logger?.LogError(exc, exc.Message);
                }

                if (exceptionSettings.HasFlag(PipeExceptionAction.AdvanceToBufferStart))
                {
                    reader.AdvanceTo(buffer.Start, buffer.End);
                }
                else
                {
                    reader.AdvanceTo(buffer.End, buffer.End);
                }

                if (exceptionSettings.HasFlag(PipeExceptionAction.Throw))
                {
                    throw exc;
                }
            }
            else
            {
                // Single-argument AdvanceTo marks both consumed and examined at the buffer end.
                reader.AdvanceTo(buffer.End);
                throw exc;
            }
        }

        /// <summary>
        /// Flags combine; a value with neither advance flag, such as None, takes the buffer-end
        /// branch in Apply and Handle.
        /// </summary>
        [Flags]
        public enum PipeExceptionAction
        {
            None = 0,
            Log = 1,
            AdvanceToBufferStart = 2,
            AdvanceToBufferEnd = 4,
            Throw = 8
        }

        /// <summary>
        /// Registers only AwaitingMoreDataException, with no Log or Throw, so an incomplete frame
        /// rewinds quietly while every other exception type consumes the buffer and is rethrown.
        /// </summary>
        public static readonly PipeExceptionHandlers Default = new PipeExceptionHandlers(new[]
        {
            (typeof(AwaitingMoreDataException), PipeExceptionAction.AdvanceToBufferStart)
        });
    }
}
