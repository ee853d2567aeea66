/*
 * Holds the export versions, read once from an embedded tab-separated resource. Each version
 * reaches the shared IfcSchemaTable through its schema name and keeps a case-insensitive set of
 * excluded entity names, which Allows checks during classification.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Resources;

namespace Caltania.Bim.Ids.Cad;

/// <summary>
/// One IFC export target: its schema string and the classes it refuses to accept in an exchange.
/// </summary>
public sealed class IfcExportVersion
{
    private readonly HashSet<string> excludedEntities;

    private IfcExportVersion(string id, string schema, string name, IEnumerable<string> excluded)
    {
        Id = id;
        Schema = schema;
        Name = name;
        excludedEntities = new HashSet<string>(excluded, StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>The short name.</summary>
    public string Id { get; }

    /// <summary>The schema name.</summary>
    public string Schema { get; }

    /// <summary>The release name.</summary>
    public string Name { get; }

    /// <summary>The class catalogue this version draws from.</summary>
    public IfcSchemaTable Table => IfcSchemaTable.For(Schema);

    public bool IsIfc2x3 => Schema == StringTable.ResourceString1295();

    /// <summary>The compiled-in default.</summary>
    public static IfcExportVersion Default => Find(StringTable.ResourceString1296())!;

    public static IReadOnlyList<IfcExportVersion> All => LoadedVersions.Value;

    /// <summary>
    /// The id is trimmed and compared case-insensitively, the first match in file order wins, and a
    /// null id gives null.
    /// </summary>
    public static IfcExportVersion? Find(string? id) =>
        id == null ? null : All.FirstOrDefault(v => string.Equals(v.Id, id.Trim(), StringComparison.OrdinalIgnoreCase));

    /// <summary>Whether the entity is not excluded from this version.</summary>
    public bool Allows(string entity) => !excludedEntities.Contains(entity);

    private static List<IfcExportVersion> LoadVersions()
    {
        // A missing resource throws on first use of All, and Lazy keeps that exception, so every
        // later use throws too.
        using var stream = typeof(IfcExportVersion).Assembly.GetManifestResourceStream(StringTable.ResourceString1297())
                           ?? throw new InvalidOperationException(StringTable.ResourceString1298());

        using var reader = new StreamReader(stream, Encoding.UTF8);

        var versions = new List<IfcExportVersion>();

        string? line;
        while ((line = reader.ReadLine()) != null)
        {
            // Rows with fewer than four fields are skipped and extra fields are ignored. A fourth
            // field equal to entry 877 means no exclusions; otherwise it is split at commas
            // without trimming, so "A, B" excludes " B".
            if (line.Length == 0 || line[0] == '#')
                continue;

            var fields = line.Split('\t');

            if (fields.Length < 4)
                continue;

            versions.Add(new IfcExportVersion(fields[0], fields[1], fields[2],
                fields[3] == StringTable.ResourceString877() ? Array.Empty<string>() : fields[3].Split(',')));
        }

        return versions;
    }

    private static readonly Lazy<List<IfcExportVersion>> LoadedVersions = new Lazy<List<IfcExportVersion>>(LoadVersions);
}
