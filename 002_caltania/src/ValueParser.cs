/*
 * Parses integer, boolean and non-negative count texts after trimming only space, tab, carriage
 * return and line feed, and counts code points for length checks.
 */
using System.Globalization;
using System.Numerics;

namespace App.Xml
{
    internal static class ValueParser
    {
        private static string TrimWhitespace(string text)
        {
            return text.Trim(' ', '\t', '\r', '\n');
        }

        /// <summary>
        /// Accepts an optional sign and then 1 to 400 ASCII digits: " -42 " trims to "-42", "42" is
        /// parsed and then negated; "+", "" and "1e3" fail.
        /// </summary>
        public static bool TryParseInteger(string input, out BigInteger result)
        {
            result = default;
            string text = TrimWhitespace(input);
            bool hasSign = text.Length > 0 && (text[0] == '+' || text[0] == '-');
            int start = (hasSign ? 1 : 0);
            if (text.Length == start || text.Length - start > 400)
            {
                return false;
            }
            for (int i = start; i < text.Length; i++)
            {
                char c = text[i];
                if ((c < '0' || c > '9'))
                {
                    return false;
                }
            }
            result = BigInteger.Parse(text.Substring(start), NumberStyles.None, CultureInfo.InvariantCulture);
            if (text[0] == '-')
            {
                result = -result;
            }
            return true;
        }

        public static bool TryParseBoolean(string input, out bool result)
        {
            string text = TrimWhitespace(input);
            // Two fixed spellings mean true and two others mean false, compared exactly; anything
            // else fails.
            if (!(text == Resources.StringTable.JQ()) && !(text == Resources.StringTable.nI()))
            {
                if (text == Resources.StringTable.Jp() || text == Resources.StringTable.ng())
                {
                    result = false;
                    return true;
                }
                result = false;
                return false;
            }
            result = true;
            return true;
        }

        public static int ParseNonNegativeInt(string input)
        {
            // Returns -1 for unparseable, negative or too-large input, so "3000000000" gives -1.
            if (!TryParseInteger(input, out var number) || number.Sign < 0 || number > int.MaxValue)
            {
                return -1;
            }
            return (int)number;
        }

        public static int CountCodePoints(string text)
        {
            int count = 0;
            for (int i = 0; i < text.Length; i++)
            {
                // A high surrogate followed by a low one is skipped as one code point; a lone
                // surrogate counts once.
                if (char.IsHighSurrogate(text[i]) && i + 1 < text.Length && char.IsLowSurrogate(text[i + 1]))
                {
                    i++;
                }
                count++;
            }
            return count;
        }
    }
}
