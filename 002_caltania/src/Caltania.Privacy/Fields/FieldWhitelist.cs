/*
 * Loads a whitelist of fields from a pack's JSON inventory, turns raw field values into restricted
 * FieldParts, and later checks reported parts against the same entries. Load reads fields.json,
 * grammars.json and every dictionary file whose path matches the dictionary pattern. It builds the
 * Redactor and the RegexPack rules, then validates each field entry before handing out the
 * instance. Read dispatches on an entry's "form" and on optional keys such as "member",
 * "vehicle_orientation" and "dictionary". Check recomputes the allowed part names with
 * AllowedParts and runs CheckPart on each part. Code sets for a market and variant pair are built
 * on first use and cached under a lock, and Read, Coded, Assembled and Check all share them.
 */
namespace Caltania.Privacy.Fields
{
    using Caltania.Foundation;
    using Caltania.Privacy.Packs;
    using Caltania.Privacy.Rules;
    using System.Text.RegularExpressions;
    
    /// <summary>
    /// Instances come only from Load, because the constructor is private. After construction the
    /// only state that changes is the codeSets cache.
    /// </summary>
    public sealed class FieldWhitelist
    {
        /// <summary>
        /// Sentinel code for a value that resolved to nothing. Check accepts it in place of a real
        /// code, and UnknownCounts counts it.
        /// </summary>
        public const string Unknown = "unknown";
        
        /// <summary>
        /// Sentinel code for text from which a rule pack resolved more than one code, or which
        /// KeyResolver reports as ambiguous.
        /// </summary>
        public const string Ambiguous = "ambiguous";
        
        /// <summary>
        /// Splits a pack path into a dictionary name and optional dotted variant suffixes, using
        /// only lowercase letters and digits. For example, "inventory/dictionaries/ab.x.y.json"
        /// gives dictionary "ab" with variant captures "x" and "y", which Load joins back into
        /// "ab.x.y". Matching is culture-invariant and has a one-second timeout.
        /// </summary>
        private static readonly Regex dictionaryPathPattern = new Regex("^inventory/dictionaries/(?<dictionary>[a-z0-9]+)(?:\\.(?<variant>[a-z0-9]+))*\\.json$", RegexOptions.CultureInvariant, System.TimeSpan.FromSeconds(1));
        
        internal const string FieldsPath = "inventory/fields.json";
        
        internal const string GrammarsPath = "inventory/grammars.json";
        
        /// <summary>
        /// The only Source values CheckPart accepts for a "source" part.
        /// </summary>
        private static readonly string[] defaultSources = new string[] { "value_tolerance", "step", "fallback_codes" };
        
        /// <summary>
        /// Field entries keyed by field name, taken from fields.json "fields". The keys inside each
        /// entry, such as form, member, filled and limits, drive both Read and Check.
        /// </summary>
        private readonly System.Collections.Generic.IReadOnlyDictionary<string, JsonNode> fields;
        
        /// <summary>
        /// Maps a dictionary name to its allowed code list from fields.json "dictionaries".
        /// Code-form entries that name a "dictionary" use it for exact ordinal membership.
        /// </summary>
        private readonly System.Collections.Generic.IReadOnlyDictionary<string, System.Collections.Generic.IReadOnlyList<string>> dictionaries;
        
        /// <summary>
        /// Maps a market to its ordered list of dictionary names from fields.json
        /// "separationLevels". Read rejects any market that is not a key here, and GetCodeSet walks
        /// the list in order.
        /// </summary>
        private readonly System.Collections.Generic.IReadOnlyDictionary<string, System.Collections.Generic.IReadOnlyList<string>> markets;
        
        /// <summary>
        /// Rule packs keyed by name from grammars.json "dictionaries". Entries reach them through
        /// "vehicle_orientation", and the designation form falls back to the name "designation".
        /// </summary>
        private readonly System.Collections.Generic.IReadOnlyDictionary<string, RegexPack> rules;
        
        /// <summary>
        /// Maps a dictionary name, including its joined variant suffixes, to the "entries" object
        /// of its file. That object is keyed by variant, and GetCodeSet merges it per market.
        /// </summary>
        private readonly System.Collections.Generic.IReadOnlyDictionary<string, System.Collections.Generic.IReadOnlyDictionary<string, JsonNode>> dictionaryEntries;
        
        private readonly string packVersion;
        
        private readonly string packDigest;
        
        private readonly Redactor redactor;
        
        /// <summary>
        /// Fingerprint length in bytes, between 8 and 64 inclusive (default 32), passed to
        /// Fingerprint.Of.
        /// </summary>
        private readonly int fingerprintSize;
        
        /// <summary>
        /// Cache keyed by (market, variant). It is never cleared, so a built FieldMap is reused for
        /// the instance's lifetime, even an empty one.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<System.ValueTuple<string, string>, FieldMap> codeSets = new System.Collections.Generic.Dictionary<System.ValueTuple<string, string>, FieldMap>();
        
        /// <summary>
        /// Held for both the lookup and the build, so concurrent callers cannot build or store the
        /// same pair twice.
        /// </summary>
        private readonly object codeSetsLock = new object();
        
        /// <summary>
        /// Rejects unknown fields and markets before dispatching to the private overload. A null
        /// context becomes an empty one, so the overload can read its members directly, though
        /// Inputs, Consent and FirstLine may still be null. A RegexMatchTimeoutException raised
        /// anywhere below, including inside RegexPack and Redactor calls, becomes a "regex_timeout"
        /// failure naming the field instead of escaping.
        /// </summary>
        public FieldParts Read(string field, FieldValue value, string market, byte[] key, FieldReadContext? context = null)
        {
            if (context == null)
            {
                context = new FieldReadContext();
            }
            JsonNode entry;
            // Null is rejected before the dictionary lookup. An unknown field gives the failure
            // code "unknown" with no detail.
            if ((field is null) || !this.fields.TryGetValue(field, out entry))
            {
                return new FieldParts { Failure = new Failure("unknown", null) };
            }
            // The market must be a key of separationLevels; otherwise the failure is
            // "unknown_market".
            if ((market is null) || !this.markets.ContainsKey(market))
            {
                return new FieldParts { Failure = new Failure("unknown_market", null) };
            }
            try
            {
                return this.Read(entry, value, market, key, context);
            }
            catch (RegexMatchTimeoutException)
            {
                return new FieldParts { Failure = new Failure("regex_timeout", field) };
            }
        }
        
