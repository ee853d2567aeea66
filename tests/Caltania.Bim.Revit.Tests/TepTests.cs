using System.Text;
using System.Xml.Linq;
using Caltania.Bim.Ids.Cad;
using Caltania.Bim.Ids.V1;
using Caltania.Bim.Tep;

namespace Caltania.Bim.Revit.Tests;

public class TepTests
{
    private static ValueView Text(string text) => new() { DataType = "IFCLABEL", Text = text };

    private static ValueView Area(double squareMetres) => new() { DataType = "IFCAREAMEASURE", Real = squareMetres };

    private static PropertySetView Set(string name, params (string Name, ValueView Value)[] properties)
    {
        var set = new PropertySetView { Name = name };
        foreach (var (property, value) in properties)
            set.Properties.Add(new PropertyView { Name = property, Kind = PropertyKind.SingleValue, Values = { value } });
        return set;
    }

    // A room of a TEP zone on a floor; its area in the TEP property, or else only in the IFC base quantities.
    private static ElementView Room(string key, string zone, double area, bool quantityOnly = false) => new()
    {
        Key = key,
        IfcClass = "IFCSPACE",
        PropertySets =
        {
            quantityOnly ? Set("TEP", ("TEP_Zone", Text(zone))) : Set("TEP", ("TEP_Zone", Text(zone)), ("TEP_Area", Area(area))),
            Set("Qto_SpaceBaseQuantities", ("NetFloorArea", Area(quantityOnly ? area : 1))),
        },
        Relations = { new RelationView { Kind = RelationKind.ContainedIn, TargetKey = "floor-1" } },
    };

    // Three rooms of two zones on one floor (two apartments' rooms and a shop whose area is only in its base
    // quantities), an empty floor, and a space type with the building's purposes and parking places.
    private static TepModel Model()
    {
        var view = new ModelView { IfcSchema = "IFC4" };
        // GrossArea 171 sits beside the rooms' 170.75, so the floor's own area is not the total.
        view.Elements.Add(new ElementView { Key = "floor-1", IfcClass = "IFCZONE", Attributes = { new AttributeView { Name = "GrossArea", Value = new ValueView { Real = 171 } } } });
        view.Elements.Add(new ElementView { Key = "floor-2", IfcClass = "IFCZONE" });
        // Base quantity 1 beside TEP_Area shows the TEP property wins. The total is 40.5 + 30.25 +
        // 100 = 170.75, and apartments are 70.75.
        view.Elements.Add(Room("room-1", "Квартиры", 40.5));
        view.Elements.Add(Room("room-2", "Квартиры", 30.25));
        view.Elements.Add(Room("shop-1", "Нежилые помещения", 100, quantityOnly: true));
        // The purposes are one text split at "; " into two Purpose elements.
        view.Elements.Add(new ElementView { Key = "type-1", IfcClass = "IFCSPACETYPE", PropertySets = { Set("TEP", ("TEP_Purpose", Text("Жильё; Торговля")), ("TEP_Amount", new ValueView { Integer = 12 })) } });
        return TepModel.Read(view, "house.ifc", TepDefinition.Moscow);
    }

    /// <summary>
    /// A missing element gives "" rather than null.
    /// </summary>
    private static string Value(byte[] xml, string name) => XDocument.Parse(Encoding.UTF8.GetString(xml)).Root!.Element(name)?.Value ?? "";

