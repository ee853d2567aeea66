using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Caltania.Bim.Findings.V2;
using Caltania.Rules.V1;
using Google.Protobuf;

namespace Caltania.Bim.Rules
{
    /// <summary>
    /// The open set RulePack for an arbitrary model is the reviewed full pack with the user's own documents
    /// removed. Removing them by construction, rather than by an emptiness test, is what keeps the manifest
    /// unable to drift from the requirements.
    /// </summary>
    public static class OpenRuleSet
    {
        /// <summary>
        /// The audits the current model facts can evaluate; see <see cref="Cut"/> for what else leaves with
        /// the others.
        /// </summary>
        public static readonly IReadOnlyList<string> Audits = new[] { Rules.Kpp.Audit };

        /// <summary>
        /// The open set is what the rule source can serve for a model it has never seen: requirements,
        /// documents, reconciliation, clauses and vocabulary digests are removed, and only the given audits
        /// (by default <see cref="Audits"/>) stay together with their rules, the thresholds those rules
        /// mention and the texts they still need.
        /// </summary>
        public static RulePack Cut(RulePack full, IReadOnlyCollection<string>? audits = null)
        {
            if (full == null) throw new ArgumentNullException(nameof(full));
            var keep = new HashSet<string>(audits ?? Audits, StringComparer.Ordinal);
            // Clone is a deep protobuf copy, so the caller's full pack is left untouched.
            var open = full.Clone();
            open.Requirements = null;
            open.Documents = null;
            open.Reconciliation = null;
            open.Clauses.Clear();
            open.VocabularySha256.Clear();
            var dropped = new HashSet<string>(StringComparer.Ordinal);
            // ToList takes a snapshot first, so removing items does not disturb the enumeration.
            if (open.Audits != null)
                foreach (var a in open.Audits.Audits.Where(a => !keep.Contains(a.Id)).ToList()) { dropped.Add(a.Id); open.Audits.Audits.Remove(a); }
            // Rules leave with their audit.
            var droppedRules = new HashSet<string>(StringComparer.Ordinal);
            // Rules are kept by their audit id. A rule whose audit is not in the keep set leaves
            // even if it has no audit of its own.
            if (open.Rules != null)
                foreach (var r in open.Rules.Rules.Where(r => !keep.Contains(r.Audit)).ToList()) { droppedRules.Add(r.Id); open.Rules.Rules.Remove(r); }
            // Thresholds parameterise formulas; a parameter no surviving rule mentions leaves too.
            var usedParameters = open.Rules == null ? string.Empty : JsonFormatter.Default.Format(open.Rules);
            if (open.Thresholds != null)
                foreach (var p in open.Thresholds.Params.Where(p => !usedParameters.Contains("\"" + p.Key + "\"")).ToList())
                    open.Thresholds.Params.Remove(p);
            // Thresholds are added so that a manifest key mentioned only by a surviving threshold
            // stays.
            var used = usedParameters + (open.Thresholds == null ? string.Empty : JsonFormatter.Default.Format(open.Thresholds));
            // A text leaves when it belongs to a removed rule or audit, or when it is a manifest key that the
            // surviving rules and thresholds no longer mention.
            foreach (var lang in open.Texts)
                foreach (var key in lang.Texts.Keys.ToList())
                    if (KeyOwnedByRemovedRule(key, droppedRules, dropped) || (IsManifestKey(key) && !used.Contains("\"" + key + "\"")))
                        lang.Texts.Remove(key);
            return open;
        }

        static bool IsManifestKey(string key) => key.StartsWith("audit.", StringComparison.Ordinal)
            || key.StartsWith("rule.", StringComparison.Ordinal) || key.StartsWith("sev.", StringComparison.Ordinal);

        static bool KeyOwnedByRemovedRule(string key, HashSet<string> droppedRules, HashSet<string> dropped)
        {
            // A key with no dot or a leading dot has no owner. "K1.title" belongs to rule K1.
            var dot = key.IndexOf('.');
            if (dot <= 0) return false;
            var owner = key.Substring(0, dot);
            if (droppedRules.Contains(owner)) return true;
            // An "audit." key belongs to the audit named after the dot.
            return owner == "audit" && dropped.Contains(key.Substring(dot + 1));
        }
    }

    /// <summary>
    /// Markets whose open-set packs the assembly may carry as embedded resources.
    /// </summary>
    public static class OpenSetFiles
    {
        public static readonly IReadOnlyList<string> Markets = new[] { "RU", "GB", "US", "AE", "FR", "DE", "ES", "SA", "QA", "BH", "RS", "MK", "CN", "JA", "KO" };

        /// <summary>
        /// The market code is used as given; "RU" gives
        /// "Caltania.Bim.Revit.Resources.Rules.RU.pack.bin".
        /// </summary>
        public static string ResourceName(string market) => "Caltania.Bim.Revit.Resources.Rules." + market + ".pack.bin";

        /// <summary>The market's pack embedded in the assembly, or null when the assembly has none.</summary>
        public static RulePack? Embedded(System.Reflection.Assembly assembly, string market)
        {
            if (assembly == null) throw new ArgumentNullException(nameof(assembly));
            using (var stream = assembly.GetManifestResourceStream(ResourceName(market)))
            {
                // A market with no embedded resource, including one outside Markets, gives null.
                if (stream == null) return null;
                using (var buffer = new MemoryStream())
                {
                    stream.CopyTo(buffer);
                    // Malformed bytes make the protobuf parser throw rather than return null.
                    return RulePack.Parser.ParseFrom(buffer.ToArray());
                }
            }
        }
    }
}
