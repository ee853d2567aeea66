/*
 * Converts between decimal text and doubles the way CPython does, working on exact BigInteger
 * fractions wherever a plain double operation could round twice. Parsing runs TryParseDecimal into
 * a digit integer and a power of ten, then FromDecimal, which uses one double multiply or divide
 * when both operands are exact and otherwise divideToDouble, the single rounding point for exact
 * ratios. Formatting goes the other way: decomposeDouble and decomposeDoubleScaledByPower turn a
 * finite double into an exact integer over a power of two or ten, roundingDivide rounds that half
 * to even for Fixed and Round, and decomposeRepr searches for the shortest round-tripping digits
 * for Repr. The decompose helpers take finite values only, so Fixed, Round and Repr deal with NaN
 * and infinities first.
 */
namespace Caltania.Rules.Engine.Py;

public static class PyNumber
{
    // double constructed from a decimal literal, or from a decimal integer, the way CPython does
    // it: exact arithmetic then a single rounding step. Parse("0.1") == 0.1, "1e309"
    // overflows to infinity, and digit strings far beyond any double are fine.
    public static double Parse(string literal)
    {
        // Anything TryParseDecimal rejects becomes a FormatException; the sign is applied after
        // the magnitude is built, so "-0" gives -0.0.
        if (!TryParseDecimal(literal, out var negative, out var digits, out var exponent))
            throw new System.FormatException(Resources.StringTable.aGf());
        var magnitude = FromDecimal(digits, exponent);
        return negative ? -magnitude : magnitude;
    }

    // an optionally signed decimal integer or decimal float literal. Hex, octal and binary forms
    // and digit separator underscores are rejected.
    public static bool TryParseDecimal(string literal, out bool negative, out System.Numerics.BigInteger digits,
        out int exponent)
    {
        negative = false;
        digits = 0;
        exponent = 0;
        var i = 0;
        var n = literal.Length;
        // At most one leading sign; whitespace is not skipped, so " 1" fails at the final length
        // check.
        if (i < n && (literal[i] == '-' || literal[i] == '+'))
        {
            negative = literal[i] == '-';
            i++;
        }

        // Integer and fraction digits go into one run, and each fraction digit lowers the exponent
        // by one: "12.5e3" gives digits 125 and exponent -1 + 3 = 2.
        var builder = new System.Text.StringBuilder();
        var sawDigit = false;
        while (i < n && literal[i] >= '0' && literal[i] <= '9')
        {
            builder.Append(literal[i++]);
            sawDigit = true;
        }

        // "1." and ".5" are accepted; a lone "." or an empty string leaves sawDigit false and
        // fails below.
        if (i < n && literal[i] == '.')
        {
            i++;
            while (i < n && literal[i] >= '0' && literal[i] <= '9')
            {
                builder.Append(literal[i++]);
                exponent -= 1;
                sawDigit = true;
            }
        }

        if (!sawDigit)
            return false;
        if (i < n && (literal[i] == 'e' || literal[i] == 'E'))
        {
            i++;
            var expNeg = false;
            if (i < n && (literal[i] == '-' || literal[i] == '+'))
            {
                expNeg = literal[i] == '-';
                i++;
            }

            var expDigits = 0;
            long expValue = 0;
            while (i < n && literal[i] >= '0' && literal[i] <= '9')
            {
                // Once expValue reaches 100000 further digits are only counted, so the value stays
                // at most 999999 and fits the int cast on the exponent.
                if (expValue < 100000)
                    expValue = expValue * 10 + (literal[i] - '0');
                i++;
                expDigits++;
            }

            // An exponent marker needs at least one digit, so "1e" and "1e+" fail.
            if (expDigits == 0)
                return false;
            exponent += (int)(expNeg ? -expValue : expValue);
        }

        // Any leftover character fails the parse, which is how "0x1F", "1_000" and "1.5f" are
        // refused.
        if (i != n)
            return false;
        // The builder holds only ASCII digits, so NumberStyles.None suffices; leading zeros are
        // harmless.
        digits = System.Numerics.BigInteger.Parse(builder.ToString(), System.Globalization.NumberStyles.None,
            System.Globalization.CultureInfo.InvariantCulture);
        return true;
    }