        /// <summary>
        /// The order of tests matters. A "value_from" list makes the field assembled from other
        /// inputs whatever its form. The forms empty, quantity and flag work on the raw FieldValue.
        /// Every other form works on the rendered text, and blank text stops those early. A form
        /// not listed falls through to "bad_form", though ValidateEntry already rejects such
        /// entries at load time.
        /// </summary>
        private FieldParts Read(JsonNode entry, FieldValue value, string market, byte[] key, FieldReadContext context)
        {
            string form = entry["form"].AsString();
            // The field's own value is ignored here. A missing Inputs map is replaced by an empty
            // dictionary, so every term becomes blank.
            if (entry["value_from"].Kind == JsonKind.List)
            {
                return this.Assembled(entry, context.Inputs ?? new System.Collections.Generic.Dictionary<string, FieldValue>(), market, context.Bureau);
            }
            if (form == "empty")
            {
                return FieldParts.Empty;
            }
            // Non-numbers, NaN, infinities, values outside the inclusive low_limit/high_limit, and
            // non-whole values for integral fields all give Empty rather than a failure. For
            // example, with low_limit 0, high_limit 10 and integral true: 7.0 gives Value 7 with
            // ValueIsInteger true, 7.5 gives Empty, and 11 gives Empty.
            if (form == "quantity")
            {
                if ((value.Kind != FieldValueKind.Number) || double.IsNaN(value.Number) || double.IsInfinity(value.Number))
                {
                    return FieldParts.Empty;
                }
                double number = value.Number;
                double? lowLimit = entry["low_limit"].AsDouble();
                if (lowLimit.HasValue && (number < lowLimit.GetValueOrDefault()))
                {
                    return FieldParts.Empty;
                }
                double? highLimit = entry["high_limit"].AsDouble();
                if (highLimit.HasValue && (number > highLimit.GetValueOrDefault()))
                {
                    return FieldParts.Empty;
                }
                bool? maybeIntegral = entry["integral"].AsBool();
                bool integral = maybeIntegral.GetValueOrDefault();
                if (integral && number != System.Math.Truncate(number))
                {
                    return FieldParts.Empty;
                }
                // For integral fields the truncation changes nothing, because fractional values
                // have already returned. Non-integral fields keep the input's own IsInteger flag.
                return new FieldParts { Value = integral ? System.Math.Truncate(number) : number, ValueIsInteger = integral || value.IsInteger };
            }
            if (form == "flag")
            {
                if (value.Kind != FieldValueKind.Bool)
                {
                    return FieldParts.Empty;
                }
                return new FieldParts { Flag = value.Flag };
            }
            // Render turns any value kind into text. A value counts as filled only if something
            // remains after UnicodeText.Trim.
            string text = value.Render();
            bool filled = UnicodeText.Trim(text).Length > 0;
            bool? requiredVal = entry["filled"].AsBool();
            // Filled is reported only when the entry sets "filled": true; otherwise it stays null.
            bool? filledOut = requiredVal.GetValueOrDefault() ? filled : default(bool?);
            // Filled is always set for this form. Default is set only when the entry names a
            // "default" variant: it is true when the tokenized text is a term key in that market's
            // code set. Blank text gives false without building the code set.
            if (form == "filled")
            {
                bool? maybeDefault = null;
                string defaultOf = entry["default"].AsString();
                if (defaultOf is not null)
                {
                    maybeDefault = filled && this.GetCodeSet(market, defaultOf).GetLookup().ContainsKey(this.GetSettings().Tokenize(text).Text);
                }
                return new FieldParts { Filled = filled, Default = maybeDefault };
            }
            // The identifier is the raw text, not trimmed or normalized. Only the empty string
            // becomes null; whitespace-only text is kept.
            if (form == "identifier")
            {
                return new FieldParts { Filled = filledOut, Identifier = (text.Length > 0 ? text : null) };
            }
            // For the remaining forms, blank input stops here. "codes" gets an empty list so that
            // part is still present; the others carry only Filled.
            if (!filled)
            {
                FieldParts empty = new FieldParts { Filled = filledOut, Codes = form == "codes" ? System.Array.Empty<string>() : null };
                return empty;
            }
            // Coded chooses the code. A fingerprint of the raw text is added only when the entry
            // sets "fingerprint": true.
            if (form == "code")
            {
                (string code, string source, int? number) = this.Coded(entry, text, market, context.Bureau);
                bool? confidential = entry["fingerprint"].AsBool();
                string fingerprint = confidential.GetValueOrDefault() ? this.FingerprintOf(key, text) : null;
                return new FieldParts { Filled = filledOut, Code = code, Source = source, Number = number, Fingerprint = fingerprint };
            }
            // Holds every code the named rule pack resolves in the text, in the order ResolveAll
            // returns them. ValidateEntry guarantees the rule name exists, and Check rejects
            // duplicates.
            if (form == "codes")
            {
                return new FieldParts { Filled = filledOut, Codes = this.rules[(entry["vehicle_orientation"].AsString())].ResolveAll(this.GetSettings(), text) };
            }
            if (form == "designation")
            {
                // The rule pack is the one named by vehicle_orientation, or "designation" when
                // that key is absent; the first match becomes the designation.
                string? designation = this.rules[(entry["vehicle_orientation"].AsString()) ?? "designation"].MatchFirst(this.GetSettings(), text);
                if (designation is not null)
                {
                    return new FieldParts { Filled = filledOut, Designation = designation };
                }
                // Without a match, a fingerprint is produced only when "references" is
                // "fingerprint". So this form never sets both Designation and Fingerprint, which
                // Check also enforces.
                string refFingerprint = (entry["references"].AsString() == "fingerprint") ? this.FingerprintOf(key, text) : null;
                return new FieldParts { Filled = filledOut, Fingerprint = refFingerprint };
            }
            if (form == "fingerprint")
            {
                return new FieldParts { Filled = filledOut, Fingerprint = this.FingerprintOf(key, text) };
            }
            // Text is emitted only when three conditions hold: the consent map holds true for the
            // entry's order_policy; the normalized key's UnicodeText.Length is within max_length
            // (default 64); and a FirstLine callback exists and returns false for the key.
            // Otherwise only Filled is returned. For example, a 70-unit key with no max_length
            // returns only Filled.
            if (form == "order_key")
            {
                // A missing order_policy is looked up as the empty string, though ValidateEntry
                // requires it for this form.
                string orderPolicy = entry["order_policy"].AsString() ?? "";
                bool adoption;
                if (((context.Consent is null) || !context.Consent.TryGetValue(orderPolicy, out adoption)) || !adoption)
                {
                    return new FieldParts { Filled = filledOut };
                }
                string key2 = this.GetSettings().Normalize(text);
                int maximumLength = entry["max_length"].AsInt() ?? 64;
                if ((UnicodeText.Length(key2) > maximumLength) || (context.FirstLine is null) || context.FirstLine(key2))
                {
                    return new FieldParts { Filled = filledOut };
                }
                return new FieldParts { Filled = filledOut, Text = key2 };
            }
            return new FieldParts { Failure = new Failure("bad_form", null) };
        }
        
