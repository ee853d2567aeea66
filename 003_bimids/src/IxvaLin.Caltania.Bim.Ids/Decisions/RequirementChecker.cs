/*
 * Decides whether one model element satisfies one IDS facet and, separately, describes what was
 * found on that element. Evaluate dispatches on the facet's runtime type to an overload that
 * returns Pass, Fail, NotApplicable or Error. ExplainFailure dispatches the same way to methods
 * that rebuild the evidence as a FoundValue, and most of them branch on the outcome Evaluate
 * returned. Both paths read the element together with the type object resolved through the shared
 * ModelIndex, so type-level property sets, classifications and materials count for the element
 * too. Every reported value passes through MakeFound, which caps its length and limits the data
 * type text to upper-case letters, digits and underscores.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Caltania.Bim.Ids;
using Caltania.Bim.Ids.Checking;
using Caltania.Bim.Ids.V1;
using Annotations;
using Google.Protobuf.Collections;
using Resources;

namespace App.Validation
{
    /// <summary>
    /// Evaluates IDS facets against model elements and describes the value
    /// that was found for an element.
    /// </summary>
    internal sealed class RequirementChecker
    {
        /// <summary>
        /// Model index shared by every check. It resolves an element's type object, predefined-type
        /// name, relations and containers, and supplies the unit resolver that converts numbers to
        /// SI before comparison.
        /// </summary>
        private readonly ModelIndex _catalog;

        /// <summary>Maximum <see cref="IdsPartOfFacet"/> ancestor hops walked.</summary>
        private const int MaxAncestorHops = 64;

        /// <summary>Maximum characters per reported value.</summary>
        public const int MaxTextLength = 256;

        /// <summary>
        /// The checker holds no other state, so one instance can evaluate any number of facet and
        /// element pairs in any order.
        /// </summary>
        public RequirementChecker(ModelIndex catalog)
        {
            _catalog = catalog;
        }

        /// <summary>
        /// A facet type not listed in the switch yields Error rather than an exception. Callers
        /// that want a description afterwards pass the returned outcome to ExplainFailure with the
        /// same facet and element.
        /// </summary>
        public RequirementOutcome Evaluate(IdsFacet facet, ElementView el)
        {
            return facet switch
            {
                IdsEntityFacet e => Evaluate(e, el),
                IdsAttributeFacet a => Evaluate(a, el),
                IdsPropertyFacet p => Evaluate(p, el),
                IdsClassificationFacet c => Evaluate(c, el),
                IdsMaterialFacet m => Evaluate(m, el),
                IdsPartOfFacet o => Evaluate(o, el),
                _ => RequirementOutcome.Error,
            };
        }

        /// <summary>
        /// Never returns NotApplicable: a wrong class or a wrong predefined type is always a
        /// failure.
        /// </summary>
        private RequirementOutcome Evaluate(IdsEntityFacet f, ElementView el)
        {
            if (!IfcClassMatches(f, el))
            {
                return RequirementOutcome.Fail;
            }
            return RequirementOutcome.Pass;
        }

        /// <summary>
        /// The class decides first, and the predefined type is looked at only once the class has
        /// matched, so an element of the wrong class fails whatever its type.
        /// </summary>
        private bool IfcClassMatches(IdsEntityFacet f, ElementView el)
        {
            var match = IdsMatcher.Matches(f.Name, el.IfcClass);

            // Only for the default schema, a miss on the element's own class is retried against
            // the class of its type object after BaseTypeName trims it.
            if (!match && _catalog.IsDefaultSchema)
            {
                var type = _catalog.ResolveTypeReference(el);
                if (type != null)
                {
                    match = IdsMatcher.Matches(f.Name, BaseTypeName(type.IfcClass));
                }
            }

            if (!match)
            {
                return false;
            }

            if (f.PredefinedType is null)
            {
                return true;
            }

            // This one table text is handled on its own: it passes whenever the index reports a
            // name for the element, and that name is not pattern-matched.
            if (f.PredefinedType is IdsSimpleValue s && s.Text == StringTable.LookupString533())
            {
                return _catalog.HasName(el);
            }

            // Any other restriction is matched against the resolved name. An element with no
            // resolvable name fails instead of reaching the matcher.
            var effPt = _catalog.ResolveName(el);
            return effPt is not null && IdsMatcher.Matches(f.PredefinedType, effPt);
        }

        /// <summary>
        /// Strips a trailing type-object suffix from a class name so an
        /// entity facet also matches the class of the type an element uses.
        /// </summary>
        private static string BaseTypeName(string ifcClass)
        {
            // Each EndsWith check is followed by cutting a fixed number of trailing characters,
            // first four and then five. The second check sees the result of the first, so both
            // cuts can apply to one name. A name ending in neither suffix is returned unchanged.
            var name = ifcClass;
            if (name.EndsWith(StringTable.LookupString534(), StringComparison.Ordinal))
            {
                name = name.Substring(0, name.Length - 4);
            }
            if (name.EndsWith(StringTable.LookupString535(), StringComparison.Ordinal))
            {
                name = name.Substring(0, name.Length - 5);
            }
            return name;
        }

        /// <summary>
        /// The checks run in this order. No attribute with a value whose name matches gives
        /// NotApplicable. Matches that are all empty give Fail. With no value restriction, any
        /// non-empty match passes. Otherwise every non-empty match must convert and match. Example:
        /// a name pattern matching attributes with texts "A" and "", restricted to "A", passes
        /// because the empty one is left out.
        /// </summary>
        private RequirementOutcome Evaluate(IdsAttributeFacet f, ElementView el)
        {
            bool nameMatched = false;
            var nonEmpty = new List<ValueView>();

            foreach (var a in el.Attributes)
            {
                // Attributes with no value at all are skipped before the name test, so they count
                // neither as present nor as empty.
                if (a.Value is null)
                {
                    continue;
                }
                if (!IdsMatcher.Matches(f.Name, a.Name))
                {
                    continue;
                }
                nameMatched = true;
                if (!IsEmpty(a.Value))
                {
                    nonEmpty.Add(a.Value);
                }
            }

            // A missing attribute makes the requirement not applicable.
            if (!nameMatched)
            {
                return RequirementOutcome.NotApplicable;
            }
            if (nonEmpty.Count == 0)
            {
                return RequirementOutcome.Fail;
            }

            if (f.Value is null)
            {
                return RequirementOutcome.Pass;
            }

            foreach (var v in nonEmpty)
            {
                // A value that TryGetSiOrString cannot convert, such as a reference, fails the
                // facet at once instead of being skipped.
                if (!TryGetSiOrString(v, out var siOrStr) || !IdsMatcher.Matches(f.Value, ref siOrStr))
                {
                    return RequirementOutcome.Fail;
                }
            }
            return RequirementOutcome.Pass;
        }

        /// <summary>
        /// Empty text, any Complex value, a list with no items and an unset value count as empty.
        /// Every other kind counts as present, including numbers, booleans and references, even
        /// when the value is zero or false.
        /// </summary>
        private static bool IsEmpty(ValueView v) => v.KindCase switch
        {
            ValueView.KindOneofCase.Text => v.Text.Length == 0,
            ValueView.KindOneofCase.Complex => true,
            ValueView.KindOneofCase.ListValue => v.Items.Items.Count == 0,
            ValueView.KindOneofCase.None => true,
            _ => false,
        };

        /// <summary>
        /// Builds the TypedValue the matcher compares. Text is used as it stands and reals are
        /// converted to SI through the index's unit resolver. Integers are converted to SI only
        /// when their data type has a unit, and otherwise stay integers. Booleans become flags. Any
        /// other kind returns false with a default value, and callers treat that as unsupported or
        /// skip it.
        /// </summary>
        private bool TryGetSiOrString(ValueView v, out TypedValue value)
        {
            switch (v.KindCase)
            {
                case ValueView.KindOneofCase.Text:
                    value = TypedValue.FromText(v.Text);
                    return true;
                case ValueView.KindOneofCase.Real:
                    value = TypedValue.FromNumber(_catalog.UnitResolver.ToSi(v.Real, v.DataType, v.Unit));
                    return true;
                // Example: an integer whose data type UnitResolver.HasUnit accepts becomes an SI
                // number and can match a real-valued restriction, while a plain count stays an
                // integer.
                case ValueView.KindOneofCase.Integer:
                    value = UnitResolver.HasUnit(v.DataType)
                        ? TypedValue.FromNumber(_catalog.UnitResolver.ToSi(v.Integer, v.DataType, v.Unit))
                        : TypedValue.FromInteger(v.Integer);
                    return true;
                case ValueView.KindOneofCase.Boolean:
                    value = TypedValue.FromFlag(v.Boolean);
                    return true;
                default:
                    value = default;
                    return false;
            }
        }

        // ------------------------------------------------------------------ //
        // Property
        // ------------------------------------------------------------------ //

        private RequirementOutcome Evaluate(IdsPropertyFacet f, ElementView el)
        {
            // Matching sets are checked in turn. Inside a matching set, empty properties with a
            // matching name are ignored, and a non-empty one that fails PropertyValueMatches fails
            // the facet at once. A matching set with no non-empty matching property ends the check
            // with NotApplicable, even if a later set would match. No matching set at all also
            // gives NotApplicable.
            var gathered = GatherPropertySets(el);
            var setMatched = false;
            foreach (var pset in gathered)
            {
                if (!IdsMatcher.Matches(f.PropertySet, pset.SetName))
                {
                    continue;
                }
                setMatched = true;

                var nameMatched = false;
                foreach (var p in pset.Properties)
                {
                    if (!IdsMatcher.Matches(f.BaseName, p.Name))
                    {
                        continue;
                    }
                    if (!IsNonEmpty(p))
                    {
                        continue;
                    }
                    nameMatched = true;
                    // Passing null as the state records no failure details here; ExplainProperty
                    // repeats the check with a state object to capture them.
                    if (!PropertyValueMatches(f, p, null))
                    {
                        return RequirementOutcome.Fail;
                    }
                }
                if (!nameMatched)
                {
                    return RequirementOutcome.NotApplicable;
                }
            }
            return setMatched ? RequirementOutcome.Pass : RequirementOutcome.NotApplicable;
        }

        /// <summary>
        /// Merges the type object's property sets with the element's own by exact set name. The
        /// type's sets go in first, so an element property with the same name replaces the type's
        /// one in place and keeps the type's position. Example: a type set P{X=1,Y=2} and an
        /// element set P{Y=3,Z=4} give one group P{X=1,Y=3,Z=4}.
        /// </summary>
        private List<PropertySetGroup> GatherPropertySets(ElementView el)
        {
            var by = new List<PropertySetGroup>();
            var typeEl = _catalog.ResolveTypeReference(el);
            if (typeEl != null)
            {
                foreach (var ps in typeEl.PropertySets)
                {
                    MergeInto(ps);
                }
            }
            foreach (var ps in el.PropertySets)
            {
                MergeInto(ps);
            }
            return by;

            // A new group is appended the first time a set name appears, and later sets with that
            // name fold into it. Each name therefore appears once in the result, in order of first
            // appearance.
            void MergeInto(PropertySetView ps)
            {
                var group = by.Find(g => string.Equals(g.SetName, ps.Name, StringComparison.Ordinal));
                if (group == null)
                {
                    group = new PropertySetGroup(ps.Name);
                    by.Add(group);
                }
                foreach (var property in ps.Properties)
                {
                    // Property names are compared ordinally and case-sensitively, so names that
                    // differ only in case stay separate entries.
                    var index = group.Properties.FindIndex(x => string.Equals(x.Name, property.Name, StringComparison.Ordinal));
                    if (index >= 0)
                    {
                        group.Properties[index] = property;
                    }
                    else
                    {
                        group.Properties.Add(property);
                    }
                }
            }
        }

        /// <summary>
        /// Single and enumerated kinds look only at their first value, and lists and tables need at
        /// least one value. Bounded, reference and complex kinds always count and leave their
        /// checks to PropertyValueMatches. Any other kind, such as unresolved, counts as absent.
        /// The Values[0] reads in PropertyValueMatches rely on this returning true first.
        /// </summary>
        private static bool IsNonEmpty(PropertyView p) => p.Kind switch
        {
            PropertyKind.Single => p.Values.Count > 0 && !IsEmpty(p.Values[0]),
            PropertyKind.Enumerated or PropertyKind.BoundedEnumerated => p.Values.Count > 0 && !IsEmpty(p.Values[0]),
            PropertyKind.List or PropertyKind.Table => p.Values.Count > 0,
            PropertyKind.Bounded or PropertyKind.Reference or PropertyKind.Complex or PropertyKind.ComplexQuantity => true,
            _ => false,
        };

        /// <summary>
        /// Collects candidate TypedValues by property kind and checks the facet data type along the
        /// way, then applies the value restriction. Single, enumerated and bounded-enumerated kinds
        /// give one candidate, which must match. Lists, tables, bounded and reference kinds pass
        /// when any candidate matches. Every early exit returns the result of
        /// ValidationHelpers.StoreFoundResult, so a caller passing a state object can record the
        /// reason, values and data type.
        /// </summary>
        private bool PropertyValueMatches(IdsPropertyFacet f, PropertyView p, PropertyCheckState? why)
        {
            List<TypedValue> candidates = new();
            var singleton = true;
            List<ValueView>? checkedValues = null;

            switch (p.Kind)
            {
                case PropertyKind.Single:
                case PropertyKind.Enumerated:
                {
                    var first = p.Values[0];
                    // For an enumerated property, the declared type, when present, replaces the
                    // first value's data type.
                    var dataType = p.Kind == PropertyKind.Enumerated && p.DeclaredType.Length > 0
                        ? p.DeclaredType
                        : first.DataType;
                    if (!DataTypeMatches(f, dataType))
                    {
                        return ValidationHelpers.StoreFoundResult(why, FoundKind.DataTypeMismatch, [first], dataType);
                    }
                    if (!TryGetSiOrString(first, out var sv))
                    {
                        return ValidationHelpers.StoreFoundResult(why, FoundKind.UnsupportedValue, [first], dataType);
                    }
                    candidates.Add(sv);
                    singleton = true;
                    break;
                }
                // This branch has no data type check: a bounded enumeration is matched on its
                // first value alone.
                case PropertyKind.BoundedEnumerated:
                {
                    var first = p.Values[0];
                    if (!TryGetSiOrString(first, out var sv))
                    {
                        return ValidationHelpers.StoreFoundResult(why, FoundKind.UnsupportedValue, [first], first.DataType);
                    }
                    candidates.Add(sv);
                    singleton = true;
                    break;
                }
                // The data type is taken from the first item only. Items that cannot be converted
                // are dropped from the candidates instead of causing a failure.
                case PropertyKind.List:
                case PropertyKind.Table:
                {
                    singleton = false;
                    if (!DataTypeMatches(f, p.Values[0].DataType))
                    {
                        return ValidationHelpers.StoreFoundResult(why, FoundKind.DataTypeMismatch, p.Values, p.Values[0].DataType);
                    }
                    foreach (var pv in p.Values)
                    {
                        if (TryGetSiOrString(pv, out var sv))
                        {
                            candidates.Add(sv);
                        }
                    }
                    break;
                }
                // Upper bound, lower bound and set point are tried in that order. The first one
                // present supplies the data type that is checked, and a property with none of them
                // is reported as empty.
                case PropertyKind.Bounded:
                {
                    singleton = false;
                    ValueView[] bounds = { p.UpperBound, p.LowerBound, p.SetPoint };
                    ValueView? any = null;
                    foreach (var b in bounds)
                    {
                        if (b is null || b.KindCase == ValueView.KindOneofCase.None)
                        {
                            continue;
                        }
                        any ??= b;
                        if (TryGetSiOrString(b, out var sv))
                        {
                            candidates.Add(sv);
                        }
                    }
                    if (any is null)
                    {
                        return ValidationHelpers.StoreFoundResult(why, FoundKind.EmptyValue, Array.Empty<ValueView>(), string.Empty);
                    }
                    if (!DataTypeMatches(f, any.DataType))
                    {
                        return ValidationHelpers.StoreFoundResult(why, FoundKind.DataTypeMismatch, NonEmptyValues(bounds), any.DataType);
                    }
                    break;
                }
                // Defining values and defined values form two groups. A group is used only when it
                // is non-empty and its first value's data type matches. With a state object, its
                // values are kept so that a later mismatch reports only the groups actually
                // checked.
                case PropertyKind.Reference:
                {
                    singleton = false;
                    RepeatedField<ValueView>[] groups =
                    {
                        p.DefiningValues,
                        p.DefinedValues,
                    };
                    foreach (var g in groups)
                    {
                        if (g.Count == 0 || !DataTypeMatches(f, g[0].DataType))
                        {
                            continue;
                        }
                        if (why != null)
                        {
                            checkedValues ??= new List<ValueView>();
                            checkedValues.AddRange(g);
                        }
                        foreach (var pv in g)
                        {
                            if (TryGetSiOrString(pv, out var sv))
                            {
                                candidates.Add(sv);
                            }
                        }
                    }
                    // No candidate at all, whether because no group's type matched or because none
                    // of its values converted, counts as a data type mismatch. The reported type
                    // comes from the first defining value, or from the first defined value when
                    // there are no defining ones.
                    if (candidates.Count == 0)
                    {
                        var source = p.DefiningValues.Count > 0 ? p.DefiningValues : p.DefinedValues;
                        return ValidationHelpers.StoreFoundResult(
                            why,
                            FoundKind.DataTypeMismatch,
                            [.. p.DefiningValues, .. p.DefinedValues],
                            source.Count > 0 ? source[0].DataType : string.Empty);
                    }
                    break;
                }
                // Kinds without a branch here are reported as unsupported, labelled by KindName.
                default:
                    return ValidationHelpers.StoreFoundResult(why, FoundKind.UnsupportedValue, Array.Empty<ValueView>(), KindName(p.Kind));
            }

            // All data type checks have passed by this point, so with no value restriction the
            // property is accepted.
            if (f.Value is null)
            {
                return true;
            }

            if (singleton)
            {
                // Each singleton branch adds exactly one candidate before breaking, so
                // candidates[0] exists.
                var first = candidates[0];
                return IdsMatcher.Matches(f.Value, ref first)
                    || ValidationHelpers.StoreFoundResult(why, FoundKind.ValueMismatch, ValuesOf(p), DataTypeOf(p));
            }
            foreach (var c in candidates)
            {
                // The value is copied to a local because Matches takes it by ref, and a foreach
                // iteration variable cannot be passed by ref.
                var candidate = c;
                if (IdsMatcher.Matches(f.Value, ref candidate))
                {
                    return true;
                }
            }
            // Reference properties report only the values of the groups that were checked; every
            // other kind reports its values through ValuesOf.
            return ValidationHelpers.StoreFoundResult(why, FoundKind.ValueMismatch, checkedValues ?? ValuesOf(p), DataTypeOf(p));
        }

        /// <summary>
        /// An empty facet data type accepts any property. Otherwise the comparison ignores case.
        /// </summary>
        private static bool DataTypeMatches(IdsPropertyFacet f, string dt)
        {
            if (f.DataType.Length == 0)
            {
                return true;
            }
            return string.Equals(f.DataType, dt, StringComparison.OrdinalIgnoreCase);
        }

        // ------------------------------------------------------------------ //
        // Classification
        // ------------------------------------------------------------------ //

        private RequirementOutcome Evaluate(IdsClassificationFacet f, ElementView el)
        {
            // With no classification on the element or its type, the facet is NotApplicable. A
            // reference is considered only when the facet has no system restriction or the
            // reference has a matching system. With no value restriction, the first such reference
            // passes. Otherwise any non-empty matching code on a considered reference passes.
            // Anything else fails.
            var refs = ClassificationsFor(el);
            if (refs.Count == 0)
            {
                return RequirementOutcome.NotApplicable;
            }
            foreach (var c in refs)
            {
                if (f.System is not null && (!c.HasSystem || !IdsMatcher.Matches(f.System, c.System)))
                {
                    continue;
                }
                if (f.Value is null)
                {
                    return RequirementOutcome.Pass;
                }
                foreach (var code in c.Codes)
                {
                    if (code.Length > 0 && IdsMatcher.Matches(f.Value, code))
                    {
                        return RequirementOutcome.Pass;
                    }
                }
            }
            return RequirementOutcome.Fail;
        }

        /// <summary>
        /// The element's own classifications together with those of its type
        /// that the element does not repeat; the type's entries come first.
        /// </summary>
        private List<ClassificationView> ClassificationsFor(ElementView el)
        {
            // Starts from the element's own references, which are returned as they stand when
            // there is no type object or the type has no classifications.
            var result = new List<ClassificationView>(el.Classifications);
            var type = _catalog.ResolveTypeReference(el);
            if (type is null || type.Classifications.Count == 0)
            {
                return result;
            }
            var typeOnly = new List<ClassificationView>();
            foreach (var tc in type.Classifications)
            {
                // SameReference compares only whether a system is present and the system name. A
                // type reference is therefore hidden by any element reference in the same system,
                // even when their codes differ.
                if (result.Exists(c => SameReference(c, tc)))
                {
                    continue;
                }
                typeOnly.Add(tc);
            }
            // Type-only entries go before the element's own entries in the result.
            typeOnly.AddRange(result);
            return typeOnly;
        }

        private static bool SameReference(ClassificationView a, ClassificationView b)
        {
            // Codes play no part in this equality.
            return a.HasSystem == b.HasSystem &&
                   string.Equals(a.System, b.System, StringComparison.Ordinal);
        }

        // ------------------------------------------------------------------ //
        // Material
        // ------------------------------------------------------------------ //

        private RequirementOutcome Evaluate(IdsMaterialFacet f, ElementView el)
        {
            // The element's own material takes precedence, and the type object's material is used
            // only when the element has none. Having neither gives NotApplicable.
            var mat = el.Material;
            mat ??= _catalog.ResolveTypeReference(el)?.Material;
            if (mat is null)
            {
                return RequirementOutcome.NotApplicable;
            }
            // Without a value restriction any material passes.
            if (f.Value is null)
            {
                return RequirementOutcome.Pass;
            }
            // The candidates are the set name plus each part's name, part category, material name
            // and material category. Empty strings are skipped, and one match among them is
            // enough. Example: a pattern that matches only one part's material category still
            // passes.
            var candidates = new List<string> { mat.SetName };
            foreach (var p in mat.Parts)
            {
                candidates.AddRange([p.PartName, p.PartCategory, p.MaterialName, p.MaterialCategory]);
            }
            foreach (var c in candidates)
            {
                if (c.Length > 0 && IdsMatcher.Matches(f.Value, c))
                {
                    return RequirementOutcome.Pass;
                }
            }
            return RequirementOutcome.Fail;
        }

        // ------------------------------------------------------------------ //
        // PartOf
        // ------------------------------------------------------------------ //

        private RequirementOutcome Evaluate(IdsPartOfFacet f, ElementView el)
        {
            // The relation text decides how the parent is found. Two relations walk a chain of
            // aggregation or group assignment upward. The nesting and spatial-container relations
            // look only at the direct parent. The voids relation uses the element's host. Any
            // other relation walks container-or-nest parents.
            var relation = f.Relation;
            if (relation == StringTable.LookupString124())
            {
                return EvaluateParent(f, el, e => _catalog.RelatedElement(e, RelationKind.Aggregates));
            }
            if (relation == StringTable.LookupString127())
            {
                return EvaluateParent(f, el, e => _catalog.RelatedElement(e, RelationKind.AssignsToGroup));
            }
            if (relation == StringTable.LookupString125())
            {
                return EvaluateDirectParent(f, _catalog.RelatedElement(el, RelationKind.Nests));
            }
            if (relation == StringTable.LookupString126())
            {
                return EvaluateDirectParent(f, _catalog.FindSpatialContainer(el));
            }
            if (relation == StringTable.LookupString128())
            {
                // Example: an element with no Voids relation of its own that fills an opening
                // takes, as its parent, the element that opening voids.
                var host = _catalog.RelatedElement(el, RelationKind.Voids);
                if (host is null)
                {
                    var opening = _catalog.RelatedElement(el, RelationKind.Fills);
                    if (opening is not null)
                    {
                        host = _catalog.RelatedElement(opening, RelationKind.Voids);
                    }
                }
                return EvaluateDirectParent(f, host);
            }
            // For any other relation text, each step prefers FindContainer and uses the Nests
            // relation only when no container is found.
            return EvaluateParent(f, el, e => _catalog.FindContainer(e) ?? _catalog.RelatedElement(e, RelationKind.Nests));
        }

        /// <summary>
        /// Walks parentOf upward from the element. The first ancestor whose class matches the facet
        /// entity decides the result on its predefined type alone, and no matching class further up
        /// is tried. No first parent gives NotApplicable; running out of parents or reaching the
        /// hop cap gives Fail.
        /// </summary>
        private RequirementOutcome EvaluateParent(IdsPartOfFacet f, ElementView el, Func<ElementView, ElementView?> parentOf)
        {
            var parent = parentOf(el);
            if (parent is null)
            {
                return RequirementOutcome.NotApplicable;
            }
            var hops = 0;
            // hops++ is a post-increment, so the values 0 through 63 enter the loop and at most 64
            // ancestors are compared.
            while (parent is not null && hops++ < MaxAncestorHops)
            {
                if (IdsMatcher.Matches(f.Entity.Name, parent.IfcClass))
                {
                    if (!PartOfEntityMatches(f.Entity, parent))
                    {
                        return RequirementOutcome.Fail;
                    }
                    return RequirementOutcome.Pass;
                }
                parent = parentOf(parent);
            }
            return RequirementOutcome.Fail;
        }

        /// <summary>
        /// The single parent must match both the entity class and the predefined type; a missing
        /// parent is NotApplicable.
        /// </summary>
        private RequirementOutcome EvaluateDirectParent(IdsPartOfFacet f, ElementView? parent)
        {
            if (parent is null)
            {
                return RequirementOutcome.NotApplicable;
            }
            if (!IdsMatcher.Matches(f.Entity.Name, parent.IfcClass))
            {
                return RequirementOutcome.Fail;
            }
            if (!PartOfEntityMatches(f.Entity, parent))
            {
                return RequirementOutcome.Fail;
            }
            return RequirementOutcome.Pass;
        }

        /// <summary>
        /// Uses the same predefined-type rule as the entity facet, but without the special table
        /// text handled in IfcClassMatches, so that text is pattern-matched like any other.
        /// </summary>
        private bool PartOfEntityMatches(IdsEntityFacet f, ElementView e)
        {
            if (f.PredefinedType is null)
            {
                return true;
            }
            var effPt = _catalog.ResolveName(e);
            return effPt is not null && IdsMatcher.Matches(f.PredefinedType, effPt);
        }

        // ------------------------------------------------------------------ //
        // Found values
        // ------------------------------------------------------------------ //

        /// <summary>
        /// Describes the value found for a facet on an element. Only pass,
        /// fail and not-applicable outcomes carry a description.
        /// </summary>
        public FoundValue? ExplainFailure(IdsFacet facet, ElementView el, RequirementOutcome outcome)
        {
            // Expects the outcome Evaluate returned for the same facet and element, because
            // several explanations branch on it instead of recomputing it.
            if (outcome == RequirementOutcome.Pass)
            {
                return DescribePass(facet, el);
            }
            // Error, and any other outcome, gets no description.
            if (outcome != RequirementOutcome.Fail && outcome != RequirementOutcome.NotApplicable)
            {
                return null;
            }
            return facet switch
            {
                IdsEntityFacet e => ExplainEntity(e, el),
                IdsAttributeFacet a => ExplainAttribute(a, el, outcome),
                IdsPropertyFacet p => ExplainProperty(p, el),
                IdsClassificationFacet c => ExplainClassification(c, el, outcome),
                IdsMaterialFacet => ExplainMaterial(el, outcome),
                IdsPartOfFacet o => ExplainPartOf(o, el),
                _ => null,
            };
        }

        private FoundValue ExplainEntity(IdsEntityFacet f, ElementView el)
        {
            // Repeats the class test from IfcClassMatches. A class mismatch reports the element's
            // own class. A class match means the predefined type caused the failure, so the
            // resolved name, or empty, is reported.
            var match = IdsMatcher.Matches(f.Name, el.IfcClass);
            if (!match && _catalog.IsDefaultSchema)
            {
                var type = _catalog.ResolveTypeReference(el);
                if (type != null)
                {
                    match = IdsMatcher.Matches(f.Name, BaseTypeName(type.IfcClass));
                }
            }
            if (!match)
            {
                return MakeFound(FoundKind.EntityMismatch, el.IfcClass, StringTable.LookupString536(), StringTable.LookupString536());
            }
            return MakeFound(FoundKind.PredefinedTypeMismatch, _catalog.ResolveName(el) ?? string.Empty, StringTable.LookupString536(), StringTable.LookupString536());
        }

        private FoundValue ExplainAttribute(IdsAttributeFacet f, ElementView el, RequirementOutcome outcome)
        {
            // NotApplicable means no attribute with a value matched the name. For a failure the
            // attributes are scanned again. The first non-empty value that cannot be converted is
            // reported as unsupported, and the first that misses the value restriction is reported
            // as a mismatch. If neither happens, the failure came from all matches being empty, so
            // the first empty value is formatted and reported.
            if (outcome == RequirementOutcome.NotApplicable)
            {
                return MakeFound(FoundKind.Absent, string.Empty, StringTable.LookupString536(), StringTable.LookupString536());
            }

            ValueView? emptyValue = null;
            foreach (var a in el.Attributes)
            {
                if (a.Value is null) continue;
                if (!IdsMatcher.Matches(f.Name, a.Name)) continue;
                if (IsEmpty(a.Value))
                {
                    if (emptyValue is null) emptyValue = a.Value;
                    continue;
                }
                if (!TryGetSiOrString(a.Value, out var siOrStr))
                {
                    return MakeFound(FoundKind.UnsupportedValue, string.Empty, DataTypeOf(a.Value), StringTable.LookupString536());
                }
                if (f.Value is not null && !IdsMatcher.Matches(f.Value, ref siOrStr))
                {
                    return MakeFoundFromValues(FoundKind.ValueMismatch, [a.Value], a.Value.DataType);
                }
            }

            return MakeFound(
                FoundKind.EmptyValue,
                emptyValue is null ? string.Empty : FormatValue(emptyValue),
                emptyValue?.DataType ?? string.Empty,
                StringTable.LookupString536());
        }

        private FoundValue ExplainProperty(IdsPropertyFacet f, ElementView el)
        {
            // Mirrors the property Evaluate walk over the same gathered sets and stops where
            // Evaluate returned. A failing property is re-checked with a fresh PropertyCheckState
            // to recover the reason; if no reason kind was stored, a plain value mismatch over all
            // its values is reported.
            var setMatched = false;
            foreach (var ps in GatherPropertySets(el))
            {
                if (!IdsMatcher.Matches(f.PropertySet, ps.SetName)) continue;
                setMatched = true;

                var nameMatched = false;
                PropertyView? emptyProperty = null;
                foreach (var p in ps.Properties)
                {
                    if (!IdsMatcher.Matches(f.BaseName, p.Name))
                        continue;

                    if (!IsNonEmpty(p))
                    {
                        if (emptyProperty is null) emptyProperty = p;
                        continue;
                    }

                    nameMatched = true;
                    var state = new PropertyCheckState();
                    if (!PropertyValueMatches(f, p, state))
                    {
                        if (state.FoundKind is { } kind)
                        {
                            return MakeFoundFromValues(kind, state.Values, state.DataType);
                        }
                        return MakeFoundFromValues(FoundKind.ValueMismatch, ValuesOf(p), DataTypeOf(p));
                    }
                }

                // A matching set with no non-empty matching property reports a missing property.
                // If an empty match was seen, it reports an empty value typed by the first such
                // match.
                if (!nameMatched)
                {
                    return emptyProperty is null
                        ? MakeFound(FoundKind.PropertyMissing, string.Empty, StringTable.LookupString536(), StringTable.LookupString536())
                        : MakeFound(FoundKind.EmptyValue, string.Empty, DataTypeOf(emptyProperty), StringTable.LookupString536());
                }
            }

            // No set name matched, so the whole property set is reported missing.
            if (!setMatched)
            {
                return MakeFound(FoundKind.PropertySetMissing, string.Empty, StringTable.LookupString536(), StringTable.LookupString536());
            }
            // Reached when every matching set held a passing property; a generic value mismatch
            // with no value is returned.
            return MakeFound(FoundKind.ValueMismatch, string.Empty, StringTable.LookupString536(), StringTable.LookupString536());
        }

        /// <summary>
        /// Removes null entries and unset values and keeps the order. It is used for the three
        /// bounded slots, any of which may be missing.
        /// </summary>
        private static List<ValueView> NonEmptyValues(IEnumerable<ValueView?> values)
        {
            return values
                .Where(v => v is not null && v.KindCase != ValueView.KindOneofCase.None)
                .Select(v => v!)
                .ToList();
        }

        /// <summary>
        /// Bounded properties give their present bounds in upper, lower, set-point order.
        /// References give defining values, then defined values. Every other kind gives its plain
        /// values.
        /// </summary>
        private static IReadOnlyList<ValueView> ValuesOf(PropertyView p)
        {
            switch (p.Kind)
            {
                case PropertyKind.Bounded:
                    return NonEmptyValues([p.UpperBound, p.LowerBound, p.SetPoint]);
                case PropertyKind.Reference:
                    return [.. p.DefiningValues, .. p.DefinedValues];
                default:
                    return p.Values;
            }
        }

        /// <summary>
        /// Makes the same data type choice for enumerations as PropertyValueMatches. Otherwise it
        /// uses the first reported value's type, or empty when there is no value.
        /// </summary>
        private static string DataTypeOf(PropertyView p)
        {
            if (p.Kind == PropertyKind.Enumerated && p.DeclaredType.Length > 0)
            {
                return p.DeclaredType;
            }
            var values = ValuesOf(p);
            if (values.Count <= 0)
            {
                return string.Empty;
            }
            return values[0].DataType;
        }

        /// <summary>
        /// Labels the kinds PropertyValueMatches cannot compare. Any kind other than the three
        /// listed gets an empty label.
        /// </summary>
        private static string KindName(PropertyKind kind)
        {
            switch (kind)
            {
                case PropertyKind.Unresolved:
                    return StringTable.LookupString537();
                case PropertyKind.Complex:
                    return StringTable.LookupString538();
                case PropertyKind.ComplexQuantity:
                    return StringTable.LookupString539();
                default:
                    return string.Empty;
            }
        }

        private FoundValue ExplainClassification(IdsClassificationFacet f, ElementView el, RequirementOutcome outcome)
        {
            // The value is tested before the system, and valueFound looks at the codes of every
            // reference, not only those in a matching system. If no code matches, codes are listed
            // from the system-matching references, or from all references when none match the
            // system. If a code matches but no reference has a matching system, the systems
            // present are listed. Otherwise the code and the system matched on different
            // references.
            if (outcome == RequirementOutcome.NotApplicable)
            {
                return MakeFound(FoundKind.Absent, string.Empty, StringTable.LookupString536(), StringTable.LookupString536());
            }
            var refs = ClassificationsFor(el);
            var matching = refs.Where(c =>
                f.System is null || (c.HasSystem && IdsMatcher.Matches(f.System, c.System))).ToList();

            var valueFound = f.Value is null
                || refs.Any(c => c.Codes.Any(code => code.Length > 0 && IdsMatcher.Matches(f.Value, code)));
            if (!valueFound)
            {
                return MakeFound(
                    FoundKind.ValueMismatch,
                    StringCollapse((matching.Count > 0 ? matching : refs).SelectMany(c => c.Codes)),
                    StringTable.LookupString536(),
                    StringTable.LookupString536());
            }

            if (matching.Count == 0)
            {
                return MakeFound(
                    FoundKind.SystemMismatch,
                    StringCollapse(refs.Where(c => c.HasSystem).Select(c => c.System)),
                    StringTable.LookupString536(),
                    StringTable.LookupString536());
            }

            return MakeFound(
                FoundKind.ValueMismatch,
                StringCollapse(matching.SelectMany(c => c.Codes)),
                StringTable.LookupString536(),
                StringTable.LookupString536());
        }

        private FoundValue ExplainMaterial(ElementView el, RequirementOutcome outcome)
        {
            // Uses the same element-then-type material lookup as Evaluate. With no material the
            // result is absent; otherwise every non-empty name and category is collapsed into one
            // value.
            var material = el.Material ?? _catalog.ResolveTypeReference(el)?.Material;
            if (outcome == RequirementOutcome.NotApplicable || material is null)
            {
                return MakeFound(FoundKind.Absent, string.Empty, StringTable.LookupString536(), StringTable.LookupString536());
            }
            return MakeFound(FoundKind.ValueMismatch, StringCollapse(MaterialNames(material)), StringTable.LookupString536(), StringTable.LookupString536());
        }

        private static IEnumerable<string> MaterialNames(MaterialView material)
        {
            // Yields the set name, then the four fields of each part, empty ones included;
            // StringCollapse later removes empties and repeats.
            yield return material.SetName;
            foreach (var part in material.Parts)
            {
                yield return part.PartName;
                yield return part.PartCategory;
                yield return part.MaterialName;
                yield return part.MaterialCategory;
            }
        }

        private FoundValue ExplainPartOf(IdsPartOfFacet f, ElementView el)
        {
            // Uses the same relation dispatch as the part-of Evaluate, so explanations stay
            // consistent with outcomes only while the two stay alike.
            var relation = f.Relation;
            if (relation == StringTable.LookupString124())
            {
                return ExplainParent(f, el, e => _catalog.RelatedElement(e, RelationKind.Aggregates));
            }
            if (relation == StringTable.LookupString127())
            {
                return ExplainParent(f, el, e => _catalog.RelatedElement(e, RelationKind.AssignsToGroup));
            }
            if (relation == StringTable.LookupString125())
            {
                return ExplainDirectParent(f, _catalog.RelatedElement(el, RelationKind.Nests));
            }
            if (relation == StringTable.LookupString126())
            {
                return ExplainDirectParent(f, _catalog.FindSpatialContainer(el));
            }
            if (relation == StringTable.LookupString128())
            {
                var host = _catalog.RelatedElement(el, RelationKind.Voids);
                if (host is null)
                {
                    var opening = _catalog.RelatedElement(el, RelationKind.Fills);
                    if (opening is not null)
                    {
                        host = _catalog.RelatedElement(opening, RelationKind.Voids);
                    }
                }
                return ExplainDirectParent(f, host);
            }
            return ExplainParent(f, el, e => _catalog.FindContainer(e) ?? _catalog.RelatedElement(e, RelationKind.Nests));
        }

        private FoundValue ExplainParent(IdsPartOfFacet f, ElementView el, Func<ElementView, ElementView?> parentOf)
        {
            // Walks the same chain as EvaluateParent. A matching class means the predefined type
            // failed, so that ancestor's resolved name is reported. Otherwise every visited
            // ancestor's class, up to the hop cap, is listed. Example: parents of classes B then
            // C, with a facet that needs D, report B and C joined by the table separator.
            var parent = parentOf(el);
            if (parent is null)
            {
                return MakeFound(FoundKind.Absent, string.Empty, StringTable.LookupString536(), StringTable.LookupString536());
            }
            var ancestors = new List<string>();
            // hops is incremented after each step here, which gives the same cap of 64 ancestors
            // as the post-increment in EvaluateParent.
            for (var hops = 0; parent is not null && hops < MaxAncestorHops; parent = parentOf(parent), hops++)
            {
                if (IdsMatcher.Matches(f.Entity.Name, parent.IfcClass))
                {
                    return MakeFound(FoundKind.PredefinedTypeMismatch, _catalog.ResolveName(parent) ?? string.Empty, StringTable.LookupString536(), StringTable.LookupString536());
                }
                ancestors.Add(parent.IfcClass);
            }
            return MakeFound(FoundKind.EntityMismatch, StringCollapse(ancestors), StringTable.LookupString536(), StringTable.LookupString536());
        }

        private FoundValue ExplainDirectParent(IdsPartOfFacet f, ElementView? parent)
        {
            // Reports, in this order: no parent, the parent's wrong class, or else its predefined
            // type.
            if (parent is null)
            {
                return MakeFound(FoundKind.Absent, string.Empty, StringTable.LookupString536(), StringTable.LookupString536());
            }
            if (!IdsMatcher.Matches(f.Entity.Name, parent.IfcClass))
            {
                return MakeFound(FoundKind.EntityMismatch, parent.IfcClass, StringTable.LookupString536(), StringTable.LookupString536());
            }
            return MakeFound(FoundKind.PredefinedTypeMismatch, _catalog.ResolveName(parent) ?? string.Empty, StringTable.LookupString536(), StringTable.LookupString536());
        }

        private FoundValue DescribePass(IdsFacet facet, ElementView el)
        {
            // Reports what satisfied each facet kind: the element class, the non-empty matching
            // attribute values, the values of every non-empty matching property across matching
            // sets, the codes of system-matching classifications, the material names, or the class
            // of the ancestor found for a part-of facet.
            switch (facet)
            {
                case IdsEntityFacet:
                    return MakeFound(FoundKind.Satisfied, el.IfcClass, StringTable.LookupString536(), StringTable.LookupString536());
                case IdsAttributeFacet attribute:
                {
                    var values = el.Attributes
                        .Where(a => a.Value is not null && IdsMatcher.Matches(attribute.Name, a.Name) && !IsEmpty(a.Value))
                        .Select(a => a.Value)
                        .ToList();
                    return MakeFoundFromValues(FoundKind.Satisfied, values, values.Count > 0 ? values[0].DataType : string.Empty);
                }
                case IdsPropertyFacet property:
                {
                    var values = new List<ValueView>();
                    var dataType = string.Empty;
                    foreach (var ps in GatherPropertySets(el).Where(s => IdsMatcher.Matches(property.PropertySet, s.SetName)))
                    {
                        foreach (var p in ps.Properties.Where(x => IdsMatcher.Matches(property.BaseName, x.Name) && IsNonEmpty(x)))
                        {
                            if (values.Count == 0)
                            {
                                // The data type comes from the first property that contributes
                                // values; later properties add values without changing it.
                                dataType = DataTypeOf(p);
                            }
                            values.AddRange(ValuesOf(p));
                        }
                    }
                    return MakeFoundFromValues(FoundKind.Satisfied, values, dataType);
                }
                case IdsClassificationFacet classification:
                {
                    var matching = ClassificationsFor(el)
                        .Where(c => classification.System is null || (c.HasSystem && IdsMatcher.Matches(classification.System, c.System)))
                        .ToList();
                    var codes = StringCollapse(matching.SelectMany(c => c.Codes));
                    // When the matching references carry no codes, their system names are reported
                    // instead.
                    return MakeFound(
                        FoundKind.Satisfied,
                        codes.Length > 0 ? codes : StringCollapse(matching.Select(c => c.System)),
                        StringTable.LookupString536(),
                        StringTable.LookupString536());
                }
                case IdsMaterialFacet:
                {
                    var material = el.Material ?? _catalog.ResolveTypeReference(el)?.Material;
                    return MakeFound(
                        FoundKind.Satisfied,
                        material is null ? string.Empty : StringCollapse(MaterialNames(material)),
                        StringTable.LookupString536(),
                        StringTable.LookupString536());
                }
                case IdsPartOfFacet partOf:
                {
                    // ExplainPartOf returns PredefinedTypeMismatch exactly when it reached a
                    // parent whose class matches, so that kind is the signal to look up the
                    // matched class.
                    var found = ExplainPartOf(partOf, el);
                    return MakeFound(
                        FoundKind.Satisfied,
                        found is not null && found.Kind == FoundKind.PredefinedTypeMismatch ? MatchedAncestorClass(partOf, el) : string.Empty,
                        StringTable.LookupString536(),
                        StringTable.LookupString536());
                }
                default:
                    return MakeFound(FoundKind.Satisfied, string.Empty, StringTable.LookupString536(), StringTable.LookupString536());
            }
        }

        private string MatchedAncestorClass(IdsPartOfFacet f, ElementView el)
        {
            // Repeats the relation dispatch of ExplainPartOf to find the first parent, then walks
            // upward with the same step for each relation. For the three direct-parent relations
            // the next step is null, so only the first parent is compared. The result is the first
            // matching class, or empty when none matches within the hop cap.
            var relation = f.Relation;
            ElementView? next;
            if (relation == StringTable.LookupString124())
            {
                next = _catalog.RelatedElement(el, RelationKind.Aggregates);
            }
            else if (relation == StringTable.LookupString127())
            {
                next = _catalog.RelatedElement(el, RelationKind.AssignsToGroup);
            }
            else if (relation == StringTable.LookupString125())
            {
                next = _catalog.RelatedElement(el, RelationKind.Nests);
            }
            else if (relation == StringTable.LookupString126())
            {
                next = _catalog.FindSpatialContainer(el);
            }
            else if (relation == StringTable.LookupString128())
            {
                next = _catalog.RelatedElement(el, RelationKind.Voids);
                if (next is null)
                {
                    var opening = _catalog.RelatedElement(el, RelationKind.Fills);
                    if (opening is not null)
                    {
                        next = _catalog.RelatedElement(opening, RelationKind.Voids);
                    }
                }
            }
            else
            {
                next = _catalog.FindContainer(el) ?? _catalog.RelatedElement(el, RelationKind.Nests);
            }

            var current = next;
            // The body sets next, and the loop's iterator copies it into current, so the step
            // chosen for the relation takes effect on the following pass.
            for (var hops = 0; current is not null && hops < MaxAncestorHops; current = next, hops++)
            {
                if (IdsMatcher.Matches(f.Entity.Name, current.IfcClass))
                {
                    return current.IfcClass;
                }
                if (relation == StringTable.LookupString124())
                {
                    next = _catalog.RelatedElement(current, RelationKind.Aggregates);
                }
                else if (relation == StringTable.LookupString127())
                {
                    next = _catalog.RelatedElement(current, RelationKind.AssignsToGroup);
                }
                else if (relation == StringTable.LookupString125()
                         || relation == StringTable.LookupString126()
                         || relation == StringTable.LookupString128())
                {
                    next = null;
                }
                else
                {
                    next = _catalog.FindContainer(current) ?? _catalog.RelatedElement(current, RelationKind.Nests);
                }
            }
            return string.Empty;
        }

        private FoundValue MakeFoundFromValues(FoundKind kind, IReadOnlyList<ValueView> values, string dataType)
        {
            // Empty formatted texts are dropped before collapsing. A unit name is looked up from
            // the data type only when at least one value is real or integer; text and boolean
            // values get no unit.
            var texts = values.Select(FormatValue).Where(t => t.Length > 0);
            var numeric = values.Any(v => v.KindCase == ValueView.KindOneofCase.Real || v.KindCase == ValueView.KindOneofCase.Integer);
            return MakeFound(kind, StringCollapse(texts), dataType, numeric ? ReferenceTables.GetMappedNameOrEmpty(dataType) : string.Empty);
        }

        private static FoundValue MakeFound(
            FoundKind kind,
            string value = "",
            string dataType = "",
            string unit = "")
        {
            // Every FoundValue is built here. The value is cut to MaxTextLength code points and
            // the cut is flagged, the data type is normalised by FoundValueDataType, and the unit
            // is stored as given.
            var (truncated, wasTruncated) = Truncate(value);
            return new FoundValue
            {
                Kind = kind,
                Value = truncated,
                DataType = FoundValueDataType(dataType),
                Unit = unit,
                Truncated = wasTruncated,
            };
        }

        private string FormatValue(ValueView v)
        {
            // Numbers are shown in SI as plain decimal text through BigDecimal, using the same
            // conversion as TryGetSiOrString, so the reported number is the one that was compared.
            // Integers without a unit keep invariant-culture integer text. Booleans and complex
            // values use table texts, and lists are collapsed recursively.
            switch (v.KindCase)
            {
                case ValueView.KindOneofCase.Text:
                    return v.Text;
                case ValueView.KindOneofCase.Real:
                    return BigDecimal.FromDouble(_catalog.UnitResolver.ToSi(v.Real, v.DataType, v.Unit)).ToPlainString();
                case ValueView.KindOneofCase.Integer:
                    if (!UnitResolver.HasUnit(v.DataType))
                    {
                        return v.Integer.ToString(CultureInfo.InvariantCulture);
                    }
                    return BigDecimal.FromDouble(_catalog.UnitResolver.ToSi(v.Integer, v.DataType, v.Unit)).ToPlainString();
                case ValueView.KindOneofCase.Boolean:
                    return v.Boolean ? StringTable.LookupString23() : StringTable.LookupString22();
                case ValueView.KindOneofCase.Complex:
                    return StringTable.LookupString540();
                case ValueView.KindOneofCase.ListValue:
                    return StringCollapse(v.Items.Items.Select(FormatValue));
                default:
                    return string.Empty;
            }
        }

        private static string DataTypeOf(ValueView v)
        {
            // An explicit data type wins. Lists and references without one get fallback labels,
            // and other kinds give empty.
            if (v.DataType.Length > 0)
            {
                return v.DataType;
            }
            if (v.KindCase == ValueView.KindOneofCase.ListValue)
            {
                return StringTable.LookupString542();
            }
            if (v.KindCase == ValueView.KindOneofCase.Reference)
            {
                return StringTable.LookupString541();
            }
            return string.Empty;
        }

        private static string StringCollapse(IEnumerable<string> values, bool keepEmpty = false)
        {
            // Joins distinct strings in first-seen order with the table separator, comparing
            // ordinally, and skips empty strings unless keepEmpty is set. Appending stops once the
            // text passes 512 characters, so the result can exceed 512 by up to one entry;
            // Truncate cuts it later. Example: "a", "", "b", "a" give "a", the separator, then
            // "b".
            var seen = new HashSet<string>(StringComparer.Ordinal);
            var sb = new StringBuilder();
            foreach (var current in values)
            {
                if (!keepEmpty && current.Length == 0)
                    continue;
                if (seen.Add(current))
                {
                    if (sb.Length > 0)
                        sb.Append(StringTable.LookupString543());
                    sb.Append(current);
                    if (sb.Length > 512)
                        break;
                }
            }
            return sb.ToString();
        }

        private static (string, bool) Truncate(string v)
        {
            // Copies up to MaxTextLength code points. A valid surrogate pair is copied whole and
            // counts as one, and an unpaired surrogate becomes U+FFFD. Example: 300 plain
            // characters give the first 256 and true. Exactly 256 characters give all of them and
            // false, because the loop ends before the cap test runs again.
            var sb = new StringBuilder(Math.Min(v.Length, 512));
            var count = 0;
            for (var i = 0; i < v.Length;)
            {
                if (count >= MaxTextLength)
                {
                    return (sb.ToString(), true);
                }
                var c = v[i];
                if (char.IsHighSurrogate(c) && i + 1 < v.Length &&
                    char.IsLowSurrogate(v[i + 1]))
                {
                    sb.Append(c).Append(v[i + 1]);
                    i += 2;
                }
                else
                {
                    sb.Append(char.IsSurrogate(c) ? '\uFFFD' : c);
                    i++;
                }
                count++;
            }
            return (sb.ToString(), false);
        }

        private static string FoundValueDataType(string value)
        {
            // Upper-cases with the invariant culture and returns empty for text longer than 128
            // characters or containing anything but A–Z, digits and underscore. Example:
            // "IfcLengthMeasure" becomes "IFCLENGTHMEASURE", while "Ifc Label", which has a space,
            // becomes empty.
            var s = value.ToUpperInvariant();
            if (s.Length > 128)
                return string.Empty;
            foreach (var c in s)
            {
                var ok = (c >= 'A' && c <= 'Z') || c == '_' || (c >= '0' && c <= '9');
                if (!ok)
                    return string.Empty;
            }
            return s;
        }

        private sealed class PropertySetGroup
        {
            /// <summary>
            /// One merged set built by GatherPropertySets; Properties is mutable so that later sets
            /// with the same name can replace or append entries.
            /// </summary>
            public PropertySetGroup(string setName)
            {
                SetName = setName;
            }

            public string SetName { get; }

            public List<PropertyView> Properties { get; } = new List<PropertyView>();
        }

        internal sealed class PropertyCheckState
        {
            /// <summary>
            /// FoundKind starts null, and ExplainProperty treats a null left after a failed check
            /// as a plain value mismatch.
            /// </summary>
            public FoundKind? FoundKind { get; set; }

            public IReadOnlyList<ValueView> Values { get; set; } = Array.Empty<ValueView>();

            public string DataType { get; set; } = string.Empty;
        }
    }
}
