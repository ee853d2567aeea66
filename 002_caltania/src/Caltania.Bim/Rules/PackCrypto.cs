using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Numerics;
using System.Security.Cryptography;
using System.Text;
using System.Linq;

namespace Caltania.Bim.Rules;

/// <summary>
/// The cryptographic vocabulary of a sealed rule pack: the content cipher,
/// the key-wrap derivation and the licence fingerprint.
/// </summary>
/// <remarks>
/// <para>
/// The content cipher is <b>AES-256-GCM</b>: each 16-byte block is XORed
/// with the AES-ECB encryption of an incrementing counter starting at 2;
/// <c>E_K(J0)</c> masks the tag. <b>Open fails closed</b> — a
/// failed tag throws before any byte is decrypted: there is no
/// partial open, no downgrade, and no fallback cipher.
/// </para>
/// <para>
/// <b>GHASH is not AES.</b> .NET Framework has no GCM, so it is carried here
/// as GF(2^128) multiplication: 128 iterations per block.
/// </para>
/// <para>
/// The key wrap is <c>X25519</c> ECDH, with HKDF-SHA256 over the shared secret
/// salted with both public keys.
/// </para>
/// </remarks>
public static class PackCrypto
{
    /// <summary>AES-256 key length in bytes.</summary>
    public const int KeyBytes = 32;

    /// <summary>The IV length.</summary>
    public const int NonceBytes = 12;

    /// <summary>The GCM tag length.</summary>
    public const int TagBytes = 16;

    /// <summary>The key-wrap algorithm identifier.</summary>
    public const string WrapScheme = "x25519-hkdf-sha256/aes-256-gcm";

    /// <summary>The curve's prime (2^255 - 19).</summary>
    private static readonly BigInteger FieldPrime = BigInteger.Pow(2, 255) - 19;

    /// <summary>(486662 - 2) / 4, the Montgomery ladder's curve constant.</summary>
    private static readonly BigInteger CurveConstant = 121665;

    /// <summary>X25519 (RFC 7748 §5) — the Montgomery ladder over 2^255 - 19.</summary>
    public static byte[] X25519(byte[] scalar, byte[] u)
    {
        if (scalar == null || scalar.Length != KeyBytes)
            throw new ArgumentException("The scalar is not 32 bytes.", nameof(scalar));
        if (u == null || u.Length != KeyBytes)
            throw new ArgumentException("The public key is not 32 bytes.", nameof(u));

        byte[] k = (byte[])scalar.Clone();
        // Clamping: clearing the low three bits makes the scalar a multiple of 8. Clearing bit 255
        // and setting bit 254 fixes the ladder's length, so bit 254 is always 1.
        k[0] &= 248;
        k[31] &= 127;
        k[31] |= 64;
        byte[] bytes = (byte[])u.Clone();
        // The top bit of u is masked off, so only 255 bits are used.
        bytes[31] &= 127;
        BigInteger x1 = ToBigInteger(bytes) % FieldPrime;

        BigInteger x2 = 1;
        BigInteger z2 = 0;
        BigInteger x3 = x1;
        BigInteger z3 = 1;
        int swap = 0;
        BigInteger kn = ToBigInteger(k);
        // This starts at bit 254 because clamping leaves no higher bit set.
        for (int t = 254; t >= 0; t--)
        {
            int b = (int)((kn >> t) & 1);
            // The swap flag tracks the change from the previous bit. Pairs swap only when
            // consecutive bits differ, and the final swap after the loop settles the last one.
            swap ^= b;
            if (swap == 1)
            {
                BigInteger tx = x2; x2 = x3; x3 = tx;
                BigInteger tz = z2; z2 = z3; z3 = tz;
            }
            // Remember this bit, so the next iteration swaps only on a change.
            swap = b;

            BigInteger A = Mod(x2 + z2);
            BigInteger AA = Mod(A * A);
            BigInteger B = Mod(x2 - z2);
            BigInteger BB = Mod(B * B);
            BigInteger E = Mod(AA - BB);
            BigInteger C = Mod(x3 + z3);
            BigInteger D = Mod(Mod(x3 - z3) * A);
            BigInteger DA = Mod(C * B);
            x3 = Mod((D + DA) * (D + DA));
            z3 = Mod(x1 * Mod((D - DA) * (D - DA)));
            x2 = Mod(AA * BB);
            // CurveConstant is (A - 2) / 4 for A = 486662.
            z2 = Mod(E * (AA + CurveConstant * E));
        }
        if (swap == 1)
        {
            BigInteger tx = x2; x2 = x3; x3 = tx;
            BigInteger tz = z2; z2 = z3; z3 = tz;
        }
        // Fermat inversion: z2^(p-2) is 1/z2 mod p. If z2 is 0 the result is 0, which the all-zero
        // check below rejects.
        BigInteger result = Mod(x2 * BigInteger.ModPow(z2, FieldPrime - 2, FieldPrime));
        byte[] output = ToLittleEndian(result);
        // An all-zero output means the shared secret carries nothing, so the exchange is refused
        // rather than used.
        if (output.All(value => value == 0))
            throw new CryptographicException("The shared secret is all zeros — a low-order point was supplied.");
        return output;
    }

