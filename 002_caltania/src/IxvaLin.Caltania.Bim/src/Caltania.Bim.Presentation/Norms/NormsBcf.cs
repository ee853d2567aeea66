/*
 * Builds a BCF zip in memory from a findings report. Write emits a version entry and a project
 * entry, then a markup entry for each finding that Problems returns, plus a viewpoint entry when
 * at least one of the finding's elements resolves to an IFC GlobalId. Project, topic and viewpoint
 * ids are name-based GUIDs hashed from their inputs, so the same report and arguments give the
 * same ids. GlobalIdOf supplies the 22-character ids for both the viewpoint components and the
 * description lines. Merge joins two packages, keeping the first package's header entries and the
 * first copy of any repeated path.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Caltania.Bim.Findings.V2;
using Caltania.Bim.Ids.Cad;
using Resources;

namespace Caltania.Bim.Presentation.Norms;

/// <summary>
/// A BCF package rendering of the norms report — one BCFzip holding one
/// *topic* per finding, with the resolved IFC GlobalId of each affected element
/// as the viewpoint component. Pure text and bytes, no Revit dependency.
/// </summary>
public static class NormsBcf
{
    /// <summary>Elements listed per topic, before the remainder is
    /// summarised on one line.</summary>
    public const int MaxListed = 200;

    private const string Xml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n";
    private const string StatusHex = "FFE5484D";

    /// <summary>
    /// Writes the findings that did NOT conform — violations, warnings and
    /// "unitless" — one topic each. A conforming check has nothing to raise an
    /// issue about.
    ///
    /// <para><paramref name="nameOf"/> maps a Revit UniqueId to the element's
    /// display name for the element lines of the description. Without it the
    /// line falls back to the element's own label.</para>
    /// </summary>
    public static byte[] Write(
        FindingsReport report,
        NormsPackLabel pack,
        UiStrings strings,
        string author,
        string modelName,
        DateTimeOffset when,
        Func<string, string?>? nameOf = null)
    {
        // UTC with whole seconds and a literal Z, in the invariant culture so digits and
        // separators never follow the user's locale; a +02:00 offset is shifted back two hours
        // before formatting.
        var stamp = when.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);

        // Audit ids may repeat; grouping first keeps the first title per id so ToDictionary cannot
        // throw on a duplicate key.
        var sourceByAudit = report.Audits
            .GroupBy(a => a.Id, StringComparer.Ordinal)
            .ToDictionary(g => g.Key, g => g.First().Title, StringComparer.Ordinal);

        // Computed once and passed to Markup, which puts it at the end of every topic description.
        var status = LocalReportDocument.StatusLine(pack, strings);

        // leaveOpen lets the archive be disposed, which writes the zip directory, while the buffer
        // is still readable for ToArray.
        using var buffer = new MemoryStream();
        using (var zip = new ZipArchive(buffer, ZipArchiveMode.Create, leaveOpen: true))
        {
            Write(zip, "bcf.version", StringTable.Vn());

            // Depends only on market and model name, so two exports of the same model share one
            // project id and Merge keeps just one project entry.
            var projectId = CreateDeterministicGuid(StringTable.VO() + pack.Market + "/" + modelName);
            var projectName = modelName.Length > 0 ? modelName : author;
            Write(zip, "project.bcfp", StringTable.VP() + projectId + StringTable.Vp() + Escape(projectName) + StringTable.VQ());

            // Counts only the findings that are written, and feeds the topic GUID, so two findings
            // with the same rule and message still get distinct topics; reordering the findings
            // changes the ids.
            var index = 0;
            foreach (var finding in Problems(report))
            {
                // The topic GUID is also the folder name for this topic's entries inside the zip.
                var topicGuid = CreateDeterministicGuid(
                    StringTable.Vq() + pack.Market + "/" + pack.DataVersion + "/" +
                    finding.RuleId + "/" + index.ToString(CultureInfo.InvariantCulture) + "/" + finding.Message);
                index++;

                var source = strings[LocalReportDocument.OutcomeKey(finding.Outcome)];
                // Falls back to the raw audit id when the audit is not in the report or its title
                // is empty.
                var label = sourceByAudit.TryGetValue(finding.Audit, out var title) && title.Length > 0
                    ? title
                    : finding.Audit;
                // Empty strings are dropped and equal ones merged, so an outcome label that
                // matches the audit title yields one tag, not two.
                var prefix = new[] { source, label }.Where(s => s.Length > 0).Distinct(StringComparer.Ordinal).ToList();

                // Elements whose id cannot be resolved are dropped, and elements sharing a
                // GlobalId collapse to the first one, keeping its Revit id; the Revit id part is
                // added only when it is non-empty.
                var elements = finding.Elements
                    .Select(e => (Ifc: GlobalIdOf(e.UniqueId), RevitId: e.ElementId))
                    .Where(e => e.Ifc is not null)
                    .GroupBy(e => e.Ifc!, StringComparer.Ordinal)
                    .Select(g => g.First())
                    .Select(e =>
                        StringTable.aML() + e.Ifc + StringTable.aMl() + Escape(author) + StringTable.aMM() +
                        (e.RevitId.Length > 0 ? StringTable.aMm() + Escape(e.RevitId) + StringTable.aMN() : string.Empty) +
                        StringTable.aMn())
                    .ToList();

                // With no resolved element there is no viewpoint, so the markup carries no
                // viewpoint reference and no viewpoint entry is written.
                var viewpointGuid = elements.Count > 0 ? CreateDeterministicGuid(StringTable.VR() + topicGuid) : null;

                var markup = new StringBuilder(StringTable.Vr()).Append(StringTable.VS());
                if (modelName.Length > 0)
                {
                    markup.Append(StringTable.Vs()).Append(Escape(modelName)).Append(StringTable.VT()).Append(stamp).Append(StringTable.Vt());
                }

                // The title is cut to 255 characters before escaping, so entities added by Escape
                // can make the written text longer than 255.
                markup.Append(StringTable.VU()).Append(topicGuid).Append(StringTable.Vu())
                    .Append(StringTable.VV()).Append(Escape(Text(source + StringTable.ResourceString20() + finding.Title, 255))).Append(StringTable.Vv());
                foreach (var tag in prefix)
                {
                    markup.Append(StringTable.VW()).Append(Escape(Text(tag, 255))).Append(StringTable.Vw());
                }

                // The whole plain-text description from Markup is escaped as one string.
                markup.Append(StringTable.VX()).Append(stamp).Append(StringTable.Vx()).Append(Escape(author)).Append(StringTable.VY())
                    .Append(StringTable.Vy()).Append(Escape(Markup(finding, strings, status, nameOf))).Append(StringTable.VZ());
                if (viewpointGuid != null)
                {
                    markup.Append(StringTable.Vz()).Append(viewpointGuid).Append(StringTable.vA());
                }

                markup.Append(StringTable.va());
                Write(zip, topicGuid + "/markup.bcf", markup.ToString());

                if (viewpointGuid != null)
                {
                    // The same component list is inserted at two places in the viewpoint template.
                    var snapshot = string.Concat(elements);
                    Write(zip, topicGuid + "/viewpoint.bcfv",
                        StringTable.vC() + viewpointGuid + StringTable.vc() + snapshot + StringTable.vD() + snapshot + StringTable.vd());
                }
            }
        }

        // Read only after the archive's using block ends, because the zip directory is written
        // when the archive is disposed.
        return buffer.ToArray();
    }

    /// <summary>Concatenates two BCF packages into one. bcf.version and
    /// project.bcfp come from the first package; an entry whose path was
    /// already copied is not copied again.</summary>
    public static byte[] Merge(byte[] first, byte[] second)
    {
        using var buffer = new MemoryStream();
        using (var zip = new ZipArchive(buffer, ZipArchiveMode.Create, leaveOpen: true))
        {
            var seen = new HashSet<string>(StringComparer.Ordinal);
            // The first package is marked primary; only its header entries are copied.
            foreach (var (data, primary) in new[] { (first, true), (second, false) })
            {
                using var book = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read);
                foreach (var entry in book.Entries)
                {
                    if (!primary && (entry.FullName == "bcf.version" || entry.FullName == "project.bcfp")) continue;
                    // First occurrence wins, so a topic folder that appears in both packages, as
                    // when both came from the same inputs, is taken from the first package.
                    if (!seen.Add(entry.FullName)) continue;
                    var copy = zip.CreateEntry(entry.FullName, CompressionLevel.Optimal);
                    // Keeps the source entry's timestamp instead of the time of the merge.
                    copy.LastWriteTime = entry.LastWriteTime;
                    using var src = entry.Open();
                    using var dst = copy.Open();
                    src.CopyTo(dst);
                }
            }
        }

        return buffer.ToArray();
    }

    /// <summary>The findings an issue-tracker should hear about: everything that
    /// did not conform.</summary>
    public static IEnumerable<Finding> Problems(FindingsReport report) =>
        report.Findings.Where(f => f.Outcome is Outcome.Violated or Outcome.Review or Outcome.NoData);

    /// <summary>
    /// Builds the plain-text description as newline-joined lines: message, norm, measured and
    /// required values, missing items, element list, remainder count, then a blank line and the
    /// report status line; each part appears only when its data is present.
    /// </summary>
    private static string Markup(
        Finding f, UiStrings strings, string report, Func<string, string?>? nameOf)
    {
        var fi = strings.Culture;
        var parts = new List<string>();
        if (f.Message.Length > 0)
        {
            parts.Add(f.Message);
        }
        if (f.Norm is { } norm)
        {
            // The clause follows the code after two spaces only when the clause is non-empty.
            parts.Add(strings[StringTable.uT()] + StringTable.ResourceString20() + (norm.Clause.Length > 0 ? norm.Code + "  " + norm.Clause : norm.Code));
        }
        // Required goes on the measured line when both exist and on its own line when nothing was
        // measured; the last argument to FormatQuantity is true only for the measured value.
        if (f.HasMeasured)
        {
            parts.Add(strings[StringTable.ut()] + StringTable.ResourceString20() +
                      LocalReportDocument.FormatQuantity(f.Measured, f.Unit, fi, true) +
                      (f.HasRequired
                          ? " " + strings[StringTable.uU()] + StringTable.ResourceString20() + LocalReportDocument.FormatQuantity(f.Required, f.Unit, fi, false)
                          : string.Empty));
        }
        else if (f.HasRequired)
        {
            parts.Add(strings[StringTable.uU()] + StringTable.ResourceString20() + LocalReportDocument.FormatQuantity(f.Required, f.Unit, fi, false));
        }
        if (f.Missing.Count > 0)
        {
            parts.Add(strings[StringTable.uu()] + StringTable.ResourceString20() + string.Join(", ", f.Missing));
        }
        if (f.Elements.Count > 0)
        {
            parts.Add(strings[StringTable.uv()] + StringTable.vE());
            // At most MaxListed lines; the name comes from nameOf when it gives a non-empty
            // string, else from the element's label, and the Revit id and GlobalId are appended
            // only when present.
            foreach (var element in f.Elements.Take(MaxListed))
            {
                var display = nameOf?.Invoke(element.UniqueId);
                var name = display is { Length: > 0 } n ? n : element.Label;
                var ifc = GlobalIdOf(element.UniqueId);
                parts.Add("- " + string.Join(
                    " ",
                    new[]
                    {
                        name,
                        element.ElementId.Length > 0 ? StringTable.vF() + element.ElementId : string.Empty,
                        ifc is not null ? StringTable.vf() + ifc : string.Empty,
                    }.Where(s => s.Length > 0)));
            }
        }
        // Reports how many were not listed: with Count 350 and 300 elements, 200 lines are written
        // and the remainder line says 150; with no elements the line is skipped even if Count is
        // above zero.
        if (f.Elements.Count > 0 && f.Count > Math.Min(f.Elements.Count, MaxListed))
        {
            parts.Add(strings.Format(StringTable.uZ(), f.Count - Math.Min(f.Elements.Count, MaxListed)));
        }
        parts.Add(string.Empty);
        parts.Add(report);
        return string.Join("\n", parts);
    }

    /// <summary>Compresses a Revit UniqueId, an IFC GlobalId or a 36-character
    /// GUID to the 22-character IFC form. null when that is not what the id
    /// is.</summary>
    public static string? GlobalIdOf(string? uniqueId)
    {
        if (string.IsNullOrEmpty(uniqueId))
        {
            return null;
        }
        // Checked first, so a 22-character id from this alphabet is returned unchanged.
        if (IfcGuidRegex.IsMatch(uniqueId))
        {
            return uniqueId; // already a compressed IFC GlobalId.
        }
        if (uniqueId.Length == 36 && Guid.TryParse(uniqueId, out var standard))
        {
            return IfcGuid.Compress(standard);
        }

        // A Revit UniqueId is a GUID followed by a dash and eight more hex digits.
        var match = RevitIdRegex.Match(uniqueId);
        if (!match.Success)
        {
            return null;
        }

        var id1 = match.Groups[2].Value;
        var id2 = uint.Parse(match.Groups[3].Value, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        var mask = uint.Parse(id1, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        // The GUID is restored by XORing its last eight hex digits with the suffix: a last block
        // of 0000000A and a suffix of 00000003 give 00000009.
        var restored = Guid.Parse($"{match.Groups[1].Value}{(id2 ^ mask).ToString("X8", CultureInfo.InvariantCulture)}");
        return IfcGuid.Compress(restored);
    }

    private static void Write(ZipArchive zip, string path, string content)
    {
        var entry = zip.CreateEntry(path, CompressionLevel.Optimal);
        // A fixed timestamp keeps the entries independent of the clock at export time.
        entry.LastWriteTime = new DateTimeOffset(1980, 1, 1, 0, 0, 0, TimeSpan.Zero);
        using var stream = entry.Open();
        // UTF-8 without a byte-order mark.
        var bytes = new UTF8Encoding(false).GetBytes(content);
        stream.Write(bytes, 0, bytes.Length);
    }

    private static string Text(string value, int limit)
    {
        if (value.Length > limit)
        {
            return value.Substring(0, limit);
        }

        return value;
    }

    /// <summary>
    /// Matches of InvalidXmlChars are removed first; the ampersand is replaced before the other
    /// characters so the entities they produce are not escaped a second time.
    /// </summary>
    private static string Escape(string value) =>
        InvalidXmlChars.Replace(value, string.Empty)
            .Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");

    // RFC 4122 name-based (v5) GUID in the URL namespace.
    internal static string CreateDeterministicGuid(string name)
    {
        // Hashes the namespace bytes followed by the UTF-8 name.
        var data = NamespaceBytes.Concat(Encoding.UTF8.GetBytes(name)).ToArray();
        byte[] raw;
        using (var sha = SHA1.Create())
        {
            raw = sha.ComputeHash(data);
        }

        // Sets the version nibble to 5, so a byte of 0xA3 becomes 0x53.
        raw[6] = (byte)((raw[6] & 0x0F) | 0x50);
        // Sets the top two variant bits to 10, so a byte of 0xFF becomes 0xBF.
        raw[8] = (byte)((raw[8] & 0x3F) | 0x80);
        // SHA-1 gives 20 bytes; only the first 16 form the GUID, written as lowercase hex grouped
        // 8-4-4-4-12.
        var hex = string.Concat(raw.Take(16).Select(b => b.ToString("x2", CultureInfo.InvariantCulture)));
        return $"{hex.Substring(0, 8)}-{hex.Substring(8, 4)}-{hex.Substring(12, 4)}-{hex.Substring(16, 4)}-{hex.Substring(20, 12)}";
    }

    private static readonly byte[] NamespaceBytes = { 107, 167, 184, 17, 157, 173, 17, 209, 128, 180, 0, 192, 79, 212, 48, 200 };

    /// <summary>
    /// Exactly 22 characters from digits, letters, underscore and dollar sign.
    /// </summary>
    private static readonly Regex IfcGuidRegex = new Regex(@"^[0-9A-Za-z_$]{22}$", RegexOptions.CultureInvariant);
    private static readonly Regex RevitIdRegex = new Regex(@"^([0-9A-Fa-f]{8}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{4})([0-9A-Fa-f]{8})-([0-9A-Fa-f]{8})$", RegexOptions.CultureInvariant);
    private static readonly Regex InvalidXmlChars = new Regex(StringTable.vK(), RegexOptions.CultureInvariant);
}
