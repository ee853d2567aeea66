using System.Text;
using Caltania.Bim.Ids;
using Caltania.Bim.Ids.V1;
using IdsAuditSupport;

namespace Caltania.Bim.Revit.Tests;

public class IdsTests
{
    private static byte[] File(string name) =>
        System.IO.File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Data", "Ids", name));

    private static ValueView Text(string text) => new() { DataType = "IFCLABEL", Text = text };

    private static ElementView Element(string key, string ifcClass, string name, params PropertySetView[] sets)
    {
        var element = new ElementView { Key = key, IfcClass = ifcClass };
        element.Attributes.Add(new AttributeView { Name = "Name", Value = Text(name) });
        element.PropertySets.Add(sets);
        return element;
    }

    private static PropertySetView Set(string name, string property, ValueView value)
    {
        var set = new PropertySetView { Name = name };
        set.Properties.Add(new PropertyView { Name = property, Kind = PropertyKind.SingleValue, Values = { value } });
        return set;
    }

    /// <summary>
    /// The width is a bare number read in the model's length unit, millimetres here.
    /// </summary>
    private static ElementView Wall(string key, string fireRating, double widthMm) => Element(key, "IFCWALL", key,
        Set("Pset_WallCommon", "FireRating", Text(fireRating)),
        Set("Qto_WallBaseQuantities", "Width", new ValueView { DataType = "IFCLENGTHMEASURE", Real = widthMm }));

    // A model in millimetres: its length unit is the first unit, and the default one.
    private static ModelView Model()
    {
        var model = new ModelView { IfcSchema = "IFC4" };
        model.Units.Add(new UnitView { UnitType = "LENGTHUNIT", Kind = UnitKind.Si, Prefix = "MILLI", Name = "METRE" });
        model.DefaultUnits.Add(1);
        // The order is relied on: Elements[1] is wall-1 in the partOf test.
        model.Elements.Add(Element("door-1", "IFCDOOR", "D-01"));
        // wall-1 meets both wall requirements. wall-2 fails only the fire rating, and wall-3 fails
        // only the width.
        model.Elements.Add(Wall("wall-1", "REI60", 250));
        model.Elements.Add(Wall("wall-2", "EI30", 300));
        model.Elements.Add(Wall("wall-3", "REI90", 150));
        return model;
    }

    [Fact]
    public void AnIdsFileIsCheckedPerSpecificationAndTheFailingElementsAreNamedWithWhatWasFound()
    {
        var load = IdsEngine.Load(File("walls-and-doors.ids"), new IdsAuditorProxy());
        // An accepted file has an empty reason, not a null one.
        Assert.Equal(string.Empty, load.RefusalReason);
        var found = new IdsFoundValues();
        var results = IdsEngine.Check(load.Document, Model(), found: found);

        Assert.Equal(IdsFileStatus.Checked, results.FileStatus);
        Assert.Equal(IdsVerdict.Pass, IdsVerdicts.Of(load.Document.Specifications[0], results.Specifications[0]));
        Assert.Equal(IdsVerdict.Fail, IdsVerdicts.Of(load.Document.Specifications[1], results.Specifications[1]));
        Assert.Equal(IdsVerdict.Fail, IdsVerdicts.Of(load.Document, results));

        // One outcome per requirement in file order: fire rating first, then width.
        var walls = results.Specifications[1].Elements.ToDictionary(e => e.Key, e => string.Join(" ", e.Outcomes));
        Assert.Equal("Match Match", walls["wall-1"]);
        Assert.Equal("Mismatch Match", walls["wall-2"]);
        // 150 mm is 0.15 m, under the 0.2 m that the file asks for.
        Assert.Equal("Match Mismatch", walls["wall-3"]);

        // Only mismatches are recorded, so each failing wall holds exactly one found value, with
        // the index of its requirement.
        var fire = found.Elements.Single(e => e.Key == "wall-2").Found.Single();
        Assert.Equal((0, FoundKind.Value, "EI30"), (fire.Requirement, fire.Kind, fire.Value));
        var width = found.Elements.Single(e => e.Key == "wall-3").Found.Single();
        // The found width is reported in metres: 150 mm becomes "0.15" with unit "m".
        Assert.Equal((1, "0.15", "m"), (width.Requirement, width.Value, width.Unit));

        var json = IdsReport.Describe(load, results, found);
        Assert.StartsWith("{\"verdict\":\"fail\",\"reason\":\"\"", json);
        Assert.Contains("{\"key\":\"wall-2\",\"outcomes\":[\"mismatch\",\"match\"],\"found\":[{\"requirement\":0,\"kind\":", json);
        Assert.Contains("\"value\":\"EI30\"", json);
    }

