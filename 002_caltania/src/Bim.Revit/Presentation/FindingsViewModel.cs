/*
 * Turns a FindingsReport into the data a WPF report panel binds to: audit tabs, outcome counters,
 * a checked-rules line, a list of unchecked rules and grouped findings. The constructor builds the
 * fixed parts (header, tabs, unavailable audits, commands) and then calls Refresh once. Tabs and
 * counters receive callbacks into this class, so a click comes back through SelectAudit or
 * SelectCounter. Those methods update the shared state _selectedAudit and _activeOutcome and call
 * Refresh again, which rebuilds every scope-dependent property from the report.
 */
using Caltania.Bim.Findings;
using Caltania.Bim.Findings.V2;
using Caltania.Bim.Presentation.Ids;
using Caltania.Bim.Presentation.Norms;
using Caltania.Bim.Reporting;
using Caltania.Presentation.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Caltania.Bim.Presentation;

public sealed class FindingsViewModel : ObservableObject
{
    private readonly FindingsReport _report;
    private readonly UiStrings _strings;
    private readonly IModelNavigator _navigator;
    private readonly Action _openWebApp;
    private IReadOnlyList<FindingGroupViewModel> _groups = Array.Empty<FindingGroupViewModel>();
    private IReadOnlyList<CounterViewModel> _counters = Array.Empty<CounterViewModel>();
    private string _checkedText = string.Empty;
    /// <summary>
    /// Null means the "all" tab. A tab whose Id is empty maps to null here, and any other Id
    /// restricts every count and list to that audit.
    /// </summary>
    private string? _selectedAudit;
    private bool _unavailableOpen;
    private IReadOnlyList<NotCheckedRuleViewModel> _notChecked = Array.Empty<NotCheckedRuleViewModel>();
    private string _notCheckedHeader = string.Empty;
    private bool _notCheckedOpen;
    /// <summary>
    /// Null means no counter filter. In that case the findings shown are every outcome except
    /// NotChecked.
    /// </summary>
    private Outcome? _activeOutcome;
    private readonly IReadOnlyDictionary<string, string> _notes;
    private readonly Func<string, string> _nameOf;
    private string _note = string.Empty;
    private readonly bool _local;
    private readonly string _saveReportLabel;
    private readonly string _header;
    private readonly string _sourceText;
    private readonly string _warningText;
    private readonly string _warningShort;
    private readonly string _packText;
    private string _savedText = string.Empty;
    private readonly RelayCommand _saveReportCommand;
    private readonly string _emptyText;
    private readonly bool _canSaveReport;
    private readonly IReadOnlyList<AuditTabViewModel> _tabs;
    private readonly IReadOnlyList<UnavailableAuditViewModel> _unavailable;
    private readonly string _unavailableHeader;
    private readonly RelayCommand _toggleUnavailableCommand;
    private readonly RelayCommand _toggleNotCheckedCommand;

