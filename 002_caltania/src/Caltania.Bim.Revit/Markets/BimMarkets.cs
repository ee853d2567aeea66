/*
 * Four fixed markets are built from string-table resources, each wrapping a PlatformProfile, and
 * are exposed both as a list and as a platform registry. Static initializers run in textual order,
 * so CommonPiiRules must come before the markets that use it, and the markets must come before
 * All, Registry and Current. Current resolves the running assembly to a platform through Registry,
 * then maps that platform's id back to a market through For, a search over All. Any exception
 * thrown while computing Current, including the KeyNotFoundException from For, surfaces as a
 * TypeInitializationException on first use of the class.
 */
using System.Reflection;
using Caltania.Localization;
using Caltania.Platform;
using Resources;

namespace Caltania.Bim.Markets;

/// <summary>
/// The markets this build knows, their platform registry, and the market the
/// running assembly belongs to.
/// </summary>
public static class BimMarkets
{
    // The personal-data rules shared by the Russian markets.
    private static readonly string[] CommonPiiRules =
        [
            StringTable.ResourceString800(), StringTable.ResourceString801(),
            StringTable.ResourceString802(), StringTable.ResourceString803(),
        ];

    /// <summary>
    /// Russia and Zdanie share one CommonPiiRules array instance. They also have the same country,
    /// languages, default language, data region and data law. Kazakhstan reuses Russia's
    /// product-name resource.
    /// </summary>
    public static readonly BimMarket Russia = new(new PlatformProfile
    {
        Id = PlatformId.Parse(StringTable.ResourceString804()),
        Country = StringTable.ResourceString805(),
        ProductName = StringTable.ResourceString806(),
        Languages =
        [
            CaltaniaLanguage.Of(StringTable.ResourceString7()),
            CaltaniaLanguage.Of(StringTable.ResourceString8()),
        ],
        DefaultLanguage = LanguageCode.Parse(StringTable.ResourceString7()),
        AppUrl = new Uri(StringTable.ResourceString807()),
        AllowedHosts = [StringTable.ResourceString808()],
        TlsPins = TlsPins.ChainOnly,
        DataRegion = StringTable.ResourceString809(),
        DataLaw = StringTable.ResourceString810(),
        PiiRules = CommonPiiRules,
        LocalFolderName = StringTable.ResourceString811(),
    });

    /// <summary>
    /// This profile matches Russia in country, languages, region, law and personal-data rules. It
    /// differs only in id, product name, app URL, allowed host and local folder, so For tells the
    /// two apart by id alone.
    /// </summary>
    public static readonly BimMarket Zdanie = new(new PlatformProfile
    {
        Id = PlatformId.Parse(StringTable.ResourceString812()),
        Country = StringTable.ResourceString805(),
        ProductName = StringTable.ResourceString813(),
        Languages =
        [
            CaltaniaLanguage.Of(StringTable.ResourceString7()),
            CaltaniaLanguage.Of(StringTable.ResourceString8()),
        ],
        DefaultLanguage = LanguageCode.Parse(StringTable.ResourceString7()),
        AppUrl = new Uri(StringTable.ResourceString814()),
        AllowedHosts = [StringTable.ResourceString815()],
        TlsPins = TlsPins.ChainOnly,
        DataRegion = StringTable.ResourceString809(),
        DataLaw = StringTable.ResourceString810(),
        PiiRules = CommonPiiRules,
        LocalFolderName = StringTable.ResourceString816(),
    });

