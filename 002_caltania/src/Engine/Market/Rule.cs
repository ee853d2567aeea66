using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Caltania.Rules.Engine.Py;
using Annotations3;
using Resources;
using Raw = Caltania.Rules.Engine.Py.PyValue;

namespace Caltania.Rules.Engine.Market;

/// <summary>A rule as the rule pack holds it. Fields specific to another kind
/// are null.</summary>
[SuppressMessage(category: "Performance", checkId: "CA1819",
    Justification = "the read rule document, carried whole across trips")]
public sealed class Rule
{
    /// <summary>The closed set of kinds this version reads — one and only one section
    /// (below) per rule.</summary>
    public static readonly string[] Kinds = [Market.Keys.Threshold, Market.Keys.Presence,
        Market.Keys.Unique, Market.Keys.Warnings, Market.Keys.Count, Market.Keys.NotCollected];

    public string Id { get; internal set; } = "";
    public int Version { get; internal set; }

    /// <summary>Publication date.</summary>
    public string Since { get; internal set; } = "";

    public string Status { get; internal set; } = "";
    public string Kind { get; internal set; } = "";

    public string Audit { get; internal set; } = "";

    public string Title { get; internal set; } = "";

    /// <summary>The defined term this rule is tied to; null when the rule is tied to no term.</summary>
    public string? Norm { get; internal set; }

    public IReadOnlyList<string> Refs { get; internal set; } = [];

    /// <summary>The scope of the rule; null only for a NOT_COLLECTED rule.</summary>
    public Scope? Scope { get; internal set; }

    /// <summary>The rule's texts as <c>(lang, text)</c> pairs. <see cref="HasText(string)"/> and
    /// <see cref="Text(string)"/> look from here.</summary>
    public IReadOnlyList<(string, string)> Texts { get; internal set; } = [];

    /// <summary>Missing-term blocks, one <c>(block, words…)</c> entry per block.</summary>
    public IReadOnlyList<(string, IReadOnlyList<string>)> Missing { get; internal set; } = [];

    public string? Label { get; internal set; }

    public string? LabelBare { get; internal set; }

    /// <summary>
    /// This is Pass when the document omits it; Read accepts only Pass or Fail here, never Warn.
    /// </summary>
    public string Ceiling { get; internal set; } = Market.Keys.PassOutcome;

    // exactly one of these, matching Kind — null otherwise
    public ThresholdSpec? Threshold { get; internal set; }

    public PresenceSpec? Presence { get; internal set; }

    public UniqueSpec? Unique { get; internal set; }

    public WarningsSpec? Warnings { get; internal set; }

    public CountSpec? Count { get; internal set; }

    public string? NotCollectedReason { get; internal set; }

    public string Description { get; internal set; } = "";

    /// <summary>Does the rule carry a text in this language.</summary>
    public bool HasText(string @case) => Texts.Any(t => t.Item1 == @case);

    /// <summary>The rule's text in language <c>case</c>.</summary>
    public string Text(string @case)
    {
        // The first text in that language is returned. A missing language throws, so callers that
        // cannot be sure should ask HasText first.
        foreach (var (l, t) in Texts) { if (l == @case) return t; }
        throw new KeyNotFoundException(Market.Keys.RuleTextAbsentPrefix + @case);
    }

    /// <summary>The missing-term block <c>case</c>, or empty if this rule has none
    /// (see <see cref="Missing"/>).</summary>
    public IReadOnlyList<string> MissingOf(string? @case)
    {
        // The first block with that name is returned. With no match, including a null name, the
        // result is an empty list rather than an error.
        foreach (var (block, words) in Missing) { if (block == @case) return words; }
        return [];
    }

