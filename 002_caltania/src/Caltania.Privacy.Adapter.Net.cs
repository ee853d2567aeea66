/*
 * Loads everything one privacy scope needs from an EnginePack into a single read-only bundle, all
 * at construction time. It collects category labels, mode lists and names, and an entity-category
 * map. It also compiles rule groups, dozens of individual patterns, and word sets, integers and
 * texts addressed by section and key. The constructor reads these in a fixed order through local
 * helpers bound to the pack and scope, because later steps depend on earlier ones: rule grouping
 * needs the category map, and regional word normalization needs the replacement pairs. Build is
 * the public entry point and picks a scope when none is given. Other engine code then reads the
 * results through accessors that hand out the stored instances directly.
 */
namespace Caltania.Privacy.Engine {
    /// <summary>
    /// Holds per-scope lookup data that is fully built in the constructor. Afterwards no field is
    /// reassigned, because every field is readonly. Several collections stay mutable, though: the
    /// category, mode, mode-name, entity-category, pattern-entry and digit-check collections, plus
    /// the hash sets. Their accessors return the live instances, so a change made by one caller is
    /// visible to every other user of the same Lexicon.
    /// </summary>
    public sealed class Lexicon {
        /// <summary>
        /// The pack every value was read from. The Pack property also returns it, and BuildRules,
        /// CompileRules and the two pattern helpers keep querying it after construction.
        /// </summary>
        private readonly EnginePack pack;
        /// <summary>
        /// The scope name passed to every section/key lookup. A null scope never reaches the
        /// constructor through Build, because Build substitutes a discovered scope first.
        /// </summary>
        private readonly string scope;
        /// <summary>
        /// Maps each category key to a pair of strings read from that category's map entry. A
        /// missing value in the pair becomes the string table's fallback text. The map uses ordinal
        /// comparison, so keys must match exactly, including case. BuildRules depends on this map
        /// being filled before it runs.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<string, System.ValueTuple<string, string>> categories = new System.Collections.Generic.Dictionary<string, System.ValueTuple<string, string>>((System.Collections.Generic.IEqualityComparer<string>)System.StringComparer.Ordinal);
        /// <summary>
        /// Maps each mode key to the ordered list of strings read from that mode's item array. Null
        /// items are replaced by the fallback text, so the list length always equals the source
        /// array length.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<string, System.Collections.Generic.IReadOnlyList<string>> modes = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.IReadOnlyList<string>>((System.Collections.Generic.IEqualityComparer<string>)System.StringComparer.Ordinal);
        /// <summary>
        /// For each mode key, holds a string-to-string map built from that mode's property object.
        /// Both the outer and inner maps use ordinal comparison.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, string>> modeNames = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, string>>((System.Collections.Generic.IEqualityComparer<string>)System.StringComparer.Ordinal);
        /// <summary>
        /// Maps each key from one property object in the pack's sets to its string value. A
        /// non-string value is stored as the fallback text rather than skipped.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<string, string> nerCategories = new System.Collections.Generic.Dictionary<string, string>((System.Collections.Generic.IEqualityComparer<string>)System.StringComparer.Ordinal);
        /// <summary>
        /// One CompiledRule per category, in the order each category first appeared across the
        /// configured rule sets. BuildRules produces it.
        /// </summary>
        private readonly System.Collections.Generic.IReadOnlyList<CompiledRule> rules;
        private readonly PyPattern primaryPattern;
        private readonly PyPattern secondaryPattern;
        private readonly PyPattern tertiaryPattern;
        private readonly PyPattern addressPattern;
        private readonly PyPattern phonePattern;
        private readonly PyPattern emailPattern;
        private readonly PyPattern cardPattern;
        private readonly PyPattern accountPattern;
        private readonly PyPattern idPattern;
        private readonly PyPattern taxPattern;
        private readonly System.Collections.Generic.HashSet<string> knownTerms;
        private readonly System.Collections.Generic.HashSet<string> excludedTerms;
        private readonly System.Collections.Generic.IReadOnlyList<string> orderedTerms;
        private readonly PyPattern datePattern;
        private readonly PyPattern urlPattern;
        private readonly PyPattern ipPattern;
        private readonly PyPattern macPattern;
        private readonly PyPattern zipPattern;
        private readonly PyPattern passportPattern;
        private readonly PyPattern licensePattern;
        private readonly PyPattern vehiclePattern;
        private readonly System.Collections.Generic.HashSet<string> blockedWords;
        private readonly PyPattern bankPattern;
        private readonly PyPattern ibanPattern;
        private readonly PyPattern swiftPattern;
        private readonly PyPattern birthDatePattern;
        private readonly PyPattern genderPattern;
        private readonly PyPattern nationalityPattern;
        private readonly PyPattern ethnicityPattern;
        private readonly PyPattern religionPattern;
        private readonly System.Collections.Generic.HashSet<string> sensitiveTerms;
        private readonly PyPattern healthPattern;
        private readonly PyPattern biometricPattern;
        private readonly PyPattern geoPattern;
        private readonly PyPattern financialPattern;
        private readonly PyPattern politicalPattern;
        private readonly System.Collections.Generic.HashSet<string> unionTerms;
        private readonly PyPattern minorPattern;
        private readonly System.Collections.Generic.IReadOnlyList<System.ValueTuple<string, string>> labelPairs;
        private readonly string prefix;
        private readonly string suffix;
        private readonly System.Collections.Generic.HashSet<string> stopWords;
        private readonly int minLength;
        private readonly PyPattern emailDomainPattern;
        private readonly PyPattern phoneCountryPattern;
        private readonly PyPattern postalPattern;
        private readonly PyPattern streetPattern;
        private readonly PyPattern cityPattern;
        private readonly PyPattern regionPattern;
        private readonly PyPattern namePattern;
        private readonly int maxNameParts;
        private readonly int maxNumberRun;
        private readonly string lineSeparator;
        private readonly PyPattern titlePattern;
        private readonly PyPattern honorificPattern;
        private readonly int minDigits;
        private readonly System.Collections.Generic.HashSet<string> placeTerms;
        private readonly System.Collections.Generic.HashSet<string> personTerms;
        private readonly PyPattern mediaPattern;
        private readonly PyPattern socialPattern;
        private readonly PyPattern deviceIdPattern;
        private readonly PyPattern cookiePattern;
        private readonly PyPattern sessionPattern;
        private readonly PyPattern locationPattern;
        private readonly PyPattern coordinatePattern;
        private readonly int maxCoordinateDigits;
        private readonly PyPattern accountNumberPattern;
        private readonly int checkDigitLength;
        /// <summary>
        /// Pairs of a compiled pattern and an integer read from that pattern's own entry. The order
        /// is the order in which pack.Regexes returned them. A missing integer is stored as 0.
        /// </summary>
        private readonly System.Collections.Generic.IReadOnlyList<System.ValueTuple<PyPattern, int>> weightedPatterns;
        private readonly PyPattern keyPattern;
        private readonly int keyLength;
        /// <summary>
        /// Integers read from an array entry under the key rules. Each element that has no integer
        /// value becomes 0, so the count always matches the source array.
        /// </summary>
        private readonly System.Collections.Generic.IReadOnlyList<int> keyOffsets;
        private readonly PyPattern tokenPattern;
        private readonly System.Collections.Generic.IReadOnlyList<int> tokenOffsets;
        private readonly PyPattern secretPattern;
        private readonly int secretLength;
        private readonly PyPattern scopedPrimaryPattern;
        private readonly PyPattern scopedSecondaryPattern;
        private readonly PyPattern scopedTertiaryPattern;
        private readonly PyPattern scopedAddressPattern;
        private readonly PyPattern scopedPhonePattern;
        private readonly PyPattern scopedEmailPattern;
        private readonly PyPattern scopedCardPattern;
        private readonly PyPattern scopedAccountPattern;
        private readonly PyPattern scopedIdPattern;
        private readonly string scopedPrefix;
        private readonly int scopedMinLength;
        private readonly string scopedSuffix;
        private readonly string scopedSeparator;
        private readonly int scopedMaxDigits;
        private readonly string scopedLabel;
        private readonly string scopedTitle;
        /// <summary>
        /// Ordered (old, new) string pairs used to normalize regional terms before they are stored.
        /// Order matters because ReplaceAll applies the pairs one after another.
        /// </summary>
        private readonly System.Collections.Generic.IReadOnlyList<System.ValueTuple<string, string>> replacementPairs;
        private readonly PyPattern regionalPattern;
        private readonly PyPattern regionalAltPattern;
        private readonly int regionalMinLength;
        private readonly System.Collections.Generic.HashSet<string> regionalTerms;
        private readonly PyPattern localePattern;
        private readonly PyPattern localeAltPattern;
        private readonly PyPattern localeThirdPattern;
        private readonly PyPattern localeFourthPattern;
        /// <summary>
        /// A term matcher built over a pack document whose name comes from the scope's rules, with
        /// the scope name used as the fallback.
        /// </summary>
        private readonly Obligations.Spans.TermMatcher ruleDocument;
        private readonly System.Collections.Generic.HashSet<string> localeTerms;
        private readonly PyPattern networkPattern;
        private readonly PyPattern networkAltPattern;
        private readonly PyPattern networkThirdPattern;
        private readonly PyPattern networkFourthPattern;
        private readonly PyPattern networkFifthPattern;
        private readonly System.Collections.Generic.HashSet<string> networkTerms;
        private readonly System.Collections.Generic.IReadOnlyList<string> networkWords;
        private readonly int networkMinA;
        private readonly int networkMinB;
        private readonly int networkMinC;
        private readonly int networkMinD;
        private readonly string vaultPrefix;
        private readonly string vaultSuffix;
        private readonly PyPattern vaultPattern;
        private readonly PyPattern vaultAltPattern;
        private readonly PyPattern vaultThirdPattern;
        private readonly PyPattern vaultFourthPattern;
        private readonly PyPattern vaultFifthPattern;
        private readonly string vaultLabel;
        private readonly string vaultTitle;
        private readonly string vaultSeparator;
        private readonly System.Collections.Generic.IReadOnlyList<string> vaultWords;
        /// <summary>
        /// Filled by the constructor with one PatternRule per pattern in the entries set. The list
        /// is exposed unchanged through PatternEntries.
        /// </summary>
        private readonly System.Collections.Generic.List<Obligations.Spans.PatternRule> patternEntries = new System.Collections.Generic.List<Obligations.Spans.PatternRule>();
        private readonly int patternMinLength;
        /// <summary>
        /// Keyed by set name. Each value pairs a single compiled pattern with the digit check named
        /// in that pattern's entry. Only sets whose every scope has a matching document in the pack
        /// are included, and each set name is stored at most once.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<string, System.ValueTuple<PyPattern, Caltania.Privacy.Packs.DigitCheck>> digitChecks = new System.Collections.Generic.Dictionary<string, System.ValueTuple<PyPattern, Caltania.Privacy.Packs.DigitCheck>>((System.Collections.Generic.IEqualityComparer<string>)System.StringComparer.Ordinal);
        private readonly int digitMinA;
        private readonly int digitMinB;
        private readonly int digitMinC;

