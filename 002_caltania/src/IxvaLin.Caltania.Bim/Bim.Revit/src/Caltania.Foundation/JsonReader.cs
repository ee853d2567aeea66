/*
 * Parses JSON text into a JsonNode tree by recursive descent and reports every outcome as a
 * Result. Parse checks for null and for length, then hands the text to a private parser whose
 * methods all advance one shared Position through the string. After that, Parse requires that only
 * whitespace follows the single top-level value. Inside the parser, errors are thrown as two
 * private exception types, and Parse turns them into the codes depth_limit and invalid_json.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Caltania.Foundation;

public static class JsonReader
{
public const int DefaultMaxLength = 32 * 1024 * 1024;
public const int DefaultMaxDepth = 64;

public static Result<JsonNode> Parse(string? text, int maxLength = DefaultMaxLength, int maxDepth = DefaultMaxDepth)
{
if (text is null) return Result.Fail<JsonNode>("invalid_json", "JSON text is null.");
// The limit counts UTF-16 characters, not bytes. With the default of 32 * 1024 * 1024, a string of
// 33,554,433 characters fails as json_too_large before any parsing.
if (text.Length > maxLength) return Result.Fail<JsonNode>("json_too_large");
var parser = new JsonParser2(text, maxDepth);
try
{
parser.SkipWhitespace();
var value = parser.ParseValue(0);
parser.SkipWhitespace();
if (!parser.AtEnd) return Result.Fail<JsonNode>("invalid_json", "Unexpected trailing text at offset " + parser.Position);
return Result.Ok(value);
}
catch (DepthLimitException)
{
return Result.Fail<JsonNode>("depth_limit");
}
catch (JsonParseException exception)
{
return Result.Fail<JsonNode>("invalid_json", exception.Message);
}
}

private sealed class JsonParseException : Exception
{
public JsonParseException(string message) : base(message) { }
}

private sealed class DepthLimitException : Exception { }

private sealed class JsonParser2
{
private readonly string text;
private readonly int maxDepth;
public int Position { get; private set; }

public JsonParser2(string text, int maxDepth)
{
this.text = text;
this.maxDepth = maxDepth;
}

public bool AtEnd => Position >= text.Length;

public void SkipWhitespace()
{
while (Position < text.Length)
{
var character = text[Position];
if (character != ' ' && character != '\t' && character != '\n' && character != '\r')
break;
Position++;
}
}

public JsonNode ParseValue(int depth)
{
// Every value is checked here, scalars as well as containers, and the top-level value has depth 0.
// With maxDepth 0, the text [1] fails because its element sits at depth 1.
if (depth > maxDepth) throw new DepthLimitException();
if (AtEnd) throw Error("Unexpected end");
switch (text[Position])
{
case '{': return ParseObject(depth);
case '[': return ParseArray(depth);
case '"': return JsonNode.FromText(ParseString());
case 't': ExpectLiteral("true"); return JsonNode.FromBool(true);
case 'f': ExpectLiteral("false"); return JsonNode.FromBool(false);
case 'n': ExpectLiteral("null"); return JsonNode.Null;
// Any character that does not start another kind of value ends up here, so stray input such as a
// letter is reported as Invalid number.
default: return ParseNumber();
}
}

private JsonNode ParseObject(int depth)
{
Position++;
var values = new Dictionary<string, JsonNode>(System.StringComparer.Ordinal);
SkipWhitespace();
if (Peek() == '}')
{
Position++;
return JsonNode.FromMap(values);
}
while (true)
{
SkipWhitespace();
if (Peek() != '"') throw Error("Expected object property name");
var name = ParseString();
SkipWhitespace();
if (Peek() != ':') throw Error("Expected ':' after property name");
Position++;
SkipWhitespace();
// A repeated property name overwrites the earlier value, so {"a":1,"a":2} yields a map holding
// only 2.
values[name] = ParseValue(depth + 1);
SkipWhitespace();
var next = Peek();
// Position advances even when next is wrong, so the error offset lands one past the offending
// character. At end of text, Peek returns '\0', which then fails as a missing separator.
Position++;
if (next == '}') return JsonNode.FromMap(values);
if (next != ',') throw Error("Expected ',' or '}'");
}
}

private JsonNode ParseArray(int depth)
{
Position++;
var values = new List<JsonNode>();
SkipWhitespace();
if (Peek() == ']')
{
Position++;
return JsonNode.FromList(values);
}
while (true)
{
SkipWhitespace();
values.Add(ParseValue(depth + 1));
SkipWhitespace();
var next = Peek();
Position++;
if (next == ']') return JsonNode.FromList(values);
if (next != ',') throw Error("Expected ',' or ']'");
}
}

private string ParseString()
{
Position++;
var builder = new StringBuilder();
while (true)
{
if (AtEnd) throw Error("Unterminated string");
var character = text[Position++];
if (character == '"') return builder.ToString();
if (character < 0x20) throw Error("Unescaped control character");
if (character != '\\')
{
builder.Append(character);
continue;
}
if (AtEnd) throw Error("Unterminated escape");
switch (text[Position++])
{
case '"': builder.Append('"'); break;
case '\\': builder.Append('\\'); break;
case '/': builder.Append('/'); break;
case 'b': builder.Append('\b'); break;
case 'f': builder.Append('\f'); break;
case 'n': builder.Append('\n'); break;
case 'r': builder.Append('\r'); break;
case 't': builder.Append('\t'); break;
case 'u': builder.Append(ParseUnicodeEscape()); break;
default: throw Error("Invalid string escape");
}
}
}

private char ParseUnicodeEscape()
{
if (Position + 4 > text.Length) throw Error("Truncated unicode escape");
var value = 0;
for (var i = 0; i < 4; i++)
{
var digit = HexValue(text[Position++]);
if (digit < 0) throw Error("Invalid unicode escape");
value = (value << 4) | digit;
}
return (char)value;
}

private static int HexValue(char character) => character switch
{
>= '0' and <= '9' => character - '0',
>= 'a' and <= 'f' => character - 'a' + 10,
>= 'A' and <= 'F' => character - 'A' + 10,
_ => -1
};

private JsonNode ParseNumber()
{
var start = Position;
if (Peek() == '-') Position++;
// A leading zero is taken as the whole integer part, so "01" parses as 0 and leaves "1" for the
// caller, which then rejects it.
if (Peek() == '0')
{
Position++;
}
else if (Peek() is >= '1' and <= '9')
{
while (Peek() is >= '0' and <= '9') Position++;
}
else throw Error("Invalid number");
if (Peek() == '.')
{
Position++;
if (Peek() is not (>= '0' and <= '9')) throw Error("Invalid number fraction");
while (Peek() is >= '0' and <= '9') Position++;
}
if (Peek() is 'e' or 'E')
{
Position++;
if (Peek() is '+' or '-') Position++;
if (Peek() is not (>= '0' and <= '9')) throw Error("Invalid number exponent");
while (Peek() is >= '0' and <= '9') Position++;
}
// Only text the grammar above has already accepted reaches the conversion. A value that overflows
// double, such as 1e400, fails this condition.
if (!double.TryParse(text.Substring(start, Position - start), System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out var value) || double.IsInfinity(value))
throw Error("Invalid number");
return JsonNode.FromNumber(value);
}

private void ExpectLiteral(string literal)
{
// CompareOrdinal compares at most literal.Length characters and treats a shorter remainder as
// unequal, so a truncated "tru" at end of text fails.
if (string.CompareOrdinal(text, Position, literal, 0, literal.Length) != 0)
throw Error("Invalid literal");
Position += literal.Length;
}

private char Peek() => Position < text.Length ? text[Position] : '\0';
private JsonParseException Error(string message) => new JsonParseException(message + " at offset " + Position);
}
}
