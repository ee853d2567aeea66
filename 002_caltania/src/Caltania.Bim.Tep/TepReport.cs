/*
 * Builds one JSON screening report by hand in a StringBuilder: it reads a declared-values document
 * and an optional model list from raw bytes, evaluates each indicator of the definition against
 * the extracted models, and sets every computed figure beside its declared one with a verdict.
 * Describe writes the top-level sections in a fixed order and calls Read, List and Indicator for
 * the nested parts. Indicator calls ComputeIndicator, which hands the indicator to one rule method
 * by its kind; each rule fills an IndicatorResult that Indicator then turns into fields, a verdict
 * and per-model findings. Quote, AppendProperty, Strings, Int and FormatNumber append to the
 * shared builder in place, and callers add the separating commas themselves, so the output is
 * valid only if each caller keeps its comma placement.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using CompilerFeatures;

namespace Caltania.Bim.Tep
{
    /// <summary>Screening verdict plus provenance as one JSON document.</summary>
    public static class TepReport
    {
        /// <summary>Upper bound on how many places a report holds per model and indicator.</summary>
        public const int MaxPlaces = 5000;

        /// <summary>Serialises the run: the model data in, each indicator's verdict and provenance out.</summary>
        public static string Describe(TepDefinition definition, IReadOnlyList<TepModel> models,
            byte[] declared, byte[] list)
        {
            if (definition == null)
            {
                throw new ArgumentNullException("definition");
            }
            // A null definition is rejected, but a null model list is read as no models, so the
            // report still carries its declared and list sections with empty model-driven parts.
            if (models == null)
            {
                models = Array.Empty<TepModel>();
            }

            StringBuilder json = new StringBuilder();
            json.Append('{');
            AppendProperty(json, "definition", definition.Id).Append(',');

            // Null or empty bytes give no declared document; Read then writes null and every
            // indicator sees an empty declared list.
            TepDeclared tep = declared != null && declared.Length > 0 ? TepDeclared.Of(declared) : null;
            json.Append("\"declared\":");
            Read(json, tep?.Read);
            json.Append(",\"list\":");
            // The list section follows the same rule: no bytes, and List writes a JSON null.
            List(json, definition, list != null && list.Length > 0 ? ModelList.Of(list) : null, models);

            json.Append(",\"models\":[");
            for (int i = 0; i < models.Count; i++)
            {
                if (i > 0)
                {
                    json.Append(',');
                }
                json.Append('{');
                AppendProperty(json, "file", models[i].File).Append(',');
                AppendProperty(json, "schema", models[i].Schema).Append(',');
                // Counts go out as bare JSON numbers, while file and schema names are quoted
                // strings.
                json.Append("\"zonedCount\":").Append(Int(models[i].ZonedCount)).Append(',');
                json.Append("\"storeyCount\":").Append(Int(models[i].StoreyCount)).Append('}');
            }
            json.Append("],\"indicators\":[");

            // Indicators is enumerated rather than indexed, so a flag places the commas between
            // entries.
            bool first = true;
            foreach (TepIndicator indicator in definition.Indicators)
            {
                if (!first)
                {
                    json.Append(',');
                }
                first = false;
                Indicator(json, definition, indicator, models, tep);
            }

            json.Append("]}");
            return json.ToString();
        }

        /// <summary>Evaluates one indicator: the rule its kind names, against each model.</summary>
        internal static IndicatorResult ComputeIndicator(TepDefinition definition, TepIndicator indicator,
            IReadOnlyList<TepModel> models)
        {
            // An unknown kind yields an empty result with Status "none" and no Total, so its
            // verdict can only be "not computed", "not declared", "unknown" or the not-a-number
            // one.
            switch (indicator.Kind)
            {
                // Both expected kinds share AreaTable; false sums the zones' minimum areas, true
                // counts the matched rows instead.
                case TepIndicator.KindAreaExpected:
                    return AreaTable(definition, indicator, models, false);

                case TepIndicator.KindCountExpected:
                    return AreaTable(definition, indicator, models, true);

                case TepIndicator.KindWallReflection:
                    return WallReflection(indicator, models);

                case TepIndicator.KindApartmentCount:
                    return ApartmentCount(definition, models);

                case TepIndicator.KindTriangleText:
                    return TriangleText(indicator, models);

                case TepIndicator.KindLabelSet:
                    return LabelSet(indicator, models);

                default:
                    return new IndicatorResult();
            }
        }

        /// <summary>Zones whose unit is named by the first matching group of each alternative,
        /// or, failing that, by the indicator's labels.</summary>
        private static List<(int, TepItemRecord)> Pick(TepIndicator indicator, IReadOnlyList<TepModel> models,
            IndicatorResult result)
        {
            List<(int, TepItemRecord)> found = new List<(int, TepItemRecord)>();
            // Each entry of Groups is a list of alternative unit groups tried in order: the first
            // alternative with any matching zone wins and the rest of that entry is skipped, while
            // every entry contributes. For an entry [[A],[B,C]] where the models only hold zones
            // of unit C, the first group finds nothing and the second adds those zones and puts
            // only C into Labels.
            foreach (IReadOnlyList<IReadOnlyList<string>> alternatives in indicator.Groups)
            {
                foreach (IReadOnlyList<string> group in alternatives)
                {
                    List<(int, TepItemRecord)> groupMatches = Matching(models, group);
                    if (groupMatches.Count != 0)
                    {
                        found.AddRange(groupMatches);
                        result.Labels.AddRange(group.Where(targetName => groupMatches.Any(f => f.Item2.Unit == targetName)));
                        break;
                    }
                }
            }
            // The indicator's own Labels are tried only when no entry of Groups matched at all.
            if (found.Count > 0)
            {
                result.Status = "relatedGroups";
                return found;
            }

            List<(int, TepItemRecord)> labelMatches = Matching(models, indicator.Labels);
            if (labelMatches.Count > 0)
            {
                result.Status = "labels";
                result.Labels.AddRange(indicator.Labels.Where(targetLabel => labelMatches.Any(f => f.Item2.Unit == targetLabel)));
            }
            // When neither route matches, the empty list comes back and Status keeps the value it
            // had.
            return labelMatches;
        }

        /// <summary>Zones of every model whose unit is one of those named.</summary>
        private static List<(int, TepItemRecord)> Matching(IReadOnlyList<TepModel> models, IReadOnlyList<string> units)
        {
            List<(int, TepItemRecord)> found = new List<(int, TepItemRecord)>();
            for (int b = 0; b < models.Count; b++)
            {
                foreach (TepItemRecord zone in models[b].Zones)
                {
                    // A zone with an empty unit never matches, even if the names given include an
                    // empty string.
                    if (zone.Unit.Length > 0 && units.Contains(zone.Unit))
                    {
                        found.Add((b, zone));
                    }
                }
            }
            return found;
        }

        /// <summary>Areas from the matching zones, or, failing that, a count of apartment occurrences.</summary>
        private static IndicatorResult AreaTable(TepDefinition definition, TepIndicator indicator,
            IReadOnlyList<TepModel> models, bool regroup)
        {
            IndicatorResult result = new IndicatorResult();
            List<(int, TepItemRecord)> found = Pick(indicator, models, result);
            // The fallback is consulted only when Pick found nothing; its status overrides
            // whatever Pick set.
            if (found.Count == 0 && indicator.Fallback.Length > 0)
            {
                found = Occurrences(definition, indicator.Fallback, models, result);
                if (found.Count > 0)
                {
                    result.Status = "fallback";
                }
            }
            if (found.Count == 0)
            {
                return result;
            }

            // The count indicator regroups apartments into storeys where it can.
            if (regroup && indicator.Fallback == "keyword"
                && result.Status == "fallback")
            {
                // Distinct (model, Category) pairs are counted, so apartments on one storey count
                // once. Model 0 with categories L1, L1, L2 and model 1 with L1 give a total of 3.
                HashSet<(int, string)> storeys = new HashSet<(int, string)>();
                foreach ((int model, TepItemRecord row) in found)
                {
                    storeys.Add((model, row.Category));
                    result.AddLabel(model, row.Name);
                }
                result.Total = storeys.Count;
                return result;
            }

            // Without the regrouping each matched row adds 1 when counting, or its Minimum when
            // summing areas. Rows with minimums 10.5, none and 4 give 14.5, with MissingCount 1
            // for the row that has no value.
            double total = 0;
            foreach ((int model, TepItemRecord row) in found)
            {
                result.AddLabel(model, row.Name);
                if (regroup)
                {
                    total++;
                }
                else if (row.Minimum.HasValue)
                {
                    total += row.Minimum.Value;
                }
                else
                {
                    result.MissingCount++;
                }
            }
            result.Total = total;
            return result;
        }

        /// <summary>Occurrences whose description names one of the definition's apartment groups.</summary>
        private static List<(int, TepItemRecord)> Occurrences(TepDefinition definition, string keyword,
            IReadOnlyList<TepModel> models, IndicatorResult result)
        {
            List<(int, TepItemRecord)> found = new List<(int, TepItemRecord)>();
            // Only these two fallback names are served; any other returns nothing, and AreaTable
            // then returns an empty result.
            bool count = keyword == "apartments" || keyword == "keyword";
            if (!count)
            {
                return found;
            }

            for (int b = 0; b < models.Count; b++)
            {
                foreach (TepItemRecord area in models[b].Zones)
                {
                    if (area.Kind != "occurrence")
                    {
                        continue;
                    }
                    if (!definition.ApartmentGroups.Contains(area.Description))
                    {
                        continue;
                    }
                    // "apartments" takes every matching occurrence, while "keyword" needs a
                    // Category, because AreaTable groups those rows by Category.
                    if (keyword == "apartments" || area.Category.Length > 0)
                    {
                        found.Add((b, area));
                    }
                }
            }
            if (found.Count > 0)
            {
                // Labels receives every apartment group in ordinal order, not just the groups that
                // were actually found.
                result.Labels.AddRange(definition.ApartmentGroups.OrderBy(g => g, StringComparer.Ordinal));
            }
            return found;
        }

        /// <summary>The labels the type groups carry in their text, or in their tag where the
        /// indicator asks for it.</summary>
        private static IndicatorResult LabelSet(TepIndicator indicator, IReadOnlyList<TepModel> models)
        {
            IndicatorResult result = new IndicatorResult();
            HashSet<string> seen = new HashSet<string>(StringComparer.Ordinal);
            for (int b = 0; b < models.Count; b++)
            {
                foreach (TepRangeRecord group in models[b].TypeGroups)
                {
                    // Property "tag" reads each group's Tag; any other value reads its Text.
                    string text = indicator.Property == "tag" ? group.Tag : group.Text;
                    if (text.Length == 0)
                    {
                        continue;
                    }
                    result.AddLabel(b, group.Title);
                    // Labels are split on commas and semicolons, trimmed and kept once in
                    // first-seen order, so "A; B,,A" adds A then B.
                    foreach (string part in text.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        string label = part.Trim();
                        if (label.Length > 0 && seen.Add(label))
                        {
                            result.Names.Add(label);
                        }
                    }
                }
            }
            if (result.Names.Count > 0)
            {
                result.Status = "relatedGroups";
            }
            return result;
        }

        /// <summary>The most storeys any model ties to its area zones, counted apart for those
        /// of negative weight.</summary>
        private static IndicatorResult ApartmentCount(TepDefinition definition, IReadOnlyList<TepModel> models)
        {
            IndicatorResult result = new IndicatorResult();
            int? max = null;
            int? maxBelow = null;
            for (int b = 0; b < models.Count; b++)
            {
                // The notes of zones whose unit is one of the definition's area zones name the
                // storeys those zones sit on; a model with no such note is skipped entirely.
                HashSet<string> seen = new HashSet<string>(
                    models[b].Zones.Where(a => a.Note.Length > 0 && definition.AreaZones.Contains(a.Unit))
                        .Select(a => a.Note), StringComparer.Ordinal);
                if (seen.Count == 0)
                {
                    continue;
                }
                int above = 0;
                int below = 0;
                foreach (TepSimpleRecord storey in models[b].Storeys)
                {
                    if (!seen.Contains(storey.Name))
                    {
                        continue;
                    }
                    result.AddLabel(b, storey.Name);
                    // A storey with no weight counts as 0 and so lands above ground; only a
                    // negative weight counts below.
                    if (storey.Weight.GetValueOrDefault() < 0)
                    {
                        below++;
                    }
                    else
                    {
                        above++;
                    }
                }
                // The figure is the largest count of any single model, not a sum across models. If
                // model 0 ties its zones to L1, L2 and B1 (weight -3) and model 1 to L1 alone,
                // Total is 2 and Reference is 1. max becomes non-null as soon as one model has
                // notes, even when its count is 0.
                max = Math.Max(max.GetValueOrDefault(), above);
                maxBelow = Math.Max(maxBelow.GetValueOrDefault(), below);
            }
            if (!max.HasValue)
            {
                return result;
            }
            result.Total = max;
            result.Reference = maxBelow;
            result.Status = "relatedGroups";
            // Labels lists the area zones that occur as a unit in any model, in ordinal order.
            result.Labels.AddRange(definition.AreaZones
                .Where(zone => models.Any(model => model.Zones.Any(z => z.Unit == zone)))
                .OrderBy(g => g, StringComparer.Ordinal));
            return result;
        }

        /// <summary>The largest value the matching zones declare, or else the heaviest storey.</summary>
        private static IndicatorResult WallReflection(TepIndicator indicator, IReadOnlyList<TepModel> models)
        {
            IndicatorResult result = new IndicatorResult();
            List<(int, TepItemRecord)> found = Pick(indicator, models, result);
            foreach ((int model, TepItemRecord row) in found)
            {
                result.AddLabel(model, row.Name);
                if (row.Maximum.HasValue)
                {
                    double value = row.Maximum.Value;
                    // Total keeps the largest Maximum seen; rows without one add to MissingCount
                    // and leave Total untouched.
                    result.Total = result.Total.HasValue ? Math.Max(result.Total.Value, value) : value;
                }
                else
                {
                    result.MissingCount++;
                }
            }
            // The storey fallback runs only when nothing matched and the indicator names "wood" as
            // its fallback.
            if (found.Count > 0 || indicator.Fallback != "wood")
            {
                return result;
            }

            (int, TepSimpleRecord)? best = null;
            for (int m = 0; m < models.Count; m++)
            {
                foreach (TepSimpleRecord storey in models[m].Storeys)
                {
                    if (!storey.Weight.HasValue)
                    {
                        continue;
                    }
                    // The strict comparison keeps the first storey of a tie, in model order and
                    // then storey order.
                    if (best.HasValue && !(storey.Weight.Value > best.Value.Item2.Weight.Value))
                    {
                        continue;
                    }
                    best = (m, storey);
                }
            }
            if (best.HasValue)
            {
                // The storey's weight itself becomes the total, and UsedFallback makes the
                // report's "defined" field true.
                result.Total = best.Value.Item2.Weight;
                result.Status = "fallback";
                result.UsedFallback = true;
                result.AddLabel(best.Value.Item1, best.Value.Item2.Name);
            }
            return result;
        }

        /// <summary>A tally of type groups bearing a value, summed once per text.</summary>
        private static IndicatorResult TriangleText(TepIndicator indicator, IReadOnlyList<TepModel> models)
        {
            IndicatorResult result = new IndicatorResult();
            HashSet<string> counted = new HashSet<string>(StringComparer.Ordinal);
            double? total = null;
            for (int m = 0; m < models.Count; m++)
            {
                foreach (TepRangeRecord group in models[m].TypeGroups)
                {
                    double? value = group.Amount;
                    if (value == null)
                    {
                        continue;
                    }
                    result.AddLabel(m, group.Title);
                    // Groups are summed once per text, or, where the text is empty, once per
                    // amount rounded to three places. Groups (T1, 4), (T1, 4) and (empty, 2.5)
                    // give keys T1 and #2.5 and a sum of 6.5.
                    string key = group.Text.Length > 0
                        ? group.Text : "#" + FormatNumber(value.Value, 3);
                    if (counted.Add(key))
                    {
                        total = total.GetValueOrDefault() + value.Value;
                    }
                }
            }
            if (total.HasValue)
            {
                // Scale is applied once to the deduplicated sum, so 6.5 with a scale of 2 reports
                // 13.
                result.Total = total.Value * indicator.Scale;
                result.Status = "relatedGroups";
            }
            return result;
        }

        // ------------------------------------------------------------------ the checks

        private static void Indicator(StringBuilder json, TepDefinition definition,
            TepIndicator indicator, IReadOnlyList<TepModel> models, TepDeclared tep)
        {
            IndicatorResult computed = ComputeIndicator(definition, indicator, models);
            // Declared values are looked up by the indicator's Xml name; with no declared document
            // the list is empty.
            IReadOnlyList<string> declared = tep?.Values(indicator.Xml) ?? Array.Empty<string>();

            json.Append('{');
            AppendProperty(json, "id", indicator.Id).Append(',');
            AppendProperty(json, "xml", indicator.Xml).Append(',');
            AppendProperty(json, "table", indicator.Table).Append(',');
            AppendProperty(json, "unit", indicator.Unit).Append(',');
            AppendProperty(json, "source", computed.Status).Append(',');
            // "defined" reports UsedFallback, which only the storey fallback of WallReflection
            // sets.
            json.Append("\"defined\":").Append(computed.UsedFallback ? "true" : "false").Append(',');
            Strings(json, "relatedGroups", computed.Labels).Append(',');
            json.Append("\"unvalued\":").Append(Int(computed.MissingCount)).Append(',');

            string verdict;
            if (indicator.Kind == TepIndicator.KindLabelSet)
            {
                // Both sides become ordinal sets, so order and repeated labels do not affect the
                // verdict.
                HashSet<string> found = new HashSet<string>(declared, StringComparer.Ordinal);
                HashSet<string> wanted = new HashSet<string>(computed.Names, StringComparer.Ordinal);
                Strings(json, "declared", declared).Append(',');
                Strings(json, "computed", computed.Names).Append(',');
                Strings(json, "missingDeclared", declared.Where(l => !wanted.Contains(l)).ToList()).Append(',');
                Strings(json, "missingComputed", computed.Names.Where(l => !found.Contains(l)).ToList()).Append(',');
                // No declared labels gives "not declared" when labels were computed and "unknown"
                // when none were; declared but none computed gives "not computed"; otherwise the
                // sets must be equal.
                if (tep == null || declared.Count == 0)
                {
                    verdict = computed.Names.Count == 0 ? "unknown" : "not declared";
                }
                else if (computed.Names.Count == 0)
                {
                    verdict = "not computed";
                }
                else
                {
                    verdict = found.SetEquals(wanted) ? "pass" : "fail";
                }
            }
            else
            {
                double? wanted = null;
                bool garbled = false;
                if (declared.Count > 0)
                {
                    // Only the first declared value is used. A comma becomes a dot, so "12,5"
                    // parses as 12.5, while "1,234.5" becomes "1.234.5", fails, and is marked
                    // garbled.
                    if (double.TryParse(declared[0].Replace(',', '.'), NumberStyles.Float,
                        CultureInfo.InvariantCulture, out double number))
                    {
                        wanted = number;
                    }
                    else
                    {
                        garbled = true;
                    }
                }
                // A declared value that does not parse is echoed as its raw text, so the reader
                // can see what failed.
                AppendProperty(json, "declared", wanted.HasValue ? FormatNumber(wanted.Value) : (declared.Count > 0 ? declared[0] : "")).Append(',');
                AppendProperty(json, "computed", computed.Total.HasValue ? FormatNumber(computed.Total.Value) : "").Append(',');
                if (computed.Reference.HasValue)
                {
                    AppendProperty(json, "expected", FormatNumber(computed.Reference.Value)).Append(',');
                }
                TepTolerance tol = definition.Tolerance(indicator.ToleranceName);
                if (wanted.HasValue)
                {
                    double expected = wanted.Value;
                    if (computed.Total.HasValue)
                    {
                        double got = computed.Total.Value;
                        double deviation = got - expected;
                        AppendProperty(json, "deviation", FormatNumber(deviation)).Append(',');
                        // Relative deviation is left empty when the declared value is 0, to avoid
                        // dividing by zero.
                        AppendProperty(json, "relative", expected != 0 ? FormatNumber(deviation / expected, 4) : "").Append(',');
                        AppendProperty(json, "tolerance", FormatNumber(tol.For(expected))).Append(',');
                        // The 1e-9 margin absorbs floating error at the edge of the tolerance.
                        // Declared 100, computed 101.5 and a tolerance of 2 give deviation 1.5,
                        // relative 0.015 and "pass".
                        verdict = Math.Abs(deviation) <= tol.For(expected) + 1e-9 ? "pass" : "fail";
                    }
                    else
                    {
                        verdict = "not computed";
                    }
                }
                else
                {
                    // With no usable declared value, the verdict tells apart a declared text that
                    // is not a number, a computed value nobody declared, and nothing on either
                    // side.
                    verdict = garbled ? "declared value is not a number" : (computed.Total.HasValue ? "not declared" : "unknown");
                }
            }

            AppendProperty(json, "verdict", verdict).Append(',');
            json.Append("\"findings\":[");
            bool firstModel = true;
            // Keys are indexes into models, ordered so findings follow model order whatever order
            // AddLabel saw them in.
            foreach (KeyValuePair<int, List<string>> place in computed.ModelLabels.OrderBy(p => p.Key))
            {
                if (!firstModel)
                {
                    json.Append(',');
                }
                firstModel = false;
                json.Append('{');
                AppendProperty(json, "file", models[place.Key].File).Append(',');
                Strings(json, "places", place.Value);
                json.Append('}');
            }
            json.Append(']');
            json.Append('}');
        }

        /// <summary>
        /// Writes the list section: its XML provenance, each row with the conventions it breaks and
        /// whether its file was delivered, then the model files no row names.
        /// </summary>
        private static void List(StringBuilder json, TepDefinition definition, ModelList list,
            IReadOnlyList<TepModel> models)
        {
            if (list == null)
            {
                json.Append("null");
                return;
            }

            json.Append("{\"read\":");
            Read(json, list.Read);
            json.Append(",\"rows\":[");

            // Model file names are matched ordinally, so case differences count as different
            // files.
            HashSet<string> stems = new HashSet<string>(models.Select(m => m.File), StringComparer.Ordinal);
            HashSet<string> checkedNames = new HashSet<string>(StringComparer.Ordinal);
            HashSet<string> positions = new HashSet<string>(StringComparer.Ordinal);

            for (int i = 0; i < list.Rows.Count; i++)
            {
                ListRow row = list.Rows[i];
                if (i > 0)
                {
                    json.Append(',');
                }
                json.Append('{');
                AppendProperty(json, "position", row.Position).Append(',');
                AppendProperty(json, "name", row.Name).Append(',');
                AppendProperty(json, "containers", row.Containers).Append(',');
                AppendProperty(json, "description", row.Description).Append(',');
                AppendProperty(json, "identifier", row.Identifier).Append(',');

                List<string> conventions = Conventions(definition, row);
                // The first row with a position or name passes; each later repeat of it is
                // flagged.
                if (!positions.Add(row.Position))
                {
                    conventions.Add("duplicated position");
                }
                if (!checkedNames.Add(row.Name))
                {
                    conventions.Add("name repeated");
                }
                Strings(json, "conventions", conventions).Append(',');

                // Only names ending in ".ifc", in any case, are checked against the models, and
                // "delivered" needs an exact ordinal match with a model's File.
                bool declared = row.Name.EndsWith(".ifc", StringComparison.OrdinalIgnoreCase);
                AppendProperty(json, "computed", !declared ? "not an IFC" : (models.Count == 0 ? "no models" : (stems.Contains(row.Name) ? "delivered" : "not delivered"))).Append('}');
            }
            json.Append("],");

            // A model file is "missing" when no row's name equals it exactly.
            Strings(json, "missing", models.Select(m => m.File).Where(f => !checkedNames.Contains(f)).ToList());
            json.Append('}');
        }

        /// <summary>Conventions a row breaks, checked against the names themselves.</summary>
        private static List<string> Conventions(TepDefinition definition, ListRow row)
        {
            List<string> broken = new List<string>();
            string name = row.Name;
            int dot = name.LastIndexOf('.');
            // The extension is cut at the last dot only when that dot is not the first character,
            // so ".x" keeps its whole name as body.
            string body = dot > 0 ? name.Substring(0, dot) : name;

            if (body.IndexOfAny(definition.ListForbidden.ToCharArray()) >= 0)
            {
                broken.Add("name carries a forbidden character");
            }
            // For "X_Y_A-B_S1.ifc" the body splits into four fields; the last, "S1", must be the
            // stage, and an identifier must be one of the dash-separated parts "A" or "B" of the
            // second-last field.
            string[] fields = body.Split('_');
            bool named = definition.ListNameFields.Count == 0 || definition.ListNameFields.Contains(fields.Length);
            if (!named)
            {
                broken.Add("wrong number of name fields");
            }
            else if (fields.Length > 0)
            {
                if (definition.ListNameStage.Length > 0 && fields[fields.Length - 1] != definition.ListNameStage)
                {
                    broken.Add("file does not end in the stage");
                }
                if (fields.Length >= 2 && row.Identifier.Length > 0
                    && !fields[fields.Length - 2].Split('-').Contains(row.Identifier))
                {
                    broken.Add("identifier does not match the file's type field");
                }
            }
            // The allowed-identifier list is checked on its own, so a row can break this and the
            // type-field rule at once.
            if (row.Identifier.Length > 0 && definition.ListIdentifiers.Count > 0
                && !definition.ListIdentifiers.Contains(row.Identifier))
            {
                broken.Add("identifier");
            }
            return broken;
        }

        // ------------------------------------------------------------------ provenance

        private static void Read(StringBuilder json, XmlRead read)
        {
            if (read == null)
            {
                json.Append("null");
                return;
            }
            // Problems are written in the order the reader reported them.
            json.Append("{\"valid\":").Append(read.Valid ? "true" : "false").Append(",\"problems\":[");
            for (int i = 0; i < read.Problems.Count; i++)
            {
                XmlProblem problem = read.Problems[i];
                if (i > 0)
                {
                    json.Append(',');
                }
                json.Append('{');
                AppendProperty(json, "code", problem.Code).Append(',');
                // Line and column go out as bare JSON numbers.
                json.Append("\"line\":").Append(Int(problem.Line)).Append(',');
                json.Append("\"column\":").Append(Int(problem.Column)).Append(',');
                AppendProperty(json, "element", problem.Element).Append('}');
            }
            json.Append("]}");
        }

        /// <summary>
        /// Invariant culture keeps the digits and minus sign of integers the same on every machine.
        /// </summary>
        private static string Int(int value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>A value as invariant text, or an empty text when it has none to give.</summary>
        internal static string FormatNumber(double value, int places = 3)
        {
            // Non-finite values have no JSON form, and the bound keeps the decimal cast below
            // within decimal range; all of these come out as an empty text.
            if (double.IsNaN(value) || double.IsInfinity(value) || Math.Abs(value) > 7.9e27)
            {
                return "";
            }
            // Rounding happens in decimal, half away from zero, and the "0.###" style format drops
            // trailing zeros: 12.3456 gives "12.346", 12.5 gives "12.5" and 3.0 gives "3".
            decimal rounded = (decimal)Math.Round((decimal)value, places, MidpointRounding.AwayFromZero);
            string text = rounded.ToString("0." + new string('#', places), CultureInfo.InvariantCulture);
            // A negative value that rounds to zero could print as "-0"; that text is folded to
            // "0".
            return text == "-0" ? "0" : text;
        }

        /// <summary>
        /// Writes "key": followed by the quoted value. The key is not escaped, so callers pass
        /// plain literal keys, and the builder comes back so the caller can append the separator.
        /// </summary>
        internal static StringBuilder AppendProperty(StringBuilder json, string key, string value)
        {
            json.Append('"').Append(key).Append("\":");
            return Quote(json, value);
        }

        /// <summary>
        /// Writes "key": followed by a JSON array of quoted strings; an empty list gives [].
        /// </summary>
        private static StringBuilder Strings(StringBuilder json, string key, IReadOnlyList<string> items)
        {
            json.Append('"').Append(key).Append("\":[");
            for (int i = 0; i < items.Count; i++)
            {
                if (i > 0)
                {
                    json.Append(',');
                }
                Quote(json, items[i]);
            }
            return json.Append(']');
        }

        /// <summary>
        /// Writes a JSON string literal. The value must not be null, since the foreach over it
        /// would throw.
        /// </summary>
        private static StringBuilder Quote(StringBuilder json, string value)
        {
            json.Append('"');
            foreach (char c in value)
            {
                switch (c)
                {
                    case '"':
                        json.Append("\\\"");
                        break;
                    case '\\':
                        json.Append("\\\\");
                        break;
                    case '\n':
                        json.Append("\\n");
                        break;
                    case '\r':
                        json.Append("\\r");
                        break;
                    case '\t':
                        json.Append("\\t");
                        break;
                    default:
                        if (c < 0x20)
                        {
                            json.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            json.Append(c);
                        }
                        break;
                }
            }
            return json.Append('"');
        }

        /// <summary>What an indicator's rule found, and in which model it found it.</summary>
        internal sealed class IndicatorResult
        {
            /// <summary>
            /// The rule's figure, written as "computed"; null means the rule found nothing to give
            /// a value.
            /// </summary>
            public double? Total { get; set; }

            /// <summary>
            /// Labels found by LabelSet, compared against the declared labels; other rules leave
            /// this empty.
            /// </summary>
            public List<string> Names { get; } = new List<string>();

            /// <summary>
            /// Which route produced the figure: "none", "relatedGroups", "labels" or "fallback",
            /// written as "source".
            /// </summary>
            public string Status { get; set; } = "none";

            public bool UsedFallback { get; set; }

            /// <summary>
            /// Unit groups or zone names that matched, written as "relatedGroups".
            /// </summary>
            public List<string> Labels { get; } = new List<string>();

            /// <summary>
            /// Rows that matched but carried no value, written as "unvalued".
            /// </summary>
            public int MissingCount { get; set; }

            /// <summary>
            /// Places found per model index, written as the findings.
            /// </summary>
            public Dictionary<int, List<string>> ModelLabels { get; } = new Dictionary<int, List<string>>();

            /// <summary>
            /// A second figure, set only by ApartmentCount for below-ground storeys and written as
            /// "expected".
            /// </summary>
            public double? Reference { get; set; }

            public void AddLabel(int model, string label)
            {
                if (!ModelLabels.TryGetValue(model, out List<string> labels))
                {
                    ModelLabels[model] = labels = new List<string>();
                }
                // Each model keeps at most MaxPlaces distinct labels; later ones and repeats are
                // dropped, and the linear Contains keeps the first-seen order.
                if (labels.Count < MaxPlaces && !labels.Contains(label))
                {
                    labels.Add(label);
                }
            }
        }
    }
}
