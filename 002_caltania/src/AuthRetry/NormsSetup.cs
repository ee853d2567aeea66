using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using Caltania.Bim.Host;
using Caltania.Bim.Host.Norms;
using Caltania.Bim.Inventory;
using Caltania.Bim.Markets;
using Caltania.Bim.Presentation.Norms;
using Caltania.Bim.Revit.Resources.Strings;
using Caltania.Bim.Rules;
using Caltania.Diagnostics;
using Caltania.Foundation;
using Caltania.Platform;
using Caltania.Rules.V1;
using Caltania.Security;
using Caltania.Upload;
using IdsAuditSupport;

namespace AuthRetry {
    internal static class NormsSetup {
        public const string UrlEnvVar = "CALTANIA_RULE_PACK_URL";
        public const string TokenEnvVar = "CALTANIA_RULE_PACK_TOKEN";
        public const string ServerEnvVar = "CALTANIA_RULE_PACK_SERVER";
        public const string DirEnvVar = "CALTANIA_RULE_PACK_DIR";
        public const string CeilingDaysEnvVar = "CALTANIA_PACK_CEILING_DAYS";
        public const string PackRoute = "v1/rules/pack";

        public static readonly LogEvent NormsSetupEvent =
             new LogEvent(1014, RevitStrings.NormsMarket_PackStarted);

        public static string GetLowerCountry(PlatformProfile platform) =>
            platform.Country.ToLowerInvariant();

        public static NormsMarketSwitch? Create(
            BimMarket market, string root, string assemblyDir, Log log,
            Func<string, string?>? read = null,
            string? textLanguage = null) {
            // When no reader is passed, settings come from process environment variables. Every
            // later setting in this method goes through the same lookup, so a caller can pass its
            // own function instead.
            read ??= Environment.GetEnvironmentVariable;
            PlatformProfile platform = market.Platform;
            HttpMessageHandler? transport = null;

            // Packs are read from the pack folder under root and from two more folders: the
            // bundled folder beside the assembly, and a user cache that the cache-override setting
            // replaces when it is set.
            var local = new LocalPackStore(Path.Combine(root, RevitStrings.NormsMarket_PackFolder), new[] {
                    Path.Combine(assemblyDir, RevitStrings.NormsMarket_BundledPackFolder),
                    read(RevitStrings.NormsMarket_PackCacheOverrideSetting) ?? RevitStrings.NormsMarket_DefaultUserPackCache
                },
                platform.Id.Value, log);
            // This stays the no-server instance when the offline setting is on or no URL resolves,
            // so runners then work only from local and bundled packs.
            IRulePackServer server = NoRulePackServer.Instance;
            string platformId = platform.Id.Value;

            // The holder only gets delegates bound to this root and platform id. The server later
            // asks it for a public key on each request, and that key may be null.
            var licence = new LicenceHolder(LicenceKeyStore.Load(root, platformId, log, read),
                () => LicenceKeyStore.Create(root, platformId, log),
                () => LicenceKeyStore.Forget(root, platformId, log),
                () => LicenceKeyStore.LastGrant(root),
                granted => LicenceKeyStore.MarkGrant(root, granted, log));
            // Only an exact match with the offline value turns the network off. A missing or
            // different value leaves remote fetching on.
            bool skipRemote = read(RevitStrings.NormsMarket_PackOfflineSetting) == RevitStrings.NormsMarket_PackOfflineValue;

            if (!skipRemote) {
                Uri? url = ResolveServerUrl(platform, read(RevitStrings.NormsMarket_PackServerSetting), log);
                if (url != null) {
                    var client = new SecureHttpClient(
                        transport ?? SecureHandler.Create(BackendFactory.Pins(platform.TlsPins), log),
                        address => ServerAddressPolicy.IsAllowed(address, platform), log, null, 33554432L);
                    string? token = read(RevitStrings.NormsMarket_PackServerTokenSetting);
                    var tokenStore = new TokenFileStore(root, platform.Id.Value + RevitStrings.NormsMarket_TokenStoreSuffix, log);
                    // A configured token is sent as a fixed bearer header on every request.
                    // Without one, requests go through AuthRetryHandler with the per-platform
                    // token file. The request is passed as a factory, so the client builds the
                    // message itself.
                    SendRequest send = string.IsNullOrEmpty(token)
                        ? (make, time) => AuthRetryHandler.SendWithAuthRetry(client.SendAsync, tokenStore, make, time)
                        : (make, time) => client.SendAsync(() => Bearer(make(), token!), time);

                    // The can-ask check reads the token store on every call, so a token saved
                    // later turns it true without rebuilding the server.
                    server = new HttpRulePackServer(url, send,
                        () => !string.IsNullOrEmpty(token) || tokenStore.Load() != null, platform.Id.Value,
                        log, () => licence.ForRequest()?.PublicKey);
                }
            }

            IReadOnlyDictionary<string, byte[]> trust = PackTrust.Keys(
                PackTrust.IsDevelopmentBuild, platform.Id.Value);

            IReadOnlyList<string> markets = NormsMarkets.For(market.Platform);
            var bundled = new Dictionary<string, RulePack>(StringComparer.Ordinal);
            // Embedded packs are looked up by the upper-cased country but stored under the
            // market's own spelling. This keeps later lookups by runner country in step with the
            // market list.
            foreach (string country in markets) {
                RulePack? pack = OpenSetFiles.Embedded(typeof(NormsSetup).Assembly, country.ToUpperInvariant());
                if (pack != null) {
                    bundled[country] = pack;
                }
            }

            log.Info(NormsSetupEvent, RevitStrings.NormsMarket_PackTrustCount,
                (RevitStrings.NormsMarket_KeyTrustedKeys, trust.Count),
                (RevitStrings.NormsMarket_KeyBundled, string.Join(RevitStrings.Norms_MarketListSeparator,
                    bundled.Keys)));

            // With no trusted key and no bundled pack, no pack could be verified, so the caller
            // gets no switch at all.
            if (trust.Count == 0 && bundled.Count == 0) {
                log.Warn(NormsSetupEvent, RevitStrings.NormsMarket_PackUnverifiable);
                return null;
            }

            var lifecycle = PackLifecycle.FromSetting(read(RevitStrings.NormsMarket_PackLifecycleSetting));
            log.Info(NormsSetupEvent, RevitStrings.NormsMarket_PackLifecycle,
                (RevitStrings.NormsMarket_KeyAppLink, licence.Current != null),
                (RevitStrings.NormsMarket_KeyLifetimeDays, lifecycle.CeilingDays),
                (RevitStrings.NormsMarket_KeyOffline, skipRemote));

            var store = new NormsMarketStore(new SettingsStore(root));
            // A saved choice from the settings store wins. Otherwise a default is picked from the
            // markets, given a test for which markets have a bundled pack.
            string initial = store.Read(markets)
                    ?? NormsMarkets.Default(markets, bundled.ContainsKey);

            log.Info(NormsSetupEvent, RevitStrings.NormsMarket_Started,
                (RevitStrings.NormsMarket_KeyMarket, initial),
                (RevitStrings.NormsMarket_KeyAvailable, string.Join(RevitStrings.Norms_MarketListSeparator,
                    markets)),
                (RevitStrings.NormsMarket_KeyNetwork, server.CanAsk),
                (RevitStrings.NormsMarket_KeyDevelopmentBuild, PackTrust.IsDevelopmentBuild));

            // The switch calls this factory lazily, once per country. Every runner shares the same
            // server, local store, trust keys, licence and lifecycle, and gets its own bundled
            // pack or null.
            return new NormsMarketSwitch(markets, initial,
                country => new LocalNormsRunner(country, WorkFolder.Current, server, local, trust,
                    log, null,
                    bundled.TryGetValue(country, out RulePack? pack) ? pack : null,
                    licence,
                    lifecycle,
                    !skipRemote, textLanguage), store, log);
        }

