/*
 * Immutable holder that pairs a requested count with a found count and an optional view name, all
 * fixed at construction.
 */
namespace Caltania.Bim.Findings
{
    public sealed class NavigationResult
    {
        public NavigationResult(int requested, int found, string? viewName)
        {
            Requested = requested;
            Found = found;
            ViewName = viewName;
        }

        public int Requested { get; }
        public int Found { get; }
        public string? ViewName { get; }
    }
}
