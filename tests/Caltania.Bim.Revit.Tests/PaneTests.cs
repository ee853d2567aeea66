using System.Collections.Concurrent;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using Caltania.Bim.Findings.V2;
using Caltania.Bim.Host;
using Caltania.Bim.Host.Ids;
using Caltania.Bim.Host.UI;
using Caltania.Bim.Ids;
using Caltania.Bim.Ids.V1;
using Caltania.Bim.Inventory;
using Caltania.Bim.Presentation;
using Caltania.Bim.Presentation.Ids;
using Export;
using IdsAuditSupport;
using Navigation;

namespace Caltania.Bim.Revit.Tests;

// The add-in started on Revit's stand-in and its review pane driven as the example host drives it (README, "Pane"):
// the view model as PaneFactory builds it, with a UI-thread queue and the answers its file dialogs would give.
[Collection("Revit idle loop")]
public class PaneTests
{
    /// <summary>
    /// Static initializers run in the order they are written. Root must be set before Started calls
    /// Start, which reads Root, and Ui must be set before Controlled wraps it.
    /// </summary>
    private static readonly string Root = Repository();
    private static readonly UIApplication Ui = new(new Application());
    private static readonly UIControlledApplication Controlled = new(Ui);
    private static readonly Result Started = Start();

    /// <summary>
    /// This queue stands for the pane's UI thread. The pane posts work to it through queue.Enqueue,
    /// and only Idle runs that work.
    /// </summary>
    private readonly ConcurrentQueue<Action> queue = new();
    /// <summary>
    /// xUnit builds a new instance for each test, so each test writes into a folder of its own. The
    /// report test counts every file in that folder.
    /// </summary>
    private readonly string output = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "pane-" + Guid.NewGuid().ToString("N"))).FullName;
    /// <summary>
    /// Null until the TEP test sets it. The runner reads it through a closure only when filling, so
    /// setting it just before FillTepCommand is enough.
    /// </summary>
    private string? tepTarget;
    private readonly ReviewPaneViewModel pane;
    private readonly List<Uri> opened = new();

    // The pane's web launcher and the user's browser: the web app's address recorded, the sign-in page's redirect followed.
    private sealed class Browser(List<Uri> opened) : Caltania.Bim.Account.ISystemBrowser, Caltania.Bim.Findings.IWebLauncher
    {
        void Caltania.Bim.Findings.IWebLauncher.Open(Uri address) => opened.Add(address);
        public bool Open(Uri address)
        {
            // Returns before the request finishes. The sign-in test waits for the followed
            // redirect through Idle.
            Task.Run(async () => { using var http = new System.Net.Http.HttpClient(); (await http.GetAsync(address)).Dispose(); });
            return true;
        }
    }

    public PaneTests() => pane = Pane(HostRuntime.Backend);

    private ReviewPaneViewModel Pane(Caltania.Bim.Account.ICheckBackend? backend)
    {
        var runner = new IdsRunner(IdsModelProvider.GetInstance(),
            () => new IdsFile("walls-and-doors.ids", File.ReadAllBytes(Path.Combine(Root, "tests/Caltania.Bim.Revit.Tests/Data/Ids/walls-and-doors.ids")), IdsSource.Local),
            new IdsAuditorProxy(), new IdsExportMappingStore(HostRuntime.Settings),
            () => new[] { Path.Combine(Root, "examples/Host/tep-psets.xml") }, () => tepTarget!);
        PaneFactory.GetFormatter().ExportFolder = output;
        return new ReviewPaneViewModel(HostRuntime.Market, HostRuntime.Strings, InventoryExporter.Instance, HostRuntime.Preference,
            HostRuntime.Version, queue.Enqueue, ModelNavigator.Instance, new Browser(opened), HostRuntime.Consent, backend, runner,
            HostRuntime.LocalNorms, HostRuntime.NormsMode, PaneFactory.GetFormatter());
    }

    private static string Repository()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!Directory.Exists(Path.Combine(dir.FullName, "examples"))) dir = dir.Parent!;
        return dir.FullName;
    }

    private static Result Start()
    {
        // XDG_DATA_HOME points at a new folder on every run. It is set before the add-in starts so
        // that startup already sees it.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "pane-settings-" + Guid.NewGuid().ToString("N")));
        Ui.OpenAndActivateDocument(Path.Combine(Root, "examples/Host/office.xml"));
        return new App().OnStartup(Controlled);
    }

    // Revit's idle loop and the pane's UI thread, until the pane is done.
    private void Idle(Func<bool> done)
    {
        // After one minute the loop gives up even if the pane is not done, so a stuck wait shows
        // up as a failing assertion instead of a hang.
        var until = DateTime.UtcNow.AddMinutes(1);
        do
        {
            Thread.Sleep(20);
            Ui.Idle();
            while (queue.TryDequeue(out var next)) next();
        } while ((!done() || !queue.IsEmpty) && DateTime.UtcNow < until);
    }

    // Consent given (it starts the collection) or, once given, the collection; then the local norms check.
    private FindingsViewModel Collected()
    {
        (pane.NeedsConsent ? pane.AgreeCommand : pane.CollectCommand).Execute(null);
        // The collect command is enabled again only once the run, including the local check, has
        // finished.
        Idle(() => pane.CollectCommand.CanExecute(null));
        return pane.Findings;
    }

    [Fact]
    public void StartingAddsTheRibbonButtonAndRegistersThePaneWhoseSkinHoldsEveryRequiredKey()
    {
        Assert.Equal(Result.Succeeded, Started);
        var button = (PushButton)Assert.Single(Assert.Single(Controlled.GetRibbonPanels(HostRuntime.Market.Platform.ProductName)).GetItems());
        Assert.Equal((typeof(ShowPaneCommand).FullName, typeof(AlwaysAvailable).FullName), (button.ClassName, button.AvailabilityClassName));
        Assert.Equal(HostRuntime.Market.Platform.ProductName, Ui.GetDockablePane(new DockablePaneId(PaneIds.GetPaneId())).GetTitle());
        Assert.Empty(Caltania.Presentation.Wpf.Skin.Load(HostRuntime.AssemblyName, SkinContract.ResourcePath).MissingKeys(SkinContract.RequiredKeys));
    }

    [Fact]
    public void ConsentCollectsAndChecksLocallyAndWithdrawingForgetsTheFindings()
    {
        ExportSummary? collected = null;
        pane.Collected += summary => collected = summary;
        var findings = Collected();

        Assert.True(HostRuntime.Consent.IsGiven);
        // collected is set by the Collected event while Collected() runs.
        var status = pane.DescribeExport(collected!);
        foreach (var line in new[] { "Project: 1", "Sheets and annotations: 1", "The model has no unsaved changes." })
            Assert.Contains(line, status);
        Assert.Equal(new[] { "exit_door_width", "stair_riser_height" }, findings.Groups.Select(g => g.RuleId));
        Assert.Equal(2, findings.Counters.Single(c => c.Outcome == Outcome.Violated).Count);
        Assert.Equal("Single Flush Door: 700 x 2100 (31)", findings.Groups[0].Rows[0].Elements.Single());
        Assert.Contains("RU", findings.PackText);
        Assert.Equal("Checked against: Russia (Россия)", findings.Header);
        Assert.Equal("Open norm set RU, data 2025.1", pane.PackPreviewText);

        pane.WithdrawCommand.Execute(null);
        Assert.True(pane.NeedsConsent);
        Assert.False(HostRuntime.Consent.IsGiven);
        Assert.Null(pane.Findings);
    }

    [Fact]
    public void ChoosingALanguageSavesItForTheNextStartAndSaysSo()
    {
        pane.SelectedLanguage = pane.Languages.Single(l => l.Code.Value == "ru");
        try
        {
            Assert.Equal("ru", HostRuntime.Preference.Read()!.Value.Value);
            Assert.Equal(HostRuntime.Strings["LanguageRestartHint"], pane.LanguageHint);
        }
        finally
        {
            // The preference is shared across tests, so the starting language is restored even
            // when an assertion fails.
            pane.SelectedLanguage = pane.Languages.Single(l => l.Code == HostRuntime.Strings.Language);
        }
    }

    [Fact]
    public void CheckingOnTheServerIsRememberedAndTurnsTheLocalCheckOff()
    {
        pane.UseCabinet = true;
        try
        {
            Assert.True(HostRuntime.NormsMode.UseCabinet);
            Assert.False(pane.ChecksLocally);
            Assert.Empty(pane.PackPreviewText);
        }
        finally
        {
            // NormsMode keeps this choice, so it is turned off again for the tests that follow.
            pane.UseCabinet = false;
        }
    }

    [Fact]
    public void CheckingAnIdsFileAddsItsTabBesideTheNorms()
    {
        Collected();
        pane.CheckIdsCommand.Execute(null);
        Idle(() => pane.CheckIdsCommand.CanExecute(null));

        var tab = pane.Findings.Tabs.Last();
        Assert.Contains("walls-and-doors.ids", tab.Title);
        tab.SelectCommand.Execute(null);
        Assert.Equal(7, pane.Findings.Counters.Single(c => c.Outcome == Outcome.Violated).Count);
        var messages = pane.Findings.Groups.SelectMany(g => g.Rows).Select(r => r.Message).ToList();
        Assert.Contains(messages, m => m.Contains("Revit: Fire Rating on the type is written to Pset_WallCommon.FireRating"));
        Assert.Contains(messages, m => m.Contains("Revit: Name is taken from $Name on the element"));
    }

    [Fact]
    public void FillingTheTepWritesTheRoomsZonesThroughThePickedExportMapping()
    {
        Collected();
        tepTarget = Path.Combine(output, "office.tep");
        // The export mapping is picked before filling, since the fill writes through it.
        pane.PickIdsMappingCommand.Execute(null);
        pane.FillTepCommand.Execute(null);
        Idle(() => pane.FillTepCommand.CanExecute(null));

        var tep = File.ReadAllText(tepTarget);
        Assert.Contains("<TotalArea>27.7</TotalArea>", tep);
        Assert.Contains("<ApartmentArea>18.5</ApartmentArea>", tep);
        Assert.Contains("<FloorsAboveGround>1</FloorsAboveGround>", tep);
        Assert.Contains("5 filled", pane.Status);
        // The status reports the count of filled fields, not their names.
        Assert.DoesNotContain("TotalArea", pane.Status);
    }

    [Fact]
    public void TheChosenIfcExportVersionIsRememberedAndOffered()
    {
        var first = pane.SelectedIdsExportVersion;
        pane.SelectedIdsExportVersion = pane.IdsExportVersions.Last();
        try
        {
            Assert.Equal(pane.IdsExportVersions.Last().Id, new IdsExportMappingStore(HostRuntime.Settings).Version);
            Assert.NotEqual(first, pane.SelectedIdsExportVersion);
        }
        finally
        {
            // The version is kept in HostRuntime.Settings, so the first one is restored for later
            // tests.
            pane.SelectedIdsExportVersion = first;
        }
    }

    [Fact]
    public void OnTheServerRouteSigningInChecksTheModelThereAndShowsItsFindings()
    {
        using var server = Caltania.Stubs.StandInServer.Start();
        // The settings lookup answers only the server setting, with the local server's address.
        // Every other name reads as null.
        var cabinet = Pane(BackendFactory.Create(HostRuntime.Market, output, Caltania.Diagnostics.Log.Null, HostRuntime.Strings, "revit-test",
            name => name == BackendFactory.ServerSetting ? server.Address.AbsoluteUri : null, new Browser(opened)));
        cabinet.UseCabinet = true;
        try
        {
            (cabinet.NeedsConsent ? cabinet.AgreeCommand : cabinet.CollectCommand).Execute(null);
            // Signing in opens the sign-in page through Browser.Open, which follows the redirect
            // in the background.
            Idle(() => cabinet.NeedsSignIn);
            cabinet.SignInCommand.Execute(null);
            Idle(() => cabinet.Findings is not null && cabinet.CollectCommand.CanExecute(null));

            Assert.Equal(new[] { "exit_door_width", "stair_riser_height" }, cabinet.Findings!.Groups.Select(g => g.RuleId));
            Assert.Equal(2, cabinet.Findings.Counters.Single(c => c.Outcome == Outcome.Violated).Count);
        }
        finally
        {
            cabinet.UseCabinet = false;
        }
    }

    [Fact]
    public void TheWebAppOpensAtTheMarketsAddress()
    {
        Collected().Groups[0].Rows[0].OpenWebCommand.Execute(null);

        Assert.Equal(HostRuntime.Market.Platform.AppUrl, Assert.Single(opened));
    }

    [Fact]
    public void ShowingAFindingSelectsItsElementsInTheModel()
    {
        var row = Collected().Groups[1].Rows[0];
        row.ShowCommand.Execute(null);
        // Show is posted to the UI queue, so the selection exists only after the queue drains.
        Idle(() => queue.IsEmpty);

        Assert.Equal(new[] { "61" }, Ui.ActiveUIDocument!.Selection.GetElementIds().Select(id => id.ToString()));
        Assert.Contains("Level 1", pane.Status);
    }

    [Fact]
    public void FailureCodesWithoutTextOfTheirOwnReadAsTheirFamilysText()
    {
        // A code without its own text falls back to the text of its family, taken from the prefix
        // before "/". A code with no known family reads as the technical error.
        Assert.Equal(HostRuntime.Strings["Error_net_unreachable"], pane.TranslateError("net/timeout"));
        Assert.Equal(HostRuntime.Strings["Error_local_pack_refused"], pane.TranslateError("local/pack-gone"));
        Assert.Equal(HostRuntime.Strings["Error_local_failed"], pane.TranslateError("local/other"));
        Assert.Equal(HostRuntime.Strings["Error_technical"], pane.TranslateError("odd"));
        // each code that a collection can end in has its own text
        foreach (var code in new[] { ModelIdentity.NoProjectInfo, Host.Inventory.InventoryRun.PrivacyDamaged, Host.Inventory.InventoryRun.FormRefusedCode, "export/failed", "export/busy", "export/no-document" })
            Assert.DoesNotContain("Error_", pane.DescribeExport(ExportSummary.Failed(code)));
    }

    [Fact]
    public void SavingTheReportWritesEachFormat()
    {
        Collected().SaveReportCommand.Execute(null);

        // Exactly these four files are expected, which relies on the folder being empty before
        // this test.
        Assert.Equal(new[] { ".bcf", ".json", ".pdf", ".xlsx" }, Directory.GetFiles(output).Select(Path.GetExtension).OrderBy(e => e));
        Assert.NotEmpty(pane.Findings.SavedText);
    }
}
