/*
 * Runs an inventory export of the active Revit project on request, bridging callers into Revit's
 * API context through an ExternalEvent whose handler is the single shared instance.
 * CreateExternalEvent must run first. Request then stores one completion callback under a lock and
 * raises the event. Revit later calls Execute, which takes that callback, exports the active
 * document and hands the summary back. Only one request may be outstanding at a time.
 */
using System;
using Caltania.Bim.Host;
using Caltania.Bim.Host.Inventory;
using Caltania.Bim.Inventory;
using Caltania.Diagnostics;
using Caltania.Foundation;
using Annotations;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Navigation;
using Resources;

namespace Export;

internal sealed class InventoryExporter : IModelExporter, IExternalEventHandler
{
    private static readonly InventoryExporter instance = new InventoryExporter();

    private readonly object gate = new object();
    private ExternalEvent? externalEvent;
    /// <summary>
    /// The single outstanding callback, guarded by gate; it is non-null from Request until Execute
    /// takes it.
    /// </summary>
    private Action<ExportSummary>? pending;

    public static InventoryExporter Instance => instance;

    public void CreateExternalEvent()
    {
        externalEvent = ExternalEvent.Create(this);
    }

    public void Request(Action<ExportSummary> onDone)
    {
        lock (gate)
        {
            if (externalEvent is null)
            {
                onDone(ExportSummary.Failed(StringTable.ResourceString1169()));
                return;
            }
            // A second request made before Execute has run is rejected through its own callback
            // rather than queued.
            if (pending is not null)
            {
                onDone(ExportSummary.Failed(StringTable.ResourceString3728()));
                return;
            }
            pending = onDone;
        }
        // Raised after leaving the lock, with the callback already stored for Execute to take.
        externalEvent.Raise();
    }

    public string GetName()
    {
        return StringTable.ResourceString3729();
    }

    public void Execute(UIApplication app)
    {
        Action<ExportSummary>? onDone;
        lock (gate)
        {
            onDone = pending;
            // Clearing the callback under the lock lets a new Request be accepted while this
            // export runs.
            pending = null;
        }
        if (onDone is null)
        {
            return;
        }

        var result = Guard.Run<ExportSummary>(
            HostRuntime.Log,
            StringTable.ResourceString3730(),
            () => Caltania.Foundation.Result.Ok<ExportSummary>(ExportActiveDocument(app)));
        var summary = result.Match<ExportSummary>(
            exported => exported,
            failure => ExportSummary.Failed(StringTable.ResourceString1169()));
        onDone(summary);
    }

    private static ExportSummary ExportActiveDocument(UIApplication app)
    {
        var document = app.ActiveUIDocument?.Document;
        if (document is null || document.IsFamilyDocument)
        {
            return ExportSummary.Failed(StringTable.ResourceString3731());
        }

        var summary = InventoryRun.Current.Run<ProjectContext>(new ProjectInventorySource(document, app.Application), null);
        // Summaries carrying an error code go back as produced, without the document title.
        if (summary.ErrorCode is not null)
        {
            return summary;
        }

        return summary with { ModelName = GetDocumentTitle(document) };
    }

    internal static string GetDocumentTitle(Document document)
    {
        return document.Title;
    }
}
