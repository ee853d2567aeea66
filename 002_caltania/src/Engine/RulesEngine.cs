using System;
using System.Collections.Generic;
using System.Linq;
using Annotations3;
using Caltania.Rules.Engine.Inventory;
using Caltania.Rules.Engine.Market;
using Caltania.Rules.Engine.Packs;
using Caltania.Rules.Engine.Py;

namespace Caltania.Rules.Engine;

/// <summary>Evaluates a market's rules on a model inventory and gathers the report.</summary>
public static class RulesEngine
{
    /// <summary>
    /// Failure codes a CheckResult carries when no report is produced.
    /// </summary>
    public const string NoEngine = "no-engine";
    public const string Gated = "gated";
    public const string RuleFailed = "rule-failed";

    /// <summary>Runs an opened pack, as long as its validity window holds at <paramref name="now"/>.</summary>
    public static CheckResult Check(OpenedRulePack opened, ModelInventory inventory,
        IReadOnlyDictionary<string, PyValue>? facts, DateTimeOffset now, CheckOptions? options = null)
    {
        if (opened == null) throw new ArgumentNullException(nameof(opened));
        // NotBefore is inclusive and ExpiresAt exclusive, so a pack checked exactly at ExpiresAt
        // is already expired.
        if (now < opened.Header.NotBefore) return CheckResult.Failure(RulePackException.NotYetValid);
        if (now >= opened.Header.ExpiresAt) return CheckResult.Failure(RulePackException.Expired);
        return CheckTrustedData(opened.Market, inventory, facts, options);
    }

    /// <summary>Runs market data the caller already trusts (a pack opened by the gate, or the open set).</summary>
    public static CheckResult CheckTrustedData(MarketPack market, ModelInventory inventory,
        IReadOnlyDictionary<string, PyValue>? facts, CheckOptions? options = null)
    {
        if (market == null) throw new ArgumentNullException(nameof(market));
        if (inventory == null) throw new ArgumentNullException(nameof(inventory));
        options ??= CheckOptions.Default;
        // Only data-driven markets that carry texts can run; any other engine fails with NoEngine
        // and the engine's name.
        if (market.Engine != MarketEngine.Data || market.Texts == null)
            return CheckResult.Failure(NoEngine, market.Engine.ToString());
        var texts = market.Texts.Prefer(options.Languages);
        var run = new RuleRun(market, texts, inventory, facts ?? new Dictionary<string, PyValue>(), options.MaxElementsPerFinding);
        // Every gate must hold before any rule runs. The fact must be a string listed in the
        // gate's values, or the whole check fails with the gate's rendered reason.
        foreach (var gate in market.Manifest!.Gates)
        {
            var value = run.Fact(gate.Fact);
            if (value.Kind != PyKind.Str || !gate.Values.Contains(value.AsStr))
                return CheckResult.Failure(Gated, texts.Render(gate.Reason));
        }

        var findings = new List<Finding>();
        var stats = new List<RuleStat>();
        foreach (var rule in market.Rules)
        {
            RuleOutput output;
            // A PyException from any rule ends the whole check; findings already gathered from
            // earlier rules are dropped.
            try { output = RuleEvaluator.EvaluateByKind(rule, run); }
            catch (PyException e) { return CheckResult.Failure(RuleFailed, rule.Id + ": " + e.Message); }
            foreach (var finding in output.Findings)
            {
                // a certain failure is a violation; an uncertain one asks for review
                if (finding.Outcome == Outcome.Fail) finding.Outcome = Outcome.Violated;
                else if (finding.Outcome == Outcome.Advisory) finding.Outcome = Outcome.Review;
                findings.Add(finding);
            }
            // The sums run after the remapping above, so Fail findings count as Violated and
            // Advisory ones as Review. Each finding adds its Count, not 1.
            stats.Add(new RuleStat
            {
                RuleId = rule.Id,
                Title = texts.Render(rule.Title),
                Norm = RuleEvaluator.DescribeNorm(rule, run),
                Audit = rule.Audit,
                Checked = output.Checked,
                Ok = output.Ok,
                Violated = output.Findings.Where(f => f.Outcome == Outcome.Violated).Sum(f => f.Count),
                Review = output.Findings.Where(f => f.Outcome == Outcome.Review).Sum(f => f.Count),
                NoData = output.Findings.Where(f => f.Outcome == Outcome.NoData).Sum(f => f.Count),
                NotCheckedReason = output.NotCheckedReason,
            });
        }

        var report = new Report
        {
            ModelId = inventory.ModelId,
            Findings = findings,
            Stats = stats,
            Audits = market.Audits.Select(a => new AuditEntry(a.Id, texts.Render(a.Title), a.Reason)).ToList(),
            Ruleset = market.VersionLabel,
        };
        // Counts are formatted with the invariant culture so the digits do not follow the user's
        // locale.
        report.SummaryText = texts.Render(MarketPack.CoreTexts[0], new Dictionary<string, string>(StringComparer.Ordinal)
        {
            ["total"] = report.RulesTotal.ToString(System.Globalization.CultureInfo.InvariantCulture),
            ["checked"] = report.RulesChecked.ToString(System.Globalization.CultureInfo.InvariantCulture),
        });
        return CheckResult.Success(report);
    }
}
