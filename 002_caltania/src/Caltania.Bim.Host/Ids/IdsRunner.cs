using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Caltania.Bim.Host.Identity;
using Caltania.Bim.Ids;
using Caltania.Bim.Ids.Cad;
using Caltania.Bim.Ids.V1;
using Caltania.Bim.Presentation.Ids;
using Caltania.Bim.Tep;
using Caltania.Diagnostics;
using IdsAuditSupport;

namespace Caltania.Bim.Host.Ids
{
    /// <summary>
    /// Checks requirements files against the open model and fills in the Tender Estimate Parameters,
    /// both through the host's model source. Loading, checking and filling run off the calling thread,
    /// and the model is only ever read.
    /// </summary>
    public sealed class IdsRunner : IIdsRunner, IIdsExportMappingPicker, ITepFiller
    {
        public static readonly LogEvent Checked = new LogEvent(1102, "ids checked");
        public static readonly LogEvent TepFilled = new LogEvent(1110, "tep filled");

        /// <summary>
        /// 4 MiB, which is 4,194,304 bytes.
        /// </summary>
        const int MaxGivenBytes = 4 * 1024 * 1024;

        readonly IIdsModelSource source;
        readonly Func<IdsFile> pick;
        readonly IIdsAuditor auditor;

        /// <summary>The remembered Export-to-IFC mapping files and version.</summary>
        readonly IdsExportMappingStore mappingStore;

        /// <summary>Opens the file dialog for the mapping files.</summary>
        readonly Func<IReadOnlyList<string>> pickMapping;

        /// <summary>
        /// Opens a save dialog for the Tender Estimate Parameters file. Null where filling is not offered.
        /// </summary>
        readonly Func<string> pickTepTarget;

        /// <summary>The Export-to-IFC version chosen for this runner.</summary>
        string exportVersion;

        /// <summary>
        /// Each optional argument left null turns its feature off. With no store nothing is
        /// remembered and the mapping is empty; with no mapping picker CanPickExportMapping is
        /// false; with no target picker CanFillTep is false.
        /// </summary>
        public IdsRunner(
            IIdsModelSource source,
            Func<IdsFile> pick,
            IIdsAuditor auditor,
            IdsExportMappingStore mappingStore = null,
            Func<IReadOnlyList<string>> pickMapping = null,
            Func<string> pickTepTarget = null)
        {
            this.source = source;
            this.pick = pick;
            this.auditor = auditor;
            this.mappingStore = mappingStore;
            this.pickMapping = pickMapping;
            this.pickTepTarget = pickTepTarget;
        }

        /// <summary>
        /// The runner for a CAD host: the standard pickers, the remembered mapping, and filling the
        /// Tender Estimate Parameters only where the host's market is the one they belong to.
        /// </summary>
        public static IdsRunner ForCad(IIdsModelSource source) => new IdsRunner(
            source, IdsFilePicker.Pick, auditor: new IdsAuditorProxy(),
            mappingStore: new IdsExportMappingStore(HostRuntime.Settings),
            pickMapping: IdsFilePicker.PickExportMapping,
            pickTepTarget: HostRuntime.Market.Platform.Country == Market.Country ? TepFilePicker.PickTarget : null);

        /// <summary>The standard file dialog.</summary>
        public IdsFile PickLocalFile() => pick();

        // -------- The Export mapping ---------------------------------------------------
        /// <summary>The file names of the remembered mapping files that still exist.</summary>
        public IReadOnlyList<string> ExportMappingNames =>
            ExportMapping().Where(File.Exists).Select(Path.GetFileName).ToList();

        /// <summary>True where there is a model whose export a chosen file configures.</summary>
        public bool CanPickExportMapping => source is IIdsExportMappingTarget && pickMapping != null;

        /// <summary>
        /// Lets the user choose the mapping files. A choice remembers the files; no choice changes nothing.
        /// </summary>
        public bool PickExportMapping()
        {
            // Without a picker this is null and the call returns false.
            var picked = pickMapping?.Invoke();
            if (picked == null || picked.Count == 0) return false;   // none chosen, nothing to remember
            // Without a store the choice is not kept, yet the call still reports true.
            mappingStore?.Save(picked);
            return true;
        }

