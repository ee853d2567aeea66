namespace Caltania.Bim.Presentation.Norms;

using System.Linq;
using Caltania.Foundation;
using Resources;

/// <summary>The cabinet market norms resolve from. The preference is remembered as a per-user
/// setting.</summary>
public sealed class NormsMarketStore
{
    public const string Key = "norms-market";

    private readonly SettingsStore? _settings;

    public NormsMarketStore(SettingsStore settings) => _settings = settings;

    /// <summary>The remembered market if it is one the cabinet offers; otherwise null.</summary>
    public string? Read(System.Collections.Generic.IReadOnlyList<string> markets)
    {
        // The saved value is trimmed and lower-cased before lookup, and Contains compares exactly,
        // so only lower-case entries in markets can match. A missing setting gives null.
        return _settings?.Read(StringTable.NormsMarketKey())?.Trim().ToLowerInvariant() is { } v && markets.Contains(v)
            ? v : null;
    }

    /// <summary>Remember the chosen market.</summary>
    public void Save(string market) => _settings?.Write(StringTable.NormsMarketKey(), market);
}
