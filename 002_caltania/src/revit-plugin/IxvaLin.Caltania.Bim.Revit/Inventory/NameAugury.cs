using System;
using System.Text;
using Resources;

namespace Annotations;

/// <summary>
/// Decides whether a name is a numbered copy of another name: the candidate
/// must end in a space followed by a run of digits, and what precedes that
/// suffix must equal the original name, or end in it after exactly one
/// digit-free word.
/// </summary>
internal static class DuplicateNames
{
    /// <summary>Is <paramref name="candidate"/> a numbered copy of <paramref name="original"/>?</summary>
    /// <returns>
    /// null when either name is empty after normalising; otherwise whether
    /// the candidate is a numbered copy.
    /// </returns>
    public static bool? IsDuplicateName(string? candidate, string? original)
    {
        var normCandidate = Normalise(candidate);
        var normOriginal = Normalise(original);
        if (normCandidate.Length == 0 || normOriginal.Length == 0) return null;

        // Peel trailing digits. For "WALL 12", end stops at 5, after the space. For "WALL12" or
        // "WALL 12A" the checks below reject the name.
        var end = normCandidate.Length;
        while (end > 0 && char.IsDigit(normCandidate[end - 1])) end--;
        // The name needs at least one digit, a space before the digits, and at least one character
        // before that space.
        if (end == normCandidate.Length || end < 2 || normCandidate[end - 1] != ' ')
        {
            return false;
        }

        var stem = normCandidate.Substring(0, end - 1);
        if (stem == normOriginal) return true;
        // The prefix cut below removes exactly one character for the separator, so the separator
        // string must be one character long.
        if (!stem.EndsWith(StringTable.ResourceString21() + normOriginal, StringComparison.Ordinal))
        {
            return false;
        }

        var prefix = stem.Substring(0, stem.Length - normOriginal.Length - 1);
        // Whatever precedes the original must be a single word containing no digits.
        return prefix.IndexOf(' ') < 0 && !ContainsDigit(prefix);
    }

    private static bool ContainsDigit(string text)
    {
        foreach (var ch in text)
        {
            if (char.IsDigit(ch)) return true;
        }
        return false;
    }

    /// <summary>
    /// Normalise for comparison: trim, collapse whitespace runs to one
    /// space, upper-case (InvariantCulture).
    /// </summary>
    private static string Normalise(string? text)
    {
        // Null or blank names become empty, which makes IsDuplicateName return null.
        if (string.IsNullOrWhiteSpace(text)) return string.Empty;

        var builder = new StringBuilder(text.Length);
        var pending = false;
        var trimmed = text.Trim();
        foreach (var ch in trimmed)
        {
            if (char.IsWhiteSpace(ch))
            {
                pending = true;
                continue;
            }
            if (pending) builder.Append(' ');
            pending = false;
            builder.Append(char.ToUpperInvariant(ch));
        }
        return builder.ToString();
    }
}
