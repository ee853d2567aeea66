namespace Caltania.Bim.Ids.Cad;

/// <summary>
/// One parameter value with the kind of member that carries it and the data
/// type or measure written with it.
///
/// A small struct rather than a class so a properties block is a list of
/// values and not a list of nullable objects.
/// </summary>
public readonly struct CadValue
{
    private readonly CadValueKind kind;

    private CadValue(CadValueKind kind, string text, double real, long integer, bool boolean, string measure)
    {
        this.kind = kind;
        Text = text;
        Real = real;
        Integer = integer;
        Boolean = boolean;
        Measure = measure;
    }

    public CadValueKind Kind => kind;

    public string Text { get; }

    public double Real { get; }

    public long Integer { get; }

    public bool Boolean { get; }

    /// <summary>The data type or measure written with the value; empty when there is none.</summary>
    public string Measure { get; }

    public bool HasValue => Kind != CadValueKind.None;

    /// <summary>
    /// The default struct, so Text and Measure are null here, not empty.
    /// </summary>
    public static CadValue None => default;

    public static CadValue OfText(string? text, string dataType = "") =>
        text is null ? None : new CadValue(CadValueKind.Text, text, 0, 0, false, dataType);

    public static CadValue OfReal(double value, string measure = "") =>
        new(CadValueKind.Real, string.Empty, value, 0, false, measure);

    public static CadValue OfInteger(long value, string dataType = "") =>
        new(CadValueKind.Integer, string.Empty, 0, value, false, dataType);

    public static CadValue OfBoolean(bool value, string dataType = "") =>
        new(CadValueKind.Boolean, string.Empty, 0, 0, value, dataType);
}
