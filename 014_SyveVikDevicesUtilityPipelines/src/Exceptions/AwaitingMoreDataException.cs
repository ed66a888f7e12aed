/*
 * Exception type with a shared Default instance; the default handler table answers it by leaving
 * the buffer unconsumed.
 */
using System;

namespace SyveVik.Devices.Utility.Pipelines.Exceptions
{
    public class AwaitingMoreDataException : Exception
    {
        public AwaitingMoreDataException()
        {
        }

        public static readonly AwaitingMoreDataException Default = new AwaitingMoreDataException();
    }
}