    [Fact]
    public void WithClassNameCaseCompatibilityMixedCaseClassNamesAreUppercasedAndCounted()
    {
        var text = Encoding.UTF8.GetString(File("walls-and-doors.ids")).Replace("IFCDOOR", "IfcDoor").Replace("IFCWALL", "IfcWall");
        var strict = IdsEngine.Load(Encoding.UTF8.GetBytes(text));
        // Without the compatibility option, mixed-case class names match no element.
        Assert.Empty(IdsEngine.Check(strict.Document, Model()).Specifications[0].Elements);

        var load = IdsEngine.Load(Encoding.UTF8.GetBytes(text), null, null, IdsCompatibility.ClassNameCase);
        // One warning carries the count of names fixed, 2 here.
        Assert.Equal(("ClassNameCaseFixed", 2), (load.Warnings.Single().Code, load.Warnings.Single().Count));
        Assert.Equal(1, IdsEngine.Check(load.Document, Model()).Specifications[0].ApplicableCount);
    }

    [Fact]
    public void ThePropertyScopeHoldsForThePropertiesThatTheFileNames()
    {
        var scope = IdsEngine.PropertyScope(IdsEngine.Load(File("walls-and-doors.ids")).Document);
        Assert.True(scope("Pset_WallCommon", "FireRating"));
        // The scope pairs set and property: Width belongs to Qto_WallBaseQuantities, not
        // Pset_WallCommon.
        Assert.False(scope("Pset_WallCommon", "Width"));
    }

    [Fact]
    public void AMalformedOrStructurallyBrokenFileIsRefusedWithItsReason()
    {
        var broken = IdsEngine.Load(Encoding.UTF8.GetBytes("<ids xmlns=\"http://standards.buildingsmart.org/IDS\"><specifications>"));
        Assert.Null(broken.Document);
        Assert.Equal("ids_xml_parse", broken.RefusalReason);
        // A refused load becomes results with status Refused, its reason, and no specifications.
        var refused = IdsEngine.Refused(broken);
        Assert.Equal((IdsFileStatus.Refused, "ids_xml_parse", 0), (refused.FileStatus, refused.FileReason, refused.Specifications.Count));

        // Well-formed and readable, but without the info and title that IDS 1.0 requires: the audit refuses it.
        var untitled = Encoding.UTF8.GetString(File("walls-and-doors.ids")).Replace("<title>Walls and doors</title>", string.Empty).Replace("<info>", string.Empty).Replace("</info>", string.Empty);
        var audited = IdsEngine.Load(Encoding.UTF8.GetBytes(untitled), new IdsAuditorProxy());
        Assert.Null(audited.Document);
        // An audit refusal gives a sentence, not a reason code.
        Assert.StartsWith("The bundled structural audit rejected the file", audited.RefusalReason);
    }

    [Fact]
    public void AnAuditFindingMarksTheRequirementsOfItsSpecificationInvalid()
    {
        // Only the wall specification is changed, so only its requirements turn invalid and the
        // doors stay checked.
        var text = Encoding.UTF8.GetString(File("walls-and-doors.ids")).Replace("name=\"Walls are fire rated and thick enough\" ifcVersion=\"IFC4\"", "name=\"Walls\" ifcVersion=\"IFC5\"");
        var load = IdsEngine.Load(Encoding.UTF8.GetBytes(text), new IdsAuditorProxy());
        Assert.All(load.Document.Specifications[1].Requirements, facet => Assert.Equal(ConditionStatus.Invalid, facet.Status));
        Assert.Equal(ConditionStatus.Checked, load.Document.Specifications[0].Requirements[0].Status);
    }

    [Fact]
    public void GrammarFaultsMarkTheirFacetInvalidAndTheSpecificationIsNotFailed()
    {
        // The first change leaves a group unclosed in the door-name pattern. The second gives
        // cardinality a value it cannot take.
        var text = Encoding.UTF8.GetString(File("walls-and-doors.ids"))
            .Replace("D-\\d{2}", "D-(\\d").Replace("<property dataType=\"IFCLABEL\">", "<property dataType=\"IFCLABEL\" cardinality=\"sometimes\">");
        var load = IdsEngine.Load(Encoding.UTF8.GetBytes(text));
        var doors = load.Document.Specifications[0].Requirements[0];
        Assert.Equal((ConditionStatus.Invalid, "ids_pattern_syntax"), (doors.Status, doors.Reason));
        Assert.Equal((ConditionStatus.Invalid, "ids_grammar"), (load.Document.Specifications[1].Requirements[0].Status, load.Document.Specifications[1].Requirements[0].Reason));

        var results = IdsEngine.Check(load.Document, Model());
        // An invalid facet yields Unsupported rather than Mismatch, so the specification does not
        // fail.
        Assert.Equal(RequirementOutcome.Unsupported, results.Specifications[0].Elements.Single().Outcomes.Single());
        Assert.NotEqual(IdsVerdict.Fail, IdsVerdicts.Of(load.Document.Specifications[0], results.Specifications[0]));
    }

