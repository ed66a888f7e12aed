/*
 * Tests that check how Packer, Unpacker and Sizer agree on the byte layout of members. Packer
 * writes chosen members into bytes or a caller's stream, Unpacker reads bytes back into an
 * existing object in the order of its Take and Skip calls, and Sizer must predict the width Packer
 * writes. Several small helper types here shape those layouts: an ISerializer with its own
 * encoding, a class whose initial values set the sizes, and a stream that returns one byte per
 * read.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using SyveVik.Devices.Serialization;

namespace Utility.Tests
{
    /// <summary>
    /// 006 pack/unpack rules: what Packer writes, Unpacker and Sizer must agree with.
    /// </summary>
    public class SerializationTests
    {
        public sealed class Frame
        {
            public byte Kind;
            public string Text;
            public ushort[] Samples;
            public Tail End;
        }

        /// <summary>
        /// Custom member encoding: the stored byte is Marker XOR 0xFF, so Marker 1 is written as
        /// 0xFE, and reading applies the same XOR to get 1 back.
        /// </summary>
        public sealed class Tail : ISerializer
        {
            public byte Marker { get; set; }

            public void Serialize(Stream stream) => stream.WriteByte((byte)(Marker ^ 0xFF));

            public void Deserialize(Stream stream) => Marker = (byte)(stream.ReadByte() ^ 0xFF);
        }

        public sealed class Preset
        {
            public string Code { get; set; } = new string(' ', 3);
            public int[] Values { get; set; } = new int[2];
            /// <summary>
            /// Derived from Values, so it has no storage of its own.
            /// </summary>
            public int Count => Values.Length;
            public byte Flags;
        }

        [Fact]
        public void PackIntoCallerStream_ReturnsOnlyWhatThisPackerWrote()
        {
            // The stream already holds one byte (0xEE) before packing, so the test can tell this
            // packer's output from earlier content.
            using var stream = new MemoryStream();
            stream.WriteByte(0xEE);

            using var packer = new Packer<Frame>(new Frame { Kind = 7, End = new Tail { Marker = 1 } }, stream);
            var packed = packer.Add(f => f.Kind).Add(f => f.End).Pack();

            // Kind 7 is written as is and Tail's Marker 1 as 1 XOR 0xFF = 0xFE; the 0xEE byte is
            // left out of the result.
            Assert.Equal(new byte[] { 7, 0xFE }, packed);
            Assert.Equal(2, packer.CurrentSize);
            // Packing appends after the existing byte without truncating the stream: 1 + 2 = 3.
            Assert.Equal(3, stream.Length);
        }

        [Fact]
        public void SerializerMemberThatFails_FailsThePack()
        {
            using var packer = new Packer<Frame>(new Frame { Kind = 7, End = new Tail() }, 1);

            // The test expects the exception from the Add chain itself, not from a later Pack
            // call.
            Assert.Throws<NotSupportedException>(() => packer.Add(f => f.Kind).Add(f => f.End));
        }

        [Fact]
        public void LengthPrefixedMembers_TakeWithFactoryThenFill()
        {
            // Each member has a one-byte length prefix: 2 then "hi", then 2 then two ushorts read
            // little-endian (0x34,0x12 gives 0x1234, 0x01,0x00 gives 1).
            var bytes = new byte[] { 2, (byte)'h', (byte)'i', 2, 0x34, 0x12, 0x01, 0x00 };
            var frame = new Frame();

            using (var unpacker = new Unpacker<Frame>(frame, bytes))
            {
                // The two-type Take reads the prefix as a byte through read and builds an instance
                // of that length. The plain Take that follows fills that instance, so each pair
                // must stay in this order.
                unpacker
                    .Take<string, byte>(f => f.Text, read => new string(' ', read(null)))
                    .Take(f => f.Text)
                    .Take<ushort[], byte>(f => f.Samples, read => new ushort[read(null)])
                    .Take(f => f.Samples);

                // All 8 bytes are consumed, so no prefix byte is read twice or skipped.
                Assert.Equal(bytes.Length, unpacker.StreamIndex);
            }

            Assert.Equal("hi", frame.Text);
            Assert.Equal(new ushort[] { 0x1234, 1 }, frame.Samples);
        }

        [Fact]
        public void TakeWithFixedCount_FillsStringAndArrayMembers()
        {
            var bytes = new byte[] { (byte)'h', (byte)'i', 0x34, 0x12, 0x01, 0x00 };
            var frame = new Frame();

            using (var unpacker = new Unpacker<Frame>(frame, bytes))
                unpacker.Take(f => f.Text, 2).Take(f => f.Samples, 2);

            Assert.Equal("hi", frame.Text);
            Assert.Equal(new ushort[] { 0x1234, 1 }, frame.Samples);

            // A caller's stream that hands over one byte per Read, as a network stream may.
            var trickled = new Frame();
            // The same six bytes arrive one at a time, so Unpacker must keep reading until each
            // member's full count is in.
            using (var unpacker = new Unpacker<Frame>(trickled, new TricklingStream(bytes)))
                unpacker.Take(f => f.Text, 2).Take(f => f.Samples, 2);

            Assert.Equal("hi", trickled.Text);
            Assert.Equal(new ushort[] { 0x1234, 1 }, trickled.Samples);
        }

        private sealed class TricklingStream : MemoryStream
        {
            public TricklingStream(byte[] bytes) : base(bytes) { }

            /// <summary>
            /// Caps every read at one byte, however many the caller asks for.
            /// </summary>
            public override int Read(byte[] buffer, int offset, int count) => base.Read(buffer, offset, Math.Min(count, 1));
        }

        public enum Signed : sbyte { Minus = -1 }

        [Fact]
        public void NegativeSbyteEnum_PacksAsItsBitPatternAndReadsBack()
        {
            byte[] packed;
            using (var packer = new Packer<Box<Signed>>(new Box<Signed> { V = Signed.Minus }))
                packed = packer.Add(b => b.V).Pack();

            var target = new Box<Signed>();
            using (var unpacker = new Unpacker<Box<Signed>>(target, packed))
                unpacker.Take(b => b.V);

            // An sbyte enum of -1 is written as its two's-complement byte 0xFF and read back as
            // Minus.
            Assert.Equal(new byte[] { 0xFF }, packed);
            Assert.Equal(Signed.Minus, target.V);
        }

        [Fact]
        public void SkipMember_ConsumesItsBytesAndLeavesItUnchanged()
        {
            var frame = new Frame { Text = "abcd", Samples = new ushort[1] };
            // Four ASCII bytes for Text, then 9,0 for one ushort, then 5 for Kind.
            var bytes = Encoding.ASCII.GetBytes("wxyz").Concat(new byte[] { 9, 0, 5 }).ToArray();

            using var unpacker = new Unpacker<Frame>(frame, bytes);
            // Skip sizes each member from its current value: "abcd" takes 4 bytes and one ushort
            // takes 2. Kind then reads the seventh byte, 5, and Text keeps "abcd".
            unpacker.Skip(f => f.Text).Skip(f => f.Samples).Take(f => f.Kind);

            Assert.Equal("abcd", frame.Text);
            Assert.Equal((byte)5, frame.Kind);
        }

        [Fact]
        public void ReadObjectOfClass_SizesStringsAndArraysByTheirInitialValues()
        {
            // The source's sizes match Preset's initial values, a 3-character Code and 2 ints.
            // Those are the only sizes Unpacker can take from a new Preset, since target.Inner
            // starts as null.
            var source = new Preset { Code = "E45", Values = new[] { -1, 300 }, Flags = 5 };
            byte[] packed;
            using (var packer = new Packer<Holder>(new Holder { Inner = source }))
                packed = packer.Add(h => h.Inner).Pack();

            var target = new Holder();
            using (var unpacker = new Unpacker<Holder>(target, packed))
                unpacker.Take(h => h.Inner);

            Assert.Equal("E45", target.Inner.Code);
            Assert.Equal(new[] { -1, 300 }, target.Inner.Values);
            Assert.Equal((byte)5, target.Inner.Flags);
        }

        public sealed class Holder
        {
            public Preset Inner;
        }

        public sealed class Box<T>
        {
            public T V;
        }

        /// <summary>
        /// Packs the value as the only member of a Box and requires Sizer's width for the bare
        /// value to equal the packed length, naming the type in the failure message.
        /// </summary>
        private static void AssertSizerMatchesPacker<T>(T value)
        {
            using var packer = new Packer<Box<T>>(new Box<T> { V = value });
            var packed = packer.Add(b => b.V).Pack().Length;
            Assert.True(Sizer.GetSize(value) == packed, $"{typeof(T).Name}: Sizer {Sizer.GetSize(value)}, packed {packed}");
        }

        [Fact]
        public void Sizer_GivesThePackedWidthOfEveryPrimitiveAndString()
        {
            AssertSizerMatchesPacker((byte)1);
            AssertSizerMatchesPacker((sbyte)-1);
            AssertSizerMatchesPacker((short)1);
            AssertSizerMatchesPacker((ushort)1);
            AssertSizerMatchesPacker(1);
            AssertSizerMatchesPacker(1u);
            AssertSizerMatchesPacker(1L);
            AssertSizerMatchesPacker(1ul);
            AssertSizerMatchesPacker(1f);
            AssertSizerMatchesPacker(1d);
            AssertSizerMatchesPacker(true);
            AssertSizerMatchesPacker('a');
            // A string with a non-ASCII character, so Sizer must count it the same way Packer
            // encodes it.
            AssertSizerMatchesPacker("\u00e91");
            AssertSizerMatchesPacker(new JobTests.Position { X = 1 });
        }
    }
}
