using Resources;

namespace Caltania.Privacy.Rules;

/// <summary>Lower-case hexadecimal text of a byte array, two characters per byte.</summary>
internal static class HexEncoder
{
    private const string Digits = "0123456789abcdef";

    internal static string ToHex(byte[] bytes)
    {
        var chars = new char[bytes.Length * 2];
        for (int i = 0; i < bytes.Length; i++)
        {
            // High nibble first: 0xA7 gives "a7".
            chars[2 * i] = StringTable.HexDigits()[bytes[i] >> 4];
            chars[2 * i + 1] = StringTable.HexDigits()[bytes[i] & 15];
        }
        return new string(chars);
    }
}
