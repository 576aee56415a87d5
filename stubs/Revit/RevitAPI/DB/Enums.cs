// Stand-in for the Revit API's enumerations: the members the add-in and its library name (values are the stand-in's own).
namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Only a few of Revit's categories are listed. The Categories constructor makes one category
    /// per member, so a document here holds just these.
    /// </summary>
    public enum BuiltInCategory
    {
        INVALID = -1,
        OST_Walls = -2000011, OST_Doors = -2000023, OST_Windows = -2000014, OST_Levels = -2000240, OST_Rooms = -2000160,
        OST_MEPSpaces = -2003600, OST_RvtLinks = -2001352, OST_StructuralColumns = -2001330, OST_StructuralFraming = -2001320,
        OST_GenericModel = -2000151, OST_Floors = -2000032, OST_Ceilings = -2000038, OST_Views = -2000279, OST_Sheets = -2003100,
        OST_PipeCurves = -2008044, OST_PipeFitting = -2008049, OST_PipeAccessory = -2008055, OST_FlexPipeCurves = -2008050,
        OST_PipeInsulations = -2008122, OST_PipingSystem = -2008043, OST_PlumbingFixtures = -2001160, OST_Sprinklers = -2008099,
        OST_DuctCurves = -2008000, OST_DuctFitting = -2008010, OST_DuctAccessory = -2008016, OST_FlexDuctCurves = -2008020,
        OST_DuctTerminal = -2008013, OST_DuctInsulations = -2008123, OST_DuctSystem = -2008015, OST_MechanicalEquipment = -2001140,
        OST_CableTray = -2008130, OST_Conduit = -2008132, OST_ElectricalEquipment = -2001040, OST_ElectricalFixtures = -2001060,
        OST_FabricationDuctwork = -2008193, OST_FabricationPipework = -2008208, OST_FabricationHangers = -2008203,
        OST_Assemblies = -2000267, OST_Materials = -2000700,
    }

    public enum BuiltInParameter
    {
        INVALID = -1,
        ALL_MODEL_INSTANCE_COMMENTS = -1010106, ALL_MODEL_MARK = -1001203, ALL_MODEL_MODEL = -1002101, ALL_MODEL_TYPE_COMMENTS = -1010103,
        ALL_MODEL_TYPE_NAME = -1002002, ALL_MODEL_FAMILY_NAME = -1002003, ALL_MODEL_DESCRIPTION = -1010105, ALL_MODEL_MANUFACTURER = -1002102,
        ELEM_FAMILY_AND_TYPE_PARAM = -1002052, ELEM_TYPE_PARAM = -1002051, ELEM_FAMILY_PARAM = -1002053, SYMBOL_NAME_PARAM = -1002001,
        CURVE_ELEM_LENGTH = -1004005, LEVEL_ELEV = -1007000, FAMILY_LEVEL_PARAM = -1002060, RBS_START_LEVEL_PARAM = -1140212,
        RBS_PIPE_DIAMETER_PARAM = -1140221, RBS_PIPE_OUTER_DIAMETER = -1140225, RBS_PIPE_INNER_DIAM_PARAM = -1140228,
        RBS_CURVE_DIAMETER_PARAM = -1140103, RBS_CURVE_WIDTH_PARAM = -1140101, RBS_CURVE_HEIGHT_PARAM = -1140102,
        RBS_PIPE_MATERIAL_PARAM = -1140223, RBS_PIPING_SYSTEM_TYPE_PARAM = -1140317, RBS_DUCT_SYSTEM_TYPE_PARAM = -1140325,
        RBS_SYSTEM_NAME_PARAM = -1140324, RBS_SYSTEM_CLASSIFICATION_PARAM = -1140326, RBS_PIPE_INSULATION_THICKNESS = -1140230,
        RBS_REFERENCE_INSULATION_TYPE = -1140511, RBS_INSULATION_THICKNESS_FOR_DUCT = -1140530, RBS_CURVE_SURFACE_AREA = -1140106,
        FABRICATION_PART_CATEGORY = -1152399, FABRICATION_PART_MATERIAL = -1152333, FABRICATION_PART_NOMINAL_DIAMETER_ACTUAL = -1152396,
        FABRICATION_PART_ROUTED_LENGTH = -1152381, FABRICATION_SERVICE = -1152324, FABRICATION_PART_LENGTH = -1152328,
        ROOM_NUMBER = -1006901, ROOM_NAME = -1006902, ROOM_AREA = -1006902 - 20, VIEWER__CROP_REGION_OFFSET = -1153521,
        WALL_HEIGHT_TYPE = -1001108, WALL_USER_HEIGHT_PARAM = -1001110, WALL_BASE_CONSTRAINT = -1001107, HOST_AREA_COMPUTED = -1012805,
        VIEW_NAME = -1005100, VIEW_PHASE = -1012100, PHASE_CREATED = -1012101,
    }

    public enum BuiltInParameterGroup
    {
        INVALID = -1, PG_DATA = -5000100, PG_IDENTITY_DATA = -5000101, PG_GEOMETRY = -5000102, PG_CONSTRAINTS = -5000103,
        PG_MECHANICAL = -5000104, PG_PLUMBING = -5000105, PG_TEXT = -5000106, PG_GENERAL = -5000107, PG_INSULATION = -5000108,
        PG_FABRICATION_PRODUCT_DATA = -5000109, PG_MATERIALS = -5000110, PG_PHASING = -5000111, PG_IFC = -5000112,
    }

    public enum StorageType { None, Integer, Double, String, ElementId }

    public enum ParameterType
    {
        Invalid, Text, Integer, Number, Length, Area, Volume, Angle, URL, Material, YesNo, FamilyType, MultilineText,
        HVACAirflow, PipeSize, HVACDuctSize, Image, LoadClassification
    }

    public enum UnitType { UT_Undefined = -2, UT_Custom = -1, UT_Length = 0, UT_Area, UT_Volume, UT_Angle, UT_Number, UT_PipeSize, UT_HVAC_DuctSize }

    public enum DisplayUnitType
    {
        DUT_UNDEFINED = -2, DUT_CUSTOM = -1, DUT_METERS = 0, DUT_CENTIMETERS, DUT_MILLIMETERS, DUT_DECIMAL_FEET, DUT_DECIMAL_INCHES,
        DUT_SQUARE_METERS, DUT_SQUARE_FEET, DUT_CUBIC_METERS, DUT_CUBIC_FEET, DUT_DECIMAL_DEGREES, DUT_GENERAL
    }

    public enum UnitSymbolType { UST_NONE = 0, UST_M, UST_CM, UST_MM, UST_FOOT_SINGLE_QUOTE, UST_INCH_DOUBLE_QUOTE, UST_M_SUP_2, UST_FT_SUP_2, UST_M_SUP_3, UST_FT_SUP_3, UST_DEGREE_SYMBOL }

    public enum ViewType { Undefined, FloorPlan, CeilingPlan, Elevation, ThreeD, Schedule, DrawingSheet, ProjectBrowser, Report, DraftingView, Legend, EngineeringPlan, AreaPlan, Section, Detail, SystemBrowser, Rendering, Internal }

    public enum CategoryType { Invalid, Model, Annotation, Internal, AnalyticalModel }

    public enum PartType { Undefined, Normal, DuctMounted, JunctionBox, AttachesTo, BreaksInto, Elbow, Tee, Transition, Cross, Cap, TapPerpendicular, TapAdjustable, Offset, Union, PanelBoard, Transformer, SwitchBoard, Other, Wye, LateralTee, LateralCross, ValveBreaksInto, SpudPerpendicular, SpudAdjustable }

    public enum Domain { DomainUndefined, DomainHvac, DomainElectrical, DomainPiping, DomainCableTrayConduit }

    public enum ConnectorType { Invalid = 0, End = 1, Curve = 2, Physical = 19, Logical = 128, Reference = 256, NodeReference = 512, MasterSurface = 3, Surface = 4 }

    public enum ConnectorProfileType { Invalid = -1, Round, Rectangular, Oval }

    public enum ChangePriority { Annotations, Views, GridsLevelsReferencePlanes, FloorsRoofsStructuralWalls, DoorsOpeningsWindows, RoomsSpacesZones, FreeStandingComponents, MEPAccessoriesFittingsSegmentsWires, MEPFixtures, MEPSystems, Structure, MassingAndSite }

    public enum TransactionStatus { Uninitialized, Started, RolledBack, Committed, Pending, Error, Proceed }

    public enum FailureSeverity { None, Warning, Error, DocumentCorruption }

    public enum FailureProcessingResult { Continue, ProceedWithCommit, ProceedWithRollBack, WaitForUserInput }

    public enum RenderNodeAction { Proceed, Skip }

    public enum DuplicateTypeAction { UseDestinationTypes, Abort }

    public enum SetComparisonResult { Disjoint, Overlap, Subset, Superset, Equal, LeftEmpty, RightEmpty, BothEmpty }

    public enum BooleanOperationsType { Union, Difference, Intersect }

    public enum FindReferenceTarget { Element, Mesh, Edge, Curve, Face, All }

    public enum ViewDetailLevel { Undefined, Coarse, Medium, Fine }

    public enum WallLocationLine { WallCenterline, CoreCenterline, FinishFaceExterior, FinishFaceInterior, CoreExterior, CoreInterior }

    public enum WallKind { Unknown = -1, Basic, Curtain, Stacked }

    public enum ElementTypeGroup { WallType, FloorType, PipeType, DuctType }

    public enum FlipDirection { Horizontal, Vertical }
}

namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType { NonStructural, Beam, Brace, Column, Footing, UnknownFraming }
}

namespace Autodesk.Revit.ApplicationServices
{
    public enum LanguageType
    {
        Unknown = -1, English_USA, German, Spanish, French, Italian, Dutch, Chinese_Simplified, Chinese_Traditional, Japanese, Korean,
        Russian, Czech, Polish, Hungarian, Brazilian_Portuguese, English_GB, BrazilianPortuguese
    }
}
