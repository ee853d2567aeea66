using System;
using System.Security.Cryptography;
using System.Text;
using Caltania.Privacy.Rules;

namespace Caltania.Privacy.Fields
{
    /// <summary>
    /// Keyed fingerprints: HMAC-SHA256 over a value's canonical text, rendered
    /// as lowercase hex truncated to the requested number of digits.
    /// </summary>
    public static class Fingerprint
    {
        /// <summary>The key length in bytes — 256 bits.</summary>
        public const int KeyLength = 32;

        /// <summary>
        /// A fresh random key of <see cref="KeyLength"/> bytes from a
        /// cryptographic random number generator.
        /// </summary>
        public static byte[] NewKey()
        {
            byte[] key = new byte[KeyLength];
            using var rng = RandomNumberGenerator.Create();
            // The same key and text always give the same fingerprint, so this key must be kept to
            // reproduce fingerprints.
            rng.GetBytes(key);
            return key;
        }

        /// <summary>Lowercase hex of HMAC-SHA256(key, text), first
        /// <paramref name="hexDigits"/> characters. The text is hashed as UTF-8.</summary>
        public static string Of(byte[] key, string normalizedText, int hexDigits = 32)
        {
            // Only null and empty keys are rejected; HMAC accepts a key of any other length,
            // including one shorter than KeyLength.
            if (key == null || key.Length == 0) throw new ArgumentException("The fingerprint key must be non-empty (\u00A73.4).", nameof(key));
            // 64 hex digits is the full 32-byte SHA-256 output, so the Substring below stays in
            // range.
            if (hexDigits < 1 || hexDigits > 64) throw new ArgumentOutOfRangeException(nameof(hexDigits));

            using var hmac = new HMACSHA256(key);
            // A null text is hashed as an empty one, so null and "" share a fingerprint.
            return HexEncoder.ToHex(hmac.ComputeHash(Utf8.GetBytes(normalizedText ?? ""))).Substring(0, hexDigits);
        }

        // UTF-8 without BOM; invalid units are replaced rather than throwing.
        private static readonly UTF8Encoding Utf8 = new UTF8Encoding(false, throwOnInvalidBytes: false);
    }
}