        /// <summary>
        /// Picks the first configured source in order: member, then vehicle_orientation, then
        /// dictionary. With "member", the tokenized text goes to KeyResolver with the market's code
        /// set, optional bureau overrides, and fallback_codes defaulting to true. With a rule name,
        /// exactly one resolved code is returned as is, two or more give Ambiguous, and none gives
        /// Unknown. Otherwise the raw, untokenized text must be an ordinal member of the named
        /// dictionary, or the code is Unknown.
        /// </summary>
        private (string Code, string? Source, int? Number) Coded(JsonNode entry, string value, string market, System.Collections.Generic.IReadOnlyDictionary<string, string>? bureau)
        {
            string variant = entry["member"].AsString();
            if (variant is not null)
            {
                TokenizedText normalized = this.GetSettings().Tokenize(value);
                (string code, string? source) = KeyResolver.Resolve(this.GetSettings(), this.GetCodeSet(market, variant), normalized.Text, bureau, entry["fallback_codes"].AsBool().GetValueOrDefault(true));
                // Number is looked up only when the entry sets "number": true, using FindNumber on
                // the tokenized text. CheckPart later requires it to be present and within
                // -999..999.
                int? maybeNumber = entry["number"].AsBool().GetValueOrDefault() ? this.GetSettings().FindNumber(normalized) : null;
                return new(code, source, maybeNumber);
            }
            string reference = entry["vehicle_orientation"].AsString();
            if (reference is not null)
            {
                System.Collections.Generic.IReadOnlyList<string> codes = this.rules[reference].ResolveAll(this.GetSettings(), value);
                return new((codes.Count == 1) ? codes[0] : (codes.Count > 1) ? Ambiguous : Unknown, null, null);
            }
            // Reached only when the entry has a "dictionary" key. ValidateEntry requires at least
            // one of the three keys for the code form and checks that the dictionary exists.
            return new(System.Linq.Enumerable.Contains(this.dictionaries[entry["dictionary"].AsString()], value, System.StringComparer.Ordinal) ? value : Unknown, null, null);
        }
        
        /// <summary>
        /// Builds one code from the fields listed in value_from, in listed order. Inputs that are
        /// missing, not text, or blank become empty terms. In pass one, the first term for which
        /// KeyResolver with the bureau and no fallback reports a source wins. In pass two, the
        /// first non-empty term whose own entry does not disable fallback_codes is resolved with
        /// fallback and no bureau; it wins if it has a source or comes back Ambiguous. All-blank
        /// input gives Empty; anything else gives Unknown.
        /// </summary>
        private FieldParts Assembled(JsonNode entry, System.Collections.Generic.IReadOnlyDictionary<string, FieldValue> inputs, string market, System.Collections.Generic.IReadOnlyDictionary<string, string>? bureau)
        {
            // Every term is resolved against the same code set: the entry's "member" variant for
            // this market, or the empty-string variant when "member" is absent.
            FieldMap codeSet = this.GetCodeSet(market, entry["member"].AsString() ?? "");
            System.Collections.Generic.List<(string, string)> terms = new System.Collections.Generic.List<(string, string)>();
            foreach (JsonNode item in entry["value_from"].Items)
            {
                string name = item.AsString();
                string normalized = "";
                FieldValue input;
                if (inputs.TryGetValue(name, out input) && (input.Kind == FieldValueKind.Text) && (UnicodeText.Trim(input.Text).Length > 0))
                {
                    normalized = this.GetSettings().Tokenize(input.Text).Text;
                }
                terms.Add((name, normalized));
            }
            // Empty terms are also offered here, so a bureau override keyed on an empty value can
            // still match.
            foreach ((string _, string value) in terms)
            {
                (string fullCode, string bureauSource) = KeyResolver.Resolve(this.GetSettings(), codeSet, value, bureau, false);
                if (bureauSource is not null)
                {
                    return new FieldParts { Code = fullCode, Source = bureauSource };
                }
            }
            foreach ((string name, string value) in terms)
            {
                if (value.Length != 0)
                {
                    // Indexing fields[name] cannot miss, because ValidateEntry checked every
                    // value_from name. A missing flag counts as enabled; only an explicit false
                    // skips the term.
                    bool? fallbackCodes = this.fields[name]["fallback_codes"].AsBool();
                    if (fallbackCodes != false)
                    {
                        (string fallback, string fallbackSource) = KeyResolver.Resolve(this.GetSettings(), codeSet, value, null, true);
                        if ((fallbackSource is not null) || (fallback == Ambiguous))
                        {
                            return new FieldParts { Code = fallback, Source = fallbackSource };
                        }
                    }
                }
            }
            if (System.Linq.Enumerable.All(terms, t => t.Item2.Length == 0))
            {
                return FieldParts.Empty;
            }
            return new FieldParts { Code = Unknown };
        }
        
