/*
 * Exposes the managed array behind a Memory<byte> as an ArraySegment; memory not backed by an
 * array raises InvalidOperationException instead of copying.
 */
using System;
using System.Buffers;
using System.Runtime.InteropServices;

namespace SyveVik.Devices.Utility.Pipelines.Extensions
{
    public static class MemoryExtensions
    {
        public static ArraySegment<byte> GetArray(this Memory<byte> memory)
        {
            if (!MemoryMarshal.TryGetArray<byte>(memory, out var result))
                throw new InvalidOperationException("Can only marshal ArraySegment from managed array based memory");
            return result;
        }
    }
}