    /// <summary>
    /// The last two languages are built with the constructor and an explicit second string instead
    /// of CaltaniaLanguage.Of. The default language is the first entry in the list. The
    /// personal-data rules are an array of its own, sharing the first three rules with
    /// CommonPiiRules but replacing the fourth with two others.
    /// </summary>
    public static readonly BimMarket Sweden = new(new PlatformProfile
    {
        Id = PlatformId.Parse(StringTable.ResourceString817()),
        Country = StringTable.ResourceString818(),
        ProductName = StringTable.ResourceString819(),
        Languages =
        [
            CaltaniaLanguage.Of(StringTable.ResourceString820()),
            CaltaniaLanguage.Of(StringTable.ResourceString8()),
            CaltaniaLanguage.Of(StringTable.ResourceString9()),
            CaltaniaLanguage.Of(StringTable.ResourceString11()),
            CaltaniaLanguage.Of(StringTable.ResourceString10()),
            CaltaniaLanguage.Of(StringTable.ResourceString821()),
            CaltaniaLanguage.Of(StringTable.ResourceString822()),
            new CaltaniaLanguage(LanguageCode.Parse(StringTable.ResourceString823()), StringTable.ResourceString824()),
            new CaltaniaLanguage(LanguageCode.Parse(StringTable.ResourceString825()), StringTable.ResourceString826()),
        ],
        DefaultLanguage = LanguageCode.Parse(StringTable.ResourceString820()),
        AppUrl = new Uri(StringTable.ResourceString827()),
        AllowedHosts = [StringTable.ResourceString828()],
        TlsPins = TlsPins.ChainOnly,
        DataRegion = StringTable.ResourceString829(),
        DataLaw = StringTable.ResourceString830(),
        PiiRules =
        [
            StringTable.ResourceString800(), StringTable.ResourceString801(), StringTable.ResourceString802(),
            StringTable.ResourceString831(), StringTable.ResourceString832(),
        ],
        LocalFolderName = StringTable.ResourceString833(),
    });

    /// <summary>
    /// The personal-data rules are written out as a new array: the four shared rules plus one more.
    /// Changing CommonPiiRules does not change this list, so the two have to be kept in step by
    /// hand.
    /// </summary>
    public static readonly BimMarket Kazakhstan = new(new PlatformProfile
    {
        Id = PlatformId.Parse(StringTable.ResourceString834()),
        Country = StringTable.ResourceString835(),
        ProductName = StringTable.ResourceString806(),
        Languages =
        [
            CaltaniaLanguage.Of(StringTable.ResourceString7()),
            CaltaniaLanguage.Of(StringTable.ResourceString836()),
            CaltaniaLanguage.Of(StringTable.ResourceString8()),
        ],
        DefaultLanguage = LanguageCode.Parse(StringTable.ResourceString7()),
        AppUrl = new Uri(StringTable.ResourceString837()),
        AllowedHosts = [StringTable.ResourceString838()],
        TlsPins = TlsPins.ChainOnly,
        DataRegion = StringTable.ResourceString839(),
        DataLaw = StringTable.ResourceString840(),
        PiiRules =
        [
            StringTable.ResourceString800(), StringTable.ResourceString801(), StringTable.ResourceString802(),
            StringTable.ResourceString803(), StringTable.ResourceString841(),
        ],
        LocalFolderName = StringTable.ResourceString842(),
    });

    /// <summary>Every known market.</summary>
    public static IReadOnlyList<BimMarket> All { get; } = [Russia, Zdanie, Sweden, Kazakhstan];

    /// <summary>The platforms of every known market.</summary>
    public static PlatformRegistry Registry { get; } =
        new([Russia.Platform, Zdanie.Platform, Sweden.Platform, Kazakhstan.Platform]);

    /// <summary>The market this assembly was built for.</summary>
    public static BimMarket Current { get; } = ForAssembly(typeof(BimMarkets).Assembly);

    /// <summary>The market of a platform; throws when none has that id.</summary>
    public static BimMarket For(PlatformId id)
    {
        // The search walks the four markets in the order of All and returns the first whose
        // platform id matches. If two markets ever had the same id, the one listed earlier would
        // win.
        foreach (var market in All)
        {
            if (market.Platform.Id == id)
            {
                return market;
            }
        }

        // This is reached only when no market in All has the id, for example if a platform were
        // added to Registry but not to All. The message is a resource prefix with the id appended.
        throw new KeyNotFoundException(StringTable.ResourceString799() + id);
    }

    /// <summary>The market an assembly was built for.</summary>
    public static BimMarket ForAssembly(Assembly assembly) =>
        For(Registry.ForAssembly(assembly).Id);
}
