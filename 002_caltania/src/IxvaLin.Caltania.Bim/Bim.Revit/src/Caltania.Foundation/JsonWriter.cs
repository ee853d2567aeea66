/*
 * Streams JSON text straight to a TextWriter through a fluent API, in document order. A stack
 * holds one flag per open object or array, recording whether that container already has an item,
 * and BeforeValue reads it to place commas. The pendingName flag lets the value that follows Name
 * skip the comma step. Callers keep the order valid themselves: each Name is followed by exactly
 * one value, and each Begin is matched by its End.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Caltania.Foundation;

public sealed class JsonWriter : IDisposable
{
private readonly TextWriter output;
private readonly Stack<bool> hasWritten = new();
private bool pendingName;

public JsonWriter(TextWriter output) => this.output = output;

/// <summary>
/// Overwrites any existing file and writes UTF-8 without a byte-order mark. Dispose closes the
/// stream.
/// </summary>
public static JsonWriter ToFile(string path) => new(new StreamWriter(path, false, new UTF8Encoding(false)));
public JsonWriter BeginObject() { BeforeValue(); output.Write('{'); hasWritten.Push(false); return this; }
public JsonWriter EndObject() { hasWritten.Pop(); output.Write('}'); return this; }
public JsonWriter BeginArray() { BeforeValue(); output.Write('['); hasWritten.Push(false); return this; }
public JsonWriter EndArray() { hasWritten.Pop(); output.Write(']'); return this; }
public JsonWriter Name(string name) { BeforeValue(); WriteString(name); output.Write(':'); pendingName = true; return this; }
public JsonWriter Value(string? value) { BeforeValue(); if (value is null) output.Write("null"); else WriteString(value); return this; }
public JsonWriter Value(bool value) { BeforeValue(); output.Write(value ? "true" : "false"); return this; }
public JsonWriter Value(long value) { BeforeValue(); output.Write(value.ToString(CultureInfo.InvariantCulture)); return this; }
public JsonWriter Value(double? value, int decimals = 3)
{
BeforeValue();
if (!value.HasValue || double.IsNaN(value.Value) || double.IsInfinity(value.Value)) output.Write("null");
else output.Write(Math.Round(value.Value, decimals).ToString("R", CultureInfo.InvariantCulture));
return this;
}
public JsonWriter Null() { BeforeValue(); output.Write("null"); return this; }

public JsonWriter Property(string name, string? value) => Name(name).Value(value);
public JsonWriter Property(string name, bool value) => Name(name).Value(value);
public JsonWriter Property(string name, bool? value) => value is null ? Name(name).Null() : Name(name).Value(value.Value);
public JsonWriter Property(string name, long value) => Name(name).Value(value);
public JsonWriter Property(string name, double? value, int decimals = 3) => Name(name).Value(value, decimals);
public void Dispose() => output.Dispose();

private void BeforeValue()
{
// The value right after Name belongs to that name, so it gets no comma; the name itself already
// took the comma.
if (pendingName) { pendingName = false; return; }
if (hasWritten.Count == 0) return;
// The first item in a container flips its flag to true, so {"a":1,"b":2} gets a comma only before
// "b".
if (hasWritten.Peek()) output.Write(',');
else { hasWritten.Pop(); hasWritten.Push(true); }
}

private void WriteString(string value)
{
output.Write('"');
foreach (var character in value)
switch (character)
{
case '\\': output.Write("\\\\"); break;
case '"': output.Write("\\\""); break;
case '\n': output.Write("\\n"); break;
case '\r': output.Write("\\r"); break;
case '\t': output.Write("\\t"); break;
case '\b': output.Write("\\b"); break;
case '\f': output.Write("\\f"); break;
default:
if (character < 0x20 || character == 0x2028 || character == 0x2029) output.Write("\\u" + ((int)character).ToString("x4", CultureInfo.InvariantCulture));
else output.Write(character);
break;
}
output.Write('"');
}
}
