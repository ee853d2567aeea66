using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace Caltania.Security;

/// <summary>The public keys a server's chain must hold one of, and whether that is enforced.</summary>
public sealed class PinSet
{
    private readonly IReadOnlyList<SpkiPin> pins;

    public PinSet(PinningMode mode, IEnumerable<SpkiPin> pins)
    {
        Mode = mode;
        this.pins = pins.ToArray();
    }

    public PinningMode Mode { get; }

    public bool IsEmpty => pins.Count == 0;

    /// <summary>True when any certificate of the chain carries a pinned public key.</summary>
    public bool Matches(IEnumerable<X509Certificate2> chain) =>
        chain.Select(certificate => SubjectPublicKeyInfo(certificate.RawData))
            .Any(info => info != null && pins.Any(pin => pin.Matches(info)));

    // Certificate ::= SEQUENCE { tbsCertificate SEQUENCE { [0] version OPTIONAL, serialNumber,
    // signature, issuer, validity, subject, subjectPublicKeyInfo, ... }, ... }
    internal static byte[]? SubjectPublicKeyInfo(byte[] der)
    {
        try
        {
            int at = 0;
            Enter(der, ref at);
            Enter(der, ref at);
            if (der[at] == 0xA0)
                Skip(der, ref at);
            for (int field = 0; field < 5; field++)
                Skip(der, ref at);
            int start = at;
            Skip(der, ref at);
            var info = new byte[at - start];
            Buffer.BlockCopy(der, start, info, 0, info.Length);
            return info;
        }
        catch (IndexOutOfRangeException)
        {
            return null;
        }
    }

    private static int Length(byte[] der, ref int at)
    {
        at++;
        int first = der[at++];
        if (first < 0x80)
            return first;
        int length = 0;
        for (int count = first & 0x7F; count > 0; count--)
            length = (length << 8) | der[at++];
        return length;
    }

    private static void Enter(byte[] der, ref int at) => Length(der, ref at);

    private static void Skip(byte[] der, ref int at)
    {
        int length = Length(der, ref at);
        at += length;
    }
}
