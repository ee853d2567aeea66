/*
 * Turns file check results into two downloadable byte arrays: a CSV table and a zipped BIM
 * Collaboration Format (BCF) archive. Both start from the same headed tables that
 * IdsWorkbook.Tables builds, and every cell is rendered through Format, so numbers come out
 * culture-invariant. Csv writes one line per result row. Bcf groups each specification's rows by
 * member into RequirementRow values. It then writes either one topic per member or, above
 * MaxTopicsPerSpecification, one combined topic. GenerateUuid derives every GUID from stable text,
 * so exporting the same results again yields the same topic and viewpoint identifiers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Caltania.Bim.Presentation.Localization;
using IdsLib;

namespace Caltania.Bim.Presentation.Ids;

// Converts the already-loaded check results into export formats. Both work on the
// same headed tables IdsWorkbook builds, so the values match what the on-grid results show.
public static class IdsExports
{
    private const string XmlDeclaration = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n";

    /// <summary>
    /// Threshold for combining topics in Bcf. A specification with 51 reported members gets one
    /// combined topic, while one with 50 gets 50 separate topics.
    /// </summary>
    public const int MaxTopicsPerSpecification = 50;

    // Caps how many members a combined specification topic lists in its description.
    private const int CapPad = 200;
    /// <summary>
    /// In AddBcfRecord, only topics whose value matches this pattern contribute viewpoint
    /// components.
    /// </summary>
    private static readonly Regex SpecificationPattern = new Regex(Names.SpecificationPattern, RegexOptions.CultureInvariant);
    /// <summary>
    /// Zero-width lookaround that matches the empty position between a lowercase letter or digit
    /// and a following capital, such as between "l" and "T" in "WallType".
    /// </summary>
    private static readonly Regex PascalSplit = new Regex("(?<=[a-z0-9])(?=[A-Z])", RegexOptions.CultureInvariant);

    /// <summary>The .csv export: one line per result — file, specification, then the verdict
    /// columns. A table without a specification gets a single line carrying its verdict.</summary>
    public static byte[] Csv(IReadOnlyList<IdsFileCheck> checks, UiStrings strings, char separator = ',')
    {
        // Each table carries its file, its specification (or null), a verdict, a header of verdict
        // captions and value rows.
        var tables = IdsWorkbook.Tables(checks, strings);
        // The verdict captions come from the first table with a non-empty header. If no table has
        // one, the header line holds only the file and specification captions.
        var verdicts = tables.FirstOrDefault(t => t.Header.Count > 0)?.Header ?? [];
        var lines = new List<string> { Line([strings[Id.ResultFile], strings[Id.ResultSpecification], .. verdicts], separator) };
        foreach (var table in tables)
        {
            if (table.Specification is null)
            {
                // Pads a specification-less table to the header width. With 4 verdict columns this
                // writes file, "", three empty cells, then the verdict: 6 fields, matching 2 + 4
                // header fields.
                lines.Add(Line([table.File, string.Empty, .. Enumerable.Repeat(string.Empty, Math.Max(0, verdicts.Count - 1)), table.Verdict], separator));
                continue;
            }

            foreach (var row in table.Rows)
            {
                // Row values go through Format, so a double 1.5 is written "1.5" whatever the
                // current culture.
                lines.Add(Line([table.File, table.Specification, .. row.Select(v => Format(v))], separator));
            }
        }

        // Lines are joined with CRLF, and the text also ends with one.
        var text = string.Join("\r\n", lines) + "\r\n";
        // Prepends the UTF-8 byte-order mark (EF BB BF) so readers that look for a preamble decode
        // the text as UTF-8.
        return [.. new UTF8Encoding(true).GetPreamble(), .. System.Text.Encoding.UTF8.GetBytes(text)];
    }

    /// <summary>A .bcf BIM Collaboration Format archive: one topic per checked member, or one
    /// combined topic per specification when it has more members than
    /// <see cref="MaxTopicsPerSpecification"/>.</summary>
    public static byte[] Bcf(
        IReadOnlyList<IdsFileCheck> checks,
        UiStrings strings,
        string author,
        string modelName,
        DateTimeOffset when)
    {
        var failures = strings[Id.BcfTopicFailures];
        var passes = strings[Id.BcfTopicPasses];
        // One UTC timestamp, taken from the caller's value, is stamped into every topic. Output
        // therefore depends only on the inputs, not on the clock.
        var buildDate = when.ToUniversalTime().ToString(StamperGuards.Iso8601, CultureInfo.InvariantCulture);
        using var stream = new MemoryStream();
        // leaveOpen is true because the archive must be disposed first, which writes its central
        // directory. Only after that can the stream's bytes be read at the end.
        using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
        {
            AddEntry(zip, Names.BcfVersion, Names.BcfVersionXml);
            // The project id depends only on the model name, so repeated exports of one model
            // share it.
            var headerGuid = GenerateUuid(Names.BcfIfcHeader + modelName);
            AddEntry(zip, Names.BcfProject, "<ProjectExtension xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"http://standards.buildingsmart.org/BCF/OpenCDE/2.0/project.xsd\">"
                                       + "<ProjectId>" + headerGuid + "</ProjectId><Name>" + Esc(modelName)
                                       + "</Name><ExtensionSchema>Model.ifc</ExtensionSchema></ProjectExtension>");
            // Tables without a specification carry only a verdict and produce no topics.
            foreach (var table in IdsWorkbook.Tables(checks, strings))
            {
                if (table.Specification is null)
                {
                    continue;
                }

                var topics = new List<RequirementRow>();
                // Groups rows by the ordinal text of column 1. Each group becomes at most one
                // RequirementRow.
                foreach (var group in table.Rows.GroupBy(
                             r => Format(r[1]),
                             StringComparer.Ordinal))
                {
                    // Rows with an empty column 1 cannot be tied to a member and are dropped.
                    if (group.Key.Length == 0)
                    {
                        continue;
                    }

                    // Only rows whose column 9 text equals the localized failure or pass caption
                    // are reported. A member with none of these is skipped entirely.
                    var marked = group.Where(r => Format(r[9]) == failures || Format(r[9]) == passes).ToList();
                    if (marked.Count == 0)
                    {
                        continue;
                    }

                    // The first reported row of the group supplies the member's per-member fields
                    // (columns 0, 2, 3 and 4).
                    var first = marked[0];
                    var element = Format(first[4]);
                    var name = Format(first[3]);
                    var ifcObject = Format(first[0]);
                    // For each reported row, joins the non-empty texts of columns 6, 7, 8 and 5,
                    // in that order. It then appends " ⚯ ", the row's verdict and a resource
                    // string.
                    var failedCriteria = marked.Select(r => string.Join(
                                                           Names.BcfCriteriaSeparator,
                                                           new[] { Format(r[6]), Format(r[7]), Format(r[8]), Format(r[5]) }.Where(t => t.Length > 0))
                                                       + " ⚯ " + Format(r[9]) + Resources.StringTable.ResourceString111()).ToList();
                    // Same as above but without column 8 and the verdict. These become the topic
                    // summary that decides whether a combined topic can share one reference line.
                    var outcomes = marked.Select(r => string.Join(
                        Names.BcfCriteriaSeparator,
                        new[] { Format(r[6]), Format(r[7]), Format(r[5]) }.Where(t => t.Length > 0))).ToList();
                    // A member counts as failed if any of its reported rows carries the failure
                    // caption, even when others passed.
                    var memberFailed = marked.Any(r => Format(r[9]) == failures);
                    var skipped = string.Join(" · ", marked
                        .Select(r => Format(r[8]))
                        .Where(t => t.Length > 0));
                    // Description fallback: column 4 if non-empty, else the name plus " · " plus
                    // column 0, else the group key.
                    topics.Add(new RequirementRow(
                        group.Key,
                        Format(first[2]),
                        ifcObject,
                        name,
                        element.Length > 0 ? element : name.Length > 0 ? name + " · " + ifcObject : group.Key,
                        failedCriteria,
                        memberFailed,
                        string.Join(" · ", outcomes),
                        skipped));
                }

                var title = table.File + " ⬩ " + table.Specification;
                var specKey = table.File + "\u0002" + table.SpecificationIndex.ToString(CultureInfo.InvariantCulture);
                if (topics.Count > MaxTopicsPerSpecification)
                {
                    // If every topic has the identical summary, it is printed once at the top.
                    // Each line then omits its own allowed values.
                    string? sharedReference = topics
                        .Select(t => t.GetSummary())
                        .Distinct(StringComparer.Ordinal)
                        .Count() == 1 ? topics[0].GetSummary() : null;
                    // Lists at most CapPad members. With 230 topics, 200 lines are expanded and
                    // "…30" is appended below.
                    var expanded = topics.Take(CapPad).Select(t => Expansion(t, sharedReference)).ToList();
                    if (sharedReference is not null)
                    {
                        // The shared summary and a blank line go before the member lines.
                        expanded.InsertRange(0, [sharedReference, string.Empty]);
                    }

                    // True only when topics.Count exceeds CapPad.
                    if (topics.Count > Math.Min(topics.Count, CapPad))
                    {
                        expanded.Add("…"
                            + (topics.Count - Math.Min(topics.Count, CapPad)).ToString(CultureInfo.InvariantCulture));
                    }

                    // The file and specification title always ends the combined description.
                    expanded.Add(title);
                    // The combined topic is labelled with the failure caption if any member
                    // failed, otherwise with the pass caption. Its GUID depends only on the
                    // specification key.
                    AddBcfRecord(
                        zip,
                        GenerateUuid(Names.BcfIfcSection + specKey),
                        table.Specification + ": " + topics.Count.ToString(CultureInfo.InvariantCulture) + Names.BcfTopicSubjects
                        + (topics.Any(t => t.GetIsRequired()) ? failures : passes),
                        [Names.BcfTopicLabel, topics.Any(t => t.GetIsRequired()) ? failures : passes],
                        string.Join("\r\n", expanded),
                        topics,
                        modelName,
                        author,
                        buildDate);
                    continue;
                }

                foreach (var topic in topics)
                {
                    // Description has three parts: the member's criteria lines, then one line with
                    // the prefixed value, label and prefixed identifier (empty parts dropped),
                    // then the title.
                    var description = string.Join("\r\n", topic.GetAllowedValues()) + "\r\n" + string.Join(" · ",
                                          new[]
                                          {
                                          topic.GetValue().Length > 0 ? Names.BcfValuePrefix + topic.GetValue() : string.Empty, topic.GetLabel(), topic.GetIdentifier().Length > 0 ? Names.BcfIdentifierPrefix + topic.GetIdentifier() : string.Empty
                                          }.Where(t => t.Length > 0)) + "\r\n" + title;
                    AddBcfRecord(
                        zip,
                        GenerateUuid(Names.BcfIfcSection + specKey + "\u0002" + topic.GetKey()),
                        table.Specification + " ⚫ " + topic.GetDescription(),
                        [Names.BcfTopicLabel, topic.GetIsRequired() ? failures : passes],
                        description,
                        [topic],
                        modelName,
                        author,
                        buildDate);
                }
            }
        }

        return stream.ToArray();
    }

    /// <summary>
    /// Writes one topic entry named by the path GUID. It also writes a viewpoint entry when at
    /// least one topic value matches SpecificationPattern.
    /// </summary>
    private static void AddBcfRecord(
        ZipArchive zip,
        string path,
        string title,
        IReadOnlyList<string> labels,
        string description,
        IReadOnlyList<RequirementRow> topics,
        string modelName,
        string modelAuthor,
        string buildDate)
    {
        // Builds one component element per matching topic. The originating element is included
        // only when the identifier is non-empty. The same text is used twice in the viewpoint.
        var components = string.Concat(topics
            .Where(t => SpecificationPattern.IsMatch(t.GetValue()))
            .Select(t => Names.BcfComponentStart + Esc(t.GetValue()) + Names.BcfComponentMiddle
                         + (t.GetIdentifier().Length > 0
                             ? Names.BcfOriginatingStart + Esc(t.GetIdentifier()) + Names.BcfOriginatingEnd
                             : string.Empty)
                         + Names.BcfComponentEnd));
        // The viewpoint GUID is derived from the topic GUID, so it is stable as well.
        var camera = components.Length > 0 ? GenerateUuid(Names.BcfCameraPrefix + path) : null;
        var builder = new StringBuilder(Names.BcfTopicStart)
            .Append(Names.BcfTopFormat)
            .Append(Esc(modelName))
            .Append(Names.BcfTopStart)
            .Append(buildDate)
            .Append(Names.BcfTopEdBr)
            .Append(Names.BcfTopicDescribed)
            .Append(path)
            .Append(Names.BcfTopicAuthored)
            .Append(Names.BcfTopicIfc)
            .Append(Esc(Trunc(title, 255)))
            .Append(Names.BcfTopicTitleEnd);
        foreach (var label in labels)
        {
            // One Labels element per label, in the order given.
            builder.Append("<Labels>").Append(Esc(label)).Append("</Labels>");
        }

        builder.Append(Names.BcfTopicCs)
            .Append(buildDate)
            .Append(Names.BcfTopS3)
            .Append(Esc(modelAuthor))
            .Append(Names.BcfTopicElapsed)
            .Append(Names.BcfDescriptionStart)
            .Append(Esc(description))
            .Append(Names.BcfDescriptionEnd);
        // The Viewpoints reference is written only when the viewpoint entry below is also created.
        if (camera is not null)
        {
            builder.Append("<Viewpoints>")
                .Append(camera)
                .Append(Names.BcfTopicFixture);
        }

        builder.Append(Names.BcfTopMarkup);
        AddEntry(zip, path + Names.BcfTopLink, builder.ToString());
        if (camera is not null)
        {
            // Written after the topic entry, under the same path prefix.
            AddEntry(zip, path + Names.BcfMarkupTopic, Names.BcfMarkupOtherVisual
                + "<Viewpoint Guid=\"" + camera + "\"><Viewpoint>" + components + Names.BcfVisibilityStart + components + Names.BcfViewpointEnd);
        }
    }

    private static void AddEntry(ZipArchive zip, string name, string text)
    {
        // Encoding.UTF8.GetBytes emits no byte-order mark, unlike the CSV output.
        var entry = zip.CreateEntry(name, CompressionLevel.Optimal);

        // A fixed entry timestamp keeps repeated exports of one run byte-reproducible.
        entry.LastWriteTime = new DateTimeOffset(1980, 1, 1, 0, 0, 0, TimeSpan.Zero);
        using var s = entry.Open();
        var bytes = System.Text.Encoding.UTF8.GetBytes(text);
        s.Write(bytes, 0, bytes.Length);
    }

    /// <summary>
    /// Produces a name-based UUID: the SHA-1 hash of a fixed 16-byte prefix followed by the UTF-8
    /// text. Equal text always gives the same result.
    /// </summary>
    internal static string GenerateUuid(string text)
    {
        byte[] bytes =
        [
            0x6b, 0xa7, 0xb8, 0x11, 0x9d, 0xad, 0x11, 0xd1, 0x80, 0xb4, 0x00, 0xc0, 0x4f, 0xd4,
            0x30, 0xc8,
            .. System.Text.Encoding.UTF8.GetBytes(text)
        ];
        byte[] hash;
        using (var sha = SHA1.Create())
        {
            hash = sha.ComputeHash(bytes);
        }

        // Forces the version nibble to 5 and the RFC 4122 variant bits. Only the first 16 of the
        // 20 hash bytes are used.
        hash[6] = (byte)((hash[6] & 0x0f) | 0x50);
        hash[8] = (byte)((hash[8] & 0x3f) | 0x80);
        var s = string.Concat(hash.Take(16).Select(b => b.ToString("x2", CultureInfo.InvariantCulture)));
        // Formats the 32 hex digits as groups of 8-4-4-4-12.
        return s[..8] + "-" + s.Substring(8, 4) + "-" + s.Substring(12, 4) + "-" + s.Substring(16, 4)
               + "-" + s.Substring(20, 12);
    }

    /// <summary>
    /// Returns the culture's list separator only when it is a single ';' or ','. A culture whose
    /// separator is ";" gives ';'; any other value falls back to ','.
    /// </summary>
    public static char SeparatorOf(CultureInfo culture)
    {
        var s = culture.TextInfo.ListSeparator;
        return s is { Length: 1 } && (s[0] == ';' || s[0] == ',') ? s[0] : ',';
    }

    /// <summary>
    /// Null becomes empty. Numbers and dates are formatted with the invariant culture; anything
    /// else uses ToString, with null mapped to empty.
    /// </summary>
    private static string Format(object? value) => value switch
    {
        null => string.Empty,
        string s => s,
        IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
        _ => value.ToString() ?? string.Empty,
    };

    private static string Line(IReadOnlyList<string> fields, char separator) =>
        string.Join(
            new string(separator, 1),
            fields.Select(f => Cell(f, separator)));

    // A spreadsheet renders a cell whose first character is one of these as a formula (OWASP
    // CSV-injection remediation), so such a value is emitted behind a single leading apostrophe.
    private static readonly char[] FormulaCharacters = ['\t', '\r', '+', '-', '=', '@'];

    /// <summary>
    /// Neutralizes a formula-like first character, then quotes. "=SUM(A1)" becomes "'=SUM(A1)".
    /// With ',' as separator, "a,b" becomes "\"a,b\"" and an inner quote is doubled.
    /// </summary>
    private static string Cell(string field, char separator)
    {
        var muted = field.Length > 0 && FormulaCharacters.Contains(field[0])
            ? "\u0027" + field
            : field;
        return muted.IndexOfAny(['"', separator, '\r', '\n']) < 0
            ? muted
            : "\"" + muted.Replace("\"", "\"\"") + "\"";
    }

    private static string Trunc(string s, int n) => s.Length > n ? s[..n] : s;

    /// <summary>
    /// After the regex pass, "&amp;" is escaped first so the ampersands of the entities added
    /// afterwards are not escaped again.
    /// </summary>
    private static string Esc(string text) => PascalSplit.Replace(text, string.Empty)
        .Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", Names.EscapedQuote);

    /// <summary>
    /// One line of a combined description. Without a shared summary it appends " [" and the
    /// comma-joined allowed values. With a shared summary it appends " [" and the note only when
    /// the note is non-empty.
    /// </summary>
    private static string Expansion(RequirementRow t, string? shared) => t.GetDescription()
        + " ⚯ " + t.GetLabel() + Names.BcfIdentifierSeparator + t.GetIdentifier() + Resources.StringTable.ResourceString111()
        + (shared is null ? " [" + string.Join(", ", t.GetAllowedValues()) : t.GetNote().Length > 0 ? " [" + t.GetNote() : string.Empty);

    /// <summary>
    /// Immutable per-member record built in Bcf. Equality and hash cover all nine fields, but the
    /// allowed-values list is compared through its own Equals. Two rows holding equal but separate
    /// List instances are therefore unequal.
    /// </summary>
    private sealed class RequirementRow : IEquatable<RequirementRow>
    {
        private readonly string _key;

        private readonly string _value;

        private readonly string _identifier;

        private readonly string _label;

        private readonly string _description;

        private readonly IReadOnlyList<string> _allowedValues;

        private readonly bool _isRequired;

        private readonly string _summary;

        private readonly string _note;

        public RequirementRow(string key, string value, string identifier, string label, string description, IReadOnlyList<string> allowedValues, bool isRequired, string summary, string note)
        {
            this._key = key;
            this._value = value;
            this._identifier = identifier;
            this._label = label;
            this._description = description;
            this._allowedValues = allowedValues;
            this._isRequired = isRequired;
            this._summary = summary;
            this._note = note;
        }

        public string GetKey()
        {
            return _key;
        }

        public string GetValue()
        {
            return _value;
        }

        public string GetIdentifier()
        {
            return _identifier;
        }

        public string GetLabel()
        {
            return _label;
        }

        public string GetDescription()
        {
            return _description;
        }

        public IReadOnlyList<string> GetAllowedValues()
        {
            return _allowedValues;
        }

        public bool GetIsRequired()
        {
            return _isRequired;
        }

        public string GetSummary()
        {
            return _summary;
        }

        public string GetNote()
        {
            return _note;
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append("RequirementRow");
            builder.Append(" { ");
            if (PrintMembers(builder))
            {
                builder.Append(' ');
            }

            builder.Append('}');
            return builder.ToString();
        }

        /// <summary>
        /// Writes each field in constructor order under the captions shown. The list is printed
        /// through its own ToString. Stack depth is checked first, and an
        /// InsufficientExecutionStackException is thrown when too deep.
        /// </summary>
        private bool PrintMembers(StringBuilder builder)
        {
            RuntimeHelpers.EnsureSufficientExecutionStack();
            builder.Append("File = ");
            builder.Append((object?)GetKey());
            builder.Append(", ");
            builder.Append("Specification = ");
            builder.Append((object?)GetValue());
            builder.Append(", ");
            builder.Append("ObjectGuid = ");
            builder.Append((object?)GetIdentifier());
            builder.Append(", ");
            builder.Append("Object = ");
            builder.Append((object?)GetLabel());
            builder.Append(", ");
            builder.Append("Label = ");
            builder.Append((object?)GetDescription());
            builder.Append(", ");
            builder.Append("CriteriaValues = ");
            builder.Append((object?)GetAllowedValues());
            builder.Append(", ");
            builder.Append("Passed = ");
            builder.Append(GetIsRequired().ToString());
            builder.Append(", ");
            builder.Append("Criteria = ");
            builder.Append((object?)GetSummary());
            builder.Append(", ");
            builder.Append("Skipped = ");
            builder.Append((object?)GetNote());
            return true;
        }

        public static bool operator !=(RequirementRow? left, RequirementRow? right)
        {
            return !(left == right);
        }

        public static bool operator ==(RequirementRow? left, RequirementRow? right)
        {
            return ReferenceEquals(left, right) || (left is { } valueA && valueA.Equals(right));
        }

        public override int GetHashCode()
        {
            // Combines the type's hash and each field's hash in declaration order, consistent with
            // the fields Equals compares.
            return ((((((((EqualityComparer<Type>.Default.GetHashCode(typeof(RequirementRow)) * -1521134295
                         + EqualityComparer<string>.Default.GetHashCode(_key)) * -1521134295
                + EqualityComparer<string>.Default.GetHashCode(_value)) * -1521134295
                + EqualityComparer<string>.Default.GetHashCode(_identifier)) * -1521134295
                + EqualityComparer<string>.Default.GetHashCode(_label)) * -1521134295
                + EqualityComparer<string>.Default.GetHashCode(_description)) * -1521134295
                + EqualityComparer<IReadOnlyList<string>>.Default.GetHashCode(_allowedValues)) * -1521134295
                + EqualityComparer<bool>.Default.GetHashCode(_isRequired)) * -1521134295
                + EqualityComparer<string>.Default.GetHashCode(_summary)) * -1521134295
                + EqualityComparer<string>.Default.GetHashCode(_note);
        }

        public override bool Equals(object? obj)
        {
            return Equals(obj as RequirementRow);
        }

        public bool Equals(RequirementRow? other)
        {
            // The exact type check keeps equality symmetric, so a row never equals an instance of
            // another runtime type.
            return ReferenceEquals(this, other)
                || (other is not null
                    && typeof(RequirementRow) == other!.GetType()
                    && EqualityComparer<string>.Default.Equals(_key, other._key)
                    && EqualityComparer<string>.Default.Equals(_value, other._value)
                    && EqualityComparer<string>.Default.Equals(_identifier, other._identifier)
                    && EqualityComparer<string>.Default.Equals(_label, other._label)
                    && EqualityComparer<string>.Default.Equals(_description, other._description)
                    && EqualityComparer<IReadOnlyList<string>>.Default.Equals(_allowedValues, other._allowedValues)
                    && EqualityComparer<bool>.Default.Equals(_isRequired, other._isRequired)
                    && EqualityComparer<string>.Default.Equals(_summary, other._summary)
                    && EqualityComparer<string>.Default.Equals(_note, other._note));
        }

        /// <summary>
        /// Shallow copy: the clone shares the same allowed-values list instance.
        /// </summary>
        public RequirementRow Clone()
        {
            return new RequirementRow(this);
        }

        private RequirementRow(RequirementRow original)
        {
            _key = original._key;
            _value = original._value;
            _identifier = original._identifier;
            _label = original._label;
            _description = original._description;
            _allowedValues = original._allowedValues;
            _isRequired = original._isRequired;
            _summary = original._summary;
            _note = original._note;
        }

        /// <summary>
        /// Out parameters follow constructor order, so positional deconstruction lines up with
        /// construction.
        /// </summary>
        public void Deconstruct(out string key, out string value, out string identifier, out string label, out string description, out IReadOnlyList<string> allowedValues, out bool isRequired, out string summary, out string note)
        {
            key = this.GetKey();
            value = this.GetValue();
            identifier = this.GetIdentifier();
            label = this.GetLabel();
            description = this.GetDescription();
            allowedValues = this.GetAllowedValues();
            isRequired = this.GetIsRequired();
            summary = this.GetSummary();
            note = this.GetNote();
        }
    }
}
