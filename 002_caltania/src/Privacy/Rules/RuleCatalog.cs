/*
 * Looks up rule entries, rules and digit checks inside a pack's JSON documents, reading each
 * document on first use and caching it. Open reads the catalog document and checks its kind.
 * ResolveEntry and ResolveRule both go through LoadRuleFile, which pairs a rule document with a
 * definitions map that layers the file's own definitions over the shared ones. GetDigitCheck reads
 * its document lazily and passes the named map to DigitCheck.Parse. Failed reads are not cached,
 * so a later call reads the document again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caltania.Foundation;
using Caltania.Privacy.Packs;
using Resources;
using RuleFile = System.ValueTuple<Caltania.Foundation.JsonNode, System.Collections.Generic.IReadOnlyDictionary<string, Caltania.Foundation.JsonNode>>;

namespace Caltania.Privacy.Rules;

/// <summary>
/// Reads the rule documents of a validated <see cref="PiiPack"/>: resolves entry and
/// rule references, merges shared definitions into each rule file's own, and caches
/// what it has read.
/// </summary>
internal sealed class RuleCatalog
{
    internal const string SetsPath = "rules/sets.json";
    internal const string ChecksPath = "rules/checks.json";
    internal const string IntPath = "rules/int.json";

    private readonly PiiPack pack;

    /// <summary>
    /// This stays null until first loaded; once set, a pack without the shared file is held as an
    /// empty map.
    /// </summary>
    private IReadOnlyDictionary<string, JsonNode>? sharedDefinitions;

    /// <summary>
    /// Null until the first successful read in GetDigitCheck.
    /// </summary>
    private JsonNode? digitChecks;

    private readonly JsonNode manifest;

    /// <summary>
    /// Keyed by the bare file name; each document is stored with its merged definitions once it
    /// passes the kind and name checks.
    /// </summary>
    private readonly Dictionary<string, RuleFile> ruleFiles = new(StringComparer.Ordinal);

    private RuleCatalog(PiiPack pack, JsonNode manifest)
    {
        this.pack = pack;
        this.manifest = manifest;
    }

    /// <summary>
    /// Returns the catalog document read by Open.
    /// </summary>
    internal JsonNode GetManifest()
    {
        return manifest;
    }

    /// <summary>
    /// This is the only way to construct a catalog, so every instance holds a catalog document
    /// whose kind has been checked.
    /// </summary>
    internal static Result<RuleCatalog> Open(PiiPack pack)
    {
        if (!pack.ReadJson(StringTable.CatalogPath()).TryGetValue(out var document, out var failure))
        {
            return failure!;
        }
        if (document[StringTable.KindKey()].AsString() != StringTable.CatalogKind())
        {
            return Result.Fail<RuleCatalog>(StringTable.KindMismatchMessage(), StringTable.CatalogPath());
        }
        return Result.Ok(new RuleCatalog(pack, document));
    }

    /// <summary>Finds the entry whose id is <paramref name="reference"/> in the rule file
    /// named by the part before its first dot.</summary>
    internal Result<RuleFile> ResolveEntry(string reference)
    {
        // The file name is the text before the first dot, so a.b.c reads file a. A reference with
        // no dot or a leading dot fails at once.
        int dot = reference.IndexOf('.');
        if (dot <= 0)
        {
            return Result.Fail<RuleFile>(StringTable.UnknownEntryMessage(), reference);
        }
        if (!LoadRuleFile(reference.Substring(0, dot)).TryGetValue(out var ruleFile, out var failure))
        {
            return failure!;
        }
        // The match uses the whole reference with its prefix, so an entry in file a needs an id
        // such as a.x. The first matching entry wins.
        foreach (var entry in ruleFile.Item1[StringTable.EntriesKey()].Items)
        {
            if (entry[StringTable.IdKey()].AsString() == reference)
            {
                return Result.Ok<RuleFile>((entry, ruleFile.Item2));
            }
        }
        return Result.Fail<RuleFile>(StringTable.UnknownEntryMessage(), reference);
    }

    /// <summary>Resolves a "file#section.name" reference to a map inside a rule file.</summary>
    internal Result<RuleFile> ResolveRule(string reference)
    {
        int hash = reference.IndexOf('#');
        string file = hash > 0 ? reference.Substring(0, hash) : StringTable.EmptyText();
        string pointer = hash > 0 ? reference.Substring(hash + 1) : StringTable.EmptyText();
        // The pointer splits at its first dot into a section and a name, and both must be
        // non-empty. For example, a.b.c names key b.c in section a.
        int dot = pointer.IndexOf('.');
        if (!file.StartsWith(StringTable.RulePrefix(), StringComparison.Ordinal)
            || !file.EndsWith(StringTable.DocumentSuffix(), StringComparison.Ordinal)
            || dot <= 0 || dot == pointer.Length - 1)
        {
            return Result.Fail<RuleFile>(StringTable.UnresolvedRuleMessage(), reference);
        }
        // Stripping the prefix and suffix yields the bare name that LoadRuleFile caches under, so
        // both resolvers share the same cached documents.
        string name = file.Substring(StringTable.RulePrefix().Length,
            file.Length - StringTable.RulePrefix().Length - StringTable.DocumentSuffix().Length);
        if (!LoadRuleFile(name).TryGetValue(out var ruleFile, out var failure))
        {
            return failure!;
        }
        // Indexing does not fail here, so a missing section, a missing name and a non-map value
        // all end as unresolved at the Kind check.
        var rule = ruleFile.Item1[pointer.Substring(0, dot)][pointer.Substring(dot + 1)];
        if (rule.Kind != JsonKind.Map)
        {
            return Result.Fail<RuleFile>(StringTable.UnresolvedRuleMessage(), reference);
        }
        return Result.Ok<RuleFile>((rule, ruleFile.Item2));
    }

    internal Result<DigitCheck> GetDigitCheck(string name)
    {
        // The document is loaded once. Its kind must equal the same key under which the checks are
        // then looked up.
        if (digitChecks == null)
        {
            if (!pack.ReadJson(StringTable.DigitChecksPath()).TryGetValue(out var document, out var failure))
            {
                return failure!;
            }
            if (document[StringTable.KindKey()].AsString() != StringTable.DigitChecksKey())
            {
                return Result.Fail<DigitCheck>(StringTable.KindMismatchMessage(), StringTable.DigitChecksPath());
            }
            digitChecks = document;
        }
        var check = digitChecks[StringTable.DigitChecksKey()][name];
        if (check.Kind != JsonKind.Map)
        {
            return Result.Fail<DigitCheck>(StringTable.UnknownDigitCheckMessage(), name);
        }
        return DigitCheck.Parse(name, check);
    }

    private Result<RuleFile> LoadRuleFile(string name)
    {
        if (ruleFiles.TryGetValue(name, out var cached))
        {
            return Result.Ok<RuleFile>(cached);
        }
        string path = StringTable.RulePrefix() + name + StringTable.DocumentSuffix();
        if (!pack.ReadJson(path).TryGetValue(out var document, out var failure))
        {
            return failure!;
        }
        // The document must declare the rule-file kind and the exact name it was requested under,
        // so a file stored under another path is refused.
        if (document[StringTable.KindKey()].AsString() != StringTable.RuleFileKind()
            || document[StringTable.NameKey()].AsString() != name)
        {
            return Result.Fail<RuleFile>(StringTable.KindMismatchMessage(), path);
        }
        var definitions = new Dictionary<string, JsonNode>(StringComparer.Ordinal);
        // When the requested file is the shared definitions file itself, the shared layer is not
        // added.
        if (path != StringTable.SharedDefinitionsPath())
        {
            if (!LoadSharedDefinitions().TryGetValue(out var shared, out var sharedFailure))
            {
                return sharedFailure!;
            }
            foreach (var pair in shared)
            {
                definitions[pair.Key] = pair.Value;
            }
        }
        // File definitions are written after the shared ones, so a key defined in both keeps the
        // file's value: shared x=1 and file x=2 give x=2.
        foreach (var pair in document[StringTable.DefinitionsKey()].Properties)
        {
            definitions[pair.Key] = pair.Value;
        }
        RuleFile ruleFile = (document, definitions);
        // The document is cached only here, after every check has passed.
        ruleFiles[name] = ruleFile;
        return Result.Ok<RuleFile>(ruleFile);
    }

    private Result<IReadOnlyDictionary<string, JsonNode>> LoadSharedDefinitions()
    {
        if (sharedDefinitions != null)
        {
            return Result.Ok<IReadOnlyDictionary<string, JsonNode>>(sharedDefinitions);
        }
        // A pack without the shared file is allowed and behaves as though it defined nothing.
        if (!pack.Contains(StringTable.SharedDefinitionsPath()))
        {
            sharedDefinitions = new Dictionary<string, JsonNode>();
            return Result.Ok<IReadOnlyDictionary<string, JsonNode>>(sharedDefinitions);
        }
        if (!pack.ReadJson(StringTable.SharedDefinitionsPath()).TryGetValue(out var document, out var failure))
        {
            return failure!;
        }
        sharedDefinitions = document[StringTable.DefinitionsKey()].Properties;
        return Result.Ok<IReadOnlyDictionary<string, JsonNode>>(sharedDefinitions);
    }

    /// <summary>The strings of a JSON list, or null when it is no list or holds a non-string.</summary>
    internal static IReadOnlyList<string>? ReadStringList(JsonNode node)
    {
        // A missing node or any non-list gives null.
        if (node.Kind != JsonKind.List)
        {
            return null;
        }
        var values = new List<string>();
        foreach (var item in node.Items)
        {
            var value = item.AsString();
            if (value == null)
            {
                // One non-string item makes the whole result null instead of being skipped, so a
                // caller never receives a partial list.
                return null;
            }
            values.Add(value);
        }
        return values;
    }

    internal static IReadOnlyList<string> ReadStringListOrEmpty(JsonNode node)
    {
        // Both null cases collapse into an empty list, so callers cannot tell a bad node from an
        // empty one.
        return ReadStringList(node) ?? Array.Empty<string>();
    }

    internal static bool ContainsString(JsonNode node, string value)
    {
        // Comparison is ordinal, and a node that is not a list of strings contains nothing.
        return ReadStringListOrEmpty(node).Contains(value, StringComparer.Ordinal);
    }
}
