// Stand-in for the phone platform's NFC tag connection (IsoDep) to a unit's or sensor's dual-
// interface NFC tag: an NFC type-4 tag application with a system file (E101) and an 8 KB NDEF file
// (0001). It answers the APDUs ESeriesNfcDevice sends; a frame written at 0x1000 is handed to the
// unit, whose replies it places, length-prefixed, at 0x0C00.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Pelvario.DeviceInstaller.Core.NFC;
using Pelvario.DeviceInstaller.Core.NFC.Messages;
using Pelvario.DeviceInstaller.Services.NFC;

namespace Nfc.Stub
{
    /// <summary>
    /// Answers each APDU under a lock, throwing IOException once IsPresent is false, and dispatches
    /// on the instruction byte to select, read, password check or write over two in-memory files,
    /// giving an error status for any other instruction. Selecting a file needs the application
    /// selected first and clears the password unlock, so writes succeed only after a file select
    /// and then the password, and only into the NDEF file. A two-byte nonzero write at offset 0
    /// hands the length-prefixed frame at the transmit address to the world, appends any replies to
    /// those already pending at the receive address if they fit below the transmit address, and
    /// calls OnReconnected.
    /// </summary>
    public class SimulatedNfcDevice : NfcDevice
    {
        private static readonly byte[] TagApplicationId = { 0xD2, 0x76, 0x00, 0x00, 0x85, 0x01, 0x01 };
        private static readonly byte[] Ok = { 0x90, 0x00 };

        private readonly object _lock = new object();
        private readonly SimulatedWorld _world;
        private readonly byte[] _systemFile;
        private readonly byte[] _ndefFile = new byte[ESeriesNfcDevice.TotalNfcMemorySize];
        private byte[] _selected;
        private bool _applicationSelected;
        private bool _writeUnlocked;

        public SimulatedNfcDevice(SimulatedWorld world, SimulatedNode node)
        {
            _world = world;
            Node = node;

            var systemFile = new SystemFile
            {
                Length = (ushort)Marshal.SizeOf<SystemFile>(),
                RfEnable = 1,
                NDefFileNumber = 1,
                UID = node.TagUid.ToByteArray(),
                MemorySize = ESeriesNfcDevice.TotalNfcMemorySize,
                ProductCode = 0x86,
            };
            _systemFile = ToBytes(systemFile);

            var systemInfo = new SystemInfo { NDefLength = 0x4000, SerialNumber = node.SerialNumber };
            Buffer.BlockCopy(ToBytes(systemInfo), 0, _ndefFile, 0, Marshal.SizeOf<SystemInfo>());
        }

        public SimulatedNode Node { get; }

        /// <summary>
        /// False once the phone is taken away: every APDU then fails as a lost tag does.
        /// </summary>
        public bool IsPresent { get; set; } = true;

        public override Apdu.Response Transceive(byte[] command)
        {
            lock (_lock)
            {
                if (!IsPresent)
                {
                    throw new IOException("Tag was lost");
                }

                return Apdu.Response.Parse(Answer(command));
            }
        }

        private byte[] Answer(byte[] command)
        {
            var ins = command[1];
            var offset = new[] { command[2], command[3] }.ToUInt16();

            switch (ins)
            {
                case 0xA4:
                    return Select(command);
                case 0xB0:
                    return Read(offset, GetLe(command));
                case 0x20:
                    _writeUnlocked = command.Skip(5).SequenceEqual(ESeriesNfcDevice.PasswordBytes);
                    return _writeUnlocked ? Ok : new byte[] { 0x63, 0x00 };
                case 0xD6:
                    return Write(offset, command.Skip(5).Take(command[4]).ToArray());
                default:
                    return new byte[] { 0x6D, 0x00 };
            }
        }

        private byte[] Select(byte[] command)
        {
            var data = command.Skip(5).Take(command[4]).ToArray();

            if (command[2] == 0x04)
            {
                _applicationSelected = data.SequenceEqual(TagApplicationId);
                _selected = null;
                return _applicationSelected ? Ok : new byte[] { 0x6A, 0x82 };
            }

            _selected = !_applicationSelected ? null
                : data.SequenceEqual(new byte[] { 0xE1, 0x01 }) ? _systemFile
                : data.SequenceEqual(new byte[] { 0x00, 0x01 }) ? _ndefFile
                : null;
            _writeUnlocked = false;

            return _selected != null ? Ok : new byte[] { 0x6A, 0x82 };
        }

        private static int GetLe(byte[] command)
        {
            if (command.Length == 5)
            {
                return command[4] == 0 ? 256 : command[4];
            }

            return new[] { command[5], command[6] }.ToUInt16();
        }

        private byte[] Read(int offset, int length)
        {
            if (_selected == null || offset + length > _selected.Length)
            {
                return new byte[] { 0x6B, 0x00 };
            }

            return _selected.GetBytes(offset, length).Concat(Ok).ToArray();
        }

        private byte[] Write(int offset, byte[] data)
        {
            if (_selected != _ndefFile || !_writeUnlocked)
            {
                return new byte[] { 0x69, 0x82 };
            }

            if (offset + data.Length > _ndefFile.Length)
            {
                return new byte[] { 0x6B, 0x00 };
            }

            Buffer.BlockCopy(data, 0, _ndefFile, offset, data.Length);

            // The NDEF length is restored last in every write: a frame waiting at the transmit
            // address is then complete and goes to the unit.
            if (offset == 0 && data.Length == 2 && (data[0] != 0 || data[1] != 0))
            {
                DeliverFrame();
            }

            return Ok;
        }

        private void DeliverFrame()
        {
            var offset = (int)ESeriesNfcDevice.MessageTransmitAddress;
            var length = (int)_ndefFile.GetBytes(offset, 4).ToUInt32(true);

            if (length == 0)
            {
                return;
            }

            var frame = _ndefFile.GetBytes(offset + 4, length);
            Array.Clear(_ndefFile, offset, 4);

            var replies = _world.Receive(Node, frame);

            if (replies.Length > 0)
            {
                var receive = (int)ESeriesNfcDevice.MessageReceiveAddress;
                var pending = (int)_ndefFile.GetBytes(receive, 4).ToUInt32(true);
                var total = pending + replies.Length;

                if (receive + 4 + total <= ESeriesNfcDevice.MessageTransmitAddress)
                {
                    Buffer.BlockCopy(replies, 0, _ndefFile, receive + 4 + pending, replies.Length);
                    var offsetOfLength = receive;
                    _ndefFile.Write(total, ref offsetOfLength, isLittleEndian: true);
                }
            }

            OnReconnected();
        }

        private static byte[] ToBytes<T>(T value) where T : struct
        {
            var bytes = new byte[Marshal.SizeOf<T>()];
            var handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            try
            {
                Marshal.StructureToPtr(value, handle.AddrOfPinnedObject(), false);
            }
            finally
            {
                handle.Free();
            }

            return bytes;
        }
    }
}
