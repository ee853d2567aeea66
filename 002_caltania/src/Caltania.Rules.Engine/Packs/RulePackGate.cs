/*
 * Opens a signed pack in a fixed order: trusted-key lookup, then Ed25519 verification of the
 * header bytes, header decode, time window, market and license checks, and a length-and-SHA-256
 * binding of the payload. Only after all of these succeed is the body decrypted, decoded and
 * loaded as a MarketPack. Each step throws a RulePackException with its own code, and
 * caller-supplied decoder failures are wrapped as Malformed or Encrypted.
 */
using Caltania.Rules.Engine.Inventory;
using Caltania.Rules.Engine.Market;
using System.Security.Cryptography;

namespace Caltania.Rules.Engine.Packs;

/// <summary>The single authentication door for a signed market pack: every check runs here
/// before the rule data is trusted at all.</summary>
public static class RulePackGate
{
    public delegate DecodedPayload PayloadDecoder(byte[] plaintext);

    /// <summary>Open a signed pack: accepted ONLY when the signature verifies under a provider-known
    /// key, the header binds to exactly these bytes, the validity window covers <paramref name="now"/>,
    /// and the market matches the caller's expectation. Encrypted bodies request their key from the
    /// product provider for the duration of the open only; the key bytes are cleared afterwards.
    /// Throws <see cref="RulePackException"/>; every failure is fatal-open, never silence.</summary>
    public static OpenedRulePack Open(
        SignedPackParts parts,
        IReadOnlyDictionary<string, byte[]> trustedKeys,
        Func<byte[], PackHeader> decodeHeader,
        PayloadDecoder decodePayload,
        InventorySchema? schema,
        PackExpectations expect,
        DateTimeOffset now,
        IPackKeyProvider? keys = null,
        IPackCipher? cipher = null)
    {
        if (parts is null) throw new RulePackException(RulePackException.Missing, "");
        if (trustedKeys is null || decodeHeader is null || decodePayload is null || expect is null)
            throw new ArgumentNullException(nameof(trustedKeys), "trusted keys, decoders and expectations are required");
        // A null KeyId is looked up as "", and the key must be present in the caller's trusted
        // set.
        if (!trustedKeys.TryGetValue(parts.KeyId ?? "", out var pub))
            throw new RulePackException(RulePackException.UnknownKey, "");
        // The signature covers only the header bytes. The payload is tied to it through the digest
        // and length fields checked below.
        if (!Ed25519.Verify(pub, parts.Header ?? [], parts.Signature ?? []))
            throw new RulePackException(RulePackException.BadSignature, "");

        PackHeader header;
        // The header is decoded only after its bytes are authenticated, so the decoder never sees
        // unsigned input.
        try { header = decodeHeader(parts.Header!); }
        catch (Exception e) when (e is not RulePackException) { throw new RulePackException(RulePackException.Malformed, "pack header decode: " + e.GetType().Name); }
        // Stops the envelope from naming one trusted key while the signed header names another.
        if (header.KeyId != parts.KeyId) throw new RulePackException(RulePackException.BadSignature, "header names a different signing key than the envelope");

        if (now < header.NotBefore) throw new RulePackException(RulePackException.NotYetValid, "");
        // The window includes NotBefore and excludes ExpiresAt. With ExpiresAt at 12:00, opening
        // at 11:59 passes and opening at exactly 12:00 is Expired.
        if (now >= header.ExpiresAt) throw new RulePackException(RulePackException.Expired, "");
        // For example, a 30-day MaxLifetime rejects a header issued on day 0 that expires on day
        // 31, even if now is within its window.
        if (expect.MaxLifetime is { } maxLifetime && header.ExpiresAt - header.IssuedAt > maxLifetime)
            throw new RulePackException(RulePackException.BadLifetime, "");
        if (header.Market != expect.Market) throw new RulePackException(RulePackException.WrongMarket, "");
        // An empty header fingerprint means the pack is not bound to a license, and any
        // expectation passes.
        if (header.LicenseFingerprint.Length > 0 && header.LicenseFingerprint != expect.LicenseFingerprint)
            throw new RulePackException(RulePackException.WrongLicense, "");

        var payload = parts.Payload ?? [];
        // Both the byte count and the lowercase hex SHA-256 must match, and the check applies to
        // the bytes as shipped, before any decryption.
        if (payload.Length != header.PayloadBytes || ToHex(Sha256Digest(payload)) != header.PayloadSha256)
            throw new RulePackException(RulePackException.PayloadMismatch, "");

        byte[] plaintext = payload;
        if (header.Encryption != PackCipher.SchemeNone)
        {
            // Without a provider, NoPackKeys returns null and the open fails as Encrypted.
            var key = (keys ?? NoPackKeys.Instance).GetPackKey(
                new PackKeyRequest(header.Market, header.KeyRef, header.LicenseFingerprint, header.Encryption))
                ?? throw new RulePackException(RulePackException.Encrypted, "");
            try
            {
                var c = cipher ?? UnavailablePackCipher.Instance;
                if (c.Scheme != header.Encryption)
                    throw new RulePackException(RulePackException.Encrypted, "pack encryption scheme unavailable in this build");
                // The signed header bytes are passed as associated data, tying the ciphertext to
                // this header.
                plaintext = c.Decrypt(key, header.Nonce, payload, parts.Header!);
            }
            catch (RulePackException) { throw; }
            catch (Exception e) { throw new RulePackException(RulePackException.Encrypted, e.GetType().Name); }
            finally { Array.Clear(key, 0, key.Length); }
        }

        DecodedPayload body;
        try { body = decodePayload(plaintext); }
        catch (Exception e) when (e is not RulePackException) { throw new RulePackException(RulePackException.Malformed, "pack payload decode: " + e.GetType().Name); }
        // A schema carried in the payload takes precedence over the caller's.
        var s = body.Schema ?? schema ?? throw new RulePackException(RulePackException.Malformed, "pack carries no third-party schema and none was supplied");
        MarketPack market;
        try { market = MarketPack.Load(body.Files, header.Market, s, body.VocabularyDigests); }
        catch (MarketDataException e) { throw new RulePackException(RulePackException.CorruptData, e.Message); }
        catch (UnitException e) { throw new RulePackException(RulePackException.CorruptData, e.Message); }
        // Only data-driven markets are accepted from a pack.
        if (market.Engine != MarketEngine.Data)
            throw new RulePackException(RulePackException.Malformed, "");
        return new OpenedRulePack(header, market);
    }

    internal static byte[] Sha256Digest(byte[] data)
    {
        using var sha = SHA256.Create();
        return sha.ComputeHash(data);
    }

    internal static string ToHex(byte[] bytes)
    {
        // Lowercase, two characters per byte; the byte 0xAB becomes "ab", which must equal the
        // header's PayloadSha256 text exactly.
        const string hex = "0123456789abcdef";
        var chars = new char[bytes.Length * 2];
        for (var i = 0; i < bytes.Length; i++)
        {
            chars[2 * i] = hex[bytes[i] >> 4];
            chars[2 * i + 1] = hex[bytes[i] & 0xF];
        }
        return new string(chars);
    }
}
