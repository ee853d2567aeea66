// Revit's plain stand-in, not Revit: only what the add-in calls, and what its host needs to open a model and raise
// the document events.
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.ApplicationServices
{
    public enum LanguageType { English_USA, German, French, Dutch, English_GB, Russian }

    public class Application
    {
        internal event EventHandler<DocumentChangedEventArgs>? DocumentChanged;
        internal event EventHandler<DocumentClosingEventArgs>? DocumentClosing;
        internal event Action<Document>? Closed;

        public string VersionNumber => "2024";

        public string VersionBuild => "stand-in";

        /// <summary>Settable by the host (not Revit): the language Revit runs in.</summary>
        public LanguageType Language { get; set; } = LanguageType.English_USA;

        /// <summary>Reads a model file of the stand-in's format (README.md, "Revit stand-in").</summary>
        public Document OpenDocumentFile(string modelPathName) => new(this, modelPathName);

        internal void Changed(Document document) => DocumentChanged?.Invoke(this, new DocumentChangedEventArgs());

        internal void Close(Document document)
        {
            DocumentClosing?.Invoke(this, new DocumentClosingEventArgs());
            Closed?.Invoke(document);
        }
    }

    public class ControlledApplication
    {
        private readonly Application application;

        internal ControlledApplication(Application application) { this.application = application; }

        public LanguageType Language => application.Language;

        public event EventHandler<DocumentChangedEventArgs> DocumentChanged
        {
            add => application.DocumentChanged += value;
            remove => application.DocumentChanged -= value;
        }

        public event EventHandler<DocumentClosingEventArgs> DocumentClosing
        {
            add => application.DocumentClosing += value;
            remove => application.DocumentClosing -= value;
        }
    }
}

namespace Autodesk.Revit.DB.Events
{
    public class DocumentChangedEventArgs : EventArgs { }

    public class DocumentClosingEventArgs : EventArgs { }
}

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { ReadOnly = 1 }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode) { }
    }
}