        /// <summary>
        /// Normalizes the value through the Redactor (null becomes empty) before Fingerprint.Of, so
        /// inputs that normalize alike get the same fingerprint for a given key and size.
        /// </summary>
        public string FingerprintOf(byte[] key, string value)
        {
            return Fingerprint.Of(key, this.GetSettings().Normalize(value ?? ""), this.GetFingerprintSize());
        }
        
        /// <summary>
        /// Applies the same normalization FingerprintOf uses, with null treated as empty.
        /// </summary>
        public string NormalizeValue(string value)
        {
            return this.GetSettings().Normalize(value ?? "");
        }
        
        /// <summary>
        /// Only stores its arguments: "levels" becomes markets, "dimensional" becomes the Redactor
        /// and "tables" becomes the rules. Load validates the field entries after construction,
        /// because ValidateEntry needs these fields in place.
        /// </summary>
        private FieldWhitelist(PiiPack pack, System.Collections.Generic.IReadOnlyDictionary<string, JsonNode> fields, System.Collections.Generic.IReadOnlyDictionary<string, System.Collections.Generic.IReadOnlyList<string>> dictionaries, System.Collections.Generic.IReadOnlyDictionary<string, System.Collections.Generic.IReadOnlyList<string>> levels, Redactor dimensional, System.Collections.Generic.IReadOnlyDictionary<string, RegexPack> tables, System.Collections.Generic.IReadOnlyDictionary<string, System.Collections.Generic.IReadOnlyDictionary<string, JsonNode>> entries, int fingerprintBytes)
        {
            this.packVersion = pack.Version;
            this.packDigest = pack.Digest;
            this.fields = fields;
            this.dictionaries = dictionaries;
            this.markets = levels;
            this.redactor = dimensional;
            this.rules = tables;
            this.dictionaryEntries = entries;
            this.fingerprintSize = fingerprintBytes;
        }
        
        public string PackVersion
        {
            get
            {
                return this.packVersion;
            }
        }
        
        public string PackDigest
        {
            get
            {
                return this.packDigest;
            }
        }
        
        public System.Collections.Generic.IEnumerable<string> Fields
        {
            get
            {
                return this.fields.Keys;
            }
        }
        
        public System.Collections.Generic.IEnumerable<string> Markets
        {
            get
            {
                return this.markets.Keys;
            }
        }
        
        /// <summary>
        /// Reports the Unicode version that UnicodeText uses for trimming and length.
        /// </summary>
        public static string UnicodeVersion
        {
            get
            {
                return UnicodeText.Version;
            }
        }
        
        /// <summary>
        /// The Redactor built from grammars.json "dimensionalComponent"; every tokenize, normalize
        /// and number lookup in this class goes through it.
        /// </summary>
        internal Redactor GetSettings()
        {
            return this.redactor;
        }
        
        internal int GetFingerprintSize()
        {
            return this.fingerprintSize;
        }
        
