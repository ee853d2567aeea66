using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Caltania.Foundation;
using Caltania.Privacy.Packs;

namespace Caltania.Privacy.Engine;

/// <summary>
/// Rule-pack access through a loaded engine pack, and the pack's
/// regular expressions compiled against the target runtime.
/// <para>
/// A compiled edition of a rule — closed over its scope's fragment block and compiled
/// against the runtime under the declared match timeout — is built ONCE per pack / scope / record
/// when no substitution applies, and reused for every later call; every match stays bounded by the
/// declared match timeout.
/// </para>
/// </summary>
public sealed class EnginePack
{
    /// <summary>The scope every scope shares.</summary>
    public const string SharedScope = "int";

    /// <summary>
    /// Every dictionary below is guarded by sync. Entries are only ever added, never removed or
    /// replaced by a different kind of value.
    /// </summary>
    private readonly PiiPack pack;
    private readonly Dictionary<string, JsonNode> docs = new Dictionary<string, JsonNode>(StringComparer.Ordinal);
    private readonly Dictionary<string, PyPattern> compiled = new Dictionary<string, PyPattern>(StringComparer.Ordinal);
    private readonly Dictionary<string, DigitCheck> checks = new Dictionary<string, DigitCheck>(StringComparer.Ordinal);
    private readonly object sync = new object();

    /// <summary>
    /// Matches only files directly under pii/rules; the captured group is the file stem, which
    /// Scopes treats as the scope name.
    /// </summary>
    private static readonly System.Text.RegularExpressions.Regex rulesPath =
        new System.Text.RegularExpressions.Regex(@"^pii/rules/([^/]+)\.json$", RegexOptions.CultureInvariant, TimeSpan.FromSeconds(1));

    private EnginePack(PiiPack pack, TimeSpan timeout)
    {
        this.pack = pack;
        Timeout = timeout;
    }

    public string Version => pack.Version;
    public string Digest => pack.Digest;

    /// <summary>The declared match timeout.</summary>
    public TimeSpan Timeout { get; }

    /// <summary>
    /// Builds the engine-side view from a loaded pack. <paramref name="timeout"/> is the declared
    /// match timeout — default five seconds.
    /// </summary>
    public static EnginePack From(PiiPack pack, TimeSpan? timeout = null)
    {
        if (pack is null)
        {
            throw new ArgumentNullException(nameof(pack));
        }

        return new EnginePack(pack, timeout ?? TimeSpan.FromSeconds(5));
    }

    /// <summary>One pack document, read once and memoised.</summary>
    public JsonNode Doc(string path)
    {
        // The lock is held across the pack read, so each document is read at most once even under
        // concurrent callers. A failed read is not cached: every later call reads again and throws
        // again.
        lock (sync)
        {
            if (docs.TryGetValue(path, out var cached))
            {
                return cached;
            }

            if (!pack.ReadJson(path).TryGetValue(out var doc, out var failure))
            {
                throw new PackException($"{path}: {failure}");
            }

            docs[path] = doc;
            return doc;
        }
    }

    /// <summary>
    /// Whether the pack lists a document under this path and carries it.
    /// </summary>
    public bool Has(string path) => pack.Listed.ContainsKey(path) && pack.Contains(path);

    /// <summary>A scope rule document. Its home is fixed — <c>pii/rules/&lt;scope&gt;.json</c> —
    /// and its <c>schema</c> discriminator must read the rules schema.</summary>
    public JsonNode Rules(string scope)
    {
        var doc = Doc($"pii/rules/{scope}.json");
        // Anything other than exactly the rules schema string is rejected, including an absent
        // discriminator.
        if (doc["schema"].AsString() != PiiSchema.Rules)
        {
            throw new PackException($"pii/rules/{scope}.json does not declare schema {PiiSchema.Rules}");
        }

        return doc;
    }

    /// <summary>The scopes of the pack's rule documents, but <c>sets</c>.</summary>
    public IReadOnlyList<string> Scopes() =>
        pack.Paths
            .Select(p => rulesPath.Match(p))
            .Where(m => m.Success && m.Groups[1].Value != "sets")
            .Select(m => m.Groups[1].Value)
            .OrderBy(s => s, StringComparer.Ordinal)
            .ToArray();

