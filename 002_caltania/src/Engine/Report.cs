/*
 * Holds the results of a rule check (findings, per-rule stats and audits) and flattens them into a
 * nested PyValue dictionary through ToContract. Summary counts are derived on each read from
 * Findings and Stats rather than stored. ToContract first maps each rule id to its audit. It then
 * emits a top-level dict with a summary, audit rows (built as plain dictionaries and converted by
 * ToValue), rule rows and finding rows. Every key comes from Resources.StringTable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caltania.Rules.Engine.Py;

namespace Caltania.Rules.Engine;

public sealed class Report
{
    public const string ContractVersion = "1.0";

    public string ModelId { get; internal set; } = Resources.StringTable.iX();
    public IReadOnlyList<Finding> Findings { get; internal set; } = Array.Empty<Finding>();
    public IReadOnlyList<RuleStat> Stats { get; internal set; } = Array.Empty<RuleStat>();
    public IReadOnlyList<AuditEntry> Audits { get; internal set; } = Array.Empty<AuditEntry>();
    public string Ruleset { get; internal set; } = Resources.StringTable.iX();
    public string SummaryText { get; internal set; } = Resources.StringTable.iX();

    public int RulesTotal => Stats.Count;
    /// <summary>
    /// Counts only stats whose WasChecked is true, while RulesTotal counts every stat regardless.
    /// </summary>
    public int RulesChecked => Stats.Count(stat => stat.WasChecked);

    /// <summary>
    /// Sums each matching finding's Count rather than counting findings: two Violated findings with
    /// Count 3 and 2 give 5.
    /// </summary>
    public int CountOf(Outcome outcome) => Findings.Where(finding => finding.Outcome == outcome).Sum(finding => finding.Count);

    private Dictionary<string, object?> AuditToDictionary(AuditEntry audit)
    {
        // Not-counted by default: an audit with several rules reports it only when EVERY rule is not-counted — a shown counted happening
        // always outranks a not-counted one, so joint work and a single unchecked rule are not mistaken for each other.
        var rules = Stats.Where(stat => stat.Audit == audit.Id).ToList();
        // Example: three rules where one has an empty NotCheckedReason give counted true and a
        // null reason entry. An audit with no matching stats gives counted false and carries
        // audit.Reason.
        var counted = rules.Any(stat => stat.NotCheckedReason.Length == 0);
        return new Dictionary<string, object?>
        {
            [Resources.StringTable.jB()] = audit.Id, [Resources.StringTable.nN()] = audit.Title, [Resources.StringTable.xs()] = rules.Count,
            [Resources.StringTable.NH()] = counted ? Resources.StringTable.xT() : Resources.StringTable.xt(), [Resources.StringTable.Lf()] = counted ? null : audit.Reason,
        };
    }

    public PyValue ToContract()
    {
        // Ordinal keys; if two stats share a RuleId, the later one's audit wins. Finding rows look
        // up their audit here.
        var auditByRuleId = new Dictionary<string, string>(StringComparer.Ordinal);
        foreach (var s in Stats)
            auditByRuleId[s.RuleId] = s.Audit;
        var values = new PyDict();
        values.Set(Resources.StringTable.Xx(), PyValue.Str(Resources.StringTable.XY()));
        values.Set(Resources.StringTable.Xy(), PyValue.Str(ModelId));
        var summary = new PyDict();
        // The summary block holds RulesTotal and RulesChecked, then the outcome totals.
        summary.Set(Resources.StringTable.xq(), PyValue.Int(RulesTotal));
        summary.Set(Resources.StringTable.xR(), PyValue.Int(RulesChecked));
        summary.Set(Resources.StringTable.VJ(), PyValue.Int(CountOf(Outcome.Violated)));
        summary.Set(Resources.StringTable.Vj(), PyValue.Int(CountOf(Outcome.Review)));
        summary.Set(Resources.StringTable.xr(), PyValue.Int(CountOf(Outcome.NoData)));
        // The ok total comes from Stats, while the violated, review and no-data totals come from
        // Findings via CountOf.
        summary.Set(Resources.StringTable.Vk(), PyValue.Int(Stats.Sum(stat => stat.Ok)));
        values.Set(Resources.StringTable.xQ(), PyValue.Dict(summary));
        // Audit rows go through AuditToDictionary and then ToValue, so every value placed there
        // must be null, a string or an int.
        values.Set(Resources.StringTable.xS(), PyValue.List(Audits.Select(AuditToDictionary).Select(ToValue).ToList()));
        values.Set(Resources.StringTable.xs(), PyValue.List(Stats.Select(stat =>
        {
            var row = new PyDict();
            row.Set(Resources.StringTable.jB(), PyValue.Str(stat.RuleId));
            row.Set(Resources.StringTable.xW(), PyValue.Str(stat.Audit));
            row.Set(Resources.StringTable.nN(), PyValue.Str(stat.Title));
            row.Set(Resources.StringTable.xw(), PyValue.Str(stat.Norm));
            row.Set(Resources.StringTable.Nv(), PyValue.Int(stat.Checked));
            row.Set(Resources.StringTable.Vk(), PyValue.Int(stat.Ok));
            row.Set(Resources.StringTable.VJ(), PyValue.Int(stat.Violated));
            row.Set(Resources.StringTable.Vj(), PyValue.Int(stat.Review));
            row.Set(Resources.StringTable.xr(), PyValue.Int(stat.NoData));
            // An empty NotCheckedReason is emitted as None rather than as a string.
            row.Set(Resources.StringTable.xX(), stat.NotCheckedReason.Length > 0 ? PyValue.Str(stat.NotCheckedReason) : PyValue.None);
            return PyValue.Dict(row);
        }).ToList()));
        values.Set(Resources.StringTable.xx(), PyValue.List(Findings.Select(finding =>
        {
            var row = new PyDict();
            row.Set(Resources.StringTable.xY(), PyValue.Str(finding.RuleId));
            // A finding whose RuleId has no stat gets the Question() value as its audit instead of
            // throwing.
            row.Set(Resources.StringTable.xW(), PyValue.Str(auditByRuleId.TryGetValue(finding.RuleId, out var audit) ? audit : Resources.StringTable.Question()));
            row.Set(Resources.StringTable.xy(), PyValue.Str(OutcomeCodes.Code(finding.Outcome)));
            row.Set(Resources.StringTable.nN(), PyValue.Str(finding.Title));
            row.Set(Resources.StringTable.xZ(), PyValue.Str(finding.Message));
            // A missing norm becomes None; otherwise it becomes a nested dict carrying its Code
            // and Clause.
            if (finding.Norm is null)
                row.Set(Resources.StringTable.xw(), PyValue.None);
            else
            {
                var norm = new PyDict();
                norm.Set(Resources.StringTable.ResourceString92(), PyValue.Str(finding.Norm.Code));
                norm.Set(Resources.StringTable.xz(), PyValue.Str(finding.Norm.Clause));
                row.Set(Resources.StringTable.xw(), PyValue.Dict(norm));
            }
            // Nullable measured and required values map to Float when present and to None when
            // absent.
            row.Set(Resources.StringTable.YA(), finding.Measured is { } m ? PyValue.Float(m) : PyValue.None);
            row.Set(Resources.StringTable.He(), finding.Required is { } r ? PyValue.Float(r) : PyValue.None);
            row.Set(Resources.StringTable.ix(), PyValue.Str(finding.Unit));
            row.Set(Resources.StringTable.LG(), PyValue.Int(finding.Count));
            row.Set(Resources.StringTable.Ya(), PyValue.List(finding.Missing.Select(PyValue.Str).ToList()));
            // Each element becomes a dict of its unique id, element id and label.
            row.Set(Resources.StringTable.sk(), PyValue.List(finding.Elements.Select(element =>
            {
                var elementRow = new PyDict();
                elementRow.Set(Resources.StringTable.YB(), PyValue.Str(element.UniqueId));
                elementRow.Set(Resources.StringTable.Yb(), PyValue.Str(element.ElementId));
                elementRow.Set(Resources.StringTable.YC(), PyValue.Str(element.Label));
                return PyValue.Dict(elementRow);
            }).ToList()));
            return PyValue.Dict(row);
        }).ToList()));
        return PyValue.Dict(values);
    }

    /// <summary>
    /// Converts a plain dictionary to a PyDict, accepting only null, string and int values. Any
    /// other value type throws InvalidOperationException, so AuditToDictionary must keep to those
    /// types.
    /// </summary>
    private static PyValue ToValue(Dictionary<string, object?> values)
    {
        var row = new PyDict();
        foreach (var item in values)
            row.Set(item.Key, item.Value switch
            {
                null => PyValue.None,
                string text => PyValue.Str(text),
                int number => PyValue.Int(number),
                _ => throw new InvalidOperationException(Resources.StringTable.afV()),
            });
        return PyValue.Dict(row);
    }
}
