using System;
using System.IO;
using System.Security.Cryptography;
using Caltania.Foundation;

namespace Caltania.Security;

/// <summary>
/// Hybrid envelope encryption. <see cref="Seal"/> is the client half (plaintext in,
/// envelope out, one-way); <see cref="Open"/> is the server half.
/// </summary>
public static class Envelope
{
    // Byte 0 of every envelope, so a reader can reject stray bytes before any
    // crypto. Bump this only if the wire format itself changes.
    private const byte Version = 0x01;

    // 256-bit session key and 128-bit IV, each from RandomNumberGenerator — never Random.
    private const int SessionKeyBytes = 32;
    private const int IvBytes = 16;

    /// <summary>
    /// The smallest modulus the client will accept, enforced here in the crypto
    /// rather than left to each caller.
    /// </summary>
    public const int MinimumRsaKeySize = 3072;

    /// <summary>
    /// Seals <paramref name="plaintext"/> so that only the holder of the RSA private
    /// key paired with <paramref name="serverPublicKey"/> can open it. The session
    /// key and IV are fresh per call and the session key is wiped once wrapped.
    /// </summary>
    public static byte[] Seal(byte[] plaintext, RSA serverPublicKey)
    {
        // The size check runs before any key material exists, so a rejected key costs nothing and
        // leaves nothing to wipe.
        if (serverPublicKey.KeySize < MinimumRsaKeySize)
            throw new ArgumentException($"Server key below the {MinimumRsaKeySize}-bit minimum.", nameof(serverPublicKey));

        byte[] sessionKey = new byte[SessionKeyBytes];
        byte[] iv = new byte[IvBytes];
        using (var rng = RandomNumberGenerator.Create())
        {
            // Key and IV come from the same generator but separate calls. Reusing an IV under one
            // key would let matching CBC prefixes show.
            rng.GetBytes(sessionKey);
            rng.GetBytes(iv);
        }
        (byte[] encKey, byte[] macKey) = DeriveKeys(sessionKey);

        // RSA-OAEP caps the input at modulus − 2·hLen − 2 bytes, so only the
        // session key is wrapped with RSA, never the payload.
        byte[] wrappedKey = serverPublicKey.Encrypt(sessionKey, RSAEncryptionPadding.OaepSHA256);
        // The raw session key is only needed for the RSA wrap and the derivation above, so it is
        // cleared here. The derived encKey and macKey stay live until the method returns.
        Array.Clear(sessionKey, 0, sessionKey.Length);

        byte[] cipher;
        using (var aes = Aes.Create())
        {
            aes.Key = encKey;
            aes.IV = iv;
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            using ICryptoTransform encryptor = aes.CreateEncryptor();
            // PKCS7 always adds padding: 20 bytes of plaintext become 32, and 32 become 48. An
            // empty plaintext still yields one 16-byte block.
            cipher = encryptor.TransformFinalBlock(plaintext, 0, plaintext.Length);
        }

        using var buffer = new MemoryStream();
        buffer.WriteByte(Version);
        // Big-endian two-byte length, capping the wrapped key at 65535 bytes. A 3072-bit key wraps
        // to 384 bytes, written as 0x01 0x80.
        buffer.WriteByte((byte)(wrappedKey.Length >> 8));
        buffer.WriteByte((byte)wrappedKey.Length);
        buffer.Write(wrappedKey, 0, wrappedKey.Length);
        buffer.Write(iv, 0, iv.Length);
        buffer.Write(cipher, 0, cipher.Length);

        byte[] body = buffer.ToArray();
        using var mac = new HMACSHA256(macKey);
        // The tag covers version, length, wrapped key, IV and ciphertext, so changing any header
        // byte also fails Open.
        byte[] tag = mac.ComputeHash(body);

        // 32 is the HMAC-SHA256 output size. Open relies on the tag being exactly the last 32
        // bytes.
        byte[] envelope = new byte[body.Length + 32];
        Buffer.BlockCopy(body, 0, envelope, 0, body.Length);
        Buffer.BlockCopy(tag, 0, envelope, body.Length, 32);
        return envelope;
    }

