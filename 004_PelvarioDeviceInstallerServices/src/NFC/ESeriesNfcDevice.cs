/*
 * Moves framed E-series routed messages to and from an NFC tag's memory by exchanging ISO 7816-4
 * style APDUs through an INfcDevice. Send frames a message, puts its 4-byte little-endian length
 * in front and writes it at the transmit address. ReceiveAny reads that length prefix at the
 * receive address, reads that many bytes in chunks, zeroes the prefix and splits the bytes into
 * messages. Writes and reads both run a retried sequence that selects the tag, checks the system
 * file, selects the NDEF file and reads its header before touching data. Every command ends in
 * SendApdu, which turns a missing device, a thrown exception or a non-success status into false.
 */
using Pelvario.DeviceInstaller.Core.NFC;
using Pelvario.DeviceInstaller.Core.NFC.Messages;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Abstractions.Messages.Enumerations;
using SyveVik.Devices.ESeries.Messages.Default;
using SyveVik.Devices.ESeries.Util.CommonMessages;
using SyveVik.Devices.Utility.Pipelines.Framing;
using Serilog;
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

namespace Pelvario.DeviceInstaller.Services.NFC
{
    public class ESeriesNfcDevice : IESeriesNfcDevice
    {
        /// <summary>
        /// Largest byte count asked for in one read command; ReadData splits longer payloads, e.g.
        /// 300 bytes become reads of 246 and 54.
        /// </summary>
        public const int MaxReadChunkSize = 246;
        /// <summary>
        /// Largest byte count sent in one UPDATE BINARY command by BinaryWrite; 70 bytes go out as
        /// 32, 32 and 6.
        /// </summary>
        public const int MaxWriteChunkSize = 32;
        /// <summary>
        /// ReadData only fills a buffer when the requested length is below this (8192 bytes); a
        /// larger length leaves the attempt unsuccessful.
        /// </summary>
        public const int TotalNfcMemorySize = 0x2000;
        /// <summary>
        /// Address where Send writes the length-prefixed frame.
        /// </summary>
        public const ushort MessageTransmitAddress = 0x1000;
        /// <summary>
        /// Address read by ReceiveAny; its first 4 bytes hold the payload length and are zeroed
        /// after a successful prefixed read.
        /// </summary>
        public const ushort MessageReceiveAddress = 0x0C00;

        /// <summary>
        /// Attempt count for WriteData and ReadData; each attempt indexes
        /// NfcRetryDelayMilliseconds, so that array needs at least this many entries.
        /// </summary>
        public const int NfcRetries = 10;
        public const bool IsReadPasswordEnabled = false;
        public const bool IsWritePasswordEnabled = true;

        /// <summary>
        /// Wait before attempt i: the first attempt runs at once, and the sleeps taken before the
        /// tenth attempt add up to 6300 ms.
        /// </summary>
        internal static readonly int[] NfcRetryDelayMilliseconds = new[] { 0, 100, 100, 100, 500, 500, 500, 1500, 1500, 1500 };
        /// <summary>
        /// Sent as the data of the VERIFY command in VerifyWritePassword before any write to the
        /// tag.
        /// </summary>
        public static readonly byte[] PasswordBytes = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        /// <summary>
        /// Tag connection used by the instance methods; the static helpers take the device as a
        /// parameter instead.
        /// </summary>
        private readonly INfcDevice _nfcDevice;

        private readonly IFrameWriter<IESeriesRoutedMessage> _messageWriter;
        private readonly IFrameReader<IESeriesRoutedMessage> _messageReader;
        private readonly IESeriesEnumerationResolver _enumResolver;

        private IESeriesRoutedMessage _testMessage;

        /// <summary>
        /// Each instance gets its own framing writer and reader from the parser factory; only the
        /// tag connection and the enumeration resolver come from the caller.
        /// </summary>
        public ESeriesNfcDevice(INfcDevice nfcDevice, IESeriesEnumerationResolver enumResolver)
        {
            this._nfcDevice = nfcDevice;

            this._messageWriter  = ESeriesParserFactory.CreateMessageWriter();
            this._messageReader  = ESeriesParserFactory.CreateMessageReader();
            this._enumResolver = enumResolver;
        }

        /// <summary>
        /// Passes the underlying device's handle through unchanged, so waiters are signalled by
        /// that device.
        /// </summary>
        public WaitHandle Reconnected => this._nfcDevice.Reconnected;