    public static double FromDecimal(System.Numerics.BigInteger digits, int exponent)
    {
        // Zero returns +0.0 whatever the exponent; Parse restores the sign.
        if (digits.IsZero)
            return 0.0;
        // digits is at least 1, so the value is at least 10^401, beyond the largest double (about
        // 1.8e308).
        if (exponent > 400)
            return double.PositiveInfinity;
        // The value is below 10^(digit count + exponent), here under 10^-800, far below half the
        // smallest subnormal (about 4.9e-324), so it rounds to zero.
        if (exponent + digits.ToString(System.Globalization.CultureInfo.InvariantCulture).Length < -800)
            return 0.0;
        //max 15 digits | p10 >= -22
        //double has the true value and IEEE multiply/divide rounds the true product. Anything
        //whose rounding cannot be trusted this way takes the exact route.
        const int maxExactSignificandDigits = 15;
        const int powerOfTenTableCeiling = 22;
        // Fast path: a significand of at most 15 digits converts to double exactly, and 10^0
        // through 10^22 are exact, so one IEEE multiply or divide rounds once. "0.1" is digits 1,
        // exponent -1, computed as 1.0 / 10.0.
        if (digits < significandDoubledMax && digits.ToString(System.Globalization.CultureInfo.InvariantCulture).Length <= maxExactSignificandDigits
            && exponent >= -powerOfTenTableCeiling && exponent <= powerOfTenTableCeiling)
        {
            // The digit check bounds digits below 10^15 < 2^53, so the long and double conversions
            // are exact.
            var n = (double)(long)digits;
            return exponent < 0 ? n / PowersOfTen[-exponent] : n * PowersOfTen[exponent];
        }

        // Exact route: the value becomes an integer ratio, either digits over 10^-exponent or
        // digits * 10^exponent over one.
        return exponent < 0
            ? divideToDouble(digits, System.Numerics.BigInteger.Pow(Ten, -exponent))
            : divideToDouble(digits * System.Numerics.BigInteger.Pow(Ten, exponent), System.Numerics.BigInteger.One);
    }

    // nearest double to numerator/denominator, rounded half to even, subnormals included and
    // overflowing to infinity.
    private static double divideToDouble(System.Numerics.BigInteger numerator, System.Numerics.BigInteger denominator)
    {
        // The bit-length difference approximates log2 of the ratio within one, so the quotient at
        // this power of two starts near the 53-bit window and the loop moves it one step at a
        // time.
        var resultExponent = bitLength(numerator) - bitLength(denominator) - (significandBits + 1);
        while (true)
        {
            // The loop keeps the quotient in [2^52, 2^53); it stops early at the smallest
            // exponent, where subnormals have fewer bits.
            adjust(numerator, denominator, resultExponent, out var n, out var d);
            var quotient = System.Numerics.BigInteger.DivRem(n, d, out var _);
            if (quotient >= significandIntegerMax * 2)
                ++resultExponent;
            else if (quotient < significandIntegerMax && resultExponent > minNormalBinaryExponent)
                --resultExponent;
            else
                break;
        }

        // Tiny ratios are pinned to the subnormal exponent, so the significand below may be under
        // 2^52.
        if (resultExponent < minNormalBinaryExponent)
            resultExponent = minNormalBinaryExponent;
        adjust(numerator, denominator, resultExponent, out var num, out var den);
        // Round half to even on the remainder. For 1/10: resultExponent -56, quotient
        // 7205759403792793 with remainder 6; 12 > 10 rounds up to 7205759403792794.
        var significand = System.Numerics.BigInteger.DivRem(num, den, out var remainder);
        var twice = remainder * 2;
        var compare = twice.CompareTo(den);
        if (compare > 0 || (compare == 0 && !significand.IsEven))
            significand += System.Numerics.BigInteger.One;
        // Rounding up from 2^53 - 1 carries to 2^53; halving is exact because 2^53 is even, and
        // the exponent rises by one.
        if (significand == significandIntegerMax * 2)
        {
            significand >>= 1;
            ++resultExponent;
        }

        // Significands of 2^52 or more are normal; a biased exponent of 2047 or above means
        // overflow.
        if (significand >= significandIntegerMax && resultExponent + 1075 >= 2047)
            return double.PositiveInfinity;
        // A subnormal keeps a zero exponent field and stores the significand as is; a normal one
        // stores the biased exponent and drops the implicit 2^52 bit. A subnormal that rounds up
        // to 2^52 falls in the second branch with biased exponent 1, the smallest normal.
        long bits = significand < significandIntegerMax
            ? (long)significand
            : ((long)(resultExponent + 1075) << significandBits) | (long)(significand - significandIntegerMax);
        if (bits >> significandBits >= 2047)
            return double.PositiveInfinity;
        return System.BitConverter.Int64BitsToDouble(bits);
    }

