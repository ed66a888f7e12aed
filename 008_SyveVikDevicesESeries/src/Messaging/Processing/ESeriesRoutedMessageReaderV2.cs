using SyveVik.Devices.ESeries.Abstractions.Exceptions;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Abstractions.Messages.Headers;
using SyveVik.Devices.ESeries.Abstractions.Messages.Options;
using SyveVik.Devices.ESeries.Abstractions.Processing;
using SyveVik.Devices.Processing.Validation.CRC;
using Microsoft.Extensions.Options;
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Runtime.CompilerServices;


namespace SyveVik.Devices.ESeries.Messaging.Processing
{
	/// <summary>
	/// Implementation of the Routed Message Parser for the  V2 message format
	/// </summary>
	public class ESeriesRoutedMessageReaderV2 : ESeriesRoutedMessageFrameReaderBase
	{

		/// <summary>
		/// Used by the service container. The chained constructor does the base setup and builds
		/// the segment table from the same pool.
		/// </summary>
		public ESeriesRoutedMessageReaderV2( IOptions<RoutedMessageFrameReaderOptions> frameReaderOptions ) : this( frameReaderOptions.Value )
		{
			_segmentTable = new SegmentedMessageTable( frameReaderOptions.Value.SegmentBufferPool );
		}

		public ESeriesRoutedMessageReaderV2( RoutedMessageFrameReaderOptions options ) : base( options )
		{
			_segmentTable = new SegmentedMessageTable( options.SegmentBufferPool );
		}

		/// <summary>
		/// ReadFrame compares this value against the first octet of every frame.
		/// </summary>
		public override byte SchemaVersion => 2;

		/// <summary>
		/// Holds partially received segmented messages across ReadFrame calls. All segments of one
		/// message must therefore reach the same reader instance.
		/// </summary>
		private readonly SegmentedMessageTable _segmentTable;

