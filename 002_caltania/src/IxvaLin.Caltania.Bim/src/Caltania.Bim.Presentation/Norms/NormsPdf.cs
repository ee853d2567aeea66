/*
 * Renders a findings report as a PDF byte array in a single pass. It writes a header with title,
 * model, source and timestamp, then a colored summary line, one block per checked finding, a
 * per-rule table, a numbered list of highlighted elements and a closing basis note. Everything is
 * appended to one PdfDocument in reading order, and Save is called last to produce the bytes. The
 * findings loop and the highlighted-elements section share one list, which ties each finding that
 * has elements to a number shown in both places.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caltania.Bim.Findings.V2;
using Caltania.Bim.Localization;
using Caltania.Bim.Presentation.Pdf;

namespace Caltania.Bim.Presentation.Norms
{
    public static class NormsPdf
    {
        private static readonly PdfColor Red = PdfColor.Hex("B42318");
        private static readonly PdfColor Amber = PdfColor.Hex("B54708");
        private static readonly PdfColor Gray = PdfColor.Hex("667085");
        private static readonly PdfColor Green = PdfColor.Hex("107040");

        /// <summary>
        /// When fonts is not given, the system fonts are used. When nameOf is omitted, or returns
        /// null or empty, elements are shown by their stored labels.
        /// </summary>
        public static byte[] Write(FindingsReport report, NormsPackLabel pack, UiStrings strings, string productName, DateTimeOffset createdAt, Func<string, string> nameOf = null, (TrueTypeFont Regular, TrueTypeFont Bold)? fonts = null, string modelName = null, string versionText = null)
        {
            var f = fonts ?? PdfDocument.SystemFonts();
            var culture = strings.Culture;
            var title = productName + " · " + strings[AuditText.NormsReport];
            var fileTime = strings.Format(AuditText.DateTime, LocalReportDocument.IsoTime(createdAt));
            var doc = new PdfDocument(f.Regular, f.Bold, title, strings.Language.Value, createdAt)
            {
                // The report is a document: a footer on every page carries the
                // product, the file's timestamp and the page number.
                Footer = (page, _) => productName + "  ·  " + fileTime + "  ·  " + page.ToString() + " / " + _.ToString()
            };

            doc.Text(title, 18, null, true);
            doc.Space(4);
            var modelLine = LocalReportDocument.ModelLine(modelName, strings);
            // If ModelLine yields null or an empty string, the model line is left out.
            if (modelLine != null && modelLine.Length > 0)
            {
                doc.Text(modelLine, 11, null, true);
            }
            if (pack.TestKey)
            {
                doc.Text(strings[AuditText.NormsTestKey], 10, Red);
            }
            doc.Text(LocalReportDocument.SourceLine(pack, strings), 10);
            // A non-empty version text is appended after the timestamp on the same muted line;
            // otherwise only the timestamp is printed.
            doc.Text(versionText != null && versionText.Length > 0 ? fileTime + "  ·  " + versionText : fileTime, 9, PdfColor.Muted);
            doc.Space(4);

            var summary = report.Summary;
            // The summary is one line of colored runs: checked of total, then violated (red,
            // bold), review, no data and the passed text. Each run carries its own trailing
            // separator.
            doc.Runs(new[]
            {
                (strings.Format(AuditText.NormsRulesChecked, summary.RulesChecked, summary.RulesTotal) + "  ·  ", PdfColor.Text, false),
                (strings[AuditText.Violated] + ": " + summary.Violated + "  ", Red, true),
                (strings[AuditText.Review] + ": " + summary.Review + "  ", Amber, false),
                (strings[AuditText.NoData] + ": " + summary.NoData + "  ", Gray, false),
                (LocalReportDocument.PassedText(report, strings), Green, false)
            }, 10);
            // Audits with any status other than Active are listed as a muted warning. Empty titles
            // are dropped, so the count in the message is the number of titles shown, not the
            // number of inactive audits.
            var warnings = report.Audits.Where(a => a.Status != AuditStatus.Active).Select(a => a.Title).Where(t => t.Length > 0).ToList();
            if (warnings.Count > 0)
            {
                doc.Text(strings.Format(AuditText.NormsWarning, warnings.Count) + ": " + string.Join("; ", warnings), 9, PdfColor.Muted);
            }

            doc.Space(10);
            doc.Text(strings[AuditText.NormsReqResults], 13, null, true);
            doc.Line();
            // NotChecked findings are left out of this section, though the rule table below still
            // lists every rule. With none left, a single no-results line is printed and the later
            // sections follow as usual.
            var checkedFindings = report.Findings.Where(f => f.Outcome != Outcome.NotChecked).ToList();
            if (checkedFindings.Count == 0)
            {
                doc.Text(strings[AuditText.NormsNoResults], 10);
            }
            // Findings with elements are numbered in report order: the first is 1, the next 2, and
            // a finding without elements takes no number.
            var highlightedGroups = new List<(int Number, Finding Finding)>();
            foreach (var finding in checkedFindings)
            {
                doc.Need(48);
                doc.Space(4);
                doc.Text(strings[LocalReportDocument.OutcomeKey(finding.Outcome)] + "  ·  " + finding.Count, 9, Tone(finding.Outcome), true);
                doc.Text(finding.Title, 10.5, null, true);
                if (finding.Message.Length > 0)
                {
                    doc.Text(finding.Message, 10);
                }
                var norm = LocalReportDocument.NormOf(report, finding);
                if (norm != null && norm.Length > 0)
                {
                    doc.Text(strings[AuditText.NormsRequirement] + ": " + norm, 9.5);
                }
                // Measured and required values are printed only as a pair; a finding with just one
                // of them shows neither.
                if (finding.HasMeasured && finding.HasRequired)
                {
                    doc.Text(strings[AuditText.NormsMeasured] + ": " + LocalReportDocument.FormatQuantity(finding.Measured, finding.Unit, culture, true) + "  ·  " + strings[AuditText.NormsRequired] + ": " + LocalReportDocument.FormatQuantity(finding.Required, finding.Unit, culture, false), 9.5);
                }
                if (finding.Missing.Count > 0)
                {
                    doc.Text(strings[AuditText.NormsMissing] + ": " + string.Join(", ", finding.Missing), 9.5);
                }
                if (finding.Elements.Count > 0)
                {
                    // The number is taken before Add, so afterwards the list's Count equals it,
                    // and that is the value the next line prints.
                    highlightedGroups.Add((highlightedGroups.Count + 1, finding));
                    doc.Text(strings.Format(AuditText.NormsElementsHighlighted, finding.Elements.Count, highlightedGroups.Count), 9, PdfColor.Muted);
                }
                doc.Space(2);
                doc.Line();
            }

            doc.Space(10);
            doc.Need(80);
            doc.Text(strings[AuditText.NormsRulesHeader], 13, null, true);
            doc.Space(4);
            // The four count columns take 9% each and the requirement column 24%, leaving 40% for
            // the rule title. For example, a width of 500 gives 200, 120 and four columns of 45.
            var widths = new[]
            {
                PdfDocument.Width - 4 * (PdfDocument.Width * 0.09) - PdfDocument.Width * 0.24,
                PdfDocument.Width * 0.24,
                PdfDocument.Width * 0.09,
                PdfDocument.Width * 0.09,
                PdfDocument.Width * 0.09,
                PdfDocument.Width * 0.09
            };
            var headers = new[]
            {
                new PdfCell(strings[AuditText.Rule]),
                new PdfCell(strings[AuditText.NormsRequirement]),
                new PdfCell(strings[AuditText.Violated], false, null, true),
                new PdfCell(strings[AuditText.Review], false, null, true),
                new PdfCell(strings[AuditText.NoData], false, null, true),
                new PdfCell(strings[AuditText.Passed], false, null, true)
            };
            // Rules that were not checked get their reason appended to the title. The count cells
            // pass the same trailing flag as their headers, and a violated count above zero also
            // sets the second flag and is drawn in red.
            var rows = report.Rules.Select(r => (IReadOnlyList<PdfCell>)new[]
            {
                new PdfCell(r.NotCheckedReason.Length > 0 ? r.Title + " (" + strings[AuditText.NotCheckedReason] + ": " + r.NotCheckedReason : r.Title),
                new PdfCell(r.Norm),
                new PdfCell(r.Violated.ToString(culture), r.Violated > 0, r.Violated > 0 ? Red : (PdfColor?)null, true),
                new PdfCell(r.Review.ToString(culture), false, null, true),
                new PdfCell(r.NoData.ToString(culture), false, null, true),
                new PdfCell(r.Ok.ToString(culture), false, null, true)
            });
            doc.Table(widths, headers, rows, 8.5);

            if (highlightedGroups.Count > 0)
            {
                doc.Space(10);
                doc.Need(80);
                doc.Text(strings[AuditText.NormsHighlightedTitle], 13, null, true);
                doc.Line();
                foreach (var (number, finding) in highlightedGroups)
                {
                    doc.Need(40);
                    doc.Space(4);
                    doc.Text(number.ToString(culture) + ". " + finding.Title + " · " + strings[LocalReportDocument.OutcomeKey(finding.Outcome)] + "  ·  " + finding.Elements.Count, 9.5, null, true);
                    // Each element is shown by nameOf's result when it is non-empty, otherwise by
                    // its label, with the element id in parentheses when there is one.
                    var names = finding.Elements.Select(e =>
                    {
                        var name = nameOf?.Invoke(e.UniqueId);
                        return (name != null && name.Length > 0 ? name : e.Label) + (e.ElementId.Length > 0 ? " (" + e.ElementId + ")" : string.Empty);
                    });
                    // When the finding counted more elements than it stores, the difference is
                    // noted: for example, a Count of 120 with 50 stored gives 70.
                    var more = finding.Count > finding.Elements.Count ? "  ·  " + strings.Format(AuditText.NormsStoredElements, finding.Count - finding.Elements.Count) : string.Empty;
                    doc.Text(string.Join("; ", names) + more, 9);
                }
            }

            doc.Space(10);
            doc.Text(strings[AuditText.NormsBasis], 8.5, PdfColor.Muted);
            return doc.Save();
        }

        /// <summary>
        /// Outcome color for finding headings; every outcome other than Violated, Review and Ok is
        /// gray.
        /// </summary>
        private static PdfColor Tone(Outcome outcome)
        {
            switch (outcome)
            {
                case Outcome.Violated: return Red;
                case Outcome.Review: return Amber;
                case Outcome.Ok: return Green;
                default: return Gray;
            }
        }
    }
}
