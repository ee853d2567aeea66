/*
 * Turns IDS file checks into audits, rules and findings of a FindingsReport, keeping the
 * report-wide and per-rule tallies in step with every finding added. Merge starts from the server
 * report, or from an empty one, and hands each check to the file-level Append. That Append either
 * records a single no-data rule for a file that was not checked, or pairs each specification with
 * its result. The specification-level Append then groups failing elements per requirement by CAD
 * mapping, parent element and class certainty, and a local Add writes each finding. Audit ids come
 * from list positions, so Merge and Notes must get the checks in the same order for notes to match
 * audits.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Caltania.Bim.Findings.V2;
using Caltania.Bim.Ids;
using Caltania.Bim.Ids.Cad;
using Caltania.Bim.Ids.V1;
using SEngine = Resources.StringTable;

namespace Caltania.Bim.Presentation.Ids
{
    /// <summary>
    /// Presents an IDS check as findings, one rule per specification.
    /// </summary>
    public static class IdsFindings
    {
        /// <summary>The most elements named for one finding.</summary>
        public const int ElementsPerFinding = 100;

        /// <summary>The audit of one checked file.</summary>
        public static string AuditId(int index) => SEngine.IdsAuditId() + (index + 1).ToString(CultureInfo.InvariantCulture);

        /// <summary>Whether an audit checks an information delivery specification.</summary>
        public static bool IsIdsAudit(string audit) => audit.StartsWith(SEngine.IdsAuditId(), StringComparison.Ordinal);

        /// <summary>
        /// Builds on server.Clone() when a server report is given, otherwise on a new report with
        /// an empty summary. Each check is appended under AuditId(index), so the first check gets
        /// the audit id ending in 1.
        /// </summary>
        public static FindingsReport Merge(FindingsReport server, IReadOnlyList<IdsFileCheck> checks, UiStrings strings)
        {
            FindingsReport merged = server?.Clone() ?? new FindingsReport { Summary = new ReportSummary() };
            // The Append methods increment Summary counters directly, so a report whose Summary is
            // null must get one before any check is appended.
            merged.Summary ??= new ReportSummary();
            for (var index = 0; index < checks.Count; index++)
            {
                Append(merged, AuditId(index), checks[index], strings);
            }

            return merged;
        }

        /// <summary>The line shown above the list, naming the file that was checked.</summary>
        public static string Note(IdsFileCheck check, UiStrings strings)
        {
            // A local file is named with its hash cut down by Short. A repository file is named
            // with its version, or with the unversioned-head text when the version is empty.
            var note = check.File.Source == IdsSource.Local
                ? strings.Format(SEngine.IdsCheckedLocal(), check.File.Name, Short(check.Results.IdsSha256))
                : strings.Format(SEngine.IdsCheckedRepository(), check.File.Name,
                    check.File.Version.Length > 0 ? check.File.Version : SEngine.UnversionedHead());

            // Only warnings whose code equals the catalog-refreshed code add to the note, each one
            // adding its own count. Every other warning code is ignored here.
            foreach (var warning in check.Warnings)
            {
                if (warning.Code == SEngine.IdsCatalogRefreshed())
                {
                    note += SEngine.ResourceString21() + strings.Format(SEngine.IdsWarningCatalogRefreshed(), warning.Count);
                }
            }

            IReadOnlyList<SpecificationResult> verdicts = check.Results.Specifications;
            // Counts the specifications whose schema does not match. For example, 2 mismatches
            // among 10 specifications give a note part built from 2 and 10.
            var unsupported = verdicts.Count(verdict => !verdict.SchemaMatches);
            // The skipped count is added only for a file that was actually checked. For any other
            // file status the note keeps just the file line and warnings.
            if (check.Results.FileStatus == IdsFileStatus.Checked && unsupported > 0)
            {
                note += SEngine.ResourceString21() + strings.Format(SEngine.IdsSkippedUnsupported(), unsupported, verdicts.Count);
            }

            return note;
        }

        /// <summary>A recorded reason as written: the known one, translated; another by its own text.</summary>
        public static string ReasonText(string code, UiStrings strings)
        {
            // A null or empty code is returned as it is, so null in gives null out.
            if (string.IsNullOrEmpty(code))
            {
                return code;
            }

            // A code with its own translation key gives the translated text followed by the raw
            // code, wrapped between the OpenParenthesis and ResourceString111 strings.
            var key = UiKeys.ForIdsReason(code);
            // Without its own key, a code starting with the not-checked prefix falls back to the
            // generic not-checked translation, if one exists. Otherwise the raw code is returned
            // untranslated.
            return strings.Has(key) ? strings[key] + SEngine.OpenParenthesis() + code + SEngine.ResourceString111()
                 : code.StartsWith(SEngine.NotCheckedPrefix(), StringComparison.Ordinal) && strings.Has(SEngine.NotCheckedTag())
                     ? strings[SEngine.NotCheckedTag()] + SEngine.OpenParenthesis() + code + SEngine.ResourceString111()
                     : code;
        }

        /// <summary>The note of each checked file, by its audit, for the saved report.</summary>
        public static IReadOnlyDictionary<string, string> Notes(IReadOnlyList<IdsFileCheck> checks, UiStrings strings)
        {
            // Keyed by the same positional AuditId as Merge uses, so each note lands on the audit
            // created for the same check.
            var notes = new Dictionary<string, string>(StringComparer.Ordinal);
            for (var index = 0; index < checks.Count; index++)
            {
                notes[AuditId(index)] = Note(checks[index], strings);
            }

            return notes;
        }

        /// <summary>
        /// The audit summary is added before the file status is tested, so each check yields
        /// exactly one audit, including a file that could not be read.
        /// </summary>
        private static void Append(FindingsReport report, string audit, IdsFileCheck check, UiStrings strings)
        {
            var summary = new AuditSummary { Id = audit, Title = strings.Format(SEngine.IdsCheckTitle(), check.File.Name), Status = AuditStatus.Active };
            report.Audits.Add(summary);
            var document = check.Document;

            // A missing document or an unchecked file becomes one rule with the file-rule suffix
            // and one NoData finding of count 1. RulesTotal and NoData each go up by one,
            // RulesChecked does not, and no specification is visited.
            if (document == null || check.Results.FileStatus != IdsFileStatus.Checked)
            {
                var unreadable = strings.Format(SEngine.IdsRuleNotChecked(), ReasonText(check.Results.FileReason, strings));
                report.Rules.Add(new RuleSummary { Id = audit + SEngine.FileRuleSuffix(), Audit = audit, Title = check.File.Name, NotCheckedReason = unreadable });
                report.Findings.Add(new Finding
                {
                    RuleId = audit + SEngine.FileRuleSuffix(), Audit = audit,
                    Outcome = Outcome.NoData, Title = check.File.Name, Message = unreadable, Count = 1
                });
                summary.Rules = 1;
                report.Summary.RulesTotal++;
                report.Summary.NoData++;
                return;
            }

            // Indexes found values by specification index and element key for the lookup in Add. A
            // later match with the same pair overwrites an earlier one.
            var found = new Dictionary<(int Specification, string Key), ElementFound>();
            foreach (var match in check.Found.Elements)
            {
                found[(match.Specification, match.Key)] = match;
            }

            // Specifications and results are paired by position, and only the shorter list's
            // length is used. For example, 5 specifications with 4 results give 4 rules, and the
            // fifth specification is ignored.
            var count = Math.Min(document.Specifications.Count, check.Results.Specifications.Count);
            summary.Rules = count;
            for (var index = 0; index < count; index++)
            {
                Append(report, audit, document.Specifications[index], check.Results.Specifications[index],
                    check.Labels, found, strings, check.Provenance);
            }
        }

        /// <summary>
        /// Adds one rule per specification and counts it in RulesTotal, then writes findings in
        /// stages. Any stage may return early, and only the path that reaches the end sets the
        /// rule's Ok count.
        /// </summary>
        private static void Append(FindingsReport report, string audit, IdsSpecification specification, SpecificationResult verdict,
            IReadOnlyDictionary<string, IdsElementLabel> labels, Dictionary<(int Specification, string Key), ElementFound> found,
            UiStrings strings, CadProvenance provenance = null)
        {
            // The rule id uses the zero-based specification index. The fallback title is
            // one-based: a nameless specification with Index 0 is titled with 1.
            var rule = audit + SEngine.RuleTag() + specification.Index.ToString(CultureInfo.InvariantCulture);
            var title = specification.Name.Trim().Length > 0 ? specification.Name.Trim() : strings.Format(SEngine.IdsRuleTitle(), specification.Index + 1);
            var summary = new RuleSummary { Id = rule, Audit = audit, Title = title, Checked = verdict.ApplicableCount };
            report.Rules.Add(summary);
            report.Summary.RulesTotal++;

            // When applicability could not be evaluated, the rule gets one NoData finding with no
            // elements, so Add counts it as 1. The method returns before any requirement is looked
            // at and before Ok is set.
            if (verdict.Applicability.Status != ConditionStatus.Checked)
            {
                summary.NotCheckedReason = strings.Format(SEngine.IdsApplicabilityRuleNotChecked(),
                    strings[SEngine.IdsAppliesTo()], ReasonText(verdict.Applicability.Reason, strings));
                Add(Outcome.NoData, summary.NotCheckedReason, []);
                return;
            }

            // RulesChecked counts only specifications that apply to at least one element. With no
            // applicable elements and a schema mismatch, the rule is marked not checked but
            // processing continues.
            if (verdict.ApplicableCount > 0)
            {
                report.Summary.RulesChecked++;
            }
            else if (!verdict.SchemaMatches)
            {
                summary.NotCheckedReason = strings[SEngine.IdsMembersNotChecked()];
            }

            // A required specification that matched nothing gets one Violated finding of count 1.
            // Processing does not stop here.
            if (specification.Cardinality == IdsCardinality.Required && verdict.ApplicableCount == 0)
            {
                Add(Outcome.Violated, strings[SEngine.IdsElementsUnmatched()], []);
            }

            // For a prohibited specification, every applicable element goes into a single Violated
            // finding and the method returns. Its requirements are not evaluated and the rule's Ok
            // stays unset.
            if (specification.Cardinality == IdsCardinality.Prohibited && verdict.ApplicableCount > 0)
            {
                IReadOnlyList<ElementResult> present = verdict.Elements.ToList();
                Add(Outcome.Violated, strings[SEngine.IdsElementsPresent()], present);
                return;
            }

            // The missing set holds keys of elements that fail at least one requirement. The
            // uncertain set holds keys that could not be settled. Both sets exclude elements from
            // the Ok count at the end.
            var missing = new HashSet<string>(StringComparer.Ordinal);
            var uncertain = new HashSet<string>(StringComparer.Ordinal);
            // Requirements and their results are paired by position, stopping at the shorter of
            // the two lists.
            for (var index = 0; index < specification.Requirements.Count && index < verdict.Requirements.Count; index++)
            {
                var requirement = specification.Requirements[index];
                (var described, var missingLabel) = DescribeRequirement(requirement, strings);
                // An unevaluated requirement adds a NoData finding and marks every element
                // uncertain. That means no element of this specification can count as Ok.
                if (verdict.Requirements[index].Status != ConditionStatus.Checked)
                {
                    Add(Outcome.NoData,
                        strings.Format(SEngine.IdsApplicabilityRuleNotChecked(), described, ReasonText(verdict.Requirements[index].Reason, strings)), []);
                    uncertain.UnionWith(verdict.Elements.Select(element => element.Key));
                    continue;
                }

                // Failures are split by outcome: an Empty outcome goes to blank, and any other
                // failing outcome goes to absent. The two lists get different messages below.
                var blank = new List<ElementResult>();
                var absent = new List<ElementResult>();
                foreach (var element in verdict.Elements)
                {
                    // An element with fewer outcomes than requirements is skipped for this
                    // requirement. It is neither missing nor uncertain and can still count as Ok.
                    if (index >= element.Outcomes.Count)
                    {
                        continue;
                    }

                    var outcome = element.Outcomes[index];
                    // The verdict depends on both the outcome and the requirement's cardinality. A
                    // Pass, or any verdict other than Fail and Unsupported, records nothing.
                    switch (IdsVerdicts.Of(outcome, requirement.Cardinality))
                    {
                        case IdsVerdict.Fail:
                            (outcome == RequirementOutcome.Empty ? blank : absent).Add(element);
                            missing.Add(element.Key);
                            break;
                        case IdsVerdict.Unsupported:
                            uncertain.Add(element.Key);
                            break;
                    }
                }

                // A name comes back only when provenance exists and the requirement is an
                // attribute facet with a simple name. Otherwise the review step below is skipped.
                var attributeName = GetAttributeName(provenance, requirement);
                if (attributeName != null)
                {
                    // Passing elements whose CAD attribute source has a non-empty EmptyFirst are
                    // grouped by that value, and each group becomes one Review finding. For
                    // example, two elements with "A" and one with "B" give two Review findings of
                    // 2 and 1 elements, and all three become uncertain.
                    foreach (var subject in verdict.Elements
                                 .Where(element => index < element.Outcomes.Count
                                                   && IdsVerdicts.Of(element.Outcomes[index], requirement.Cardinality) == IdsVerdict.Pass
                                                   && provenance.DescribeAttribute(element.Key, attributeName)?.EmptyFirst is { Length: > 0 })
                                 .ToList()
                                 .GroupBy(element => provenance.DescribeAttribute(element.Key, attributeName).EmptyFirst, StringComparer.Ordinal))
                    {
                        Add(Outcome.Review,
                            strings.Format(SEngine.IdsEmptyFirstReview(), described, provenance.CadName, IdsWorkbook.SetWord(subject.Key, strings)),
                            subject.ToList(), null, requirement, index);
                        uncertain.UnionWith(subject.Select(element => element.Key));
                    }
                }

                // The missing label is added to the description only when there is no condition
                // line. When a condition line exists, JoinLabel shows it on its own line instead.
                var conditionLine = IdsConditionWords.Line(requirement, strings);
                var condition = missingLabel.Length > 0 && conditionLine.Length == 0
                    ? described + SEngine.ResourceString21() + missingLabel
                    : described;
                // A prohibited requirement uses the forbidden template and any other cardinality
                // uses the missing template, each filled with the same condition text.
                var violation = strings.Format(
                    requirement.Cardinality == IdsCardinality.Prohibited
                        ? SEngine.IdsRequirementsForbidden()
                        : SEngine.IdsRequirementsMissing(),
                    condition);
                // Absent elements get the violation text with no Missing entry. Blank elements get
                // the empty-value text, carry the description as their Missing entry, and take the
                // isEmpty path.
                AddGroupedFindings(absent, violation, null, false);
                AddGroupedFindings(blank, strings.Format(SEngine.IdsRequirementEmpty(), described), described, true);

                // Joins headline, mapping and condition line with the line separator, dropping
                // empty parts. A null mapping and an empty condition line leave only the headline.
                string JoinLabel(string headline, string mapping)
                    => string.Join(SEngine.LineSeparator(),
                        new[] { headline, mapping ?? string.Empty, conditionLine }.Where(part => part.Length > 0));

                // An empty list adds no finding. Otherwise elements are split by how the
                // requirement maps onto CAD parameters, if that can be told, before
                // AddRequirementFindings writes them.
                void AddGroupedFindings(List<ElementResult> elements, string headline, string missingName, bool isEmpty)
                {
                    if (elements.Count == 0)
                    {
                        return;
                    }

                    // For an attribute facet with a simple name, elements are grouped by their
                    // parameter, type-or-instance place and EmptyFirst. The group with a null key
                    // gets the headline without mapping text.
                    if (provenance != null && requirement is IdsAttributeFacet { Name: IdsSimpleValue name })
                    {
                        foreach (var group in elements.GroupBy(element => GetAttributeKey(element, name)))
                        {
                            string mapping = null;
                            if (group.Key is { } key)
                            {
                                var place = strings[key.OnType ? SEngine.IdsParameterOnType() : SEngine.IdsParameterOnInstance()];
                                // A non-empty EmptyFirst selects the template that also names that
                                // value. Otherwise the plain mapped template names only the
                                // parameter, place and attribute.
                                mapping = key.EmptyFirst.Length > 0
                                    ? strings.Format(SEngine.IdsAttributeMappedEmptyFirst(), provenance.CadName,
                                        IdsWorkbook.SetWord(key.EmptyFirst, strings), place, IdsWorkbook.SetWord(key.Parameter, strings), name.Text)
                                    : strings.Format(SEngine.IdsAttributeMapped(), provenance.CadName,
                                        IdsWorkbook.SetWord(key.Parameter, strings), place, name.Text);
                            }

                            AddRequirementFindings(group.ToList(), JoinLabel(headline, mapping), missingName);
                        }

                        return;
                    }

                    // For a property facet whose set and name are both simple values, elements are
                    // grouped by parameter status, parameter name and place. Each group gets its
                    // own mapping line.
                    if (provenance != null
                        && requirement is IdsPropertyFacet { PropertySet: IdsSimpleValue propertySet, BaseName: IdsSimpleValue baseName })
                    {
                        var property = propertySet.Text + SEngine.PropertySeparator() + baseName.Text;
                        foreach (var group in elements.GroupBy(element => GetParameterKey(element, propertySet, baseName)))
                        {
                            // Elements whose property could not be described at all are written
                            // without mapping text.
                            if (group.Key is not { } key)
                            {
                                AddRequirementFindings(group.ToList(), JoinLabel(headline, null), missingName);
                                continue;
                            }

                            var place = strings[key.OnType ? SEngine.IdsParameterOnType() : SEngine.IdsParameterOnInstance()];
                            string mapping;
                            // Written, Empty and parameter-without-mapping each name the CAD
                            // parameter and its place. Any other status, NoMapping included, falls
                            // to the template that names only the property.
                            switch (key.Status)
                            {
                                case CadParameterStatus.Written:
                                    mapping = strings.Format(SEngine.IdsPropertyWritten(), provenance.CadName, key.Parameter, place, property);
                                    break;
                                case CadParameterStatus.Empty:
                                    mapping = strings.Format(SEngine.IdsPropertyEmpty(), provenance.CadName, key.Parameter, place, property);
                                    break;
                                case CadParameterStatus.NoMappingButParameter:
                                    mapping = strings.Format(SEngine.IdsPropertyParameterUnmapped(), provenance.CadName, key.Parameter, place, property);
                                    break;
                                default:
                                    mapping = strings.Format(SEngine.IdsPropertyUnmapped(), property);
                                    break;
                            }

                            // For blank elements whose parameter is empty or exists without a
                            // mapping, the headline becomes the mapped-but-empty text in place of
                            // the plain empty text.
                            var unwritten = isEmpty
                                            && (key.Status == CadParameterStatus.Empty || key.Status == CadParameterStatus.NoMappingButParameter);
                            AddRequirementFindings(group.ToList(),
                                JoinLabel(unwritten ? strings.Format(SEngine.IdsRequirementMappedButEmpty(), described) : headline, mapping),
                                missingName);
                        }

                        return;
                    }

                    // Without provenance, or for any other kind of facet, all elements go out in
                    // one batch with the headline and condition line.
                    AddRequirementFindings(elements, JoinLabel(headline, null), missingName);
                }

                // Elements that are part of a parent go into one finding naming all distinct
                // parents, and the rest into another. For example, 5 elements with parents P, P
                // and Q give a finding of 3 listing P and Q, plus a finding of 2.
                void AddRequirementFindings(List<ElementResult> elements, string headline, string missingName)
                {
                    // Without provenance there are no parents, so everything goes to the single
                    // AddOutcomeFindings call.
                    var parents = provenance == null
                        ? new List<string>()
                        : elements.Select(element => provenance.PartOf(element.Key)).OfType<string>().Distinct(StringComparer.Ordinal).ToList();
                    if (parents.Count > 0)
                    {
                        var within = elements.Where(element => provenance.PartOf(element.Key) != null).ToList();
                        elements = elements.Where(element => provenance.PartOf(element.Key) == null).ToList();
                        AddOutcomeFindings(within,
                            headline + SEngine.LineSeparator() + strings.Format(SEngine.IdsPartOf(), string.Join(SEngine.ListSeparator(), parents)),
                            missingName);
                    }

                    AddOutcomeFindings(elements, headline, missingName);
                }

                // The same headline is written twice at most: certain-class elements as Violated
                // and class-uncertain elements as Review. An empty half adds nothing.
                void AddOutcomeFindings(List<ElementResult> elements, string headline, string missingName)
                {
                    var certain = elements.Where(element => !element.ClassUncertain).ToList();
                    var doubtful = elements.Where(element => element.ClassUncertain).ToList();
                    if (certain.Count > 0)
                    {
                        Add(Outcome.Violated, headline, certain, missingName, requirement, index);
                    }

                    if (doubtful.Count > 0)
                    {
                        Add(Outcome.Review, headline, doubtful, missingName, requirement, index);
                    }
                }
            }

            // Ok counts the elements in neither set. For example, 10 elements with 3 missing and 2
            // uncertain, one key in both, give 6.
            summary.Ok = verdict.Elements.Count(element => !missing.Contains(element.Key) && !uncertain.Contains(element.Key));
            report.Summary.Ok += summary.Ok;
            return;

            (string Parameter, bool OnType, string EmptyFirst)? GetAttributeKey(ElementResult element, IdsSimpleValue name)
            {
                // An element with no attribute source, or one reported as NoMapping, returns a
                // null key. All such elements then share the group written without mapping text.
                var source = provenance.DescribeAttribute(element.Key, name.Text);
                if (source == null || source.Status == CadParameterStatus.NoMapping)
                {
                    return null;
                }

                return (source.Parameter, source.OnType, source.EmptyFirst);
            }

            (CadParameterStatus Status, string Parameter, bool OnType)? GetParameterKey(ElementResult element, IdsSimpleValue propertySet, IdsSimpleValue baseName)
            {
                // Any non-null source is kept whatever its status, so unmapped properties still
                // reach the default mapping template.
                var source = provenance.Describe(element.Key, propertySet.Text, baseName.Text);
                if (source == null)
                {
                    return null;
                }

                return (source.Status, source.Parameter, source.OnType);
            }

            // Count is at least 1, so a finding without elements still counts once. Only the first
            // ElementsPerFinding elements are listed while Count keeps the full size: 250 elements
            // give Count 250 and 100 references.
            void Add(Outcome status, string message, IReadOnlyList<ElementResult> elements,
                string missing = null, IdsFacet requirement = null, int ordinal = -1)
            {
                var finding = new Finding
                {
                    RuleId = rule, Audit = audit, Outcome = status, Title = title, Message = message,
                    Count = Math.Max(1, elements.Count)
                };
                // The Missing entry is recorded only when the caller passes one.
                if (missing != null)
                {
                    finding.Missing.Add(missing);
                }

                foreach (ElementResult element in elements.Take(ElementsPerFinding))
                {
                    ElementReference reference = ElementRef(element, labels);
                    // Found values are looked up only for requirement findings. The lookup uses
                    // the result's specification index together with the element key.
                    if (requirement != null && found.TryGetValue((verdict.Index, element.Key), out ElementFound match))
                    {
                        // The value found for the requirement this finding covers, not the first value of the element.
                        FoundValue value = match.Found.FirstOrDefault(candidate => candidate.Requirement == ordinal);
                        if (value != null)
                        {
                            var text = FoundText(value, requirement, strings);
                            if (text is { Length: > 0 })
                            {
                                // The found text is appended to an existing label after the
                                // subject separator, or becomes the label when there is none.
                                reference.Label = reference.Label.Length > 0 ? reference.Label + SEngine.IdsSubjectSeparator() + text : text;
                            }
                        }
                    }

                    finding.Elements.Add(reference);
                }

                report.Findings.Add(finding);
                // Each finding's count is added to both the report totals and the rule summary
                // under its outcome. Other outcomes are added to neither.
                switch (status)
                {
                    case Outcome.Violated:
                        report.Summary.Violated += finding.Count;
                        summary.Violated += finding.Count;
                        break;
                    case Outcome.Review:
                        report.Summary.Review += finding.Count;
                        summary.Review += finding.Count;
                        break;
                    case Outcome.NoData:
                        report.Summary.NoData += finding.Count;
                        summary.NoData += finding.Count;
                        break;
                }
            }
        }

        /// <summary>
        /// Returns the attribute name only when provenance exists and the requirement names an
        /// attribute by a simple value, and null in every other case.
        /// </summary>
        internal static string GetAttributeName(CadProvenance provenance, IdsFacet requirement)
            => provenance is not null && requirement is IdsAttributeFacet { Name: IdsSimpleValue name }
                ? name.Text : null;

        /// <summary>The finding's rendering of a value found for a requirement.</summary>
        public static string FoundText(FoundValue found, IdsFacet requirement, UiStrings strings)
        {
            // Builds the value text: the value, then the ellipsis if it was truncated, then the
            // unit when one is given.
            var text = found.Value + (found.Truncated ? SEngine.Ellipsis() : string.Empty)
                                   + (found.Unit.Length > 0 ? SEngine.ResourceString21() + found.Unit : string.Empty);
            var dataType = found.DataType.Length > 0 ? SEngine.OpenParenthesis() + found.DataType + SEngine.ResourceString111() : string.Empty;
            switch (found.Kind)
            {
                case FoundKind.Value:
                case FoundKind.Prohibited:
                    // An empty found value returns an empty string, and the caller then leaves the
                    // element's label unchanged.
                    return found.Value.Length > 0 ? strings.Format(SEngine.IdsSubjectValue(), text) + dataType : string.Empty;
                case FoundKind.EmptyValue:
                    return strings[SEngine.IdsSubjectEmpty()];
                case FoundKind.NoValue:
                    return strings[SEngine.IdsSubjectNoValue()];
                case FoundKind.NoPropertySet:
                    return strings[SEngine.IdsSubjectNoPset()];
                case FoundKind.NoProperty:
                    return strings[SEngine.IdsSubjectNoProperty()];
                case FoundKind.DataType:
                    // The expected type comes only from a property facet. Either type falls back
                    // to the question placeholder when unknown, and the value is appended when
                    // there is one.
                    var expected = requirement is IdsPropertyFacet property ? property.DataType : string.Empty;
                    return strings.Format(SEngine.IdsSubjectType(),
                        found.DataType.Length > 0 ? found.DataType : SEngine.Question(),
                        expected.Length > 0 ? expected : SEngine.Question()) +
                           (found.Value.Length > 0 ? SEngine.ListSeparator() + strings.Format(SEngine.IdsSubjectValue(), text) : string.Empty);
                case FoundKind.Class:
                    return strings.Format(SEngine.IdsSubjectClass(), text);
                case FoundKind.PredefinedType:
                    return found.Value.Length > 0
                        ? strings.Format(SEngine.IdsSubjectPredefinedType(), text)
                        : strings[SEngine.IdsSubjectNoPredefinedType()];
                case FoundKind.System:
                    return found.Value.Length > 0
                        ? strings.Format(SEngine.IdsSubjectSystem(), text)
                        : strings[SEngine.IdsSubjectNoSystem()];
                case FoundKind.NotComparable:
                    return strings.Format(SEngine.IdsSubjectNotComparable(),
                        found.DataType.Length > 0 ? found.DataType : SEngine.Question());
                // Any unhandled kind yields empty text, so the element label is not changed.
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// An element without a label entry is shown by its key with its IFC class as label, and no
        /// local ElementId is set.
        /// </summary>
        private static ElementReference ElementRef(ElementResult element, IReadOnlyDictionary<string, IdsElementLabel> labels)
        {
            if (!labels.TryGetValue(element.Key, out IdsElementLabel label))
            {
                return new ElementReference { UniqueId = element.Key, Label = element.IfcClass };
            }

            return new ElementReference { UniqueId = element.Key, ElementId = label.LocalId, Label = label.Label };
        }

        /// <summary>
        /// What one requirement asks, in the reader's language, and the value it asks for.
        /// </summary>
        internal static (string Described, string Missing) DescribeRequirement(IdsFacet requirement, UiStrings strings)
        {
            // The optional marker is appended to the description for an Optional cardinality. The
            // entity facet never gets it.
            var optional = requirement.Cardinality == IdsCardinality.Optional ? strings[SEngine.IdsOptional()] : string.Empty;
            switch (requirement)
            {
                // For an entity, the missing part is the predefined type when one is set, and
                // empty text otherwise.
                case IdsEntityFacet entity:
                    return (strings.Format(SEngine.IdsAttributeEntity(), DescribeValue(entity.Name)),
                        entity.PredefinedType is { } type ? strings.Format(SEngine.IdsAttributeEntityPredef(), DescribeValue(type)) : string.Empty);
                case IdsAttributeFacet attribute:
                    return (strings.Format(SEngine.IdsRequiredAttribute(), DescribeValue(attribute.Name)) + optional,
                        Value(attribute.Value));
                case IdsPropertyFacet property:
                    var dataType = property.DataType.Length > 0 ? SEngine.OpenParenthesis() + property.DataType + SEngine.ResourceString111() : string.Empty;
                    return (strings.Format(SEngine.IdsRequiredProperty(), DescribeValue(property.PropertySet), DescribeValue(property.BaseName)) + optional,
                        Value(property.Value) + dataType);
                case IdsClassificationFacet classification:
                    return (strings.Format(SEngine.IdsRequiredClassification(), classification.System is { } system ? DescribeValue(system) : SEngine.IdsAnyWord()) + optional,
                        Value(classification.Value));
                case IdsMaterialFacet material:
                    return (strings[SEngine.IdsRequiredMaterial()] + optional, Value(material.Value));
                case IdsPartOfFacet partOf:
                    return (strings.Format(SEngine.IdsContainer(), DescribeValue(partOf.Entity.Name)) + optional,
                        partOf.Relation.Length > 0 ? SEngine.Space() + partOf.Relation + SEngine.ResourceString111() : string.Empty);
            }

            // Any facet type not matched above is described by its Kind name with no missing part.
            return (requirement.Kind.ToString(), string.Empty);
        }

        /// <summary>
        /// A simple value is prefixed with the with-word, a restriction is described without a
        /// prefix, and null gives empty text.
        /// </summary>
        private static string Value(IdsValue value) => value switch
        {
            null => string.Empty,
            IdsSimpleValue simple => SEngine.IdsWith() + simple.Text,
            _ => DescribeValue(value)
        };

        /// <summary>
        /// Only simple values and restrictions produce text. Null or any other value type gives an
        /// empty string.
        /// </summary>
        internal static string DescribeValue(IdsValue value) => value switch
        {
            IdsSimpleValue simple => simple.Text,
            IdsRestriction restriction => Restriction(restriction),
            _ => string.Empty
        };

        /// <summary>A restriction as read: the set, then each bound that was present, joined.</summary>
        private static string Restriction(IdsRestriction restriction)
        {
            // Parts follow a fixed order: enumeration, patterns, then the bounds and lengths. For
            // example, MinInclusive "0" and MaxExclusive "10" give the at-least part and the
            // less-than part, joined with the list separator.
            var parts = new List<string>();
            if (restriction.Enumeration.Count > 0)
            {
                parts.Add(SEngine.OneOf() + string.Join(SEngine.IdsOrWord(), restriction.Enumeration) + SEngine.CloseParenthesis());
            }

            // A pattern is shown by a readable example when IdsConditionWords can produce one, and
            // by its raw pattern text otherwise.
            parts.AddRange(restriction.Patterns.Select(pattern => IdsConditionWords.Example(pattern) is { } example
                ? SEngine.IdsMatchingExample() + example + SEngine.ExampleClose()
                : SEngine.IdsMatchingPattern() + pattern));
            if (restriction.MinInclusive.Length > 0)
            {
                parts.Add(SEngine.IdsAtLeast() + restriction.MinInclusive);
            }

            if (restriction.MinExclusive.Length > 0)
            {
                parts.Add(SEngine.IdsGreaterThan() + restriction.MinExclusive);
            }

            if (restriction.MaxInclusive.Length > 0)
            {
                parts.Add(SEngine.IdsAtMost() + restriction.MaxInclusive);
            }

            if (restriction.MaxExclusive.Length > 0)
            {
                parts.Add(SEngine.IdsLessThan() + restriction.MaxExclusive);
            }

            if (restriction.Length.Length > 0)
            {
                parts.Add(SEngine.IdsWithLength() + restriction.Length);
            }

            if (restriction.MinLength.Length > 0)
            {
                parts.Add(SEngine.IdsAtLeastLength() + restriction.MinLength);
            }

            if (restriction.MaxLength.Length > 0)
            {
                parts.Add(SEngine.IdsAtMostLength() + restriction.MaxLength);
            }

            return string.Join(SEngine.ListSeparator(), parts);
        }

        /// <summary>
        /// A hash longer than 12 characters is cut to its first 12 and followed by the ellipsis, so
        /// a 64-character digest shows 12 characters. A hash of 12 characters or fewer is returned
        /// unchanged.
        /// </summary>
        private static string Short(string hash) => hash.Length > 12 ? hash.Remove(12) + SEngine.Ellipsis() : hash;
    }
}
