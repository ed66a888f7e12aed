/*
 * Exact-match specifications for bool, char, integer, floating-point, decimal and Guid values.
 * Each struct stores one value at construction. Integer, char and bool items are compared with ==,
 * and float, double, decimal and Guid items are compared with Equals. Because they are structs, a
 * default instance compares against the type's default value.
 */
using System;

namespace SyveVik.Devices.Utility.Validation.Primitives
{
    public struct BooleanSpecification
        : ISpecification<bool>
    {
        private readonly bool _value;

        public BooleanSpecification(bool value)
        {
            _value = value;
        }

        /// <summary>
        /// With _value set to false, this matches only false items, so it can serve as a negation
        /// check.
        /// </summary>
        public bool Matches(bool item) => item == _value;
    }

    public struct CharSpecification
        : ISpecification<char>
    {
        private readonly char _value;

        public CharSpecification(char value)
        {
            _value = value;
        }

        /// <summary>
        /// Compares UTF-16 code units exactly, so 'a' does not match 'A'.
        /// </summary>
        public bool Matches(char item) => item == _value;
    }

    public struct UInt8Specification
        : ISpecification<byte>
    {
        private readonly byte _value;

        public UInt8Specification(byte value)
        {
            _value = value;
        }

        public bool Matches(byte item) => item == _value;
    }

    public struct Int8Specification
        : ISpecification<sbyte>
    {
        private readonly sbyte _value;

        public Int8Specification(sbyte value)
        {
            _value = value;
        }

        public bool Matches(sbyte item) => item == _value;
    }

    public struct UIn16Specification
        : ISpecification<ushort>
    {
        private readonly ushort _value;

        public UIn16Specification(ushort value)
        {
            _value = value;
        }

        public bool Matches(ushort item) => item == _value;
    }

    public struct UIn32Specification
        : ISpecification<uint>
    {
        private readonly uint _value;

        public UIn32Specification(uint value)
        {
            _value = value;
        }

        public bool Matches(uint item) => item == _value;
    }

    public struct Int32Specification
        : ISpecification<int>
    {
        private readonly int _value;

        public Int32Specification(int value)
        {
            _value = value;
        }

        /// <summary>
        /// The type does not widen: a long value must be cast to int before it can be checked, and
        /// the cast can truncate it.
        /// </summary>
        public bool Matches(int item) => item == _value;
    }

    public struct UIn64Specification
        : ISpecification<ulong>
    {
        private readonly ulong _value;

        public UIn64Specification(ulong value)
        {
            _value = value;
        }

        public bool Matches(ulong item) => item == _value;
    }

    public struct Int64Specification
        : ISpecification<long>
    {
        private readonly long _value;

        public Int64Specification(long value)
        {
            _value = value;
        }

        public bool Matches(long item) => item == _value;
    }

    public struct Float32Specification
        : ISpecification<float>
    {
        private readonly float _value;

        public Float32Specification(float value)
        {
            _value = value;
        }

        /// <summary>
        /// float.Equals differs from == in that NaN equals NaN, so a specification built from
        /// float.NaN matches a NaN item. 0.0f and -0.0f still match each other.
        /// </summary>
        public bool Matches(float item) => item.Equals(_value);
    }

    public struct Float64Specification
        : ISpecification<double>
    {
        private readonly double _value;

        public Float64Specification(double value)
        {
            _value = value;
        }

        /// <summary>
        /// As in the float case, a NaN value matches a NaN item, which item == _value would reject.
        /// </summary>
        public bool Matches(double item) => item.Equals(_value);
    }

    public struct DecimalSpecification
        : ISpecification<decimal>
    {
        private readonly decimal _value;

        public DecimalSpecification(decimal value)
        {
            _value = value;
        }

        /// <summary>
        /// decimal.Equals compares numeric value and ignores scale, so a specification of 1.0m
        /// matches 1.00m.
        /// </summary>
        public bool Matches(decimal item) => item.Equals(_value);
    }

    public struct GuidSpecification
        : ISpecification<Guid>
    {
        private readonly Guid _value;

        public GuidSpecification(Guid value)
        {
            _value = value;
        }

        /// <summary>
        /// Guid.Equals compares the full 128-bit value, so the text format the Guid was parsed from
        /// plays no part.
        /// </summary>
        public bool Matches(Guid item) => item.Equals(_value);
    }
}
