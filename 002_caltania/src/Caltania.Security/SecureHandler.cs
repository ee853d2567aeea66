using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Caltania.Diagnostics;

namespace Caltania.Security;

/// <summary>
/// The TLS half of the client's defences, installed on every HttpClient the SDK
/// creates. It builds the one handler shape all consumers share, then wraps
/// certificate validation with pin-aware decisions:
///   - AutomaticDecompression is NOT enabled.
///   - Redirects are NOT followed.
///   - Cookies are off.
///   - Certificate revocation is checked.
/// </summary>
public static class SecureHandler
{
    public const string InterceptedCode = "net/tls-intercepted";

    /// <summary>
    /// The handler for one HttpClient. Every server certificate is passed through
    /// <see cref="ValidateChain"/> together with the pin set.
    /// </summary>
    public static HttpMessageHandler Create(PinSet pins, Log securityLog)
    {
        if (pins.Mode == PinningMode.Enforce && pins.IsEmpty)
            securityLog.Warn(SecurityEvents.TlsPinsMissing, SecurityMessages.EnforceModeWithNoPins);

        // This changes a process-wide setting, so it affects every connection in the process, not
        // only this handler.
        ServicePointManager.SecurityProtocol = EnsureTls12(ServicePointManager.SecurityProtocol);

        return new HttpClientHandler
        {
            AllowAutoRedirect = false,
            UseCookies = false,
            AutomaticDecompression = DecompressionMethods.None,
            CheckCertificateRevocationList = true,
            ServerCertificateCustomValidationCallback = (request, certificate, chain, errors) =>
                ValidateChain(pins, securityLog, request?.RequestUri?.IdnHost ?? SecurityMessages.EnforceModeWithNoPins, certificate, chain, errors),
        };
    }

    // Adds TLS 1.2 to what the process already allows; 0 (system default) is
    // left alone so the OS keeps choosing.
    internal static SecurityProtocolType EnsureTls12(SecurityProtocolType current)
    {
        // For example, Tls11 becomes Tls11 | Tls12. A value that already includes Tls12, or 0
        // (system default), is returned unchanged.
        if (current != 0 && (current & SecurityProtocolType.Tls12) != SecurityProtocolType.Tls12)
            return current | SecurityProtocolType.Tls12;
        return current;
    }

    // False refuses the connection. Chain errors are refused in every mode —
    // pinning does not replace revocation or chain validation.
    internal static bool ValidateChain(
        PinSet pins,
        Log securityLog,
        string host,
        X509Certificate2? certificate,
        X509Chain? chain,
        SslPolicyErrors errors)
    {
        // Chain and policy errors are checked first, so no pinning mode can accept a certificate
        // the platform rejected.
        if (errors != SslPolicyErrors.None || certificate is null || chain is null)
        {
            securityLog.Warn(SecurityEvents.TlsChainInvalid, SecurityMessages.TlsChainInvalid,
                ("Host", host), ("PolicyErrors", errors.ToString()));
            return false;
        }

        if (pins.Mode == PinningMode.ChainOnly)
        {
            // Chain-only mode accepts any valid chain, but logs that it did.
            securityLog.Warn(SecurityEvents.TlsChainOnly, SecurityMessages.TlsChainOnly, ("Host", host));
            return true;
        }

        // Enforce mode with no pins refuses every connection. Create warns about this once, and
        // here it is logged for each host.
        if (pins.IsEmpty)
        {
            securityLog.Warn(SecurityEvents.TlsPinsMissing, SecurityMessages.TlsPinsMissing, ("Host", host));
            return false;
        }

        // The whole chain, from leaf up to root, is offered to the pin set, not just the server
        // certificate.
        if (pins.Matches(chain.ChainElements.Cast<X509ChainElement>().Select(element => element.Certificate)))
            return true;

        securityLog.Warn(SecurityEvents.TlsPinMismatch, SecurityMessages.TlsPinMismatch, ("Host", host));
        return false;
    }
}
