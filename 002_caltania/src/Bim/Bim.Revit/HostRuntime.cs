/*
 * Static entry point that gives host adapters the process-wide market, log, strings, language
 * preference, consent, backend, settings, local duty catalogue, privacy data, fingerprint keys and
 * version. Until Initialize runs, every getter that goes through context reads the default
 * degraded HostContext. That means temp-folder settings, a null log, consent off, English strings
 * and no backend. Initialize swaps context in a single assignment and then builds the local
 * catalogue from it. It also records the adapter's name and version, logs the start and forces the
 * one-time privacy pack check. Privacy and PrivacyFailure both read that same Lazy result, so the
 * pack is verified at most once per process.
 */
#nullable enable
using Caltania.Bim.Account;
using Caltania.Bim.Consent;
using Caltania.Bim.Host.Norms;
using Caltania.Bim.Markets;
using Caltania.Bim.Presentation;
using Caltania.Bim.Presentation.Norms;
using Caltania.Bim.Privacy;
using Caltania.Diagnostics;
using Caltania.Foundation;
using Caltania.Localization;
using Caltania.Privacy.Packs;
using AuthRetry;
using Resources;
using System;
using System.IO;
using System.Reflection;

namespace Caltania.Bim.Host
{
    /// <summary>Everything a host adapter needs from Caltania, in one object.</summary>
    public static class HostRuntime
    {
        public static readonly LogEvent Started = new LogEvent(1000, "runtime.started");
        public static readonly LogEvent ExportDone = new LogEvent(1001, "export.done");
        public static readonly LogEvent SectionFailed = new LogEvent(1002, "export.sectionFailed");
        public static readonly LogEvent SkinInvalid = new LogEvent(1003, "skin.invalid");
        public static readonly LogEvent ExportInvalid = new LogEvent(1005, "export.invalid");
        public static readonly LogEvent PrivacyDataFailed = new LogEvent(1008, "privacy.dataFailed");

        /// <summary>
        /// Starts as the shared degraded context and is replaced only by Initialize. The getters
        /// read it on every call, so they change along with it.
        /// </summary>
        private static HostContext context = HostContext.GetDefault();

        private static readonly BimMarket market = BimMarkets.Current;

        private static ILocalNormsCheck? localNorms;

        /// <summary>The product this host serves. The settings folder, backend,
        /// duty catalogue and privacy data all read it.</summary>
        public static BimMarket Market
        {
            get
            {
                return market;
            }
        }

        public static Log Log
        {
            get
            {
                return context.GetLog();
            }
        }

        public static UiStrings Strings
        {
            get
            {
                return context.GetStrings();
            }
        }

        public static LanguagePreference Preference
        {
            get
            {
                return context.GetLanguagePreference();
            }
        }

        public static IConsent Consent
        {
            get
            {
                return context.GetConsent();
            }
        }

        /// <summary>Null when no backend could be created</summary>
        public static ICheckBackend? Backend
        {
            get
            {
                return context.Backend;
            }
        }

        /// <summary>
        /// The local duty catalogue, or null when none is available.
        /// </summary>
        public static ILocalNormsCheck? LocalNorms
        {
            get
            {
                return localNorms;
            }
            private set
            {
                localNorms = value;
            }
        }

        public static NormsModeStore NormsMode
        {
            get
            {
                // A new NormsModeStore is made on each read over the settings of the current
                // context, so a read before Initialize works against the temp-folder settings.
                return new NormsModeStore(context.GetSettings());
            }
        }

        /// <summary>The settings store shared with the preference, consent and backend</summary>
        public static SettingsStore Settings
        {
            get
            {
                return context.GetSettings();
            }
        }

        /// <summary>
        /// The embedded PII pack, verified once; null when it did not verify.
        /// </summary>
        public static InventoryPrivacy? Privacy
        {
            get
            {
                // A failed verification yields null here. The reason for the failure is exposed
                // separately through PrivacyFailure, from the same cached result.
                if (!privacy.Value.TryGetValue(out var result, out _))
                {
                    return null;
                }
                return result;
            }
        }

        /// <summary>The failure code when the embedded pack did not verify, else null</summary>
        public static string? PrivacyFailure
        {
            get
            {
                return privacy.Value.FailureOrNull?.Code;
            }
        }

        public static IFingerprintKeys FingerprintKeys
        {
            get
            {
                return context.GetFingerprintKeys();
            }
        }

        internal static string[] GetMachineIdentity()
        {
            // These three values feed InventoryPrivacy.Create in the privacy initializer below, in
            // this order: machine name, user name and user domain name.
            return new string[3] { Environment.MachineName, Environment.UserName, Environment.UserDomainName };
        }

