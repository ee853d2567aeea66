using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using Resources;

namespace App.Xml;

/// <summary>
/// Uppercases candidate name values in an XML document at byte level: only the
/// letters inside the located values change, so line endings, encoding and
/// everything else in the document stay exactly as they were. Where a document
/// is not edited at all, the original bytes are returned unchanged.
/// </summary>
internal static class XmlTextPatcher
{
    private static readonly XNamespace s_elementNamespace = StringTable.nD();

    private static readonly XNamespace s_restrictionNamespace = StringTable.nd();

    private static readonly Regex s_candidatePattern = new Regex(
        StringTable.nE(),
        RegexOptions.IgnoreCase
            | RegexOptions.CultureInvariant
    );

    private readonly struct LocatedText
    {
        public LocatedText(string text, int line, int column, bool isAttribute)
        {
            Text = text;
            Line = line;
            Column = column;
            IsAttribute = isAttribute;
        }

        public string Text { get; }

        public int Line { get; }

        public int Column { get; }

        public bool IsAttribute { get; }
    }

    /// <summary>
    /// Returns a copy of <paramref name="content"/> with every candidate value
    /// uppercased, together with the number of values changed. When no value
    /// qualifies, or the edit cannot be verified, the original bytes are
    /// returned and the count is 0.
    /// </summary>
    public static (byte[] Content, int CaseFlippedTokenCount) PatchDocument(byte[] content, long maxContentChars)
    {
        // Content that does not parse under the restricted settings is returned unchanged.
        XDocument document = TryParseCaseDocument(content, maxContentChars);
        if (document == null)
        {
            return (content, 0);
        }

        List<LocatedText> edits = FindCandidates(document)
            .Where(item => NeedsUppercasing(item.Text))
            .ToList();
        if (edits.Count == 0)
        {
            return (content, 0);
        }

        // A UTF-8 BOM is excluded from decoding and copied back byte for byte below.
        int utf8Bom = content.Length >= 3
            && content[0] == 0xEF
            && content[1] == 0xBB
            && content[2] == 0xBF
            ? 3
            : 0;

        // Throwing on invalid bytes stops them from being replaced with U+FFFD, which would change
        // the bytes on re-encoding.
        UTF8Encoding encoding = new UTF8Encoding(false, true);
        string text;
        try
        {
            text = encoding.GetString(content, utf8Bom, content.Length - utf8Bom);
        }
        catch (DecoderFallbackException)
        {
            // Content that is not valid UTF-8 cannot be safely decoded or
            // round-tripped back to the original bytes.
            return (content, 0);
        }

        // Line info counts CR, LF and CRLF each as one break, so line starts are computed the same
        // way.
        List<int> lineStarts = GetLineStarts(text);
        char[] chars = text.ToCharArray();
        foreach (LocatedText edit in edits)
        {
            int start = GetOffset(lineStarts, edit.Line, edit.Column);
            // For an attribute, line info points at its name, so the offset is moved to the first
            // character after the opening quote.
            int offset = edit.IsAttribute ? FindValueStart(text, start) : start;
            // If the raw text at the offset differs from the parsed value, for example because of
            // entity references or normalized whitespace, the whole patch is abandoned rather than
            // editing the wrong characters.
            if (offset < 0
                || offset + edit.Text.Length > chars.Length
                || string.CompareOrdinal(text, offset, edit.Text, 0, edit.Text.Length) != 0)
            {
                return (content, 0);
            }

            for (int index = 0; index < edit.Text.Length; index++)
            {
                chars[offset + index] = char.ToUpperInvariant(chars[offset + index]);
            }
        }

        byte[] flippedBody = encoding.GetBytes(chars);
        byte[] flipped = new byte[utf8Bom + flippedBody.Length];
        Array.Copy(content, flipped, utf8Bom);
        Array.Copy(flippedBody, 0, flipped, utf8Bom, flippedBody.Length);

        // Some characters change their UTF-8 length when uppercased. Any length change is refused
        // so that offsets and the rest of the document stay unchanged.
        if (flipped.Length != content.Length)
        {
            // An uppercase edit that changes the byte length is rejected.
            return (content, 0);
        }

        // A second parse confirms the result is still well-formed and that no candidate still
        // needs uppercasing.
        XDocument recheck = TryParseCaseDocument(flipped, maxContentChars);
        if (recheck == null || FindCandidates(recheck).Any(item => NeedsUppercasing(item.Text)))
        {
            return (content, 0);
        }

        int changedBytes = 0;
        for (int index = 0; index < content.Length; index++)
        {
            if (content[index] != flipped[index])
            {
                changedBytes++;
            }
        }

        // Changed bytes can never exceed the characters inside the edited values. A higher count
        // means bytes outside them changed.
        if (changedBytes == 0 || changedBytes > edits.Sum(item => item.Text.Length))
        {
            return (content, 0);
        }

        // The count is the number of values edited, not the number of characters changed.
        return (flipped, edits.Count);
    }

