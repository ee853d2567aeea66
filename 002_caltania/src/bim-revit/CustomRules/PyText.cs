namespace Caltania.Rules.Engine.Py;

public static class PyText
{
    // str.isspace(): ASCII whitespace, U+001C..U+001F and the Unicode space separators
    public static bool IsSpace(char c) => c is '\t' or '\n' or '\v' or '\f' or '\r' or (>= '\u001C' and <= ' ') or '\u0085' or '\u00A0' or '\u1680'
        or (>= '\u2000' and <= '\u200A') or '\u2028' or '\u2029' or '\u202F' or '\u205F' or '\u3000';

    public static string Strip(string s)
    {
        var start = 0;
        var end = s.Length;
        while (start < end && IsSpace(s[start]))
            start++;
        while (end > start && IsSpace(s[end - 1]))
            end--;
        // When nothing is trimmed, the same instance is returned.
        return start == 0 && end == s.Length ? s : s.Substring(start, end - start);
    }

    // number of code points, as Python's len(): a surrogate pair counts once
    public static int Length(string s)
    {
        var count = 0;
        for (var i = 0; i < s.Length; i++)
        {
            // A lone surrogate counts as one code point.
            if (char.IsHighSurrogate(s[i]) && i + 1 < s.Length && char.IsLowSurrogate(s[i + 1]))
                i++;
            count++;
        }

        return count;
    }

    // same UTF-16 / code point caveats as [Length]
    public static string Head(string s, int count)
    {
        // A count at or below zero gives an empty string. A count past the end gives the whole
        // string. A surrogate pair is never split.
        if (count <= 0)
            return "";
        var end = 0;
        var seen = 0;
        while (end < s.Length && seen < count)
        {
            if (char.IsHighSurrogate(s[end]) && end + 1 < s.Length && char.IsLowSurrogate(s[end + 1]))
                end++;
            end++;
            seen++;
        }

        return s.Substring(0, end);
    }

    // str ordering is by code point, not UTF-16 unit: U+FF61 < U+1F600
    public static int Compare(string a, string b)
    {
        var i = 0;
        var j = 0;
        while (i < a.Length && j < b.Length)
        {
            var ca = codePointAt(a, ref i);
            var cb = codePointAt(b, ref j);
            // A lone surrogate compares by its own UTF-16 value.
            if (ca != cb)
                return ca < cb ? -1 : 1;
        }

        // When one string is a prefix of the other, the shorter string sorts first.
        if (i < a.Length)
            return 1;
        return j < b.Length ? -1 : 0;
    }

    private static int codePointAt(string s, ref int i)
    {
        var high = s[i++];
        if (char.IsHighSurrogate(high) && i < s.Length && char.IsLowSurrogate(s[i]))
            return char.ConvertToUtf32(high, s[i++]);
        return high;
    }

    // A format template is plain text with replacement fields, where the only transformation
    // supported is insertion of a string named by the field's name into the text:
    //
    //   "keep {side} of {door}: at least {minimum} m"
    //
    // "{{" and "}}" stand for a literal "{" and "}". A field is a name with no format spec,
    // conversion, attribute or index.
    public static System.Collections.Generic.HashSet<string> Placeholders(string template)
    {
        var found = new System.Collections.Generic.HashSet<string>(System.StringComparer.Ordinal);
        foreach (var piece in parseTemplate(template))
        {
            // "{}" gives an empty field name and is not listed here. Format still looks up the key
            // "" for it.
            if (piece.FieldName is { Length: > 0 } field)
                found.Add(field);
        }

        return found;
    }

    // the replacement-field grammar — one string conversion per field, failing when
    // a field has no value in "values"
    public static string Format(string template, System.Collections.Generic.IReadOnlyDictionary<string, string> values)
    {
        var builder = new System.Text.StringBuilder();
        foreach (var piece in parseTemplate(template))
        {
            // The literal run is appended before its field. Only the final piece has a null
            // FieldName.
            builder.Append(piece.LiteralText);
            if (piece.FieldName != null)
            {
                if (!values.TryGetValue(piece.FieldName, out var value))
                    throw new System.FormatException(Resources.StringTable.aGg());
                builder.Append(value);
            }
        }

        return builder.ToString();
    }

    public static readonly System.Collections.Generic.IComparer<string> Ordinal =
        System.Collections.Generic.Comparer<string>.Create(Compare);

    // one literal run followed by the field it precedes, when there is one
    private readonly struct TemplateField
    {
        public TemplateField(string text, string field)
        {
            LiteralText = text;
            FieldName = field;
        }

        // "FieldName" is null for the final literal run
        public string LiteralText { get; }
        public string FieldName { get; }
    }

    // splits a template into literal runs and field names; a field holding a format spec,
    // conversion flag, attribute or index is rejected.
    private static System.Collections.Generic.List<TemplateField> parseTemplate(string template)
    {
        var pieces = new System.Collections.Generic.List<TemplateField>();
        var run = new System.Text.StringBuilder();
        var i = 0;
        while (i < template.Length)
        {
            var c = template[i];
            if (c == '{')
            {
                // "{{" is checked before a field is parsed, so "{{x}}" is literal text.
                if (i + 1 < template.Length && template[i + 1] == '{')
                {
                    run.Append('{');
                    i += 2;
                    continue;
                }

                // The first "}" closes the field. A "{" inside a field is rejected below, so
                // fields never nest.
                var close = template.IndexOf('}', i + 1);
                if (close < 0)
                    throw new System.FormatException(Resources.StringTable.aGH());
                var field = template.Substring(i + 1, close - i - 1);
                foreach (var ch in field)
                {
                    if (ch is '!' or ':' or '{' or '.' or '[' or ']')
                        throw new System.FormatException(Resources.StringTable.aGh());
                }

                // Each field carries the literal run that precedes it. The run is then cleared for
                // the next field.
                pieces.Add(new TemplateField(run.ToString(), field));
                run.Clear();
                i = close + 1;
            }
            else if (c == '}')
            {
                if (i + 1 < template.Length && template[i + 1] == '}')
                {
                    run.Append('}');
                    i += 2;
                    continue;
                }

                // A single "}" outside a field is an error, as in Python.
                throw new System.FormatException(Resources.StringTable.aGI());
            }
            else
            {
                run.Append(c);
                i++;
            }
        }

        // There is always a final piece, even an empty one, so "" yields one empty literal.
        pieces.Add(new TemplateField(run.ToString(), null));
        return pieces;
    }
}
