namespace Caltania.Security;

/// <summary>How a server certificate is judged beyond its chain.</summary>
public enum PinningMode
{
    /// <summary>The chain must hold a certificate whose public key is pinned.</summary>
    Enforce,

    /// <summary>Any valid chain is accepted, and logged.</summary>
    ChainOnly,
}
