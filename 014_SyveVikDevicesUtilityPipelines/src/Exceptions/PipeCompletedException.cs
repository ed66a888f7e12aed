/*
 * Exception type exposing one shared Default instance through a static read-only property.
 */
using System;

namespace SyveVik.Devices.Utility.Pipelines.Exceptions
{
    public class PipeCompletedException : Exception
    {
        public static PipeCompletedException Default { get; } = new PipeCompletedException();
    }
}
