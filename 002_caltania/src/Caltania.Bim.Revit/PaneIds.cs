namespace Caltania.Bim.Revit;

/// <summary>The review pane's id, the same at every start so that Revit keeps its place.</summary>
internal static class PaneIds
{
    private static readonly Guid PaneId = new("7c3e2b1a-5d4f-4e8a-9b6c-2f1d0e9a8c71");

    public static Guid GetPaneId() => PaneId;
}
