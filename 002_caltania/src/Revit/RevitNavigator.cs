/*
 * Selects and frames model elements on Revit's main thread. Show can be called from any thread: it
 * stores the latest request under a lock and raises an external event. Execute then runs on the
 * main thread, takes and clears the request, and calls TransitionIfNecessary. When that method
 * switches the active view, it asks for a retry, and Execute queues the same elements for a second
 * pass that skips view switching and only selects and zooms. The Shown event fires only on the
 * pass that produces a result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caltania.Bim.Findings;
using Caltania.Bim.Findings.V2;
using Caltania.Bim.Host;
using Caltania.Diagnostics;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Resources;

namespace Navigation;

/// <summary><see cref="T:Caltania.Bim.Findings.IModelNavigator" /> — selects and focuses elements, on Revit's main thread only (external event).</summary>
internal sealed class ModelNavigator : IModelNavigator, IModelNavigationReport, IExternalEventHandler
{
    public static readonly LogEvent NavigationLog = new(1004, StringTable.NavigationLogName());

    private static readonly ModelNavigator SharedInstance = new();

    /// <summary>
    /// Passed to UIView.Zoom for the active view after ShowElements has framed the elements.
    /// </summary>
    private const double ZoomFactor = 0.4;

    /// <summary>Fired on the Revit main thread once a navigation request has been resolved.</summary>
    public event Action<NavigationResult>? Shown;

    private ExternalEvent? externalEvent;

    private readonly object gate = new();

    /// <summary>
    /// Only the latest request is kept, so a second Show before Execute runs replaces the first.
    /// </summary>
    private IReadOnlyList<ElementReference>? _pendingElements;

    private bool _lastResortOnly;

    public static ModelNavigator Instance
    {
        get
        {
            return SharedInstance;
        }
    }

    public void RegisterEvent()
    {
        externalEvent = ExternalEvent.Create(this);
    }

    /// <summary>View focus must happen on Revit's main thread, so the work is deferred through an external event. Callable from any thread.</summary>
    public void Show(IReadOnlyList<ElementReference> elements)
    {
        // Requests are dropped before RegisterEvent has run, and when the list is empty.
        if (externalEvent is null || elements.Count == 0)
        {
            return;
        }
        lock (gate)
        {
            _pendingElements = elements;
            _lastResortOnly = false;
        }
        externalEvent.Raise();
    }

    public string GetName()
    {
        return StringTable.NavigatorName();
    }

    public void Execute(UIApplication app)
    {
        IReadOnlyList<ElementReference>? elements;
        bool lastResortOnly;
        // Taking and clearing the request under the lock means an extra Raise finds null and
        // returns at once.
        lock (gate)
        {
            elements = _pendingElements;
            lastResortOnly = _lastResortOnly;
            _pendingElements = null;
        }

        if (elements is null)
        {
            return;
        }
        _ = (Guard.Run(HostRuntime.Log, StringTable.NavigationGuardLabel(), () =>
        {
            // A first pass may switch views. A retry pass has lastResortOnly set, so
            // preferSafeView is false and it goes straight to selection.
            var (result, result2) = TransitionIfNecessary(app, elements, !lastResortOnly);
            if (result2 is not null)
            {
                Shown?.Invoke(result2);
            }
            if (result)
            {
                lock (gate)
                {
                    // The retry is queued only if no newer Show arrived meanwhile, so a fresh
                    // request always wins over the retry.
                    if (_pendingElements is null)
                    {
                        _pendingElements = elements;
                        _lastResortOnly = true;
                    }
                }

                externalEvent?.Raise();
            }

            return Caltania.Foundation.Result.Ok(0);
        }));
    }

    /// <summary>
    /// Resolves references by UniqueId in the active document and drops any that no longer exist.
    /// For example, three references with one deleted give NavigationResult(3, 2, active view
    /// name). With no active document, the result is (count, 0, empty).
    /// </summary>
    private static (bool Retry, NavigationResult? Outcome) TransitionIfNecessary(UIApplication app, IReadOnlyList<ElementReference> elements, bool preferSafeView)
    {
        UIDocument? activeUIDocument = app.ActiveUIDocument;
        if (activeUIDocument is null)
        {
            return (Retry: false, new NavigationResult(elements.Count, 0, string.Empty));
        }

        List<ElementId> list = (from id in elements.Select((ElementReference e) => activeUIDocument.Document.GetElement(e.UniqueId)?.Id)
            where id != null
            select id).ToList();
        if (list.Count > 0)
        {
            if (preferSafeView)
            {
                // The target view is chosen from the first resolved element only.
                View? view = PreferredNavigationView(activeUIDocument.Document, list[0], activeUIDocument.ActiveView);
                if (view is not null && !view.Id.Equals(activeUIDocument.ActiveView.Id))
                {
                    activeUIDocument.ActiveView = view;
                    HostRuntime.Log.Info(NavigationLog, StringTable.ViewSwitchedMessage(), [
                        new(StringTable.ViewTypeKey(), view.ViewType.ToString())
                    ]);
                    // After a view switch, no outcome is returned, so Shown waits for the retry
                    // pass.
                    return (Retry: true, (NavigationResult?)null);
                }
            }
            activeUIDocument.Selection.SetElementIds(list);
            activeUIDocument.ShowElements(list);
            foreach (UIView openUIView in activeUIDocument.GetOpenUIViews())
            {
                if (openUIView.ViewId == activeUIDocument.ActiveView.Id)
                {
                    openUIView.Zoom(ZoomFactor);
                }
            }
            activeUIDocument.RefreshActiveView();
        }
        HostRuntime.Log.Info(NavigationLog, StringTable.ElementsShownMessage(), [
            new(StringTable.ResolvedKey(), elements.Count), new(StringTable.FocusedKey(), list.Count), new(StringTable.ViewTypeKey(), activeUIDocument.ActiveView.ViewType.ToString())
        ]);
        // The view name stays empty when nothing could be focused.
        return (Retry: false, new NavigationResult(elements.Count, list.Count, (list.Count > 0) ? activeUIDocument.ActiveView.Name : string.Empty));
    }

    private static View? PreferredNavigationView(Document document, ElementId elementId, View? activeView)
    {
        // For a spatial element on a valid level, the current view is kept if it is a non-template
        // plan of that level. Otherwise the first floor plan on that level is used, then an area
        // plan, and null if there is none.
        if (document.GetElement(elementId) is SpatialElement spatialElement && !spatialElement.LevelId.Equals(ElementId.InvalidElementId))
        {
            Level genLevel;
            if (activeView is ViewPlan && (genLevel = activeView.GenLevel) is not null && genLevel.Id.Equals(spatialElement.LevelId) && !activeView.IsTemplate)
            {
                return null;
            }

            List<ViewPlan> list = (from v in new FilteredElementCollector(document).OfClass(typeof(ViewPlan)).Cast<ViewPlan>()
                where !v.IsTemplate && v.GenLevel is not null && v.GenLevel.Id.Equals(spatialElement.LevelId) && v.ViewType is ViewType.FloorPlan or ViewType.AreaPlan
                select v).ToList();
            return list.FirstOrDefault((ViewPlan v) => v.ViewType == ViewType.FloorPlan) ?? list.FirstOrDefault();
        }

        // Trace: an active non-template 3D view gives null and stays put. A schedule or sheet is
        // not navigable and not a View3D, so the first 3D view is used. A floor plan gives null.
        if ((!IsNavigableModelView(activeView) || activeView!.ViewType == ViewType.ThreeD) && (activeView is not View3D || activeView.IsTemplate))
        {
            return FirstNavigable3DView(document);
        }

        return null;
    }

    /// <summary>
    /// Template views never count. Only the listed plan, elevation, section, detail and 3D types
    /// do.
    /// </summary>
    private static bool IsNavigableModelView(View? view)
    {
        if (!view!.IsTemplate)
        {
            return view.ViewType is ViewType.FloorPlan or ViewType.CeilingPlan or ViewType.Elevation or ViewType.ThreeD or ViewType.EngineeringPlan or ViewType.AreaPlan or ViewType.Section or ViewType.Detail;
        }

        return false;
    }

    private static View3D? FirstNavigable3DView(Document document)
    {
        // Only non-template, orthographic, printable 3D views are candidates. One whose name
        // matches the string-table entry is preferred, and otherwise the first candidate is used.
        List<View3D> list = (from v in new FilteredElementCollector(document).OfClass(typeof(View3D)).Cast<View3D>()
            where !v.IsTemplate && !v.IsPerspective && v.CanBePrinted
            select v).ToList();
        return list.FirstOrDefault((View3D v) => v.Name == StringTable.ResourceString4190()) ?? list.FirstOrDefault();
    }
}
