/*
 * Builds one inventory export. Run resolves the model id, derives run-scoped privacy fields from
 * that model's key, and has the source create one context that all four section collectors share.
 * Each section goes through CollectSection, which turns a declining or throwing collector into an
 * empty section marked NotCollected. It adds one SectionSummary either way, so a failing collector
 * does not abort the run. After collection the package is stamped and checked, and any finding
 * refuses the export before a run folder exists. Only then is the serialized package written and a
 * summary returned with the elapsed time and remembered names.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Caltania.Foundation;
using Google.Protobuf;
using Caltania.Bim.Contracts;
using Caltania.Bim.Inventory;
using Caltania.Bim.Inventory.V2;
using Caltania.Bim.Markets;
using Caltania.Bim.Privacy;
using Caltania.Diagnostics;
using Resources;

namespace Caltania.Bim.Host.Inventory {
    /// <summary>One run's inputs and strategies.</summary>
    public sealed class InventoryRun {
        /// <summary>
        /// Failure code returned when no privacy policy is available.
        /// </summary>
        public const string PrivacyDamaged = "privacy/data-damaged";
        public const string FormRefusedCode = "export/form-refused";

        private readonly BimMarket market;
        private readonly InventoryPrivacy privacy;
        private readonly IFingerprintKeys keys;
        private readonly WorkFolder folder;
        private readonly Log log;

        public InventoryRun(BimMarket market, InventoryPrivacy privacy,
            IFingerprintKeys keys, WorkFolder folder, Log log) {
            this.market = market;
            this.privacy = privacy;
            this.keys = keys;
            this.folder = folder;
            this.log = log;
        }

        /// <summary>The run assembled from the shared policy and this Revit install's keys and work folder.</summary>
        public static InventoryRun Current {
            get {
                return new InventoryRun(
                    HostRuntime.Market, HostRuntime.Privacy, HostRuntime.FingerprintKeys,
                    WorkFolder.Current, HostRuntime.Log);
            }
        }

        /// <summary>Collects the model's sections, vets them against the whitelist and writes the package into a new run folder.</summary>
        public ExportSummary Run<TContext>(IInventorySource<TContext> source, ExportOptions options) where TContext : InventoryContext {
            Stopwatch stopwatch = Stopwatch.StartNew();
            // Without a privacy policy nothing can be vetted, so the run fails before it reads
            // anything from the model.
            if (this.privacy == null) {
                return ExportSummary.Failed(PrivacyDamaged);
            }
            // The model id comes from the project info's unique id; when no id results, the run
            // ends with that failure's code.
            if (!ModelIdentity.FromProjectInfoUniqueId(source.ProjectUniqueId).TryGetValue(out ModelId modelId, out Failure failure)) {
                return ExportSummary.Failed(failure.Code);
            }
            // A null options argument falls back to defaults, for example 2000 rows per schedule.
            options ??= new ExportOptions();
            // The privacy fields depend on this model's key and on whether the project code is to
            // be included.
            ModelFields fields = this.privacy.ForRun(this.keys.KeyFor(modelId.Value), options.IncludeProjectCode);
            // The source may wrap the base context in its own TContext; this single instance
            // reaches every collector, and its Names end up in the summary.
            TContext context = source.CreateContext(new InventoryContext(this.market, modelId, fields, options));
            List<SectionSummary> summaries = new List<SectionSummary>();
            // The object initializer runs in order: DescribeHost first, then project info,
            // elements, schedules, and sheets and annotations.
            InventoryPackage package = new InventoryPackage() {
                ModelId = modelId.Value,
                Platform = this.market.Platform.Id.Value,
                Host = source.DescribeHost(context),
                ProjectInfo = this.CollectSection(source.ProjectInfo, context, summaries),
                Elements = this.CollectSection(source.Elements, context, summaries),
                Schedules = this.CollectSection(source.Schedules, context, summaries),
                SheetsAndAnnotations = this.CollectSection(source.SheetsAndAnnotations, context, summaries)
            };
            // Stamping comes before the check, so the package that is checked is the one that gets
            // written.
            this.privacy.Stamp(package);
            // Any finding refuses the whole package, so nothing is written and no run folder is
            // created.
            if (this.privacy.CheckPackage(package, options.IncludeProjectCode).Count > 0) {
                return ExportSummary.Failed(FormRefusedCode);
            }
            // Create supplies both the folder path and the run id that the summary reports.
            string path = this.folder.Create(out string runId);
            File.WriteAllBytes(Path.Combine(path, InventoryFiles.Package), package.ToByteArray());
            // ProjectCodeWithheld comes from the run's fields and tells the caller whether the
            // code was left out.
            return new ExportSummary(null, summaries, stopwatch.ElapsedMilliseconds, source.IsModified, runId, context.Names, fields.ProjectCodeWithheld);
        }

        /// <summary>
        /// Runs one collector and returns a section on every path, adding exactly one summary per
        /// call whether the section succeeds, declines or throws.
        /// </summary>
        private TSection CollectSection<TContext, TSection>(ISectionCollector<TContext, TSection> collector, TContext context, List<SectionSummary> summaries)
            where TContext : InventoryContext where TSection : class, IInventorySection, new() {
            Stopwatch stopwatch = Stopwatch.StartNew();
            try {
                Collected<TSection> collected = collector.Collect(context);
                this.log.Info(SectionDone, StringTable.LR(), new (string, object)[] {
                    (StringTable.Lr(), (object)collector.Section),
                    (StringTable.LS(), (object)collected.Count),
                    (StringTable.LQ(), (object)stopwatch.ElapsedMilliseconds)
                });
                string notCollectedReason = collected.NotCollectedReason;
                // A non-null reason means the collector declined; its section is replaced by an
                // empty one that carries only the reason.
                if (notCollectedReason != null) {
                    this.log.Info(HostRuntime.SectionFailed, StringTable.Ls(), new (string, object)[] {
                        (StringTable.Lr(), (object)collector.Section),
                        (StringTable.Lf(), (object)notCollectedReason)
                    });
                    summaries.Add(new SectionSummary(collector.Section, Collected: false, 0, notCollectedReason));
                    return InventoryRun.NotCollected<TSection>(notCollectedReason);
                }
                // The item count recorded in the section matches the count logged and summarized
                // for it.
                collected.Section.State = new SectionState() { Status = SectionStatus.Collected, ItemCount = collected.Count };
                summaries.Add(new SectionSummary(collector.Section, Collected: true, collected.Count, null));
                return collected.Section;
            } catch (Exception e) {
                string name = e.GetType().Name;
                this.log.Error(HostRuntime.SectionFailed, e, StringTable.LT(), new (string, object)[] {
                    (StringTable.Lr(), (object)collector.Section)
                });
                summaries.Add(new SectionSummary(collector.Section, Collected: false, 0, name));
                return InventoryRun.NotCollected<TSection>(name);
            }
        }

        /// <summary>
        /// Builds an empty section whose state records why it holds nothing.
        /// </summary>
        private static TSection NotCollected<TSection>(string reason) where TSection : class, IInventorySection, new() {
            TSection instance = new TSection();
            instance.State = new SectionState() { Status = SectionStatus.NotCollected, NotCollectedReason = reason };
            return instance;
        }

        public static readonly LogEvent SectionDone = new LogEvent(1006, "Inventory section collected");
        public static readonly LogEvent FormRefused = new LogEvent(1007, "Inventory refused by the ingest service");
    }
}
