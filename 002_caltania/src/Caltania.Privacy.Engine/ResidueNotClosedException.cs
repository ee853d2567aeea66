using System;
using System.Collections.Generic;

namespace Caltania.Privacy.Engine;

/// <summary>
/// Raised when residue remains unclosed. Carries the number of offending hits and the
/// offending check names so callers can render a precise diagnostic.
/// </summary>
public sealed class ResidueNotClosedException : NoSecondLayerException
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ResidueNotClosedException"/> class with a message and the number of offending hits.
    /// </summary>
    /// <param name="message">Exception message.</param>
    /// <param name="count">Number of offending hits.</param>
    /// <param name="checks">Names of offending checks (may be null).</param>
    public ResidueNotClosedException(string message, int count, IReadOnlyList<string> checks) : base(message) { Count = count; Checks = checks; }

    /// <summary>
    /// Initializes a new instance of the <see cref="ResidueNotClosedException"/> class with default settings.
    /// </summary>
    public ResidueNotClosedException() { Checks = []; }

    /// <summary>
    /// Initializes a new instance of the <see cref="ResidueNotClosedException"/> class with a specified error message.
    /// </summary>
    /// <param name="message">The error message.</param>
    public ResidueNotClosedException(string message) : base(message) { Checks = []; }

    /// <summary>
    /// Initializes a new instance of the <see cref="ResidueNotClosedException"/> class with a specified error message and inner exception.
    /// </summary>
    /// <param name="message">The error message.</param>
    /// <param name="inner">Inner exception.</param>
    public ResidueNotClosedException(string message, Exception inner) : base(message, inner) { Checks = []; }
    
    /// <summary>Number of offending hits.</summary>
    /// <value>Total count of offending hits; 0 when not reported.</value>
    public int Count { get; }

    /// <summary>Names of the offending checks.</summary>
    /// <value>A list of check names; empty when not reported.</value>
    public IReadOnlyList<string> Checks { get; }
}
