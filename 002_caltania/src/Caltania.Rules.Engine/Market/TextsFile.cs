using System;
using System.Collections.Generic;
using Caltania.Rules.Engine.Py;
using Annotations3;

namespace Caltania.Rules.Engine.Market;

/// <summary>
/// A localized overlay for one language: its decimal separator and its surface tables — units, compare
/// words and texts.
/// </summary>
public sealed class TextsFile
{
    public string Language { get; internal set; } = string.Empty;

    /// <summary>
    /// Decimal separator this language's surface writes between integer and fractional digits.
    /// </summary>
    public string DecimalSeparator { get; internal set; } = string.Empty;

    /// <summary>
    /// The defaults are empty dictionaries with the default comparer. Parse replaces them with
    /// ordinal ones.
    /// </summary>
    public IReadOnlyDictionary<string, string> Units { get; internal set; } = new Dictionary<string, string>();
    public IReadOnlyDictionary<string, string> Compare { get; internal set; } = new Dictionary<string, string>();
    public IReadOnlyDictionary<string, string> Texts { get; internal set; } = new Dictionary<string, string>();

    internal static TextsFile Parse(PyValue v, string origin)
    {
        var p = RecordReader.Open(v, origin);
        if (p.GetString("schema", null, null, 0, int.MaxValue) != Resources.StringTable.ahO())
        {
            throw p.CreateError("reading_schema", "texts.py::texts_schema=1:schema v1 of texts.py::texts");
        }
        // The "comparator" entries of the file go into Compare. Units and Texts keep their own key
        // names.
        var t = new TextsFile
        {
            Language = p.GetString("language", null, null, 0, int.MaxValue),
            DecimalSeparator = p.GetString("decimal_separator", null, null, 0, int.MaxValue),
            Units = Pairs(p.GetStringEntries("units", true)),
            Compare = Pairs(p.GetStringEntries("comparator", true)),
            Texts = Pairs(p.GetStringEntries("texts", true))
        };
        p.EnsureAllRead();
        return t;
    }

    /// <summary>
    /// Key/value pairs → a dictionary with ordinal key comparison.
    /// </summary>
    static Dictionary<string, string> Pairs(IReadOnlyList<(string, string)> kv)
    {
        // Ordinal comparison matches keys character for character, with no case folding or culture
        // rules.
        var d = new Dictionary<string, string>(StringComparer.Ordinal);
        foreach (var (k, s) in kv)
        {
            // Assigning through the indexer lets a repeated key overwrite the earlier one without
            // throwing, so the last pair wins.
            d[k] = s;
        }
        return d;
    }
}
