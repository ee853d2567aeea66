using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Resources;

namespace Caltania.Bim.Tep
{
    /// <summary>A TEP file as given (the values declared in it), read against the TEP schema.</summary>
    public sealed class TepDeclared
    {
        private TepDeclared(XmlRead read)
        {
            Read = read;
        }

        public XmlRead Read { get; }

        public static TepDeclared Of(byte[] bytes)
        {
            return new TepDeclared(XmlRead.Of(bytes, StringTable.TepSchemaResource(), StringTable.TepRootName()));
        }

        /// <summary>The non-empty texts at an indicator's path (<c>element</c> or <c>list/item</c>) under the root.</summary>
        public IReadOnlyList<string> Values(string xml)
        {
            XElement? root = Read.Document?.Root;
            if (root == null) return Array.Empty<string>();
            string[] path = xml.Split('/');
            return root.Elements().Where(e => e.Name.LocalName == path[0])
                .SelectMany(e => path.Length == 1 ? new[] { e } : e.Elements().Where(c => c.Name.LocalName == path[1]))
                .Select(e => e.Value.Trim())
                .Where(s => s.Length > 0)
                .ToList();
        }
    }
}
