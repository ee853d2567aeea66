using System.IO;
using System.Reflection;
using System.Text;

namespace Caltania.Localization;

/// <summary>
/// A keyed text table embedded in an assembly: tab-separated lines, the first naming the languages
/// (<c>key</c>, then one code a column), then one line a key with its text in each language.
/// </summary>
public sealed class EmbeddedStringTable
{
    private const string Fallback = "en";

    private readonly Lazy<(string[] Languages, Dictionary<string, string[]> Rows)> table;

    public EmbeddedStringTable(Assembly assembly, string resource)
    {
        table = new Lazy<(string[], Dictionary<string, string[]>)>(() => Load(assembly, resource));
    }

    /// <summary>
    /// The text of <paramref name="key"/> in <paramref name="language"/>, or null when the table has none.
    /// A language the table has no column for reads the English column.
    /// </summary>
    public string? Find(string key, LanguageCode language)
    {
        var (languages, rows) = table.Value;
        var column = Array.IndexOf(languages, language.Value);
        if (column < 0)
        {
            column = Array.IndexOf(languages, Fallback);
        }

        return column >= 0 && rows.TryGetValue(key, out var texts) && column < texts.Length && texts[column].Length > 0
            ? texts[column]
            : null;
    }

    private static (string[], Dictionary<string, string[]>) Load(Assembly assembly, string resource)
    {
        using var stream = assembly.GetManifestResourceStream(resource)
            ?? throw new InvalidOperationException("No embedded string table " + resource);
        using var reader = new StreamReader(stream, Encoding.UTF8);
        var header = (reader.ReadLine() ?? string.Empty).Split('\t');
        var rows = new Dictionary<string, string[]>(StringComparer.Ordinal);
        string? line;
        while ((line = reader.ReadLine()) is not null)
        {
            var cells = line.Split('\t');
            if (cells[0].Length > 0)
            {
                rows[cells[0]] = cells;
            }
        }

        return (header, rows);
    }
}
