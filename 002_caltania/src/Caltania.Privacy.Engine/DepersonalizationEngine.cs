using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Caltania.Privacy.Engine;

/// <summary>
/// The engine's entry point: masks, in a text, what the lexicon's rules find for the mode's
/// categories, each span by its category's label. The second layer (a NER model) is not shipped:
/// a mode that asks for it is refused.
/// </summary>
public static class DepersonalizationEngine
{
    public static DepersonalizationResult Run(Lexicon lexicon, string text, DepersonalizationMode mode)
    {
        if (mode.Ner)
        {
            throw new NoSecondLayerException("no NER model is shipped: run the mode without the second layer");
        }

        var hits = new List<(int Start, int End, CompiledRule Rule)>();
        foreach (var rule in lexicon.Rules.Where(r => mode.Categories.Contains(r.Category)))
        {
            for (var i = 0; i < rule.Patterns.Count; i++)
            {
                foreach (var match in rule.Patterns[i].FindIter(text))
                {
                    var (start, end) = match.Span(rule.Groups[i]);
                    if (start >= 0 && end > start)
                    {
                        hits.Add((start, end, rule));
                    }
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
            output.Append(text, position, hit.Start - position).Append(hit.Rule.Label);
            findings.Add(new Finding(hit.Rule.Category, hit.Rule.Label, original, hit.Rule.Label));
            labels.Add(new KeyValuePair<string, string>(hit.Rule.Label, original));
            position = hit.End;
        }
        output.Append(text, position, text.Length - position);
        return new DepersonalizationResult(output.ToString(), findings, labels, 0);
    }
}