    /// <summary>Reads a rule, <paramref name="path"/> being its document path in errors.
    /// The kind's own section must be present, alone, and match the kind.</summary>
    internal static Rule Read(Raw root, string path)
    {
        var top = RecordReader.Open(root, path);

        // --- top shell ---
        var id = top.GetString(Market.Keys.Id, null, Market.Keys.IdPattern, 0, 128);
        // The per-rule path is built from the id, so the id is read before any other field whose
        // errors should name the rule.
        var p = path + Market.Keys.RuleDoc1 + id + StringTable.ResourceString111();
        string? notCollectedReason = null;
        // The NOT_COLLECTED section is read ahead of the initializer so its reason can be stored.
        // It is closed with its own EnsureAllRead, so stray keys inside it are rejected.
        var notCollected = top.GetOptionalSection(Market.Keys.notCollectedSec);
        if (notCollected is not null)
        {
            notCollectedReason = notCollected.GetString(Market.Keys.RuleNotCollectedReason, null, null, 0, int.MaxValue);
            notCollected.EnsureAllRead();
        }
        var rule = new Rule
        {
            Id = id,
            Version = top.GetInt(Market.Keys.Version, null, 1),
            Since = top.GetDate(Market.Keys.Since),
            Status = top.GetEnum(Market.Keys.Status, null, Market.Statuses),
            Kind = top.GetEnum(Market.Keys.Kind, null, Kinds),
            Audit = top.GetString(Market.Keys.Audit, null, null, 0, int.MaxValue),
            Title = top.GetString(Market.Keys.Title, null, null, 0, int.MaxValue),
            Norm = top.GetOptionalString(Market.Keys.Norm, null),
            Refs = top.GetStrings(Market.Keys.Refs, false, 0),
            Scope = top.HasKey(Market.Keys.Scope) && !top.GetValue(Market.Keys.Scope).IsNone
                        ? Scope.Parse(top.GetValue(Market.Keys.Scope), p + Market.Keys.RuleScope) : SkipScope(top, Market.Keys.Scope),
            Texts = top.GetStringEntries(Market.Keys.TextsSection, false),
            Missing = top.GetEntries(Market.Keys.MissingSection, false).Select(e =>
            {
                // a missing block is a list of words
                if (e.Item2.Kind != PyKind.List)
                    throw top.CreateError("{missing}" + e.Item1, " — a missing block is a list of words");
                // Every word in a missing block must be a string; a list holding a number fails
                // here and names the block.
                string ReadName(PyValue x)
                {
                    if (x.Kind != PyKind.Str)
                        throw top.CreateError("{missing}" + e.Item1, StringTable.ResourceString4125());
                    return x.AsStr;
                }
                // The cast makes the tuple match the element type of Missing.
                return (e.Item1, (IReadOnlyList<string>)e.Item2.AsList.Select(ReadName).ToList());
            }).ToList(),
            Label = top.GetOptionalString(Market.Keys.Label, null),
            LabelBare = top.GetOptionalString(Market.Keys.BareField, null),
            Ceiling = top.GetEnum(Market.Keys.Ceiling, Market.Keys.PassOutcome, new[] { Market.Keys.PassOutcome, Market.Keys.OutcomeFail }),
            Threshold = top.GetOptionalSection(Market.Keys.Threshold) is null ? null
                        : ThresholdSpec.Parse(top.GetValue(Market.Keys.Threshold), p + Market.Keys.RuleBloc),
            Presence = top.GetOptionalSection(Market.Keys.Presence) is null ? null
                        : PresenceSpec.Read(top.GetValue(Market.Keys.Presence), p + Market.Keys.RuleBlockPresence),
            Unique = top.GetOptionalSection(Market.Keys.Unique) is null ? null
                        : UniqueSpec.Read(top.GetValue(Market.Keys.Unique), p + Market.Keys.RuleBloc2),
            Warnings = top.GetOptionalSection(Market.Keys.Warnings) is null ? null
                        : WarningsSpec.Read(top.GetValue(Market.Keys.Warnings), p + Market.Keys.RuleBlockAvertissements),
            Count = top.GetOptionalSection(Market.Keys.Count) is null ? null
                        : CountSpec.Read(top.GetValue(Market.Keys.Count), p + Market.Keys.RuleBloc3),
            NotCollectedReason = notCollectedReason,
            Description = top.GetString(Market.Keys.Desc, "", null, 0, int.MaxValue),
        };
        // This runs only after every key, including each optional section, has been fetched. Any
        // key the rule does not know then raises an error instead of being ignored.
        top.EnsureAllRead();

        // --- the kind's own section must be present, a single one, and matching Kind ---
        var found = new List<string>();
        if (rule.Threshold is not null) found.Add(Market.Keys.Threshold);
        if (rule.Presence is not null) found.Add(Market.Keys.Presence);
        if (rule.Unique is not null) found.Add(Market.Keys.Unique);
        if (rule.Warnings is not null) found.Add(Market.Keys.Warnings);
        if (rule.Count is not null) found.Add(Market.Keys.Count);
        if (rule.NotCollectedReason is not null) found.Add(Market.Keys.NotCollected);
        // Exactly one kind section may be present, and it must be the one Kind names. A rule of
        // kind Threshold that also carries a Presence section gives two entries and is rejected,
        // and so is one with no section at all. A NOT_COLLECTED rule counts through its reason,
        // not through a spec object.
        if (found.Count != 1 || found[0] != rule.Kind)
            throw new MarketDataException(p + Market.Keys.RuleBloc9 + rule.Kind + Market.Keys.RuleBloc4);
        // Every kind but NOT_COLLECTED needs a scope. This check runs after the section check, so
        // a rule with a wrong section fails on the section first.
        if (rule.Kind != Market.Keys.NotCollected && rule.Scope is null)
            throw new MarketDataException(p + Market.Keys.RuleBloc6);
        return rule;
    }

