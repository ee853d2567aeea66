using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Caltania.Bim.Fields.Json;
using Annotations2;
using Resources;

namespace Caltania.Bim.Fields;

/// <summary>
/// The catalogue's read algorithm. A reader is bound to one catalogue, one market of that
/// catalogue, and the key the fingerprints are keyed with; each read turns an occurrence's
/// filling into the <see cref="FieldParts"/> the caller draws.
/// </summary>
public sealed class FieldReader
{
    public const string Unknown = "unknown";

    public const string Ambiguous = "ambiguous";

    private readonly FieldCatalog catalog;
    private readonly byte[] key;
    private readonly string market;
    private readonly Dictionary<string, FieldSelection> rules = new Dictionary<string, FieldSelection>(StringComparer.Ordinal);

    /// <summary>Binds a reader to its catalogue, one market of that catalogue, and the key the fingerprints are keyed with.</summary>
    public FieldReader(FieldCatalog catalog, string market, byte[] key)
    {
        this.catalog = catalog;
        if (!catalog.FieldAliases().ContainsKey(market))
        {
            throw new FieldCatalogException("The catalogue declares no market " + market);
        }

        this.market = market;
        this.key = (byte[])key.Clone();
    }

    /// <summary>The market this reader reads under.</summary>
    public string Market => market;

    /// <summary>The catalogue this reader decodes.</summary>
    public FieldCatalog Catalog => catalog;

    /// <summary>
    /// The reading of a field's filling. An absent or unusable filling reads as an answer of
    /// its own; a field the catalogue does not know, or a kind the reader does not know, throws
    /// <see cref="FieldCatalogException"/>.
    /// </summary>
    public FieldParts Read(string field, FieldInput value, ReadContext? context = null)
    {
        context ??= ReadContext.Default;
        var definition = GetFieldDefinition(field);
        var kind = definition.Str("kind", "kind");

        // An external-value readback answers on the sibling fields' values, whatever the kind.
        if (definition.Has("externalValue"))
        {
            return ReadExternal(definition, context);
        }

        if (kind == "constant")
        {
            return FieldParts.None;
        }

        if (kind == "number")
        {
            // NaN and infinities are not a filling; such an input reads as absent.
            if (value.Kind != FieldInputKind.Number || double.IsNaN(value.NumberValue) || double.IsInfinity(value.NumberValue))
            {
                return FieldParts.None;
            }

            var number = value.NumberValue;
            var minimum = definition["minimum"];
            if (minimum != null && number < minimum.Number)
            {
                return FieldParts.None;
            }

            var maximum = definition["maximum"];
            if (maximum != null && number > maximum.Number)
            {
                return FieldParts.None;
            }

            var integral = definition.Flag("integer");
            if (integral && number != Math.Truncate(number))
            {
                return FieldParts.None;
            }

            return new FieldParts { Value = integral ? Math.Truncate(number) : number, IsInteger = integral || value.IsInteger };
        }

        if (kind == "boolean")
        {
            return value.Kind != FieldInputKind.Boolean ? FieldParts.None : new FieldParts { Flag = value.FlagValue };
        }

        var text = value.AsText();
        var filled = TextIndexer.ContainsNonSeparator(text);
        bool? keyedFilled = definition.Flag("filledByKey") ? filled : null;
        if (kind == "filledByKey")
        {
            bool? declaredDefault = null;
            if (definition.Has("declaredByDefault"))
            {
                declaredDefault = filled
                    && GetSchema(definition.Str("declaredByDefault", "kind")).ValuesByName().ContainsKey(catalog.GrammarIndex().Analyze(text).GetQuery());
            }

            return new FieldParts { Filled = filled, Default = declaredDefault };
        }

        if (kind == "text")
        {
            if (text.Length > 0)
            {
                return new FieldParts { Filled = keyedFilled, Identifier = text };
            }

            return new FieldParts { Filled = keyedFilled };
        }

        if (!filled)
        {
            return new FieldParts { Filled = keyedFilled, Codes = kind == "system-list" ? Array.Empty<string>() : null };
        }

        if (kind == "classification")
        {
            var (code, source, number) = Locator(definition, text, context.Bureau);
            return new FieldParts
            {
                Filled = keyedFilled,
                Code = code,
                Source = source,
                Number = number,
                Fingerprint = definition.Flag("fingerprint") ? Fingerprint(text) : null,
            };
        }

        if (kind == "system-list")
        {
            return new FieldParts { Filled = keyedFilled, Codes = GetCodeTable(definition.Str("codesFrom", "kind")).FindValues(text) };
        }

        if (kind == "designation-list")
        {
            var designation = GetCodeTable(definition.Str("codesFrom", "designation-list")).FindMatchingKey(text);
            return designation != null
                ? new FieldParts { Filled = keyedFilled, Designation = designation }
                : new FieldParts { Filled = keyedFilled, Fingerprint = definition.Str("unmatchedReads", "kind") == "fingerprint" ? Fingerprint(text) : null };
        }

        if (kind == "fingerprint")
        {
            return new FieldParts { Filled = keyedFilled, Fingerprint = Fingerprint(text) };
        }

        if (kind == "instance-name")
        {
            if (context.Consent == null
                || !context.Consent.TryGetValue(definition.Str("aggregation", "kind"), out var consented)
                || !consented)
            {
                // Without consent the name is withheld.
                return new FieldParts { Filled = keyedFilled };
            }

            var normalized = catalog.GrammarIndex().SanitizeLookup(text);
            var maximum = (int?)definition["maximum"]?.Number ?? 64;
            if (CountCodePoints(normalized) > maximum || context.FirstLine == null || context.FirstLine(normalized))
            {
                return new FieldParts { Filled = keyedFilled };
            }

            return new FieldParts { Filled = keyedFilled, Text = normalized };
        }

        throw new FieldCatalogException(field + " carries a kind §6.1 does not define: " + kind);
    }

