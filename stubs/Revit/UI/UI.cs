// Revit's plain stand-in, not Revit: only what the add-in calls, and what its host needs: start the add-in, open a
// model, run the idle loop (the raised external events), raise the pane and the ribbon button, and read back the
// selection, the shown elements and the zooms.
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace Autodesk.Revit.UI
{
    public enum Result { Failed = -1, Succeeded = 0 }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);

        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalCommandAvailability
    {
        bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories);
    }

    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);

        string GetName();
    }

    public interface IDockablePaneProvider
    {
        void SetupDockablePane(DockablePaneProviderData data);
    }

    public class UIApplication
    {
        internal readonly Dictionary<Guid, DockablePane> Panes = new();

        public UIApplication(Application application)
        {
            Application = application;
            application.Closed += document =>
            {
                if (ActiveUIDocument?.Document == document)
                {
                    ActiveUIDocument = null;
                }
            };
        }

        public Application Application { get; }

        public UIDocument? ActiveUIDocument { get; private set; }

        /// <summary>Opens a model file (README.md, "Revit stand-in") and makes it the active document.</summary>
        public UIDocument OpenAndActivateDocument(string modelPath) => ActiveUIDocument = new UIDocument(Application.OpenDocumentFile(modelPath));

        public DockablePane GetDockablePane(DockablePaneId id) =>
            Panes.TryGetValue(id.Guid, out var pane) ? pane : throw new Exceptions.ArgumentException("No dockable pane is registered with this id.");

        /// <summary>
        /// Host side (not Revit): what Revit does when idle. Runs, with this application, the handlers of the external
        /// events raised so far, in the order raised; an event raised while they run waits for the next call. Returns
        /// how many ran.
        /// </summary>
        public int Idle()
        {
            List<ExternalEvent> raised;
            lock (ExternalEvent.Raised)
            {
                raised = ExternalEvent.Raised.ToList();
                ExternalEvent.Raised.Clear();
            }
            foreach (ExternalEvent externalEvent in raised)
            {
                externalEvent.Handler.Execute(this);
            }
            return raised.Count;
        }
    }

    public class UIControlledApplication
    {
        private readonly UIApplication application;
        private readonly Dictionary<string, List<RibbonPanel>> tabs = new();

        /// <summary>Host side (not Revit): the startup view of the host's application, handed to OnStartup.</summary>
        public UIControlledApplication(UIApplication application)
        {
            this.application = application;
            ControlledApplication = new ControlledApplication(application.Application);
        }

        public ControlledApplication ControlledApplication { get; }

        public void CreateRibbonTab(string tabName)
        {
            if (tabs.ContainsKey(tabName))
            {
                throw new Exceptions.ArgumentException("A tab with this name already exists.");
            }
            tabs[tabName] = new List<RibbonPanel>();
        }

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            var panel = new RibbonPanel(panelName);
            GetRibbonPanels(tabName).Add(panel);
            return panel;
        }

        public List<RibbonPanel> GetRibbonPanels(string tabName) =>
            tabs.TryGetValue(tabName, out var panels) ? panels : throw new Exceptions.ArgumentException("No tab with this name.");

        /// <summary>Records the pane; the provider sets it up when the pane is first shown.</summary>
        public void RegisterDockablePane(DockablePaneId id, string title, IDockablePaneProvider provider)
        {
            if (application.Panes.ContainsKey(id.Guid))
            {
                throw new Exceptions.ArgumentException("A dockable pane with this id is already registered.");
            }
            application.Panes[id.Guid] = new DockablePane(title, provider);
        }
    }

    public class UIDocument
    {
        private readonly List<UIView> openViews = new();
        private View? activeView;

        public UIDocument(Document document)
        {
            Document = document;
            ActiveView = new FilteredElementCollector(document).OfClass(typeof(View)).Cast<View>()
                .FirstOrDefault(v => v.Flag("active")) ?? new FilteredElementCollector(document).OfClass(typeof(View)).Cast<View>()
                .FirstOrDefault(v => !v.IsTemplate && v is View3D or ViewPlan);
        }

        public Document Document { get; }

        public Selection.Selection Selection { get; } = new();

        /// <summary>Setting it opens the view, as Revit does.</summary>
        public View? ActiveView
        {
            get => activeView;
            set
            {
                activeView = value;
                if (value is not null && openViews.All(v => v.ViewId != value.Id))
                {
                    openViews.Add(new UIView(value.Id));
                }
            }
        }

        /// <summary>Host side (not Revit): the elements last given to <see cref="ShowElements"/>.</summary>
        public ICollection<ElementId> ShownElementIds { get; private set; } = new List<ElementId>();

        /// <summary>Host side (not Revit): how many times the active view was refreshed.</summary>
        public int RefreshCount { get; private set; }

        public IList<UIView> GetOpenUIViews() => openViews.ToList();

        public void RefreshActiveView() => RefreshCount++;

        public void ShowElements(ICollection<ElementId> elementIds) => ShownElementIds = elementIds.ToList();
    }

    public class UIView
    {
        internal UIView(ElementId viewId) { ViewId = viewId; }

        public ElementId ViewId { get; }

        /// <summary>Host side (not Revit): the zoom factors applied to the view, in order.</summary>
        public IList<double> Zooms { get; } = new List<double>();

        public void Zoom(double zoomFactor) => Zooms.Add(zoomFactor);
    }

    public class ExternalCommandData
    {
        public UIApplication Application { get; set; } = null!;
    }

    public enum ExternalEventRequest { Accepted, Pending }

    public class ExternalEvent
    {
        // The events raised and not yet run, in the order raised (UIApplication.Idle runs them).
        internal static readonly List<ExternalEvent> Raised = new();

        private ExternalEvent(IExternalEventHandler handler) { Handler = handler; }

        internal IExternalEventHandler Handler { get; }

        public static ExternalEvent Create(IExternalEventHandler handler) => new(handler);

        public ExternalEventRequest Raise()
        {
            lock (Raised)
            {
                if (Raised.Contains(this))
                {
                    return ExternalEventRequest.Pending;
                }
                Raised.Add(this);
                return ExternalEventRequest.Accepted;
            }
        }
    }

    public class DockablePaneId
    {
        public DockablePaneId(Guid guid) { Guid = guid; }

        public Guid Guid { get; }
    }

    public class DockablePane
    {
        private readonly string title;
        private readonly IDockablePaneProvider provider;
        private bool shown;

        internal DockablePane(string title, IDockablePaneProvider provider)
        {
            this.title = title;
            this.provider = provider;
        }

        /// <summary>Host side (not Revit): what the provider set up when the pane was first shown.</summary>
        public DockablePaneProviderData? Data { get; private set; }

        public string GetTitle() => title;

        public bool IsShown() => shown;

        public void Show()
        {
            if (Data is null)
            {
                var data = new DockablePaneProviderData();
                provider.SetupDockablePane(data);
                Data = data;
            }
            shown = true;
        }
    }

    public class DockablePaneProviderData
    {
        // Kept as object so that the class loads where WPF can't (Mono): only the view itself needs it.
        private object? frameworkElement;

        public System.Windows.FrameworkElement? FrameworkElement
        {
            get => (System.Windows.FrameworkElement?)frameworkElement;
            set => frameworkElement = value;
        }

        public DockablePaneState? InitialState { get; set; }
    }

    public enum DockPosition { Right = 3 }

    public class DockablePaneState
    {
        public DockPosition DockPosition { get; set; }
    }

    public enum ContextualHelpType { Url = 2 }

    public class ContextualHelp
    {
        public ContextualHelp(ContextualHelpType helpType, string helpPath)
        {
            HelpType = helpType;
            HelpPath = helpPath;
        }

        public ContextualHelpType HelpType { get; }

        public string HelpPath { get; }
    }

    public class RibbonPanel
    {
        private readonly List<RibbonItem> items = new();

        internal RibbonPanel(string name) { Name = name; }

        public string Name { get; }

        public RibbonItem AddItem(RibbonItemData itemData)
        {
            RibbonItem item = itemData is PushButtonData button ? new PushButton(button) : new RibbonItem(itemData);
            items.Add(item);
            return item;
        }

        public IList<RibbonItem> GetItems() => items.ToList();
    }

    public abstract class RibbonItemData
    {
        protected RibbonItemData(string name) { Name = name; }

        public string Name { get; }

        public string? ToolTip { get; set; }
    }

    public abstract class ButtonData : RibbonItemData
    {
        protected ButtonData(string name, string text) : base(name) { Text = text; }

        public string Text { get; }

        internal ContextualHelp? Help { get; private set; }

        public void SetContextualHelp(ContextualHelp contextualHelp) => Help = contextualHelp;
    }

    public class PushButtonData : ButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name, text)
        {
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string AssemblyName { get; }

        public string ClassName { get; }

        public string? AvailabilityClassName { get; set; }
    }

    public class RibbonItem
    {
        internal RibbonItem(RibbonItemData data) { Data = data; }

        internal RibbonItemData Data { get; }

        public string Name => Data.Name;

        public string? ToolTip => Data.ToolTip;
    }

    public class PushButton : RibbonItem
    {
        internal PushButton(PushButtonData data) : base(data) { }

        public string ItemText => ((PushButtonData)Data).Text;

        public string AssemblyName => ((PushButtonData)Data).AssemblyName;

        public string ClassName => ((PushButtonData)Data).ClassName;

        public string? AvailabilityClassName => ((PushButtonData)Data).AvailabilityClassName;

        public ContextualHelp? GetContextualHelp() => ((PushButtonData)Data).Help;
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public class Selection
    {
        private List<ElementId> ids = new();

        public ICollection<ElementId> GetElementIds() => ids.ToList();

        public void SetElementIds(ICollection<ElementId> elementIds) => ids = elementIds.ToList();
    }
}

namespace Autodesk.Revit.UI.Events
{
    // RevitNavigator.cs imports this namespace and uses nothing from it.
    internal static class Nothing { }
}