    [Fact]
    public void APartOfFacetFollowsTheSpatialContainmentOfTheElement()
    {
        var ids = "<ids xmlns=\"http://standards.buildingsmart.org/IDS\"><info><title>Storeys</title></info><specifications>"
            + "<specification name=\"Walls stand on a storey\" ifcVersion=\"IFC4\"><applicability><entity><name><simpleValue>IFCWALL</simpleValue></name></entity></applicability>"
            + "<requirements><partOf relation=\"IFCRELCONTAINEDINSPATIALSTRUCTURE\"><entity><name><simpleValue>IFCBUILDINGSTOREY</simpleValue></name></entity></partOf></requirements>"
            + "</specification></specifications></ids>";
        var model = Model();
        model.Elements.Add(new ElementView { Key = "storey-1", IfcClass = "IFCBUILDINGSTOREY" });
        // Only wall-1 is contained in the storey. Walls with no containment come out Empty, not
        // Mismatch.
        model.Elements[1].Relations.Add(new RelationView { Kind = RelationKind.ContainedIn, TargetKey = "storey-1" });

        var load = IdsEngine.Load(Encoding.UTF8.GetBytes(ids), new IdsAuditorProxy());
        var results = IdsEngine.Check(load.Document, model);
        var walls = results.Specifications[0].Elements.ToDictionary(e => e.Key, e => e.Outcomes.Single());
        Assert.Equal((RequirementOutcome.Match, RequirementOutcome.Empty), (walls["wall-1"], walls["wall-2"]));
    }

    [Theory]
    [InlineData("[A-Z]{2}-\\d+", "AB-12", "match")]
    [InlineData("[A-Z]{2}-\\d+", "Ab-12", "fail")]
    [InlineData("\\p{Lu}\\p{Ll}+", "Éclair", "match")]
    [InlineData("\\p{IsCyrillic}+", "Стена", "match")]
    [InlineData("\\p{IsCyrillic}+", "Wall", "fail")]
    [InlineData("[a-z-[aeiou]]+", "xyz", "match")]
    [InlineData("[a-z-[aeiou]]+", "xay", "fail")]
    [InlineData("\\w+", "Wäll1", "match")]
    [InlineData("\\w+", "Wall_1", "fail")] // XSD leaves punctuation, "_" too, out of \w
    [InlineData("(ab|cd)?e", "cde", "match")]
    [InlineData("a{2,3}", "aaaa", "fail")]
    [InlineData("\\p{IsNoSuchBlock}", "a", "invalid ids_pattern_block")]
    [InlineData("a{1001}", "a", "invalid ids_limit_pattern")]
    [InlineData("[b-a]", "a", "invalid ids_pattern_syntax")]
    public void XsdPatternsMatchWholeValuesWithUnicodeClassesAndBlocks(string pattern, string value, string expected)
    {
        // The result is "match", "fail" or "invalid " plus a reason. Patterns must match the whole
        // value, so "a{2,3}" does not match "aaaa".
        Assert.Equal(expected, IdsVectors.Evaluate("pattern", pattern, "string", value));
    }

    [Theory]
    [InlineData("<simpleValue>2.5</simpleValue>", "number", "2.5000001", "match")]
    [InlineData("<simpleValue>2.5</simpleValue>", "number", "2.6", "fail")]
    [InlineData("<simpleValue>true</simpleValue>", "boolean", "true", "match")]
    [InlineData("<xs:restriction base=\"xs:double\"><xs:minExclusive value=\"0\"/><xs:maxInclusive value=\"1E2\"/></xs:restriction>", "integer", "100", "match")]
    [InlineData("<xs:restriction base=\"xs:double\"><xs:minExclusive value=\"0\"/></xs:restriction>", "number", "0", "fail")]
    [InlineData("<xs:restriction base=\"xs:string\"><xs:enumeration value=\"A\"/><xs:enumeration value=\"B\"/></xs:restriction>", "string", "B", "match")]
    [InlineData("<xs:restriction base=\"xs:string\"><xs:minLength value=\"2\"/><xs:maxLength value=\"3\"/></xs:restriction>", "string", "abcd", "fail")]
    [InlineData("<xs:restriction base=\"xs:double\"><xs:minInclusive value=\"ten\"/></xs:restriction>", "number", "1", "invalid ids_invalid_restriction")]
    public void ValuesAreComparedWithTheirKindToleranceAndBounds(string condition, string kind, string value, string expected)
    {
        // Numbers compare within a tolerance, so 2.5000001 matches 2.5. minExclusive 0 rejects 0,
        // maxInclusive 1E2 admits 100, and a non-numeric bound makes the condition invalid.
        Assert.Equal(expected, IdsVectors.Evaluate("value", "<value>" + condition + "</value>", kind, value));
    }
}
