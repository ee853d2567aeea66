using System.Collections.Generic;
using Caltania.Privacy.Packs;

namespace Caltania.Privacy.Engine;

/// <summary>
/// A pack rule compiled once against the target runtime: its expressions with their alternative ids,
/// preservation kinds and span groups, in pack order.
/// </summary>
public sealed class CompiledRule
{
    /// <summary>
    /// Stores the lists as given, without copying. Ids, Kinds and Groups are read by index
    /// alongside Patterns, so each must be the same length as Patterns; nothing here checks that.
    /// </summary>
    internal CompiledRule(
        string category,
        string label,
        string prefix,
        IReadOnlyList<PyPattern> patterns,
        IReadOnlyList<string> ids,
        IReadOnlyList<string> kinds,
        IReadOnlyList<int> groups)
    {
        Category = category;
        Label = label;
        Prefix = prefix;
        Patterns = patterns;
        Ids = ids;
        Kinds = kinds;
        Groups = groups;
    }

    public string Category { get; }
    public string Label { get; }

    /// <summary>The prefix naming the replacement.</summary>
    public string Prefix { get; }

    /// <summary>The compiled expressions, in pack order.</summary>
    public IReadOnlyList<PyPattern> Patterns { get; }

    /// <summary>The alternative ids, parallel to <see cref="Patterns"/>.</summary>
    public IReadOnlyList<string> Ids { get; }

    /// <summary>The preservation kinds, parallel to <see cref="Patterns"/>.</summary>
    public IReadOnlyList<string> Kinds { get; }

    /// <summary>The group of each alternative's span, parallel to <see cref="Patterns"/>.</summary>
    public IReadOnlyList<int> Groups { get; }
}
