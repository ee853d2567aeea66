using System;
using System.Collections.Generic;
using System.Linq;
using Caltania.Rules.Engine.Py;
using Obligations.Spans;

namespace Caltania.Rules.Engine.Market;

/// <summary>
/// Ordered text decks, one per source in load order. Lookups take the text from
/// the first source that carries the key.
/// </summary>
public sealed class Texts
{
    private static readonly IReadOnlyDictionary<string, string> htm = new Dictionary<string, string>();
    private readonly IReadOnlyList<TextsFile> htn;

    internal Texts(IReadOnlyList<TextsFile> files)
    {
        // Primary reads Files[0], so an empty deck is rejected here. The decks that Prefer builds
        // always hold at least the matched file.
        if (files.Count == 0)
        {
            throw new MarketDataException(Resources.StringTable.NoTextsFiles());
        }

        this.htn = files;
    }

    /// <summary>Every source, in load order.</summary>
    public IReadOnlyList<TextsFile> Files => this.htn;

    /// <summary>The most-preferred source present.</summary>
    public TextsFile Primary => this.Files[0];

    /// <summary>The primary source's language code.</summary>
    public string Language => this.Primary.Language;

    /// <summary>This deck with the first preferred language moved to the front.</summary>
    public Texts Prefer(IEnumerable<string>? languages)
    {
        // A null language list counts as no preference, and the deck comes back unchanged.
        foreach (string language in languages ?? Array.Empty<string>())
        {
            // Languages are tried in order and the first one present wins. If the primary already
            // has that language, this same instance is returned and the later languages are
            // ignored.
            if (this.Primary.Language == language)
            {
                return this;
            }

            if (this.Files.FirstOrDefault(f => f.Language == language) is TextsFile match)
            {
                var lead = new List<TextsFile> { match };
                // Files are compared by reference, so another file with the same language stays
                // where it was. The other files keep their order. For example, [en, fr, de] with a
                // preference for "de" becomes [de, en, fr].
                lead.AddRange(this.Files.Where(f => !ReferenceEquals(f, match)));
                return new Texts(new ReadOnlyListAdapter<TextsFile>(lead));
            }
        }

        return this;
    }

    /// <summary>Whether every source carries the key.</summary>
    public bool Has(string key) => this.Files.All(f => f.Texts.ContainsKey(key));

    /// <summary>The text under the key, most-preferred source first.</summary>
    public string Get(string key)
    {
        // The first file that has the key wins. Get throws only when no file has the key.
        foreach (TextsFile file in this.Files)
        {
            if (file.Texts.TryGetValue(key, out string? value))
            {
                return value;
            }
        }

        throw new MarketDataException(Resources.StringTable.MissingTextKey() + key);
    }

    /// <summary>The text rendered with its placeholders (PyFormat + PyString.strip).</summary>
    public string Render(string key) => this.Render(key, htm);

    /// <summary>The text rendered with its placeholders; unsupplied ones resolve empty.</summary>
    public string Render(string key, IReadOnlyDictionary<string, string> values)
    {
        var raw = this.Get(key);
        var bound = new Dictionary<string, string>(StringComparer.Ordinal);
        // Each placeholder in the text gets a value: a missing one becomes empty text, and
        // supplied values that the text never uses are ignored.
        foreach (string placeholder in PyText.Placeholders(raw))
        {
            bound[placeholder] = values.TryGetValue(placeholder, out string? value) ? value : Resources.StringTable.EmptyText();
        }

        return PyText.Strip(PyText.Format(raw, bound));
    }

    /// <summary>A number formatted for display in the primary language.</summary>
    public string Number(double value, int digits) => Units.FormatNumber(value, digits, this.Primary.DecimalSeparator);

    /// <summary>
    /// A base-unit value formatted in a display unit against this deck. Reciprocal units
    /// fill the label's placeholder; units with a companion can append it in parentheses;
    /// unknown labels pass through, a value that does not convert renders empty.
    /// </summary>
    public string Quantity(double baseValue, string displayUnit, int digits, bool companion = false)
    {
        // A null result means the value does not convert to this unit, and the whole result is
        // empty.
        double? value = Units.FromBase(baseValue, displayUnit);
        if (value is null)
        {
            return Resources.StringTable.EmptyText();
        }

        string shown = this.Primary.Units.TryGetValue(displayUnit, out string? label) ? label! : displayUnit;
        Unit unit = Units.Of(displayUnit);
        if (unit.Reciprocal)
        {
            // A reciprocal unit returns here, so the fraction formatting and the companion are
            // never applied to it.
            return shown.Replace(Resources.StringTable.NumberPlaceholder(), Units.FormatReciprocal(value.Value, digits, this.Primary.DecimalSeparator));
        }

        // When Fraction is above zero, the fraction formatter is used and digits is not applied.
        string magnitude = unit.Fraction > 0
            ? Units.FormatFraction(value.Value, unit.Fraction)
            : this.Number(value.Value, digits);
        if (companion && unit.Companion is string other)
        {
            // If the companion does not convert, it shows as 0. It is always shown with zero
            // decimal digits.
            double otherValue = Units.FromBase(baseValue, other) ?? 0.0;
            string otherShown = this.Primary.Units.TryGetValue(other, out string? otherLabel) ? otherLabel! : other;
            return PyText.Strip(magnitude + Resources.StringTable.ResourceString21() + shown
                + Resources.StringTable.CompanionOpen() + PyText.Strip(this.Number(otherValue, 0) + Resources.StringTable.ResourceString21() + otherShown) + Resources.StringTable.ResourceString111());
        }

        return PyText.Strip(magnitude + Resources.StringTable.ResourceString21() + shown);
    }
}
