/*
 * Builds the JSON report in one pass over a StringBuilder. Describe writes the load verdict,
 * refusal reason, hash and any warnings. It then pairs each document specification with the result
 * at the same position and writes its applicability, requirements and elements. Found values are
 * joined to elements through a lookup keyed by specification index and element key. The Enums
 * overloads and FoundKindText turn enum values into table texts, and every quoted name or value
 * passes through Escaped, which Named wraps.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Caltania.Bim.Ids.V1;
using Resources;

namespace Caltania.Bim.Ids;

/// <summary>
///     Renders a load and its results as compact JSON. Strings escape quotes, backslashes and control characters; arrays
///     follow specification then facet order. A found value's data type and unit appear only when present.
/// </summary>
public static class IdsReport
{
    /// <summary>
    ///     Describes a load, its results and, when given, the values found for each element.
    /// </summary>
    public static string Describe( IdsLoadResult load, IdsResults results, IdsFoundValues found = null )
    {
        // Keyed by specification index and element key; when two entries share a key, the later
        // one replaces the earlier.
        Dictionary< (int, string), ElementFound > foundOf = new();
        if ( found != null )
        {
            foreach ( ElementFound e in found.Elements )
            {
                foundOf[ ( e.Specification, e.Key ) ] = e;
            }
        }

        StringBuilder b = new();
        b.Append( '{' );
        Named( b, StringTable.LookupString11(), Enums( IdsVerdicts.Of( load.Document, results ) ) ).Append( ',' );
        // RefusalReason must not be null, because Escaped loops over its characters. A usable load
        // carries an empty string here.
        Named( b, StringTable.LookupString12(), load.RefusalReason ).Append( ',' );
        Named( b, StringTable.LookupString13(), load.Sha256 ).Append( ',' );
        // With no warnings nothing is written for them, so the field is absent rather than empty.
        if ( load.Warnings.Count > 0 )
        {
            b.Append( StringTable.LookupString14() );
            for ( int i = 0; i < load.Warnings.Count; i++ )
            {
                if ( i > 0 )
                {
                    b.Append( ',' );
                }

                b.Append( '{' );
                Named( b, StringTable.LookupString15(), load.Warnings[ i ].Code ).Append( ',' );
                // The count is appended raw in invariant digits, so a count of 1200 appears as
                // 1200 without group separators.
                b.Append( StringTable.LookupString16() )
                    .Append( load.Warnings[ i ].Count.ToString( CultureInfo.InvariantCulture ) ).Append( '}' );
            }

            b.Append( StringTable.LookupString17() );
        }

        b.Append( StringTable.LookupString18() );
        IdsDocument document = load.Document;
        // A refused load has a null document, so this loop writes nothing. Otherwise the loop
        // stops at the shorter of the two lists and drops unpaired entries.
        for ( int i = 0; document != null && i < results.Specifications.Count && i < document.Specifications.Count;
              i++ )
        {
            IdsSpecification spec = document.Specifications[ i ];
            // Specifications and results are paired by position, not by r.Index, so the pairing is
            // only meaningful when results follow document order.
            SpecificationResult r = results.Specifications[ i ];
            if ( i > 0 )
            {
                b.Append( ',' );
            }

            b.Append( '{' );
            // r.Index is written here and is also the key used below to find this specification's
            // found values.
            b.Append( StringTable.LookupString19() ).Append( r.Index.ToString( CultureInfo.InvariantCulture ) ).Append( ',' );
            Named( b, StringTable.LookupString11(), Enums( IdsVerdicts.Of( spec, r ) ) ).Append( ',' );
            Named( b, StringTable.LookupString20(), Enums( spec.Cardinality ) ).Append( ',' );
            // The schema-match flag is appended raw rather than through Escaped, and so is the
            // applicable count below.
            b.Append( StringTable.LookupString21() )
                .Append( r.SchemaMatches ? StringTable.LookupString23() : StringTable.LookupString22() ).Append( ',' );
            b.Append( StringTable.LookupString24() );
            Named( b, StringTable.LookupString25(), Enums( r.Applicability.Status ) ).Append( ',' );
            Named( b, StringTable.LookupString26(), r.Applicability.Reason ).Append( StringTable.LookupString27() );
            b.Append( StringTable.LookupString28() ).Append( r.ApplicableCount.ToString( CultureInfo.InvariantCulture ) ).Append( ',' );
            b.Append( StringTable.LookupString29() );
            // Requirement facets and their statuses pair by position and stop at the shorter list,
            // in the same way as the specification loop.
            for ( int j = 0; j < spec.Requirements.Count && j < r.Requirements.Count; j++ )
            {
                if ( j > 0 )
                {
                    b.Append( ',' );
                }

                IdsFacet facet = spec.Requirements[ j ];
                b.Append( '{' );
                Named( b, StringTable.LookupString30(), Enums( facet.Kind ) ).Append( ',' );
                Named( b, StringTable.LookupString20(), Enums( facet.Cardinality ) ).Append( ',' );
                Named( b, StringTable.LookupString25(), Enums( r.Requirements[ j ].Status ) ).Append( ',' );
                Named( b, StringTable.LookupString26(), r.Requirements[ j ].Reason ).Append( ',' );
                Named( b, StringTable.LookupString11(), Enums( IdsVerdicts.OfRequirement( spec, r, j ) ) );
                b.Append( '}' );
            }

            b.Append( StringTable.LookupString31() );
            for ( int e = 0; e < r.Elements.Count; e++ )
            {
                if ( e > 0 )
                {
                    b.Append( ',' );
                }

                ElementResult el = r.Elements[ e ];
                b.Append( '{' );
                Named( b, StringTable.LookupString32(), el.Key ).Append( ',' );
                b.Append( StringTable.LookupString33() );
                for ( int o = 0; o < el.Outcomes.Count; o++ )
                {
                    if ( o > 0 )
                    {
                        b.Append( ',' );
                    }

                    // Each outcome is written as an escaped string item of the outcomes array.
                    Escaped( b, Enums( el.Outcomes[ o ] ) );
                }

                b.Append( ']' );
                // Elements with no entry in the lookup get no found-values array at all. When
                // Describe receives no found values, every element goes this way.
                if ( foundOf.TryGetValue( ( r.Index, el.Key ), out ElementFound f ) )
                {
                    b.Append( StringTable.LookupString34() );
                    for ( int h = 0; h < f.Found.Count; h++ )
                    {
                        if ( h > 0 )
                        {
                            b.Append( ',' );
                        }

                        FoundValue v = f.Found[ h ];
                        // The requirement position is appended as a bare number.
                        b.Append( StringTable.LookupString35() )
                            .Append( v.Requirement.ToString( CultureInfo.InvariantCulture ) ).Append( ',' );
                        Named( b, StringTable.LookupString30(), FoundKindText( v.Kind ) ).Append( ',' );
                        Named( b, StringTable.LookupString36(), v.Value );
                        // DataType and Unit must not be null, because Length is read on them. An
                        // empty string omits the field.
                        if ( v.DataType.Length > 0 )
                        {
                            Named( b.Append( ',' ), StringTable.LookupString37(), v.DataType );
                        }

                        if ( v.Unit.Length > 0 )
                        {
                            Named( b.Append( ',' ), StringTable.LookupString38(), v.Unit );
                        }

                        // A truncated value gets an extra table fragment; an untruncated value
                        // adds nothing here.
                        if ( v.Truncated )
                        {
                            b.Append( StringTable.LookupString39() );
                        }

                        b.Append( '}' );
                    }

                    b.Append( ']' );
                }

                b.Append( '}' );
            }

            // The same closing fragment is appended after each specification's elements and once
            // more after the loop.
            b.Append( StringTable.LookupString40() );
        }

        b.Append( StringTable.LookupString40() );
        return b.ToString();
    }
    
    /// <summary>
    /// Kinds that are not listed fall to a default text. Entity shares its text with the key name
    /// used for a found value's value field.
    /// </summary>
    internal static string FoundKindText( FoundKind k )
    {
        return k switch
        {
            FoundKind.Entity => StringTable.LookupString36(),
            FoundKind.PartOf => StringTable.LookupString54(),
            FoundKind.Classification => StringTable.LookupString55(),
            FoundKind.Attribute => StringTable.LookupString56(),
            FoundKind.Property => StringTable.LookupString57(),
            FoundKind.Material => StringTable.LookupString58(),
            FoundKind.Value => StringTable.LookupString59(),
            FoundKind.Profile => StringTable.LookupString60(),
            FoundKind.Factor => StringTable.LookupString61(),
            FoundKind.File => StringTable.LookupString62(),
            FoundKind.Association => StringTable.LookupString47(),
            _ => StringTable.LookupString63()
        };
    }
    /// <summary>
    /// Any verdict other than Pass, Fail or Invalid maps to the same fallback text that unlisted
    /// statuses and outcomes get.
    /// </summary>
    private static string Enums( IdsVerdict v )
    {
        return v switch
        {
            IdsVerdict.Pass => StringTable.LookupString41(),
            IdsVerdict.Fail => StringTable.LookupString42(),
            IdsVerdict.Invalid => StringTable.LookupString43(),
            _ => StringTable.LookupString44()
        };
    }

    /// <summary>
    /// Any cardinality other than Required or Optional gets the third text, which it shares with
    /// FoundKind.Association.
    /// </summary>
    private static string Enums( IdsCardinality c )
    {
        return c switch
        {
            IdsCardinality.Required => StringTable.LookupString45(),
            IdsCardinality.Optional => StringTable.LookupString46(),
            _ => StringTable.LookupString47()
        };
    }

    private static string Enums( IdsFacetKind k )
    {
        return k switch
        {
            IdsFacetKind.Entity => StringTable.LookupString48(),
            IdsFacetKind.PartOf => StringTable.LookupString49(),
            IdsFacetKind.Classification => StringTable.LookupString50(),
            IdsFacetKind.Attribute => StringTable.LookupString51(),
            IdsFacetKind.Property => StringTable.LookupString52(),
            _ => StringTable.LookupString53()
        };
    }

    /// <summary>
    /// Invalid uses the same text as the Invalid verdict, so both read alike in the report.
    /// </summary>
    private static string Enums( ConditionStatus s )
    {
        return s switch
        {
            ConditionStatus.Satisfied => StringTable.LookupString64(),
            ConditionStatus.Invalid => StringTable.LookupString43(),
            _ => StringTable.LookupString44()
        };
    }

    private static string Enums( RequirementOutcome o )
    {
        return o switch
        {
            RequirementOutcome.Satisfied => StringTable.LookupString65(),
            RequirementOutcome.NotSatisfied => StringTable.LookupString66(),
            RequirementOutcome.SpecificationDegraded => StringTable.LookupString67(),
            _ => StringTable.LookupString44()
        };
    }

    /// <summary>
    /// Escapes both the name and the value, and returns the builder so callers can chain a
    /// separator. A null value throws when Escaped enumerates it.
    /// </summary>
    private static StringBuilder Named( StringBuilder b, string name, string value )
    {
        Escaped( b, name );
        b.Append( ':' );
        return Escaped( b, value );
    }

    /// <summary>
    /// Walks the string one UTF-16 unit at a time. A quote or a backslash gets a replacement
    /// sequence, and a code unit below a space gets a prefix plus its formatted number. Everything
    /// else, including non-ASCII, is copied unchanged.
    /// </summary>
    private static StringBuilder Escaped( StringBuilder b, string s )
    {
        b.Append( '"' );
        foreach ( char c in s )
        {
            switch ( c )
            {
                case '"':
                    b.Append( StringTable.LookupString68() );
                    // The continue skips the append below, so the raw character is not written
                    // after its replacement.
                    continue;
                case '\\':
                    b.Append( StringTable.LookupString69() );
                    continue;
            }

            // Tab (9) and newline (10) take this branch, while DEL (127) and characters above it
            // are copied as they are.
            if ( c < ' ' )
            {
                b.Append( StringTable.LookupString70() )
                    .Append( ( ( int )c ).ToString( StringTable.LookupString71(), CultureInfo.InvariantCulture ) );
            }
            else
            {
                b.Append( c );
            }
        }

        return b.Append( '"' );
    }
}
