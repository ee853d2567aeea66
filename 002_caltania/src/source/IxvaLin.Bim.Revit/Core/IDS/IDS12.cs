/*
 * Pattern tree node matching its items in order; with no items it matches the empty string.
 */
#nullable enable
using System.Collections.Generic;
using App.Xml;

namespace Syntax
{
	internal sealed class SequenceNode : PatternNode
	{
		private readonly IReadOnlyList<PatternNode> items;

		public SequenceNode(IReadOnlyList<PatternNode> items)
		{
			this.items = items;
		}

		public IReadOnlyList<PatternNode> Items => items;
	}
}
