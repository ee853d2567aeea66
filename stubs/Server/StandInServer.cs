// Stand-in for the Caltania server (the "cabinet") that the add-in's account code talks to. It listens on 127.0.0.1
// only and keeps everything in memory. It is not the product's back end:
// - sign-in is a plain stand-in: GET oauth/authorize approves at once and redirects to the loopback redirect_uri with
//   a code and the state it was given; POST oauth/token swaps that code (PKCE S256 checked) for a key (TokenResponse);
// - upload is a small tus 1.0.0 server (creation, HEAD offset, PATCH) behind the Bearer key;
// - POST v1/checks checks an uploaded InventoryPackage with the project's own norms check (LocalNorms) and the open-set
//   pack that the add-in ships for the server's market; GET v1/checks/{id} answers its CheckStatus with the report;
// - any other route answers 404, the check plan (v1/check-plan) too: the account has no IDS plan;
// - POST v1/rules/pack, the licence/pack-key grant, always refuses: 403 with x-caltania-refusal: LIC_UNPAID.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Caltania.Bim.Addin.V1;
using Caltania.Bim.Contracts;
using Caltania.Bim.Inventory.V2;
using Caltania.Bim.Rules;
using Caltania.Rules.V1;
using Caltania.Security;
using Google.Protobuf;

namespace Caltania.Stubs;

public sealed class StandInServer : IDisposable
{
    public const string AuthorizeRoute = "oauth/authorize";
    public const string TokenRoute = "oauth/token";
    public const string UploadsRoute = "v1/uploads/";
    public const string ChecksRoute = "v1/checks";
    public static readonly string PackRoute = RouteTable.PackManifest.Value;
    public const string PackRefusal = "LIC_UNPAID";
    public const long MaxUploadBytes = 64L * 1024 * 1024;

    private readonly HttpListener listener;
    private readonly ConcurrentDictionary<string, (string Challenge, string Redirect)> codes = new();
    private readonly ConcurrentDictionary<string, string> keys = new();
    private readonly ConcurrentDictionary<string, Upload> uploads = new();
    private readonly ConcurrentDictionary<string, CheckStatus> checks = new();
    private readonly string market;

    private sealed class Upload
    {
        public long Length;
        public MemoryStream Bytes = new();
    }

    private StandInServer(HttpListener listener, Uri address, string market)
    {
        this.listener = listener;
        this.market = market;
        Address = address;
    }

    /// <summary>http://127.0.0.1:port/, the base of every route.</summary>
    public Uri Address { get; }

