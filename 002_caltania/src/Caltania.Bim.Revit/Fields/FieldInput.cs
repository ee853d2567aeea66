/*
 * Holds one replacement value for a field as an immutable tagged value: Kind is 1 for text, 2 for
 * a number and 3 for a flag. The Of overloads build each kind, and AsText turns any kind into the
 * text written into the field.
 */
using System;
using System.Globalization;

namespace Caltania.Bim.Fields
{
    /// <summary>A value replacing one field's content on one occasion: text, a number
    /// or a flag.</summary>
    public readonly struct FieldInput
    {
        private FieldInput(int k, string l, double m, bool n, bool o)
        {
            Kind = k;
            TextValue = l;
            NumberValue = m;
            FlagValue = n;
            IsInteger = o;
        }

        /// <summary>
        /// Never assigned, so this is the default struct with Kind 0 and null text; AsText gives it
        /// an empty string, and Of(null) returns it.
        /// </summary>
        public static FieldInput None { get; }
        public int Kind { get; }
        public string TextValue { get; }
        public double NumberValue { get; }
        public bool FlagValue { get; }

        public bool IsInteger { get; }

        public static FieldInput Of(string text)
        {
            if (text == null)
                return None;
            return new FieldInput(1, text, 0, false, false);
        }

        public static FieldInput Of(double number, bool isInteger = false)
        {
            return new FieldInput(2, null, number, false, isInteger);
        }

        public static FieldInput Of(bool flag)
        {
            return new FieldInput(3, null, 0, flag, false);
        }

        internal string AsText()
        {
            switch (Kind)
            {
                case 1:
                    return TextValue;
                case 2:
                    // The cast to long drops any fraction, so 2.7 marked as integer gives "2".
                    if (IsInteger) return ((long)NumberValue).ToString(CultureInfo.InvariantCulture);
                    return FormatRoundTrip(NumberValue);
                case 3:
                    if (FlagValue) return Resources.StringTable.JV();
                    return Resources.StringTable.Ju();
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// When the formatted text has no point, exponent, N or I, the Jq suffix is appended, the
        /// same suffix FieldParts.FormatNumber puts after whole numbers.
        /// </summary>
        private static string FormatRoundTrip(double k)
        {
            string l = k.ToString(Resources.StringTable.JR(), CultureInfo.InvariantCulture);
            if (l.IndexOfAny(new char[] { '.', 'E', 'e', 'N', 'I' }) >= 0) return l;  // NaN, Infinity
            return l + Resources.StringTable.Jq();
        }
    }
}
