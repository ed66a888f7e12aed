/*
 * Tries to parse an element from bytes, reporting how many were used.
 */
using System;

namespace SyveVik.Devices.Utility.Pipelines.Parsing
{
    public interface IParser<T>
    {
        bool TryParse(in ReadOnlySpan<byte> buffer, ref T element, out int used);
    }
}
