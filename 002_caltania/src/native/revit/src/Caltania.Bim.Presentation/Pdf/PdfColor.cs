using System;

namespace Caltania.Bim.Presentation.Pdf;

/// <summary>A report's colour, as red, green and blue in the range 0..1.</summary>
public readonly record struct PdfColor(double Red, double Green, double Blue)
{
    /// <summary>The ink for running text.</summary>
    public static readonly PdfColor Text = new PdfColor(0.106,0.122,0.141);

    /// <summary>Muted text.</summary>
    public static readonly PdfColor Muted = new PdfColor(0.4,0.44,0.52);

    /// <summary>Rules and lines.</summary>
    public static readonly PdfColor Line = new PdfColor(0.85,0.87,0.89);

    /// <summary>Parses a six-digit hex colour with no leading <c>#</c>.</summary>
    public static PdfColor Hex(string rgb) =>
        new PdfColor(
            Convert.ToInt32(rgb.Substring(0, 2),16) / 255.0,
            Convert.ToInt32(rgb.Substring(2, 2),16) / 255.0,
            Convert.ToInt32(rgb.Substring(4, 2),16) / 255.0);
}
