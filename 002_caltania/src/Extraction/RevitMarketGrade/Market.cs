/*
 * Turns parsed data trees (PyValue) into read-only models for clause files, reconciliation files
 * and document lists. Each parser opens a RecordReader on the root with a caller-supplied path,
 * checks a marker field against a fixed string-table value, and reads the fields it wants. It then
 * finishes with EnsureAllRead, so any key it never asked for raises MarketDataException. Nested
 * items get their own reader, with a path extended by the item index or key, so errors name the
 * exact element. Some fields are read and their values dropped: the read still checks their type
 * and marks them seen for EnsureAllRead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caltania.Rules.Engine.Py;
using Annotations3;
using Resources;

namespace Caltania.Rules.Engine.Market;

/// <summary>
/// Read-only view of one clause; setters are internal, and any string left unset keeps a
/// string-table default.
/// </summary>
public sealed class ClauseRecord
{
    public string Id { get; internal set; } = StringTable.ResourceString930();
    public string Label { get; internal set; } = StringTable.ResourceString930();
    public string Sha256 { get; internal set; } = StringTable.ResourceString930();
}

public sealed class ClausesFile
{
    public string Edition { get; internal set; } = StringTable.ResourceString930();
    public string SourceSha256 { get; internal set; } = StringTable.ResourceString930();
    public IReadOnlyList<ClauseRecord> Clauses { get; internal set; } = Array.Empty<ClauseRecord>();

    /// <summary>
    /// Builds a ClausesFile from a dict root; the reader reports every failure, from a wrong marker
    /// to an unexpected key, as MarketDataException carrying the path.
    /// </summary>
    internal static ClausesFile ParseClausesFile(PyValue root, string ambient)
    {
        var d = RecordReader.Open(root, ambient);
        // The marker must equal one exact table value; a missing marker already fails inside
        // GetString before the comparison.
        if (d.GetString(StringTable.ResourceString912()) != StringTable.ResourceString3531())
            throw d.CreateError(StringTable.ResourceString912(), StringTable.ResourceString3532());

        var f = new ClausesFile
        {
            Edition = d.GetString(StringTable.ResourceString3518()),
            SourceSha256 = d.GetString(StringTable.ResourceString3533()),
        };
        // A required string and an optional bool (false when absent) are read only to check them
        // and mark them seen; their values are not kept.
        d.GetString(StringTable.ResourceString3534());
        d.GetBool(StringTable.ResourceString3525(), false);
        // The clause list is required but may be empty (minimum 0); each element must itself be a
        // dict or Open throws.
        f.Clauses = d.GetList(StringTable.ResourceString3530(), true, 0)
            .Select((v, i) =>
            {
                // d.Path equals ambient here, so item paths are the root path, a table separator
                // and the index, e.g. the third clause ends in the separator and 2.
                var c = RecordReader.Open(v, d.Path + StringTable.ResourceString4146() + i.ToString());
                var r = new ClauseRecord
                {
                    Id = c.GetString(StringTable.ResourceString990()),
                    Label = c.GetString(StringTable.ResourceString2500()),
                    Sha256 = c.GetString(StringTable.ResourceString913()),
                };
                // Three required integers, allowed anywhere from int.MinValue to int.MaxValue, are
                // checked and discarded; integral floats such as 4.0 also pass.
                c.GetInt(StringTable.ResourceString4147(), null, int.MinValue);
                c.GetInt(StringTable.ResourceString4148(), null, int.MinValue);
                c.GetInt(StringTable.ResourceString4149(), null, int.MinValue);
                // Checked per clause before it is returned, so a stray key in any one element
                // aborts the whole parse.
                c.EnsureAllRead();
                return r;
            })
            .ToList();
        d.EnsureAllRead();
        return f;
    }
}

public sealed class ReconciledRef
{
    public string State { get; internal set; } = StringTable.ResourceString930();
    public string Fingerprint { get; internal set; } = StringTable.ResourceString930();
}

public sealed class ReconciledFile
{
    public IReadOnlyDictionary<string, ReconciledRef> Requirements { get; internal set; } =
        new Dictionary<string, ReconciledRef>();

    /// <summary>
    /// Maps requirement ids to state and fingerprint with ordinal keys, so ids differing only by
    /// case stay distinct.
    /// </summary>
    internal static ReconciledFile ParseReconciledFile(PyValue root, string ambient)
    {
        var d = RecordReader.Open(root, ambient);
        if (d.GetString(StringTable.ResourceString912()) != StringTable.ResourceString3535())
            throw d.CreateError(StringTable.ResourceString912(), StringTable.ResourceString3536());

        d.GetString(StringTable.ResourceString993());
        // This top-level section must be present as a dict; its entries are not stored.
        if (d.GetEntries(StringTable.ResourceString3537(), true) == null)
            throw d.CreateError(StringTable.ResourceString3537(), StringTable.ResourceString737());

        var reqs = new Dictionary<string, ReconciledRef>(StringComparer.Ordinal);
        foreach (var (id, rv) in d.GetEntries(StringTable.ResourceString1437(), true))
        {
            var r = RecordReader.Open(rv, ambient + StringTable.ResourceString3538() + id);
            reqs[id] = new ReconciledRef
            {
                State = r.GetString(StringTable.ResourceString89()),
                Fingerprint = r.GetString(StringTable.ResourceString787()),
            };
            // An optional dict field: if present it must be a dict, but its entries are ignored,
            // and reading it keeps EnsureAllRead from rejecting it.
            r.GetEntries(StringTable.ResourceString3539(), false);
            r.EnsureAllRead();
        }
        d.EnsureAllRead();
        return new ReconciledFile { Requirements = reqs };
    }
}

public sealed class MarketDataException : Exception
{
    public MarketDataException(string message) : base(message)
    {
    }

    public MarketDataException()
    {
    }

    public MarketDataException(string message, Exception inner) : base(message, inner)
    {
    }
}

public sealed class Document
{
    public string Code { get; internal set; } = StringTable.ResourceString930();

    public string Title { get; internal set; } = StringTable.ResourceString930();

    public string Language { get; internal set; } = StringTable.ResourceString930();

    public string InForceFrom { get; internal set; } = StringTable.ResourceString930();

    public string? RepealedOn { get; internal set; }

    public string? ReplacedBy { get; internal set; }

    public bool RequisitesOnly { get; internal set; }

    public bool Advisory { get; internal set; }

    public IReadOnlyList<Edition> Editions { get; internal set; } = Array.Empty<Edition>();

    /// <summary>
    /// Parses the document list: a marker check, an ignored required string, then one Document per
    /// element of a required list that may be empty.
    /// </summary>
    internal static IReadOnlyList<Document> ParseDocuments(PyValue root, string ambient)
    {
        var d = RecordReader.Open(root, ambient);
        if (d.GetString(StringTable.ResourceString912()) != StringTable.ResourceString3521())
            throw d.CreateError(StringTable.ResourceString912(), StringTable.ResourceString3522());

        d.GetString(StringTable.ResourceString3523());
        var documents = d.GetList(StringTable.ResourceString2485(), true, 0).Select((v, i) =>
        {
            var c = RecordReader.Open(v, ambient + StringTable.ResourceString4136() + i.ToString());
            // Code, title, language and start date are required; repeal date and replacement are
            // null when missing or None; both flags default to false; at least one edition is
            // required, each parsed by ParseEdition under c.Path plus a separator and its index.
            var doc = new Document
            {
                Code = c.GetString(StringTable.ResourceString92()),
                Title = c.GetString(StringTable.ResourceString1430()),
                Language = c.GetString(StringTable.ResourceString1078()),
                InForceFrom = c.GetDate(StringTable.ResourceString3526()),
                RepealedOn = c.GetOptionalDate(StringTable.ResourceString4137()),
                ReplacedBy = c.GetOptionalString(StringTable.ResourceString4138()),
                RequisitesOnly = c.GetBool(StringTable.ResourceString4139(), false),
                Advisory = c.GetBool(StringTable.ResourceString4140(), false),
                Editions = c.GetList(StringTable.ResourceString4141(), true, 1).Select((e, j) => ParseEdition(e, c.Path + StringTable.ResourceString4145() + j.ToString())).ToList(),
            };
            // The optional metadata section is checked when present (a date, a string, a possibly
            // empty string list) and then dropped; it needs its own EnsureAllRead because a nested
            // reader tracks its keys separately.
            var meta = c.GetOptionalSection(StringTable.ResourceString4142());
            if (meta is not null)
            {
                meta.GetDate(StringTable.ResourceString4143());
                meta.GetString(StringTable.ResourceString4144());
                meta.GetStrings(StringTable.ResourceString3660(), false, 0);
                meta.EnsureAllRead();
            }
            c.EnsureAllRead();
            return doc;
        }).ToList();
        d.EnsureAllRead();
        return documents;
    }

    /// <summary>
    /// Builds one Edition; the nested section p, which holds the PDF details, is required.
    /// </summary>
    private static Edition ParseEdition(PyValue root, string ambient)
    {
        var d = RecordReader.Open(root, ambient);
        var p = d.GetSection(StringTable.ResourceString3524());
        // Kind accepts exactly two table values with no fallback, PdfSha256 must match a table
        // pattern, PdfBytes must be at least 1, and the change list may be absent or empty.
        var e = new Edition
        {
            Code = d.GetString(StringTable.ResourceString92()),
            Kind = d.GetEnum(StringTable.ResourceString910(), null, StringTable.ResourceString1454(), StringTable.ResourceString3525()),
            InForceFrom = d.GetDate(StringTable.ResourceString3526()),
            Changes = d.GetStrings(StringTable.ResourceString3527(), false, 0),
            PdfUrl = p.GetString(StringTable.ResourceString2782()),
            PdfSha256 = p.GetString(StringTable.ResourceString913(), null, StringTable.ResourceString3528()),
            PdfBytes = p.GetInt(StringTable.ResourceString3529(), null, 1),
            Clauses = d.GetString(StringTable.ResourceString3530()),
        };
        // Both readers are checked only after every read, since EnsureAllRead flags any key not
        // yet requested.
        p.EnsureAllRead();
        d.EnsureAllRead();
        return e;
    }
}
