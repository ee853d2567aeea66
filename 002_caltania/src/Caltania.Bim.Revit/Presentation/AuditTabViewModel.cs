using System;
using System.Globalization;
using Caltania.Presentation.Wpf;

namespace Caltania.Bim.Presentation;

/// <summary>
/// Вкладка блока аудита. IsSelected задаёт владелец. Если ничего не проверено,
/// вместо числа замечаний показывается пометка, а тултип = NothingCheckedText.
/// </summary>
public sealed class AuditTabViewModel : ObservableObject
{
    private readonly string _nothingCheckedTooltip;
    private bool _isSelected;

    public AuditTabViewModel(
        string id,
        string title,
        int violated,
        Action<AuditTabViewModel> select,
        int issues = 0,
        bool nothingChecked = false,
        string nothingCheckedText = "")
    {
        Id = id;
        Title = title;
        Violated = violated;
        Issues = issues;
        NothingChecked = nothingChecked;
        // Built once, as Issues is fixed. With nothingChecked, the marker replaces the count even
        // if issues is nonzero. Invariant culture keeps the number free of locale formatting.
        IssuesText = nothingChecked ? BimResources.NumberEmpty : issues.ToString(CultureInfo.InvariantCulture);
        // A tooltip passed without nothingChecked is dropped, so it only appears on unchecked
        // tabs.
        _nothingCheckedTooltip = nothingChecked ? nothingCheckedText : string.Empty;
        // Selection goes through the owner, which sets IsSelected. This class never changes it
        // itself.
        SelectCommand = new RelayCommand(() => select(this));
    }

    public string Id { get; }
    public string Title { get; }
    /// <summary>
    /// Not validated. A negative value makes both HasViolated and HasOnlyIssues false.
    /// </summary>
    public int Violated { get; }

    /// <summary>
    /// Есть нарушения (Violated больше нуля).
    /// </summary>
    public bool HasViolated => Violated > 0;

    public int Issues { get; }

    /// <summary>
    /// Нарушений нет (Violated равно нулю).
    /// </summary>
    public bool HasOnlyIssues => Violated == 0;

    public bool NothingChecked { get; }

    /// <summary>Заранее собранный текст столбца Issues: число или пометка при NothingChecked.</summary>
    public string IssuesText { get; }

    /// <summary>Текст тултипа при NothingChecked; в остальных случаях пусто.</summary>
    public string NothingCheckedText => _nothingCheckedTooltip;

    /// <summary>Выделение вкладки. Ставит владелец.</summary>
    public bool IsSelected
    {
        get => _isSelected;
        internal set => Set(ref _isSelected, value);
    }

    public RelayCommand SelectCommand { get; }
}
