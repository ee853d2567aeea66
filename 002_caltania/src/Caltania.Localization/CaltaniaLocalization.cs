namespace Caltania.Localization;

/// <summary>Which of a market's languages the panel speaks.</summary>
public static class CaltaniaLocalization
{
    /// <summary>
    /// The saved preference when the market offers it, else the host's language when the market offers it,
    /// else the market's default.
    /// </summary>
    public static CaltaniaLanguage Resolve(IReadOnlyList<CaltaniaLanguage> languages, CaltaniaLanguage defaultEntry,
        LanguageCode? preferred, LanguageCode? host)
    {
        foreach (var wanted in new[] { preferred, host })
        {
            var offered = wanted is { } code ? languages.FirstOrDefault(language => language.Code == code) : null;
            if (offered is not null)
            {
                return offered;
            }
        }

        return defaultEntry;
    }
}
