using System;

namespace Caltania.Bim.Presentation.Ids;

/// <summary>The check's date, model and version, shown on the workbook's cover sheet.</summary>
/// <param name="ModelName">The model, null when it had no title.</param>
public sealed record ReportHeader(string? ModelName, DateTimeOffset CreatedAt, string? VersionText);
