using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Caltania.Bim.Findings.V2;
using Google.Protobuf;
using Resources;

namespace Caltania.Bim.Presentation.Norms
{
    /// <summary>The file formats a report is saved in, by extension, and the stamp in a report's file name.</summary>
    public static class Formats
    {
        public const string Pdf = ".pdf";
        public const string Xlsx = ".xlsx";
        public const string Bcf = ".bcf";
        public const string Csv = ".csv";
        /// <summary>
        /// Year, month and day, then hours and minutes on a 24-hour clock.
        /// </summary>
        public const string StampPattern = "yyyyMMdd-HHmm";
    }

    /// <summary>
    /// A local norms report as a document to save: one report, its pack and the session's words, written in the
    /// format the user chose (PDF, workbook, BCF archive or the report itself as JSON). The helpers are the lines
    /// that the pane and every format share.
    /// </summary>
    public sealed class LocalReportDocument
    {
        private readonly FindingsReport report;
        private readonly NormsPackLabel pack;
        private readonly UiStrings strings;
        private readonly string product;
        private readonly DateTimeOffset createdAt;
        private readonly Func<string, string?> titleOf;
        private readonly string version;
        private readonly string model;

        public LocalReportDocument(FindingsReport report, NormsPackLabel pack, UiStrings strings, string product, DateTimeOffset createdAt, Func<string, string?> titleOf, string version, string model)
        {
            this.report = report;
            this.pack = pack;
            this.strings = strings;
            this.product = product;
            this.createdAt = createdAt;
            this.titleOf = titleOf;
            this.version = version;
            // A null model becomes empty, so the name helpers fall back to "report" and the model
            // line is left out.
            this.model = model ?? string.Empty;
        }

        /// <summary>The formats a norms report is offered in: PDF, workbook, BCF archive and the report itself as JSON.</summary>
        public static IReadOnlyList<string> Formats { get; } = [Norms.Formats.Pdf, Norms.Formats.Xlsx, Norms.Formats.Bcf, StringTable.ResourceString891()];

        /// <summary>The file name offered for the report, without extension.</summary>
        public string SuggestedName => FilePrefix(model) + "_" + createdAt.ToString(Norms.Formats.StampPattern, CultureInfo.InvariantCulture);

        /// <summary>The file's bytes in one of <see cref="Formats"/>.</summary>
        public byte[] ContentFor(string format)
        {
            // The match ignores case, so ".PDF" and ".pdf" give the same file. Any other format
            // throws NotSupportedException.
            switch (format.ToLowerInvariant())
            {
                case Norms.Formats.Pdf:
                    return NormsPdf.Write(report, pack, strings, product, createdAt, id => titleOf(id)!, null, model, version);
                case Norms.Formats.Xlsx:
                    return NormsWorkbook.Write(report, strings, id => titleOf(id)!);
                case Norms.Formats.Bcf:
                    // BCF receives titleOf as it is, so a null title falls back to the element's
                    // own label there.
                    return NormsBcf.Write(report, pack, strings, product, model, createdAt, titleOf);
                default:
                    if (format.ToLowerInvariant() == StringTable.ResourceString891())
                    {
                        // UTF-8 without a byte order mark.
                        return new UTF8Encoding(false).GetBytes(JsonFormatter.Default.Format(report));
                    }
                    throw new NotSupportedException(format);
            }
        }

        /// <summary>The report's worksheets, for a workbook that also holds other sheets.</summary>
        public IReadOnlyList<XlsxSheet> Sheets() => NormsWorkbook.Sheets(report, strings, id => titleOf(id)!);

        /// <summary>The model's name as the start of a file name.</summary>
        public static string FilePrefix(string? model)
        {
            var name = Path.GetFileNameWithoutExtension(model ?? string.Empty);
            // Invalid file-name characters and whitespace become underscores, and edge underscores
            // are trimmed. For example, " My model.rvt" becomes "My_model". An empty result gives
            // "report".
            name = new string(name.Select(c => Path.GetInvalidFileNameChars().Contains(c) || char.IsWhiteSpace(c) ? '_' : c).ToArray()).Trim('_');
            return name.Length > 0 ? name : "report";
        }

        public static string IsoDate(DateTimeOffset value) => value.ToString(StringTable.ResourceString884(), CultureInfo.InvariantCulture);