    /// <summary>Starts on <paramref name="port"/>, or on a free port when it is 0; checks use the market's open set.</summary>
    public static StandInServer Start(int port = 0, string market = "RU")
    {
        if (port == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        var address = new Uri("http://127.0.0.1:" + port + "/");
        var listener = new HttpListener();
        listener.Prefixes.Add(address.AbsoluteUri);
        listener.Start();
        var server = new StandInServer(listener, address, market);
        Task.Run(server.ServeAsync);
        return server;
    }

    public void Dispose() => listener.Close();

    private async Task ServeAsync()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await listener.GetContextAsync().ConfigureAwait(false); }
            catch (Exception caught) when (caught is HttpListenerException or ObjectDisposedException or InvalidOperationException) { return; }
            _ = Task.Run(() => Handle(context));
        }
    }

    private void Handle(HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        HttpListenerResponse response = context.Response;
        try
        {
            string path = request.Url.AbsolutePath.TrimStart('/');
            string method = request.HttpMethod;
            if (method == "GET" && path == AuthorizeRoute)
                Authorize(request, response);
            else if (method == "POST" && path == TokenRoute)
                Token(request, response);
            else if (method == "POST" && path == PackRoute)
            {
                response.AddHeader("x-caltania-refusal", PackRefusal);
                Refuse(response, 403, PackRefusal);
            }
            else if (!Authorized(request))
                Refuse(response, 401, "auth/expired");
            else if (path.StartsWith(UploadsRoute, StringComparison.Ordinal))
                Tus(method, path.Substring(UploadsRoute.Length), request, response);
            else if (method == "POST" && path == ChecksRoute)
                StartCheck(request, response);
            else if (method == "GET" && path.StartsWith(ChecksRoute + "/", StringComparison.Ordinal)
                && checks.TryGetValue(path.Substring(ChecksRoute.Length + 1), out CheckStatus? status))
                Message(response, 200, status);
            else
                Empty(response, 404);
        }
        catch (Exception caught)
        {
            Console.Error.WriteLine(caught);
            Empty(response, 500);
        }
    }

    private void Authorize(HttpListenerRequest request, HttpListenerResponse response)
    {
        var query = request.QueryString;
        string? redirect = query["redirect_uri"], state = query["state"], challenge = query["code_challenge"];
        if (!Uri.TryCreate(redirect, UriKind.Absolute, out Uri? target) || !target.IsLoopback || target.Scheme != "http"
            || string.IsNullOrEmpty(state) || string.IsNullOrEmpty(challenge) || query["code_challenge_method"] != "S256")
        {
            Refuse(response, 400, "auth/invalid-request");
            return;
        }
        string code = Random();
        codes[code] = (challenge!, redirect!);
        response.Redirect(redirect + (redirect!.Contains('?') ? "&" : "?") + "code=" + code + "&state=" + Uri.EscapeDataString(state!));
        response.Close();
    }

    private void Token(HttpListenerRequest request, HttpListenerResponse response)
    {
        Dictionary<string, string> form = Encoding.UTF8.GetString(Body(request)).Split('&')
            .Select(pair => pair.Split(new[] { '=' }, 2)).Where(pair => pair.Length == 2)
            .ToDictionary(pair => Uri.UnescapeDataString(pair[0]), pair => Uri.UnescapeDataString(pair[1].Replace('+', ' ')));
        if (!form.TryGetValue("code", out string? code) || !codes.TryRemove(code, out var issued)
            || form.TryGetValue("grant_type", out string? grant) && grant != "authorization_code"
            || !form.TryGetValue("code_verifier", out string? verifier) || Challenge(verifier) != issued.Challenge
            || !form.TryGetValue("redirect_uri", out string? redirect) || redirect != issued.Redirect)
        {
            Refuse(response, 400, "auth/invalid-grant");
            return;
        }
        string key = Random();
        keys[key] = form.TryGetValue("device_label", out string? label) ? label : "";
        Message(response, 200, new TokenResponse { Key = key });
    }

    private void Tus(string method, string id, HttpListenerRequest request, HttpListenerResponse response)
    {
        if (request.Headers["Tus-Resumable"] != "1.0.0")
        {
            Empty(response, 412);
            return;
        }
        if (method == "POST" && id.Length == 0)
        {
            if (!long.TryParse(request.Headers["Upload-Length"], out long length) || length < 0 || length > MaxUploadBytes)
            {
                Empty(response, 413);
                return;
            }
            id = Random();
            uploads[id] = new Upload { Length = length };
            response.AddHeader("Location", new Uri(Address, UploadsRoute + id).AbsoluteUri);
            Empty(response, 201);
            return;
        }
        if (!uploads.TryGetValue(id, out Upload? upload))
        {
            Empty(response, 404);
            return;
        }
        lock (upload)
        {
            if (method == "PATCH")
            {
                if (request.ContentType != "application/offset+octet-stream")
                {
                    Empty(response, 415);
                    return;
                }
                byte[] chunk = Body(request);
                if (request.Headers["Upload-Offset"] != upload.Bytes.Length.ToString() || upload.Bytes.Length + chunk.Length > upload.Length)
                {
                    Empty(response, 409);
                    return;
                }
                upload.Bytes.Write(chunk, 0, chunk.Length);
            }
            else if (method != "HEAD")
            {
                Empty(response, 405);
                return;
            }
            response.AddHeader("Upload-Offset", upload.Bytes.Length.ToString());
            response.AddHeader("Upload-Length", upload.Length.ToString());
            response.AddHeader("Cache-Control", "no-store");
            Empty(response, method == "HEAD" ? 200 : 204);
        }
    }

    private void StartCheck(HttpListenerRequest request, HttpListenerResponse response)
    {
        StartCheckRequest start = StartCheckRequest.Parser.ParseFrom(Body(request));
        if (!uploads.TryGetValue(start.UploadId, out Upload? upload) || upload.Bytes.Length != upload.Length)
        {
            Refuse(response, 409, "check/upload-incomplete");
            return;
        }
        InventoryPackage package;
        try { package = InventoryPackage.Parser.ParseFrom(upload.Bytes.ToArray()); }
        catch (InvalidProtocolBufferException)
        {
            Refuse(response, 422, "check/not-an-inventory");
            return;
        }
        RulePack openSet = OpenSetFiles.Embedded(typeof(OpenSetFiles).Assembly, market)!;
        LocalNormsResult result = LocalNorms.CheckOpen(openSet, openSet.Ruleset.Version, package);
        if (!result.Ran)
            Console.Error.WriteLine("check refused: " + result.Refusal + " " + result.Detail);
        string id = Random();
        checks[id] = result.Ran ? new CheckStatus { State = CheckState.Done, Report = result.Report } : new CheckStatus { State = CheckState.Failed };
        Message(response, 202, new StartCheckResponse { CheckId = id });
    }

    private bool Authorized(HttpListenerRequest request)
    {
        string? header = request.Headers["Authorization"];
        return header != null && header.StartsWith("Bearer ", StringComparison.Ordinal) && keys.ContainsKey(header.Substring(7));
    }

    private static string Challenge(string verifier)
    {
        using var sha = SHA256.Create();
        return Convert.ToBase64String(sha.ComputeHash(Encoding.ASCII.GetBytes(verifier))).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }

    private static string Random()
    {
        var bytes = new byte[16];
        using (var random = RandomNumberGenerator.Create())
            random.GetBytes(bytes);
        return string.Concat(bytes.Select(b => b.ToString("x2")));
    }

    private static byte[] Body(HttpListenerRequest request)
    {
        using var buffer = new MemoryStream();
        request.InputStream.CopyTo(buffer);
        return buffer.ToArray();
    }

    private static void Message(HttpListenerResponse response, int status, IMessage message)
    {
        response.ContentType = ContractCodec.ContentType(message.Descriptor).ToString();
        Send(response, status, message.ToByteArray());
    }

    // A refusal names its code in a small JSON body, as the add-in reads it.
    private static void Refuse(HttpListenerResponse response, int status, string code)
    {
        response.ContentType = "application/json";
        Send(response, status, Encoding.UTF8.GetBytes("{\"code\":\"" + code + "\"}"));
    }

    private static void Empty(HttpListenerResponse response, int status) => Send(response, status, new byte[0]);

    private static void Send(HttpListenerResponse response, int status, byte[] body)
    {
        response.StatusCode = status;
        response.ContentLength64 = body.Length;
        if (body.Length > 0)
            response.OutputStream.Write(body, 0, body.Length);
        response.Close();
    }
}
