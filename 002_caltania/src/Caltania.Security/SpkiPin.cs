using System;
using System.Linq;
using System.Security.Cryptography;

namespace Caltania.Security;

/// <summary>
/// The SHA-256 of a certificate's SubjectPublicKeyInfo, written <c>sha256/BASE64</c>. It pins the key,
/// not the certificate, so a renewed certificate over the same key still matches.
/// </summary>
public sealed class SpkiPin
{
    private const string Prefix = "sha256/";
    private readonly byte[] digest;

    private SpkiPin(byte[] digest) => this.digest = digest;

    /// <exception cref="FormatException">The text is not <c>sha256/</c> and the base64 of 32 bytes.</exception>
    public static SpkiPin Parse(string text)
    {
        if (text is null || !text.StartsWith(Prefix, StringComparison.Ordinal))
            throw new FormatException("A pin is written sha256/ and the base64 of the digest.");
        byte[] digest = Convert.FromBase64String(text.Substring(Prefix.Length));
        if (digest.Length != 32)
            throw new FormatException("A pin's digest is 32 bytes.");
        return new SpkiPin(digest);
    }

    /// <summary>Whether the given SubjectPublicKeyInfo (DER) hashes to this pin.</summary>
    public bool Matches(byte[] subjectPublicKeyInfo)
    {
        using var sha = SHA256.Create();
        return sha.ComputeHash(subjectPublicKeyInfo).SequenceEqual(digest);
    }

    public override string ToString() => Prefix + Convert.ToBase64String(digest);
}
