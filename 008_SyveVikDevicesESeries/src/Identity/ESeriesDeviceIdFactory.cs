/*
 * Builds, parses and validates E-series device ids: fixed-length ASCII strings of a series letter,
 * model, hardware revision, checksum letter and a zero-padded sequence number.
 * ESeriesDeviceIdFactory takes its defaults from an ESeriesDeviceIdFactoryOptions instance. That
 * instance's checksum and validation delegates start as ESeriesDeviceIdDefaultAlgorithms, and
 * ConfigureDefaults replaces the whole instance. ESeriesDeviceId keeps the id bytes, a char copy
 * and the parsed sequence number. With default options, CreateId(12345) gives "E4AG12345", because
 * 12345 % 20 = 5 selects 'G' from the checksum table.
 */
using System;
using System.Buffers;
using System.Text;
using System.Text.RegularExpressions;
using SyveVik.Devices.ESeries.Abstractions.Identifiers;
using SyveVik.Devices.Utility.Crypt;
using Microsoft.Extensions.Options;

namespace SyveVik.Devices.ESeries.Identity
{
    public class ESeriesDeviceIdFactory
    {
        /// <summary>
        /// Shared instance, so ConfigureDefaults on it changes the options for every caller that
        /// uses Default.
        /// </summary>
        public static ESeriesDeviceIdFactory Default { get; } = new ESeriesDeviceIdFactory();

        /// <summary>
        /// Only read, never written, so it stays all zero; an IdLength above 16 makes the Span over
        /// it throw.
        /// </summary>
        private static readonly byte[] _emptyBuffer = new byte[16];

        private ESeriesDeviceIdFactoryOptions _options;
        private readonly ESeriesDeviceId _emptyId;

        public ESeriesDeviceIdFactory()
        {
            _options = ESeriesDeviceIdFactoryOptions.Default;
            _emptyId = ESeriesDeviceId.Empty;
        }

        public void ConfigureDefaults(ESeriesDeviceIdFactoryOptions options)
        {
            _options = options;
        }

        /// <summary>
        /// Validation runs first, so only strings the configured ValidationAlgorithm accepts become
        /// ids; the id takes the string's full length, not IdLength.
        /// </summary>
        public ESeriesDeviceId ParseId(string deviceId)
        {
            if (!ValidateId(deviceId))
                throw new ArgumentException("Failed to parse ESeriesDeviceId", nameof(deviceId));

            var idBytes = Encoding.ASCII.GetBytes(deviceId);
            return new ESeriesDeviceId(idBytes, idBytes.Length);
        }

        /// <summary>
        /// Returns false and Empty instead of throwing when validation fails.
        /// </summary>
        public bool TryParseDeviceId(string id, out ESeriesDeviceId deviceId)
        {
            deviceId = ESeriesDeviceId.Empty;
            if (!ValidateId(id))
                return false;

            deviceId = ParseId(id);
            return true;
        }
 
        public ESeriesDeviceId CreateRandom(bool fixModel = true, bool fixHardwareRev = true, bool fixSize = true)
        {
            var random = SRandom.Random;

            // The upper bound of Random.Next is exclusive, so a random size is 8 to 11.
            var size = fixSize ? _options.IdLength : random.Next(8, 12);
            var (sn, model, hardware) =
            (
                SRandom.Random.Next(0, (int)Math.Pow(10, size - 4)),
                (char)(fixModel ? _options.Model : random.Next('0', '9'+1)),
                (char)(fixHardwareRev ? _options.HardwareRevision : SRandom.Random.Next('A', 'Z'+1))
            )
            ;

            // No series is passed, so the constructor's default 'E' is used.
            return new ESeriesDeviceId(model, hardware, _options.ChecksumAlgorithm(sn), sn,
                size: size);
        }

        public ESeriesDeviceId CreateId(ReadOnlySpan<byte> buffer)
        {
            if (buffer.Length < _options.IdLength)
                throw new ArgumentOutOfRangeException("Length");

            var emptyBuffer = new Span<byte>(_emptyBuffer, 0, _options.IdLength);
            // Only a buffer of exactly IdLength zero bytes matches, since SequenceEqual also
            // compares lengths; such a buffer maps to an id of ASCII '0' characters with sequence
            // number 0.
            if (emptyBuffer.SequenceEqual(buffer))
            {
                return new ESeriesDeviceId('0', '0', '0', 0, '0', size: _options.IdLength);
            }

            return new ESeriesDeviceId(buffer, _options.IdLength);
        }

        public ESeriesDeviceId CreateId(int sequenceNumber)
        {
            // Uses every configured default, including SeriesPrefix; the sequence number must be
            // non-negative, because a negative remainder indexes outside the checksum table.
            return new ESeriesDeviceId(_options.Model, _options.HardwareRevision, _options.ChecksumAlgorithm(sequenceNumber), sequenceNumber, _options.SeriesPrefix, _options.IdLength);
        }

        public ESeriesDeviceId CreateId(int sequenceNumber, char series, char model, char hardwareRevision)
        {
            return new ESeriesDeviceId(model, hardwareRevision, _options.ChecksumAlgorithm(sequenceNumber), sequenceNumber, series, _options.IdLength);
        }

