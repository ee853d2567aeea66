using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Caltania.Bim.Ids.V1;
using Annotations;
using App.Validation;
using Resources;

namespace Caltania.Bim.Ids;

/// <summary>
///     The engine. A pure function of the document and the model.
///     Exceptions are reserved for bugs and bad arguments; bad documents and bad evidence are values.
/// </summary>
public static class IdsEngine
{
    public const string Version = "1.0.0";

    /// <summary>
    ///     Loads a file. A file that passes yields a <see cref="IdsLoadResult.Document" />; a refusal carries its hash and its
    ///     reason.
    /// </summary>
    public static IdsLoadResult Load( byte[] file, IIdsAuditor auditor = null, IdsLimits limits = null,
        IdsCompatibility compatibility = IdsCompatibility.None )
    {
        if ( file == null )
        {
            throw new ArgumentNullException( StringTable.LookupString2() );
        }

        // A null limits argument means the shared defaults, both for the rescue bound and for the
        // parse.
        limits = limits ?? IdsLimits.Default;

        // The hash is taken before any case rescue, so every result for this file carries the hash
        // of the bytes as supplied.
        string sha = IdsParser.ComputeSha256Hex( file );
        List< IdsLoadWarning > warnings = new();

        // The opt-in rescue runs only on a file within the size limit, and its own output is bounded by a larger size
        // limit: a file just under the limit with heavy class-name padding would otherwise expand without bound.
        bool longEnough = file.Length <= limits.MaxFileBytes;
        // The rescue cap is computed in long so a large MaxFileBytes cannot overflow int. The
        // default 1,048,576 gives a cap of 4,194,304 bytes.
        if ( ( compatibility & IdsCompatibility.ClassNameCase ) != 0 && longEnough )
        {
            ( byte[] fixedFile, int count ) = XmlCaseFixer.NormalizeXmlCase( file, ( long )limits.MaxFileBytes * 4L );
            // Only a rewrite that changed something replaces the bytes and adds a warning with the
            // count.
            if ( count > 0 )
            {
                file = fixedFile;
                warnings.Add( new IdsLoadWarning( StringTable.LookupString3(), count ) );
            }
        }

        ( IdsDocument document, string reason ) = IdsParser.ParseDocument( file, limits, sha );
        // A parse refusal keeps the warnings, so a rescue that did not save the file is still
        // reported.
        if ( document == null )
        {
            return new IdsLoadResult( null, sha, reason, warnings );
        }

        // The audit reads the same bytes the parser read, rewritten or not, so its line numbers
        // line up with the document's line ranges.
        if ( auditor != null )
        {
            IdsAuditReport report;
            try
            {
                report = auditor.Audit( file );
            }
            catch ( Exception e ) when ( e is not OutOfMemoryException )
            {
                // An auditor failure refuses the file instead of escaping. Out-of-memory still
                // propagates.
                return new IdsLoadResult( null, sha, StringTable.LookupString4(), warnings );
            }

            // A broken structure refuses the file even though the parser accepted it.
            if ( report.StructureBroken )
            {
                return new IdsLoadResult( null, sha, StringTable.LookupString5(), warnings );
            }

            // Anchoring changes facet statuses inside the document that is returned.
            Anchor( document, report );
        }

        return new IdsLoadResult( document, sha, string.Empty, warnings );
    }