    private static bool NeedsUppercasing(string value)
    {
        // Values that are already uppercase are skipped, so a second run over patched output finds
        // nothing to edit.
        return s_candidatePattern.IsMatch(value)
            && !string.Equals(value, value.ToUpperInvariant(), StringComparison.Ordinal);
    }

    /// <summary>
    /// Every candidate value of <paramref name="document"/>: single text children
    /// and restriction attributes below each matching section, with their
    /// 1-based line and column.
    /// </summary>
    private static IEnumerable<LocatedText> FindCandidates(XDocument document)
    {
        foreach (XElement section in document.Descendants(s_elementNamespace + StringTable.NQ()))
        {
            XElement container = section.Element(s_elementNamespace + StringTable.lg());
            if (container == null)
            {
                continue;
            }

            foreach (XElement valueElement in container.Elements(s_elementNamespace + StringTable.nY()))
            {
                // Only elements with exactly one plain text child qualify. In empty, mixed or
                // CDATA content the raw text would not line up with the parsed value.
                if (valueElement.Nodes().Count() != 1)
                {
                    continue;
                }

                XText textNode = valueElement.FirstNode as XText;
                if (textNode == null || textNode is XCData)
                {
                    continue;
                }

                IXmlLineInfo textInfo = textNode;
                if (!textInfo.HasLineInfo())
                {
                    continue;
                }

                yield return new LocatedText(textNode.Value, textInfo.LineNumber, textInfo.LinePosition, false);
            }

            foreach (XElement restriction in container.Descendants(s_restrictionNamespace + StringTable.OA()))
            {
                XAttribute attribute = restriction.Attribute(StringTable.ha());
                if (attribute == null)
                {
                    continue;
                }

                IXmlLineInfo attributeInfo = attribute;
                if (!attributeInfo.HasLineInfo())
                {
                    continue;
                }

                yield return new LocatedText(attribute.Value, attributeInfo.LineNumber, attributeInfo.LinePosition, true);
            }
        }
    }

    /// <summary>
    /// Parses <paramref name="content"/> as XML with DTDs prohibited and no
    /// external resolver. Returns <c>null</c> for content that is not parseable
    /// XML in that restricted form.
    /// </summary>
    private static XDocument TryParseCaseDocument(byte[] content, long maxContentChars)
    {
        try
        {
            // With DTDs prohibited and no resolver, nothing is fetched or expanded beyond the
            // predefined entities. A document over the character cap fails to load. Only
            // XmlException is caught; other exceptions propagate.
            XmlReaderSettings settings = new XmlReaderSettings
            {
                DtdProcessing = DtdProcessing.Prohibit,
                XmlResolver = null,
                MaxCharactersInDocument = maxContentChars,
                CloseInput = true,
            };
            using (XmlReader reader = XmlReader.Create(new MemoryStream(content, false), settings))
            {
                return XDocument.Load(
                    reader,
                    LoadOptions.PreserveWhitespace | LoadOptions.SetLineInfo
                );
            }
        }
        catch (XmlException)
        {
            return null;
        }
    }

    /// <summary>
    /// Maps a 1-based line/column in the post-BOM text to a 0-based character
    /// offset, or -1 when the line does not exist.
    /// </summary>
    private static int GetOffset(List<int> lineStarts, int line, int column)
    {
        if (line < 1 || line > lineStarts.Count)
        {
            return -1;
        }

        return lineStarts[line - 1] + column - 1;
    }

    /// <summary>
    /// Returns the 0-based index of the first character of the quoted value that
    /// follows the first <c>=</c> at or after <paramref name="offset"/>, or -1
    /// when anything but whitespace stands between the <c>=</c> and the quote.
    /// </summary>
    private static int FindValueStart(string text, int offset)
    {
        if (offset < 0)
        {
            return -1;
        }

        // Whitespace is allowed between the '=' and the opening quote.
        int equals = text.IndexOf('=', offset);
        if (equals < 0)
        {
            return -1;
        }

        for (int index = equals + 1; index < text.Length; index++)
        {
            char character = text[index];
            if (character == '"' || character == '\'')
            {
                return index + 1;
            }

            if (!char.IsWhiteSpace(text[index]))
            {
                return -1;
            }
        }

        return -1;
    }

    /// <summary>
    /// Character offset of the start of every line (1-based line numbers, so
    /// entry 0 is offset 0).
    /// </summary>
    private static List<int> GetLineStarts(string text)
    {
        List<int> lineStarts = new List<int>
        {
            0,
        };
        for (int index = 0; index < text.Length; index++)
        {
            if (text[index] == '\r')
            {
                // CRLF counts as a single break: the LF is skipped so that the next line starts
                // after it.
                if (index + 1 < text.Length && text[index + 1] == '\n')
                {
                    index++;
                }

                lineStarts.Add(index + 1);
            }
            else if (text[index] == '\n')
            {
                lineStarts.Add(index + 1);
            }
        }

        return lineStarts;
    }
}
