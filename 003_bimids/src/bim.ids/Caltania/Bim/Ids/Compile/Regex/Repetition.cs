namespace App.Validation
{
    /// <summary>
    /// Repeats Inner from MinCount to MaxCount times. A MaxCount of -1 means no upper limit, and
    /// the parser ensures a finite max is never below min.
    /// </summary>
    internal sealed class RepeatNode : PatternNode
    {
        private readonly PatternNode inner;

        private readonly int minCount;

        private readonly int maxCount;

        public RepeatNode(PatternNode node, int min, int max)
        {
            inner = node;
            minCount = min;
            maxCount = max;
        }

        public PatternNode Inner()
        {
            return inner;
        }

        public int MinCount()
        {
            return minCount;
        }

        public int MaxCount()
        {
            return maxCount;
        }
    }
}
