/*
 * Holds a sequence of nodes matched one after another; an empty list, from an empty pattern or
 * branch, matches only empty text.
 */
using System.Collections.Generic;

namespace App.Validation
{
    internal sealed class ConcatNode : PatternNode
    {
        private readonly IReadOnlyList<PatternNode> parts;

        public ConcatNode(IReadOnlyList<PatternNode> items)
        {
            parts = items;
        }

        public IReadOnlyList<PatternNode> Parts()
        {
            return parts;
        }
    }
}
