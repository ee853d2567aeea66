using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

namespace Caltania.Bim.Tep
{
    /// <summary>An XML file as read: its document (none where it is not well formed), and whether it is valid
    /// against the embedded schema that is named, with its root element, and what is wrong where it is not.</summary>
    public sealed class XmlRead
    {
        private XmlRead(XDocument? document, IReadOnlyList<XmlProblem> problems)
        {
            Document = document;
            Problems = problems;
        }

        public XDocument? Document { get; }

        public bool Valid => Document != null && Problems.Count == 0;

        public IReadOnlyList<XmlProblem> Problems { get; }

        /// <summary>Reads <paramref name="bytes"/>, validating against the embedded schema
        /// <paramref name="schemaResource"/> and checking the root's name where they are given.</summary>
        public static XmlRead Of(byte[] bytes, string? schemaResource, string? rootName)
        {
            List<XmlProblem> problems = new List<XmlProblem>();
            XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            if (schemaResource != null)
            {
                using (MemoryStream schema = new MemoryStream(TepDefinition.ReadResourceBytes(schemaResource)))
                using (XmlReader schemaReader = XmlReader.Create(schema, settings.Clone()))
                {
                    settings.Schemas.Add(null, schemaReader);
                }
                settings.ValidationType = ValidationType.Schema;
                settings.ValidationEventHandler += (sender, e) => problems.Add(new XmlProblem(
                    "invalid", (sender as XmlReader)?.LocalName ?? "", e.Exception?.LineNumber ?? 0, e.Exception?.LinePosition ?? 0));
            }

            XDocument? document = null;
            try
            {
                using (MemoryStream stream = new MemoryStream(bytes ?? Array.Empty<byte>()))
                using (XmlReader reader = XmlReader.Create(stream, settings))
                {
                    document = XDocument.Load(reader, LoadOptions.SetLineInfo);
                }
            }
            catch (XmlException e)
            {
                problems.Add(new XmlProblem("malformed", "", e.LineNumber, e.LinePosition));
            }

            XElement? root = document?.Root;
            if (root != null && rootName != null && root.Name.LocalName != rootName)
            {
                IXmlLineInfo line = root;
                problems.Add(new XmlProblem("root", root.Name.LocalName, line.LineNumber, line.LinePosition));
            }
            return new XmlRead(document, problems);
        }
    }

    /// <summary>One thing wrong with an XML file: its code, the element it is in, and where.</summary>
    public sealed class XmlProblem
    {
        public XmlProblem(string code, string element, int line, int column)
        {
            Code = code;
            Element = element;
            Line = line;
            Column = column;
        }

        public string Code { get; }

        public string Element { get; }

        public int Line { get; }

        public int Column { get; }
    }
}