    /// <summary>
    /// Opens an envelope produced by <see cref="Seal"/> with the matching private key.
    /// </summary>
    public static Result<byte[]> Open(byte[] envelope, RSA privateKey)
    {
        try
        {
            // 51 = version(1) + length(2) + iv(16) + tag(32).
            if (envelope.Length < 51 || envelope[0] != Version)
                return Result.Fail<byte[]>(SecurityMessages.EnvelopeInvalid);

            int keyLen = (envelope[1] << 8) | envelope[2];
            int bodyOffset = 3 + keyLen;
            // This bound keeps the wrapped key, IV and tag inside the array. A length pointing
            // past the end fails here rather than in BlockCopy.
            if (keyLen == 0 || envelope.Length < bodyOffset + IvBytes + 32)
                return Result.Fail<byte[]>(SecurityMessages.EnvelopeInvalid);

            var wrappedKey = new byte[keyLen];
            Buffer.BlockCopy(envelope, 3, wrappedKey, 0, keyLen);
            // A wrong key or damaged wrapped key throws CryptographicException, which the catch
            // below turns into the common failure.
            byte[] sessionKey = privateKey.Decrypt(wrappedKey, RSAEncryptionPadding.OaepSHA256);
            (byte[] encKey, byte[] macKey) = DeriveKeys(sessionKey);
            Array.Clear(sessionKey, 0, sessionKey.Length);

            int tagOffset = envelope.Length - 32;
            using (var mac = new HMACSHA256(macKey))
            {
                // The MAC is checked before any decryption, so padding is only ever examined on
                // ciphertext whose tag already matched.
                byte[] expectedTag = mac.ComputeHash(envelope, 0, tagOffset);
                var foundTag = new byte[32];
                Buffer.BlockCopy(envelope, tagOffset, foundTag, 0, 32);
                if (!FixedTimeEquals(expectedTag, foundTag))
                    return Result.Fail<byte[]>(SecurityMessages.EnvelopeInvalid);
            }

            var iv = new byte[IvBytes];
            Buffer.BlockCopy(envelope, bodyOffset, iv, 0, IvBytes);
            int cipherOffset = bodyOffset + IvBytes;

            using var aes = Aes.Create();
            aes.Key = encKey;
            aes.IV = iv;
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            using ICryptoTransform decryptor = aes.CreateDecryptor();
            // The ciphertext length is everything between the IV and the tag. It may be zero or
            // not a multiple of 16, in which case the decryptor throws and the catch reports the
            // common failure.
            return Result.Ok(decryptor.TransformFinalBlock(envelope, cipherOffset, tagOffset - cipherOffset));
        }
        catch (CryptographicException)
        {
            // A broken envelope and a wrong key are the same outcome to the caller.
            // Distinguishing them would tell anyone probing it what failed.
            return Result.Fail<byte[]>(SecurityMessages.EnvelopeInvalid);
        }
    }

    private static (byte[] Encrypt, byte[] Mac) DeriveKeys(byte[] sessionKey)
    {
        using var prf = new HMACSHA256(sessionKey);
        // Two distinct labels under one HMAC key give two unrelated 32-byte keys. The encryption
        // key's length makes the cipher AES-256.
        byte[] encryptKey = prf.ComputeHash(System.Text.Encoding.ASCII.GetBytes(SecurityMessages.EnvelopeEncryptLabel));
        byte[] macKey = prf.ComputeHash(System.Text.Encoding.ASCII.GetBytes(SecurityMessages.EnvelopeMacLabel));
        return (encryptKey, macKey);
    }

    // Constant-time by XOR-accumulation; short-circuiting on the first mismatch
    // would leak how many leading bytes of the tag an attacker had right.
    private static bool FixedTimeEquals(byte[] a, byte[] b)
    {
        // Only the length can end the comparison early, and both tags here are always 32 bytes.
        if (a.Length != b.Length)
            return false;
        int diff = 0;
        for (int i = 0; i < a.Length; i++)
            diff |= a[i] ^ b[i];
        return diff == 0;
    }
}
