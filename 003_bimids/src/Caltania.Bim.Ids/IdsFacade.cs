/*
 * Answers a test-vector request as a string. A pattern kind compiles the condition and tests the
 * value. A value kind parses the condition as a schema value and matches it against a typed value
 * built from the value kind and text. A count kind returns a number. Every other kind gets one
 * fixed refusal text, and parse failures come back as answers with an error prefix instead of
 * exceptions.
 */
using System.Globalization;
using Annotations;
using App.Validation;
using Resources;

namespace Caltania.Bim.Ids;

/// <summary>Evaluates test vectors by kind and answers with fixed strings.</summary>
public static class IdsVectors
{
    /// <summary>
    ///     Arguments go in whole and strings come out, so the runner needs none of these types. An unknown kind is refused.
    /// </summary>
    public static string Evaluate( string kind, string condition, string valueKind, string value )
    {
        if ( kind == StringTable.LookupString72() )
        {
            try
            {
                // The pattern is compiled again on every call. Only a PatternException becomes a
                // prefixed answer; any other exception propagates to the caller.
                return DfaMatcher.Compile( condition ).IsMatch( value )
                    ? StringTable.LookupString65()
                    : StringTable.LookupString74();
            }
            catch ( PatternException e )
            {
                return StringTable.LookupString75() + e.Message;
            }
        }

        if ( kind == StringTable.LookupString36() )
        {
            ( IdsValue schemaValue, string error ) = IdsParser.ParseValue( condition, IdsLimits.Default );
            // A failed parse that has no message still gets a non-empty fallback text after the
            // prefix.
            if ( schemaValue == null || error.Length > 0 )
            {
                return StringTable.LookupString75() + ( error.Length > 0 ? error : StringTable.LookupString76() );
            }

            // Value text that cannot be parsed answers with its own fixed string, not with the
            // error prefix.
            if ( !TryParseTypedValue( valueKind, value, out TypedValue typed ) )
            {
                return StringTable.LookupString77();
            }

            return IdsMatcher.Matches( schemaValue, ref typed )
                ? StringTable.LookupString65()
                : StringTable.LookupString74();
        }

        if ( kind == StringTable.LookupString73() )
        {
            return NumberParser.CountCodePoints( value ).ToString( CultureInfo.InvariantCulture );
        }

        return StringTable.LookupString78();
    }

    /// <summary>Builds a typed value from its kind and its text.</summary>
    private static bool TryParseTypedValue( string kind, string repr, out TypedValue value )
    {
        value = default;
        if ( kind == StringTable.LookupString79() )
        {
            value = TypedValue.FromText( repr );
            return true;
        }

        if ( kind == StringTable.LookupString80() )
        {
            // Invariant culture with NumberStyles.Float accepts "1.5" and "1e3" (1000) on any
            // machine locale, but it rejects thousands separators.
            if ( !double.TryParse( repr, NumberStyles.Float, CultureInfo.InvariantCulture, out double number ) )
            {
                return false;
            }

            value = TypedValue.FromNumber( number );
            return true;
        }

        if ( kind == StringTable.LookupString81() )
        {
            // Integer style takes only an optional sign and surrounding whitespace, so "1.0"
            // fails. A number beyond the long range also fails.
            if ( !long.TryParse( repr, NumberStyles.Integer, CultureInfo.InvariantCulture, out long count ) )
            {
                return false;
            }

            value = TypedValue.FromInteger( count );
            return true;
        }

        // Only the two exact texts are accepted, compared case-sensitively. The flag is true for
        // the first of them.
        if ( ( kind == StringTable.LookupString82() &&
               ( repr == StringTable.LookupString23() || repr == StringTable.LookupString22() ) ) )
        {
            value = TypedValue.FromFlag( repr == StringTable.LookupString23() );
            return true;
        }

        return false;
    }
}
