using System;
using System.Collections.Generic;
using System.Linq;
using Caltania.Rules.Engine.Inventory;
using Caltania.Rules.Engine.Market;
using Caltania.Rules.Engine.Py;

namespace Annotations3;

/// <summary>One run of the rules: the market, its texts in the chosen language, the inventory, the host's facts
/// and the cap on elements per finding, as <see cref="RuleEvaluator"/> reads them.</summary>
internal sealed class RuleRun
{
    private readonly MarketPack market;
    private readonly Texts texts;
    private readonly ModelInventory inventory;
    private readonly IReadOnlyDictionary<string, PyValue> facts;
    private readonly int maxElements;
    private readonly Dictionary<string, (IReadOnlyDictionary<string, double>, double?)> measures = new(StringComparer.Ordinal);

    internal RuleRun(MarketPack market, Texts texts, ModelInventory inventory, IReadOnlyDictionary<string, PyValue> facts, int maxElements)
    {
        this.market = market;
        this.texts = texts;
        this.inventory = inventory;
        this.facts = facts;
        this.maxElements = maxElements;
    }

    public MarketPack Market() => market;

    public Texts Texts() => texts;

    public int MaxElements() => maxElements;

    public ModelInventory Inventory() => inventory;

    /// <summary>The host's value of a fact; None when the host gave none.</summary>
    public PyValue Fact(string fact) => fact != null && facts.TryGetValue(fact, out var value) ? value : PyValue.None;

    /// <summary>A named measure's levels by key and its origin (the lowest level), read once per run.</summary>
    public (IReadOnlyDictionary<string, double> levels, double? origin) Levels(NamedMeasure measure)
    {
        if (measures.TryGetValue(measure.Name, out var known))
            return known;
        var levels = new Dictionary<string, double>(StringComparer.Ordinal);
        var section = inventory.Section(measure.Section);
        var list = section == null ? PyValue.None : RuleEvaluator.Lookup(section, measure.List);
        if (list.Kind == PyKind.List)
            foreach (var item in list.AsList)
            {
                var key = RuleEvaluator.Lookup(item, measure.Key);
                var value = RuleEvaluator.Lookup(item, measure.Value);
                if (key.Kind == PyKind.Str && value.Kind is PyKind.Int or PyKind.Float)
                    levels[key.AsStr] = value.AsDouble;
            }
        var result = ((IReadOnlyDictionary<string, double>)levels, levels.Count == 0 ? (double?)null : levels.Values.Min());
        measures[measure.Name] = result;
        return result;
    }
}