    /// <summary>
    /// The discriminator code over a sanitized value: HMAC-SHA256 under this reader's key, over
    /// the value's UTF-8, in hexadecimal, truncated to the catalogue's declared length.
    /// </summary>
    public string Fingerprint(string value)
    {
        using var hmac = new HMACSHA256(key);
        return FieldCatalog.ToHex(hmac.ComputeHash(Encoding.UTF8.GetBytes(catalog.GrammarIndex().SanitizeLookup(value)))).Substring(0, catalog.DefaultLength());
    }

    internal JsonValue GetFieldDefinition(string field)
    {
        if (!catalog.FieldEntries().TryGetValue(field, out var definition))
        {
            throw new FieldCatalogException(field + " is not a field this catalogue defines");
        }

        return definition;
    }

    internal FieldSelection GetSchema(string field)
    {
        if (!rules.TryGetValue(field, out var selection))
        {
            selection = catalog.BuildSelection(Market, field);
            rules[field] = selection;
        }

        return selection;
    }

    internal TemplateField GetCodeTable(string field)
    {
        if (!catalog.FieldSelections().TryGetValue(field, out var contract))
        {
            throw new FieldCatalogException("no check(s) declares a locator source under the field " + field);
        }

        return contract;
    }

    // Resolves a classification through its check, its code table, or its value group.
    private (string? Code, string? Source, int? Number) Locator(
        JsonValue definition,
        string text,
        IReadOnlyDictionary<string, string>? bureau)
    {
        if (definition.Has("classCheck"))
        {
            var selection = GetSchema(definition.Str("classCheck", "kind"));
            var plan = catalog.GrammarIndex().Analyze(text);
            var substring = definition["fitsDefault"];
            var searchesSubstrings = !(substring != null && substring.Kind == JsonKind.Boolean && !substring.Boolean);
            var (code, source) = Locator(selection, plan.GetQuery(), bureau, searchesSubstrings);
            int? number = definition.Flag("readsNumber") ? ParseNumber(plan) : null;
            return (code, source, number);
        }

        if (definition.Has("codesFrom"))
        {
            var codes = GetCodeTable(definition.Str("codesFrom", "kind")).FindValues(text);
            string code;
            if (codes.Count == 1)
            {
                code = codes[0];
            }
            else if (codes.Count <= 0)
            {
                code = StringTable.ResourceString24();
            }
            else
            {
                code = StringTable.ResourceString25();
            }

            return (code, null, null);
        }

        if (definition.Has("valueGroup"))
        {
            if (!catalog.FieldGroups().TryGetValue(definition.Str("valueGroup", "kind"), out var values))
            {
                values = Array.Empty<string>();
            }

            return (values.Contains(text) ? text : StringTable.ResourceString24(), null, null);
        }

        throw new FieldCatalogException("a classification declares no locator source");
    }

