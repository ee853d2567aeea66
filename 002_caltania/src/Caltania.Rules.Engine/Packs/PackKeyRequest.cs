namespace Caltania.Rules.Engine.Packs;

/// <summary>What a pack cipher needs to obtain key material from a
/// product-owned provider: the pack's market, its non-secret key
/// reference, its buyer binding, and the scheme the payload names.</summary>
public sealed class PackKeyRequest
{
    /// <summary>
    /// Only the gate builds requests, and only from a header whose signature has already verified.
    /// </summary>
    internal PackKeyRequest(string market, string keyRef, string licenseFingerprint, string scheme)
    {
        Market = market;
        KeyRef = keyRef;
        LicenseFingerprint = licenseFingerprint;
        Scheme = scheme;
    }
    public string Market { get; }
    public string KeyRef { get; }
    public string LicenseFingerprint { get; }
    public string Scheme { get; }
}
