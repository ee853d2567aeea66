/*
 * Lays out text, rules and tables on A4 pages kept as content-stream strings, then serializes them
 * as a PDF with two embedded TrueType subsets. Drawing calls move a shared cursor y down from the
 * top margin and open a new page when it would pass the bottom floor. Each Show encodes text as
 * glyph ids and records the glyphs used in that face's EmbeddedFont. Save stamps footers first and
 * then builds font objects from those recorded glyphs, so all drawing must happen before Save.
 * Objects are numbered in creation order, written with byte offsets and indexed by a
 * cross-reference table.
 */
namespace Caltania.Bim.Presentation.Pdf;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// A small PDF 1.7 writer with embedded, subsetted TrueType fonts. Text is emitted
/// as hex glyph ids with Identity-H encoding and a ToUnicode map per font.
/// </summary>
public sealed class PdfDocument
{
    /// <summary>
    /// A4 in points: 210 by 297 millimetres at 72 points per inch.
    /// </summary>
    public const double PageWidth = 595.28;
    public const double PageHeight = 841.89;
    public const double Margin = 48;
    /// <summary>
    /// Together with Margin this sets the content floor that Need and Table keep to, 48 + 28 = 76
    /// points above the page bottom, leaving room for the footer drawn at 44.
    /// </summary>
    const double footerBand = 28;

    readonly EmbeddedFont regular;
    readonly EmbeddedFont bold;
    readonly string title;
    readonly string language;
    readonly DateTimeOffset created;
    readonly List<StringBuilder> pages = [];
    StringBuilder page = new();
    /// <summary>
    /// Baseline cursor in PDF coordinates, measured up from the page bottom, so moving down
    /// subtracts.
    /// </summary>
    double y;

    /// <summary>Builds the footer text of a page from its number and the page count.</summary>
    public Func<int, int, string>? Footer { get; set; }

    public PdfDocument(TrueTypeFont regular, TrueTypeFont bold, string title, string language, DateTimeOffset created)
    {
        // F1 and F2 are the resource names used in Tf operators and in each page's /Font
        // dictionary.
        this.regular = new(regular ?? throw new ArgumentNullException(nameof(regular)), "F1");
        this.bold = new(bold ?? throw new ArgumentNullException(nameof(bold)), "F2");
        this.title = title;
        this.language = language;
        this.created = created;
        // Opens the first page so y starts at PageHeight - Margin before any drawing call.
        NewPage();
    }

    /// <summary>Usable width between the margins.</summary>
    public static double Width => PageWidth - 2 * Margin;

    /// <summary>
    /// Finds a regular and bold face pair that may be embedded as a subset, looked up
    /// in the system font folder and the other font roots. Throws when no such pair
    /// is found.
    /// </summary>
    public static (TrueTypeFont Regular, TrueTypeFont Bold) SystemFonts()
    {
        string[] roots = [Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "FONTS_DIRECTORY_1", "FONTS_DIRECTORY_2"];
        // Pairs are tried in list order, each across every root in order; the first pair whose two
        // files exist and both allow subset embedding wins, and a pair that exists but forbids
        // embedding does not end the search.
        foreach (var (r, b) in new[]
        {
            ("Calibri.ttf", "Calibrib.ttf"), ("Carlito-Regular.ttf", "Carlito-Bold.ttf"),
            ("LiberationSans-Regular.ttf", "LiberationSans-Bold.ttf"),
            ("DejaVuSans.ttf", "DejaVuSans-Bold.ttf"),
        })
            foreach (var dir in roots.Where(d => !string.IsNullOrEmpty(d)))
            {
                var rp = Path.Combine(dir, r);
                var bp = Path.Combine(dir, b);
                if (File.Exists(rp) && File.Exists(bp))
                {
                    var face = (TrueTypeFont.Read(File.ReadAllBytes(rp), r),
                        TrueTypeFont.Read(File.ReadAllBytes(bp), b));
                    if (face.Item1.MayEmbedSubset && face.Item2.MayEmbedSubset)
                        return face;
                }
            }
        throw new FileNotFoundException("no embeddable font face (neither Calibri nor Carlito) was found on this host");
    }

    /// <summary>Horizontal advance of a string at a size in points.</summary>
    public double Measure(string text, double size, bool bold = false) =>
        (bold ? this.bold : regular).MeasureWidth(text, size);

