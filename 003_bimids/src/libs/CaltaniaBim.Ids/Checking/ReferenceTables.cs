/*
 * Serves three lookup tables read from embedded text resources, each loaded once on first use
 * through Lazy. A key is mapped through the primary table to a name, and then optionally through
 * the secondary table to a final value. A separate set of known entries marks classes that the
 * checker treats as Unsupported. Resource lines are trimmed, and blank lines and lines starting
 * with '#' are ignored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Resources;

namespace App.Validation;

/// <summary>Lookup tables read from embedded line-based resources.</summary>
internal static class ReferenceTables
{
    private static readonly Lazy<Dictionary<string, string>> PrimaryMap =
        new Lazy<Dictionary<string, string>>(LoadPrimaryMap);

    private static readonly Lazy<Dictionary<string, string>> SecondaryMap =
        new Lazy<Dictionary<string, string>>(LoadSecondaryMap);

    private static readonly Lazy<HashSet<string>> KnownEntrySet =
        new Lazy<HashSet<string>>(LoadKnownEntries);

    public static IEnumerable<string> KnownEntries => KnownEntrySet.Value;

    /// <summary>
    /// The key is upper-cased with the invariant culture first, so "abc" looks up "ABC"; table keys
    /// in other case never match.
    /// </summary>
    public static string? GetMappedName(string key)
    {
        if (!PrimaryMap.Value.TryGetValue(key.ToUpperInvariant(), out var mapped))
        {
            return null;
        }
        return mapped;
    }

    /// <summary>
    /// Returns an empty string when either step misses, never null.
    /// </summary>
    public static string GetMappedNameOrEmpty(string key)
    {
        var mapped = GetMappedName(key);
        if (mapped == null || !SecondaryMap.Value.TryGetValue(mapped, out var value))
        {
            return string.Empty;
        }
        return value;
    }

    /// <summary>
    /// Exact, case-sensitive membership test.
    /// </summary>
    public static bool IsKnownEntry(string value)
    {
        return KnownEntrySet.Value.Contains(value);
    }

    private static List<string> ReadLines(string name)
    {
        // A missing resource throws, and because Lazy caches a factory's exception, later accesses
        // to that table throw again.
        using (var stream = typeof(ReferenceTables).Assembly.GetManifestResourceStream(StringTable.LookupString552() + name)
            ?? throw new InvalidOperationException(StringTable.LookupString553() + name + StringTable.LookupString554()))
        using (var reader = new StreamReader(stream, Encoding.UTF8))
        {
            var lines = new List<string>();
            string? line;
            while ((line = reader.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length > 0 && line[0] != '#')
                {
                    lines.Add(line);
                }
            }
            return lines;
        }
    }

    private static Dictionary<string, string> LoadPrimaryMap()
    {
        var map = new Dictionary<string, string>(StringComparer.Ordinal);
        foreach (var line in ReadLines(StringTable.LookupString583()))
        {
            // Only lines with exactly two space-separated fields are kept, so a doubled space or a
            // third field drops the line; a repeated key keeps its last value.
            var parts = line.Split(' ');
            if (parts.Length == 2)
            {
                map[parts[0]] = parts[1];
            }
        }
        return map;
    }

    private static Dictionary<string, string> LoadSecondaryMap()
    {
        var map = new Dictionary<string, string>(StringComparer.Ordinal);
        foreach (var line in ReadLines(StringTable.LookupString584()))
        {
            var parts = line.Split(' ');
            if (parts.Length == 2)
            {
                map[parts[0]] = parts[1];
            }
        }
        return map;
    }

    private static HashSet<string> LoadKnownEntries()
    {
        return new HashSet<string>(ReadLines(StringTable.LookupString585()), StringComparer.Ordinal);
    }
}