        /// <summary>
        /// Every step returns at the first failure, passing the Failure on as the result. The steps
        /// run in this order: read both inventory files; check their kinds; build the Redactor and
        /// each rule pack with the shared regex timeout (default one second); collect dictionaries,
        /// markets and dictionary files; require a non-empty field list; check the fingerprint
        /// size; construct the instance; then validate each field entry.
        /// </summary>
        public static Result<FieldWhitelist> Load(PiiPack pack, System.TimeSpan? regexTimeout = default(System.TimeSpan?))
        {
            if (pack is null)
            {
                return Result.Fail<FieldWhitelist>("no_pack", null);
            }
            System.TimeSpan timeout = regexTimeout ?? System.TimeSpan.FromSeconds(1);
            JsonNode fieldsDocument;
            Failure failure;
            JsonNode vocabulariesDocument;
            Result<JsonNode> maybeDocument = pack.ReadJson("inventory/fields.json");
            if (!maybeDocument.TryGetValue(out fieldsDocument, out failure))
            {
                return (Result<FieldWhitelist>)failure;
            }
            maybeDocument = pack.ReadJson("inventory/grammars.json");
            if (!maybeDocument.TryGetValue(out vocabulariesDocument, out failure))
            {
                return (Result<FieldWhitelist>)failure;
            }
            // A wrong kind in either file is reported against the fields.json path.
            if ((fieldsDocument["kind"].AsString() != "whitelist") || (vocabulariesDocument["kind"].AsString() != "grammars"))
            {
                return Result.Fail<FieldWhitelist>("not_a_whitelist", "inventory/fields.json");
            }
            // The "valueGrammar" formats are shared by the Redactor and every rule pack.
            System.Collections.Generic.IReadOnlyDictionary<string, JsonNode> formats = vocabulariesDocument["valueGrammar"].Properties;
            Result<Redactor> dimensionalResult = Redactor.Create(vocabulariesDocument["dimensionalComponent"], formats, timeout);
            Redactor dimensional;
            if (!dimensionalResult.TryGetValue(out dimensional, out failure))
            {
                return (Result<FieldWhitelist>)failure;
            }
            System.Collections.Generic.Dictionary<string, RegexPack> tables = new System.Collections.Generic.Dictionary<string, RegexPack>(System.StringComparer.Ordinal);
            foreach (var table in vocabulariesDocument["dictionaries"].Properties)
            {
                Result<RegexPack> tableResult = RegexPack.Parse(table.Key, table.Value, formats, timeout);
                RegexPack loaded;
                if (!tableResult.TryGetValue(out loaded, out failure))
                {
                    return (Result<FieldWhitelist>)failure;
                }
                tables[table.Key] = loaded;
            }
            System.Collections.Generic.Dictionary<string, System.Collections.Generic.IReadOnlyList<string>> dictionaries = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.IReadOnlyList<string>>(System.StringComparer.Ordinal);
            foreach (var dictionary in fieldsDocument["dictionaries"].Properties)
            {
                dictionaries[dictionary.Key] = RuleCatalog.ReadStringListOrEmpty(dictionary.Value["codes"]);
            }
            System.Collections.Generic.Dictionary<string, System.Collections.Generic.IReadOnlyList<string>> levels = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.IReadOnlyList<string>>(System.StringComparer.Ordinal);
            foreach (var level in fieldsDocument["separationLevels"].Properties)
            {
                levels[level.Key] = RuleCatalog.ReadStringListOrEmpty(level.Value["dictionaries"]);
            }
            System.Collections.Generic.Dictionary<string, System.Collections.Generic.IReadOnlyDictionary<string, JsonNode>> entries = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.IReadOnlyDictionary<string, JsonNode>>(System.StringComparer.Ordinal);
            // Paths are visited in ordinal order, so when several dictionary files are broken, the
            // first one reported is always the same.
            foreach (string path in System.Linq.Enumerable.OrderBy(pack.Paths, p => p, System.StringComparer.Ordinal))
            {
                Match match = dictionaryPathPattern.Match(path);
                if (match.Success)
                {
                    Result<JsonNode> document = pack.ReadJson(path);
                    JsonNode loaded;
                    if (!document.TryGetValue(out loaded, out failure))
                    {
                        return (Result<FieldWhitelist>)failure;
                    }
                    if (loaded["kind"].AsString() != "dictionary")
                    {
                        return Result.Fail<FieldWhitelist>("not_a_whitelist", path);
                    }
                    string dictionaryName = match.Groups["dictionary"].Value;
                    // A repeated group keeps one capture per repetition, while
                    // Groups["variant"].Value would hold only the last, so the loop rejoins them
                    // all. For example, captures "x" and "y" after "ab" give "ab.x.y".
                    foreach (Capture variantCapture in match.Groups["variant"].Captures)
                    {
                        dictionaryName += "." + variantCapture.Value;
                    }
                    entries[dictionaryName] = loaded["entries"].Properties;
                }
            }
            System.Collections.Generic.IReadOnlyDictionary<string, JsonNode> fields = fieldsDocument["fields"].Properties;
            if (fields.Count == 0)
            {
                return Result.Fail<FieldWhitelist>("whitelist_empty", "inventory/fields.json");
            }
            // A missing setting falls back to 32 bytes. Any value outside 8..64 inclusive fails
            // with "name_pattern_broken".
            int? maybeFingerprintBytes = fieldsDocument["confidentialValues"]["fingerprint"]["bytes"].AsInt();
            int fingerprintBytes = maybeFingerprintBytes.GetValueOrDefault(32);
            if ((fingerprintBytes < 8) || (fingerprintBytes > 64))
            {
                return Result.Fail<FieldWhitelist>("name_pattern_broken", "inventory/fields.json");
            }
            // Construction comes before validation because ValidateEntry reads the instance's
            // rules, dictionaries and fields.
            FieldWhitelist whitelist = new FieldWhitelist(pack, fields, dictionaries, levels, dimensional, tables, entries, fingerprintBytes);
            foreach (var field in fields)
            {
                string? problem = whitelist.ValidateEntry(field.Key, field.Value);
                if (problem is not null)
                {
                    // The first entry with a problem ends the load; the detail joins the field
                    // name and the problem code.
                    return Result.Fail<FieldWhitelist>("grammar_broken", (field.Key + "» — ") + problem);
                }
            }
            return Result.Ok(whitelist);
        }
        
        /// <summary>
        /// Returns a problem code for the first broken rule, or null. The checks run in order: a
        /// known form; a vehicle_orientation that names a rule; a designation rule (default
        /// "designation"); a rule name for codes and identifier; an existing dictionary; at least
        /// one of member, vehicle_orientation or dictionary for code; an order_policy for
        /// order_key; and value_from names that are whitelist fields. "member" variants are not
        /// checked, and an unknown one yields an empty code set.
        /// </summary>
        private string? ValidateEntry(string name, JsonNode entry)
        {
            string form = entry["form"].AsString();
            bool knownForm;
            switch (form)
            {
                case "flag":
                case "code":
                case "codes":
                case "empty":
                case "designation":
                case "fingerprint":
                case "quantity":
                case "filled":
                case "identifier":
                case "order_key":
                    knownForm = true;
                    break;
                
                default:
                    knownForm = false;
                    break;
            }
            if (!knownForm)
            {
                return "bad_form";
            }
            string variant = entry["vehicle_orientation"].AsString();
            if ((variant is not null) && !this.rules.ContainsKey(variant))
            {
                return "bad_variant:" + variant;
            }
            if ((form == "designation") && !this.rules.ContainsKey(((entry["vehicle_orientation"].AsString()) ?? "designation")))
            {
                return "bad_dictionary_form_variant";
            }
            if (((form == "codes") || (form == "identifier")) && (entry["vehicle_orientation"].AsString() is null))
            {
                return form + "_without_variant";
            }
            string level = entry["dictionary"].AsString();
            if ((level is not null) && !this.dictionaries.ContainsKey(level))
            {
                return "bad_dictionary:" + level;
            }
            // This test uses Kind Missing, so a key that is present but not a string counts as
            // present here.
            if ((form == "code") && ((entry["member"].Kind == JsonKind.Missing) && (entry["vehicle_orientation"].Kind == JsonKind.Missing)) && (entry["dictionary"].Kind == JsonKind.Missing))
            {
                return "date_without_anything";
            }
            if ((form == "order_key") && (entry["order_policy"].AsString() is null))
            {
                return "address_without_anything";
            }
            // A non-string item reads as null and is rejected the same way as an unknown field
            // name.
            foreach (JsonNode item in entry["value_from"].Items)
            {
                string other = item.AsString();
                if ((other is null) || !this.fields.ContainsKey(other))
                {
                    return "bad_value_from";
                }
            }
            return null;
        }
        
