using Caltania.Foundation;

namespace Caltania.Localization;

/// <summary>The panel language the user chose, kept in the settings.</summary>
public sealed class LanguagePreference
{
    /// <summary>
    /// This is the settings key under which the choice is stored; renaming it makes choices already
    /// saved unreadable.
    /// </summary>
    internal const string Key = "language";

    private readonly SettingsStore store;

    public LanguagePreference(SettingsStore store) => this.store = store;

    /// <summary>The saved language, or null when none was chosen.</summary>
    public LanguageCode? Read() =>
        store.Read(Key) is { Length: > 0 } value ? LanguageCode.Parse(value) : null;

    /// <summary>Saves the choice; it applies at the next start.</summary>
    public bool Save(LanguageCode language) => store.Write(Key, language.Value).IsSuccess;
}
