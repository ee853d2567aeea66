using System.Collections.Generic;

namespace Caltania.Privacy.Engine
{
    /// <summary>
    /// A named-entity recognition span produced by an external model.
    /// </summary>
    public sealed record NerSpan(int Start, int End, string Label, IReadOnlyList<ModelToken>? Tokens = null);
}
