using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Caltania.Bim.Ids.V1;
using App.Xml;

namespace Caltania.Bim.Ids
{
    /// <summary>
    /// The public entry point of the IDS engine. Three operations, each returning its outcome
    /// rather than throwing on bad files: <see cref="Load"/> decodes an .ids file into an
    /// immutable document, <see cref="Check"/> evaluates that document against one model, and
    /// <see cref="Refused"/> produces the results of a refused load without evaluating anything.
    /// </summary>
    public static class IdsEngine
    {
        /// <summary>The engine semantics version reported on every results document.</summary>
        public const string Version = "1.0.0";

        /// <summary>
        /// Loads an IDS file. With an auditor, the parsed file's bytes are audited, and a failing
        /// audit or a broken structure is a refusal; the auditor's findings then mark the facets
        /// they name Invalid. Without an auditor the document has no Invalid conditions.
        /// <paramref name="compatibility"/> opts into the non-default recoveries of
        /// <see cref="IdsCompatibility"/>; the default, <see cref="IdsCompatibility.None"/>, is
        /// the strict reader.
        /// </summary>
        public static IdsLoadResult Load(byte[] file, IIdsAuditor auditor = null, IdsLimits limits = null,
            IdsCompatibility compatibility = IdsCompatibility.None)
        {
            if (file == null) throw new ArgumentNullException("file");
            if (limits == null) limits = IdsLimits.Default;

            // The hash is taken before the case patch, so Sha256 always identifies the bytes the
            // caller passed, even when the patched bytes are the ones parsed.
            string fileHash = IdsDocumentParser.ComputeSha256Hex(file);
            var warnings = new List<IdsLoadWarning>();

            // Only files within MaxFileBytes are patched. An oversize file goes to the parser
            // unchanged.
            if ((compatibility & IdsCompatibility.ClassNameCase) != 0 && file.Length <= limits.MaxFileBytes)
            {
                // The output cap is computed as a long, so four times a large MaxFileBytes cannot
                // overflow int. With the default 1 MiB, the cap is 4 MiB.
                var fixedUp = XmlTextPatcher.PatchDocument(file, limits.MaxFileBytes * 4L);
                // Item2 is the number of fixes. The bytes are replaced and a warning is recorded
                // only when at least one fix was made.
                if (fixedUp.Item2 > 0)
                {
                    file = fixedUp.Item1;
                    warnings.Add(new IdsLoadWarning("ClassNameCaseFixed", fixedUp.Item2));
                }
            }

            // The parser gets the possibly patched bytes but the original hash.
            var built = IdsDocumentParser.ParseDocument(file, limits, fileHash);
            var document = built.Item1;
            var reason = built.Item2;
            // A null document is a refusal. The parser's reason is returned, and any patch warning
            // still travels with it.
            if (document == null)
            {
                return new IdsLoadResult(null, fileHash, reason, warnings);
            }

            if (auditor != null)
            {
                IdsAuditReport bytesReport;
                try
                {
                    // The auditor sees the same bytes the parser read. Finding lines are compared
                    // with the specification and facet line ranges taken from those bytes.
                    bytesReport = auditor.Audit(file);
                }
                catch (Exception ex)
                {
                    // Out-of-memory still propagates. Any other auditor exception becomes a
                    // refusal, not a crash.
                    if (ex is OutOfMemoryException) throw;
                    return new IdsLoadResult(
                        null, fileHash, "The bundled structural audit failed; the file is refused for safety.", warnings);
                }
                if (bytesReport.StructureBroken)
                {
                    return new IdsLoadResult(
                        null, fileHash,
                        "The bundled structural audit rejected the file: its XML is not a data-free IDS 1.0 document.",
                        warnings);
                }
                // Findings are attached before the document is returned, so callers never see it
                // without its Invalid marks.
                AttachFindings(document, bytesReport);
            }
            // An empty reason marks a successful load.
            return new IdsLoadResult(document, fileHash, string.Empty, warnings);
        }

