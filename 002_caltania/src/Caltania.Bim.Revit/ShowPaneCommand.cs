/*
 * Ribbon command that shows the dockable pane registered at startup under the PaneIds.GetPaneId
 * value. It runs read-only because it changes nothing in the model.
 */
using System;
using Caltania.Bim.Host;
using Caltania.Diagnostics;
using Annotations;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Resources;

namespace Caltania.Bim.Revit;

[Transaction(TransactionMode.ReadOnly)]
public class ShowPaneCommand : IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        try
        {
            commandData.Application.GetDockablePane(new DockablePaneId(PaneIds.GetPaneId())).Show();
            return Result.Succeeded;
        }
        catch (Exception value)
        {
            // Logs the failure under Guard.Unhandled and puts the exception type's name into the
            // message Revit shows for a failed command.
            HostRuntime.Log.Error(Guard.Unhandled, value, StringTable.ResourceString16(), [new(StringTable.ResourceString17(), StringTable.ResourceString18())]);
            message = HostRuntime.Strings.Format(StringTable.ResourceString19(), value.GetType().Name);
            return Result.Failed;
        }
    }
}
