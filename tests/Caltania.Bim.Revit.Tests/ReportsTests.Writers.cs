using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Caltania.Bim.Findings.V2;
using Caltania.Bim.Host.Norms;
using Caltania.Bim.Ids;
using Caltania.Bim.Ids.V1;
using Caltania.Bim.Inventory.V2;
using Caltania.Bim.Presentation;
using Caltania.Bim.Presentation.Ids;
using Caltania.Bim.Presentation.Norms;
using Caltania.Bim.Presentation.Pdf;
using Caltania.Bim.Rules;
using Caltania.Localization;
using Google.Protobuf;
using IdsAuditSupport;

namespace Caltania.Bim.Revit.Tests;

// The report writers' jobs: a norms check and IDS results saved in each format and read back.
public partial class ReportsTests
{
    private static readonly UiStrings English = new(LanguageCode.Parse("en"));
    /// <summary>
    /// A fixed UTC instant, so the suggested file name and the dated headers come out the same on
    /// every machine.
    /// </summary>
    private static readonly DateTimeOffset When = new(2026, 5, 6, 10, 0, 0, TimeSpan.Zero);

    /// <summary>
    /// Walks up from the test binaries to the folder holding 002_caltania and resolves the path
    /// under the test project's Data folder. It throws when no ancestor holds it.
    /// </summary>
    private static string Data(params string[] path)
    {
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            if (Directory.Exists(Path.Combine(dir.FullName, "002_caltania"))) return Path.Combine([dir.FullName, "tests", "Caltania.Bim.Revit.Tests", "Data", .. path]);
        throw new DirectoryNotFoundException("002_caltania");
    }

    // The open set's norms check of the rules tests' inventory, with its pack as the pane labels it.
    internal static LocalReportDocument NormsReport()
    {
        var inventory = JsonParser.Default.Parse<InventoryPackage>(File.ReadAllText(Data("Rules", "inventory.json")));
        var result = LocalNorms.CheckOpen(OpenSetFiles.Embedded(typeof(RulePacks).Assembly, "RU")!, "2025.1", inventory);
        var p = result.Pack!;
        var pack = new NormsPackLabel(p.Market, p.DataVersion, p.IssuedAt, p.ExpiresAt, p.KeyId, p.Origin, Basis: true, Development: false);
        // Only the west exit door gets a display name, and every other unique id maps to null.
        return new LocalReportDocument(result.Report!, pack, English, "Caltania BIM", When, id => id == "5d1c-door-exit-west" ? "Exit door West" : null, "1.0", "Tower.rvt");
    }

    // The IDS check of walls and doors, the elements labelled with their Revit ids and IFC GlobalIds.
    internal static List<IdsFileCheck> IdsChecks(string? wallsSpecification = null)
    {
        static PropertySetView Set(string name, string property, ValueView value) =>
            new() { Name = name, Properties = { new PropertyView { Name = property, Kind = PropertyKind.SingleValue, Values = { value } } } };
        var model = new ModelView { IfcSchema = "IFC4", Units = { new UnitView { UnitType = "LENGTHUNIT", Kind = UnitKind.Si, Prefix = "MILLI", Name = "METRE" } }, DefaultUnits = { 1 } };
        model.Elements.Add(new ElementView { Key = "door-1", IfcClass = "IFCDOOR", Attributes = { new AttributeView { Name = "Name", Value = new ValueView { DataType = "IFCLABEL", Text = "D-01" } } } });
        foreach (var (key, rating, width) in new[] { ("wall-1", "REI60", 250.0), ("wall-2", "EI30", 300.0), ("wall-3", "REI90", 150.0) })
            model.Elements.Add(new ElementView { Key = key, IfcClass = "IFCWALL", PropertySets = { Set("Pset_WallCommon", "FireRating", new ValueView { DataType = "IFCLABEL", Text = rating }),
                Set("Qto_WallBaseQuantities", "Width", new ValueView { DataType = "IFCLENGTHMEASURE", Real = width }) } });
        var bytes = File.ReadAllBytes(Data("Ids", "walls-and-doors.ids"));
        if (wallsSpecification is not null)
            bytes = Encoding.UTF8.GetBytes(Encoding.UTF8.GetString(bytes).Replace("Walls are fire rated and thick enough", new XText(wallsSpecification).ToString()));
        var load = IdsEngine.Load(bytes, new IdsAuditorProxy());
        var found = new IdsFoundValues();
        var results = IdsEngine.Check(load.Document, model, found: found);
        // Labels count from 1000 in element order, so door-1 is 1000 and wall-2 is 1002. Substring
        // applies to the literal alone: "0Wall", one digit and 16 characters make the 22
        // characters of an IFC GlobalId. The digit stays single while there are fewer than ten
        // elements.
        var labels = model.Elements.Select((e, i) => new IdsElementLabel((1000 + i).ToString(CultureInfo.InvariantCulture), e.Key, "0Wall" + i + "Guid_0123456789abc".Substring(0, 16), e.IfcClass)).ToDictionary(l => l.Label);
        return [new IdsFileCheck(new IdsFile("walls-and-doors.ids", bytes, IdsSource.Local), results, load.Document, labels, null, found)];
    }

    // Every entry of the archive read as XML; the topics' markups.
    private static List<XElement> Topics(byte[] bcf)
    {
        using var zip = new ZipArchive(new MemoryStream(bcf));
        // Every entry is parsed before filtering, so any entry that is not well-formed XML fails
        // the test, not only the markups.
        var entries = zip.Entries.Select(e => { using var s = e.Open(); return (e.FullName, XDocument.Load(s).Root!); }).ToList();
        // There is one markup per topic folder.
        return entries.Where(e => e.FullName.EndsWith("/markup.bcf", StringComparison.Ordinal)).Select(e => e.Item2).ToList();
    }