        public static string IsoTime(DateTimeOffset value) => value.ToString(StringTable.ResourceString884() + " HH:mm", CultureInfo.InvariantCulture);

        /// <summary>"Model: name", or null when the model had no name.</summary>
        public static string? ModelLine(string? model, UiStrings strings) =>
            model is { Length: > 0 } ? strings[UiKeys.ReportModel] + ": " + model : null;

        /// <summary>The norm a finding was judged by: its own reference, else its rule's.</summary>
        public static string? NormOf(FindingsReport report, Finding finding)
        {
            // A finding's own norm is used only when it has a code; a clause follows after two
            // spaces. Otherwise the rule's norm is used.
            if (finding.Norm is { Code.Length: > 0 } norm)
            {
                return norm.Clause.Length > 0 ? norm.Code + "  " + norm.Clause : norm.Code;
            }
            return RuleNorm(report, finding.RuleId);
        }

        /// <summary>The norm of one rule, null when it names none.</summary>
        public static string? RuleNorm(FindingsReport report, string ruleId) =>
            report.Rules.FirstOrDefault(r => r.Id == ruleId) is { Norm.Length: > 0 } rule ? rule.Norm : null;

        /// <summary>The text key of an outcome, as the pane's counters name it.</summary>
        public static string OutcomeKey(Outcome outcome) => outcome switch
        {
            Outcome.Violated => UiKeys.LocalReportCountViolated,
            Outcome.Review => UiKeys.LocalReportCountReview,
            Outcome.NoData => UiKeys.LocalReportCountNoData,
            Outcome.Ok => UiKeys.LocalReportCountOk,
            _ => UiKeys.OutcomeNotChecked,
        };

        /// <summary>The passed checks of rules that cite a norm, and of the other rules.</summary>
        public static (int Normed, int Other) PassedSplit(IEnumerable<RuleSummary> rules)
        {
            // Buffered because the rules are enumerated twice below.
            var list = rules.ToList();
            return (list.Where(r => r.Norm.Length > 0).Sum(r => r.Ok), list.Where(r => r.Norm.Length == 0).Sum(r => r.Ok));
        }

        /// <summary>The passed count, split into normed and other rules when the report holds both.</summary>
        public static string PassedText(FindingsReport report, UiStrings strings)
        {
            var (normed, other) = PassedSplit(report.Rules);
            // The split is shown only when both sums are positive. Otherwise one line shows the
            // summary's Ok count.
            return normed > 0 && other > 0
                ? strings[UiKeys.LocalReportCountNormed] + ": " + normed + "  " + strings[UiKeys.LocalReportCountOtherRules] + ": " + other
                : strings[UiKeys.LocalReportCountOk] + ": " + report.Summary.Ok;
        }

        /// <summary>Where the norms came from: the open set or a signed pack with its key.</summary>
        public static string SourceLine(NormsPackLabel pack, UiStrings strings) =>
            strings[UiKeys.NormsSource] + ": " + StatusLine(pack, strings)
            + (pack.KeyId.Length > 0 && !pack.IsOpenSet ? "  ·  " + strings.Format(UiKeys.NormsPackKey, pack.KeyId) : string.Empty);

        /// <summary>The pack in one line: market, data version and validity.</summary>
        public static string StatusLine(NormsPackLabel pack, UiStrings strings) =>
            (pack.IsOpenSet
                ? strings.Format(UiKeys.NormsOpenHeld, pack.Market.ToUpperInvariant(), pack.DataVersion)
                : strings.Format(UiKeys.NormsPackHeld, pack.Market.ToUpperInvariant(), pack.DataVersion, IsoDate(pack.IssuedAt), IsoDate(pack.ExpiresAt)))
            + (pack.TestKey ? " (" + strings[UiKeys.NormsPackTestKeyShort] + ")" : string.Empty);

        /// <summary>A measured or required value with its unit; a measured value is rounded to two decimals.</summary>
        public static string FormatQuantity(double? value, string unit, CultureInfo culture, bool measured)
        {
            if (value is not { } number)
            {
                return string.Empty;
            }
            // Measured 2.345678 shows as "2.35"; a required 2.3456 shows as "2.346". Trailing
            // zeros are dropped, so 2.0 shows as "2".
            var text = (measured ? Math.Round(number, 2) : number).ToString("0.###", culture);
            return unit is { Length: > 0 } ? text + " " + unit : text;
        }
    }
}
