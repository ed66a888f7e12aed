/*
 * Exception carrying Consumed and Examined sequence positions, settable by whoever throws it.
 */
using System;
using System.Buffers;

namespace SyveVik.Devices.Utility.Pipelines.Exceptions
{
    public class ParseException : Exception
    {
        public SequencePosition Consumed { get; set; }
        public SequencePosition Examined { get; set; }
    }
}
