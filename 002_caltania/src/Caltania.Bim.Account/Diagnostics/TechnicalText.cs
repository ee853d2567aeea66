namespace Caltania.Bim.Account.Diagnostics;

/// <summary>The error code of a failure that has no text of its own: the status line says it was technical.</summary>
public static class TechnicalText
{
    public const string Message = "technical";
}