    /// <summary>Moves the drawing position down by the given points.</summary>
    public void Space(double points)
    {
        // No page break is checked here; a negative value moves the cursor up.
        y -= points;
    }

    /// <summary>Wraps and draws paragraph text; <paramref name="indent"/> nests it under a heading.</summary>
    public void Text(string text, double size, PdfColor? color = null, bool bold = false, double indent = 0)
    {
        var f = bold ? this.bold : regular;
        // The indent narrows the wrap width as well as shifting x, so indented text still ends at
        // the right margin.
        foreach (var line in WrapLines(f, text, size, Width - indent))
        {
            // Each line takes 1.35 × size; at 10 points that is 13.5, with the baseline 3 points
            // above the line's bottom.
            Need(size * 1.35);
            y -= size * 1.35;
            Show(f, line, Margin + indent, y + size * 0.3, size, color ?? PdfColor.Text);
        }
    }

    /// <summary>
    /// One paragraph from differently colored, weighted runs. Falls back to
    /// wrapped plain text when the runs are wider than the page width, so a long
    /// label still reads instead of spilling past the margin.
    /// </summary>
    public void Runs(IReadOnlyList<(string Text, PdfColor Color, bool Bold)> runs, double size)
    {
        // The runs are not wrapped; they are drawn on one line only when their summed width fits
        // within Width.
        if (runs.Sum(r => (r.Bold ? bold : regular).MeasureWidth(r.Text, size)) > Width)
        {
            // The fallback drops per-run colors and weights: the joined text is wrapped in the
            // regular face and default text color.
            Text(string.Concat(runs.Select(r => r.Text)), size);
            return;
        }
        Need(size * 1.35);
        y -= size * 1.35;
        var x = Margin;
        foreach (var (text, color, bold) in runs)
        {
            var f = bold ? this.bold : regular;
            Show(f, text, x, y + size * 0.3, size, color);
            x += f.MeasureWidth(text, size);
        }
    }

    /// <summary>A hairline rule across the page, padded above and below like block prose.</summary>
    public void Line(PdfColor? color = null)
    {
        // Reserving the full 6 points keeps the rule and its padding on one page.
        Need(6);
        y -= 3;
        Ink(Margin, y, Margin + Width, y, color ?? PdfColor.Line);
        y -= 3;
    }

    /// <summary>
    /// A table with a shaded header that repeats on every new page. Cells wrap
    /// within their column widths, which are in points.
    /// </summary>
    public void Table(IReadOnlyList<double> widths, IReadOnlyList<PdfCell> header, IEnumerable<IReadOnlyList<PdfCell>> rows, double size)
    {
        var lineHeight = size * 1.3;

        // Natural height for a row: the widest cell wrapped at its column width.
        double Height(IReadOnlyList<PdfCell> cells) =>
            cells.Select((c, i) => WrapLines(c.Bold ? bold : regular, c.Text, size, widths[i] - 6).Count)
                .DefaultIfEmpty(1).Max() * lineHeight + 6;

        // Draws one row with its top at y, then moves y below it and rules a line under it.
        void Draw(IReadOnlyList<PdfCell> cells, bool isHeader)
        {
            var h = Height(cells);
            if (isHeader)
                Fill(Margin, y - h, Width, h, new PdfColor(0.95, 0.957, 0.969));
            var x = Margin;
            // Cells beyond the column count are not drawn; a row with fewer cells leaves the
            // remaining columns empty.
            for (var i = 0; i < cells.Count && i < widths.Count; i++)
            {
                var cell = cells[i];
                var f = (cell.Bold || isHeader) ? bold : regular;
                // Starts 3 points below the row top; with the 6 added in Height this gives 3
                // points of padding above and below.
                var top = y - 3;
                foreach (var line in WrapLines(f, cell.Text, size, widths[i] - 6))
                {
                    top -= lineHeight;
                    var lx = cell.Right ? x + widths[i] - 3 - f.MeasureWidth(line, size) : x + 3;
                    Show(f, line, lx, top + size * 0.3, size, cell.Color ?? PdfColor.Text);
                }
                x += widths[i];
            }
            y -= h;
            Ink(Margin, y, Margin + Width, y, PdfColor.Line);
        }

        // Reserves twice the header height, room for the header and a first row of the same
        // height.
        Need(Height(header) * 2);
        Draw(header, true);

        foreach (var row in rows)
        {
            var height = Height(row);
            // A row at least as tall as a page's usable height (841.89 - 96 - 28 = 717.89 points)
            // would not fit after a break either, so it is drawn where it is.
            if (y - height < Margin + 28 && height < PageHeight - 2 * Margin - footerBand)
            {
                NewPage();
                Draw(header, true);
            }
            Draw(row, false);
        }
    }