        /// <summary>
        /// Reads every value in an order that matters. The captured locals sets and ruleNode must
        /// be assigned before the local helpers that use them are called, and Categories must be
        /// filled before BuildRules runs. Any exception from the pack or a PackException thrown
        /// here aborts construction, so a partly built Lexicon is never returned.
        /// </summary>
        internal Lexicon(EnginePack pack, string scope) {
            this.pack = pack;
            this.scope = scope;
            // Captured by ResolveSection below, so it has to be assigned before the first
            // ResolveSection call on the next line.
            Caltania.Foundation.JsonNode sets = pack.Sets;
            // Resolves a section name through the sets' indirection table. When the table has no
            // string for the key, the key itself is used as the section name. Every scoped* value
            // below is read from the section resolved here.
            string scopedSection = ResolveSection(global::Resources.StringTable.ResourceString3082());
            string regionalSection = ResolveSection(global::Resources.StringTable.ResourceString3083());

            // Only entries whose value is a map become categories. Entries of any other JSON kind
            // are skipped without error, so a BuildRules lookup for such a category will later
            // throw.
            foreach (System.Collections.Generic.KeyValuePair<string, Caltania.Foundation.JsonNode> categoryEntry in pack.Rules(scope)[global::Resources.StringTable.ResourceString2898()].Properties) {
                if (categoryEntry.Value.Kind == Caltania.Foundation.JsonKind.Map) {
                    // Uses an indexer assignment rather than Add, so a repeated key overwrites the
                    // earlier pair instead of throwing.
                    Categories[categoryEntry.Key] = new System.ValueTuple<string, string>(categoryEntry.Value[global::Resources.StringTable.ResourceString2500()].AsString() ?? global::Resources.StringTable.ResourceString930(), categoryEntry.Value[global::Resources.StringTable.ResourceString960()].AsString() ?? global::Resources.StringTable.ResourceString930());
                }
            }

            // Each mode entry supplies both an item array for Modes and a property object for
            // ModeNames, read from two different keys of the same node.
            foreach (System.Collections.Generic.KeyValuePair<string, Caltania.Foundation.JsonNode> modeEntry in sets[global::Resources.StringTable.ResourceString2900()].Properties) {
                Modes[modeEntry.Key] = (System.Collections.Generic.IReadOnlyList<string>)System.Linq.Enumerable.ToArray<string>(System.Linq.Enumerable.Select<Caltania.Foundation.JsonNode, string>((System.Collections.Generic.IEnumerable<Caltania.Foundation.JsonNode>)modeEntry.Value[global::Resources.StringTable.ResourceString2898()].Items, (System.Func<Caltania.Foundation.JsonNode, string>)((Caltania.Foundation.JsonNode item) => item.AsString() ?? global::Resources.StringTable.ResourceString930())));
                // Enumerable.ToDictionary throws ArgumentException on a repeated key. A mode's
                // name object therefore must not yield the same property name twice.
                ModeNames[modeEntry.Key] = System.Linq.Enumerable.ToDictionary<System.Collections.Generic.KeyValuePair<string, Caltania.Foundation.JsonNode>, string, string>((System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, Caltania.Foundation.JsonNode>>)modeEntry.Value[global::Resources.StringTable.ResourceString2779()].Properties, (System.Func<System.Collections.Generic.KeyValuePair<string, Caltania.Foundation.JsonNode>, string>)((System.Collections.Generic.KeyValuePair<string, Caltania.Foundation.JsonNode> property) => property.Key), (System.Func<System.Collections.Generic.KeyValuePair<string, Caltania.Foundation.JsonNode>, string>)((System.Collections.Generic.KeyValuePair<string, Caltania.Foundation.JsonNode> property) => property.Value.AsString() ?? global::Resources.StringTable.ResourceString930()), (System.Collections.Generic.IEqualityComparer<string>)System.StringComparer.Ordinal);
            }

            // The entity-category map is read from a nested node: first a section of the sets,
            // then a property object inside it.
            foreach (System.Collections.Generic.KeyValuePair<string, Caltania.Foundation.JsonNode> nerEntry in sets[global::Resources.StringTable.ResourceString3084()][global::Resources.StringTable.ResourceString2898()].Properties) {
                NerCategories[nerEntry.Key] = nerEntry.Value.AsString() ?? global::Resources.StringTable.ResourceString930();
            }

            // These names are the rule sets whose patterns BuildRules groups into Rules. Their
            // order decides the category order of the result.
            System.Collections.Generic.List<string> ruleSetNames = System.Linq.Enumerable.ToList<string>(System.Linq.Enumerable.Select<Caltania.Foundation.JsonNode, string>((System.Collections.Generic.IEnumerable<Caltania.Foundation.JsonNode>)sets[global::Resources.StringTable.ResourceString3085()][global::Resources.StringTable.ResourceString1135()].Items, (System.Func<Caltania.Foundation.JsonNode, string>)((Caltania.Foundation.JsonNode item) => item.AsString() ?? global::Resources.StringTable.ResourceString930())));
            // Throws before any pattern is compiled when no rule sets are configured. A scope
            // without rule sets therefore cannot produce a Lexicon.
            if (ruleSetNames.Count == 0) {
                throw new PackException(global::Resources.StringTable.ResourceString3086());
            }
            // Must come after the category loop, because BuildRules throws for any category it
            // cannot find in Categories.
            rules = BuildRules(ruleSetNames);
            // QualifyName captures this local. It has to be assigned here, before the first
            // QualifyName call below, or the constructor would not compile.
            Caltania.Foundation.JsonNode ruleNode = sets[global::Resources.StringTable.ResourceString3085()][global::Resources.StringTable.ResourceString2904()];
            // The pattern name is looked up in ruleNode first. If that lookup has no string, the
            // name is built as scope, then a separator string, then the key: for scope S and key K
            // the result is S, the separator and K joined in that order. The name is then resolved
            // through pack.Pattern and compiled.
            primaryPattern = CompilePattern(QualifyName(global::Resources.StringTable.ResourceString3087()));
            secondaryPattern = CompilePattern(QualifyName(global::Resources.StringTable.ResourceString3088()));
            tertiaryPattern = CompilePattern(QualifyName(global::Resources.StringTable.ResourceString3089()));
            // Every pattern in this block uses the same section and a different key. CompileRegex
            // passes no substitution map, so each pattern compiles exactly as stored.
            addressPattern = CompileRegex(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3091());
            phonePattern = CompileRegex(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3092());
            emailPattern = CompileRegex(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3093());
            cardPattern = CompileRegex(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3094());
            accountPattern = CompileRegex(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3095());
            idPattern = CompileRegex(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3096());
            taxPattern = CompileRegex(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3097());
            // Terms are lowercased with TextHelpers.ToLower before entering an ordinal set. Any
            // lookup against KnownTerms must lowercase its input the same way, or mixed-case text
            // will miss.
            knownTerms = ToHashSet(System.Linq.Enumerable.Select<string, string>((System.Collections.Generic.IEnumerable<string>)GetWords(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3098()), (System.Func<string, string>)global::Obligations.Spans.TextHelpers.ToLower));
            // Unlike knownTerms, these words are stored without lowercasing. Lookups against
            // ExcludedTerms are therefore exact and case-sensitive.
            excludedTerms = ToHashSet((System.Collections.Generic.IEnumerable<string>)GetWords(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3099()));
            // Kept as a list rather than a set, so the configured order and any duplicates
            // survive.
            orderedTerms = GetWords(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3100());
            datePattern = CompileRegex(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3101());
            urlPattern = CompileRegex(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString1040());
            ipPattern = CompileRegex(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3102());
            macPattern = CompileRegex(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3103());
            zipPattern = CompileRegex(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3104());
            passportPattern = CompileRegex(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3105());
            licensePattern = CompileRegex(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3106());
            vehiclePattern = CompileRegex(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3107());
            blockedWords = ToHashSet((System.Collections.Generic.IEnumerable<string>)GetWords(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3108()));
            bankPattern = CompileRegex(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3109());
            ibanPattern = CompileRegex(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3110());
            swiftPattern = CompileRegex(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3111());
            birthDatePattern = CompileRegex(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3112());
            genderPattern = CompileRegex(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3113());
            nationalityPattern = CompileRegex(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3114());
            ethnicityPattern = CompileRegex(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3115());
            religionPattern = CompileRegex(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3116());
            sensitiveTerms = ToHashSet((System.Collections.Generic.IEnumerable<string>)GetWords(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3117()));
            healthPattern = CompileRegex(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3118());
            biometricPattern = CompileRegex(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3119());
            geoPattern = CompileRegex(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3120());
            financialPattern = CompileRegex(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3121());
            politicalPattern = CompileRegex(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3122());
            unionTerms = ToHashSet((System.Collections.Generic.IEnumerable<string>)GetWords(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3123()));
            minorPattern = CompileRegex(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3124());
            // Read through GetValuePairs. Each configured item contributes its first two elements
            // as an (old, new)-style string pair.
            labelPairs = GetValuePairs(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3125());
            prefix = GetText(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3126());
            suffix = GetText(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3127());
            stopWords = ToHashSet((System.Collections.Generic.IEnumerable<string>)GetWords(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3128()));
            // GetInt reads through pack.IntValue, so how a missing or non-numeric value is handled
            // depends entirely on that method.
            minLength = GetInt(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3129());
            emailDomainPattern = CompileRegex(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3130());
            phoneCountryPattern = CompileRegex(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3131());
            postalPattern = CompileRegex(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3132());
            streetPattern = CompileRegex(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3133());
            cityPattern = CompileRegex(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3134());
            regionPattern = CompileRegex(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3135());
            namePattern = CompileRegex(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3136());
            maxNameParts = GetInt(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3137());
            maxNumberRun = GetInt(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3138());
            lineSeparator = GetText(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3139());
            titlePattern = CompileRegex(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3140());
            honorificPattern = CompileRegex(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3141());
            minDigits = GetInt(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3142());
            placeTerms = ToHashSet((System.Collections.Generic.IEnumerable<string>)GetWords(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3143()));
            // Lowercased like knownTerms, so PersonTerms lookups also need lowercase input.
            personTerms = ToHashSet(System.Linq.Enumerable.Select<string, string>((System.Collections.Generic.IEnumerable<string>)GetWords(global::Resources.StringTable.ResourceString3090(), global::Resources.StringTable.ResourceString3144()), (System.Func<string, string>)global::Obligations.Spans.TextHelpers.ToLower));
            // The next two patterns come from a different section than the block above but still
            // go through the same scope.
            mediaPattern = CompileRegex(global::Resources.StringTable.ResourceString3145(), global::Resources.StringTable.ResourceString3146());
            socialPattern = CompileRegex(global::Resources.StringTable.ResourceString3145(), global::Resources.StringTable.ResourceString3147());
            // This section also feeds GetRegexPattern, which reads a templated entry from it after
            // construction.
            deviceIdPattern = CompileRegex(global::Resources.StringTable.ResourceString2814(), global::Resources.StringTable.ResourceString3148());
            cookiePattern = CompileRegex(global::Resources.StringTable.ResourceString2814(), global::Resources.StringTable.ResourceString3149());
            sessionPattern = CompileRegex(global::Resources.StringTable.ResourceString2814(), global::Resources.StringTable.ResourceString3150());
            locationPattern = CompileRegex(global::Resources.StringTable.ResourceString2814(), global::Resources.StringTable.ResourceString3151());
            coordinatePattern = CompileRegex(global::Resources.StringTable.ResourceString2814(), global::Resources.StringTable.ResourceString3152());
            maxCoordinateDigits = GetInt(global::Resources.StringTable.ResourceString2814(), global::Resources.StringTable.ResourceString3153());
            accountNumberPattern = CompileRegex(global::Resources.StringTable.ResourceString2814(), global::Resources.StringTable.ResourceString3154());
            // Reads an integer from the raw entry behind accountNumberPattern's section and key,
            // using the same integer key that rule entries use elsewhere. When the entry has no
            // integer the length is 0.
            checkDigitLength = pack.Entry(scope, global::Resources.StringTable.ResourceString2814(), global::Resources.StringTable.ResourceString3154())[global::Resources.StringTable.ResourceString959()].AsInt().GetValueOrDefault();
            // pack.Regexes returns compiled patterns together with their source nodes. Only the
            // integer from each node is kept, and it defaults to 0, so the node itself is not
            // retained.
            weightedPatterns = System.Linq.Enumerable.ToArray<System.ValueTuple<PyPattern, int>>(System.Linq.Enumerable.Select<System.ValueTuple<PyPattern, Caltania.Foundation.JsonNode>, System.ValueTuple<PyPattern, int>>((System.Collections.Generic.IEnumerable<System.ValueTuple<PyPattern, Caltania.Foundation.JsonNode>>)pack.Regexes(scope, global::Resources.StringTable.ResourceString3155(), global::Resources.StringTable.ResourceString2904()), (System.Func<System.ValueTuple<PyPattern, Caltania.Foundation.JsonNode>, System.ValueTuple<PyPattern, int>>)((System.ValueTuple<PyPattern, Caltania.Foundation.JsonNode> r) => new System.ValueTuple<PyPattern, int>(r.Item1, r.Item2[global::Resources.StringTable.ResourceString959()].AsInt().GetValueOrDefault()))));
            // Raw rule node for the key section. The length and offset lists below are read
            // straight from it rather than through GetInt, because they sit nested under each
            // pattern's own key.
            Caltania.Foundation.JsonNode keyRules = pack.Rules(scope)[global::Resources.StringTable.ResourceString3156()];
            keyPattern = CompileRegex(global::Resources.StringTable.ResourceString3156(), global::Resources.StringTable.ResourceString2810());
            // Taken from the sub-node of the same key that keyPattern was compiled from, so the
            // pattern and its length stay tied to one entry.
            keyLength = keyRules[global::Resources.StringTable.ResourceString2810()][global::Resources.StringTable.ResourceString959()].AsInt().GetValueOrDefault();
            // ToIntArray turns each array item into an int, with 0 for a non-integer item. For
            // example, an array holding a number, a string and another number becomes that number,
            // 0 and the other number.
            keyOffsets = ToIntArray(keyRules[global::Resources.StringTable.ResourceString2810()][global::Resources.StringTable.ResourceString3157()]);
            tokenPattern = CompileRegex(global::Resources.StringTable.ResourceString3156(), global::Resources.StringTable.ResourceString3158());
            // Uses the offset key read for keyOffsets, but under the token pattern's entry.
            tokenOffsets = ToIntArray(keyRules[global::Resources.StringTable.ResourceString3158()][global::Resources.StringTable.ResourceString3157()]);
            secretPattern = CompileRegex(global::Resources.StringTable.ResourceString3156(), global::Resources.StringTable.ResourceString3159());
            // Unlike keyLength, this value comes through GetInt from its own key in the section,
            // not from the pattern's entry.
            secretLength = GetInt(global::Resources.StringTable.ResourceString3156(), global::Resources.StringTable.ResourceString3160());
            // Every scoped value reads from the section resolved at the top of the constructor, so
            // renaming that section in the pack's indirection table redirects all of them
            // together.
            scopedPrimaryPattern = CompileRegex(scopedSection, global::Resources.StringTable.ResourceString1040());
            scopedSecondaryPattern = CompileRegex(scopedSection, global::Resources.StringTable.ResourceString3161());
            scopedTertiaryPattern = CompileRegex(scopedSection, global::Resources.StringTable.ResourceString3162());
            scopedAddressPattern = CompileRegex(scopedSection, global::Resources.StringTable.ResourceString3163());
            scopedPhonePattern = CompileRegex(scopedSection, global::Resources.StringTable.ResourceString3164());
            scopedEmailPattern = CompileRegex(scopedSection, global::Resources.StringTable.ResourceString3165());
            scopedCardPattern = CompileRegex(scopedSection, global::Resources.StringTable.ResourceString3166());
            scopedAccountPattern = CompileRegex(scopedSection, global::Resources.StringTable.ResourceString3167());
            scopedIdPattern = CompileRegex(scopedSection, global::Resources.StringTable.ResourceString3168());
            // The texts and integers in the scoped section are read as stored, with no
            // normalization.
            scopedPrefix = GetText(scopedSection, global::Resources.StringTable.ResourceString3169());
            scopedMinLength = GetInt(scopedSection, global::Resources.StringTable.ResourceString3170());
            scopedSuffix = GetText(scopedSection, global::Resources.StringTable.ResourceString3171());
            scopedSeparator = GetText(scopedSection, global::Resources.StringTable.ResourceString3172());
            scopedMaxDigits = GetInt(scopedSection, global::Resources.StringTable.ResourceString3173());
            scopedLabel = GetText(scopedSection, global::Resources.StringTable.ResourceString3174());
            scopedTitle = GetText(scopedSection, global::Resources.StringTable.ResourceString3175());
            // Must run before regionalTerms is built. The replacement lambda reads
            // ReplacementPairs, and a still-unassigned null list would make ReplaceAll's foreach
            // throw.
            replacementPairs = GetValuePairs(regionalSection, global::Resources.StringTable.ResourceString953());
            regionalPattern = CompileRegex(regionalSection, global::Resources.StringTable.ResourceString1040());
            regionalAltPattern = CompileRegex(regionalSection, global::Resources.StringTable.ResourceString3176());
            regionalMinLength = GetInt(regionalSection, global::Resources.StringTable.ResourceString3177());
            // Each regional word passes through ReplaceAll before entering the set. Callers must
            // normalize their input with the same pairs to find a match. ToHashSet enumerates
            // immediately, so the pairs are applied now, not at lookup time.
            regionalTerms = ToHashSet(System.Linq.Enumerable.Select<string, string>((System.Collections.Generic.IEnumerable<string>)GetWords(regionalSection, global::Resources.StringTable.ResourceString945()), new System.Func<string, string>((string x) => ReplaceAll(x, ReplacementPairs))));
            localePattern = CompileRegex(global::Resources.StringTable.ResourceString3178(), global::Resources.StringTable.ResourceString3179());
            localeAltPattern = CompileRegex(global::Resources.StringTable.ResourceString3178(), global::Resources.StringTable.ResourceString3180());
            localeThirdPattern = CompileRegex(global::Resources.StringTable.ResourceString3178(), global::Resources.StringTable.ResourceString3181());
            localeFourthPattern = CompileRegex(global::Resources.StringTable.ResourceString3178(), global::Resources.StringTable.ResourceString3182());
            // A missing document name falls back to the scope itself.
            string documentName = pack.Rules(scope)[global::Resources.StringTable.ResourceString1078()].AsString() ?? scope;
            // The document name is wrapped in a fixed prefix and suffix from the string table
            // before pack.Doc loads it. The TermMatcher receives both the pack and that document.
            ruleDocument = new Obligations.Spans.TermMatcher(pack, pack.Doc(string.Concat(global::Resources.StringTable.ResourceString3183(), documentName, global::Resources.StringTable.ResourceString891())));
            localeTerms = ToHashSet((System.Collections.Generic.IEnumerable<string>)GetWords(global::Resources.StringTable.ResourceString3178(), global::Resources.StringTable.ResourceString3184()));
            networkPattern = CompileRegex(global::Resources.StringTable.ResourceString3185(), global::Resources.StringTable.ResourceString1040());
            networkAltPattern = CompileRegex(global::Resources.StringTable.ResourceString3185(), global::Resources.StringTable.ResourceString3186());
            networkThirdPattern = CompileRegex(global::Resources.StringTable.ResourceString3185(), global::Resources.StringTable.ResourceString3187());
            networkFourthPattern = CompileRegex(global::Resources.StringTable.ResourceString3185(), global::Resources.StringTable.ResourceString3188());
            networkFifthPattern = CompileRegex(global::Resources.StringTable.ResourceString3185(), global::Resources.StringTable.ResourceString3189());
            // A set for membership tests. The next line reads another word list kept as an ordered
            // list.
            networkTerms = ToHashSet((System.Collections.Generic.IEnumerable<string>)GetWords(global::Resources.StringTable.ResourceString3185(), global::Resources.StringTable.ResourceString3190()));
            networkWords = GetWords(global::Resources.StringTable.ResourceString3185(), global::Resources.StringTable.ResourceString3191());
            networkMinA = GetInt(global::Resources.StringTable.ResourceString3185(), global::Resources.StringTable.ResourceString3192());
            networkMinB = GetInt(global::Resources.StringTable.ResourceString3185(), global::Resources.StringTable.ResourceString3193());
            networkMinC = GetInt(global::Resources.StringTable.ResourceString3185(), global::Resources.StringTable.ResourceString3194());
            networkMinD = GetInt(global::Resources.StringTable.ResourceString3185(), global::Resources.StringTable.ResourceString3195());
            vaultPrefix = GetText(global::Resources.StringTable.ResourceString3196(), global::Resources.StringTable.ResourceString3197());
            vaultSuffix = GetText(global::Resources.StringTable.ResourceString3196(), global::Resources.StringTable.ResourceString3198());
            vaultPattern = CompileRegex(global::Resources.StringTable.ResourceString3196(), global::Resources.StringTable.ResourceString3199());
            vaultAltPattern = CompileRegex(global::Resources.StringTable.ResourceString3196(), global::Resources.StringTable.ResourceString3200());
            vaultThirdPattern = CompileRegex(global::Resources.StringTable.ResourceString3196(), global::Resources.StringTable.ResourceString3201());
            vaultFourthPattern = CompileRegex(global::Resources.StringTable.ResourceString3196(), global::Resources.StringTable.ResourceString3202());
            vaultFifthPattern = CompileRegex(global::Resources.StringTable.ResourceString3196(), global::Resources.StringTable.ResourceString3203());
            vaultLabel = GetText(global::Resources.StringTable.ResourceString3196(), global::Resources.StringTable.ResourceString3204());
            vaultTitle = GetText(global::Resources.StringTable.ResourceString3196(), global::Resources.StringTable.ResourceString3205());
            vaultSeparator = GetText(global::Resources.StringTable.ResourceString3196(), global::Resources.StringTable.ResourceString3206());
            vaultWords = GetWords(global::Resources.StringTable.ResourceString3196(), global::Resources.StringTable.ResourceString3207());
            // When the sets give no explicit name, the entries set name is built from the scope
            // upper-cased with ToUpperInvariant plus a fixed suffix. For example, scope "eu"
            // becomes "EU" followed by that suffix.
            string entriesSetName = sets[global::Resources.StringTable.ResourceString3085()][global::Resources.StringTable.ResourceString3208()].AsString() ?? string.Concat(scope.ToUpperInvariant(), global::Resources.StringTable.ResourceString3209());
            // Each item pairs a pattern's JSON node with its source text. Both are handed to
            // pack.Compile together.
            foreach (System.ValueTuple<Caltania.Foundation.JsonNode, string> patternItem in pack.SetPatterns(entriesSetName)) {
                Caltania.Foundation.JsonNode patternNode = patternItem.Item1;
                string patternSource = patternItem.Item2;
                // A null or empty check name means no check. The rule then carries null instead of
                // a DigitCheck, as decided in the next statement.
                string checkName = patternNode[global::Resources.StringTable.ResourceString2911()].AsString();
                // The rule name falls back from one node key to a second key and then to the
                // fallback text. The integer defaults to 0 when absent. pack.Check is called only
                // for a non-empty check name.
                PatternEntries().Add(new Obligations.Spans.PatternRule(patternNode[global::Resources.StringTable.ResourceString1209()].AsString() ?? patternNode[global::Resources.StringTable.ResourceString990()].AsString() ?? global::Resources.StringTable.ResourceString930(), patternNode[global::Resources.StringTable.ResourceString2670()].AsString() ?? global::Resources.StringTable.ResourceString930(), pack.Compile(patternNode, patternSource, null), patternNode[global::Resources.StringTable.ResourceString959()].AsInt().GetValueOrDefault(), string.IsNullOrEmpty(checkName) ? null : pack.Check(checkName)));
            }
            // Read from a section whose name is the same string table entry that keyed the entries
            // set name above.
            patternMinLength = GetInt(global::Resources.StringTable.ResourceString3208(), global::Resources.StringTable.ResourceString3210());
            // Walks every country entry's list of set names and registers the sets usable as digit
            // checks. A set listed under several countries is compiled only once.
            foreach (System.Collections.Generic.KeyValuePair<string, Caltania.Foundation.JsonNode> countryEntry in sets[global::Resources.StringTable.ResourceString756()].Properties) {
                foreach (Caltania.Foundation.JsonNode setNode in countryEntry.Value[global::Resources.StringTable.ResourceString1135()].Items) {
                    string setName = setNode.AsString() ?? global::Resources.StringTable.ResourceString930();
                    // The first country that successfully registers a set wins. Later occurrences
                    // of the same name are skipped without re-reading.
                    if (!DigitChecks.ContainsKey(setName)) {
                        // A set is registered only when, for each of its scopes, the pack holds a
                        // document named by the prefix, the scope and the suffix. Enumerable.All
                        // returns true for an empty sequence, so a set with no scopes passes. A
                        // set that fails is skipped without error and is tested again if a later
                        // country lists it.
                        if (System.Linq.Enumerable.All<string>((System.Collections.Generic.IEnumerable<string>)pack.SetScopes(setName), (string x) => pack.Has(global::Resources.StringTable.ResourceString2933() + x + global::Resources.StringTable.ResourceString891()))) {
                            System.Collections.Generic.IReadOnlyList<System.ValueTuple<Caltania.Foundation.JsonNode, string>> candidates = pack.SetPatterns(setName);
                            // A digit-check set must define exactly one pattern. Zero patterns or
                            // several patterns both throw a PackException naming the set.
                            if (candidates.Count != 1) {
                                throw new PackException(string.Concat(global::Resources.StringTable.ResourceString3211(), setName, global::Resources.StringTable.ResourceString3212()));
                            }
                            System.ValueTuple<Caltania.Foundation.JsonNode, string> candidate = candidates[0];
                            Caltania.Foundation.JsonNode customNode = candidate.Item1;
                            string customSource = candidate.Item2;
                            // Unlike pattern entries above, a digit-check pattern without a check
                            // name is an error, and the exception message includes the set name.
                            string customCheck = customNode[global::Resources.StringTable.ResourceString2911()].AsString() ?? throw new PackException(string.Concat(setName, global::Resources.StringTable.ResourceString3213()));
                            // The compiled pattern and the resolved check are stored as one pair,
                            // so callers get both from a single lookup.
                            DigitChecks[setName] = new System.ValueTuple<PyPattern, Caltania.Privacy.Packs.DigitCheck>(pack.Compile(customNode, customSource, null), pack.Check(customCheck));
                        }
                    }
                }
            }

            // These three integers come from the section whose presence as a map Build uses to
            // pick a default scope, so any scope Build chooses has this section.
            digitMinA = GetInt(global::Resources.StringTable.ResourceString3214(), global::Resources.StringTable.ResourceString3215());
            digitMinB = GetInt(global::Resources.StringTable.ResourceString3214(), global::Resources.StringTable.ResourceString3216());
            digitMinC = GetInt(global::Resources.StringTable.ResourceString3214(), global::Resources.StringTable.ResourceString3217());

            // Looks the key up inside a nested indirection node of the sets. The key itself is
            // returned when no string is stored there.
            string ResolveSection(string key) {
                return sets[global::Resources.StringTable.ResourceString3085()][global::Resources.StringTable.ResourceString1174()][key].AsString() ?? key;
            }

            // Prefers an explicit pattern name from ruleNode and otherwise builds one as scope
            // plus separator plus key.
            string QualifyName(string key) {
                return ruleNode[key].AsString() ?? scope + global::Resources.StringTable.ResourceString730() + key;
            }

            // Resolves a pattern by its full name through pack.Pattern. Unlike CompileRegex, it
            // does not go through scope and section.
            PyPattern CompilePattern(string patternName) {
                System.ValueTuple<Caltania.Foundation.JsonNode, string> found = pack.Pattern(patternName);
                Caltania.Foundation.JsonNode foundNode = found.Item1;
                string foundSource = found.Item2;
                return pack.Compile(foundNode, foundSource, null);
            }

            // Every section/key regex in the constructor passes through here with the current
            // scope and no substitution map.
            PyPattern CompileRegex(string section, string key) {
                return pack.Regex(scope, section, key, null);
            }

            // Returns the pack's word list for the scope, section and key. Callers decide whether
            // to keep it as a list or wrap it in an ordinal set.
            System.Collections.Generic.IReadOnlyList<string> GetWords(string section, string key) {
                return pack.Words(scope, section, key);
            }

            // A thin wrapper that fixes the scope argument. Validation of the stored value is left
            // to pack.IntValue.
            int GetInt(string section, string key) {
                return pack.IntValue(scope, section, key);
            }

            // A thin wrapper over pack.TextValue with the scope fixed.
            string GetText(string section, string key) {
                return pack.TextValue(scope, section, key);
            }

            // Reads an array of small arrays and keeps elements 0 and 1 of each as a string pair,
            // with null elements replaced by the fallback text. Any elements beyond the second are
            // ignored.
            System.Collections.Generic.IReadOnlyList<System.ValueTuple<string, string>> GetValuePairs(string section, string key) {
                return System.Linq.Enumerable.ToArray<System.ValueTuple<string, string>>(System.Linq.Enumerable.Select<Caltania.Foundation.JsonNode, System.ValueTuple<string, string>>((System.Collections.Generic.IEnumerable<Caltania.Foundation.JsonNode>)pack.Value(scope, section, key).Items, (System.Func<Caltania.Foundation.JsonNode, System.ValueTuple<string, string>>)((Caltania.Foundation.JsonNode item) => new System.ValueTuple<string, string>(item.Items[0].AsString() ?? global::Resources.StringTable.ResourceString930(), item.Items[1].AsString() ?? global::Resources.StringTable.ResourceString930()))));
            }
        }
        /// <summary>
        /// The same pack instance the Lexicon was built from. BuildRules, CompileRules and the
        /// pattern helpers read through it.
        /// </summary>
        public EnginePack Pack => pack;
        public string Scope => scope;
        /// <summary>
        /// Returns the live dictionary. Entries added or removed by a caller change what later
        /// BuildRules-style lookups and other users see.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, System.ValueTuple<string, string>> Categories {
            get => categories;
        }
        public System.Collections.Generic.Dictionary<string, System.Collections.Generic.IReadOnlyList<string>> Modes => modes;
        public System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, string>> ModeNames => modeNames;
        public System.Collections.Generic.Dictionary<string, string> NerCategories => nerCategories;
        /// <summary>
        /// The rules array is built once. Callers receive the same array instance on each access.
        /// </summary>
        public System.Collections.Generic.IReadOnlyList<CompiledRule> Rules => rules;
        /// <summary>
        /// Most accessors are methods returning the stored field. A few below are properties
        /// instead, so call sites must match each form.
        /// </summary>
        internal PyPattern PrimaryPattern() => primaryPattern;
        internal PyPattern SecondaryPattern() => secondaryPattern;
        internal PyPattern TertiaryPattern() => tertiaryPattern;
        internal PyPattern AddressPattern() => addressPattern;
        internal PyPattern PhonePattern() => phonePattern;
        internal PyPattern EmailPattern() => emailPattern;
        internal PyPattern CardPattern() => cardPattern;
        internal PyPattern AccountPattern() => accountPattern;
        internal PyPattern IdPattern() => idPattern;
        internal PyPattern TaxPattern() => taxPattern;
        /// <summary>
        /// Holds lowercased entries. Lowercase the probe with TextHelpers.ToLower before calling
        /// Contains.
        /// </summary>
        internal System.Collections.Generic.HashSet<string> KnownTerms() => knownTerms;
        /// <summary>
        /// Entries are stored as configured, so probes are compared case-sensitively.
        /// </summary>
        internal System.Collections.Generic.HashSet<string> ExcludedTerms() => excludedTerms;
        internal System.Collections.Generic.IReadOnlyList<string> OrderedTerms() => orderedTerms;
        internal PyPattern DatePattern() => datePattern;
        internal PyPattern UrlPattern() => urlPattern;
        internal PyPattern IpPattern() => ipPattern;
        internal PyPattern MacPattern() => macPattern;
        internal PyPattern ZipPattern() => zipPattern;
        internal PyPattern PassportPattern() => passportPattern;
        internal PyPattern LicensePattern() => licensePattern;
        internal PyPattern VehiclePattern() => vehiclePattern;
        internal System.Collections.Generic.HashSet<string> BlockedWords() => blockedWords;
        internal PyPattern BankPattern() => bankPattern;
        internal PyPattern IbanPattern() => ibanPattern;
        internal PyPattern SwiftPattern() => swiftPattern;
        internal PyPattern BirthDatePattern() => birthDatePattern;
        internal PyPattern GenderPattern() => genderPattern;
        internal PyPattern NationalityPattern() => nationalityPattern;
        internal PyPattern EthnicityPattern() => ethnicityPattern;
        internal PyPattern ReligionPattern() => religionPattern;
        internal System.Collections.Generic.HashSet<string> SensitiveTerms() => sensitiveTerms;
        internal PyPattern HealthPattern() => healthPattern;
        internal PyPattern BiometricPattern() => biometricPattern;
        internal PyPattern GeoPattern() => geoPattern;
        internal PyPattern FinancialPattern() => financialPattern;
        internal PyPattern PoliticalPattern() => politicalPattern;
        internal System.Collections.Generic.HashSet<string> UnionTerms() => unionTerms;
        internal PyPattern MinorPattern() => minorPattern;
        /// <summary>
        /// A property rather than a method, unlike most neighbouring accessors.
        /// </summary>
        internal System.Collections.Generic.IReadOnlyList<System.ValueTuple<string, string>> LabelPairs => labelPairs;
        internal string Prefix() => prefix;
        internal string Suffix() => suffix;
        internal System.Collections.Generic.HashSet<string> StopWords() => stopWords;
        internal int MinLength() => minLength;
        internal PyPattern EmailDomainPattern() => emailDomainPattern;
        internal PyPattern PhoneCountryPattern() => phoneCountryPattern;
        internal PyPattern PostalPattern() => postalPattern;
        internal PyPattern StreetPattern() => streetPattern;
        internal PyPattern CityPattern() => cityPattern;
        internal PyPattern RegionPattern() => regionPattern;
        internal PyPattern NamePattern() => namePattern;
        internal int MaxNameParts() => maxNameParts;
        internal int MaxNumberRun() => maxNumberRun;
        internal string LineSeparator() => lineSeparator;
        internal PyPattern TitlePattern() => titlePattern;
        internal PyPattern HonorificPattern() => honorificPattern;
        internal int MinDigits() => minDigits;
        internal System.Collections.Generic.HashSet<string> PlaceTerms() => placeTerms;
        internal System.Collections.Generic.HashSet<string> PersonTerms() => personTerms;
        internal PyPattern MediaPattern() => mediaPattern;
        internal PyPattern SocialPattern() => socialPattern;
        internal PyPattern DeviceIdPattern() => deviceIdPattern;
        internal PyPattern CookiePattern() => cookiePattern;
        internal PyPattern SessionPattern() => sessionPattern;
        internal PyPattern LocationPattern() => locationPattern;
        internal PyPattern CoordinatePattern() => coordinatePattern;
        internal int MaxCoordinateDigits() => maxCoordinateDigits;
        internal PyPattern AccountNumberPattern() => accountNumberPattern;
        internal int CheckDigitLength() => checkDigitLength;
        /// <summary>
        /// Pairs keep the order returned by pack.Regexes. The integer is 0 wherever the entry had
        /// none.
        /// </summary>
        internal System.Collections.Generic.IReadOnlyList<System.ValueTuple<PyPattern, int>> WeightedPatterns => weightedPatterns;
        internal PyPattern KeyPattern() => keyPattern;
        internal int KeyLength() => keyLength;
        internal System.Collections.Generic.IReadOnlyList<int> KeyOffsets() => keyOffsets;
        internal PyPattern TokenPattern() => tokenPattern;
        internal System.Collections.Generic.IReadOnlyList<int> TokenOffsets() => tokenOffsets;
        internal PyPattern SecretPattern() => secretPattern;
        internal int SecretLength() => secretLength;
        internal PyPattern ScopedPrimaryPattern() => scopedPrimaryPattern;
        internal PyPattern ScopedSecondaryPattern() => scopedSecondaryPattern;
        internal PyPattern ScopedTertiaryPattern() => scopedTertiaryPattern;
        internal PyPattern ScopedAddressPattern() => scopedAddressPattern;
        internal PyPattern ScopedPhonePattern() => scopedPhonePattern;
        internal PyPattern ScopedEmailPattern() => scopedEmailPattern;
        internal PyPattern ScopedCardPattern() => scopedCardPattern;
        internal PyPattern ScopedAccountPattern() => scopedAccountPattern;
        internal PyPattern ScopedIdPattern() => scopedIdPattern;
        internal string ScopedPrefix() => scopedPrefix;
        internal int ScopedMinLength() => scopedMinLength;
        internal string ScopedSuffix() => scopedSuffix;
        internal string ScopedSeparator() => scopedSeparator;
        internal int ScopedMaxDigits() => scopedMaxDigits;
        internal string ScopedLabel() => scopedLabel;
        internal string ScopedTitle() => scopedTitle;
        /// <summary>
        /// The same pairs that normalized RegionalTerms. Apply them to input with ReplaceAll before
        /// probing that set.
        /// </summary>
        internal System.Collections.Generic.IReadOnlyList<System.ValueTuple<string, string>> ReplacementPairs => replacementPairs;
        internal PyPattern RegionalPattern() => regionalPattern;
        internal PyPattern RegionalAltPattern() => regionalAltPattern;
        internal int RegionalMinLength() => regionalMinLength;
        /// <summary>
        /// Contains words already rewritten by ReplacementPairs.
        /// </summary>
        internal System.Collections.Generic.HashSet<string> RegionalTerms() => regionalTerms;
        internal PyPattern LocalePattern() => localePattern;
        internal PyPattern LocaleAltPattern() => localeAltPattern;
        internal PyPattern LocaleThirdPattern() => localeThirdPattern;
        internal PyPattern LocaleFourthPattern() => localeFourthPattern;
        /// <summary>
        /// Built once per Lexicon from the document named in the scope's rules.
        /// </summary>
        internal Obligations.Spans.TermMatcher RuleDocument() => ruleDocument;
        internal System.Collections.Generic.HashSet<string> LocaleTerms() => localeTerms;
        internal PyPattern NetworkPattern() => networkPattern;
        internal PyPattern NetworkAltPattern() => networkAltPattern;
        internal PyPattern NetworkThirdPattern() => networkThirdPattern;
        internal PyPattern NetworkFourthPattern() => networkFourthPattern;
        internal PyPattern NetworkFifthPattern() => networkFifthPattern;
        internal System.Collections.Generic.HashSet<string> NetworkTerms() => networkTerms;
        internal System.Collections.Generic.IReadOnlyList<string> NetworkWords() => networkWords;
        internal int NetworkMinA() => networkMinA;
        internal int NetworkMinB() => networkMinB;
        internal int NetworkMinC() => networkMinC;
        internal int NetworkMinD() => networkMinD;
        internal string VaultPrefix() => vaultPrefix;
        internal string VaultSuffix() => vaultSuffix;
        internal PyPattern VaultPattern() => vaultPattern;
        internal PyPattern VaultAltPattern() => vaultAltPattern;
        internal PyPattern VaultThirdPattern() => vaultThirdPattern;
        internal PyPattern VaultFourthPattern() => vaultFourthPattern;
        internal PyPattern VaultFifthPattern() => vaultFifthPattern;
        internal string VaultLabel() => vaultLabel;
        internal string VaultTitle() => vaultTitle;
        internal string VaultSeparator() => vaultSeparator;
        internal System.Collections.Generic.IReadOnlyList<string> VaultWords() => vaultWords;
        /// <summary>
        /// Returns the live list the constructor filled. Additions by a caller persist for all
        /// users.
        /// </summary>
        internal System.Collections.Generic.List<Obligations.Spans.PatternRule> PatternEntries() => patternEntries;
        internal int PatternMinLength() => patternMinLength;
        /// <summary>
        /// Keys are set names from the country lists. CompileRules returns names drawn from those
        /// same lists for one country.
        /// </summary>
        internal System.Collections.Generic.Dictionary<string, System.ValueTuple<PyPattern, Caltania.Privacy.Packs.DigitCheck>> DigitChecks => digitChecks;
        internal int DigitMinA() => digitMinA;
        internal int DigitMinB() => digitMinB;
        internal int DigitMinC() => digitMinC;
        /// <summary>
        /// The public way to create a Lexicon. A null pack throws ArgumentNullException before
        /// anything is read.
        /// </summary>
        public static Lexicon Build(EnginePack pack, string scope = null) { if (pack == null) {
                throw new System.ArgumentNullException(global::Resources.StringTable.ResourceString2520());
            }
            // Only a null scope triggers discovery. Any non-null value, including an empty string,
            // is passed through unchecked.
            if (scope == null) {
                // Picks the first scope, in pack.Scopes() order, whose rules hold a map under the
                // same section key that the constructor reads the three digit integers from. A
                // PackException is thrown if no scope qualifies.
                scope = System.Linq.Enumerable.FirstOrDefault<string>((System.Collections.Generic.IEnumerable<string>)pack.Scopes(), new System.Func<string, bool>((string x) => pack.Rules(x)[global::Resources.StringTable.ResourceString3214()].Kind == Caltania.Foundation.JsonKind.Map)) ?? throw new PackException(global::Resources.StringTable.ResourceString3218());
            }
            return new Lexicon(pack, scope);
        }

