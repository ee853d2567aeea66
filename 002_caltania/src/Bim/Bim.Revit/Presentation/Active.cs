/*
 * Create builds the live context from one settings store. It makes a rolling file log in the
 * settings folder, preference and consent stores over the same settings, UI strings resolved from
 * the platform's languages, a device label and a fingerprint key store. Last, it calls the
 * caller's backend factory with that log, strings and label. The default instance is built once
 * and uses the temp folder, a null log, consent off, English strings, no backend and in-memory
 * fingerprint keys. Every field is readonly and each getter returns it unchanged.
 */
#nullable enable
using Caltania.Bim.Account;
using Caltania.Bim.Consent;
using Caltania.Bim.Markets;
using Caltania.Bim.Presentation;
using Caltania.Bim.Privacy;
using Caltania.Diagnostics;
using Caltania.Foundation;
using Caltania.Localization;
using Caltania.Platform;
using IdsAuditSupport;
using Resources;
using System;
using System.IO;

namespace AuthRetry
{
    /// <summary>
    /// The state of the add-in's lifetime — settings folder, log, language,
    /// consent, strings and backend — packed as one value and swapped by
    /// assignment. Left in fields, the three pieces that decide what a user is
    /// promised (strings, consent, backend) could each be replaced on their
    /// own; as one value they always belong together.
    /// </summary>
    internal sealed class HostContext
    {
        private readonly SettingsStore settings;
        private readonly Log log;
        private readonly LanguagePreference preference;
        private readonly IConsent consent;
        private readonly UiStrings strings;
        private readonly string deviceLabel;
        private readonly ICheckBackend? backend;
        private readonly IFingerprintKeys fingerprintKeys;

        /// <summary>Null when no backend could be created</summary>
        public ICheckBackend? Backend
        {
            get
            {
                return backend;
            }
        }

        /// <summary>Degraded state for a host that forgot to initialise</summary>
        private static readonly HostContext defaultContext = new HostContext(new SettingsStore(Path.GetTempPath()), Log.Null, new LanguagePreference(new SettingsStore(Path.GetTempPath())), new MemoryConsent(false), new UiStrings(LanguageCode.Parse("en")), string.Empty, null, null);

        public HostContext(SettingsStore settings, Log log, LanguagePreference preference, IConsent consent, UiStrings strings, string deviceLabel, ICheckBackend? backend, IFingerprintKeys? fingerprintKeys = null)
        {
            this.settings = settings;
            this.log = log;
            this.preference = preference;
            this.consent = consent;
            this.strings = strings;
            this.deviceLabel = deviceLabel;
            this.backend = backend;
            // A null key store is replaced with in-memory keys, so GetFingerprintKeys never hands
            // out null.
            this.fingerprintKeys = fingerprintKeys ?? new MemoryFingerprintKeys();
        }

        public static HostContext GetDefault()
        {
            return defaultContext;
        }

        public SettingsStore GetSettings()
        {
            return settings;
        }

        public Log GetLog()
        {
            return log;
        }

        public LanguagePreference GetLanguagePreference()
        {
            return preference;
        }

        public IConsent GetConsent()
        {
            return consent;
        }

        public UiStrings GetStrings()
        {
            return strings;
        }

        public string GetDeviceLabel()
        {
            return deviceLabel;
        }

        public IFingerprintKeys GetFingerprintKeys()
        {
            return fingerprintKeys;
        }

        public static HostContext Create(BimMarket market, SettingsStore settings, string host, LanguageCode? hostLanguage, Func<Log, UiStrings, string, ICheckBackend> backend)
        {
            PlatformProfile platform = market.Platform;
            // Information-level log with a rolling file sink in the settings folder. The sink's
            // size argument, 52428800, is 50 × 1024 × 1024.
            Log log = new Log(platform.Id.Value, new RollingFileSink(Path.Combine(settings.Folder, StringTable.ResourceString1090()), 7, 52428800L), LogLevel.Information);
            LanguagePreference preference = new LanguagePreference(settings);
            IConsent consent = CreateConsent(settings);
            // The saved preference is read once here. Changing it later does not change these
            // strings, because only a new context re-resolves the language.
            UiStrings strings = new UiStrings(CaltaniaLocalization.Resolve(platform.Languages, platform.DefaultLanguageEntry, preference.Read(), hostLanguage).Code);
            string deviceLabel = DeviceLabel.For(settings, host);
            // The key store's name is the platform id followed by a resource suffix, so each
            // platform keeps its own key file in the shared settings folder.
            FingerprintKeyStore fingerprintKeys = new FingerprintKeyStore(settings.Folder, market.Platform.Id.Value + StringTable.ResourceString1091(), log);
            // The backend factory runs last, so it receives the finished log, strings and device
            // label. An exception it throws propagates out of Create before any context exists.
            return new HostContext(settings, log, preference, consent, strings, deviceLabel, backend(log, strings, deviceLabel), fingerprintKeys);
        }

        /// <summary>
        /// Consent is persisted in the same settings store as the language preference.
        /// </summary>
        private static IConsent CreateConsent(SettingsStore settings)
        {
            return new ConsentStore(settings);
        }
    }
}
