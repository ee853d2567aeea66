namespace Caltania.Bim.Presentation;

/// <summary>
/// Строка непроверенного правила с причиной.
/// </summary>
public sealed class NotCheckedRuleViewModel(string title, string reasonText)
{
    /// <summary>
    /// Values are fixed at construction, so the row raises no change notifications.
    /// </summary>
    public string Title { get; } = title;

    public string ReasonText { get; } = reasonText;
}
