/*
 * Holds parsed JSON as immutable JsonValue nodes, each built by an internal factory method for its
 * kind, while Parse hands the whole text to JsonParser. A map keeps its members in source order in
 * a list and also builds an ordinal lookup dictionary at construction. Reading a value as the
 * wrong kind never throws. Lists and maps fall back to shared empty collections, key lookups
 * return null, and Str and Flag return their fallbacks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Caltania.Bim.Fields.Json
{
    /// <summary>
    /// A parsed JSON value: a literal, a number, a text, a list or a map.
    /// </summary>
    public sealed class JsonValue
    {
        /// <summary>
        /// Shared empty results for Items and Members, so a value of another kind yields an empty
        /// collection instead of null.
        /// </summary>
        private static readonly IReadOnlyList<JsonValue> EmptyItems = Array.Empty<JsonValue>();
        private static readonly IReadOnlyList<KeyValuePair<string, JsonValue>> EmptyMembers = Array.Empty<KeyValuePair<string, JsonValue>>();
        private readonly List<JsonValue> items;
        private readonly List<KeyValuePair<string, JsonValue>> members;
        /// <summary>
        /// Built only for maps. With duplicate keys the last pair wins here, while Members still
        /// lists each one.
        /// </summary>
        private readonly Dictionary<string, JsonValue> index;
        private readonly JsonKind kind;
        private readonly string text;
        private readonly double number;
        private readonly bool boolean;

        private JsonValue(
            JsonKind kind, string text = null, double number = 0, bool boolean = false,
            List<JsonValue> items = null, List<KeyValuePair<string, JsonValue>> members = null)
        {
            this.kind = kind;
            this.text = text;
            this.number = number;
            this.boolean = boolean;
            this.items = items;
            this.members = members;
            if (members != null)
            {
                index = new Dictionary<string, JsonValue>(StringComparer.Ordinal);
                foreach (var p in members) index[p.Key] = p.Value;
            }
        }

        public JsonKind Kind => kind;
        public string Text => text;
        public double Number => number;
        public bool Boolean => boolean;

        /// <summary>
        /// True only for a Number whose source text has no '.', 'e' or 'E'. So "12" is an integer,
        /// but "12.0" and "1e3" are not, even though their values are whole.
        /// </summary>
        public bool IsInteger => Kind == JsonKind.Number && Text?.IndexOfAny(new[] { '.', 'e', 'E' }) < 0;

        public IReadOnlyList<JsonValue> Items => items ?? EmptyItems;

        public IReadOnlyList<KeyValuePair<string, JsonValue>> Members => members ?? EmptyMembers;

        public JsonValue this[string key] => index != null && index.TryGetValue(key, out var value) ? value : null;

        public bool Has(string key) => index != null && index.ContainsKey(key);

        /// <summary>
        /// Falls back when the key is missing or holds a non-text value, so a number stored under
        /// the key returns fallback rather than its digits.
        /// </summary>
        public string Str(string key, string fallback = "") =>
            this[key] is { Kind: JsonKind.Text } v ? v.Text ?? fallback : fallback;

        public bool Flag(string key) => this[key] is { Kind: JsonKind.Boolean } v && v.Boolean;

        internal static JsonValue CreateNull() => new JsonValue(JsonKind.Null);

        internal static JsonValue CreateBoolean(bool value) => new JsonValue(JsonKind.Boolean, null, 0, value);

        internal static JsonValue CreateText(string value) => new JsonValue(JsonKind.Text, value);

        /// <summary>
        /// Keeps the raw text for IsInteger and parses it with the invariant culture, so "1.5"
        /// reads the same under any locale.
        /// </summary>
        internal static JsonValue CreateNumber(string value) => new JsonValue(JsonKind.Number, value,
            double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture));

        internal static JsonValue CreateList(List<JsonValue> values) => new JsonValue(JsonKind.List, items: values);

        internal static JsonValue CreateMap(List<KeyValuePair<string, JsonValue>> members) =>
            new JsonValue(JsonKind.Map, members: members);

        public static JsonValue Parse(string text) => new Annotations2.JsonParser(text).Parse();
    }

    public sealed class JsonFormatException : FormatException
    {
        public JsonFormatException(string message) : base(message)
        {
        }
    }
}
