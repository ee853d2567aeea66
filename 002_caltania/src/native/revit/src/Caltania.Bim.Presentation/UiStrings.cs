using System.Globalization;
using System.Reflection;
using Caltania.Localization;
using Resources;

namespace Caltania.Bim.Presentation;

/// <summary>
/// Copy for the Revit panel, in one language.
/// </summary>
public sealed class UiStrings
{
    private readonly LanguageCode language;

    /// <summary>The keyed table this container reads.</summary>
    private static readonly EmbeddedStringTable table = new EmbeddedStringTable(typeof(UiStrings).Assembly,
        StringTable.ResourceString1949());

    /// <summary>Builds the container for one language.</summary>
    /// <param name="language">The language this instance renders.</param>
    public UiStrings(LanguageCode language)
    {
        this.language = language;
    }

    /// <summary>This panel's own language.</summary>
    public LanguageCode Language { get => this.language; }

    /// <summary>This container's rendering culture, used by <see cref="Format"/>.</summary>
    public CultureInfo Culture => this.language.ToCulture();

    /// <summary>The text of one key, or the key itself when the table has no translation for it.</summary>
    /// <param name="key">The stable key — see <see cref="UiKeys"/>.</param>
    /// <remarks>
    /// Showing the key rather than nothing is deliberate: a missing line is then visible to
    /// whoever is testing, instead of being a button with no name.
    /// </remarks>
    public string this[string key] => table.Find(key, language) ?? key;

    /// <summary>Whether the table has a text for this key.</summary>
    /// <param name="key">The key to look up.</param>
    public bool Has(string key) => table.Find(key, language) is not null;

    /// <summary>Formats one template under this container's rendering culture.</summary>
    /// <param name="key">The key of a format template.</param>
    /// <param name="args">The arguments the template expects, in the template's own order.</param>
    public string Format(string key, params object[] args) => string.Format(Culture, this[key], args);

    /// <summary>The keyed table every container reads.</summary>
    internal static EmbeddedStringTable GetStringTable() => table;
}