		/// <summary>
		/// Read a ESeries Message Frame based on the V2 Messaging Framework
		/// </summary>
		/// <param name="readableBuffer"></param>
		/// <param name="consumed"></param>
		/// <param name="examined"></param>
		/// <param name="element"></param>
		/// <param name="ex"></param>
		/// <returns></returns>
		public override bool ReadFrame( ReadOnlySequence<byte> readableBuffer, out SequencePosition consumed, out SequencePosition examined, ref IESeriesRoutedMessage element, out Exception ex)
		{
			element = default;
			ex = null;

			// define the starting and ending positions as default before any reads, in case it returns false before a read is completed and an exception occurs
			consumed = readableBuffer.Start;
			// On every false return, consumed stays at the start and examined at the end. The
			// pipeline then keeps the bytes and waits for more data before calling again.
			examined = readableBuffer.End;

			// messages should be at least 21 bytes in length
			IESeriesRoutedMessage newV2Message = new ESeriesRoutedMessageV2();
			int totalLength = 0;
			// 21 is the fixed V2 header size. Shorter buffers are rejected before anything is
			// copied or checked.
			if( readableBuffer.Length < 21 )
			{
				ex = FrameBufferSizeOutOfRangeException.Instance;
				return false;
			}

			// ( 0 ) first byte of first span should be the Message Schema Version Number, preserved as the first octet.
			if( readableBuffer.FirstSpan[ 0 ] != SchemaVersion )
			{
				ex = InvalidMessageFormatException.Instance;
				return false;
			}

			try
			{
				totalLength = 0;
				// A multi-segment sequence is copied into one array so the header and body can be
				// read as one contiguous span. A single segment is read in place.
				ReadOnlySpan<byte> span = readableBuffer.IsSingleSegment ? readableBuffer.First.Span : readableBuffer.ToArray();
				// The CRC is computed over every byte of the buffer except the last two, starting
				// from 65535. It is compared below with the CRC read after the body.
				ushort crc = FCRC16.RunFcs( span[ 0..(span.Length - 2) ], doCrcTable: true, 65535 );

				if( !ParseMessageHeader( in span, ref newV2Message, out var headerLength, out ex ) )
				{
					return false;
				}

				totalLength += headerLength;

				// If the message is coming in pieces, handle it here
				var frame = span;
				span = span.Slice( headerLength );
				ReadOnlySpan<byte> currentSpan = span;
				// The IsSegment flag decides whether this frame carries one segment of a larger
				// payload or a complete message.
				if( newV2Message.MessageHeader.Flags.HasFlag( MessageFlags.Segmented ) )
				{
					// try to parse the message and increment the total length read if there is no exception
					if( !ProcessSegmentedMessage( ref currentSpan, ref newV2Message, ref totalLength, out ex ) )
					{
						// A null ex means the segment was stored but the message is not complete
						// yet. Its bytes are marked consumed and true is returned with element
						// left null, so callers must look at ex as well as the return value. Any
						// other failure returns false with consumed at the start.
						if( ex is null )
						{
							// we're expecting more, return as complete and increment the marker so we don't parse the same data over and over
							ex = PartialMessageConsumedException.Default;
							// totalLength here is the header plus the segmentation header plus the
							// segment bytes.
							examined = consumed = readableBuffer.GetPosition( totalLength, readableBuffer.Start );
							return true;
						}

						return false;
					}
				}
				else
				{
					// verify that the sum of the header length and the reported length of the message matches the overall length of the transmission. 
					// The typed body is PayloadLength bytes, followed by the 2-byte CRC.
					var expectedTotalLength = newV2Message.MessageHeader.PayloadLength + 2;
					// Only a shortfall is rejected. Bytes past this frame stay unconsumed, because
					// consumed is set from totalLength below.
					if( span.Length < expectedTotalLength )
					{
						ex = FrameBufferSizeOutOfRangeException.Instance;
						return false;
					}

					currentSpan = span.Slice( 0, expectedTotalLength );
					// A complete frame's CRC covers its header and body only, not the bytes of a
					// following frame in the same buffer.
					crc = FCRC16.RunFcs( frame.Slice( 0, headerLength + newV2Message.MessageHeader.PayloadLength ), doCrcTable: true, 65535 );

					// parse the message body and movethe totallength location up based on the read data
					if( !ProcessSingleMessage( ref currentSpan, ref newV2Message, ref totalLength, out ex ) )
					{
						return false;
					}
				}

				// Tell the pipeline what we've consumed, and then pass the element into the completion callback
				examined = consumed = readableBuffer.GetPosition( totalLength, readableBuffer.Start );
				element = newV2Message;
				// A CRC mismatch does not reject the frame. It is only recorded as metadata, and
				// TryAdd keeps any value already present.
				if( element is ESeriesRoutedMessageV2 v2Message )
				{
					( ( Dictionary<string, object> )v2Message.ServerHeader.Metadata ).TryAdd( "CrcMatched", crc == v2Message.Crc );
				}
				return true;
			}
			catch( Exception e )
			{
				// Parsing errors are returned in ex rather than thrown, and consumed stays at the
				// start.
				ex = e;
				return false;
			}
		}

