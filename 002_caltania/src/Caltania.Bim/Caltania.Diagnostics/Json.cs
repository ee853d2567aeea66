/*
 * Serializes one log record into a single-line JSON object by hand. It appends to one builder in a
 * fixed order: timestamp, level, numeric event id, event name, message, each non-null field, then
 * exception type and stack when present. Pair writes quoted string members, and Escape makes keys
 * and values valid inside JSON strings.
 */
using System;
using System.Globalization;
using System.Text;

namespace Caltania.Diagnostics;

public static class LogJson
{
    public static string Format(LogRecord record)
    {
        var sb = new StringBuilder(256);
        sb.Append('{');
        // Only this first member passes first: true, so no leading comma is written before it;
        // every later member starts with a comma.
        Pair(sb, "ts", record.Timestamp.ToString("o", CultureInfo.InvariantCulture), first: true);
        Pair(sb, "level", record.Level.ToString());
        sb.Append(",\"event_id\":").Append(record.Event.Id.ToString(CultureInfo.InvariantCulture));
        Pair(sb, "event_name", record.Event.Name);
        Pair(sb, "message", record.Message);
        foreach (var kvp in record.Fields)
        {
            // Null field values are dropped entirely rather than written as JSON null.
            if (kvp.Value is null) continue;
            // Numbers and booleans go out unquoted in invariant culture, so 1.5 stays 1.5 under
            // any locale and a bool becomes lowercase true or false.
            if (kvp.Value is int or long or double or float or decimal or bool)
                sb.Append(",\"").Append(Escape(kvp.Key)).Append("\":")
                  .Append(kvp.Value is bool b ? (b ? "true" : "false") : Convert.ToString(kvp.Value, CultureInfo.InvariantCulture));
            else Pair(sb, kvp.Key, Convert.ToString(kvp.Value, CultureInfo.InvariantCulture) ?? "");
        }
        if (record.Exception is { } ex)
        {
            Pair(sb, "exception", ex.GetType().FullName ?? "");
            Pair(sb, "stack", ex.StackTrace ?? "");
        }
        sb.Append('}');
        return sb.ToString();
    }

    static void Pair(StringBuilder sb, string key, string value, bool first = false)
    {
        if (!first) sb.Append(',');
        sb.Append('"').Append(Escape(key)).Append("\":\"").Append(Escape(value)).Append('"');
    }

    static string Escape(string s)
    {
        var sb = new StringBuilder(s.Length + 8);
        foreach (var c in s)
        {
            switch (c)
            {
                case '"':  sb.Append("\\\""); break;
                case '\\': sb.Append("\\\\"); break;
                case '\n': sb.Append("\\n"); break;
                case '\r': sb.Append("\\r"); break;
                case '\t': sb.Append("\\t"); break;
                default:   if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("X4", CultureInfo.InvariantCulture)); else sb.Append(c); break;
            }
        }
        return sb.ToString();
    }
}
