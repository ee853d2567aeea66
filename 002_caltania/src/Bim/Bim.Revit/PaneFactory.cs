/*
 * Builds the WPF element the host docks. It creates a review view model wired to HostRuntime's
 * services, then tries to load the skin from the host assembly's resources. If the skin lacks any
 * required key, it logs an error and returns a plain text block instead. The view model is always
 * stored as LastViewModel, whichever element comes back.
 */
#nullable enable
using Caltania.Bim.Presentation;
using Caltania.Bim.Presentation.Ids;
using Caltania.Diagnostics;
using Caltania.Presentation.Wpf;
using IdsAuditSupport;
using Resources;
using System.Reflection;

namespace Caltania.Bim.Host.UI
{
    /// <summary>
    /// Creates the review pane the host docks.
    /// </summary>
    public static class PaneFactory
    {
        /// <summary>
        /// Captures the strings HostRuntime reports when this class's static fields are
        /// initialised. If that happens before HostRuntime.Initialize, the saver keeps the default
        /// English strings.
        /// </summary>
        private static readonly ReportSaver reportSaver = new ReportSaver(HostRuntime.Strings);

        private static ReviewPaneViewModel? lastViewModel;

        /// <summary>The most recently created pane's view model.</summary>
        public static ReviewPaneViewModel? LastViewModel
        {
            get
            {
                return lastViewModel;
            }
            private set
            {
                lastViewModel = value;
            }
        }

        internal static ReportSaver GetFormatter()
        {
            return reportSaver;
        }

        public static System.Windows.FrameworkElement Create(Caltania.Bim.Inventory.IModelExporter exporter, Caltania.Bim.Findings.IModelNavigator navigator, IIdsRunner? ids = null)
        {
            // Uses the calling thread's dispatcher, so Create is expected on the UI thread that
            // will own the pane. The callback given to the view model runs actions synchronously
            // on that thread through Invoke.
            System.Windows.Threading.Dispatcher dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            ReviewPaneViewModel reviewPaneViewModel = new ReviewPaneViewModel(HostRuntime.Market, HostRuntime.Strings, exporter, HostRuntime.Preference, HostRuntime.Version, action => dispatcher.Invoke(action), navigator, new Caltania.Bim.Account.SystemBrowser(), HostRuntime.Consent, HostRuntime.Backend, ids, HostRuntime.LocalNorms, HostRuntime.NormsMode, GetFormatter());
            // Set before the skin check, so the fallback text block path also leaves its view
            // model reachable here.
            LastViewModel = reviewPaneViewModel;
            Skin skin = Skin.Load(HostRuntime.AssemblyName, SkinContract.ResourcePath);
            System.Collections.Generic.IReadOnlyList<string> values = skin.MissingKeys(SkinContract.RequiredKeys);
            if (values.Count > 0)
            {
                // Lists every missing key, joined into one log field, and does not stop at the
                // first one.
                HostRuntime.Log.Error(HostRuntime.SkinInvalid, null, StringTable.ResourceString1092(), ("missing", string.Join(StringTable.ResourceString1094(), values)));
                // Fallback element that shows only the pane header and version text. The separator
                // between them comes from a resource string, and nothing is bound to the view
                // model.
                return new System.Windows.Controls.TextBlock
                {
                    Text = (reviewPaneViewModel.Header + StringTable.ResourceString1095()) + reviewPaneViewModel.VersionText,
                    Margin = new System.Windows.Thickness(12.0),
                    TextWrapping = System.Windows.TextWrapping.Wrap
                };
            }
            // With a complete skin, the skin builds the hosted element bound to this view model.
            return skin.CreateHost(reviewPaneViewModel, StringTable.ResourceString1096());
        }
    }
}
