using System.Reflection;
using AuthRetry;
using Caltania.Bim.Consent;
using Caltania.Bim.Markets;
using Caltania.Bim.Presentation;
using Caltania.Diagnostics;
using Caltania.Foundation;
using Caltania.Localization;

namespace Caltania.Bim.Revit.Tests;

public sealed class StartupTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each test gets its own empty settings folder
    /// and no saved language, consent or log carries over between tests.
    /// </summary>
    private readonly SettingsStore settings = new(Path.Combine(Path.GetTempPath(), "caltania-startup-" + Guid.NewGuid().ToString("N")));

    public void Dispose()
    {
        // The check is needed because a test that never writes a setting may leave no folder
        // behind.
        if (Directory.Exists(settings.Folder)) Directory.Delete(settings.Folder, true);
    }

    // The runtime of a market as HostRuntime.Initialize makes it, without a backend.
    private HostContext Start(BimMarket market, string? revit) =>
        HostContext.Create(market, settings, "Revit", revit is null ? null : LanguageCode.Parse(revit), (log, strings, device) => null!);

    /// <summary>
    /// A new runtime on each call, so the language is resolved again from whatever preference is
    /// saved at that moment.
    /// </summary>
    private UiStrings StringsFor(BimMarket market, string? revit) => Start(market, revit).GetStrings();

    [Fact]
    public void TheAssemblyRunsForItsMarketAndNoOtherAssemblyNamesOne()
    {
        // The market comes from this test assembly, yet ForAssembly finds no market for it, so
        // Current must be resolved some other way.
        Assert.Same(BimMarkets.Russia, BimMarkets.Current);
        Assert.Equal("RU", BimMarkets.Current.Platform.Country);
        Assert.Throws<KeyNotFoundException>(() => BimMarkets.ForAssembly(typeof(StartupTests).Assembly));
        // Order matters: the first entry is the fallback that NormsMarkets.Default returns when
        // neither region nor language picks a market.
        Assert.Equal(["se", "fi", "pl", "ee", "is", "lv", "gb", "de", "nl", "fr", "nb", "dk", "us"], NormsMarkets.For(BimMarkets.Sweden.Platform));
        Assert.Equal(["kz", "ru"], NormsMarkets.For(BimMarkets.Kazakhstan.Platform));
    }

    [Fact]
    public void TextsComeInTheResolvedLanguageAndTheSavedPreferenceOverridesRevit()
    {
        var sweden = StringsFor(BimMarkets.Sweden, "de");
        Assert.Equal("de", sweden.Language.Value);
        // The language resolves to "de", but the table has no German column, so the text comes
        // from the English one.
        Assert.Equal("Agree", sweden[UiKeys.ConsentAgree]);   // no German column: the English one

        Assert.Equal("Jag godkänner", StringsFor(BimMarkets.Sweden, "ru")[UiKeys.ConsentAgree]);   // Revit's language not offered: the default
        Assert.Equal("Agree", StringsFor(BimMarkets.Russia, "en")[UiKeys.ConsentAgree]);

        // From here the saved preference wins over the "en" that Revit reports.
        Assert.True(new LanguagePreference(settings).Save(LanguageCode.Parse("ru")));
        var russia = StringsFor(BimMarkets.Russia, "en");
        Assert.Equal("ru", russia.Language.Value);
        Assert.StartsWith("Caltania BIM считывает", russia.Format(UiKeys.ConsentText, BimMarkets.Russia.Platform.ProductName));
        // The saved "ru" is not offered for Sweden, so it is not used there.
        Assert.Equal("Jag godkänner", StringsFor(BimMarkets.Sweden, "sv")[UiKeys.ConsentAgree]);   // "ru" is not a Swedish language

        // An unknown key comes back as the key itself, so Has is the only way to tell that it is
        // missing.
        Assert.Equal("NoSuchKey", russia["NoSuchKey"]);
        Assert.False(russia.Has("NoSuchKey"));
    }

    [Fact]
    public void EveryKeyTheCodeUsesHasAWorkingTextInEachShippedLanguage()
    {
        // Both fixed constants and keys built per country, section, IDS reason and error code, so
        // a new code without a text fails here.
        var keys = typeof(UiKeys).GetFields(BindingFlags.Public | BindingFlags.Static)
            .Concat(typeof(UiStrings).GetFields(BindingFlags.Public | BindingFlags.Static))
            .Where(field => field.IsLiteral).Select(field => (string)field.GetRawConstantValue()!)
            .Concat(UiKeys.Countries.Select(UiKeys.ForCountry)).Concat(UiKeys.Sections.Select(UiKeys.ForSection))
            .Concat(UiKeys.IdsReasonCodes.Select(UiKeys.ForIdsReason)).Concat(UiKeys.NormsErrorCodes.Select(UiKeys.ForError))
            .ToList();
        foreach (var language in new[] { "en", "ru", "sv" })
        {
            var strings = new UiStrings(LanguageCode.Parse(language));
            Assert.Empty(keys.Where(key => !strings.Has(key)));
            // Five arguments are passed, so every text using placeholders up to {4} must format
            // without throwing.
            foreach (var key in keys) strings.Format(key, 1, 2, 3, 4, 5);
        }
    }

    [Fact]
    public void ConsentIsGivenWithdrawnAndAskedAgainAfterTheWordingChanges()
    {
        var consent = Start(BimMarkets.Russia, null).GetConsent();
        Assert.False(consent.IsGiven);
        Assert.True(consent.Give());
        // Consent persists in the settings, so a new runtime sees it.
        Assert.True(Start(BimMarkets.Russia, null).GetConsent().IsGiven);

        consent.Withdraw();
        Assert.False(Start(BimMarkets.Russia, null).GetConsent().IsGiven);
        Assert.Equal("withdrawn", settings.Read("consent"));

        // Consent given to an older wording counts as not given, so the user is asked again.
        settings.Write("consent", "given-v" + (ConsentStore.CurrentVersion - 1));
        Assert.False(Start(BimMarkets.Russia, null).GetConsent().IsGiven);
    }

    [Fact]
    public void TheRuntimeLogsToTheSettingsFolderAndKeepsEachModelsFingerprintKey()
    {
        var runtime = Start(BimMarkets.Kazakhstan, "ru");
        runtime.GetLog().Info(new LogEvent(1000, "runtime.started"), "started");
        // The log category comes from the market: "caltania-kz" for Kazakhstan.
        Assert.Contains("\"category\":\"caltania-kz\"", File.ReadAllText(Path.Combine(settings.Folder, "caltania.log")));
        Assert.NotEmpty(runtime.GetDeviceLabel());

        var key = runtime.GetFingerprintKeys().KeyFor("model-a");
        // The key is stable across runtimes for one model and differs between models.
        Assert.Equal(key, Start(BimMarkets.Kazakhstan, "ru").GetFingerprintKeys().KeyFor("model-a"));
        Assert.NotEqual(key, runtime.GetFingerprintKeys().KeyFor("model-b"));
    }

    [Fact]
    public void TheLogIsWrittenAsJsonLinesAndRolledByDayAndSize()
    {
        var path = Path.Combine(settings.Folder, "caltania.log");
        var log = new Log("caltania-ru", new RollingFileSink(path, 7, 1000));
        log.Info(new LogEvent(1000, "runtime.started"), "started", ("language", "ru"));
        var first = Assert.Single(File.ReadAllLines(path));
        Assert.Contains("\"event_name\":\"runtime.started\"", first);
        Assert.Contains("\"language\":\"ru\"", first);

        // Backdating the file to yesterday makes the next write move it aside and start a new one.
        File.SetLastWriteTimeUtc(path, DateTime.UtcNow.AddDays(-1));
        log.Info(new LogEvent(1001, "export.done"), "today");
        Assert.Contains("today", Assert.Single(File.ReadAllLines(path)));
        var yesterday = Assert.Single(Directory.GetFiles(settings.Folder, "caltania-*.log"));
        Assert.Equal(first, Assert.Single(File.ReadAllLines(yesterday)));

        // The archive is now past the seven days kept. The 900-character line takes the current
        // file over 1000, so it rolls. The old archive is gone, and the single archive left holds
        // "today".
        File.SetLastWriteTimeUtc(yesterday, DateTime.UtcNow.AddDays(-8));
        log.Info(new LogEvent(1002, "export.sectionFailed"), new string('x', 900));
        Assert.Contains("export.sectionFailed", Assert.Single(File.ReadAllLines(path)));
        Assert.Contains("today", File.ReadAllText(Assert.Single(Directory.GetFiles(settings.Folder, "caltania-*.log"))));
    }

    [Fact]
    public void TheNormsMarketDefaultsToOneWithASetByRegionThenLanguage()
    {
        var markets = NormsMarkets.For(BimMarkets.Sweden.Platform);
        // Region comes before language: "DE" picks "de" although the language is Swedish.
        Assert.Equal("de", NormsMarkets.Default(markets, _ => true, "DE", "sv"));
        // "de" has no set, so the language decides instead, and "nn" leads to "nb".
        Assert.Equal("nb", NormsMarkets.Default(markets, market => market == "nb", "DE", "nn"));
        Assert.Equal("gb", NormsMarkets.Default(markets, _ => true, "UK", null));
        // Neither "CH" nor "de" has a set, so the first market, "se", is used.
        Assert.Equal("se", NormsMarkets.Default(markets, market => market == "nb", "CH", "de"));
        Assert.Equal("kz", NormsMarkets.Default(NormsMarkets.For(BimMarkets.Russia.Platform), _ => true, null, "kk"));
    }

    [Fact]
    public void TheLocalNormsSetUpIsOfferedForTheMarketOfTheOpenSetPack()
    {
        // The lookup function stands in for the environment, and the offline flag keeps the rule
        // pack from being fetched.
        var offline = new Dictionary<string, string> { ["CALTANIA_RULE_PACK_OFFLINE"] = "1" };
        var russia = Assert.IsType<Caltania.Bim.Host.Norms.NormsMarketSwitch>(NormsSetup.Create(BimMarkets.Russia, settings.Folder,
            settings.Folder, Log.Null, name => offline.TryGetValue(name, out var value) ? value : null, "ru"));
        Assert.Equal(["ru", "kz"], russia.Markets);
        Assert.Equal("ru", russia.Market);
        Assert.True(russia.Preview()!.IsOpenSet);

        Assert.Null(NormsSetup.Create(BimMarkets.Sweden, settings.Folder, settings.Folder, Log.Null,
            name => offline.TryGetValue(name, out var value) ? value : null, "sv"));   // no open set for its markets
    }
}
