using System;
using System.Collections.Generic;

namespace Caltania.Foundation;

public enum JsonKind
{
    Null,
    Bool,
    Number,
    Text,
    List,
    Map,
    /// <summary>What a map gives for a name it does not hold, and any node for a name when it is not a map.</summary>
    Missing
}

/// <summary>A parsed JSON value (<see cref="JsonReader.Parse"/>); reading a name that is not there gives a missing node, not null.</summary>
public sealed class JsonNode
{
    private static readonly IReadOnlyList<JsonNode> NoItems = Array.Empty<JsonNode>();
    private static readonly IReadOnlyDictionary<string, JsonNode> NoProperties = new Dictionary<string, JsonNode>();
    private static readonly JsonNode MissingNode = new(JsonKind.Missing);

    private readonly string? text;
    private readonly double number;
    private readonly bool flag;
    private readonly IReadOnlyList<JsonNode> items = NoItems;
    private readonly IReadOnlyDictionary<string, JsonNode> properties = NoProperties;

    private JsonNode(JsonKind kind, string? text = null, double number = 0, bool flag = false,
        IReadOnlyList<JsonNode>? items = null, IReadOnlyDictionary<string, JsonNode>? properties = null)
    {
        Kind = kind;
        this.text = text;
        this.number = number;
        this.flag = flag;
        this.items = items ?? NoItems;
        this.properties = properties ?? NoProperties;
    }

    public static JsonNode Null { get; } = new(JsonKind.Null);
    public static JsonNode FromBool(bool value) => new(JsonKind.Bool, flag: value);
    public static JsonNode FromNumber(double value) => new(JsonKind.Number, number: value);
    public static JsonNode FromText(string value) => new(JsonKind.Text, text: value ?? throw new ArgumentNullException(nameof(value)));
    public static JsonNode FromList(List<JsonNode> values) => new(JsonKind.List, items: values.AsReadOnly());
    public static JsonNode FromMap(Dictionary<string, JsonNode> values) => new(JsonKind.Map, properties: values);

    public JsonKind Kind { get; }
    public IReadOnlyList<JsonNode> Items => items;
    public IReadOnlyDictionary<string, JsonNode> Properties => properties;
    public JsonNode this[string name] => properties.TryGetValue(name, out var value) ? value : MissingNode;

    public string? AsString() => Kind == JsonKind.Text ? text : null;
    public bool? AsBool() => Kind == JsonKind.Bool ? flag : null;
    public double? AsDouble() => Kind == JsonKind.Number ? number : null;
    public int? AsInt() => Kind == JsonKind.Number && number >= int.MinValue && number <= int.MaxValue && Math.Floor(number) == number ? (int)number : null;
}