		/// <summary>
		/// Stores one segment. Returns true only when the last missing segment arrives and the
		/// reassembled payload parses. Returns false with a null ex when more segments are still
		/// needed.
		/// </summary>
		private bool ProcessSegmentedMessage( ref ReadOnlySpan<byte> span,ref IESeriesRoutedMessage element, ref int totalLength, out Exception ex )
		{
			if( !ParseSegmentationHeader( span, out var segmentHeader, out int segHeaderLength, out ex ) )
			{
				return false;
			}

			// For example, with SegmentLength 100, TotalSegments 3 and PayloadLength 250, segments
			// 0 and 1 cover bytes 0 to 99 and 100 to 199. The last segment covers 200 to 249,
			// which is 50 bytes.
			var isLastSegment = segmentHeader.SegmentNumber == segmentHeader.TotalSegments - 1;
			var thisSegmentStartPoint = segmentHeader.SegmentNumber * segmentHeader.SegmentLength;
			var thisSegmentSpanLength = isLastSegment ? element.MessageHeader.PayloadLength - thisSegmentStartPoint : segmentHeader.SegmentLength; // Payload size - start Offset

			// The segment must lie within the declared segment count and inside the declared payload
			if( segmentHeader.TotalSegments == 0
				|| segmentHeader.SegmentNumber >= segmentHeader.TotalSegments
				|| thisSegmentStartPoint < 0
				|| thisSegmentSpanLength < 0
				|| thisSegmentStartPoint + thisSegmentSpanLength > element.MessageHeader.PayloadLength )
			{
				ex = InvalidMessageFormatException.Instance;
				return false;
			}

			// The segment is counted as consumed even before reassembly, so the pipeline moves
			// past it.
			totalLength += segHeaderLength;
			span = span.Slice( segHeaderLength );
			// Error indicating that the segment length is too short for the declared sizes - this should never happen
			if( span.Length < thisSegmentSpanLength )
			{
				ex = FrameBufferSizeOutOfRangeException.Instance;
				return false;
			}

			totalLength += thisSegmentSpanLength;
			var savingSpan = span.Slice( 0, thisSegmentSpanLength );

			span = span.Slice( thisSegmentSpanLength );

			// If the message is not complete yet, return false without an exception so the remaining segments can be read
			if( !_segmentTable.AddSegment( element.MessageHeader, segmentHeader, savingSpan ) )
			{
				ex = default;
				return false;
			}

			// The record is present because AddSegment just stored it under this token.
			var recordToPurge = _segmentTable.GetRecord( segmentHeader.Token );

			var innerSpan = ( ReadOnlySpan<byte> )( recordToPurge.Payload.Span );
			int segTotalLength = 0;
			// The reassembled payload holds the typed message followed by its CRC. It uses a
			// separate counter because the frame's consumed length already covers only this
			// segment.
			var result = ProcessSingleMessage( ref innerSpan, ref element, ref segTotalLength, out ex);
			if ( result)
			{
				element.ServerHeader.AddOrUpdateMetadata( "Segmented", value: true );
				element.ServerHeader.AddOrUpdateMetadata( "Segments", segmentHeader.TotalSegments );
				// The record and its rented buffer are released only after a successful parse. On
				// failure the record stays in the table.
				_segmentTable.RemoveAndDispose( segmentHeader );
			}
			return result;


		}

		/// <summary>
		/// Parses the typed message and then the two-byte CRC that ends the span, adding both lengths
		/// to totalLength. The typed message spans every byte before the CRC, whatever the parser
		/// reads of it.
		/// </summary>
		private bool ProcessSingleMessage( ref ReadOnlySpan<byte> span,ref IESeriesRoutedMessage element, ref int totalLength, out Exception ex )
		{
			if( span.Length < 2 )
			{
				ex = FrameBufferSizeOutOfRangeException.Instance;
				return false;
			}

			var tmLength = span.Length - 2;
			if( !ParseTypedMessage( span.Slice( 0, tmLength ), ref element, out _, out ex ) )
			{
				return false;
			}

			totalLength += tmLength;
			span = span.Slice( tmLength );

			if( !ParseCrc( span, ref element, out int crcLength, out ex ) )
			{
				return false;
			}

			totalLength += crcLength;

			return true;
		}

