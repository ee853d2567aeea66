using System;
using System.Collections.Generic;
using System.Linq;

namespace Caltania.Bim.Ids.Cad;

/// <summary>
/// The rules the adapter resolves a model with: class rules by category,
/// property, attribute and classification rules, probed parameter names,
/// overrides and export defaults. It is parsed from tab-separated lines.
/// </summary>
public sealed class CadMapping
{
    /// <summary>
    /// Keyed by category with case-sensitive matching, so a later class row for the same category
    /// replaces the earlier one.
    /// </summary>
    private readonly Dictionary<string, CadClassRule> classes = new(StringComparer.Ordinal);

    private CadMapping()
    {
    }

    /// <summary>The class rules, one per category.</summary>
    public IReadOnlyCollection<CadClassRule> Classes => classes.Values;

    /// <summary>The class rule for a category, or null when none applies.</summary>
    public CadClassRule? ClassOf(string category)
    {
        return classes.TryGetValue(category, out var rule) ? rule : null;
    }

    /// <summary>
    /// Property rules in row order; Scoped and With copy this list rather than share it.
    /// </summary>
    public List<CadPropertyRule> Properties { get; } = [];

    public List<CadAttributeRule> Attributes { get; } = [];

    public List<CadClassificationRule> Classifications { get; } = [];

    /// <summary>Parameter names that are looked for by name.</summary>
    public List<string> Probes { get; } = [];

    /// <summary>The sources that override the class and the predefined type, for occurrences and for types.</summary>
    public List<CadSource> ClassOverride { get; } = [];

    public List<CadSource> PredefinedOverride { get; } = [];

    public List<CadSource> TypeClassOverride { get; } = [];

    public List<CadSource> TypePredefinedOverride { get; } = [];

    /// <summary>
    /// Each key maps to a pair of strings, and the second is empty when the row wrote the empty
    /// marker; a later row for the same key replaces the earlier one.
    /// </summary>
    public Dictionary<string, (string, string)> ExportDefaults { get; } = new(StringComparer.Ordinal);

    /// <summary>
    /// Every source the mapping looks at, across all rules, overrides and
    /// probes, each listed once.
    /// </summary>
    public IReadOnlyCollection<CadSource> Sources => Properties.SelectMany(r => r.Sources)
        .Concat(Attributes.SelectMany(r => r.Sources))
        .Concat(Classifications.SelectMany(r => r.Sources))
        .Concat(ClassOverride).Concat(PredefinedOverride)
        .Concat(TypeClassOverride).Concat(TypePredefinedOverride)
        .Concat(Probes.Select(n => new CadSource(CadSourceKind.Name, n)))
        .GroupBy(s => s.ToString(), StringComparer.Ordinal)
        .Select(g => g.First()).ToList();

    /// <summary>
    /// The same, with property and attribute rules narrowed to one IFC class
    /// and to a type or an occurrence.
    /// </summary>
    public IReadOnlyCollection<CadSource> SourcesFor(string ifcClass, bool isType) => Properties
        .Where(r => r.AppliesTo(ifcClass, isType)).SelectMany(r => r.Sources)
        .Concat(Attributes.Where(r => r.AppliesTo(ifcClass, isType)).SelectMany(r => r.Sources))
        .Concat(Classifications.SelectMany(r => r.Sources))
        .Concat(Probes.Select(n => new CadSource(CadSourceKind.Name, n)))
        .GroupBy(s => s.ToString(), StringComparer.Ordinal)
        .Select(g => g.First()).ToList();

    /// <summary>
    /// A mapping whose vocabulary adds <paramref name="names"/> as source
    /// parameters to look for.
    /// </summary>
    public CadMapping WithProbes(IEnumerable<string> names)
    {
        // Works on a copy, so this mapping's probes stay as they are; empty names and names
        // already present (case-sensitive) are skipped.
        var result = With([]);
        foreach (var name in names)
        {
            if (name.Length > 0 && !result.Probes.Contains(name))
            {
                result.Probes.Add(name);
            }
        }

        return result;
    }

