namespace Caltania.Privacy.Engine;

/// <summary>The schema names that an engine pack's documents declare.</summary>
public static class PiiSchema
{
    /// <summary>The schema of a scope's rule document, <c>pii/rules/&lt;scope&gt;.json</c>.</summary>
    public const string Rules = "caltania-depersonalization/1";
}