    /// <summary>Leaves room on the current page, starting a new one when needed.</summary>
    public void Need(double height)
    {
        // Uses the same 76-point floor as Table, so content stays out of the footer band.
        if (y - height < Margin + 28)
            NewPage();
    }

    void NewPage()
    {
        // Earlier pages keep their streams; only the cursor and the current page change.
        page = new();
        pages.Add(page);
        y = PageHeight - Margin;
    }

    void Show(EmbeddedFont f, string text, double x, double baseline, double size, PdfColor color)
    {
        // Empty strings emit no operators, so blank wrapped lines only use vertical space.
        if (text.Length == 0)
            return;
        // Sets the fill color, selects font and size, moves to (x, baseline) and shows a hex
        // string of two-byte glyph ids.
        page.Append($"{Fill(color)}BT /{f.Name} {F(size)} Tf {F(x)} {F(baseline)} Td <{f.EncodeGlyphs(text)}> Tj ET\n");
    }

    void Ink(double x1, double y1, double x2, double y2, PdfColor color) =>
        page.AppendLine($"{Stroke(color)}{F(x1)} {F(y1)} m {F(x2)} {F(y2)} l S");

    void Fill(double x, double y, double w, double h, PdfColor color) =>
        page.AppendLine($"{F(color)} rg {F(x)} {F(y)} {F(w)} {F(h)} re f");

    static string Stroke(PdfColor color) => $"{F(color)} RG ";
    static string Fill(PdfColor color) => $"{F(color)} rg ";

    static string F(PdfColor color) => $"{F(color.Red)} {F(color.Green)} {F(color.Blue)}";
    /// <summary>
    /// Rounds to three decimals and drops trailing zeros with invariant digits, so 12.0 prints as
    /// 12 and 0.9569 as 0.957, never with a comma separator.
    /// </summary>
    internal static string F(double value) => Math.Round(value, 3).ToString("0.###", CultureInfo.InvariantCulture);

    static List<string> WrapLines(EmbeddedFont f, string text, double size, double width)
    {
        var lines = new List<string>();
        // Carriage returns are removed and line feeds force breaks; null or empty text still
        // yields one empty line.
        foreach (var paragraph in (text ?? string.Empty).Replace("\r", string.Empty).Split('\n'))
        {
            var line = new StringBuilder();
            // Splitting on single spaces turns runs of spaces into empty words, which are kept as
            // extra spaces inside a line.
            foreach (var word in paragraph.Split(' '))
            {
                var candidate = line.Length == 0 ? word : $"{line} {word}";
                if (f.MeasureWidth(candidate, size) <= width)
                {
                    line.Clear().Append(candidate);
                    continue;
                }
                if (line.Length > 0)
                {
                    lines.Add(line.ToString());
                    line.Clear();
                }
                // A long unbreakable run, a path for one, wraps between glyphs.
                var rest = word;
                // Cuts the longest prefix that fits, never shorter than one character, so a glyph
                // wider than the column still makes progress; the last piece starts the next line
                // so later words can join it.
                while (f.MeasureWidth(rest, size) > width && rest.Length > 1)
                {
                    var take = rest.Length - 1;
                    while (take > 1 && f.MeasureWidth(rest.Substring(0, take), size) > width)
                        take--;
                    lines.Add(rest.Substring(0, take));
                    rest = rest.Substring(take);
                }
                line.Append(rest);
            }
            // Every paragraph ends a line, even an empty one, which keeps blank lines from the
            // source text.
            lines.Add(line.ToString());
        }
        return lines;
    }

    // ------------------------------------------------------------------ output

