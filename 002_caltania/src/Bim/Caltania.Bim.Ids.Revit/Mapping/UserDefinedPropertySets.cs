using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Caltania.Bim.Ids.Cad;

/// <summary>
/// Reads the user's property-set mapping file into property rules. Each <c>PropertySet</c> row names the set, whether
/// it is written on occurrences (<c>Type="I"</c>, the default) or on types (<c>Type="T"</c>), and the IFC classes it is
/// written for; each of its <c>Property</c> rows names the property, its data type and the parameter that gives the
/// value (a name, or a <c>builtin:</c> or <c>guid:</c> source; the property's own name when none is given):
/// <code>
/// &lt;PropertySets&gt;
///   &lt;PropertySet Name="Acme_WallData" Type="I" Classes="IfcWall"&gt;
///     &lt;Property Name="Finish" DataType="Label" Parameter="Acme Finish" /&gt;
///   &lt;/PropertySet&gt;
/// &lt;/PropertySets&gt;
/// </code>
/// A data type is an IFC type name, or its short form: Text, Label, Identifier, Integer, Real, Boolean and Logical name
/// the IFC type of that name, any other word the IFC measure (Length is IfcLengthMeasure).
/// </summary>
public static class UserDefinedPropertySets
{
    private static readonly HashSet<string> PlainTypes = new(StringComparer.OrdinalIgnoreCase)
    {
        "Text", "Label", "Identifier", "Integer", "Real", "Boolean", "Logical",
    };

    public static List<CadPropertyRule> Parse(string text)
    {
        var rules = new List<CadPropertyRule>();
        foreach (var set in XDocument.Parse(text).Descendants("PropertySet"))
        {
            var name = Required(set, "Name");
            var onType = string.Equals((string?)set.Attribute("Type"), "T", StringComparison.OrdinalIgnoreCase);
            var classes = ((string?)set.Attribute("Classes") ?? string.Empty).Split(',')
                .Select(c => c.Trim().ToUpperInvariant()).Where(c => c.Length > 0).ToList();
            foreach (var property in set.Elements("Property"))
            {
                var propertyName = Required(property, "Name");
                var parameter = (string?)property.Attribute("Parameter") is { Length: > 0 } given ? given : propertyName;
                var source = CadSource.TryParse(parameter, out var parsed) ? parsed : new CadSource(CadSourceKind.Name, parameter);
                rules.Add(new CadPropertyRule(name, propertyName, DataType((string?)property.Attribute("DataType") ?? string.Empty),
                    onType ? CadScope.Type : CadScope.Instance, classes, [source], typeFallback: !onType));
            }
        }

        return rules;
    }

    private static string Required(XElement row, string attribute) =>
        (string?)row.Attribute(attribute) is { Length: > 0 } value
            ? value.Trim()
            : throw new FormatException("A " + row.Name.LocalName + " row has no " + attribute + ".");

    private static string DataType(string name)
    {
        name = name.Trim();
        if (name.Length == 0 || name.StartsWith("Ifc", StringComparison.OrdinalIgnoreCase))
            return name.ToUpperInvariant();

        return ("Ifc" + name + (PlainTypes.Contains(name) ? string.Empty : "Measure")).ToUpperInvariant();
    }
}