    public FindingsViewModel(
        FindingsReport report, UiStrings strings, IModelNavigator navigator,
        Action openWebApp, IReadOnlyDictionary<string, string>? notes = null,
        Func<string, string>? nameOf = null, string? sourceText = null, bool local = false, Action? saveReport = null,
        string? warningText = null, string? packText = null, string? country = null)
    {
        _local = local;
        _sourceText = sourceText ?? string.Empty;
        _warningText = warningText ?? string.Empty;
        // Falls back to SourceText, which reads _sourceText, so the assignment above must come
        // first.
        _packText = packText ?? SourceText;
        // The short warning label is set only when a non-empty warning text was passed.
        _warningShort = warningText != null && warningText.Length > 0 ? strings[UiKeys.LocalReportWarningShort] : string.Empty;
        _saveReportLabel = strings[UiKeys.LocalReportSaveReport];
        // The command can execute only when a saveReport delegate was supplied; otherwise invoking
        // it does nothing.
        _saveReportCommand = new RelayCommand(() => saveReport?.Invoke(), () => saveReport != null);
        _canSaveReport = saveReport != null;
        _notes = notes ?? new Dictionary<string, string>(StringComparer.Ordinal);
        _nameOf = nameOf!;
        _report = report;
        _strings = strings;
        _navigator = navigator;
        _openWebApp = openWebApp;

        // A non-empty country switches the header to the validation title formatted with that
        // country.
        _header = country != null && country.Length > 0 ? strings.Format(UiKeys.LocalReportValidationTitle, country) : strings[UiKeys.LocalReportTitle];
        _emptyText = strings[UiKeys.LocalReportEmpty];

        // Only Active audits get tabs; every other status goes to the unavailable list built
        // below.
        var audits = report.Audits.Where(k => k.Status is AuditStatus.Active).ToList();
        // With no active audit there are no tabs at all, not even "all". Otherwise the first tab
        // has an empty Id and report-wide totals, and its review figure is Review + NoData. Each
        // audit tab is flagged when all of its rules are Unchecked, and an audit with no rules is
        // flagged too, because All is true on an empty sequence.
        _tabs = audits.Count == 0
            ? Array.Empty<AuditTabViewModel>()
            : new List<AuditTabViewModel>
            {
                new(string.Empty, strings[UiKeys.LocalReportAll], report.Summary.Violated, SelectAudit, report.Summary.Review + report.Summary.NoData, false,
                    UiKeys.LocalReportViewAll)
            }.Concat(audits.Select(k =>
            {
                // Per-audit tab badges come from the audit's own findings, not from the report
                // summary.
                var counts = Counts(k.Id);
                return new AuditTabViewModel(k.Id, AuditName(k), counts.Violated, SelectAudit, counts.Review + counts.NoData,
                    report.Rules.Where(r => r.Audit == k.Id).All(Unchecked),
                    strings[UiKeys.LocalReportViewDisabled]);
            }))
                .ToList();
        if (_tabs.Count > 0)
        {
            // The "all" tab starts selected to match the null _selectedAudit. It is set directly
            // rather than through SelectAudit, so no extra Refresh runs before the one at the end.
            _tabs[0].IsSelected = true;
        }

        _unavailable = report.Audits.Where(k => k.Status is not AuditStatus.Active).Select(k => new UnavailableAuditViewModel(AuditName(k), ReasonText(k))).ToList();
        // Reads Unavailable, so it depends on _unavailable being assigned on the previous line.
        _unavailableHeader = strings.Format(UiKeys.LocalReportUnavailableHeader, Unavailable.Count);
        _toggleUnavailableCommand = new RelayCommand(() => IsUnavailableOpen = !IsUnavailableOpen);
        _toggleNotCheckedCommand = new RelayCommand(() => IsNotCheckedOpen = !IsNotCheckedOpen);
        // Refresh reads the tabs, strings and report fields, so it must stay last in the
        // constructor.
        Refresh();
    }

    public string Header => _header;

    public string SourceText => _sourceText;

    public bool HasSource => SourceText.Length > 0;

    public string WarningText => _warningText;

    public bool HasWarning => WarningText.Length > 0;

    public string WarningShort => _warningShort;

    public string PackText => _packText;

    public bool HasSavedText => _savedText.Length > 0;

    public RelayCommand SaveReportCommand => _saveReportCommand;

    public string SaveReportLabel => _saveReportLabel;

    public bool CanSaveReport => _canSaveReport;
    
    public string SavedText
    {
        get => _savedText;
        internal set
        {
            // HasSavedText is derived from this field, so it is re-announced only when Set reports
            // a change.
            if (Set(ref _savedText, value))
            {
                OnPropertyChanged(nameof(HasSavedText));
            }
        }
    }

    public string CheckedText
    {
        get => _checkedText;
        private set => Set(ref _checkedText, value);
    }

    public string EmptyText => _emptyText;

    public string Note
    {
        get => _note;
        private set
        {
            if (Set(ref _note, value))
            {
                OnPropertyChanged(nameof(HasNote));
            }
        }
    }

    public bool HasNote => _note.Length > 0;

