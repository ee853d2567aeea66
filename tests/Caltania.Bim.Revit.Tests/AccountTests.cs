using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using AuthRetry;
using Caltania.Auth;
using Caltania.Bim.Account;
using Caltania.Bim.Addin.V1;
using Caltania.Bim.Contracts;
using Caltania.Bim.Host.Norms;
using Caltania.Bim.Inventory.V2;
using Caltania.Bim.Rules;
using Caltania.Diagnostics;
using Caltania.Foundation;
using Caltania.Security;
using Caltania.Stubs;
using Caltania.Upload;
using Google.Protobuf;

namespace Caltania.Bim.Revit.Tests;

public class AccountTests : IDisposable
{
    readonly StandInServer server = StandInServer.Start();
    readonly RecordingSink sink = new();
    readonly SecureHttpClient client;

    public AccountTests()
    {
        var log = new Log("account", sink);
        client = new SecureHttpClient(SecureHandler.Create(new PinSet(PinningMode.ChainOnly, new SpkiPin[0]), log),
            address => UriOrigin.Same(new Uri(address, "/"), server.Address), log, TimeSpan.FromSeconds(20), 1 << 20);
    }

    public void Dispose() => server.Dispose();

    sealed class RecordingSink : ILogSink
    {
        public readonly List<LogRecord> Records = new();
        public void Write(LogRecord record) { lock (Records) Records.Add(record); }
    }

    sealed class MemoryKeys : IKeyStore
    {
        public string? Key;
        public string? Load() => Key;
        public Result<bool> Save(string key) { Key = key; return Result.Ok(true); }
        public void Forget() => Key = null;
    }

    const string Verifier = "v3rifier-v3rifier-v3rifier-v3rifier-v3rifier-1234";

    // What the browser does: open the authorisation page and follow its redirect to the loopback listener.
    async Task<(Result<SignInAnswer> Answer, Uri Redirect)> Browse(string sentState, string browserState)
    {
        using var listener = LoopbackCallbackListener.Start("<p>Signed in.</p>").ValueOrThrow();
        var heard = listener.WaitAsync(sentState, TimeSpan.FromSeconds(20), CancellationToken.None);
        string challenge;
        using (var sha = SHA256.Create())
            challenge = Convert.ToBase64String(sha.ComputeHash(Encoding.ASCII.GetBytes(Verifier))).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        var page = new Uri(server.Address, StandInServer.AuthorizeRoute + "?response_type=code&client_id=addin&code_challenge_method=S256"
            + "&code_challenge=" + challenge + "&state=" + browserState + "&redirect_uri=" + Uri.EscapeDataString(listener.RedirectAddress.AbsoluteUri));
        using (var browser = new HttpClient())
            (await browser.GetAsync(page)).Dispose();
        return (await heard, listener.RedirectAddress);
    }

    // The code for a key, as the add-in's token request has it.
    async Task<string> SignIn()
    {
        var (answer, redirect) = await Browse("s-1", "s-1");
        using var reply = (await client.SendAsync(() => new HttpRequestMessage(HttpMethod.Post, new Uri(server.Address, StandInServer.TokenRoute))
        {
            Content = new StringContent("grant_type=authorization_code&client_id=addin&code=" + answer.ValueOrThrow().Code + "&code_verifier=" + Verifier
                + "&redirect_uri=" + Uri.EscapeDataString(redirect.AbsoluteUri) + "&device_label=revit-0a1b", Encoding.UTF8, "application/x-www-form-urlencoded"),
        }, CancellationToken.None)).ValueOrThrow();
        Assert.False(ContractCodec.NamesAnotherMessage(reply.Content, TokenResponse.Descriptor));
        var body = await ContractCodec.ReadBodyAsync(reply.Content, ReadLimits.Small.MaxBytes, SignInKeys.Unreachable, CancellationToken.None);
        return body.Bind(bytes => ContractCodec.FromBinary<TokenResponse>(bytes, ReadLimits.Small, SignInKeys.Unreachable)).ValueOrThrow().Key;
    }

