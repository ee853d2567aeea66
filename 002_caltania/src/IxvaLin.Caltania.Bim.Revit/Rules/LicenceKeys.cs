using System;
using System.Security.Cryptography;
using Caltania.Rules.Engine.Packs;
using Caltania.Rules.V1;
using Google.Protobuf;
using Resources;

namespace Caltania.Bim.Rules
{
    /// <summary>
    /// The key half of a licence-keyed pack: a pack key wrapped to the buyer's licence.
    ///
    /// A market's pack key is sealed to a licence's public key. The licence's X25519
    /// private key unwraps it, and the unwrapped key opens the pack.
    /// </summary>
    public sealed class LicenceKeys : IPackKeyProvider
    {
        /// <summary>
        /// A key reference for this provider is this prefix followed by the base64 of a serialized
        /// WrappedPackKey.
        /// </summary>
        public const string WrappedPrefix = "wrapped:";

        private readonly byte[] privateKey;
        private readonly byte[] publicKey;
        private readonly string fingerprint;

        /// <summary>The licence's X25519 private key, 32 bytes.</summary>
        public LicenceKeys(byte[] privateKey)
        {
            if (privateKey == null || privateKey.Length != 32)
            {
                throw new ArgumentException(StringTable.kd(), StringTable.kE());
            }
            // The key is cloned, so later changes to the caller's array do not alter the key held
            // here.
            this.privateKey = (byte[])privateKey.Clone();
            this.publicKey = PackCrypto.X25519Public(this.privateKey);
            this.fingerprint = PackCrypto.LicenceFingerprint(PublicKey);
        }

        /// <summary>The raw public key of the licence.</summary>
        public byte[] PublicKey
        {
            get { return publicKey; }
        }

        /// <summary>The fingerprint of the public key that the pack manifest binds.</summary>
        public string Fingerprint
        {
            get { return fingerprint; }
        }

        /// <summary>
        /// Returns null rather than throwing for any request this licence cannot serve: a wrong
        /// scheme, prefix or licence, a malformed key reference, or a failed unwrap.
        /// </summary>
        public byte[] GetPackKey(PackKeyRequest request)
        {
            if (request == null || request.Scheme != LicencePackCipher.Instance.Scheme || !request.KeyRef.StartsWith(WrappedPrefix, StringComparison.Ordinal))
            {
                return null;
            }
            // The manifest binds the licence it was sealed for; it does not open on another licence.
            if (request.LicenseFingerprint != Fingerprint)
            {
                return null;
            }
            WrappedPackKey wrapped;
            try
            {
                // Bad base64 or a bad protobuf gives null. Other exceptions still propagate.
                wrapped = WrappedPackKey.Parser.ParseFrom(Convert.FromBase64String(request.KeyRef.Substring(WrappedPrefix.Length)));
            }
            catch (Exception why) when (why is FormatException || why is InvalidProtocolBufferException)
            {
                return null;
            }
            if (wrapped.Scheme != StringTable.amP())
            {
                return null;
            }
            var ephemeral = wrapped.EphemeralPublic.ToByteArray();
            var shared = PackCrypto.X25519(privateKey, ephemeral);
            // The market is mixed into the wrapping key, as it is in Wrap, so a key wrapped for
            // one market does not open under another.
            var wrappingKey = PackCrypto.WrappingKey(shared, ephemeral, PublicKey, request.Market);
            try
            {
                return PackCrypto.Open(wrappingKey, wrapped.Nonce.ToByteArray(), wrapped.SealedKey.ToByteArray(), null);
            }
            catch (CryptographicException)
            {
                // A licence for another buyer holds a different key, so the unwrap cannot
                // succeed — the right answer, not an error.
                return null;
            }
            finally
            {
                // Both secrets are zeroed whether Open returns or throws.
                Array.Clear(shared, 0, shared.Length);
                Array.Clear(wrappingKey, 0, wrappingKey.Length);
            }
        }

        /// <summary>
        /// Wraps a pack key to a licence public key.
        /// </summary>
        public static WrappedPackKey Wrap(byte[] packKey, byte[] licencePublic, string market)
        {
            // Each call uses a fresh ephemeral key pair and a fresh 12-byte nonce, so wrapping the
            // same pack key twice gives different output.
            var ephemeralPrivate = PackCrypto.Random(32);
            var ephemeralPublic = PackCrypto.X25519Public(ephemeralPrivate);
            var shared = PackCrypto.X25519(ephemeralPrivate, licencePublic);
            var wrappingKey = PackCrypto.WrappingKey(shared, ephemeralPublic, licencePublic, market);
            var nonce = PackCrypto.Random(12);
            var wrapped = new WrappedPackKey
            {
                Scheme = StringTable.amP(),
                EphemeralPublic = ByteString.CopyFrom(ephemeralPublic),
                Nonce = ByteString.CopyFrom(nonce),
                SealedKey = ByteString.CopyFrom(PackCrypto.Seal(wrappingKey, nonce, packKey, null))
            };
            // Only the ephemeral public key leaves this method; the private half is zeroed here.
            Array.Clear(ephemeralPrivate, 0, ephemeralPrivate.Length);
            Array.Clear(shared, 0, shared.Length);
            Array.Clear(wrappingKey, 0, wrappingKey.Length);
            return wrapped;
        }
    }
}
