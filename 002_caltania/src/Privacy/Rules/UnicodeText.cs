using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Caltania.Privacy.Rules;

/// <summary>Code-point level text functions of the field whitelist: normalisation, mapping, length, trimming.</summary>
internal static class UnicodeText
{
    /// <summary>The Unicode version of the normalisation and character tables (those of .NET Framework 4.8).</summary>
    internal const string Version = "8.0.0";

    internal static string Nfkc(string text)
    {
        return (text ?? string.Empty).Normalize(NormalizationForm.FormKC);
    }

    /// <summary>The length in code points.</summary>
    internal static int Length(string text)
    {
        return B(text).Count();
    }

    internal static string Trim(string? text)
    {
        return (text ?? string.Empty).Trim();
    }

    /// <summary>The weight of a dictionary key in a match: its letters and digits; 0 for a key with none.</summary>
    internal static int CategoryPriority(string key)
    {
        return B(key).Count(codePoint => char.IsLetterOrDigit(a(codePoint), 0));
    }

    /// <summary>Maps each code point through <paramref name="map"/>; unmapped ones stay.</summary>
    internal static string A(string text, IReadOnlyDictionary<int, string> map)
    {
        var builder = new StringBuilder(text.Length);
        foreach (var codePoint in B(text))
        {
            builder.Append(map.TryGetValue(codePoint, out var mapped) ? mapped : a(codePoint));
        }
        return builder.ToString();
    }

    /// <summary>The text of one code point; a lone surrogate stands for itself.</summary>
    internal static string a(int codePoint)
    {
        return codePoint is >= 0xD800 and <= 0xDFFF ? ((char)codePoint).ToString() : char.ConvertFromUtf32(codePoint);
    }

    /// <summary>The code points of <paramref name="text"/>.</summary>
    internal static IEnumerable<int> B(string text)
    {
        for (var i = 0; i < text.Length; i++)
        {
            if (char.IsHighSurrogate(text[i]) && i + 1 < text.Length && char.IsLowSurrogate(text[i + 1]))
            {
                yield return char.ConvertToUtf32(text[i], text[i + 1]);
                i++;
            }
            else
            {
                yield return text[i];
            }
        }
    }
}