        /// <summary>The informational version, with its build suffix cut to the
        /// '+' and seven characters — else the plain version</summary>
        public static string Version
        {
            get
            {
                return version;
            }
            private set
            {
                version = value;
            }
        }

        /// <summary>The host assembly's name, kept so PaneFactory does not have
        /// to pass Assembly around</summary>
        public static string AssemblyName
        {
            get
            {
                return assemblyName;
            }
            private set
            {
                assemblyName = value;
            }
        }

        /// <summary>
        /// Called once per host add-in. Resolves the panel language from the
        /// saved preference, else from the host, else the market's default.
        /// </summary>
        public static void Initialize(Assembly adapter, string host, LanguageCode? hostLanguage)
        {
            SettingsStore settings = SettingsStore.ForLocalAppData(Market.Platform.LocalFolderName);
            // The backend factory is not run here. HostContext.Create calls it after it has made
            // the log, strings and device label, and it passes them in. The lambda captures this
            // settings folder.
            context = HostContext.Create(Market, settings, host, hostLanguage, (Log log, UiStrings strings, string deviceLabel) => BackendFactory.Create(Market, settings.Folder, log, strings, deviceLabel));
            // This must come after the context swap, because Log and Strings now read the new
            // context. When the adapter's location gives no directory, the settings folder is used
            // as the base instead.
            LocalNorms = NormsSetup.Create(Market, settings.Folder, Path.GetDirectoryName(adapter.Location) ?? settings.Folder, Log, null, Strings.Language.Value);
            // Only a catalogue that is a NormsMarketSwitch gets refreshed at startup. Other
            // results, or null, are left as they are.
            if (LocalNorms is NormsMarketSwitch marketSwitch)
            {
                NormsSetup.RefreshSwitch(marketSwitch, Log);
            }
            AssemblyName = adapter.GetName().Name;
            Version = GetInformationalVersion(adapter);
            Log.Info(Started, "caltania.bim runtime started", ("platform", Market.Platform.Id.Value), ("host", host), ("language", Strings.Language.Value), ("version", Version));
            // Reading Privacy here runs the Lazy verification if nothing has run it yet, so the
            // outcome is logged once at startup.
            InventoryPrivacy? inventoryPrivacy = Privacy;
            if (inventoryPrivacy != null)
            {
                // Only the first 12 characters of the digest are logged. Substring expects the
                // digest to be at least that long.
                Log.Info(Started, "privacy data validated", ("dataVersion", inventoryPrivacy.DataVersion), ("digest", inventoryPrivacy.DataDigest.Substring(0, 12)));
            }
            else
            {
                Log.Warn(PrivacyDataFailed, StringTable.ResourceString1082(), ("failure", PrivacyFailure));
            }
        }

        /// <summary>
        /// Takes the informational version, then falls back to the assembly version, then to a
        /// resource string. It then cuts a build suffix down to '+' plus seven characters. For
        /// "1.4.2+abcdef0123456", '+' is at index 5 and the length 19 is more than 13, so the
        /// result is "1.4.2+abcdef0". Strings with no '+', or with seven or fewer characters after
        /// it, are returned unchanged.
        /// </summary>
        internal static string GetInformationalVersion(Assembly assembly)
        {
            string? text = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
            if (text == null)
            {
                text = assembly.GetName().Version?.ToString() ?? StringTable.ResourceString1083();
            }
            string text2 = text;
            int num = text2.IndexOf('+');
            if (num >= 0 && text2.Length > num + 8)
            {
                return text2.Substring(0, num + 8);
            }
            return text2;
        }

        /// <summary>
        /// Static initializers run in textual order, so market is already set when this is
        /// declared. The delegate only runs on the first read of Value, through Privacy,
        /// PrivacyFailure or Initialize. Bind turns a failed embedded pack into a failure without
        /// calling InventoryPrivacy.Create.
        /// </summary>
        private static readonly Lazy<Result<InventoryPrivacy>> privacy = new Lazy<Result<InventoryPrivacy>>(delegate
        {
            Result<PiiPack> embedded = BimPack.Embedded;
            return embedded.Bind((PiiPack pack) => InventoryPrivacy.Create(pack, Market, GetMachineIdentity()));
        });

        /// <summary>
        /// Placeholder version reported until Initialize replaces it.
        /// </summary>
        private static string version = StringTable.ResourceString1083();

        /// <summary>
        /// Stays empty until Initialize. PaneFactory loads the skin from this assembly name, so a
        /// pane made before Initialize gets an empty name.
        /// </summary>
        private static string assemblyName = string.Empty;
    }
}