        /// <summary>Forget the remembered files.</summary>
        public void ClearExportMapping() => mappingStore?.Save(Array.Empty<string>());

        // -------- The Export version ---------------------------------------------------
        /// <summary>Empty where the model source takes no export version.</summary>
        public IReadOnlyList<(string Id, string Name)> ExportVersions =>
            !(source is IIdsExportVersionTarget) ? new List<(string, string)>()
                : IfcExportVersion.All.Select(v => (v.Id, v.Name)).ToList();

        /// <summary>The chosen version, else the remembered one, else the default.</summary>
        public string ExportVersion
        {
            // A remembered id that Find no longer knows falls back to the default instead of
            // failing.
            get => exportVersion ?? (IfcExportVersion.Find(mappingStore?.Version) ?? IfcExportVersion.Default).Id;
            set
            {
                // Unknown ids are ignored, and the stored id is the one Find returns rather than
                // the raw value.
                var version = IfcExportVersion.Find(value);
                if (version == null) return;
                exportVersion = version.Id;
                if (mappingStore != null) mappingStore.Version = version.Id;
            }
        }

        // -------- Check ---------------------------------------------------------------
        public void Check(IReadOnlyList<IdsFile> files, Action<IdsCheckOutcome> onDone)
        {
            // onDone is called from a pool thread, never from the caller's thread.
            Task.Run(() =>
            {
                var watch = Stopwatch.StartNew();
                List<(IdsFile File, IdsLoadResult Load)> loads;
                try
                {
                    // ToList runs every load inside this try, so one file that throws fails the
                    // whole check. A file that loads without a document is not a throw; it is
                    // reported as refused further on.
                    loads = files.Select(file => (file, IdsEngine.Load(file.Content, auditor, null, IdsCompatibility.ClassNameCase))).ToList();
                }
                catch (Exception failure)
                {
                    HostRuntime.Log.Error(IdsRunner.Checked, failure,
                        "An IDS file could not be loaded for a check.");
                    onDone(IdsCheckOutcome.Failed(Strings.IdsCheckFailed));
                    return;
                }

                var documents = loads.Where(item => item.Load.Document != null)
                    .Select(item => item.Load.Document).ToList();
                // Files that were not read still appear in the outcome, as refused.
                if (documents.Count == 0)
                {
                    // no file could be read at all, there is nothing to check the model against
                    onDone(IdsCheckOutcome.Checked(
                        loads.Select(item => Present(item.File, item.Load)).ToList(),
                        false, null));
                    return;
                }

                // One scope per readable document.
                var arguments = documents.Select(IdsEngine.PropertyScope).ToList();

                // where the model source exports, it uses the remembered mapping files and the
                // property values the documents name
                if (source is IIdsExportMappingTarget target)
                    target.Use(IdsExportMapping.Load(ExportMapping()), CollectPropertyValues(documents));

                // where it exports, the version that mapping is written out under
                if (source is IIdsExportVersionTarget versioned)
                    versioned.UseVersion(ExportVersion);

                // Properties are read where any document's scope wants them, so the read covers
                // all files together. The watch started before loading, so checkMs covers loading,
                // reading and checking.
                source.Request(
                    (name, element) => arguments.Any(scope => scope(name, element)),
                    read => _ = Task.Run(() => onDone(Outcome(loads, read, watch))));
            });
        }

        /// <summary>A file that could not be read, reported as refused.</summary>
        static IdsFileCheck Present(IdsFile file, IdsLoadResult load) => new IdsFileCheck(file,
            IdsEngine.Refused(load, new IdsCheckOptions { Source = file.Source, IdsVersion = file.Version }),
            null, new Dictionary<string, IdsElementLabel>(), load.Warnings, null, null);

