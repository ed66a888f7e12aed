/*
 * Exception type exposing one shared Default instance through a static read-only property.
 */
using System;

namespace SyveVik.Devices.Utility.Pipelines.Exceptions
{
    public class PipeCanceledException : Exception
    {
        public static PipeCanceledException Default { get; } = new PipeCanceledException();
    }
}
