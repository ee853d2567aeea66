/*
 * Holds the branches of a choice, one node per '|'-separated alternative; the text matches if any
 * branch matches.
 */
using System.Collections.Generic;

namespace App.Validation
{
    internal sealed class AlternationNode : PatternNode
    {
        private readonly IReadOnlyList<PatternNode> options;

        public AlternationNode(IReadOnlyList<PatternNode> items)
        {
            options = items;
        }

        public IReadOnlyList<PatternNode> Options()
        {
            return options;
        }
    }
}