        public bool ValidateId(string deviceId)
        {
            return _options.ValidationAlgorithm(deviceId);
        }
    }

    public struct ESeriesDeviceId : IESeriesDeviceId
    {
        /// <summary>
        /// The default struct holds no bytes, so its Size is 0.
        /// </summary>
        public static readonly ESeriesDeviceId Empty = default;

        public ReadOnlyMemory<char> DeviceId { get; private set; }

        private readonly ReadOnlyMemory<byte> _deviceId;

        public int Size => _deviceId.Length;

        public char Series => (char) _deviceId.Span[0];
        public char Model => (char) _deviceId.Span[1];
        public char HardwareRevision => (char) _deviceId.Span[2];
        public char Checksum => (char) _deviceId.Span[3];
        public int SequenceNumber { get; private set; }

        internal ESeriesDeviceId(ReadOnlySpan<byte> buffer, int size = 9)
        {
            var idBytes = new byte[size];
            buffer.CopyTo(idBytes);

            _deviceId = idBytes;

            // The bytes after the four letter positions are read as the sequence number:
            // "E4AG12345" gives 12345, and non-digit text leaves it 0.
            if (!int.TryParse(Encoding.ASCII.GetString(idBytes, 4, idBytes.Length - 4), out var deviceIdSn))
            {
                deviceIdSn = 0;
            }
            SequenceNumber = deviceIdSn;

            var chars = new char[size];
            var span = _deviceId.Span;
            for(var i = 0; i < size; i++)
            {
                chars[i] = (char)span[i];
            }
            DeviceId = chars;
        }

        internal ESeriesDeviceId(char model, char hardwareRev, char checksum, int sequenceNumber, char series = 'E', int size = 9)
        {
            var idBytes = new byte[size];
            (idBytes[0], idBytes[1], idBytes[2], idBytes[3]) =
                ((byte)series, (byte)model, (byte)hardwareRev, (byte)checksum);

            SequenceNumber = sequenceNumber;

            // Left-pads with '0' to size-4 digits, so sequence number 42 with size 9 becomes
            // "00042".
            var snStr = $"{sequenceNumber}".PadLeft(size - 4, '0').ToCharArray();
            for (var i = 0; i < size - 4; i++)
            {
                idBytes[4 + i] = (byte)snStr[i];
            }

            _deviceId = idBytes;

            var chars = new char[size];
            var span = _deviceId.Span;
            for (var i = 0; i < size; i++)
            {
                chars[i] = (char) span[i];
            }

            DeviceId = chars;
        }

        /// <summary>
        /// Pins the byte buffer and decodes it as ASCII, giving the same text as DeviceId.
        /// </summary>
        public override unsafe string ToString()
        {
            var span = _deviceId.Span;
            fixed (byte* b = &span.GetPinnableReference())
            {
                var sb = (sbyte*)b;
                return new string(sb, 0, span.Length, Encoding.ASCII);
            }
        }
    }

    public static class ESeriesDeviceIdDefaultAlgorithms
    {
        /// <summary>
        /// Matches from the start of the string: 'E', a digit model, one word character, a checksum
        /// letter from the table below, then five digits.
        /// </summary>
        private const string _validationExpression = @"^E(?<model>\d)(?<hardware>\w)(?<chksum>[ABCDFGHJKMNPRSTVWXYZ])(?<seqnum>\d{5})";
        /// <summary>
        /// The table has twenty letters, so the checksum is the sequence number modulo 20.
        /// </summary>
        private static readonly char[] _modTable = new char[] {'A', 'B', 'C', 'D', 'F', 'G', 'H', 'J', 'K', 'M', 'N', 'P', 'R', 'S', 'T', 'V', 'W', 'X', 'Y', 'Z'};
        private static readonly Regex _eseriesValidation = new Regex(_validationExpression);

        public static char CalculateChecksumFromSequenceNumber(int sequenceNumber)
        {
            return _modTable[sequenceNumber % _modTable.Length];
        }

        public static bool ValidateDeviceId(string deviceId)
        {
            return _eseriesValidation.IsMatch(deviceId);
        }
    }

    public class ESeriesDeviceIdFactoryOptions
    {
        /// <summary>
        /// Returns a new instance on each read, so edits to one copy don't reach other factories.
        /// </summary>
        public static ESeriesDeviceIdFactoryOptions Default => new ESeriesDeviceIdFactoryOptions();
        public int IdLength { get; set; } = 9;
        public int BaseSequenceNumber { get; set; } = 0;
        public char HardwareRevision { get; set; } = 'A';
        public char Model { get; set; } = '4';
        public char SeriesPrefix { get; set; } = 'E';
        public Func<int, char> ChecksumAlgorithm { get; set; } =
            ESeriesDeviceIdDefaultAlgorithms.CalculateChecksumFromSequenceNumber;

        public Func<string, bool> ValidationAlgorithm { get; set; } =
            ESeriesDeviceIdDefaultAlgorithms.ValidateDeviceId;
    }
}