    public byte[] Save()
    {
        // Footers are stamped before any font object is built, so their glyphs are recorded in the
        // regular face and included in its subset.
        if (Footer is not null)
            for (var i = 0; i < pages.Count; i++)
            {
                var text = Footer(i + 1, pages.Count);
                // Show writes to the current page, so each target page is swapped in and the
                // current one restored afterwards.
                var previous = page;
                page = pages[i];
                Show(regular, text, Margin, 44, 8, PdfColor.Muted);
                page = previous;
            }

        List<byte[]> objects = [];

        // Reserves an object number before its content exists; numbers are one-based, one more
        // than the list index Put and PutStream write to.
        int Add()
        {
            objects.Add([]);
            return objects.Count;
        }

        void Put(int id, string dictionary) => objects[id - 1] = Ascii(dictionary);
        void PutStream(int id, string dictionary, byte[] data)
        {
            // Length holds the compressed size, the byte count between the stream and endstream
            // keywords.
            var stream = Flate(data);
            using var body = new MemoryStream();
            var head = Ascii("<<" + dictionary + $" /Filter /FlateDecode /Length {stream.Length} >>\nstream\n");
            body.Write(head, 0, head.Length);
            body.Write(stream, 0, stream.Length);
            var tail = Ascii("\nendstream");
            body.Write(tail, 0, tail.Length);
            objects[id - 1] = body.ToArray();
        }

        var catalog = Add();
        var pagesRoot = Add();
        var info = Add();
        // Objects are numbered in call order: catalog 1, page tree 2, info 3, the regular font's
        // five objects 4 to 8 with its Type0 at 4, the bold font's 9 to 13, then a content and
        // page pair per page.
        var fonts = new[] { regular, bold }.Select(f => (Font: f, ObjectId: References(f, Add, Put, PutStream))).ToList();

        var pageIds = new List<int>();
        var resources = "<< /Font << " + string.Join(" ", fonts.Select(k => $"/{k.Font.Name} {k.ObjectId} 0 R")) + " >> >>";
        foreach (var stream in pages)
        {
            var contentId = Add();
            PutStream(contentId, string.Empty, Ascii(stream.ToString()));
            var pageId = Add();
            Put(pageId, $"<< /Type /Page /Parent {pagesRoot} 0 R /MediaBox [0 0 {F(PageWidth)} {F(PageHeight)}] /Resources {resources} /Contents {contentId} 0 R >>");
            pageIds.Add(pageId);
        }

        var parent = string.Join(" ", pageIds.Select(i => $"{i} 0 R"));
        Put(pagesRoot, $"<< /Type /Pages /Kids [{parent}] /Count {pageIds.Count} >>");
        Put(catalog, $"<< /Type /Catalog /Pages {pagesRoot} 0 R /Lang {Text(language)} >>");
        // Fourteen digits from year to second in UTC, followed by Z.
        var when = created.ToUniversalTime().ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + "Z";
        Put(info, $"<< /Title {Text(title)} /Producer {Text("Proofexchange")} /CreationDate ({when}) >>");

        using var file = new MemoryStream();
        file.Write(Ascii("%PDF-1.7\n"), 0, 9);
        file.Write([0x25, 0xE2, 0xE3, 0xCF, 0xD3, 0x0A], 0, 6);
        var offsets = new List<long>();
        for (var i = 0; i < objects.Count; i++)
        {
            offsets.Add(file.Length);
            var number = Ascii($"{i + 1} 0 obj\n");
            file.Write(number, 0, number.Length);
            file.Write(objects[i], 0, objects[i].Length);
            var close = Ascii("\nendobj\n");
            file.Write(close, 0, close.Length);
        }
        var xref = file.Length;
        // Entry 0 is the required free entry with generation 65535; each entry line is 20 bytes
        // including the space before the newline.
        var table = new StringBuilder("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
        foreach (var offset in offsets)
            table.Append(offset.ToString("0000000000", CultureInfo.InvariantCulture)).Append(" 00000 n \n");
        // Size counts the free entry too; startxref holds the byte offset of the xref keyword.
        table.Append("trailer\n<< /Size ").Append(objects.Count + 1).Append(" /Root ").Append(catalog).Append(" 0 R /Info ").Append(info).Append(" 0 R /ID [<5E6E1A7C0B9C44E6A6F24B6A7E2D1F03> <5E6E1A7C0B9C44E6A6F24B6A7E2D1F03>] >>\n")
             .Append("startxref\n").Append(xref.ToString(CultureInfo.InvariantCulture)).Append("\n%%EOF\n");
        var bytes = Ascii(table.ToString());
        file.Write(bytes, 0, bytes.Length);
        return file.ToArray();
    }

    /// <summary>
    /// Builds one font's subset, descriptor, CID font and ToUnicode objects and
    /// returns its Type0 font object. Metrics are scaled to 1000 units per em.
    /// </summary>
    static int References(EmbeddedFont font, Func<int> add, Action<int, string> put, Action<int, string, byte[]> putStream)
    {
        var source = font.Font;
        // A 2048-unit font gets scale 1000/2048 ≈ 0.488, so an advance of 1024 units becomes 500.
        var scale = 1000.0 / source.UnitsPerEm;
        // Sorting keeps the subset, width array and tag the same for the same set of used glyphs.
        var glyphs = font.GlyphMap.Keys.OrderBy(g => g).ToList();
        var name = Tag(source.Name, glyphs);
        // The tag and plus sign mark a subset font; the rest keeps only the letters and digits of
        // the file name.
        var baseName = "/" + name + "+" + new string(Path.GetFileNameWithoutExtension(source.Name).Where(char.IsLetterOrDigit).ToArray());

        var type0 = add();
        var descendant = add();
        var descriptor = add();
        var file = add();
        var toUnicode = add();

        var subset = source.Subset(glyphs);
        // Length1 gives the uncompressed subset size, since the stream itself is compressed.
        putStream(file, $"/Length1 {subset.Length.ToString(CultureInfo.InvariantCulture)}", subset);
        var box = string.Join(" ", source.BoundingBox.Select(v => F(v * scale)));
        // Flags 32 marks the face as nonsymbolic; StemV is 120 for weight 600 or more and 80
        // otherwise.
        put(descriptor, $"<< /Type /FontDescriptor /FontName {baseName} /Flags 32 /FontBBox [{box}] /ItalicAngle 0 /Ascent {F(source.Ascent * scale)} /Descent {F(source.Descent * scale)} /CapHeight {F(source.CapHeight * scale)} /StemV {(source.Weight >= 600 ? 120 : 80)} /FontFile2 {file} 0 R >>");
        // One entry per used glyph, such as "36 [500]"; other glyphs fall back to DW, the advance
        // of glyph 0.
        var width = string.Join(" ", glyphs.Select(glyph => $"{glyph} [{F(source.Advance(glyph) * scale)}]"));
        // CIDToGIDMap Identity makes each two-byte code shown by Tj the glyph id itself.
        put(descendant, $"<< /Type /Font /Subtype /CIDFontType2 /BaseFont {baseName} /CIDSystemInfo << /Registry (Adobe) /Ordering (Identity) /Supplement 0 >> /FontDescriptor {descriptor} 0 R /DW {F(source.Advance(0) * scale)} /W [{width}] /CIDToGIDMap /Identity >>");
        putStream(toUnicode, string.Empty, Ascii(Map(font.GlyphMap)));
        put(type0, $"<< /Type /Font /Subtype /Type0 /BaseFont {baseName} /Encoding /Identity-H /DescendantFonts [{descendant} 0 R] /ToUnicode {toUnicode} 0 R >>");
        return type0;
    }

    /// <summary>
    /// Builds a ToUnicode CMap from each recorded glyph id to the code point it was first drawn
    /// for, so text can be copied and searched.
    /// </summary>
    static string Map(IReadOnlyDictionary<int, int> codes)
    {
        var text = new StringBuilder("/CIDInit /ProcSet findresource begin\n12 dict begin\nbegincmap\n/CIDSystemInfo << /Registry (Adobe) /Ordering (UCS) /Supplement 0 >> def\n/CMapName /Adobe-Identity-UCS def\n/CMapType 2 def\n1 begincodespacerange\n<0000> <FFFF>\nendcodespacerange\n");
        // Glyph 0 is excluded; entries go out in glyph order in blocks of at most 100, so 250
        // glyphs give blocks of 100, 100 and 50.
        var rows = codes.Where(k => k.Key > 0).OrderBy(k => k.Key).ToList();
        for (var start = 0; start < rows.Count; start += 100)
        {
            var chunk = rows.Skip(start).Take(100).ToList();
            text.Append(chunk.Count).Append(" beginbfchar\n");
            foreach (var (glyph, codePoint) in chunk.Select(k => (k.Key, k.Value)))
            {
                var code = char.ConvertFromUtf32(codePoint);
                // A code point outside the basic plane becomes a UTF-16 surrogate pair, so U+1F600
                // maps to <D83DDE00>.
                text.Append('<').Append(glyph.ToString("X4", CultureInfo.InvariantCulture)).Append("> <").Append(string.Concat(code.Select(c => ((int)c).ToString("X4", CultureInfo.InvariantCulture)))).Append(">\n");
            }
            text.Append("endbfchar\n");
        }
        text.Append("endcmap CMapName currentdict /CMap defineresource pop end end");
        return text.ToString();
    }

    /// <summary>
    /// Hashes the font name with its glyph list into a six-letter uppercase tag, so the same subset
    /// always gets the same tag.
    /// </summary>
    static string Tag(string name, IEnumerable<int> widths)
    {
        byte[] hash;
        using (var sha = SHA256.Create())
            hash = sha.ComputeHash(Encoding.UTF8.GetBytes(name + "|" + string.Join(",", widths)));
        return new string(hash.Take(6).Select(b => (char)('A' + b % 26)).ToArray());
    }

    /// <summary>
    /// PDF text string as UTF-16BE hex behind a byte-order mark; "Ab" becomes &lt;FEFF00410062&gt;.
    /// </summary>
    static string Text(string value) => "<FEFF" + string.Concat(value.Select(c => ((int)c).ToString("X4", CultureInfo.InvariantCulture))) + ">";
    /// <summary>
    /// One byte per char; only ASCII passes through unchanged and any char at or above 128 becomes
    /// '?'.
    /// </summary>
    static byte[] Ascii(string value)
    {
        var bytes = new byte[value.Length];
        for (var i = 0; i < value.Length; i++)
            bytes[i] = value[i] < 128 ? (byte)value[i] : (byte)'?';
        return bytes;
    }

    /// <summary>
    /// Wraps raw deflate output in the zlib format FlateDecode reads: a two-byte header, the
    /// deflate data, then a big-endian Adler-32 of the uncompressed bytes.
    /// </summary>
    static byte[] Flate(byte[] value)
    {
        using var out_ = new MemoryStream();
        out_.WriteByte(0x78);
        out_.WriteByte(0x9C);
        // leaveOpen keeps out_ usable after the deflate stream is disposed and flushed, so the
        // checksum can follow it.
        using (var deflate = new DeflateStream(out_, CompressionLevel.Optimal, leaveOpen: true))
            deflate.Write(value, 0, value.Length);
        // Adler-32 over the input: for the single byte 97, a = 98 and b = 98, giving 0x00620062.
        uint a = 1, b = 0;
        foreach (var item in value)
        {
            a = (a + item) % 65521;
            b = (b + a) % 65521;
        }
        var adler = (b << 16) | a;
        out_.WriteByte((byte)(adler >> 24));
        out_.WriteByte((byte)(adler >> 16));
        out_.WriteByte((byte)(adler >> 8));
        out_.WriteByte((byte)adler);
        return out_.ToArray();
    }

    /// <summary>
    /// Pairs a TrueType face with its resource name and records, per glyph id, the first code point
    /// drawn with it; that map drives both the subset and the ToUnicode CMap.
    /// </summary>
    sealed class EmbeddedFont(TrueTypeFont font, string name)
    {
        public TrueTypeFont Font { get; } = font;
        public string Name { get; } = name;
        public Dictionary<int, int> GlyphMap { get; } = [];

        /// <summary>
        /// Sums glyph advances in font units and scales to points: with 2048 units per em, an
        /// advance of 1024 at 10 points is 5.
        /// </summary>
        public double MeasureWidth(string text, double size) => Encode(text).Sum(p => Font.Advance(Font.GlyphOf(p))) * size / Font.UnitsPerEm;
        public string EncodeGlyphs(string text)
        {
            var encoded = new StringBuilder();
            foreach (var p in Encode(text))
            {
                var glyph = Font.GlyphOf(p);
                // Glyph 0 is never recorded, and a glyph reached from two code points keeps the
                // first.
                if (glyph != 0 && !GlyphMap.ContainsKey(glyph))
                    GlyphMap[glyph] = p;
                // Four hex digits per glyph form the two-byte codes of the Identity-H encoding.
                encoded.Append(glyph.ToString("X4", CultureInfo.InvariantCulture));
            }
            return encoded.ToString();
        }

        static IEnumerable<int> Encode(string text)
        {
            for (var i = 0; i < text.Length; i++)
            {
                // A valid surrogate pair becomes one code point; a lone surrogate is passed on as
                // its own value.
                if (char.IsHighSurrogate(text[i]) && i + 1 < text.Length && char.IsLowSurrogate(text[i + 1]))
                {
                    yield return char.ConvertToUtf32(text[i], text[i + 1]);
                    i++;
                    continue;
                }
                // Tabs are measured and drawn as spaces.
                yield return text[i] == '\t' ? ' ' : text[i];
            }
        }
    }
}
