#nullable enable
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;

namespace App.Xml;

/// <summary>
/// Provides the character range sets used for XML names.
/// Also provides cached range sets that are looked up by name.
/// </summary>
internal static class XmlNameCharSets {
    private static readonly ConcurrentDictionary<string, RangeSet> s_categoryCache = 
        new ConcurrentDictionary<string, RangeSet>(StringComparer.Ordinal);
    private static readonly ConcurrentDictionary<string, RangeSet> s_blockCache = 
        new ConcurrentDictionary<string, RangeSet>(StringComparer.Ordinal);

    /// <summary>
    /// Gets the range set of white space characters.
    /// It holds space, tab, line feed and carriage return.
    /// </summary>
    public static readonly RangeSet WhitespaceChars = RangeSet.FromBounds(new ScalarValue.ArraySequence<int>(new int[] {
        (int)0x20, (int)0x20,  // space
        (int)0x09, (int)0x0A,  // tab and new line
        (int)0x0D, (int)0x0D   // carriage return
    }));

    /// <summary>
    /// Gets the range set of characters that can start an XML name.
    /// </summary>
    public static readonly RangeSet NameStartChars = RangeSet.FromBounds(new ScalarValue.ArraySequence<int>(new int[] {
        (int)0x3A, (int)0x3A,  // ':'
        (int)0x41, (int)0x5A,  // 'A'-'Z'
        (int)0x5F, (int)0x5F,  // '_'
        (int)0x61, (int)0x7A,  // 'a'-'z'
        (int)0xC0, (int)0xD6,
        (int)0xD8, (int)0xF6,
        (int)0xF8, (int)0x2FF,
        (int)0x370, (int)0x37D,
        (int)0x37F, (int)0x1FFF,
        (int)0x200C, (int)0x200D, // zero width non-joiner, zero width joiner
        (int)0x2070, (int)0x218F,
        (int)0x2C00, (int)0x2FEF,
        (int)0x3001, (int)0xD7FF,
        (int)0xF900, (int)0xFDCF,
        (int)0xFDF0, (int)0xFFFD
    }));

    /// <summary>
    /// Gets the range set of characters that can appear in an XML name.
    /// </summary>
    public static readonly RangeSet NameChars = RangeSet.FromBounds(new ScalarValue.ArraySequence<int>(new int[] {
        (int)0x2D, (int)0x2D, // -
        (int)0x2E, (int)0x2E, // .
        (int)0x30, (int)0x39, // 0-9
        (int)0x3A, (int)0x3A, // :
        (int)0x41, (int)0x5A, // A-Z
        (int)0x5F, (int)0x5F, // _
        (int)0x61, (int)0x7A, // a-z
        (int)0xB7, (int)0xB7, // middle dot
        (int)0xC0, (int)0xD6,
        (int)0xD8, (int)0xF6,
        (int)0xF8, (int)0x37D,
        (int)0x37F, (int)0x1FFF,
        (int)0x200C, (int)0x200D, // zero width non-joiner, zero width joiner
        (int)0x203F, (int)0x2040, // undertie, character tie
        (int)0x2070, (int)0x218F,
        (int)0x2C00, (int)0x2FEF,
        (int)0x3001, (int)0xD7FF,
        (int)0xF900, (int)0xFDCF,
        (int)0xFDF0, (int)0xFFFD
    }));

    public static RangeSet FromCurrentNames() => ForName(StringTable.CurrentNameKey())!;

    /// <summary>
    /// The union is built once per combined key. Under contention the factory may run more than
    /// once, but only one result is kept.
    /// </summary>
    public static RangeSet FromCurrentNameCache() =>
        s_categoryCache.GetOrAdd(StringTable.CombinedNameKey(), static _ =>
            ForName(StringTable.ComponentName1())!.Union(ForName(StringTable.ComponentName2())!)
                                                  .Union(ForName(StringTable.ComponentName3())!)
                                                  .Union(ForName(StringTable.ComponentName4())!));

    public static RangeSet? ForName(string name) {
        int length = name.Length;
        // Names that are not one or two characters long, or that have an unknown initial, return
        // null and are never cached. A two-letter name with a known initial is cached even when it
        // matches nothing, and it yields the empty set.
        if (length < 1 || length > 2 || StringTable.CategoryInitials().IndexOf(name[0]) < 0)
            return null;
        return s_categoryCache.GetOrAdd(name, BuildForName);
    }

    public static bool IsKnownName(string name) {
        if (name.Length == 1)
            return StringTable.CategoryInitials().IndexOf(name[0]) >= 0;
        // A two-letter name counts only if it is listed in CategoryNames.
        return name.Length == 2 && Array.IndexOf(NameTables.CategoryNames, name) >= 0;
    }

    public static RangeSet? ForSortedName(string name) {
        // The binary search needs SortedNames in ordinal order. SortedRangeOffsets holds one more
        // entry than there are names, so index + 1 is always valid.
        int index = Array.BinarySearch(NameTables.SortedNames, name, StringComparer.Ordinal);
        if (index < 0)
            return null;
        return s_blockCache.GetOrAdd(name, _ => {
            var ranges = new List<int>();
            for (int k = NameTables.SortedRangeOffsets[index]; k < NameTables.SortedRangeOffsets[index + 1]; k++) {
                // Range k stores its low bound at 2k and its high bound at 2k + 1.
                ranges.Add(NameTables.SortedRangeBounds[2 * k]);
                ranges.Add(NameTables.SortedRangeBounds[2 * k + 1]);
            }
            return RangeSet.FromBounds(ranges);
        });
    }

    internal static RangeSet BuildForName(string cat) {
        var blocks = NameTables.CategoryNames;

        // Flags are indexed by category position, which is the value IntervalCategories holds for
        // each interval.
        var cls = new bool[blocks.Length];
        bool foundAny = false;
        for (int i = 0; i < blocks.Length; i++) {
            var b = blocks[i];
            // A one-letter name matches every category sharing that first letter, while a
            // two-letter name needs an exact ordinal match.
            cls[i] = cat.Length == 1 ? b[0] == cat[0] : string.Equals(b, cat, StringComparison.Ordinal);
            foundAny |= cls[i];
        }
        if (!foundAny)
            return RangeSet.Empty;

        // Emit one interval for each interval start that belongs to a matched category.
        var intervals = NameTables.IntervalStarts;
        var intervalIndexToBlock = NameTables.IntervalCategories;
        var retVal = new List<int>();
        for (int j = 0; j < intervals.Length; j++)
            if (cls[intervalIndexToBlock[j]]) {
                // Each interval ends one before the next start, and the last runs to 0x10FFFF. For
                // example, starts 0x41 and 0x5B give 0x41..0x5A.
                var endOfBlock = j + 1 < intervals.Length ? intervals[j + 1] - 1 : 0x01_10_00 - 1;
                retVal.Add(intervals[j]); retVal.Add(endOfBlock);
            }
        return RangeSet.FromBounds(retVal);
    }
}