    /// <summary>The pattern sets.</summary>
    public JsonNode Sets => Doc("pii/shared/sets.json");

    /// <summary>
    /// The fragment block a scope's regular expressions interpolate: the shared block first, the
    /// scope's own fragments after under the same name.
    /// </summary>
    public IReadOnlyDictionary<string, JsonNode> Fragments(string scope)
    {
        var block = new Dictionary<string, JsonNode>(StringComparer.Ordinal);
        // The shared block is skipped when the shared scope itself is asked for, because the loop
        // below loads it, and when the pack does not carry it. Assignment order makes the scope's
        // own fragment win over a shared one of the same name.
        if (scope != SharedScope && Has($"pii/rules/{SharedScope}.json"))
        {
            foreach (var fragment in Rules(SharedScope)["fragments"].Properties)
            {
                block[fragment.Key] = fragment.Value;
            }
        }

        foreach (var fragment in Rules(scope)["fragments"].Properties)
        {
            block[fragment.Key] = fragment.Value;
        }

        return block;
    }

    /// <summary>Expands one pack regular-expression source over its scope's fragment block.</summary>
    public string Expand(string source, string scope, IReadOnlyDictionary<string, string>? values = null)
    {
        if (!RegexSubset.Expand(source, Fragments(scope), values).TryGetValue(out var expanded, out var failure))
        {
            throw new PackException($"pii/rules/{scope}: {failure}");
        }

        return expanded;
    }

    /// <summary>Compiles a pack regular expression against the runtime: fragment-expanded and
    /// named-placeholder-substituted, probed for the constructs the target runtime does not implement
    /// or that the record's <c>benign_contexts</c> do not declare, and compiled with its <c>flags</c>
    /// under the declared timeout. Memoised per scope / record when no substitution applies: the first
    /// call compiles, every later call reuses the cached compiled edition.</summary>
    public PyPattern Compile(
        JsonNode record,
        string scope,
        IReadOnlyDictionary<string, string>? values = null)
    {
        var source = record["regex"].AsString() ?? throw new PackException($"{scope}: a record has no regex");
        // The id only labels errors and the cache key. A record with neither id nor label, and a
        // 100-character source, is named by its first 40 characters.
        var id = record["id"].AsString() ?? record["label"].AsString() ?? source.Substring(0, Math.Min(40, source.Length));
        // NUL separators keep the parts from running together: scope "a" with id "bc" must not
        // share a key with scope "ab" with id "c". The full source is part of the key, so records
        // whose fallback ids collide still cache apart. Substitution values make the result
        // call-specific, so such calls get a null key and always compile afresh.
        var key = values is null || values.Count == 0
            ? $"{scope}\u0000{id}\u0000{source}\u0000{(record["flags"].AsString() ?? "")}"
            : null;
        if (key is not null)
        {
            // The lookup and the later store are separate lock sections, so compiling never blocks
            // other callers. Two racing callers may both compile the same key; the last store
            // wins, and both results are equivalent.
            lock (sync)
            {
                if (compiled.TryGetValue(key, out var cached))
                {
                    return cached;
                }
            }
        }

        var expanded = Expand(source, scope, values);
        var probes = RegexConstructs(expanded);
        // Unsupported constructs are checked before benign_contexts, so no declaration can admit
        // them. Ordinal sorting keeps the message stable.
        var unsupported = probes.Where(unsupportedConstructs.Contains).OrderBy(s => s, StringComparer.Ordinal).ToArray();
        if (unsupported.Length > 0)
        {
            throw new PackException(
                $"{scope}: record {id}: {string.Join("; ", unsupported)} (not implemented by the target runtime)");
        }

        // Non-string entries become "", which names no construct and so declares nothing.
        var benign = new HashSet<string>(
            record["benign_contexts"].Items.Select(j => j.AsString() ?? ""),
            StringComparer.Ordinal);
        var undeclared = probes
            .Where(p => declarableConstructs.Contains(p) && !benign.Contains(p))
            .OrderBy(s => s, StringComparer.Ordinal)
            .ToArray();
        if (undeclared.Length > 0)
        {
            throw new PackException(
                $"{scope}: record {id} carries constructs not declared in benign_contexts ({string.Join("; ", undeclared)})");
        }

        PyPattern pattern;
        try
        {
            pattern = PyPattern.Compile(expanded, (record["flags"].AsString() ?? ""), Timeout);
        }
        catch (ArgumentException e)
        {
            throw new PackException($"{scope}: record {id} is not valid in the target dialect: {e.Message}", e);
        }

        if (key is not null)
        {
            lock (sync)
            {
                compiled[key] = pattern;
            }
        }

        return pattern;
    }

