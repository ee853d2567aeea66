namespace Caltania.Bim.Presentation.Pdf;

/// <summary>One cell of a report table row.</summary>
public sealed record PdfCell(string Text, bool Bold = false, PdfColor? Color = null, bool Right = false);
