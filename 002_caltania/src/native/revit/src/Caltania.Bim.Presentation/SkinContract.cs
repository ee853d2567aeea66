using Resources;

namespace Caltania.Bim.Presentation;

/// <summary>
/// The stable contract between the Revit checker and a screen skin.
/// </summary>
public static class SkinContract
{
    /// <summary>The normal entry point for an audit: the review pane.</summary>
    public const string ReviewPane = "ReviewPane";

    /// <summary>The findings body alone, for a skin that keeps its own frame.</summary>
    public const string FindingsView = "FindingsView";

    /// <summary>Skin resource that proves the Revit host can invoke the checker.</summary>
    public static string ResourcePath => StringTable.ResourceString1950();

    /// <summary>Controls a screen skin must expose for the review path.</summary>
    public static readonly string[] RequiredKeys = new[]
    {
        StringTable.ResourceString1096(),
        StringTable.ResourceString1951(),
        StringTable.ResourceString1952(),
        StringTable.ResourceString1953(),
        StringTable.ResourceString1954(),
        StringTable.ResourceString1955(),
        StringTable.ResourceString1956(),
        StringTable.ResourceString1957(),
        StringTable.ResourceString1958(),
        StringTable.ResourceString1959(),
    };
}
