using System.Globalization;
using Caltania.Platform;
using Resources;

namespace Caltania.Bim.Markets;

/// <summary>
/// Which markets' check rules apply to a platform, and which market a
/// project's place of work defaults to.
/// </summary>
public static class NormsMarkets
{
    /// <summary>
    /// The European markets.
    /// </summary>
    public static readonly IReadOnlyList<string> European =
        [
            StringTable.ResourceString847(), StringTable.ResourceString821(), StringTable.ResourceString822(),
            StringTable.ResourceString846(), StringTable.ResourceString825(), StringTable.ResourceString848(),
            StringTable.ResourceString852(), StringTable.ResourceString9(), StringTable.ResourceString11(),
            StringTable.ResourceString10(), StringTable.ResourceString851(), StringTable.ResourceString849(),
        ];

    /// <summary>
    /// The European markets, and one more market after them.
    /// </summary>
    public static readonly IReadOnlyList<string> IxvaLin =
        [.. European, StringTable.ResourceString853()];

    /// <summary>
    /// The Russian and Kazakh markets.
    /// </summary>
    public static readonly IReadOnlyList<string> RussiaAndKazakhstan =
        [StringTable.ResourceString7(), StringTable.ResourceString839()];

    // The market each language of work defaults to.
    private static readonly Dictionary<string, string> LanguagesDefaults =
        new(StringComparer.OrdinalIgnoreCase)
        {
            [StringTable.ResourceString820()] = StringTable.ResourceString847(),
            [StringTable.ResourceString821()] = StringTable.ResourceString821(),
            [StringTable.ResourceString822()] = StringTable.ResourceString822(),
            [StringTable.ResourceString823()] = StringTable.ResourceString846(),
            [StringTable.ResourceString825()] = StringTable.ResourceString825(),
            [StringTable.ResourceString9()] = StringTable.ResourceString9(),
            [StringTable.ResourceString8()] = StringTable.ResourceString852(),
            [StringTable.ResourceString11()] = StringTable.ResourceString11(),
            [StringTable.ResourceString10()] = StringTable.ResourceString10(),
            [StringTable.ResourceString854()] = StringTable.ResourceString851(),
            [StringTable.ResourceString855()] = StringTable.ResourceString851(),
            [StringTable.ResourceString851()] = StringTable.ResourceString851(),
            [StringTable.ResourceString856()] = StringTable.ResourceString849(),
            [StringTable.ResourceString7()] = StringTable.ResourceString7(),
            [StringTable.ResourceString836()] = StringTable.ResourceString839(),
        };

    // The region of a market code that is not a region code itself.
    private static readonly Dictionary<string, string> Norms = new(StringComparer.Ordinal)
    {
        [StringTable.ResourceString851()] = StringTable.ResourceString857(),
    };

    /// <summary>
    /// The markets a platform answers to, with the platform's own country
    /// first when it is one of them.
    /// </summary>
    public static IReadOnlyList<string> For(PlatformProfile platform)
    {
        if (platform is null)
        {
            throw new ArgumentNullException(nameof(platform));
        }

        // Contains and != below compare ordinally. The country is lower-cased as Default
        // lower-cases the region, so both meet the market codes in one case.
        var country = platform.Country.ToLowerInvariant();
        var code = platform.Id.Value;
        IReadOnlyList<string> markets;
        // These are the ids BimMarkets parses for Sweden, then Russia, Zdanie and Kazakhstan. A
        // market added there without a branch here answers to its country alone.
        if (code == StringTable.ResourceString817())
        {
            markets = IxvaLin;
        }
        else if (code == StringTable.ResourceString804()
            || code == StringTable.ResourceString812()
            || code == StringTable.ResourceString834())
        {
            markets = RussiaAndKazakhstan;
        }
        else
        {
            // A platform with no list of its own answers to its country alone.
            markets = [country];
        }

        // A country outside the list leaves the order as is, so Default's fallback is the list's
        // own first entry.
        if (!markets.Contains(country))
        {
            return markets;
        }

        // The country moves to the front and the rest keep their order, e.g. [a, b, c] with
        // country b gives [b, a, c]. Default falls back to markets[0], so this makes the
        // platform's own country that fallback.
        return [country, .. markets.Where(market => market != country)];
    }