    /// <summary>X25519 public key from a private key — the base point u = 9.</summary>
    public static byte[] X25519Public(byte[] privateKey)
    {
        byte[] basePoint = new byte[KeyBytes];
        basePoint[0] = 9;
        return X25519(privateKey, basePoint);
    }

    private static BigInteger Mod(BigInteger value)
    {
        BigInteger result = value % FieldPrime;
        // C# % keeps the dividend's sign, so a negative remainder such as -3 becomes p - 3.
        return result.Sign < 0 ? result + FieldPrime : result;
    }

    private static BigInteger ToBigInteger(byte[] bytes)
    {
        // The extra high zero byte keeps BigInteger from reading bit 7 of byte 31 as a sign.
        byte[] padded = new byte[bytes.Length + 1];
        Array.Copy(bytes, padded, bytes.Length);
        return new BigInteger(padded);
    }

    private static byte[] ToLittleEndian(BigInteger value)
    {
        // ToByteArray is little-endian and may add a trailing sign byte, giving 33 bytes. Copying
        // at most 32 drops it, and a shorter array is zero-filled at the high end.
        byte[] raw = value.ToByteArray();
        byte[] result = new byte[KeyBytes];
        Array.Copy(raw, result, Math.Min(KeyBytes, raw.Length));
        return result;
    }

    /// <summary>HKDF-SHA256 (RFC 5869).</summary>
    public static byte[] Hkdf(byte[] ikm, byte[] salt, byte[] info, int length)
    {
        byte[] prk;
        // An empty salt is replaced with 32 zero bytes.
        using (var mac = new HMACSHA256(salt.Length == 0 ? new byte[KeyBytes] : salt))
            prk = mac.ComputeHash(ikm);

        byte[] output = new byte[length];
        byte[] t = Array.Empty<byte>();
        using var hmac = new HMACSHA256(prk);
        int written = 0;
        byte counter = 1;
        while (written < length)
        {
            // Each block is T(i-1) || info || counter, and T(0) is empty. For 32 output bytes one
            // block is enough.
            byte[] input = t.Concat(info).Concat(new[] { counter }).ToArray();
            t = hmac.ComputeHash(input);
            int take = Math.Min(t.Length, length - written);
            Array.Copy(t, 0, output, written, take);
            written += take;
            counter++;
        }
        // The pseudorandom key is wiped once expansion is done. The output is the caller's to
        // clear.
        Array.Clear(prk, 0, prk.Length);
        return output;
    }

    /// <summary>AES-256-GCM seal. <paramref name="associatedData"/> is authenticated but not encrypted.</summary>
    public static byte[] Seal(byte[] key, byte[] nonce, byte[] plaintext, byte[]? associatedData = null)
    {
        using var aes = CipherFor(key);
        byte[] sealedData = new byte[plaintext.Length + TagBytes];
        byte[] j0 = Counter(nonce);
        CtrXor(aes, j0, plaintext, sealedData, plaintext.Length);
        // The tag covers the ciphertext already written into sealedData, so it must come after
        // CtrXor.
        byte[] tag = Tag(aes, j0, associatedData ?? Array.Empty<byte>(), sealedData, plaintext.Length);
        Array.Copy(tag, 0, sealedData, plaintext.Length, TagBytes);
        return sealedData;
    }

