/*
 * Pack failure whose Code holds one of the constant strings below, letting callers branch on the
 * kind of failure.
 */
namespace Caltania.Rules.Engine.Packs;

/// <summary>A signed market pack failed authentication, provenance, or content checks.</summary>
public sealed class RulePackException : Exception
{
    /// <summary>
    /// The message is the code alone or "code: detail"; for example ("expired", "") gives
    /// "expired".
    /// </summary>
    public RulePackException(string code, string detail) : base(code + (detail.Length > 0 ? ": " + detail : "")) => Code = code;
    public RulePackException() => Code = Malformed;
    public RulePackException(string message, Exception inner) : base(message, inner) => Code = Malformed;
    public string Code { get; }

    public const string Missing = "missing";
    public const string Malformed = "malformed";
    public const string UnknownKey = "unknown-key";
    public const string BadSignature = "bad-signature";
    public const string NotYetValid = "not-yet-valid";
    public const string Expired = "expired";
    public const string BadLifetime = "bad-lifetime";
    public const string WrongMarket = "wrong-market";
    public const string WrongLicense = "wrong-license";
    public const string PayloadMismatch = "payload-mismatch";
    public const string Encrypted = "encrypted";
    public const string CorruptData = "corrupt-data";
}
