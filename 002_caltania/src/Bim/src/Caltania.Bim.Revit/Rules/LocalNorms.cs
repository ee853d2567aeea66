/*
 * Runs a rule pack over a model inventory and lowers the engine's dict-shaped report into the
 * FindingsReport export contract. CheckOpen takes an unsigned open-set pack, decodes it itself and
 * runs it through CheckTrustedData. Check first opens a signed pack against trusted keys,
 * expectations and the current time. Both then load the inventory against the pack's market
 * schema, run the engine, convert the report with ToFindings, validate it and wrap it with pack
 * details. Failures after the null-argument checks come back as Refused results carrying a code
 * and a detail.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Caltania.Bim.Contracts;
using Caltania.Bim.Findings.V2;
using Caltania.Bim.Inventory.V2;
using Caltania.Rules.Engine;
using Caltania.Rules.Engine.Inventory;
using Caltania.Rules.Engine.Market;
using Caltania.Rules.Engine.Packs;
using Caltania.Rules.Engine.Py;
using Caltania.Rules.V1;
using Finding = Caltania.Bim.Findings.V2.Finding;
using Outcome = Caltania.Bim.Findings.V2.Outcome;
namespace Caltania.Bim.Rules
{
    public static class LocalNorms
    {
        /// <summary>
        /// Refusal codes both entry points use for an inventory that fails to load and for a
        /// converted report that fails validation.
        /// </summary>
        public const string InventoryRefused = "local/inventory";
        public const string ReportInvalid = "local/report";

        public static LocalNormsResult CheckOpen(RulePack openSet, string dataVersionOfBuild,
            InventoryPackage package, IReadOnlyDictionary<string, PyValue>? facts = null, CheckOptions? options = null)
        {
            if (openSet == null) throw new ArgumentNullException(nameof(openSet));
            if (package == null) throw new ArgumentNullException(nameof(package));
            MarketPack market;
            // Any exception from decoding or loading the pack becomes PackRefused, and only the
            // exception's type name is kept as the detail.
            try
            {
                var decoded = RulePacks.ToFiles(openSet);
                market = MarketPack.Load(decoded.Files, openSet.Market, decoded.Schema, decoded.VocabularyDigests);
            }
            catch (Exception e) { return LocalNormsResult.Refused(LocalNormsResult.PackRefused, e.GetType().Name); }
            ModelInventory inventory;
            // Only InventoryException is turned into a refusal here, carrying its code; any other
            // exception propagates to the caller.
            try { inventory = ModelInventory.Load(market.Schema, LegacyInventory.Files(package)); }
            catch (InventoryException e) { return LocalNormsResult.Refused(InventoryRefused, e.Code); }
            var result = RulesEngine.CheckTrustedData(market, inventory, facts, options);
            // When the engine did not run, Refusal is taken as non-null and is passed on unchanged
            // with its detail.
            if (!result.Ran) return LocalNormsResult.Refused(result.Refusal!, result.Detail);
            var report = ToFindings(result.Report!.ToContract());
            // A conforming engine cannot produce an invalid report; enforcing the same C1 validator keeps
            // one contract instead of trusting a boundary the engine must not weaken.
            var violations = ContractValidator.Validate(report);
            // The detail joins at most the first three violations with "; ", so five violations
            // are reported as three.
            if (violations.Count > 0) return LocalNormsResult.Refused(ReportInvalid,
                string.Join("; ", violations.Take(3)));
            // The open set has no signing header, so PackInfo gets an empty key id, the widest
            // possible validity window and the fixed origin "build".
            return LocalNormsResult.Of(report, new PackInfo { Market = openSet.Market, DataVersion = openSet.Ruleset.Version,
                KeyId = string.Empty, IssuedAt = DateTimeOffset.MinValue, ExpiresAt = DateTimeOffset.MaxValue,
                Origin = "build", IsOpenSet = true });
        }

        /// <summary>
        /// Runs the pure rule engine over an inventory the host already extracted. The host passes only
        /// rule facts.
        /// </summary>
        public static LocalNormsResult Check(SignedRulePack? pack, string origin, InventoryPackage package,
            IReadOnlyDictionary<string, byte[]> trustedKeys, PackExpectations expect, DateTimeOffset now,
            IReadOnlyDictionary<string, PyValue>? facts = null, IPackKeyProvider? keys = null,
            IPackCipher? cipher = null, PackLifecycle? lifecycle = null, CheckOptions? options = null)
        {
            if (package == null) throw new ArgumentNullException(nameof(package));
            // A null package throws, but a missing pack is a normal outcome and returns the
            // PackAbsent refusal instead.
            if (pack == null) return LocalNormsResult.Refused(LocalNormsResult.PackAbsent, string.Empty);
            OpenedRulePack opened;
            // Opening checks the pack against trustedKeys, expect and now; the RulePackException
            // code and message become the refusal.
            try { opened = RulePacks.Open(pack, trustedKeys, expect, now, keys, cipher, lifecycle);
            } catch (RulePackException e) { return LocalNormsResult.Refused(e.Code, e.Message); }
            ModelInventory inventory;
            try { inventory = ModelInventory.Load(opened.Market.Schema, LegacyInventory.Files(package)); }
            catch (InventoryException e) { return LocalNormsResult.Refused(InventoryRefused, e.Code); }
            // The same now reaches the engine, so opening the pack and checking the rules are
            // judged against one instant.
            var result = RulesEngine.Check(opened, inventory, facts, now, options);
            if (!result.Ran) return LocalNormsResult.Refused(result.Refusal!, result.Detail);
            var report = ToFindings(result.Report!.ToContract());
            var violations = ContractValidator.Validate(report);
            if (violations.Count > 0) return LocalNormsResult.Refused(ReportInvalid,
                string.Join("; ", violations.Take(3)));
            // Pack details come from the opened header, with the caller's origin attached.
            return LocalNormsResult.Of(report, PackInfo.Of(opened.Header, origin));
        }

        /// <summary>
        /// Deterministic lowering of the C2-shaped dict into the C1 export contract. It translates the element
        /// key and status vocabulary only; it never reads the model and never decides a verdict.
        /// </summary>
        public static FindingsReport ToFindings(PyValue contract)
        {
            if (contract == null) throw new ArgumentNullException(nameof(contract));
            // The keys model_id, summary, rules and findings are indexed directly, so a dict
            // missing any of them fails here; audits is the only optional top-level key.
            var d = contract.AsDict;
            var s = d["summary"].AsDict;
            var report = new FindingsReport
            {
                ModelId = d["model_id"].AsStr,
                Summary = new ReportSummary
                {
                    RulesTotal = Int(s["total"]), RulesChecked = Int(s["rules_checked"]), Violated = Int(s["violated"]),
                    Review = Int(s["review"]), NoData = Int(s["no_data"]), Ok = Int(s["ok"]),
                },
            };
            if (d.TryGet("audits", out var audits)) foreach (var a in audits.AsList.Select(v => v.AsDict))
            {
                // An audit's status must be exactly "active" or "unavailable"; any other value
                // throws FormatException rather than being guessed.
                var audit = new AuditSummary { Id = a["id"].AsStr, Title = Materialise(a["title"]), Rules = Int(a["rules"]),
                    Status = a["status"].AsStr == "active" ? AuditStatus.Active
                        : a["status"].AsStr == "unavailable" ? AuditStatus.Unavailable : throw new FormatException("audit status") };
                // A missing or null reason leaves Unspecified; a present reason must be
                // "documents" or "planned".
                if (a.TryGet("reason", out var reason) && reason.Kind != PyKind.Null) audit.Reason = reason.AsStr switch
                {
                    "documents" => UnavailableReason.Documents, "planned" => UnavailableReason.Planned,
                    _ => throw new FormatException("audit reason"),
                };
                else audit.Reason = UnavailableReason.Unspecified;
                report.Audits.Add(audit);
            }
            // A rule without an audit key gets an empty Audit, and null text fields become empty
            // through Materialise.
            foreach (var r in d["rules"].AsList.Select(v => v.AsDict)) report.Rules.Add(new RuleSummary
            {
                Id = r["id"].AsStr, Audit = r.TryGet("audit", out var au) ? Materialise(au) : string.Empty,
                Title = Materialise(r["title"]), Norm = Materialise(r["norm"]), Checked = Int(r["checked"]),
                Ok = Int(r["ok"]), Violated = Int(r["violated"]), Review = Int(r["review"]), NoData = Int(r["no_data"]),
                NotCheckedReason = Materialise(r["not_checked_reason"]),
            });
            foreach (var f in d["findings"].AsList.Select(v => v.AsDict))
            {
                var finding = new Finding
                {
                    RuleId = f["rule_id"].AsStr, Audit = f.TryGet("audit", out var au) ? Materialise(au) : string.Empty,
                    Outcome = ToOutcome(f["outcome"].AsStr), Title = Materialise(f["title"]), Message = Materialise(f["message"]),
                    Unit = Materialise(f["unit"]), Count = Int(f["count"]),
                };
                // A norm is copied only when it is a dict; any other kind, such as null, leaves
                // Norm unset.
                if (f["norm"].Kind == PyKind.Dict)
                {
                    var n = f["norm"].AsDict;
                    finding.Norm = new NormReference { Code = n["code"].AsStr, Clause = Materialise(n["clause"]) };
                }
                // Measured and Required stay unset for null values, so an absent number is not
                // recorded as zero.
                if (f["measured"].Kind != PyKind.Null) finding.Measured = f["measured"].AsDouble;
                if (f["required"].Kind != PyKind.Null) finding.Required = f["required"].AsDouble;
                finding.Missing.AddRange(f["missing"].AsList.Select(v => v.AsStr));
                foreach (var e in f["elements"].AsList.Select(v => v.AsDict))
                    finding.Elements.Add(new ElementReference { UniqueId = e["unique_id"].AsStr,
                        ElementId = Materialise(e["element_id"]), Label = Materialise(e["label"]) });
                report.Findings.Add(finding);
            }
            return report;
        }

        /// <summary>
        /// Outcome strings use "nodata" and "not-checked", unlike the summary key "no_data"; for
        /// example "nodata" maps to NoData, and an unknown string throws FormatException.
        /// </summary>
        static Outcome ToOutcome(string value) => value switch
        {
            "violated" => Outcome.Violated, "review" => Outcome.Review, "nodata" => Outcome.NoData,
            "ok" => Outcome.Ok, "not-checked" => Outcome.NotChecked,
            _ => throw new FormatException("рецепт: нет вердикта"),
        };

        /// <summary>
        /// Null becomes an empty string, so optional text fields in the contract are never null;
        /// any non-null value must be a string.
        /// </summary>
        static string Materialise(PyValue value) => value.Kind == PyKind.Null ? string.Empty : value.AsStr;

        /// <summary>
        /// Counts are narrowed to int with an explicit cast of AsInt.
        /// </summary>
        static int Int(PyValue value) => (int)value.AsInt;
    }
}
