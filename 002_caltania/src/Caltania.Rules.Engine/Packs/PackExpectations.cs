namespace Caltania.Rules.Engine.Packs;

/// <summary>The caller's belief about this open, authenticated independently of the key that
/// signed the file: which market this open intends, for which license, and for how long.</summary>
public sealed class PackExpectations
{
    /// <summary>
    /// Compared exactly with the header's Market. An empty string only matches a header whose
    /// Market is also empty.
    /// </summary>
    public string Market { get; set; } = "";
    public string LicenseFingerprint { get; set; } = "";

    /// <summary>The longest <c>ExpiresAt - IssuedAt</c> this caller tolerates. No bound by default:
    /// a caller that wants a freshness/rollback guarantee must impose its own bound here.</summary>
    public TimeSpan? MaxLifetime { get; set; }
}
