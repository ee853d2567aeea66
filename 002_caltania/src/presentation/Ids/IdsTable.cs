using System.Collections.Generic;

namespace Caltania.Bim.Presentation.Ids;

/// <summary>One specification's results as a table (or, with specification index -1, a file that was not checked and why).</summary>
public sealed record IdsTable(int FileIndex, string File, int SpecificationIndex, string? Specification, int Applicable,
    int Failing, string Verdict, IReadOnlyList<string> Header, IReadOnlyList<IReadOnlyList<object>> Rows);
