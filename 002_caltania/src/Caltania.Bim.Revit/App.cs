/*
 * Starts and stops the add-in inside Revit. OnStartup initializes HostRuntime with the assembly
 * and the resolved UI language, then runs the remaining setup inside Guard.Run, so a failure there
 * becomes Result.Failed instead of an exception reaching Revit. External events for the exporter
 * and navigator are created before the pane that uses them is registered. The ribbon button leads
 * to ShowPaneCommand, which finds the pane through the same PaneIds.GetPaneId value used here.
 */
using System;
using Caltania.Bim.Host;
using Caltania.Bim.Inventory;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using Caltania.Bim.Presentation;
using Caltania.Diagnostics;
using Caltania.Localization;
using Annotations;
using Export;
using Navigation;
using Resources;

namespace Caltania.Bim.Revit;

/// <summary>The add-in entry point.</summary>
public class App : IExternalApplication
{
    public Result OnStartup(UIControlledApplication application)
    {
        try
        {
            // This call runs outside Guard.Run, so any exception it throws is caught by the outer
            // handler below.
            HostRuntime.Initialize(typeof(App).Assembly, StringTable.ResourceString5(), ResolveRevitLanguage(application.ControlledApplication.Language));
            Caltania.Foundation.Result<bool> startup = Guard.Run(HostRuntime.Log, StringTable.ResourceString6(), delegate
            {
                // Passes a one-day age limit to the work-folder cleanup.
                WorkFolder.Current.CleanupOlderThan(TimeSpan.FromDays(1.0));
                InventoryExporter.Instance.CreateExternalEvent();
                // Until this creates the navigator's external event, Show on the navigator returns
                // without doing anything.
                ModelNavigator.Instance.RegisterEvent();
                IdsModelProvider.GetInstance().RegisterEvents(application.ControlledApplication);
                RegisterRibbon(application);
                application.RegisterDockablePane(new DockablePaneId(PaneIds.GetPaneId()), HostRuntime.Strings.Format(StringTable.PaneNameFormat(), HostRuntime.Market.Platform.ProductName), new PaneProvider());
                Lifecycle.Initialize(application);
            });
            if (!startup.IsSuccess)
            {
                return Result.Failed;
            }
            return Result.Succeeded;
        }
        catch (Exception)
        {
            return Result.Failed;
        }
    }

    public Result OnShutdown(UIControlledApplication application)
    {
        Lifecycle.Shutdown(application);
        return Result.Succeeded;
    }

    /// <summary>
    /// Maps five Revit UI languages to codes parsed from the string table, with US and UK English
    /// sharing one code. Any other language yields null.
    /// </summary>
    private static LanguageCode? ResolveRevitLanguage(LanguageType language)
    {
        if (language == LanguageType.Russian) return LanguageCode.Parse(StringTable.ResourceString7());
        if (language == LanguageType.English_USA || language == LanguageType.English_GB) return LanguageCode.Parse(StringTable.ResourceString8());
        if (language == LanguageType.German) return LanguageCode.Parse(StringTable.ResourceString9());
        if (language == LanguageType.French) return LanguageCode.Parse(StringTable.ResourceString10());
        if (language == LanguageType.Dutch) return LanguageCode.Parse(StringTable.ResourceString11());
        return null;
    }

    private static void RegisterRibbon(UIControlledApplication application)
    {
        UiStrings strings = HostRuntime.Strings;
        string productName = HostRuntime.Market.Platform.ProductName;
        try
        {
            // Revit throws this ArgumentException when a tab of that name already exists, so
            // swallowing it lets the panel join the existing tab.
            application.CreateRibbonTab(productName);
        }
        catch (Autodesk.Revit.Exceptions.ArgumentException)
        {
        }

        RibbonPanel ribbonPanel = application.CreateRibbonPanel(productName, strings[StringTable.ResourceString12()]);
        // The button runs ShowPaneCommand from this assembly's file, and AlwaysAvailable keeps it
        // enabled even when no document is open.
        PushButtonData pushButtonData = new PushButtonData(HostRuntime.Market.Platform.Id.Value + StringTable.ResourceString13(), strings[StringTable.ResourceString14()], typeof(App).Assembly.Location, typeof(ShowPaneCommand).FullName)
        {
            ToolTip = strings[StringTable.ResourceString15()],
            AvailabilityClassName = typeof(AlwaysAvailable).FullName
        };
        PushButtonData pushButtonData2 = pushButtonData;
        pushButtonData2.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, HostRuntime.Market.Platform.AppUrl.ToString()));
        ribbonPanel.AddItem(pushButtonData2);
    }
}
