using System;

namespace SyveVik.Devices.ESeries.Abstractions.Exceptions
{
    /// <summary>
    /// Base of the ESeries exceptions.
    /// </summary>
    public class ESeriesException : Exception
    {
        /// <summary>
        /// Creates a new instance of <see cref="ESeriesException"/>
        /// </summary>
        public ESeriesException()
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="ESeriesException"/> with a message
        /// </summary>
        public ESeriesException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// The buffer is too short for what it must hold; more bytes are needed.
    /// </summary>
    public class FrameBufferSizeOutOfRangeException : ESeriesException
    {
        /// <summary>
        /// The shared instance.
        /// </summary>
        public static FrameBufferSizeOutOfRangeException Instance { get; } = new FrameBufferSizeOutOfRangeException();

        /// <summary>
        /// Creates a new instance of <see cref="FrameBufferSizeOutOfRangeException"/>
        /// </summary>
        public FrameBufferSizeOutOfRangeException() : base("The buffer is too short for the frame; more bytes are needed")
        {
        }
    }

    /// <summary>
    /// The bytes are not a message of the expected format.
    /// </summary>
    public class InvalidMessageFormatException : ESeriesException
    {
        /// <summary>
        /// The shared instance.
        /// </summary>
        public static InvalidMessageFormatException Instance { get; } = new InvalidMessageFormatException();

        /// <summary>
        /// Creates a new instance of <see cref="InvalidMessageFormatException"/>
        /// </summary>
        public InvalidMessageFormatException() : base("The message format is invalid")
        {
        }
    }

    /// <summary>
    /// One segment of a segmented message was stored; the message is not complete yet.
    /// </summary>
    public class PartialMessageConsumedException : ESeriesException
    {
        /// <summary>
        /// The shared instance.
        /// </summary>
        public static PartialMessageConsumedException Default { get; } = new PartialMessageConsumedException();

        /// <summary>
        /// Creates a new instance of <see cref="PartialMessageConsumedException"/>
        /// </summary>
        public PartialMessageConsumedException() : base("A segment was consumed; the message is not complete yet")
        {
        }
    }

    /// <summary>
    /// A packet header field is out of range.
    /// </summary>
    public class CorruptedPacketHeaderException : ESeriesException
    {
        /// <summary>
        /// Creates a new instance of <see cref="CorruptedPacketHeaderException"/> naming the field
        /// </summary>
        public CorruptedPacketHeaderException(string field) : base($"Corrupted packet header: {field}")
        {
        }
    }
}
