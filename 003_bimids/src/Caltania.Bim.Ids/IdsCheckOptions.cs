using Caltania.Bim.Ids.V1;

namespace Caltania.Bim.Ids;

/// <summary>The options a check runs with.</summary>
public sealed class IdsCheckOptions
{
    public IdsSource Source { get; set; } = IdsSource.Local;

    public string IdsVersion { get; set; } = string.Empty;

    /// <summary>
    /// Defaults to the shared IdsLimits.Default instance, not a copy.
    /// </summary>
    public IdsLimits Limits { get; set; } = IdsLimits.Default;
}
