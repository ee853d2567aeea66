/*
 * Carries optional, settable inputs for a field read: a string-to-string map, consent flags by
 * name, a string predicate and named FieldValue inputs.
 */
namespace Caltania.Privacy.Fields;

using System;
using System.Collections.Generic;

/// <summary>Bundle of caller-supplied parameters for field reads.</summary>
public sealed class FieldReadContext
{
    public IReadOnlyDictionary<string, string>? Bureau { get; set; }

    public IReadOnlyDictionary<string, bool>? Consent { get; set; }

    public Func<string, bool>? FirstLine { get; set; }

    public IReadOnlyDictionary<string, FieldValue>? Inputs { get; set; }
}
