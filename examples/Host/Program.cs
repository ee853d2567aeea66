// The example host: it plays Revit's part for the add-in on Revit's stand-in (stubs/Revit), as README.md's start
// command runs it. It loads the add-in, starts it, opens the model file, presses the ribbon button and then does the
// pane's actions named on its command line on the pane's view model, entering just behind the WPF view and its file
// dialogs (which Mono can't run) with the paths a dialog would return. Between actions it runs Revit's idle loop
// (the external events raised) and the pane's UI-thread queue, and prints what comes back.
//   Host MODEL [consent] [collect] [server[=ADDRESS]] [ids=FILE] [mapping=FILE] [tep=FILE] [show] [save=FOLDER] [withdraw]
using System.Collections.Concurrent;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Caltania.Bim.Host;
using Caltania.Bim.Host.Ids;
using Caltania.Bim.Host.UI;
using Caltania.Bim.Ids;
using Caltania.Bim.Ids.V1;
using Caltania.Bim.Presentation;
using Caltania.Bim.Presentation.Ids;
using Caltania.Bim.Revit;
using Export;
using IdsAuditSupport;
using Navigation;

var ui = new UIApplication(new Application());
var document = ui.OpenAndActivateDocument(args[0]);
var controlled = new UIControlledApplication(ui);
var app = new Caltania.Bim.Revit.App();
Console.WriteLine($"OnStartup: {app.OnStartup(controlled)} ({HostRuntime.Market.Platform.ProductName} {HostRuntime.Version}, {HostRuntime.Strings.Language.Value})");
foreach (var panel in controlled.GetRibbonPanels(HostRuntime.Market.Platform.ProductName))
    Console.WriteLine($"ribbon: {panel.Name}: " + string.Join(", ", panel.GetItems().Select(i => ((PushButton)i).ItemText)));

string message = string.Empty;
Result pressed;
try { pressed = new ShowPaneCommand().Execute(new ExternalCommandData { Application = ui }, ref message, new ElementSet()); }
catch (Exception e) { pressed = Result.Failed; message = e.GetType().Name; }
Console.WriteLine($"button: {pressed} {message} (the WPF view needs PresentationFramework, which Mono lacks)");

// The view model as PaneFactory builds it, with the UI thread's queue and the dialogs' answers in place.
var queue = new ConcurrentQueue<Action>();
string? idsPath = null, tepPath = null, mappingPath = null;
var saver = PaneFactory.GetFormatter();
// The server route: the stand-in server started here (or the one at the address given) with CALTANIA_SERVER pointing
// at it, and a browser that follows the sign-in page's redirect as the user's would.
var serverArg = args.FirstOrDefault(a => a.Split('=')[0] == "server");
using var standIn = serverArg == "server" ? Caltania.Stubs.StandInServer.Start() : null;
var backend = serverArg is null ? HostRuntime.Backend : BackendFactory.Create(HostRuntime.Market, Path.Combine(Path.GetTempPath(), "caltania-host-" + Guid.NewGuid().ToString("N")),
    HostRuntime.Log, HostRuntime.Strings, "revit-host", name => name == BackendFactory.ServerSetting ? standIn?.Address.AbsoluteUri ?? serverArg.Substring(7) : null,
    new RedirectBrowser());
var runner = new IdsRunner(IdsModelProvider.GetInstance(),
    () => new IdsFile(Path.GetFileName(idsPath!), IdsFilePicker.ReadFileBytes(idsPath!, IdsLimits.Default.MaxFileBytes + 1), IdsSource.Local),
    new IdsAuditorProxy(), new IdsExportMappingStore(HostRuntime.Settings), () => new[] { Path.GetFullPath(mappingPath!) }, () => tepPath!);
var vm = new ReviewPaneViewModel(HostRuntime.Market, HostRuntime.Strings, InventoryExporter.Instance, HostRuntime.Preference,
    HostRuntime.Version, queue.Enqueue, ModelNavigator.Instance, new Caltania.Bim.Account.SystemBrowser(), HostRuntime.Consent, backend, runner,
    HostRuntime.LocalNorms, HostRuntime.NormsMode, saver);
Console.WriteLine($"pane: {vm.Header}, {vm.VersionText}; consent needed: {vm.NeedsConsent}");

