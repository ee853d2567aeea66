/*
 * Holds the verified file bytes of a pack behind read methods that return Result values instead of
 * throwing. ReadText decodes bytes strictly as UTF-8. ReadJson builds on it to parse a document
 * and check any schema field, and ReadJsonLines builds on it to parse one JSON value per non-blank
 * line.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Caltania.Foundation;
using Resources;

namespace Caltania.Privacy.Packs;

/// <summary>
/// A loaded, validated depersonalization pack — the bytes of its declared files in
/// memory, read-only. Built by
/// <see cref="PackLoader"/>; every read validates what it returns.
/// </summary>
public sealed class PiiPack
{
    /// <summary>
    /// throwOnInvalidBytes turns malformed UTF-8 into a DecoderFallbackException, which ReadText
    /// converts into a failure instead of letting replacement characters through.
    /// </summary>
    private static readonly UTF8Encoding StrictUtf8 = new(encoderShouldEmitUTF8Identifier: false,
        throwOnInvalidBytes: true);

    private readonly IReadOnlyDictionary<string, byte[]> files;

    /// <summary>
    /// The constructor is internal, so code outside the assembly cannot build a pack. PackLoader
    /// also uses it for a provisional pack that holds only the manifest bytes.
    /// </summary>
    internal PiiPack(string version, string digest, IReadOnlyDictionary<string, string> listed,
        IReadOnlyDictionary<string, byte[]> files)
    {
        this.Version = version;
        this.Digest = digest;
        this.Listed = listed;
        this.files = files;
    }

    public string Version { get; }

    public string Digest { get; }

    public IReadOnlyDictionary<string, string> Listed { get; }

    /// <summary>
    /// After a full load this includes the manifest path as well as the listed files, since
    /// PackLoader adds the manifest to the contents.
    /// </summary>
    public IEnumerable<string> Paths => files.Keys;

    public bool Contains(string path) => files.ContainsKey(path);

    public Result<string> ReadText(string path)
    {
        if (!files.TryGetValue(path, out var bytes))
        {
            return Result.Fail<string>(StringTable.MissingFileMessage(), path);
        }
        try
        {
            return Result.Ok(StrictUtf8.GetString(bytes));
        }
        catch (DecoderFallbackException)
        {
            return Result.Fail<string>(StringTable.InvalidUtf8Message(), path);
        }
    }

    public Result<JsonNode> ReadJson(string path)
    {
        if (!ReadText(path).TryGetValue(out var text, out var failure))
        {
            return failure!;
        }
        if (!JsonReader.Parse(text, JsonReader.DefaultMaxLength, JsonReader.DefaultMaxDepth)
                .TryGetValue(out var node, out var parseFailure))
        {
            return Result.Fail<JsonNode>(StringTable.InvalidJsonMessage(), path + StringTable.ResourceString20() + parseFailure);
        }
        // A document without a schema key is accepted; only a schema value that is present but
        // different fails.
        var schemaNode = node[StringTable.SchemaKey()];
        if (schemaNode.Kind != JsonKind.Missing && schemaNode.AsString() != StringTable.PackSchema())
        {
            return Result.Fail<JsonNode>(StringTable.SchemaMismatchMessage(), path);
        }
        return Result.Ok(node);
    }

    /// <summary>
    /// JSON Lines: one JSON object per line, blank lines skipped. Any malformed line
    /// fails the whole read, with the path and line number.
    /// </summary>
    public Result<IReadOnlyList<JsonNode>> ReadJsonLines(string path)
    {
        if (!ReadText(path).TryGetValue(out var text, out var failure))
        {
            return failure!;
        }
        var lines = new List<JsonNode>();
        var number = 0;
        // Splitting on '\n' yields a trailing empty segment after a final newline, which the blank
        // check skips. number counts every line, blank ones included, so it matches the line in
        // the file.
        foreach (var line in text.Split('\n'))
        {
            number++;
            if (line.Trim().Length == 0)
            {
                continue;
            }
            if (!JsonReader.Parse(line, JsonReader.DefaultMaxLength,
                    JsonReader.DefaultMaxDepth).TryGetValue(out var node, out var parseFailure))
            {
                return Result.Fail<IReadOnlyList<JsonNode>>(StringTable.InvalidJsonMessage(),
                    path + StringTable.LineLabel() + number + StringTable.ResourceString20() + parseFailure);
            }
            lines.Add(node);
        }
        return Result.Ok<IReadOnlyList<JsonNode>>(lines);
    }
}
