/*
 * Checks one element of a building model against one facet of an information requirement and, when
 * asked, builds a short report of what was actually found. CheckFacet picks a checker by the
 * facet's runtime type and returns Match, Mismatch, Empty or Unsupported. GetFoundValue takes that
 * outcome and re-walks the same data to describe the match or the failure. Both paths lean on the
 * shared ModelIndex for type elements, element names, unit conversion and relations, and on the
 * same helpers, so the describe methods stay in step with the check methods. Every report text
 * passes through CreateFoundValue, which caps its length and filters the data type.
 */
#nullable enable
using System;
using System.Linq;
using Resources;

namespace App.Xml;

/// <summary>
/// Holds no per-call state apart from the model index, so one instance can check many facet and
/// element pairs one after another.
/// </summary>
internal sealed class IdsValidator {
    /// <summary>
    /// Supplies the type element of an element, its name, a schema flag, unit conversion to SI, and
    /// the relation lookups used by the part-of checks.
    /// </summary>
    private ModelIndex modelIndex;
    private const int MaxDepth = 64;
    public const int MaxValueLength = 256;
    public IdsValidator(ModelIndex modelIndex) {
        this.modelIndex = modelIndex;
    }
    /// <summary>
    /// Tries the facet kinds in a fixed order and runs the checker of the first cast that succeeds.
    /// A null facet fails every cast and ends as Unsupported, as does any facet class not listed
    /// here.
    /// </summary>
    public Caltania.Bim.Ids.V1.RequirementOutcome CheckFacet(Caltania.Bim.Ids.IdsFacet facet, Caltania.Bim.Ids.V1.ElementView element) {
        Caltania.Bim.Ids.V1.RequirementOutcome outcome;
        Caltania.Bim.Ids.IdsEntityFacet? entityFacet = facet as Caltania.Bim.Ids.IdsEntityFacet;
        if (entityFacet != null) {
            outcome = this.CheckEntity(entityFacet, element);
        } else {
            Caltania.Bim.Ids.IdsAttributeFacet? attributeFacet = facet as Caltania.Bim.Ids.IdsAttributeFacet;
            if (attributeFacet != null) {
                outcome = this.CheckAttribute(attributeFacet, element);
            } else {
                Caltania.Bim.Ids.IdsPropertyFacet? propertyFacet = facet as Caltania.Bim.Ids.IdsPropertyFacet;
                if (propertyFacet != null) {
                    outcome = this.CheckProperty(propertyFacet, element);
                } else {
                    Caltania.Bim.Ids.IdsClassificationFacet? classificationFacet = facet as Caltania.Bim.Ids.IdsClassificationFacet;
                    if (classificationFacet != null) {
                        outcome = this.CheckClassification(classificationFacet, element);
                    } else {
                        Caltania.Bim.Ids.IdsMaterialFacet? materialFacet = facet as Caltania.Bim.Ids.IdsMaterialFacet;
                        if (materialFacet != null) {
                            outcome = this.CheckMaterial(materialFacet, element);
                        } else {
                            Caltania.Bim.Ids.IdsPartOfFacet? partOfFacet = facet as Caltania.Bim.Ids.IdsPartOfFacet;
                            if (partOfFacet != null) {
                                outcome = this.CheckPartOf(partOfFacet, element);
                            } else {
                                // Unsupported is the only outcome for which GetFoundValue later
                                // returns null.
                                outcome = Caltania.Bim.Ids.V1.RequirementOutcome.Unsupported;
                            }
                        }
                    }
                }
            }
        }
        return outcome;
    }
    /// <summary>
    /// An entity facet never yields Empty: the element always has a class, so it either matches or
    /// it does not.
    /// </summary>
    private Caltania.Bim.Ids.V1.RequirementOutcome CheckEntity(Caltania.Bim.Ids.IdsEntityFacet facet, Caltania.Bim.Ids.V1.ElementView element) {
        if (!this.MatchesEntity(facet, element))
            return Caltania.Bim.Ids.V1.RequirementOutcome.Mismatch;
        return Caltania.Bim.Ids.V1.RequirementOutcome.Match;
    }
    /// <summary>
    /// First matches the class name. Under the default schema it can also match through the
    /// element's type element. When the facet sets a predefined type, that is then compared with
    /// the name the index returns for the element.
    /// </summary>
    private bool MatchesEntity(Caltania.Bim.Ids.IdsEntityFacet facet, Caltania.Bim.Ids.V1.ElementView element) {
        bool matches = IdsMatcher.MatchesText(facet.Name, element.IfcClass);
        // The type element's class has its suffix stripped before comparison, so the facet's name
        // can be satisfied by the type element's class once that suffix is gone.
        if (!matches && this.modelIndex.IsDefaultSchema) {
            Caltania.Bim.Ids.V1.ElementView? typeElement = this.modelIndex.FindTypeElement(element);
            if (typeElement != null) {
                matches = IdsMatcher.MatchesText(facet.Name, StripTypeSuffix(typeElement.IfcClass));
            }
        }
        if (!matches)
            return false;
        // With no predefined type in the facet, a class match alone is enough.
        if (facet.PredefinedType == null)
            return true;
        Caltania.Bim.Ids.IdsSimpleValue? simpleValue = facet.PredefinedType as Caltania.Bim.Ids.IdsSimpleValue;
        // A simple value equal to this table string is not compared as text. The element passes
        // only when the index reports that it has no name.
        if (simpleValue != null && simpleValue.Text == StringTable.ResourceString1854())
            return this.modelIndex.HasNoName(element);
        // When the index returns no name, the predefined-type check fails rather than being
        // skipped.
        string? predefinedType = this.modelIndex.GetElementName(element);
        return predefinedType != null && IdsMatcher.MatchesText(facet.PredefinedType, predefinedType);
    }
    /// <summary>
    /// Drops the last four characters when the name ends with the first table string, then the last
    /// five when it ends with the second. Both tests are ordinal and run one after the other, so
    /// one name can lose both endings.
    /// </summary>
    private static string StripTypeSuffix(string ifcClass) {
        string name = ifcClass;
        if (name.EndsWith(StringTable.ResourceString1253(), System.StringComparison.Ordinal))
            name = name.Substring(0, name.Length - 4);
        if (name.EndsWith(StringTable.ResourceString1855(), System.StringComparison.Ordinal))
            name = name.Substring(0, name.Length - 5);
        return name;
    }
    /// <summary>
    /// Returns Empty when no attribute with a non-null value has a matching name. It returns
    /// Mismatch when every match is empty. Otherwise it returns Match only if every non-empty value
    /// converts to a scalar and satisfies the facet's value.
    /// </summary>
    private Caltania.Bim.Ids.V1.RequirementOutcome CheckAttribute(Caltania.Bim.Ids.IdsAttributeFacet facet, Caltania.Bim.Ids.V1.ElementView element) {
        bool found = false;
        System.Collections.Generic.List<Caltania.Bim.Ids.V1.ValueView> values = new System.Collections.Generic.List<Caltania.Bim.Ids.V1.ValueView>();
        foreach (Caltania.Bim.Ids.V1.AttributeView attribute in element.Attributes) {
            // An attribute whose Value is null is treated as absent, while an empty value still
            // counts as found. That is what separates Empty from Mismatch below.
            if (attribute.Value != null && IdsMatcher.MatchesText(facet.Name, attribute.Name)) {
                found = true;
                if (!IsEmptyValue(attribute.Value))
                    values.Add(attribute.Value);
            }
        }
        if (!found)
            return Caltania.Bim.Ids.V1.RequirementOutcome.Empty;
        // Example: two matching attributes, one with empty text and one Unknown, leave values
        // empty, so the result is Mismatch and not Empty.
        if (values.Count == 0)
            return Caltania.Bim.Ids.V1.RequirementOutcome.Mismatch;
        if (facet.Value == null)
            return Caltania.Bim.Ids.V1.RequirementOutcome.Match;
        // The facet's value must hold for all non-empty matches. A single value that cannot be
        // made into a scalar, such as an Items list, fails the whole facet.
        foreach (Caltania.Bim.Ids.V1.ValueView value in values) {
            ScalarValue scalar;
            if (!this.TryGetScalar(value, out scalar) || !IdsMatcher.MatchesValue(facet.Value, ref scalar))
                return Caltania.Bim.Ids.V1.RequirementOutcome.Mismatch;
        }
        return Caltania.Bim.Ids.V1.RequirementOutcome.Match;
    }
    /// <summary>
    /// Empty text, Unknown, an Items list with no entries and an unset oneof all count as empty.
    /// Numbers, booleans and every other kind fall through to false.
    /// </summary>
    private static bool IsEmptyValue(Caltania.Bim.Ids.V1.ValueView value) {
        switch (value.KindCase) {
            case Caltania.Bim.Ids.V1.ValueView.KindOneofCase.Text:
                return value.Text.Length == 0;
            case Caltania.Bim.Ids.V1.ValueView.KindOneofCase.Unknown:
                return true;
            case Caltania.Bim.Ids.V1.ValueView.KindOneofCase.Items:
                return value.Items.Items.Count == 0;
            case Caltania.Bim.Ids.V1.ValueView.KindOneofCase.None:
                return true;
        }
        return false;
    }
    /// <summary>
    /// Builds the comparable form of a value. Reals are always converted to SI through the model's
    /// units. Integers are converted only when their data type has a unit and otherwise stay
    /// integers. Text and booleans are copied across.
    /// </summary>
    private bool TryGetScalar(Caltania.Bim.Ids.V1.ValueView value, out ScalarValue scalar) {
        switch (value.KindCase) {
            case Caltania.Bim.Ids.V1.ValueView.KindOneofCase.Text:
                scalar = ScalarValue.FromText(value.Text);
                return true;
            case Caltania.Bim.Ids.V1.ValueView.KindOneofCase.Real:
                scalar = ScalarValue.FromNumber(this.modelIndex.Units.ToSi(value.Real, value.DataType, value.Unit));
                return true;
            case Caltania.Bim.Ids.V1.ValueView.KindOneofCase.Integer:
                // Example: an integer 3 with a data type that HasUnit accepts becomes a converted
                // number, while a plain count of 3 stays the integer 3, so an integer bound in the
                // facet compares against the raw count.
                scalar = Caltania.Bim.Ids.Checking.UnitResolver.HasUnit(value.DataType) ? ScalarValue.FromNumber(this.modelIndex.Units.ToSi(value.Integer, value.DataType, value.Unit)) : ScalarValue.FromInteger(value.Integer);
                return true;
            case Caltania.Bim.Ids.V1.ValueView.KindOneofCase.Boolean:
                scalar = ScalarValue.FromBoolean(value.Boolean);
                return true;
        }
        // Items, Unknown, unset and any other kinds fail here. Callers treat that as not
        // comparable or simply drop the value.
        scalar = default;
        return false;
    }
    /// <summary>
    /// Looks through the merged property sets of the element and its type. For each set whose name
    /// matches, every matching property that has a value must pass MatchesProperty.
    /// </summary>
    private Caltania.Bim.Ids.V1.RequirementOutcome CheckProperty(Caltania.Bim.Ids.IdsPropertyFacet facet, Caltania.Bim.Ids.V1.ElementView element) {
        System.Collections.Generic.List<PropertySetGroup> groups = this.CollectPropertySets(element);
        bool setFound = false;
        foreach (PropertySetGroup group in groups) {
            if (IdsMatcher.MatchesText(facet.PropertySet, group.GetName())) {
                setFound = true;
                bool valueFound = false;
                foreach (Caltania.Bim.Ids.V1.PropertyView property in group.GetProperties()) {
                    if (IdsMatcher.MatchesText(facet.BaseName, property.Name) && HasValue(property)) {
                        valueFound = true;
                        if (!this.MatchesProperty(facet, property, null))
                            return Caltania.Bim.Ids.V1.RequirementOutcome.Mismatch;
                    }
                }
                // A matching set with no valued matching property ends the check at once as Empty,
                // before any later set is looked at.
                if (!valueFound)
                    return Caltania.Bim.Ids.V1.RequirementOutcome.Empty;
            }
        }
        // Match needs at least one matching set, and every matching set must have held a passing
        // value.
        if (!setFound)
            return Caltania.Bim.Ids.V1.RequirementOutcome.Empty;
        return Caltania.Bim.Ids.V1.RequirementOutcome.Match;
    }
    /// <summary>
    /// Merges property sets by exact name. Properties are also merged by exact name within a set,
    /// so a property the element defines replaces the one the type defines.
    /// </summary>
    private System.Collections.Generic.List<PropertySetGroup> CollectPropertySets(Caltania.Bim.Ids.V1.ElementView element) {
        System.Collections.Generic.List<PropertySetGroup> groups = new System.Collections.Generic.List<PropertySetGroup>();
        Caltania.Bim.Ids.V1.ElementView? typeElement = this.modelIndex.FindTypeElement(element);
        if (typeElement != null) {
            // The type's sets go in first so that the element's own sets, merged afterwards,
            // overwrite any property with the same name.
            foreach (Caltania.Bim.Ids.V1.PropertySetView typeSet in typeElement.PropertySets) Merge(typeSet);
        }
        foreach (Caltania.Bim.Ids.V1.PropertySetView elementSet in element.PropertySets) Merge(elementSet);
        return groups;

        // Example: the type gives set S with X=1 and Y=2, and the element gives S with Y=5. The
        // result is one group S holding X=1 and Y=5, with Y kept in its first position.
        void Merge(Caltania.Bim.Ids.V1.PropertySetView propertySet) {
            PropertySetGroup? group = groups.Find(existing => string.Equals(existing.GetName(), propertySet.Name, System.StringComparison.Ordinal));
            if (group == null) {
                group = new PropertySetGroup(propertySet.Name);
                groups.Add(group);
            }
            foreach (var property in propertySet.Properties) {
                // Replacing at the found index keeps the original order of properties while
                // letting the later source win.
                int index = group.GetProperties().FindIndex(existing => string.Equals(existing.Name, property.Name, System.StringComparison.Ordinal));
                if (index >= 0)
                    group.GetProperties()[index] = property;
                else
                    group.GetProperties().Add(property);
            }
        }
    }
    /// <summary>
    /// Decides whether a property counts as present for the property checks. Single, quantity and
    /// predefined kinds need a non-empty first value. Enumerated and list kinds only need at least
    /// one entry. Bounded, table and complex kinds always count, and kinds not listed,
    /// ReferenceValue among them, never do.
    /// </summary>
    private static bool HasValue(Caltania.Bim.Ids.V1.PropertyView property) {
        switch (property.Kind) {
            case Caltania.Bim.Ids.V1.PropertyKind.SingleValue:
                return property.Values.Count > 0 && !IsEmptyValue(property.Values[0]);
            case Caltania.Bim.Ids.V1.PropertyKind.Quantity:
            case Caltania.Bim.Ids.V1.PropertyKind.Predefined:
                return property.Values.Count > 0 && !IsEmptyValue(property.Values[0]);
            case Caltania.Bim.Ids.V1.PropertyKind.EnumeratedValue:
            case Caltania.Bim.Ids.V1.PropertyKind.ListValue:
                return property.Values.Count > 0;
            case Caltania.Bim.Ids.V1.PropertyKind.BoundedValue:
            case Caltania.Bim.Ids.V1.PropertyKind.TableValue:
            case Caltania.Bim.Ids.V1.PropertyKind.Complex:
            case Caltania.Bim.Ids.V1.PropertyKind.ComplexQuantity:
                return true;
        }
        return false;
    }
    /// <summary>
    /// Turns the property into one or more scalars according to its kind, checks the facet's data
    /// type against it, then tests the facet's value. When why is given, each failure path passes
    /// the found kind, values and type to SetFoundIfEmpty so DescribeProperty can read them back
    /// from the context. Callers reach this only after HasValue passed, which is what makes
    /// Values[0] safe for the single and list kinds.
    /// </summary>
    private bool MatchesProperty(Caltania.Bim.Ids.IdsPropertyFacet facet, Caltania.Bim.Ids.V1.PropertyView property, FailureContext? why) {
        System.Collections.Generic.List<ScalarValue> scalars = new System.Collections.Generic.List<ScalarValue>();
        // Single kinds must match through their one scalar, while the other kinds pass when any
        // one of their scalars matches.
        bool single = true;
        // Filled only for table values when a context is given, so the failure report lists just
        // the columns whose data type matched.
        System.Collections.Generic.List<Caltania.Bim.Ids.V1.ValueView>? reported = null;
        switch (property.Kind) {
            case Caltania.Bim.Ids.V1.PropertyKind.SingleValue:
            case Caltania.Bim.Ids.V1.PropertyKind.Quantity:
                Caltania.Bim.Ids.V1.ValueView first = property.Values[0];
                // For a quantity, the declared type wins over the value's own data type whenever
                // it is non-empty.
                string dataType = property.Kind == Caltania.Bim.Ids.V1.PropertyKind.Quantity && property.DeclaredType.Length > 0 ? property.DeclaredType : first.DataType;
                if (!DataTypeMatches(facet, dataType))
                    return SlotExtensions.SetFoundIfEmpty(why, Caltania.Bim.Ids.V1.FoundKind.DataType, [first], dataType);
                if (!this.TryGetScalar(first, out ScalarValue firstScalar))
                    return SlotExtensions.SetFoundIfEmpty(why, Caltania.Bim.Ids.V1.FoundKind.NotComparable, [first], dataType);
                scalars.Add(firstScalar);
                break;
            case Caltania.Bim.Ids.V1.PropertyKind.Predefined:
                // A predefined property skips the data type check and only needs a comparable
                // first value.
                if (!this.TryGetScalar(property.Values[0], out ScalarValue predefinedScalar))
                    return SlotExtensions.SetFoundIfEmpty(why, Caltania.Bim.Ids.V1.FoundKind.NotComparable, [property.Values[0]], property.Values[0].DataType);
                scalars.Add(predefinedScalar);
                break;
            case Caltania.Bim.Ids.V1.PropertyKind.EnumeratedValue:
            case Caltania.Bim.Ids.V1.PropertyKind.ListValue:
                single = false;
                // Only the first entry's data type is checked. Entries that fail TryGetScalar are
                // then dropped without failing the property.
                if (!DataTypeMatches(facet, property.Values[0].DataType))
                    return SlotExtensions.SetFoundIfEmpty(why, Caltania.Bim.Ids.V1.FoundKind.DataType, property.Values, property.Values[0].DataType);
                foreach (Caltania.Bim.Ids.V1.ValueView item in property.Values) {
                    if (this.TryGetScalar(item, out ScalarValue itemScalar))
                        scalars.Add(itemScalar);
                }
                break;
            case Caltania.Bim.Ids.V1.PropertyKind.BoundedValue:
                single = false;
                // Bounds are visited in the order upper, lower, set point. The first bound with a
                // set kind supplies the data type that is checked.
                Caltania.Bim.Ids.V1.ValueView?[] bounds = { property.UpperBound, property.LowerBound, property.SetPoint };
                Caltania.Bim.Ids.V1.ValueView? firstBound = null;
                foreach (Caltania.Bim.Ids.V1.ValueView? bound in bounds) {
                    if (bound != null && bound.KindCase != Caltania.Bim.Ids.V1.ValueView.KindOneofCase.None) {
                        if (firstBound == null) firstBound = bound;
                        if (this.TryGetScalar(bound, out ScalarValue boundScalar))
                            scalars.Add(boundScalar);
                    }
                }
                // A bounded value with every bound missing or unset fails as an empty value,
                // reported with no values and no type.
                if (firstBound == null)
                    return SlotExtensions.SetFoundIfEmpty(why, Caltania.Bim.Ids.V1.FoundKind.EmptyValue, System.Array.Empty<Caltania.Bim.Ids.V1.ValueView>(), string.Empty);
                if (!DataTypeMatches(facet, firstBound.DataType))
                    return SlotExtensions.SetFoundIfEmpty(why, Caltania.Bim.Ids.V1.FoundKind.DataType, NonEmptyValues(bounds), firstBound.DataType);
                break;
            case Caltania.Bim.Ids.V1.PropertyKind.TableValue:
                single = false;
                // The defining and defined columns are tried separately. A column that is empty or
                // whose first cell has another data type adds no scalars.
                Google.Protobuf.Collections.RepeatedField<Caltania.Bim.Ids.V1.ValueView>[] columns = { property.DefiningValues, property.DefinedValues };
                foreach (Google.Protobuf.Collections.RepeatedField<Caltania.Bim.Ids.V1.ValueView> column in columns) {
                    if (column.Count == 0 || !DataTypeMatches(facet, column[0].DataType))
                        continue;
                    // The reported list is built only when a context exists, since it is used only
                    // for the failure report.
                    if (why != null) (reported ??= new System.Collections.Generic.List<Caltania.Bim.Ids.V1.ValueView>()).AddRange(column);
                    foreach (Caltania.Bim.Ids.V1.ValueView cell in column) {
                        if (this.TryGetScalar(cell, out ScalarValue cellScalar))
                            scalars.Add(cellScalar);
                    }
                }
                // If no column gave a comparable cell, the failure reports all cells of both
                // columns. The type shown comes from the defining column when it has cells,
                // otherwise from the defined column.
                if (scalars.Count == 0) {
                    Google.Protobuf.Collections.RepeatedField<Caltania.Bim.Ids.V1.ValueView> reportColumn = property.DefiningValues.Count > 0 ? property.DefiningValues : property.DefinedValues;
                    return SlotExtensions.SetFoundIfEmpty(why, Caltania.Bim.Ids.V1.FoundKind.DataType, [.. property.DefiningValues, .. property.DefinedValues], reportColumn.Count > 0 ? reportColumn[0].DataType : string.Empty);
                }
                break;
            default:
                // Complex and complex quantity kinds arrive here because HasValue accepts them.
                // They are reported as not comparable, with a label from DescribeKind.
                return SlotExtensions.SetFoundIfEmpty(why, Caltania.Bim.Ids.V1.FoundKind.NotComparable, System.Array.Empty<Caltania.Bim.Ids.V1.ValueView>(), DescribeKind(property.Kind));
        }
        // Without a value constraint, getting past the data type checks above is enough.
        if (facet.Value == null)
            return true;
        if (single) {
            Caltania.Bim.Ids.IdsValue expected = facet.Value;
            ScalarValue actual = scalars[0];
            // The scalar is copied into a local because MatchesValue takes it by reference.
            return IdsMatcher.MatchesValue(expected, ref actual) || SlotExtensions.SetFoundIfEmpty(why, Caltania.Bim.Ids.V1.FoundKind.Value, ValuesOf(property), DeclaredTypeOf(property));
        }
        // Any single scalar matching is enough. Example: a bounded value with upper 10 and lower 2
        // passes a facet value of 2.
        foreach (ScalarValue candidate in scalars) {
            ScalarValue current = candidate;
            if (IdsMatcher.MatchesValue(facet.Value, ref current))
                return true;
        }
        // When a table reported list was built it is used; otherwise all values of the property
        // are reported.
        return SlotExtensions.SetFoundIfEmpty(why, Caltania.Bim.Ids.V1.FoundKind.Value, reported ?? ValuesOf(property), DeclaredTypeOf(property));
    }
    /// <summary>
    /// An empty facet data type accepts anything, and otherwise the comparison ignores case, so a
    /// facet type in lower case still matches an upper-case value type.
    /// </summary>
    private static bool DataTypeMatches(Caltania.Bim.Ids.IdsPropertyFacet facet, string dataType) => facet.DataType.Length == 0 || string.Equals(facet.DataType, dataType, System.StringComparison.OrdinalIgnoreCase);
    /// <summary>
    /// Returns Empty when neither the element nor its type carries a classification. Otherwise it
    /// returns Match as soon as one classification has an acceptable system and, when the facet
    /// sets a value, a non-empty code that matches.
    /// </summary>
    private Caltania.Bim.Ids.V1.RequirementOutcome CheckClassification(Caltania.Bim.Ids.IdsClassificationFacet facet, Caltania.Bim.Ids.V1.ElementView element) {
        System.Collections.Generic.List<Caltania.Bim.Ids.V1.ClassificationView> classifications = this.CollectClassifications(element);
        if (classifications.Count == 0)
            return Caltania.Bim.Ids.V1.RequirementOutcome.Empty;
        foreach (Caltania.Bim.Ids.V1.ClassificationView classification in classifications) {
            // A classification with no system can only match a facet that names no system.
            if (facet.System == null || classification.HasSystem && IdsMatcher.MatchesText(facet.System, classification.System)) {
                if (facet.Value == null)
                    return Caltania.Bim.Ids.V1.RequirementOutcome.Match;
                foreach (string code in classification.Codes) {
                    if (code.Length > 0 && IdsMatcher.MatchesText(facet.Value, code))
                        return Caltania.Bim.Ids.V1.RequirementOutcome.Match;
                }
            }
        }
        return Caltania.Bim.Ids.V1.RequirementOutcome.Mismatch;
    }
    /// <summary>
    /// Returns the type's classifications that the element does not already override, followed by
    /// the element's own. Example: the type has systems A and B and the element has B, which gives
    /// the type's A then the element's B.
    /// </summary>
    private System.Collections.Generic.List<Caltania.Bim.Ids.V1.ClassificationView> CollectClassifications(Caltania.Bim.Ids.V1.ElementView element) {
        System.Collections.Generic.List<Caltania.Bim.Ids.V1.ClassificationView> own = new System.Collections.Generic.List<Caltania.Bim.Ids.V1.ClassificationView>(element.Classifications);
        Caltania.Bim.Ids.V1.ElementView? typeElement = this.modelIndex.FindTypeElement(element);
        if (typeElement == null || typeElement.Classifications.Count == 0)
            return own;
        System.Collections.Generic.List<Caltania.Bim.Ids.V1.ClassificationView> result = new System.Collections.Generic.List<Caltania.Bim.Ids.V1.ClassificationView>();
        // An element classification overrides an inherited one only when SameClassification finds
        // the same system, not the same code.
        foreach (var inherited in typeElement.Classifications) {
            Predicate<Caltania.Bim.Ids.V1.ClassificationView> sameAsInherited = candidate => SameClassification(candidate, inherited);
            if (!own.Exists(sameAsInherited))
                result.Add(inherited);
        }
        result.AddRange(own);
        return result;
    }
    /// <summary>
    /// Two classifications are the same when both lack a system, or both have one and it is equal
    /// ordinally. Codes play no part.
    /// </summary>
    private static bool SameClassification(Caltania.Bim.Ids.V1.ClassificationView first, Caltania.Bim.Ids.V1.ClassificationView second) => first.HasSystem == second.HasSystem && string.Equals(first.System, second.System, System.StringComparison.Ordinal);
    /// <summary>
    /// Uses the element's own material or, failing that, its type's. With no value constraint,
    /// having any material is a Match.
    /// </summary>
    private Caltania.Bim.Ids.V1.RequirementOutcome CheckMaterial(Caltania.Bim.Ids.IdsMaterialFacet facet, Caltania.Bim.Ids.V1.ElementView element) {
        Caltania.Bim.Ids.V1.MaterialView? material = element.Material ?? this.modelIndex.FindTypeElement(element)?.Material;
        if (material == null)
            return Caltania.Bim.Ids.V1.RequirementOutcome.Empty;
        if (facet.Value == null)
            return Caltania.Bim.Ids.V1.RequirementOutcome.Match;
        // The set name and four texts per part are all candidates. Empty ones are skipped, and the
        // first match wins.
        System.Collections.Generic.List<string> texts = new System.Collections.Generic.List<string> { material.SetName };
        foreach (Caltania.Bim.Ids.V1.MaterialPartView part in material.Parts) {
            texts.AddRange([part.PartName, part.PartCategory, part.MaterialName, part.MaterialCategory]);
        }
        foreach (string text in texts) {
            if (text.Length > 0 && IdsMatcher.MatchesText(facet.Value, text))
                return Caltania.Bim.Ids.V1.RequirementOutcome.Match;
        }
        return Caltania.Bim.Ids.V1.RequirementOutcome.Mismatch;
    }
    /// <summary>
    /// Chooses how to find the parent from the relation string. Two relations walk a chain of
    /// aggregation or nesting. Two others look at only one parent, the group or the nearest
    /// container. The voids relation looks at one parent too. Any other relation walks containment,
    /// falling back to group membership at each step.
    /// </summary>
    private Caltania.Bim.Ids.V1.RequirementOutcome CheckPartOf(Caltania.Bim.Ids.IdsPartOfFacet facet, Caltania.Bim.Ids.V1.ElementView element) {
        string relation = facet.Relation;
        if (relation == StringTable.ResourceString1445())
            return this.CheckPartOfChain(facet, element, child => modelIndex.FindRelated(child, Caltania.Bim.Ids.V1.RelationKind.Aggregates));
        if (relation == StringTable.ResourceString1448())
            return this.CheckPartOfChain(facet, element, child => modelIndex.FindRelated(child, Caltania.Bim.Ids.V1.RelationKind.Nests));
        if (relation == StringTable.ResourceString1446())
            return this.CheckPartOfParent(facet, modelIndex.FindRelated(element, Caltania.Bim.Ids.V1.RelationKind.AssignedToGroup));
        if (relation == StringTable.ResourceString1447())
            return this.CheckPartOfParent(facet, modelIndex.FindNearestContainer(element));
        if (relation == StringTable.ResourceString1449()) {
            // When the element voids nothing directly, the check moves to the element it fills and
            // uses whatever that one voids.
            Caltania.Bim.Ids.V1.ElementView? voided = modelIndex.FindRelated(element, Caltania.Bim.Ids.V1.RelationKind.Voids);
            if (voided == null) {
                Caltania.Bim.Ids.V1.ElementView? filled = modelIndex.FindRelated(element, Caltania.Bim.Ids.V1.RelationKind.Fills);
                if (filled != null) {
                    voided = modelIndex.FindRelated(filled, Caltania.Bim.Ids.V1.RelationKind.Voids);
                }
            }
            return this.CheckPartOfParent(facet, voided);
        }
        return this.CheckPartOfChain(facet, element, child => modelIndex.FindContainer(child) ?? modelIndex.FindRelated(child, Caltania.Bim.Ids.V1.RelationKind.AssignedToGroup));
    }
    /// <summary>
    /// Walks up through parentOf and stops at the first ancestor whose class matches; only that
    /// ancestor's predefined type decides the result. It returns Empty when there is no parent at
    /// all, and Mismatch when no match turns up within 64 steps.
    /// </summary>
    private Caltania.Bim.Ids.V1.RequirementOutcome CheckPartOfChain(Caltania.Bim.Ids.IdsPartOfFacet facet, Caltania.Bim.Ids.V1.ElementView element, Func<Caltania.Bim.Ids.V1.ElementView, Caltania.Bim.Ids.V1.ElementView?> parentOf) {
        Caltania.Bim.Ids.V1.ElementView? current = parentOf(element);
        if (current == null)
            return Caltania.Bim.Ids.V1.RequirementOutcome.Empty;
        // The 64-step cap ends the walk even when the relations form a cycle.
        for (int depth = 0; current != null && depth < 64; current = parentOf(current), depth++) {
            if (IdsMatcher.MatchesText(facet.Entity.Name, current.IfcClass)) {
                if (!this.PredefinedTypeMatches(facet.Entity, current))
                    return Caltania.Bim.Ids.V1.RequirementOutcome.Mismatch;
                return Caltania.Bim.Ids.V1.RequirementOutcome.Match;
            }
        }
        return Caltania.Bim.Ids.V1.RequirementOutcome.Mismatch;
    }
    /// <summary>
    /// Checks one given parent: it is Empty when missing, and needs both the class and the
    /// predefined type to match.
    /// </summary>
    private Caltania.Bim.Ids.V1.RequirementOutcome CheckPartOfParent(Caltania.Bim.Ids.IdsPartOfFacet facet, Caltania.Bim.Ids.V1.ElementView? parent) {
        if (parent == null)
            return Caltania.Bim.Ids.V1.RequirementOutcome.Empty;
        if (!IdsMatcher.MatchesText(facet.Entity.Name, parent.IfcClass) || !this.PredefinedTypeMatches(facet.Entity, parent))
            return Caltania.Bim.Ids.V1.RequirementOutcome.Mismatch;
        return Caltania.Bim.Ids.V1.RequirementOutcome.Match;
    }
    /// <summary>
    /// Shares the predefined-type rule with MatchesEntity but has no special handling for a no-name
    /// value.
    /// </summary>
    private bool PredefinedTypeMatches(Caltania.Bim.Ids.IdsEntityFacet facet, Caltania.Bim.Ids.V1.ElementView element) {
        if (facet.PredefinedType == null)
            return true;
        string? predefinedType = this.modelIndex.GetElementName(element);
        return predefinedType != null && IdsMatcher.MatchesText(facet.PredefinedType, predefinedType);
    }
    /// <summary>
    /// On Match it describes the value that was present. On Empty or Mismatch it describes why the
    /// check failed. For any other outcome there is nothing to report and it returns null.
    /// </summary>
    public Caltania.Bim.Ids.V1.FoundValue? GetFoundValue(Caltania.Bim.Ids.IdsFacet facet, Caltania.Bim.Ids.V1.ElementView element, Caltania.Bim.Ids.V1.RequirementOutcome outcome) {
        if (outcome == Caltania.Bim.Ids.V1.RequirementOutcome.Match)
            return this.DescribeProhibited(facet, element);
        if (outcome != Caltania.Bim.Ids.V1.RequirementOutcome.Empty && outcome != Caltania.Bim.Ids.V1.RequirementOutcome.Mismatch)
            return null;
        switch (facet) {
            case Caltania.Bim.Ids.IdsEntityFacet entityFacet:
                return this.DescribeEntity(entityFacet, element);
            case Caltania.Bim.Ids.IdsAttributeFacet attributeFacet:
                return this.DescribeAttribute(attributeFacet, element, outcome);
            case Caltania.Bim.Ids.IdsPropertyFacet propertyFacet:
                return this.DescribeProperty(propertyFacet, element);
            case Caltania.Bim.Ids.IdsClassificationFacet classificationFacet:
                return this.DescribeClassification(classificationFacet, element, outcome);
            case Caltania.Bim.Ids.IdsMaterialFacet _:
                return this.DescribeMaterial(element, outcome);
            case Caltania.Bim.Ids.IdsPartOfFacet partOfFacet:
                return this.DescribePartOf(partOfFacet, element);
            default:
                return null;
        }
    }
    /// <summary>
    /// Repeats the class test of MatchesEntity, including the type-element fallback. It reports the
    /// class when that test fails and the element's name when it passes, the case where the
    /// predefined type must have failed.
    /// </summary>
    private Caltania.Bim.Ids.V1.FoundValue DescribeEntity(Caltania.Bim.Ids.IdsEntityFacet facet, Caltania.Bim.Ids.V1.ElementView element) {
        bool matches = IdsMatcher.MatchesText(facet.Name, element.IfcClass);
        if (!matches && this.modelIndex.IsDefaultSchema) {
            Caltania.Bim.Ids.V1.ElementView? typeElement = this.modelIndex.FindTypeElement(element);
            if (typeElement != null) {
                matches = IdsMatcher.MatchesText(facet.Name, StripTypeSuffix(typeElement.IfcClass));
            }
        }
        if (!matches)
            return CreateFoundValue(Caltania.Bim.Ids.V1.FoundKind.Class, element.IfcClass);
        return CreateFoundValue(Caltania.Bim.Ids.V1.FoundKind.PredefinedType, this.modelIndex.GetElementName(element) ?? string.Empty);
    }
    /// <summary>
    /// Empty means no matching attribute existed. For Mismatch it reports the first non-empty value
    /// that is not comparable or fails the value, and otherwise the first empty value it met.
    /// </summary>
    private Caltania.Bim.Ids.V1.FoundValue DescribeAttribute(Caltania.Bim.Ids.IdsAttributeFacet facet, Caltania.Bim.Ids.V1.ElementView element, Caltania.Bim.Ids.V1.RequirementOutcome outcome) {
        if (outcome == Caltania.Bim.Ids.V1.RequirementOutcome.Empty)
            return CreateFoundValue(Caltania.Bim.Ids.V1.FoundKind.NoValue, string.Empty);
        Caltania.Bim.Ids.V1.ValueView? emptyValue = null;
        foreach (Caltania.Bim.Ids.V1.AttributeView attribute in element.Attributes) {
            if (attribute.Value != null && IdsMatcher.MatchesText(facet.Name, attribute.Name)) {
                if (IsEmptyValue(attribute.Value)) {
                    if (emptyValue == null) emptyValue = attribute.Value;
                }
                else {
                    // A value that cannot become a scalar is reported by DataTypeOf, which gives
                    // list and entity values a label even when they have no data type.
                    if (!this.TryGetScalar(attribute.Value, out ScalarValue scalar))
                        return CreateFoundValue(Caltania.Bim.Ids.V1.FoundKind.NotComparable, string.Empty, DataTypeOf(attribute.Value));
                    if (facet.Value != null && !IdsMatcher.MatchesValue(facet.Value, ref scalar))
                        return this.DescribeValues(Caltania.Bim.Ids.V1.FoundKind.Value, [attribute.Value], attribute.Value.DataType);
                }
            }
        }
        // Reached when every matching value was empty, the case where CheckAttribute returned
        // Mismatch with an empty values list.
        return CreateFoundValue(Caltania.Bim.Ids.V1.FoundKind.EmptyValue, emptyValue == null ? string.Empty : this.FormatValue(emptyValue), emptyValue?.DataType ?? string.Empty);
    }
    /// <summary>
    /// Follows CheckProperty's order of sets and properties, so the first failure reported here is
    /// the one that decided the check.
    /// </summary>
    private Caltania.Bim.Ids.V1.FoundValue DescribeProperty(Caltania.Bim.Ids.IdsPropertyFacet facet, Caltania.Bim.Ids.V1.ElementView element) {
        bool setFound = false;
        foreach (PropertySetGroup group in this.CollectPropertySets(element)) {
            if (IdsMatcher.MatchesText(facet.PropertySet, group.GetName())) {
                setFound = true;
                bool valueFound = false;
                Caltania.Bim.Ids.V1.PropertyView? emptyProperty = null;
                foreach (Caltania.Bim.Ids.V1.PropertyView property in group.GetProperties()) {
                    if (!IdsMatcher.MatchesText(facet.BaseName, property.Name))
                        continue;
                    if (!HasValue(property)) {
                        // Remembers the first matching but valueless property, so the report can
                        // say the property exists but is empty rather than missing.
                        emptyProperty ??= property;
                        continue;
                    }
                    valueFound = true;
                    FailureContext context = new FailureContext();
                    if (!this.MatchesProperty(facet, property, context)) {
                        // Uses what MatchesProperty stored in the fresh context. If no kind was
                        // stored, it falls back to reporting all values of the property as a value
                        // mismatch.
                        Caltania.Bim.Ids.V1.FoundValue found = context.GetKind() is Caltania.Bim.Ids.V1.FoundKind kind ? this.DescribeValues(kind, context.GetValues(), context.GetDeclaredType()) : this.DescribeValues(Caltania.Bim.Ids.V1.FoundKind.Value, ValuesOf(property), DeclaredTypeOf(property));
                        return found;
                    }
                }
                // Mirrors CheckProperty's early Empty: a matching set with no valued property ends
                // the description right here.
                if (!valueFound)
                    return emptyProperty == null ? CreateFoundValue(Caltania.Bim.Ids.V1.FoundKind.NoProperty, string.Empty) : CreateFoundValue(Caltania.Bim.Ids.V1.FoundKind.EmptyValue, string.Empty, DeclaredTypeOf(emptyProperty));
            }
        }
        if (!setFound)
            return CreateFoundValue(Caltania.Bim.Ids.V1.FoundKind.NoPropertySet, string.Empty);
        // Reached only if every matching set passed, which a Mismatch or Empty outcome from
        // CheckProperty does not produce.
        return CreateFoundValue(Caltania.Bim.Ids.V1.FoundKind.Value, string.Empty);
    }
    /// <summary>
    /// Keeps only values that are present and have a set kind, in their original order.
    /// </summary>
    private static System.Collections.Generic.List<Caltania.Bim.Ids.V1.ValueView> NonEmptyValues(System.Collections.Generic.IEnumerable<Caltania.Bim.Ids.V1.ValueView?> values) => values.Where(value => value != null && value.KindCase != Caltania.Bim.Ids.V1.ValueView.KindOneofCase.None).Select(value => value!).ToList<Caltania.Bim.Ids.V1.ValueView>();
    /// <summary>
    /// Collects the values a report should show: the set bounds for bounded values, both columns in
    /// order for tables, and the plain value list otherwise.
    /// </summary>
    private static System.Collections.Generic.IReadOnlyList<Caltania.Bim.Ids.V1.ValueView> ValuesOf(Caltania.Bim.Ids.V1.PropertyView property) => property.Kind switch {
        Caltania.Bim.Ids.V1.PropertyKind.BoundedValue => NonEmptyValues([property.UpperBound, property.LowerBound, property.SetPoint]),
        Caltania.Bim.Ids.V1.PropertyKind.TableValue => (System.Collections.Generic.IReadOnlyList<Caltania.Bim.Ids.V1.ValueView>)[.. property.DefiningValues, .. property.DefinedValues],
        _ => property.Values
    };
    /// <summary>
    /// Uses the same preference as MatchesProperty, the quantity's declared type first and then the
    /// first reported value's data type. It returns empty when there are no values.
    /// </summary>
    private static string DeclaredTypeOf(Caltania.Bim.Ids.V1.PropertyView property) {
        if (property.Kind == Caltania.Bim.Ids.V1.PropertyKind.Quantity && property.DeclaredType.Length > 0)
            return property.DeclaredType;
        System.Collections.Generic.IReadOnlyList<Caltania.Bim.Ids.V1.ValueView> values = ValuesOf(property);
        return values.Count > 0 ? values[0].DataType : string.Empty;
    }
    /// <summary>
    /// Gives a label to the kinds MatchesProperty cannot compare and returns empty for every other
    /// kind.
    /// </summary>
    private static string DescribeKind(Caltania.Bim.Ids.V1.PropertyKind kind) => kind switch {
        Caltania.Bim.Ids.V1.PropertyKind.ReferenceValue => StringTable.ResourceString1856(),
        Caltania.Bim.Ids.V1.PropertyKind.Complex => StringTable.ResourceString1857(),
        Caltania.Bim.Ids.V1.PropertyKind.ComplexQuantity => StringTable.ResourceString1858(),
        _ => string.Empty
    };
    /// <summary>
    /// Empty means no classification exists. If the value would be acceptable somewhere, the report
    /// shows the systems when none matched and the codes of the matching systems otherwise. If no
    /// code anywhere matched, it shows codes from the matching systems, or from all of them when
    /// none matched.
    /// </summary>
    private Caltania.Bim.Ids.V1.FoundValue DescribeClassification(Caltania.Bim.Ids.IdsClassificationFacet facet, Caltania.Bim.Ids.V1.ElementView element, Caltania.Bim.Ids.V1.RequirementOutcome outcome) {
        if (outcome == Caltania.Bim.Ids.V1.RequirementOutcome.Empty)
            return CreateFoundValue(Caltania.Bim.Ids.V1.FoundKind.NoValue, string.Empty);
        System.Collections.Generic.List<Caltania.Bim.Ids.V1.ClassificationView> all = this.CollectClassifications(element);
        System.Collections.Generic.List<Caltania.Bim.Ids.V1.ClassificationView> matching = all
            .Where(classification => facet.System == null || classification.HasSystem && IdsMatcher.MatchesText(facet.System, classification.System))
            .ToList<Caltania.Bim.Ids.V1.ClassificationView>();
        // The value test here runs across all classifications, not only those with a matching
        // system. That is how a failure caused by the system alone is told apart from one caused
        // by the code.
        if (facet.Value == null || all.Any(classification => classification.Codes.Any(code => code.Length > 0 && IdsMatcher.MatchesText(facet.Value, code)))) {
            if (matching.Count == 0)
                return CreateFoundValue(Caltania.Bim.Ids.V1.FoundKind.System, JoinDistinct(all.Where(classification => classification.HasSystem).Select(classification => classification.System), false));
            return CreateFoundValue(Caltania.Bim.Ids.V1.FoundKind.Value, JoinDistinct(matching.SelectMany(classification => classification.Codes), false));
        }
        return CreateFoundValue(Caltania.Bim.Ids.V1.FoundKind.Value, JoinDistinct((matching.Count > 0 ? matching : all).SelectMany(classification => classification.Codes), false));
    }
    /// <summary>
    /// Reports no value when the outcome was Empty or no material can be found. Otherwise it lists
    /// the distinct non-empty material texts.
    /// </summary>
    private Caltania.Bim.Ids.V1.FoundValue DescribeMaterial(Caltania.Bim.Ids.V1.ElementView element, Caltania.Bim.Ids.V1.RequirementOutcome outcome) {
        Caltania.Bim.Ids.V1.MaterialView? material = element.Material ?? this.modelIndex.FindTypeElement(element)?.Material;
        if (outcome == Caltania.Bim.Ids.V1.RequirementOutcome.Empty || material == null)
            return CreateFoundValue(Caltania.Bim.Ids.V1.FoundKind.NoValue, string.Empty);
        return CreateFoundValue(Caltania.Bim.Ids.V1.FoundKind.Value, JoinDistinct(MaterialTexts(material), false));
    }
    /// <summary>
    /// Yields the set name, then four texts per part, in the same order CheckMaterial tries them.
    /// Empty texts are left for JoinDistinct to drop.
    /// </summary>
    private static System.Collections.Generic.IEnumerable<string> MaterialTexts(Caltania.Bim.Ids.V1.MaterialView material) {
        yield return material.SetName;
        foreach (Caltania.Bim.Ids.V1.MaterialPartView part in material.Parts) {
            yield return part.PartName;
            yield return part.PartCategory;
            yield return part.MaterialName;
            yield return part.MaterialCategory;
        }
    }
    /// <summary>
    /// Follows the same relation choice as CheckPartOf so the report describes the same parent or
    /// chain.
    /// </summary>
    private Caltania.Bim.Ids.V1.FoundValue DescribePartOf(Caltania.Bim.Ids.IdsPartOfFacet facet, Caltania.Bim.Ids.V1.ElementView element) {
        string relation = facet.Relation;
        if (relation == StringTable.ResourceString1445())
            return this.DescribePartOfChain(facet, element, child => modelIndex.FindRelated(child, Caltania.Bim.Ids.V1.RelationKind.Aggregates));
        if (relation == StringTable.ResourceString1448())
            return this.DescribePartOfChain(facet, element, child => modelIndex.FindRelated(child, Caltania.Bim.Ids.V1.RelationKind.Nests));
        if (relation == StringTable.ResourceString1446())
            return this.DescribePartOfParent(facet, modelIndex.FindRelated(element, Caltania.Bim.Ids.V1.RelationKind.AssignedToGroup));
        if (relation == StringTable.ResourceString1447())
            return this.DescribePartOfParent(facet, modelIndex.FindNearestContainer(element));
        if (relation == StringTable.ResourceString1449()) {
            Caltania.Bim.Ids.V1.ElementView? voided = modelIndex.FindRelated(element, Caltania.Bim.Ids.V1.RelationKind.Voids);
            if (voided == null) {
                Caltania.Bim.Ids.V1.ElementView? filled = modelIndex.FindRelated(element, Caltania.Bim.Ids.V1.RelationKind.Fills);
                if (filled != null) {
                    voided = modelIndex.FindRelated(filled, Caltania.Bim.Ids.V1.RelationKind.Voids);
                }
            }
            return this.DescribePartOfParent(facet, voided);
        }
        return this.DescribePartOfChain(facet, element, child => modelIndex.FindContainer(child) ?? modelIndex.FindRelated(child, Caltania.Bim.Ids.V1.RelationKind.AssignedToGroup));
    }
    /// <summary>
    /// Reports the name of the first matching ancestor, the case where its predefined type failed.
    /// If none matched, it lists the distinct classes visited, at most 64 of them.
    /// </summary>
    private Caltania.Bim.Ids.V1.FoundValue DescribePartOfChain(Caltania.Bim.Ids.IdsPartOfFacet facet, Caltania.Bim.Ids.V1.ElementView element, Func<Caltania.Bim.Ids.V1.ElementView, Caltania.Bim.Ids.V1.ElementView?> parentOf) {
        Caltania.Bim.Ids.V1.ElementView? current = parentOf(element);
        if (current == null)
            return CreateFoundValue(Caltania.Bim.Ids.V1.FoundKind.NoValue, string.Empty);
        System.Collections.Generic.List<string> visitedClasses = new System.Collections.Generic.List<string>();
        for (int depth = 0; current != null && depth < 64; current = parentOf(current), depth++) {
            if (IdsMatcher.MatchesText(facet.Entity.Name, current.IfcClass))
                return CreateFoundValue(Caltania.Bim.Ids.V1.FoundKind.PredefinedType, this.modelIndex.GetElementName(current) ?? string.Empty);
            visitedClasses.Add(current.IfcClass);
        }
        return CreateFoundValue(Caltania.Bim.Ids.V1.FoundKind.Class, JoinDistinct(visitedClasses, false));
    }
    /// <summary>
    /// Reports the parent's class when the class fails, and its name when the class matches but the
    /// predefined type does not.
    /// </summary>
    private Caltania.Bim.Ids.V1.FoundValue DescribePartOfParent(Caltania.Bim.Ids.IdsPartOfFacet facet, Caltania.Bim.Ids.V1.ElementView? parent) {
        if (parent == null)
            return CreateFoundValue(Caltania.Bim.Ids.V1.FoundKind.NoValue, string.Empty);
        if (!IdsMatcher.MatchesText(facet.Entity.Name, parent.IfcClass))
            return CreateFoundValue(Caltania.Bim.Ids.V1.FoundKind.Class, parent.IfcClass);
        return CreateFoundValue(Caltania.Bim.Ids.V1.FoundKind.PredefinedType, this.modelIndex.GetElementName(parent) ?? string.Empty);
    }
    /// <summary>
    /// Describes what made the facet match, tagged as Prohibited. Each branch gathers the same data
    /// its check method used.
    /// </summary>
    private Caltania.Bim.Ids.V1.FoundValue DescribeProhibited(Caltania.Bim.Ids.IdsFacet facet, Caltania.Bim.Ids.V1.ElementView element) {
        switch (facet) {
            case Caltania.Bim.Ids.IdsEntityFacet _:
                return CreateFoundValue(Caltania.Bim.Ids.V1.FoundKind.Prohibited, element.IfcClass);
            case Caltania.Bim.Ids.IdsAttributeFacet attributeFacet:
                // Lists only non-empty values of matching attributes. The data type shown is taken
                // from the first of them.
                System.Collections.Generic.List<Caltania.Bim.Ids.V1.ValueView> attributeValues = element.Attributes.Where(attribute => attribute.Value != null && IdsMatcher.MatchesText(attributeFacet.Name, attribute.Name) && !IsEmptyValue(attribute.Value)).Select(attribute => attribute.Value).ToList<Caltania.Bim.Ids.V1.ValueView>();
                return this.DescribeValues(Caltania.Bim.Ids.V1.FoundKind.Prohibited, attributeValues, attributeValues.Count > 0 ? attributeValues[0].DataType : string.Empty);
            case Caltania.Bim.Ids.IdsPropertyFacet propertyFacet:
                System.Collections.Generic.List<Caltania.Bim.Ids.V1.ValueView> propertyValues = new System.Collections.Generic.List<Caltania.Bim.Ids.V1.ValueView>();
                string dataType = string.Empty;
                foreach (PropertySetGroup group in this.CollectPropertySets(element).Where(candidate => IdsMatcher.MatchesText(propertyFacet.PropertySet, candidate.GetName()))) {
                    foreach (Caltania.Bim.Ids.V1.PropertyView property in group.GetProperties().Where(candidate => IdsMatcher.MatchesText(propertyFacet.BaseName, candidate.Name) && HasValue(candidate))) {
                        // The data type comes from the first property that adds values; later
                        // properties only add to the value list.
                        if (propertyValues.Count == 0) dataType = DeclaredTypeOf(property);
                        propertyValues.AddRange(ValuesOf(property));
                    }
                }
                return this.DescribeValues(Caltania.Bim.Ids.V1.FoundKind.Prohibited, propertyValues, dataType);
            case Caltania.Bim.Ids.IdsClassificationFacet classificationFacet:
                System.Collections.Generic.List<Caltania.Bim.Ids.V1.ClassificationView> matching = this.CollectClassifications(element)
                    .Where(classification => classificationFacet.System == null || classification.HasSystem && IdsMatcher.MatchesText(classificationFacet.System, classification.System))
                    .ToList<Caltania.Bim.Ids.V1.ClassificationView>();
                string codes = JoinDistinct(matching.SelectMany(classification => classification.Codes), false);
                // When the matching classifications carry no codes, their system names are shown
                // instead.
                return CreateFoundValue(Caltania.Bim.Ids.V1.FoundKind.Prohibited, codes.Length > 0 ? codes : JoinDistinct(matching.Select(classification => classification.System), false));
            case Caltania.Bim.Ids.IdsMaterialFacet _:
                Caltania.Bim.Ids.V1.MaterialView? material = element.Material ?? this.modelIndex.FindTypeElement(element)?.Material;
                return CreateFoundValue(Caltania.Bim.Ids.V1.FoundKind.Prohibited, material == null ? string.Empty : JoinDistinct(MaterialTexts(material), false));
            case Caltania.Bim.Ids.IdsPartOfFacet partOfFacet:
                Caltania.Bim.Ids.V1.FoundValue? parentFound = this.DescribePartOf(partOfFacet, element);
                // A PredefinedType report from DescribePartOf means a parent with a matching class
                // was found, so its class is looked up. Otherwise nothing is reported.
                return CreateFoundValue(Caltania.Bim.Ids.V1.FoundKind.Prohibited, parentFound != null && parentFound.Kind == Caltania.Bim.Ids.V1.FoundKind.PredefinedType ? this.FindMatchingParentClass(partOfFacet, element) : string.Empty);
            default:
                return CreateFoundValue(Caltania.Bim.Ids.V1.FoundKind.Prohibited, string.Empty);
        }
    }
    /// <summary>
    /// Walks the same relations as the part-of checks and returns the class of the first parent
    /// whose class matches, or empty when none does within 64 steps.
    /// </summary>
    private string FindMatchingParentClass(Caltania.Bim.Ids.IdsPartOfFacet facet, Caltania.Bim.Ids.V1.ElementView element) {
        Caltania.Bim.Ids.V1.ElementView? next;
        string relation = facet.Relation;
        if (relation == StringTable.ResourceString1445())
            next = modelIndex.FindRelated(element, Caltania.Bim.Ids.V1.RelationKind.Aggregates);
        else if (relation == StringTable.ResourceString1448())
            next = modelIndex.FindRelated(element, Caltania.Bim.Ids.V1.RelationKind.Nests);
        else if (relation == StringTable.ResourceString1446())
            next = modelIndex.FindRelated(element, Caltania.Bim.Ids.V1.RelationKind.AssignedToGroup);
        else if (relation == StringTable.ResourceString1447())
            next = modelIndex.FindNearestContainer(element);
        else
            next = modelIndex.FindContainer(element) ?? modelIndex.FindRelated(element, Caltania.Bim.Ids.V1.RelationKind.AssignedToGroup);
        Caltania.Bim.Ids.V1.ElementView? current = next;
        // The first hop has already been taken above. Each later hop is chosen from the relation
        // again.
        for (int depth = 0; current != null && depth < 64; current = next, depth++) {
            if (IdsMatcher.MatchesText(facet.Entity.Name, current.IfcClass))
                return current.IfcClass;
            relation = facet.Relation;
            if (relation == StringTable.ResourceString1445())
                next = modelIndex.FindRelated(current, Caltania.Bim.Ids.V1.RelationKind.Aggregates);
            else if (relation == StringTable.ResourceString1448())
                next = modelIndex.FindRelated(current, Caltania.Bim.Ids.V1.RelationKind.Nests);
            else if (relation == StringTable.ResourceString1446() || relation == StringTable.ResourceString1447())
                next = null;
            else
                next = modelIndex.FindContainer(current) ?? modelIndex.FindRelated(current, Caltania.Bim.Ids.V1.RelationKind.AssignedToGroup);
        }
        return string.Empty;
    }
    /// <summary>
    /// Formats each value, drops empty texts and joins the distinct rest. The result of
    /// IfcTables.GetDataType for the type is passed as the unit only when at least one value is a
    /// real or an integer.
    /// </summary>
    private Caltania.Bim.Ids.V1.FoundValue DescribeValues(Caltania.Bim.Ids.V1.FoundKind kind, System.Collections.Generic.IReadOnlyList<Caltania.Bim.Ids.V1.ValueView> values, string dataType) {
        System.Collections.Generic.IEnumerable<string> texts = values.Select(this.FormatValue).Where(text => text.Length > 0);
        bool hasNumber = values.Any(value => value.KindCase is Caltania.Bim.Ids.V1.ValueView.KindOneofCase.Real or Caltania.Bim.Ids.V1.ValueView.KindOneofCase.Integer);
        return CreateFoundValue(kind, JoinDistinct(texts, false), dataType, hasNumber ? IfcTables.GetDataType(dataType) : string.Empty);
    }
    /// <summary>
    /// Every report goes through here. The value is capped at 256 characters, the data type is
    /// filtered by SanitizeDataType, and the unit is stored unchanged.
    /// </summary>
    private static Caltania.Bim.Ids.V1.FoundValue CreateFoundValue(Caltania.Bim.Ids.V1.FoundKind kind, string value, string dataType = "", string unit = "") {
        var (text, truncated) = Truncate(value);
        return new Caltania.Bim.Ids.V1.FoundValue {
            Kind = kind,
            Value = text,
            DataType = SanitizeDataType(dataType),
            Unit = unit,
            Truncated = truncated
        };
    }
    /// <summary>
    /// Numbers with units are shown after conversion to SI, so they read the same way as the
    /// scalars they were compared as. Items are formatted one by one and joined as distinct
    /// entries.
    /// </summary>
    private string FormatValue(Caltania.Bim.Ids.V1.ValueView value) => value.KindCase switch {
        Caltania.Bim.Ids.V1.ValueView.KindOneofCase.Text => value.Text,
        Caltania.Bim.Ids.V1.ValueView.KindOneofCase.Real => DecimalNumber.FromDouble(this.modelIndex.Units.ToSi(value.Real, value.DataType, value.Unit)).ToPlainString(),
        Caltania.Bim.Ids.V1.ValueView.KindOneofCase.Integer => Caltania.Bim.Ids.Checking.UnitResolver.HasUnit(value.DataType) ? DecimalNumber.FromDouble(this.modelIndex.Units.ToSi(value.Integer, value.DataType, value.Unit)).ToPlainString() : value.Integer.ToString(System.Globalization.CultureInfo.InvariantCulture),
        Caltania.Bim.Ids.V1.ValueView.KindOneofCase.Boolean => value.Boolean ? StringTable.ResourceString968() : StringTable.ResourceString967(),
        Caltania.Bim.Ids.V1.ValueView.KindOneofCase.Unknown => StringTable.ResourceString1859(),
        Caltania.Bim.Ids.V1.ValueView.KindOneofCase.Items => JoinDistinct(value.Items.Items.Select(this.FormatValue), false),
        _ => string.Empty
    };
    /// <summary>
    /// Prefers the value's own data type and falls back to fixed labels for lists and entities. Any
    /// other value without a type gives empty.
    /// </summary>
    private static string DataTypeOf(Caltania.Bim.Ids.V1.ValueView value) {
        if (value.DataType.Length > 0)
            return value.DataType;
        if (value.KindCase == Caltania.Bim.Ids.V1.ValueView.KindOneofCase.Items)
            return StringTable.ResourceString1861();
        if (value.KindCase == Caltania.Bim.Ids.V1.ValueView.KindOneofCase.Entity)
            return StringTable.ResourceString1860();
        return string.Empty;
    }
    /// <summary>
    /// Joins texts in first-seen order, drops exact duplicates by ordinal comparison and, unless
    /// keepEmpty is set, skips empty strings. Example: a, b, a and an empty string give a, the
    /// separator and b.
    /// </summary>
    private static string JoinDistinct(System.Collections.Generic.IEnumerable<string> texts, bool keepEmpty = false) {
        System.Collections.Generic.HashSet<string> seen = new System.Collections.Generic.HashSet<string>(System.StringComparer.Ordinal);
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        foreach (string text in texts) {
            if (!keepEmpty && text.Length == 0)
                continue;
            if (!seen.Add(text))
                continue;
            if (builder.Length > 0) {
                builder.Append(StringTable.ResourceString901());
            }
            builder.Append(text);
            // The check runs after appending, so the result can pass 512 characters by up to one
            // whole text. Truncate cuts it down later.
            if (builder.Length > 512)
                break;
        }
        return builder.ToString();
    }
    /// <summary>
    /// Counts characters as code points, so a valid surrogate pair counts once. A lone surrogate is
    /// replaced with U+FFFD. The flag is set only when something was actually cut off.
    /// </summary>
    private static (string Text, bool Truncated) Truncate(string value) {
        System.Text.StringBuilder builder = new System.Text.StringBuilder(Math.Min(value.Length, 512));
        int count = 0;
        for (int index = 0; index < value.Length; index++) {
            // Tested before each new character, so a string of exactly 256 code points ends the
            // loop normally and is not flagged. Example: 300 characters give the first 256 and
            // true.
            if (count == 256)
                return (builder.ToString(), true);
            char current = value[index];
            // A high surrogate is paired only when a low surrogate follows it. Otherwise the lone
            // half goes to the else branch and is replaced.
            if (char.IsHighSurrogate(current) && index + 1 < value.Length && char.IsLowSurrogate(value[index + 1])) {
                builder.Append(current).Append(value[index + 1]);
                index++;
            } else {
                builder.Append(char.IsSurrogate(current) ? '\uFFFD' : current);
            }
            count++;
        }
        return (builder.ToString(), false);
    }
    /// <summary>
    /// Upper-cases with the invariant culture, then allows only A to Z, digits and underscore.
    /// Example: a mixed-case type name gives its upper-case form, while any name containing a
    /// hyphen or space, or longer than 128 characters, becomes empty.
    /// </summary>
    private static string SanitizeDataType(string dataType) {
        string upper = dataType.ToUpperInvariant();
        if (upper.Length > 128)
            return string.Empty;
        foreach (var character in upper) {
            bool allowed = character >= 'A' && character <= 'Z' || character >= '0' && character <= '9' || character == '_';
            if (!allowed)
                return string.Empty;
        }
        return upper;
    }
    /// <summary>
    /// A merged property set. The list is handed out as is and changed in place by
    /// CollectPropertySets' Merge.
    /// </summary>
    private sealed class PropertySetGroup {
        private readonly string name;
        private readonly System.Collections.Generic.List<Caltania.Bim.Ids.V1.PropertyView> properties;
        public PropertySetGroup(string name) {
            this.name = name;
            this.properties = new System.Collections.Generic.List<Caltania.Bim.Ids.V1.PropertyView>();
        }
        public string GetName() {
            return this.name;
        }
        public System.Collections.Generic.List<Caltania.Bim.Ids.V1.PropertyView> GetProperties() {
            return this.properties;
        }
    }
    /// <summary>
    /// Carries the first recorded failure out of MatchesProperty. Kind stays null until something
    /// sets it, which DescribeProperty checks. Values start as an empty array and the declared type
    /// as an empty string.
    /// </summary>
    internal sealed class FailureContext {
        private Caltania.Bim.Ids.V1.FoundKind? kind;
        private System.Collections.Generic.IReadOnlyList<Caltania.Bim.Ids.V1.ValueView> values = System.Array.Empty<Caltania.Bim.Ids.V1.ValueView>();
        private string declaredType = string.Empty;
        public Caltania.Bim.Ids.V1.FoundKind? GetKind() {
            return this.kind;
        }
        public void SetKind(Caltania.Bim.Ids.V1.FoundKind? kind) {
            this.kind = kind;
        }
        public System.Collections.Generic.IReadOnlyList<Caltania.Bim.Ids.V1.ValueView> GetValues() {
            return this.values;
        }
        public void SetValues(System.Collections.Generic.IReadOnlyList<Caltania.Bim.Ids.V1.ValueView> values) {
            this.values = values;
        }
        public string GetDeclaredType() {
            return declaredType;
        }
        public void SetDeclaredType(string declaredType) {
            this.declaredType = declaredType;
        }
    }
}
