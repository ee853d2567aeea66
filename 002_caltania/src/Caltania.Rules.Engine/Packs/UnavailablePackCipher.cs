namespace Caltania.Rules.Engine.Packs;

/// <summary>Default cipher: never decrypts. A build without rule content
/// still verifies the signed container, but it refuses to treat a
/// proprietary body as if it had decoded into an empty rule set, which
/// would fail open.</summary>
public sealed class UnavailablePackCipher : IPackCipher
{
    public static readonly UnavailablePackCipher Instance = new();
    public string Scheme => "none";

    /// <summary>
    /// Always throws Encrypted, whatever the key or input.
    /// </summary>
    public byte[] Decrypt(byte[] key, byte[] nonce, byte[] ciphertext, byte[] associatedData)
        => throw new RulePackException(RulePackException.Encrypted,
            "this build has no pack cipher: rule content ships only in a licensed build");
}