    /// <summary>Marks a missing or empty scope as read; the rule then has no scope.</summary>
    private static Scope? SkipScope(RecordReader reader, string key)
    {
        // The value is fetched only so the reader marks the key as read; without this,
        // EnsureAllRead would reject a scope given as None. Both an absent key and an explicit
        // None end here and leave Scope null.
        reader.GetValue(key);
        return null;
    }
}

/// <summary>PRESENCE's section of a rule.</summary>
[SuppressMessage(category: "Performance", checkId: "CA1819",
    Justification = "the read rule document, carried whole across trips")]
public sealed class PresenceSpec
{
    public IReadOnlyList<Condition> Consider { get; internal set; } = [];
    public IReadOnlyList<Condition> Defect { get; internal set; } = [];
    /// <summary>
    /// When omitted this is the at-or-above mode; Read accepts only that mode and the strict mode.
    /// </summary>
    public string DefectMode { get; internal set; } = Market.Keys.AtOrAboveMode;
    public string Outcome { get; internal set; } = "";

    public string? SumField { get; internal set; }

    public IReadOnlyList<Condition> Unknown { get; internal set; } = [];

    /// <summary>The closed outcome set.</summary>
    internal static readonly string[] AllowedOutcomes = [Market.Keys.PassOutcome, Market.Keys.OutcomeFail, Market.Keys.OutcomeWarn];

    internal static PresenceSpec Read(Raw pv, string path)
    {
        var t = RecordReader.Open(pv, path);
        var p = new PresenceSpec
        {
            Consider = Condition.ParseAll(t.GetList(Market.Keys.ConsiderSection, false, 0),
                                  path + Market.Keys.ConsiderField),
            Defect = Condition.ParseAll(t.GetList(Market.Keys.DefectSection, true, 1), path + Market.Keys.DefBloc),
            DefectMode = t.GetEnum(Market.Keys.Ps_defect, Market.Keys.AtOrAboveMode, new[] { Market.Keys.AtOrAboveMode, Market.Keys.StrictMode }),
            Outcome = t.GetEnum(Market.Keys.OutcomeKey, null, AllowedOutcomes),
            SumField = t.GetOptionalString(Market.Keys.SumLower, null),
            Unknown = Condition.ParseAll(t.GetList(StringTable.ResourceString24(), false, 0), path + Market.Keys.UnknownKey),
        };
        t.EnsureAllRead();
        return p;
    }
}

/// <summary>UNIQUE's section of a rule.</summary>
public sealed class UniqueSpec
{
    public IReadOnlyList<Condition> Consider { get; internal set; } = [];
    public IReadOnlyList<string> Key { get; internal set; } = [];
    public string ValueField { get; internal set; } = "";
    public string Outcome { get; internal set; } = "";

    /// <summary>The tolerance parameter for key fields; null means exact equality only.</summary>
    public string? ToleranceParam { get; internal set; }

    /// <summary>The unit the key's numbers carry; null when the rule declares none.</summary>
    public string? KeyUnit { get; internal set; }