    /// <summary>
    /// Ouvre le rapport directement sur l’onglet d’un référentiel — l’action « Voir les
    /// événements » passe par la même entrée qu’un clic, sans second chemin.
    /// </summary>
    public void SelectAudit(string id)
    {
        var tab = _tabs.FirstOrDefault(k => k.Id == id);
        if (tab != null)
        {
            SelectAudit(tab);
        }
    }

    public IReadOnlyList<AuditTabViewModel> Tabs => _tabs;

    public bool HasTabs => Tabs.Count > 0;

    public IReadOnlyList<UnavailableAuditViewModel> Unavailable => _unavailable;

    public bool HasUnavailable => Unavailable.Count > 0;

    public string UnavailableHeader => _unavailableHeader;

    public RelayCommand ToggleUnavailableCommand => _toggleUnavailableCommand;

    public bool IsUnavailableOpen
    {
        get => _unavailableOpen;
        private set => Set(ref _unavailableOpen, value);
    }

    public IReadOnlyList<CounterViewModel> Counters
    {
        get => _counters;
        private set => Set(ref _counters, value);
    }

    public IReadOnlyList<FindingGroupViewModel> Groups
    {
        get => _groups;
        private set => Set(ref _groups, value);
    }

    public bool IsEmpty => Groups.Count == 0;

    public IReadOnlyList<NotCheckedRuleViewModel> NotChecked
    {
        get => _notChecked;
        private set
        {
            if (Set(ref _notChecked, value))
            {
                OnPropertyChanged(nameof(HasNotChecked));
            }
        }
    }

    public bool HasNotChecked => _notChecked.Count > 0;

    public string NotCheckedHeader
    {
        get => _notCheckedHeader;
        private set => Set(ref _notCheckedHeader, value);
    }

    public RelayCommand ToggleNotCheckedCommand => _toggleNotCheckedCommand;

    public bool IsNotCheckedOpen
    {
        get => _notCheckedOpen;
        private set => Set(ref _notCheckedOpen, value);
    }

    /// <summary>
    /// Because &amp;&amp; binds tighter than ||, a rule is unchecked if it has a reason, or if
    /// Checked is 0 and all four tallies are 0. For example, a rule with Checked 0 and Ok 3 is not
    /// unchecked, yet IsRuleChecked is also false for it.
    /// </summary>
    private static bool Unchecked(RuleSummary k)
    {
        return k.NotCheckedReason.Length > 0 || k.Checked == 0 && k.Violated + k.Review + k.NoData + k.Ok == 0;
    }

    private string AuditName(AuditSummary audit)
    {
        // A lookup that returns the key itself is treated as having no translation, and the
        // audit's own Title is used instead.
        var key = AuditKeys.TitleKey(audit.Id);
        var name = _strings[key];
        return name != key ? name : audit.Title;
    }

    private string ReasonText(AuditSummary audit)
    {
        // A reason with no key yields an empty text rather than a lookup.
        var key = AuditKeys.ReasonKey(audit.Reason);
        return key == null ? string.Empty : _strings[key];
    }

    /// <summary>
    /// Compteurs de l’onglet sélectionné — le résumé entier parlait mal après avoir choisi
    /// un référentiel.
    /// </summary>
    private (int Violated, int Review, int NoData, int Ok) Counts(string? audit)
    {
        // Null means the "all" tab, which uses the report-wide summary.
        if (audit == null)
        {
            var summary = _report.Summary;
            return (summary.Violated, summary.Review, summary.NoData, summary.Ok);
        }

        // Les événements de cet onglet — le résumé du rapport cumule tous les référentiels.
        int Count(Outcome outcome)
        {
            // Sums each finding's Count rather than counting findings. Two violated findings with
            // counts 3 and 2 give 5.
            return _report.Findings.Where(k => k.Audit == audit && k.Outcome == outcome).Sum(k => k.Count);
        }

        // The Ok figure comes from the rules' Ok tallies, not from findings.
        return (Count(Outcome.Violated), Count(Outcome.Review), Count(Outcome.NoData), _report.Rules.Where(r => r.Audit == audit).Sum(k => k.Ok));
    }