    /// <summary>AES-256-GCM open. Returns the plaintext, or <b>fails closed</b>: a failed tag throws.</summary>
    public static byte[] Open(byte[] key, byte[] nonce, byte[] sealedData, byte[]? associatedData = null)
    {
        if (sealedData == null || sealedData.Length < TagBytes)
            throw new CryptographicException("The sealed data is shorter than the authentication tag.");

        using var aes = CipherFor(key);
        int length = sealedData.Length - TagBytes;
        byte[] j0 = Counter(nonce);
        // The tag is checked over the ciphertext before anything is decrypted, so a forged pack
        // never yields plaintext.
        byte[] expectedTag = Tag(aes, j0, associatedData ?? Array.Empty<byte>(), sealedData, length);

        // Constant-time comparison of the tag.
        int difference = 0;
        for (int i = 0; i < TagBytes; i++)
            difference |= expectedTag[i] ^ sealedData[length + i];
        if (difference != 0)
            throw new CryptographicException("The authentication tag does not match — the pack is not to be used.");

        byte[] plaintext = new byte[length];
        CtrXor(aes, j0, sealedData, plaintext, length);
        return plaintext;
    }

    private static Aes CipherFor(byte[] key)
    {
        if (key == null || key.Length != KeyBytes)
            throw new CryptographicException("The content key is not 32 bytes.");
        var aes = Aes.Create();
        aes.Mode = CipherMode.ECB;
        aes.Padding = PaddingMode.None;
        aes.Key = key;
        return aes;
    }

    private static byte[] Counter(byte[] nonce)
    {
        if (nonce == null || nonce.Length != NonceBytes)
            throw new CryptographicException("The IV is not 12 bytes.");
        byte[] j0 = new byte[TagBytes];
        Array.Copy(nonce, j0, NonceBytes);
        // J0 = nonce || 0x00000001. CtrXor increments before its first block, so data starts at
        // counter 2 and J0 is left for the tag mask.
        j0[15] = 1;
        return j0;
    }

    private static void CtrXor(Aes aes, byte[] firstCounter, byte[] input, byte[] output, int length)
    {
        using var encryptor = aes.CreateEncryptor();
        byte[] counter = (byte[])firstCounter.Clone();
        byte[] keystream = new byte[TagBytes];
        for (int offset = 0; offset < length; offset += TagBytes)
        {
            Increment32(counter);
            encryptor.TransformBlock(counter, 0, TagBytes, keystream, 0);
            int take = Math.Min(TagBytes, length - offset);
            for (int i = 0; i < take; i++)
                output[offset + i] = (byte)(input[offset + i] ^ keystream[i]);
        }
    }

    private static void Increment32(byte[] counter)
    {
        // Only the last 4 bytes count, wrapping mod 2^32. The nonce bytes never change.
        for (int i = 15; i >= NonceBytes; i--)
            if (++counter[i] != 0) break;
    }

    /// <summary>GHASH over (AAD, ciphertext) then masked with E_K(J0). H = E_K(0^128).</summary>
    private static byte[] Tag(Aes aes, byte[] j0, byte[] aad, byte[] sealedData, int length)
    {
        using var encryptor = aes.CreateEncryptor();
        byte[] h = new byte[TagBytes];
        encryptor.TransformBlock(new byte[TagBytes], 0, TagBytes, h, 0);
        ulong hh = ReadUInt64(h, 0);
        ulong hl = ReadUInt64(h, 8);

        ulong x = 0;
        ulong y = 0;
        GhashFold(aad, aad.Length, ref x, ref y, hh, hl);
        GhashFold(sealedData, length, ref x, ref y, hh, hl);
        // This is the GHASH length block: the AAD bit length goes in the high word, the ciphertext
        // bit length in the low word. For example, 20 AAD bytes give 160.
        x ^= (ulong)aad.Length * 8;
        y ^= (ulong)length * 8;
        GF(ref x, ref y, hh, hl);

        byte[] mask = new byte[TagBytes];
        encryptor.TransformBlock(j0, 0, TagBytes, mask, 0);

        byte[] tag = new byte[TagBytes];
        WriteUInt64(tag, 0, x ^ ReadUInt64(mask, 0));
        WriteUInt64(tag, 8, y ^ ReadUInt64(mask, 8));
        return tag;
    }

    private static void GhashFold(byte[] data, int length, ref ulong x, ref ulong y, ulong hh, ulong hl)
    {
        byte[] block = new byte[TagBytes];
        for (int offset = 0; offset < length; offset += TagBytes)
        {
            // Clearing first zero-pads a short final block.
            Array.Clear(block, 0, TagBytes);
            Array.Copy(data, offset, block, 0, Math.Min(TagBytes, length - offset));
            x ^= ReadUInt64(block, 0);
            y ^= ReadUInt64(block, 8);
            GF(ref x, ref y, hh, hl);
        }
    }

