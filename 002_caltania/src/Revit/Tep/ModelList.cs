using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Caltania.Bim.Tep
{
    /// <summary>The list of the model files handed in: one row per child of the root, its fields in attributes
    /// (<c>position</c>, <c>name</c>, <c>identifier</c>, <c>description</c>, <c>containers</c>).</summary>
    public sealed class ModelList
    {
        private ModelList(XmlRead read, IReadOnlyList<ListRow> rows)
        {
            Read = read;
            Rows = rows;
        }

        public XmlRead Read { get; }

        public IReadOnlyList<ListRow> Rows { get; }

        public static ModelList Of(byte[] bytes)
        {
            XmlRead read = XmlRead.Of(bytes, null, null);
            IReadOnlyList<ListRow> rows = read.Document?.Root?.Elements().Select(e => new ListRow(
                Field(e, "position"), Field(e, "name"), Field(e, "identifier"), Field(e, "description"), Field(e, "containers"))).ToList()
                ?? (IReadOnlyList<ListRow>)Array.Empty<ListRow>();
            return new ModelList(read, rows);
        }

        private static string Field(XElement row, string name)
        {
            return ((string?)row.Attribute(name) ?? "").Trim();
        }
    }

    /// <summary>One model file of the list.</summary>
    public sealed class ListRow
    {
        internal ListRow(string position, string name, string identifier, string description, string containers)
        {
            Position = position;
            Name = name;
            Identifier = identifier;
            Description = description;
            Containers = containers;
        }

        public string Position { get; }

        public string Name { get; }

        public string Identifier { get; }

        public string Description { get; }

        public string Containers { get; }
    }
}