    /// <summary>The overrides of one occurrence or one type, both qualifiers.</summary>
    public IReadOnlyCollection<CadSource> OverrideSources(bool isType) => isType
        ? TypeClassOverride.Concat(TypePredefinedOverride).ToList()
        : ClassOverride.Concat(PredefinedOverride).ToList();

    /// <summary>Parses a mapping from tab-separated lines; blank lines and lines that start with the skip marker are skipped.</summary>
    public static CadMapping Parse(string text)
    {
        var result = new CadMapping();
        // Counts every line, including skipped ones, so the number in an error matches the line in
        // the text.
        var line = 0;
        foreach (var raw in text.Split('\n'))
        {
            line++;
            // Splitting on LF and trimming CR reads both LF and CRLF text.
            var row = raw.TrimEnd('\r');
            if (row.Trim().Length == 0 || row.TrimStart().StartsWith(Resources.StringTable.lJ(), StringComparison.Ordinal))
            {
                continue;
            }

            // Cells are trimmed, so spaces around tabs do not reach the rule values.
            var cells = row.Split('\t').Select(c => c.Trim()).ToArray();
            try
            {
                result.AddRow(cells);
            }
            catch (FormatException ex)
            {
                // Only format errors get the line number; other exceptions pass through unchanged.
                throw new FormatException($"{Resources.StringTable.lj()}{line.ToString(System.Globalization.CultureInfo.InvariantCulture)}{Resources.StringTable.ResourceString20()}{ex.Message}", ex);
            }
        }

        return result;
    }

    /// <summary>
    /// A mapping that keeps only the property rules the filter accepts; without
    /// a filter the mapping itself is returned.
    /// </summary>
    public CadMapping Scoped(Func<string, string, bool>? properties)
    {
        if (properties is null)
        {
            // Without a filter this is the same instance, not a copy, so changing its lists
            // changes this mapping.
            return this;
        }

        var result = With([]);
        // The filter is given the property set and then the property name, and only the rules it
        // accepts are kept.
        result.Properties.RemoveAll(r => !properties(r.PropertySet, r.Property));
        return result;
    }

    public CadMapping With(IEnumerable<CadPropertyRule> properties) => With(properties, []);

    /// <summary>
    /// A mapping with the same rows plus extra property rules and class rules;
    /// an added class rule replaces the one for the same category.
    /// </summary>
    public CadMapping With(IEnumerable<CadPropertyRule> properties, IEnumerable<CadClassRule> classes)
    {
        var result = new CadMapping();
        // This mapping's class rules go in first, so an added rule for the same category replaces
        // them.
        foreach (var rule in this.classes.Values)
        {
            result.classes[rule.Category] = rule;
        }

        foreach (var rule in classes)
        {
            result.classes[rule.Category] = rule;
        }

        // Lists are copied, but the rules in them are shared with this mapping.
        result.Properties.AddRange(Properties);
        result.Properties.AddRange(properties);
        result.Attributes.AddRange(Attributes);
        result.Classifications.AddRange(Classifications);
        result.ClassOverride.AddRange(ClassOverride);
        result.PredefinedOverride.AddRange(PredefinedOverride);
        result.TypeClassOverride.AddRange(TypeClassOverride);
        result.TypePredefinedOverride.AddRange(TypePredefinedOverride);
        result.Probes.AddRange(Probes);
        foreach (var pair in ExportDefaults)
        {
            result.ExportDefaults[pair.Key] = pair.Value;
        }

        return result;
    }