        public bool Contains(string field)
        {
            return this.fields.ContainsKey(field);
        }
        
        public string? FormOf(string field)
        {
            JsonNode entry;
            if (!this.fields.TryGetValue(field, out entry))
            {
                return null;
            }
            return entry["form"].AsString();
        }
        
        /// <summary>
        /// Names of entries that set "text": true, sorted ordinally so callers get a stable order.
        /// </summary>
        public System.Collections.Generic.IEnumerable<string> TextFields
        {
            get
            {
                return System.Linq.Enumerable.OrderBy((System.Linq.Enumerable.Select(System.Linq.Enumerable.Where(this.fields, f => f.Value["text"].AsBool().GetValueOrDefault()), f => f.Key)), k => k, System.StringComparer.Ordinal);
            }
        }
        
        /// <summary>
        /// The arguments are a market and a variant; the result is the keys of the cached code set
        /// merged across that market's dictionaries.
        /// </summary>
        public System.Collections.Generic.IReadOnlyList<string> DictionaryCodes(string market, string dictionary)
        {
            return this.GetCodeSet(market, dictionary).GetKeys();
        }
        
        internal JsonNode? GetFieldNode(string name)
        {
            JsonNode entry;
            if (!this.fields.TryGetValue(name, out entry))
            {
                return null;
            }
            return entry;
        }
        
        internal RegexPack? GetRule(string name)
        {
            RegexPack d;
            if (!this.rules.TryGetValue(name, out d))
            {
                return null;
            }
            return d;
        }
        
        internal System.Collections.Generic.IReadOnlyList<string>? GetCategoryCodes(string name)
        {
            System.Collections.Generic.IReadOnlyList<string> level;
            if (!this.dictionaries.TryGetValue(name, out level))
            {
                return null;
            }
            return level;
        }
        
        /// <summary>
        /// The first parameter is the market key, not a dictionary. The method walks the market's
        /// dictionaries in order and keeps codes by first ordinal occurrence and terms by first
        /// key. A term's value is read as a plain string, then as an object's "code", and otherwise
        /// as "". For example, if d1 has codes [A,B] and terms {x:A}, and d2 has codes [B,C] and
        /// terms {x:C, y:{code:B}}, the result is codes [A,B,C] with terms x→A and y→B.
        /// </summary>
        internal FieldMap GetCodeSet(string dictionary, string variant)
        {
            lock (this.codeSetsLock)
            {
                FieldMap o;
                if (this.codeSets.TryGetValue((dictionary, variant), out o))
                {
                    return o;
                }
                System.Collections.Generic.List<string> orderedCodes = new System.Collections.Generic.List<string>();
                System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>> termEntries = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>();
                System.Collections.Generic.HashSet<string> seen = new System.Collections.Generic.HashSet<string>(System.StringComparer.Ordinal);
                // An unknown market gives an empty FieldMap, and that empty result is cached like
                // any other.
                System.Collections.Generic.IReadOnlyList<string> levels = this.markets.TryGetValue(dictionary, out var found) ? found : System.Array.Empty<string>();
                foreach (string level in levels)
                {
                    System.Collections.Generic.IReadOnlyDictionary<string, JsonNode> entries;
                    JsonNode entry;
                    if (this.dictionaryEntries.TryGetValue(level, out entries) && entries.TryGetValue(variant, out entry))
                    {
                        foreach (string code in RuleCatalog.ReadStringListOrEmpty(entry["codes"]))
                        {
                            if (!System.Linq.Enumerable.Contains(orderedCodes, code, System.StringComparer.Ordinal))
                            {
                                orderedCodes.Add(code);
                            }
                        }
                        foreach (var normalized in entry["terms"].Properties)
                        {
                            string code = normalized.Value.AsString() ?? normalized.Value["code"].AsString() ?? "";
                            if (seen.Add(normalized.Key))
                            {
                                termEntries.Add(new(normalized.Key, code));
                            }
                        }
                    }
                }
                FieldMap built = new FieldMap(orderedCodes, termEntries);
                this.codeSets[(dictionary, variant)] = built;
                return built;
            }
        }
        
        /// <summary>
        /// Returns an empty list when the parts pass. The order of checks is: unknown field, null
        /// parts, a parse failure, and part names the entry does not allow. Each of these returns
        /// at once. After that, every part is checked through CheckPart, then cross-part rules are
        /// applied. Every message starts with the field name.
        /// </summary>
        public System.Collections.Generic.IReadOnlyList<string> Check(string field, FieldParts? parts, string market, System.Collections.Generic.IReadOnlyDictionary<string, bool>? consent = default(System.Collections.Generic.IReadOnlyDictionary<string, bool>), System.Func<string, bool>? firstLine = default(System.Func<string, bool>))
        {
            JsonNode entry;
            if ((field is null) || !this.fields.TryGetValue(field, out entry))
            {
                return [(field ?? "") + ": не из перечня"];
            }
            if (parts is null)
            {
                return [(field ?? "") + ": нет разобранного варианта"];
            }
            if (parts.Failure is not null)
            {
                return [((field + ": не удалось разобрать ") + (parts.Failure.Code ?? "")) + "."];
            }
            System.Collections.Generic.HashSet<string> allowed = FieldWhitelist.AllowedParts(entry);
            // All disallowed names are reported together, sorted ordinally so the output is
            // stable, and CheckPart is skipped for them.
            System.Collections.Generic.List<string> problems = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(System.Linq.Enumerable.Where(System.Linq.Enumerable.OrderBy(parts.Names, p => p, System.StringComparer.Ordinal), p => !allowed.Contains(p)), p => (field + ": поле «") + p + "» вне допустимого перечня"));
            if (problems.Count > 0)
            {
                return problems;
            }
            try
            {
                foreach (string name in parts.Names)
                {
                    string problem;
                    problem = this.CheckPart(entry, name, parts, market, consent, firstLine);
                    if (problem is not null)
                    {
                        problems.Add((((field + ": поле «") + name) + "» — ") + problem);
                    }
                }
            }
            catch (RegexMatchTimeoutException)
            {
                // A regex timeout stops the remaining parts, but the cross-part rules below still
                // run.
                problems.Add(field + ": превышено время проверки регулярным выражением");
            }
            {
                // A Source together with Unknown, Ambiguous or no Code is rejected. Designation
                // and Fingerprint together are rejected, matching Read's designation path, which
                // sets only one of them.
                if ((parts.Source is not null) && ((parts.Code == Unknown) || (parts.Code == Ambiguous)))
                {
                    problems.Add(field + ": совпадение из справочника выводится для непустого значения");
                }
                if ((parts.Source is not null) && (parts.Code is null))
                {
                    problems.Add(field + ": источник совпадения без кода");
                }
                if ((parts.Designation is not null) && (parts.Fingerprint is not null))
                {
                    problems.Add(field + ": смешаны опознавательный ряд и веер ссылочного поля");
                }
                return problems;
            }
        }
        