    /// <summary>The NIST SP 800-38D multiplication, carried as two 64-bit words rather than 128 booleans.</summary>
    private static void GF(ref ulong xh, ref ulong xl, ulong yh, ulong yl)
    {
        ulong zh = 0;
        ulong zl = 0;
        ulong vh = yh;
        ulong vl = yl;
        for (int i = 0; i < 128; i++)
        {
            // Bit 0 is the most significant bit of xh, following GCM's reflected bit order.
            bool bit = i < 64 ? ((xh >> (63 - i)) & 1) == 1 : ((xl >> (127 - i)) & 1) == 1;
            if (bit)
            {
                zh ^= vh;
                zl ^= vl;
            }
            bool lsb = (vl & 1) == 1;
            vl = (vl >> 1) | (vh << 63);
            vh >>= 1;
            // Reduction by x^128 + x^7 + x^2 + x + 1 when a bit shifts out of the low end.
            if (lsb) vh ^= 0xE100_0000_0000_0000UL;   // R: 11100001 || 0^120
        }
        xh = zh;
        xl = zl;
    }

    private static ulong ReadUInt64(byte[] buffer, int offset)
    {
        ulong value = 0;
        // These values are big-endian, matching GCM's byte order.
        for (int i = 0; i < 8; i++) value = (value << 8) | buffer[offset + i];
        return value;
    }

    private static void WriteUInt64(byte[] buffer, int offset, ulong value)
    {
        for (int i = 7; i >= 0; i--)
        {
            buffer[offset + i] = (byte)value;
            value >>= 8;
        }
    }

    /// <summary>The HKDF info label for the key wrap, with the market appended as given.</summary>
    public static byte[] WrapInfo(string market) => Encoding.UTF8.GetBytes("caltania-rp-pub/v1/" + market);

    /// <summary>The HKDF wrapping key — shared secret salted with both public keys.</summary>
    public static byte[] WrappingKey(byte[] shared, byte[] ephemeralPublic, byte[] licencePublic, string market)
        => Hkdf(shared, ephemeralPublic.Concat(licencePublic).ToArray(), WrapInfo(market), KeyBytes);

    /// <summary>Lowercase hex of SHA-256 over the licence's raw public key.</summary>
    public static string LicenceFingerprint(byte[] licencePublic)
    {
        using var sha = System.Security.Cryptography.SHA256.Create();
        return string.Concat(sha.ComputeHash(licencePublic).Select(value => value.ToString("x2", CultureInfo.InvariantCulture)));
    }

    /// <summary>Cryptographic random bytes.</summary>
    public static byte[] Random(int count)
    {
        byte[] buffer = new byte[count];
        using (var rng = RandomNumberGenerator.Create())
            rng.GetBytes(buffer);
        return buffer;
    }
}

/// <summary>
/// A pack the add-in is holding — when it arrived, and the window it was
/// issued for.
/// </summary>
public sealed record HeldPack(DateTimeOffset ReceivedAt, DateTimeOffset IssuedAt, DateTimeOffset ExpiresAt);

/// <summary>
/// The expiry lifecycle — a pure function from (held pack, now) to an action.
/// No I/O, no clock of its own: the caller supplies the time.
///
/// <para>
/// <b>Two absolute ceilings, whichever comes first.</b> A pack is at its
/// last moment at <c>min(ExpiresAt, min(ReceivedAt, IssuedAt) + ceiling)</c>,
/// computed over <i>both</i> stamps.
/// </para>
/// </summary>
public sealed class PackLifecycle
{
    /// <summary>The longest ceiling allowed, in whole days.</summary>
    public const int MaxCeilingDays = 30;

    private readonly int _ceilingDays;

    /// <summary>Builds the lifecycle from a ceiling; an out-of-range value is the absolute maximum.</summary>
    public PackLifecycle(int ceilingDays)
    {
        // Zero, negative or above-30 values all become 30, never a shorter ceiling. For example, 0
        // and 45 both give 30, and 7 stays 7.
        _ceilingDays = ceilingDays < 1 || ceilingDays > MaxCeilingDays
            ? MaxCeilingDays
            : ceilingDays;
    }

    /// <summary>The ceiling in whole days.</summary>
    public int CeilingDays => _ceilingDays;

    /// <summary>The ceiling as a span.</summary>
    public TimeSpan Ceiling => TimeSpan.FromDays(CeilingDays);

    /// <summary>Reads the recorded setting; anything unparseable means the default, the absolute maximum.</summary>
    public static PackLifecycle FromSetting(string? days)
        => int.TryParse(days, NumberStyles.Integer, CultureInfo.InvariantCulture, out int value)
            ? new PackLifecycle(value)
            : Default;