        /// <summary>
        /// Refreshes whichever runner is current at call time, creating it through the switch if it
        /// does not exist yet.
        /// </summary>
        public static void RefreshSwitch(NormsMarketSwitch market, Log log) => RefreshInBackground(market.Current, log);

        /// <summary>
        /// The refresh runs on the thread pool, is not awaited and cannot be cancelled, so this
        /// returns at once. Any exception is logged instead of being left unobserved on the task.
        /// </summary>
        public static void RefreshInBackground(LocalNormsRunner market, Log log) =>
            System.Threading.Tasks.Task.Run(async () => {
                try {
                    LocalNormsRunner.RefreshOutcome outcome = await market.RefreshAsync(CancellationToken.None).ConfigureAwait(false);
                    log.Info(NormsSetupEvent, RevitStrings.NormsMarket_WarmUp_Done,
                        (RevitStrings.NormsMarket_KeyResult, outcome.ToString()));
                } catch (Exception caught) {
                    log.Error(NormsSetupEvent, caught, RevitStrings.NormsMarket_WarmUp_Failed);
                }
            });

        /// <summary>
        /// An empty value resolves the manifest route against the platform app URL. A given value
        /// is used only if it is absolute and allowed for the platform. For example, "not a url"
        /// fails TryCreate, logs a warning and falls back to the same default.
        /// </summary>
        internal static Uri? ResolveServerUrl(PlatformProfile platform, string? given, Log log) {
            if (string.IsNullOrEmpty(given)) {
                return new Uri(platform.AppUrl, RouteTable.PackManifest.Value);
            }

            if (Uri.TryCreate(given, UriKind.Absolute, out Uri? uri) &&
                ServerAddressPolicy.IsAllowed(uri, platform)) {
                return uri;
            }

            log.Warn(NormsSetupEvent, RevitStrings.NormsMarket_PackServer_Rejected);
            return new Uri(platform.AppUrl, RouteTable.PackManifest.Value);
        }

        /// <summary>
        /// The same request object is changed and returned, so the call can sit inline inside the
        /// request factory.
        /// </summary>
        private static HttpRequestMessage Bearer(HttpRequestMessage request, string token) {
            request.Headers.Authorization = new AuthenticationHeaderValue(
                RevitStrings.NormsMarket_BearerScheme, token);

            return request;
        }
    }
}
