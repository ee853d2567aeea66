/*
 * Builds the JSON text for one check by hand with a StringBuilder. It writes the file verdict, the
 * refusal reason, the hash and any load warnings, then one object per specification with its
 * applicability, its requirement verdicts and its per-element outcomes. Specifications and
 * requirements are paired by position between the loaded document and the results, and each
 * pairing stops at the shorter list. Found values, when given, are indexed first by specification
 * index and element key, so each element object can carry its found list. Every string goes
 * through one escaper, and each enum value maps to a fixed wire name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Caltania.Bim.Ids.V1;

namespace Caltania.Bim.Ids
{
    /// <summary>
    /// The JSON document for one check: the file verdict, the load warnings, and for every
    /// specification and element its per-requirement outcomes with <c>found</c> joined on
    /// element identity.
    /// </summary>
    public static class IdsReport
    {
        /// <summary>
        /// The report. Without a document there are no specifications to walk, so <paramref name="load"/>
        /// supplies the verdict and reason alone; with one, element outcomes line up with
        /// requirements by position, and each specification's own verdict rides beside its counts.
        /// </summary>
        public static string Describe(IdsLoadResult load, IdsResults results, IdsFoundValues found = null)
        {
            // Keyed by specification index plus element key, so the same key in two specifications
            // stays separate; a later entry with the same pair replaces an earlier one.
            var foundByElement = new Dictionary<Tuple<int, string>, ElementFound>();
            if (found != null)
            {
                foreach (var element in found.Elements)
                {
                    foundByElement[Tuple.Create(element.Specification, element.Key)] = element;
                }
            }

            var text = new StringBuilder();
            text.Append('{');
            // IdsVerdicts.Of returns invalid when the document is null or the results were not
            // checked, so a refused load reports "invalid" here, with its cause in "reason".
            Kv(text, "verdict", Wire(IdsVerdicts.Of(load.Document, results))).Append(',');
            Kv(text, "reason", load.RefusalReason).Append(',');
            Kv(text, "ids_hash", load.Sha256).Append(',');
            // Load warnings are reported; omitted from the document when there are none.
            if (load.Warnings.Count > 0)
            {
                text.Append("\"warnings\":[");
                // Each warning becomes an object with a code and a count. The comma after the
                // closing bracket separates the array from "specifications", which always follows.
                for (int w = 0; w < load.Warnings.Count; w++)
                {
                    if (w > 0) text.Append(',');
                    text.Append('{');
                    Kv(text, "code", load.Warnings[w].Code).Append(',');
                    text.Append("\"count\":").Append(load.Warnings[w].Count.ToString(CultureInfo.InvariantCulture)).Append('}');
                }
                text.Append("],");
            }
            text.Append("\"specifications\":[");
            var document = load.Document;
            // Writes no specification objects when the document is null, so a refused load yields
            // an empty "specifications" array; otherwise it stops at the shorter of the document's
            // and the results' lists.
            for (int s = 0; document != null && s < results.Specifications.Count && s < document.Specifications.Count; s++)
            {
                var sr = document.Specifications[s];
                var res = results.Specifications[s];
                if (s > 0) text.Append(',');
                text.Append('{');
                text.Append("\"index\":").Append(res.Index.ToString(CultureInfo.InvariantCulture)).Append(',');
                // For example, a required specification with no applicable element reports "fail"
                // here even though its "elements" array is empty.
                Kv(text, "verdict", Wire(IdsVerdicts.Of(sr, res))).Append(',');
                Kv(text, "cardinality", Wire(sr.Cardinality)).Append(',');
                text.Append("\"schema_matches\":").Append(res.SchemaMatches ? "true" : "false").Append(',');
                text.Append("\"applicability\":{");
                Kv(text, "status", Wire(res.Applicability.Status)).Append(',');
                Kv(text, "reason", res.Applicability.Reason).Append('}');
                // The comma goes before this key because the applicability object above closes
                // with a brace and no trailing comma.
                text.Append(",\"applicable_count\":").Append(res.ApplicableCount.ToString(CultureInfo.InvariantCulture)).Append(',');
                text.Append("\"requirements\":[");
                // Requirement facet r of the document is paired with requirement state r of the
                // result, and extras on either side are not written.
                for (int r = 0; r < sr.Requirements.Count && r < res.Requirements.Count; r++)
                {
                    if (r > 0) text.Append(',');
                    var facet = sr.Requirements[r];
                    text.Append('{');
                    Kv(text, "kind", Wire(facet.Kind)).Append(',');
                    Kv(text, "cardinality", Wire(facet.Cardinality)).Append(',');
                    Kv(text, "status", Wire(res.Requirements[r].Status)).Append(',');
                    Kv(text, "reason", res.Requirements[r].Reason).Append(',');
                    // Aggregated over every element. For example, an outcome of empty on every
                    // element fails a required requirement but passes an optional one.
                    Kv(text, "verdict", Wire(IdsVerdicts.OfRequirement(sr, res, r)));
                    text.Append('}');
                }
                text.Append("],\"elements\":[");
                for (int e = 0; e < res.Elements.Count; e++)
                {
                    if (e > 0) text.Append(',');
                    var element = res.Elements[e];
                    text.Append('{');
                    Kv(text, "key", element.Key).Append(',');
                    text.Append("\"outcomes\":[");
                    // Outcomes are written in requirement order, so outcome o belongs to
                    // requirement o of the "requirements" array above.
                    for (int o = 0; o < element.Outcomes.Count; o++)
                    {
                        if (o > 0) text.Append(',');
                        Str(text, Wire(element.Outcomes[o]));
                    }
                    text.Append(']');
                    // The lookup uses the result's own Index rather than the loop position. An
                    // element with no entry in the found set gets no "found" key at all.
                    if (foundByElement.TryGetValue(Tuple.Create(res.Index, element.Key), out var joined))
                    {
                        text.Append(",\"found\":[");
                        for (int f = 0; f < joined.Found.Count; f++)
                        {
                            if (f > 0) text.Append(',');
                            var fv = joined.Found[f];
                            text.Append('{');
                            text.Append("\"requirement\":").Append(fv.Requirement.ToString(CultureInfo.InvariantCulture)).Append(',');
                            Kv(text, "kind", FoundKindText(fv.Kind)).Append(',');
                            Kv(text, "value", fv.Value);
                            // Data type, unit and truncated are optional keys: they are written
                            // only when non-empty or true, so a missing key means empty or false.
                            if (fv.DataType.Length > 0) { Kv(text.Append(','), "data_type", fv.DataType); }
                            if (fv.Unit.Length > 0) { Kv(text.Append(','), "unit", fv.Unit); }
                            if (fv.Truncated) text.Append(",\"truncated\":true");
                            text.Append('}');
                        }
                        text.Append(']');
                    }
                    text.Append('}');
                }
                // Closes the elements array and the specification object.
                text.Append("]}");
            }
            text.Append("]}");
            return text.ToString();
        }

        /// <summary>
        /// Any verdict other than Pass, Fail or Invalid, including Unsupported, is written as
        /// "unsupported".
        /// </summary>
        private static string Wire(IdsVerdict v)
        {
            switch (v)
            {
                case IdsVerdict.Pass: return "pass";
                case IdsVerdict.Fail: return "fail";
                case IdsVerdict.Invalid: return "invalid";
                default: return "unsupported";
            }
        }

        /// <summary>
        /// Only Required and Optional are named, so any other cardinality value is written as
        /// "prohibited".
        /// </summary>
        private static string Wire(IdsCardinality c)
        {
            switch (c)
            {
                case IdsCardinality.Required: return "required";
                case IdsCardinality.Optional: return "optional";
                default: return "prohibited";
            }
        }

        /// <summary>
        /// The listed kinds map to their names, and any other kind is written as "material".
        /// </summary>
        private static string Wire(IdsFacetKind k)
        {
            switch (k)
            {
                case IdsFacetKind.Entity: return "entity";
                case IdsFacetKind.PartOf: return "partOf";
                case IdsFacetKind.Classification: return "classification";
                case IdsFacetKind.Attribute: return "attribute";
                case IdsFacetKind.Property: return "property";
                default: return "material";
            }
        }

        /// <summary>
        /// Internal rather than private, so other types in the assembly can produce the same
        /// found-kind names; an unlisted kind is written as "unknown".
        /// </summary>
        internal static string FoundKindText(FoundKind k)
        {
            switch (k)
            {
                case FoundKind.Value: return "value";
                case FoundKind.EmptyValue: return "emptyValue";
                case FoundKind.NoValue: return "noValue";
                case FoundKind.NoPropertySet: return "noPropertySet";
                case FoundKind.NoProperty: return "noProperty";
                case FoundKind.DataType: return "dataType";
                case FoundKind.Class: return "class";
                case FoundKind.PredefinedType: return "predefinedType";
                case FoundKind.System: return "system";
                case FoundKind.NotComparable: return "notComparable";
                case FoundKind.Prohibited: return "prohibited";
                default: return "unknown";
            }
        }

        private static string Wire(ConditionStatus s)
        {
            switch (s)
            {
                case ConditionStatus.Checked: return "checked";
                case ConditionStatus.Invalid: return "invalid";
                default: return "unsupported";
            }
        }

        private static string Wire(RequirementOutcome o)
        {
            switch (o)
            {
                case RequirementOutcome.Match: return "match";
                case RequirementOutcome.Mismatch: return "mismatch";
                case RequirementOutcome.Empty: return "empty";
                default: return "unsupported";
            }
        }

        /// <summary>
        /// Writes a quoted key, a colon and a quoted value, both escaped. It returns the builder so
        /// that callers can chain the separating comma.
        /// </summary>
        private static StringBuilder Kv(StringBuilder text, string key, string value)
        {
            Str(text, key);
            text.Append(':');
            return Str(text, value);
        }

        /// <summary>
        /// A strict JSON string: the quote, the backslash and the control characters
        /// escaped, everything else written as-is. Property values and reasons carry
        /// arbitrary model text, so escaping is the document's whole defense.
        /// </summary>
        private static StringBuilder Str(StringBuilder text, string value)
        {
            text.Append('"');
            // The value must not be null, since it is enumerated character by character.
            foreach (char c in value)
            {
                switch (c)
                {
                    case '"': text.Append("\\\""); break;
                    case '\\': text.Append("\\\\"); break;
                    default:
                        if (c < 0x20)
                        {
                            text.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            text.Append(c);
                        }
                        break;
                }
            }
            return text.Append('"');
        }
    }
}
