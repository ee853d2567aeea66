using System.Collections.Generic;
using Caltania.Rules.Engine.Py;

namespace Caltania.Rules.Engine.Market;

/// <summary>
/// One published edition of a document the rule set grounds in — its code, kind, in-force date and changes,
/// plus the PDF (URL, SHA-256 and size) and its clauses.
/// </summary>
public sealed class Edition
{
    /// <summary>
    /// Every string defaults to empty and Changes to an empty array, so an edition whose fields are
    /// never set reads as blanks, never null.
    /// </summary>
    public string Code { get; internal set; } = string.Empty;
    public string Kind { get; internal set; } = string.Empty;
    public string InForceFrom { get; internal set; } = string.Empty;
    public IReadOnlyList<string> Changes { get; internal set; } = System.Array.Empty<string>();
    public string PdfUrl { get; internal set; } = string.Empty;
    public string PdfSha256 { get; internal set; } = string.Empty;
    public int PdfBytes { get; internal set; }
    public string Clauses { get; internal set; } = string.Empty;
}
