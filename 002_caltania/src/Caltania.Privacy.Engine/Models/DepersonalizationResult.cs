/*
 * Bundles one depersonalization run's output (the resulting text, findings, label pairs and a
 * residue count) into a read-only object. Only code in this assembly can build it, because the
 * constructor is internal.
 */
using System.Collections.Generic;

namespace Caltania.Privacy.Engine
{
    /// <summary>
    /// Output of running depersonalization against a document.
    /// </summary>
    public sealed class DepersonalizationResult
    {
        internal DepersonalizationResult(string text, IReadOnlyList<Finding> findings, IReadOnlyList<KeyValuePair<string, string>> labels, int residueAfterModel)
        {
            // Arguments are stored without null checks or copying.
            Text = text;
            Findings = findings;
            Labels = labels;
            ResidueAfterModel = residueAfterModel;
        }

        public string Text { get; }

        public IReadOnlyList<Finding> Findings { get; }

        public IReadOnlyList<KeyValuePair<string, string>> Labels { get; }

        public int ResidueAfterModel { get; }
    }
}