    [Fact]
    public void TheTepFileIsFilledFromTheRoomsOfTwoZonesWithTheAreasSummedPerIndicatorAndIsValid()
    {
        var result = TepFill.Write(TepDefinition.Moscow, new[] { Model() }, null);

        Assert.True(result.Valid, string.Join("; ", result.Problems.Select(p => p.Code + " " + p.Element)));
        Assert.False(result.BasedOnGiven);
        Assert.Equal("170.75", Value(result.Xml, "TotalArea"));
        Assert.Equal("70.75", Value(result.Xml, "ApartmentArea"));
        Assert.Equal("100", Value(result.Xml, "NonResidentialArea"));
        // Only the two apartment rooms count, not the shop.
        Assert.Equal("2", Value(result.Xml, "RoomCount"));
        // floor-2 holds no rooms, so only floor-1 counts above ground.
        Assert.Equal("1", Value(result.Xml, "FloorsAboveGround"));
        Assert.Equal("12", Value(result.Xml, "ParkingPlaces"));
        Assert.Equal("<Purposes><Purpose>Жильё</Purpose><Purpose>Торговля</Purpose></Purposes>",
            XDocument.Parse(Encoding.UTF8.GetString(result.Xml)).Root!.Element("Purposes")!.ToString(SaveOptions.DisableFormatting));
        var states = result.Items.ToDictionary(i => i.Id, i => i.State);
        Assert.Equal("filled", states["total_area"]);
        // The model gives no height, so the indicator stays empty.
        Assert.Equal("empty", states["building_height"]);
        Assert.Contains("\"valid\":true", result.Describe());
        Assert.True(Caltania.Foundation.JsonReader.Parse(result.Describe()).IsSuccess);
    }

    // A view as the add-in builds it (CadModelViewBuilder over the rooms that the export classifies): the levels are
    // storeys, one of them below ground, the rooms are contained in them, and the rooms' space type is a type object.
    [Fact]
    public void AViewBuiltAsTheAddInBuildsItGivesTheFloorsAboveGroundAndTheSpaceTypesIndicators()
    {
        var mapping = CadTests.Mapping("""
            <PropertySets>
              <PropertySet Name="TEP" Classes="IfcSpace"><Property Name="TEP_Zone" DataType="Label" /><Property Name="TEP_Area" DataType="Area" /></PropertySet>
              <PropertySet Name="TEP" Type="T" Classes="IfcSpaceType"><Property Name="TEP_Purpose" DataType="Label" /><Property Name="TEP_Amount" DataType="Integer" /></PropertySet>
            </PropertySets>
            """);
        var export = IfcExportClassifier.Classify(new ExportClassFacts { Category = "OST_Rooms", Template = new ExportCategoryInfo(true, "IfcSpace", "") }, IfcExportVersion.Default);
        var type = new CadElement("room-type", "9", "OST_Rooms") { IsType = true, Export = export };
        type.Parameters.Add(new CadParameter("", "TEP_Purpose", "", CadValue.OfText("Жильё; Торговля")));
        type.Parameters.Add(new CadParameter("", "TEP_Amount", "", CadValue.OfInteger(12)));
        CadElement Room(string key, string level, string zone)
        {
            var room = new CadElement(key, key, "OST_Rooms") { TypeKey = "room-type", LevelKey = level, Export = export };
            room.Parameters.Add(new CadParameter("", "TEP_Zone", "", CadValue.OfText(zone)));
            room.Parameters.Add(new CadParameter("", "TEP_Area", "", CadValue.OfReal(50, "IFCAREAMEASURE")));
            return room;
        }
        // The basement at -3 is below ground, so two floors count above ground.
        var spatial = new CadSpatial("project", "House") { Levels = { new CadLevel("level-0", "1", "Basement", -3), new CadLevel("level-1", "2", "Level 1", 0), new CadLevel("level-2", "3", "Level 2", 3) } };
        var view = CadModelViewBuilder.Build([type, Room("kv-1", "level-1", "Квартиры"), Room("kv-2", "level-2", "Квартиры"), Room("store", "level-0", "Нежилые помещения")], mapping, spatial);

        var result = TepFill.Write(TepDefinition.Moscow, new[] { TepModel.Read(view, "house.ifc", TepDefinition.Moscow) }, null);

        Assert.Equal(("2", "12", "2"), (Value(result.Xml, "FloorsAboveGround"), Value(result.Xml, "ParkingPlaces"), Value(result.Xml, "RoomCount")));
        Assert.Equal(2, XDocument.Parse(Encoding.UTF8.GetString(result.Xml)).Root!.Element("Purposes")!.Elements("Purpose").Count());
    }

