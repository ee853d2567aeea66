/*
 * Settings with defaults: MaxElementsPerFinding of 50, an empty Languages list, and a shared
 * Default instance.
 */
using System;
using System.Collections.Generic;

namespace Caltania.Rules.Engine;

public sealed class CheckOptions
{
    public int MaxElementsPerFinding { get; set; } = 50;

    public IReadOnlyList<string> Languages { get; set; } = Array.Empty<string>();

    public static readonly CheckOptions Default = new();
}
