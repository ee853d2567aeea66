using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using AuthRetry;
using Caltania.Auth;
using Caltania.Bim.Account;
using Caltania.Bim.Contracts;
using Caltania.Bim.Host;
using Caltania.Bim.Host.Norms;
using Caltania.Bim.Inventory;
using Caltania.Bim.Inventory.V2;
using Caltania.Bim.Markets;
using Caltania.Bim.Presentation;
using Caltania.Bim.Revit.Resources.Strings;
using Caltania.Bim.Rules;
using Caltania.Diagnostics;
using Caltania.Foundation;
using Caltania.Platform;
using Caltania.Security;
using Caltania.Stubs;
using Caltania.Upload;
using Google.Protobuf;

namespace Caltania.Bim.Revit.Tests;

public class AccountTests : IDisposable
{
    static readonly PlatformProfile Platform = BimMarkets.Current.Platform;
    readonly StandInServer server = StandInServer.Start();
    readonly RecordingSink sink = new();
    readonly SecureHttpClient client;
    readonly string folder = Path.Combine(Path.GetTempPath(), "caltania-tests", Guid.NewGuid().ToString("N"));

    public AccountTests()
    {
        var log = new Log("account", sink);
        // The client pins the platform's TLS keys and refuses any address the platform's policy
        // rejects. The last two arguments are a 20-second timeout and a limit of 1 << 20 =
        // 1,048,576.
        client = new SecureHttpClient(SecureHandler.Create(BackendFactory.Pins(Platform.TlsPins), log),
            address => ServerAddressPolicy.IsAllowed(address, Platform), log, TimeSpan.FromSeconds(20), 1 << 20);
    }

    public void Dispose() => server.Dispose();

    sealed class RecordingSink : ILogSink
    {
        public readonly List<LogRecord> Records = new();
        /// <summary>
        /// Log writes may arrive from background tasks while a test reads the list, so adding
        /// happens under the list's lock.
        /// </summary>
        public void Write(LogRecord record) { lock (Records) Records.Add(record); }
    }

    // What the user's browser does: open the authorisation page and follow its redirect to the loopback listener.
    sealed class Browser : ISystemBrowser
    {
        /// <summary>
        /// Lets a test rewrite the authorisation address before it is requested. The default leaves
        /// it unchanged.
        /// </summary>
        public Func<string, string> Tamper = address => address;
        public bool Open(Uri address)
        {
            // The request is started without being awaited, so Open returns at once as a real
            // browser launch would. Failures of this background request go unobserved.
            Task.Run(async () => { using var http = new HttpClient(); (await http.GetAsync(Tamper(address.AbsoluteUri))).Dispose(); });
            return true;
        }
    }

    // The token file that the backend and the pack refresh read.
    TokenFileStore Keys() => new(folder, Platform.Id.Value + RevitStrings.NormsMarket_TokenStoreSuffix, Log.Null);

    /// <summary>
    /// The last two lambdas fix the device label and the page shown after sign-in. The label is the
    /// same one Backend() passes, so the backend reads the key this flow stores.
    /// </summary>
    SignInFlow Flow(IKeyStore keys, Browser browser) => new(Platform,
        new SignInEndpoints(new Uri(server.Address, StandInServer.AuthorizeRoute), new Uri(server.Address, StandInServer.TokenRoute)),
        client.SendAsync, browser, keys, () => "revit-0a1b", () => "<p>Signed in.</p>");

    async Task<TokenFileStore> SignedIn()
    {
        var keys = Keys();
        (await Flow(keys, new Browser()).SignInAsync(CancellationToken.None)).ValueOrThrow();
        return keys;
    }

    ICheckBackend Backend() => BackendFactory.Create(BimMarkets.Current, folder, Log.Null, new UiStrings(Platform.DefaultLanguage), "revit-0a1b",
        name => name == BackendFactory.ServerSetting ? server.Address.AbsoluteUri : null);

    /// <summary>
    /// Every request goes through AuthRetryHandler with the stored key. The expired-key test shows
    /// that a refused key is forgotten.
    /// </summary>
    SendRequest Authorized(IKeyStore keys) => (make, time) => AuthRetryHandler.SendWithAuthRetry(client.SendAsync, keys, make, time);

