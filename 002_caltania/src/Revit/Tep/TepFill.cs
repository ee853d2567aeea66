/*
 * Builds the XML bytes of the TEP document from an indicator definition and models. The root is
 * either a copy of a declared document whose root name matches, or a new element. Each indicator's
 * report from TepReport.ComputeIndicator is written into the root element at the path in
 * indicator.Xml, and one TepFillItem records the status and any differing earlier value. Children
 * are then reordered to follow the schema's element order and serialized. The bytes are validated
 * against the schema through XmlRead, and the result carries bytes, validity, problems and items
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Resources;

namespace Caltania.Bim.Tep
{
    public static class TepFill
    {
        private const string SchemaPath = "tep/ru/agr-teo.xsd";

        public static TepFillResult Write(TepDefinition definition, IReadOnlyList<TepModel> models,
            byte[]? declared)
        {
            // A null definition throws, but null models are treated as an empty list.
            if (definition == null) throw new ArgumentNullException(StringTable.DefinitionParameterName());
            if (models == null) models = Array.Empty<TepModel>();

            IReadOnlyList<string> declaredOrder = LoadAllowedNames();

            XElement root;
            bool preservedDeclared = false;
            if (declared != null && declared.Length > 0)
            {
                // XElement's copy constructor deep-copies the declared root, so edits never touch
                // the parsed source; any other root name starts a fresh document.
                XElement? existing = TepDeclared.Of(declared).Read.Document?.Root;
                if (existing != null && existing.Name.LocalName == StringTable.TepRootName())
                {
                    root = new XElement(existing);
                    preservedDeclared = true;
                }
                else
                {
                    root = new XElement(StringTable.TepRootName());
                }
            }
            else
            {
                root = new XElement(StringTable.TepRootName());
            }

            // New elements take the root's namespace so they match elements already in a declared
            // document.
            XNamespace nsWarm = root.Name.Namespace;

            List<TepFillItem> items = new List<TepFillItem>();
            foreach (TepIndicator indicator in definition.Indicators)
            {
                TepReport.IndicatorResult report = TepReport.ComputeIndicator(definition, indicator, models);
                string[] path = indicator.Xml.Split('/');
                // Matching is by local name only, among direct children, and only the first match
                // is read or replaced.
                XElement? existing0 = root.Elements().FirstOrDefault(e => e.Name.LocalName == path[0]);
                string present = existing0 == null ? StringTable.Empty() : ReadPresentValue(existing0, path);

                if (indicator.Kind == StringTable.ListKind())
                {
                    // A list is written only when there are names and the path has exactly two
                    // segments, e.g. "A/B" with names x, y gives A holding B=x and B=y. An earlier
                    // value is reported only when it differs from the joined names.
                    if (report.Names.Count > 0 && path.Length == 2)
                    {
                        XElement list = new XElement(nsWarm + path[0],
                            report.Names.Select(v => new XElement(nsWarm + path[1], v)));
                        ReplaceOrAdd(root, existing0, list);
                        string value = string.Join(StringTable.ListSeparator(), report.Names);
                        items.Add(new TepFillItem(indicator.Id, indicator.Xml, StringTable.FilledStatus(), value,
                            present.Length > 0 && present != value ? present : StringTable.Empty()));
                    }
                    else
                    {
                        // Nothing is written here, so any existing element is left as it was.
                        items.Add(new TepFillItem(indicator.Id, indicator.Xml,
                            present.Length > 0 ? StringTable.KeptStatus() : StringTable.MissingStatus(), present, StringTable.Empty()));
                    }
                }
                else
                {
                    double? v = report.Total;
                    // No total gives Kept or Missing depending on whether a value is already
                    // present. A fallback total gives Fallback, missing inputs give Partial, and
                    // otherwise the status is Filled.
                    string status = v == null
                        ? (present.Length > 0 ? StringTable.KeptStatus() : StringTable.MissingStatus())
                        : (report.UsedFallback
                            ? StringTable.FallbackStatus()
                            : report.MissingCount > 0 ? StringTable.PartialStatus() : StringTable.FilledStatus());
                    // Only Filled values are written; every other status keeps the existing
                    // element untouched.
                    if (status != StringTable.FilledStatus())
                    {
                        items.Add(new TepFillItem(indicator.Id, indicator.Xml, status, present, StringTable.Empty()));
                        continue;
                    }
                    // Reaching this line implies status Filled, which requires a non-null total,
                    // so v!.Value cannot fail.
                    string value = FormatNumber(v!.Value, indicator.Digits);
                    ReplaceOrAdd(root, existing0, new XElement(nsWarm + path[0], value));
                    items.Add(new TepFillItem(indicator.Id, indicator.Xml, StringTable.FilledStatus(), value,
                        present.Length > 0 && !NumbersEqual(present, value) ? present : StringTable.Empty()));
                }
            }

            SortChildren(root, declaredOrder);
            byte[] bytes = Serialize(root);

            XmlRead read = XmlRead.Of(bytes, StringTable.TepSchemaResource(), StringTable.TepRootName());
            return new TepFillResult(bytes, read.Valid, read.Problems, preservedDeclared, items);
        }

        private static string ReadPresentValue(XElement element, string[] path)
        {
            if (path.Length == 1) return element.Value.Trim();
            return string.Join(StringTable.ListSeparator(),
                element.Elements().Where(e => e.Name.LocalName == path[1])
                    .Select(e => e.Value.Trim())
                    .Where(s => s.Length > 0));
        }

        private static void ReplaceOrAdd(XElement parent, XElement? existing, XElement created)
        {
            if (existing == null) parent.Add(created);
            else existing.ReplaceWith(created);
        }

        private static bool NumbersEqual(string left, string right)
        {
            // Only the left side has commas turned into dots, since the right side is always
            // produced by FormatNumber in invariant culture. Unparseable text counts as unequal.
            return double.TryParse(left.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out double a)
                && double.TryParse(right, NumberStyles.Float, CultureInfo.InvariantCulture, out double b)
                && Math.Abs(a - b) < 1e-9;
        }

        internal static string FormatNumber(double value, int digits)
        {
            // Digits of 0 or less round to a whole number away from zero, e.g. 2.5 gives 3. The
            // cast to decimal throws OverflowException for NaN, infinity or values beyond decimal
            // range.
            if (digits <= 0) return Math.Round((decimal)value, 0, MidpointRounding.AwayFromZero).ToString(StringTable.IntegerFormat(), CultureInfo.InvariantCulture);
            decimal rounded = Math.Round((decimal)value, digits, MidpointRounding.AwayFromZero);
            // One '#' is appended per digit, so digits = 2 adds two optional decimal places.
            string text = rounded.ToString(StringTable.DecimalFormatPrefix() + new string('#', digits), CultureInfo.InvariantCulture);
            return text == StringTable.ZeroVariantText() ? StringTable.IntegerFormat() : text;
        }

        private static void SortChildren(XElement parent, IReadOnlyList<string> order)
        {
            List<XElement> children = parent.Elements().ToList();
            // The sort is stable: children named in the schema go in schema order, and unknown
            // names follow in their original order. For example, order [A, B] and children [X, B,
            // A] give [A, B, X].
            List<XElement> ordered = children
                .Select((e, i) => (e, i, r: OrderIndex(order, e.Name.LocalName)))
                .OrderBy(c => c.r >= 0 ? c.r : int.MaxValue)
                .ThenBy(c => c.i)
                .Select(c => c.e)
                .ToList();
            // Leaving an unchanged order alone avoids the removal below, which would also drop
            // non-element nodes.
            if (ordered.SequenceEqual(children)) return;

            foreach (XElement child in children) child.Remove();
            // All remaining direct nodes, such as text or comments, are removed too, so after a
            // reorder the root holds only elements.
            foreach (XNode node in parent.Nodes().ToList()) node.Remove();
            parent.Add(ordered);
        }

        private static int OrderIndex(IReadOnlyList<string> order, string name)
        {
            // Linear search returning the first position, or -1 when the name is not in the schema
            // list.
            for (int i = 0; i < order.Count; i++)
            {
                if (order[i] == name) return i;
            }
            return -1;
        }

        internal static IReadOnlyList<string> LoadAllowedNames()
        {
            XNamespace ns = StringTable.XmlSchemaNamespace();
            using (MemoryStream stream = new MemoryStream(TepDefinition.ReadResourceBytes(StringTable.TepSchemaResource())))
            {
                // DTDs are prohibited and no resolver is set, so parsing the embedded schema never
                // fetches external resources.
                XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                using (XmlReader reader = XmlReader.Create(stream, settings))
                {
                    XDocument document = XDocument.Load(reader);
                    XElement rootElement = document.Root?
                        .Elements(ns + StringTable.SchemaElementName())
                        .FirstOrDefault(e => (string?)e.Attribute(StringTable.NameAttribute()) == StringTable.TepRootName())
                        ?? throw new InvalidOperationException(StringTable.RootElementNotFound());
                    // All nested element declarations are collected in document order, including
                    // list item names. A name declared twice is ranked by its first position in
                    // OrderIndex.
                    return rootElement.Descendants(ns + StringTable.SchemaElementName())
                        .Select(e => (string?)e.Attribute(StringTable.NameAttribute()) ?? StringTable.Empty())
                        .Where(s => s.Length > 0)
                        .ToList();
                }
            }
        }

        private static byte[] Serialize(XElement root)
        {
            // Whitespace-only text is stripped first so the writer can indent a declared document
            // afresh instead of keeping its old layout.
            RemoveIndentWhitespace(root);
            XmlWriterSettings settings = new XmlWriterSettings
            {
                Encoding = new UTF8Encoding(false),
                Indent = true,
                IndentChars = StringTable.IndentChars(),
                NewLineChars = StringTable.NewLine(),
                NewLineHandling = NewLineHandling.Replace,
                OmitXmlDeclaration = true
            };
            using (MemoryStream memory = new MemoryStream())
            {
                // The declaration is written by hand because OmitXmlDeclaration is set on the
                // writer.
                byte[] declaration = Encoding.UTF8.GetBytes(StringTable.XmlDeclaration());
                memory.Write(declaration, 0, declaration.Length);
                using (XmlWriter writer = XmlWriter.Create(memory, settings))
                {
                    root.WriteTo(writer);
                }
                // The trailing newline is written after the using block disposes the writer, which
                // flushes it. CloseOutput defaults to false, so the stream is still open.
                memory.WriteByte(10);
                return memory.ToArray();
            }
        }

        private static void RemoveIndentWhitespace(XElement element)
        {
            // Only whitespace between child elements is removed; text inside leaf elements is
            // kept. ToList materialises the matches before removal, since the tree cannot change
            // during enumeration.
            foreach (XText text in element.DescendantNodes().OfType<XText>()
                .Where(t => t.Parent != null && t.Parent.HasElements && string.IsNullOrWhiteSpace(t.Value))
                .ToList())
                text.Remove();
        }
    }
}