    /// <summary>
    /// A bare regular-expression source — one that interpolates no fragment block — compiled under
    /// the declared timeout.
    /// </summary>
    public PyPattern CompileBare(string source, string flags = "") =>
        PyPattern.Compile(source, flags, Timeout);

    /// <summary>The entry a dictionary holds under a key; a miss is a load failure.</summary>
    public JsonNode Entry(string scope, string section, string key)
    {
        var entry = Rules(scope)[section][key];
        // A missing entry and an entry of the wrong kind fail with different messages.
        if (entry.Kind == JsonKind.Missing)
        {
            throw new PackException($"pii/rules/{scope}.json has no {section}.{key}");
        }

        return entry.Kind == JsonKind.Map ? entry : throw new PackException($"pii/rules/{scope}: {section}.{key} is not an object");
    }

    /// <summary>One named <c>regex</c> entry, compiled.</summary>
    public PyPattern Regex(
        string scope,
        string section,
        string key,
        IReadOnlyDictionary<string, string>? values = null) =>
        Compile(Entry(scope, section, key), scope, values);

    /// <summary>The compiled alternatives of one named <c>regex_alternatives</c> entry.</summary>
    public IReadOnlyList<(PyPattern Pattern, JsonNode Record)> Regexes(string scope, string section, string key) =>
        Entry(scope, section, key)["alternatives"].Items
            .Select(alternative => (Compile(alternative, scope), alternative))
            .ToArray();

    /// <summary>One named word list, as its strings.</summary>
    public IReadOnlyList<string> Words(string scope, string section, string key)
    {
        var entry = Entry(scope, section, key);
        // Only the container kind is checked; non-string words become "" rather than failing.
        if (entry["words"].Kind != JsonKind.List)
        {
            throw new PackException($"pii/rules/{scope}: {section}.{key}.words is not an array");
        }

        return entry["words"].Items.Select(j => j.AsString() ?? "").ToArray();
    }

    /// <summary>One named <c>values</c> entry.</summary>
    public JsonNode Value(string scope, string section, string key)
    {
        var entry = Entry(scope, section, key);
        // Only presence is checked here. IntValue and TextValue enforce the kind.
        if (!entry.Properties.ContainsKey("value"))
        {
            throw new PackException($"pii/rules/{scope}: {section}.{key} has no value");
        }

        return entry["value"];
    }

    /// <summary>One named integer <c>values</c> entry.</summary>
    public int IntValue(string scope, string section, string key) =>
        Value(scope, section, key).AsInt() ?? throw new PackException($"{section}.{key} is not an integer");

    /// <summary>One named text <c>values</c> entry.</summary>
    public string TextValue(string scope, string section, string key) =>
        Value(scope, section, key).AsString() ?? throw new PackException($"{section}.{key} is not a string");

    /// <summary>The alternatives of one named fragment.</summary>
    public IReadOnlyList<string> FragmentAlternatives(string scope, string name)
    {
        if (!Fragments(scope).TryGetValue(name, out var fragment) ||
            fragment["alternatives"].Kind != JsonKind.List)
        {
            throw new PackException($"pii/rules/{scope}: fragment '{name}' carries no alternative list");
        }

        return fragment["alternatives"].Items.Select(j => j.AsString() ?? "").ToArray();
    }

    /// <summary>
    /// Resolves a pattern by its <c>id</c> in the rules of the scope its prefix names, and returns
    /// that scope too.
    /// </summary>
    public (JsonNode Record, string Source) Pattern(string patternId)
    {
        // "email.basic" is looked up in scope "email"; an id without a dot is used whole as the
        // scope. The record must carry the full id, prefix included, and the first match wins.
        var dot = patternId.IndexOf('.');
        var source = dot < 0 ? patternId : patternId.Substring(0, dot);
        foreach (var record in Rules(source)["patterns"].Items)
        {
            if (record["id"].AsString() == patternId)
            {
                return (record, source);
            }
        }

        throw new PackException($"pattern {patternId} is not in pii/rules/{source}.json");
    }

