/*
 * Stores a position counted from either the start or the end of a sequence in one int. A
 * non-negative value is a start offset. A from-end position n is stored as its bitwise complement
 * ~n, which is always negative, so the sign alone tells the two kinds apart. Value and GetOffset
 * undo the complement.
 */
namespace Caltania.Ranges
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;

    [ExcludeFromCodeCoverage]
    internal readonly struct IndexValue : IEquatable<IndexValue>
    {
        private readonly int _value;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public IndexValue(int value, bool fromEnd = false)
        {
            if (value < 0)
            {
                IndexThrowHelper.ThrowOutOfRange();
            }

            if (fromEnd)
            {
                // For example, FromEnd 1 stores ~1 = -2, and Value reads back ~(-2) = 1.
                _value = ~value;
            }
            else
            {
                _value = value;
            }
        }

        /// <summary>
        /// Skips the range check, so Start and End can pass encoded values directly. End's -1 is
        /// ~0, the position just past the last element.
        /// </summary>
        private IndexValue(int value)
        {
            _value = value;
        }

        public static IndexValue Start => new IndexValue(0);

        public static IndexValue End => new IndexValue(-1);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IndexValue FromStart(int value)
        {
            if (value < 0)
            {
                IndexThrowHelper.ThrowOutOfRange();
            }

            return new IndexValue(value);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IndexValue FromEnd(int value)
        {
            if (value < 0)
            {
                IndexThrowHelper.ThrowOutOfRange();
            }

            return new IndexValue(~value);
        }

        public int Value
        {
            get
            {
                if (_value < 0)
                {
                    return ~_value;
                }

                return _value;
            }
        }

        public bool IsFromEnd => _value < 0;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int GetOffset(int length)
        {
            int offset = _value;
            if (IsFromEnd)
            {
                // Adding length + 1 undoes the complement against the length. With length 10, ^1
                // (stored as -2) gives -2 + 11 = 9, and ^0 gives 10. Callers check the result
                // against length themselves.
                offset += length + 1;
            }
            return offset;
        }

        public override bool Equals([System.Diagnostics.CodeAnalysis.NotNullWhen(true)] object? value)
        {
            return value is IndexValue index && _value == index._value;
        }

        public bool Equals(IndexValue other)
        {
            return _value == other._value;
        }

        public override int GetHashCode()
        {
            // The hash is the raw encoded value, so 1 and ^1 hash and compare as different.
            return _value;
        }

        public static implicit operator IndexValue(int value)
        {
            return FromStart(value);
        }

        public override string ToString()
        {
            if (IsFromEnd)
            {
                return ToStringFromEnd();
            }

            return ((uint)Value).ToString();
        }

        private string ToStringFromEnd()
        {
            return '^' + Value.ToString();
        }

        private static class IndexThrowHelper
        {
            [System.Diagnostics.StackTraceHidden]
            public static void ThrowOutOfRange()
            {
                throw new ArgumentOutOfRangeException("value", "value must be non-negative");
            }
        }
    }
}
