using Caltania.Diagnostics;

namespace Caltania.Security;

/// <summary>The security log's events (the secret store's).</summary>
internal static partial class SecurityEvents
{
    public static readonly LogEvent SecretProtectFailed = new(1201, "SecretProtectFailed");
    public static readonly LogEvent SecretUnprotectFailed = new(1202, "SecretUnprotectFailed");
    public static readonly LogEvent SecretMigrated = new(1203, "SecretMigrated");
}

/// <summary>The security log's messages and failure codes (the secret store's).</summary>
internal static partial class SecurityMessages
{
    public const string SecretProtectFailed = "The secret could not be protected for this user";
    public const string SecretUnprotectFailed = "The stored secret could not be unprotected; it is ignored";
    public const string SecretSaveFailed = "secret/save-failed";
    public const string SecretMigrated = "The stored secret was moved to the current format";
}