    internal static UniqueSpec Read(Raw bv, string path)
    {
        var b = RecordReader.Open(bv, path);
        var u = new UniqueSpec
        {
            Consider = Condition.ParseAll(b.GetList(Market.Keys.ConsiderSection, false, 0),
                                      path + Market.Keys.ConsiderField),
            Key = b.GetStrings(Market.Keys.KeySection, true, 1),
            ValueField = b.GetString(Market.Keys.ValueField, null, null, 0, int.MaxValue),
            Outcome = b.GetEnum(Market.Keys.OutcomeKey, null, PresenceSpec.AllowedOutcomes),
            ToleranceParam = b.GetOptionalString(Market.Keys.Tolerancefieldname, null),
            KeyUnit = b.GetOptionalString(Market.Keys.BlocUnitPath, null),
        };
        b.EnsureAllRead();
        return u;
    }
}

/// <summary>WARNINGS' section of a rule: the outcome per diagnostic severity. A severity
/// absent from the table falls on <see cref="DefaultOutcome"/>.</summary>
public sealed class WarningsSpec
{
    [SuppressMessage(category: "Performance", checkId: "CA1819",
        Justification = "the read rule document, carried whole across trips")]
    public IReadOnlyList<(string, string)> SeverityOutcomes { get; internal set; } = [];

    public string DefaultOutcome { get; internal set; } = Market.Keys.OutcomeFail;

    /// <summary>The cap on diagnostics carried by the warning report.</summary>
    public int TextLimit { get; internal set; }

    public string CountField { get; internal set; } = "";

    public string TruncatedOutcome { get; internal set; } = Market.Keys.OutcomeWarn;

    internal static WarningsSpec Read(Raw wv, string path)
    {
        var w = RecordReader.Open(wv, path);
        var pairs = w.GetStringEntries(Market.Keys.SeverityOutcomesField, false);
        // Outcomes in the table are checked here because GetStringEntries does not restrict
        // values. DefaultOutcome and TruncatedOutcome are restricted through GetEnum instead.
        foreach (var (k, o) in pairs)
            if (Array.IndexOf(PresenceSpec.AllowedOutcomes, o) < 0)
                throw w.CreateError("{wolf_*}" + k, " — not a decided outcome");
        // SeverityOutcomes keeps the list as read, in document order, which is the order
        // OutcomeFor searches.
        var s = new WarningsSpec
        {
            SeverityOutcomes = pairs,
            DefaultOutcome = w.GetEnum(Market.Keys.DefaultOutcome, Market.Keys.OutcomeFail, PresenceSpec.AllowedOutcomes),
            TextLimit = w.GetInt(Market.Keys.TextLimit, null, 1),
            CountField = w.GetString(Market.Keys.CountField, null, null, 0, int.MaxValue),
            TruncatedOutcome = w.GetEnum(Market.Keys.TruncatedOutcome, Market.Keys.OutcomeWarn, PresenceSpec.AllowedOutcomes),
        };
        w.EnsureAllRead();
        return s;
    }

    /// <summary>The outcome to issue for severity <paramref name="sev"/>.</summary>
    internal string OutcomeFor(string sev)
    {
        // With duplicate severities the first entry wins. A severity not in the table, including
        // an empty table, gets DefaultOutcome, which is Fail unless the section sets it.
        foreach (var (s, o) in SeverityOutcomes)
            if (s == sev) return o;
        return DefaultOutcome;
    }
}

/// <summary>COUNT's section of a rule.</summary>
public sealed class CountSpec
{
    /// <summary>The condition — only <c>"None"</c> is accepted.</summary>
    public string When { get; internal set; } = Market.Keys.None;

    /// <summary>The outcome, one of <see cref="PresenceSpec.AllowedOutcomes"/>.</summary>
    public string Outcome { get; internal set; } = "";

    internal static CountSpec Read(Raw cv, string path)
    {
        var c = RecordReader.Open(cv, path);
        var k = new CountSpec
        {
            When = c.GetEnum(Market.Keys.WhenKey, null, new[] { Market.Keys.None }),
            Outcome = c.GetEnum(Market.Keys.OutcomeKey, null, PresenceSpec.AllowedOutcomes),
        };
        c.EnsureAllRead();
        return k;
    }
}