    private void SelectAudit(AuditTabViewModel tab)
    {
        _selectedAudit = tab.Id.Length == 0 ? null : tab.Id;
        // Changing tab clears the outcome filter, so the new tab opens unfiltered.
        _activeOutcome = null;
        // A note is shown only for a specific audit that has an entry in the notes map.
        Note = _selectedAudit != null && _notes.TryGetValue(_selectedAudit, out var note) ? note : string.Empty;
        foreach (var candidate in Tabs)
        {
            // Reference equality guarantees that exactly the clicked tab is marked selected.
            candidate.IsSelected = ReferenceEquals(candidate, tab);
        }

        Refresh();
    }

    private void SelectCounter(CounterViewModel counter)
    {
        // Clicking the active counter again clears the filter. Both Ok counters share Outcome.Ok,
        // so either one toggles the same filter and both light up together.
        _activeOutcome = _activeOutcome == counter.Outcome ? null : counter.Outcome;
        foreach (var candidate in Counters)
        {
            candidate.IsActive = _activeOutcome == candidate.Outcome;
        }

        // Refresh replaces the counters with new objects, and their active state is reapplied
        // there from _activeOutcome.
        Refresh();
    }

    private void Refresh()
    {
        var counts = Counts(_selectedAudit);
        var counters = new List<CounterViewModel>
        {
            new(Outcome.Violated, _strings[UiKeys.LocalReportCountViolated], counts.Violated, SelectCounter),
            new(Outcome.Review, _strings[UiKeys.LocalReportCountReview], counts.Review, SelectCounter),
            new(Outcome.NoData, _strings[UiKeys.LocalReportCountNoData], counts.NoData, SelectCounter),
            new(Outcome.Ok, _strings[UiKeys.LocalReportCountOk], counts.Ok, SelectCounter)
        };
        // Applies only when the scope has at least one finding and all of them belong to IDS
        // audits; the Any check is needed because All is true on an empty scope. In that case a
        // zero NoData counter is dropped.
        if (_report.Findings.Where(Scope).All(k => IdsFindings.IsIdsAudit(k.Audit))
            && _report.Findings.Any(Scope))
        {
            counters.RemoveAll(k => k.Count == 0 && k.Outcome is Outcome.NoData or Outcome.NotChecked);
        }

        // The "all" tab uses the report's full rule list, and an audit tab uses only that audit's
        // rules.
        IList<RuleSummary> rules = _selectedAudit != null ? _report.Rules.Where(k => k.Audit == _selectedAudit).ToList() : _report.Rules;
        var (normed, other) = LocalReportDocument.PassedSplit(rules);
        // When some rule in scope carries a norm and PassedSplit reports other rules, the single
        // Ok counter is split in place: it becomes the normed count, followed by an "other rules"
        // counter, both keeping Outcome.Ok.
        if (rules.Any(k => k.Norm.Length > 0) && other > 0)
        {
            var index = counters.FindIndex(k => k.Outcome == Outcome.Ok);
            counters[index] = new CounterViewModel(Outcome.Ok, _strings[UiKeys.LocalReportCountNormed], normed, SelectCounter);
            counters.Insert(index + 1, new CounterViewModel(Outcome.Ok, _strings[UiKeys.LocalReportCountOtherRules], other, SelectCounter));
        }

        foreach (var counter in counters)
        {
            counter.IsActive = _activeOutcome == counter.Outcome;
        }

        Counters = counters;
        IList<RuleSummary> checkedRules = _selectedAudit != null ? _report.Rules.Where(k => k.Audit == _selectedAudit).ToList() : _report.Rules;
        // The "all" tab uses the summary totals. An audit tab counts its rules that pass
        // IsRuleChecked; an audit with 4 rules, 3 of them checked, gives the arguments 3 and 4.
        var checkedCount = _selectedAudit == null ? _report.Summary.RulesChecked : checkedRules.Count(IsRuleChecked);
        var key = _selectedAudit != null && IdsFindings.IsIdsAudit(_selectedAudit) ? UiKeys.LocalReportRulesVerifiedIds : UiKeys.LocalReportRulesVerified;
        CheckedText = _strings.Format(key, checkedCount, _selectedAudit == null ? _report.Summary.RulesTotal : checkedRules.Count);
        // IDS audits use their own wording, prefixed with the tab title and an em dash.
        if (key == UiKeys.LocalReportRulesVerifiedIds)
        {
            var selectedTab = _tabs.FirstOrDefault(k => k.Id == _selectedAudit);
            if (selectedTab != null)
            {
                CheckedText = selectedTab.Title + UiContext.EmDash + CheckedText;
            }
        }

        var withCriterion = checkedRules.Where(k => k.Norm.Length > 0).ToList();
        var noCriterion = checkedRules.Where(k => k.Norm.Length == 0).ToList();
        // Only for the generic wording: when the scope mixes rules with and without a norm, the
        // text is replaced by separate checked/total pairs for each kind.
        if (key == UiKeys.LocalReportRulesVerified && withCriterion.Count > 0 && noCriterion.Count > 0)
        {
            CheckedText = _strings.Format(UiKeys.LocalReportChecksByCriterion, withCriterion.Count(IsRuleChecked), withCriterion.Count,
                noCriterion.Count(IsRuleChecked), noCriterion.Count);
        }

        // A rule's own reason is preferred, and the generic "not checked" text is used when it has
        // none.
        NotChecked = checkedRules.Where(Unchecked).Select(k => new NotCheckedRuleViewModel(k.Title, k.NotCheckedReason.Length > 0 ? k.NotCheckedReason : _strings[UiKeys.LocalReportRuleNotChecked])).ToList();
        NotCheckedHeader = _strings.Format(UiKeys.LocalReportNotChecked, NotChecked.Count);
        var findings = _report.Findings.Where(k => _selectedAudit == null || k.Audit == _selectedAudit).Where(k => _activeOutcome == null ? k.Outcome != Outcome.NotChecked : k.Outcome == _activeOutcome);
        Groups = findings.GroupBy(k => k.RuleId).Select(k =>
        {
            // A group takes the lowest Outcome value among its findings. Rows are ordered by
            // outcome, then by descending count.
            var outcome = k.Min(k => k.Outcome);
            return new FindingGroupViewModel(k.Key, k.First().Title, OutcomeText.OutcomeCode(outcome), k.Sum(k => k.Count),
                k.OrderBy(k => k.Outcome).ThenByDescending(k => k.Count).Select(k => new FindingRowViewModel(k, _strings, _navigator, _openWebApp, _nameOf!,
                    _local, LocalReportDocument.RuleNorm(_report, k.RuleId))).ToList());
        }).OrderBy(Rank).ThenByDescending(k => k.Count).ToList();
        // Only the first row of the top group opens expanded.
        if (Groups.Count > 0 && Groups[0].Rows.Count > 0)
        {
            Groups[0].Rows[0].IsExpanded = true;
        }

        // IsEmpty is computed from Groups and has no setter, so it is announced by hand after
        // Groups changes.
        OnPropertyChanged(nameof(IsEmpty));
    }

    private bool Scope(Finding k)
    {
        // Same scope test as the findings filter in Refresh, kept as a method so it can be passed
        // to Where and Any.
        return _selectedAudit == null || k.Audit == _selectedAudit;
    }

    internal static bool IsRuleChecked(RuleSummary k)
    {
        // Needs a positive Checked and no reason. Tallies alone do not count, so a rule with Ok 3
        // and Checked 0 is not counted as checked.
        return k.NotCheckedReason.Length == 0 && k.Checked > 0;
    }

    /// <summary>
    /// Rangement des groupes : la valeur la plus grave d’abord, puis la plus grande portée
    /// dans l’onglet.
    /// </summary>
    private int Rank(FindingGroupViewModel k)
    {
        // Ranks by the lowest Outcome of that rule across every finding in the report, not only
        // the current tab. Ties are then broken by group count in Refresh, and a group without
        // rows sorts last.
        return k.Rows.Count == 0 ? int.MaxValue : _report.Findings.Where(f => f.RuleId == k.RuleId).Min(f => (int)f.Outcome);
    }
}