    /// <summary>
    /// Afterwards num / den equals numerator / (denominator * 2^exponent); only one side is
    /// shifted, so both stay integers.
    /// </summary>
    private static void adjust(System.Numerics.BigInteger numerator, System.Numerics.BigInteger denominator,
        int exponent, out System.Numerics.BigInteger num, out System.Numerics.BigInteger den)
    {
        if (exponent >= 0)
        {
            num = numerator;
            den = denominator << exponent;
        }
        else
        {
            num = numerator << -exponent;
            den = denominator;
        }
    }

    /// <summary>
    /// For non-negative values only: ToByteArray is little-endian with a possible zero sign byte,
    /// which the loop skips. 255 gives bytes FF 00 and 8 bits; zero gives 0.
    /// </summary>
    private static int bitLength(System.Numerics.BigInteger value)
    {
        var bytes = value.ToByteArray();
        var i = bytes.Length - 1;
        while (i > 0 && bytes[i] == 0)
            --i;
        var bits = i * 8;
        for (var top = bytes[i]; top != 0; top >>= 1)
            ++bits;
        return bits;
    }

    // numerator * 2^exponent == |value|, exactly
    private static void decomposeDouble(double value, out System.Numerics.BigInteger numerator, out int exponent)
    {
        var bits = System.BitConverter.DoubleToInt64Bits(value);
        // The sign bit is masked off, so the result describes |value|; the shift by 52 leaves the
        // 11-bit biased exponent.
        var biased = (int)((bits & 0x7FFFFFFFFFFFFFFF) >> significandBits);
        var fraction = bits & 0x000FFFFFFFFFFFFF;
        // Subnormals and zero have no hidden bit and share the smallest exponent; 0.0 yields
        // numerator 0.
        if (biased == 0)
        {
            numerator = fraction;
            exponent = minNormalBinaryExponent;
        }
        else
        {
            numerator = fraction | significandHiddenBit;
            // Subtracting 1075 (bias 1023 plus 52 fraction bits) treats the significand as an
            // integer: 1.0 becomes 2^52 * 2^-52.
            exponent = biased - exponentOffset;
        }
    }

    // |value| == numerator / 10^exponent, exactly
    private static void decomposeDoubleScaledByPower(double value, out System.Numerics.BigInteger numerator,
        out int exponent)
    {
        decomposeDouble(value, out var m, out var k);
        // 2^k with k < 0 equals 5^-k / 10^-k, so multiplying by 5^-k gives a power-of-ten
        // denominator with no rounding.
        if (k >= 0)
        {
            numerator = m << k;
            exponent = 0;
        }
        else
        {
            numerator = m * System.Numerics.BigInteger.Pow(Five, -k);
            exponent = -k;
        }
    }

    // magnitude / 10^power scaled by 10^decimals and rounded half to even to an integer
    private static System.Numerics.BigInteger roundingDivide(
        System.Numerics.BigInteger magnitude, int power, int decimals)
    {
        // Scaling up needs no rounding; for negative decimals power is below decimals never, so
        // those always take the dividing path.
        if (power <= decimals)
            return magnitude * System.Numerics.BigInteger.Pow(Ten, decimals - power);
        var divisor = System.Numerics.BigInteger.Pow(Ten, power - decimals);
        var quotient = System.Numerics.BigInteger.DivRem(magnitude, divisor, out var remainder);
        // Half to even: for 2.5 at zero decimals the remainder is exactly half the divisor and
        // quotient 2 is even, so "%.0f" gives "2".
        var halfCompare = (remainder * 2).CompareTo(divisor);
        if (halfCompare > 0 || (halfCompare == 0 && !quotient.IsEven))
            quotient += System.Numerics.BigInteger.One;
        return quotient;
    }