    /// <summary>
    /// The default market for the region and UI language the client runs in.
    /// A region the system cannot name is ignored.
    /// </summary>
    public static string Default(IReadOnlyList<string> markets, Func<string, bool> hasSet)
    {
        string? region;
        try
        {
            region = RegionInfo.CurrentRegion.TwoLetterISORegionName;
        }
        catch (ArgumentException)
        {
            // An unnamed region counts as none, leaving only the language and the fallback.
            region = null;
        }

        return Default(markets, hasSet, region, CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
    }

    /// <summary>
    /// The default market for a project's place of work, given which markets
    /// have been converted into a published rule set. The region decides when
    /// its market is one of <paramref name="markets"/> and has a set; else the
    /// language does, on the same terms; with nothing to go on, the first
    /// market.
    /// </summary>
    /// <param name="region">The ISO 3166 country code the client runs in, or
    /// <c>null</c>.</param>
    /// <param name="language">The client's UI language, or <c>null</c>.</param>
    /// <returns>A market from <paramref name="markets"/>.</returns>
    public static string Default(
        IReadOnlyList<string> markets,
        Func<string, bool> hasSet,
        string? region,
        string? language)
    {
        // Guarantees that markets[0] exists for the final fallback.
        if (markets is null || markets.Count == 0)
        {
            throw new ArgumentException("No markets were given.", nameof(markets));
        }

        if (hasSet is null)
        {
            throw new ArgumentNullException(nameof(hasSet));
        }

        // Lower-cased so it compares with the market codes. Most listed regions stand for
        // themselves, two regions share one market, and any region not listed gives null, leaving
        // the language to decide.
        var market = region?.ToLowerInvariant() switch
        {
            { } code when code == StringTable.ResourceString847() || code == StringTable.ResourceString9()
                || code == StringTable.ResourceString821() || code == StringTable.ResourceString822()
                || code == StringTable.ResourceString848() || code == StringTable.ResourceString825()
                || code == StringTable.ResourceString849() || code == StringTable.ResourceString11()
                || code == StringTable.ResourceString10() || code == StringTable.ResourceString851()
                || code == StringTable.ResourceString7() || code == StringTable.ResourceString846()
                || code == StringTable.ResourceString839() => code,
            { } code when code == StringTable.ResourceString850() || code == StringTable.ResourceString852() =>
                StringTable.ResourceString852(),
            { } code when code == StringTable.ResourceString853() => StringTable.ResourceString853(),
            _ => null,
        };

        // A region's market wins only when the platform answers to it and it has a published set;
        // otherwise the language gets its turn.
        if (market is not null && markets.Contains(market) && hasSet(market))
        {
            return market;
        }

        // LanguagesDefaults ignores case, so the language is not lower-cased; several languages
        // can point at the same market.
        if (language is not null
            && LanguagesDefaults.TryGetValue(language, out var byLanguage)
            && markets.Contains(byLanguage)
            && hasSet(byLanguage))
        {
            return byLanguage;
        }

        return markets[0];
    }

    /// <summary>
    /// The native name of a market's country. Market codes that are not
    /// region codes carry their region in <see cref="Norms"/>. With no
    /// culture for the region, its upper-cased code stands in for the name.
    /// </summary>
    public static string NativeName(string market)
    {
        try
        {
            // The Norms lookup is ordinal, so a market must match its key's case to be redirected;
            // any other market is passed upper-cased as a region code.
            return new RegionInfo(Norms.TryGetValue(market, out var region) ? region : market.ToUpperInvariant())
                .NativeName;
        }
        catch (ArgumentException)
        {
            return market.ToUpperInvariant();
        }
    }
}
