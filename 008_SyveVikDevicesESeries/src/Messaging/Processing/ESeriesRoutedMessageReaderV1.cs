/*
 * Parses one V1 routed frame from a buffer that may span several segments. It checks the minimum
 * length and the version byte, flattens the buffer into one span, then runs the header, timestamp
 * and typed-message parsers in that order, each reading from where the last one stopped. Failures
 * return false with the cause in ex instead of throwing. On success, consumed and examined move to
 * just past the header plus PayloadLength. The typed message is parsed by the MessageParser held
 * in the base options.
 */
using SyveVik.Devices.ESeries.Abstractions.Exceptions;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Abstractions.Messages.Headers;
using SyveVik.Devices.ESeries.Abstractions.Messages.Options;
using SyveVik.Devices.ESeries.Abstractions.Processing;
using Microsoft.Extensions.Options;
using System;
using System.Buffers;

namespace SyveVik.Devices.ESeries.Messaging.Processing
{
	/// <summary>
	/// Reads a V1 frame as ESeriesRoutedMessageWriterV1 writes it: an 11-byte header, a 6-byte
	/// timestamp and the typed message, PayloadLength counting timestamp and typed message. No
	/// segmentation, no CRC.
	/// </summary>
	public class ESeriesRoutedMessageReaderV1 : ESeriesRoutedMessageFrameReaderBase
	{
		/// <summary>
		/// Unwraps the options wrapper, so construction through dependency injection and direct
		/// construction take the same path.
		/// </summary>
		public ESeriesRoutedMessageReaderV1( IOptions<RoutedMessageFrameReaderOptions> frameReaderOptions ) : this( frameReaderOptions.Value )
		{
		}

		public ESeriesRoutedMessageReaderV1( RoutedMessageFrameReaderOptions options ) : base( options )
		{
		}

		public override byte SchemaVersion => 1;

		public override bool ReadFrame( ReadOnlySequence<byte> readableBuffer, out SequencePosition consumed, out SequencePosition examined, ref IESeriesRoutedMessage element, out Exception ex )
		{
			element = default;
			ex = null;
			// Defaults for every failure: nothing is consumed but the whole buffer is examined, so
			// a pipe reader waits for more bytes before calling again.
			consumed = readableBuffer.Start;
			examined = readableBuffer.End;

			// 17 is the 11-byte header plus the 6-byte timestamp, the smallest possible frame.
			if( readableBuffer.Length < 17 )
			{
				ex = FrameBufferSizeOutOfRangeException.Instance;
				return false;
			}

			// The first byte is checked before any copy is made.
			if( readableBuffer.FirstSpan[ 0 ] != SchemaVersion )
			{
				ex = InvalidMessageFormatException.Instance;
				return false;
			}

			try
			{
				// A multi-segment buffer is copied into an array so that every parser works on one
				// contiguous span.
				ReadOnlySpan<byte> span = readableBuffer.IsSingleSegment ? readableBuffer.First.Span : readableBuffer.ToArray();
				IESeriesRoutedMessage message = new ESeriesRoutedMessageV1();

				if( !ParseMessageHeader( in span, ref message, out var headerLength, out ex ) )
				{
					return false;
				}

				int payloadLength = message.MessageHeader.PayloadLength;
				// PayloadLength must at least cover the timestamp.
				if( payloadLength < 6 )
				{
					ex = InvalidMessageFormatException.Instance;
					return false;
				}

				// For example, a 30-byte span with an 11-byte header leaves 19 bytes, so a
				// PayloadLength of 25 fails and waits for more data.
				if( span.Length - headerLength < payloadLength )
				{
					ex = FrameBufferSizeOutOfRangeException.Instance;
					return false;
				}

				var payload = span.Slice( headerLength, payloadLength );
				if( !ParseTimestamp( in payload, ref message, out var timestampLength, out ex ) )
				{
					return false;
				}

				payload = payload.Slice( timestampLength );
				// The typed-message parser gets all the remaining payload bytes, and its used
				// count is discarded, so the frame end is set by PayloadLength alone.
				if( !ParseTypedMessage( in payload, ref message, out _, out ex ) )
				{
					return false;
				}

				// The whole frame is consumed, as PayloadLength gives it.
				examined = consumed = readableBuffer.GetPosition( headerLength + payloadLength, readableBuffer.Start );
				element = message;
				return true;
			}
			catch( Exception e )
			{
				ex = e;
				return false;
			}
		}

		public override bool ParseMessageHeader( in ReadOnlySpan<byte> buffer, ref IESeriesRoutedMessage message, out int used, out Exception ex )
		{
			ex = default;
			used = 0;

			if( buffer.Length < 11 )
			{
				ex = FrameBufferSizeOutOfRangeException.Instance;
				return false;
			}

			// A header already on the message is reused and overwritten rather than replaced.
			if( message.MessageHeader is null )
			{
				message.MessageHeader = new ESeriesMessageHeaderV1();
			}

			try
			{
				message.MessageHeader.Read( buffer );
			}
			catch( Exception e )
			{
				ex = e;
				return false;
			}

			// The header is always counted as 11 bytes, whatever Read takes.
			used = 11;
			return true;
		}

		/// <summary>
		/// V1 frames carry no segmentation header.
		/// </summary>
		public override bool ParseSegmentationHeader( in ReadOnlySpan<byte> buffer, out ESeriesSegmentationHeader segmentationHeader, out int used, out Exception ex )
		{
			segmentationHeader = default;
			used = 0;
			ex = InvalidMessageFormatException.Instance;
			return false;
		}

		/// <summary>
		/// The 6-byte device timestamp that follows the header.
		/// </summary>
		public override bool ParseTimestamp( in ReadOnlySpan<byte> buffer, ref IESeriesRoutedMessage message, out int used, out Exception ex )
		{
			ex = default;
			used = 0;

			if( buffer.Length < 6 )
			{
				ex = FrameBufferSizeOutOfRangeException.Instance;
				return false;
			}

			// Only the UTC milliseconds of the timestamp are kept.
			message.DeviceTimestamp = ESeriesUtcTimestamp.Read( buffer ).UtcMs;
			used = 6;
			return true;
		}

		public override bool ParseTypedMessage( in ReadOnlySpan<byte> buffer, ref IESeriesRoutedMessage message, out int used, out Exception ex )
		{
			ex = default;
			used = default;

			ESeriesTypedMessage typedMessage = default;
			try
			{
				if( base._options.MessageParser.TryParse( in buffer, ref typedMessage, out used ) )
				{
					message.TypedMessage = typedMessage;
					return true;
				}

				// The parser refused the bytes without throwing.
				ex = InvalidMessageFormatException.Instance;
				return false;
			}
			catch( Exception e )
			{
				ex = e;
				return false;
			}
		}

		/// <summary>
		/// V1 frames carry no CRC.
		/// </summary>
		public override bool ParseCrc( in ReadOnlySpan<byte> buffer, ref IESeriesRoutedMessage message, out int used, out Exception ex )
		{
			used = 0;
			ex = default;
			return true;
		}
	}
}
