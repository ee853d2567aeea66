using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Caltania.Bim.Findings;
using Caltania.Bim.Findings.V2;
using Caltania.Bim.Host.Ids;
using Caltania.Bim.Inventory;
using Caltania.Bim.Inventory.V2;
using Export;
using Navigation;

namespace Caltania.Bim.Revit.Tests;

// The three external-event handlers, as Revit runs them when idle. The stand-in's external-event queue is process-wide:
// the tests that run it run one after another.
[Collection("Revit idle loop")]
public class RevitTests
{
    // The stand-in's sample model (README, "Revit stand-in"), opened and made active as Revit does.
    private static UIApplication Open()
    {
        // Walks up from the test binaries to the folder holding stubs.
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!Directory.Exists(Path.Combine(dir.FullName, "stubs"))) dir = dir.Parent!;
        var ui = new UIApplication(new Application());
        ui.OpenAndActivateDocument(Path.Combine(dir.FullName, "stubs", "Revit", "Models", "sample.xml"));
        return ui;
    }

    [Fact]
    public void CollectingWritesEachSectionWithThePeoplesNamesLeftOutOrMasked()
    {
        var ui = Open();
        // The request only runs when Idle raises the queued event, so summary stays null until
        // then.
        InventoryExporter.Instance.CreateExternalEvent();
        ExportSummary? summary = null;
        InventoryExporter.Instance.Request(s => summary = s);
        ui.Idle();

        Assert.Null(summary!.ErrorCode);
        Assert.Equal("Sample House", summary.ModelName);
        Assert.Equal(new[] { "project_info", "elements", "schedules", "sheets_and_annotations" }, summary.Sections.Select(s => s.Section));
        Assert.All(summary.Sections, s => Assert.True(s.Collected, s.Section + ": " + s.Reason));
        // The package is read before Delete removes the run's folder.
        var folder = WorkFolder.Current.Resolve(summary.RunId!)!;
        var package = InventoryPackage.Parser.ParseFrom(File.ReadAllBytes(Path.Combine(folder, InventoryFiles.Package)));
        WorkFolder.Current.Delete(summary.RunId!);

        var elements = package.Elements;
        // The counts are, in order: walls, doors, rooms, stairs, ducts and MEP systems.
        Assert.Equal(new[] { 3, 1, 2, 1, 1, 1 }, new[] { elements.Walls.Count, elements.Doors.Count, elements.Rooms.Count, elements.Stairs.Count, elements.Ducts.Count, elements.MepSystems.Count });
        Assert.Equal("REI 90", elements.Walls[0].FireRating);
        Assert.Equal(("2024-03", "mm", "m2"), (package.ProjectInfo.Project.IssueMonth, package.ProjectInfo.Files[0].LengthUnit, package.ProjectInfo.Files[0].AreaUnit));
        Assert.Equal(3, package.Schedules.Schedules[0].ColumnCount);
        Assert.True(package.SheetsAndAnnotations.Sheets[0].TitleBlockFilled.DrawnBy);
        var text = package.ToString();
        // Person names, the project number, a room name and a schedule name must appear nowhere in
        // the package. The room name comes back only through summary.Names, keyed by unique id.
        foreach (var personal in new[] { "Petrov", "Smirnova", "2024-017", "Office", "Door Schedule" })
            Assert.DoesNotContain(personal, text);
        Assert.Equal("101 Office", summary.Names![elements.Rooms[0].UniqueId]);
    }

    [Fact]
    public void ReadingTheModelGivesItsElementsWithTheirIfcClassesAndPropertiesOncePerDocumentState()
    {
        var ui = Open();
        var provider = IdsModelProvider.GetInstance();
        provider.RegisterEvents(new UIControlledApplication(ui).ControlledApplication);
        IdsModelRead Read()
        {
            IdsModelRead? read = null;
            provider.Request(null, r => read = r);
            ui.Idle();
            return read!;
        }

        var first = Read();
        Assert.Null(first.ErrorCode);
        // Elements with an empty LocalId are left out, since several of them would collide as
        // dictionary keys.
        var byId = first.View!.Elements.Where(e => e.LocalId.Length > 0).ToDictionary(e => e.LocalId);
        // Ids and classes pair by position. 10 is the wall type, which carries the fire rating.
        Assert.Equal(new[] { "IFCWALLSTANDARDCASE", "IFCDOOR", "IFCSPACE", "IFCSTAIR", "IFCFLOWSEGMENT", "IFCSYSTEM", "IFCWALLTYPE" },
            new[] { "20", "31", "50", "61", "74", "71", "10" }.Select(id => byId[id].IfcClass));
        var fireRating = byId["10"].PropertySets.Single(p => p.Name == "Pset_WallCommon").Properties.Single(p => p.Name == "FireRating");
        Assert.Equal("REI 90", fireRating.Values[0].Text);

        // An unchanged document hands back the same read. NotifyChanged makes the next request
        // read the model again.
        Assert.Same(first, Read());
        ui.ActiveUIDocument!.Document.NotifyChanged();
        Assert.NotSame(first, Read());
    }

    [Fact]
    public void ShowingAFindingSelectsItsElementsAndZoomsToThem()
    {
        var ui = Open();
        ModelNavigator.Instance.RegisterEvent();
        NavigationResult? shown = null;
        ModelNavigator.Instance.Shown += r => shown = r;
        var document = ui.ActiveUIDocument!.Document;
        var door = document.GetElement(new ElementId(31L));
        // "gone" matches no element: two are requested, one is found, and only the door is
        // selected.
        ModelNavigator.Instance.Show(new[] { new ElementReference { UniqueId = door.UniqueId }, new ElementReference { UniqueId = "gone" } });
        ui.Idle();

        Assert.Equal(new[] { 31L }, ui.ActiveUIDocument.Selection.GetElementIds().Select(id => id.Value));
        Assert.Equal((2, 1), (shown!.Requested, shown.Found));
        Assert.NotEmpty(ui.ActiveUIDocument.GetOpenUIViews().SelectMany(v => v.Zooms));

        // From a schedule, walls are shown in the 3D view named as Revit names its own, opened first.
        ui.ActiveUIDocument.ActiveView = (View)document.GetElement(new ElementId(90L));
        shown = null;
        ModelNavigator.Instance.Show(new[] { 20L, 21L }.Select(id => new ElementReference { UniqueId = document.GetElement(new ElementId(id)).UniqueId }).ToList());
        // Two idle passes are run, the 3D view being opened before the walls are shown in it.
        ui.Idle();
        ui.Idle();

        Assert.Equal(new[] { 20L, 21L }, ui.ActiveUIDocument.Selection.GetElementIds().Select(id => id.Value));
        Assert.Equal(("{3D}", 2), (shown!.ViewName, shown.Found));
        // 80 is the {3D} view, and the zoom lands there, not in the schedule.
        Assert.NotEmpty(ui.ActiveUIDocument.GetOpenUIViews().Single(v => v.ViewId.Value == 80L).Zooms);
    }
}
