/*
 * Defines and reads a recorded traffic log in which each record is a packed header of three longs
 * (UTC ticks, index, payload length) followed by that many payload bytes. The header is read raw
 * with MemoryMarshal, so its format is the struct's in-memory layout in native byte order. The
 * async and blocking readers walk the stream record by record and yield each header with its
 * payload until a read at a record boundary returns no bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace SyveVik.Devices.Utility.Pipelines.Logging.Traffic
{
    /// <summary>
    /// Sequential layout with Pack = 1 makes the struct 24 bytes with fields in declaration order,
    /// which is exactly the header read from the stream.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TrafficEntry
    {
        public long UtcTicks { get; set; }
        public long Index { get; set; }
        public long Length { get; set; }
        
        public static async IAsyncEnumerable<(TrafficEntry, ReadOnlyMemory<byte>)> ReadAllTrafficAsync(Stream stream)
        {
            while (true)
            {
                int tel = Unsafe.SizeOf<TrafficEntry>();
                var b = new byte[tel];
                TrafficEntry entry = new TrafficEntry();
                var read = await stream.ReadAsync(b, 0, b.Length);
                // A stream read may return fewer bytes than asked, so the loop continues until the
                // header is full or the stream ends.
                while (read > 0 && read < tel)
                {
                    var more = await stream.ReadAsync(b, read, tel - read);
                    if (more == 0)
                        break;
                    read += more;
                }
                // Zero bytes at a record boundary is the normal end of the log.
                if (read == 0)
                    yield break;
                // A partial header at the end leaves entry zeroed, so a record with Length 0 and
                // an empty payload is yielded; the next read then returns 0 and ends the sequence.
                if (read == tel)
                {
                    entry = MemoryMarshal.Read<TrafficEntry>(b);
                }

                // Checked before allocating, so a bad length cannot request a huge array.
                ValidateLength(stream, entry.Length);
                var trafficBuffer = new byte[entry.Length];
                int got = 0;
                // If the stream ends mid-payload the loop stops, and the buffer is yielded at full
                // Length with its unread tail left zero.
                while (got < trafficBuffer.Length)
                {
                    var n = await stream.ReadAsync(trafficBuffer, got, trafficBuffer.Length - got);
                    if (n == 0)
                        break;
                    got += n;
                }


                yield return (entry, trafficBuffer);
            }
        }

        /// <summary>
        /// Blocking counterpart of ReadAllTrafficAsync with identical record handling.
        /// </summary>
        public static IEnumerable<(TrafficEntry, ReadOnlyMemory<byte>)> ReadAllTraffic(Stream stream)
        {
            while (true)
            {
                int tel = Unsafe.SizeOf<TrafficEntry>();
                var b = new byte[tel];
                TrafficEntry entry = new TrafficEntry();
                var read = stream.Read(b, 0, b.Length);
                while (read > 0 && read < tel)
                {
                    var more = stream.Read(b, read, tel - read);
                    if (more == 0)
                        break;
                    read += more;
                }
                if (read == 0)
                    yield break;
                if (read == tel)
                {
                    entry = MemoryMarshal.Read<TrafficEntry>(b);
                }

                ValidateLength(stream, entry.Length);
                var trafficBuffer = new byte[entry.Length];
                int got = 0;
                while (got < trafficBuffer.Length)
                {
                    var n = stream.Read(trafficBuffer, got, trafficBuffer.Length - got);
                    if (n == 0)
                        break;
                    got += n;
                }


                yield return (entry, trafficBuffer);
            }
        }

        /// <summary>
        /// Example: on a seekable 100-byte stream positioned at 24, a length of 80 exceeds the 76
        /// remaining bytes and throws; non-seekable streams get only the sign and int range checks.
        /// </summary>
        private static void ValidateLength(Stream stream, long length)
        {
            if (length < 0 || length > int.MaxValue ||
                (stream.CanSeek && length > stream.Length - stream.Position))
                throw new InvalidDataException("Traffic entry length exceeds the available data.");
        }
    }
}
