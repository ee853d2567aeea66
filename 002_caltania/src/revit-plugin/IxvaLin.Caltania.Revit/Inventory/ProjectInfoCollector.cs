/*
 * Collects the project information section of the inventory. It reads stage, issue month and
 * project code from project parameters, then the model's warnings, then the unit settings for a
 * fixed list of specs plus length, area and volume. Each value goes through the context's field
 * filter (Code, Count, Text, ProjectCode) before it is stored. The result is returned as a single
 * collected item.
 */
using System.Collections.Generic;
using System.Linq;
using Caltania.Bim.Host.Inventory;
using Caltania.Bim.Inventory;
using Caltania.Bim.Inventory.V2;
using Autodesk.Revit.DB;
using Navigation;
using Resources;
using BuiltInParameter = Autodesk.Revit.DB.BuiltInParameter;

namespace Annotations;

internal sealed class ProjectInfoCollector : ISectionCollector<ProjectContext, ProjectInfoSection>
{
    public string Section => InventoryFiles.SectionName(DataFile.ProjectInfo);

    public Collected<ProjectInfoSection> Collect(ProjectContext context)
    {
        var document = context.Document;
        var fields = context.Fields;
        var info = document.ProjectInformation;

        // Issue month is derived from the issue-date parameter by ProjectWhitelist and then
        // filtered, and two specific coded results are stored as empty.
        var issueMonth = fields.Code(StringTable.ResourceString22(), ProjectWhitelist.IssueMonth(
            ElementValues.GetTextValue(info, BuiltInParameter.PROJECT_ISSUE_DATE)));
        var section = new ProjectInfoSection
        {
            Project = new ProjectFields
            {
                Stage = fields.Code(StringTable.ResourceString23(), ElementValues.GetTextValue(info, BuiltInParameter.PROJECT_STATUS)),
                IssueMonth = issueMonth == StringTable.ResourceString24() || issueMonth == StringTable.ResourceString25()
                    ? string.Empty
                    : issueMonth,
                Code = fields.ProjectCode(ElementValues.GetTextValue(info, BuiltInParameter.PROJECT_NUMBER)),
            },
        };

        var warnings = document.GetWarnings();
        // The count is the full number of warnings, while the list below keeps at most
        // Options.MaxWarnings entries. For example, 250 warnings with a limit of 100 give a count
        // of 250, 100 entries and WarningsTruncated true.
        section.WarningCount = fields.Count(StringTable.ResourceString26(), warnings.Count);
        foreach (var failure in warnings.Take(context.Options.MaxWarnings))
        {
            // A warning without a failure definition id is stored with an empty id.
            section.Warnings.Add(new ModelWarning
            {
                Severity = fields.Code(StringTable.ResourceString27(), failure.GetSeverity().ToString()),
                FailureDefinitionId = failure.GetFailureDefinitionId()?.Guid.ToString() ?? string.Empty,
                ElementCount = fields.Count(StringTable.ResourceString28(), failure.GetFailingElements().Count),
            });
        }
        section.WarningsTruncated = warnings.Count > section.Warnings.Count;

        section.Units.Add(UnitsOf(document, fields));
        section.Files.Add(FileUnits(document, fields));

        return new Collected<ProjectInfoSection>(section, 1, null);
    }

    private static ModelFile FileUnits(Document document, Caltania.Bim.Privacy.ModelFields fields)
    {
        var units = document.GetUnits();

        // Resolves one spec's unit id through FamilyTypeNameResolver, with kind 1, 2 or 3 for
        // length, area or volume; any exception gives an empty string.
        string EncodeSpec(ForgeTypeId spec, int kind)
        {
            try
            {
                return FamilyTypeNameResolver.ResolveFamilyName(units.GetFormatOptions(spec).GetUnitTypeId().TypeId, kind);
            }
            catch
            {
                return string.Empty;
            }
        }

        return new ModelFile
        {
            LengthUnit = fields.Code(StringTable.ResourceString29(), EncodeSpec(SpecTypeId.Length, 1)),
            AreaUnit = fields.Code(StringTable.ResourceString30(), EncodeSpec(SpecTypeId.Area, 2)),
            VolumeUnit = fields.Code(StringTable.ResourceString31(), EncodeSpec(SpecTypeId.Volume, 3)),
        };
    }

    private static IEnumerable<ProjectUnit> UnitsOf(Document document, Caltania.Bim.Privacy.ModelFields fields)
    {
        var units = document.GetUnits();

        // Seven specs, each paired with the label stored as its Spec value.
        var specs = new (string Spec, ForgeTypeId Id)[]
        {
            (StringTable.ResourceString1401(), SpecTypeId.Length),
            (StringTable.ResourceString3720(), SpecTypeId.DuctSize),
            (StringTable.ResourceString3721(), SpecTypeId.PipeSize),
            (StringTable.ResourceString3722(), SpecTypeId.AirFlow),
            (StringTable.ResourceString3723(), SpecTypeId.Flow),
            (StringTable.ResourceString3724(), SpecTypeId.HvacTemperature),
            (StringTable.ResourceString3725(), SpecTypeId.PipingTemperature),
        };
        // Because this is an iterator, the unit reads run only when the sequence is enumerated,
        // not when UnitsOf is called.
        foreach (var (spec, id) in specs)
        {
            string? unitTypeId;
            try
            {
                unitTypeId = units.GetFormatOptions(id).GetUnitTypeId().TypeId;
            }
            catch
            {
                unitTypeId = null;
            }

            var unit = fields.Text(StringTable.ResourceString3726(), unitTypeId);
            // Specs whose unit cannot be read, or whose unit is filtered to an empty identifier,
            // are skipped, so between zero and seven units are produced.
            if (string.IsNullOrEmpty(unit.Identifier))
            {
                continue;
            }
            yield return new ProjectUnit { Spec = fields.Code(StringTable.ResourceString3727(), spec), Unit = unit.Identifier };
        }
    }
}
