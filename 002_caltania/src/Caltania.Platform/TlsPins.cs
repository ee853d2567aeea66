namespace Caltania.Platform;

/// <summary>The SPKI pins (base64 SHA-256) a platform's servers must present; none means the chain alone is checked.</summary>
public sealed record TlsPins(IReadOnlyList<string> Spki)
{
    /// <summary>No pins: the certificate chain alone decides.</summary>
    public static TlsPins ChainOnly { get; } = new(Array.Empty<string>());
}
