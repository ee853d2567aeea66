/*
 * Works out, for one element and one export version, the element class, its type class and the
 * PredefinedType of each. Classify tries its sources in a fixed order: furniture group, explicit
 * ExportAs, curtain kind, template, per-category defaults, then structural type. Most of them act
 * only while earlier ones left the class unresolved, and an explicit PredefinedType is applied
 * last. Every candidate is built through ExportClassResolution, which looks names up in the
 * version's IfcSchemaTable, maps them to concrete entities and a matching type entity, and drops
 * classes the version excludes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Resources;

namespace Caltania.Bim.Ids.Cad;

/// <summary>
/// Decides the IFC class, the PredefinedType and the type-object class that an element is
/// exported as.
/// </summary>
public static class IfcExportClassifier
{
    public static ExportClass? Classify(
        ExportClassFacts facts,
        IfcExportVersion version,
        Func<string, (string ExportAs, string PredefinedType)?>? defaults = null)
    {
        ExportClassResolution ifcClass;
        ExportClassResolution typedClass;
        bool isTypeObject;
        string? predefined;
        string typeExportAs;
        IfcSchemaTable table;
        string? typedPredefined;
        IfcEntityInfo? entityInfo;
        string entityPredefined;
        IfcEntityInfo? typeEntity;
        string typePredefined;

        // An element flagged as not exported, or whose template is flagged so, gets no class at
        // all and the caller receives null.
        if (facts.Exported == false)
            return null;

        if (facts.Template is { Exported: false })
            return null;

        // Step 1: an explicit ExportAs parameter wins, and still gets its PredefinedType worked out.
        ifcClass = ExportClassResolution.CreateEmpty(version);
        // Elements in a furniture group take a fixed class from the string table first, which also
        // skips the ExportAs step below because that step only runs while the class is unresolved.
        if (facts.InFurnitureGroup)
        {
            ifcClass = ExportClassResolution.CreateFor(StringTable.ResourceString1267(), version);
        }

        isTypeObject = false;

        if (ifcClass.IsUnresolved())
        {
            // The element's own ExportAs wins over its type's; blank or whitespace counts as
            // absent.
            typeExportAs = !IsBlank(facts.ExportAs) ? facts.ExportAs : facts.TypeExportAs;

            if (!IsBlank(typeExportAs))
            {
                (string cls, string predefined) split = SplitClass(typeExportAs);
                string cls = split.cls;
                string classPredefined = split.predefined;
                typedClass = ResolveEntityClass(cls, version);

                // The ExportAs class is kept only when it resolved and is string-table entry 1268
                // or descends from it. Only then is isTypeObject set, which later skips the
                // curtain and structural overrides.
                if (!typedClass.IsUnresolved() && version.Table.IsSubTypeOf(typedClass.GetPrimaryClass(), StringTable.ResourceString1268(), false))
                {
                    ifcClass = typedClass;
                    isTypeObject = true;
                }

                // On a resolution that is still empty, SetPredefinedType stores null, so the
                // PredefinedType split off here survives only when the class above was kept.
                if (classPredefined.Length > 0)
                    ifcClass.SetPredefinedType(classPredefined);
            }
        }

        // Curtain walls and curtain roofs get their own class.
        if (!isTypeObject)
        {
            // A curtain wall or roof replaces whatever class is held, even the furniture-group
            // one, and carries the current PredefinedType over. CreateFor re-checks that value
            // against the new class and drops it if the class does not accept it.
            ifcClass = facts.Curtain switch
            {
                ExportCurtainKind.Wall => ExportClassResolution.CreateFor(StringTable.ResourceString1269(), version, ifcClass.PredefinedType),
                ExportCurtainKind.Roof => ExportClassResolution.CreateFor(StringTable.ResourceString1270(), version, ifcClass.PredefinedType),
                _ => ifcClass,
            };
        }

        predefined = null;

        // Step 2: the template's class and PredefinedType.
        if (ifcClass.IsUnresolved() && facts.Template is { IfcClass.Length: > 0 } template)
        {
            // The template's PredefinedType is remembered even when its class equals entry 596 and
            // so is not resolved here; it is applied near the end.
            predefined = template.PredefinedType;

            if (!string.Equals(template.IfcClass, StringTable.ResourceString596(), StringComparison.OrdinalIgnoreCase))
            {
                // ResolveEntityClass gives an empty resolution for a name without the required
                // prefix, so Step 3 can still run.
                ifcClass = ResolveEntityClass(template.IfcClass!, version);
                ifcClass.SetPredefinedType(predefined);
            }
        }

        // Step 3: per category defaults, used only while no class is known yet.
        if (ifcClass.IsUnresolved())
        {
            (string ExportAs, string PredefinedType)? tuple;

            if (defaults == null)
            {
                (string ExportAs, string PredefinedType)? nullable = default((string ExportAs, string PredefinedType)?);
                tuple = nullable;
            }
            else
            {
                // The delegate is called with the element's category; no delegate, or a result
                // without a value, means no default.
                tuple = defaults(facts.Category);
            }

            (string ExportAs, string PredefinedType)? perCategoryDefault = tuple;
            if (perCategoryDefault.HasValue)
            {
                (string exportAs2, string? defaultPredefined) = perCategoryDefault.GetValueOrDefault();
                ifcClass = ExportClassResolution.CreateFor(exportAs2, version, defaultPredefined);

                // A template PredefinedType takes precedence. Only when none was given does the
                // default's PredefinedType, as CreateFor validated it, become the candidate.
                if (IsBlank(predefined))
                    predefined = ifcClass.PredefinedType;
            }
        }

        // Step 4: a structural type replaces an unresolved or proxy class.
        if (!isTypeObject)
            ifcClass = ApplyStructuralType(ifcClass, facts.StructuralType, version);

        // An explicit PredefinedType, on the element or else on its type, wins.
        typedPredefined = !IsBlank(facts.PredefinedType) ? facts.PredefinedType : facts.TypePredefinedType;

        // Example: with template PredefinedType "A" and element PredefinedType "B", "B" is
        // applied; with both element and type values blank, "A" stays.
        if (!IsBlank(typedPredefined))
            predefined = typedPredefined;

        // SetPredefinedType re-validates against the current classes, so a value neither class
        // accepts leaves PredefinedType null rather than keeping an earlier one.
        if (!IsBlank(predefined))
            ifcClass.SetPredefinedType(predefined);

        // An element still unresolved after every source gets null, the same as a non-exported
        // element.
        if (ifcClass.IsUnresolved())
            return null;

        // On IFC2x3 an axis-extruded wall of this class is re-classed, keeping its PredefinedType.
        if (version.IsIfc2x3 && facts.AxisExtrusionWall
            && ifcClass.GetPrimaryClass().Equals(StringTable.ResourceString1271(), StringComparison.OrdinalIgnoreCase))
        {
            // CreateFor re-validates this PredefinedType against the replacement class and drops
            // it if that class does not accept it.
            typedPredefined = ifcClass.PredefinedType;
            ifcClass = ExportClassResolution.CreateFor(StringTable.ResourceString1272(), version, typedPredefined);
        }

        table = version.Table;

        // A class that lists PredefinedTypes falls back to its default one.
        entityInfo = table.Find(ifcClass.GetPrimaryClass());

        // When the element entity lists PredefinedTypes, the result is the held value if it is
        // listed, else entry 1273 if the list contains it, else empty. An unknown entity or an
        // empty list also gives empty. Example: held "X" is not listed and the list contains entry
        // 1273, so the result is entry 1273.
        if (entityInfo is { PredefinedTypes.Count: > 0 })
        {
            entityPredefined = table.ValidPredefinedType(ifcClass.PredefinedType, ifcClass.GetPrimaryClass())
                             ?? (entityInfo.PredefinedTypes.Contains(StringTable.ResourceString1273()) ? StringTable.ResourceString1273() : string.Empty);
        }
        else
        {
            entityPredefined = string.Empty;
        }

        typePredefined = string.Empty;

        // The type class gets its own PredefinedType by the same rule against its own list, so the
        // element and type values can differ.
        if (ifcClass.GetSecondaryClass().Length > 0)
        {
            typeEntity = table.Find(ifcClass.GetSecondaryClass());
            string typeValue;

            if (typeEntity is { PredefinedTypes.Count: > 0 })
            {
                typeValue = table.ValidPredefinedType(ifcClass.PredefinedType, ifcClass.GetSecondaryClass())
                                 ?? (typeEntity.PredefinedTypes.Contains(StringTable.ResourceString1273()) ? StringTable.ResourceString1273() : string.Empty);
            }
            else
            {
                typeValue = string.Empty;
            }

            typePredefined = typeValue;
        }

        // Both class names are upper-cased invariantly; the PredefinedType strings keep the
        // spelling they were found with.
        return new ExportClass(ifcClass.GetPrimaryClass().ToUpperInvariant(), ifcClass.GetSecondaryClass().ToUpperInvariant(), entityPredefined, typePredefined, isTypeObject);
    }

    /// <summary>
    /// Splits an ExportAs string at '.' into its class and its PredefinedType.
    /// </summary>
    public static (string Class, string Predefined) SplitClass(string text)
    {
        // RemoveEmptyEntries drops empty pieces, and only the first two pieces are used, so
        // "A.B.C" gives ("A", "B"). With a single non-empty piece the whole trimmed text comes
        // back as the class: "A." gives ("A.", "") and ".B" gives (".B", "").
        string[] parts = text.Split(new char[1] { '.' }, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length <= 1)
            return new ValueTuple<string, string>(text.Trim(), string.Empty);
        return new ValueTuple<string, string>(parts[0].Trim(), parts[1].Trim());
    }

    /// <summary>
    /// Resolves a class name through the version's rename table, falling back to the proxy class
    /// when nothing can be resolved.
    /// </summary>
    internal static ExportClassResolution ResolveEntityClass(string ifcClass, IfcExportVersion version)
    {
        // Upper-casing first lets the ordinal prefix and suffix checks ignore case. A name without
        // the prefix in entry 1274 gives an empty resolution.
        string trimmed = ifcClass.Trim().ToUpperInvariant();

        if (!trimmed.StartsWith(StringTable.ResourceString1274(), StringComparison.Ordinal))
            return ExportClassResolution.CreateEmpty(version);

        // When the name ends with entry 1253, its last four characters are cut, and that shorter
        // name is mapped and resolved. The rename table is picked by version, and names it lacks
        // pass through unchanged.
        string lookup = trimmed.EndsWith(StringTable.ResourceString1253(), StringComparison.Ordinal) ? trimmed.Substring(0, trimmed.Length - 4) : trimmed;
        ExportClassResolution resolved = ExportClassResolution.CreateFor((version.IsIfc2x3 ? Ifc2x3ClassMap : ClassMap).TryGetValue(lookup, out var mapped) ? mapped : lookup, version);

        // A prefixed name that still resolves to nothing falls back to the class in entry 1275,
        // the same class ApplyStructuralType treats as replaceable.
        if (resolved.IsUnresolved())
            resolved = ExportClassResolution.CreateFor(StringTable.ResourceString1275(), version);

        return resolved;
    }

    /// <summary>
    /// Replaces the class from the element's structural type only when it is unresolved, its
    /// element class is entry 1275, or its type class is entry 1276, the pair Normalize can
    /// produce. Any other class is returned as it is.
    /// </summary>
    private static ExportClassResolution ApplyStructuralType(
        ExportClassResolution classWithError,
        string? structuralType,
        IfcExportVersion version)
    {
        if (!classWithError.IsUnresolved() &&
            !string.Equals(classWithError.GetPrimaryClass(), StringTable.ResourceString1275(), StringComparison.OrdinalIgnoreCase) &&
            !string.Equals(classWithError.GetSecondaryClass(), StringTable.ResourceString1276(), StringComparison.OrdinalIgnoreCase))
        {
            return classWithError;
        }

        string? aggregate = classWithError.PredefinedType;
        ExportClassResolution ifcClass;

        // Structural types are matched ordinally and case-sensitively. Three branches supply a
        // default PredefinedType when the held one is blank, while the entry 73 branch passes the
        // held one through, even null. An unmatched type returns the input unchanged, resolved or
        // not.
        if (structuralType == StringTable.ResourceString70())
        {
            ifcClass = ExportClassResolution.CreateFor(StringTable.ResourceString1277(), version, IsBlank(aggregate) ? StringTable.ResourceString1278() : aggregate);
            return ifcClass;
        }

        if (structuralType == StringTable.ResourceString71())
        {
            ifcClass = ExportClassResolution.CreateFor(StringTable.ResourceString59(), version, IsBlank(aggregate) ? StringTable.ResourceString1279() : aggregate);
            return ifcClass;
        }

        if (structuralType == StringTable.ResourceString73())
        {
            ifcClass = ExportClassResolution.CreateFor(StringTable.ResourceString1280(), version, aggregate);
            return ifcClass;
        }

        if (structuralType == StringTable.ResourceString72())
        {
            ifcClass = ExportClassResolution.CreateFor(StringTable.ResourceString1281(), version, IsBlank(aggregate) ? StringTable.ResourceString1282() : aggregate);
            return ifcClass;
        }

        return classWithError;
    }

    private static bool IsBlank(string? text) => string.IsNullOrWhiteSpace(text);

    /// <summary>
    /// These are ResolveEntityClass's rename tables, one per schema family. Keys compare
    /// case-insensitively, and lookups arrive upper-cased anyway.
    /// </summary>
    private static readonly Dictionary<string, string> Ifc2x3ClassMap = new(StringComparer.OrdinalIgnoreCase)
    {
        [StringTable.ResourceString1283()] = StringTable.ResourceString1284(),
        [StringTable.ResourceString1285()] = StringTable.ResourceString1286(),
        [StringTable.ResourceString1287()] = StringTable.ResourceString1288(),
    };

    private static readonly Dictionary<string, string> ClassMap = new(StringComparer.OrdinalIgnoreCase)
    {
        [StringTable.ResourceString1289()] = StringTable.ResourceString1290(),
        [StringTable.ResourceString1291()] = StringTable.ResourceString1292(),
        [StringTable.ResourceString1293()] = StringTable.ResourceString1294(),
    };

    /// <summary>
    /// An element class and its type class under resolution, together with their PredefinedType.
    /// </summary>
    internal sealed class ExportClassResolution
    {
        private readonly IfcExportVersion version;

        private string primaryClass = string.Empty;
        private string secondaryClass = string.Empty;

        private ExportClassResolution(IfcExportVersion version) => this.version = version;

        public string GetPrimaryClass() => primaryClass;
        private void SetPrimaryClass(string value) => primaryClass = value;

        public string GetSecondaryClass() => secondaryClass;
        private void SetSecondaryClass(string value) => secondaryClass = value;

        public string? PredefinedType { get; private set; }

        /// <summary>
        /// Only the element class decides this; a type class alone never makes the resolution
        /// resolved.
        /// </summary>
        public bool IsUnresolved() => GetPrimaryClass().Length == 0;

        public static ExportClassResolution CreateEmpty(IfcExportVersion version) => new ExportClassResolution(version);

        public static ExportClassResolution CreateFor(string ifcClass, IfcExportVersion version, string? predefined = null)
        {
            var builder = new ExportClassResolution(version);
            // The order matters: Initialize picks the classes, Normalize may re-initialise or
            // clear them, and only then is the PredefinedType validated, against the final
            // classes.
            builder.Initialize(ifcClass);
            builder.Normalize();

            if (!IsBlank(predefined))
                builder.SetPredefinedType(predefined);

            return builder;
        }

        /// <summary>
        /// Keeps only a PredefinedType the class accepts, and tries the type class when the element
        /// class does not accept it.
        /// </summary>
        public void SetPredefinedType(string? predefined)
        {
            // A blank value clears any earlier PredefinedType instead of keeping it.
            if (IsBlank(predefined))
            {
                PredefinedType = null;
                return;
            }

            IfcSchemaTable table = version.Table;
            // A match is stored in the table's own spelling, whatever case was passed in.
            string? predefined2 = GetPrimaryClass().Length > 0 ? table.ValidPredefinedType(predefined!, GetPrimaryClass()) : null;

            // A value the element class rejects, or one that matches entry 1273 there, is retried
            // against the type class. Without a type class, it is retried against the type name
            // derived from the element class. That result replaces the element-class match even
            // when it is null.
            if (predefined2 == null || predefined2 == StringTable.ResourceString1273())
            {
                string exportAs2 = GetSecondaryClass().Length > 0 ? GetSecondaryClass() : GetPrimaryClass().Length > 0 ? GetTypeName(GetPrimaryClass()) : string.Empty;
                predefined2 = exportAs2.Length > 0 ? table.ValidPredefinedType(predefined!, exportAs2) : null;
            }

            PredefinedType = predefined2;
        }

        /// <summary>
        /// Works out the element class and its type class from the given class name.
        /// </summary>
        private void Initialize(string ifcClass)
        {
            IfcSchemaTable table = version.Table;
            bool isIfc2x3 = version.IsIfc2x3;
            // A name ending in entry 1253 names a type entity, and four characters are cut to get
            // the element class. The names in entries 3847 and 3848 count as such names too, with
            // five characters cut; GetTypeName returns them for entries 3850 and 3849 on IFC2x3.
            bool longName = ifcClass.EndsWith(StringTable.ResourceString1253(), StringComparison.OrdinalIgnoreCase);
            int shorten = 4;

            if (!longName &&
                (string.Equals(ifcClass, StringTable.ResourceString3847(), StringComparison.OrdinalIgnoreCase) ||
                 string.Equals(ifcClass, StringTable.ResourceString3848(), StringComparison.OrdinalIgnoreCase)))
            {
                longName = true;
                shorten = 5;
            }

            if (longName)
            {
                string shortened = ifcClass.Substring(0, ifcClass.Length - shorten);
                IfcEntityInfo? entity = table.Find(shortened);
                string proxyIfcClass;

                // An unknown or abstract element class falls back to FindProxyClass on the
                // shortened name, while the type class is resolved from the full name.
                if (entity == null || entity.IsAbstract)
                {
                    proxyIfcClass = FindProxyClass(shortened) ?? string.Empty;
                }
                else
                {
                    proxyIfcClass = entity.Name;
                }

                SetPrimaryClass(proxyIfcClass);
                SetSecondaryClass(FindConcreteClass(ifcClass) ?? FindProxyClass(ifcClass) ?? string.Empty);
                return;
            }

            SetPrimaryClass(FindConcreteClass(ifcClass) ?? FindProxyClass(ifcClass) ?? string.Empty);

            // Other names get their type name by appending entry 587. The exception is the two
            // IFC2x3 classes in entries 3849 and 3850, which append entry 3851 instead.
            string type = isIfc2x3 && (string.Equals(ifcClass, StringTable.ResourceString3849(), StringComparison.OrdinalIgnoreCase)
                                       || string.Equals(ifcClass, StringTable.ResourceString3850(), StringComparison.OrdinalIgnoreCase))
                          ? ifcClass + StringTable.ResourceString3851()
                          : ifcClass + StringTable.ResourceString587();

            SetSecondaryClass(FindConcreteClass(type) ?? string.Empty);

            if (GetSecondaryClass().Length > 0)
                return;

            // Without a direct type class, ancestors are tried nearest first, skipping the class
            // itself. Reaching entry 1268 or entry 3852 ends the search with the type class empty.
            // Otherwise the first ancestor whose derived type name, or a proxy of it, is a
            // concrete entity supplies the type class.
            foreach (IfcEntityInfo entity2 in table.Ancestry(ifcClass).Skip(1))
            {
                if (entity2.Name.Equals(StringTable.ResourceString1268(), StringComparison.OrdinalIgnoreCase))
                    break;

                if (entity2.Name.Equals(StringTable.ResourceString3852(), StringComparison.OrdinalIgnoreCase))
                    return;

                string abstractName = GetTypeName(entity2.Name);
                string? type2;
                IfcEntityInfo? entity3 = table.Find(abstractName);
                type2 = entity3 != null ? entity3.Name : FindProxyClass(abstractName);

                if (type2 != null)
                {
                    IfcEntityInfo? entity4 = table.Find(type2);

                    if (entity4 is { IsAbstract: false })
                    {
                        SetSecondaryClass(entity4.Name);
                        return;
                    }
                }
            }
        }

        private void Normalize()
        {
            if (!version.IsIfc2x3)
            {
                // Outside IFC2x3, an element class ending in entry 3853 or 3854 loses its last 12
                // or 13 characters, gains entry 3856 when the remainder equals entry 3855, and the
                // resolution is re-initialised from it. Only the first matching suffix applies,
                // and the result is not checked again.
                foreach ((string suffix, int maxLength) in new (string, int)[2]
                {
                    (StringTable.ResourceString3853(), 12),
                    (StringTable.ResourceString3854(), 13)
                })
                {
                    if (!GetPrimaryClass().EndsWith(suffix, StringComparison.OrdinalIgnoreCase))
                        continue;

                    string text = GetPrimaryClass().Substring(0, GetPrimaryClass().Length - maxLength);

                    if (text.Equals(StringTable.ResourceString3855(), StringComparison.OrdinalIgnoreCase))
                        text += StringTable.ResourceString3856();

                    Initialize(text);
                    break;
                }
            }

            // The exclusion checks run after any re-initialisation, so they see the final names.
            // An excluded element class clears the type class too, leaving the resolution
            // unresolved.
            if (GetSecondaryClass().Length > 0 && !version.Allows(GetSecondaryClass()))
                SetSecondaryClass(string.Empty);

            if (GetPrimaryClass().Length > 0 && !version.Allows(GetPrimaryClass()))
            {
                SetPrimaryClass(string.Empty);
                SetSecondaryClass(string.Empty);
            }

            // Outside IFC2x3, an element class equal to entry 3857 becomes the entry 1275/1276
            // pair. This runs after the exclusion checks, so that pair is not checked against
            // them.
            if (GetPrimaryClass().Equals(StringTable.ResourceString3857(), StringComparison.OrdinalIgnoreCase) && !version.IsIfc2x3)
            {
                SetPrimaryClass(StringTable.ResourceString1275());
                SetSecondaryClass(StringTable.ResourceString1276());
            }
        }

        /// <summary>
        /// The class itself when it is concrete and exportable, or the nearest concrete ancestor of an
        /// abstract class.
        /// </summary>
        private string? FindConcreteClass(string ifcClass)
        {
            IfcSchemaTable table = version.Table;
            IfcEntityInfo? entity = table.Find(ifcClass);
            if (entity == null)
            {
                return null;
            }

            // A concrete entity is accepted when it is a strict subtype of entry 3858 and also a
            // strict subtype of entry 1268 or at or below entry 3852. It is also accepted when it
            // is at or below entry 3859, or a type object. Because && binds before ||, the
            // expression groups this way.
            if (!entity.IsAbstract)
            {
                if (!(table.IsSubTypeOf(entity.Name, StringTable.ResourceString3858(), true)
                      && (table.IsSubTypeOf(entity.Name, StringTable.ResourceString1268(), true)
                          || table.IsSubTypeOf(entity.Name, StringTable.ResourceString3852(), false))
                      || (table.IsSubTypeOf(entity.Name, StringTable.ResourceString3859(), false) || table.IsTypeEntity(entity.Name))))
                {
                    return null;
                }

                return entity.Name;
            }

            // An abstract entity yields its nearest concrete ancestor without the acceptance test
            // above; having none gives null.
            foreach (IfcEntityInfo ancestor in table.Ancestry(entity.Name).Skip(1))
            {
                if (!ancestor.IsAbstract)
                    return ancestor.Name;
            }

            return null;
        }

        /// <summary>
        /// Climbs the supertype chain for a concrete class named after a supertype.
        /// </summary>
        private string? FindProxyClass(string ifcClass)
        {
            IfcSchemaTable table = version.Table;

            // On IFC2x3, the name in entry 1294 maps straight to the entity in entry 3860 when
            // that entity exists and is concrete.
            if (version.IsIfc2x3 && ifcClass.Equals(StringTable.ResourceString1294(), StringComparison.OrdinalIgnoreCase))
            {
                IfcEntityInfo? wall = table.Find(StringTable.ResourceString3860());
                if (wall == null || wall.IsAbstract)
                {
                    return null;
                }

                return wall.Name;
            }

            // A name already ending in entry 587 is used as it is; any other name is first turned
            // into its type name.
            string baseName = ifcClass.EndsWith(StringTable.ResourceString587(), StringComparison.OrdinalIgnoreCase)
                ? ifcClass
                : GetTypeName(ifcClass);

            IfcEntityInfo? entity = table.Find(baseName);
            // The walk starts at the base entity's supertype. Each supertype name longer than four
            // characters loses its last four, and the first such name that is a concrete entity is
            // returned. An unknown base or supertype ends the walk with null.
            while (entity?.Supertype != null)
            {
                IfcEntityInfo? super = table.Find(entity.Supertype);
                if (super == null)
                {
                    break;
                }

                if (super.Name.Length > 4)
                {
                    IfcEntityInfo? shortened = table.Find(super.Name.Substring(0, super.Name.Length - 4));
                    if (shortened != null && !shortened.IsAbstract)
                    {
                        return shortened.Name;
                    }
                }

                entity = super;
            }

            return null;
        }

        private string GetTypeName(string ifcClass)
        {
            bool isIfc2x3 = version.IsIfc2x3;

            // Most names just get entry 587 appended, but a few fixed names map elsewhere. On
            // IFC2x3, the two classes from Initialize's special case map to the long names it cuts
            // five characters from, and four more names share entry 3866.
            if (ifcClass.Equals(StringTable.ResourceString1268(), StringComparison.OrdinalIgnoreCase))
                return StringTable.ResourceString3861();

            if (ifcClass.Equals(StringTable.ResourceString3858(), StringComparison.OrdinalIgnoreCase))
                return StringTable.ResourceString1302();

            if (isIfc2x3)
            {
                if (ifcClass.Equals(StringTable.ResourceString3850(), StringComparison.OrdinalIgnoreCase))
                    return StringTable.ResourceString3848();

                if (ifcClass.Equals(StringTable.ResourceString3849(), StringComparison.OrdinalIgnoreCase))
                    return StringTable.ResourceString3847();

                if (ifcClass.Equals(StringTable.ResourceString3862(), StringComparison.OrdinalIgnoreCase)
                    || ifcClass.Equals(StringTable.ResourceString3863(), StringComparison.OrdinalIgnoreCase)
                    || ifcClass.Equals(StringTable.ResourceString3864(), StringComparison.OrdinalIgnoreCase)
                    || ifcClass.Equals(StringTable.ResourceString3865(), StringComparison.OrdinalIgnoreCase))
                {
                    return StringTable.ResourceString3866();
                }
            }

            return ifcClass + StringTable.ResourceString587();
        }
    }
}
