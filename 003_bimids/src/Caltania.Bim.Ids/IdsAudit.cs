using System;
using System.Collections.Generic;

namespace Caltania.Bim.Ids;

/// <summary>One finding of the document-structure audit.</summary>
public sealed class IdsAuditFinding
{
    public IdsAuditFinding( int code, int line )
    {
        Code = code;
        Line = line;
    }

    public int Code { get; }

    public int Line { get; }
}

/// <summary>
///     The result of auditing a document for structure. A broken structure yields <see cref="StructureBroken" />: the document is then
///     refused.
/// </summary>
public sealed class IdsAuditReport
{
    /// <summary>
    /// One shared instance with an unbroken structure and no findings.
    /// </summary>
    public static IdsAuditReport Clean { get; } = new IdsAuditReport( false, Array.Empty< IdsAuditFinding >() );

    /// <summary>
    /// The findings list is kept as given, without a copy or a null check.
    /// </summary>
    public IdsAuditReport( bool structureBroken, IReadOnlyList< IdsAuditFinding > findings )
    {
        StructureBroken = structureBroken;
        Findings = findings;
    }

    public bool StructureBroken { get; }

    public IReadOnlyList< IdsAuditFinding > Findings { get; }
}
