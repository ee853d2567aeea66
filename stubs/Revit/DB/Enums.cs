// Revit's plain stand-in, not Revit: only what the add-in calls.
namespace Autodesk.Revit.DB;

/// <summary>
/// The built-in parameters the add-in reads. Values given as numbers in the add-in's code keep those numbers (their
/// names here are the stand-in's, after the code's own field names); members the code names keep the names (their
/// numbers here are the stand-in's).
/// </summary>
public enum BuiltInParameter
{
    IFC_EXPORT_ELEMENT_TYPE = -1154615,
    IFC_EXPORT_ELEMENT = -1154614,
    IFC_EXPORT_PREDEFINEDTYPE_TYPE = -1154613,
    IFC_EXPORT_PREDEFINEDTYPE = -1154612,
    IFC_EXPORT_ELEMENT_TYPE_AS = -1154611,
    IFC_EXPORT_ELEMENT_AS = -1154610,
    IFC_GUID = -1140324,
    SLOPE = -1140256,
    PIPE_DIAMETER = -1140225,
    ACTUAL_EXHAUST_AIRFLOW = -1114196,
    ACTUAL_RETURN_AIRFLOW = -1114195,
    ACTUAL_SUPPLY_AIRFLOW = -1114194,
    DESIGN_EXHAUST_AIRFLOW = -1114178,
    DESIGN_RETURN_AIRFLOW = -1114177,
    DESIGN_SUPPLY_AIRFLOW = -1114176,
    SPACE_PEOPLE = -1114174,
    CURVE_DIAMETER = -1114103,
    FLOW = -1013405,
    MODEL = -1010109,
    MANUFACTURER = -1010108,
    RAMP_THICKNESS = -1008304,
    RAMP_MAX_SLOPE = -1008301,
    SHEET_DRAWN_BY = -1007504,
    SHEET_DESIGNED_BY = -1007503,
    SHEET_CHECKED_BY = -1007502,
    SHEET_APPROVED_BY = -1007501,
    TREAD_DEPTH = -1007250,
    RISER_HEIGHT = -1007206,
    STAIRS_BASE_LEVEL = -1007200,
    ROOM_AREA = -1006902,
    ROOM_NUMBER = -1006901,
    ROOM_NAME = -1006900,
    PROJECT_STATUS = -1006303,
    PROJECT_NUMBER = -1006302,
    PROJECT_ISSUE_DATE = -1006301,
    STRUCTURAL_MATERIAL = -1005500,
    THERMAL_RESISTANCE = -1005431,
    HEAT_TRANSFER_COEFFICIENT = -1005430,
    CURVE_LENGTH = -1004005,
    CLASSIFICATION_CODE = -1002502,
    ASSEMBLY_CODE = -1002500,
    FLOOR_STRUCTURAL = -1001954,
    FLOOR_THICKNESS = -1001900,
    WALL_STRUCTURAL = -1001596,
    TYPE_MARK = -1001405,
    SILL_HEIGHT = -1001361,
    WIDTH = -1001301,
    HEIGHT = -1001300,
    FIRE_RATING = -1001206,
    FUNCTION = -1001006,
}

/// <summary>The categories the add-in names.</summary>
public enum BuiltInCategory
{
    OST_MEPSpaces = -2003600,
    OST_Sprinklers = -2008099,
    OST_PipeAccessory = -2008055,
    OST_PipeFitting = -2008049,
    OST_PipeCurves = -2008044,
    OST_DuctAccessory = -2008016,
    OST_DuctTerminal = -2008013,
    OST_DuctFitting = -2008010,
    OST_DuctCurves = -2008000,
    OST_Conduit = -2008132,
    OST_CableTray = -2008130,
    OST_Topography = -2001340,
    OST_StructuralColumns = -2001330,
    OST_StructuralFraming = -2001320,
    OST_StructuralFoundation = -2001300,
    OST_PlumbingFixtures = -2001160,
    OST_MechanicalEquipment = -2001140,
    OST_LightingFixtures = -2001120,
    OST_ElectricalEquipment = -2001040,
    OST_Levels = -2000240,
    OST_Ramps = -2000180,
    OST_Rooms = -2000160,
    OST_StairsRailing = -2000126,
    OST_Stairs = -2000120,
    OST_Roofs = -2000035,
    OST_Floors = -2000032,
    OST_Doors = -2000023,
    OST_Windows = -2000014,
    OST_Walls = -2000011,
}

public enum CategoryType { Model = 1, Annotation = 2 }

public enum StorageType { None, Integer, Double, String, ElementId }

public enum ViewType { Undefined, FloorPlan, CeilingPlan, Elevation, ThreeD, Schedule, DrawingSheet, EngineeringPlan, AreaPlan, Section, Detail }

public enum SectionType { Body = 1 }

public enum WallKind { Basic, Stacked }

public enum WallFunction { Interior, Exterior, Foundation, Retaining, Soffit, CoreShaft }

public enum Domain { DomainHvac = 1, DomainPiping, DomainElectrical }

public enum FailureSeverity { Warning = 1, Error }
