/*
 * Wraps .NET Regex so callers can use Python-style regular expressions. Compile turns the Python
 * pattern text into .NET syntax and builds three regexes from it: one that searches, one anchored
 * at the start position and one that must also reach the end. Search, Match and FullMatch share
 * Python's pos and endpos handling, in which the text is cut at endpos and pos becomes the start
 * offset. Each successful match is wrapped in a PyMatch, whose accessors return -1 or null for a
 * group that did not take part.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Caltania.Privacy.Engine;

/// <summary>
/// Compiled matcher modelled on CPython's <c>re.Pattern</c> method set.
/// </summary>
public sealed class PyPattern
{
    /// <summary>
    /// WordUnit is the bracketed class used for \w outside a character class; Word is the same set
    /// without brackets, so it can be spliced into an enclosing class.
    /// </summary>
    private const string WordUnit = @"[\p{L}\p{N}_]";
    private const string Word = @"\p{L}\p{N}_";
    /// <summary>
    /// Word boundaries are written as lookarounds over the same letter, number and underscore set,
    /// so a translated \b agrees with a translated \w.
    /// </summary>
    private const string Boundary = @"(?:(?<=[\p{L}\p{N}_])(?![\p{L}\p{N}_])|(?<![\p{L}\p{N}_])(?=[\p{L}\p{N}_]))";
    /// <summary>
    /// A non-boundary holds where the characters on both sides are of the same kind: both word
    /// characters or both not.
    /// </summary>
    private const string NonBoundary = @"(?:(?<=[\p{L}\p{N}_])(?=[\p{L}\p{N}_])|(?<![\p{L}\p{N}_])(?![\p{L}\p{N}_]))";

    /// <summary>
    /// _search scans from the start offset onward; _match and _full hold the same pattern anchored
    /// by \G at that offset, and _full is also pinned to the end of the cut input.
    /// </summary>
    private readonly Regex _search;
    private readonly Regex _match;
    private readonly Regex _full;

    private PyPattern(string source, string flags, Regex search, Regex match, Regex full)
    {
        Source = source;
        Flags = flags;
        _search = search;
        _match = match;
        _full = full;
    }

    public string Source { get; }

    public string Flags { get; }

    /// <summary>
    /// GetGroupNumbers includes group 0, the whole match, so a pattern with two capturing groups
    /// reports 2.
    /// </summary>
    public int GroupCount => _search.GetGroupNumbers().Length - 1;

    /// <summary>
    /// Each flag character adds one option and any other character throws; null counts as no flags.
    /// CultureInvariant is always set, so IgnoreCase does not depend on the current culture.
    /// </summary>
    public static PyPattern Compile(string source, string flags, TimeSpan timeout)
    {
        var options = RegexOptions.CultureInvariant;
        foreach (var flag in flags ?? string.Empty)
        {
            options |= flag switch
            {
                'i' => RegexOptions.IgnoreCase,
                'm' => RegexOptions.Multiline,
                's' => RegexOptions.Singleline,
                _ => throw new ArgumentException("Unsupported Python regex flag '" + flag + "'."),
            };
        }

        var translated = Translate(source);
        // The translated text is wrapped in (?:...) so that an alternation such as a|b stays
        // entirely under the anchors, rather than becoming \Ga|b.
        return new PyPattern(
            source,
            flags ?? string.Empty,
            new Regex(translated, options, timeout),
            new Regex(@"\G(?:" + translated + ")", options, timeout),
            new Regex(@"\G(?:" + translated + @")\z", options, timeout));
    }

    /// <summary>
    /// Cutting the text at endpos means no match can extend past it. For example, text "abcdef"
    /// with pos 2 and endpos 4 searches "abcd" starting at index 2.
    /// </summary>
    public PyMatch? Search(string text, int pos = 0, int endpos = int.MaxValue) =>
        Wrap(_search.Match(Clamp(text, endpos), Clamp(text, pos, endpos)));

    public PyMatch? Match(string text, int pos = 0, int endpos = int.MaxValue) =>
        Wrap(_match.Match(Clamp(text, endpos), Clamp(text, pos, endpos)));

    public PyMatch? FullMatch(string text, int pos = 0, int endpos = int.MaxValue) =>
        Wrap(_full.Match(Clamp(text, endpos), Clamp(text, pos, endpos)));

    public bool IsMatch(string text, int pos = 0, int endpos = int.MaxValue) =>
        Match(text, pos, endpos) is not null;

    public bool IsFullMatch(string text) => FullMatch(text) is not null;

    public bool Found(string text, int pos = 0, int endpos = int.MaxValue) =>
        Search(text, pos, endpos) is not null;

    /// <summary>
    /// Nothing runs until the result is enumerated. Each step then calls NextMatch over the same
    /// cut input.
    /// </summary>
    public IEnumerable<PyMatch> FindIter(string text, int pos = 0, int endpos = int.MaxValue)
    {
        var bound = Clamp(text, endpos);
        var match = _search.Match(bound, Clamp(text, pos, endpos));
        while (match.Success)
        {
            yield return new PyMatch(match);
            match = match.NextMatch();
        }
    }

    /// <summary>
    /// With one group, each item is that group's text; with no groups, each item is the whole
    /// match. A group that did not take part yields an empty string.
    /// </summary>
    public List<string> FindAll(string text)
    {
        var groups = GroupCount;
        if (groups > 1)
        {
            throw new InvalidOperationException("FindAll is not modelled for multi-group patterns: " + Source);
        }

        var results = new List<string>();
        foreach (var match in FindIter(text))
        {
            results.Add(groups == 1 ? match.Value(1) ?? string.Empty : match.Value(0) ?? string.Empty);
        }

        return results;
    }

    /// <summary>
    /// Every backslash in the replacement becomes a dollar sign, so \1 turns into $1. Every match
    /// in the text is replaced.
    /// </summary>
    public string Sub(string replacement, string text) =>
        _search.Replace(text, replacement.Replace("\\", "$"));

    /// <summary>Prefix of <paramref name="text"/> strictly before the first match (whole text when none).</summary>
    public string Head(string text)
    {
        var match = Search(text);
        return match is null ? text : text.Substring(0, match.Start());
    }

    /// <summary>
    /// Returns the whole text when index is at or past its end, otherwise the prefix of that
    /// length. A negative index gives an empty string.
    /// </summary>
    private static string Clamp(string text, int index) =>
        index >= text.Length ? text : text.Substring(0, Math.Max(0, index));

    /// <summary>
    /// Forces from into the range from 0 to bound, where bound is endpos limited to the text
    /// length. For length 10, endpos 20 and from 15, the result is 10; endpos -3 gives 0.
    /// </summary>
    private static int Clamp(string text, int from, int endpos)
    {
        var bound = Math.Min(text.Length, Math.Max(0, endpos));
        return from < 0 ? 0 : from > bound ? bound : from;
    }

    private static PyMatch? Wrap(System.Text.RegularExpressions.Match match) =>
        match.Success ? new PyMatch(match) : null;

    /// <summary>
    /// Rewrites a CPython pattern into equivalent .NET syntax. Only the verbs the
    /// engine uses are supported; anything else is passed through unchanged.
    /// </summary>
    public static string Translate(string source)
    {
        var output = new StringBuilder(source.Length + 16);
        // inClass matters because escapes translate differently inside brackets. groups counts
        // capturing parentheses in order of opening, so group names can be mapped to numbers.
        var inClass = false;
        var groups = 0;
        var named = new Dictionary<string, int>(StringComparer.Ordinal);
        var i = 0;
        while (i < source.Length)
        {
            var current = source[i];
            // Escapes are handled first and consume two characters, so an escaped bracket or
            // parenthesis never changes the class or group state. A lone trailing backslash is
            // copied as it stands.
            if (current == '\\' && i + 1 < source.Length)
            {
                var next = source[i + 1];
                switch (next)
                {
                    case 'w':
                        output.Append(inClass ? Word : WordUnit);
                        break;
                    case 'W':
                        // Inside a class this lists every category except letters and numbers,
                        // plus the connector-punctuation code points one by one, so that
                        // underscore stays out.
                        output.Append(inClass ? @"\p{M}\p{Z}\p{C}\p{S}\p{Pd}\p{Ps}\p{Pe}\p{Pi}\p{Pf}\p{Po}\u203F\u2040\u2054\uFE33\uFE34\uFE4D-\uFE4F\uFF3F" : @"[^\p{L}\p{N}_]");
                        break;
                    case 's':
                        output.Append(inClass ? @"\p{Z}\t\n\v\f\r" : @"[\s]");
                        break;
                    case 'S':
                        output.Append(@"\S");
                        break;
                    case 'b':
                        // Inside a class, \b becomes a backspace character.
                        output.Append(inClass ? "\x08" : Boundary);
                        break;
                    case 'B':
                        output.Append(inClass ? "\x0B" : NonBoundary);
                        break;
                    // \z matches only at the very end, with no allowance for a trailing newline.
                    case 'Z':
                        output.Append(@"\z");
                        break;
                    default:
                        output.Append(current).Append(next);
                        break;
                }

                i += 2;
                continue;
            }

            if (inClass)
            {
                if (current == ']')
                {
                    inClass = false;
                }
                else if (current == '-' && i + 1 < source.Length && source[i + 1] == '[')
                {
                    output.Append(@"-\[");
                    i += 2;
                    continue;
                }
                else if (current == '[')
                {
                    output.Append(@"\[");
                    i += 1;
                    continue;
                }

                output.Append(current);
                i += 1;
                continue;
            }

            if (current == '(')
            {
                // The name is dropped and a plain numbered group is written instead. Its number is
                // recorded so later (?P=name) references can be rewritten; for example, (?P<y>\d+)
                // as the first group maps y to 1.
                if (string.CompareOrdinal(source, i, "(?P<", 0, 4) == 0 && source.IndexOf('>', i) > i)
                {
                    var close = source.IndexOf('>', i);
                    groups += 1;
                    named[source.Substring(i + 4, close - i - 4)] = groups;
                    output.Append('(');
                    i = close + 1;
                    continue;
                }

                if (string.CompareOrdinal(source, i, "(?P=", 0, 4) == 0 && source.IndexOf(')', i) > i)
                {
                    var close = source.IndexOf(')', i);
                    var reference = source.Substring(i + 4, close - i - 4);
                    if (!named.TryGetValue(reference, out var number))
                    {
                        throw new ArgumentException("Unknown named back-reference: " + reference);
                    }

                    // Wrapping the reference in (?:...) keeps its number from merging with digits
                    // that follow, so \1 followed by 0 is not read as \10.
                    output.Append(@"(?:\").Append(number.ToString(CultureInfo.InvariantCulture)).Append(')');
                    i = close + 1;
                    continue;
                }

                // A parenthesis followed by ? is not counted as a capturing group.
                if (!(i + 1 < source.Length && source[i + 1] == '?'))
                {
                    groups += 1;
                }

                output.Append(current);
                i += 1;
                continue;
            }

            if (current == '[')
            {
                inClass = true;
                output.Append('[');
                i += 1;
                if (i < source.Length && source[i] == '^')
                {
                    output.Append('^');
                    i += 1;
                }

                // A ']' directly after '[' or '[^' is a literal character in Python, so it is
                // escaped for .NET.
                if (i < source.Length && source[i] == ']')
                {
                    output.Append(@"\]");
                    i += 1;
                }

                continue;
            }

            if (current == '{')
            {
                var close = source.IndexOf('}', i);
                // Valid counts are kept, rewritten where needed; otherwise the brace is escaped
                // and read literally. For example, a{,3} becomes a{0,3}, while {x} becomes \{x\}.
                if (close > i && TryTranslateQuantifier(source.Substring(i + 1, close - i - 1), out var quantifier))
                {
                    output.Append('{').Append(quantifier).Append('}');
                    i = close + 1;
                    continue;
                }

                output.Append(@"\{");
                i += 1;
                continue;
            }

            // A closing brace not consumed by a quantifier is escaped as a literal.
            if (current == '}')
            {
                output.Append(@"\}");
                i += 1;
                continue;
            }

            output.Append(current);
            i += 1;
        }

        return output.ToString();
    }

    /// <summary>
    /// Python accepts <c>{,n}</c>, which .NET reads as a literal; it means <c>{0,n}</c>.
    /// </summary>
    private static bool TryTranslateQuantifier(string raw, out string repetition)
    {
        // Both halves may hold only ASCII digits, and an empty half is allowed. Without a comma
        // the single count must be non-empty, so {} stays literal. An empty lower bound becomes 0,
        // so ",5" gives "0,5" and "2," stays "2,".
        repetition = raw;
        var comma = raw.IndexOf(',');
        var lower = comma < 0 ? raw : raw.Substring(0, comma);
        var upper = comma < 0 ? string.Empty : raw.Substring(comma + 1);
        if (!IsDigits(lower) || !IsDigits(upper))
        {
            return false;
        }

        if (comma < 0)
        {
            return lower.Length > 0;
        }

        repetition = (lower.Length == 0 ? "0" : lower) + "," + upper;
        return true;
    }

    private static bool IsDigits(string value)
    {
        foreach (var character in value)
        {
            if (character is < '0' or > '9')
            {
                return false;
            }
        }

        return true;
    }
}

/// <summary>Match object mirroring the CPython <c>re.Match</c> accessors in use.</summary>
public sealed class PyMatch
{
    private readonly System.Text.RegularExpressions.Match _inner;

    internal PyMatch(System.Text.RegularExpressions.Match inner) => _inner = inner;

    /// <summary>
    /// Cutting the text at endpos keeps the prefix, so these indexes match those of the original
    /// text. A group that did not take part reports -1.
    /// </summary>
    public int Start(int group = 0) => _inner.Groups[group].Success ? _inner.Groups[group].Index : -1;

    public int End(int group = 0) =>
        _inner.Groups[group].Success ? _inner.Groups[group].Index + _inner.Groups[group].Length : -1;

    public (int Start, int End) Span(int group = 0) => (Start(group), End(group));

    /// <summary>
    /// Returns null, not an empty string, when the group did not take part in the match.
    /// </summary>
    public string? Value(int group = 0) => _inner.Groups[group].Success ? _inner.Groups[group].Value : null;
}
