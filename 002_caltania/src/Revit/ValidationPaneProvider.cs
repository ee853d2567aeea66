/*
 * Builds the dockable pane's content from the shared exporter, the navigator and an IDS runner
 * over the shared model provider. It docks the pane on the right with a 320-unit minimum width.
 */
using Caltania.Bim.Host.Ids;
using Caltania.Bim.Host.UI;
using Autodesk.Revit.UI;
using Export;
using Navigation;

namespace Annotations;

internal sealed class PaneProvider : IDockablePaneProvider
{
    public void SetupDockablePane(DockablePaneProviderData data)
    {
        System.Windows.FrameworkElement frameworkElement = PaneFactory.Create(InventoryExporter.Instance, ModelNavigator.Instance, IdsRunner.ForCad(IdsModelProvider.GetInstance()));
        frameworkElement.MinWidth = 320.0;
        data.FrameworkElement = frameworkElement;
        data.InitialState = new DockablePaneState
        {
            DockPosition = DockPosition.Right
        };
    }
}
