/*
 * Serialises a V2 routed message as a 21-byte header, the typed message bytes and a little-endian
 * CRC-16, stamping each frame with a rolling sequence number. The CRC is seeded with 65535 and run
 * over the header and then the payload, the same bytes the V2 reader checks to set its CrcMatched
 * metadata.
 */
using SyveVik.Devices.Abstractions;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Abstractions.Messages.Headers;
using SyveVik.Devices.ESeries.Abstractions.Messages.Options;
using SyveVik.Devices.ESeries.Abstractions.Processing;
using SyveVik.Devices.Processing.Validation.CRC;
using Microsoft.Extensions.Options;
using System;
using System.Buffers;
using System.Buffers.Binary;

namespace SyveVik.Devices.ESeries.Messaging.Processing
{
	public class ESeriesRoutedMessageWriterV2 : ESeriesRoutedMessageFrameWriterBase
	{
		public ESeriesRoutedMessageWriterV2( IOptions<RoutedMessageFrameWriterOptions> frameWriterOptions ) : this( frameWriterOptions.Value )
		{
		}

		public ESeriesRoutedMessageWriterV2( RoutedMessageFrameWriterOptions frameWriterOptions ) : base( frameWriterOptions )
		{
		}

		/// <summary>
		/// Per-writer counter: the first frame gets sequence 1, and the byte value wraps to 0 after
		/// 255.
		/// </summary>
		private int _sequenceNumber = 1;

		public override int WriteFrame( IESeriesRoutedMessage element, IBufferWriter<byte> writer )
		{
			int total = -1;
			var v2 = element as ESeriesRoutedMessageV2;
			if( v2 is null )
				throw new Exception( "Non V2 message sent to V2 writer" );

			v2.MessageHeader.SequenceNumber = ( byte )(_sequenceNumber++ % 256);
			// first write the type message to a buffer, and get its length
			ArrayBufferWriter<byte> tempWriter = new ArrayBufferWriter<byte>( 1024 );
			var typedMessageLength = _options.MessageFrameWriter.WriteFrame( element.TypedMessage, tempWriter );
			if( typedMessageLength > 0 )
			{
				tempWriter.Advance( typedMessageLength );
			}
			var bytesToWrite = tempWriter.WrittenMemory;
			var totalPayloadLength = bytesToWrite.Length;
			total = totalPayloadLength + 21;

			element.MessageHeader.PayloadLength = ( ushort )(totalPayloadLength);

			// early calc crc over the first 21 bytes (Header only)
			var span = writer.GetSpan( total );
			element.MessageHeader.Write( ref span ); // Header 
			ushort interimCrc = 65535;
			// The header CRC result seeds the payload pass, so the final value covers all 21 +
			// PayloadLength bytes in order.
			interimCrc = FCRC16.RunFcs( span[ 0..21 ], doCrcTable: false, interimCrc );

			ushort crc = FCRC16.RunFcs( bytesToWrite.Span, doCrcTable: true, interimCrc );

			v2.Crc = crc;

			bytesToWrite.Span.CopyTo( span.Slice( 21 ) );

			writer.Advance( total );
			// The CRC is appended through a second span after the frame has been advanced, so a
			// 10-byte payload returns 31 + 2 = 33 bytes.
			var span2 = writer.GetSpan( 2 );
			BinaryPrimitives.WriteUInt16LittleEndian( span2, crc );
			total += 2;
			writer.Advance( 2 );

			return total;
		}
	}
}
