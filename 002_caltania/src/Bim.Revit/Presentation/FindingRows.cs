using Caltania.Bim.Findings;
using Caltania.Bim.Findings.V2;
using Caltania.Bim.Presentation.Norms;
using Caltania.Bim.Reporting;
using Caltania.Presentation.Wpf;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Caltania.Bim.Presentation;

/// <summary>One counter of the findings: an outcome, its count, and a click that filters by it.</summary>
public sealed class CounterViewModel : ObservableObject
{
    private bool _isActive;

    public CounterViewModel(Outcome outcome, string label, int count, Action<CounterViewModel> select)
    {
        Outcome = outcome;
        Label = label;
        Count = count;
        SelectCommand = new RelayCommand(() => select(this));
    }

    public Outcome Outcome { get; }

    public string Label { get; }

    public int Count { get; }

    public RelayCommand SelectCommand { get; }

    public bool IsActive
    {
        get => _isActive;
        set => Set(ref _isActive, value);
    }
}

/// <summary>The findings of one rule, worst first.</summary>
public sealed class FindingGroupViewModel(string ruleId, string title, string outcomeCode, int count, IReadOnlyList<FindingRowViewModel> rows)
{
    public string RuleId { get; } = ruleId;

    public string Title { get; } = title;

    public string OutcomeCode { get; } = outcomeCode;

    public int Count { get; } = count;

    public IReadOnlyList<FindingRowViewModel> Rows { get; } = rows;
}

/// <summary>One finding: its outcome, message, norm and values, its elements, and the commands that show them in the model or open the web app.</summary>
public sealed class FindingRowViewModel : ObservableObject
{
    private bool _isExpanded;

    public FindingRowViewModel(Finding? finding, UiStrings strings, IModelNavigator navigator, Action openWebApp,
        Func<string, string> nameOf, bool local, string? norm)
    {
        Finding = finding ?? new Finding();
        var culture = strings.Language.ToCulture();
        OutcomeLabel = strings[LocalReportDocument.OutcomeKey(Finding.Outcome)];
        NormText = Finding.Norm is { Code.Length: > 0 } own ? (own.Clause.Length > 0 ? own.Code + "  " + own.Clause : own.Code) : norm ?? string.Empty;
        MeasuredText = LocalReportDocument.FormatQuantity(Finding.HasMeasured ? Finding.Measured : null, Finding.Unit, culture, true);
        RequiredText = LocalReportDocument.FormatQuantity(Finding.HasRequired ? Finding.Required : null, Finding.Unit, culture, false);
        Elements = Finding.Elements.Select(e => (nameOf?.Invoke(e.UniqueId) ?? e.Label) + " (" + e.ElementId + ")").ToList();
        IsLocal = local;
        ShowCommand = new RelayCommand(() => navigator?.Show(Finding.Elements.ToList()), () => navigator != null && Finding.Elements.Count > 0);
        OpenWebCommand = new RelayCommand(openWebApp);
    }

    public Finding Finding { get; }

    public string Title => Finding.Title;

    public string Message => Finding.Message;

    public string OutcomeCode => OutcomeText.OutcomeCode(Finding.Outcome);

    public string OutcomeLabel { get; }

    public string NormText { get; }

    public string MeasuredText { get; }

    public string RequiredText { get; }

    public IReadOnlyList<string> Elements { get; }

    public bool IsLocal { get; }

    public RelayCommand ShowCommand { get; }

    public RelayCommand OpenWebCommand { get; }

    public bool IsExpanded
    {
        get => _isExpanded;
        set => Set(ref _isExpanded, value);
    }
}