        /// <summary>
        /// Marks Invalid the facets that structural audit findings fall within. A finding outside
        /// every specification is ignored; one inside a specification but outside all of its
        /// facets marks all its requirements, or its applicability when it has no requirements.
        /// </summary>
        private static void AttachFindings(IdsDocument document, IdsAuditReport report)
        {
            foreach (var finding in report.Findings)
            {
                string section = "/ids:ids/ids:specifications/ids:specification[@ifc:location="
                    + finding.Code.ToString(CultureInfo.InvariantCulture);
                // Line ranges are inclusive at both ends. The first specification containing the
                // finding's line takes it.
                var specification = document.Specifications.FirstOrDefault(
                    s => finding.Line >= s.Line && finding.Line <= s.EndLine);
                if (specification == null) continue;

                // The first facet, requirements before applicability, whose lines contain the finding.
                var hit = specification.Requirements.Concat(specification.Applicability)
                    .FirstOrDefault(f => finding.Line >= f.Line && finding.Line <= f.EndLine);
                if (hit != null)
                {
                    hit.SetStatus(ConditionStatus.Invalid, section);
                    continue;
                }
                // The line is inside the specification but in no facet: tag its facets.
                if (specification.Requirements.Count > 0)
                {
                    // Every requirement is marked, since the finding cannot be placed on one
                    // facet.
                    foreach (var facet in specification.Requirements) facet.SetStatus(ConditionStatus.Invalid, section);
                }
                else
                {
                    // This runs only when the specification has no requirements.
                    foreach (var facet in specification.Applicability) facet.SetStatus(ConditionStatus.Invalid, section);
                }
            }
        }

        /// <summary>
        /// Checks a loaded document against one model's view, one result per specification in
        /// file order. Options default to a new <see cref="IdsCheckOptions"/>.
        /// </summary>
        public static IdsResults Check(IdsDocument document, ModelView model, IdsCheckOptions options = null,
            IdsFoundValues found = null)
        {
            if (document == null) throw new ArgumentNullException("document");
            if (model == null) throw new ArgumentNullException("model");
            if (options == null) options = new IdsCheckOptions();

            // The model is indexed once per call and shared by every specification.
            var context = new SpecificationChecker(new ModelIndex(model), options.Limits, found);
            // The results carry the document's hash, which is the hash of the caller's original
            // bytes.
            var results = NewResults(options, document.Sha256, IdsFileStatus.Checked, string.Empty);
            foreach (var specification in document.Specifications)
            {
                results.Specifications.Add(context.Check(specification));
            }
            return results;
        }

        /// <summary>
        /// The property-scope test for one document, built once: the first argument is a
        /// property set name, the second a property name, and the test holds when any property
        /// facet of the document matches both.
        /// </summary>
        public static Func<string, string, bool> PropertyScope(IdsDocument document)
        {
            if (document == null) throw new ArgumentNullException("document");
            // The property facets are collected once, from both applicability and requirements.
            // Each call of the returned test only scans this list.
            var properties = document.Specifications.SelectMany(
                s => s.Applicability.Concat(s.Requirements)).OfType<IdsPropertyFacet>().ToList();
            return (propertySet, name) => properties.Any(
                p => IdsMatcher.MatchesText(p.PropertySet, propertySet) && IdsMatcher.MatchesText(p.BaseName, name));
        }

        private static IdsResults NewResults(
            IdsCheckOptions options, string sha, IdsFileStatus status, string reason)
        {
            return new IdsResults
            {
                Source = options.Source, IdsVersion = options.IdsVersion,
                IdsSha256 = sha, EngineVersion = IdsEngine.Version,
                FileStatus = status, FileReason = reason,
            };
        }

        /// <summary>
        /// The results of a refused load: no specifications, the file status Refused and the
        /// load's refusal reason.
        /// </summary>
        public static IdsResults Refused(IdsLoadResult load, IdsCheckOptions options = null)
        {
            if (load == null) throw new ArgumentNullException("load");
            // With no options, Source and IdsVersion come from a fresh IdsCheckOptions.
            return NewResults(options ?? new IdsCheckOptions(), load.Sha256, IdsFileStatus.Refused,
                load.RefusalReason);
        }
    }
}
