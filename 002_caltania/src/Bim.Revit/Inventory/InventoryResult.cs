/*
 * Carries the outcome of one inventory run: an optional error code and package, with section
 * summaries, violations, timing and flags.
 */
namespace Caltania.Bim.Host.Inventory;

public sealed record InventoryResult(
    string? ErrorCode,
    Bim.Inventory.V2.InventoryPackage? Package,
    IReadOnlyList<Bim.Inventory.SectionSummary> Sections,
    IReadOnlyList<string> Violations,
    long DurationMs,
    bool ModelChanged,
    IReadOnlyList<string>? FormErrors = null,
    IReadOnlyDictionary<string, string>? Names = null,
    bool ProjectCodeWithheld = false);