    // The rules area's own inventory: two exit doors, one too narrow, and a stair.
    static byte[] Package() => JsonParser.Default.Parse<InventoryPackage>(
        File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "Rules", "inventory.json"))).ToByteArray();

    // An export run's folder with its inventory package, as the inventory export leaves it.
    static string Run()
    {
        // Writes the package under the inventory export's file name inside a new run folder. The
        // run id is what CheckAsync takes.
        File.WriteAllBytes(Path.Combine(WorkFolder.Current.Create(out string runId), global::Resources.StringTable.ResourceString1172()), Package());
        return runId;
    }

    [Fact]
    public async Task SignInThroughTheBrowserKeepsTheKeyAndRefusesAForgedState()
    {
        var keys = Keys();
        var signIn = Flow(keys, new Browser());
        Assert.False(signIn.IsSignedIn);
        Assert.True((await signIn.SignInAsync(CancellationToken.None)).ValueOrThrow());
        Assert.True(signIn.IsSignedIn);
        Assert.False(string.IsNullOrEmpty(keys.Load()));

        // Rewriting the state parameter stands for a redirect carrying a state this flow never
        // issued. A fresh key store keeps the first sign-in's key out of the result.
        var forged = await Flow(Keys(), new Browser { Tamper = address => Regex.Replace(address, "state=[^&]*", "state=forged") })
            .SignInAsync(CancellationToken.None);
        Assert.False(forged.TryGetValue(out _, out var failure));
        Assert.Equal(SignInKeys.StateMismatch, failure!.Code);
    }

    [Fact]
    public async Task TheServerCheckUploadsTheRunsInventoryAndGivesItsFindingsBack()
    {
        await SignedIn();
        var backend = Backend();
        Assert.True(backend.IsSignedIn);
        Assert.Empty((await backend.GetCheckPlanAsync(CancellationToken.None)).ValueOrThrow().Ids);

        string runId = Run();
        var report = (await backend.CheckAsync(runId, null, CancellationToken.None)).ValueOrThrow();
        Assert.Equal(new[] { "exit_door_width", "stair_riser_height" }, report.Findings.Select(finding => finding.RuleId));
        // Once checked, the run's folder no longer resolves, so a run id serves one check only.
        Assert.Null(WorkFolder.Current.Resolve(runId));
    }

    [Fact]
    public async Task ThePackRefreshIsRefusedWithoutALicenceAndReadAsUnpaid()
    {
        var keys = await SignedIn();
        // CanAsk follows the availability lambda, which is true while the token file holds a key.
        var packs = new HttpRulePackServer(new Uri(server.Address, StandInServer.PackRoute), Authorized(keys), () => keys.Load() != null, "caltania-ru", Log.Null);
        Assert.True(packs.CanAsk);
        var refused = await packs.RequestAsync("RU", "", CancellationToken.None);
        Assert.False(refused.TryGetValue(out _, out var failure));
        Assert.Equal(StandInServer.PackRefusal, failure!.Code);
        Assert.True(PackLifecycle.IsUnpaid(failure.Code));
    }

    [Fact]
    public async Task AnExpiredKeyIsForgottenAndTheSessionReportedExpired()
    {
        Keys().Save("stale");
        var backend = Backend();
        Assert.True(backend.IsSignedIn);
        var checkedRun = await backend.CheckAsync(Run(), null, CancellationToken.None);
        Assert.False(checkedRun.TryGetValue(out _, out var failure));
        Assert.Equal(AuthRetryHandler.ExpiredAuthPath, failure!.Code);
        // The refused key has been forgotten, so the session no longer counts as signed in.
        Assert.False(backend.IsSignedIn);
    }

    [Fact]
    public async Task RequestsOutsideTheAddressPolicyAreRefused()
    {
        // A foreign host, and the platform's own address downgraded to http on port 80. Both are
        // refused with AddressRefusedCode.
        foreach (var outside in new[] { new Uri("https://example.org/"), new UriBuilder(Platform.AppUrl) { Scheme = "http", Port = 80 }.Uri })
        {
            var refused = await client.SendAsync(() => new HttpRequestMessage(HttpMethod.Get, outside), CancellationToken.None);
            Assert.False(refused.TryGetValue(out _, out var failure));
            Assert.Equal(SecureHttpClient.AddressRefusedCode, failure!.Code);
        }
        // A sign-in request cannot even be built for a foreign authorisation address.
        Assert.False(SignInRequest.Create(new Uri("https://example.org/oauth/authorize"), Platform, "addin", server.Address).TryGetValue(out _, out _));

        // A remembered upload on another origin is dropped, logged, and a fresh one created on the collection's.
        var keys = await SignedIn();
        var uploads = new Uri(server.Address, StandInServer.UploadsRoute);
        // Same path, but on host "localhost", so the remembered upload's origin differs from the
        // collection's.
        var stale = new UploadTicket(new Uri(new UriBuilder(server.Address) { Host = "localhost" }.Uri, StandInServer.UploadsRoute + "elsewhere"), Package().Length);
        var log = new Log("upload", sink);
        var ticket = (await new TusUploader(Authorized(keys), securityLog: log).UploadAsync(uploads, new MemoryStream(Package()),
            new Dictionary<string, string>(), stale, _ => { }, null, CancellationToken.None)).ValueOrThrow();
        Assert.True(UriOrigin.Same(ticket.UploadAddress, uploads));
        Assert.Contains(sink.Records, record => record.Event == UploadEvents.ForeignLocation);
    }

    [Fact]
    public void PinsMatchTheCertificatesKeyAndChainErrorsAreRefusedInEveryMode()
    {
        var log = new Log("security", sink);
        var certificate = new X509Certificate2(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Data", "Account", "pinned.cer")));
        using var chain = new X509Chain();
        chain.Build(certificate);
        // In Enforce mode only a pin matching the certificate's key passes. A different pin and an
        // empty pin set both fail.
        var pinned = new PinSet(PinningMode.Enforce, new[] { SpkiPin.Parse("sha256/n9QX+ocCsPlPtIvWF153FcF2RzgEbhGctfO06s9JRJI=") });
        Assert.True(SecureHandler.ValidateChain(pinned, log, "host", certificate, chain, SslPolicyErrors.None));
        Assert.False(SecureHandler.ValidateChain(new PinSet(PinningMode.Enforce, new[] { SpkiPin.Parse("sha256/" + Convert.ToBase64String(new byte[32])) }),
            log, "host", certificate, chain, SslPolicyErrors.None));
        Assert.False(SecureHandler.ValidateChain(new PinSet(PinningMode.Enforce, new SpkiPin[0]), log, "host", certificate, chain, SslPolicyErrors.None));
        // ChainOnly needs no pins, yet a name mismatch reported by the chain is still refused.
        Assert.False(SecureHandler.ValidateChain(new PinSet(PinningMode.ChainOnly, new SpkiPin[0]), log, "host", certificate, chain,
            SslPolicyErrors.RemoteCertificateNameMismatch));

        string pin = "sha256/" + Convert.ToBase64String(new byte[32]);
        // The value is split on ';' and ','. "sha256/short" and "not-a-pin" are dropped with one
        // PolicyPinInvalid record each, hence the count of two.
        var pins = new MachinePolicyPinSource(@"SOFTWARE\Policies\Caltania", log, _ => pin + "; sha256/short ,not-a-pin").Read();
        Assert.Equal(pin, Assert.Single(pins).ToString());
        Assert.Equal(2, sink.Records.Count(record => record.Message == SecurityMessages.PolicyPinInvalid));
        // A registry read that throws yields no pins instead of an exception.
        Assert.Empty(new MachinePolicyPinSource("key", log, _ => throw new UnauthorizedAccessException()).Read());
    }

    [Fact]
    public void DeviceLabelIsMadeOnceAHostAndKept()
    {
        var store = new SettingsStore(Path.Combine(Path.GetTempPath(), "caltania-tests", Guid.NewGuid().ToString("N")));
        string label = DeviceLabel.For(store, "revit");
        Assert.True(DeviceLabel.IsLabelOf(label, "revit"));
        Assert.Equal(label, DeviceLabel.For(store, "revit"));
        // A label written straight into the store is not accepted as it stands, and For hands out
        // another.
        store.Write(DeviceLabel.StorageKey("revit"), "revit-zzzz");
        Assert.NotEqual("revit-zzzz", DeviceLabel.For(store, "revit"));
        // A host name carrying path characters is refused.
        Assert.Throws<ArgumentException>(() => DeviceLabel.For(store, "../revit"));
    }
}
