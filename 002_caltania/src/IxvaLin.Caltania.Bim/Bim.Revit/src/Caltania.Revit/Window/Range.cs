/*
 * Pairs two IndexValue positions as a half-open range and resolves them to an offset and a length
 * for a given sequence length. Equality and hashing compare the encoded ends. So 0..10 and 0..^0
 * are different values, even though both cover the same span of ten elements.
 */
namespace Caltania.Ranges
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;

    [ExcludeFromCodeCoverage]
    internal readonly struct IndexRange : IEquatable<IndexRange>
    {
        public IndexValue Start { get; }

        public IndexValue End { get; }

        public IndexRange(IndexValue start, IndexValue end)
        {
            Start = start;
            End = end;
        }

        public override bool Equals([System.Diagnostics.CodeAnalysis.NotNullWhen(true)] object? value)
        {
            if (value is IndexRange range && range.Start.Equals(Start))
            {
                return range.End.Equals(End);
            }

            return false;
        }

        public bool Equals(IndexRange other)
        {
            if (other.Start.Equals(Start))
            {
                return other.End.Equals(End);
            }

            return false;
        }

        public override int GetHashCode()
        {
            return HashCombiner.Combine(Start.GetHashCode(), End.GetHashCode());
        }

        public override string ToString()
        {
            return Start.ToString() + ".." + End.ToString();
        }

        public static IndexRange StartingAt(IndexValue start)
        {
            return new IndexRange(start, IndexValue.End);
        }

        public static IndexRange EndingAt(IndexValue end)
        {
            return new IndexRange(IndexValue.Start, end);
        }

        /// <summary>
        /// Start to ^0, which GetOffsetAndLength resolves to (0, length).
        /// </summary>
        public static IndexRange All => new IndexRange(IndexValue.Start, IndexValue.End);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public (int Offset, int Length) GetOffsetAndLength(int length)
        {
            int offset;
            IndexValue start = Start;
            if (start.IsFromEnd)
            {
                offset = length - start.Value;
            }
            else
            {
                offset = start.Value;
            }

            int num;
            IndexValue end = End;
            if (end.IsFromEnd)
            {
                // A from-end end resolves as length minus n. For length 10, 2..^3 gives offset 2
                // and end 7, so the pair is (2, 5).
                num = length - end.Value;
            }
            else
            {
                num = end.Value;
            }

            // Casting to uint turns negatives into huge values, so these two compares catch an end
            // past length, negative results and a start after the end. With length 10, ^12.. gives
            // offset -2 and throws.
            if ((uint)num > (uint)length || (uint)offset > (uint)num)
            {
                RangeThrowHelper.ThrowInvalidRange();
            }

            return (offset, num - offset);
        }

        private static class HashCombiner
        {
            public static int Combine(int first, int second)
            {
                // Rotates first left by 5 bits, adds first, then XORs in second, so swapped ends
                // usually hash differently.
                return (((first << 5) | (int)((uint)first >> 27)) + first) ^ second;
            }
        }

        private static class RangeThrowHelper
        {
            [System.Diagnostics.StackTraceHidden]
            public static void ThrowInvalidRange()
            {
                throw new ArgumentOutOfRangeException("length");
            }
        }
    }
}
