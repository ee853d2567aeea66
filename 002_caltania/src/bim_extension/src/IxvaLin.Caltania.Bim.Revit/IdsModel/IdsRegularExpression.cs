/*
 * Represents sets of Unicode code points as inclusive ranges kept sorted, non-overlapping and
 * non-adjacent in a flat array of start and end pairs. From normalises any list of ranges, and
 * Union and FromBounds route through it. Complement works relative to 0..0x10FFFF. Intersect and
 * Subtract are built from Complement and Union, and Contains binary-searches the starts.
 */
using System;
using System.Collections.Generic;

namespace App.Xml;

internal sealed class RangeSet
{
    public const int MaxCodePoint = 0x10FFFF;
    /// <summary>
    /// The layout is [start0, end0, start1, end1, …]; e.g. {1–6, 9} is stored as [1, 6, 9, 9].
    /// </summary>
    private readonly int[] ranges;

    private RangeSet(int[] ranges)
    {
        this.ranges = ranges;
    }

    public int RangeCount => ranges.Length / 2;

    public bool IsEmpty => ranges.Length == 0;

    public int GetStart(int index) => ranges[2 * index];

    public int GetEnd(int index) => ranges[(2 * index) + 1];

    public static RangeSet Single(int codePoint) => new(new[] { codePoint, codePoint });

    public static RangeSet Create(int lower, int upper)
    {
        // Reversed bounds give Empty rather than an exception.
        return lower <= upper ? new RangeSet(new[] { lower, upper }) : Empty;
    }

    /// <summary>
    /// Reads pairs two at a time, drops reversed pairs and ignores an odd trailing value.
    /// </summary>
    public static RangeSet FromBounds(IReadOnlyList<int> pairs)
    {
        var ranges = new List<(int Lower, int Upper)>(pairs.Count / 2);
        for (var index = 0; index + 1 < pairs.Count; index += 2)
        {
            if (pairs[index] <= pairs[index + 1])
            {
                ranges.Add((pairs[index], pairs[index + 1]));
            }
        }

        return From(ranges);
    }

    private static RangeSet From(List<(int Lower, int Upper)> ranges)
    {
        if (ranges.Count == 0)
        {
            return Empty;
        }

        // Sorting by lower then upper lets one pass merge ranges that overlap or touch, because
        // nextLower <= upper + 1. For example, (4,6), (1,3), (9,9) becomes [1, 6, 9, 9].
        ranges.Sort(static (a, b) => a.Lower == b.Lower ? a.Upper.CompareTo(b.Upper) : a.Lower.CompareTo(b.Lower));
        var packed = new List<int>(ranges.Count * 2);
        var lower = ranges[0].Lower;
        var upper = ranges[0].Upper;
        for (var index = 1; index < ranges.Count; index++)
        {
            var (nextLower, nextUpper) = ranges[index];
            if (nextLower <= upper + 1)
            {
                upper = Math.Max(upper, nextUpper);
            }
            else
            {
                packed.Add(lower);
                packed.Add(upper);
                lower = nextLower;
                upper = nextUpper;
            }
        }

        packed.Add(lower);
        packed.Add(upper);
        return new RangeSet(packed.ToArray());
    }

    public static readonly RangeSet Empty = new(Array.Empty<int>());
    public static readonly RangeSet Full = new(new[] { 0, MaxCodePoint });

    /// <summary>
    /// Finds the last range whose start is at most codePoint, then checks its end. With [1, 6, 9,
    /// 9] and 7, high stops at 0 and 7 &gt; 6, so the result is false.
    /// </summary>
    public bool Contains(int codePoint)
    {
        var low = 0;
        var high = RangeCount - 1;
        while (low <= high)
        {
            var mid = (low + high) >> 1;
            if (GetStart(mid) <= codePoint)
            {
                low = mid + 1;
            }
            else
            {
                high = mid - 1;
            }
        }

        return high >= 0 && codePoint <= GetEnd(high);
    }

    public RangeSet Union(RangeSet other)
    {
        if (IsEmpty)
        {
            return other;
        }

        if (other.IsEmpty)
        {
            return this;
        }

        var ranges = new List<(int Lower, int Upper)>(RangeCount + other.RangeCount);
        for (var index = 0; index < RangeCount; index++)
        {
            ranges.Add((GetStart(index), GetEnd(index)));
        }

        for (var index = 0; index < other.RangeCount; index++)
        {
            ranges.Add((other.GetStart(index), other.GetEnd(index)));
        }

        return From(ranges);
    }

    /// <summary>
    /// Emits the gaps between ranges plus the tail up to MaxCodePoint, so Empty becomes Full. For
    /// example, [1, 6, 9, 9] becomes [0, 0, 7, 8, 10, 0x10FFFF]. The result is already normalised
    /// when the input is, so From is not needed.
    /// </summary>
    public RangeSet Complement()
    {
        var pairs = new List<int>(ranges.Length + 2);
        var next = 0;
        for (var index = 0; index < RangeCount; index++)
        {
            if (GetStart(index) > next)
            {
                pairs.Add(next);
                pairs.Add(GetStart(index) - 1);
            }

            next = GetEnd(index) + 1;
        }

        if (next <= MaxCodePoint)
        {
            pairs.Add(next);
            pairs.Add(MaxCodePoint);
        }

        return new RangeSet(pairs.ToArray());
    }

    /// <summary>
    /// Uses De Morgan: A ∩ B equals the complement of (¬A ∪ ¬B).
    /// </summary>
    public RangeSet Intersect(RangeSet other)
    {
        return Complement().Union(other.Complement()).Complement();
    }

    /// <summary>
    /// A minus B is computed as A ∩ ¬B.
    /// </summary>
    public RangeSet Subtract(RangeSet other)
    {
        return Intersect(other.Complement());
    }
}
