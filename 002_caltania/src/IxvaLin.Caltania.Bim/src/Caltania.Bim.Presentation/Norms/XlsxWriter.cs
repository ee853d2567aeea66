using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace Caltania.Bim.Presentation.Norms
{
    /// <summary>One worksheet: its name, a header row and the rows under it.</summary>
    public sealed class XlsxSheet
    {
        public XlsxSheet(string name, IReadOnlyList<string> header, IReadOnlyList<IReadOnlyList<object>> rows)
        {
            Name = name;
            Header = header;
            Rows = rows;
        }

        public string Name { get; }
        public IReadOnlyList<string> Header { get; }
        public IReadOnlyList<IReadOnlyList<object>> Rows { get; }
    }

    /// <summary>
    /// Writes sheets as an Office Open XML workbook: a zip of the workbook, its relations and one
    /// part per sheet, with numbers as numbers and every other value as an inline string.
    /// </summary>
    public static class XlsxWriter
    {
        private const string Main = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
        private const string Relations = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        private const string Package = "http://schemas.openxmlformats.org/package/2006/";

        public static byte[] Write(IReadOnlyList<XlsxSheet> sheets)
        {
            var names = new List<string>();
            foreach (var sheet in sheets)
            {
                // Excel's rules: at most 31 characters, none of []:*?/\ and unique ignoring case.
                var name = new string((sheet.Name ?? string.Empty).Select(c => "[]:*?/\\".IndexOf(c) >= 0 ? ' ' : c).ToArray()).Trim();
                name = name.Length == 0 ? "Sheet" : name;
                var unique = name.Length > 31 ? name.Substring(0, 31) : name;
                for (var n = 2; names.Contains(unique, StringComparer.OrdinalIgnoreCase); n++)
                {
                    var suffix = " (" + n.ToString(CultureInfo.InvariantCulture) + ")";
                    unique = (name.Length + suffix.Length > 31 ? name.Substring(0, 31 - suffix.Length) : name) + suffix;
                }
                names.Add(unique);
            }

            using var buffer = new MemoryStream();
            using (var zip = new ZipArchive(buffer, ZipArchiveMode.Create, true))
            {
                var numbers = Enumerable.Range(1, names.Count).ToList();
                Add(zip, "[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\">"
                    + "<Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/>"
                    + "<Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/>"
                    + string.Concat(numbers.Select(i => "<Override PartName=\"/xl/worksheets/sheet" + i + ".xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/>"))
                    + "</Types>");
                Add(zip, "_rels/.rels", "<Relationships xmlns=\"" + Package + "relationships\"><Relationship Id=\"rId1\" Type=\"" + Relations + "/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>");
                Add(zip, "xl/workbook.xml", "<workbook xmlns=\"" + Main + "\" xmlns:r=\"" + Relations + "\"><sheets>"
                    + string.Concat(numbers.Select(i => "<sheet name=\"" + Escape(names[i - 1]) + "\" sheetId=\"" + i + "\" r:id=\"rId" + i + "\"/>"))
                    + "</sheets></workbook>");
                Add(zip, "xl/_rels/workbook.xml.rels", "<Relationships xmlns=\"" + Package + "relationships\">"
                    + string.Concat(numbers.Select(i => "<Relationship Id=\"rId" + i + "\" Type=\"" + Relations + "/worksheet\" Target=\"worksheets/sheet" + i + ".xml\"/>"))
                    + "</Relationships>");
                foreach (var i in numbers)
                {
                    var sheet = sheets[i - 1];
                    var text = new StringBuilder("<worksheet xmlns=\"" + Main + "\"><sheetData>");
                    var rows = new[] { sheet.Header.Cast<object>().ToList() }.Concat(sheet.Rows).ToList();
                    for (var r = 0; r < rows.Count; r++)
                    {
                        text.Append("<row r=\"").Append(r + 1).Append("\">");
                        for (var c = 0; c < rows[r].Count; c++)
                        {
                            Cell(text, Column(c) + (r + 1).ToString(CultureInfo.InvariantCulture), rows[r][c]);
                        }
                        text.Append("</row>");
                    }
                    Add(zip, "xl/worksheets/sheet" + i + ".xml", text.Append("</sheetData></worksheet>").ToString());
                }
            }
            return buffer.ToArray();
        }

        private static void Cell(StringBuilder text, string reference, object value)
        {
            switch (value)
            {
                case null:
                    return;
                case bool flag:
                    text.Append("<c r=\"").Append(reference).Append("\" t=\"b\"><v>").Append(flag ? 1 : 0).Append("</v></c>");
                    return;
                case int or long or uint or ulong or short or float or double or decimal:
                    var number = ((IFormattable)value).ToString(value is double or float ? "R" : null, CultureInfo.InvariantCulture);
                    text.Append("<c r=\"").Append(reference).Append("\"><v>").Append(number).Append("</v></c>");
                    return;
                default:
                    var s = Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
                    if (s.Length > 0)
                    {
                        text.Append("<c r=\"").Append(reference).Append("\" t=\"inlineStr\"><is><t xml:space=\"preserve\">").Append(Escape(s)).Append("</t></is></c>");
                    }
                    return;
            }
        }

        private static string Column(int index)
        {
            var name = string.Empty;
            for (index++; index > 0; index = (index - 1) / 26)
            {
                name = (char)('A' + (index - 1) % 26) + name;
            }
            return name;
        }

        private static string Escape(string value) =>
            new string(value.Where(c => c >= ' ' || c == '\t' || c == '\n' || c == '\r').ToArray())
                .Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");

        private static void Add(ZipArchive zip, string path, string xml)
        {
            var entry = zip.CreateEntry(path, CompressionLevel.Optimal);
            entry.LastWriteTime = new DateTimeOffset(1980, 1, 1, 0, 0, 0, TimeSpan.Zero);
            using var stream = entry.Open();
            var bytes = new UTF8Encoding(false).GetBytes("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>\n" + xml);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
