namespace Caltania.Privacy.Engine
{
    /// <summary>
    /// A single detector hit with its token substitution.
    /// </summary>
    public sealed record Finding(string Category, string Label, string Original, string Replacement);
}
