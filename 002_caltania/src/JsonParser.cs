using Caltania.Bim.Fields.Json;
using Caltania.Foundation;

namespace Annotations2;

/// <summary>The parser behind <see cref="JsonValue.Parse"/>: reads the text with <see cref="JsonReader"/>.</summary>
internal sealed class JsonParser
{
    private readonly string text;

    public JsonParser(string text) => this.text = text;

    public JsonValue Parse()
    {
        var parsed = JsonReader.Parse(text);
        if (!parsed.TryGetValue(out var node, out var failure)) throw new JsonFormatException(failure!.ToString());
        return Convert(node);
    }

    private static JsonValue Convert(JsonNode node) => node.Kind switch
    {
        Caltania.Foundation.JsonKind.Bool => JsonValue.CreateBoolean(node.AsBool()!.Value),
        Caltania.Foundation.JsonKind.Number => JsonValue.CreateNumber(node.AsDouble()!.Value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)),
        Caltania.Foundation.JsonKind.Text => JsonValue.CreateText(node.AsString()!),
        Caltania.Foundation.JsonKind.List => JsonValue.CreateList(node.Items.Select(Convert).ToList()),
        Caltania.Foundation.JsonKind.Map => JsonValue.CreateMap(node.Properties.Select(p => new KeyValuePair<string, JsonValue>(p.Key, Convert(p.Value))).ToList()),
        _ => JsonValue.CreateNull()
    };
}
