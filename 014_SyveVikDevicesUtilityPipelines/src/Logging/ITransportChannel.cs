/*
 * A named, disposable channel that takes written bytes from spans or sequences, carries string
 * key-value metadata and exposes an Index.
 */
using System;
using System.Buffers;
using System.Collections.Generic;

namespace SyveVik.Devices.Utility.Pipelines.Logging
{
    public interface ITransportChannel : IDisposable
    {
        string Name            { get; }
        long   Index { get; }

        void                    SetMetadata(string key, string value);
        string                  GetMetadata(string key);
        IEnumerable<KeyValuePair<string, string>> Metadata { get; }

        void WriteData(ReadOnlySpan<byte>     data);
        void WriteData(ReadOnlySequence<byte> buffers);
    }
}