        /// <summary>
        /// Passing length 0 makes ReadData take the length from the 4-byte prefix at the receive
        /// address; if every attempt fails an empty list is returned rather than null.
        /// </summary>
        public IList<IESeriesRoutedMessage> ReceiveAny()
        {
            if (!ReadData(this._nfcDevice, MessageReceiveAddress, 0, out var data))
            {
                return new List<IESeriesRoutedMessage>();
            }
            return Deserialize(data);
        }

        /// <summary>
        /// The layout written here is the one ReadData's length-0 path expects: e.g. a 10-byte
        /// frame is stored as 14 bytes, with the value 10 in the first 4 bytes, little-endian.
        /// Returns WriteData's result after its retries.
        /// </summary>
        public bool Send(IESeriesRoutedMessage message)
        {
            var json = this.Serialize(message);

            var offset = 0;

            var data = new byte[4 + json.Length];
            data.Write(json.Length, ref offset, isLittleEndian: true);
            data.Write(json, ref offset);

            return WriteData(this._nfcDevice, MessageTransmitAddress, data);
        }

        /// <summary>
        /// Writes one frame into a growable buffer and returns a copy of the written bytes.
        /// </summary>
        internal byte[] Serialize(IESeriesRoutedMessage message)
        {
            var writer = new ArrayBufferWriter<byte>();

            this._messageWriter.WriteFrame(message, writer);

            return writer.WrittenMemory.ToArray();
        }

        /// <summary>
        /// Splits a buffer that holds zero or more back-to-back frames into messages, keeping only
        /// the frames that parse.
        /// </summary>
        internal IList<IESeriesRoutedMessage> Deserialize(byte[] data)
        {
            Log.Information($"Data length is {data.Length}");

            var deserialized = new List<IESeriesRoutedMessage>();

            var readerSequence = new ReadOnlySequence<byte>(data);

            while (!readerSequence.IsEmpty)
            {
                // A fresh message each iteration, since ReadFrame fills it by reference and a
                // filled one is kept in the list.
                var temp = ESeriesRoutedMessageFactory.Create();
                    
                if (this._messageReader.ReadFrame(readerSequence, out var consumed, out _, ref temp, out var exception))
                {
                    // Numeric enumeration values in the parsed message are resolved before the
                    // message is added.
                    EnumerationResolver.ResolveNumerals(this._enumResolver, temp);
                    deserialized.Add(temp);

                    temp = ESeriesRoutedMessageFactory.Create();
                }
                else
                {
                    // A frame that fails to parse is logged and skipped; when the reader reports
                    // consumed bytes, parsing resumes after them.
                    Log.Error(exception?.Message);

                    // A reader that consumed nothing cannot frame the rest of the buffer.
                    if (consumed.Equals(readerSequence.Start))
                    {
                        break;
                    }
                }

                // Drops the bytes the reader took, so the loop ends once the whole buffer has been
                // used.
                readerSequence = readerSequence.Slice(consumed);
            }

            return deserialized;
        }