        /// <summary>
        /// Applies the pairs in order, each one to the result of the previous one. With pairs
        /// ("a","b") then ("b","c"), the text "ab" becomes "bb" and then "cc". string.Replace
        /// throws ArgumentException for an empty old value, so no pair may have an empty first
        /// element.
        /// </summary>
        internal static string ReplaceAll(string text, System.Collections.Generic.IReadOnlyList<System.ValueTuple<string, string>> pairs) {
            foreach (System.ValueTuple<string, string> pair in pairs) {
                string oldValue = pair.Item1;
                string newValue = pair.Item2;
                // string.Replace is ordinal and replaces every occurrence. Overlapping matches are
                // handled left to right without re-scanning replaced text.
                text = text.Replace(oldValue, newValue);
            }
            return text;
        }

        /// <summary>
        /// Returns the set names listed for a country rather than compiled rules. A null or empty
        /// country gives an empty array without touching the pack.
        /// </summary>
        internal System.Collections.Generic.IReadOnlyList<string> CompileRules(string country) { if (string.IsNullOrEmpty(country)) {
                return System.Array.Empty<string>();
            }
            // The country is upper-cased with ToUpperInvariant before lookup, so "de" and "DE"
            // reach the same entry. Items without a string value become the fallback text.
            return System.Linq.Enumerable.ToArray<string>(System.Linq.Enumerable.Select<Caltania.Foundation.JsonNode, string>((System.Collections.Generic.IEnumerable<Caltania.Foundation.JsonNode>)Pack.Sets[global::Resources.StringTable.ResourceString756()][country.ToUpperInvariant()][global::Resources.StringTable.ResourceString1135()].Items, (System.Func<Caltania.Foundation.JsonNode, string>)((Caltania.Foundation.JsonNode item) => item.AsString() ?? global::Resources.StringTable.ResourceString930())));
        }
        /// <summary>
        /// Escapes the text with TextHelpers.EscapeSpecialChars and substitutes it into a templated
        /// regex entry, so the text is matched as plain characters. Each call compiles a new
        /// pattern, and nothing here caches the result.
        /// </summary>
        internal PyPattern GetRegexPattern(string text) { return Pack.Regex(Scope, global::Resources.StringTable.ResourceString2814(), global::Resources.StringTable.ResourceString3219(), new System.Collections.Generic.Dictionary<string, string>((System.Collections.Generic.IEqualityComparer<string>)System.StringComparer.Ordinal){[global::Resources.StringTable.ResourceString3220()] = global::Obligations.Spans.TextHelpers.EscapeSpecialChars(text)}); }

