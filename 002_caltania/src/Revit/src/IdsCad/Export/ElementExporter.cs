/*
 * Picks which model elements of a Revit document are exported and, for each one, gathers the facts
 * that IfcExportClassifier turns into an export class. The constructor loads a layer table keyed
 * by category id, taken from the string passed in or from a file under the common application data
 * folder, and builds the resolver that ResolveTemplate calls when no layer entry matches.
 * GetExportableElements filters the document's elements, and GetStoryCount, GetStackedOwnerName
 * and Classify are then called for each element. Classify runs GatherFacts and falls back to the
 * CadMapping class rule before calling the classifier. Two caches, stairs by support and story
 * counts, fill on demand and are never cleared, so one instance belongs to one unchanged document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using Caltania.Bim.Ids.Cad;
using Resources;

namespace Annotations
{
    /// <summary>
    /// Selects the model elements to export and gathers the per-element facts the IFC classifier reads.
    /// </summary>
    internal sealed class ElementExporter
    {
        /// <summary>
        /// Category ids compared with Category.Id.Value or wrapped in an ElementId by
        /// ResolveMatchingCategory; the structural ones replace a family instance's own category
        /// according to its structural usage.
        /// </summary>
        private const long StairsPartCategoryId = -2000123;
        private const long LinesCategoryId = -2000051;
        private const long CurtainCategoryId = -2000090;
        private const long OtherFramingCategoryId = -2001321;
        private const long GirderCategoryId = -2001322;
        private const long JoistCategoryId = -2001323;
        private const long PurlinCategoryId = -2001324;
        private const long HorizontalBracingCategoryId = -2001325;
        private const long VerticalBracingCategoryId = -2001326;
        private const long KickerBracingCategoryId = -2001328;
        private const long TrussWebCategoryId = -2009606;
        private const long AutomaticUsageCategoryId = -2009605;

        private static readonly Type[] ExcludedTypes = Type.EmptyTypes;

        private static readonly BuiltInCategory[] ExcludedCategories = Array.Empty<BuiltInCategory>();

        private readonly Document document;
        private readonly IfcExportVersion version;
        private readonly CadMapping mapping;
        /// <summary>
        /// Layer templates by category id, parsed once in the constructor; when it has entries,
        /// ResolveTemplate checks it before asking the resolver.
        /// </summary>
        private readonly Dictionary<long, ExportCategoryInfo> bureauLayerMap;
        /// <summary>
        /// Called with a matching category id and a wall function group; a null result or an empty
        /// mapping makes ResolveTemplate try its next option.
        /// </summary>
        private readonly Func<ElementId, WallFunctionGroup, ExportCategoryInfo> resolver;
        /// <summary>
        /// Shared by every geometry read in this class and built with default settings.
        /// </summary>
        private static readonly Options geometryOptions = new Options();

        /// <summary>
        /// The project's stairs, keyed by the id of one of their supports.
        /// </summary>
        private Dictionary<long, Stairs> stairsBySupport;
        /// <summary>
        /// Story counts keyed by stairs id, so the runs, landings, railings and supports of one
        /// stairs compute the count only once.
        /// </summary>
        private readonly Dictionary<long, int> storyCounts = new Dictionary<long, int>();

        public ElementExporter(Document document, IfcExportVersion version, CadMapping mapping, string bureauLayers)
        {
            this.document = document;
            this.version = version;
            this.mapping = mapping;
            // Only a null argument causes the file to be read; an empty string parses to an empty
            // table, which means no layers.
            bureauLayerMap = ParseLayers(bureauLayers ?? ReadBureauLayers(document));
            resolver = CreateResolver(document);
        }

        /// <summary>
        /// Yields lazily while the collector is enumerated, so the document must stay open and
        /// unchanged until enumeration ends. Each check skips the element with continue, and only
        /// an element that passes every check is returned.
        /// </summary>
        public IEnumerable<Element> GetExportableElements()
        {
            // Keeps instances but not element types, and only elements with no owner view, so
            // view-specific items never reach the category checks.
            FilteredElementCollector collector = new FilteredElementCollector(document).WhereElementIsNotElementType().WherePasses(new ElementOwnerViewFilter(ElementId.InvalidElementId));
            foreach (Element element in collector)
            {
                Category category = element.Category;
                // An element with no category, or with a category that is not a model category, is
                // skipped here. Later code reads category.Id without a null check and relies on
                // this.
                if (category == null || category.CategoryType != CategoryType.Model || ExcludedTypes.Any(type => type.IsInstanceOfType(element)) || ExcludedCategories.Any(excluded => category.Id == new ElementId(excluded)))
                {
                    continue;
                }

                // The stacked wall container is dropped; its member walls are separate elements
                // and go through these checks on their own.
                if (element is Wall stackedWall && stackedWall.WallType != null && stackedWall.WallType.Kind == WallKind.Stacked)
                {
                    continue;
                }

                // Skips a wall with a curtain grid when it is a member of a stacked wall whose
                // owner also has a curtain grid.
                if (element is Wall wall && wall.CurtainGrid != null && IsStackedInCurtainWall(element))
                {
                    continue;
                }

                // Because && binds tighter than ||, this drops spatial elements that are unplaced
                // or have zero area, and separately drops curve elements in any category other
                // than LinesCategoryId.
                if (element is SpatialElement spatial && (spatial.Location == null || spatial.Area <= 0.0) || element is CurveElement && category.Id.Value != LinesCategoryId)
                {
                    continue;
                }

                // Elements in the main model have a null DesignOption and are kept; only elements
                // in a non-primary option are dropped.
                if (element.DesignOption != null && !element.DesignOption.IsPrimary)
                {
                    continue;
                }

                ElementId demolishedPhaseId = element.DemolishedPhaseId;
                // An element with any demolished phase is skipped, whatever phase is being
                // exported.
                if (demolishedPhaseId != null && demolishedPhaseId != ElementId.InvalidElementId)
                {
                    continue;
                }

                // Only family instances, stairs landings and stairs parts must show real solid or
                // mesh geometry. Because this is the last check, the geometry read runs only for
                // elements that passed every cheaper test.
                if ((element is FamilyInstance || element is StairsLanding || category.Id.Value == StairsPartCategoryId) && !HasModelGeometry(element))
                {
                    continue;
                }

                yield return element;
            }
        }

        /// <summary>
        /// Whether the element has physical model geometry: a solid with volume or a mesh with triangles.
        /// An element whose geometry cannot be read is treated as having some.
        /// </summary>
        private static bool HasModelGeometry(Element element)
        {
            try
            {
                // A null geometry counts as no geometry. Only Revit's ApplicationException is
                // caught; any other exception reaches the code enumerating GetExportableElements.
                GeometryElement geometry = element.get_Geometry(geometryOptions);
                if (geometry != null)
                {
                    return HasModelGeometry(geometry);
                }

                return false;
            }
            catch (Autodesk.Revit.Exceptions.ApplicationException)
            {
            }

            return true;
        }

        private static bool HasModelGeometry(GeometryElement geometry)
        {
            // Recursion handles GeometryInstance for families.
            foreach (GeometryObject current in geometry)
            {
                Solid solid = current as Solid;
                if (solid != null)
                {
                    // A solid must exceed 1E-09 cubic feet, so empty or degenerate solids with
                    // zero volume do not count.
                    if (solid.Volume > 1E-09)
                    {
                        return true;
                    }

                    // A solid below the threshold does not end the search; the next object is
                    // checked.
                    continue;
                }

                Mesh mesh = current as Mesh;
                if (mesh != null)
                {
                    if (mesh.NumTriangles > 0)
                    {
                        return true;
                    }

                    continue;
                }

                GeometryInstance instance = current as GeometryInstance;
                if (instance != null)
                {
                    // GetInstanceGeometry gives the family's geometry placed in the model; only
                    // whether it holds a qualifying solid or mesh matters here.
                    GeometryElement instanceGeometry = instance.GetInstanceGeometry();
                    if (instanceGeometry != null && HasModelGeometry(instanceGeometry))
                    {
                        return true;
                    }
                }
            }

            // Reached when nothing qualifies, including empty geometry and geometry that holds
            // only curves or points.
            return false;
        }

        private bool IsStackedInCurtainWall(Element element)
        {
            // A wall that is not a stacked member, or whose owner cannot be found or is not a
            // wall, gives false.
            if (element is Wall wall && wall.StackedWallOwnerId != ElementId.InvalidElementId)
            {
                return document.GetElement(wall.StackedWallOwnerId) is Wall owner && owner.CurtainGrid != null;
            }

            return false;
        }

        /// <summary>
        /// Floors return their slab count, elements tied to stairs return that stairs' story count,
        /// and every other element returns 1.
        /// </summary>
        public int GetStoryCount(Element element)
        {
            if (element is Floor floor)
            {
                return CountFloorSlabs(floor);
            }

            Stairs stairs;
            if (element is Stairs ownStairs)
            {
                stairs = ownStairs;
            }
            else if (element is StairsRun run)
            {
                stairs = run.GetStairs();
            }
            else if (element is StairsLanding landing)
            {
                stairs = landing.GetStairs();
            }
            else if (element is Railing railing && railing.HostId != ElementId.InvalidElementId)
            {
                // A railing hosted on anything other than stairs gives null here, so its count is
                // 1.
                stairs = document.GetElement(railing.HostId) as Stairs;
            }
            else if (element.Category != null && element.Category.Id.Value == StairsPartCategoryId)
            {
                // Stairs parts are matched through the stairs that list them as supports; an
                // unmatched part counts 1 story.
                stairs = FindStairsBySupport(element);
            }
            else
            {
                stairs = null;
            }

            if (stairs == null)
            {
                return 1;
            }

            long stairsId = ToLongId(stairs.Id);
            // Cached per stairs, so for example a run and its landing share the value computed
            // first.
            if (storyCounts.TryGetValue(stairsId, out var value))
            {
                return value;
            }

            int num;
            if (stairs.MultistoryStairsId != ElementId.InvalidElementId && document.GetElement(stairs.MultistoryStairsId) is MultistoryStairs multistoryStairs)
            {
                // For multistory stairs, the count is the number of levels this stairs is placed
                // on: three placement levels return 3, and an empty set still returns 1.
                num = Math.Max(1, multistoryStairs.GetStairsPlacementLevels(stairs).Count);
            }
            else
            {
                // Otherwise NumberOfStories is used, with a floor of 1.
                num = Math.Max(1, stairs.NumberOfStories);
            }

            storyCounts[stairsId] = num;
            return num;
        }

        /// <summary>
        /// Counts the floor's slabs: one per separate volume of each of its solids.
        /// </summary>
        private static int CountFloorSlabs(Floor floor)
        {
            try
            {
                // A null geometry or a Revit exception both give 1, so a floor always counts as at
                // least one slab.
                GeometryElement geometry = floor.get_Geometry(geometryOptions);
                if (geometry == null)
                {
                    return 1;
                }

                int num = 0;
                foreach (GeometryObject current in geometry)
                {
                    Solid solid = current as Solid;
                    if (solid != null && solid.Volume > 1E-09)
                    {
                        // SplitVolumes splits a solid into its disjoint pieces: a floor whose
                        // solid forms two separate pieces adds 2. Solids at or below the volume
                        // threshold add nothing.
                        num += SolidUtils.SplitVolumes(solid).Count;
                    }
                }

                // If no solid qualified, the total is 0 and Math.Max raises it to 1.
                return Math.Max(1, num);
            }
            catch (Autodesk.Revit.Exceptions.ApplicationException)
            {
                return 1;
            }
        }

        /// <summary>
        /// Finds the stairs an element supports, building the reverse association from <c>GetStairsSupports()</c> once.
        /// </summary>
        private Stairs FindStairsBySupport(Element element)
        {
            Stairs stairs;
            if (stairsBySupport == null)
            {
                // Built on the first call only. Stairs added afterwards are not seen, and a
                // support listed by two stairs maps to the one enumerated last.
                stairsBySupport = new Dictionary<long, Stairs>();
                foreach (Stairs candidate in new FilteredElementCollector(document).OfClass(typeof(Stairs)).Cast<Stairs>())
                {
                    foreach (ElementId supportId in candidate.GetStairsSupports())
                    {
                        stairsBySupport[ToLongId(supportId)] = candidate;
                    }
                }
            }

            if (!stairsBySupport.TryGetValue(ToLongId(element.Id), out stairs))
            {
                return null;
            }

            return stairs;
        }

        public string GetStackedOwnerName(Element element)
        {
            // Returns a value only when the wall is a member of a stacked wall whose owner really
            // is of the Stacked kind; every other element, including a missing owner, gives an
            // empty string.
            if (!(element is Wall wall && wall.StackedWallOwnerId != ElementId.InvalidElementId && document.GetElement(wall.StackedWallOwnerId) is Wall owner && owner.WallType != null && owner.WallType.Kind == WallKind.Stacked))
            {
                return string.Empty;
            }

            return ElementValues.FormatElementId(owner.Id);
        }

        /// <summary>
        /// The class the writer files <paramref name="element" /> under, or <c>null</c> when no class applies.
        /// </summary>
        public ExportClass Classify(Element element, ElementType type, out bool weak)
        {
            // weak becomes true only when the CadMapping rule supplies the template; templates
            // from stairs parts, layers or the resolver leave it false.
            weak = false;
            ExportClassFacts facts = GatherFacts(element, type);
            if (facts.Template == null)
            {
                // The rule is looked up by built-in category name, which is empty for a category
                // that is not built in.
                CadClassRule rule = mapping.ClassOf(facts.Category);
                if (rule != null && rule.IfcClass != null && rule.IfcClass.Length > 0)
                {
                    facts.Template = new ExportCategoryInfo(true, rule.IfcClass, rule.PredefinedType);
                    weak = rule.Weak;
                }
            }

            // The classifier gets LookupExportDefault so it can ask the mapping for named
            // defaults.
            ExportClass exportClass = IfcExportClassifier.Classify(facts, version, new Func<string, (string, string)?>(LookupExportDefault));
            // A result whose class equals this string-table value is turned into null, so the
            // caller sees no class.
            if (exportClass != null && exportClass.IfcClass == StringTable.ResourceString58())
            {
                return null;
            }

            return exportClass;
        }

        private ExportClassFacts GatherFacts(Element element, ElementType type)
        {
            // Requires a non-null category, since category.Id is read without checks;
            // GetExportableElements guarantees this for the elements it yields.
            Category category = element.Category;
            var resolved = ResolveMatchingCategory(element, category);
            ElementId matching = resolved.Item1;
            WallFunctionGroup wallFunction = resolved.Item2;
            ExportClassFacts facts = new ExportClassFacts
            {
                Category = GetBuiltInCategoryName(category.Id)
            };

            // Stairs runs, landings and stairs parts get fixed templates from the string table and
            // never consult layers or the resolver; all other elements go through ResolveTemplate.
            facts.Template = element is StairsRun ? new ExportCategoryInfo(true, StringTable.ResourceString63(), string.Empty) : element is StairsLanding ? new ExportCategoryInfo(true, StringTable.ResourceString61(), StringTable.ResourceString62()) : category.Id.Value == StairsPartCategoryId ? new ExportCategoryInfo(true, StringTable.ResourceString59(), StringTable.ResourceString60()) : ResolveTemplate(matching, wallFunction, category);
            // GetTextParameter reads the built-in parameter when this Revit build defines it,
            // otherwise the parameter named by the string-table value.
            facts.ExportAs = GetTextParameter(element, ParameterLookup.ExportAsParameter, StringTable.ResourceString64());
            facts.TypeExportAs = (type == null) ? null : GetTextParameter(type, ParameterLookup.TypeExportAsParameter, StringTable.ResourceString64());
            facts.PredefinedType = GetTextParameter(element, ParameterLookup.PredefinedTypeParameter, StringTable.ResourceString65());
            facts.TypePredefinedType = (type == null) ? null : GetTextParameter(type, ParameterLookup.TypePredefinedTypeParameter, StringTable.ResourceString65());
            // Three states: true, false, or null when neither the instance nor the type decides.
            facts.Exported = GetExportedFlag(element, type);
            facts.Curtain = GetCurtainKind(element);
            // Non-family elements get an empty string instead of null.
            facts.StructuralType = ((element is FamilyInstance instance) ? StructuralTypeName(instance.StructuralType) : string.Empty);
            Wall wall = element as Wall;
            facts.AxisExtrusionWall = wall != null && IsAxisExtrusionWall(wall);
            return facts;
        }

        /// <summary>
        /// Walls in the walls category get a function group from their type's function. Family
        /// instances whose structural usage maps to an id get that id as the matching category.
        /// Everything else keeps its own category. Exterior is also the group returned for every
        /// non-wall element, and ResolveTemplate treats it as having no function.
        /// </summary>
        private static (ElementId Matching, WallFunctionGroup WallFunction) ResolveMatchingCategory(Element element, Category category)
        {
            if (element is Wall wall && wall.WallType != null && category.Id == new ElementId(BuiltInCategory.OST_Walls))
            {
                WallFunctionGroup group;
                switch (wall.WallType.Function)
                {
                    case WallFunction.Interior:
                        group = WallFunctionGroup.Interior;
                        break;
                    case WallFunction.Exterior:
                        group = WallFunctionGroup.Foundation;
                        break;
                    case WallFunction.Foundation:
                        group = WallFunctionGroup.Retaining;
                        break;
                    case WallFunction.Retaining:
                        group = WallFunctionGroup.Soffit;
                        break;
                    case WallFunction.Soffit:
                        group = WallFunctionGroup.CoreShaft;
                        break;
                    case WallFunction.CoreShaft:
                        group = WallFunctionGroup.Other;
                        break;
                    default:
                        group = WallFunctionGroup.Exterior;
                        break;
                }

                return (category.Id, group);
            }

            if (element is FamilyInstance instance)
            {
                long? usageCategoryId;
                switch (instance.StructuralUsage)
                {
                    case StructuralInstanceUsage.Brace:
                        usageCategoryId = VerticalBracingCategoryId;
                        break;
                    case StructuralInstanceUsage.Girder:
                        usageCategoryId = GirderCategoryId;
                        break;
                    case StructuralInstanceUsage.HorizontalBracing:
                        usageCategoryId = HorizontalBracingCategoryId;
                        break;
                    case StructuralInstanceUsage.Joist:
                        usageCategoryId = JoistCategoryId;
                        break;
                    case StructuralInstanceUsage.KickerBracing:
                        usageCategoryId = KickerBracingCategoryId;
                        break;
                    case StructuralInstanceUsage.Other:
                        // Usage Other maps to OtherFramingCategoryId only for structural framing;
                        // in any other category it falls through to the element's own category.
                        usageCategoryId = category.Id == new ElementId(BuiltInCategory.OST_StructuralFraming) ? OtherFramingCategoryId : (long?)null;
                        break;
                    case StructuralInstanceUsage.Purlin:
                        usageCategoryId = PurlinCategoryId;
                        break;
                    case StructuralInstanceUsage.TrussWeb:
                        usageCategoryId = TrussWebCategoryId;
                        break;
                    case StructuralInstanceUsage.Automatic:
                        usageCategoryId = AutomaticUsageCategoryId;
                        break;
                    default:
                        usageCategoryId = null;
                        break;
                }

                if (usageCategoryId.HasValue)
                {
                    // The usage id replaces the element's own category for lookups, and
                    // ResolveTemplate then uses the own category as its fallback.
                    return (new ElementId(usageCategoryId.Value), WallFunctionGroup.Exterior);
                }
            }

            return (category.Id, WallFunctionGroup.Exterior);
        }

        /// <summary>
        /// Lookup order: layers by matching id, then own category, then parent category; then the
        /// resolver by function group, then by matching id alone, then by the fallback id. For
        /// example, a framing instance with usage Girder tries GirderCategoryId, then the framing
        /// category, then its parent in the layer table.
        /// </summary>
        private ExportCategoryInfo ResolveTemplate(ElementId matching, WallFunctionGroup wallFunction, Category category)
        {
            // Bureau layers, when present, take precedence over the resolver.
            if (bureauLayerMap.Count > 0)
            {
                if (bureauLayerMap.TryGetValue(ToLongId(matching), out var value) || bureauLayerMap.TryGetValue(ToLongId(category.Id), out value))
                {
                    return value;
                }

                if (category.Parent != null && bureauLayerMap.TryGetValue(ToLongId(category.Parent.Id), out value))
                {
                    return value;
                }
            }

            // The Exterior group is skipped here because the next call already asks the resolver
            // with Exterior.
            if (wallFunction != WallFunctionGroup.Exterior)
            {
                ExportCategoryInfo byFunction = resolver(matching, wallFunction);
                if (byFunction != null && !IsEmptyMapping(byFunction))
                {
                    return byFunction;
                }
            }

            ExportCategoryInfo byCategory = resolver(matching, WallFunctionGroup.Exterior);
            if (byCategory != null && !IsEmptyMapping(byCategory))
            {
                return byCategory;
            }

            // When the matching id differs from the own category, the own category is the
            // fallback; otherwise the parent category is, which is null for a top-level category.
            ElementId fallbackId = matching != category.Id ? category.Id : category.Parent?.Id;
            if (fallbackId != null)
            {
                ExportCategoryInfo fallback = resolver(fallbackId, WallFunctionGroup.Exterior);
                // Unlike the earlier steps, the fallback result is returned even when it is an
                // empty mapping.
                if (fallback != null)
                {
                    return fallback;
                }
            }

            // May return null or an empty mapping; the facts then carry that template to the
            // classifier.
            return byCategory;
        }

        private static bool IsEmptyMapping(ExportCategoryInfo info)
        {
            // Exported but with no class and no predefined type. An entry that is not exported
            // counts as a real exclusion, not an empty mapping. Both strings must be non-null.
            return info.Exported && info.IfcClass.Length == 0 && info.PredefinedType.Length == 0;
        }

        private static Func<ElementId, WallFunctionGroup, ExportCategoryInfo> CreateResolver(Document document)
        {
            return (matching, wallFunction) => null;
        }

        private static string ReadBureauLayers(Document document)
        {
            // The path is built from the common application data folder, a folder name, a second
            // folder named from a string-table value followed by the Revit version number, and a
            // file name.
            string path = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), StringTable.ResourceString66(), StringTable.ResourceString67() + document.Application.VersionNumber, StringTable.ResourceString68());
            try
            {
                // A missing file gives null, and so do IO and access errors caught below; the
                // constructor then parses that as no layers.
                return System.IO.File.Exists(path) ? System.IO.File.ReadAllText(path) : null;
            }
            catch (System.IO.IOException)
            {
            }
            catch (System.UnauthorizedAccessException)
            {
            }

            return null;
        }

        /// <summary>
        /// Keyed by category id.
        /// </summary>
        private static Dictionary<long, ExportCategoryInfo> ParseLayers(string text)
        {
            // Layers with no category id are ignored, and a later layer for the same id replaces
            // an earlier one.
            Dictionary<long, ExportCategoryInfo> dictionary = new Dictionary<long, ExportCategoryInfo>();
            if (string.IsNullOrEmpty(text))
            {
                return dictionary;
            }

            foreach (ExportLayer layer in ExportLayers.Parse(text))
            {
                long? categoryId = layer.CategoryId;
                if (categoryId.HasValue)
                {
                    // An empty class, or a class equal to this string-table value compared without
                    // case, marks the category as not exported with an empty class; its predefined
                    // type is kept.
                    bool excluded = layer.IfcClass.Length == 0 || layer.IfcClass.Equals(StringTable.ResourceString69(), StringComparison.OrdinalIgnoreCase);
                    dictionary[categoryId.Value] = new ExportCategoryInfo(!excluded, excluded ? string.Empty : layer.IfcClass, layer.PredefinedType);
                }
            }

            return dictionary;
        }

        private static bool? GetExportedFlag(Element element, ElementType type)
        {
            // Instance value 1 means true and 2 means false; any other value, or no value, falls
            // through to the type. For example, instance 0 with type 2 gives false.
            if (ParameterLookup.ExportedParameter.HasValue)
            {
                BuiltInParameter item = ParameterLookup.ExportedParameter.GetValueOrDefault();
                Parameter parameter = element.get_Parameter(item);
                if (parameter != null && parameter.HasValue)
                {
                    switch (parameter.AsInteger())
                    {
                        case 1:
                            return true;
                        case 2:
                            return false;
                    }
                }
            }

            if (type != null && ParameterLookup.TypeExportedParameter.HasValue)
            {
                BuiltInParameter item2 = ParameterLookup.TypeExportedParameter.GetValueOrDefault();
                Parameter typeParameter = type.get_Parameter(item2);
                if (typeParameter != null && typeParameter.HasValue)
                {
                    switch (typeParameter.AsInteger())
                    {
                        case 1:
                            return true;
                        case 2:
                            return false;
                    }
                }
            }

            // Null when neither parameter exists in this build or neither holds 1 or 2.
            return null;
        }

        /// <summary>
        /// Whether the wall is a basic, non-curtain wall on a straight or arced axis whose stacked owner has no openings.
        /// </summary>
        private bool IsAxisExtrusionWall(Wall wall)
        {
            WallType wallType = wall.WallType;
            // Checks run from cheapest to most costly, so the stacked-owner and opening lookups
            // happen only for basic walls without a curtain grid.
            if (wallType == null || wallType.Kind != WallKind.Basic || wall.CurtainGrid != null || IsStackedInCurtainWall(wall))
            {
                return false;
            }

            // Walls on other curve types, such as ellipses or splines, and walls with no curve
            // location give false.
            if (!(wall.Location is LocationCurve locationCurve && (locationCurve.Curve is Line || locationCurve.Curve is Arc)))
            {
                return false;
            }

            // Openings are searched on the stacked owner, not on the wall itself; a wall that is
            // not a stacked member skips this test.
            if (wall.StackedWallOwnerId != ElementId.InvalidElementId && document.GetElement(wall.StackedWallOwnerId) is Wall owner && owner.GetDependentElements(new ElementClassFilter(typeof(Opening))).Count > 0)
            {
                return false;
            }

            return true;
        }

        private static ExportCurtainKind GetCurtainKind(Element element)
        {
            // The CurtainCategoryId category and curtain systems count as curtain walls without
            // any grid check.
            if ((element.Category != null && element.Category.Id.Value == CurtainCategoryId) || element is CurtainSystem)
            {
                return ExportCurtainKind.Wall;
            }

            if (element is Wall wall)
            {
                if (wall.CurtainGrid == null)
                {
                    return ExportCurtainKind.None;
                }

                return ExportCurtainKind.Wall;
            }

            if (element is FootPrintRoof || element is ExtrusionRoof)
            {
                // Only footprint and extrusion roofs are checked; a roof with at least one curtain
                // grid is a curtain roof.
                CurtainGridSet grids = (element is FootPrintRoof footPrintRoof) ? footPrintRoof.CurtainGrids : ((ExtrusionRoof)element).CurtainGrids;
                if (grids == null || grids.Size <= 0)
                {
                    return ExportCurtainKind.None;
                }

                return ExportCurtainKind.Roof;
            }

            return ExportCurtainKind.None;
        }

        private static string StructuralTypeName(StructuralType structuralType)
        {
            // Only beams, braces, columns and footings get a name from the string table; any other
            // structural type gives an empty string.
            switch (structuralType)
            {
                case StructuralType.Beam:
                    return StringTable.ResourceString70();
                case StructuralType.Brace:
                    return StringTable.ResourceString71();
                case StructuralType.Column:
                    return StringTable.ResourceString72();
                case StructuralType.Footing:
                    return StringTable.ResourceString73();
                default:
                    return string.Empty;
            }
        }

        private static string GetTextParameter(Element element, BuiltInParameter? builtInParameter, string name)
        {
            // A null builtInParameter means the parameter is looked up by name instead.
            Parameter parameter = builtInParameter.HasValue ? element.get_Parameter(builtInParameter.GetValueOrDefault()) : element.LookupParameter(name);
            // Only string-stored values count; a numeric parameter with the same name gives null.
            if (parameter != null && parameter.HasValue && parameter.StorageType == StorageType.String)
            {
                string value = parameter.AsString();
                if (!string.IsNullOrWhiteSpace(value))
                {
                    // Blank values give null and others are trimmed, so "  IfcWall " becomes
                    // "IfcWall".
                    return value.Trim();
                }
            }

            return null;
        }

        internal static string GetBuiltInCategoryName(ElementId id)
        {
            // Ids that are not built-in category values, such as user-created categories with
            // positive ids, give an empty string.
            if (!Enum.IsDefined(typeof(BuiltInCategory), (BuiltInCategory)ToLongId(id)))
            {
                return string.Empty;
            }

            return ((BuiltInCategory)ToLongId(id)).ToString();
        }

        /// <summary>
        /// Reads the element id as a 64-bit value, which every dictionary in this class uses as its
        /// key.
        /// </summary>
        internal static long ToLongId(ElementId id)
        {
            return id.Value;
        }

        private (string IfcClass, string PredefinedType)? LookupExportDefault(string name)
        {
            // Null when the mapping has no default for the name, which tells the classifier that
            // no default applies.
            if (!mapping.ExportDefaults.TryGetValue(name, out (string, string) value))
            {
                return null;
            }

            return value;
        }

        #region Helper classes
        /// <summary>
        /// Used only between ResolveMatchingCategory and ResolveTemplate. Exterior is also the
        /// value given to every non-wall element, so ResolveTemplate treats it as having no
        /// function.
        /// </summary>
        internal enum WallFunctionGroup
        {
            Exterior = 0,
            Interior = 1,
            Foundation = 2,
            Retaining = 3,
            Soffit = 4,
            CoreShaft = 5,
            Other = 6,
        }

        /// <summary>
        /// Parameters resolved by name, so a build that lacks one still runs.
        /// </summary>
        private static class ParameterLookup
        {
            /// <summary>
            /// Enum.TryParse is case-sensitive and also accepts numeric strings; a failed parse
            /// gives null.
            /// </summary>
            private static BuiltInParameter? Parse(string name)
            {
                if (!Enum.TryParse<BuiltInParameter>(name, out var result))
                {
                    return null;
                }

                return result;
            }

            /// <summary>
            /// Filled when the class is first used. A null entry makes GetTextParameter look the
            /// parameter up by name, and makes GetExportedFlag skip that parameter.
            /// </summary>
            public static readonly BuiltInParameter? ExportAsParameter = Parse(StringTable.ajU());
            public static readonly BuiltInParameter? TypeExportAsParameter = Parse(StringTable.aju());
            public static readonly BuiltInParameter? PredefinedTypeParameter = Parse(StringTable.ajV());
            public static readonly BuiltInParameter? TypePredefinedTypeParameter = Parse(StringTable.ajv());
            public static readonly BuiltInParameter? ExportedParameter = Parse(StringTable.ajW());
            public static readonly BuiltInParameter? TypeExportedParameter = Parse(StringTable.ajw());
        }
        #endregion Helper classes
    }
}
