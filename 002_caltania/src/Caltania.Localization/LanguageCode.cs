using System.Globalization;

namespace Caltania.Localization;

/// <summary>A language, as its lower-case BCP 47 code ("ru", "sv", "en").</summary>
public readonly record struct LanguageCode
{
    private LanguageCode(string value) => Value = value;

    /// <summary>The code, lower case.</summary>
    public string Value { get; }

    /// <summary>The code of <paramref name="text"/>; throws when it is empty.</summary>
    public static LanguageCode Parse(string text)
    {
        var value = text?.Trim().ToLowerInvariant();
        if (string.IsNullOrEmpty(value))
        {
            throw new ArgumentException("A language code is empty.", nameof(text));
        }

        return new LanguageCode(value!);
    }

    /// <summary>The culture of this language; the invariant culture when the system has none.</summary>
    public CultureInfo ToCulture()
    {
        try
        {
            return CultureInfo.GetCultureInfo(Value);
        }
        catch (CultureNotFoundException)
        {
            return CultureInfo.InvariantCulture;
        }
    }

    public override string ToString() => Value;
}
