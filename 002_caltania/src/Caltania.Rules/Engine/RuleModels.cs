using System;
using System.Collections.Generic;

namespace Caltania.Rules.Engine;

/// <summary>A reference to a norm clause in a finding.</summary>
public sealed record NormRef(string Code, string Clause);

/// <summary>A reference to an element a finding points at.</summary>
public sealed record ElementRef(string UniqueId, string ElementId, string Label);

/// <summary>One thing a rule found — a single element, model, or issue.</summary>
public sealed class Finding
{
    /// <summary>The identifier of the rule that produced this finding.</summary>
    public string RuleId { get; internal set; } = string.Empty;

    /// <summary>The finding's outcome — ok, violated, review, or nodata.</summary>
    public Outcome Outcome { get; internal set; }

    /// <summary>The rule's title.</summary>
    public string Title { get; internal set; } = string.Empty;

    /// <summary>A human-readable message describing the finding.</summary>
    public string Message { get; internal set; } = string.Empty;

    /// <summary>The norm clause the rule checks.</summary>
    public NormRef? Norm { get; internal set; }

    /// <summary>The measured value, when the rule measured one.</summary>
    public double? Measured { get; internal set; }

    /// <summary>The required value the measurement is compared against.</summary>
    public double? Required { get; internal set; }

    /// <summary>The unit of <see cref="Measured"/> and <see cref="Required"/>.</summary>
    public string Unit { get; internal set; } = string.Empty;

    /// <summary>The elements the finding points at.</summary>
    public IReadOnlyList<ElementRef> Elements { get; internal set; } = Array.Empty<ElementRef>();

    /// <summary>How many elements the finding covers.</summary>
    public int Count { get; internal set; } = 1;

    /// <summary>The identifiers the rule names as missing — its remediation detail.</summary>
    /// <remarks>Empty when the rule named none.</remarks>
    public IReadOnlyList<string> Missing { get; internal set; } = Array.Empty<string>();
}

/// <summary>Everything one rule achieved when evaluated against one conformed model.</summary>
public sealed class RuleOutput
{
    /// <summary>Every finding the rule raised.</summary>
    public IReadOnlyList<Finding> Findings { get; internal set; } = Array.Empty<Finding>();

    /// <summary>How many elements the rule actually checked.</summary>
    public int Checked { get; internal set; }

    /// <summary>How many checked elements raised no finding at all.</summary>
    public int Ok { get; internal set; }

    /// <summary>Why the rule checked nothing at all; empty when it looked at something.</summary>
    public string NotCheckedReason { get; internal set; } = string.Empty;

    /// <summary>There was nothing to check.</summary>
    public static readonly RuleOutput Empty = new();
}

/// <summary>Everything evaluating one rule achieved — checked, found, outcome counts, and the audit.</summary>
public sealed class RuleStat
{
    /// <summary>The rule's identifier.</summary>
    public string RuleId { get; internal set; } = string.Empty;

    /// <summary>The rule's title.</summary>
    public string Title { get; internal set; } = string.Empty;

    /// <summary>The norm code the rule cites.</summary>
    public string Norm { get; internal set; } = string.Empty;

    /// <summary>How many elements the rule checked.</summary>
    public int Checked { get; internal set; }

    /// <summary>How many checked elements the rule found compliant.</summary>
    public int Ok { get; internal set; }

    /// <summary>How many checked elements the rule found violated.</summary>
    public int Violated { get; internal set; }

    /// <summary>How many checked elements the rule submitted for review.</summary>
    public int Review { get; internal set; }

    /// <summary>How many checked elements the rule had no data to judge.</summary>
    public int NoData { get; internal set; }

    /// <summary>Why the rule checked nothing, when it did not run; empty otherwise.</summary>
    public string NotCheckedReason { get; internal set; } = string.Empty;

    /// <summary>The rule's full audit trail — what it checked, what it deferred, and why.</summary>
    public string Audit { get; internal set; } = string.Empty;

    /// <summary>Whether the rule checked at least one element and gave no reason for not checking.</summary>
    public bool WasChecked => NotCheckedReason.Length == 0 && Checked > 0;
}

/// <summary>Why a rule was bypassed rather than applied.</summary>
/// <param name="Id">The rule's identifier.</param>
/// <param name="Title">The rule's title.</param>
/// <param name="Reason">Why the rule was bypassed.</param>
public sealed record AuditEntry(string Id, string Title, string Reason);
