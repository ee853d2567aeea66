namespace Caltania.Localization;

/// <summary>A language a market offers, with its name in that language.</summary>
public sealed record CaltaniaLanguage(LanguageCode Code, string Endonym)
{
    /// <summary>The language of <paramref name="code"/>, named by its own culture.</summary>
    public static CaltaniaLanguage Of(string code)
    {
        var language = LanguageCode.Parse(code);
        var culture = language.ToCulture();
        var name = culture.NativeName;
        return new CaltaniaLanguage(language, name.Length == 0 ? language.Value
            : char.ToUpper(name[0], culture) + name.Substring(1));
    }
}
