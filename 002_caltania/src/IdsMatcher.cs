/*
 * Decides whether a scalar value satisfies an IDS requirement, which is either a plain expected
 * text or a restriction made of facets. MatchesValue dispatches on the requirement type. Plain
 * values are compared according to the value's own kind, with doubles matched approximately
 * through DecimalNumber and integers and booleans parsed from the expected text by ValueParser.
 * Restrictions check their enumeration, pattern, numeric-bound and length facets in turn, and
 * every facet present must pass.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Caltania.Bim.Ids;

namespace App.Xml
{
    internal static class IdsMatcher
    {
        /// <summary>
        /// Fixed floor added to the relative tolerance in ApproximatelyEqual, so values near zero
        /// still get a nonzero margin.
        /// </summary>
        private static readonly DecimalNumber AbsoluteTolerance = DecimalNumber.FromLong(1L).ShiftExponent(-6);

        public static bool MatchesValue(IdsValue requirement, [In] ref ScalarValue value)
        {
            if (requirement is IdsSimpleValue simpleValue)
            {
                return MatchesSimple(simpleValue.Text, ref value);
            }

            if (requirement is IdsRestriction restriction)
            {
                return MatchesRestriction(restriction, ref value);
            }

            return false;
        }

        public static bool MatchesText(IdsValue requirement, string text)
        {
            // Wraps raw text as a scalar so that text input goes through the same kind-based rules
            // as typed values.
            ScalarValue scalar = ScalarValue.FromText(text);
            return MatchesValue(requirement, ref scalar);
        }

        private static bool MatchesSimple(string expected, [In] ref ScalarValue value)
        {
            // The expected text is parsed into the value's own kind, and an expected text that
            // does not parse simply fails to match.
            switch (value.Kind)
            {
                case ScalarKind.Text:
                    return string.Equals(expected, value.Text, StringComparison.Ordinal);
                case ScalarKind.Number:
                    // The parsed expected number is passed as the left argument, so it sets the
                    // tolerance.
                    return DecimalNumber.TryParse(expected, out var number) && ApproximatelyEqual(number, DecimalNumber.FromDouble(value.Number));
                case ScalarKind.Integer:
                    // Integers compare exactly after parsing, so an expected text of " +7 "
                    // matches 7, while "7.0" does not parse and fails.
                    return ValueParser.TryParseInteger(expected, out var integer) && integer == value.Integer;
                case ScalarKind.Boolean:
                    return ValueParser.TryParseBoolean(expected, out var flag) && flag == value.Flag;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Accepts right when it lies within left plus or minus a tolerance built from left's
        /// magnitude shifted down six places in exponent, plus the absolute floor; only left sets
        /// the scale, so swapping the arguments can change the result.
        /// </summary>
        internal static bool ApproximatelyEqual(DecimalNumber left, DecimalNumber right)
        {
            if (left.IsFinite && right.IsFinite)
            {
                DecimalNumber tolerance = left.Abs().ShiftExponent(-6) + AbsoluteTolerance;
                return DecimalNumber.Compare(left - tolerance, right) <= 0 && DecimalNumber.Compare(right, left + tolerance) <= 0;
            }
            // If either side is not finite, no tolerance applies and only an exact comparison
            // counts.
            return DecimalNumber.Compare(left, right) == 0;
        }

        private static bool MatchesRestriction(IdsRestriction restriction, [In] ref ScalarValue value)
        {
            // An empty enumeration imposes nothing; otherwise at least one option must match under
            // the same rules as a plain value.
            if (restriction.Enumeration.Count > 0)
            {
                bool found = false;
                foreach (string option in restriction.Enumeration)
                {
                    if (MatchesSimple(option, ref value))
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
            // Patterns apply only to text values, and the value passes if any one of the
            // restriction's patterns matches.
            if (restriction.Patterns.Count > 0)
            {
                if (value.Kind != ScalarKind.Text)
                {
                    return false;
                }
                string text = value.Text;
                if (!restriction.GetRules().Any((CharDfa pattern) => pattern.Matches(text)))
                {
                    return false;
                }
            }
            // Numeric facets need a value convertible to a number, including text that parses as
            // one; each bound present is checked, and absent bounds are skipped.
            if (restriction.HasNumericFacets())
            {
                if (!TryGetNumber(ref value, out var number))
                {
                    return false;
                }
                System.Nullable<DecimalNumber> minInclusive = restriction.GetMinInclusiveBound();
                if (minInclusive.HasValue)
                {
                    DecimalNumber bound = minInclusive.GetValueOrDefault();
                    if (!(DecimalNumber.Compare(number, bound) >= 0))
                    {
                        return false;
                    }
                }
                System.Nullable<DecimalNumber> minExclusive = restriction.GetMinExclusiveBound();
                if (minExclusive.HasValue)
                {
                    DecimalNumber bound = minExclusive.GetValueOrDefault();
                    if (!(DecimalNumber.Compare(number, bound) > 0))
                    {
                        return false;
                    }
                }
                System.Nullable<DecimalNumber> maxInclusive = restriction.GetMaxInclusiveBound();
                if (maxInclusive.HasValue)
                {
                    DecimalNumber bound = maxInclusive.GetValueOrDefault();
                    if (!(DecimalNumber.Compare(number, bound) <= 0))
                    {
                        return false;
                    }
                }
                System.Nullable<DecimalNumber> maxExclusive = restriction.GetMaxExclusiveBound();
                if (maxExclusive.HasValue)
                {
                    DecimalNumber bound = maxExclusive.GetValueOrDefault();
                    if (!(DecimalNumber.Compare(number, bound) < 0))
                    {
                        return false;
                    }
                }
            }
            // Length is counted in code points, so a surrogate pair counts once; a bound below
            // zero is treated as unset.
            if (restriction.HasLengthFacets())
            {
                if (value.Kind != ScalarKind.Text)
                {
                    return false;
                }
                int length = ValueParser.CountCodePoints(value.Text);
                if (restriction.GetLengthBound() >= 0 && length != restriction.GetLengthBound())
                {
                    return false;
                }
                if (restriction.GetMinLengthBound() >= 0 && length < restriction.GetMinLengthBound())
                {
                    return false;
                }
                if (restriction.GetMaxLengthBound() >= 0 && length > restriction.GetMaxLengthBound())
                {
                    return false;
                }
            }
            // Every facet present has passed, so a restriction with no facets accepts any value.
            return true;
        }

        /// <summary>
        /// Gives the number used for bound checks; NaN is rejected so it never reaches a
        /// comparison, and booleans or other kinds yield no number.
        /// </summary>
        private static bool TryGetNumber([In] ref ScalarValue value, out DecimalNumber number)
        {
            switch (value.Kind)
            {
                case ScalarKind.Number:
                    number = DecimalNumber.FromDouble(value.Number);
                    return !number.IsNaN;
                case ScalarKind.Integer:
                    number = DecimalNumber.FromLong(value.Integer);
                    return true;
                case ScalarKind.Text:
                    return DecimalNumber.TryParse(value.Text, out number) && !number.IsNaN;
                default:
                    number = default(DecimalNumber);
                    return false;
            }
        }
    }
}
