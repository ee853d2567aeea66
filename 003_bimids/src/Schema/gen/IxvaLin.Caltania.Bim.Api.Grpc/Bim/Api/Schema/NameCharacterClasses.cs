/*
 * Builds Unicode code point sets for character classes, looked up either by a one- or two-letter
 * category name or by a block name in the UnicodeTables arrays. Category sets are built by
 * GetCategoryByName and cached in _memberValues, while block sets are cached in _values. Both
 * caches use ordinal keys and GetOrAdd, so under contention a factory may run twice but only one
 * result is kept. GetNameSet unions four category sets under its own cache key.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Resources;

namespace Annotations
{
    internal static class NameCharacterClasses
    {
        #region Static config (readonly)

        private static readonly ConcurrentDictionary<string, CodePointRanges> _values = new ConcurrentDictionary<string, CodePointRanges>(StringComparer.Ordinal);
        private static readonly ConcurrentDictionary<string, CodePointRanges> _memberValues = new ConcurrentDictionary<string, CodePointRanges>(StringComparer.Ordinal);
        /// <summary>
        /// Each array is a flat list of start and end pairs, for example 0x09, 0x0A covers two code
        /// points.
        /// </summary>
        public static readonly CodePointRanges Whitespace = CodePointRanges.FromPairs(new int[] { 0x20, 0x20, 0x09, 0x0A, 0x0D, 0x0D }); // defined in xml Schema
        public static readonly CodePointRanges NameStartChars = CodePointRanges.FromPairs(new int[] { ':', ':', 'A', 'Z', '_', '_', 'a', 'z', 0xC0, 0xD6, 0xD8, 0xF6, 0xF8, 0x2FF, 0x370, 0x37D, 0x37F, 0x1FFF, 0x200C, 0x200D, 0x2070, 0x218F, 0x2C00, 0x2FEF, 0x3001, 0xD7FF, 0xF900, 0xFDCF, 0xFDF0, 0xFFFD });
        public static readonly CodePointRanges NameChars = CodePointRanges.FromPairs(new int[] { '-', '-', '.', '.', '0', '9', ':', ':', 'A', 'Z', '_', '_', 'a', 'z', 0xB7, 0xB7, 0xC0, 0xD6, 0xD8, 0xF6, 0xF8, 0x37D, 0x37F, 0x1FFF, 0x200C, 0x200D, 0x203F, 0x2040, 0x2070, 0x218F, 0x2C00, 0x2FEF, 0x3001, 0xD7FF, 0xF900, 0xFDCF, 0xFDF0, 0xFFFD });
        #endregion

        #region Singleton methods

        public static CodePointRanges GetNameStartSet() => GetCategoryForName(StringTable.LookupString146());
        public static CodePointRanges GetNameSet() => _memberValues.GetOrAdd(StringTable.LookupString147(), _ => GetCategoryForName(StringTable.LookupString579()).Union(GetCategoryForName(StringTable.LookupString580())).Union(GetCategoryForName(StringTable.LookupString581())).Union(GetCategoryForName(StringTable.LookupString582())));

        public static CodePointRanges GetCategoryForName(string member)
        {
            // A null member throws here. A name that is too long, too short or has an unlisted
            // first letter yields null, not an empty set.
            var validLength = member.Length >= 1 && member.Length <= 2;
            var isPrefix = validLength && StringTable.LookupString148().IndexOf(member[0]) >= 0;
            if (!validLength || !isPrefix) return null;

            return _memberValues.GetOrAdd(member, GetCategoryByName);
        }

        public static bool IsKnownName(string member)
        {
            // One-letter names are checked against the letter list only. Two-letter names must
            // match a full CategoryNames entry, whatever their first letter.
            if (member.Length == 1) return StringTable.LookupString148().IndexOf(member[0]) >= 0;
            else if (member.Length == 2) return Array.IndexOf(UnicodeTables.CategoryNames, member) >= 0;
            return false;
        }

        public static CodePointRanges GetBlock(string member)
        {
            // BinarySearch needs BlockNames sorted ordinally. A negative result means the name is
            // absent.
            var index = Array.BinarySearch(UnicodeTables.BlockNames, member, StringComparer.Ordinal);
            if (index < 0) return null;
            return _values.GetOrAdd(member, _ =>
            {
                var pairs = new List<int>();
                // BlockOffsets[index] and BlockOffsets[index + 1] bound this block's slice of
                // pairs. For example, offsets 3 and 5 read BlockRanges[6] through BlockRanges[9],
                // which is two ranges.
                for (var i = UnicodeTables.BlockOffsets[index]; i < UnicodeTables.BlockOffsets[index + 1]; i++)
                {
                    pairs.Add(UnicodeTables.BlockRanges[(2 * i)]);
                    pairs.Add(UnicodeTables.BlockRanges[(2 * i) + 1]);
                }
                return CodePointRanges.FromPairs(pairs);
            });
        }

        #endregion
        
        #region readonly
        internal static CodePointRanges GetCategoryByName(string name)
        {
            var types = UnicodeTables.CategoryNames;
            var sameVal = new bool[types.Length];
            var anySame = false;

            for (var i = 0; i < types.Length; i++)
            {
                // A single letter selects every category beginning with it. Two letters need an
                // exact match.
                sameVal[i] = name.Length == 1 ? types[i][0] == name[0] : String.Equals(types[i], name, StringComparison.Ordinal);
                anySame |= sameVal[i];
            }

            // An unmatched name gives Empty here, unlike the null from GetCategoryForName.
            if (!anySame) return CodePointRanges.Empty;

            var idxs = UnicodeTables.RangeStarts;
            var idxs2 = UnicodeTables.RangeCategories;
            var parsedRangesIndex = new List<int>();
            for (var i = 0; i < idxs.Length; i++)
            {
                // RangeCategories[i] indexes CategoryNames, and so sameVal.
                if (sameVal[idxs2[i]])
                {
                    // Each run lasts until the next start minus one, and the last run ends at
                    // 0x10FFFF. For example, starts 0x41 and 0x5B give 0x41 to 0x5A.
                    var end = i + 1 < idxs.Length ? idxs[i + 1] - 1 : 0x10FFFF;
                    parsedRangesIndex.Add(idxs[i]);
                    parsedRangesIndex.Add(end);
                }
            }
            return CodePointRanges.FromPairs(parsedRangesIndex);
        }
        #endregion

    }
}
