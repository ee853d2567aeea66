using AuthRetry;
using Caltania.Bim.Account;
using Caltania.Bim.Consent;
using Caltania.Bim.Contracts;
using Caltania.Bim.Inventory;
using Caltania.Bim.Markets;
using Caltania.Bim.Presentation;
using Caltania.Bim.Revit.Resources.Strings;
using Caltania.Diagnostics;
using Caltania.Platform;
using Caltania.Security;
using Caltania.Upload;
using System;
using System.Linq;
using System.Net;

namespace Caltania.Bim.Host
{
    /// <summary>The server check of one market: sign-in and remote check through the secure client.</summary>
    public static class BackendFactory
    {
        /// <summary>Points the backend at another server (this machine's, for a stand-in); the address policy still applies.</summary>
        public const string ServerSetting = "CALTANIA_SERVER";

        public static ICheckBackend Create(BimMarket market, string folder, Log log, UiStrings strings, string deviceLabel,
            Func<string, string?>? read = null, ISystemBrowser? browser = null)
        {
            read ??= Environment.GetEnvironmentVariable;
            PlatformProfile platform = market.Platform;
            Uri app = Uri.TryCreate(read(ServerSetting), UriKind.Absolute, out Uri? given) && ServerAddressPolicy.IsAllowed(given, platform)
                ? given
                : platform.AppUrl;
            var client = new SecureHttpClient(SecureHandler.Create(Pins(platform.TlsPins), log),
                address => ServerAddressPolicy.IsAllowed(address, platform), log, null, ReadLimits.Report.MaxBytes);
            var keys = new TokenFileStore(folder, platform.Id.Value + RevitStrings.NormsMarket_TokenStoreSuffix, log);
            SendRequest authorized = (make, time) => AuthRetryHandler.SendWithAuthRetry(client.SendAsync, keys, make, time);
            var signIn = new SignInFlow(platform, new SignInEndpoints(new Uri(app, "oauth/authorize"), new Uri(app, "oauth/token")),
                client.SendAsync, browser ?? new SystemBrowser(), keys, () => deviceLabel, () => WebUtility.HtmlEncode(strings[UiKeys.SignInDone]));
            return new ServerCheckBackend(signIn, new RemoteCheck(app, authorized, WorkFolder.Current, ConsentStore.CurrentVersion, log: log));
        }

        /// <summary>The platform's pins, enforced; none leaves the chain alone to decide.</summary>
        public static PinSet Pins(TlsPins pins) => pins.Spki.Count == 0
            ? new PinSet(PinningMode.ChainOnly, new SpkiPin[0])
            : new PinSet(PinningMode.Enforce, pins.Spki.Select(pin => SpkiPin.Parse("sha256/" + pin)));
    }
}