    private static bool isNegativeSign(double value) => System.BitConverter.DoubleToInt64Bits(value) < 0;

    // "%.{decimals}f" as CPython formats it
    public static string Fixed(double x, int decimals)
    {
        if (double.IsNaN(x))
            return Resources.StringTable.acv();
        if (double.IsInfinity(x))
            return x > 0 ? Resources.StringTable.acw() : Resources.StringTable.acW();
        decomposeDoubleScaledByPower(x, out var magnitude, out var power);
        var strung = roundingDivide(magnitude, power, decimals).ToString(System.Globalization.CultureInfo.InvariantCulture);
        // Zero padding guarantees a digit before the point: quotient "5" at 3 decimals becomes
        // "0005" and then "0.005".
        if (strung.Length <= decimals)
            strung = new string('0', decimals - strung.Length + 1) + strung;
        var body = decimals == 0
            ? strung
            : strung.Substring(0, strung.Length - decimals) + Resources.StringTable.HB() + strung.Substring(strung.Length - decimals);
        // The sign comes from the sign bit, so -0.0 and small negatives that round to zero keep
        // the Iw() prefix.
        return isNegativeSign(x) ? Resources.StringTable.Iw() + body : body;
    }

    public static double Round(double x, int decimals)
    {
        if (double.IsNaN(x) || double.IsInfinity(x))
            return x;
        decomposeDoubleScaledByPower(x, out var magnitude, out var power);
        // Rounding uses the exact binary value: 2.675 is stored slightly below 2.675, so
        // Round(2.675, 2) gives 2.67.
        var budQuotient = roundingDivide(magnitude, power, decimals);
        // For negative decimals the quotient is scaled back up: Round(1234, -2) gives quotient 12,
        // then 12 * 100 converts to 1200.
        var rounded = budQuotient.IsZero
            ? 0.0
            : decimals >= 0
                ? divideToDouble(budQuotient, System.Numerics.BigInteger.Pow(Ten, decimals))
                : divideToDouble(budQuotient * System.Numerics.BigInteger.Pow(Ten, -decimals), System.Numerics.BigInteger.One);
        // Negating the rounded magnitude keeps a negative sign even when it rounds to zero, so
        // -0.4 rounds to -0.0.
        return isNegativeSign(x) ? -rounded : rounded;
    }

    // round-trip and shortest digit string
    public static string Repr(double x)
    {
        if (double.IsNaN(x))
            return Resources.StringTable.acv();
        if (double.IsInfinity(x))
            return x > 0 ? Resources.StringTable.acw() : Resources.StringTable.acW();
        var sign = isNegativeSign(x) ? Resources.StringTable.Iw() : Resources.StringTable.iX();
        if (x == 0.0)
            return sign + Resources.StringTable.acX();
        // digits carries no trailing zeros and the value is 0.digits * 10^decimalExponent.
        decomposeRepr(System.Math.Abs(x), out var digits, out var decimalExponent);
        var scientificExponent = decimalExponent - 1;
        // Scientific form is used when decimalExponent is at most -4 or above 16: 0.0001 (exponent
        // -3) stays plain, 0.00001 and 1e16 (exponent 17) switch.
        var body = decimalExponent <= lowestScientificExponent || decimalExponent > highestPlainExponent
            ? (digits.Length == 1 ? digits : digits.Substring(0, 1) + Resources.StringTable.HB() + digits.Substring(1))
                + Resources.StringTable.JS() + (scientificExponent < 0 ? Resources.StringTable.Iw() : Resources.StringTable.nh()) + System.Math.Abs(scientificExponent).ToString(Resources.StringTable.IX(), System.Globalization.CultureInfo.InvariantCulture)
            : decimalExponent <= 0
                ? Resources.StringTable.nH() + new string('0', -decimalExponent) + digits
                : decimalExponent >= digits.Length
                    ? digits + new string('0', decimalExponent - digits.Length) + Resources.StringTable.Jq()
                    : digits.Substring(0, decimalExponent) + Resources.StringTable.HB() + digits.Substring(decimalExponent);
        return sign + body;
    }

