/*
 * Provides a leveled, structured logger in which each Log holds a category, a sink and a minimum
 * level. Debug, Info, Warn and Error all pass through Emit, which filters by level, builds a field
 * dictionary seeded with the category, and hands one LogRecord to the sink. Child loggers made by
 * For share the parent's sink and minimum level.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Caltania.Diagnostics;

public readonly record struct LogEvent(int Id, string Name);

public sealed record LogRecord(DateTimeOffset Timestamp, LogLevel Level, LogEvent Event,
    string Message, IReadOnlyDictionary<string, object?> Fields, Exception? Exception);

public sealed class Log
{
    /// <summary>
    /// Shared fallback logger whose sink discards every record it receives.
    /// </summary>
    static readonly Log NullLog = new Log(Resources.StringTable.NullLogCategory(), NullSink.Instance, LogLevel.Error);

    private ILogSink _sink;

    private LogLevel _minimum;

    private readonly string _category;

    public Log(string category, ILogSink sink, LogLevel minimum = LogLevel.Information)
    {
        _sink = sink;
        _minimum = minimum;
        _category = category;
    }

    public static Log Null => NullLog;

    public string Category => _category;

    public Log For(string childCategory) => new Log(Category + Resources.StringTable.CategorySeparator() + childCategory, _sink, _minimum);

    /// <summary>
    /// Compares the numeric enum values, so any level at or above the minimum passes.
    /// </summary>
    public bool IsEnabled(LogLevel level) => (int)level >= (int)_minimum;

    public void Debug(LogEvent evt, string message, params (string Key, object? Value)[] fields)
        => Emit(LogLevel.Debug, evt, message, null, fields);

    public void Info(LogEvent evt, string message, params (string Key, object? Value)[] fields)
        => Emit(LogLevel.Information, evt, message, null, fields);

    public void Warn(LogEvent evt, string message, params (string Key, object? Value)[] fields)
        => Emit(LogLevel.Warning, evt, message, null, fields);

    public void Error(LogEvent evt, Exception? exception, string message,
        params (string Key, object? Value)[] fields)
        => Emit(LogLevel.Error, evt, message, exception, fields);

    private void Emit(LogLevel level, LogEvent evt, string message, Exception? exception, (string, object?)[] fields)
    {
        if (!IsEnabled(level)) return;
        // Keys compare ordinally, and the category entry is added first, so a caller field with
        // the same key replaces it because the later assignment wins.
        var dict = new Dictionary<string, object?>(fields.Length + 1, StringComparer.Ordinal)
        {
            [Resources.StringTable.CategoryField()] = Category,
        };
        foreach (var (key, value) in fields) dict[key] = value;
        // Any exception thrown by the sink is swallowed, so a logging failure never reaches the
        // caller.
        try { _sink.Write(new LogRecord(DateTimeOffset.UtcNow, level, evt, message, dict, exception)); }
        catch (Exception) { /* the log must never throw into the host */ }
    }

    private sealed class NullSink : ILogSink
    {
        public static readonly NullSink Instance = new();

        public void Write(LogRecord record)
        {
        }
    }
}
