/*
 * Holds the startup and shutdown hooks called by App. Both bodies are empty.
 */
using Autodesk.Revit.UI;

namespace Annotations;

internal static class Lifecycle
{
    public static void Initialize(UIControlledApplication application)
    {
    }

    public static void Shutdown(UIControlledApplication application)
    {
    }
}
