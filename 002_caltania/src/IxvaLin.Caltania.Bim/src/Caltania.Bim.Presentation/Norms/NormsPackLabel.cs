using System;
using Caltania.Bim.Findings.V2;

namespace Caltania.Bim.Presentation.Norms
{
    /// <summary>
    /// The pack a norms report came from, as the pane and the report files label it: the provenance that
    /// <see cref="Caltania.Bim.Rules.PackInfo"/> carries, and whether it is the build's own open set (the basis)
    /// or was signed with the development key.
    /// </summary>
    public sealed record NormsPackLabel(string Market, string DataVersion, DateTimeOffset IssuedAt, DateTimeOffset ExpiresAt,
        string KeyId, string Origin, bool Basis, bool Development)
    {
        /// <summary>The build's open set ran, not a signed pack.</summary>
        public bool IsOpenSet => Basis;

        /// <summary>The development key signed the pack.</summary>
        public bool TestKey => Development;
    }

    /// <summary>A local norms check's answer to the pane: a report and its pack, or an error code; and a notice.</summary>
    public sealed record LocalNormsOutcome(FindingsReport? Report, NormsPackLabel? Pack, string? ErrorCode, string? Notice)
    {
        public static LocalNormsOutcome Failed(string? code) => new(null, null, code, null);
    }
}
