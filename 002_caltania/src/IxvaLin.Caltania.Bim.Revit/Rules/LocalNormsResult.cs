using Caltania.Bim.Findings.V2;
using Resources;

namespace Caltania.Bim.Rules
{
    /// <summary>The outcome of a local norms check: a report, or the reason it was refused.</summary>
    public sealed class LocalNormsResult
    {
        /// <summary>No pack was given to check against.</summary>
        public const string PackAbsent = "local/pack-absent";

        /// <summary>The pack could not be read into market data.</summary>
        public const string PackRefused = "local/pack-refused";

        private readonly FindingsReport report;
        private readonly PackInfo pack;
        private readonly string refusal;
        private readonly string detail;

        /// <summary>
        /// The factories set either a report or a refusal code, never both. Ran looks only at the
        /// report.
        /// </summary>
        private LocalNormsResult(FindingsReport report, PackInfo pack, string refusal, string detail)
        {
            this.report = report;
            this.pack = pack;
            this.refusal = refusal;
            this.detail = detail;
        }

        public FindingsReport Report
        {
            get { return report; }
        }

        public PackInfo Pack
        {
            get { return pack; }
        }

        public string Refusal
        {
            get { return refusal; }
        }

        public string Detail
        {
            get { return detail; }
        }

        /// <summary>
        /// True only for results built by Of with a non-null report.
        /// </summary>
        public bool Ran
        {
            get { return Report != null; }
        }

        public static LocalNormsResult Of(FindingsReport report, PackInfo pack)
        {
            // A successful result has no refusal code, and its detail is a fixed default.
            return new LocalNormsResult(report, pack, null, StringTable.iX());
        }

        /// <summary>
        /// A refused result carries no report and no pack. Detail is empty unless given.
        /// </summary>
        public static LocalNormsResult Refused(string code, string detail = "")
        {
            return new LocalNormsResult(null, null, code, detail);
        }
    }
}
