using Caltania.Diagnostics;
using Caltania.Foundation;

namespace Caltania.Bim.Revit.Tests;

public class FoundationTests
{
    [Fact]
    public void JsonReadsNestedValuesAndMissingNames()
    {
        var node = JsonReader.Parse("{\"a\":[1,2.5,\"x\\u00e9\",true,null],\"b\":{\"c\":-3e2}}").ValueOrThrow();
        Assert.Equal(JsonKind.Map, node.Kind);
        var items = node["a"].Items;
        Assert.Equal(1, items[0].AsInt());
        // AsInt returns null for 2.5 rather than truncating it.
        Assert.Null(items[1].AsInt());
        Assert.Equal(2.5, items[1].AsDouble());
        Assert.Equal("xé", items[2].AsString());
        Assert.True(items[3].AsBool());
        Assert.Equal(JsonKind.Null, items[4].Kind);
        // -3e2 is -300, a whole number, so AsInt accepts exponent form.
        Assert.Equal(-300, node["b"]["c"].AsInt());
        // Indexing a missing name never throws. Lookups chain on and end in Missing.
        Assert.Equal(JsonKind.Missing, node["b"]["none"]["deeper"].Kind);
        Assert.Null(node["a"].AsString());
    }

    [Theory]
    [InlineData("{\"a\":1,}", "invalid_json")]
    [InlineData("[1 2]", "invalid_json")]
    [InlineData("\"open", "invalid_json")]
    [InlineData("01", "invalid_json")]
    [InlineData("{} x", "invalid_json")]
    [InlineData("[[[[1]]]]", "depth_limit")]
    public void JsonRefusesMalformedInput(string text, string code)
    {
        // maxDepth 2 rejects "[[[[1]]]]", which nests four deep. A leading zero, a trailing comma
        // and text after the value are all invalid.
        var result = JsonReader.Parse(text, maxDepth: 2);
        Assert.False(result.IsSuccess);
        Assert.Equal(code, result.FailureOrNull!.Code);
    }

    [Fact]
    public void JsonRefusesTextOverTheLengthLimit()
    {
        // "[1,2,3]" is 7 characters, over the limit of 4.
        Assert.Equal("json_too_large", JsonReader.Parse("[1,2,3]", maxLength: 4).FailureOrNull!.Code);
    }

    [Fact]
    public void JsonWriterOutputReadsBack()
    {
        var text = new StringWriter();
        using (var writer = new JsonWriter(text))
        {
            writer.BeginObject().Property("name", "a\"b\n").Property("n", 1.23456).Name("list").BeginArray()
                .Value(true).Null().Value(7).EndArray().Property("missing", (bool?)null).EndObject();
        }
        // 1.23456 is written as 1.235, three decimals, so numbers do not read back exactly.
        Assert.Equal("{\"name\":\"a\\\"b\\n\",\"n\":1.235,\"list\":[true,null,7],\"missing\":null}", text.ToString());
        var back = JsonReader.Parse(text.ToString()).ValueOrThrow();
        Assert.Equal("a\"b\n", back["name"].AsString());
        Assert.Equal(3, back["list"].Items.Count);
    }

    [Fact]
    public void ResultCarriesValueOrFailure()
    {
        // 2 * 3 = 6, which is over 5, so Bind fails with too_big and detail "6".
        var ok = Result.Ok(2).Map(v => v * 3).Bind(v => v > 5 ? Result.Fail<string>("too_big", v.ToString()) : Result.Ok("small"));
        Assert.False(ok.TryGetValue(out _, out var failure));
        Assert.Equal("too_big: 6", failure!.ToString());
        Assert.Equal("fallback", ok.Match(v => v, f => "fallback"));
        Assert.Throws<InvalidOperationException>(() => ok.ValueOrThrow());
        // Results compare by value.
        Assert.Equal(Result.Ok(4), Result.Ok(2).Map(v => v * 2));
    }

    [Fact]
    public void GuardLogsAndWrapsAnUnhandledException()
    {
        var sink = new ListSink();
        var log = new Log("host", sink).For("pane");
        // The detail names the boundary and the exception type but not the message "boom". One
        // Error record is logged with event id 9000.
        var result = Guard.Run<int>(log, "open", () => throw new InvalidDataException("boom"));
        Assert.Equal("UNCAUGHT", result.FailureOrNull!.Code);
        Assert.Equal("open: InvalidDataException", result.FailureOrNull.Detail);
        var record = Assert.Single(sink.Records);
        Assert.Equal(LogLevel.Error, record.Level);
        Assert.Equal("host.pane", record.Fields["category"]);
        var json = LogJson.Format(record);
        Assert.Contains("\"event_id\":9000", json);
        Assert.Contains("\"Boundary\":\"open\"", json);
        Assert.Contains("\"exception\":\"System.IO.InvalidDataException\"", json);
    }

    [Fact]
    public void LogDropsRecordsBelowItsLevelAndNeverThrows()
    {
        var sink = new ListSink();
        var log = new Log("host", sink, LogLevel.Warning);
        log.Info(new LogEvent(1, "Info"), "ignored");
        log.Warn(new LogEvent(2, "Warn"), "kept", ("count", 3));
        Assert.Equal("kept", Assert.Single(sink.Records).Message);
        // A throwing sink must not break the caller.
        new Log("host", new ThrowingSink()).Warn(new LogEvent(3, "x"), "no throw");
    }

    [Fact]
    public void SettingsStoreKeepsValuesAndRefusesBadKeys()
    {
        var store = new SettingsStore(Path.Combine(Path.GetTempPath(), "caltania-" + Guid.NewGuid().ToString("N")));
        Assert.Null(store.Read("language"));
        // The trailing newline is not kept: "ru\n" reads back as "ru".
        Assert.True(store.Write("language", "ru\n").IsSuccess);
        Assert.Equal("ru", store.Read("language"));
        Assert.Throws<ArgumentException>(() => store.Read("../escape"));
        Directory.Delete(store.Folder, true);
    }

    [Fact]
    public void SameOriginComparesSchemeHostAndPort()
    {
        // Host case, a trailing dot and the default port 443 do not change the origin.
        Assert.True(UriOrigin.Same(new Uri("https://Example.org./a"), new Uri("https://example.org:443/b")));
        Assert.False(UriOrigin.Same(new Uri("https://example.org"), new Uri("http://example.org")));
        Assert.False(UriOrigin.Same(new Uri("https://example.org"), new Uri("https://example.org:8443")));
    }

    private sealed class ListSink : ILogSink
    {
        public List<LogRecord> Records { get; } = new();
        public void Write(LogRecord record) => Records.Add(record);
    }

    private sealed class ThrowingSink : ILogSink
    {
        public void Write(LogRecord record) => throw new IOException();
    }
}