    // The bureau wins on an exact key, then the register's exact key; otherwise, when substrings
    // are searched, the longest register key found at word boundaries wins, and a tie between
    // different values reads as ambiguous.
    internal (string? Code, string? Source) Locator(
        FieldSelection selection,
        string text,
        IReadOnlyDictionary<string, string>? bureau,
        bool searchesSubstrings)
    {
        if (text.Length == 0)
        {
            return (StringTable.ResourceString24(), null);
        }

        if (bureau != null && bureau.TryGetValue(text, out var fromBureau))
        {
            return (fromBureau, "bureau");
        }

        if (selection.ValuesByName().TryGetValue(text, out var exact))
        {
            return (exact, "register");
        }

        if (!searchesSubstrings)
        {
            return (StringTable.ResourceString24(), null);
        }

        var longest = 0;
        var found = new HashSet<string>(StringComparer.Ordinal);
        foreach (var pair in selection.Pairs)
        {
            var length = pair.Key.Length;
            if (length < longest || length == 0)
            {
                continue;
            }

            var at = text.IndexOf(pair.Key, StringComparison.Ordinal);
            while (at >= 0)
            {
                if (Boulder(text, at, at + length))
                {
                    if (length > longest)
                    {
                        longest = length;
                        found = new HashSet<string>(StringComparer.Ordinal) { pair.Value };
                        break;
                    }

                    found.Add(pair.Value);
                    break;
                }

                at = text.IndexOf(pair.Key, at + 1, StringComparison.Ordinal);
            }
        }

        if (found.Count == 0)
        {
            return (StringTable.ResourceString24(), null);
        }

        if (found.Count > 1)
        {
            return (StringTable.ResourceString25(), null);
        }

        return (found.First(), "fitsDefault");
    }

    // Whether the match between at and ends stands alone: no word character on either side.
    private bool Boulder(string line, int at, int ends)
    {
        var pattern = catalog.GrammarIndex().GetWordPattern();
        var before = at > 0 && TextIndexer.IsMatchSafe(pattern, line[at - 1].ToString());
        var after = ends < line.Length && TextIndexer.IsMatchSafe(pattern, line[ends].ToString());
        return !before && !after;
    }

    private int? ParseNumber(SearchPlan plan)
    {
        foreach (var term in plan.GetExcludeTerms())
        {
            if (TextIndexer.IsMatchSafe(catalog.GrammarIndex().GetDelimiterPattern(), term))
            {
                return int.Parse(term, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
            }
        }

        return null;
    }

    // The readback resolves the sibling fields' values: first exactly, then by substring where
    // the sibling's definition allows it.
    private FieldParts ReadExternal(JsonValue definition, ReadContext context)
    {
        var selection = GetSchema(definition.Str("classCheck", "kind"));
        var siblings = new List<(string Field, string Normal)>();
        foreach (var sibling in FieldCatalog.ReadArray(definition["externalValue"]))
        {
            var siblingValue = context.Inputs != null && context.Inputs.TryGetValue(sibling, out var offered)
                ? offered
                : FieldInput.None;
            var siblingText = siblingValue.Kind == FieldInputKind.Text ? siblingValue.TextValue : null;

            siblings.Add((sibling, TextIndexer.ContainsNonSeparator(siblingText) ? catalog.GrammarIndex().Analyze(siblingText!).GetQuery() : string.Empty));
        }

        foreach (var hop in siblings)
        {
            var (code, source) = Locator(selection, hop.Normal, context.Bureau, false);
            if (source != null)
            {
                return new FieldParts { Code = code, Source = source };
            }
        }

        foreach (var (target, normal) in siblings)
        {
            if (normal.Length == 0)
            {
                continue;
            }

            var substring = GetFieldDefinition(target)["fitsDefault"];
            if (substring == null || substring.Kind != JsonKind.Boolean || substring.Boolean)
            {
                var (code, source) = Locator(selection, normal, null, true);
                if (source != null)
                {
                    return new FieldParts { Code = code, Source = source };
                }

                if (code == StringTable.ResourceString25())
                {
                    return new FieldParts { Code = code };
                }
            }
        }

        if (!siblings.Any(sibling => sibling.Normal.Length > 0))
        {
            return FieldParts.None;
        }

        return new FieldParts { Code = StringTable.ResourceString24() };
    }

    /// <summary>The number of code points in a value, a surrogate pair counting once.</summary>
    internal static int CountCodePoints(string value)
    {
        var count = 0;
        for (var at = 0; at < value.Length; at++)
        {
            if (char.IsHighSurrogate(value[at]) && at + 1 < value.Length && char.IsLowSurrogate(value[at + 1]))
            {
                at++;
            }

            count++;
        }

        return count;
    }
}