        /// <summary>
        /// Concatenates each item's problems in item order; a null sequence gives an empty list.
        /// </summary>
        public System.Collections.Generic.IReadOnlyList<string> CheckAll(System.Collections.Generic.IEnumerable<FieldItem> items, string market, System.Collections.Generic.IReadOnlyDictionary<string, bool>? consent = default(System.Collections.Generic.IReadOnlyDictionary<string, bool>), System.Func<string, bool>? firstLine = default(System.Func<string, bool>))
        {
            System.Collections.Generic.List<string> all = new System.Collections.Generic.List<string>();
            foreach (FieldItem item in items ?? System.Array.Empty<FieldItem>())
            {
                all.AddRange(this.Check(item.Field, item.Parts, market, consent, firstLine));
            }
            return all;
        }
        
        /// <summary>
        /// Counts Unknown or Ambiguous codes per field, keyed in ordinal order. Items with null
        /// Parts are skipped.
        /// </summary>
        public static System.Collections.Generic.IReadOnlyDictionary<string, int> UnknownCounts(System.Collections.Generic.IEnumerable<FieldItem> items)
        {
            System.Collections.Generic.SortedDictionary<string, int> counts = new System.Collections.Generic.SortedDictionary<string, int>(System.StringComparer.Ordinal);
            foreach (FieldItem item in items ?? System.Array.Empty<FieldItem>())
            {
                if ((item.Parts?.Code == Unknown) || (item.Parts?.Code == Ambiguous))
                {
                    int count;
                    counts[item.Field] = counts.TryGetValue(item.Field, out count) ? count + 1 : 1;
                }
            }
            return counts;
        }
        
        /// <summary>
        /// Maps the form to its main part name, with order_key mapped to "text". It adds filled
        /// when the entry sets "filled" or the form is filled, default for filled with a "default"
        /// key, source and number for code with "member" or "number", and fingerprint when
        /// "fingerprint" is set or a designation references fingerprints. For example, a code entry
        /// with member, number and fingerprint set allows code, source, number and fingerprint. The
        /// empty form allows nothing.
        /// </summary>
        private static System.Collections.Generic.HashSet<string> AllowedParts(JsonNode entry)
        {
            string form = entry["form"].AsString();
            System.Collections.Generic.HashSet<string> allowed = new System.Collections.Generic.HashSet<string>(System.StringComparer.Ordinal);
            switch (form)
            {
                case "quantity":
                    allowed.Add("value");
                    break;
                
                case "flag":
                    allowed.Add("flag");
                    break;
                
                case "filled":
                    allowed.Add("filled");
                    break;
                
                case "code":
                    allowed.Add("code");
                    break;
                
                case "codes":
                    allowed.Add("codes");
                    break;
                
                case "designation":
                    allowed.Add("designation");
                    break;
                
                case "fingerprint":
                    allowed.Add("fingerprint");
                    break;
                
                case "identifier":
                    allowed.Add("identifier");
                    break;
                
                case "order_key":
                    allowed.Add("text");
                    break;
            }
            if (entry["filled"].AsBool().GetValueOrDefault() || (form == "filled"))
            {
                allowed.Add("filled");
            }
            if ((form == "filled") && (entry["default"].Kind != JsonKind.Missing))
            {
                allowed.Add("default");
            }
            if ((form == "code") && (entry["member"].Kind != JsonKind.Missing))
            {
                allowed.Add("source");
            }
            if (form == "code")
            {
                if (entry["number"].AsBool().GetValueOrDefault())
                {
                    allowed.Add("number");
                }
            }
            if (entry["fingerprint"].AsBool().GetValueOrDefault() || ((form == "designation") && (entry["references"].AsString() == "fingerprint")))
            {
                allowed.Add("fingerprint");
            }
            return allowed;
        }
        
