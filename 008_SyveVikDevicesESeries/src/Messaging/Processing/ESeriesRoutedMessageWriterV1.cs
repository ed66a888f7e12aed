/*
 * Serialises a routed message into a V1 frame. The typed message is first written to a scratch
 * buffer so its length is known. Then an 11-byte header, a 6-byte device timestamp and the typed
 * bytes are laid out in one span, with no segmentation and no CRC.
 */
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
	public class ESeriesRoutedMessageWriterV1 : ESeriesRoutedMessageFrameWriterBase
	{
		public ESeriesRoutedMessageWriterV1( IOptions<RoutedMessageFrameWriterOptions> frameWriterOptions ) : this( frameWriterOptions.Value )
		{
		}

		public ESeriesRoutedMessageWriterV1( RoutedMessageFrameWriterOptions frameWriterOptions ) : base( frameWriterOptions )
		{
		}

		public override int WriteFrame( IESeriesRoutedMessage element, IBufferWriter<byte> writer )
		{
			int total = -1;
			// first write the type message to a buffer, and get its length
			ArrayBufferWriter<byte> tempWriter = new ArrayBufferWriter<byte>( 1024 );
			// The typed writer's return value is used to advance the scratch buffer, so a zero or
			// negative result leaves the payload empty.
			var typedMessageLength = _options.MessageFrameWriter.WriteFrame( element.TypedMessage, tempWriter );
			if( typedMessageLength > 0 )
			{
				tempWriter.Advance( typedMessageLength );
			}
			var bytesToWrite = tempWriter.WrittenMemory;
			// Example: a 10-byte typed message gives a payload length of 16 and a 27-byte frame,
			// with the timestamp at offset 11 and the typed bytes at offset 17.
			var totalPayloadLength = bytesToWrite.Length + 6; // Typed message length plus timestamp
			total = totalPayloadLength + 11; // ESV1 has no segmentation 

			element.MessageHeader.PayloadLength = ( ushort )(totalPayloadLength);

			var span = writer.GetSpan( total );
			element.MessageHeader.Write( ref span ); // Header 

			var destDate = new ESeriesUtcTimestamp { UtcMs = element.DeviceTimestamp };
			destDate.CopyTo( span.Slice( 11 ) );  // Timestamp

			// write the payload 
			bytesToWrite.Span.CopyTo( span.Slice( 17 ) );

			writer.Advance( total );
			return total;
		}
	}
}
