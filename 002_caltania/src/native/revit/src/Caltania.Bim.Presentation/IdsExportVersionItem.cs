using System;

namespace Caltania.Bim.Presentation;

/// <summary>
/// One entry of the requirements-file export version selector: a stable machine
/// token paired with the version's display title.
/// </summary>
public sealed class IdsExportVersionItem
{
    /// <summary>
    /// The sole basis of Equals and GetHashCode. Both compare ordinally, so they agree. A null id
    /// makes GetHashCode throw, because the ordinal comparer rejects null.
    /// </summary>
    private readonly string _id;
    /// <summary>
    /// Display only. Two entries with the same id and different titles are equal.
    /// </summary>
    private readonly string _name;

    /// <summary>Builds one selector entry.</summary>
    /// <param name="id">The version's stable token.</param>
    /// <param name="name">The display title the selector shows.</param>
    public IdsExportVersionItem(string id, string name)
    {
        _id = id;
        _name = name;
    }

    /// <summary>The stable machine token.</summary>
    public string Id => _id;

    /// <summary>The display title shown in the selector.</summary>
    public string Name => _name;

    /// <summary>The display title.</summary>
    public override string ToString() => Name;

    /// <inheritdoc/>
    /// <remarks>
    /// Two entries are equal when their tokens are equal, so two instances built for
    /// the same version still match.
    /// </remarks>
    public override bool Equals(object? obj) =>
        obj is IdsExportVersionItem other && other.Id == Id;

    /// <inheritdoc/>
    public override int GetHashCode() => StringComparer.Ordinal.GetHashCode(Id);
}
