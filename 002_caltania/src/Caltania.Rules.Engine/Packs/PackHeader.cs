namespace Caltania.Rules.Engine.Packs;

/// <summary>Signed envelope metadata for a market pack: the server
/// signing key, data version, validity window and the binding to the
/// payload bytes.</summary>
public sealed class PackHeader
{
    /// <summary>
    /// Exact match against PackExpectations.Market is required.
    /// </summary>
    public string Market { get; set; } = "";
    public string DataVersion { get; set; } = "";
    /// <summary>
    /// Must equal the envelope's KeyId, otherwise the gate reports BadSignature.
    /// </summary>
    public string KeyId { get; set; } = "";          // server signing key, never buyer material
    public DateTimeOffset IssuedAt { get; set; }
    /// <summary>
    /// The window is NotBefore inclusive and ExpiresAt exclusive.
    /// </summary>
    public DateTimeOffset NotBefore { get; set; }
    public DateTimeOffset ExpiresAt { get; set; }
    /// <summary>
    /// Lowercase hex, compared as an exact string against ToHex of the payload.
    /// </summary>
    public string PayloadSha256 { get; set; } = "";  // digest of the payload bytes (encrypted when a cipher is in use)
    public long PayloadBytes { get; set; }
    public string Encryption { get; set; } = PackCipher.SchemeNone; // "none" = plaintext payload
    public string KeyRef { get; set; } = "";                         // provider lookup reference (scheme-specific)
    public byte[] Nonce { get; set; } = [];                          // content-nonce input for the payload cipher
    /// <summary>
    /// Empty means any caller's fingerprint is accepted.
    /// </summary>
    public string LicenseFingerprint { get; set; } = "";             // optional buyer binding checked before open
    public string ReconciliationDigest { get; set; } = "";
}
