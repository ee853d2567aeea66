#nullable enable
using System;
using System.Collections.Generic;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Caltania.Bim.Host;
using Caltania.Bim.Host.Ids;
using Caltania.Bim.Ids.Cad;
using Caltania.Diagnostics;
using Annotations;
using Resources;

namespace Export
{
    // Reads the user's model for the ID checks. The Revit API may only be used on its UI
    // thread: a caller's request is handed to Revit through an external event, and Revit
    // runs it when idle (Execute).
    internal sealed class IdsModelProvider : IIdsModelSource, IIdsExportMappingTarget, IIdsExportVersionTarget, IExternalEventHandler
    {
        public static readonly LogEvent modelReadEvent = new LogEvent(1101, StringTable.ReadEventName());
        public static readonly LogEvent cacheHitEvent = new LogEvent(1103, StringTable.CacheHitEventName());

        /// <summary>
        /// Single shared instance: Request, Execute and the document events all act on this one
        /// cache and lock.
        /// </summary>
        private static readonly IdsModelProvider instance = new IdsModelProvider();

        // Set by the export lane before each batch: which export version applies, and which
        // parameters the queried facets need read.
        private volatile IdsExportMapping? mapping;
        private volatile IfcExportVersion version = IfcExportVersion.Default;
        private volatile IReadOnlyCollection<string> probes = Array.Empty<string>();

        // Readings are cached per document state; on DocumentChanged and DocumentClosing the
        // cache is dropped.
        private readonly IdsViewCache cache = new IdsViewCache();

        // Owner-written under ExportLock.
        private readonly object ExportLock = new object();
        private ExternalEvent? bridge;
        private Action<IdsModelRead>? done;
        private Func<string, string, bool>? readProperties;

        public static IdsModelProvider GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// Until this runs, bridge is null and every Request fails at once.
        /// </summary>
        public void RegisterEvents(ControlledApplication app)
        {
            this.bridge = ExternalEvent.Create(this);
            app.DocumentChanged += this.OnDocumentChanged;
            app.DocumentClosing += this.OnDocumentClosing;
        }

        // Serialised one read at a time: a second read while one is pending answers with a
        // failure, so the caller's completion handler is never left waiting.
        public void Request(
            Func<string, string, bool>? properties, Action<IdsModelRead> onDone)
        {
            lock (this.ExportLock)
            {
                if (this.bridge == null)
                {
                    onDone(IdsModelRead.Failed(StringTable.ReadFailed()));
                    return;
                }
                if (this.done != null)
                {
                    // A read is currently pending; raising again would overwrite its
                    // completion handler.
                    onDone(IdsModelRead.Failed(StringTable.ReadPending()));
                    return;
                }
                // Stored before the Raise below, so Execute finds the handler however soon Revit
                // runs it. The raise itself is made outside the lock.
                this.done = onDone;
                this.readProperties = properties;
            }

            this.bridge.Raise();
        }

        public void Use(IdsExportMapping? mapping, IReadOnlyCollection<string> probes)
        {
            this.mapping = mapping;
            this.probes = probes;
        }

        public void UseVersion(string versionId)
        {
            // An unknown id selects the default version.
            this.version = IfcExportVersion.Find(versionId) ?? IfcExportVersion.Default;
        }

        public string GetName()
        {
            return StringTable.ProviderName();
        }

        /// <summary>
        /// Cache key part for the mapping: empty when there is none. A missing property set or
        /// layer list counts as empty.
        /// </summary>
        private static string ExportKey(IdsExportMapping? export)
        {
            return export == null ? string.Empty :
                (export.PropertySets ?? string.Empty) + StringTable.KeySeparator() + (export.Layers ?? string.Empty);
        }

