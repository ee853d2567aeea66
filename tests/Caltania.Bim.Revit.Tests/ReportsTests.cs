using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Caltania.Bim.Presentation.Norms;
using Caltania.Bim.Presentation.Pdf;

namespace Caltania.Bim.Revit.Tests;

public partial class ReportsTests
{
    // The text a PDF shows, one string per text object in page order: each font's ToUnicode map turns the glyph ids back into text.
    internal static List<string> PdfTexts(byte[] pdf)
    {
        // ISO-8859-1 maps each byte to one character, so string offsets in file are byte offsets
        // in pdf, which Stream relies on.
        var file = Encoding.GetEncoding("ISO-8859-1").GetString(pdf);
        // Object bodies are keyed by object number. Only generation 0 objects with \n line ends
        // are matched.
        var objects = Regex.Matches(file, @"(\d+) 0 obj\n(.*?)\nendobj", RegexOptions.Singleline).Cast<Match>()
            .ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value);
        string Stream(string body)
        {
            Assert.StartsWith("<<", body);
            // Skips "stream\n" (7 bytes) and the 2-byte zlib header, since DeflateStream reads raw
            // deflate. The 10 bytes left off the end are "\nendstream".
            var start = body.IndexOf("stream\n", StringComparison.Ordinal) + 9;
            using var inflate = new DeflateStream(new MemoryStream(pdf.Skip(file.IndexOf(body, StringComparison.Ordinal) + start).Take(body.Length - start - 10).ToArray()), CompressionMode.Decompress);
            using var text = new StreamReader(inflate, Encoding.ASCII);
            return text.ReadToEnd();
        }
        var maps = new Dictionary<string, Dictionary<string, string>>();
        // Font names are read from the first page object only, and their maps then decode every
        // page.
        foreach (Match font in Regex.Matches(objects.Values.First(o => o.Contains("/Type /Page ")), @"/(F\d) (\d+) 0 R"))
        {
            var unicode = Regex.Match(objects[font.Groups[2].Value], @"/ToUnicode (\d+) 0 R").Groups[1].Value;
            // Each bfchar maps a 4-hex-digit glyph id to one or more UTF-16 units of 4 hex digits
            // each.
            maps[font.Groups[1].Value] = Regex.Matches(Stream(objects[unicode]), "<([0-9A-F]{4})> <([0-9A-F]+)>").Cast<Match>()
                .ToDictionary(m => m.Groups[1].Value, m => string.Concat(Enumerable.Range(0, m.Groups[2].Length / 4).Select(i => (char)int.Parse(m.Groups[2].Value.Substring(4 * i, 4), NumberStyles.HexNumber))));
        }
        // Pages come in the order their /Contents references appear in the file.
        var pages = Regex.Matches(file, @"/Contents (\d+) 0 R").Cast<Match>().Select(m => Stream(objects[m.Groups[1].Value]));
        // A glyph with no map entry becomes U+FFFD, so it shows up in an assertion rather than
        // throwing.
        return pages.SelectMany(page => Regex.Matches(page, @"/(F\d) [\d.]+ Tf [\d.]+ [\d.]+ Td <([0-9A-F]*)> Tj").Cast<Match>()
            .Select(m => string.Concat(Enumerable.Range(0, m.Groups[2].Length / 4).Select(i => maps[m.Groups[1].Value].TryGetValue(m.Groups[2].Value.Substring(4 * i, 4), out var c) ? c : "\uFFFD")))).ToList();
    }

    // Each sheet of a workbook by name, as rows of cell texts.
    internal static Dictionary<string, List<List<string>>> XlsxCells(byte[] xlsx)
    {
        using var zip = new ZipArchive(new MemoryStream(xlsx));
        XDocument Part(string name) { using var s = zip.GetEntry(name)!.Open(); return XDocument.Load(s); }
        XNamespace main = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
        // Sheet names are taken in workbook order, and the i-th is read from sheet{i+1}.xml.
        // c.Value is the text inside the cell, so a shared-string cell would give its index.
        var sheets = Part("xl/workbook.xml").Descendants(main + "sheet").Select(s => (string)s.Attribute("name")!).ToList();
        return sheets.Select((name, i) => (name, rows: Part("xl/worksheets/sheet" + (i + 1) + ".xml").Descendants(main + "row")
                .Select(r => r.Elements(main + "c").Select(c => c.Value).ToList()).ToList()))
            .ToDictionary(s => s.name, s => s.rows);
    }

    [Fact]
    public void PdfDocumentEmbedsTheFontSubsetAndRepeatsTheTableHeaderOnEveryPage()
    {
        var fonts = PdfDocument.SystemFonts();
        var doc = new PdfDocument(fonts.Regular, fonts.Bold, "Отчёт", "ru", new DateTimeOffset(2026, 5, 6, 10, 0, 0, TimeSpan.Zero)) { Footer = (page, count) => page + " / " + count };
        doc.Text("Нормы · Norms", 18, null, true);
        doc.Table([200, 100], [new PdfCell("Rule"), new PdfCell("Count", false, null, true)],
            Enumerable.Range(1, 80).Select(i => (IReadOnlyList<PdfCell>)[new PdfCell("Правило " + i), new PdfCell(i.ToString(CultureInfo.InvariantCulture), false, PdfColor.Hex("B42318"), true)]), 9);
        var pdf = doc.Save();

        var texts = PdfTexts(pdf);
        Assert.Equal("Нормы · Norms", texts[0]);
        Assert.Contains("Правило 80", texts);
        Assert.True(texts.Count(t => t == "Rule") > 1, "the header repeats on the next page");
        // The footer of page 1 reads "1 / N", and N equals the number of "Rule" headers, one per
        // page.
        Assert.Equal("1 / " + texts.Count(t => t == "Rule"), texts.First(t => t.StartsWith("1 / ", StringComparison.Ordinal)));
    }
}
