using System;
using System.Collections.Generic;
using Caltania.Bim.Contracts;
using Caltania.Bim.Inventory;
using Caltania.Bim.Markets;
using Caltania.Bim.Privacy;

namespace Caltania.Bim.Host.Inventory {
    /// <summary>What every collector needs beyond the document.</summary>
    public class InventoryContext {
        //Unique Id → original Name, for the ids the stable fingerprint cannot match
        private readonly Dictionary<string, string> names;
        private readonly BimMarket market;
        private readonly ModelId modelId;
        private readonly ModelFields fields;
        private readonly ExportOptions options;

        /// <summary>
        /// The most names remembered, so a broken file cannot grow the memory without end.
        /// </summary>
        public const int MaxNames = 200000;

        /// <summary>
        /// Unique Ids are compared ordinally, so ids differing only in case are kept apart.
        /// </summary>
        public InventoryContext(BimMarket market, ModelId modelId, ModelFields fields, ExportOptions options)
            : this(market, modelId, fields, options, new Dictionary<string, string>(StringComparer.Ordinal)) {
        }

        /// <summary>
        /// A context that is the same but neutral carries the same memory, so
        /// a type's name is still there when its instances are next read.
        /// </summary>
        protected InventoryContext(InventoryContext neutral)
            : this(neutral.Market, neutral.ModelId, neutral.Fields, neutral.Options, neutral.names) {
        }

        private InventoryContext(BimMarket market, ModelId modelId, ModelFields fields, ExportOptions options, Dictionary<string, string> names) {
            this.market = market;
            this.modelId = modelId;
            this.fields = fields;
            this.options = options;
            // The dictionary is taken by reference, so a context built from a neutral one shares
            // its names both ways.
            this.names = names;
        }

        public BimMarket Market {
            get {
                return this.market;
            }
        }

        public ModelId ModelId {
            get {
                return this.modelId;
            }
        }

        public ModelFields Fields {
            get {
                return this.fields;
            }
        }

        public ExportOptions Options {
            get {
                return this.options;
            }
        }

        /// <summary>Unique Id → the Name the element had at collection, for the ids the fingerprint cannot match.</summary>
        public IReadOnlyDictionary<string, string> Names {
            get {
                return this.names;
            }
        }

        /// <summary>Called while a collector works.</summary>
        public void Remember(string uniqueId, string name) {
            // Empty ids and blank names are skipped. Once MaxNames is reached, every call returns
            // here, even one that would only update an id already held.
            if (string.IsNullOrEmpty(uniqueId) || string.IsNullOrWhiteSpace(name) || this.names.Count >= MaxNames) {
                return;
            }
            // A later name for the same id replaces the earlier one, stored trimmed.
            this.names[uniqueId] = name.Trim();
        }
    }
}
