/*
 * Matches items equal to one stored enum value. The comparison goes through Enum.Equals, which
 * requires the same enum type and the same underlying value.
 */
using System;

namespace SyveVik.Devices.Utility.Validation.Primitives
{
    public readonly struct EnumSpecification<T>
        : ISpecification<T>
        where T : Enum
    {
        private readonly T _match;

        public EnumSpecification(T match)
        {
            _match = match;
        }

        public bool Matches(T item) => _match.Equals(item);
    }
}
