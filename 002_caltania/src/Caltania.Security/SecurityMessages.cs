namespace Caltania.Security;

/// <summary>The security layer's log messages, failure codes and key-derivation labels.</summary>
internal static class SecurityMessages
{
    public const string EnforceModeWithNoPins = "Pinning is enforced but no pins are configured; every TLS connection will be refused.";
    public const string TlsChainInvalid = "The server's certificate chain is not valid; the connection is refused.";
    public const string TlsChainOnly = "The server's chain is valid; pins are not enforced for this product.";
    public const string TlsPinsMissing = "No pins are configured; the connection is refused.";
    public const string TlsPinMismatch = "No certificate of the server's chain carries a pinned key; the connection is refused.";

    public const string PolicyKeyPathEmpty = "The machine policy key path is empty.";
    public const string PolicyPinInvalid = "A pin from machine policy is not a valid SPKI pin and is ignored.";
    public const string PolicyPinsLoaded = "Extra pins were loaded from machine policy.";

    public const string SecretMigrated = "A secret in the older format was re-sealed.";
    public const string SecretProtectFailed = "The secret could not be protected for this user.";
    public const string SecretUnprotectFailed = "The stored secret could not be opened for this user.";
    public const string SecretSaveFailed = "secret/save-failed";

    public const string EnvelopeInvalid = "envelope/invalid";
    public const string EnvelopeEncryptLabel = "caltania-envelope-v1-encrypt";
    public const string EnvelopeMacLabel = "caltania-envelope-v1-mac";
}
