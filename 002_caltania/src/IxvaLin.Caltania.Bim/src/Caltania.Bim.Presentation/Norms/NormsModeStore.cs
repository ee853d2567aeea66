namespace Caltania.Bim.Presentation.Norms;

using Caltania.Foundation;
using Resources;

/// <summary>The source the norms tools resolve from: the Caltania cabinet, or the project on disk.
/// The preference is remembered as a per-user setting.</summary>
public sealed class NormsModeStore
{
    public const string Key = "norms-mode";

    public const string Cabinet = "cabinet";
    public const string Local = "local";

    /// <summary>
    /// When null, UseCabinet is false and Save writes nothing. Otherwise only an exact match of the
    /// cabinet value selects the cabinet; any other stored text, even differently cased, resolves
    /// locally.
    /// </summary>
    private readonly SettingsStore? _settings;

    public NormsModeStore(SettingsStore settings) => _settings = settings;

    /// <summary>True when norms resolve from the cabinet, false when from the project folder. No
    /// saved value resolves locally.</summary>
    public bool UseCabinet => _settings?.Read(StringTable.NormsModeKey()) == StringTable.CabinetModeValue();

    /// <summary>Remember which source to resolve from.</summary>
    public void Save(bool useCabinet) => _settings?.Write(StringTable.NormsModeKey(), useCabinet ? StringTable.CabinetModeValue() : StringTable.LocalModeValue());
}
