using SyveVik.Devices.ESeries.Abstractions.Messages.Headers;
using System;
using System.Buffers;
using System.Collections;
using System.Collections.Generic;

namespace SyveVik.Devices.ESeries.Messaging.Processing
{
	/// <summary>
	/// One message being reassembled. It owns the rented buffer until it is disposed.
	/// </summary>
	public class SegmentedMessageRecord : IDisposable
	{
		private readonly ESeriesSegmentationHeader _initialHeader;
		private readonly IMemoryOwner<byte> _payloadOwner;

		/// <summary>
		/// Constructor for the segmented message
		/// </summary>
		/// <param name="messageHeader">Incoming message header</param>
		/// <param name="initialHeader">Segmentation header for the first found instance</param>
		/// <param name="buffer">Temporary byte storage that is rental</param>
		public SegmentedMessageRecord( IESeriesMessageHeader messageHeader, ESeriesSegmentationHeader initialHeader, IMemoryOwner<byte> buffer )
		{
			MessageHeader = messageHeader;
			_initialHeader = initialHeader;

			_payloadOwner = buffer;

			// Rented memory can be larger than requested. Slicing to PayloadLength makes parsing
			// see exactly the message bytes.
			Payload = _payloadOwner.Memory.Slice( 0, messageHeader.PayloadLength );
			SegmentsReceived = new BitArray( ( int )_initialHeader.TotalSegments );
		}
		public IESeriesMessageHeader MessageHeader { get; }
		private BitArray SegmentsReceived { get; set; }

		public Memory<byte> Payload { get; }

		/// <summary>
		/// Adds a segment to the table
		/// </summary>
		/// <param name="header"></param>
		/// <param name="segmentBody"></param>
		/// <returns></returns>
		public bool AddSegment( ESeriesSegmentationHeader header, ReadOnlySpan<byte> segmentBody )
		{
			// not our token, do not process
			if( header.Token != _initialHeader.Token )
				return false;

			if( header.SegmentNumber >= _initialHeader.TotalSegments )
				throw new ArgumentOutOfRangeException( nameof( header ) );

			// Offsets always use the first header's SegmentLength and TotalSegments, so later
			// segments must agree with them.
			var startPoint = header.SegmentNumber * _initialHeader.SegmentLength;
			var isLastSegment = header.SegmentNumber == ( _initialHeader.TotalSegments - 1 );
			var length = isLastSegment ? ( MessageHeader.PayloadLength - startPoint ) : _initialHeader.SegmentLength;

			// The long cast keeps the bounds sum from overflowing int.
			if( startPoint < 0 || length < 0 || ( long )startPoint + length > MessageHeader.PayloadLength )
				throw new ArgumentOutOfRangeException( nameof( header ) );

			var span = _payloadOwner.Memory.Span.Slice( startPoint, length );

			// segmentBody must be exactly length bytes long. A shorter body is rejected here, and
			// a longer one makes CopyTo throw.
			if( segmentBody.Length < span.Length )
				throw new Exception( "Unable to allocate slice" );

			// Copy the destination span
			segmentBody.CopyTo( span );
			// A duplicate segment overwrites the same bytes, and its bit stays set.
			SegmentsReceived[ ( int )header.SegmentNumber ] = true;
			return true;
		}

		/// <summary>
		/// This is the "part 2" of handling multipart messages. If we have all the pieces we can handle them, if not, deferr to a later parse when the other pieces are present.
		/// </summary>
		/// <returns></returns>
		public bool CheckForCompletion()
		{
			bool completed = true;
			// The loop stops at the first missing segment.
			for( var i = 0; i < _initialHeader.TotalSegments && completed; i++ )
			{
				completed &= SegmentsReceived[ i ];
			}
			return completed;
		}

		public void Dispose()
		{
			_payloadOwner?.Dispose();
		}
	}

	public class SegmentedMessageTable : IDisposable
	{
		/// <summary>
		/// The key is the one-byte token, so at most 256 messages can be in progress at once. A new
		/// message reusing a live token joins the existing record.
		/// </summary>
		public Dictionary<byte, SegmentedMessageRecord> Records { get; }
		private readonly MemoryPool<byte> _memoryPool;

		public SegmentedMessageTable( MemoryPool<byte> memoryPool )
		{
			_memoryPool = memoryPool;
			Records = new Dictionary<byte, SegmentedMessageRecord>();
		}

		public bool HasMessage( byte token )
		{
			return Records.ContainsKey( token );
		}

		public SegmentedMessageRecord GetRecord( byte token )
		{
			// Throws KeyNotFoundException for an unknown token.
			return Records[ token ];
		}
		public bool AddSegment( IESeriesMessageHeader header, ESeriesSegmentationHeader segmentationHeader, ReadOnlySpan<byte> sourceBuffer )
		{
			SegmentedMessageRecord record;
			// we're starting a new stream
			if( !Records.ContainsKey( segmentationHeader.Token ) )
			{
				// The buffer size comes from the PayloadLength of the first header seen for this
				// token.
				var buffer = _memoryPool.Rent( header.PayloadLength );
				Records.Add( segmentationHeader.Token, new SegmentedMessageRecord( header, segmentationHeader, buffer ) );
			}

			record = Records[ segmentationHeader.Token ];
			record.AddSegment( segmentationHeader, sourceBuffer );
			return record.CheckForCompletion();
		}

		public bool RemoveAndDispose( ESeriesSegmentationHeader header )
		{
			// GetRecord throws for an unknown token before Remove is reached, so the false return
			// only occurs if the removal fails.
			var record = GetRecord( header.Token );
			if( Records.Remove( header.Token ) )
			{
				record.Dispose();
				return true;
			}
			return false;
		}

		public void Dispose()
		{
			foreach( var item in Records )
			{
				item.Value.Dispose();
			}
		}
	}
}
