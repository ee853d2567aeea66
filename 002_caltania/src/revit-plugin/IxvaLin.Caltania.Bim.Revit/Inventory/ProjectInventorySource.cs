/*
 * Adapts an open Revit project document and its application to the inventory engine's source
 * interface. It supplies four section collectors, created once per source. It builds the per-run
 * ProjectContext that carries the document, application and neutral context to those collectors.
 * It also reports host details such as version, build, language and length unit.
 */
using System;
using Caltania.Bim.Host.Inventory;
using Caltania.Bim.Inventory.V2;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Navigation;
using Resources;

namespace Annotations;

internal sealed class ProjectInventorySource : IInventorySource<ProjectContext>
{
    private Document document;
    private Application application;
    private readonly ISectionCollector<ProjectContext, ProjectInfoSection> projectInfo;
    private readonly ISectionCollector<ProjectContext, ElementsSection> elements;
    private readonly ISectionCollector<ProjectContext, SchedulesSection> schedules;
    private readonly ISectionCollector<ProjectContext, SheetsAndAnnotationsSection> sheetsAndAnnotations;

    public ProjectInventorySource(Document document, Application application)
    {
        this.document = document;
        this.application = application;
        projectInfo = new ProjectInfoCollector();
        elements = new ElementsSectionCollector();
        schedules = new ScheduleSectionCollector();
        sheetsAndAnnotations = new SheetSectionCollector();
    }

    /// <summary>
    /// Null when the document has no project information element.
    /// </summary>
    public string? ProjectUniqueId => document.ProjectInformation?.UniqueId;

    public bool IsModified => document.IsModified;

    public ISectionCollector<ProjectContext, ProjectInfoSection> ProjectInfo => projectInfo;

    public ISectionCollector<ProjectContext, ElementsSection> Elements => elements;

    public ISectionCollector<ProjectContext, SchedulesSection> Schedules => schedules;

    public ISectionCollector<ProjectContext, SheetsAndAnnotationsSection> SheetsAndAnnotations => sheetsAndAnnotations;

    /// <summary>
    /// Each call makes a new context over the same document and application.
    /// </summary>
    public ProjectContext CreateContext(InventoryContext neutral)
    {
        return new ProjectContext(document, application, neutral);
    }

    public HostInfo DescribeHost(ProjectContext context)
    {
        // Missing version or build strings become empty, and the language passes through the
        // context's field filter like other reported values.
        var info = new HostInfo
        {
            Kind = HostKind.Revit,
            Version = context.Application.VersionNumber ?? string.Empty,
            Build = context.Application.VersionBuild ?? string.Empty,
            Language = context.Fields.Code(StringTable.ResourceString32(), context.Application.Language.ToString()),
        };
        // Any exception while reading the length format leaves the unit empty, so a host
        // description is always returned.
        try
        {
            info.LengthUnit = context.Document.GetUnits().GetFormatOptions(SpecTypeId.Length).GetUnitTypeId().TypeId ?? string.Empty;
        }
        catch (Exception)
        {
            info.LengthUnit = string.Empty;
        }
        return info;
    }
}