    // the digits and decimal point position of the shortest decimal string that reads back as
    // positive
    private static void decomposeRepr(double positive, out string digits, out int decimalExponent)
    {
        decomposeDouble(positive, out var significand, out var baseExponent);
        // When the significand is exactly 2^52 above the smallest exponent, the double below is
        // half as far away, so the lower boundary uses quarter steps.
        var boundariesShared = significand == significandIntegerMax && baseExponent > minNormalBinaryExponent;
        // The upper boundary is (2m + 1) * 2^(k-1); the lower is (2m - 1) * 2^(k-1), or (4m - 1) *
        // 2^(k-2) in the shared case.
        var numerator = significand * 2 + 1;
        var denominatorLow = boundariesShared ? significand * 4 - 1 : significand * 2 - 1;
        var denominatorHigh = boundariesShared ? baseExponent - 2 : baseExponent - 1;
        // An even significand wins ties when read back, so decimal strings exactly on a boundary
        // count as inside.
        var tiebreakWins = significand.IsEven;

        // try 1 to 17 significant digits of the exact decimal expansion, each rounded half to
        // even, together with its two neighbours.
        decomposeDoubleScaledByPower(positive, out var value, out var valueExponent);
        var valueDigits = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        // guess places the decimal point: the exact value equals 0.valueDigits * 10^guess.
        var guess = valueDigits.Length - valueExponent;
        for (int attempt = 1; attempt <= maxReprDigitProbes; attempt++)
        {
            // place is the number of exact digits dropped to keep attempt digits; zero or less
            // means padding with zeros instead.
            var place = valueDigits.Length - attempt;
            System.Numerics.BigInteger base10;
            if (place <= 0)
                base10 = value * System.Numerics.BigInteger.Pow(Ten, -place);
            else
            {
                var divisor = System.Numerics.BigInteger.Pow(Ten, place);
                var quotient = System.Numerics.BigInteger.DivRem(value, divisor, out var remainder);
                var halfCompare = (remainder * 2).CompareTo(divisor);
                if (halfCompare > 0 || (halfCompare == 0 && !quotient.IsEven))
                    quotient += System.Numerics.BigInteger.One;
                base10 = quotient;
            }

            var candidateDecimalExponent = guess - attempt;
            System.Numerics.BigInteger? foundDigits = default;
            // Rounding to attempt digits can land just outside the interval while a neighbour one
            // unit away lies inside, so all three are tested.
            foreach (var candidate in new[] { base10, base10 - System.Numerics.BigInteger.One, base10 + System.Numerics.BigInteger.One })
            {
                if (candidate.Sign <= 0)
                    continue;
                if (!representationRoundsBack(candidate, candidateDecimalExponent, denominatorLow, denominatorHigh,
                    numerator, baseExponent - 1, tiebreakWins))
                    continue;
                // Among candidates that round back, the one closest to the exact value is kept;
                // ties keep the earlier one.
                if (foundDigits == null
                    || representationIsCloser(candidate, foundDigits.Value, candidateDecimalExponent, value, valueExponent))
                    foundDigits = candidate;
            }

            if (foundDigits != null)
            {
                var digitsBig = foundDigits.GetValueOrDefault();
                var rendered = digitsBig.ToString(System.Globalization.CultureInfo.InvariantCulture);
                // The exponent is taken from the rendered length because rounding may add a digit:
                // nine 9s rounded to one digit give 10, length 2. For 0.1 the first probe,
                // candidate 1 at 10^-1, already rounds back, giving digits "1" and decimalExponent
                // 0.
                var normalized = candidateDecimalExponent + rendered.Length;
                rendered = rendered.TrimEnd('0');
                digits = rendered.Length == 0 ? Resources.StringTable.ng() : rendered;
                decimalExponent = normalized;
                return;
            }
        }

        // Seventeen significant digits are known to identify any double uniquely, which is why the
        // probes stop there.
        throw new System.InvalidOperationException(Resources.StringTable.aGG());
    }