        /// <summary>Checks every loaded file against the model that was read.</summary>
        static IdsCheckOutcome Outcome(
            List<(IdsFile File, IdsLoadResult Load)> loads, IdsModelRead read, Stopwatch watch)
        {
            // The source's error code is shown where there is one; a read with no view and no code
            // gets the generic message.
            if (read.ErrorCode != null || read.View == null) return IdsCheckOutcome.Failed(read.ErrorCode ?? Strings.IdsCheckFailed);
            try
            {
                // Built once and shared by every file's result.
                var labels = GuideLabels(read.View);
                var results = new List<IdsFileCheck>();
                foreach (var (file, load) in loads)
                {
                    var document = load.Document;
                    // An unread file still takes its place, so the results keep the order of the
                    // files.
                    if (document == null) { results.Add(Present(file, load)); continue; }
                    var found = new IdsFoundValues();
                    var checkResults = IdsEngine.Check(document, read.View,
                        new IdsCheckOptions { Source = file.Source, IdsVersion = file.Version }, found);
                    results.Add(new IdsFileCheck(file, checkResults, document, labels, load.Warnings,
                        found, read.Provenance));
                }
                HostRuntime.Log.Info(Checked, "IDS checked against the open model.",
                    ("files", results.Count),
                    ("specifications", results.Sum(item => item.Results.Specifications.Count)),
                    ("elements", read.View.Elements.Count),
                    ("readMs", read.DurationMs), ("checkMs", watch.ElapsedMilliseconds),
                    ("modelChanged", read.ModelChanged));
                return IdsCheckOutcome.Checked(results, read.ModelChanged, read.ModelName);
            }
            catch (Exception failure)
            {
                HostRuntime.Log.Error(Checked, failure, "IDS check failed.");
                return IdsCheckOutcome.Failed(Strings.IdsCheckFailed);
            }
        }

        /// <summary>
        /// Every simple string value the documents' property facets name as base name, non-empty,
        /// case-sensitively distinct, the first 500.
        /// </summary>
        internal static IReadOnlyCollection<string> CollectPropertyValues(IEnumerable<IdsDocument> documents) =>
            documents.SelectMany(document => document.Specifications)
                .SelectMany(specification => specification.Requirements)
                .OfType<IdsPropertyFacet>()
                .Select(facet => facet.BaseName)
                .OfType<IdsSimpleValue>()
                .Select(value => value.Text)
                .Where(text => text.Length > 0)
                .Distinct(StringComparer.Ordinal)
                .Take(500)
                .ToList();

        /// <summary>
        /// Display labels for the checked elements, read off attributes only. Name is the primary label,
        /// falling back to the IFC class, ifcTag a secondary one, and the IFC class always accompanies.
        /// </summary>
        static Dictionary<string, IdsElementLabel> GuideLabels(ModelView model)
        {
            var dictionary = new Dictionary<string, IdsElementLabel>(StringComparer.Ordinal);
            foreach (var element in model.Elements)
            {
                // Only the first attribute called Name counts. A blank or whitespace name falls
                // back to the IFC class.
                var name = element.Attributes.FirstOrDefault(a => a.Name == "Name")?.Value?.Text;
                var tag = element.Attributes.FirstOrDefault(a => a.Name == "ifcTag")?.Value?.Text ?? string.Empty;
                // The indexer rather than Add, so an element key that repeats overwrites the
                // earlier label instead of throwing.
                dictionary[element.Key] =
                    new IdsElementLabel(element.LocalId, string.IsNullOrWhiteSpace(name) ? element.IfcClass : name, tag, element.IfcClass);
            }
            return dictionary;
        }

        // -------- Tender Estimate Parameters -------------------------------------------
        public bool CanFillTep => pickTepTarget != null;

