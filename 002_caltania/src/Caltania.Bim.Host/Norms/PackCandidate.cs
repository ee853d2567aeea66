using System;
using Caltania.Rules.V1;

namespace Caltania.Bim.Host.Norms {
    /// <summary>
    /// CachedAt only mirrors ReceivedAt, so setting ReceivedAt sets both.
    /// </summary>
    public sealed record PackCandidate(
        SignedRulePack Pack,
        string Origin,
        string Where,
        DateTimeOffset? ReceivedAt = null)
    {
        /// <summary>When the pack reached this machine: <see cref="ReceivedAt"/>, under the name the norms runner reads.</summary>
        public DateTimeOffset? CachedAt => ReceivedAt;
    }
}
