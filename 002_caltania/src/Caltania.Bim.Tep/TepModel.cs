/*
 * Builds a flat model from a ModelView by sorting its elements into three lists: zones and storeys
 * become simple records, space types become range records, and spaces or other non-type elements
 * with a long name become item records. Read makes two passes over the elements. The first
 * collects zone and storey keys, and the second uses them to link each item record to its
 * container. Text and numbers come from element attributes or from property sets named by a
 * TepDefinition, and numbers go through a UnitResolver built from the same view.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Caltania.Bim.Ids.Checking;
using Caltania.Bim.Ids.V1;
using CompilerFeatures;

namespace Caltania.Bim.Tep
{
    /// <summary>
    /// Instances come only from Read, because the constructor is private; Read fills the lists,
    /// which other code in the assembly can reach through the internal properties.
    /// </summary>
    public sealed class TepModel
    {
        private readonly string file;

        private readonly string schema;

        private readonly List<TepItemRecord> _zoned = new List<TepItemRecord>();

        /// <summary>
        /// Holds both zone and storey records, so StoreyCount counts zones too: a view with two
        /// storeys and one zone gives 3.
        /// </summary>
        private readonly List<TepSimpleRecord> _storeys = new List<TepSimpleRecord>();

        private readonly List<TepRangeRecord> _spaceSchedules = new List<TepRangeRecord>();

        private TepModel(string path, string ifcSchema)
        {
            file = path;
            schema = ifcSchema;
        }

        public string File => file;

        /// <summary>IFC schema reported by the model view.</summary>
        public string Schema => schema;

        internal List<TepItemRecord> Zones => _zoned;

        internal List<TepSimpleRecord> Storeys => _storeys;

        internal List<TepRangeRecord> TypeGroups => _spaceSchedules;

        public int ZonedCount => Zones.Count;

        public int StoreyCount => Storeys.Count;

        public static TepModel Read(ModelView view, string file, TepDefinition definition)
        {
            if (view == null)
            {
                throw new ArgumentNullException(nameof(view));
            }

            if (definition == null)
            {
                throw new ArgumentNullException(nameof(definition));
            }

            // A null file becomes an empty string, so File never returns null.
            TepModel model = new TepModel(file ?? string.Empty, view.IfcSchema);
            UnitResolver units = new UnitResolver(view);
            // Keys must match exactly, case included, when Container looks them up.
            HashSet<string> zoneKeys = new HashSet<string>(StringComparer.Ordinal);

            // This pass must finish before the second starts, so an element can find a zone or
            // storey that appears later in the element order.
            foreach (ElementView element in view.Elements)
            {
                if (element.IfcClass == "IFCZONE" || element.IfcClass == "IFCBUILDINGSTOREY")
                {
                    _ = zoneKeys.Add(element.Key);
                }
            }

            foreach (ElementView element in view.Elements)
            {
                // Type objects are dropped here, except space types, which become the schedule
                // type groups below.
                if (element.IsTypeObject && element.IfcClass != "IFCSPACETYPE")
                {
                    continue;
                }

                switch (element.IfcClass)
                {
                // For a zone, Weight holds the GrossArea attribute; for a storey it holds
                // Elevation, so Weight means different things within one list.
                case "IFCZONE":
                    model.Storeys.Add(new TepSimpleRecord
                    {
                        Name = element.Key,
                        Code = Text(element, "Name"),
                        Weight = Number(element, "GrossArea", units),
                    });

                    continue;
                case "IFCBUILDINGSTOREY":
                    model.Storeys.Add(new TepSimpleRecord
                    {
                        Name = element.Key,
                        Code = Text(element, "Name"),
                        Weight = Number(element, "Elevation", units),
                    });

                    continue;
                case "IFCSPACETYPE":
                    model.TypeGroups.Add(new TepRangeRecord
                    {
                        Title = element.Key,
                        Text = Text(element, definition.Names("TEP.SpaceScheduleTypeName")),
                        Amount = Number(element, definition.Names("TEP.SpaceScheduleTypeInfo"), Array.Empty<(string PropertySet, string Property)>(), units),
                        Tag = Text(element, definition.Names("TEP.SpaceScheduleTypeTag")),
                    });

                    continue;
                }

                // This is empty when no ContainedIn or Aggregates relation points at a zone or
                // storey.
                string containerKey = Container(element, zoneKeys);
                string longName = Text(element, definition.Names("TEP.SpaceLongNameProperty"));
                // Spaces are always kept, even with an empty long name; any other element is kept
                // only if it has a non-empty long name.
                if (longName.Length == 0 && element.IfcClass != "IFCSPACE")
                {
                    continue;
                }

                // Minimum takes the area and Maximum the height. Each first tries the definition's
                // names and then its fallback property-set and property pairs, and is null if
                // neither gives a number.
                model.Zones.Add(new TepItemRecord
                {
                    Name = element.Key,
                    Code = element.LocalId,
                    Kind = element.IfcClass,
                    Unit = longName,
                    Minimum = Number(element, definition.Names("TEP.SpaceAreaProperty"), definition.AreaFallback, units),
                    Maximum = Number(element, definition.Names("TEP.SpaceHeightProperty"), definition.HeightFallback, units),
                    Description = Text(element, definition.Names("TEP.SpaceScheduleRemarks")),
                    Category = Text(element, definition.Names("TEP.SpaceScheduleFinish")),
                    Note = containerKey,
                });
            }

            return model;
        }

        /// <summary>
        /// The first matching relation in relation order wins, so an element linked to two zones
        /// records only the first one.
        /// </summary>
        private static string Container(ElementView element, HashSet<string> zoneKeys)
        {
            foreach (RelationView relation in element.Relations)
            {
                if ((relation.Kind == RelationKind.ContainedIn || relation.Kind == RelationKind.Aggregates)
                    && zoneKeys.Contains(relation.TargetKey))
                {
                    return relation.TargetKey;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Reads direct attributes, not property sets. The first Text-kind attribute with the name
        /// is returned trimmed, even if that leaves it empty.
        /// </summary>
        private static string Text(ElementView element, string name)
        {
            foreach (AttributeView attribute in element.Attributes)
            {
                if (attribute.Name == name && attribute.Value.KindCase == ValueView.KindOneofCase.Text)
                {
                    return attribute.Value.Text.Trim();
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Only the first attribute with the name counts. If its kind is not Real or Integer, the
        /// result is null and later attributes are not checked. A blank DataType is treated as
        /// IFCREAL.
        /// </summary>
        private static double? Number(ElementView element, string name, UnitResolver units)
        {
            foreach (AttributeView attribute in element.Attributes)
            {
                if (attribute.Name != name)
                {
                    continue;
                }

                string type = attribute.Value.DataType.Length > 0 ? attribute.Value.DataType : "IFCREAL";
                return Convert(attribute.Value, type, units);
            }

            return null;
        }

        /// <summary>
        /// Name order beats property-set order: for names A and B, an A found in any set wins over
        /// a B found in an earlier set. Only each property's first value is read. Integers are
        /// printed with the invariant culture, other kinds become empty, and blank results are
        /// skipped so the search goes on.
        /// </summary>
        private static string Text(
            ElementView element,
            IReadOnlyList<string> names)
        {
            foreach (string name in names)
            {
                foreach (PropertySetView pset in element.PropertySets)
                {
                    foreach (PropertyView property in pset.Properties)
                    {
                        if (property.Name == name && property.Values.Count > 0)
                        {
                            ValueView value = property.Values[0];
                            string text = value.KindCase == ValueView.KindOneofCase.Text
                                ? value.Text
                                : value.KindCase == ValueView.KindOneofCase.Integer
                                    ? value.Integer.ToString(CultureInfo.InvariantCulture)
                                    : string.Empty;
                            if (text.Trim().Length > 0)
                            {
                                return text.Trim();
                            }
                        }
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// The primary names match a property in any set, but fallback pairs also need the property
        /// set's name to match. Values that cannot be converted are skipped, and the search
        /// continues.
        /// </summary>
        private static double? Number(
            ElementView element,
            IReadOnlyList<string> names,
            IReadOnlyList<(string PropertySet, string Property)> fallback,
            UnitResolver units)
        {
            foreach (string name in names)
            {
                foreach (PropertySetView pset in element.PropertySets)
                {
                    foreach (PropertyView property in pset.Properties)
                    {
                        if (property.Name == name && property.Values.Count > 0)
                        {
                            // The property's own DataType is passed as it is, even when blank;
                            // unlike the attribute overload, it is not defaulted to IFCREAL.
                            double? value = Convert(property.Values[0], property.Values[0].DataType, units);
                            if (value != null)
                            {
                                return value;
                            }
                        }
                    }
                }
            }

            foreach ((string propertySetName, string propertyName) in fallback)
            {
                foreach (PropertySetView pset in element.PropertySets)
                {
                    if (pset.Name != propertySetName)
                    {
                        continue;
                    }

                    foreach (PropertyView property in pset.Properties)
                    {
                        if (property.Name == propertyName && property.Values.Count > 0)
                        {
                            double? value = Convert(property.Values[0], property.Values[0].DataType, units);
                            if (value != null)
                            {
                                return value;
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Only Real and Integer values are converted through the resolver, together with their
        /// data type and unit. Every other kind gives null, which makes the callers move on to the
        /// next candidate.
        /// </summary>
        private static double? Convert(ValueView value, string dataType, UnitResolver units)
        {
            switch (value.KindCase)
            {
            case ValueView.KindOneofCase.Real:
                return units.ToSi(value.Real, dataType, value.Unit);
            case ValueView.KindOneofCase.Integer:
                return units.ToSi(value.Integer, dataType, value.Unit);
            default:
                return null;
            }
        }
    }
}
