namespace Caltania.Platform;

/// <summary>The id of a platform (one product in one market), as it appears in logs, files and packs.</summary>
public readonly record struct PlatformId
{
    private PlatformId(string value) => Value = value;

    public string Value { get; }

    /// <summary>The id <paramref name="text"/>; throws when it is empty.</summary>
    public static PlatformId Parse(string text) =>
        string.IsNullOrWhiteSpace(text)
            ? throw new ArgumentException("A platform id is empty.", nameof(text))
            : new PlatformId(text.Trim());

    public override string ToString() => Value;
}
