/*
 * Turns a list of checked IDS files into worksheets. Tables walks every file and specification and
 * builds one table per specification, with one row per applicable element and requirement. A file
 * that could not be checked gets a single placeholder table instead. Sheets then puts an overview
 * sheet first, the optional cover sheet second, and the per-specification sheets after them. The
 * ten cells of each row line up with Header, and Tables reads the verdict back from the tenth cell
 * to adjust the specification's verdict. IfcSource uses the CAD provenance to tell where in the
 * model each checked value lives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caltania.Bim.Ids;
using Caltania.Bim.Ids.Cad;
using Caltania.Bim.Ids.V1;
using Caltania.Bim.Presentation.Norms;

namespace Caltania.Bim.Presentation.Ids;

/// <summary>Checked files' results as worksheets: an overview, an optional cover, then one sheet per specification.</summary>
public static class IdsWorkbook
{
    /// <summary>
    /// Builds every sheet from Tables, so sheet content and the table-only export stay the same.
    /// Sheet names are the specification's 1-based position plus its title. With several files the
    /// 1-based file number is put in front, so the file at index 1 and specification at index 2
    /// titled Walls becomes "2-3 Walls", and a lone file gives "3 Walls".
    /// </summary>
    public static IReadOnlyList<XlsxSheet> Sheets(IReadOnlyList<IdsFileCheck> checks, UiStrings strings, ReportHeader? header = null)
    {
        IReadOnlyList<IdsTable> tables = Tables(checks, strings);

        // One overview row per table, then one sheet per specification.
        var overview = new List<IReadOnlyList<object>>();
        var specifications = new List<XlsxSheet>();
        foreach (IdsTable table in tables)
        {
            // A null specification marks a file that was not checked. It gets an overview line
            // with no specification, zero counts and the reason text as verdict, but no sheet of
            // its own.
            if (table.Specification is null)
            {
                overview.Add([table.File, string.Empty, 0, 0, table.Verdict]);
                continue;
            }

            overview.Add([table.File, table.Specification, table.Applicable, table.Failing, table.Verdict]);
            // Numbered so that sheet names stay apart.
            string prefix = checks.Count > 1 ? (table.FileIndex + 1).ToString(System.Globalization.CultureInfo.InvariantCulture) + "-" : string.Empty;
            specifications.Add(new XlsxSheet(
                prefix + (table.SpecificationIndex + 1).ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + table.Specification,
                table.Header, table.Rows));
        }
        // Inserted only after the loop, so the overview lands at index 0. Its five header cells
        // match the five values of each overview row.
        specifications.Insert(0, new XlsxSheet(
            strings[UiStrings.IdsOverviewSheet],
            [strings[UiStrings.IdsColFile], strings[UiStrings.IdsSpecification], strings[UiStrings.IdsCountApplicable],
                strings[UiStrings.IdsCountFailing], strings[UiStrings.Verdict]],
            overview));

        if (header is not null)
        {
            // The cover goes between the overview and the specification sheets; without a header
            // there is no cover and the specification sheets start at index 1.
            specifications.Insert(1, Cover(checks, strings, header));
        }
        return specifications;
    }

    /// <summary>The tables without worksheet written around them, so other formats can reuse them.</summary>
    /// <param name="strings">The UI strings.</param>
    /// <param name="checks">The checked files.</param>
    public static IReadOnlyList<IdsTable> Tables(IReadOnlyList<IdsFileCheck> checks, UiStrings strings)
    {
        // One table per checked specification, in file order and then specification order;
        // FileIndex and SpecificationIndex keep the positions that Sheets uses for naming.
        var tables = new List<IdsTable>();
        for (int f = 0; f < checks.Count; f++)
        {
            IdsFileCheck file = checks[f];
            IdsDocument? document = file.Document;
            // A file without a parsed document, or with any status other than Checked, yields one
            // table with SpecificationIndex -1, a null title, zero counts, the file's reason as
            // verdict, and an empty header and rows.
            if (document is null || file.Results.FileStatus != IdsFileStatus.Checked)
            {
                tables.Add(new IdsTable(f, file.File.Name, -1, null, 0, 0,
                    IdsFindings.ReasonText(file.Results.FileReason, strings), Array.Empty<string>(),
                    Array.Empty<IReadOnlyList<object>>()));
                continue;
            }

            // Keyed by specification index and element key. ToDictionary throws if two found
            // entries share the same pair.
            Dictionary<(int, string), ElementFound> found = file.Found.Elements
                .ToDictionary(e => (e.Specification, e.Key), e => e);

            // Runs only to the shorter of the two lists, so a specification without a result, or a
            // result without a specification, gets no table.
            for (int s = 0; s < Math.Min(document.Specifications.Count, file.Results.Specifications.Count); s++)
            {
                IdsSpecification specification = document.Specifications[s];
                SpecificationResult result = file.Results.Specifications[s];
                // A blank or whitespace-only name falls back to a numbered title, so an unnamed
                // third specification is formatted with 3.
                string title = specification.Name.Trim().Length > 0 ? specification.Name.Trim() : strings.Format(UiStrings.IdsSpecificationFallback, s + 1);
                List<IReadOnlyList<object>> rows = Rows(file, specification, result, found, strings, out int reportable);
                // A pass with zero applicable elements is reported as undetermined, so a
                // specification that matched nothing never shows as passed.
                string verdict = IdsVerdicts.Of(specification, result) switch
                {
                    IdsVerdict.Pass when result.ApplicableCount == 0 => strings[UiStrings.IdsVerdictUndetermined],
                    IdsVerdict.Pass => strings[UiStrings.IdsVerdictPass],
                    IdsVerdict.Fail => strings[UiStrings.IdsVerdictFail],
                    _ => strings[UiStrings.IdsVerdictUndetermined],
                };
                // The tenth cell of every row is the verdict string written by Row. One Uncertain
                // row downgrades a Pass to Uncertain for the whole specification.
                if (verdict == strings[UiStrings.IdsVerdictPass] && rows.Any(r => (string)r[9] == strings[UiStrings.IdsVerdictUncertain]))
                {
                    verdict = strings[UiStrings.IdsVerdictUncertain];
                }

                // A specification that applied to nothing says why, or every sheet would look empty alike.
                if (rows.Count == 0)
                {
                    // The reason row puts its text in the seventh cell, the requirement column,
                    // and repeats the specification verdict in the tenth. When NothingChecked
                    // returns empty, the table stays without rows.
                    string why = NothingChecked(result, strings);
                    if (why.Length > 0)
                    {
                        rows.Add([string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, why, string.Empty, string.Empty, verdict]);
                    }
                }
                // The failing count is the number of distinct flagged elements that Rows reports,
                // not the number of failing rows.
                tables.Add(new IdsTable(f, file.File.Name, s, title,
                    result.ApplicableCount, reportable, verdict, Header(file, strings), rows));
            }
        }
        return tables;
    }

    /// <summary>Writes the checked files as one xlsx file.</summary>
    /// <param name="strings">The UI strings.</param>
    /// <param name="checks">The checked files.</param>
    public static byte[] Write(IReadOnlyList<IdsFileCheck> checks, UiStrings strings, ReportHeader? header = null) => XlsxWriter.Write(Sheets(checks, strings, header));

    /// <summary>Why a specification applied to nothing, empty when it did and the table is simply empty of rows.</summary>
    /// <param name="specification">The specification.</param>
    /// <param name="strings">The UI strings.</param>
    private static string NothingChecked(SpecificationResult specification, UiStrings strings)
    {
        // An applicability guard that could not be evaluated explains why. Otherwise the text is
        // only given when zero elements applied.
        if (specification.Applicability.Status != ConditionStatus.Checked)
        {
            return strings.Format(UiStrings.IdsGuardUndetermined, strings[UiStrings.IdsApplicabilityLabel], IdsFindings.ReasonText(specification.Applicability.Reason, strings));
        }
        return specification.ApplicableCount == 0 ? strings[UiStrings.IdsNothingApplicable] : string.Empty;
    }

    /// <summary>Turns a specification's elements into sheet rows, one per element and requirement.</summary>
    /// <param name="found">What each element was checked against, and where.</param>
    /// <param name="file">The checked file, carrying the parameter mapping.</param>
    private static List<IReadOnlyList<object>> Rows(
        IdsFileCheck file, IdsSpecification specification, SpecificationResult result,
        Dictionary<(int, string), ElementFound> found, UiStrings strings, out int reportable)
    {
        var rows = new List<IReadOnlyList<object>>();
        // Element keys that failed, compared ordinally. An element failing three requirements
        // still counts once towards the failing total.
        var flagged = new HashSet<string>(StringComparer.Ordinal);
        foreach (ElementResult element in result.Elements)
        {
            // The label is optional; without one, Row leaves the id, GlobalId and name cells empty
            // and takes the class from the result.
            IdsElementLabel? label = file.Labels.TryGetValue(element.Key, out IdsElementLabel? l) ? l : null;
            // A specification without requirements gives one row per applicable element. Under
            // Prohibited cardinality every such element fails and is flagged; otherwise it passes.
            if (specification.Requirements.Count == 0)
            {
                bool prohibited = specification.Cardinality == IdsCardinality.Prohibited;
                if (prohibited)
                {
                    flagged.Add(element.Key);
                }
                rows.Add(Row(string.Empty, string.Empty, string.Empty, string.Empty,
                    strings[prohibited ? UiStrings.IdsVerdictFail : UiStrings.IdsVerdictPass], element, label));
                continue;
            }

            // Bounded by both requirement lists, so requirements without a result produce no row.
            for (int r = 0; r < specification.Requirements.Count && r < result.Requirements.Count; r++)
            {
                IdsFacet facet = specification.Requirements[r];
                (string kind, string requirement) = IdsFindings.DescribeRequirement(facet, strings);
                string wordsRule = IdsConditionWords.Line(facet, strings);
                // The readable condition line is preferred; the described requirement is used only
                // when that line is empty.
                string rule = wordsRule.Length > 0 ? wordsRule : requirement;

                string verdict;
                string foundText = string.Empty;
                // An unchecked requirement, or an element with fewer outcomes than requirements,
                // yields Undetermined with nothing in the found column.
                if (result.Requirements[r].Status != ConditionStatus.Checked || r >= element.Outcomes.Count)
                {
                    verdict = strings[UiStrings.IdsVerdictUndetermined];
                }
                else switch (IdsVerdicts.Of(element.Outcomes[r], facet.Cardinality))
                {
                    case IdsVerdict.Fail:
                        // An element whose class is uncertain shows Uncertain rather than Fail,
                        // but is still flagged and so still counted as failing.
                        verdict = strings[element.ClassUncertain ? UiStrings.IdsVerdictUncertain : UiStrings.IdsVerdictFail];
                        flagged.Add(element.Key);
                        // Looked up by the result's own Index, not by the loop position. Only the
                        // first found value recorded for this requirement is shown.
                        if (found.TryGetValue((result.Index, element.Key), out ElementFound? shot))
                        {
                            FoundValue? top = shot.Found.FirstOrDefault(v => v.Requirement == r);
                            if (top is not null)
                            {
                                foundText = IdsFindings.FoundText(top, facet, strings);
                            }
                        }
                        break;

                    case IdsVerdict.Pass:
                        // A pass on a mapped attribute whose first candidate parameter was empty
                        // is shown as Uncertain. The break inside the if leaves the switch before
                        // the Pass assignment below, and the Uncertain verdict then downgrades the
                        // specification in Tables.
                        string? set = IdsFindings.GetAttributeName(file.Provenance, facet);
                        if (set is not null)
                        {
                            CadParameterSource? where = file.Provenance?.DescribeAttribute(element.Key, set);
                            if (where?.EmptyFirst is { Length: > 0 })
                            {
                                verdict = strings[UiStrings.IdsVerdictUncertain];
                                foundText = strings[UiStrings.IdsPropertySetWord];
                                break;
                            }
                        }
                        verdict = strings[UiStrings.IdsVerdictPass];
                        break;

                    default:
                        verdict = strings[UiStrings.IdsVerdictUndetermined];
                        break;
                }

                // The source column is computed per requirement, since each facet can map to a
                // different parameter.
                rows.Add(Row(IfcSource(file.Provenance, element.Key, facet, strings), kind, rule, foundText, verdict, element, label));
            }
        }
        // Reported through the out parameter so that Tables gets both the rows and the distinct
        // failing count from one pass.
        reportable = flagged.Count;
        return rows;
    }

    /// <summary>Where in the model the requirement's value is kept; empty when that is not known.</summary>
    /// <param name="provenance">Which parameters map to what, null for a file read from IFC.</param>
    /// <param name="key">The element.</param>
    internal static string IfcSource(CadProvenance? provenance, string key, IdsFacet facet, UiStrings strings)
    {
        // A file read from IFC has no parameter mapping, so no source is shown.
        if (provenance is null)
        {
            return string.Empty;
        }
        // Property facets need both set and name as simple values, and attribute facets a simple
        // name. Part-of facets with an empty or spatial-structure relation map to the system
        // parameter only when one is configured and the entity names a lot level. Restrictions,
        // patterns and other facets give no source.
        CadParameterSource? source = facet switch
        {
            IdsPropertyFacet { PropertySet: IdsSimpleValue set, BaseName: IdsSimpleValue name }
                => provenance.Describe(key, set.Text, name.Text),
            IdsAttributeFacet { Name: IdsSimpleValue name } => provenance.DescribeAttribute(key, name.Text),
            IdsPartOfFacet { Relation: "" or IdsPartFinding.SpatialStructureRelation } p when provenance.SystemParameter.Length > 0
                && IsLotLevel(p) => new CadParameterSource(CadParameterStatus.Written, provenance.SystemParameter, false, strings[UiStrings.IdsLotPart]),
            _ => null,
        };
        if (source is null)
        {
            return string.Empty;
        }
        // Tells whether the value was read from the element's type or from the element itself.
        string scope = strings[source.OnType ? UiStrings.IdsSourceOnType : UiStrings.IdsSourceOnElement];
        string parameter = SetWord(source.Parameter, strings);
        // An empty first parameter takes precedence over the status. The message names that empty
        // parameter with its scope, and the parameter actually used.
        if (source.EmptyFirst.Length > 0)
        {
            return strings.Format(UiStrings.IdsColumnHasNoValue, SetWord(source.EmptyFirst, strings) + " / " + scope + ".", parameter);
        }
        // For example, parameter X read on the type with status Empty gives "X / " plus the
        // on-type word, then the empty-parameter text. Any other status with no parameter name
        // gives an empty cell.
        return source.Status switch
        {
            CadParameterStatus.NoMapping => strings[UiStrings.IdsNoMapping],
            CadParameterStatus.NoMappingButParameter => parameter + " / " + scope + ". " + strings[UiStrings.IdsNoMapping],
            CadParameterStatus.Empty => parameter + " / " + scope + ". " + strings[UiStrings.IdsParameterEmpty],
            _ when source.Parameter.Length == 0 => string.Empty,
            _ => parameter + " / " + scope + ".",
        };
    }

    /// <summary>Replaces the known parameter names with readable words.</summary>
    internal static string SetWord(string parameter, UiStrings strings) => parameter switch
    {
        CadProvenance.ElementPropertiesParameter => strings[UiStrings.IdsPropertySetWord],
        CadProvenance.SchemeParameter => strings[UiStrings.IdsSchemeSetWord],
        CadProvenance.GuidParameter => strings[UiStrings.IdsGuidSetWord],
        CadProvenance.TypePropertiesParameter => strings[UiStrings.IdsTypePropertySetWord],
        _ => parameter,
    };

    /// <summary>Whether the part-of facet's entity names one of the known levels.</summary>
    private static bool IsLotLevel(IdsPartOfFacet partOf)
    {
        // A simple value gives one name and a restriction gives its enumeration. Any other value
        // gives no names, so the facet is not treated as a lot level.
        IReadOnlyList<string> names = partOf.Entity.Name switch
        {
            IdsSimpleValue simple => [simple.Text],
            IdsRestriction restriction => restriction.Enumeration,
            _ => Array.Empty<string>(),
        };
        // Each name is upper-cased before matching, so "uri" matches URI; one match in an
        // enumeration is enough.
        return names.Any(n => n.ToUpperInvariant() is "URI" or "KEYNOTE" or "Keynote" or "Категория");
    }

    /// <summary>One row's values, aligned to the columns of <see cref="Header"/>.</summary>
    private static object[] Row(string source, string kind, string rule, string found, string verdict, ElementResult result, IdsElementLabel? label) =>
    [
        label?.LocalId ?? string.Empty,
        result.Key,
        label?.GlobalId ?? string.Empty,
        (label?.IfcClass is { Length: > 0 } ifc ? ifc : result.IfcClass),
        label?.Label ?? string.Empty,
        source,
        kind,
        rule,
        found,
        verdict,
    ];

    /// <summary>The cover sheet: model, when the check ran, the version, and each file's digest and note.</summary>
    private static XlsxSheet Cover(IReadOnlyList<IdsFileCheck> checks, UiStrings strings, ReportHeader header)
    {
        var lines = new List<IReadOnlyList<object>>();
        // The model line is skipped when the name is null or empty, while the run time is always
        // written.
        if (header.ModelName is { Length: > 0 } model)
        {
            lines.Add([strings[UiStrings.RunModelLabel], model]);
        }
        lines.Add([strings[UiStrings.RunTimeLabel], LocalReportDocument.IsoTime(header.CreatedAt)]);
        if (header.VersionText is { Length: > 0 } version)
        {
            lines.Add([strings[UiStrings.VersionLabel], version]);
        }
        // Notes are computed once for all files and then looked up per file below.
        IReadOnlyDictionary<string, string> notes = IdsFindings.Notes(checks, strings);
        for (int i = 0; i < checks.Count; i++)
        {
            // Every file gets a line with its name and the SHA-256 digest of its IDS content, even
            // when it could not be checked.
            lines.Add([strings[UiStrings.IdsColFile] + ": " + checks[i].File.Name, strings[UiStrings.IdsFileDigest] + ": " + checks[i].Results.IdsSha256]);
            // The notes are keyed by the file's position.
            if (notes.TryGetValue(IdsFindings.AuditId(i), out string? note) && note.Length > 0)
            {
                lines.Add([checks[i].File.Name, note]);
            }
        }
        // A two-column field and value sheet; its header names the two columns that each line
        // fills.
        return new XlsxSheet(strings[UiStrings.IdsCoverSheet], [strings[UiStrings.IdsCoverField], strings[UiStrings.IdsCoverValue]], lines);
    }

    /// <summary>
    /// Ten columns in the order Row fills them. The source column names the CAD tool from the
    /// provenance and falls back to "CAD" for files without provenance.
    /// </summary>
    private static IReadOnlyList<string> Header(IdsFileCheck file, UiStrings strings) => new List<string>
    {
        strings[UiStrings.IdsColElementId],
        strings[UiStrings.IdsColKey],
        strings[UiStrings.IdsColGuid],
        strings[UiStrings.IdsColIfcClass],
        strings[UiStrings.IdsColName],
        strings.Format(UiStrings.IdsColFoundIn, file.Provenance?.CadName ?? "CAD"),
        strings[UiStrings.IdsColRequirement],
        strings[UiStrings.IdsColRequirementRule],
        strings[UiStrings.IdsColFound],
        strings[UiStrings.Verdict],
    };
}