    /// <summary>
    /// The instant past which a held pack is removed — the EARLIEST of the
    /// pack's own expiry and the ceiling counted from the earlier of its
    /// received and issued stamps.
    /// </summary>
    public DateTimeOffset LastMoment(HeldPack pack)
    {
        if (pack is null) throw new ArgumentNullException(nameof(pack));

        // The earlier stamp is the origin, so a pack with a future-dated IssuedAt still counts
        // from when it arrived.
        DateTimeOffset origin = pack.ReceivedAt < pack.IssuedAt ? pack.ReceivedAt : pack.IssuedAt;
        DateTimeOffset ceiling = origin + Ceiling;
        // For example, origin day 0, ceiling 30 and ExpiresAt day 20 give a last moment of day 20.
        return pack.ExpiresAt < ceiling ? pack.ExpiresAt : ceiling;
    }

    /// <summary>Whether a pack sealed <paramref name="issuedAt"/> is past the ceiling at <paramref name="now"/>.</summary>
    public bool PastCeiling(DateTimeOffset issuedAt, DateTimeOffset now) => now >= issuedAt + Ceiling;

    /// <summary>
    /// The action for the pack the add-in is holding at <paramref name="now"/>:
    /// purge once past its last moment, refresh when none is held or half the
    /// window has passed, otherwise keep.
    /// </summary>
    public PackAction Decide(HeldPack? pack, DateTimeOffset now)
    {
        if (pack is null)
            return PackAction.Refresh;

        DateTimeOffset last = LastMoment(pack);
        if (now >= last)
            return PackAction.Purge;

        // This must match the origin in LastMoment, or the half-window is measured from a
        // different point.
        DateTimeOffset origin = pack.ReceivedAt < pack.IssuedAt ? pack.ReceivedAt : pack.IssuedAt;
        TimeSpan window = last - origin;
        // Refresh starts at half the window. With origin day 0 and last moment day 20, that is
        // from day 10. Purge is checked first, so it wins at the last moment.
        return now - origin >= TimeSpan.FromTicks(window.Ticks / 2) ? PackAction.Refresh : PackAction.Keep;
    }

    /// <summary>
    /// Whether the last grant is at least a full ceiling in the past.
    /// </summary>
    public bool KeyOutlived(DateTimeOffset? lastGrant, DateTimeOffset now)
        => lastGrant is { } granted && (now - granted) >= Ceiling;

    /// <summary>
    /// Whether a failure code means the licence is <i>unpaid</i> rather than
    /// the service being unreachable.
    /// </summary>
    public static bool IsUnpaid(string? code)
        => code is "LIC_LAPSED"
            or "LIC_SUSPENDED"
            or "LIC_RELEASED"
            or "LIC_MALICIOUS"
            or "LIC_MARKET_MISMATCH"
            or "LIC_UNPAID"
           || code?.StartsWith("LIC_VERSION:", StringComparison.Ordinal) == true;

    /// <summary>The defaults — the 30-day ceiling is both the default and the maximum.</summary>
    public static readonly PackLifecycle Default = new(MaxCeilingDays);

    /// <summary>The renewal kinds <see cref="Decide"/> returns, under the name the norms runner reads them by.</summary>
    public static class RenewalKind
    {
        public const PackAction Keep = PackAction.Keep;
    }
}

/// <summary>A sealed pack failed its checks.</summary>
public sealed class RulePackContractException : Exception
{
    /// <summary>Carries a message naming the failing check.</summary>
    public RulePackContractException(string message) : base(message) { }

    /// <summary>A bare contract failure.</summary>
    public RulePackContractException() { }

    /// <summary>A contract failure over an inner cause.</summary>
    public RulePackContractException(string message, Exception inner) : base(message, inner) { }
}

/// <summary>The pack's own declaration of its validity.</summary>
public sealed class PackSeal
{
    /// <summary>The key's identifier.</summary>
    public string KeyId { get; set; } = string.Empty;

    /// <summary>Fingerprint of the licence public key the pack is for.</summary>
    public string LicenseFingerprint { get; set; } = string.Empty;
    public DateTimeOffset IssuedAt { get; set; }
    public DateTimeOffset NotBefore { get; set; }
    public DateTimeOffset ExpiresAt { get; set; }

    /// <summary>The watermark identifier.</summary>
    public string WatermarkId { get; set; } = string.Empty;
}
