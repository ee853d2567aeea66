using Caltania.Bim.Ids;
using Caltania.Bim.Ids.Cad;
using Caltania.Bim.Ids.V1;
using IdsAuditSupport;

namespace Caltania.Bim.Revit.Tests;

public class CadTests
{
    /// <summary>
    /// Properties map to parameters by display name, or by built-in name after "builtin:".
    /// Occupancy comes from SPACE_PEOPLE.
    /// </summary>
    private const string UserPropertySets = """
        <PropertySets>
          <PropertySet Name="Acme_WallData" Type="I" Classes="IfcWall">
            <Property Name="Finish" DataType="Label" Parameter="Acme Finish" />
            <Property Name="Thickness" DataType="Label" Parameter="Acme Thickness" />
          </PropertySet>
          <PropertySet Name="Acme_SpaceData" Type="I" Classes="IfcSpace">
            <Property Name="Occupancy" DataType="Count" Parameter="builtin:SPACE_PEOPLE" />
          </PropertySet>
        </PropertySets>
        """;

    // The default Revit mapping that ships with the add-in, with the user's property sets added, as the add-in joins them.
    internal static CadMapping Mapping(string userPropertySets = UserPropertySets)
    {
        // The name must match the embedded resource exactly. A wrong name returns null, and the
        // next line then fails.
        using var stream = typeof(CadMapping).Assembly.GetManifestResourceStream("Caltania.Bim.Revit.Ids.ids-revit-map.txt")!;
        return CadMapping.Parse(new StreamReader(stream).ReadToEnd()).With(UserDefinedPropertySets.Parse(userPropertySets));
    }

    private static CadElement Element(string key, string category, bool isType = false, string typeKey = "", string host = "",
        params (string BuiltIn, string Name, CadValue Value)[] parameters)
    {
        // The second id comes from string.GetHashCode, which differs between processes, so never
        // compare it to a stored value. Types have no level. Occurrences sit on level-1, the level
        // the spatial structure defines.
        var element = new CadElement(key, key.GetHashCode().ToString(), category) { IsType = isType, TypeKey = typeKey, HostKey = host, LevelKey = isType ? "" : "level-1" };
        foreach (var (builtIn, name, value) in parameters) element.Parameters.Add(new CadParameter(builtIn, name, "", value));
        return element;
    }

    // What the element exporter does for each Revit element: the category's class rule is the template, the export
    // parameters give the PredefinedType, and the class found is set on the occurrence and on its type.
    private static void Classify(CadMapping mapping, IfcExportVersion version, CadElement occurrence, CadElement? type,
        string? predefined = null, string? typePredefined = null)
    {
        // The category must have a class rule in the mapping, or this dereferences null.
        var rule = mapping.ClassOf(occurrence.Category)!;
        var facts = new ExportClassFacts
        {
            Category = occurrence.Category,
            Template = new ExportCategoryInfo(true, rule.IfcClass, rule.PredefinedType),
            PredefinedType = predefined,
            TypePredefinedType = typePredefined,
        };
        // The type shares its occurrence's class, so a type is classified only through an
        // occurrence.
        occurrence.Export = IfcExportClassifier.Classify(facts, version, c => mapping.ExportDefaults.TryGetValue(c, out var d) ? d : null);
        if (type != null) type.Export = occurrence.Export;
    }

    private static string Attribute(ElementView element, string name) => element.Attributes.Single(a => a.Name == name).Value.Text;