        /// <summary>
        /// Substitutes the text unchanged into a different templated entry under the same
        /// placeholder key. Any regex metacharacters in the text take effect as syntax. Each call
        /// also compiles afresh.
        /// </summary>
        internal PyPattern GetLiteralPattern(string text) { return Pack.Regex(Scope, global::Resources.StringTable.ResourceString3156(), global::Resources.StringTable.ResourceString3221(), new System.Collections.Generic.Dictionary<string, string>((System.Collections.Generic.IEqualityComparer<string>)System.StringComparer.Ordinal){[global::Resources.StringTable.ResourceString3220()] = text}); }

        /// <summary>
        /// Groups the patterns of the named sets by category, keeping the first-seen order of
        /// categories. It turns each group into one CompiledRule with parallel arrays, where index
        /// i in each array describes the same pattern. For example, set A with p1 in category X and
        /// p2 in category Y, followed by set B with p3 in X, yields categories in the order X, Y,
        /// with X holding p1, p3 and Y holding p2.
        /// </summary>
        private CompiledRule[] BuildRules(System.Collections.Generic.IReadOnlyList<string> names) { System.Collections.Generic.List<string> order = new System.Collections.Generic.List<string>();
            System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<System.ValueTuple<string, string, int, PyPattern>>> buckets = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<System.ValueTuple<string, string, int, PyPattern>>>((System.Collections.Generic.IEqualityComparer<string>)System.StringComparer.Ordinal);
            // Sets are processed in the order given, and patterns within each set in
            // pack.SetPatterns order. That combined order becomes the order inside each group.
            foreach (string setName in names) {
                foreach (System.ValueTuple<Caltania.Foundation.JsonNode, string> item in Pack.SetPatterns(setName)) {
                    Caltania.Foundation.JsonNode node = item.Item1;
                    string source = item.Item2;
                    // A pattern without a category string lands in the group keyed by the fallback
                    // text, and that key must then exist in Categories.
                    string category = node[global::Resources.StringTable.ResourceString2670()].AsString() ?? global::Resources.StringTable.ResourceString930();
                    System.Collections.Generic.List<System.ValueTuple<string, string, int, PyPattern>> list;
                    // The first sighting of a category creates its bucket and records its position
                    // in order. Later patterns only append to the existing bucket.
                    if (!buckets.TryGetValue(category, out list)) {
                        list = new System.Collections.Generic.List<System.ValueTuple<string, string, int, PyPattern>>();
                        buckets[category] = list;
                        order.Add(category);
                    }
                    // Every pattern is compiled here, before any category is checked, so a compile
                    // failure surfaces before an unknown-category error. The second string falls
                    // back to a different default than the name, and a missing integer becomes 0.
                    list.Add(new System.ValueTuple<string, string, int, PyPattern>(node[global::Resources.StringTable.ResourceString990()].AsString() ?? global::Resources.StringTable.ResourceString930(), node[global::Resources.StringTable.ResourceString910()].AsString() ?? global::Resources.StringTable.ResourceString1400(), node[global::Resources.StringTable.ResourceString959()].AsInt().GetValueOrDefault(), Pack.Compile(node, source, null)));
                }
            }
            // ToArray runs the projection immediately, so an unknown category throws inside
            // BuildRules, not later on first use of Rules.
            return System.Linq.Enumerable.ToArray<CompiledRule>(System.Linq.Enumerable.Select<string, CompiledRule>((System.Collections.Generic.IEnumerable<string>)order, new System.Func<string, CompiledRule>(delegate(string categoryName) { System.ValueTuple<string, string> info;
                    // Each category must have been loaded from the rules' category map as a map
                    // entry. Otherwise a PackException names both the category and the scope.
                    if (!Categories.TryGetValue(categoryName, out info)) {
                        throw new PackException(string.Concat(new string[]{global::Resources.StringTable.ResourceString4105(), categoryName, global::Resources.StringTable.ResourceString4106(), Scope, global::Resources.StringTable.ResourceString891()}));
                    }
                    // The bucket always exists, because order and buckets gain their keys
                    // together.
                    System.Collections.Generic.List<System.ValueTuple<string, string, int, PyPattern>> bucket = buckets[categoryName];
                    // Splits each bucket into four arrays of equal length: patterns, names, second
                    // strings and integers. The category's two strings from Categories are passed
                    // alongside.
                    return new CompiledRule(categoryName, info.Item1, info.Item2, System.Linq.Enumerable.ToArray<PyPattern>(System.Linq.Enumerable.Select<System.ValueTuple<string, string, int, PyPattern>, PyPattern>((System.Collections.Generic.IEnumerable<System.ValueTuple<string, string, int, PyPattern>>)bucket, (System.Func<System.ValueTuple<string, string, int, PyPattern>, PyPattern>)((System.ValueTuple<string, string, int, PyPattern> e) => e.Item4))), System.Linq.Enumerable.ToArray<string>(System.Linq.Enumerable.Select<System.ValueTuple<string, string, int, PyPattern>, string>((System.Collections.Generic.IEnumerable<System.ValueTuple<string, string, int, PyPattern>>)bucket, (System.Func<System.ValueTuple<string, string, int, PyPattern>, string>)((System.ValueTuple<string, string, int, PyPattern> e) => e.Item1))), System.Linq.Enumerable.ToArray<string>(System.Linq.Enumerable.Select<System.ValueTuple<string, string, int, PyPattern>, string>((System.Collections.Generic.IEnumerable<System.ValueTuple<string, string, int, PyPattern>>)bucket, (System.Func<System.ValueTuple<string, string, int, PyPattern>, string>)((System.ValueTuple<string, string, int, PyPattern> e) => e.Item2))), System.Linq.Enumerable.ToArray<int>(System.Linq.Enumerable.Select<System.ValueTuple<string, string, int, PyPattern>, int>((System.Collections.Generic.IEnumerable<System.ValueTuple<string, string, int, PyPattern>>)bucket, (System.Func<System.ValueTuple<string, string, int, PyPattern>, int>)((System.ValueTuple<string, string, int, PyPattern> e) => e.Item3))));
                })));
        } private static int[] ToIntArray(Caltania.Foundation.JsonNode node) { return System.Linq.Enumerable.ToArray<int>(System.Linq.Enumerable.Select<Caltania.Foundation.JsonNode, int>((System.Collections.Generic.IEnumerable<Caltania.Foundation.JsonNode>)node.Items, (System.Func<Caltania.Foundation.JsonNode, int>)((Caltania.Foundation.JsonNode item) => item.AsInt().GetValueOrDefault()))); } internal static System.Collections.Generic.HashSet<string> ToHashSet(System.Collections.Generic.IEnumerable<string> values) { return new System.Collections.Generic.HashSet<string>(values, (System.Collections.Generic.IEqualityComparer<string>)System.StringComparer.Ordinal); }
    }
}
