namespace Caltania.Bim.Presentation;

/// <summary>
/// Строка недоступного аудита с причиной.
/// </summary>
public sealed class UnavailableAuditViewModel(string title, string reasonText)
{
    /// <summary>
    /// Values are fixed at construction, so the row raises no change notifications.
    /// </summary>
    public string Title { get; } = title;

    public string ReasonText { get; } = reasonText;
}
