using System.Collections.Generic;

namespace Caltania.Privacy.Packs;

/// <summary>The result of a regex check.</summary>
public sealed record RegexCheck(IReadOnlyList<string> Codes, int Groups, IReadOnlyList<RegexViolation> Violations)
{
    /// <summary>
    /// <c>true</c> iff the check found no violation code.
    /// </summary>
    public bool InSubset => Codes.Count == 0;
}
/// <summary>One violated pattern: its code, where, and the detail.</summary>
public sealed record RegexViolation(string Code, int Position, string Detail);
