using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Resources;

namespace Caltania.Bim.Ids.Cad
{
    /// <summary>One row of the export-layer table — what an element becomes in an
    /// interchange file.</summary>
    public sealed class ExportLayer
    {
        public ExportLayer(string category, long? categoryId, string ifcClass, string predefinedType)
        {
            Category = category;
            CategoryId = categoryId;
            IfcClass = ifcClass;
            PredefinedType = predefinedType;
        }

        public string Category { get; }

        public long? CategoryId { get; }

        /// <summary>The entity class — `IFCWALL`, stored in capitals.</summary>
        public string IfcClass { get; }

        /// <summary>The predefined type as a word — `SOLIDWALL`, stored in capitals.</summary>
        public string PredefinedType { get; }
    }

    /// <summary>
    /// Parses an export-layer table into ClassOf rules.
    ///
    /// <para>Rows without a class travel as the empty class, "nothing to check".</para>
    /// </summary>
    public static class ExportLayers
    {
        /// <summary>Rows in file order; blank lines, marked lines and rows that do not name exactly one
        /// layer are skipped.</summary>
        public static List<ExportLayer> Parse(string text)
        {
            var rows = new List<ExportLayer>();
            // Splitting on '\n' and trimming '\r' accepts both LF and CRLF files. A leading
            // byte-order mark is removed from every line.
            foreach (var raw in text.Split('\n'))
            {
                var line = raw.TrimEnd('\r').TrimStart('\uFEFF');
                // Marked lines are recognised after leading whitespace, so indented ones are
                // skipped too.
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith(StringTable.lJ(), StringComparison.Ordinal))
                {
                    continue;
                }
                var fields = line.Split('\t').Select(f => f.Trim()).ToArray();
                // Exactly one exported layer per row: no path and no list of layers.
                if (fields.Length < 3 || fields[0].Length == 0 || fields[1].Length > 0
                    || fields[0].IndexOf('/') >= 0 || fields[0].IndexOf(':') >= 0)
                {
                    continue;
                }
                long? id = null;
                // The id comes only from the last field, and only when there are more than three
                // fields. A non-numeric last field leaves the id null without dropping the row.
                if (fields.Length > 3 && long.TryParse(fields[fields.Length - 1],
                        NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var parsed))
                {
                    id = parsed;
                }
                // A fourth field of a hyphen and digits is the id rather than a predefined type.
                // For example, "Walls\t\tIfcWall\t-123" gives id -123 and an empty predefined
                // type.
                var standard = fields.Length > 3 && !IsNumber(fields[3]) ? fields[3] : string.Empty;
                rows.Add(new ExportLayer(fields[0], id, fields[2].ToUpperInvariant(), standard.ToUpperInvariant()));
            }
            return rows;
        }

        /// <summary>Rules in the table's order, one per layer; `categoryOf` gives the CAD prefix a layer
        /// maps from.</summary>
        public static List<CadClassRule> Rules(IEnumerable<ExportLayer> layers, CadMapping table,
            Func<ExportLayer, string> categoryOf)
        {
            var rules = new List<CadClassRule>();
            foreach (var layer in layers)
            {
                // A layer whose category gives no prefix produces no rule at all, not even an
                // empty one.
                var prefix = categoryOf(layer);
                if (prefix == null || prefix.Length == 0)
                {
                    continue;
                }
                var matched = table.ClassOf(prefix);
                if (layer.IfcClass.Length == 0)
                {
                    // An unresolved row: a layer by that name, nothing to check.
                    rules.Add(new CadClassRule(prefix, string.Empty, string.Empty, string.Empty, false, null));
                    continue;
                }
                // The table's type class is only trusted when its class matches the layer's
                // exactly. Otherwise the type class is built by appending the StringTable suffix
                // to the layer's class.
                var typeClass = matched != null && matched.IfcClass == layer.IfcClass
                    ? matched.TypeClass
                    : layer.IfcClass + StringTable.Mc();
                // The layer's own predefined type wins; the table's is only used when the classes
                // agree.
                var predefined = layer.PredefinedType.Length > 0
                    ? layer.PredefinedType
                    : matched != null && matched.IfcClass == layer.IfcClass ? matched.PredefinedType : string.Empty;
                rules.Add(new CadClassRule(prefix, layer.IfcClass, typeClass, predefined, false, null));
            }
            return rules;
        }

        /// <summary>True for a hyphen followed by digits only.</summary>
        private static bool IsNumber(string s)
        {
            // A lone "-" is false because at least one digit must follow it.
            return s.Length > 1 && s[0] == '-' && s.Skip(1).All(char.IsDigit);
        }
    }
}
