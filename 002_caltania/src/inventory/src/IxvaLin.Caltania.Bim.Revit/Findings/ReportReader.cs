using Google.Protobuf;
using Caltania.Bim.Contracts;
using Caltania.Bim.Findings.V2;
using Caltania.Foundation;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Caltania.Bim.Findings
{
    public static class ReportReader
    {
        // Stable reason codes.
        public const string Malformed = "report/malformed";
        public const string UnsupportedVersion = "report/unsupported-version";

        /// <summary>Every failure is Malformed.</summary>
        public static Result<FindingsReport> FromBinary(byte[] data) =>
            ContractCodec.FromBinary<FindingsReport>(
                    data, ReadLimits.Report, Malformed)
                .Map(Normalize);

        /// <summary>
        /// Like FromBinary, every failure is Malformed and a success is normalized.
        /// </summary>
        public static Result<FindingsReport> FromJson(string json) =>
            ContractCodec.FromJson<FindingsReport>(
                    json, ReadLimits.Report, Malformed)
                .Map(Normalize);

        /// <summary>
        /// An Outcome this contract version does not define, or zero from a
        /// report that never set one, is NotChecked.
        /// </summary>
        public static FindingsReport Normalize(FindingsReport report)
        {
            foreach (var finding in report.Findings)
            {
                // Zero and any number this build's Outcome enum does not define both become
                // NotChecked, so callers never meet an unknown outcome.
                if (finding.Outcome == Outcome.Unspecified || !Enum.IsDefined(typeof(Outcome), finding.Outcome))
                    finding.Outcome = Outcome.NotChecked;
            }

            // An audit that never recorded a known status is Unavailable.
            foreach (var audit in report.Audits)
            {
                if (audit.Status == AuditStatus.Unspecified || !Enum.IsDefined(typeof(AuditStatus), audit.Status))
                    audit.Status = AuditStatus.Unavailable;

                // Reason is not made to agree with Status; only numbers the enum does not define
                // are reset to Unspecified.
                if (!Enum.IsDefined(typeof(UnavailableReason), audit.Reason))
                    audit.Reason = UnavailableReason.Unspecified;
            }

            return report;
        }

        /// <summary>
        /// JSON when the file name ends in .json, binary otherwise. Size is
        /// enforced before reading.
        /// </summary>
        public static Result<FindingsReport> FromFile(string path)
        {
            // A missing file also fails as Malformed; only the detail text tells it apart.
            if (!File.Exists(path))
                return Result.Fail<FindingsReport>(Malformed, "not_found");

            // Checked before reading so an oversized file is never loaded into memory.
            if (new FileInfo(path).Length > ReadLimits.Report.MaxBytes)
                return Result.Fail<FindingsReport>(Malformed, "too_large");

            return path.EndsWith(".json", StringComparison.OrdinalIgnoreCase)
                ? FromJson(File.ReadAllText(path))
                : FromBinary(File.ReadAllBytes(path));
        }

        /// <summary>
        /// On a report that skipped Normalize, Unspecified or unknown outcomes are not returned for
        /// NotChecked.
        /// </summary>
        public static IEnumerable<Finding> Of(this FindingsReport report, Outcome outcome) =>
            report.Findings.Where(f => f.Outcome == outcome);

        /// <summary>
        /// The stable, lower-case code: the enum value's name with its prefix
        /// dropped.
        /// </summary>
        public static string CodeOf(Outcome outcome)
        {
            // Single throws unless the descriptor holds exactly one enum mapped to Outcome.
            var value = FindingsReflection.Descriptor.EnumTypes
                .Single(e => e.ClrType == typeof(Outcome))
                .FindValueByNumber((int)outcome);

            // An Outcome number the descriptor does not know, or zero, reads
            // as NotChecked, as in Normalize.
            if (value is null || outcome == Outcome.Unspecified)
                return CodeOf(Outcome.NotChecked);

            // Every value name must start with OUTCOME_, or Substring can throw; e.g. a value
            // named OUTCOME_FAILED_CHECK gives "failed_check".
            return value.Name.Substring("OUTCOME_".Length).ToLower(CultureInfo.InvariantCulture);
        }
    }
}
