/*
 * Resolves a value to a literal and an optional StringTable marker. An empty value gives
 * ResourceString24, an exact bureau hit wins next, then an exact hit in the FieldMap lookup.
 * Otherwise, and only when includeMarkers is set, it searches the value for FieldMap keys that
 * stand alone and keeps the values of the keys with the highest CategoryPriority score.
 */
namespace Caltania.Privacy.Rules;

using System;
using System.Collections.Generic;
using Caltania.Privacy.Fields;
using Resources;

internal static class KeyResolver
{
    internal static (string Literal, string? Marker) Resolve(
        Redactor redactor,
        FieldMap map,
        string value,
        IReadOnlyDictionary<string, string>? bureau,
        bool includeMarkers)
    {
        if (value.Length == 0)
        {
            return (StringTable.ResourceString24(), null);
        }

        if (bureau is not null && bureau.TryGetValue(value, out string? bureauLiteral))
        {
            return (bureauLiteral, StringTable.BureauSuffix());
        }

        if (map.GetLookup().TryGetValue(value, out string? regexLiteral))
        {
            return (regexLiteral, StringTable.RegexSuffix());
        }

        if (!includeMarkers)
        {
            return (StringTable.ResourceString24(), null);
        }

        int best = 0;
        var matched = new HashSet<string>(StringComparer.Ordinal);
        foreach (KeyValuePair<string, string> pair in map.Entries)
        {
            string key = pair.Key;
            int score = UnicodeText.CategoryPriority(key);
            // Keys scoring 0 or below the current best are never searched; a higher score clears
            // earlier matches, so a hit scoring 1 is dropped once a key scoring 3 matches.
            if (score < best || score == 0)
            {
                continue;
            }

            int idx = value.IndexOf(key, StringComparison.Ordinal);
            while (idx >= 0)
            {
                if (BoundaryOk(redactor, value, idx, idx + key.Length))
                {
                    if (score > best)
                    {
                        best = score;
                        matched.Clear();
                    }
                    matched.Add(pair.Value);
                    break;
                }
                // After an occurrence fails the boundary test, the search resumes one char later,
                // so overlapping occurrences are tried; only the first accepted occurrence of a
                // key counts.
                idx = idx + 1 < value.Length
                    ? value.IndexOf(key, idx + 1, StringComparison.Ordinal)
                    : -1;
            }
        }

        if (matched.Count == 0)
        {
            return (StringTable.ResourceString24(), null);
        }
        // Matched holds distinct values, so two top-scoring keys that map to one value count once;
        // different values give ResourceString25.
        if (matched.Count > 1)
        {
            return (StringTable.ResourceString25(), null);
        }

        foreach (string only in matched)
        {
            return (only, StringTable.HeuristicSuffix());
        }
        return (StringTable.ResourceString24(), null);
    }

    /// <summary>
    /// A match fails if redactor.IsValid accepts the character touching either end; the start or
    /// end of the string always passes.
    /// </summary>
    private static bool BoundaryOk(Redactor redactor, string value, int start, int end)
    {
        if (start > 0 && redactor.IsValid(ExtractBoundaryChar(value, start - 1, true)))
        {
            return false;
        }
        if (end < value.Length
            && redactor.IsValid(ExtractBoundaryChar(value, end, false)))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// With low set, a low surrogate is joined with the high surrogate before it; otherwise a high
    /// surrogate is joined with the low one after it; any other char is returned alone.
    /// </summary>
    private static string ExtractBoundaryChar(string value, int index, bool low)
    {
        if (low
            && char.IsLowSurrogate(value[index])
            && index > 0
            && char.IsHighSurrogate(value[index - 1]))
        {
            return value.Substring(index - 1, 2);
        }
        if (!low
            && char.IsHighSurrogate(value[index])
            && index + 1 < value.Length
            && char.IsLowSurrogate(value[index + 1]))
        {
            return value.Substring(index, 2);
        }
        return value[index].ToString();
    }
}
