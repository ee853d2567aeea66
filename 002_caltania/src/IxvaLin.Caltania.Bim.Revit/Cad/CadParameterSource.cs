namespace Caltania.Bim.Ids.Cad;

/// <summary>
/// A declared parameter source: its status, the parameter, whether it is read from the element's type,
/// and the text of an empty first case.
/// </summary>
public sealed class CadParameterSource(CadParameterStatus status, string parameter, bool onType, string emptyFirst = "")
{
    /// <summary>
    /// All four values are fixed at construction. EmptyFirst is an empty string when not given.
    /// </summary>
    public string EmptyFirst { get; } = emptyFirst;
    public CadParameterStatus Status { get; } = status;
    public string Parameter { get; } = parameter;
    public bool OnType { get; } = onType;
}