    // digits * 10^representationDecimalExponent lies within the rounding interval of the double
    private static bool representationRoundsBack(System.Numerics.BigInteger digits, int representationDecimalExponent,
        System.Numerics.BigInteger denominatorLow, int denominatorHigh, System.Numerics.BigInteger numerator,
        int exponent, bool tiebreakWins)
    {
        // The lower boundary is passed as coefficient and exponent pair, the upper as numerator
        // with exponent baseExponent - 1.
        var low = fractionCompare(digits, representationDecimalExponent, denominatorLow, denominatorHigh);
        var high = fractionCompare(digits, representationDecimalExponent, numerator, exponent);
        return tiebreakWins ? low >= 0 && high <= 0 : low > 0 && high < 0;
    }

    // digits * 10^decimalExponent is strictly closer to value / 10^valueExponent than
    // better * 10^decimalExponent is
    private static bool representationIsCloser(System.Numerics.BigInteger digits, System.Numerics.BigInteger better,
        int decimalExponent, System.Numerics.BigInteger value, int valueExponent)
    {
        // Both values are brought to the smaller power of ten so the distances compare as
        // integers.
        var scale = System.Math.Min(decimalExponent, -valueExponent);
        var valueNumerator = value * System.Numerics.BigInteger.Pow(Ten, -valueExponent - scale);
        var digitsOnBoard = digits * System.Numerics.BigInteger.Pow(Ten, decimalExponent - scale);
        var betterNumerator = better * System.Numerics.BigInteger.Pow(Ten, decimalExponent - scale);
        return System.Numerics.BigInteger.Abs(digitsOnBoard - valueNumerator)
                < System.Numerics.BigInteger.Abs(betterNumerator - valueNumerator);
    }

    // sign of (digits * 10^power) - (denominator * 2^exponent)
    private static int fractionCompare(System.Numerics.BigInteger digits, int power, System.Numerics.BigInteger denominator, int exponent)
    {
        var left = digits;
        var right = denominator;
        // Powers of ten and two go onto whichever side keeps every factor integral, so no division
        // or rounding happens.
        if (power >= 0)
            left *= System.Numerics.BigInteger.Pow(Ten, power);
        else
            right *= System.Numerics.BigInteger.Pow(Ten, -power);
        if (exponent >= 0)
            right <<= exponent;
        else
            left <<= -exponent;
        return left.CompareTo(right);
    }

    public static string IntText(System.Numerics.BigInteger value) => value.ToString(System.Globalization.CultureInfo.InvariantCulture);

    // 10^k is exact as a double for k <= 22
    private static double[] powerOfTenDoubleTable()
    {
        // Entries 10^0 through 10^22; each product is exactly representable, so repeated
        // multiplication introduces no error.
        var t = new double[23];
        t[0] = 1.0;
        for (var k = 1; k < t.Length; k++)
            t[k] = t[k - 1] * 10.0;
        return t;
    }

    private const int significandBits = 52;
    /// <summary>
    /// Bias 1023 plus the 52 fraction bits, so a double equals significand * 2^(biased - 1075).
    /// </summary>
    private const int exponentOffset = 1075;
    /// <summary>
    /// The binary exponent of subnormals and of the smallest normal exponent field, 1 - 1075.
    /// </summary>
    private const int minNormalBinaryExponent = -1074;
    private const long significandHiddenBit = 1L << significandBits;
    private const int maxReprDigitProbes = 17;
    /// <summary>
    /// Together with lowestScientificExponent, these bound Repr's plain notation in terms of
    /// decimalExponent.
    /// </summary>
    private const int highestPlainExponent = 16;
    private const int lowestScientificExponent = -4;
    private static readonly System.Numerics.BigInteger Ten = new(10);
    private static readonly System.Numerics.BigInteger Five = new(5);
    private static readonly System.Numerics.BigInteger significandIntegerMax =
        System.Numerics.BigInteger.One << significandBits;
    private static readonly System.Numerics.BigInteger significandDoubledMax =
        System.Numerics.BigInteger.One << (significandBits + 1);
    private static readonly double[] PowersOfTen = powerOfTenDoubleTable();
}
