namespace Caltania.Rules.Engine.Packs;

/// <summary>Decrypts a pack payload sealed under one scheme.</summary>
public interface IPackCipher
{
    string Scheme { get; }

    byte[] Decrypt(byte[] key, byte[] nonce, byte[] ciphertext, byte[] associatedData);
}

/// <summary>The scheme names that no cipher owns (an interface holds no constants on .NET Framework).</summary>
public static class PackCipher
{
    /// <summary>The scheme of a payload that is not encrypted.</summary>
    public const string SchemeNone = "none";
}

/// <summary>Gives the key that opens an encrypted pack, or null where this client holds none.</summary>
public interface IPackKeyProvider
{
    byte[]? GetPackKey(PackKeyRequest request);
}