    [Fact]
    public void AGivenFileKeepsWhatTheModelDoesNotGiveAndAnElementTheSchemaDoesNotKnowMakesTheResultInvalid()
    {
        // BuildingHeight is kept because the model gives none. ApartmentArea is replaced, with 65
        // kept as Previous. Address, unknown to the schema, makes the file invalid.
        var given = Encoding.UTF8.GetBytes("<TEP><Address>Moscow</Address><ApartmentArea>65</ApartmentArea><BuildingHeight>30</BuildingHeight></TEP>");

        var result = TepFill.Write(TepDefinition.Moscow, new[] { Model() }, given);

        Assert.True(result.BasedOnGiven);
        Assert.Equal("30", Value(result.Xml, "BuildingHeight"));
        var apartments = result.Items.Single(i => i.Id == "apartment_area");
        Assert.Equal(("70.75", "65"), (apartments.Value, apartments.Previous));
        Assert.Equal("kept", result.Items.Single(i => i.Id == "building_height").State);
        Assert.False(result.Valid);
        Assert.Contains(result.Problems, p => p.Code == "invalid" && p.Element == "Address" && p.Line > 0);
    }

    [Fact]
    public void TheReportChecksTheDeclaredValuesAgainstTheModelWithinTheIndicatorsToleranceAndNamesTheProblemsOfAnInvalidFile()
    {
        var declared = Encoding.UTF8.GetBytes("<TEP>\n<TotalArea>175</TotalArea>\n<NonResidentialArea>120</NonResidentialArea>\n<RoomCount>two</RoomCount>\n</TEP>");

        var report = TepReport.Describe(TepDefinition.Moscow, new[] { Model() }, declared, null!);

        Assert.Contains("\"declared\":{\"valid\":false,\"problems\":[{\"code\":\"invalid\",\"line\":4,", report);
        Assert.Contains("\"element\":\"RoomCount\"", report);
        // 8.75 is 5% of the declared 175, and the model's 170.75 is 4.25 off, so it passes. 120
        // against 100 is 20 off and fails.
        Assert.Matches("\"id\":\"total_area\"[^{}]*\"tolerance\":\"8.75\",\"verdict\":\"pass\"", report);
        Assert.Matches("\"id\":\"non_residential_area\"[^{}]*\"verdict\":\"fail\"", report);
        Assert.Matches("\"id\":\"room_count\"[^{}]*\"verdict\":\"declared value is not a number\"", report);
    }

    [Fact]
    public void AMalformedGivenFileIsNotTheBaseOfTheFill()
    {
        // TotalArea is left unclosed, so the given file is ignored and the fill comes from the
        // model alone.
        var result = TepFill.Write(TepDefinition.Moscow, new[] { Model() }, Encoding.UTF8.GetBytes("<TEP><TotalArea>1</TEP>"));

        Assert.False(result.BasedOnGiven);
        Assert.True(result.Valid);
        Assert.Equal("170.75", Value(result.Xml, "TotalArea"));
    }

    [Fact]
    public void TheModelListIsCheckedAgainstTheNamingConventionsAndTheModelsDelivered()
    {
        // "house.ifc" has the wrong number of name fields. "XX" is not a known identifier and
        // repeats position 2. Only house.ifc is a delivered model, so KR is not delivered.
        var list = Encoding.UTF8.GetBytes("<models>"
            + "<model position=\"1\" name=\"house.ifc\" identifier=\"AR\" />"
            + "<model position=\"2\" name=\"HOUSE_01_KR_P.ifc\" identifier=\"KR\" />"
            + "<model position=\"2\" name=\"HOUSE_01_XX_P.ifc\" identifier=\"XX\" /></models>");

        var report = TepReport.Describe(TepDefinition.Moscow, new[] { Model() }, null!, list);

        Assert.Contains("\"name\":\"house.ifc\",\"containers\":\"\",\"description\":\"\",\"identifier\":\"AR\",\"conventions\":[\"wrong number of name fields\"],\"computed\":\"delivered\"", report);
        Assert.Contains("\"identifier\":\"KR\",\"conventions\":[],\"computed\":\"not delivered\"", report);
        Assert.Contains("\"conventions\":[\"identifier\",\"duplicated position\"]", report);
    }
}
