/*
 * Wraps one dict node of a parsed data tree in a RecordReader that hands out typed, range-checked
 * field values and reports failures as MarketDataException messages prefixed with the reader's
 * path. Every typed accessor goes through TryRead, which records the field name as seen whether or
 * not it exists. After a parser has read everything it expects, EnsureAllRead can then reject
 * leftover keys. Nested dicts come back as child readers whose path adds the field name, each with
 * its own seen set. Optional accessors treat a missing key and an explicit None alike, while
 * required ones throw.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Numerics;
using System.Text.RegularExpressions;
using Caltania.Rules.Engine.Market;
using Caltania.Rules.Engine.Py;
using Resources;

namespace Annotations3;

internal sealed class RecordReader
{
    private readonly PyDict _d;
    public string Path { get; }
    /// <summary>
    /// Names requested so far, compared ordinally; includes names that turned out to be absent.
    /// </summary>
    private readonly HashSet<string> _seen = new(StringComparer.Ordinal);

    private RecordReader(PyDict d, string path)
    {
        _d = d;
        Path = path;
    }

    /// <summary>
    /// Only dict values can be opened; anything else throws with the scope as message prefix.
    /// </summary>
    public static RecordReader Open(PyValue v, string scope)
    {
        if (v.Kind != PyKind.Dict)
            throw new MarketDataException(scope + StringTable.ResourceString3540());
        return new RecordReader(v.AsDict, scope);
    }

    /// <summary>
    /// The message is path, separator, field, a second separator, then the text; the exception is
    /// returned, not thrown, so callers write throw.
    /// </summary>
    public MarketDataException CreateError(string field, string message) =>
        new(Path + StringTable.ResourceString730() + field + StringTable.ResourceString20() + message);

    private bool TryRead(string name, out PyValue value)
    {
        // Adding before the lookup also records absent fields, which is harmless because
        // EnsureAllRead only walks keys actually present.
        _seen.Add(name);
        if (_d.TryGet(name, out value))
            return true;
        value = PyValue.None;
        return false;
    }

    public PyValue GetValue(string key) =>
        TryRead(key, out var v) ? v : PyValue.None;

    /// <summary>
    /// Unlike the other accessors this does not mark the key seen, so a key only tested here still
    /// fails EnsureAllRead.
    /// </summary>
    public bool HasKey(string key) => _d.ContainsKey(key);

    /// <summary>
    /// The fallback applies only when the key is missing and is returned without length or pattern
    /// checks; a key holding None fails the kind check. Length comes from PyText.Length with
    /// inclusive bounds, and Regex.IsMatch matches anywhere unless the pattern is anchored.
    /// </summary>
    public string GetString(string field, string? fallback = null, string? pattern = null, int min = 0, int max = int.MaxValue)
    {
        if (!TryRead(field, out var v))
            return fallback ?? throw CreateError(field, StringTable.ResourceString737());
        if (v.Kind != PyKind.Str)
            throw CreateError(field, StringTable.ResourceString3541());
        var s = v.AsStr;
        var len = PyText.Length(s);
        if (len < min || len > max)
            throw CreateError(field, StringTable.ResourceString3542());
        if (pattern is not null && !Regex.IsMatch(s, pattern, RegexOptions.CultureInvariant))
            throw CreateError(field, StringTable.ResourceString3543() + pattern);
        return s;
    }

    public string? GetOptionalString(string key, string? pattern = null)
    {
        // Missing and None both yield null; no length limits apply here.
        if (!TryRead(key, out var v) || v.IsNone)
            return null;
        if (v.Kind != PyKind.Str)
            throw CreateError(key, StringTable.ResourceString3541());
        if (pattern is not null && !Regex.IsMatch(v.AsStr, pattern, RegexOptions.CultureInvariant))
            throw CreateError(key, StringTable.ResourceString3543() + pattern);
        return v.AsStr;
    }

    public string GetEnum(string field, string? fallback, params string[] allowed)
    {
        // The fallback is also tested against the allowed list; matching is exact and
        // case-sensitive.
        var s = GetString(field, fallback);
        if (Array.IndexOf(allowed, s) < 0)
            throw CreateError(field, StringTable.ResourceString3544() + string.Join(StringTable.ResourceString901(), allowed));
        return s;
    }

    public string? GetOptionalEnum(string field, params string[] allowed)
    {
        var s = GetOptionalString(field);
        if (s is null)
            return null;
        if (Array.IndexOf(allowed, s) < 0)
            throw CreateError(field, StringTable.ResourceString3544() + string.Join(StringTable.ResourceString901(), allowed));
        return s;
    }

    public bool GetBool(string field, bool? fallback = null)
    {
        if (!TryRead(field, out var v))
        {
            if (fallback.HasValue)
                return fallback.Value;
            throw CreateError(field, StringTable.ResourceString737());
        }
        // Only the Bool kind passes; ints such as 0 or 1 are rejected.
        if (v.Kind != PyKind.Bool)
            throw CreateError(field, StringTable.ResourceString3545());
        return v.AsBool;
    }

    public int GetInt(string field, int? fallback = null, int min = int.MinValue)
    {
        if (!TryRead(field, out var v))
        {
            if (fallback.HasValue)
                return fallback.Value;
            throw CreateError(field, StringTable.ResourceString737());
        }
        // BigInteger holds the value so oversized numbers reach the range check instead of
        // overflowing.
        BigInteger n;
        // Floats pass only when integral and finite: 3.0 gives 3, 2.5 throws, and NaN fails
        // because Floor(NaN) never equals NaN.
        if (v.Kind == PyKind.Int)
            n = v.AsInt;
        else if (v.Kind == PyKind.Float && Math.Floor(v.AsDouble) == v.AsDouble && !double.IsInfinity(v.AsDouble))
            n = new BigInteger(v.AsDouble);
        else
            throw CreateError(field, StringTable.ResourceString3546());
        // Bounds run from min through int.MaxValue inclusive, e.g. with min 1 a value of 0 throws;
        // a fallback skips this check.
        if (n < min || n > int.MaxValue)
            throw CreateError(field, StringTable.ResourceString3547());
        return (int)n;
    }

    public double GetDouble(string field)
    {
        if (!TryRead(field, out var v))
            throw CreateError(field, StringTable.ResourceString737());
        // Ints are accepted and returned through AsDouble.
        if (v.Kind is not (PyKind.Int or PyKind.Float))
            throw CreateError(field, StringTable.ResourceString3548());
        return v.AsDouble;
    }

    public double? GetOptionalDouble(string field)
    {
        if (!TryRead(field, out var v) || v.IsNone)
            return null;
        if (v.Kind is not (PyKind.Int or PyKind.Float))
            throw CreateError(field, StringTable.ResourceString3548());
        return v.AsDouble;
    }

    private static readonly Regex IsoDatePattern = new(StringTable.ResourceString3555(), RegexOptions.CultureInvariant);

    public string GetDate(string field)
    {
        var s = GetString(field);
        if (!IsValidDate(s))
            throw CreateError(field, StringTable.ResourceString3549());
        return s;
    }

    public string? GetOptionalDate(string field)
    {
        var s = GetOptionalString(field);
        if (s is null)
            return null;
        if (!IsValidDate(s))
            throw CreateError(field, StringTable.ResourceString3549());
        return s;
    }

    /// <summary>
    /// The table pattern and an exact invariant-culture parse with the table format must both
    /// succeed; the parsed value is discarded and the original string kept.
    /// </summary>
    private static bool IsValidDate(string s) =>
        IsoDatePattern.IsMatch(s) && DateTime.TryParseExact(s, StringTable.ResourceString884(), CultureInfo.InvariantCulture, DateTimeStyles.None, out _);

    /// <summary>
    /// Absent and not required yields an empty array; present but not a list, including None,
    /// throws; a list shorter than min throws.
    /// </summary>
    public IReadOnlyList<PyValue> GetList(string field, bool required = false, int min = 0)
    {
        if (!TryRead(field, out var v))
        {
            if (required)
                throw CreateError(field, StringTable.ResourceString737());
            return Array.Empty<PyValue>();
        }
        if (v.Kind != PyKind.List)
            throw CreateError(field, StringTable.ResourceString3550());
        if (v.AsList.Count < min)
            throw CreateError(field, StringTable.ResourceString3551() + min.ToString() + StringTable.ResourceString3552());
        return v.AsList;
    }

    public IReadOnlyList<PyValue>? GetOptionalList(string field)
    {
        if (!TryRead(field, out var v) || v.IsNone)
            return null;
        if (v.Kind != PyKind.List)
            throw CreateError(field, StringTable.ResourceString3550());
        return v.AsList;
    }

    /// <summary>
    /// Element errors name the field, a separator and the index, so a bad third item reports index
    /// 2.
    /// </summary>
    public IReadOnlyList<string> GetStrings(string field, bool required = false, int min = 0) =>
        GetList(field, required, min).Select((v, i) => v.Kind == PyKind.Str
            ? v.AsStr
            : throw CreateError(string.Concat(field, StringTable.ResourceString730(), i.ToString()),
                StringTable.ResourceString3541())).ToList();

    public IReadOnlyList<(string, PyValue)> GetEntries(string field, bool required = false)
    {
        if (!TryRead(field, out var v))
        {
            if (required)
                throw CreateError(field, StringTable.ResourceString737());
            return Array.Empty<(string, PyValue)>();
        }
        if (v.Kind != PyKind.Dict)
            throw CreateError(field, StringTable.ResourceString3553());
        var d = v.AsDict;
        // Pairs follow the dict's key order and are copied into a new list.
        return d.Keys.Select(k => (k, d[k])).ToList();
    }

    public IReadOnlyList<(string, string)> GetStringEntries(string field, bool required = false) =>
        GetEntries(field, required).Select(p => p.Item2.Kind == PyKind.Str
            ? (p.Item1, p.Item2.AsStr)
            : throw CreateError(string.Concat(field, StringTable.ResourceString730(), p.Item1),
                StringTable.ResourceString3541())).ToList();

    public RecordReader? GetOptionalSection(string field)
    {
        if (!TryRead(field, out var v) || v.IsNone)
            return null;
        // The child's path appends a separator and the field name; its keys must be checked by its
        // own EnsureAllRead.
        return Open(v, Path + StringTable.ResourceString730() + field);
    }

    /// <summary>
    /// Missing and None both count as missing here.
    /// </summary>
    public RecordReader GetSection(string field) =>
        GetOptionalSection(field) ?? throw CreateError(field, StringTable.ResourceString737());

    public void EnsureAllRead()
    {
        // Throws for the first unread key in the dict's key order.
        foreach (var key in _d.Keys)
            if (!_seen.Contains(key))
                throw new MarketDataException(Path + StringTable.ResourceString730() + key + StringTable.ResourceString3554());
    }
}