    private void AddRow(string[] cells)
    {
        var kind = cells[0];
        if (kind == Resources.StringTable.lK())
        {
            // Cell 5 is checked first, so a bad declaration fails before the other cells are read.
            var declared = Block(5);
            bool typeDeclared;
            if (declared == Resources.StringTable.lN())
            {
                typeDeclared = true;
            }
            else if (declared == Resources.StringTable.ln())
            {
                typeDeclared = false;
            }
            else
            {
                throw new FormatException(Resources.StringTable.lO());
            }

            // The seventh cell is optional; without it the required class is null, and the empty
            // marker in it gives an empty string.
            var required = cells.Length > 6 ? StandardClass(cells[6]) : null;
            // The category is kept as written, but the class names are upper-cased.
            classes[Block(1)] = new CadClassRule(Block(1), Normalise(Block(2)), StandardClass(Block(3)), StandardClass(Block(4)), typeDeclared, required);
        }
        else if (kind == Resources.StringTable.lk())
        {
            Properties.Add(new CadPropertyRule(
                Block(1), Block(2), StandardClass(Block(3)), Scope(Block(4)), Names(Block(5)), ParseSources(Block(6)), false));
        }
        else if (kind == Resources.StringTable.lL())
        {
            // A missing sixth cell gives a null corpus, which is not the same as the empty set the
            // marker gives.
            var corpus = cells.Length > 5 ? Names(cells[5]) : null;
            Attributes.Add(new CadAttributeRule(Block(1), StandardClass(Block(2)), Scope(Block(3)), ParseSources(Block(4)), corpus));
        }
        else if (kind == Resources.StringTable.ll())
        {
            ExportDefaults[Block(1)] = (Block(2), Block(3) == Resources.StringTable.Iw() ? string.Empty : Block(3));
        }
        else if (kind == Resources.StringTable.lM())
        {
            Classifications.Add(new CadClassificationRule(Block(1), ParseSources(Block(2))));
        }
        else if (kind == Resources.StringTable.lm())
        {
            // Sources are parsed before the target, so a bad source is reported even when the
            // target is also unknown.
            var list = ParseSources(Block(2));
            var target = Block(1);
            List<CadSource> overrides;
            if (target == Resources.StringTable.lK())
            {
                overrides = ClassOverride;
            }
            else if (target == Resources.StringTable.lo())
            {
                overrides = PredefinedOverride;
            }
            else if (target == Resources.StringTable.lP())
            {
                overrides = TypeClassOverride;
            }
            else if (target == Resources.StringTable.lp())
            {
                overrides = TypePredefinedOverride;
            }
            else
            {
                throw new FormatException(Resources.StringTable.lQ());
            }

            // Rows for the same target add to the list and do not replace it.
            overrides.AddRange(list);
        }
        else
        {
            throw new FormatException(Resources.StringTable.lq() + cells[0] + Resources.StringTable.Jd());
        }

        string Block(int i)
        {
            // A short row becomes a FormatException, so Parse adds the line number.
            if (i >= cells.Length)
            {
                throw new FormatException(Resources.StringTable.lU());
            }

            return cells[i];
        }
    }

    /// <summary>
    /// Invariant upper-casing, so the result does not depend on the current culture.
    /// </summary>
    private static string Normalise(string s) => s.ToUpperInvariant();

    private static string StandardClass(string s) => s == Resources.StringTable.Iw() ? string.Empty : Normalise(s);

    private static CadScope Scope(string s)
    {
        if (s == Resources.StringTable.lR())
        {
            return CadScope.Instance;
        }

        if (s == Resources.StringTable.lr())
        {
            return CadScope.Type;
        }

        if (s == Resources.StringTable.lS())
        {
            return CadScope.Any;
        }

        throw new FormatException(Resources.StringTable.ls());
    }

    /// <summary>
    /// For example, " a, B,,a " gives {A, B}: parts are trimmed, upper-cased, and empty ones are
    /// dropped.
    /// </summary>
    private static HashSet<string> Names(string s) => s == Resources.StringTable.lT()
        ? new HashSet<string>(StringComparer.Ordinal)
        : new HashSet<string>(s.Split(',').Select(part => part.Trim().ToUpperInvariant()).Where(part => part.Length > 0), StringComparer.Ordinal);

    private static List<CadSource> ParseSources(string s)
    {
        var result = new List<CadSource>();
        // Items are separated by '|', and one item that does not parse fails the whole row.
        foreach (var item in s.Split('|'))
        {
            if (!CadSource.TryParse(item.Trim(), out var source))
            {
                throw new FormatException(Resources.StringTable.lt() + item + Resources.StringTable.Jd());
            }

            result.Add(source!);
        }

        return result;
    }
}
