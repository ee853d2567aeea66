namespace Caltania.Bim.Inventory;

/// <summary>
/// Whether one section of a BIM model was collected, and if not why.
/// </summary>
/// <param name="Section">The section.</param>
/// <param name="Collected">Whether the section was collected.</param>
/// <param name="ItemCount">The items collected in the section.</param>
/// <param name="Reason">Why the section was not collected, or
/// <c>null</c>.</param>
public sealed record SectionSummary(
    string Section,
    bool Collected,
    int ItemCount,
    string? Reason);
