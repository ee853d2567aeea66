/*
 * Builds a market pack from a map of relative paths to raw file bytes, which LoadDirectory fills
 * from disk before handing off to Load. Load checks the manifest first and picks one of three
 * engines. A pack with no manifest stays empty, a builtin manifest keeps only the manifest, and a
 * data manifest parses texts, rules, params and facts, plus the requirement, document, clause and
 * reconciled files when a requirements file is present. The order in Load matters: every
 * collection must be set before Validate cross-checks references, and VocabularyDigest must be set
 * before the per-requirement fingerprints are computed, because each fingerprint hashes it. After
 * Load returns, RefState compares the fingerprint stored in the reconciled file with the current
 * one, so any change to a hashed input makes the recorded state stale.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Caltania.Rules.Engine.Inventory;
using Caltania.Rules.Engine.Packs;
using Caltania.Rules.Engine.Py;
using Annotations3;
using Resources;

namespace Caltania.Rules.Engine.Market;

/// <summary>The market layer: manifest, per-language texts, rules graph,
/// params, facts, form requirements, and the sha256-reconciled document
/// catalogue.</summary>
public sealed class MarketPack
{
    /// <summary>
    /// Text keys that Validate requires in the texts of every data pack that reaches validation,
    /// whatever its rules contain.
    /// </summary>
    public static readonly IReadOnlyList<string> CoreTexts = new[]
    {
        StringTable.ResourceString3322(), StringTable.ResourceString3308(), StringTable.ResourceString3304(),
        StringTable.ResourceString3321(), StringTable.ResourceString3287(),
        StringTable.ResourceString3288(), StringTable.ResourceString3289()
    };
    /// <summary>The digest of the market's document vocabularies.</summary>
    public string VocabularyDigest { get; private set; } = StringTable.ResourceString930();

    public const string StateVerified = "verified";
    public const string StateUnverified = "unverified";
    public const string CeilingNote = "core.note.unmeasured";
    /// <summary>
    /// Load rejects any market id that does not match this pattern, before it reads any file.
    /// </summary>
    private static readonly Regex MarketPattern = new(StringTable.ResourceString3427(), RegexOptions.CultureInvariant);

    public string Market { get; }
    public MarketEngine Engine { get; }
    public InventorySchema Schema { get; }

    /// <summary>
    /// Null only for a pack built without a manifest file; builtin and data packs always carry one.
    /// </summary>
    public Manifest? Manifest { get; private set; }
    /// <summary>
    /// These defaults are empty collections, so packs that return early (no manifest, builtin, or
    /// planned) expose empty collections rather than nulls.
    /// </summary>
    public IReadOnlyList<AuditDef> Audits { get; private set; } = Array.Empty<AuditDef>();
    public IReadOnlyList<Rule> Rules { get; private set; } = Array.Empty<Rule>();
    public IReadOnlyDictionary<string, Param> Params { get; private set; } = new Dictionary<string, Param>();
    public IReadOnlyList<Param> ParamList { get; private set; } = Array.Empty<Param>();
    public IReadOnlyDictionary<string, FactDef> Facts { get; private set; } = new Dictionary<string, FactDef>();
    /// <summary>
    /// Null for packs without a manifest and for builtin packs; set for every data pack, including
    /// planned ones.
    /// </summary>
    public Texts? Texts { get; private set; }
    public IReadOnlyDictionary<string, Requirement> Requirements { get; private set; } = new Dictionary<string, Requirement>();
    public IReadOnlyDictionary<string, Document> Documents { get; private set; } = new Dictionary<string, Document>();
    public IReadOnlyDictionary<string, ClausesFile> Clauses { get; private set; } = new Dictionary<string, ClausesFile>();
    /// <summary>
    /// Set only when both the requirements file and the reconciled file are present.
    /// </summary>
    public ReconciledFile? Reconciled { get; private set; }
    /// <summary>
    /// Keyed by requirement key and filled at the very end of Load, after validation has passed.
    /// </summary>
    public IReadOnlyDictionary<string, string> Fingerprints { get; private set; } = new Dictionary<string, string>();

    /// <summary>
    /// False when there is no manifest, because the null-conditional comparison yields false.
    /// </summary>
    public bool Planned => Manifest?.Status == StringTable.ResourceString2486();

    /// <summary>
    /// When the manifest is null, the version concatenates as an empty string, so the label is just
    /// the market and the separator before stripping.
    /// </summary>
    public string VersionLabel => Py.PyText.Strip(Market + StringTable.ResourceString21() + Manifest?.Version);

    /// <summary>
    /// Private constructor: packs are created only through Load, which sets the remaining
    /// properties.
    /// </summary>
    private MarketPack(string market, MarketEngine engine, InventorySchema schema)
    {
        Market = market;
        Engine = engine;
        Schema = schema;
    }

    /// <summary>Read every file under <paramref name="marketRoot"/> and load
    /// them as <paramref name="market"/>.</summary>
    public static MarketPack LoadDirectory(string marketRoot, string market, InventorySchema schema)
    {
        // Keys are compared ordinally, so the path casing on disk must match the names Load looks
        // up.
        var files = new Dictionary<string, byte[]>(StringComparer.Ordinal);
        // A missing directory leaves the map empty, and Load then returns a pack with no engine
        // instead of throwing.
        if (Directory.Exists(marketRoot))
            foreach (var full in Directory.GetFiles(marketRoot, StringTable.ResourceString3364(), SearchOption.AllDirectories))
            {
                // Strips the root prefix and normalises separators, so keys match in-memory
                // callers. For example, root "m" and file "m\texts\en.json" give "texts/en.json".
                var relative = full.Substring(marketRoot.Length).TrimStart('/', '\\').Replace('\\', '/');
                files[relative] = File.ReadAllBytes(full);
            }
        // No digests are passed here, so every document language must have its own vocabulary file
        // on disk.
        return Load(files, market, schema, null);
    }

    /// <summary>Build from already-read content under their relative paths.
    /// <paramref name="vocabularyDigests"/>: digests already known per document
    /// language, used where the vocabulary file itself is absent.</summary>
    public static MarketPack Load(IReadOnlyDictionary<string, byte[]> files, string market,
                                  InventorySchema schema,
                                  IReadOnlyDictionary<string, string>? vocabularyDigests = null)
    {
        if (files == null) throw new ArgumentNullException(StringTable.ResourceString934());
        if (schema == null) throw new ArgumentNullException(StringTable.ResourceString912());
        if (market == null || !MarketPattern.IsMatch(market))
            throw new MarketDataException(StringTable.ResourceString3365());

        // A missing manifest is not an error: the pack gets the None engine and keeps every
        // default.
        if (!files.ContainsKey(StringTable.ResourceString2533()))
            return new MarketPack(market, MarketEngine.None, schema);

        // A manifest written for another market is rejected, even when the file is otherwise
        // valid.
        var manifest = Manifest.Parse(ReadJson(files, StringTable.ResourceString2533()), StringTable.ResourceString3366());
        if (manifest.Market != market)
            throw new MarketDataException(StringTable.ResourceString3367() + manifest.Market + StringTable.ResourceString3368() + market);

        // A builtin pack keeps only the manifest and skips all other files, validation and
        // fingerprints.
        if (manifest.Engine == StringTable.ResourceString1208())
            return new MarketPack(market, MarketEngine.Builtin, schema) { Manifest = manifest };

        // The audits file is required for every data pack, because ReadJson throws when the file
        // is absent.
        var pack = new MarketPack(market, MarketEngine.Data, schema)
        {
            Manifest = manifest,
            Audits = AuditDef.ParseAll(ReadJson(files, StringTable.ResourceString2535()), StringTable.ResourceString3369())
        };

        // A planned pack without a rules file loads only its texts. It skips the language checks,
        // Validate, the vocabulary digest and fingerprints, so its other collections stay empty.
        if (manifest.Status == StringTable.ResourceString2486() && !files.ContainsKey(StringTable.ResourceString2536()))
        {
            pack.Texts = new Texts(manifest.TextLanguages.Select(l => TextsFile.Parse(
                ReadJson(files, StringTable.ResourceString2539() + l + StringTable.ResourceString891()),
                StringTable.ResourceString3371() + l + StringTable.ResourceString891())).ToList());
            return pack;
        }
        // A non-planned data pack must declare at least one text language.
        if (manifest.TextLanguages.Count == 0)
            throw new MarketDataException(StringTable.ResourceString3370());

        // Reads one texts file per manifest language, in manifest order; each path is a prefix
        // plus the language code plus a suffix.
        var textsFiles = manifest.TextLanguages
            .Select(l => TextsFile.Parse(ReadJson(files, StringTable.ResourceString2539() + l + StringTable.ResourceString891()),
                                         StringTable.ResourceString3371() + l + StringTable.ResourceString891())).ToList();
        pack.Texts = new Texts(textsFiles);
        // Matching is done by index: the file loaded for the i-th manifest language must declare
        // that same language.
        for (var i = 0; i < textsFiles.Count; i++)
            if (textsFiles[i].Language != manifest.TextLanguages[i])
                throw new MarketDataException(StringTable.ResourceString3371() + manifest.TextLanguages[i] + StringTable.ResourceString3372() + textsFiles[i].Language);

        // Rules, params and facts are mandatory at this point; a missing file raises
        // MarketDataException with its file name.
        pack.Rules = ParseRules(ReadJson(files, StringTable.ResourceString2536()));
        pack.ParamList = Param.ParseParams(ReadJson(files, StringTable.ResourceString2537()), StringTable.ResourceString3373());
        // Params keeps only the last param for a duplicate key, while ParamList keeps all of them
        // in file order.
        pack.Params = Index(pack.ParamList, p => p.Key);
        pack.Facts = Index(FactDef.ParseFactDefs(ReadJson(files, StringTable.ResourceString2538()), StringTable.ResourceString3374()), f => f.Key);
        // Stays empty when there is no requirements file, which also leaves Requirements, Clauses
        // and Reconciled at their defaults.
        var documents = new Dictionary<string, Document>(StringComparer.Ordinal);
        if (files.ContainsKey(StringTable.ResourceString2540()))  // absence == "no form"
        {
            pack.Requirements = Index(Requirement.ParseRequirements(ReadJson(files, StringTable.ResourceString2540()), StringTable.ResourceString3375()), r => r.Key);
            documents = Index(Document.ParseDocuments(ReadJson(files, StringTable.ResourceString2541()), StringTable.ResourceString3376()), d => d.Code);
            var clauses = new Dictionary<string, ClausesFile>(StringComparer.Ordinal);
            // Every edition of every document needs a clauses file whose edition code and source
            // hash match the edition. Clauses are keyed by edition code alone, so when two
            // documents share an edition code, the later file wins.
            foreach (var document in documents.Values)
                foreach (var edition in document.Editions)
                {
                    var file = ClausesFile.ParseClausesFile(
                        ReadJson(files, StringTable.ResourceString2542() + edition.Clauses), StringTable.ResourceString3377() + edition.Clauses);
                    if (file.Edition != edition.Code || file.SourceSha256 != edition.PdfSha256)
                        throw new MarketDataException(
                            StringTable.ResourceString3377() + edition.Clauses + StringTable.ResourceString3378() + edition.Code);
                    clauses[edition.Code] = file;
                }
            pack.Clauses = clauses;
            // The reconciled file is optional; without it, RefState reports every requirement as
            // not reconciled.
            if (files.ContainsKey(StringTable.ResourceString2543()))
                pack.Reconciled = ReconciledFile.ParseReconciledFile(ReadJson(files, StringTable.ResourceString2543()), StringTable.ResourceString3379());
        }
        pack.Documents = documents;
        // Must run before the fingerprints are computed, because ComputeFingerprint hashes
        // VocabularyDigest.
        pack.VocabularyDigest = Digest(files, documents, vocabularyDigests);
        // Validate dereferences Texts and Manifest, and both are set on this path. If it throws,
        // no pack is returned.
        pack.Validate();
        var fingerprints = new Dictionary<string, string>(StringComparer.Ordinal);
        foreach (var key in pack.Requirements.Keys) fingerprints[key] = pack.ComputeFingerprint(key);
        pack.Fingerprints = fingerprints;
        return pack;
    }

    /// <summary>One vocabulary digest for the whole map: for each distinct
    /// document language in ordinal order, the sha256 of its vocabulary file's
    /// sorted-key JSON, or the digest <paramref name="given"/> by the caller
    /// when the file is absent; joined in that order.</summary>
    private static string Digest(IReadOnlyDictionary<string, byte[]> files,
                                 IReadOnlyDictionary<string, Document> documents,
                                 IReadOnlyDictionary<string, string>? given)
    {
        // Distinct languages are sorted ordinally, so the result does not depend on document
        // order. For example, documents in fr, en and fr give the parts for en and then fr.
        var paths = documents.Values.Select(d => d.Language).Distinct(StringComparer.Ordinal).ToList();
        paths.Sort(PyText.Ordinal);
        var parts = new List<string>();
        foreach (var path in paths)
        {
            var relative = StringTable.ResourceString2544() + path + StringTable.ResourceString891();
            // A present file wins over a caller-supplied digest. The hash covers a sorted-key
            // re-serialisation rather than the raw bytes, so changes to key order or formatting
            // alone leave it unchanged.
            if (files.ContainsKey(relative))
                parts.Add(ComputeSha256Hex(PyJson.Dumps(ReadJson(files, relative), sortKeys: true)));
            else if (given != null && given.TryGetValue(path, out var known))
                parts.Add(known);
            else
                throw new MarketDataException(StringTable.ResourceString3385() + path + StringTable.ResourceString3386() + path);
        }
        return string.Join(StringTable.ResourceString1094(), parts);
    }

    /// <summary>
    /// Checks a marker field against an expected value before reading the rules list; each rule is
    /// read under a label ending in its list index.
    /// </summary>
    private static IReadOnlyList<Rule> ParseRules(PyValue root)
    {
        var doc = RecordReader.Open(root, StringTable.ResourceString3380());
        if (doc.GetString(StringTable.ResourceString912(), null, null, 0, int.MaxValue) != StringTable.ResourceString3381())
            throw doc.CreateError(StringTable.ResourceString912(), StringTable.ResourceString3382());
        var list = doc.GetList(StringTable.ResourceString2481(), true, 0).Select((v, i) => Rule.Read(v, StringTable.ResourceString4122() + i)).ToList();
        // Runs after the marker and the list have been taken, so both count as read when the check
        // is made.
        doc.EnsureAllRead();
        return list;
    }

    /// <summary>
    /// Builds an ordinal map; when two items share a key, the later item silently replaces the
    /// earlier one.
    /// </summary>
    private static Dictionary<string, T> Index<T>(IEnumerable<T> items, Func<T, string> key)
        where T : class
    {
        var map = new Dictionary<string, T>(StringComparer.Ordinal);
        foreach (var item in items) map[key(item)] = item;
        return map;
    }

    private static PyValue ReadJson(IReadOnlyDictionary<string, byte[]> files, string relative)
    {
        // Error messages name only the final path segment, so "texts/en.json" is reported as
        // "en.json".
        var name = relative.Substring(relative.LastIndexOf('/') + 1);
        if (!files.TryGetValue(relative, out var bytes))
            throw new MarketDataException(name + StringTable.ResourceString3383());
        // Parse failures are rethrown as MarketDataException, with the exception type name in the
        // message and the original exception kept as the inner one.
        try { return PyJson.Parse(bytes); }
        catch (PyJsonException e) { throw new MarketDataException(name + StringTable.ResourceString3384() + e.GetType().Name + StringTable.ResourceString111(), e); }
    }

    /// <summary>The reconciled state recorded for a requirement, as long as
    /// its fingerprint is still current.</summary>
    public string RefState(string? key)
    {
        // A null key returns a fixed state straight away, without looking at the reconciled file.
        if (key == null) return StringTable.ResourceString3387();
        ReconciledRef? record = null;
        if (Reconciled != null && Reconciled.Requirements.TryGetValue(key, out var rec)) record = rec;
        // A missing record, a missing current fingerprint, or a fingerprint that no longer matches
        // all give the same fallback state, so a stale reconciliation counts the same as none.
        if (record == null || !Fingerprints.TryGetValue(key, out var print) || record.Fingerprint != print)
            return StringTable.ResourceString3388();
        return record.State;
    }

    /// <summary>(document, title) for a requirement's prose.</summary>
    public (string Document, string Title) RequirementLabel(string key)
    {
        // The dictionary indexer throws KeyNotFoundException for an unknown key.
        var req = Requirements[key];
        var clause = ClauseOf(req);
        // Falls back to the raw clause id when the clause record cannot be resolved.
        return (req.Document, clause != null ? clause.Label : req.Clause);
    }

    /// <summary>
    /// Returns null at the first step that fails: the document, then the edition inside that
    /// document, then its clauses file, then the clause id.
    /// </summary>
    private ClauseRecord? ClauseOf(Requirement req)
    {
        if (!Documents.TryGetValue(req.Document, out var document)) return null;
        var edition = document.Editions.FirstOrDefault(e => e.Code == req.Edition);
        if (edition == null || !Clauses.TryGetValue(edition.Code, out var clauses)) return null;
        return clauses.Clauses.FirstOrDefault(c => c.Id == req.Clause);
    }

    /// <summary>The stored fingerprint: a sha256 over the sorted-key JSON of
    /// the requirement, its edition's PDF hash, its clause's hash, every param
    /// variant that targets it (as a sorted list), and the vocabulary
    /// digest.</summary>
    internal string ComputeFingerprint(string key)
    {
        var req = Requirements[key];
        // The document may be absent; the edition is then null and the payload records None for
        // the PDF hash.
        Documents.TryGetValue(req.Document, out var document);
        var edition = document?.Editions.FirstOrDefault(e => e.Code == req.Edition);
        var clause = ClauseOf(req);
        var entries = new List<(string, PyValue)>();
        // Collects every variant, across all params, whose Ref is this requirement. The variant's
        // own fields are copied after the param key and subject, so a variant field with the same
        // name overwrites them.
        foreach (var p in Params.Values)
            foreach (var v in p.Variants)
                if (v.Ref == key)
                {
                    var entry = new PyDict();
                    entry.Set(StringTable.ResourceString3389(), PyValue.Str(p.Key));
                    entry.Set(StringTable.ResourceString3390(), p.Subject == null ? PyValue.None : PyValue.Str(p.Subject));
                    var variant = v.ToPyDict();
                    foreach (var field in variant.Keys) entry.Set(field, variant[field]);
                    var event_v = PyValue.Dict(entry);
                    // Each entry is paired with its sorted-key text so the entries can be sorted
                    // by it, which makes the list order independent of the params' dictionary
                    // order.
                    entries.Add((PyJson.Dumps(event_v, sortKeys: true), event_v));
                }
        var sorted = entries.OrderBy(x => x.Item1, PyText.Ordinal).Select(x => x.Item2).ToList();

        // Any change to the requirement, its PDF hash, its clause hash, a targeting variant or the
        // vocabulary digest changes this hash, which makes RefState treat the stored state as
        // stale.
        var payload = new PyDict();
        payload.Set(StringTable.ResourceString1409(), req.ToPyValue());
        payload.Set(StringTable.ResourceString3391(), edition == null ? PyValue.None
                                                       : PyValue.Str(edition.PdfSha256));
        payload.Set(StringTable.ResourceString2495(), clause == null ? PyValue.None : PyValue.Str(clause.Sha256));
        payload.Set(StringTable.ResourceString3392(), PyValue.List(sorted));
        payload.Set(StringTable.ResourceString3393(), PyValue.Str(VocabularyDigest));
        return ComputeSha256Hex(PyJson.Dumps(PyValue.Dict(payload), sortKeys: true));
    }

    /// <summary>
    /// Hashes the UTF-8 bytes without a byte-order mark and returns the digest as hex; Validate
    /// uses the same routine for quote hashes.
    /// </summary>
    internal static string ComputeSha256Hex(string data)
        => RulePackGate.ToHex(RulePackGate.Sha256Digest(new UTF8Encoding(false).GetBytes(data)));

    /// <summary>
    /// Returns the text markers that a rule must carry; Validate checks each one with HasText. A
    /// threshold takes priority, then presence, unique, warnings and count in that order, and the
    /// first kind present decides the result.
    /// </summary>
    internal IReadOnlyList<string> CollectUncertainty(Rule r)
    {
        if (r.Threshold is { } th)
        {
            var m = new List<string>();
            // A rule guarded by CertainIf gets the variant and bound markers without having to
            // list them in ReportUncertain.
            bool guarded = th.CertainIf != null;
            if (guarded) m.Add(StringTable.ResourceString2202());
            if (th.ReportUncertain.Contains(StringTable.ResourceString1379())) m.Add(StringTable.ResourceString1379());
            // Indexing the param is safe during validation, because Validate checks that the param
            // exists before calling this. The marker is added only when the param has two or more
            // variants.
            if (Params[th.Param].Variants.Count > 1 &&
                (guarded || th.ReportUncertain.Contains(StringTable.ResourceString3283()))) m.Add(StringTable.ResourceString3283());
            // Applies only to the two listed bound kinds, and not when OnUnknown has the excluded
            // value.
            if (th.Measure.Bound == StringTable.ResourceString3281() || th.Measure.Bound == StringTable.ResourceString1054()) { if (th.OnUnknown != StringTable.ResourceString3286())
                    if (guarded || th.ReportUncertain.Contains(StringTable.ResourceString24())) m.Add(StringTable.ResourceString24()); }
            if (th.ReportNoMeasure) m.Add(StringTable.ResourceString3284());
            // A scope condition that carries a measure adds a marker, whether or not the threshold
            // is guarded.
            if (r.Scope != null && r.Scope.Where.Any(c => c.Measure != null)) m.Add(StringTable.ResourceString3290());
            return m;
        }
        // Presence rules get a second marker only when their Unknown list is non-empty.
        if (r.Presence != null)
            return r.Presence.Unknown.Count > 0
                ? new[] { StringTable.ResourceString3294(), StringTable.ResourceString24() }
                : new[] { StringTable.ResourceString3294() };
        if (r.Unique != null) return new[] { StringTable.ResourceString3394() };
        if (r.Warnings != null) return new[] { StringTable.ResourceString3299(), StringTable.ResourceString3300(), StringTable.ResourceString3301() };
        if (r.Count != null) return new[] { StringTable.ResourceString1397() };
        return Array.Empty<string>();
    }

    /// <summary>
    /// Resolves the scope's section and item types, then gathers every field read by the scope,
    /// threshold, presence and unique conditions and by their measures. Each such field must exist
    /// on every item type.
    /// </summary>
    private void ValidateScope(Rule r, string where)
    {
        if (r.Scope == null) return;
        // An unknown section throws at once, naming the section.
        var type = Schema.SectionByKey(r.Scope.Section)
            ?? throw new MarketDataException(where + StringTable.ResourceString3395() + r.Scope.Section);
        var root = Schema.Types[type.Type];
        // ItemType returns null for an item that cannot be resolved, and any null fails the whole
        // rule.
        var items = r.Scope.Items.Select(i => Schema.ItemType(root, i)).ToList();
        if (items.Any(t => t == null))
            throw new MarketDataException(where + StringTable.ResourceString3396());
        var reads = new List<string>();
        var where2 = new List<Condition>(r.Scope.Where);
        var measures = new List<MeasureDef>();
        // CertainIf may be null, so an empty array stands in before the conditions are appended.
        if (r.Threshold != null) { where2.AddRange(r.Threshold.CertainIf ?? System.Array.Empty<Condition>()); measures.Add(r.Threshold.Measure); }
        if (r.Presence != null)
        {
            where2.AddRange(r.Presence.Consider);
            where2.AddRange(r.Presence.Defect);
            if (r.Presence.SumField != null) reads.Add(r.Presence.SumField);
        }
        if (r.Unique != null)
        {
            where2.AddRange(r.Unique.Consider);
            reads.AddRange(r.Unique.Key);
            reads.Add(r.Unique.ValueField);
        }
        measures.AddRange(where2.Where(c => c.Measure != null).Select(c => c.Measure!));
        reads.AddRange(where2.Where(c => c.Field != null).Select(c => c.Field!));
        foreach (var m in measures)
        {
            if (m.Field != null) reads.Add(m.Field);
            if (m.OffsetField != null) reads.Add(m.OffsetField);
            // A named measure must exist in the schema's named measures.
            if (m.Named != null && !Schema.NamedMeasures.ContainsKey(m.Named))
                throw new MarketDataException(where + StringTable.ResourceString3397() + m.Named);
        }
        // With no scope items, Any is false, so no field is checked.
        foreach (var field in reads)
            if (items.Any(t => !Schema.HasField(t!, field)))
                throw new MarketDataException(where + StringTable.ResourceString3398() + field + StringTable.ResourceString3399());
        // The warnings count field is checked on the section's root type, not on the item types.
        if (r.Warnings != null && !Schema.HasField(root, r.Warnings.CountField))
            throw new MarketDataException(where + StringTable.ResourceString3400() + r.Warnings.CountField);
    }

    /// <summary>
    /// Checks that each condition's param exists, that its measure unit is known, and that each
    /// Missing key has a text. It relies on Texts being loaded.
    /// </summary>
    private void ValidateConditions(IEnumerable<Condition> conds, string where)
    {
        foreach (var c in conds)
        {
            if (c.Param != null && !Params.ContainsKey(c.Param))
                throw new MarketDataException(where + StringTable.ResourceString3401() + c.Param);
            if (c.Measure != null) Check(c.Measure.Unit, where);
            foreach (var key in c.Missing)
                if (!Texts!.Has(key))
                    throw new MarketDataException(where + StringTable.ResourceString3402() + key + StringTable.ResourceString3403());
        }
    }

    private static void Check(string unit, string where)
    {
        if (!Units.IsKnown(unit))
            throw new MarketDataException(where + StringTable.ResourceString3404() + unit);
    }

    /// <summary>Everything the graph references must resolve.</summary>
    private void Validate()
    {
        // Non-null here, because Load sets Texts before calling Validate.
        var texts = Texts!;
        var needed = new List<string>(CoreTexts);
        // One extra text key is required as soon as any rule has a ceiling other than the compared
        // value.
        if (Rules.Any(r => r.Ceiling != StringTable.ResourceString2202())) needed.Add(StringTable.ResourceString3291());
        foreach (var k in needed)
            if (!texts.Has(k))
                throw new MarketDataException(StringTable.ResourceString3405() + k + StringTable.ResourceString3406());
        var auditIds = new HashSet<string>(Audits.Select(a => a.Id), StringComparer.Ordinal);
        foreach (var a in Audits)
            if (!texts.Has(a.Title))
                throw new MarketDataException(StringTable.ResourceString3407() + a.Id + StringTable.ResourceString3402() + a.Title + StringTable.ResourceString3403());
        // Params are checked before rules, and each error names the offending param key.
        foreach (var p in Params.Values)
        {
            var where = StringTable.ResourceString3408() + p.Key;
            Check(p.DisplayUnit, where);
            if (p.ReportUnit != null)
            {
                Check(p.ReportUnit, where);
                // A report unit must measure the same quantity as the display unit.
                if (!Units.SameQuantity(p.ReportUnit, p.DisplayUnit))
                    throw new MarketDataException(where + StringTable.ResourceString3409());
            }
            // All variants must share exactly one Compare value. A param with no variants gives a
            // count of zero and fails as well.
            if (p.Variants.Select(v => v.Compare).Distinct(StringComparer.Ordinal).Count() != 1)
                throw new MarketDataException(where + StringTable.ResourceString3410());
            foreach (var v in p.Variants)
            {
                Check(v.Unit, where);
                if (!Units.SameQuantity(v.Unit, p.DisplayUnit))
                    throw new MarketDataException(where + StringTable.ResourceString3411() + v.Unit + StringTable.ResourceString3412() + p.Quantity);
                // Variant refs must name requirements; without a requirements file, any ref fails.
                if (v.Ref != null && !Requirements.ContainsKey(v.Ref))
                    throw new MarketDataException(where + StringTable.ResourceString3413() + v.Ref);
                if (v.Label != null && !texts.Has(v.Label))
                    throw new MarketDataException(where + StringTable.ResourceString3402() + v.Label);
                // Every When condition must name a fact, and that fact must be defined.
                foreach (var c in v.When)
                {
                    if (c.Fact == null) throw new MarketDataException(where + StringTable.ResourceString3414());
                    if (!Facts.ContainsKey(c.Fact)) throw new MarketDataException(where + StringTable.ResourceString3415() + c.Fact);
                }
            }
            foreach (var key in p.SplitMissing)
                if (!texts.Has(key))
                    throw new MarketDataException(where + StringTable.ResourceString3402() + key);
        }

        var ids = new HashSet<string>(StringComparer.Ordinal);
        foreach (var r in Rules)
        {
            var where = StringTable.ResourceString3416() + r.Id;
            // HashSet.Add returns false for a repeated id, so a duplicate rule id fails here.
            if (!ids.Add(r.Id)) throw new MarketDataException(where + StringTable.ResourceString3417());
            if (!auditIds.Contains(r.Audit)) throw new MarketDataException(where + StringTable.ResourceString3418() + r.Audit);

            // The title, every text value and every Missing key of the rule must be present in the
            // texts.
            var catalogued = new List<string> { r.Title };
            catalogued.AddRange(r.Texts.Select(t => t.Item2));
            catalogued.AddRange(r.Missing.SelectMany(m => m.Item2));
            foreach (var key in catalogued)
                if (!texts.Has(key))
                    throw new MarketDataException(where + StringTable.ResourceString3402() + key + StringTable.ResourceString3403());
            // Optional keys are checked only when they are set.
            foreach (var key in new[] { r.Norm, r.Label, r.LabelBare })
                if (key != null && !texts.Has(key))
                    throw new MarketDataException(where + StringTable.ResourceString3402() + key + StringTable.ResourceString3403());
            foreach (var key in r.Refs)
                if (!Requirements.ContainsKey(key))
                    throw new MarketDataException(where + StringTable.ResourceString3413() + key);
            if (r.Scope != null) ValidateConditions(r.Scope.Where, where);
            // The threshold param is checked here, before CollectUncertainty indexes Params with
            // it further down.
            if (r.Threshold is { } th)
            {
                if (!Params.ContainsKey(th.Param))
                    throw new MarketDataException(where + StringTable.ResourceString3401() + th.Param);
                Check(th.Measure.Unit, where);
                if (!Units.SameQuantity(th.Measure.Unit, Params[th.Param].DisplayUnit))
                    throw new MarketDataException(where + StringTable.ResourceString3419());
                ValidateConditions(th.CertainIf ?? System.Array.Empty<Condition>(), where);
            }
            // Each marker that CollectUncertainty derives for the rule must have a text in the
            // rule itself.
            foreach (var marker in CollectUncertainty(r))
                if (!r.HasText(marker))
                    throw new MarketDataException(where + StringTable.ResourceString3420() + marker);
            ValidateScope(r, where);
            // A tolerance param also needs a key unit, and that unit must be known.
            if (r.Unique is { } u && u.ToleranceParam != null)
            {
                if (!Params.ContainsKey(u.ToleranceParam) || u.KeyUnit == null)
                    throw new MarketDataException(where + StringTable.ResourceString3421());
                Check(u.KeyUnit, where);
            }
            if (r.NotCollectedReason != null && !texts.Has(r.NotCollectedReason))
                throw new MarketDataException(where + StringTable.ResourceString3402() + r.NotCollectedReason);
        }

        // Each manifest gate needs a defined fact and a text for its reason.
        foreach (var g in Manifest!.Gates)
            if (!Facts.ContainsKey(g.Fact) || !texts.Has(g.Reason))
                throw new MarketDataException(StringTable.ResourceString3422() + g.Fact + StringTable.ResourceString3423());

        foreach (var req in Requirements.Values)
        {
            if (!Documents.ContainsKey(req.Document))
                throw new MarketDataException(StringTable.ResourceString3424() + req.Key + StringTable.ResourceString3425() + req.Document);
            // The quote is re-hashed with ComputeSha256Hex and compared as a string against the
            // stored hash; any mismatch rejects the pack.
            if (ComputeSha256Hex(req.Quote) != req.QuoteSha256)
                throw new MarketDataException(StringTable.ResourceString3424() + req.Key + StringTable.ResourceString3426());
        }
    }
}
