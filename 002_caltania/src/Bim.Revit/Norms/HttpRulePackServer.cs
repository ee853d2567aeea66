/*
 * Fetches a signed rule pack for a market over HTTP. RequestAsync posts a RulePackRequest through
 * the injected send delegate and sorts the response into one of four outcomes: no update, a
 * refusal named in a header, a format failure, or a decoded RulePackGrant whose pack it returns.
 * NoRulePackServer implements the same interface but never contacts anything and always fails.
 */
using System.Globalization;
using System.Linq;
using Caltania.Bim.Contracts;
using Caltania.Rules.V1;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Caltania.Bim.Host.Norms;

public sealed class HttpRulePackServer(
    Uri? endpoint, Upload.SendRequest send, Func<bool> hasKey, string client, Diagnostics.Log log,
    Func<byte[]?>? licencePublic = null) : IRulePackServer
{
    public static readonly Diagnostics.LogEvent PackRequested = new(1013, "norm-axi-sit");

    /// <summary>
    /// The first argument is the byte cap for reading the grant body: 512 × 1024 × 34 = 17,825,792
    /// bytes.
    /// </summary>
    public static readonly ReadLimits GrantLimits = new(512 * 1024 * 34, 256, 8);

    /// <summary>
    /// Calls hasKey on every read, but RequestAsync itself checks only the endpoint.
    /// </summary>
    public bool CanAsk => endpoint is not null && hasKey();

    public async Task<Foundation.Result<SignedRulePack?>> RequestAsync(
        string market, string haveVersion, CancellationToken cancellation)
    {
        if (endpoint is null)
            return Foundation.Result.Fail<SignedRulePack?>(Foundation.Failure.FormatNot, "http-endpoint");

        var call = new RulePackRequest { Market = market, HaveVersion = haveVersion, Client = client };

        var licence = licencePublic?.Invoke();
        // The licence key is sent only when it is exactly 32 bytes; null or any other length
        // leaves it out.
        if (licence is { Length: 32 })
            call.LicencePublic = Google.Protobuf.ByteString.CopyFrom(licence);

        // A factory rather than one message, so the send delegate can create a fresh
        // HttpRequestMessage whenever it needs one, since a message cannot be sent twice.
        HttpRequestMessage Build() => new(HttpMethod.Post, endpoint)
        {
            Content = ContractCodec.Body(call),
            Headers = { Accept = { new MediaTypeWithQualityHeaderValue(ContractCodec.MediaType) } }
        };

        var sent = await send(Build, cancellation).ConfigureAwait(false);
        if (!sent.TryGetValue(out var response, out var failure))
        {
            log.Info(PackRequested, "axi-sit-fallen", ("host", endpoint.Host), ("pais", market), ("causa", failure.Code));
            return Foundation.Result.Fail<SignedRulePack?>(failure.Code);
        }

        using var held = response;
        // The logged byte count is the encoded request size, not the response size.
        log.Info(PackRequested, "norm-ust", ("host", endpoint.Host), ("pais", market), ("http", (int)response.StatusCode), ("bytes", call.CalculateSize()));

        // Success with a null pack means the server has nothing newer than haveVersion, which
        // callers must tell apart from failure.
        if (response.StatusCode is System.Net.HttpStatusCode.NotModified or System.Net.HttpStatusCode.NoContent)
            return Foundation.Result.Ok<SignedRulePack?>(null);

        // A non-200 status with a well-formed refusal header fails with the header code, and the
        // numeric status such as "403" as detail.
        if (response.StatusCode != System.Net.HttpStatusCode.OK &&
            Refusal(response) is { } held2)
            return Foundation.Result.Fail<SignedRulePack?>(held2, ((int)response.StatusCode).ToString(CultureInfo.InvariantCulture));

        // Any other non-200 status, or a 200 whose content names a message other than
        // RulePackGrant, becomes a format failure.
        if (response.StatusCode != System.Net.HttpStatusCode.OK ||
            ContractCodec.NamesAnotherMessage(response.Content, RulePackGrant.Descriptor))
            return Foundation.Result.Fail<SignedRulePack?>(Foundation.Failure.FormatNot, ((int)response.StatusCode).ToString(CultureInfo.InvariantCulture));

        var bytes = await ContractCodec.ReadBodyAsync(response.Content, GrantLimits.MaxBytes, Foundation.Failure.FormatNot, cancellation).ConfigureAwait(false);
        if (!bytes.TryGetValue(out var raw, out var readFailure))
            return Foundation.Result.Fail<SignedRulePack?>(readFailure.Code);

        var grant = ContractCodec.FromBinary<RulePackGrant>(raw, GrantLimits, Foundation.Failure.FormatNot);
        if (!grant.TryGetValue(out var decoded, out var decodeFailure))
            return Foundation.Result.Fail<SignedRulePack?>(decodeFailure.Code);

        return Foundation.Result.Ok<SignedRulePack?>(decoded.Pack);
    }

    // A name the client refuses says so head-on on the response itself - and only a name.
    private static string? Refusal(HttpResponseMessage response)
    {
        // Only the first header value is examined.
        if (response.Headers.TryGetValues(RefusalHeader.Name, out var held) &&
            held.FirstOrDefault() is { } code && RefusalHeader.IsCode(code))
            return code;

        return null;
    }
}

/// <summary>The name a client refuses says on the response itself, beside its HTTP status - so that an
/// observer can tell a refusal from a failing server without reading a body, and without having to read
/// refusal-shaped bytes as though it were a pack to verify.</summary>
public static class RefusalHeader
{
    public const string Name = "x-caltania-refusal";

    public static bool IsCode(string? code)
    {
        // Accepts 3 to 64 characters that either contain '/' after the first character or start
        // with "LIC_", so "a/b" passes and "/ab" fails.
        if (code is null || code.Length is <= 2 or > 64 || code.IndexOf('/') <= 0 && !code.StartsWith("LIC_", StringComparison.Ordinal))
            return false;

        return code.All(k => k is (>= 'a' and <= 'z') or (>= 'A' and <= 'Z') or (>= '0' and <= '9') or '.' or '/' or '-' or '_' or ':');
    }
}

public sealed class NoRulePackServer : IRulePackServer
{
    public static readonly NoRulePackServer Instance = new();

    public bool CanAsk => false;

    /// <summary>
    /// Fails at once with FormatNot and an IncompatibleVersion detail, with no network call.
    /// </summary>
    public Task<Foundation.Result<SignedRulePack?>> RequestAsync(
        string market, string haveVersion, CancellationToken cancellation)
        => Task.FromResult(Foundation.Result.Fail<SignedRulePack?>(Foundation.Failure.FormatNot, Foundation.Failure.IncompatibleVersion));
}