        // Called only from Execute, on Revit's UI thread.
        private IdsModelRead Read(UIApplication app, Func<string, string, bool>? properties)
        {
            Document? document = app.ActiveUIDocument?.Document;
            // Family documents are refused like a missing one.
            if (document == null || document.IsFamilyDocument)
            {
                return IdsModelRead.Failed(StringTable.NoDocument());
            }

            // Each shared field is read once, so one read uses a single mapping, version and probe
            // set throughout, even if Use or UseVersion run meanwhile.
            IdsExportMapping? mapping = this.mapping;
            IfcExportVersion version = this.version;
            IReadOnlyCollection<string> probes = this.probes;

            string title = document.Title;
            string ownerKey = ExportKey(mapping);

            IdsModelRead? served = this.cache.Find(title, ownerKey, version.Id, probes, properties);
            if (served != null)
            {
                HostRuntime.Log.Info(
                    cacheHitEvent,
                    StringTable.CacheHitMessage(),
                    new[] { (Name: StringTable.ElementsTag(), Value: (object)served.View.Elements.Count),
                            (Name: StringTable.VersionTag(), Value: (object)version.Id) });
                return served;
            }

            // Taken before the read, so Store gets the generation the read began under, not one
            // reached after events fired during it.
            long generation = this.cache.Generation;
            // From here, probes holds only those the cache lacks for this document, mapping and
            // version. That narrowed set is what gets read, logged as the probed count and stored.
            probes = this.cache.ProbesToRead(title, ownerKey, version.Id, probes);
            // Taken before anything reads the document, for the comparison after the build.
            bool wasModified = document.IsModified;

            System.Diagnostics.Stopwatch stopwatch = System.Diagnostics.Stopwatch.StartNew();
            CadMapping resolved = CadMappingBuilder.CreateMapping(mapping);
            IReadOnlyDictionary<string, string> resolvedTypes = CadMappingBuilder.BuildLabelMap(resolved);
            CadProvenance provenance = new CadProvenance(
                StringTable.ResourceString5(),
                resolved,
                name => resolvedTypes.TryGetValue(name, out string to)
                    ? to
                    : null,
                CadMappingBuilder.GetParameterLabel((BuiltInParameter)(-1140324)));
            // The build reads parameters through recording; probed receives what it records and is
            // stored with the result.
            Func<string, string, bool> recording = IdsViewCache.Recording(
                this.cache.ScopeToRead(title, ownerKey, version.Id, properties),
                out IDictionary<(string, string), bool> probed);
            Caltania.Bim.Ids.V1.ModelView view = CadMappingBuilder.BuildModelView(
                document,
                resolved.Scoped(recording).WithProbes(probes),
                version,
                mapping?.Layers,
                provenance);
            // Whether the reading itself changed the document's modified state.
            bool readDirtied = document.IsModified != wasModified;
            HostRuntime.Log.Info(
                modelReadEvent,
                StringTable.ReadMessage(),
                new[] { (Name: StringTable.ElementsTag(), Value: (object)view.Elements.Count),
                        (Name: StringTable.VersionTag(), Value: (object)version.Id),
                        (Name: StringTable.MillisecondsTag(), Value: (object)stopwatch.ElapsedMilliseconds),
                        (Name: StringTable.DirtiedTag(), Value: (object)readDirtied),
                        (Name: StringTable.ProbedTag(), Value: (object)probes.Count),
                        (Name: StringTable.MissesTag(), Value: (object)this.cache.LastMiss) });
            IdsModelRead served2 = IdsModelRead.Read(
                view,
                readDirtied,
                stopwatch.ElapsedMilliseconds,
                provenance,
                InventoryExporter.GetDocumentTitle(document));
            if (!readDirtied)
            {
                // A read that disturbed the model is not cached.
                this.cache.Store(title, generation, ownerKey, version.Id, probes, probed, served2);
            }
            return served2;
        }

        // Any change to the document may have altered any element's parameters.
        private void OnDocumentChanged(object sender, DocumentChangedEventArgs e)
        {
            this.cache.Invalidate();
        }

        private void OnDocumentClosing(object sender, DocumentClosingEventArgs e)
        {
            this.cache.Invalidate();
        }

        // The external event's raise lands here, on Revit's UI thread. A pending request is
        // always answered, with a failure if the read throws.
        public void Execute(UIApplication app)
        {
            // Claimed and cleared under the lock before reading. A Request made while this read
            // runs is therefore accepted and raises a new event instead of failing as pending.
            // answer is null when the event fires with nothing claimed.
            Action<IdsModelRead>? answer;
            Func<string, string, bool>? properties;
            lock (this.ExportLock)
            {
                answer = this.done;
                properties = this.readProperties;
                this.done = null;
                this.readProperties = null;
            }
            if (answer == null)
            {
                return;
            }

            // Any failure inside Read becomes the generic failed read, so answer is called exactly
            // once for each claimed request.
            IdsModelRead read = Guard.Run(
                HostRuntime.Log, StringTable.ReadOperation(), () => Caltania.Foundation.Result.Ok(this.Read(app, properties)))
                .Match(
                    value => value,
                    failure => IdsModelRead.Failed(StringTable.ReadFailed()));
            answer(read);
        }
    }
}