foreach (var action in args.Skip(1))
{
    var (name, value) = action.IndexOf('=') is var at and > 0 ? (action.Substring(0, at), action.Substring(at + 1)) : (action, "");
    Console.WriteLine("> " + action);
    switch (name)
    {
        case "consent": vm.AgreeCommand.Execute(null); Idle(() => vm.CollectCommand.CanExecute(null)); Print(); break;
        case "server":
            vm.UseCabinet = true;
            vm.CollectCommand.Execute(null);
            Idle(() => vm.NeedsSignIn);
            Console.WriteLine(vm.Status);
            // the server's answer: once the sign-in is through, its report (the findings shown anew) or the pane's error
            var local = vm.Findings;
            vm.SignInCommand.Execute(null);
            Idle(() => vm.NeedsSignIn || vm.CollectCommand.CanExecute(null) && vm.Status != HostRuntime.Strings[UiKeys.PluginSignInBrowser]);
            if (vm.Findings != local) Print(); else Console.WriteLine(vm.Status);
            vm.UseCabinet = false;
            break;
        case "withdraw": vm.WithdrawCommand.Execute(null); Console.WriteLine($"consent needed: {vm.NeedsConsent}"); break;
        case "collect": vm.CollectCommand.Execute(null); Idle(() => vm.CollectCommand.CanExecute(null)); Print(); break;
        case "ids": idsPath = value; vm.CheckIdsCommand.Execute(null); Idle(() => vm.CheckIdsCommand.CanExecute(null)); Print(); break;
        case "mapping": mappingPath = value; vm.PickIdsMappingCommand.Execute(null); Console.WriteLine(vm.IdsMappingText); break;
        case "tep": tepPath = value; Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(value))); vm.FillTepCommand.Execute(null); Idle(() => vm.FillTepCommand.CanExecute(null)); Console.WriteLine(vm.Status); break;
        case "show":
            var row = vm.Findings?.Groups.SelectMany(g => g.Rows).FirstOrDefault(r => r.Finding.Elements.Count > 0);
            if (row is null) { Console.WriteLine("no finding with elements"); break; }
            Console.WriteLine($"showing {row.Title}: {string.Join("; ", row.Elements)}");
            row.ShowCommand.Execute(null);
            Idle(() => queue.IsEmpty);
            Console.WriteLine($"{vm.Status}; selected {string.Join(", ", document.Selection.GetElementIds().Select(id => id.ToString()))} in {document.ActiveView?.Name}");
            break;
        case "save":
            saver.ExportFolder = value;
            vm.Findings?.SaveReportCommand.Execute(null);
            Console.WriteLine(vm.Findings?.SavedText is { Length: > 0 } saved ? saved : vm.Status);
            foreach (var file in Directory.GetFiles(value)) Console.WriteLine($"  {Path.GetFileName(file)} {new FileInfo(file).Length} bytes");
            break;
    }
}

Console.WriteLine($"OnShutdown: {app.OnShutdown(controlled)}");

// Revit's idle loop and the pane's UI thread, until the pane is done and no event is left to run, or a minute has passed.
void Idle(Func<bool> done)
{
    var until = DateTime.UtcNow.AddMinutes(1);
    int ran;
    do
    {
        Thread.Sleep(50);
        ran = ui.Idle();
        while (queue.TryDequeue(out var next)) next();
    } while ((!done() || !queue.IsEmpty || ran > 0) && DateTime.UtcNow < until);
}

// What the pane shows: its status line, then the findings by audit and by outcome.
void Print()
{
    if (vm.Status.Length > 0) Console.WriteLine(vm.Status);
    if (vm.Findings is not { } findings) return;
    Console.WriteLine(findings.PackText is { Length: > 0 } pack ? $"{findings.Header} · {pack}" : findings.Header);
    foreach (var tab in findings.Tabs.DefaultIfEmpty())
    {
        tab?.SelectCommand.Execute(null);
        Console.WriteLine($"[{tab?.Title}] {findings.CheckedText} · " + string.Join(" · ", findings.Counters.Select(c => $"{c.Label} {c.Count}")));
        foreach (var row in findings.Groups.SelectMany(g => g.Rows))
            Console.WriteLine($"  {row.OutcomeLabel}: {row.Title}: {row.Message} {row.NormText} [{string.Join("; ", row.Elements)}]");
    }
    findings.Tabs.FirstOrDefault()?.SelectCommand.Execute(null);
}

// The user's browser on the sign-in page: it follows the redirect to the add-in's loopback listener, and fails to open
// a page it can't reach.
sealed class RedirectBrowser : Caltania.Bim.Account.ISystemBrowser
{
    public bool Open(Uri address)
    {
        using var http = new System.Net.Http.HttpClient();
        try { http.GetAsync(address).GetAwaiter().GetResult().Dispose(); return true; }
        catch (System.Net.Http.HttpRequestException) { return false; }
    }
}
