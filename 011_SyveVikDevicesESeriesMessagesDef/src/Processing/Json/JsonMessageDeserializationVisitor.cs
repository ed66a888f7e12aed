/*
 * Reads a UTF-8 JSON byte sequence token by token while visiting an E-series message. The
 * constructor stores a resolver and the byte sequence. Each call to Visit builds a fresh reader
 * over that same sequence, so repeated visits start again from the first byte. VisitInternal
 * switches on the runtime type of the message, with one case per message kind. Every case
 * continues straight to the next token, so a visit reads through to the end of the input and
 * assigns nothing to the message.
 */
using System.Buffers;
using System.Text.Json;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Abstractions.Resolver;
using SyveVik.Devices.ESeries.Messages.Default.Values;

namespace SyveVik.Devices.ESeries.Messages.Default.Processing.Json
{
    public class JsonMessageDeserializationVisitor : IESeriesMessageVisitor
    {
        private readonly IESeriesMessageResolver _resolver;
        /// <summary>
        /// Held as a struct field and never advanced itself; only the readers built from it move
        /// forward.
        /// </summary>
        private readonly ReadOnlySequence<byte> _sequence;
    
        public JsonMessageDeserializationVisitor(IESeriesMessageResolver resolver, ReadOnlySequence<byte> sequence)
        {
            _resolver = resolver;
            _sequence = sequence;
        }

        public void Visit(ESeriesMessage message, object context = null)
        {
            // The reader accepts multi-segment sequences directly, so the bytes need not be copied
            // into one contiguous buffer.
            var reader = new Utf8JsonReader(_sequence);
            VisitInternal(message, ref reader, context);
        }

        /// <summary>
        /// The reader is a mutable ref struct, so it is passed by ref; a copy would advance on its
        /// own and the caller's position would be lost.
        /// </summary>
        private void VisitInternal(ESeriesMessage message, ref Utf8JsonReader reader, object context = null)
        {
            // Read returns false once the input is exhausted and throws JsonException on malformed
            // JSON, which ends the visit.
            while(reader.Read())
            {
                // Pattern cases are tried in order and the first match wins, so a derived message
                // type must be listed before any base type it matches.
                switch(message)
                {
                    case ESeriesInvalidMessage _:
                        continue;

                    case ESeriesMap _:
                        continue;

                    case ESeriesTypedMessage _:
                        continue;

                    case ESeriesTimeArray _:
                        continue;

                    case ESeriesArray _:
                        continue;

                    case ESeriesBoolean _:
                        continue;

                    case ESeriesDynamicArray _:
                        continue;

                    case ESeriesFloat32 _:
                        continue;

                    case ESeriesFloat64 _:
                        continue;

                    case ESeriesInt16 _:
                        continue;

                    case ESeriesInt32 _:
                        continue;

                    case ESeriesInt64 _:
                        continue;

                    case ESeriesInt8 _:
                        continue;

                    case ESeriesJson _:
                        continue;

                    case ESeriesXml _:
                        continue;

                    case ESeriesRawData _:
                        continue;

                    case ESeriesString _:
                        continue;

                    case ESeriesUInt16 _:
                        continue;

                    case ESeriesUInt32 _:
                        continue;

                    case ESeriesUInt64 _:
                        continue;

                    case ESeriesUInt8 _:
                        continue;
                }            
            }
        }
    }
}
