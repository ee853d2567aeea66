/*
 * Parses the parameter list a rule's tree reads, and writes variants back as Python dictionaries.
 * ParseParams checks the schema value against a string-table entry, then turns each "params" entry
 * into a Param. Each Param's "variants" entries go through Variant.Parse, which reads its
 * when_conditions through Condition.ParseAll. Every record (the outer one, each parameter and each
 * variant) opens its own RecordReader and calls EnsureAllRead after its last get. The origin
 * string grows at each level so that it names where a record sits.
 */
using System.Collections.Generic;
using System.Linq;
using Caltania.Rules.Engine.Py;
using Annotations3;

namespace Caltania.Rules.Engine.Market;

/// <summary>
/// One variant of a Param — the comparator, value and unit it commits, the conditions it holds under, and
/// the phrase that states it.
/// </summary>
public sealed class Variant
{
    public string Compare { get; internal set; } = string.Empty;
    public double Value { get; internal set; }
    public string Unit { get; internal set; } = string.Empty;
    public IReadOnlyList<Condition> When { get; internal set; } = System.Array.Empty<Condition>();
    public bool Binding { get; internal set; } = true;
    public string? Ref { get; internal set; }
    public string? Label { get; internal set; }
    public string Phrase { get; internal set; } = "shall";
    public string? ConditionWords { get; internal set; }
    public static readonly string[] Phrases = { "shall", "should", "shall not", "should not", "will", "may" };

    /// <summary>
    /// Comparator is restricted to "&gt;=" or "&lt;=", with null passed where other calls give a
    /// default. Phrase is restricted to Phrases and defaults to "shall". Binding is passed true as
    /// its default, matching the property's initial value.
    /// </summary>
    internal static Variant Parse(PyValue m, string origin)
    {
        var d = RecordReader.Open(m, origin);
        var v = new Variant();
        v.Compare = d.GetEnum("comparator", null, new[] { ">=", "<=" });
        v.Value = d.GetDouble("value");
        v.Unit = d.GetString("unit", null, null, 0, int.MaxValue);
        // Condition origins extend the variant's own origin, e.g.
        // "p/params0/variants1/when_conditions".
        v.When = Condition.ParseAll(d.GetList("when_conditions", false, 0), origin + "/when_conditions");
        v.Binding = d.GetBool("binding", true);
        v.Ref = d.GetOptionalString("source_ref", null);
        v.Label = d.GetOptionalString("label", null);
        v.Phrase = d.GetEnum("phrase", "shall", Phrases);
        v.ConditionWords = d.GetOptionalString("condition_words", null);
        d.EnsureAllRead();
        return v;
    }

    /// <summary>
    /// Writes comparator, value, unit, when_conditions, binding, source_ref, phrase and
    /// condition_words; a null Ref or ConditionWords becomes Python None rather than being left
    /// out.
    /// </summary>
    internal PyDict ToPyDict()
    {
        var d = new PyDict();
        d.Set("comparator", PyValue.Str(Compare));
        d.Set("value", PyValue.Float(Value));
        d.Set("unit", PyValue.Str(Unit));
        d.Set("when_conditions", PyValue.List(When.Select(c => c.ToPyValue()).ToList()));
        d.Set("binding", PyValue.Bool(Binding));
        d.Set("source_ref", Ref is null ? PyValue.None : PyValue.Str(Ref));
        d.Set("phrase", PyValue.Str(Phrase));
        d.Set("condition_words", ConditionWords is null ? PyValue.None : PyValue.Str(ConditionWords));
        return d;
    }
}

/// <summary>
/// One quantity the rule's tree reads — what a project supplies, with its display and report units, its
/// precision and its variants.
/// </summary>
public sealed class Param
{
    public string Key { get; internal set; } = string.Empty;
    public string Quantity { get; internal set; } = string.Empty;
    public string DisplayUnit { get; internal set; } = string.Empty;
    public string? ReportUnit { get; internal set; }
    public int Digits { get; internal set; }
    public string? Subject { get; internal set; }
    public IReadOnlyList<string> SplitMissing { get; internal set; } = System.Array.Empty<string>();
    public IReadOnlyList<Variant> Variants { get; internal set; } = System.Array.Empty<Variant>();

    internal static IReadOnlyList<Param> ParseParams(PyValue v, string origin)
    {
        var p = RecordReader.Open(v, origin);
        if (p.GetString("schema", null, null, 0, int.MaxValue) != Resources.StringTable.ahL())
        {
            throw p.CreateError("reading_schema", "reading.py::reading_schema=1:schema v1 of reading.py::reading");
        }
        // The outer record's EnsureAllRead runs only after every parameter has been built, because
        // ToList forces the lazy Select first.
        var out_ = p.GetList("params", true, 0).Select((e, i) => Build(e, i)).ToList();
        p.EnsureAllRead();
        return out_;

        Param Build(PyValue m, int i)
        {
            var d = RecordReader.Open(m, origin + "/params" + i.ToString());
            var q = new Param
            {
                Key = d.GetString("key", null, Resources.StringTable.ResourceString4127(), 0, int.MaxValue),
                Quantity = d.GetString("quantity", null, null, 0, int.MaxValue),
                DisplayUnit = d.GetString("display_unit", null, null, 0, int.MaxValue),
                ReportUnit = d.GetOptionalString("report_unit", null),
                Digits = d.GetInt("digits", null, 0),
                Subject = d.GetOptionalString("subject", null),
                SplitMissing = d.GetStrings("split_missing", false, 0),
                Variants = d.GetList("variants", true, 1).Select(
                    (e, j) => Variant.Parse(e, origin + "/params" + i.ToString() + "/variants" + j.ToString())).ToList()
            };
            d.EnsureAllRead();
            return q;
        }
    }
}
