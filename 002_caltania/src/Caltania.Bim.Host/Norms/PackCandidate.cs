using System;
using Caltania.Rules.V1;

namespace Caltania.Bim.Host.Norms {
    public sealed record PackCandidate(
        SignedRulePack Pack,
        string Origin,
        string Where,
        DateTimeOffset? ReceivedAt = null);
}
