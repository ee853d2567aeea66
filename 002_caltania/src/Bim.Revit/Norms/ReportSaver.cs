/*
 * Saves a report either straight into a configured export folder, writing one file per offered
 * format, or through a save dialog where the user picks a single file. The caller's callback
 * produces the content on demand, keyed by the format or by the chosen file's extension.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Caltania.Bim.Host.Norms;
using Caltania.Bim.Presentation;
using Caltania.Bim.Presentation.Norms;
namespace IdsAuditSupport;
internal sealed class ReportSaver : IReportSaver
{
    private readonly UiStrings _s;
    public ReportSaver(UiStrings s) => _s = s;
    internal string? ExportFolder { get; set; }
    public string? Save(string suggestedName, Func<string, byte[]> contentFor, IReadOnlyList<string>? formats = null)
    {
        // When formats is null or empty, CSV and then JSON are offered.
        var offered = formats is { Count: > 0 } ? formats : [ReportFormats.Csv, ReportFormats.Json];
        var folder = ExportFolder;
        if (folder is { Length: > 0 })
        {
            Directory.CreateDirectory(folder);
            string? first = null;
            // Walking the formats backwards leaves first holding the path of the first offered
            // format, which is the path returned.
            foreach (var format in offered.Reverse())
            {
                var saved = Path.Combine(folder, suggestedName + format);
                File.WriteAllBytes(saved, contentFor(format));
                first = saved;
            }

            return first;
        }

        return SaveAs(suggestedName, contentFor, offered);
    }

    // The dialog apart, so that the export folder's path runs where WPF can't (Mono).
    private string? SaveAs(string suggestedName, Func<string, byte[]> contentFor, IReadOnlyList<string> offered)
    {
        var dialog = new SaveFileDialog
        {
            FileName     = suggestedName,
            Filter       = string.Join(ReportFormats.FilterSeparator,
                               offered.Select(f => f == ReportFormats.Json ? _s.FilterJson
                                   : f == ReportFormats.Html ? _s.FilterHtml
                                   : f == ReportFormats.Pdf  ? _s.FilterPdf
                                   : _s.FilterCsv)),
            DefaultExt   = offered[0],
            AddExtension = true,
            OverwritePrompt = true,
            Title        = _s[UiKeys.SaveChecklist].TrimEnd('…', '.'),
        };
        if (dialog.ShowDialog() != true) return null;

        // The callback receives the extension of the name the user confirmed, which may differ
        // from the first offered format.
        var bytes = contentFor(Path.GetExtension(dialog.FileName));
        File.WriteAllBytes(dialog.FileName, bytes);
        return dialog.FileName;
    }
}
