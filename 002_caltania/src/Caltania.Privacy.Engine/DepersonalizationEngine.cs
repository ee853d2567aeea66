using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Obligations.Spans;

namespace Caltania.Privacy.Engine;

/// <summary>
/// The engine's entry point: masks, in a text, what the lexicon's rules find for the mode's
/// categories, and the numbers of the mode's country that pass their check, each span by its
/// category's label. A mode that asks for the second layer also masks what the caller's NER model
/// finds beyond the rules (its labels mapped to categories by the pack, each span refined by
/// <see cref="ObligationSpanFinder"/>), and then every residue check of the pack must come back
/// clean. No NER model ships with the add-in: without one such a mode is refused.
/// </summary>
public static class DepersonalizationEngine
{
    public static DepersonalizationResult Run(Lexicon lexicon, string text, DepersonalizationMode mode, Func<string, IReadOnlyList<NerSpan>>? model = null)
    {
        var hits = new List<(int Start, int End, string Category)>();
        foreach (var rule in lexicon.Rules.Where(r => mode.Categories.Contains(r.Category)))
        {
            for (var i = 0; i < rule.Patterns.Count; i++)
            {
                foreach (var match in rule.Patterns[i].FindIter(text))
                {
                    var (start, end) = match.Span(rule.Groups[i]);
                    if (start >= 0 && end > start)
                    {
                        hits.Add((start, end, rule.Category));
                    }
                }
            }
        }

        foreach (var name in lexicon.CompileRules(mode.Country ?? ""))
        {
            var category = lexicon.Pack.SetPatterns(name)[0].Record["category"].AsString() ?? "";
            if (mode.Categories.Contains(category))
            {
                hits.AddRange(SpanSearch.EnumerateMatchSpans(lexicon, text, [name]).Select(s => (s.Item1, s.Item2, category)));
            }
        }

        if (mode.Ner)
        {
            if (model == null)
            {
                throw new NoSecondLayerException("no NER model was handed in: run the mode without the second layer");
            }
            var normative = hits.Select(h => (h.Start, h.End)).ToList();
            var excluded = ObligationSpanFinder.CollectMatchTexts(lexicon, text);
            foreach (var span in model(text))
            {
                if (lexicon.NerCategories.TryGetValue(span.Label, out var category) && mode.Categories.Contains(category)
                    && ObligationSpanFinder.FindObligationSpan(lexicon, text, span.Start, span.End, category, true, normative, excluded, span.Tokens) is { } found)
                {
                    hits.Add((found.Start, found.End, category));
                }
            }
        }

        var findings = new List<Finding>();
        var labels = new List<KeyValuePair<string, string>>();
        var output = new StringBuilder();
        var position = 0;
        foreach (var hit in hits.OrderBy(h => h.Start).ThenByDescending(h => h.End))
        {
            if (hit.Start < position)
            {
                continue;
            }
            var original = text.Substring(hit.Start, hit.End - hit.Start);
            var label = lexicon.Categories[hit.Category].Item1;
            output.Append(text, position, hit.Start - position).Append(label);
            findings.Add(new Finding(hit.Category, label, original, label));
            labels.Add(new KeyValuePair<string, string>(label, original));
            position = hit.End;
        }
        output.Append(text, position, text.Length - position);

        var masked = output.ToString();
        var residue = SpanSearch.FindRuleMatches(lexicon, masked, mode.Categories.ToArray(), SpanSearch.FindSpansTertiary(lexicon, masked));
        if (mode.Ner && residue.Count > 0)
        {
            throw new ResidueNotClosedException(residue.Count + " hit(s) of the residue checks remain after the second layer", residue.Count, residue.Select(r => r.Item4).Distinct().ToList());
        }
        return new DepersonalizationResult(masked, findings, labels, residue.Count);
    }
}
