/*
 * Builds the norms report as an xlsx byte array: Sheets turns a findings report into two sets of
 * rows, and Write passes them to XlsxWriter. Findings are flattened to one row per stored element,
 * and each row repeats the finding's eight leading columns, so the twelve headers line up with
 * every row. In both sheets, audit ids are shown as titles through a lookup built once per call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caltania.Bim.Findings.V2;
using Caltania.Bim.Localization;
using Caltania.Bim.Presentation.Ids;

namespace Caltania.Bim.Presentation.Norms
{
    /// <summary>
    /// The norms report in spreadsheet form. Two sheets: the requirement-by-requirement
    /// findings first, then the per-rule summary. Every string goes through
    /// UiStrings, so sheet names and column headers follow the report's language.
    /// </summary>
    public static class NormsWorkbook
    {
        /// <param name="nameOf">Element's Revit name</param>
        public static byte[] Write(FindingsReport report, UiStrings strings, Func<string, string> nameOf = null)
        {
            return XlsxWriter.Write(Sheets(report, strings, nameOf));
        }

        public static IReadOnlyList<XlsxSheet> Sheets(FindingsReport report, UiStrings strings, Func<string, string> nameOf = null)
        {
            // Audit ids may repeat; the first title per id wins, with ordinal comparison. Audit
            // falls back to the id itself when the id is unknown or its title is empty.
            var auditTitles = report.Audits.GroupBy(a => a.Id, StringComparer.Ordinal).ToDictionary(g => g.Key, g => g.First().Title, StringComparer.Ordinal);
            string Audit(string id) { return auditTitles.TryGetValue(id, out var t) && t.Length > 0 ? t : id; }

            var findingsRows = new List<IReadOnlyList<object>>();
            foreach (var f in report.Findings.Where(f => f.Outcome != Outcome.NotChecked))
            {
                var norm = LocalReportDocument.NormOf(report, f);
                // Absent values become empty strings rather than zero, so the cell stays blank.
                object measured = f.HasMeasured ? (object)f.Measured : string.Empty;
                object required = f.HasRequired ? (object)f.Required : string.Empty;
                // These eight columns are shared by every row of this finding. When there is no
                // message, the joined list of missing items takes its place.
                var head = new object[]
                {
                    Audit(f.Audit), f.Title, strings[LocalReportDocument.OutcomeKey(f.Outcome)],
                    f.Message.Length > 0 ? f.Message : string.Join(", ", f.Missing), norm ?? string.Empty, measured, required, f.Unit
                };
                // A finding without elements still gets one row, with the four element columns
                // left blank.
                if (f.Elements.Count == 0)
                {
                    findingsRows.Add(new List<object>(head) { string.Empty, string.Empty, string.Empty, string.Empty });
                }
                else
                {
                    foreach (var e in f.Elements)
                    {
                        var name = nameOf?.Invoke(e.UniqueId);
                        // The element columns are the name (or label), the element id,
                        // GlobalIdOf's value with null turned into an empty string, and the
                        // UniqueId.
                        findingsRows.Add(new List<object>(head) { (name != null && name.Length > 0 ? name : e.Label), e.ElementId, NormsBcf.GlobalIdOf(e.UniqueId) ?? string.Empty, e.UniqueId });
                    }
                    // A trailing row notes the elements counted but not stored: for example, a
                    // Count of 30 with 10 stored gives 20.
                    if (f.Elements.Count > 0 && f.Count > f.Elements.Count)
                    {
                        findingsRows.Add(new List<object>(head) { strings.Format(AuditText.NormsStoredElements, f.Count - f.Elements.Count), string.Empty, string.Empty, string.Empty });
                    }
                }
            }

            // The not-checked count is Checked minus the four outcome counts, clamped at zero. For
            // example, 10 checked with 2, 1, 0 and 5 gives 2.
            var ruleRows = report.Rules.Select(r => (IReadOnlyList<object>)new object[]
            {
                Audit(r.Audit), r.Title, r.Norm, r.Checked, r.Violated, r.Review, r.NoData, r.Ok, Math.Max(0, r.Checked - r.Violated - r.Review - r.NoData - r.Ok), r.NotCheckedReason
            }).ToList();

            // Header order must match how the rows are built: twelve columns for findings and ten
            // for rules.
            return new[]
            {
                new XlsxSheet(strings[AuditText.NormsReqResults], new[]
                {
                    strings[AuditText.Audit], strings[AuditText.Rule], strings[AuditText.Outcome], strings[AuditText.Revit.Message],
                    strings[AuditText.NormsRequirement], strings[AuditText.NormsMeasured], strings[AuditText.NormsRequired], strings[AuditText.SelfCheckUnit],
                    strings[AuditText.Element], strings[AuditText.ElementId], strings[AuditText.ScTableGuid], strings[AuditText.UniqueId]
                }, findingsRows),
                new XlsxSheet(strings[AuditText.NormsRulesHeader], new[]
                {
                    strings[AuditText.Audit], strings[AuditText.Rule], strings[AuditText.NormsRequirement], strings[AuditText.Checked],
                    strings[AuditText.Violated], strings[AuditText.Review], strings[AuditText.NoData], strings[AuditText.Passed], strings[AuditText.NotChecked], strings[AuditText.NotCheckedReason]
                }, ruleRows)
            };
        }
    }
}