    /// <summary>The scopes a named set's patterns come from — their id prefixes.</summary>
    public IReadOnlyList<string> SetScopes(string name)
    {
        var set = Sets["sets"][name];
        if (set.Kind != JsonKind.Map)
        {
            throw new PackException($"patterns.sets has no set {name}");
        }

        // Distinct keeps the order in which scopes are first seen; a non-string id yields scope
        // "".
        return set["patterns"].Items
            .Select(j => j.AsString() ?? "")
            .Select(id => id.IndexOf('.') >= 0 ? id.Substring(0, id.IndexOf('.')) : id)
            .Distinct()
            .ToArray();
    }

    /// <summary>A named <c>patterns.sets</c> entry, as its patterns' records and scopes.</summary>
    public IReadOnlyList<(JsonNode Record, string Source)> SetPatterns(string name)
    {
        var set = Sets["sets"][name];
        if (set.Kind != JsonKind.Map)
        {
            throw new PackException($"patterns.sets has no set {name}");
        }

        // Each id goes through Pattern, so one unknown id fails the whole set.
        return set["patterns"].Items.Select(id => Pattern(id.AsString() ?? "")).ToArray();
    }

    /// <summary>The shared <c>check_algorithms</c> entry a rule names, validated once and memoised.</summary>
    public DigitCheck Check(string name)
    {
        lock (sync)
        {
            if (checks.TryGetValue(name, out var cached))
            {
                return cached;
            }
        }

        // Reading and parsing run outside the lock, as in Compile. A failed parse is not cached,
        // so it throws again on every call.
        var algorithm = Doc("pii/shared/check_algorithms.json")["algorithms"][name];
        if (algorithm.Kind != JsonKind.Map)
        {
            throw new PackException($"check_algorithms has no {name}");
        }

        if (!DigitCheck.Parse(name, algorithm).TryGetValue(out var check, out var failure))
        {
            throw new PackException($"check_algorithms.{name}: {failure}");
        }

        lock (sync)
        {
            checks[name] = check;
        }

        return check;
    }

    /// <summary>The constructs a record is rejected for unless its <c>benign_contexts</c> declare them.</summary>
    private static readonly HashSet<string> declarableConstructs = new HashSet<string>(StringComparer.Ordinal)
    {
        "non-word-class-escape", "non-word-boundary-escape", "unicode-property-class", "possessive-quantifier",
        "backreference", "recursion", "end-anchor:string-end", "end-anchor:subject-end", "inline-flags", "conditional",
    };

    /// <summary>The constructs the target runtime does not implement; a record carrying one is rejected.</summary>
    private static readonly HashSet<string> unsupportedConstructs = new HashSet<string>(StringComparer.Ordinal)
    {
        "named-group:angle", "named-group:python",
    };