        /// <summary>
        /// Reads the tag's system file through the instance's device: the first 2 bytes give the
        /// file length, then the whole file is read and mapped onto SystemFile. Returns true only
        /// when the selection and both reads succeed; any exception gives false.
        /// </summary>
        public bool VerifySystemFile()
        {
            try
            {
                if (SelectSystemFile(this._nfcDevice))
                {
                    if (BinaryRead(this._nfcDevice, 0x0000, 0x0002, out var systemFileLength))
                    {
                        var headerLength = systemFileLength.ToUInt16();

                        if (BinaryRead(this._nfcDevice, 0x0000, headerLength, out var systemFileData))
                        {
                            var starStructure = systemFileData.ToStruct<SystemFile>();

                            var buffer = starStructure.UID;
                            var writer = BytesToHexString(buffer, 0x0000, 0x0000);

                            return true;
                        }
                    }
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes each byte as two lowercase hex digits, starting at offset; e.g. {0x0A, 0xFF}
        /// gives "0aff". A length of 0 means bytes.Length.
        /// </summary>
        public static string BytesToHexString(byte[] bytes, int offset = 0, int length = 0)
        {
            if (length == 0)
            {
                length = bytes.Length;
            }

            var hexString = new System.Text.StringBuilder(length * 2);

            for (int i = 0; i < length; i++)
            {
                hexString.AppendFormat("{0:x2}", bytes[i + offset]);
            }

            return hexString.ToString();
        }

        /// <summary>
        /// Each attempt repeats the whole sequence from tag selection, so a failure at any step
        /// restarts the session instead of resuming it. The NDEF length is saved, set to zero while
        /// the payload is written and put back afterwards, as in the NFC Forum Type 4 Tag update
        /// procedure, so the length field never covers partly written data. Returns false once all
        /// attempts fail.
        /// </summary>
        internal static bool WriteData(INfcDevice device, ushort address, byte[] data)
        {
            var success = false;

            for (var i = 0; (i < NfcRetries) && !success; i++)
            {
                // Wait a little to try again, as needed..
                var delay = NfcRetryDelayMilliseconds[i];

                if (delay > 0)
                {
                    Thread.Sleep(delay);
                }

                if (!SelectTag(device))
                {
                    Log.Warning("Unable to select tag");

                    // Need to try again
                    continue;
                }

                if (!ConfirmUID(device))
                {
                    Log.Warning("Unable to confirm UID");

                    // Need to try again, as we're probably in a bad state
                    continue;
                }

                if (!SelectNDef(device))
                {
                    Log.Warning("Unable to select NDef");

                    // Need to try again
                    continue;
                }

                if (!VerifyReadPassword(device))
                {
                    Log.Warning("Unable to verify read password");

                    // Need to try again
                    continue;
                }

                if (!ReadNDef(device))
                {
                    Log.Warning("Unable to read NDef");

                    // Need to try again
                    continue;
                }

                // These 2 saved bytes are written back by RestoreNDefLength after the payload.
                if (!GetNDefLength(device, out var ndefLength))
                {
                    Log.Warning("Unable to get NDef length");

                    // Need to try again
                    continue;
                }

                if (!VerifyWritePassword(device))
                {
                    Log.Warning("Unable to verify write password");

                    // Need to try again
                    continue;
                }

                // Zeroing happens after the write password check and before the payload write;
                // RestoreNDefLength undoes it once the payload is in place.
                if (!ClearNDefLength(device))
                {
                    Log.Warning("Unable to clear NDef length");

                    // Need to try again
                    continue;
                }

                if (!BinaryWrite(device, address, data))
                {
                    Log.Warning("Unable to write binary data");

                    // Need to try again
                    continue;
                }

                if (!RestoreNDefLength(device, ndefLength))
                {
                    Log.Warning("Unable to restore NDef length");

                    // Need to try again
                    continue;
                }

                // We're here, all done
                success = true;

                break;

            }

            return success;
        }

        /// <summary>
        /// Runs the same session setup as WriteData, then reads length bytes at address. With
        /// length 0, the first 4 bytes at address are read as a little-endian length: e.g. a prefix
        /// of 300 at 0x0C00 moves the read to 0x0C04 and fetches 246 then 54 bytes. After a
        /// prefixed read the prefix is overwritten with zeros. data is null when no buffer was
        /// allocated.
        /// </summary>
        internal static bool ReadData(INfcDevice device, ushort address, ushort length, out byte[] data)
        {
            var success = false;
            data = null;

            for (var i = 0; (i < NfcRetries) && !success; i++)
            {
                // Wait a little to try again, as needed..
                var delay = NfcRetryDelayMilliseconds[i];

                if (delay > 0)
                {
                    Thread.Sleep(delay);
                }

                if (!SelectTag(device))
                {
                    Log.Warning("Unable to select tag");

                    // Need to try again
                    continue;
                }

                if (!ConfirmUID(device))
                {
                    Log.Warning("Unable to confirm UID");

                    // Need to try again, as we're probably in a bad state
                    continue;
                }

                if (!SelectNDef(device))
                {
                    Log.Warning("Unable to select NDef");

                    // Need to try again
                    continue;
                }

                if (!VerifyReadPassword(device))
                {
                    Log.Warning("Unable to verify read password");

                    // Need to try again
                    continue;
                }

                if (!ReadNDef(device))
                {
                    Log.Warning("Unable to read NDef");

                    // Need to try again
                    continue;
                }

                var readSuccessful = true;
                var clearReadLength = 0U;

                if (length == 0)
                {
                    if (ExtendedBinaryRead(device, address, sizeof(int), out var lengthBytes))
                    {
                        // The 32-bit prefix is narrowed to 16 bits to become the read length.
                        clearReadLength = (ushort)lengthBytes.ToUInt32(true);
                        length = (ushort)clearReadLength;
                        address = (ushort)(address + sizeof(int));
                        Log.Information($"Length is now {length}");
                    }
                    else
                    {
                        readSuccessful = false;
                        continue;
                    }
                }

                if (readSuccessful)
                {
                    // A length of 8192 or more allocates nothing and leaves success false, so the
                    // loop makes another attempt.
                    if (length < TotalNfcMemorySize)
                    {
                        data = new byte[length];

                        success = true;

                        var remainingLength = data.Length;
                        Log.Information($"Remaining length is {remainingLength}");

                        ushort offset = 0;

                        // Every chunk is attempted even after one fails; a failed chunk leaves
                        // zeros in its part of data and makes success false, which triggers
                        // another attempt.
                        while (remainingLength > 0)
                        {
                            var bytesToRead = (ushort)Math.Min(remainingLength, MaxReadChunkSize);

                            if (ExtendedBinaryRead(device, (ushort)(address + offset), bytesToRead, out var messageBytes))
                            {
                                Buffer.BlockCopy(messageBytes, 0, data, offset, bytesToRead);
                            }
                            else
                            {
                                success = false;
                            }

                            remainingLength -= bytesToRead;
                            offset += bytesToRead;
                        }
                    }

                    // Only a prefixed read clears the prefix: address was advanced by 4, so
                    // address - 4 points back at it.
                    if ((clearReadLength != 0) && VerifyWritePassword(device))
                    {
                        var lengthBytes = new byte[4];
                        BinaryWrite(device, (ushort)(address - (ushort)4), lengthBytes);
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// ISO 7816-4 SELECT (instruction 0xA4) by application identifier; it succeeds when the
        /// response status is success.
        /// </summary>
        internal static bool SelectTag(INfcDevice device)
        {
            var command = Apdu.CreateCommand(0x00, 0xA4, 0x04, 0x00,
                new byte[] { 0xD2, 0x76, 0x00, 0x00, 0x85, 0x01, 0x01 });

            return SendApdu(device, command);
        }

        /// <summary>
        /// SELECT by file identifier with P2 0x0C, which in ISO 7816-4 asks for no response data;
        /// later reads and writes at offset 0 act on this file.
        /// </summary>
        internal static bool SelectNDef(INfcDevice device)
        {
            var command = Apdu.CreateCommand(0x00, 0xA4, 0x00, 0x0C,
                new byte[] { 0x00, 0x01 });

            return SendApdu(device, command);
        }

        /// <summary>
        /// Same SELECT form as SelectNDef with a different file identifier; BinaryRead calls that
        /// follow read the system file.
        /// </summary>
        internal static bool SelectSystemFile(INfcDevice device)
        {
            var command = Apdu.CreateCommand(0x00, 0xA4, 0x00, 0x0C, new byte[] { 0xE1, 0x01 });

            return SendApdu(device, command);
        }

        /// <summary>
        /// Succeeds when the system file can be selected and read in full, using its first 2 bytes
        /// as its length.
        /// </summary>
        internal static bool ConfirmUID(INfcDevice device)
        {
            var success = false;

            if (SelectSystemFile(device))
            {
                if (BinaryRead(device, 0x0000, 0x0002, out var systemFileLength))
                {
                    var headerLength = systemFileLength.ToUInt16();

                    if (BinaryRead(device, 0x0000, headerLength, out var systemFileData))
                    {
                        var starStructure = systemFileData.ToStruct<SystemFile>();

                        var tempTag = starStructure.UID.ToHexString();
                        success = true;
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// Reads a SystemInfo-sized block at offset 0 of the file the tag currently has selected;
        /// if the read fails, a default SystemInfo is returned.
        /// </summary>
        public SystemInfo ReadNDefInfo()
        {
            var starStructure = new SystemInfo();

            var headerLength = Marshal.SizeOf<SystemInfo>();

            if (ExtendedBinaryRead(this._nfcDevice, 0x0000, (ushort)headerLength, out var ndefSystemFile))
            {
                starStructure = ndefSystemFile.ToStruct<SystemInfo>();

                Log.Information($"Returned {starStructure.SerialNumber}");

                return starStructure;
            }

            return starStructure;
        }

        /// <summary>
        /// Works as a readability check in the session sequence: true when the SystemInfo-sized
        /// header at offset 0 of the selected NDEF file can be read.
        /// </summary>
        internal static bool ReadNDef(INfcDevice device)
        {
            var success = false;

            var headerLength = Marshal.SizeOf<SystemInfo>();
            if (ExtendedBinaryRead(device, 0x0000, (ushort)headerLength, out var ndefSystemFile))
            {
                var starStructure = ndefSystemFile.ToStruct<SystemInfo>();

                success = true;
            }

            return success;
        }

        /// <summary>
        /// Reads the first 2 bytes of the selected NDEF file, which hold its length.
        /// </summary>
        internal static bool GetNDefLength(INfcDevice device, out byte[] ndefLength)
        {
            return ExtendedBinaryRead(device, 0x0000, sizeof(ushort), out ndefLength);
        }

        internal static bool ClearNDefLength(INfcDevice device)
        {
            return BinaryWrite(device, 0x0000, new byte[] { 0x00, 0x00 });
        }

        /// <summary>
        /// A saved length of zero is written back as 0x00, 0x40 instead, so a write never leaves
        /// the length field at zero. The caller's array is changed in place.
        /// </summary>
        internal static bool RestoreNDefLength(INfcDevice device, byte[] ndefLength)
        {
            if (ndefLength[0] == 0x00 && ndefLength[1] == 0x00)
            {
                ndefLength[1] = 0x40;
            }

            return BinaryWrite(device, 0x0000, ndefLength);
        }

        /// <summary>
        /// Always succeeds; no read password command is sent.
        /// </summary>
        internal static bool VerifyReadPassword(INfcDevice device)
        {
            // Default to "success" if not enabled
            return true;
        }

        /// <summary>
        /// ISO 7816-4 VERIFY (instruction 0x20) with P2 0x02 carrying PasswordBytes; its status
        /// decides whether the following writes go ahead.
        /// </summary>
        internal static bool VerifyWritePassword(INfcDevice device)
        {
            return SendApdu(device, Apdu.CreateCommand(0x00, 0x20, 0x00, 0x02, PasswordBytes));
        }

        /// <summary>
        /// READ BINARY (0xB0): the offset becomes P1-P2 and length gives the expected response
        /// size; the response data comes back through data.
        /// </summary>
        internal static bool BinaryRead(INfcDevice device, ushort offset, ushort length, out byte[] data)
        {
            var command = Apdu.CreateCommand(0x00, 0xB0, offset.GetBytes(), null, length);

            return SendApdu(device, command, out data);
        }

        /// <summary>
        /// Same as BinaryRead but with class byte 0xA2; ReadData and the NDEF header reads use this
        /// form.
        /// </summary>
        internal static bool ExtendedBinaryRead(INfcDevice device, ushort offset, ushort length, out byte[] data)
        {
            var command = Apdu.CreateCommand(0xA2, 0xB0, offset.GetBytes(), null, length);

            return SendApdu(device, command, out data);
        }

        /// <summary>
        /// Splits data into UPDATE BINARY (0xD6) commands of at most 32 bytes and advances the
        /// target offset by each chunk. It stops at the first failed chunk, so the earlier chunks
        /// stay written. Empty data sends nothing and returns true.
        /// </summary>
        internal static bool BinaryWrite(INfcDevice device, ushort offset, byte[] data)
        {
            var remainingBytes = data.Length;

            var srcOffset = 0;

            while (remainingBytes > 0)
            {
                var bytesToWrite = Math.Min(remainingBytes, MaxWriteChunkSize);

                var bytes = data.ReadBytes(ref srcOffset, bytesToWrite);

                var command = Apdu.CreateCommand(0x00, 0xD6, offset.GetBytes(), bytes);

                var success = SendApdu(device, command);

                remainingBytes -= bytesToWrite;
                offset += (ushort)bytesToWrite;

                if (!success)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Every command path ends here: a null device or a thrown exception gives false with a
        /// null response, and otherwise the result is the response's success status.
        /// </summary>
        internal static bool SendApdu(INfcDevice device, byte[] command, out Apdu.Response response)
        {
            try
            {
                if (device == null)
                {
                    response = null;
                    return false;
                }

                response = device.Transceive(command);
                Log.Information($"Apdu Response Success: {response.IsSuccess()}");
                return response.IsSuccess();
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Unable to send APDU");

                response = null;
                return false;
            }
        }

        /// <summary>
        /// response is null when no reply was obtained, so responseData can be null.
        /// </summary>
        internal static bool SendApdu(INfcDevice device, byte[] command, out byte[] responseData)
        {
            var success = SendApdu(device, command, out Apdu.Response response);

            responseData = response?.Data;

            return success;
        }

        /// <summary>
        /// Used for commands whose response data is not needed.
        /// </summary>
        internal static bool SendApdu(INfcDevice device, byte[] command)
        {
            return SendApdu(device, command, out byte[] _);
        }
    }
}
