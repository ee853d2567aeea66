using System;
using System.Globalization;
using Caltania.Foundation;

namespace Caltania.Privacy.Fields
{
    /// <summary>
    /// One concrete field value as its JSON primitive: a text, a number, or a
    /// boolean. <c>Null</c> is the default state, for a value that is present
    /// but null or of any other kind.
    /// </summary>
    public readonly struct FieldValue : IEquatable<FieldValue>
    {
        public static FieldValue Null => default;
        public FieldValueKind Kind { get; }
        public string? Text { get; }
        public double Number { get; }
        public bool Flag { get; }
        /// <summary>
        /// True when a numeric value was built from a whole number, so it prints
        /// in integer form. A value constructed from a double is <i>not</i> integer.
        /// </summary>
        public bool IsInteger { get; }

        private FieldValue(FieldValueKind kind, string? text, double number, bool flag, bool integer)
        {
            Kind = kind; Text = text; Number = number; Flag = flag; IsInteger = integer;
        }

        public static FieldValue Of(string? text)
            => text is null ? Null : new FieldValue(FieldValueKind.Text, text, 0, false, false);
        public static FieldValue Of(double number) => new(FieldValueKind.Number, null, number, false, false);
        /// <summary>A whole number.</summary>
        public static FieldValue Of(long number) => new(FieldValueKind.Number, null, number, false, true);
        public static FieldValue Of(bool flag) => new(FieldValueKind.Bool, null, 0, flag, false);

        /// <summary>
        /// Reads a JSON node as a field value. <see cref="JsonNode"/> hands a number
        /// as <c>double</c>; an integer-valued number within the exactly representable
        /// range is recovered as an integer so its form survives (<see cref="IsInteger"/>).
        /// </summary>
        public static FieldValue FromJson(JsonNode node)
        {
            switch (node.Kind)
            {
                case JsonKind.Text: return Of(node.AsString());
                case JsonKind.Number:
                    // 9007199254740992 is 2^53. Below it every whole double is exact in a long, so
                    // 3.0 becomes Of(3L) and renders "3", while 1e16 stays a double and renders
                    // "1e+16".
                    if (node.AsDouble() is { } number && Math.Abs(number) < 9007199254740992.0 && Math.Floor(number) == number)
                        return Of((long)number);
                    // A number that AsDouble cannot read becomes 0.
                    return Of(node.AsDouble().GetValueOrDefault());
                case JsonKind.Bool: return Of(node.AsBool().GetValueOrDefault());
                // Nulls and any other JSON kind become Null.
                default: return Null;
            }
        }

        /// <summary>
        /// The value as canonical text: culture-invariant; an integer-form number
        /// as an integer, any other number through <see cref="RenderNumber"/>;
        /// booleans lowercase; the null state as an empty text.
        /// </summary>
        internal string Render()
            => Kind switch
            {
                FieldValueKind.Text => Text!,
                FieldValueKind.Number when IsInteger => ((long)Number).ToString(CultureInfo.InvariantCulture),
                FieldValueKind.Number => RenderNumber(Number),
                FieldValueKind.Bool => Flag ? "true" : "false",
                _ => "",
            };

        /// <summary>A double in its shortest round-trip digits — fixed notation for decimal exponents from -4 to 15, exponential with a signed exponent beyond; signed zero, NaN and infinities by name.</summary>
        internal static string RenderNumber(double d)
        {
            if (double.IsNaN(d)) return "NaN";
            if (double.IsInfinity(d)) return d > 0 ? "Infinity" : "-Infinity";
            // Negative zero equals zero, so its sign is read from 1/d, which is -Infinity for -0.
            if (d == 0) return 1.0 / d < 0 ? "-0" : "0";
            string digits = "";
            int exponent = 0;
            // This tries 1 to 17 significant digits and keeps the first that parses back to d. For
            // example 0.1 stops at one digit, "1E-001", giving digits "1" and exponent -1.
            for (int precision = 1; precision <= 17; precision++)
            {
                string s = d.ToString("E" + (precision - 1).ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                if (double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture) == d)
                {
                    int e = s.IndexOf('E');
                    // The E format writes a signed, padded exponent such as "1.5E+003". The dot
                    // and sign are stripped from the mantissa, leaving digits "15".
                    digits = s.Substring(0, e).Replace(".", "").TrimStart('-');
                    exponent = int.Parse(s.Substring(e + 1), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
                    break;
                }
            }
            digits = digits.TrimEnd('0');
            // This keeps the formatting below from working on an empty digit string.
            if (digits.Length == 0) digits = "0";
            string sign = d < 0 ? "-" : "";
            // Outside exponents -4 to 15 the result is exponential, e.g. 1e16 gives "1e+16" and
            // 0.00001 gives "1e-5".
            if (exponent < -4 || exponent >= 16)
            {
                string mantissa = digits.Length == 1 ? digits : digits.Substring(0, 1) + "." + digits.Substring(1);
                return sign + mantissa + "e" + (exponent < 0 ? "-" : "+") + Math.Abs(exponent).ToString("D", CultureInfo.InvariantCulture);
            }
            // For 0.00123 the digits are "123" and the exponent is -3, giving "0." + "00" + "123".
            if (exponent < 0) return sign + "0." + new string('0', -exponent - 1) + digits;
            // For 1500 the digits are "15" and the exponent is 3, so two zeros are padded to give
            // "1500".
            if (digits.Length <= exponent + 1) return sign + digits + new string('0', exponent + 1 - digits.Length);
            // For 12.5 the digits are "125" and the exponent is 1, so the point goes after two
            // digits.
            return sign + digits.Substring(0, exponent + 1) + "." + digits.Substring(exponent + 1);
        }

        public bool Equals(FieldValue other)
            => Kind == other.Kind && Text == other.Text && Number.Equals(other.Number) && Flag == other.Flag && IsInteger == other.IsInteger;
        public override bool Equals(object? obj) => obj is FieldValue other && Equals(other);
        public override int GetHashCode() => (int)Kind * 397 ^ (Text?.GetHashCode() ?? 0) ^ Number.GetHashCode() ^ Flag.GetHashCode();
        public static bool operator ==(FieldValue left, FieldValue right) => left.Equals(right);
        public static bool operator !=(FieldValue left, FieldValue right) => !left.Equals(right);
    }
}