    /// <summary>
    /// The constructs an expanded regular-expression source carries, each named once. An escaped
    /// character never carries the construct a bare character of the same spelling does, and a
    /// character class is skipped but for its escapes.
    /// </summary>
    public static ISet<string> RegexConstructs(string source)
    {
        var found = new HashSet<string>(StringComparer.Ordinal);
        var index = 0;
        var length = source.Length;
        var charClass = false;
        var atomic = false;
        while (index < length)
        {
            var c = source[index];
            var quantifiable = false;
            // A backslash at the very end is not an escape. An escape consumes two characters, so
            // "\(" never opens a group and "\+" never counts as a quantifier.
            if (c == '\\' && index + 1 < length)
            {
                var escape = source[index + 1];
                if (escape == 'W' || escape == 'w')
                {
                    found.Add("non-word-class-escape");
                }
                else if (escape == 'B' || escape == 'b')
                {
                    // Inside a class "\b" is not a boundary, so it is counted only outside one.
                    // The other escapes are counted inside classes too.
                    if (!charClass)
                    {
                        found.Add("non-word-boundary-escape");
                    }
                }
                else if (escape == 'P' || escape == 'p')
                {
                    found.Add("unicode-property-class");
                }
                else if (escape == 'Z' || escape == 'z')
                {
                    found.Add("end-anchor:string-end");
                }
                else if (escape == 'A' || escape == 'G')
                {
                    found.Add("end-anchor:subject-end");
                }
                index += 2;
                atomic = false;
            }
            else if (charClass)
            {
                // The class ends at the first ']' not consumed by an escape, so "\]" does not
                // close it.
                if (c == ']')
                {
                    charClass = false;
                }

                index++;
            }
            else if (c == '[')
            {
                charClass = true;
                // After '[', an optional '^' and then a leading ']' are literal: "[]a]" and "[^]]"
                // stay open past that ']'.
                var negation = index + 1;
                if (negation < length && source[negation] == '^')
                {
                    negation++;
                }

                if (negation < length && source[negation] == ']')
                {
                    negation++;
                }

                index = negation;
                atomic = false;
            }
            else
            {
                if (c == '(' && string.CompareOrdinal(source, index, "(?", 0, 2) == 0)
                {
                    // "(?<=" and "(?<!" are lookbehinds, not named groups.
                    var rest = source.Substring(index + 2);
                    if (rest.StartsWith("<", StringComparison.Ordinal) &&
                        !rest.StartsWith("<=", StringComparison.Ordinal) &&
                        !rest.StartsWith("<!", StringComparison.Ordinal))
                    {
                        found.Add("named-group:angle");
                    }
                    else if (rest.StartsWith("P<", StringComparison.Ordinal))
                    {
                        found.Add("named-group:python");
                    }
                    else if (rest.StartsWith("P=", StringComparison.Ordinal))
                    {
                        found.Add("backreference");
                    }
                    else if (rest.StartsWith("R", StringComparison.Ordinal))
                    {
                        found.Add("recursion");
                    }
                    else if (rest.StartsWith("(", StringComparison.Ordinal))
                    {
                        found.Add("conditional");
                    }
                    else
                    {
                        // Inline flags are a run of flag letters closed directly by ')': "(?i)"
                        // counts, but "(?i:x)" and "(?)" do not.
                        var digits = 0;
                        while (digits < rest.Length && "+-iJmsux^".IndexOf(rest[digits]) >= 0)
                        {
                            digits++;
                        }

                        if (digits > 0 && digits < rest.Length && rest[digits] == ')')
                        {
                            found.Add("inline-flags");
                        }
                    }
                }
                else if (c == '*' || c == '+' || c == '?')
                {
                    // atomic is true only right after a quantifier, so "a*+", "a++" and "a?+" are
                    // possessive, while "\d+" is not.
                    if (c == '+' && atomic)
                    {
                        found.Add("possessive-quantifier");
                    }

                    // A '?' after a quantifier makes it lazy rather than quantifying again, so
                    // "a*?+" is not possessive.
                    quantifiable = c == '*' || c == '+' || (c == '?' && !atomic);
                    if (c == '?' && atomic)
                    {
                        quantifiable = false;
                    }
                }
                else if (c == '{')
                {
                    // Digits on either side are optional, so "{}", "{,3}" and "{2,}" all count as
                    // quantifiers alongside "{2,3}". A '{' not closed this way is literal.
                    var cursor = index + 1;
                    while (cursor < length && char.IsDigit(source[cursor]))
                    {
                        cursor++;
                    }

                    if (cursor < length && source[cursor] == ',')
                    {
                        cursor++;
                        while (cursor < length && char.IsDigit(source[cursor]))
                        {
                            cursor++;
                        }
                    }

                    if (cursor < length && source[cursor] == '}')
                    {
                        var verb = cursor + 1;
                        if (verb < length && source[verb] == '+')
                        {
                            found.Add("possessive-quantifier");
                        }

                        atomic = true;
                        // The scan resumes at the character after '}', so a '+' there is also seen
                        // with atomic set; the set keeps a single entry.
                        index = verb;
                        continue;
                    }
                }

                // Every character but a counted-brace quantifier or escape ends up here, so atomic
                // reflects only the character just scanned.
                atomic = quantifiable;
                index++;
            }
        }

        return found;
    }
}
