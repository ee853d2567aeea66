/*
 * Pattern tree node matching any one option; CharDfa links every option between a shared start and
 * accept state.
 */
#nullable enable
using System.Collections.Generic;
using App.Xml;

namespace Syntax
{
	internal sealed class AlternationNode : PatternNode
	{
		private readonly IReadOnlyList<PatternNode> options;

		public AlternationNode(IReadOnlyList<PatternNode> options)
		{
			this.options = options;
		}

		public IReadOnlyList<PatternNode> Options => options;
	}
}
