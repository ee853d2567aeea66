namespace Caltania.Bim.Rules;

/// <summary>What to do with a held pack (<see cref="PackLifecycle.Decide"/>): keep it, fetch a fresh one, or drop it.</summary>
public enum PackAction
{
    Keep,
    Refresh,
    Purge,
}
