/*
 * Pattern tree node repeating body between MinCount and MaxCount times. A negative MaxCount means
 * no upper bound, and CharDfa emits body once per count.
 */
#nullable enable
using App.Xml;

namespace Syntax
{
	internal sealed class RepeatNode : PatternNode
	{
		private readonly PatternNode body;

		private readonly int minCount;

		private readonly int maxCount;

		public RepeatNode(PatternNode body, int minCount, int maxCount)
		{
			this.body = body;
			this.minCount = minCount;
			this.maxCount = maxCount;
		}

		public PatternNode Body => body;

		public int MinCount => minCount;

		public int MaxCount => maxCount;
	}
}
