/*
 * Offers one shared instance of the licence-keyed pack cipher whose Decrypt hands key, nonce and
 * ciphertext to PackCrypto.Open; the pack key it needs comes from LicenceKeys.GetPackKey, which
 * accepts only requests carrying this cipher's Scheme.
 */
using Caltania.Rules.Engine.Packs;
using Resources;

namespace Caltania.Bim.Rules
{
    /// <summary>
    /// The cipher side of a licence-keyed pack.
    /// </summary>
    public sealed class LicencePackCipher : IPackCipher
    {
        public const string SchemeName = "aes-256-gcm/license";

        public static readonly LicencePackCipher Instance = new LicencePackCipher();

        public string Scheme
        {
            get { return StringTable.yB(); }
        }

        public byte[] Decrypt(byte[] key, byte[] nonce, byte[] ciphertext, byte[] associatedData)
        {
            return PackCrypto.Open(key, nonce, ciphertext, null);
        }

        public LicencePackCipher()
        {
        }
    }
}
