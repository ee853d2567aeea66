/*
 * Uppercases selected class-name strings inside the raw bytes of an XML document without
 * re-serializing it. The code parses the bytes with line info and collects text nodes and
 * attributes at fixed element paths. It keeps the ones that match `namePattern` but are not
 * already uppercase, then maps each one's line and column to a character offset in the strictly
 * decoded UTF-8 text and uppercases those characters in place. The result must keep the same byte
 * length, parse again with no miscased names left, and differ from the input in between 1 and the
 * targets' total length of bytes. Any failed check returns the original bytes with count 0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using Resources;

namespace Annotations;

/// <summary>
/// Uppercases class names of an IDS document that are not written in
/// uppercase. Byte for byte, replacing only the changed characters; when the
/// result cannot be verified the input is returned untouched.
/// </summary>
internal static class XmlCaseFixer {
    private static readonly XNamespace primaryNamespace = (XNamespace)StringTable.LookupString84();

    private static readonly XNamespace secondaryNamespace = (XNamespace)StringTable.LookupString83();

    /// <summary>
    /// The pattern ignores case, so a name matches in any casing. `IsMiscased` then separates out
    /// the names already in uppercase.
    /// </summary>
    private static readonly Regex namePattern = new Regex(StringTable.LookupString86(), RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

    /// <summary>
    /// Folds the defect when it is evident, else returns the input untouched.
    /// </summary>
    public static (byte[], int) NormalizeXmlCase(byte[] bytes, long maxCharacters) {
        // `Parse` returns null on malformed input, on a DOCTYPE and on documents over
        // `maxCharacters`. All of these return the input with count 0.
        XDocument document = Parse(bytes, maxCharacters);
        if (document == null) {
            return (bytes, 0);
        }
        // `ToList` materializes the lazy `Candidates` iterator, because `targets` is read several
        // times: `Count`, the loop and the final `Sum`.
        List<FixTarget> targets = Candidates(document).Where((FixTarget c) => IsMiscased(c.GetText())).ToList();
        if (targets.Count == 0) {
            return (bytes, 0);
        }
        // Skips a UTF-8 byte order mark (EF BB BF) so character offsets line up with the parser's
        // positions. The mark is copied back unchanged when the result is built.
        int bomLength = (bytes.Length >= 3 && bytes[0] == 239 && bytes[1] == 187 && bytes[2] == 191) ? 3 : 0;
        // `throwOnInvalidBytes` makes invalid UTF-8 throw instead of being replaced with U+FFFD,
        // since such a replacement would change bytes outside the targets.
        UTF8Encoding encoding = new UTF8Encoding(encoderShouldEmitUTF8Identifier: false, throwOnInvalidBytes: true);
        string source;
        try {
            source = encoding.GetString(bytes, bomLength, bytes.Length - bomLength);
        } catch (DecoderFallbackException) {
            return (bytes, 0);
        }
        List<int> lineStarts = LineStarts(source);
        char[] chars = source.ToCharArray();
        foreach (FixTarget item in targets) {
            int offset = Offset(lineStarts, item.GetLine(), item.GetColumn());
            // An attribute's line info points at its name, so `FirstValueOffset` moves to the
            // first character after the opening quote. A text node's position is already the start
            // of its text.
            int start = (item.HasAttribute() ? FirstValueOffset(source, offset) : offset);
            // Requires the source to hold the parsed value literally at that offset. With text
            // such as `a&amp;b` the parsed value is `a&b`, the comparison fails, and the whole
            // document is returned untouched.
            if (start < 0 || start + item.GetText().Length > chars.Length || string.CompareOrdinal(source, start, item.GetText(), 0, item.GetText().Length) != 0) {
                return (bytes, 0);
            }
            // Changes characters one for one, so the string length is unchanged and offsets for
            // later targets stay valid.
            for (int i = 0; i < item.GetText().Length; i++) {
                chars[start + i] = char.ToUpperInvariant(chars[start + i]);
            }
        }
        byte[] body = encoding.GetBytes(chars);
        byte[] result = new byte[bomLength + body.Length];
        Array.Copy(bytes, result, bomLength);
        Array.Copy(body, 0, result, bomLength, body.Length);
        // A character whose uppercase form has a different UTF-8 length would shift every later
        // byte, so any change in length rejects the result.
        if (result.Length != bytes.Length) {
            return (bytes, 0);
        }
        // The re-parse confirms that the result is still well-formed and that no candidate is
        // still miscased.
        XDocument check = Parse(result, maxCharacters);
        if (check == null || Candidates(check).Any((FixTarget c) => IsMiscased(c.GetText()))) {
            return (bytes, 0);
        }
        int changed = 0;
        for (int j = 0; j < bytes.Length; j++) {
            if (bytes[j] != result[j]) {
                changed++;
            }
        }
        // Each uppercased character may change at most one byte here. With targets `"abc"` and
        // `"de"`, at most 5 bytes may differ, and 0 differing bytes means nothing was folded.
        if (changed == 0 || changed > targets.Sum((FixTarget c) => c.GetText().Length)) {
            return (bytes, 0);
        }
        // The count is the number of names folded, not the number of bytes changed.
        return (result, targets.Count);
    }

    private static bool IsMiscased(string text) {
        return namePattern.IsMatch(text) && !string.Equals(text, text.ToUpperInvariant(), StringComparison.Ordinal);
    }

    /// <summary>
    /// Lazily yields two kinds of targets from each matching element's first section child. The
    /// first kind is direct children whose only node is a plain text node. The second kind is the
    /// given unqualified attribute on descendants in the secondary namespace.
    /// </summary>
    private static IEnumerable<FixTarget> Candidates(XDocument document) {
        foreach (XElement element in document.Descendants(primaryNamespace + StringTable.LookupString48())) {
            XElement section = element.Element(primaryNamespace + StringTable.LookupString115());
            if (section == null) {
                continue;
            }
            foreach (XElement child in section.Elements(primaryNamespace + StringTable.LookupString131())) {
                // Requiring exactly one node skips comments and mixed content, whose text would
                // not be one contiguous run in the source.
                if (child.Nodes().Count() != 1) {
                    continue;
                }
                XText text = child.FirstNode as XText;
                // CDATA sections are skipped even though `XCData` derives from `XText`.
                if (text == null || text is XCData) {
                    continue;
                }
                IXmlLineInfo lineInfo = text;
                if (!lineInfo.HasLineInfo()) {
                    continue;
                }
                yield return new FixTarget(text.Value, lineInfo.LineNumber, lineInfo.LinePosition, isAttribute: false);
            }
            foreach (XElement descendant in section.Descendants(secondaryNamespace + StringTable.LookupString135())) {
                XAttribute attribute = descendant.Attribute((XName)StringTable.LookupString36());
                if (attribute == null) {
                    continue;
                }
                IXmlLineInfo lineInfo = attribute;
                if (!lineInfo.HasLineInfo()) {
                    continue;
                }
                yield return new FixTarget(attribute.Value, lineInfo.LineNumber, lineInfo.LinePosition, isAttribute: true);
            }
        }
    }

    /// <summary>
    /// The throwing loader configuration, rebuilt from nothing: this
    /// assembly's hardening configuration does not compile into one that
    /// another assembly may consume.
    /// </summary>
    private static XDocument Parse(byte[] bytes, long maxCharacters) {
        // DTDs are prohibited and no resolver is set, so a DOCTYPE raises `XmlException`, as does
        // exceeding `maxCharacters`. Only that exception is caught. `SetLineInfo` is what gives
        // `Candidates` its positions.
        try {
            XmlReaderSettings settings = new XmlReaderSettings {
                DtdProcessing = DtdProcessing.Prohibit,
                XmlResolver = null,
                MaxCharactersInDocument = maxCharacters,
                CloseInput = true
            };
            using XmlReader reader = XmlReader.Create(new MemoryStream(bytes, writable: false), settings);
            return XDocument.Load(reader, LoadOptions.PreserveWhitespace | LoadOptions.SetLineInfo);
        } catch (XmlException) {
            return null;
        }
    }

    /// <summary>
    /// Counts CRLF, lone CR and lone LF each as one line break. For `"a\r\nb\rc"` the line starts
    /// are `[0,3,5]`.
    /// </summary>
    private static List<int> LineStarts(string source) {
        List<int> starts = new List<int> { 0 };
        for (int i = 0; i < source.Length; i++) {
            if (source[i] == '\r') {
                if (i + 1 < source.Length && source[i + 1] == '\n') {
                    i++;
                }
                starts.Add(i + 1);
            } else if (source[i] == '\n') {
                starts.Add(i + 1);
            }
        }
        return starts;
    }

    private static int Offset(List<int> lineStarts, int line, int column) {
        if (line < 1 || line > lineStarts.Count) {
            return -1;
        }
        return lineStarts[line - 1] + column - 1;
    }

    /// <summary>
    /// Looks for the first `=` after the attribute name. Then it skips only whitespace up to a
    /// quote of either kind; any other character yields -1.
    /// </summary>
    private static int FirstValueOffset(string source, int nameOffset) {
        if (nameOffset < 0) {
            return -1;
        }
        int equalsIndex = source.IndexOf('=', nameOffset);
        if (equalsIndex < 0) {
            return -1;
        }
        for (int i = equalsIndex + 1; i < source.Length; i++) {
            if (source[i] == '"' || source[i] == '\'') {
                return i + 1;
            }
            if (!char.IsWhiteSpace(source[i])) {
                return -1;
            }
        }
        return -1;
    }

    /// <summary>
    /// One candidate name: its parsed text, its 1-based line and column, and whether the position
    /// is an attribute name rather than the start of a text node.
    /// </summary>
    private readonly struct FixTarget {
        private readonly string text;
        private readonly int line;
        private readonly int column;
        private readonly bool isAttribute;

        public FixTarget(string text, int line, int column, bool isAttribute) {
            this.text = text;
            this.line = line;
            this.column = column;
            this.isAttribute = isAttribute;
        }

        public string GetText() {
            return text;
        }

        public int GetLine() {
            return line;
        }

        public int GetColumn() {
            return column;
        }

        public bool HasAttribute() {
            return isAttribute;
        }
    }
}
