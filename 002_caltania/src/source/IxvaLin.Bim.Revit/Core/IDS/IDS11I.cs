/*
 * Pattern tree leaf holding the set of code points it matches.
 */
#nullable enable
using App.Xml;

namespace Syntax
{
	internal sealed class SetNode : PatternNode
	{
		private readonly RangeSet set;

		public SetNode(RangeSet set)
		{
			this.set = set;
		}

		public RangeSet Set => set;
	}
}
