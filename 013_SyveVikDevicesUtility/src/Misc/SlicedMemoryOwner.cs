/*
 * Exposes only the first length bytes of another memory owner while keeping ownership of it;
 * Dispose releases the owner and leaves Memory empty.
 */
using System;
using System.Buffers;

namespace SyveVik.Devices.Utility.Misc
{
    public struct SlicedMemoryOwner : IMemoryOwner<byte>
    {
        private IMemoryOwner<byte> _owner;

        public Memory<byte> Memory { get; private set; }

        public SlicedMemoryOwner(IMemoryOwner<byte> owner, int length)
        {
            _owner = owner;
            Memory = _owner.Memory.Slice(0, length);
        }

        public void Dispose()
        {
            _owner?.Dispose();
            _owner = null;
            Memory = Memory<byte>.Empty;
        }
    }
}
