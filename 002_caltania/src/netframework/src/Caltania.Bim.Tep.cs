/*
 * Reads TEP rule sets from JSON into read-only objects and carries the outcome of a fill run.
 * TepDefinition.Parse hands the text to JsonValue.Parse, and the private constructor reads
 * properties, fallback pairs, group and zone sets, per-family tolerances and list settings, then
 * builds one TepIndicator per item of "indicators". Moscow does the same once, lazily, from an
 * embedded resource. Missing optional keys become empty strings, empty lists or zero tolerances
 * rather than nulls, so lookups need no null checks. TepFillItem and TepFillResult only hold
 * values, and Describe writes a result out as JSON text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Caltania.Bim.Fields.Json;

namespace Caltania.Bim.Tep
{
    /// <summary>
    /// One indicator of a rule set, built only by TepDefinition from one element of the
    /// "indicators" array; every value is fixed at construction.
    /// </summary>
    public sealed class TepIndicator
    {
        /// <summary>
        /// Kind strings an indicator's "kind" value can be compared against; the constructor itself
        /// accepts any non-empty kind.
        /// </summary>
        public const string KindAreaExpected = "area";
        public const string KindCountExpected = "count";
        public const string KindWallReflection = "height";
        public const string KindApartmentCount = "storeys";
        public const string KindTriangleText = "sum";
        public const string KindLabelSet = "list";

        /// <summary>
        /// Reads every key with a default first and validates last, so a missing id, xml or kind
        /// throws only after all other keys have been read; the other string keys fall back to "".
        /// </summary>
        internal TepIndicator(JsonValue json)
        {
            this.id = json.Str("id", "");
            this.xml = json.Str("xml", "");
            this.table = json.Str("table", "");
            this.kind = json.Str("kind", "");
            this.unit = json.Str("unit", "");
            this.toleranceName = json.Str("tolerance", "");
            this.fallback = json.Str("fallback", "");
            this.property = json.Str("property", "");
            JsonValue scaleValue = json["scale"];
            // Scale must be a JSON number to count; a missing or non-numeric "scale" gives 1.0, so
            // scaling is a no-op by default.
            this.scale = ((scaleValue != null && scaleValue.Kind == JsonKind.Number) ? scaleValue.Number : 1.0);
            JsonValue digitsValue = json["digits"];
            // The cast truncates toward zero, so a "digits" of 2.9 becomes 2; a missing or
            // non-numeric value gives 3.
            this.digits = ((digitsValue != null && digitsValue.Kind == JsonKind.Number) ? ((int)digitsValue.Number) : 3);
            List<IReadOnlyList<IReadOnlyList<string>>> list = new List<IReadOnlyList<IReadOnlyList<string>>>();
            // A missing "groups" key yields an empty list rather than null.
            IEnumerable<JsonValue> enumerable = ((json["groups"] != null) ? json["groups"].Items : Array.Empty<JsonValue>());
            foreach (JsonValue group in enumerable)
            {
                // Groups are three levels deep: each group is a list of entries, and each entry is
                // reduced by TextValues to its text items, e.g. [["a","b"],["c",5]] becomes
                // [["a","b"],["c"]].
                list.Add(Enumerable.ToList<IReadOnlyList<string>>(Enumerable.Select<JsonValue, IReadOnlyList<string>>(Enumerable.AsEnumerable<JsonValue>(group.Items), (JsonValue p) => TepIndicator.TextValues(p))));
            }
            this.groups = list;
            this.labels = TepIndicator.TextValues(json["labels"]);
            // Id, xml and kind are required; an empty string counts as missing because Str was
            // given "" as the default.
            if (this.id.Length == 0 || this.xml.Length == 0 || this.kind.Length == 0)
                throw new FormatException("TEP-gostergesi id/xml/kind ister");
        }

        public string Id {
            get {
                return this.id;
            }
        }

        public string Xml {
            get {
                return this.xml;
            }
        }

        public string Table {
            get {
                return this.table;
            }
        }

        public string Kind {
            get {
                return this.kind;
            }
        }

        public string Unit {
            get {
                return this.unit;
            }
        }

        public string ToleranceName {
            get {
                return this.toleranceName;
            }
        }

        public string Fallback {
            get {
                return this.fallback;
            }
        }

        public string Property {
            get {
                return this.property;
            }
        }

        public double Scale {
            get {
                return this.scale;
            }
        }

        public int Digits {
            get {
                return this.digits;
            }
        }

        public IReadOnlyList<IReadOnlyList<IReadOnlyList<string>>> Groups {
            get {
                return this.groups;
            }
        }

        public IReadOnlyList<string> Labels {
            get {
                return this.labels;
            }
        }

        /// <summary>
        /// Turns a JSON array into its text items: null input gives an empty list, non-text items
        /// are dropped, and a null text becomes "".
        /// </summary>
        internal static List<string> TextValues(JsonValue value)
        {
            IEnumerable<JsonValue> enumerable = ((value != null) ? value.Items : Array.Empty<JsonValue>());
            return Enumerable.ToList<string>(Enumerable.Select<JsonValue, string>(Enumerable.Where<JsonValue>(enumerable, (JsonValue k) => k.Kind == JsonKind.Text), (JsonValue k) => k.Text ?? ""));
        }

        private readonly string id;
        private readonly string xml;
        private readonly string table;
        private readonly string kind;
        private readonly string unit;
        private readonly string toleranceName;
        private readonly string fallback;
        private readonly string property;
        private readonly double scale;
        private readonly int digits;
        private readonly IReadOnlyList<IReadOnlyList<IReadOnlyList<string>>> groups;
        private readonly IReadOnlyList<string> labels;
    }

    /// <summary>
    /// A whole rule set; created only through Parse or Moscow, and its collections are built once
    /// in the constructor.
    /// </summary>
    public sealed class TepDefinition
    {
        private TepDefinition(JsonValue json)
        {
            this.id = json.Str("id", "");
            // Properties is the one required section; its absence throws FormatException.
            JsonValue propertiesValue = json["properties"] ?? throw new FormatException("TEP: properties yoksa f1 renksiz boyanır");
            // Only members whose items are all text enter the dictionary, so a member holding
            // arrays, such as a list of pairs, is left out; an empty array passes the check
            // vacuously and maps to an empty list. Keys compare ordinally, so case matters.
            this.properties = Enumerable.ToDictionary<KeyValuePair<string, JsonValue>, string, IReadOnlyList<string>>(Enumerable.Where<KeyValuePair<string, JsonValue>>(Enumerable.AsEnumerable<KeyValuePair<string, JsonValue>>(propertiesValue.Members), (KeyValuePair<string, JsonValue> entry) => Enumerable.All<JsonValue>(Enumerable.AsEnumerable<JsonValue>(entry.Value.Items), (JsonValue item) => item.Kind == JsonKind.Text)), (KeyValuePair<string, JsonValue> entry) => entry.Key, (KeyValuePair<string, JsonValue> entry) => TepIndicator.TextValues(entry.Value), StringComparer.Ordinal);
            // The fallback lists sit inside "properties" and are read separately by pairs, since
            // the filter above skips them when their items are arrays.
            this.areaFallback = TepDefinition.pairs(propertiesValue["area_fallback"]);
            this.heightFallback = TepDefinition.pairs(propertiesValue["height_fallback"]);
            this.apartmentGroups = new HashSet<string>(TepIndicator.TextValues(json["apartment_groups"]), StringComparer.Ordinal);
            this.areaZones = new HashSet<string>(TepIndicator.TextValues(json["area_zones"]), StringComparer.Ordinal);
            JsonValue tolerancesValue = json["family_tolerances"];
            if (tolerancesValue != null)
            {
                foreach (KeyValuePair<string, JsonValue> entry in tolerancesValue.Members)
                {
                    JsonValue minusValue = entry.Value["minus"];
                    // A tolerance entry without "minus" or "plus" uses 0.0 for that side; a later
                    // entry with the same key replaces the earlier one through the indexer.
                    double minus = ((minusValue != null) ? minusValue.Number : 0.0);
                    JsonValue plusValue = entry.Value["plus"];
                    this.tolerances[entry.Key] = new TepTolerance(minus, (plusValue != null) ? plusValue.Number : 0.0);
                }
            }
            // Each indicator constructor can throw FormatException, so one bad indicator fails the
            // whole parse.
            this.indicators = Enumerable.ToList<TepIndicator>(Enumerable.Select<JsonValue, TepIndicator>(Enumerable.AsEnumerable<JsonValue>((json["indicators"] != null) ? json["indicators"].Items : Array.Empty<JsonValue>()), (JsonValue item) => new TepIndicator(item)));
            JsonValue listValue = json["list"];
            this.listIdentifiers = TepIndicator.TextValues((listValue != null) ? listValue["identifiers"] : null);
            // Only numeric items of list.name_fields are kept, each truncated to int, e.g. [1,
            // "x", 2.7] gives [1, 2]; a missing list or key gives an empty list.
            this.listNameFields = Enumerable.ToList<int>(Enumerable.Select<JsonValue, int>(Enumerable.Where<JsonValue>(Enumerable.AsEnumerable<JsonValue>(((listValue != null) ? listValue["name_fields"] : null)?.Items ?? Array.Empty<JsonValue>()), (JsonValue item) => item.Kind == JsonKind.Number), (JsonValue item) => (int)item.Number));
            // Both list strings end up "" rather than null when the list section or the key is
            // missing.
            this.listNameStage = ((listValue != null) ? listValue.Str("name_stage", "") : null) ?? "";
            this.listForbidden = ((listValue != null) ? listValue.Str("forbidden", "") : null) ?? "";
        }

        public string Id {
            get {
                return this.id;
            }
        }

        public IReadOnlyDictionary<string, IReadOnlyList<string>> Properties {
            get {
                return this.properties;
            }
        }

        public IReadOnlyList<ValueTuple<string, string>> AreaFallback {
            get {
                return this.areaFallback;
            }
        }

        public IReadOnlyList<ValueTuple<string, string>> HeightFallback {
            get {
                return this.heightFallback;
            }
        }

        public ISet<string> ApartmentGroups {
            get {
                return this.apartmentGroups;
            }
        }

        public ISet<string> AreaZones {
            get {
                return this.areaZones;
            }
        }

        public IReadOnlyList<TepIndicator> Indicators {
            get {
                return this.indicators;
            }
        }

        public IReadOnlyList<string> ListIdentifiers {
            get {
                return this.listIdentifiers;
            }
        }

        public IReadOnlyList<int> ListNameFields {
            get {
                return this.listNameFields;
            }
        }

        public string ListNameStage {
            get {
                return this.listNameStage;
            }
        }

        public string ListForbidden {
            get {
                return this.listForbidden;
            }
        }

        /// <summary>
        /// Looks up the text values for a role in Properties; an unknown role returns an empty
        /// array, never null.
        /// </summary>
        public IReadOnlyList<string> Names(string role)
        {
            IReadOnlyList<string> result;
            if (!this.Properties.TryGetValue(role, out result))
            {
                return Array.Empty<string>();
            }
            return result;
        }

        /// <summary>
        /// An unknown tolerance name returns zero on both sides instead of throwing.
        /// </summary>
        public TepTolerance Tolerance(string name)
        {
            TepTolerance result;
            if (!this.tolerances.TryGetValue(name, out result))
            {
                return new TepTolerance(0.0, 0.0);
            }
            return result;
        }

        /// <summary>
        /// Any FormatException from a missing required section or indicator field surfaces here.
        /// </summary>
        public static TepDefinition Parse(string json)
        {
            return new TepDefinition(JsonValue.Parse(json));
        }

        /// <summary>
        /// The first access parses the embedded rule file; later accesses return the same instance.
        /// </summary>
        public static TepDefinition Moscow {
            get {
                return TepDefinition.moscow.Value;
            }
        }

        /// <summary>
        /// Copies an embedded resource of this assembly fully into memory; a missing resource name
        /// throws InvalidOperationException instead of returning null.
        /// </summary>
        internal static byte[] ReadResourceBytes(string name)
        {
            using (Stream manifestResourceStream = typeof(TepDefinition).Assembly.GetManifestResourceStream(name) ?? throw new InvalidOperationException("TEP: gömülü kural yok: " + name))
            {
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    manifestResourceStream.CopyTo(memoryStream);
                    return memoryStream.ToArray();
                }
            }
        }

        /// <summary>
        /// Reads an array of two-element arrays into ordered pairs, e.g. [["a","b"],["c"]] gives
        /// one pair (a, b); entries of another length are skipped and null texts become "".
        /// </summary>
        private static List<ValueTuple<string, string>> pairs(JsonValue value)
        {
            IEnumerable<JsonValue> enumerable = ((value != null) ? value.Items : Array.Empty<JsonValue>());
            return Enumerable.ToList<ValueTuple<string, string>>(Enumerable.Select<JsonValue, ValueTuple<string, string>>(Enumerable.Where<JsonValue>(enumerable, (JsonValue k) => k.Items.Count == 2), (JsonValue k) => new ValueTuple<string, string>(k.Items[0].Text ?? "", k.Items[1].Text ?? "")));
        }

        /// <summary>
        /// Filled in the constructor from "family_tolerances" and read through Tolerance; keys
        /// compare ordinally.
        /// </summary>
        private readonly Dictionary<string, TepTolerance> tolerances = new Dictionary<string, TepTolerance>(StringComparer.Ordinal);
        /// <summary>
        /// Lazy with a factory runs the parse at most once even under concurrent access; in this
        /// default mode an exception from the factory is cached and rethrown on each later access.
        /// </summary>
        private static readonly Lazy<TepDefinition> moscow = new Lazy<TepDefinition>(() => TepDefinition.Parse(Encoding.UTF8.GetString(TepDefinition.ReadResourceBytes("Caltania.Bim.ResidentialApartment.tep_zone_rules.json"))));
        private readonly string id;
        private readonly IReadOnlyDictionary<string, IReadOnlyList<string>> properties;
        private readonly IReadOnlyList<ValueTuple<string, string>> areaFallback;
        private readonly IReadOnlyList<ValueTuple<string, string>> heightFallback;
        private readonly ISet<string> apartmentGroups;
        private readonly ISet<string> areaZones;
        private readonly IReadOnlyList<TepIndicator> indicators;
        private readonly IReadOnlyList<string> listIdentifiers;
        private readonly IReadOnlyList<int> listNameFields;
        private readonly string listNameStage;
        private readonly string listForbidden;
    }

    /// <summary>
    /// One indicator's outcome in a fill run, with its state, the value written and the value it
    /// replaced.
    /// </summary>
    public sealed class TepFillItem
    {
        internal TepFillItem(string id, string xml, string state, string value, string previous)
        {
            this.id = id;
            this.xml = xml;
            this.state = state;
            this.value = value;
            this.previous = previous;
        }

        public string Id {
            get {
                return this.id;
            }
        }

        public string Xml {
            get {
                return this.xml;
            }
        }

        public string State {
            get {
                return this.state;
            }
        }

        public string Value {
            get {
                return this.value;
            }
        }

        public string Previous {
            get {
                return this.previous;
            }
        }

        private readonly string id;
        private readonly string xml;
        private readonly string state;
        private readonly string value;
        private readonly string previous;
    }

    /// <summary>
    /// Outcome of a fill: the produced XML bytes, the validity flag with its problems, whether
    /// given values were used, and one item per indicator.
    /// </summary>
    public sealed class TepFillResult
    {
        internal TepFillResult(byte[] xml, bool valid, IReadOnlyList<XmlProblem> problems, bool basedOnGiven, IReadOnlyList<TepFillItem> items)
        {
            this.xml = xml;
            this.valid = valid;
            this.problems = problems;
            this.basedOnGiven = basedOnGiven;
            this.items = items;
        }

        public byte[] Xml {
            get {
                return this.xml;
            }
        }

        public bool Valid {
            get {
                return this.valid;
            }
        }

        public IReadOnlyList<XmlProblem> Problems {
            get {
                return this.problems;
            }
        }

        public bool BasedOnGiven {
            get {
                return this.basedOnGiven;
            }
        }

        public IReadOnlyList<TepFillItem> Items {
            get {
                return this.items;
            }
        }

        /// <summary>
        /// Builds one JSON object with valid, basedOnGiven, the items and the XML text; Problems
        /// are not included. Each item opens a brace, writes five properties through
        /// TepReport.AppendProperty with commas between them, and closes after previous.
        /// </summary>
        public string Describe()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("{\"valid\":").Append(Valid ? "true" : "false");
            stringBuilder.Append(",\"basedOnGiven\":").Append(BasedOnGiven ? "true" : "false");
            stringBuilder.Append(",\"items\":[");
            for (int i = 0; i < Items.Count; i++)
            {
                TepFillItem tepFillItem = Items[i];
                // Commas go before every item but the first, so an empty Items gives "items":[].
                if (i > 0)
                    stringBuilder.Append(',');
                stringBuilder.Append('{');
                TepReport.AppendProperty(stringBuilder, "id", tepFillItem.Id).Append(',');
                TepReport.AppendProperty(stringBuilder, "xml", tepFillItem.Xml).Append(',');
                TepReport.AppendProperty(stringBuilder, "state", tepFillItem.State).Append(',');
                TepReport.AppendProperty(stringBuilder, "value", tepFillItem.Value).Append(',');
                TepReport.AppendProperty(stringBuilder, "previous", tepFillItem.Previous).Append('}');
            }
            // The closing bracket carries the comma that separates the items array from the
            // following "xml" property.
            stringBuilder.Append("],");
            // The XML bytes are decoded as UTF-8 before being written as a string property.
            TepReport.AppendProperty(stringBuilder, "xml", Encoding.UTF8.GetString(Xml));
            return stringBuilder.Append('}').ToString();
        }

        private readonly byte[] xml;
        private readonly bool valid;
        private readonly IReadOnlyList<XmlProblem> problems;
        private readonly bool basedOnGiven;
        private readonly IReadOnlyList<TepFillItem> items;
    }
}