    [Fact]
    public void ACadModelBecomesAModelViewWhoseClassesTypesAndValuesTheIdsEngineChecks()
    {
        var mapping = Mapping();
        var version = IfcExportVersion.Find("IFC4RV")!;
        var wallType = Element("wall-type", "OST_Walls", isType: true, parameters:
            [("$TypeName", "", CadValue.OfText("Generic 200")), ("HEAT_TRANSFER_COEFFICIENT", "", CadValue.OfReal(0.35))]);
        var wall = Element("wall", "OST_Walls", typeKey: "wall-type", parameters:
            [("$Name", "", CadValue.OfText("Basic Wall:Generic 200:1001")), ("FIRE_RATING", "", CadValue.OfText("REI60")),
             ("", "Acme Finish", CadValue.OfText("Plaster")), ("WALL_STRUCTURAL", "", CadValue.OfBoolean(true)),
             ("", "Acme Thickness", CadValue.OfReal(0.25))]);
        var doorType = Element("door-type", "OST_Doors", isType: true);
        var door = Element("door", "OST_Doors", typeKey: "door-type", host: "wall-type", parameters:
            [("WIDTH", "", CadValue.OfReal(0.8, "IFCLENGTHMEASURE")), ("FIRE_RATING", "", CadValue.OfText("EI30"))]);
        var space = Element("space", "OST_Rooms", parameters:
            [("ROOM_NUMBER", "", CadValue.OfText("101")), ("ROOM_NAME", "", CadValue.OfText("Office")),
             ("SPACE_PEOPLE", "", CadValue.OfInteger(12))]);
        // Lower-case PredefinedTypes given here come back upper case, e.g. "solidwall" becomes
        // "SOLIDWALL".
        Classify(mapping, version, wall, wallType, predefined: "solidwall");
        // The door's PredefinedType is given only on its type, yet the door and the door type both
        // report GATE.
        Classify(mapping, version, door, doorType, typePredefined: "gate");
        Classify(mapping, version, space, null, predefined: "Internal");
        var spatial = new CadSpatial("project", "Demo") { Levels = { new CadLevel("level-1", "311", "Level 1", 0) } };

        var model = CadModelViewBuilder.Build([wallType, wall, doorType, door, space], mapping, spatial, schema: version.Schema);

        var byKey = model.Elements.ToDictionary(e => e.Key);
        Assert.Equal(("IFCWALL", "SOLIDWALL", "wall-type"), (byKey["wall"].IfcClass, Attribute(byKey["wall"], "PredefinedType"), byKey["wall"].TypeKey));
        Assert.Equal(("IFCWALLTYPE", "SOLIDWALL"), (byKey["wall-type"].IfcClass, Attribute(byKey["wall-type"], "PredefinedType")));
        Assert.Equal(("IFCDOOR", "GATE"), (byKey["door"].IfcClass, Attribute(byKey["door"], "PredefinedType")));
        Assert.Equal(("IFCDOORTYPE", "GATE"), (byKey["door-type"].IfcClass, Attribute(byKey["door-type"], "PredefinedType")));
        Assert.Equal(("IFCSPACE", "INTERNAL", "101"), (byKey["space"].IfcClass, Attribute(byKey["space"], "PredefinedType"), Attribute(byKey["space"], "Name")));
        // HEAT_TRANSFER_COEFFICIENT on the type becomes the only property in the type's
        // Pset_WallCommon.
        Assert.Equal(0.35, byKey["wall-type"].PropertySets.Single(s => s.Name == "Pset_WallCommon").Properties.Single().Values[0].Real);
        Assert.True(byKey["wall"].PropertySets.Single(s => s.Name == "Pset_WallCommon").Properties.Single(p => p.Name == "LoadBearing").Values[0].Boolean);
        // A real value mapped to a Label property is written as text: 0.25 becomes "0.25".
        Assert.Equal("0.25", byKey["wall"].PropertySets.Single(s => s.Name == "Acme_WallData").Properties.Single(p => p.Name == "Thickness").Values[0].Text);
        // The builder adds an opening element, "door-opening", which the door fills.
        Assert.Equal(RelationKind.Fills, byKey["door"].Relations.Single(r => r.TargetKey == "door-opening").Kind);

        var load = IdsEngine.Load(System.IO.File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Data", "Cad", "cad-model.ids")), new IdsAuditorProxy());
        var found = new IdsFoundValues();
        var results = IdsEngine.Check(load.Document, model, found: found);

        // Specifications 0 and 2 pass and 1 fails. The expected verdicts depend on cad-model.ids.
        Assert.Equal(IdsVerdict.Pass, IdsVerdicts.Of(load.Document.Specifications[0], results.Specifications[0]));
        Assert.Equal(IdsVerdict.Fail, IdsVerdicts.Of(load.Document.Specifications[1], results.Specifications[1]));
        Assert.Equal(IdsVerdict.Pass, IdsVerdicts.Of(load.Document.Specifications[2], results.Specifications[2]));
        // The door has exactly one found value, its WIDTH of 0.8, recorded as text "0.8".
        var width = found.Elements.Single(e => e.Key == "door").Found.Single();
        Assert.Equal((FoundKind.Value, "0.8"), (width.Kind, width.Value));
    }

    /// <summary>
    /// Empty fields leave two spaces together in the expected strings below.
    /// </summary>
    private static string Describe(ExportClass? c) =>
        c is null ? "none" : string.Join(" ", c.IfcClass, c.TypeClass, c.PredefinedType, c.TypePredefinedType, c.FromParameters);

    [Fact]
    public void TheClassifierFollowsTheExportersRulesPerVersion()
    {
        var ifc4 = IfcExportVersion.Find("ifc4rv")!;
        var ifc2x3 = IfcExportVersion.Default;
        ExportCategoryInfo Template(string ifcClass, string predefined = "") => new(true, ifcClass, predefined);

        // An export-as parameter names the type and its PredefinedType; the class comes from the parameters.
        Assert.Equal("IFCDOOR IFCDOORTYPE GATE GATE True",
            Describe(IfcExportClassifier.Classify(new ExportClassFacts { Template = Template("IfcWall"), ExportAs = "IfcDoorType.gate" }, ifc4)));
        // A PredefinedType the class does not list falls back to NOTDEFINED.
        Assert.Equal("IFCSLAB IFCSLABTYPE NOTDEFINED NOTDEFINED False",
            Describe(IfcExportClassifier.Classify(new ExportClassFacts { Template = Template("IFCSLAB", "CEILING") }, ifc4)));
        // A structural beam left as a proxy becomes a beam.
        Assert.Equal("IFCBEAM IFCBEAMTYPE BEAM BEAM False",
            Describe(IfcExportClassifier.Classify(new ExportClassFacts { Template = Template("IfcBuildingElementProxy"), StructuralType = "Beam" }, ifc4)));
        // IFC4 has no StandardCase classes; IFC2x3 re-classes an axis-extruded wall and has no wall PredefinedType.
        Assert.Equal("IFCWALL IFCWALLTYPE NOTDEFINED NOTDEFINED False",
            Describe(IfcExportClassifier.Classify(new ExportClassFacts { Template = Template("IfcWallStandardCase") }, ifc4)));
        // IFC2x3 has no wall PredefinedType, so that field is empty and the string has two spaces.
        Assert.Equal("IFCWALLSTANDARDCASE IFCWALLTYPE  NOTDEFINED False",
            Describe(IfcExportClassifier.Classify(new ExportClassFacts { Template = Template("IfcWall"), AxisExtrusionWall = true }, ifc2x3)));
        // IFC2x3 writes doors with door styles, and a space heater as a flow terminal.
        Assert.Equal("IFCDOOR IFCDOORSTYLE   False",
            Describe(IfcExportClassifier.Classify(new ExportClassFacts { Template = Template("IfcDoor") }, ifc2x3)));
        Assert.Equal("IFCFLOWTERMINAL IFCSPACEHEATERTYPE  CONVECTOR False",
            Describe(IfcExportClassifier.Classify(new ExportClassFacts { Template = Template("IfcSpaceHeater", "convector") }, ifc2x3)));
        // Not exported, by the element or by its category; no class at all without a default.
        Assert.Null(IfcExportClassifier.Classify(new ExportClassFacts { Template = Template("IfcWall"), Exported = false }, ifc4));
        Assert.Null(IfcExportClassifier.Classify(new ExportClassFacts { Template = new ExportCategoryInfo(false, "IfcWall", "") }, ifc4));
        // With no template, the class comes only from the mapping's export default for
        // OST_Furniture.
        Assert.Equal("IFCFURNITURE IFCFURNITURETYPE NOTDEFINED NOTDEFINED False",
            Describe(IfcExportClassifier.Classify(new ExportClassFacts { Category = "OST_Furniture" }, ifc4, c => Mapping().ExportDefaults.TryGetValue(c, out var d) ? d : null)));
    }

    [Fact]
    public void TheProvenanceNamesTheParameterEachValueCameFromAndWhatIsMissing()
    {
        var mapping = Mapping();
        var type = Element("wall-type", "OST_Walls", isType: true, parameters: [("FIRE_RATING", "", CadValue.OfText("REI90"))]);
        var wall = Element("wall", "OST_Walls", typeKey: "wall-type", parameters: [("", "Acme Finish", CadValue.OfText("Plaster"))]);
        Classify(mapping, IfcExportVersion.Find("IFC4RV")!, wall, type);
        // FIRE_RATING is shown as "Fire Rating". Other parameters get an empty display name, so
        // their built-in name is reported instead.
        var provenance = new CadProvenance("model", mapping, name => name == "FIRE_RATING" ? "Fire Rating" : "");

        CadModelViewBuilder.Build([type, wall], mapping, new CadSpatial("project", "Demo"), provenance);

        string Text(CadParameterSource? s) => s is null ? "none" : string.Join(" ", s.Status, s.Parameter, s.OnType);
        // Finish is read from the wall itself. FireRating comes from the type (OnType True).
        // LoadBearing maps to WALL_STRUCTURAL, which the wall lacks. Colour has no mapping at all.
        Assert.Equal("Written Acme Finish False", Text(provenance.Describe("wall", "Acme_WallData", "Finish")));
        Assert.Equal("Written Fire Rating True", Text(provenance.Describe("wall", "Pset_WallCommon", "FireRating")));
        Assert.Equal("Empty WALL_STRUCTURAL False", Text(provenance.Describe("wall", "Pset_WallCommon", "LoadBearing")));
        Assert.Equal("NoMapping  False", Text(provenance.Describe("wall", "Pset_WallCommon", "Colour")));
        Assert.Equal("none", Text(provenance.Describe("nothing", "Pset_WallCommon", "FireRating")));
    }

    [Fact]
    public void MappingAndLayerFilesAreReadRowByRowAndABadRowIsNamedByItsLine()
    {
        var error = Assert.Throws<FormatException>(() => CadMapping.Parse("# rules\nclass\tOST_Walls\tIfcWall\tIfcWallType\t-\tstrong\nproperty\tPset\tP\t-\teverywhere\t*\tname:P\n"));
        Assert.Equal("Line 3: A scope is instance, type or any.", error.Message);
        Assert.Throws<FormatException>(() => CadMapping.Parse("override\tclass\tparameter:X\n"));

        // The BOM and the comment are skipped. Only the rows that carry a category id, Walls and
        // Floors, come back.
        var layers = ExportLayers.Parse("\uFEFF# layers\nWalls\t\tIfcWall\tSOLIDWALL\t-2000011\nWalls/Common\t\tIfcWall\nDoors\tPanel\tIfcDoor\nFloors\t\tIfcSlab\t-2000032\n");
        Assert.Equal(["Walls IFCWALL SOLIDWALL -2000011", "Floors IFCSLAB  -2000032"],
            layers.Select(l => string.Join(" ", l.Category, l.IfcClass, l.PredefinedType, l.CategoryId)));
        // Type class and PredefinedType are completed from the mapping. Floors has no
        // PredefinedType in its row yet gets FLOOR.
        var rules = ExportLayers.Rules(layers, Mapping(), l => "OST_" + l.Category);
        Assert.Equal(["OST_Walls IFCWALL IFCWALLTYPE SOLIDWALL", "OST_Floors IFCSLAB IFCSLABTYPE FLOOR"],
            rules.Select(r => string.Join(" ", r.Category, r.IfcClass, r.TypeClass, r.PredefinedType)));
    }

    [Fact]
    public void AGuidIsCompressedToTheIfcGlobalIdForm()
    {
        // An IFC GlobalId is the 128-bit GUID written in 22 characters.
        Assert.Equal("0$9GJWJuaHqveC0mNeB3C1", IfcGuid.Compress(new Guid("3f2504e0-4f89-11d3-9a0c-0305e82c3301")));
    }

    [Fact]
    public void TheUsersMappingFilesAreToldApartAndRememberedInOrder()
    {
        var folder = Path.Combine(Path.GetTempPath(), "cad-mapping-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        var sets = Path.Combine(folder, "psets.xml");
        var layers = Path.Combine(folder, "layers.txt");
        File.WriteAllText(sets, UserPropertySets);
        File.WriteAllText(layers, "Walls\t\tIfcWall\n");

        // The files are told apart by content, not by name. The missing file is skipped, and Names
        // keeps the order the paths were given in.
        var mapping = Caltania.Bim.Host.Ids.IdsExportMapping.Load([layers, Path.Combine(folder, "missing.txt"), sets])!;
        Assert.Equal((UserPropertySets, "Walls\t\tIfcWall\n"), (mapping.PropertySets, mapping.Layers));
        Assert.Equal(["layers.txt", "psets.xml"], mapping.Names);
        // When no file can be read, Load returns null.
        Assert.Null(Caltania.Bim.Host.Ids.IdsExportMapping.Load([Path.Combine(folder, "missing.txt")]));

        // Version is trimmed, and Save drops blank paths while keeping the order of the rest.
        var store = new Caltania.Bim.Host.Ids.IdsExportMappingStore(new Caltania.Foundation.SettingsStore(folder)) { Version = " IFC4RV " };
        store.Save([sets, " ", layers]);
        Assert.Equal([sets, layers], store.Paths);
        Assert.Equal("IFC4RV", store.Version);
        // The folder is removed only when every assertion above passes.
        Directory.Delete(folder, true);
    }
}
