using Annotations;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using Caltania.Bim.Host.Inventory;
using Caltania.Bim.Ids.Cad;
using Caltania.Bim.Inventory;
using Caltania.Bim.Inventory.V2;
using Caltania.Bim.Markets;
using Caltania.Bim.Privacy;

namespace Caltania.Bim.Revit.Tests;

public class RevitTests
{
    // The stand-in's sample model (README, "Revit stand-in"), opened and made active as Revit does.
    internal static UIApplication Open()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!Directory.Exists(Path.Combine(dir.FullName, "stubs"))) dir = dir.Parent!;
        var ui = new UIApplication(new Application());
        ui.OpenAndActivateDocument(Path.Combine(dir.FullName, "stubs", "Revit", "Models", "sample.xml"));
        return ui;
    }

    [Fact]
    public void TheCollectorsGiveEachSectionWithThePeoplesNamesLeftOutOrMasked()
    {
        var ui = Open();
        var market = BimMarkets.Current;
        Assert.True(BimPack.Embedded.Bind(pack => InventoryPrivacy.Create(pack, market)).TryGetValue(out var privacy, out _));
        var source = new ProjectInventorySource(ui.ActiveUIDocument!.Document, ui.Application);
        Assert.True(ModelIdentity.FromProjectInfoUniqueId(source.ProjectUniqueId).TryGetValue(out var modelId, out _));
        var context = source.CreateContext(new InventoryContext(market, modelId, privacy!.ForRun(new byte[32], false), new ExportOptions()));
        var package = new InventoryPackage
        {
            Host = source.DescribeHost(context),
            ProjectInfo = source.ProjectInfo.Collect(context).Section,
            Elements = source.Elements.Collect(context).Section,
            Schedules = source.Schedules.Collect(context).Section,
            SheetsAndAnnotations = source.SheetsAndAnnotations.Collect(context).Section,
        };

        Assert.Empty(privacy.CheckPackage(package, false));
        var elements = package.Elements;
        Assert.Equal(new[] { 3, 1, 2, 1, 1, 1 }, new[] { elements.Walls.Count, elements.Doors.Count, elements.Rooms.Count, elements.Stairs.Count, elements.Ducts.Count, elements.MepSystems.Count });
        Assert.Equal("REI 90", elements.Walls[0].FireRating);
        Assert.Equal(("2024-03", "mm", "m2"), (package.ProjectInfo.Project.IssueMonth, package.ProjectInfo.Files[0].LengthUnit, package.ProjectInfo.Files[0].AreaUnit));
        Assert.Equal(3, package.Schedules.Schedules[0].ColumnCount);
        Assert.True(package.SheetsAndAnnotations.Sheets[0].TitleBlockFilled.DrawnBy);
        var text = package.ToString();
        foreach (var personal in new[] { "Petrov", "Smirnova", "2024-017", "Office", "Door Schedule" })
            Assert.DoesNotContain(personal, text);
        Assert.Equal("101 Office", context.Names[elements.Rooms[0].UniqueId]);
    }

    [Fact]
    public void TheModelViewHoldsTheElementsWithTheirIfcClassesAndProperties()
    {
        var document = Open().ActiveUIDocument!.Document;
        var view = CadMappingBuilder.BuildModelView(document, CadMappingBuilder.CreateMapping(null), IfcExportVersion.Default, null);

        var byId = view.Elements.Where(e => e.LocalId.Length > 0).ToDictionary(e => e.LocalId);
        Assert.Equal(new[] { "IFCWALLSTANDARDCASE", "IFCDOOR", "IFCSPACE", "IFCSTAIR", "IFCFLOWSEGMENT", "IFCSYSTEM", "IFCWALLTYPE" },
            new[] { "20", "31", "50", "61", "74", "71", "10" }.Select(id => byId[id].IfcClass));
        var fireRating = byId["10"].PropertySets.Single(p => p.Name == "Pset_WallCommon").Properties.Single(p => p.Name == "FireRating");
        Assert.Equal("REI 90", fireRating.Values[0].Text);
    }
}
