/*
 * Signs and verifies Ed25519 messages using BigInteger arithmetic modulo the prime p, with curve
 * points held in extended projective coordinates. Expand turns a 32-byte seed into a clamped
 * scalar and a nonce prefix. PublicKey and Sign multiply the base point B by that scalar through
 * Multiply, which calls Add repeatedly, and EncodePoint compresses each result to 32 bytes. Verify
 * decompresses the key and R with DecodePoint and RecoverX, then compares both sides of sB = R +
 * hA with EqualPoint. Static fields initialise in textual order, so d and SqrtM1 must stay above
 * B, whose recovery needs them.
 */
using System.Numerics;
using System.Security.Cryptography;

namespace Caltania.Rules.Engine.Packs;

/// <summary>Authenticity primitive for signed rule packs: pure-C# Ed25519 (RFC 8032).</summary>
public static class Ed25519
{
    /// <summary>
    /// Field prime 2^255 - 19; every coordinate is reduced into [0, p) by Mod.
    /// </summary>
    private static readonly BigInteger p = BigInteger.Pow(2, 255) - 19;
    /// <summary>
    /// Prime order of the base point's subgroup; hashes and the scalar s are reduced modulo l.
    /// </summary>
    private static readonly BigInteger l = BigInteger.Pow(2, 252) + BigInteger.Parse("27742317777372353535851937790883648493", System.Globalization.CultureInfo.InvariantCulture);
    /// <summary>
    /// Curve constant -121665/121666 mod p, used in both the addition law and x recovery.
    /// </summary>
    private static readonly BigInteger d = Mod(-121665 * Inverse(121666));
    /// <summary>
    /// A square root of -1 mod p, used by RecoverX when the first square-root candidate fails.
    /// </summary>
    private static readonly BigInteger SqrtM1 = BigInteger.ModPow(2, (p - 1) / 4, p);

    public const int PublicKeySize = 32, SignatureSize = 64, SeedSize = 32;

    private static BigInteger Mod(BigInteger a) { var r = BigInteger.Remainder(a, p); return r.Sign < 0 ? r + p : r; }
    private static BigInteger Inverse(BigInteger a) { return BigInteger.ModPow(Mod(a), p - 2, p); }

    /// <summary>
    /// The affine point is (X/Z, Y/Z), and T holds X*Y/Z so that Add needs no inversion.
    /// </summary>
    private readonly struct ExtendedPoint
    {
        public readonly BigInteger X, Y, Z, T;
        public ExtendedPoint(BigInteger x, BigInteger y, BigInteger z, BigInteger t) { X = x; Y = y; Z = z; T = t; }
    }

    private static readonly ExtendedPoint B = BasePoint();

    private static ExtendedPoint BasePoint()
    {
        // The base point's affine y is 4/5 mod p, and its x is taken as the even root.
        var by = Mod(4 * Inverse(5));
        var bx = RecoverX(by, true) ?? throw new InvalidOperationException("Ed25519 base point could not be recovered");
        return new ExtendedPoint(bx, by, BigInteger.One, Mod(bx * by));
    }

    /// <summary>
    /// A unified addition law for the a = -1 twisted Edwards curve, so it also serves for doubling
    /// (Add(P, P)). The result stays projective, and callers reduce to affine only when encoding.
    /// </summary>
    private static ExtendedPoint Add(ExtendedPoint P, ExtendedPoint Q)
    {
        var A = Mod((P.Y - P.X) * (Q.Y - Q.X));
        var dd = Mod((P.Y + P.X) * (Q.Y + Q.X));
        var c = Mod(2 * P.T * Q.T * d);
        var DD = Mod(2 * P.Z * Q.Z);
        var E = dd - A;
        var F = DD - c;
        var G = DD + c;
        var H = dd + A;
        return new ExtendedPoint(Mod(E * F), Mod(G * H), Mod(F * G), Mod(E * H));
    }

    /// <summary>
    /// Right-to-left double-and-add over the scalar's bits. For scalar 5 (binary 101), bit 0 adds
    /// P, P doubles to 2P and then 4P, and bit 2 adds 4P, giving 5P. A zero or negative scalar
    /// returns the identity.
    /// </summary>
    private static ExtendedPoint Multiply(BigInteger scalar, ExtendedPoint P)
    {
        var Q = new ExtendedPoint(BigInteger.Zero, BigInteger.One, BigInteger.One, BigInteger.Zero);
        var q = scalar;
        while (q.Sign > 0)
        {
            if (!q.IsEven) Q = Add(Q, P);
            P = Add(P, P);
            q >>= 1;
        }
        return Q;
    }

    /// <summary>
    /// Cross-multiplies by the other point's Z so that different projective representations of the
    /// same affine point compare equal.
    /// </summary>
    private static bool EqualPoint(ExtendedPoint P, ExtendedPoint Q)
    {
        return Mod(P.X * Q.Z - Q.X * P.Z).IsZero && Mod(P.Y * Q.Z - Q.Y * P.Z).IsZero;
    }

    /// <summary>
    /// Solves x^2 = (y^2 - 1)/(d*y^2 + 1), raising to (p+3)/8 for a candidate root. If the
    /// candidate's square is not x^2, it is multiplied by sqrt(-1); if that also fails, no point
    /// has this y. When x is zero, only the even encoding is accepted.
    /// </summary>
    private static BigInteger? RecoverX(BigInteger y, bool xIsEven)
    {
        if (y >= p) return null;
        var xx = Mod(y * y - 1) * Inverse(d * y * y + 1);
        var x = Mod(xx);
        if (x.IsZero) return xIsEven ? BigInteger.Zero : (BigInteger?)null;
        var x0 = BigInteger.ModPow(x, (p + 3) / 8, p);
        if (!Mod(x0 * x0 - x).IsZero) x0 = Mod(x0 * SqrtM1);
        if (!Mod(x0 * x0 - x).IsZero) return null;
        // Negating the root flips its parity, because p is odd.
        if (x0.IsEven != xIsEven) x0 = p - x0;
        return x0;
    }

