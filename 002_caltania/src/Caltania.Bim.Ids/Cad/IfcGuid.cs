/*
 * Packs a GUID's 128 bits, most significant first, into 6-bit groups indexed into the 64-character
 * alphabet, giving the 22-character IFC GlobalId.
 */
using System;

namespace Caltania.Bim.Ids.Cad;

public static class IfcGuid
{
    private const string Alphabet = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz_$";

    /// <summary>
    /// Compresses a GUID into the 22-character IFC GlobalId form.
    /// </summary>
    public static string Compress(Guid guid)
    {
        byte[] b = guid.ToByteArray();
        // This reorders the little-endian first three fields from ToByteArray to big-endian. The
        // first character takes 2 bits, leaving 126 bits, exactly 21 characters.
        byte[] num = [b[3], b[2], b[1], b[0], b[5], b[4], b[7], b[6], b[8], b[9], b[10], b[11], b[12], b[13], b[14], b[15]];
        char[] chars = new char[22];
        chars[0] = Alphabet[num[0] >> 6];
        ulong bits = (ulong)(num[0] & 0x3F);
        int n = 6;
        var r = 1;

        for (int i = 1; i < 16; i++)
        {
            bits = (bits << 8) | num[i];
            n += 8;

            while (n >= 6)
            {
                n -= 6;
                chars[r++] = Alphabet[(int)((bits >> n) & 0x3F)];
            }
        }

        if (n > 0)
            chars[r++] = Alphabet[(int)(bits & ((1UL << n) - 1))];

        return new string(chars, 0, r);
    }
}