        /// <summary>
        /// Ask where to write, then fill the Tender Estimate Parameters from the model, using an existing
        /// file at the target as the base.
        /// </summary>
        public void FillTep(Action<TepFillOutcome> onDone)
        {
            // A null or empty path means the dialog was cancelled. The model is not read and
            // nothing is written.
            var target = pickTepTarget?.Invoke();
            if (target == null || target.Length == 0)
            {
                onDone(TepFillOutcome.Cancel());
                return;
            }
            byte[] given = null;   // an existing file that cannot be read is treated as no file
            try
            {
                // A failure here, including the file vanishing after the Exists check, leaves
                // given null and filling goes on without a base.
                if (File.Exists(target)) given = IdsFilePicker.ReadFileBytes(target, MaxGivenBytes);
            }
            catch (Exception)
            {
                given = null;
            }
            // This one definition is the only one filled.
            var definition = TepDefinition.Moscow;
            // Ordinal, so property names match case-sensitively. The fallback pairs add their
            // second item, so those properties are read too.
            var scope = new HashSet<string>(
                definition.Properties.Values.SelectMany(list => list)
                    .Concat(definition.AreaFallback.Select(pair => pair.Item2))
                    .Concat(definition.HeightFallback.Select(pair => pair.Item2)),
                StringComparer.Ordinal);

            // where the model source exports, it uses the remembered mapping files and the properties
            // the definition reads
            if (source is IIdsExportMappingTarget mapping)
                mapping.Use(IdsExportMapping.Load(ExportMapping()), scope.ToList());

            // where it exports, the version that mapping is written out under
            if (source is IIdsExportVersionTarget versioned)
                versioned.UseVersion(ExportVersion);

            // Started after the dialog and the read of the existing file, so writeMs leaves out
            // the user's time in the dialog.
            var watch = Stopwatch.StartNew();
            // Only the property name is matched; the set it belongs to is not looked at.
            source.Request(
                (set, name) => scope.Contains(name),
                read => _ = Task.Run(() => onDone(Complete(read, target, given, definition, watch))));
        }

        /// <summary>Fills the definition from the model that was read and writes the file.</summary>
        static TepFillOutcome Complete(
            IdsModelRead read, string target, byte[] given,
            TepDefinition definition, Stopwatch watch)
        {
            // Unlike the check, a read failure always reports the generic fill message, not the
            // source's code.
            if (read.ErrorCode != null || read.View == null)
                return TepFillOutcome.Failed(Strings.TepFillFailed);
            TepFillResult result;
            try
            {
                var model = TepModel.Read(read.View, Path.GetFileName(target), definition);
                // an empty or oversized existing file is not used as the base
                result = TepFill.Write(definition, new[] { model }, given is { Length: > 0 and < MaxGivenBytes } ? given : null);
            }
            catch (Exception failure)
            {
                HostRuntime.Log.Error(IdsRunner.TepFilled, failure,
                    "Tender Estimate Parameters could not be produced.");
                return TepFillOutcome.Failed(Strings.TepFillFailed);
            }
            // An invalid result is never written, so an existing file at the target stays as it
            // was.
            if (!result.Valid) return TepFillOutcome.Failed(Strings.TepNotValid);
            try
            {
                File.WriteAllBytes(target, result.Xml);
            }
            catch (Exception failure)
            {
                HostRuntime.Log.Error(IdsRunner.TepFilled, failure,
                    "The Tender Estimate Parameters file could not be written.");
                return TepFillOutcome.Failed(Strings.TepWriteFailed);
            }
            // Kept counts items that were not filled but still hold a value; empty is the rest.
            // For 10 items with 6 filled and 3 holding a value, empty is 1.
            var filled = result.Items.Count(item => item.State == Strings.TepState_Filled);
            var kept = result.Items.Count(item => item.State != Strings.TepState_Filled && item.Value.Length > 0);
            var empty = result.Items.Count - filled - kept;
            // The audit takes items whose state is Empty, which is not worked out the same way as
            // the empty count above.
            var audit = result.Items.Where(item => item.State == Strings.TepState_Empty)
                .Select(item => item.Xml).ToList();
            HostRuntime.Log.Info(IdsRunner.TepFilled, "Tender Estimate Parameters written.",
                ("filled", filled), ("kept", kept), ("empty", empty),
                ("basedOnGiven", result.BasedOnGiven), ("elements", read.View.Elements.Count),
                ("readMs", read.DurationMs), ("writeMs", watch.ElapsedMilliseconds));
            return TepFillOutcome.Saved(target, filled, kept, empty, audit);
        }

        /// <summary>The remembered mapping files, empty where there is no store.</summary>
        IReadOnlyList<string> ExportMapping() =>
            mappingStore?.Paths ?? Array.Empty<string>();
    }
}