    SendRequest Authorized(IKeyStore keys) => (make, time) => AuthRetryHandler.SendWithAuthRetry(client.SendAsync, keys, make, time);

    // The rules area's own inventory: two exit doors, one too narrow, and a stair.
    static byte[] Package() => JsonParser.Default.Parse<InventoryPackage>(
        File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "Rules", "inventory.json"))).ToByteArray();

    [Fact]
    public async Task SignInThroughTheLoopbackListenerAndRefuseAForgedState()
    {
        Assert.False(string.IsNullOrEmpty(await SignIn()));

        var (forged, _) = await Browse("s-2", "forged");
        Assert.False(forged.TryGetValue(out _, out var failure));
        Assert.Equal(SignInKeys.StateMismatch, failure!.Code);
    }

    [Fact]
    public async Task UploadTheInventoryWithTusAndGetItsFindingsBack()
    {
        var keys = new MemoryKeys { Key = await SignIn() };
        var uploads = new Uri(server.Address, StandInServer.UploadsRoute);
        byte[] package = Package();
        var uploader = new TusUploader(Authorized(keys), 7);
        UploadTicket? noted = null;
        var ticket = (await uploader.UploadAsync(uploads, new MemoryStream(package), new Dictionary<string, string> { ["kind"] = "inventory" },
            null, given => noted = given, null, CancellationToken.None)).ValueOrThrow();
        Assert.Equal(package.Length, ticket.Length);
        Assert.Same(ticket, noted);

        // A remembered ticket of the same length is asked where it stands, not created again.
        var resumed = (await uploader.UploadAsync(uploads, new MemoryStream(package), new Dictionary<string, string>(), ticket, _ => { }, null,
            CancellationToken.None)).ValueOrThrow();
        Assert.Equal(ticket.UploadAddress, resumed.UploadAddress);

        var start = new StartCheckRequest { UploadId = ticket.UploadAddress.Segments.Last() };
        using var started = (await Authorized(keys)(() => new HttpRequestMessage(HttpMethod.Post, new Uri(server.Address, StandInServer.ChecksRoute))
            { Content = ContractCodec.Body(start) }, CancellationToken.None)).ValueOrThrow();
        Assert.Equal(HttpStatusCode.Accepted, started.StatusCode);
        var check = ContractCodec.FromBinary<StartCheckResponse>(await started.Content.ReadAsByteArrayAsync(), ReadLimits.Small, "bad").ValueOrThrow();

        using var polled = (await Authorized(keys)(() => new HttpRequestMessage(HttpMethod.Get, new Uri(server.Address, StandInServer.ChecksRoute + "/" + check.CheckId)),
            CancellationToken.None)).ValueOrThrow();
        var status = ContractCodec.FromBinary<CheckStatus>(await polled.Content.ReadAsByteArrayAsync(), ReadLimits.Report, "bad").ValueOrThrow();
        Assert.Equal(CheckState.Done, status.State);
        Assert.Equal(new[] { "exit_door_width", "stair_riser_height" }, status.Report.Findings.Select(finding => finding.RuleId));
    }

    [Fact]
    public async Task ThePackRefreshIsRefusedWithoutALicenceAndReadAsUnpaid()
    {
        var keys = new MemoryKeys { Key = await SignIn() };
        var packs = new HttpRulePackServer(new Uri(server.Address, StandInServer.PackRoute), Authorized(keys), () => keys.Key != null, "caltania-ru", Log.Null);
        Assert.True(packs.CanAsk);
        var refused = await packs.RequestAsync("RU", "", CancellationToken.None);
        Assert.False(refused.TryGetValue(out _, out var failure));
        Assert.Equal(StandInServer.PackRefusal, failure!.Code);
        Assert.True(PackLifecycle.IsUnpaid(failure.Code));
    }

    [Fact]
    public async Task AnExpiredKeyIsForgottenAndTheSessionReportedExpired()
    {
        var keys = new TokenFileStore(Path.Combine(Path.GetTempPath(), "caltania-tests", Guid.NewGuid().ToString("N")), "caltania-ru.token", Log.Null);
        keys.Save("stale");
        Assert.Equal("stale", keys.Load());
        var uploaded = await new TusUploader(Authorized(keys)).UploadAsync(new Uri(server.Address, StandInServer.UploadsRoute),
            new MemoryStream(Package()), new Dictionary<string, string>(), null, _ => { }, null, CancellationToken.None);
        Assert.False(uploaded.TryGetValue(out _, out var failure));
        Assert.Equal(AuthRetryHandler.ExpiredAuthPath, failure!.Code);
        Assert.Null(keys.Load());
    }

    [Fact]
    public async Task RequestsOutsideTheAddressPolicyAreRefused()
    {
        var keys = new MemoryKeys { Key = await SignIn() };
        var foreign = new UriBuilder(server.Address) { Host = "localhost" }.Uri;
        var refused = await client.SendAsync(() => new HttpRequestMessage(HttpMethod.Get, foreign), CancellationToken.None);
        Assert.False(refused.TryGetValue(out _, out var failure));
        Assert.Equal(SecureHttpClient.AddressRefusedCode, failure!.Code);

        // A remembered upload on another origin is dropped, logged, and a fresh one created on the collection's.
        var uploads = new Uri(server.Address, StandInServer.UploadsRoute);
        var stale = new UploadTicket(new Uri(foreign, StandInServer.UploadsRoute + "elsewhere"), Package().Length);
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
        var pinned = new PinSet(PinningMode.Enforce, new[] { SpkiPin.Parse("sha256/n9QX+ocCsPlPtIvWF153FcF2RzgEbhGctfO06s9JRJI=") });
        Assert.True(SecureHandler.ValidateChain(pinned, log, "host", certificate, chain, SslPolicyErrors.None));
        Assert.False(SecureHandler.ValidateChain(new PinSet(PinningMode.Enforce, new[] { SpkiPin.Parse("sha256/" + Convert.ToBase64String(new byte[32])) }),
            log, "host", certificate, chain, SslPolicyErrors.None));
        Assert.False(SecureHandler.ValidateChain(new PinSet(PinningMode.Enforce, new SpkiPin[0]), log, "host", certificate, chain, SslPolicyErrors.None));
        Assert.False(SecureHandler.ValidateChain(new PinSet(PinningMode.ChainOnly, new SpkiPin[0]), log, "host", certificate, chain,
            SslPolicyErrors.RemoteCertificateNameMismatch));

        string pin = "sha256/" + Convert.ToBase64String(new byte[32]);
        var pins = new MachinePolicyPinSource(@"SOFTWARE\Policies\Caltania", log, _ => pin + "; sha256/short ,not-a-pin").Read();
        Assert.Equal(pin, Assert.Single(pins).ToString());
        Assert.Equal(2, sink.Records.Count(record => record.Message == SecurityMessages.PolicyPinInvalid));
        Assert.Empty(new MachinePolicyPinSource("key", log, _ => throw new UnauthorizedAccessException()).Read());
    }

    [Fact]
    public void DeviceLabelIsMadeOnceAHostAndKept()
    {
        var store = new SettingsStore(Path.Combine(Path.GetTempPath(), "caltania-tests", Guid.NewGuid().ToString("N")));
        string label = DeviceLabel.For(store, "revit");
        Assert.True(DeviceLabel.IsLabelOf(label, "revit"));
        Assert.Equal(label, DeviceLabel.For(store, "revit"));
        store.Write(DeviceLabel.StorageKey("revit"), "revit-zzzz");
        Assert.NotEqual("revit-zzzz", DeviceLabel.For(store, "revit"));
        Assert.Throws<ArgumentException>(() => DeviceLabel.For(store, "../revit"));
    }
}