    /// <summary>
    /// Little-endian y with the top bit of byte 31 set when the affine x is odd.
    /// </summary>
    private static byte[] EncodePoint(ExtendedPoint P)
    {
        var zinv = Inverse(P.Z);
        var x = Mod(P.X * zinv);
        var y = Mod(P.Y * zinv);
        var enc = ToBytes(y, 32);
        if (!x.IsEven) enc[31] |= 0x80;
        return enc;
    }

    private static ExtendedPoint? DecodePoint(byte[] enc, int offset)
    {
        var bytes = new byte[32];
        Array.Copy(enc, offset, bytes, 0, 32);
        // The top bit carries the x parity and is cleared before y is read.
        var xIsOdd = (bytes[31] >> 7) == 1;
        bytes[31] &= 0x7F;
        var y = FromBytes(bytes);
        var xv = RecoverX(y, !xIsOdd);
        if (xv is null) return null;
        return new ExtendedPoint(xv.Value, y, BigInteger.One, Mod(xv.Value * y));
    }

    private static byte[] ToBytes(BigInteger v, int len)
    {
        var src = v.ToByteArray();
        var dest = new byte[len];
        Array.Copy(src, dest, Math.Min(src.Length, len));
        return dest;
    }

    /// <summary>
    /// An extra zero byte makes BigInteger read the little-endian bytes as unsigned, so a set high
    /// bit does not yield a negative value.
    /// </summary>
    private static BigInteger FromBytes(byte[] b)
    {
        var sign = new byte[b.Length + 1];
        Array.Copy(b, sign, b.Length);
        return new BigInteger(sign);
    }

    private static BigInteger FromBytes(byte[] b, int offset, int length)
    {
        var arr = new byte[length];
        Array.Copy(b, offset, arr, 0, length);
        return FromBytes(arr);
    }

    private static byte[] Sha512(params byte[][] parts)
    {
        using var sha = SHA512.Create();
        int len = 0;
        foreach (var p in parts) len += p.Length;
        var data = new byte[len];
        int o = 0;
        foreach (var p in parts) { Buffer.BlockCopy(p, 0, data, o, p.Length); o += p.Length; }
        return sha.ComputeHash(data);
    }

    /// <summary>
    /// Clamping clears the low three bits (making the scalar a multiple of 8), clears bit 255 and
    /// sets bit 254. The second half of the hash becomes the nonce prefix.
    /// </summary>
    private static (BigInteger scalar, byte[] prefix) Expand(byte[] seed)
    {
        if (seed == null || seed.Length != SeedSize) throw new ArgumentException("Ed25519 seed must be 32 bytes", nameof(seed));
        var h = Sha512(seed);
        var a = new byte[32];
        Array.Copy(h, a, 32);
        a[0] &= 248;
        a[31] &= 127;
        a[31] |= 64;
        var scalar = FromBytes(a);
        var prefix = new byte[32];
        Array.Copy(h, 32, prefix, 0, 32);
        return (scalar, prefix);
    }

    /// <summary>32-byte Ed25519 public key for the given 32-byte seed.</summary>
    public static byte[] PublicKey(byte[] seed) => EncodePoint(Multiply(Expand(seed).scalar, B));

    /// <summary>64-byte Ed25519 signature of <paramref name="message"/>.</summary>
    public static byte[] Sign(byte[] seed, byte[] message)
    {
        if (message == null) throw new ArgumentNullException(nameof(message));
        var (a, prefix) = Expand(seed);
        var pub = EncodePoint(Multiply(a, B));
        // The nonce r is derived from the prefix and the message, so signing the same message with
        // the same seed always produces the same signature.
        var r = BigInteger.Remainder(FromBytes(Sha512(prefix, message)), l);
        var rb = EncodePoint(Multiply(r, B));
        // Challenge h = SHA-512(R || A || M) mod l, which Verify recomputes from the signature's R
        // bytes.
        var h = BigInteger.Remainder(FromBytes(Sha512(rb, pub, message)), l);
        var s = BigInteger.Remainder(r + h * a, l);
        var sig = new byte[SignatureSize];
        Array.Copy(rb, sig, 32);
        Array.Copy(ToBytes(s, 32), 0, sig, 32, 32);
        return sig;
    }

    /// <summary>RFC 8032 verification: malformed input, undecodable points and a non-canonical
    /// S (S &gt;= l) are rejected.</summary>
    public static bool Verify(byte[] publicKey, byte[] message, byte[] signature)
    {
        if (publicKey == null || publicKey.Length != 32 || signature == null || signature.Length != SignatureSize || message == null) return false;
        var A = DecodePoint(publicKey, 0);
        if (A == null) return false;
        var r = DecodePoint(signature, 0);
        if (r == null) return false;
        var s = FromBytes(signature, 32, 32);
        // Rejecting s >= l rules out a second encoding of the same signature.
        if (s >= l) return false;
        var rb = new byte[32];
        Array.Copy(signature, rb, 32);
        var h = BigInteger.Remainder(FromBytes(Sha512(rb, publicKey, message)), l);
        // Valid only when s*B equals R + h*A as points.
        var lhs = Multiply(s, B);
        var rhs = Add(r.Value, Multiply(h, A.Value));
        return EqualPoint(lhs, rhs);
    }
}
