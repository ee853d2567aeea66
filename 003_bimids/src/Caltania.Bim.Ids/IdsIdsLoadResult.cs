/*
 * Carries the outcome of a load: the document, which is null when the file is refused, the file
 * hash, the refusal reason and the warnings collected while loading. Only code in the same
 * assembly can create one.
 */
using System;
using System.Collections.Generic;

namespace Caltania.Bim.Ids;

/// <summary>The outcome of loading a specification file.</summary>
public sealed class IdsLoadResult
{
    private readonly IdsDocument _document;

    internal IdsLoadResult( IdsDocument document, string sha, string reason,
        IReadOnlyList< IdsLoadWarning > warnings = null )
    {
        _document = document;
        Sha256 = sha;
        RefusalReason = reason;
        Warnings = warnings ?? Array.Empty< IdsLoadWarning >();
    }

    /// <summary>Null when the file was refused.</summary>
    public IdsDocument Document { get => _document; }
    
    public string Sha256 { get; }

    public string RefusalReason { get; }

    public IReadOnlyList< IdsLoadWarning > Warnings { get; }
}
