/*
 * Represents one code point taken from a set; the parser builds it for plain characters, bracket
 * classes, dot and escapes.
 */
using Annotations;

namespace App.Validation
{
    internal sealed class LiteralNode : PatternNode
    {
        private readonly CodePointRanges charSet;

        public LiteralNode(CodePointRanges ranges)
        {
            charSet = ranges;
        }

        public CodePointRanges CharSet()
        {
            return charSet;
        }
    }
}
