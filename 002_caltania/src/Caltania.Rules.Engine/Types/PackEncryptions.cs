using Caltania.Rules.Engine.Packs;

namespace Caltania.Rules.Engine.Types;

/// <summary>The encryption schemes a pack header names, as the gate compares them with <see cref="IPackCipher.Scheme"/>.</summary>
public static class PackEncryptions
{
    public const string None = PackCipher.SchemeNone;
    public const string Unspecified = "unspecified";
    public const string Aes256GcmLicense = "aes-256-gcm/license";
    public const string WrappedKeyPrefix = "wrapped:";
}

/// <summary>The refusal codes the pack opener adds to <see cref="RulePackException"/>'s.</summary>
public static class RejectedPack
{
    public const string MissingPack = RulePackException.Missing;
    public const string MalformedPayload = RulePackException.Malformed;
    public const string LifecycleRefused = "lifecycle-refused";
}
