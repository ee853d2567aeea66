/*
 * Holds an exact decimal value as a big-integer mantissa times a power of ten, or one of three
 * non-finite kinds: positive infinity, negative infinity and NaN. TryParse splits text into a
 * digit string and a scaled exponent, and FromDigits caps the digit count and the range.
 * FromDouble converts a double by exact rational division, rounding to 15 significant digits.
 * Every finite result from these constructors and from addition goes through Normalize, so each
 * value has a single mantissa/exponent form. Compare and addition line up exponents before working
 * on mantissas, and ToPlainString and ToString build text from string-table pieces.
 */
using System;
using System.Globalization;
using System.Numerics;
using System.Text;
using Resources;

namespace App.Xml;

/// <summary>
/// An exact decimal number (Mantissa x 10^Exponent), normalized so that the
/// mantissa carries no trailing zeros, plus positive/negative infinity and NaN.
/// </summary>
internal readonly struct DecimalNumber
{
    /// <summary>
    /// Parsing keeps at most this many significant digits and drops the rest.
    /// </summary>
    private const int MaxDigits = 60;

    /// <summary>
    /// A parsed value whose decimal point would sit more than this many places out becomes an
    /// infinity, or zero when it sits that far in.
    /// </summary>
    private const int MaxExponent = 400;

    private static readonly BigInteger s_ten = new BigInteger(10);

    /// <summary>
    /// Only meaningful for finite values; the non-finite kinds carry zero here and 0 in Exponent.
    /// </summary>
    private readonly BigInteger Mantissa;

    private readonly int Exponent;

    private readonly NumberKind Kind;

    private DecimalNumber(BigInteger mantissa, int exponent, NumberKind kind)
    {
        Mantissa = mantissa;
        Exponent = exponent;
        Kind = kind;
    }

    public static DecimalNumber Zero => new DecimalNumber(BigInteger.Zero, 0, NumberKind.Finite);

    public bool IsNaN => Kind == NumberKind.NaN;

    public bool IsFinite => Kind == NumberKind.Finite;

    /// <summary>
    /// Because Normalize moves trailing zeros into Exponent, a negative exponent always means a
    /// fractional part: 12 with exponent -1 is 1.2.
    /// </summary>
    public bool IsWholeNumber => Kind == NumberKind.Finite && Exponent >= 0;

    public static bool TryParse(string text, out DecimalNumber value)
    {
        // The default struct has Kind Finite, mantissa 0 and exponent 0, which equals Zero, so a
        // failed parse leaves zero in value.
        value = default;
        string trimmed = text.Trim(' ', '\t', '\r', '\n');
        // Two different spellings from the string table both map to positive infinity; ToString
        // writes the first of them.
        if (trimmed == StringTable.ne() || trimmed == StringTable.nF())
        {
            value = new DecimalNumber(BigInteger.Zero, 0, NumberKind.PositiveInfinity);
            return true;
        }

        if (trimmed == StringTable.nf())
        {
            value = new DecimalNumber(BigInteger.Zero, 0, NumberKind.NegativeInfinity);
            return true;
        }

        if (trimmed == StringTable.nG())
        {
            value = new DecimalNumber(BigInteger.Zero, 0, NumberKind.NaN);
            return true;
        }

        int index = 0;
        bool negative = false;
        // At most one sign is accepted, and it applies to the mantissa only.
        if (index < trimmed.Length && (trimmed[index] == '+' || trimmed[index] == '-'))
        {
            negative = trimmed[index] == '-';
            index++;
        }

        StringBuilder digits = new StringBuilder();
        int fractionDigits = 0;
        bool anyDigit = false;
        while (index < trimmed.Length && trimmed[index] >= '0' && trimmed[index] <= '9')
        {
            digits.Append(trimmed[index++]);
            anyDigit = true;
        }

        // A fractional part may follow with or without leading digits, so both ".5" and "5."
        // parse; a lone "." fails at the next check.
        if (index < trimmed.Length && trimmed[index] == '.')
        {
            index++;
            while (index < trimmed.Length && trimmed[index] >= '0' && trimmed[index] <= '9')
            {
                digits.Append(trimmed[index++]);
                fractionDigits++;
                anyDigit = true;
            }
        }

        if (!anyDigit)
        {
            return false;
        }

        long exponent = 0L;
        if (index < trimmed.Length && (trimmed[index] == 'e' || trimmed[index] == 'E'))
        {
            index++;
            bool negativeExponent = false;
            if (index < trimmed.Length && (trimmed[index] == '+' || trimmed[index] == '-'))
            {
                negativeExponent = trimmed[index] == '-';
                index++;
            }

            int exponentStart = index;
            while (index < trimmed.Length && trimmed[index] >= '0' && trimmed[index] <= '9')
            {
                // Once the exponent reaches a billion, further digits are still consumed but no
                // longer added, which keeps the long from overflowing; FromDigits then maps such
                // sizes to infinity or zero.
                if (exponent < 1000000000L)
                {
                    exponent = exponent * 10L + (trimmed[index] - '0');
                }

                index++;
            }

            if (index == exponentStart)
            {
                return false;
            }

            if (negativeExponent)
            {
                exponent = -exponent;
            }
        }

        // Any character left over, including embedded spaces, rejects the whole string.
        if (index != trimmed.Length)
        {
            return false;
        }

        // Example: "-12.50e3" gives digits "1250", two fraction digits and exponent 3, so
        // FromDigits gets exponent 1 and returns -125 with exponent 2, that is -12500.
        value = FromDigits(negative, digits.ToString(), exponent - fractionDigits);
        return true;
    }

    public static DecimalNumber FromLong(long value)
    {
        // A long can carry trailing zeros, so it is normalized: 1200 becomes 12 with exponent 2.
        return new DecimalNumber(new BigInteger(value), 0, NumberKind.Finite).Normalize();
    }

    /// <summary>
    /// Converts a double to the closest decimal with 15 significant digits.
    /// </summary>
    public static DecimalNumber FromDouble(double value)
    {
        if (double.IsNaN(value))
        {
            return new DecimalNumber(BigInteger.Zero, 0, NumberKind.NaN);
        }

        if (double.IsPositiveInfinity(value))
        {
            return new DecimalNumber(BigInteger.Zero, 0, NumberKind.PositiveInfinity);
        }

        if (double.IsNegativeInfinity(value))
        {
            return new DecimalNumber(BigInteger.Zero, 0, NumberKind.NegativeInfinity);
        }

        // Negative zero also compares equal to 0 here, so it becomes the unsigned Zero.
        if (value == 0d)
        {
            return Zero;
        }

        // Splits the IEEE 754 double into sign bit, 11-bit biased exponent and 52-bit fraction.
        long bits = BitConverter.DoubleToInt64Bits(value);
        bool negative = bits < 0L;
        int biasedExponent = (int)((bits >> 52) & 0x7FFL);
        long fraction = bits & 0x000FFFFFFFFFFFFFL;
        long significand;
        int binaryExponent;
        // Subnormals have no implicit leading bit and use the fixed exponent -1074.
        if (biasedExponent == 0)
        {
            significand = fraction;
            binaryExponent = -1074;
        }
        else
        {
            significand = fraction | 0x0010000000000000L;
            // Normal values add the implicit 53rd bit; 1075 is the bias 1023 plus the 52 fraction
            // bits, so value = significand x 2^binaryExponent exactly.
            binaryExponent = biasedExponent - 1075;
        }

        BigInteger numerator = new BigInteger(significand);
        BigInteger denominator = BigInteger.One;
        if (binaryExponent >= 0)
        {
            numerator <<= binaryExponent;
        }
        else
        {
            denominator <<= -binaryExponent;
        }

        // Estimates the power of ten of the leading digit using log10(2), then subtracts 14 so the
        // quotient should have 15 digits.
        int decimalExponent = (int)Math.Floor((binaryExponent + 52) * 0.3010299956639812) - 14;
        BigInteger lowerBound = BigInteger.Pow(s_ten, 14);
        BigInteger upperBound = BigInteger.Pow(s_ten, 15);
        // The estimate can be off by one, so the exponent is stepped until the rounded digits fall
        // in [10^14, 10^15). Example: 0.1 starts at -16, gives 10^15, steps to -15, gives 10^14,
        // and normalizes to 1 with exponent -1.
        for (int attempt = 0; attempt < 8; attempt++)
        {
            BigInteger digits = DivideRounded(numerator, denominator, decimalExponent);
            if (digits >= upperBound)
            {
                decimalExponent++;
            }
            else if (digits < lowerBound)
            {
                decimalExponent--;
            }
            else
            {
                return new DecimalNumber(negative ? -digits : digits, decimalExponent, NumberKind.Finite).Normalize();
            }
        }

        // After eight steps the last exponent tried is used as is.
        BigInteger lastDigits = DivideRounded(numerator, denominator, decimalExponent);
        return new DecimalNumber(negative ? -lastDigits : lastDigits, decimalExponent, NumberKind.Finite).Normalize();
    }

    /// <summary>
    /// numerator / (denominator x 10^exponent), rounded half to even.
    /// </summary>
    private static BigInteger DivideRounded(BigInteger numerator, BigInteger denominator, int exponent)
    {
        // Scaling goes into whichever side keeps both operands integral, so the division stays
        // exact until rounding.
        if (exponent >= 0)
        {
            denominator *= BigInteger.Pow(s_ten, exponent);
        }
        else
        {
            numerator *= BigInteger.Pow(s_ten, -exponent);
        }

        BigInteger quotient = BigInteger.DivRem(numerator, denominator, out BigInteger remainder);
        // Ties go to the even quotient: 25/10 stays 2, 35/10 becomes 4. FromDouble passes only
        // positive operands, so rounding acts on the magnitude and the sign is applied afterwards.
        int comparison = (remainder * 2).CompareTo(denominator);
        if (comparison > 0 || (comparison == 0 && !quotient.IsEven))
        {
            quotient += BigInteger.One;
        }

        return quotient;
    }

    private static DecimalNumber FromDigits(bool negative, string digits, long exponent)
    {
        int leadingZeros = 0;
        // Stops one short of the end so that all-zero input keeps a single "0".
        while (leadingZeros < digits.Length - 1 && digits[leadingZeros] == '0')
        {
            leadingZeros++;
        }

        digits = digits.Substring(leadingZeros);
        if (digits.Length == 1 && digits[0] == '0')
        {
            return Zero;
        }

        // Excess digits are cut off, not rounded, and the exponent grows by the number cut: 62
        // digits add 2.
        if (digits.Length > MaxDigits)
        {
            exponent += digits.Length - MaxDigits;
            digits = digits.Substring(0, MaxDigits);
        }

        // Counts digits before the decimal point: 125 with exponent 2 gives 5, meaning a value
        // below 10^5.
        long magnitude = exponent + digits.Length;
        if (magnitude > MaxExponent)
        {
            return new DecimalNumber(BigInteger.Zero, 0, negative ? NumberKind.NegativeInfinity : NumberKind.PositiveInfinity);
        }

        if (magnitude < -MaxExponent)
        {
            return Zero;
        }

        // With magnitude and digit count both bounded, the long exponent fits safely in an int
        // here.
        BigInteger mantissa = BigInteger.Parse(digits, NumberStyles.None, CultureInfo.InvariantCulture);
        return new DecimalNumber(negative ? -mantissa : mantissa, (int)exponent, NumberKind.Finite).Normalize();
    }

    private DecimalNumber Normalize()
    {
        if (Kind != NumberKind.Finite)
        {
            return this;
        }

        // Every zero collapses to exponent 0 so equal values share one form.
        if (Mantissa.IsZero)
        {
            return Zero;
        }

        BigInteger mantissa = Mantissa;
        int exponent = Exponent;
        // Moves factors of ten from mantissa to exponent: 1200 with exponent -1 becomes 12 with
        // exponent 1.
        while (true)
        {
            BigInteger quotient = BigInteger.DivRem(mantissa, s_ten, out BigInteger remainder);
            if (!remainder.IsZero)
            {
                break;
            }

            mantissa = quotient;
            exponent++;
        }

        return new DecimalNumber(mantissa, exponent, NumberKind.Finite);
    }

    /// <summary>
    /// Orders two numbers by value; <c>null</c> when either is NaN.
    /// </summary>
    public static int? Compare(DecimalNumber left, DecimalNumber right)
    {
        // NaN is unordered, so callers get null rather than a sign.
        if (left.Kind == NumberKind.NaN || right.Kind == NumberKind.NaN)
        {
            return null;
        }

        int leftInfinity = left.Kind switch
        {
            NumberKind.PositiveInfinity => 1,
            NumberKind.NegativeInfinity => -1,
            _ => 0,
        };
        int rightInfinity = right.Kind switch
        {
            NumberKind.PositiveInfinity => 1,
            NumberKind.NegativeInfinity => -1,
            _ => 0,
        };
        // A finite side counts as 0 here, so +inf vs finite gives 1, and two equal infinities
        // compare equal.
        if (leftInfinity != 0 || rightInfinity != 0)
        {
            return leftInfinity.CompareTo(rightInfinity);
        }

        // Rescales both mantissas to the smaller exponent: 15e-1 vs 2e0 compares 15 with 20.
        int exponent = Math.Min(left.Exponent, right.Exponent);
        BigInteger leftValue = left.Mantissa * BigInteger.Pow(s_ten, left.Exponent - exponent);
        BigInteger rightValue = right.Mantissa * BigInteger.Pow(s_ten, right.Exponent - exponent);
        return leftValue.CompareTo(rightValue);
    }

    public static DecimalNumber operator +(DecimalNumber left, DecimalNumber right)
    {
        // The first non-finite operand, left checked before right, is returned unchanged.
        if (left.Kind != NumberKind.Finite)
        {
            return left;
        }

        if (right.Kind != NumberKind.Finite)
        {
            return right;
        }

        int exponent = Math.Min(left.Exponent, right.Exponent);
        return new DecimalNumber(
            left.Mantissa * BigInteger.Pow(s_ten, left.Exponent - exponent) + right.Mantissa * BigInteger.Pow(s_ten, right.Exponent - exponent),
            exponent,
            NumberKind.Finite
        ).Normalize();
    }

    public static DecimalNumber operator -(DecimalNumber value)
    {
        switch (value.Kind)
        {
            case NumberKind.Finite:
                // Negation keeps the mantissa free of trailing zeros, so no Normalize is needed;
                // NaN falls to the default branch unchanged.
                return new DecimalNumber(-value.Mantissa, value.Exponent, NumberKind.Finite);
            case NumberKind.PositiveInfinity:
                return new DecimalNumber(BigInteger.Zero, 0, NumberKind.NegativeInfinity);
            case NumberKind.NegativeInfinity:
                return new DecimalNumber(BigInteger.Zero, 0, NumberKind.PositiveInfinity);
            default:
                return value;
        }
    }

    public static DecimalNumber operator -(DecimalNumber left, DecimalNumber right)
    {
        // Subtraction reuses addition, so the non-finite rules of + apply to the negated right
        // side.
        return left + -right;
    }

    public DecimalNumber Abs()
    {
        if ((Kind == NumberKind.Finite && Mantissa.Sign < 0) || Kind == NumberKind.NegativeInfinity)
        {
            return -this;
        }

        return this;
    }

    public DecimalNumber ShiftExponent(int places)
    {
        if (Kind != NumberKind.Finite)
        {
            return this;
        }

        // The mantissa is unchanged, so the result stays normalized: multiplying by 10^places only
        // moves the exponent.
        return new DecimalNumber(Mantissa, Exponent + places, NumberKind.Finite);
    }

    public string ToPlainString()
    {
        if (Kind != NumberKind.Finite)
        {
            return ToString();
        }

        if (Mantissa.IsZero)
        {
            return StringTable.ng();
        }

        bool negative = Mantissa.Sign < 0;
        string digits = BigInteger.Abs(Mantissa).ToString(CultureInfo.InvariantCulture);
        // Number of digits before the decimal point; 0 or less means the value is below 1.
        int pointPosition = digits.Length + Exponent;
        string result;
        // Whole numbers up to 21 integer digits are written out in full: 12 with exponent 3 gives
        // "12000".
        if (Exponent >= 0 && pointPosition <= 21)
        {
            result = digits + new string('0', Exponent);
        }
        else if (Exponent < 0 && pointPosition > 0)
        {
            // The point falls inside the digits: 12345 with exponent -2 splits after "123".
            result = digits.Substring(0, pointPosition) + StringTable.HB() + digits.Substring(pointPosition);
        }
        else if (Exponent < 0 && pointPosition > -6)
        {
            // Small fractions down to five leading zeros get the string-table prefix plus padding
            // zeros: 5 with exponent -3 gives two padding zeros before "5".
            result = StringTable.nH() + new string('0', -pointPosition) + digits;
        }
        else
        {
            // Everything else uses scientific form with one digit before the separator: 5 with
            // exponent 30 gives scientific exponent 30.
            int scientificExponent = pointPosition - 1;
            result = (digits.Length > 1 ? digits.Substring(0, 1) + StringTable.HB() + digits.Substring(1) : digits)
                + StringTable.Jr()
                + (scientificExponent >= 0 ? StringTable.nh() : StringTable.Iw())
                + Math.Abs(scientificExponent).ToString(CultureInfo.InvariantCulture);
        }

        if (!negative)
        {
            return result;
        }

        // The sign is put in front only after the digits are laid out, so every layout above works
        // on the absolute value.
        return StringTable.Iw() + result;
    }

    public override string ToString()
    {
        switch (Kind)
        {
            case NumberKind.Finite:
                // Writes the raw normalized mantissa and exponent, joined by the same marker
                // ToPlainString uses in scientific form.
                return Mantissa.ToString(CultureInfo.InvariantCulture) + StringTable.Jr() + Exponent.ToString(CultureInfo.InvariantCulture);
            case NumberKind.PositiveInfinity:
                return StringTable.ne();
            case NumberKind.NegativeInfinity:
                return StringTable.nf();
            default:
                return StringTable.nG();
        }
    }

    /// <summary>
    /// Finite is 0 so a default struct is a finite value.
    /// </summary>
    private enum NumberKind : byte
    {
        Finite = 0,
        PositiveInfinity = 1,
        NegativeInfinity = 2,
        NaN = 3,
    }
}