        /// <summary>
        /// Applies the entry's rules to one reported part without regard to how it was produced. It
        /// returns null when the part passes and a message otherwise.
        /// </summary>
        private string? CheckPart(JsonNode entry, string name, FieldParts parts, string market, System.Collections.Generic.IReadOnlyDictionary<string, bool>? consent, System.Func<string, bool>? firstLine)
        {
            switch (name)
            {
                case "value":
                {
                    // These are the same finite, inclusive-limit and integral rules that Read
                    // applies to the quantity form.
                    double number = parts.Value.Value;
                    if (double.IsNaN(number) || double.IsInfinity(number))
                    {
                        return "вещественное значение не конечно";
                    }
                    double? lowLimit = entry["low_limit"].AsDouble();
                    if (lowLimit.HasValue && (number < lowLimit.GetValueOrDefault()))
                    {
                        return "вещественное значение вне дозволенного диапазона";
                    }
                    double? highLimit = entry["high_limit"].AsDouble();
                    if (highLimit.HasValue && (number > highLimit.GetValueOrDefault()))
                    {
                        return "вещественное значение вне дозволенного диапазона";
                    }
                    bool? maybeIntegral = entry["integral"].AsBool();
                    if (maybeIntegral.GetValueOrDefault() && (number != System.Math.Truncate(number)))
                    {
                        return "целочисленное поле содержит не целое значение";
                    }
                    return null;
                }
                
                case "flag":
                case "filled":
                case "default":
                    return null;
                
                case "number":
                {
                    int? maybeCount = parts.Number;
                    // The number must be present and within -999..999 inclusive.
                    if (!maybeCount.HasValue || (maybeCount.GetValueOrDefault() < -999) || (maybeCount.GetValueOrDefault() > 999))
                    {
                        return "число заполненных ячеек даты вне допустимых границ";
                    }
                    return null;
                }
                
                case "fingerprint":
                {
                    if (!FieldWhitelist.IsFingerprint(parts.Fingerprint))
                    {
                        return "пришёл неразборный веер";
                    }
                    return null;
                }
                
                case "source":
                {
                    // The source must be one of defaultSources, compared ordinally.
                    if (!System.Linq.Enumerable.Contains(FieldWhitelist.defaultSources, parts.Source, System.StringComparer.Ordinal))
                    {
                        return "неожиданный источник значения по умолчанию";
                    }
                    return null;
                }
                
                case "code":
                {
                    string code = parts.Code;
                    string variant = entry["member"].AsString();
                    // With a member variant, the code must be a key of the market's code set, or
                    // Unknown or Ambiguous.
                    if (variant is not null)
                    {
                        if (!System.Linq.Enumerable.Contains(this.GetCodeSet(market, variant).GetKeys(), code, System.StringComparer.Ordinal) && !((code == Unknown) || (code == Ambiguous)))
                        {
                            return "код не из справочника варианта";
                        }
                        return null;
                    }
                    string reference = entry["vehicle_orientation"].AsString();
                    // With a rule name, the code must match the rule exactly, unless it is Unknown
                    // or Ambiguous.
                    if (reference is not null)
                    {
                        if (!((code == Unknown) || (code == Ambiguous)) && !this.rules[reference].MatchesExactly(this.GetSettings(), code))
                        {
                            return "код не из правила вывода кода";
                        }
                        return null;
                    }
                    string normalLevel = entry["dictionary"].AsString();
                    if (normalLevel is not null)
                    {
                        // With a dictionary, only listed codes and Unknown pass, because Coded's
                        // dictionary path never yields Ambiguous.
                        if (!System.Linq.Enumerable.Contains(this.dictionaries[normalLevel], code, System.StringComparer.Ordinal) && !(code == Unknown))
                        {
                            return "код вне перечня значений поля";
                        }
                        return null;
                    }
                    return "нет условий кода";
                }
                
                case "codes":
                {
                    System.Collections.Generic.IReadOnlyList<string> codes = parts.Codes;
                    // Duplicates are found by comparing the ordinal distinct count with the list
                    // length. An empty list passes both checks.
                    if (System.Linq.Enumerable.Count(System.Linq.Enumerable.Distinct(codes, System.StringComparer.Ordinal)) != codes.Count)
                    {
                        return "повторяется код значения поля";
                    }
                    RegexPack rule = this.rules[entry["vehicle_orientation"].AsString()];
                    if (!System.Linq.Enumerable.All(codes, c => rule.MatchesExactly(this.GetSettings(), c)))
                    {
                        return "код не из правила вывода кода";
                    }
                    return null;
                }
                
                case "designation":
                {
                    string designation = parts.Designation;
                    // The designation must already be in normalized form, and MatchFirst must
                    // return it unchanged, so text that merely contains a match fails.
                    if (this.GetSettings().Normalize(designation) != designation)
                    {
                        return "обозначение вне нормализованной кодовой страницы";
                    }
                    RegexPack references = this.rules[(entry["vehicle_orientation"].AsString()) ?? "designation"];
                    if (references.MatchFirst(this.GetSettings(), designation) != designation)
                    {
                        return "обозначение не из оглавления перечней";
                    }
                    return null;
                }
                
                case "identifier":
                {
                    // Uses the rule's own Matches without the Redactor.
                    if (!this.rules[entry["vehicle_orientation"].AsString()].Matches(parts.Identifier))
                    {
                        return "идентификатор не соответствует правилу";
                    }
                    return null;
                }
                
                case "text":
                {
                    string policy = entry["order_policy"].AsString() ?? "";
                    bool consented;
                    // The same consent, normalization, length (default 64) and FirstLine
                    // conditions that Read applies to order_key. Text with a line feed is also
                    // rejected, and a missing callback fails.
                    if (((consent is null) || !consent.TryGetValue(policy, out consented)) || !consented)
                    {
                        return "ключ порядка без подтверждённой политики";
                    }
                    string text = parts.Text;
                    if (this.GetSettings().Normalize(text) != text || text.IndexOf('\n') >= 0)
                    {
                        return "ключ порядка не приведён к нормализованной кодовой странице";
                    }
                    int length = UnicodeText.Length(text);
                    int? maxLength = entry["max_length"].AsInt();
                    if (length > (maxLength ?? 64))
                    {
                        return "ключ порядка длиннее допустимого";
                    }
                    if ((firstLine is null) || firstLine(text))
                    {
                        return "ключ порядка не отделён от полей показа";
                    }
                    return null;
                }
                
                // Any other part name has no rule and fails.
                default:
                    return "нет условий формы";
            }
        }
        
        /// <summary>
        /// Accepts exactly 32 characters, each a digit or a lowercase letter a–f. Uppercase hex or
        /// any other length is rejected.
        /// </summary>
        private static bool IsFingerprint(string fingerprint)
        {
            if (fingerprint.Length == 32)
            {
                return System.Linq.Enumerable.All(fingerprint, c => ((c >= 'a') && (c <= 'f')) || ((c >= '0') && (c <= '9')));
            }
            return false;
        }
    }
}
