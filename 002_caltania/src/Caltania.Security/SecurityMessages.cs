using Caltania.Diagnostics;

namespace Caltania.Security;

/// <summary>The security log's messages, failure codes and key-derivation labels (TLS, pins, envelope).</summary>
internal static partial class SecurityMessages
{
    public const string EnforceModeWithNoPins = "Pinning is enforced but no pins are configured; every TLS connection will be refused.";
    public const string TlsChainInvalid = "The server's certificate chain is not valid; the connection is refused.";
    public const string TlsChainOnly = "The server's chain is valid; pins are not enforced for this product.";
    public const string TlsPinsMissing = "No pins are configured; the connection is refused.";
    public const string TlsPinMismatch = "No certificate of the server's chain carries a pinned key; the connection is refused.";

    public const string PolicyKeyPathEmpty = "The machine policy key path is empty.";
    public const string PolicyPinInvalid = "A pin from machine policy is not a valid SPKI pin and is ignored.";
    public const string PolicyPinsLoaded = "Extra pins were loaded from machine policy.";

    public const string EnvelopeInvalid = "envelope/invalid";
    public const string EnvelopeEncryptLabel = "caltania-envelope-v1-encrypt";
    public const string EnvelopeMacLabel = "caltania-envelope-v1-mac";
}

/// <summary>The security log's events (TLS, pins, address policy).</summary>
internal static partial class SecurityEvents
{
    public static readonly LogEvent TlsChainInvalid = new(1210, "TlsChainInvalid");
    public static readonly LogEvent TlsChainOnly = new(1211, "TlsChainOnly");
    public static readonly LogEvent TlsPinsMissing = new(1212, "TlsPinsMissing");
    public static readonly LogEvent TlsPinMismatch = new(1213, "TlsPinMismatch");
    public static readonly LogEvent PolicyPinInvalid = new(1214, "PolicyPinInvalid");
    public static readonly LogEvent PolicyPinsLoaded = new(1215, "PolicyPinsLoaded");
    public static readonly LogEvent AddressRefused = new(1216, "AddressRefused");
}