    /// <summary>
    ///     Attaches each audit finding to the first specification and facet whose line range holds it. A finding inside a
    ///     specification but outside its facets marks its requirements, or its applicability when it has no requirements.
    /// </summary>
    private static void Anchor( IdsDocument document, IdsAuditReport report )
    {
        foreach ( IdsAuditFinding finding in report.Findings )
        {
            string code = StringTable.LookupString6() + finding.Code.ToString( CultureInfo.InvariantCulture );

            IdsSpecification spec = document.Specifications
                .FirstOrDefault( s => finding.Line >= s.Line && finding.Line <= s.EndLine );
            if ( spec == null )
            {
                continue;
            }

            // Requirements are searched before applicability, so a line inside both ranges marks
            // the requirement.
            IdsFacet facet = spec.Requirements.Concat( spec.Applicability )
                .FirstOrDefault( f => finding.Line >= f.Line && finding.Line <= f.EndLine );

            if ( facet != null )
            {
                facet.SetStatus( ConditionStatus.Invalid, code );
                continue;
            }

            // A finding inside the specification but in no facet marks every requirement, or every
            // applicability facet when there are no requirements.
            if ( spec.Requirements.Count > 0 )
            {
                foreach ( IdsFacet r in spec.Requirements )
                {
                    r.SetStatus( ConditionStatus.Invalid, code );
                }
            }
            else
            {
                foreach ( IdsFacet a in spec.Applicability )
                {
                    a.SetStatus( ConditionStatus.Invalid, code );
                }
            }
        }
    }

    /// <summary>Evaluates every specification of a usable document.</summary>
    public static IdsResults Check( IdsDocument document, ModelView model, IdsCheckOptions options = null,
        IdsFoundValues found = null )
    {
        if ( document == null )
        {
            throw new ArgumentNullException( StringTable.LookupString7() );
        }

        if ( model == null )
        {
            throw new ArgumentNullException( StringTable.LookupString8() );
        }

        options = options ?? new IdsCheckOptions();
        // One checker and one model index serve every specification.
        SpecificationChecker evaluator = new( new ModelIndex( model ), options.Limits, found );

        IdsResults results = NewResults( options, document.Sha256, IdsFileStatus.Valid, string.Empty );
        foreach ( IdsSpecification spec in document.Specifications )
        {
            // Results keep the document's specification order.
            results.Specifications.Add( evaluator.Check( spec ) );
        }

        return results;
    }

    /// <summary>Whether a property set and property name are matched by any property facet of the document.</summary>
    public static Func< string, string, bool > PropertyScope( IdsDocument document )
    {
        if ( document == null )
        {
            throw new ArgumentNullException( StringTable.LookupString7() );
        }

        // Facets are collected once, when the function is made, so specifications added to the
        // document later are not matched.
        List< IdsPropertyFacet > names = document.Specifications
            .SelectMany( s => s.Applicability.Concat( s.Requirements ) )
            .OfType< IdsPropertyFacet >().ToList();
        // The set and the name must both match the same facet.
        return ( set, name ) => names.Any( n =>
            IdsMatcher.Matches( n.PropertySet, set ) && IdsMatcher.Matches( n.BaseName, name ) );
    }

    /// <summary>A refused file's results: no specifications, one reason, the hash the report labels.</summary>
    public static IdsResults Refused( IdsLoadResult load, IdsCheckOptions options = null )
    {
        if ( load == null )
        {
            throw new ArgumentNullException( StringTable.LookupString9() );
        }

        // The hash and reason are taken from the load as given, even for a load that succeeded.
        return NewResults( options ?? new IdsCheckOptions(), load.Sha256, IdsFileStatus.Refused, load.RefusalReason );
    }

    private static IdsResults NewResults( IdsCheckOptions options, string sha, IdsFileStatus status, string reason )
    {
        return new IdsResults
        {
            Source = options.Source,
            IdsVersion = options.IdsVersion,
            IdsSha256 = sha,
            EngineVersion = StringTable.LookupString10(),
            FileStatus = status,
            FileReason = reason
        };
    }
}

/// <summary>The limits a file is loaded and checked under.</summary>
public sealed class IdsLimits
{
    public static readonly IdsLimits Default = new();

    /// <summary>
    /// 1 MiB. The opt-in case rescue may output up to four times this.
    /// </summary>
    public int MaxFileBytes { get; set; } = 1024 * 1024;

    public int MaxSpecifications { get; set; } = 500;

    public int MaxRequirements { get; set; } = 2000;

    public int MaxPatternLength { get; set; } = 4096;

    public int MaxElementsPerSpecification { get; set; } = 100000;
}
