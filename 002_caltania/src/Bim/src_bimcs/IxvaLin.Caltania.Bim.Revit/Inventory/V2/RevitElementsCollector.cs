/*
 * Builds the elements section of a building inventory from a Revit document. Each group of
 * elements is picked by category or class and turned into a protobuf record, which is appended to
 * that group's own list on one ElementsSection. Collect runs some groups directly and the rest
 * through CollectBuildingElements, CollectStructure and CollectMep. Every group passes through
 * Bounded, which caps a list at 20,000 records and returns the list's size, so the per-list sizes
 * add up to the count Collect returns. Per-element builders read parameters from the instance and
 * its type, convert internal units, round them, and pass most values through the context's
 * ModelFields before storing them. Reads that may throw are wrapped in TryRead, so a failure
 * leaves a field unset or empty instead of stopping collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Caltania.Bim.Host.Inventory;
using Caltania.Bim.Inventory;
using Caltania.Bim.Privacy;
using Caltania.Privacy.Fields;
using Google.Protobuf.Collections;
using Navigation;
using Resources;
using Records = Caltania.Bim.Inventory.V2;

namespace Annotations;

/// <summary>
/// Reads the physical building straight off the project database: rooms and
/// the envelope, three families of structural members, MEP curves, equipment,
/// systems and spaces.
/// </summary>
internal sealed class ElementsSectionCollector :
	ISectionCollector<ProjectContext, Records.ElementsSection>
{
	/// <summary>One list's output ceiling; collection stops cleanly here.</summary>
	private const int perSectionCap = 20_000;

	/// <summary>
	/// Every category whose <see cref="BuiltInCategory"/> name begins with the
	/// MEP category prefix; collected as low-current devices.
	/// </summary>
	private static readonly BuiltInCategory[] mepCategories =
		Enum.GetValues(typeof(BuiltInCategory))
			.Cast<BuiltInCategory>()
			.Where(category => category.ToString().StartsWith(InventoryFiles.RevitMepCategoryPrefix,
				StringComparison.Ordinal))
			.ToArray();

	/// <summary>
	/// Parameters are identified by raw numeric values cast to BuiltInParameter, and every constant
	/// is read only through get_Parameter or the ElementValues helpers. These two feed only the
	/// product flags built in CollectProduct.
	/// </summary>
	private const BuiltInParameter assemblyCodeParameter = (BuiltInParameter)(-1002500L);
	private const BuiltInParameter classificationCodeParameter = (BuiltInParameter)(-1002502L);

	/// <summary>
	/// roomNameParameter is read for both rooms and MEP spaces, so the two get their labels the
	/// same way.
	/// </summary>
	private const BuiltInParameter roomNameParameter = (BuiltInParameter)(-1006900L);
	/// <summary>
	/// The fire rating is shared by doors, walls and floors and read through
	/// GetTextValueWithFallback with the instance first and the type second.
	/// </summary>
	private const BuiltInParameter fireRatingParameter = (BuiltInParameter)(-1001206L);
	/// <summary>
	/// Width and height serve both doors and windows. Each is passed twice as a candidate to
	/// ReadMillimeters.
	/// </summary>
	private const BuiltInParameter widthParameter = (BuiltInParameter)(-1001301L);
	private const BuiltInParameter heightParameter = (BuiltInParameter)(-1001300L);
	private const BuiltInParameter functionParameter = (BuiltInParameter)(-1001006L);
	/// <summary>
	/// Both thermal parameters are consumed only by ThermalTransmittance, which prefers the
	/// coefficient and falls back to inverting the resistance.
	/// </summary>
	private const BuiltInParameter heatTransferCoefficientParameter = (BuiltInParameter)(-1005430L);
	private const BuiltInParameter thermalResistanceParameter = (BuiltInParameter)(-1005431L);
	private const BuiltInParameter stairsBaseLevelParameter = (BuiltInParameter)(-1007200L);
	private const BuiltInParameter riserHeightParameter = (BuiltInParameter)(-1007206L);
	private const BuiltInParameter treadDepthParameter = (BuiltInParameter)(-1007250L);
	private const BuiltInParameter rampThicknessParameter = (BuiltInParameter)(-1008304L);
	private const BuiltInParameter rampMaxSlopeParameter = (BuiltInParameter)(-1008301L);
	private const BuiltInParameter wallStructuralParameter = (BuiltInParameter)(-1001596L);
	private const BuiltInParameter floorStructuralParameter = (BuiltInParameter)(-1001954L);
	private const BuiltInParameter floorThicknessParameter = (BuiltInParameter)(-1001900L);
	private const BuiltInParameter sillHeightParameter = (BuiltInParameter)(-1001361L);
	private const BuiltInParameter structuralMaterialParameter = (BuiltInParameter)(-1005500L);
	private const BuiltInParameter curveLengthParameter = (BuiltInParameter)(-1004005L);
	private const BuiltInParameter pipeDiameterParameter = (BuiltInParameter)(-1140225L);
	private const BuiltInParameter curveDiameterParameter = (BuiltInParameter)(-1114103L);
	private const BuiltInParameter slopeParameter = (BuiltInParameter)(-1140256L);
	private const BuiltInParameter spacePeopleParameter = (BuiltInParameter)(-1114174L);
	private const BuiltInParameter designSupplyAirflowParameter = (BuiltInParameter)(-1114176L);
	private const BuiltInParameter actualSupplyAirflowParameter = (BuiltInParameter)(-1114194L);
	private const BuiltInParameter designExhaustAirflowParameter = (BuiltInParameter)(-1114178L);
	private const BuiltInParameter actualExhaustAirflowParameter = (BuiltInParameter)(-1114196L);
	private const BuiltInParameter designReturnAirflowParameter = (BuiltInParameter)(-1114177L);
	private const BuiltInParameter actualReturnAirflowParameter = (BuiltInParameter)(-1114195L);
	/// <summary>
	/// flowParameter is the first source AirFlow tries for air terminals. The connector flow is
	/// used only when this parameter gives no value.
	/// </summary>
	private const BuiltInParameter flowParameter = (BuiltInParameter)(-1013405L);
	private const BuiltInParameter manufacturerParameter = (BuiltInParameter)(-1010108L);
	private const BuiltInParameter modelParameter = (BuiltInParameter)(-1010109L);
	private const BuiltInParameter typeMarkParameter = (BuiltInParameter)(-1001405L);

	/// <summary>
	/// The section key comes from InventoryFiles, so this collector and the inventory file layout
	/// agree on the same name.
	/// </summary>
	public string Section => InventoryFiles.SectionName(SectionId.InventoryElements);

	/// <summary>
	/// Groups run in a fixed order and each appends to its own list. Since every list starts empty,
	/// the summed Bounded results equal the number of records built. Each builder also calls
	/// context.Remember, so labels accumulate in the context as a side effect of this walk. A
	/// builder that throws outside TryRead propagates out of Collect.
	/// </summary>
	public Collected<Records.ElementsSection> Collect(ProjectContext context)
	{
		var document = context.Document;
		var fields = context.Fields;
		var section = new Records.ElementsSection();
		var count = 0;
		count += Bounded(section.Rooms,
			ElementValues.CollectElements<Room>(document, BuiltInCategory.OST_Rooms),
			room => CollectRoom(context, document, fields, room));
		count += Bounded(section.Doors,
			ElementValues.CollectElements<FamilyInstance>(document, BuiltInCategory.OST_Doors),
			door => CollectDoor(context, document, fields, door));
		count += Bounded(section.Stairs,
			ElementValues.CollectElements<Stairs>(document, BuiltInCategory.OST_Stairs),
			stairs => CollectStairs(context, document, fields, stairs));
		count += Bounded(section.Ramps,
			ElementValues.CollectElements<Element>(document, BuiltInCategory.OST_Ramps),
			ramp => CollectRamp(context, document, fields, ramp));
		count += Bounded(section.Railings,
			ElementValues.CollectElements<Element>(document, BuiltInCategory.OST_StairsRailing),
			railing => CollectRailing(context, document, fields, railing));
		count += Bounded(section.PlumbingFixtures,
			ElementValues.CollectElements<FamilyInstance>(document, BuiltInCategory.OST_PlumbingFixtures),
			fixture => CollectPlumbingFixture(context, document, fields, fixture));
		// The remaining groups are split into helpers that return their own summed counts. The
		// total stays the sum of every list's size.
		count += CollectBuildingElements(context, section);
		count += CollectStructure(context, section);
		count += CollectMep(context, section);
		return new Collected<Records.ElementsSection>(section, count, null);
	}

	/// <remarks>Levels and the envelope on top of them, plus the topography.</remarks>
	private static int CollectBuildingElements(ProjectContext context, Records.ElementsSection section)
	{
		var document = context.Document;
		var fields = context.Fields;
		// Topography gets only its identifiers and no Remember call. The other five groups use
		// full builders.
		return Bounded(section.Levels,
				ElementValues.CollectElements<Level>(document, BuiltInCategory.OST_Levels),
				level => CollectLevel(context, fields, level))
			+ Bounded(section.Walls,
				ElementValues.CollectElements<Wall>(document, BuiltInCategory.OST_Walls),
				wall => CollectWall(context, document, fields, wall))
			+ Bounded(section.Floors,
				ElementValues.CollectElements<Floor>(document, BuiltInCategory.OST_Floors),
				floor => CollectFloor(context, document, fields, floor))
			+ Bounded(section.Roofs,
				ElementValues.CollectElements<Element>(document, BuiltInCategory.OST_Roofs),
				roof => CollectRoof(context, document, fields, roof))
			+ Bounded(section.Windows,
				ElementValues.CollectElements<FamilyInstance>(document, BuiltInCategory.OST_Windows),
				window => CollectWindow(context, document, fields, window))
			+ Bounded(section.Topography,
				ElementValues.CollectElements<Element>(document, BuiltInCategory.OST_Topography),
				terrain => new Records.Terrain
				{
					UniqueId = terrain.UniqueId,
					ElementId = ElementValues.FormatElementId(terrain.Id),
				});
	}

	private static int CollectStructure(ProjectContext context, Records.ElementsSection section)
	{
		// Columns, framing and foundations share one record type and one builder. They differ only
		// by category and target list, and each list gets its own 20,000 cap.
		return CollectStructural(context, section.StructuralColumns, BuiltInCategory.OST_StructuralColumns)
			+ CollectStructural(context, section.StructuralFraming, BuiltInCategory.OST_StructuralFraming)
			+ CollectStructural(context, section.StructuralFoundations, BuiltInCategory.OST_StructuralFoundation);
	}

	private static int CollectStructural(ProjectContext context, RepeatedField<Records.StructuralElement> records, BuiltInCategory category)
		=> Bounded(records,
			ElementValues.CollectElements<Element>(context.Document, category),
			element => CollectStructuralElement(context, element));

	private static int CollectMep(ProjectContext context, Records.ElementsSection section)
	{
		var document = context.Document;
		// Low-current devices are gathered with a multicategory filter over every category in
		// mepCategories. Element types are excluded, and only FamilyInstance objects are kept. All
		// of these equipment groups use EquipmentKind.Default, so each one gets a type-name
		// fingerprint and product data.
		return CollectMepCurves(context, section.Pipes, BuiltInCategory.OST_PipeCurves)
			+ CollectMepCurves(context, section.Ducts, BuiltInCategory.OST_DuctCurves)
			+ CollectMepCurves(context, section.CableTrays, BuiltInCategory.OST_CableTray)
			+ CollectMepCurves(context, section.Conduits, BuiltInCategory.OST_Conduit)
			+ CollectMepEquipment(context, section.MechanicalEquipment,
				ElementValues.CollectElements<FamilyInstance>(document, BuiltInCategory.OST_MechanicalEquipment),
				EquipmentKind.Default)
			+ CollectMepEquipment(context, section.ElectricalEquipment,
				ElementValues.CollectElements<FamilyInstance>(document, BuiltInCategory.OST_ElectricalEquipment),
				EquipmentKind.Default)
			+ CollectMepEquipment(context, section.LightingFixtures,
				ElementValues.CollectElements<FamilyInstance>(document, BuiltInCategory.OST_LightingFixtures),
				EquipmentKind.Default)
			+ CollectMepEquipment(context, section.LowCurrentDevices,
				new FilteredElementCollector(document)
					.WherePasses(new ElementMulticategoryFilter(mepCategories))
					.WhereElementIsNotElementType()
					.OfType<FamilyInstance>(),
				EquipmentKind.Default)
			+ CollectMepTerminals(context, section)
			+ CollectMepSystems(context, section)
			+ CollectSpaces(context, section);
	}

	private static int CollectMepCurves(ProjectContext context, RepeatedField<Records.MepCurve> records, BuiltInCategory category)
		=> Bounded(records,
			ElementValues.CollectElements<MEPCurve>(context.Document, category),
			curve => CollectMepCurve(context, curve));

	private static int CollectMepEquipment(ProjectContext context, RepeatedField<Records.MepEquipment> records, IEnumerable<FamilyInstance> items, EquipmentKind kind)
		=> Bounded(records, items, item => CollectEquipmentItem(context, item, kind));

	private static int CollectMepTerminals(ProjectContext context, Records.ElementsSection section)
	{
		var document = context.Document;
		// The kind decides what CollectEquipmentItem records. Air terminals also get a flow.
		// Accessories, terminals and sprinklers get product data without a type-name fingerprint.
		// Fittings get neither.
		return CollectMepEquipment(context, section.AirTerminals,
				ElementValues.CollectElements<FamilyInstance>(document, BuiltInCategory.OST_DuctTerminal),
				EquipmentKind.AirTerminal)
			+ CollectMepEquipment(context, section.DuctAccessories,
				ElementValues.CollectElements<FamilyInstance>(document, BuiltInCategory.OST_DuctAccessory),
				EquipmentKind.Accessory)
			+ CollectMepEquipment(context, section.PipeAccessories,
				ElementValues.CollectElements<FamilyInstance>(document, BuiltInCategory.OST_PipeAccessory),
				EquipmentKind.Accessory)
			+ CollectMepEquipment(context, section.DuctFittings,
				ElementValues.CollectElements<FamilyInstance>(document, BuiltInCategory.OST_DuctFitting),
				EquipmentKind.Fitting)
			+ CollectMepEquipment(context, section.PipeFittings,
				ElementValues.CollectElements<FamilyInstance>(document, BuiltInCategory.OST_PipeFitting),
				EquipmentKind.Fitting)
			+ CollectMepEquipment(context, section.Sprinklers,
				ElementValues.CollectElements<FamilyInstance>(document, BuiltInCategory.OST_Sprinklers),
				EquipmentKind.Accessory);
	}

	private static int CollectMepSystems(ProjectContext context, Records.ElementsSection section)
	{
		var document = context.Document;
		var fields = context.Fields;
		// Piping, mechanical and electrical systems are concatenated lazily into one sequence
		// feeding one list. The single 20,000 cap therefore applies to all three together, and
		// piping systems fill the list first.
		var systems = SystemsOfType<PipingSystem>(document).Cast<MEPSystem>()
			.Concat(SystemsOfType<MechanicalSystem>(document))
			.Concat(SystemsOfType<ElectricalSystem>(document));
		return Bounded(section.MepSystems, systems, system => CollectMepSystem(context, document, fields, system));
	}

	/// <summary>
	/// OfClass filters by the exact class, and OfType then casts the results to T.
	/// </summary>
	private static IEnumerable<T> SystemsOfType<T>(Document document) where T : MEPSystem
		=> new FilteredElementCollector(document).OfClass(typeof(T)).OfType<T>();

	private static int CollectSpaces(ProjectContext context, Records.ElementsSection section)
	{
		var document = context.Document;
		var fields = context.Fields;
		return Bounded(section.Spaces,
			ElementValues.CollectElements<Space>(document, BuiltInCategory.OST_MEPSpaces),
			space => CollectSpace(context, document, fields, space));
	}

	/// <summary>
	/// Rooms are keyed by name and number rather than by type, unlike most builders here.
	/// </summary>
	private static Records.Room CollectRoom(ProjectContext context, Document document, ModelFields fields, Room room)
	{
		var name = ElementValues.GetTextValue(room, roomNameParameter);
		var nameParts = fields.Text(StringTable.RoomNameKey(), name);
		var numberParts = fields.Text(StringTable.RoomNumberKey(), room.Number);
		// The label joins the raw number and name, for example "101" and "Lobby" give "101", the
		// separator and "Lobby". A room with neither yields an empty label.
		context.Remember(room.UniqueId, JoinNonEmpty(room.Number, name));
		var record = new Records.Room
		{
			UniqueId = room.UniqueId,
			ElementId = ElementValues.FormatElementId(room.Id),
			LevelUniqueId = LevelUniqueId(document, room.LevelId),
		};
		// The number is stored from the Designation part and the name from the Code part of their
		// field results. A null part becomes an empty string.
		record.Number = numberParts.Designation ?? string.Empty;
		record.NumberFingerprint = numberParts.Fingerprint ?? string.Empty;
		record.Name = nameParts.Code ?? string.Empty;
		record.NameSource = Parts.SourceOf(nameParts);
		// A room counts as placed only when it has a location and a positive area. An unplaced
		// room with area 0 reports false.
		record.Placed = room.Location != null && room.Area > 0;
		// Area is converted to square metres and rounded to three digits. If the field result is
		// null, GetValueOrDefault stores 0, so AreaM2 is always set.
		record.AreaM2 = fields.Number(StringTable.RoomAreaKey(),
			Numbers.Rounded(ElementValues.ToSquareMeters(room.Area), 3)).GetValueOrDefault();
		return record;
	}

	private static Records.Door CollectDoor(ProjectContext context, Document document, ModelFields fields, FamilyInstance door)
	{
		// The type lookup can return null. Every later use goes through type?. or passes the null
		// on to helpers that accept it.
		var type = document.GetElement(door.GetTypeId());
		context.Remember(door.UniqueId, FamilyAndTypeName(door, type));
		// FromRoom and ToRoom are wrapped in TryRead, so a read that throws stores an empty
		// string, the same as a door with no room on that side.
		var record = new Records.Door
		{
			UniqueId = door.UniqueId,
			ElementId = ElementValues.FormatElementId(door.Id),
			LevelUniqueId = LevelUniqueId(document, door.LevelId),
			TypeName = fields.Fingerprint(StringTable.DoorTypeNameKey(), type?.Name),
			FireRating = fields.Code(StringTable.DoorFireRatingKey(),
				ElementValues.GetTextValueWithFallback(door, type, fireRatingParameter)),
			FromRoomUniqueId = TryRead(() => door.FromRoom?.UniqueId) ?? string.Empty,
			ToRoomUniqueId = TryRead(() => door.ToRoom?.UniqueId) ?? string.Empty,
		};
		Assign(fields.Number(StringTable.DoorWidthKey(), ReadMillimeters(door, type, 1, widthParameter, widthParameter)),
			value => record.WidthMm = value);
		Assign(fields.Number(StringTable.DoorHeightKey(), ReadMillimeters(door, type, 1, heightParameter, heightParameter)),
			value => record.HeightMm = value);
		// The exterior flag comes from the function parameter and stays unset when neither type
		// nor instance has a numeric value for it.
		Assign(IsExteriorType(door, type), value => record.IsExterior = value);
		Assign(fields.Number(StringTable.DoorThermalTransmittanceKey(), ThermalTransmittance(door, type)),
			value => record.ThermalTransmittance = value);
		// Shared parameters are gathered from both the instance and its type by ElementValues.
		record.SharedParameters.Add(ElementValues.EnumerateSharedParameters(door, type));
		return record;
	}

	private static Records.Stairs CollectStairs(ProjectContext context, Document document, ModelFields fields, Stairs stairs)
	{
		// Run ids that resolve to something other than a StairsRun, or to nothing, are dropped by
		// OfType, and RunCount counts only the remaining runs.
		var runs = stairs.GetStairsRuns()
			.Select(id => document.GetElement(id))
			.OfType<StairsRun>()
			.ToList();
		var type = document.GetElement(stairs.GetTypeId());
		context.Remember(stairs.UniqueId, type?.Name);
		// The level comes from the base-level parameter rather than Element.LevelId. If that
		// parameter is missing, a null id is passed and LevelUniqueId yields an empty string.
		var record = new Records.Stairs
		{
			UniqueId = stairs.UniqueId,
			ElementId = ElementValues.FormatElementId(stairs.Id),
			LevelUniqueId = LevelUniqueId(document, stairs.get_Parameter(stairsBaseLevelParameter)?.AsElementId()),
			RunCount = fields.Count(StringTable.StairsRunCountKey(), runs.Count),
		};
		// With no runs, the minimum width is null and MinRunWidthMm stays unset. Otherwise the
		// narrowest ActualRunWidth is converted and rounded to one digit.
		Assign(fields.Number(StringTable.StairsRunWidthKey(),
				runs.Count != 0
					? Numbers.Rounded(ElementValues.ToMillimeters(runs.Min(run => run.ActualRunWidth)), 1)
					: null),
			value => record.MinRunWidthMm = value);
		Assign(fields.Number(StringTable.StairsRiserHeightKey(), ReadMillimeters(stairs, type, 1, riserHeightParameter)),
			value => record.RiserHeightMm = value);
		Assign(fields.Number(StringTable.StairsTreadDepthKey(), ReadMillimeters(stairs, type, 1, treadDepthParameter)),
			value => record.TreadDepthMm = value);
		record.SharedParameters.Add(ElementValues.EnumerateSharedParameters(stairs, type));
		return record;
	}

	private static Records.Ramp CollectRamp(ProjectContext context, Document document, ModelFields fields, Element ramp)
	{
		var type = document.GetElement(ramp.GetTypeId());
		context.Remember(ramp.UniqueId, type?.Name);
		var record = new Records.Ramp
		{
			UniqueId = ramp.UniqueId,
			ElementId = ElementValues.FormatElementId(ramp.Id),
			LevelUniqueId = LevelUniqueId(document, ramp.LevelId),
			BoundingBox = ElementValues.GetBoundingBoxMm(ramp),
		};
		Assign(fields.Number(StringTable.RampThicknessKey(), ReadMillimeters(ramp, type, 1, rampThicknessParameter)),
			value => record.ThicknessMm = value);
		// The maximum slope is read from the type only, never from the instance, and rounded to
		// four digits.
		Assign(fields.Number(StringTable.RampInverseSlopeKey(),
				Numbers.Rounded(ElementValues.GetNumericValue(type, rampMaxSlopeParameter), 4)),
			value => record.MinInverseSlope = value);
		record.SharedParameters.Add(ElementValues.EnumerateSharedParameters(ramp, type));
		return record;
	}

	private static Records.Railing CollectRailing(ProjectContext context, Document document, ModelFields fields, Element railing)
	{
		var type = document.GetElement(railing.GetTypeId());
		context.Remember(railing.UniqueId, type?.Name);
		// The collection initializer adds the shared parameters into the record's repeated field.
		return new Records.Railing
		{
			UniqueId = railing.UniqueId,
			ElementId = ElementValues.FormatElementId(railing.Id),
			LevelUniqueId = LevelUniqueId(document, railing.LevelId),
			TypeName = fields.Fingerprint(StringTable.RailingTypeNameKey(), type?.Name),
			BoundingBox = ElementValues.GetBoundingBoxMm(railing),
			SharedParameters = { ElementValues.EnumerateSharedParameters(railing, type) },
		};
	}

	private static Records.PlumbingFixture CollectPlumbingFixture(ProjectContext context, Document document, ModelFields fields, FamilyInstance fixture)
	{
		var type = document.GetElement(fixture.GetTypeId());
		// The plumbing type name goes through fields.Text, so the record keeps code, source and
		// fingerprint separately instead of only a fingerprint as doors and walls do.
		var typeName = fields.Text(StringTable.PlumbingFixtureTypeNameKey(), type?.Name);
		context.Remember(fixture.UniqueId, FamilyAndTypeName(fixture, type));
		// Only point-located fixtures get a location. Any other Location kind passes null to
		// ToPointMm.
		return new Records.PlumbingFixture
		{
			UniqueId = fixture.UniqueId,
			ElementId = ElementValues.FormatElementId(fixture.Id),
			LevelUniqueId = LevelUniqueId(document, fixture.LevelId),
			TypeName = typeName.Code ?? string.Empty,
			TypeNameSource = Parts.SourceOf(typeName),
			TypeNameFingerprint = typeName.Fingerprint ?? string.Empty,
			Location = ElementValues.ToPointMm((fixture.Location as LocationPoint)?.Point),
			BoundingBox = ElementValues.GetBoundingBoxMm(fixture),
		};
	}

	private static Records.Level CollectLevel(ProjectContext context, ModelFields fields, Level level)
	{
		// Levels are labelled by their plain name. The name's parts supply the code, source,
		// fingerprint and an optional numeric part.
		var nameParts = fields.Text(StringTable.LevelNameKey(), level.Name);
		context.Remember(level.UniqueId, level.Name);
		var record = new Records.Level
		{
			UniqueId = level.UniqueId,
			ElementId = ElementValues.FormatElementId(level.Id),
			Name = nameParts.Code ?? string.Empty,
			NameSource = Parts.SourceOf(nameParts),
			NameFingerprint = nameParts.Fingerprint ?? string.Empty,
		};
		// NameNumber is set only when the name's field result carries a number.
		Assign(nameParts.Number, value => record.NameNumber = value);
		// Elevation is read inside TryRead, so a failing read leaves ElevationMm unset. Otherwise
		// it is rounded to one digit.
		Assign(fields.Number(StringTable.LevelElevationKey(),
				Numbers.Rounded(TryRead<double?>(() => ElementValues.ToMillimeters(level.Elevation)), 1)),
			value => record.ElevationMm = value);
		return record;
	}

	private static Records.Wall CollectWall(ProjectContext context, Document document, ModelFields fields, Wall wall)
	{
		var type = document.GetElement(wall.GetTypeId());
		context.Remember(wall.UniqueId, type?.Name);
		// Function is read from the type only and mapped by WallFunctionOf. A missing value
		// becomes Unspecified.
		var record = new Records.Wall
		{
			UniqueId = wall.UniqueId,
			ElementId = ElementValues.FormatElementId(wall.Id),
			LevelUniqueId = LevelUniqueId(document, wall.LevelId),
			TypeName = fields.Fingerprint(StringTable.WallTypeNameKey(), type?.Name),
			FireRating = fields.Code(StringTable.WallFireRatingKey(),
				ElementValues.GetTextValueWithFallback(wall, type, fireRatingParameter)),
			Function = WallFunctionOf(ElementValues.GetNumericValue(type, functionParameter)),
		};
		// Width comes from Wall.Width inside TryRead rather than from a parameter, and is rounded
		// to one digit.
		Assign(fields.Number(StringTable.WallWidthKey(),
				Numbers.Rounded(TryRead<double?>(() => ElementValues.ToMillimeters(wall.Width)), 1)),
			value => record.WidthMm = value);
		// The structural flag is read from the instance only and stays unset when the parameter
		// has no numeric value.
		Assign(IsFlagSet(wall, wallStructuralParameter), value => record.IsStructural = value);
		Assign(fields.Number(StringTable.WallThermalTransmittanceKey(), ThermalTransmittance(wall, type)),
			value => record.ThermalTransmittance = value);
		return record;
	}

	private static Records.Floor CollectFloor(ProjectContext context, Document document, ModelFields fields, Floor floor)
	{
		var type = document.GetElement(floor.GetTypeId());
		context.Remember(floor.UniqueId, type?.Name);
		var record = new Records.Floor
		{
			UniqueId = floor.UniqueId,
			ElementId = ElementValues.FormatElementId(floor.Id),
			LevelUniqueId = LevelUniqueId(document, floor.LevelId),
			TypeName = fields.Fingerprint(StringTable.FloorTypeNameKey(), type?.Name),
			FireRating = fields.Code(StringTable.FloorFireRatingKey(),
				ElementValues.GetTextValueWithFallback(floor, type, fireRatingParameter)),
		};
		// Thickness tries the instance and type through ReadMillimeters and is rounded to one
		// digit.
		Assign(fields.Number(StringTable.FloorThicknessKey(), ReadMillimeters(floor, type, 1, floorThicknessParameter)),
			value => record.ThicknessMm = value);
		// Like walls, the structural flag is read from the instance only.
		Assign(IsFlagSet(floor, floorStructuralParameter), value => record.IsStructural = value);
		Assign(fields.Number(StringTable.FloorThermalTransmittanceKey(), ThermalTransmittance(floor, type)),
			value => record.ThermalTransmittance = value);
		return record;
	}

	private static Records.Roof CollectRoof(ProjectContext context, Document document, ModelFields fields, Element roof)
	{
		var type = document.GetElement(roof.GetTypeId());
		// Roofs record only their type name and thermal transmittance, with no dimensions.
		var typeName = type?.Name;
		context.Remember(roof.UniqueId, typeName);
		var record = new Records.Roof
		{
			UniqueId = roof.UniqueId,
			ElementId = ElementValues.FormatElementId(roof.Id),
			LevelUniqueId = LevelUniqueId(document, roof.LevelId),
			TypeName = fields.Fingerprint(StringTable.RoofTypeNameKey(), typeName),
		};
		Assign(fields.Number(StringTable.RoofThermalTransmittanceKey(), ThermalTransmittance(roof, type)),
			value => record.ThermalTransmittance = value);
		return record;
	}

	private static Records.Window CollectWindow(ProjectContext context, Document document, ModelFields fields, FamilyInstance window)
	{
		var type = document.GetElement(window.GetTypeId());
		context.Remember(window.UniqueId, FamilyAndTypeName(window, type));
		var record = new Records.Window
		{
			UniqueId = window.UniqueId,
			ElementId = ElementValues.FormatElementId(window.Id),
			LevelUniqueId = LevelUniqueId(document, window.LevelId),
			TypeName = fields.Fingerprint(StringTable.WindowTypeNameKey(), type?.Name),
		};
		Assign(fields.Number(StringTable.WindowWidthKey(), ReadMillimeters(window, type, 1, widthParameter, widthParameter)),
			value => record.WidthMm = value);
		Assign(fields.Number(StringTable.WindowHeightKey(), ReadMillimeters(window, type, 1, heightParameter, heightParameter)),
			value => record.HeightMm = value);
		// Sill height has a single candidate parameter, unlike width and height.
		Assign(fields.Number(StringTable.WindowSillHeightKey(), ReadMillimeters(window, type, 1, sillHeightParameter)),
			value => record.SillHeightMm = value);
		Assign(fields.Number(StringTable.WindowThermalTransmittanceKey(), ThermalTransmittance(window, type)),
			value => record.ThermalTransmittance = value);
		return record;
	}

	private static Records.StructuralElement CollectStructuralElement(ProjectContext context, Element element)
	{
		var document = context.Document;
		var type = document.GetElement(element.GetTypeId());
		// The instance parameter wins whenever it exists, even when it holds InvalidElementId. The
		// type is consulted only when the instance has no such parameter at all.
		var materialId = element
			.get_Parameter(structuralMaterialParameter)
			?.AsElementId()
			?? type?.get_Parameter(structuralMaterialParameter)?.AsElementId();
		// An InvalidElementId counts as no material, so the name lookup is skipped and
		// FieldParts.Empty gives an empty name.
		var hasMaterial = materialId != null && materialId != ElementId.InvalidElementId;
		var material = hasMaterial
			? context.Fields.Text(StringTable.StructuralMaterialKey(), document.GetElement(materialId)?.Name)
			: FieldParts.Empty;
		context.Remember(element.UniqueId, type?.Name);
		var record = new Records.StructuralElement
		{
			UniqueId = element.UniqueId,
			ElementId = ElementValues.FormatElementId(element.Id),
			LevelUniqueId = LevelUniqueId(document, element.LevelId),
			TypeName = context.Fields.Fingerprint(StringTable.StructuralTypeNameKey(), type?.Name),
			MaterialName = material.Code ?? string.Empty,
			MaterialNameSource = Parts.SourceOf(material),
		};
		// HasMaterial is assigned only when some material id was found. If neither instance nor
		// type has the parameter, the field stays unset, while an invalid id sets it to false.
		if (materialId != null)
		{
			record.HasMaterial = hasMaterial;
		}
		return record;
	}

	private static Records.MepCurve CollectMepCurve(ProjectContext context, MEPCurve curve)
	{
		var fields = context.Fields;
		// MEPSystem and the bounding box are both guarded, so a curve without a readable system
		// gets HasSystem false and an empty system type.
		var system = TryRead(() => curve.MEPSystem);
		// Passing null asks for the model bounding box. A null box leaves RiseMm unset.
		var box = TryRead(() => curve.get_BoundingBox(null));
		var typeName = context.Document.GetElement(curve.GetTypeId())?.Name;
		context.Remember(curve.UniqueId, typeName);
		var record = new Records.MepCurve
		{
			UniqueId = curve.UniqueId,
			ElementId = ElementValues.FormatElementId(curve.Id),
			TypeName = fields.Fingerprint(StringTable.MepCurveTypeNameKey(), typeName),
			SystemType = fields.Code(StringTable.MepCurveSystemTypeKey(), SystemTypeName(system)),
			HasSystem = system != null,
		};
		// The count of unused connectors becomes the unconnected-end count. It stays unset if the
		// connector manager read throws.
		Assign(TryRead<int?>(() => curve.ConnectorManager.UnusedConnectors.Size),
			value => record.UnconnectedEnds = fields.Count(StringTable.MepCurveUnconnectedEndsKey(), value));
		Assign(fields.Number(StringTable.MepCurveLengthKey(), ReadMillimeters(curve, null, 1, curveLengthParameter)),
			value => record.LengthMm = value);
		// Rise is the vertical extent of the bounding box converted to millimetres, so a level run
		// gives 0.
		Assign(fields.Number(StringTable.MepCurveRiseKey(),
				box != null ? Numbers.Rounded(ElementValues.ToMillimeters(box.Max.Z - box.Min.Z), 1) : null),
			value => record.RiseMm = value);
		// The pipe diameter parameter is tried before the generic curve diameter, so pipes and
		// other curves share one field.
		Assign(fields.Number(StringTable.MepCurveDiameterKey(),
				ReadMillimeters(curve, null, 1, pipeDiameterParameter, curveDiameterParameter)),
			value => record.DiameterMm = value);
		// Slope is a raw numeric parameter rounded to five digits, without unit conversion.
		Assign(fields.Number(StringTable.MepCurveSlopeKey(),
				Numbers.Rounded(ElementValues.GetNumericValue(curve, slopeParameter), 5)),
			value => record.Slope = value);
		// Insulation is checked only for pipes and ducts. Cable trays and conduits leave the flag
		// unset.
		Assign(HasInsulation(context.Document, curve), value => record.HasInsulation = value);
		return record;
	}

	/// <summary>Data vocabulary only: the model decides relevance.</summary>
	private static Records.MepEquipment CollectEquipmentItem(ProjectContext context, FamilyInstance item, EquipmentKind kind)
	{
		var fields = context.Fields;
		var type = context.Document.GetElement(item.GetTypeId());
		context.Remember(item.UniqueId, FamilyAndTypeName(item, type));
		// Only Default-kind equipment gets a type-name fingerprint. Accessories, terminals and
		// fittings store an empty string.
		var record = new Records.MepEquipment
		{
			UniqueId = item.UniqueId,
			ElementId = ElementValues.FormatElementId(item.Id),
			LevelUniqueId = LevelUniqueId(context.Document, item.LevelId),
			TypeName = kind == EquipmentKind.Default
				? fields.Fingerprint(StringTable.EquipmentTypeNameKey(), type?.Name)
				: string.Empty,
		};
		// The system check runs inside TryRead<bool?>, so a throwing read leaves HasSystem unset
		// rather than false.
		Assign(TryRead<bool?>(() => IsConnectedToSystem(item)), value => record.HasSystem = value);
		// A null MEPModel or electrical-system list yields null and leaves CircuitCount unset.
		Assign(TryRead(() => item.MEPModel?.GetElectricalSystems()?.Count),
			value => record.CircuitCount = fields.Count(StringTable.EquipmentCircuitCountKey(), value));
		// Item1 is the number of HVAC and piping connectors and Item2 the unconnected ones among
		// them. Both stay unset when ConnectorStatus returns null or throws.
		var status = TryRead(() => ConnectorStatus(item));
		if (status.HasValue)
		{
			record.ConnectorCount = fields.Count(StringTable.EquipmentConnectorCountKey(), status.Value.Item1);
			record.UnconnectedConnectors = fields.Count(StringTable.EquipmentUnconnectedConnectorsKey(), status.Value.Item2);
		}

		// Flow is recorded for air terminals only, in litres per second.
		if (kind == EquipmentKind.AirTerminal)
		{
			Assign(fields.Number(StringTable.EquipmentFlowKey(), TryRead(() => AirFlow(item))),
				value => record.FlowLps = value);
		}

		// Fittings skip product data, while every other kind gets the five product flags.
		if (kind != EquipmentKind.Fitting)
		{
			record.Product = CollectProduct(item, type);
		}

		return record;
	}

	private static Records.MepSystem CollectMepSystem(ProjectContext context, Document document, ModelFields fields, MEPSystem system)
	{
		var type = document.GetElement(system.GetTypeId());
		// The system name is read guardedly and used both as the label and for the default-name
		// check below.
		var name = TryRead(() => system.Name);
		context.Remember(system.UniqueId, name);
		var record = new Records.MepSystem
		{
			UniqueId = system.UniqueId,
			ElementId = ElementValues.FormatElementId(system.Id),
			Classification = fields.Code(StringTable.SystemClassificationKey(), SystemTypeName(system)),
		};
		// The element count comes from the system's element set and stays unset if that read
		// throws.
		Assign(TryRead<int?>(() => system.Elements.Size),
			value => record.ElementCount = fields.Count(StringTable.SystemElementCountKey(), value));
		Assign(TryRead<bool?>(() => system.BaseEquipment != null), value => record.HasBaseEquipment = value);
		// Electrical systems skip the network, connectivity and default-name checks.
		// IsWellConnected would return null for them anyway.
		if (!(system is ElectricalSystem))
		{
			Assign(TryRead<bool?>(() => system.IsMultipleNetwork), value => record.MultipleNetworks = value);
			Assign(TryRead(() => IsWellConnected(system)), value => record.WellConnected = value);
			// DuplicateNames compares the system's own name with its type name. A null result
			// leaves DefaultName unset.
			Assign(DuplicateNames.IsDuplicateName(name, type?.Name), value => record.DefaultName = value);
		}

		// AbbreviationFilled is recorded only for system types deriving from MEPSystemType. A
		// whitespace-only abbreviation counts as not filled.
		if (type is MEPSystemType systemType)
		{
			Assign(TryRead<bool?>(() => !string.IsNullOrWhiteSpace(systemType.Abbreviation)),
				value => record.AbbreviationFilled = value);
		}

		// Fluid temperature exists only on piping system types. It is converted from internal
		// units to degrees Celsius and rounded to two digits.
		if (type is PipingSystemType pipingType)
		{
			var temperature = TryRead<double?>(() =>
				UnitUtils.ConvertFromInternalUnits(pipingType.FluidTemperature, UnitTypeId.Celsius));
			Assign(fields.Number(StringTable.SystemFluidTemperatureKey(), Numbers.Rounded(temperature, 2)),
				value => record.FluidTemperatureC = value);
		}

		return record;
	}

	private static Records.Space CollectSpace(ProjectContext context, Document document, ModelFields fields, Space space)
	{
		// A space is labelled like a room: its number, read guardedly, joined with the name from
		// roomNameParameter.
		context.Remember(space.UniqueId,
			JoinNonEmpty(TryRead(() => space.Number), ElementValues.GetTextValue(space, roomNameParameter)));
		var record = new Records.Space
		{
			UniqueId = space.UniqueId,
			ElementId = ElementValues.FormatElementId(space.Id),
			LevelUniqueId = LevelUniqueId(document, space.LevelId),
		};
		// Placement and area follow the room rules, so an unplaced space stores AreaM2 0.
		record.Placed = space.Location != null && space.Area > 0;
		record.AreaM2 = fields.Number(StringTable.SpaceAreaKey(),
			Numbers.Rounded(ElementValues.ToSquareMeters(space.Area), 3)).GetValueOrDefault();
		Assign(fields.Number(StringTable.SpacePeopleKey(),
				Numbers.Rounded(ElementValues.GetNumericValue(space, spacePeopleParameter), 2)),
			value => record.People = value);
		// Each of the six airflows is converted to litres per second and rounded to two digits.
		// Any airflow that is missing or not stored as a double stays unset.
		Assign(fields.Number(StringTable.SpaceDesignSupplyAirflowKey(), FlowLitersPerSecond(space, designSupplyAirflowParameter)),
			value => record.DesignSupplyAirflowLps = value);
		Assign(fields.Number(StringTable.SpaceActualSupplyAirflowKey(), FlowLitersPerSecond(space, actualSupplyAirflowParameter)),
			value => record.ActualSupplyAirflowLps = value);
		Assign(fields.Number(StringTable.SpaceDesignExhaustAirflowKey(), FlowLitersPerSecond(space, designExhaustAirflowParameter)),
			value => record.DesignExhaustAirflowLps = value);
		Assign(fields.Number(StringTable.SpaceActualExhaustAirflowKey(), FlowLitersPerSecond(space, actualExhaustAirflowParameter)),
			value => record.ActualExhaustAirflowLps = value);
		Assign(fields.Number(StringTable.SpaceDesignReturnAirflowKey(), FlowLitersPerSecond(space, designReturnAirflowParameter)),
			value => record.DesignReturnAirflowLps = value);
		Assign(fields.Number(StringTable.SpaceActualReturnAirflowKey(), FlowLitersPerSecond(space, actualReturnAirflowParameter)),
			value => record.ActualReturnAirflowLps = value);
		return record;
	}

	/// <summary>
	/// Returns true at the first connector attached to any system. It returns false when there are
	/// no connectors or none is attached.
	/// </summary>
	private static bool IsConnectedToSystem(FamilyInstance item)
	{
		var connectors = item.MEPModel?.ConnectorManager?.Connectors;
		if (connectors == null)
		{
			return false;
		}

		foreach (Connector connector in connectors)
		{
			if (connector.MEPSystem != null)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Each supported system class reports its own SystemType enum name. A null system or any other
	/// class gives null, which the callers store as an empty code.
	/// </summary>
	private static string? SystemTypeName(MEPSystem? system)
	{
		if (system is PipingSystem piping)
		{
			return piping.SystemType.ToString();
		}

		if (system is MechanicalSystem mechanical)
		{
			return mechanical.SystemType.ToString();
		}

		if (system is ElectricalSystem electrical)
		{
			return electrical.SystemType.ToString();
		}

		return null;
	}

	/// <summary>
	/// "Family" + separator + "Type" for family instances whose family and
	/// type names are both known; otherwise the type name alone.
	/// </summary>
	private static string? FamilyAndTypeName(Element element, Element? type)
	{
		// The family name read is guarded, so a symbol that fails to load falls back to the type
		// name alone.
		if (element is FamilyInstance instance)
		{
			var familyName = TryRead(() => instance.Symbol?.FamilyName);
			if (!string.IsNullOrEmpty(familyName))
			{
				var typeName = type?.Name;
				if (!string.IsNullOrEmpty(typeName))
				{
					return familyName + StringTable.ResourceString20() + typeName;
				}
			}
		}

		return type?.Name;
	}

	/// <summary>
	/// Blank parts are dropped and the rest trimmed. For example, (null, " Lobby ") gives "Lobby",
	/// and two blank parts give an empty string, never null.
	/// </summary>
	private static string? JoinNonEmpty(string? first, string? second)
		=> string.Join(StringTable.ResourceString21(),
			new[] { first, second }
				.Where(part => !string.IsNullOrWhiteSpace(part))
				.Select(part => part!.Trim()));

	/// <summary>
	/// The value is truncated to int before matching, so 2.0 maps to Foundation. A null value
	/// becomes -1, and any number outside 0 to 5 falls to Unspecified.
	/// </summary>
	private static Records.WallFunction WallFunctionOf(double? function)
		=> (function.HasValue ? (int)function.Value : -1) switch
		{
			0 => Records.WallFunction.Interior,
			1 => Records.WallFunction.Exterior,
			2 => Records.WallFunction.Foundation,
			3 => Records.WallFunction.Retaining,
			4 => Records.WallFunction.Soffit,
			5 => Records.WallFunction.CoreShaft,
			_ => Records.WallFunction.Unspecified,
		};

	/// <summary>
	/// The result is null when the parameter has no numeric value. Any nonzero value, such as 1,
	/// reads as true.
	/// </summary>
	private static bool? IsFlagSet(Element element, BuiltInParameter which)
	{
		var value = ElementValues.GetNumericValue(element, which);
		if (!value.HasValue)
		{
			return null;
		}

		return value.Value != 0;
	}

	/// <summary>
	/// The type is checked before the instance. A value of 0 gives false, and any value of 1 or
	/// more gives true.
	/// </summary>
	private static bool? IsExteriorType(Element element, Element? type)
	{
		var function = ElementValues.GetNumericValue(type, functionParameter)
			?? ElementValues.GetNumericValue(element, functionParameter);
		if (function.HasValue)
		{
			return function.Value >= 1;
		}

		return null;
	}

	/// <summary>
	/// The heat transfer coefficient, or the inverse of the thermal
	/// resistance, read from the type first and then the instance.
	/// </summary>
	private static double? ThermalTransmittance(Element element, Element? type)
	{
		// For each source, the coefficient is tried before the resistance, and the type is tried
		// before the instance. A null type just fails both reads.
		foreach (var source in new[] { type, element })
		{
			var coefficient = TryRead(() =>
				ReadConverted(source, heatTransferCoefficientParameter, UnitTypeId.WattsPerSquareMeterKelvin));
			// Zero and negative coefficients are skipped, so a blank coefficient does not hide a
			// usable resistance.
			if (coefficient is > 0)
			{
				return Numbers.Rounded(coefficient, 4);
			}

			var resistance = TryRead(() =>
				ReadConverted(source, thermalResistanceParameter, UnitTypeId.SquareMeterKelvinsPerWatt));
			if (resistance is > 0)
			{
				// The resistance is inverted before rounding. For example, 2.5
				// square-metre-kelvins per watt gives 0.4.
				return Numbers.Rounded(1 / resistance, 4);
			}
		}

		return null;
	}

	/// <summary>
	/// A value is returned only when the parameter exists, has a value and stores a double.
	/// Anything else gives null, with no unit conversion attempted.
	/// </summary>
	private static double? ReadConverted(Element? element, BuiltInParameter which, ForgeTypeId unit)
	{
		var parameter = ElementValues.FindParameter(element, which);
		if (parameter == null || !parameter.HasValue || parameter.StorageType != StorageType.Double)
		{
			return null;
		}

		return UnitUtils.ConvertFromInternalUnits(parameter.AsDouble(), unit);
	}

	/// <summary>
	/// Candidates are passed in order to FindMillimetersValue together with the type. The result is
	/// rounded to the given number of digits, which is 1 at every call here.
	/// </summary>
	private static double? ReadMillimeters(Element element, Element? type, int digits, params BuiltInParameter[] candidates)
		=> Numbers.Rounded(ElementValues.FindMillimetersValue(element, type, candidates), digits);

	/// <summary>
	/// A missing level id or an unresolved element gives an empty string, so the protobuf string
	/// field is never assigned null.
	/// </summary>
	private static string LevelUniqueId(Document document, ElementId? id)
		=> ElementValues.GetElementUniqueId(document, id) ?? string.Empty;

	/// <summary>
	/// A null value skips the setter entirely, leaving the record field unassigned instead of
	/// writing a default.
	/// </summary>
	private static void Assign<T>(T? value, Action<T> set) where T : struct
	{
		if (value.HasValue)
		{
			set(value.Value);
		}
	}

	/// <summary>
	/// Any exception from the delegate is swallowed and the default of T returned. Callers use
	/// nullable or reference types so that a failure reads as null rather than as 0 or false.
	/// </summary>
	private static T? TryRead<T>(Func<T> read)
	{
		try
		{
			return read();
		}
		catch (Exception)
		{
			return default;
		}
	}

	/// <summary>
	/// The cap is checked before building, so once the list holds 20,000 records, no further
	/// element is built and enumeration stops. For example, 25,000 walls yield 20,000 records and a
	/// return of 20,000.
	/// </summary>
	private static int Bounded<TElement, TRecord>(RepeatedField<TRecord> records, IEnumerable<TElement> elements, Func<TElement, TRecord> build)
		where TElement : Element
	{
		foreach (var element in elements)
		{
			if (records.Count >= perSectionCap)
			{
				break;
			}

			records.Add(build(element));
		}

		// The result is the list's total size, which equals the number added here because each
		// list is filled by one call.
		return records.Count;
	}

	/// <summary>
	/// Only mechanical and piping systems report connectivity. Electrical and other systems give
	/// null.
	/// </summary>
	private static bool? IsWellConnected(MEPSystem system)
	{
		if (system is MechanicalSystem mechanical)
		{
			return mechanical.IsWellConnected;
		}

		if (system is PipingSystem piping)
		{
			return piping.IsWellConnected;
		}

		return null;
	}

	/// <summary>
	/// Only double-stored parameters are converted. The conversion runs inside TryRead, and the
	/// result is rounded to two digits.
	/// </summary>
	private static double? FlowLitersPerSecond(Element element, BuiltInParameter which)
	{
		var parameter = ElementValues.FindParameter(element, which);
		if (parameter == null || parameter.StorageType != StorageType.Double)
		{
			return null;
		}

		return Numbers.Rounded(
			TryRead<double?>(() => UnitUtils.ConvertFromInternalUnits(parameter.AsDouble(), UnitTypeId.LitersPerSecond)),
			2);
	}

	/// <summary>
	/// Connector totals over HVAC and piping connectors: how many there are and
	/// how many of them are unconnected.
	/// </summary>
	private static (int, int)? ConnectorStatus(FamilyInstance item)
	{
		var connectors = item.MEPModel?.ConnectorManager?.Connectors;
		if (connectors == null)
		{
			return null;
		}

		var total = 0;
		var unconnected = 0;
		foreach (Connector connector in connectors)
		{
			// Connectors outside the HVAC and piping domains, and connectors whose read throws,
			// are left out of both totals. For example, two piping connectors with one connected
			// plus one electrical connector give (2, 1).
			var connected = TryRead(() => IsDomainConnected(connector));
			if (connected.HasValue)
			{
				total++;
				if (!connected.Value)
				{
					unconnected++;
				}
			}
		}

		// Returning null when nothing was counted leaves both connector fields unset, as for an
		// item with only electrical connectors.
		if (total != 0)
		{
			return (total, unconnected);
		}

		return null;
	}

	private static bool? IsDomainConnected(Connector connector)
	{
		var domain = connector.Domain;
		if (domain != Domain.DomainHvac && domain != Domain.DomainPiping)
		{
			return null;
		}

		return connector.IsConnected;
	}

	/// <remarks>The flow parameter first, then the first HVAC connector's flow.</remarks>
	private static double? AirFlow(FamilyInstance item)
	{
		// The parameter path already rounds to two digits, so both sources return the same
		// precision.
		var flow = FlowLitersPerSecond(item, flowParameter);
		if (flow.HasValue)
		{
			return flow;
		}

		var connectors = item.MEPModel?.ConnectorManager?.Connectors;
		if (connectors == null)
		{
			return null;
		}

		// Connectors are scanned in collection order, and the first HVAC connector with a readable
		// flow wins. A flow that throws moves the scan on to the next connector.
		foreach (Connector connector in connectors)
		{
			if (connector.Domain == Domain.DomainHvac)
			{
				var value = TryRead<double?>(() => connector.Flow);
				if (value.HasValue)
				{
					return Numbers.Rounded(
						UnitUtils.ConvertFromInternalUnits(value.Value, UnitTypeId.LitersPerSecond), 2);
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Each of the five flags says only whether text is present on the instance or the type. The
	/// text itself is not stored.
	/// </summary>
	private static Records.ProductData CollectProduct(FamilyInstance item, Element? type)
	{
		var product = new Records.ProductData();
		Assign(PutInstanceFirst(item, type, manufacturerParameter), value => product.Manufacturer = value);
		Assign(PutInstanceFirst(item, type, modelParameter), value => product.Model = value);
		Assign(PutInstanceFirst(item, type, typeMarkParameter), value => product.TypeMark = value);
		Assign(PutInstanceFirst(item, type, assemblyCodeParameter), value => product.AssemblyCode = value);
		Assign(PutInstanceFirst(item, type, classificationCodeParameter), value => product.ClassificationCode = value);
		return product;
	}

	/// <summary>
	/// The result is null only when neither the instance nor the type has the parameter. Otherwise
	/// it is true if either one holds non-blank text. For example, a blank instance value with a
	/// filled type value gives true.
	/// </summary>
	private static bool? PutInstanceFirst(Element item, Element? type, BuiltInParameter which)
	{
		var first = TryRead(() => item.get_Parameter(which));
		var second = type == null ? null : TryRead(() => type.get_Parameter(which));
		if (first is null && second is null)
		{
			return null;
		}

		return HasText(first) || HasText(second);
	}

	/// <summary>
	/// Parameters without a value read as no text. String parameters are checked with AsString and
	/// all others with their formatted AsValueString.
	/// </summary>
	private static bool HasText(Parameter? parameter)
	{
		if (parameter == null || !parameter.HasValue)
		{
			return false;
		}

		return !string.IsNullOrWhiteSpace(
			parameter.StorageType == StorageType.String ? parameter.AsString() : parameter.AsValueString());
	}

	/// <summary>
	/// InsulationLiningBase.GetInsulationIds is called only for pipes and ducts and is guarded by
	/// TryRead. Any insulation element found makes the flag true.
	/// </summary>
	private static bool? HasInsulation(Document document, MEPCurve curve)
		=> curve is Pipe or Duct
			? TryRead<bool?>(() => InsulationLiningBase.GetInsulationIds(document, curve.Id).Count > 0)
			: null;

	/// <summary>
	/// The kind decides three things in CollectEquipmentItem: Default gets a type-name fingerprint,
	/// AirTerminal gets a flow, and Fitting gets no product data.
	/// </summary>
	private enum EquipmentKind
	{
		Default = 0,
		Accessory = 1,
		AirTerminal = 2,
		Fitting = 3,
	}
}
