/*
 * Implements an arbitrary-precision decimal with infinity and NaN states, a tagged value that
 * holds text, a double, a long or a bool, and the logic that tests such a value against a simple
 * value or a restriction of facets. IdsMatcher is the entry point. Simple values go to
 * MatchesText, and restrictions go to MatchesRestriction, which checks enumeration, patterns,
 * numeric bounds and then length facets, rejecting on the first failure. Numeric checks convert
 * text, doubles and longs into BigDecimal, whose factories and addition normalize results so that
 * comparisons can align scales exactly. NumberParser supplies the whitespace-trimmed integer and
 * boolean parsing and the code-point counting these checks use.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Numerics;
using Caltania.Bim.Ids;
using Resources;

namespace Annotations
{
	/// <summary>
	/// Represents unscaled × 10^scale when finite; non-finite kinds carry a zero unscaled value and
	/// zero scale.
	/// </summary>
	internal readonly struct BigDecimal
	{
		private enum DecimalKind : byte
		{
			/// <summary>
			/// Finite is zero, so default(BigDecimal) is a finite zero, which is what TryParse
			/// leaves in its output when it fails.
			/// </summary>
			Finite = 0,
			PositiveInfinity = 1,
			NegativeInfinity = 2,
			NotANumber = 3
		}

		/// <summary>
		/// Create applies this 60-digit cap as a literal.
		/// </summary>
		private const int MaxDigits = 60;

		/// <summary>
		/// Create applies this magnitude limit as a literal. Beyond it a value becomes an infinity,
		/// or zero if it is too small.
		/// </summary>
		private const int MaxExponent = 400;

		private static readonly BigInteger Ten = new BigInteger(10);

		private readonly BigInteger unscaled;

		/// <summary>
		/// This is an exponent, not a count of fraction digits: unscaled 15 with scale -1 is 1.5,
		/// and unscaled 12 with scale 2 is 1200.
		/// </summary>
		private readonly int scale;

		private readonly DecimalKind kind;

		private BigDecimal(BigInteger unscaledValue, int scaleValue, DecimalKind kindValue)
		{
			unscaled = unscaledValue;
			scale = scaleValue;
			kind = kindValue;
		}

		public static BigDecimal Zero()
		{
			return new BigDecimal(BigInteger.Zero, 0, DecimalKind.Finite);
		}

		public bool IsNaN()
		{
			return kind == DecimalKind.NotANumber;
		}

		public bool IsFinite()
		{
			return kind == DecimalKind.Finite;
		}

		/// <summary>
		/// Accepts an optional sign, digits with an optional fraction, and an optional e/E
		/// exponent. The text must be consumed to its end. Four table strings map to the non-finite
		/// kinds.
		/// </summary>
		public static bool TryParse(string input, out BigDecimal result)
		{
			result = default(BigDecimal);
			string value = input.Trim(' ', '\t', '\r', '\n');
			if (value == StringTable.LookupString87() || value == StringTable.LookupString88())
			{
				result = new BigDecimal(BigInteger.Zero, 0, DecimalKind.PositiveInfinity);
				return true;
			}
			if (value == StringTable.LookupString89())
			{
				result = new BigDecimal(BigInteger.Zero, 0, DecimalKind.NegativeInfinity);
				return true;
			}
			if (value == StringTable.LookupString90())
			{
				result = new BigDecimal(BigInteger.Zero, 0, DecimalKind.NotANumber);
				return true;
			}
			int i = 0;
			bool negative = false;
			if (i < value.Length && (value[i] == '+' || value[i] == '-'))
			{
				negative = value[i] == '-';
				i++;
			}
			System.Text.StringBuilder digits = new System.Text.StringBuilder();
			int fractionDigits = 0;
			bool hasDigits = false;
			// Integer and fraction digits go into one string; fractionDigits later lowers the
			// exponent, so "1.20" becomes digits "120" with exponent -2.
			while (i < value.Length && value[i] >= '0' && value[i] <= '9')
			{
				digits.Append(value[i++]);
				hasDigits = true;
			}
			if (i < value.Length && value[i] == '.')
			{
				i++;
				while (i < value.Length && value[i] >= '0' && value[i] <= '9')
				{
					digits.Append(value[i++]);
					fractionDigits++;
					hasDigits = true;
				}
			}
			// A lone sign, or a bare "." with no digit on either side, is rejected.
			if (!hasDigits)
			{
				return false;
			}
			long exponent = 0L;
			if (i < value.Length && (value[i] == 'e' || value[i] == 'E'))
			{
				i++;
				bool negativeExponent = false;
				if (i < value.Length && (value[i] == '+' || value[i] == '-'))
				{
					negativeExponent = value[i] == '-';
					i++;
				}
				int exponentStart = i;
				while (i < value.Length && value[i] >= '0' && value[i] <= '9')
				{
					// Further exponent digits are still consumed but stop growing the value, which
					// keeps the long from overflowing. Create turns any such huge magnitude into
					// an infinity or zero.
					if (exponent < 1000000000L)
					{
						exponent = exponent * 10 + (value[i] - 48);
					}
					i++;
				}
				// An "e" with no digits after it, optionally after a sign, fails the parse.
				if (i == exponentStart)
				{
					return false;
				}
				if (negativeExponent)
				{
					exponent = -exponent;
				}
			}
			if (i != value.Length)
			{
				return false;
			}
			// Example: "1.20e1" gives digits "120", fractionDigits 2 and exponent 1, so Create
			// receives exponent -1 and normalizes to 12 with scale 0.
			result = Create(negative, digits.ToString(), exponent - fractionDigits);
			return true;
		}

		public static BigDecimal FromInt64(long value)
		{
			return new BigDecimal(new BigInteger(value), 0, DecimalKind.Finite).Normalize();
		}

		/// <summary>
		/// Converts the double's exact binary value into a decimal rounded to 15 significant
		/// digits.
		/// </summary>
		public static BigDecimal FromDouble(double value)
		{
			if (double.IsNaN(value))
			{
				return new BigDecimal(BigInteger.Zero, 0, DecimalKind.NotANumber);
			}
			if (double.IsPositiveInfinity(value))
			{
				return new BigDecimal(BigInteger.Zero, 0, DecimalKind.PositiveInfinity);
			}
			if (double.IsNegativeInfinity(value))
			{
				return new BigDecimal(BigInteger.Zero, 0, DecimalKind.NegativeInfinity);
			}
			if (value == 0.0)
			{
				return Zero();
			}
			// Decodes the IEEE 754 fields. Subnormals (biased exponent 0) have no hidden bit and a
			// fixed exponent of -1074; normals add the hidden 2^52 bit and use biased-1075.
			long bits = BitConverter.DoubleToInt64Bits(value);
			bool negative = bits < 0;
			int biasedExponent = (int)((bits >> 52) & 0x7FF);
			long fraction = bits & 0xFFFFFFFFFFFFFL;
			long mantissa;
			int binaryExponent;
			if (biasedExponent == 0)
			{
				mantissa = fraction;
				binaryExponent = -1074;
			}
			else
			{
				mantissa = fraction | 0x10000000000000L;
				binaryExponent = biasedExponent - 1075;
			}
			BigInteger numerator = new BigInteger(mantissa);
			BigInteger denominator = BigInteger.One;
			if (binaryExponent >= 0)
			{
				numerator <<= binaryExponent;
			}
			else
			{
				denominator <<= -binaryExponent;
			}
			// Estimates the power of ten with log10(2) so that the quotient lands in [10^14,
			// 10^15). Example for 0.1: binaryExponent -56 gives floor(-1.2) - 14 = -16. The
			// quotient 10^15 is too large, so the loop retries with -15 and gets 10^14, which
			// normalizes to 1 with scale -1.
			int decimalExponent = (int)Math.Floor((double)((binaryExponent + 52) * 3.010299956639812E-1)) - 14;
			BigInteger lowerLimit = BigInteger.Pow(Ten, 14);
			BigInteger upperLimit = BigInteger.Pow(Ten, 15);
			// Adjusts the exponent up to eight times. If it never settles, the last exponent is
			// used as is.
			for (int i = 0; i < 8; i++)
			{
				BigInteger digits = DivideRounded(numerator, denominator, decimalExponent);
				if (digits >= upperLimit)
				{
					decimalExponent++;
				}
				else if (digits < lowerLimit)
				{
					decimalExponent--;
				}
				else
				{
					return new BigDecimal(negative ? (-digits) : digits, decimalExponent, DecimalKind.Finite).Normalize();
				}
			}
			BigInteger finalDigits = DivideRounded(numerator, denominator, decimalExponent);
			return new BigDecimal(negative ? (-finalDigits) : finalDigits, decimalExponent, DecimalKind.Finite).Normalize();
		}

		/// <summary>
		/// Returns numerator / (denominator × 10^decimalExponent) rounded to the nearest integer,
		/// with ties going to even.
		/// </summary>
		private static BigInteger DivideRounded(BigInteger numerator, BigInteger denominator, int decimalExponent)
		{
			if (decimalExponent >= 0)
			{
				denominator *= BigInteger.Pow(Ten, decimalExponent);
			}
			else
			{
				numerator *= BigInteger.Pow(Ten, -decimalExponent);
			}
			BigInteger quotient = BigInteger.DivRem(numerator, denominator, out BigInteger remainder);
			BigInteger doubledRemainder = remainder * 2;
			int comparison = doubledRemainder.CompareTo(denominator);
			// Ties go to the even quotient: 25/10 stays 2, but 35/10 becomes 4.
			if (comparison > 0 || (comparison == 0 && !quotient.IsEven))
			{
				quotient += BigInteger.One;
			}
			return quotient;
		}

		/// <summary>
		/// Builds a finite value from a digit string and an exponent, applying the digit cap and
		/// the magnitude limits before parsing.
		/// </summary>
		private static BigDecimal Create(bool negative, string digits, long exponent)
		{
			int i;
			// Strips leading zeros but keeps the last character, so "000" becomes "0" and returns
			// zero.
			for (i = 0; i < digits.Length - 1 && digits[i] == '0'; i++)
			{
			}
			digits = digits.Substring(i);
			if (digits.Length == 1 && digits[0] == '0')
			{
				return Zero();
			}
			// Extra digits beyond 60 are cut off, not rounded, and their count moves into the
			// exponent so the magnitude stays the same.
			if (digits.Length > 60)
			{
				exponent += digits.Length - 60;
				digits = digits.Substring(0, 60);
			}
			// Magnitude is the position of the decimal point relative to the first digit. Example:
			// digits "120" with exponent -2 give 1, meaning 1.20.
			long magnitude = exponent + digits.Length;
			if (magnitude > 400)
			{
				return new BigDecimal(BigInteger.Zero, 0, negative ? DecimalKind.NegativeInfinity : DecimalKind.PositiveInfinity);
			}
			if (magnitude < -400)
			{
				return Zero();
			}
			BigInteger parsed = BigInteger.Parse(digits, NumberStyles.None, CultureInfo.InvariantCulture);
			return new BigDecimal(negative ? (-parsed) : parsed, (int)exponent, DecimalKind.Finite).Normalize();
		}

		/// <summary>
		/// Moves trailing zeros into the exponent, so 1200 with scale -3 becomes 12 with scale -1.
		/// Zero always becomes scale 0, which gives each finite value one representation.
		/// </summary>
		private BigDecimal Normalize()
		{
			if (kind != DecimalKind.Finite)
			{
				return this;
			}
			if (unscaled.IsZero)
			{
				return Zero();
			}
			BigInteger digits = unscaled;
			int exponent = scale;
			while (true)
			{
				BigInteger quotient = BigInteger.DivRem(digits, Ten, out BigInteger remainder);
				if (!remainder.IsZero)
				{
					break;
				}
				digits = quotient;
				exponent++;
			}
			return new BigDecimal(digits, exponent, DecimalKind.Finite);
		}

		/// <summary>
		/// Returns null if either side is NaN. Callers treat null as a failed test by combining
		/// GetValueOrDefault with HasValue.
		/// </summary>
		public static int? Compare(BigDecimal left, BigDecimal right)
		{
			if (left.kind == DecimalKind.NotANumber || right.kind == DecimalKind.NotANumber)
			{
				return null;
			}
			// Ranks infinities as ±1 and finite values as 0. Two equal infinities compare as 0,
			// and an infinity beats any finite value.
			int leftRank = ((left.kind == DecimalKind.PositiveInfinity) ? 1 : ((left.kind != DecimalKind.NegativeInfinity) ? 0 : (-1)));
			int rightRank = ((right.kind == DecimalKind.PositiveInfinity) ? 1 : ((right.kind != DecimalKind.NegativeInfinity) ? 0 : (-1)));
			if (leftRank != 0 || rightRank != 0)
			{
				return leftRank.CompareTo(rightRank);
			}
			// Rescales both sides to the smaller exponent before comparing integers: 15 with scale
			// -1 against 2 with scale 0 becomes 15 against 20.
			int commonScale = Math.Min(left.scale, right.scale);
			BigInteger leftValue = left.unscaled * BigInteger.Pow(Ten, left.scale - commonScale);
			BigInteger rightValue = right.unscaled * BigInteger.Pow(Ten, right.scale - commonScale);
			return leftValue.CompareTo(rightValue);
		}

		/// <summary>
		/// A non-finite left operand is returned before the right is looked at, so the result of
		/// mixing two non-finite kinds depends on operand order.
		/// </summary>
		public static BigDecimal operator +(BigDecimal left, BigDecimal right)
		{
			if (left.kind != DecimalKind.Finite)
			{
				return left;
			}
			if (right.kind != DecimalKind.Finite)
			{
				return right;
			}
			// Aligns both values to the smaller scale so that the integer sum is exact.
			int commonScale = Math.Min(left.scale, right.scale);
			return new BigDecimal(left.unscaled * BigInteger.Pow(Ten, left.scale - commonScale) + right.unscaled * BigInteger.Pow(Ten, right.scale - commonScale), commonScale, DecimalKind.Finite).Normalize();
		}

		/// <summary>
		/// The finite case flips the sign without renormalizing; a normalized input stays
		/// normalized.
		/// </summary>
		public static BigDecimal operator -(BigDecimal operand)
		{
			return operand.kind switch
			{
				DecimalKind.Finite => new BigDecimal(-operand.unscaled, operand.scale, DecimalKind.Finite),
				DecimalKind.PositiveInfinity => new BigDecimal(BigInteger.Zero, 0, DecimalKind.NegativeInfinity),
				DecimalKind.NegativeInfinity => new BigDecimal(BigInteger.Zero, 0, DecimalKind.PositiveInfinity),
				_ => operand,
			};
		}

		public static BigDecimal operator -(BigDecimal left, BigDecimal right)
		{
			return left + -right;
		}

		/// <summary>
		/// A negative finite value or negative infinity is negated. NaN, positive infinity and
		/// non-negative finite values are returned unchanged.
		/// </summary>
		public BigDecimal Abs()
		{
			if (kind != DecimalKind.Finite || unscaled.Sign >= 0)
			{
				if (kind != DecimalKind.NegativeInfinity)
				{
					return this;
				}
				return -this;
			}
			return -this;
		}

		/// <summary>
		/// Multiplies by 10^delta by shifting the exponent only, without normalizing.
		/// </summary>
		public BigDecimal Scaled(int delta)
		{
			if (kind != DecimalKind.Finite)
			{
				return this;
			}
			return new BigDecimal(unscaled, scale + delta, DecimalKind.Finite);
		}

		/// <summary>
		/// Correct only for normalized values, where a negative scale means the last digit is
		/// fractional.
		/// </summary>
		public bool IsInteger()
		{
			if (kind == DecimalKind.Finite)
			{
				return scale >= 0;
			}
			return false;
		}

		/// <summary>
		/// Renders a finite value in one of four layouts chosen from the scale and from
		/// pointPosition, the decimal point's index within the digits.
		/// </summary>
		public string ToPlainString()
		{
			if (kind != DecimalKind.Finite)
			{
				return ToString();
			}
			if (unscaled.IsZero)
			{
				return StringTable.LookupString91();
			}
			bool negative = unscaled.Sign < 0;
			string digits = BigInteger.Abs(unscaled).ToString(CultureInfo.InvariantCulture);
			int pointPosition = digits.Length + scale;
			// Layouts, in order: integers with pointPosition up to 21 get the digits followed by
			// scale zeros. A point inside the digits is inserted there (12345 with scale -2
			// becomes "123", separator, "45"). Large integers or points at -6 or below use
			// exponent form with pointPosition-1 as the exponent (5 with scale -8 gives exponent 8
			// with the minus-table string). Otherwise a prefix string and -pointPosition zeros
			// come before the digits.
			string text = ((scale >= 0 && pointPosition <= 21) ? (digits + new string('0', scale)) : ((scale < 0 && pointPosition > 0) ? (digits.Substring(0, pointPosition) + StringTable.LookupString92() + digits.Substring(pointPosition)) : ((scale >= 0 || pointPosition <= -6) ? (((digits.Length <= 1) ? digits : (digits.Substring(0, 1) + StringTable.LookupString92() + digits.Substring(1))) + StringTable.LookupString94() + (((pointPosition - 1 >= 0) ? StringTable.LookupString96() : StringTable.LookupString95()) + Math.Abs(pointPosition - 1).ToString(CultureInfo.InvariantCulture))) : (StringTable.LookupString93() + new string('0', -pointPosition) + digits))));
			if (!negative)
			{
				return text;
			}
			return StringTable.LookupString95() + text;
		}

		/// <summary>
		/// Non-finite kinds use the same table strings that TryParse accepts for them. Finite
		/// values print as unscaled, separator, scale.
		/// </summary>
		public override string ToString()
		{
			return kind switch
			{
				DecimalKind.Finite => unscaled.ToString(CultureInfo.InvariantCulture) + StringTable.LookupString94() + scale.ToString(CultureInfo.InvariantCulture), 
				DecimalKind.PositiveInfinity => StringTable.LookupString87(), 
				DecimalKind.NegativeInfinity => StringTable.LookupString89(), 
				_ => StringTable.LookupString90(), 
			};
		}
	}
	/// <summary>
	/// Tagged value: Kind selects which single field is meaningful. The other fields stay empty or
	/// zero.
	/// </summary>
	internal readonly struct TypedValue
	{
		private readonly OptionKind kind;

		private readonly string text;

		private readonly double number;

		private readonly long integer;

		private readonly bool flag;

		private TypedValue(OptionKind kindValue, string textValue, double numberValue, long integerValue, bool flagValue)
		{
			kind = kindValue;
			text = textValue;
			number = numberValue;
			integer = integerValue;
			flag = flagValue;
		}

		public OptionKind Kind()
		{
			return kind;
		}

		public string Text()
		{
			return text;
		}

		public double Number()
		{
			return number;
		}

		public long Integer()
		{
			return integer;
		}

		public bool Flag()
		{
			return flag;
		}

		public static TypedValue FromText(string value)
		{
			return new TypedValue(OptionKind.Primary, value, 0.0, 0L, flagValue: false);
		}

		public static TypedValue FromNumber(double value)
		{
			return new TypedValue(OptionKind.PrimaryAlt, string.Empty, value, 0L, flagValue: false);
		}

		public static TypedValue FromInteger(long value)
		{
			return new TypedValue(OptionKind.Secondary, string.Empty, 0.0, value, flagValue: false);
		}

		public static TypedValue FromFlag(bool value)
		{
			return new TypedValue(OptionKind.SecondaryAlt, string.Empty, 0.0, 0L, value);
		}
	}
	internal static class IdsMatcher
	{
		/// <summary>
		/// Absolute tolerance of 10^-6, built as 1 with scale -6.
		/// </summary>
		private static readonly BigDecimal Tolerance = BigDecimal.FromInt64(1L).Scaled(-6);

		/// <summary>
		/// Values of other IdsValue types never match.
		/// </summary>
		public static bool Matches(IdsValue idsValue, in TypedValue value)
		{
			return idsValue switch
			{
				IdsSimpleValue idsSimpleValue => MatchesText(idsSimpleValue.Text, in value), 
				IdsRestriction restriction => MatchesRestriction(restriction, in value), 
				_ => false, 
			};
		}

		public static bool Matches(IdsValue idsValue, string text)
		{
			TypedValue value = TypedValue.FromText(text);
			return Matches(idsValue, in value);
		}

		/// <summary>
		/// Interprets the expected text according to the actual value's kind. Text uses ordinal
		/// equality; the other kinds parse the text and fail if it does not parse.
		/// </summary>
		private static bool MatchesText(string text, in TypedValue value)
		{
			switch (value.Kind())
			{
			case OptionKind.Primary:
				return string.Equals(text, value.Text(), StringComparison.Ordinal);
			case OptionKind.PrimaryAlt:
				// Doubles match within a tolerance, not exactly.
				return BigDecimal.TryParse(text, out var parsedDecimal) && MatchesDecimal(parsedDecimal, BigDecimal.FromDouble(value.Number()));
			case OptionKind.Secondary:
				// The parsed integer has up to 400 digits, so text outside the long range simply
				// does not equal the value.
				return NumberParser.TryParseInteger(text, out var parsedInteger) && parsedInteger == value.Integer();
			case OptionKind.SecondaryAlt:
				return NumberParser.TryParseBoolean(text, out var parsedFlag) && parsedFlag == value.Flag();
			default:
				return false;
			}
		}

		/// <summary>
		/// Finite pairs match when expected lies in [actual - margin, actual + margin], where
		/// margin = |actual|·10^-6 + 10^-6. Example: for actual 100 the margin is 0.000101, so
		/// 100.0001 matches and 100.0002 does not. Otherwise only an identical infinity matches;
		/// NaN never does.
		/// </summary>
		internal static bool MatchesDecimal(BigDecimal actual, BigDecimal expected)
		{
			if (actual.IsFinite() && expected.IsFinite())
			{
				BigDecimal margin = actual.Abs().Scaled(-6) + Tolerance;
				int? lower = BigDecimal.Compare(actual - margin, expected);
				if ((lower.GetValueOrDefault() <= 0) & lower.HasValue)
				{
					int? upper = BigDecimal.Compare(expected, actual + margin);
					return (upper.GetValueOrDefault() <= 0) & upper.HasValue;
				}
				return false;
			}
			int? comparison = BigDecimal.Compare(actual, expected);
			return (comparison.GetValueOrDefault() == 0) & comparison.HasValue;
		}

		/// <summary>
		/// Every facet group present must pass; groups without values are skipped.
		/// </summary>
		private static bool MatchesRestriction(IdsRestriction restriction, in TypedValue value)
		{
			// The value must match at least one enumerated item under MatchesText's rules.
			if (((IReadOnlyCollection<string>)restriction.Enumeration).Count > 0)
			{
				bool found = false;
				foreach (string item in restriction.Enumeration)
				{
					if (MatchesText(item, in value))
					{
						found = true;
						break;
					}
				}
				if (!found)
				{
					return false;
				}
			}
			// Patterns apply only to text values, and one matching rule is enough.
			if (((IReadOnlyCollection<string>)restriction.Patterns).Count > 0)
			{
				if (value.Kind() != OptionKind.Primary)
				{
					return false;
				}
				string text = value.Text();
				if (!restriction.GetRules().Any((DfaMatcher rule) => rule.IsMatch(text)))
				{
					return false;
				}
			}
			// Any numeric facet requires a decimal view of the value. Flags, unparsable text and
			// NaN fail here.
			if (restriction.HasNumericFacets())
			{
				if (!TryGetDecimal(in value, out var decimalValue))
				{
					return false;
				}
				// Each bound that is present is checked; a null comparison from a NaN bound fails
				// it.
				BigDecimal? bound = restriction.GetMinInclusiveBound();
				if (bound.HasValue)
				{
					int? comparison = BigDecimal.Compare(decimalValue, bound.GetValueOrDefault());
					if (!((comparison.GetValueOrDefault() >= 0) & comparison.HasValue))
					{
						return false;
					}
				}
				bound = restriction.GetMinExclusiveBound();
				if (bound.HasValue)
				{
					int? comparison = BigDecimal.Compare(decimalValue, bound.GetValueOrDefault());
					if (!((comparison.GetValueOrDefault() > 0) & comparison.HasValue))
					{
						return false;
					}
				}
				bound = restriction.GetMaxInclusiveBound();
				if (bound.HasValue)
				{
					int? comparison = BigDecimal.Compare(decimalValue, bound.GetValueOrDefault());
					if (!((comparison.GetValueOrDefault() <= 0) & comparison.HasValue))
					{
						return false;
					}
				}
				bound = restriction.GetMaxExclusiveBound();
				if (bound.HasValue)
				{
					int? comparison = BigDecimal.Compare(decimalValue, bound.GetValueOrDefault());
					if (!((comparison.GetValueOrDefault() < 0) & comparison.HasValue))
					{
						return false;
					}
				}
			}
			// Length facets count code points of text values. A negative getter result skips that
			// check. TotalDigits must equal the count, FractionDigits is a minimum and
			// SignificantDigits a maximum.
			if (restriction.HasLengthFacets())
			{
				if (value.Kind() != OptionKind.Primary)
				{
					return false;
				}
				int length = NumberParser.CountCodePoints(value.Text());
				if (restriction.GetTotalDigits() >= 0 && length != restriction.GetTotalDigits())
				{
					return false;
				}
				if (restriction.GetFractionDigits() >= 0 && length < restriction.GetFractionDigits())
				{
					return false;
				}
				if (restriction.GetSignificantDigits() >= 0 && length > restriction.GetSignificantDigits())
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Infinities are accepted here, so they compare above or below any finite bound.
		/// </summary>
		private static bool TryGetDecimal(in TypedValue value, out BigDecimal result)
		{
			switch (value.Kind())
			{
			case OptionKind.PrimaryAlt:
				result = BigDecimal.FromDouble(value.Number());
				return !result.IsNaN();
			case OptionKind.Secondary:
				result = BigDecimal.FromInt64(value.Integer());
				return true;
			case OptionKind.Primary:
				if (BigDecimal.TryParse(value.Text(), out result))
				{
					return !result.IsNaN();
				}
				return false;
			default:
				result = default(BigDecimal);
				return false;
			}
		}
	}
	/// <summary>
	/// Parsing helpers that trim spaces, tabs, CR and LF but no other whitespace.
	/// </summary>
	internal static class NumberParser
	{
		private static string TrimWhitespace(string value)
		{
			return value.Trim(' ', '\t', '\r', '\n');
		}

		/// <summary>
		/// Accepts an optional sign followed by 1 to 400 ASCII digits. Example: "-042" parses 42
		/// and then negates it.
		/// </summary>
		public static bool TryParseInteger(string value, out BigInteger result)
		{
			result = default(BigInteger);
			string text = TrimWhitespace(value);
			int start = ((text.Length > 0) ? ((text[0] == '+' || text[0] == '-') ? 1 : 0) : 0);
			if (text.Length == start || text.Length - start > 400)
			{
				return false;
			}
			for (int i = start; i < text.Length; i++)
			{
				char c = text[i];
				if (c < '0' || c > '9')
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

		/// <summary>
		/// Two table strings mean true and two mean false. The second false string is the same one
		/// ToPlainString returns for zero.
		/// </summary>
		public static bool TryParseBoolean(string value, out bool result)
		{
			string text = TrimWhitespace(value);
			if (text == StringTable.LookupString23() || text == StringTable.LookupString97())
			{
				result = true;
				return true;
			}
			if (text == StringTable.LookupString22() || text == StringTable.LookupString91())
			{
				result = false;
				return true;
			}
			result = false;
			return false;
		}

		/// <summary>
		/// Returns -1 for text that does not parse, is negative or exceeds int.MaxValue, so -1
		/// serves as the sentinel.
		/// </summary>
		public static int ParseInt32(string value)
		{
			if (!TryParseInteger(value, out var parsed) || parsed.Sign < 0 || parsed > 2147483647L)
			{
				return -1;
			}
			return (int)parsed;
		}

		/// <summary>
		/// Counts a valid surrogate pair as one. An unpaired surrogate counts as one by itself, so
		/// "a" followed by a pair has length 3 and a count of 2.
		/// </summary>
		public static int CountCodePoints(string value)
		{
			int count = 0;
			for (int i = 0; i < value.Length; i++)
			{
				if (char.IsHighSurrogate(value[i]) && i + 1 < value.Length && char.IsLowSurrogate(value[i + 1]))
				{
					i++;
				}
				count++;
			}
			return count;
		}
	}
}
