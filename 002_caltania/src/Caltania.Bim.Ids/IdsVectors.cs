using System.Globalization;
using Caltania.Bim.Ids.V1;
using App.Xml;

namespace Caltania.Bim.Ids
{
    /// <summary>
    /// The serialized-vector entry point: the engine's pattern and value evaluation, applied to
    /// values a caller already holds as invariant-culture text.
    /// </summary>
    public static class IdsVectors
    {
        /// <summary>
        /// Evaluates one serialized vector: a full-match pattern, a value condition against a
        /// typed value re-read from its text, or the code-point length of a value. Returns
        /// "invalid" followed by the cause whenever evaluation could not run.
        /// </summary>
        public static string Evaluate(string kind, string condition, string valueKind, string value)
        {
            switch (kind)
            {
                case "pattern":
                    // The pattern is compiled on every call. A syntax error is reported with its
                    // text rather than thrown.
                    try { return CharDfa.Compile(condition).Matches(value) ? "match" : "fail"; }
                    catch (PatternSyntaxException ex) { return "invalid " + ex.ErrorText; }
                case "value":
                    {
                        (var bounds, string conditionSyntax) = IdsDocumentParser.ParseValue(condition, IdsLimits.Default);
                        // A null bounds with no syntax message is reported as "invalid literal".
                        if (bounds == null || conditionSyntax.Length > 0)
                        {
                            return "invalid " + (conditionSyntax.Length > 0 ? conditionSyntax : "literal");
                        }
                        if (!TypedValue(valueKind, value, out var typed)) return "invalid found-value";
                        return IdsMatcher.MatchesValue(bounds, ref typed) ? "match" : "fail";
                    }
                case "measure":
                    return ValueParser.CountCodePoints(value).ToString(CultureInfo.InvariantCulture);
                default:
                    return "invalid kind";
            }
        }

        /// <summary>The value's text read back as the given kind.</summary>
        private static bool TypedValue(string kind, string text, out ScalarValue value)
        {
            value = default(ScalarValue);
            switch (kind)
            {
                case "string": value = ScalarValue.FromText(text); return true;
                case "number":
                    double d;
                    // Float accepts a sign, a decimal point, an exponent and surrounding
                    // whitespace, but no thousands separators. For example, "1e3" reads as 1000.
                    if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return false;
                    value = ScalarValue.FromNumber(d);
                    return true;
                case "integer":
                    long l;
                    // Integer rejects a decimal point and values outside the long range, so "1.0"
                    // and "9223372036854775808" both fail.
                    if (!long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out l)) return false;
                    value = ScalarValue.FromInteger(l);
                    return true;
                case "boolean":
                    // Only the exact lowercase words are accepted, so "True" and "1" fail.
                    if (text != "true" && text != "false") return false;
                    value = ScalarValue.FromBoolean(text == "true");
                    return true;
                default:
                    return false;
            }
        }
    }
}
