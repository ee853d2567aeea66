using System;
using System.Collections.Generic;
using System.Linq;

namespace Caltania.Bim.Host.Ids
{
    /// <summary>The names a specification's requirements reference: property sets and layers.</summary>
    public sealed class IdsExportMapping
    {
        /// <summary>Names a specification's property-set requirements reference.</summary>
        public string PropertySets { get; }

        /// <summary>Names a specification's layer requirements reference.</summary>
        public string Layers { get; }

        /// <summary>Which specifications the names came from.</summary>
        public IReadOnlyList<string> Names { get; }

        /// <summary>A mapping of the named property sets and layers.</summary>
        public IdsExportMapping(string propertySets, string layers, IReadOnlyList<string> names)
        {
            PropertySets = propertySets;
            Layers = layers;
            Names = names;
        }

        /// <summary>True when the XML is an IFC mapping table with PropertySet rows.</summary>
        public static bool IsPropertySets(string text)
        {
            // The space after the element name is required: "<PropertySet>" or "<PropertySets" on
            // a line does not count. Case is ignored.
            return text.Split('\n')
                       .Any(line => line.TrimStart().StartsWith("<PropertySet ", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Reads the mapping files, ignoring any that cannot be read as text.
        /// </summary>
        public static IdsExportMapping Load(IEnumerable<string> paths)
        {
            string propertySets = null;
            string layers = null;
            var names = new List<string>();
            foreach (string path in paths)
            {
                string text;
                // Only I/O and access errors skip a file. Any other exception, such as one for a
                // malformed path, propagates out of Load.
                try { text = System.IO.File.ReadAllText(path); }
                catch (System.IO.IOException)
                {
                    continue;
                }
                catch (UnauthorizedAccessException)
                {
                    continue;
                }
                // Any file without PropertySet rows counts as layers. A later file of either kind
                // replaces an earlier one, though every file read is named.
                if (IsPropertySets(text)) propertySets = text; else layers = text;
                names.Add(System.IO.Path.GetFileName(path));
            }
            // Null when nothing could be read, including when no paths are given.
            return names.Count == 0 ? null : new IdsExportMapping(propertySets, layers, names);
        }
    }

    /// <summary>
    /// Where the names audit remembers its property-set and layer mapping files.
    /// </summary>
    public sealed class IdsExportMappingStore
    {
        /// <summary>Project-level setting key for the newline-separated mapping paths.</summary>
        public const string Key = "ids-export-mapping";
        /// <summary>Project-level setting key for the remembered mapping-folder version.</summary>
        public const string VersionKey = "ids-export-version";
        private readonly Foundation.SettingsStore settings;

        /// <summary>A store backed by the given settings storage.</summary>
        public IdsExportMappingStore(Foundation.SettingsStore settings) { this.settings = settings; }

        /// <summary>The version the remembered mapping paths were saved for, or null.</summary>
        public string Version
        {
            get
            {
                string value = settings?.Read(VersionKey);
                // Missing or empty gives null, but a whitespace-only value trims to an empty
                // string, not null.
                return value is { Length: > 0 } ? value.Trim() : null;
            }
            // Null is stored as an empty string, which reads back as null.
            set { settings?.Write(VersionKey, value ?? string.Empty); }
        }

        /// <summary>The remembered mapping paths, in the order they were saved.</summary>
        public IReadOnlyList<string> Paths =>
            (settings?.Read(Key) ?? string.Empty)
                .Split('\n')
                .Select(p => p.Trim())
                .Where(p => p.Length > 0)
                .ToList();

        /// <summary>Remembers the mapping paths, in the order they are given.</summary>
        public void Save(IEnumerable<string> paths) { settings?.Write(Key, string.Join("\n", paths)); }
    }
}
