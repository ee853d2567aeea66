using System;
using System.Collections.Generic;
using Caltania.Bim.Ids;
using Caltania.Bim.Ids.Cad;
using Caltania.Bim.Ids.V1;

namespace Caltania.Bim.Presentation.Ids
{
    /// <summary>
    /// Everything the cycle knows about one checked IDS file: the file, its results, the parsed document,
    /// the element labels, load warnings and the values found.
    /// </summary>
    public sealed class IdsFileCheck
    {
        private readonly CadProvenance provenance;
        private readonly IdsFile file;
        private readonly IdsResults results;
        private readonly IdsDocument document;
        private readonly IReadOnlyDictionary<string, IdsElementLabel> labels;
        private readonly IReadOnlyList<IdsLoadWarning> warnings;
        private readonly IdsFoundValues found;
        /// <summary>
        /// Only warnings and found are given defaults. File, results, document, labels and
        /// provenance are kept exactly as passed and may be null.
        /// </summary>
        public IdsFileCheck(IdsFile file, IdsResults results, IdsDocument document, IReadOnlyDictionary<string, IdsElementLabel> labels, IReadOnlyList<IdsLoadWarning> warnings = null, IdsFoundValues found = null, CadProvenance provenance = null)
        {
            this.provenance = provenance;
            this.file = file;
            this.results = results;
            this.document = document;
            this.labels = labels;
            // Defaulting here means Warnings is never null, so consumers can enumerate it without
            // a guard.
            this.warnings = warnings ?? System.Array.Empty<IdsLoadWarning>();
            // Each instance without supplied values gets its own empty index, so two results never
            // share one.
            this.found = found ?? new IdsFoundValues();
        }
        /// <summary>
        /// Provenance of the values, null when none was supplied.
        /// </summary>
        public CadProvenance Provenance
        {
            get { return this.provenance; }
        }
        public IdsFile File
        {
            get { return file; }
        }
        public IdsResults Results
        {
            get { return results; }
        }
        public IdsDocument Document
        {
            get { return document; }
        }
        public IReadOnlyDictionary<string, IdsElementLabel> Labels
        {
            get { return labels; }
        }
        public IReadOnlyList<IdsLoadWarning> Warnings
        {
            get { return warnings; }
        }
        /// <summary>
        /// Index of what the reader found while filling this result, empty when none was supplied.
        /// </summary>
        public IdsFoundValues Found
        {
            get { return found; }
        }
    }
}
