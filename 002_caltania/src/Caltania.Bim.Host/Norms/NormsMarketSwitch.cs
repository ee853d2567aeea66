/*
 * Keeps the chosen norms market and forwards checks and previews to that market's runner. Runners
 * are made lazily through the supplied factory and cached per market. The choice must be one of
 * the fixed offered markets. A real change is saved to the store and logged. One lock guards both
 * the current market and the runner cache.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Caltania.Bim.Presentation.Norms;
using Caltania.Diagnostics;

namespace Caltania.Bim.Host.Norms {
    public sealed class NormsMarketSwitch : ILocalNormsCheck, INormsMarketChoice, INormsPackPreview {
        public static readonly LogEvent MarketChosen = new LogEvent(1018, Strings.NormsMarket_MarketChosen);

        private readonly Func<string, LocalNormsRunner> create;
        /// <summary>
        /// The cache uses exact ordinal keys, and entries are never removed. Switching back to an
        /// earlier market reuses its runner instead of building a new one.
        /// </summary>
        private readonly Dictionary<string, LocalNormsRunner> made = new Dictionary<string, LocalNormsRunner>(StringComparer.Ordinal);
        private readonly object gate = new object();
        private readonly NormsMarketStore store;
        private readonly Log log;
        private string market;

        public NormsMarketSwitch(IReadOnlyList<string> markets, string market, Func<string, LocalNormsRunner> create,
                                 NormsMarketStore store, Log log) {
            // Empty or null markets are rejected before the initial market is checked against
            // them.
            if (markets == null || markets.Count == 0) {
                throw new ArgumentException(Strings.NormsMarket_ServerOffersNone, nameof(markets));
            }

            if (!Offers(markets, market)) {
                throw new ArgumentException(Strings.NormsMarket_NotOffered + market, nameof(market));
            }

            this.Markets = markets;
            this.market = market;
            this.create = create ?? throw new ArgumentNullException(nameof(create));
            this.store = store ?? throw new ArgumentNullException(nameof(store));
            this.log = log ?? throw new ArgumentNullException(nameof(log));
        }

        public IReadOnlyList<string> Markets { get; }

        public string Market {
            get {
                lock (this.gate) {
                    return this.market;
                }
            }
            set {
                // Markets never changes, so checking here needs no lock. Saving and logging happen
                // after the lock and only on a real change, so setting the current market again
                // writes nothing.
                if (!Offers(this.Markets, value)) {
                    throw new ArgumentException(Strings.NormsMarket_NotOffered + value, nameof(value));
                }

                lock (this.gate) {
                    if (this.market == value) {
                        return;
                    }

                    this.market = value;
                }

                this.store.Save(value);
                this.log.Info(MarketChosen, Strings.NormsMarket_Chosen, ("market", value));
            }
        }

        public LocalNormsRunner Current {
            get {
                lock (this.gate) {
                    // The factory runs while the lock is held, so each market gets exactly one
                    // runner even under concurrent reads. Other callers wait until it returns.
                    if (!this.made.TryGetValue(this.market, out LocalNormsRunner? runner)) {
                        runner = this.create(this.market);
                        this.made[this.market] = runner;
                    }

                    return runner;
                }
            }
        }

        public Task<LocalNormsOutcome> CheckAsync(string? runId, CancellationToken cancellation)
            => this.Current.CheckAsync(runId, cancellation);

        public NormsPackLabel? Preview()
            => this.Current.Preview();

        /// <summary>
        /// The match is ordinal and case-sensitive, so "de" does not match "DE". A null market
        /// matches no non-null entry.
        /// </summary>
        private static bool Offers(IReadOnlyList<string> markets, string? market) {
            foreach (string offered in markets) {
                if (string.Equals(offered, market, StringComparison.Ordinal)) {
                    return true;
                }
            }

            return false;
        }
    }
}