    [Fact]
    public void ANormsCheckIsSavedInEachOfTheReportsFormats()
    {
        var document = NormsReport();
        // The model file's stem and When as yyyyMMdd-HHmm: Tower.rvt checked at When gives
        // Tower_20260506-1000.
        Assert.Equal("Tower_20260506-1000", document.SuggestedName);
        var content = LocalReportDocument.Formats.ToDictionary(f => f, document.ContentFor);

        var pdf = PdfTexts(content[".pdf"]);
        Assert.Equal("Caltania BIM · Model check report", pdf[0]);
        // The name from the label lookup is followed by the element id in parentheses.
        Assert.Contains(pdf, t => t.StartsWith("Exit door West (311388)", StringComparison.Ordinal));

        var sheets = XlsxCells(content[".xlsx"]);
        var door = sheets["Findings"].Single(r => r.Contains("Exit door West"));
        // Outcome, measured, required and element id sit in the third, sixth, seventh and tenth
        // cells: 700 mm against 800 mm required.
        Assert.Equal(["Violated", "700", "800", "311388"], new[] { door[2], door[5], door[6], door[9] });
        Assert.Contains(sheets["Rules"], r => r.Take(2).Last().Length > 0 && r.Skip(3).Take(3).SequenceEqual(["2", "1", "0"]));

        var topics = Topics(content[".bcf"]);
        // There is one topic per finding, and the open set gives two.
        Assert.Equal(2, topics.Count);
        Assert.All(topics, t => Assert.Equal("Tower.rvt", t.Element("Header")!.Element("File")!.Element("Filename")!.Value));
        Assert.Contains(topics, t => t.Element("Topic")!.Element("Description")!.Value.Contains("- Exit door West id 311388"));

        var json = JsonParser.Default.Parse<FindingsReport>(Encoding.UTF8.GetString(content[".json"]));
        Assert.Equal(["exit_door_width", "stair_riser_height"], json.Findings.Select(f => f.RuleId));
    }

    [Fact]
    public void IdsResultsAreSavedAsCsvBcfAndWorkbookAndJoinTheNormsReportsFiles()
    {
        var checks = IdsChecks();
        // The CSV starts with a byte order mark, which GetString keeps, and ends its rows with
        // CRLF. ';' is the separator passed in.
        var csv = Encoding.UTF8.GetString(IdsExports.Csv(checks, English, ';')).TrimStart('\uFEFF').Split(["\r\n"], StringSplitOptions.RemoveEmptyEntries);
        Assert.StartsWith("IDS file;Specification;", csv[0]);
        // wall-2 is the third element, hence label 1002.
        Assert.Contains(csv, l => l.StartsWith("walls-and-doors.ids;Walls are fire rated and thick enough;1002;wall-2;", StringComparison.Ordinal) && l.EndsWith(";Fail", StringComparison.Ordinal));

        var bcf = IdsExports.Bcf(IdsChecks("Walls & <slabs> rated"), English, "Caltania BIM", "Tower & <West>.rvt", When);
        var topics = Topics(bcf);
        Assert.Equal(3, topics.Count(t => t.Element("Topic")!.Element("Title")!.Value.StartsWith("Walls & <slabs> rated", StringComparison.Ordinal)));
        Assert.All(topics, t => Assert.Equal("Tower & <West>.rvt", t.Element("Header")!.Element("File")!.Element("Filename")!.Value));

        var workbook = XlsxCells(IdsWorkbook.Write(checks, English, new ReportHeader("Tower.rvt", When, "1.0")));
        Assert.Equal(["walls-and-doors.ids", "Walls are fire rated and thick enough", "3", "2", "Fail"], workbook.Values.First()[2]);

        var norms = NormsReport();
        var merged = NormsBcf.Merge(norms.ContentFor(Formats.Bcf), bcf);
        // The merge keeps the norms report's two topics and the IDS archive's four.
        Assert.Equal(2 + 4, Topics(merged).Count);
        var sheets = XlsxCells(XlsxWriter.Write([.. norms.Sheets(), .. IdsWorkbook.Sheets(checks, English)]));
        // The norms report's two sheets come first, followed by the IDS sheets.
        Assert.Equal(2 + 1 + 2, sheets.Count);
        Assert.Contains("2 Walls are fire rated and thic", sheets.Keys); // Excel's 31 characters
    }

    [Fact]
    public void ARevitUniqueIdBecomesTheIfcGlobalIdOfItsElement()
    {
        // Revit's export GUID is the episode GUID with its last eight hex digits xor-ed with the element id.
        var episode = "60f91daf-3dd7-4283-a86d-24137b73f3da";
        var uniqueId = episode + "-0004c09c";
        // The unique id is the episode GUID, a hyphen and the element id as eight hex digits
        // (0004c09c is 311452). The first 28 characters are kept, and the last eight become
        // 7b73f3da ^ 0004c09c = 7b773346. Compress turns that GUID into the 22-character GlobalId.
        var expected = Caltania.Bim.Ids.Cad.IfcGuid.Compress(Guid.Parse(episode.Substring(0, 28) + (0x7b73f3dau ^ 0x0004c09cu).ToString("x8", CultureInfo.InvariantCulture)));
        Assert.Equal(expected, NormsBcf.GlobalIdOf(uniqueId));
        // An id without the trailing eight hex digits has no GlobalId.
        Assert.Null(NormsBcf.GlobalIdOf("5d1c-door-exit-west"));
    }
}
