using System;
using System.Collections.Generic;

namespace Caltania.Privacy.Packs;

/// <summary>
/// First-line settings.
/// </summary>
public sealed class FirstLineOptions
{
    public IReadOnlyList<HostString> HostStrings { get; init; } = Array.Empty<HostString>();

    /// <summary>Host strings shorter than this are dropped from the call: a very short shortcut is
    /// not distinctive and would hit ordinary words as well.</summary>
    public int MinHostStringLength { get; init; } = 2;

    /// <summary>Keep literals: text they match is exempt from masking.</summary>
    public IReadOnlyList<string> Keep { get; init; } = Array.Empty<string>();

    /// <summary>
    /// When set, replaces the pack profile's match timeout for every rule and keep literal. Null
    /// keeps the pack's value.
    /// </summary>
    public TimeSpan? RegexTimeout { get; init; }
}
