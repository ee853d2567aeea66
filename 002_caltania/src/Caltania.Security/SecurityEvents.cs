using Caltania.Diagnostics;

namespace Caltania.Security;

/// <summary>The security layer's log events.</summary>
internal static class SecurityEvents
{
    public static readonly LogEvent TlsChainInvalid = new(1210, "tls.chainInvalid");
    public static readonly LogEvent TlsChainOnly = new(1211, "tls.chainOnly");
    public static readonly LogEvent TlsPinsMissing = new(1212, "tls.pinsMissing");
    public static readonly LogEvent TlsPinMismatch = new(1213, "tls.pinMismatch");
    public static readonly LogEvent PolicyPinInvalid = new(1214, "policy.pinInvalid");
    public static readonly LogEvent PolicyPinsLoaded = new(1215, "policy.pinsLoaded");
    public static readonly LogEvent SecretMigrated = new(1216, "secret.migrated");
    public static readonly LogEvent SecretProtectFailed = new(1217, "secret.protectFailed");
    public static readonly LogEvent SecretUnprotectFailed = new(1218, "secret.unprotectFailed");
    public static readonly LogEvent AddressRefused = new(1219, "net.addressRefused");
}
