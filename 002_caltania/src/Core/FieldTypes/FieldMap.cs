/*
 * Keeps a list of literals and an ordered list of key/value pairs, plus an ordinal, case-sensitive
 * dictionary built from those pairs for lookup by key.
 */
namespace Caltania.Privacy.Rules;

using System;
using System.Collections.Generic;

internal sealed class FieldMap(
    IReadOnlyList<string> literals,
    IReadOnlyList<KeyValuePair<string, string>> ordered)
{
    private readonly Dictionary<string, string> lookup = BuildMap(ordered);
    private readonly IReadOnlyList<string> keys = literals;

    internal IReadOnlyList<string> GetKeys() => keys;
    internal IReadOnlyList<KeyValuePair<string, string>> Entries { get; } = ordered;
    internal IReadOnlyDictionary<string, string> GetLookup() => lookup;

    private static Dictionary<string, string> BuildMap(
        IReadOnlyList<KeyValuePair<string, string>> ordered)
    {
        Dictionary<string, string> map = new(StringComparer.Ordinal);
        foreach (KeyValuePair<string, string> p in ordered)
        {
            // A later pair with the same key overwrites an earlier one in the lookup, while
            // Entries still keeps both.
            map[p.Key] = p.Value;
        }
        return map;
    }
}
