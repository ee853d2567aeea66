using Caltania.Localization;

namespace Caltania.Platform;

/// <summary>One product in one market: its name, country, languages, servers and local folder.</summary>
public sealed class PlatformProfile
{
    public PlatformId Id { get; init; }

    /// <summary>The ISO 3166 code of the market's country, upper case.</summary>
    public string Country { get; init; } = string.Empty;

    public string ProductName { get; init; } = string.Empty;

    /// <summary>The languages the panel offers, in the picker's order.</summary>
    public IReadOnlyList<CaltaniaLanguage> Languages { get; init; } = [];

    public LanguageCode DefaultLanguage { get; init; }

    /// <summary>The language entry of <see cref="DefaultLanguage"/>.</summary>
    public CaltaniaLanguage DefaultLanguageEntry => Languages.First(language => language.Code == DefaultLanguage);

    /// <summary>The product's web application; the backend's routes are relative to it.</summary>
    public Uri AppUrl { get; init; } = null!;

    /// <summary>The hosts the add-in may send to.</summary>
    public IReadOnlyList<string> AllowedHosts { get; init; } = [];

    public TlsPins TlsPins { get; init; } = TlsPins.ChainOnly;

    /// <summary>Where the market's data is kept.</summary>
    public string DataRegion { get; init; } = string.Empty;

    /// <summary>The personal-data law the market's data falls under.</summary>
    public string DataLaw { get; init; } = string.Empty;

    /// <summary>The personal-data rules the market's privacy pass applies.</summary>
    public IReadOnlyList<string> PiiRules { get; init; } = [];

    /// <summary>The folder under the user's local application data that holds settings and log.</summary>
    public string LocalFolderName { get; init; } = string.Empty;
}