		/// <summary>
		/// Read the message header based on the V2 Messaging Framework
		/// </summary>
		/// <param name="buffer"></param>
		/// <param name="message"></param>
		/// <param name="used"></param>
		/// <param name="ex"></param>
		/// <returns></returns>
		public override bool ParseMessageHeader( in ReadOnlySpan<byte> buffer, ref IESeriesRoutedMessage message, out int used, out Exception ex )
		{
			ex = default;
			used = 0;
			// Read is given the whole buffer, and used is always 21 on success.
			var size = 21;

			// Error occurs when the incoming buffer length is too short for the message header
			if( buffer.Length < size )
			{
				ex = FrameBufferSizeOutOfRangeException.Instance;
				return false;
			}

			// An existing header object on the message is reused and overwritten.
			if( message.MessageHeader is null )
			{
				message.MessageHeader = new ESeriesMessageHeaderV2();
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

			used = 21;
			return true;
		}

		/// <summary>
		/// Read the Segmentation Header if it is present
		/// </summary>
		/// <param name="buffer"></param>
		/// <param name="segmentationHeader"></param>
		/// <param name="used"></param>
		/// <param name="ex"></param>
		/// <returns></returns>
		public override bool ParseSegmentationHeader( in ReadOnlySpan<byte> buffer, out ESeriesSegmentationHeader segmentationHeader, out int used, out Exception ex )
		{
			ex = default;
			segmentationHeader = default;
			used = default;
			// The wire length is taken as the in-memory size of SegmentationHeader, so that
			// struct's layout must match the bytes on the wire.
			int lengthOfSegmentationHeader = Unsafe.SizeOf<SegmentationHeader>();
			// Error occurs when the incoming buffer length is too short for Segmentation Header
			if( buffer.Length < lengthOfSegmentationHeader )
			{
				ex = FrameBufferSizeOutOfRangeException.Instance;
				return false;
			}

			try
			{
				segmentationHeader = new ESeriesSegmentationHeader();
				segmentationHeader.Read( buffer );
			}
			catch( Exception e )
			{
				ex = e;
				return false;
			}

			used = lengthOfSegmentationHeader;
			return true;
		}

		/// <summary>
		/// The timestamp is not parsed, nothing is consumed
		/// </summary>
		/// <param name="buffer"></param>
		/// <param name="message"></param>
		/// <param name="used"></param>
		/// <param name="ex"></param>
		/// <returns></returns>
		public override bool ParseTimestamp( in ReadOnlySpan<byte> buffer, ref IESeriesRoutedMessage message, out int used, out Exception ex )
		{
			used = default;
			ex = default;
			return true;
		}

		public override bool ParseTypedMessage( in ReadOnlySpan<byte> buffer, ref IESeriesRoutedMessage message, out int used, out Exception ex )
		{
			ex = default;
			used = default;

			ESeriesTypedMessage typedMessage = default;
			try
			{
				// A thrown exception is returned in ex. When TryParse returns false, the body is
				// reported invalid and the message keeps its previous TypedMessage.
				var state = base._options.MessageParser.TryParse( in buffer, ref typedMessage, out used );

				if( state )
				{
					message.TypedMessage = typedMessage;
					return true;
				}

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
		/// Read the CRC that follows the message payload
		/// </summary>
		/// <param name="buffer"></param>
		/// <param name="message"></param>
		/// <param name="used"></param>
		/// <param name="ex"></param>
		/// <returns></returns>
		public override bool ParseCrc( in ReadOnlySpan<byte> buffer, ref IESeriesRoutedMessage message, out int used, out Exception ex )
		{
			used = default;
			ex = default;

			// Error occurs when the incoming buffer length is too short for the CRC
			if( buffer.Length < 2 )
			{
				ex = FrameBufferSizeOutOfRangeException.Instance;
				return false;
			}

			// The CRC is little-endian. A non-V2 message makes the cast throw, and that is
			// returned in ex.
			try
			{
				((ESeriesRoutedMessageV2)message).Crc = System.Buffers.Binary.BinaryPrimitives.ReadUInt16LittleEndian( buffer );
			}
			catch( Exception e )
			{
				ex = e;
				return false;
			}

			used = 2;
			return true;
		}
	}
}
