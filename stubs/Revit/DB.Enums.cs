// Stand-in for the Autodesk Revit API (RevitAPI/RevitAPIUI): only the members PIG calls, in memory, no rendering.
namespace Autodesk.Revit.DB
{
    /// <summary>
    /// StorageType in Revit also has None, Double, String and ElementId; only Integer exists here.
    /// </summary>
    public enum BuiltInCategory
    {
        OST_Walls = -2000011,
        OST_Windows = -2000014,
        OST_Doors = -2000023,
        OST_Floors = -2000032,
        OST_Roofs = -2000035,
        OST_Ceilings = -2000038,
        OST_Lines = -2000051,
        OST_InvisibleLines = -2000064,
        OST_CLines = -2000067,
        OST_Furniture = -2000080,
        OST_RefLines = -2000083,
        OST_Columns = -2000100,
        OST_StairsRailing = -2000126,
        OST_StairsRailingBaluster = -2000127,
        OST_ImportObjectStyles = -2000143,
        OST_GenericModel = -2000151,
        OST_CurtainWallPanels = -2000170,
        OST_BuildingPad = -2000171,
        OST_Levels = -2000240,
        OST_Dimensions = -2000260,
        OST_Constraints = -2000270,
        OST_Views = -2000279,
        OST_TextNotes = -2000300,
        OST_RailingSupport = -2000948,
        OST_RailingTermination = -2000949,
        OST_Connector = -2000970,
        OST_Casework = -2001000,
        OST_ElectricalEquipment = -2001040,
        OST_FoodServiceEquipment = -2001043,
        OST_MedicalEquipment = -2001046,
        OST_FireProtection = -2001049,
        OST_VerticalCirculation = -2001052,
        OST_AudioVisualDevices = -2001055,
        OST_Signage = -2001058,
        OST_ElectricalFixtures = -2001060,
        OST_FurnitureSystems = -2001100,
        OST_LightingFixtures = -2001120,
        OST_LightingFixtureSource = -2001121,
        OST_MechanicalEquipment = -2001140,
        OST_PlumbingFixtures = -2001160,
        OST_Parking = -2001180,
        OST_Site = -2001260,
        OST_StructuralFoundation = -2001300,
        OST_StructuralFraming = -2001320,
        OST_StructuralColumns = -2001330,
        OST_StructuralTruss = -2001336,
        OST_SpecialityEquipment = -2001350,
        OST_StructuralStiffener = -2001354,
        OST_Planting = -2001360,
        OST_Entourage = -2001370,
        OST_DetailComponents = -2002000,
        OST_ProfileFamilies = -2003000,
        OST_Mass = -2003400,
        OST_BoundaryConditions = -2005301,
        OST_DuctFitting = -2008010,
        OST_DuctTerminal = -2008013,
        OST_DuctAccessory = -2008016,
        OST_PipeFitting = -2008049,
        OST_PipeAccessory = -2008055,
        OST_TelephoneDevices = -2008075,
        OST_NurseCallDevices = -2008077,
        OST_SecurityDevices = -2008079,
        OST_CommunicationDevices = -2008081,
        OST_DataDevices = -2008083,
        OST_FireAlarmDevices = -2008085,
        OST_LightingDevices = -2008087,
        OST_Sprinklers = -2008099,
        OST_CableTrayFitting = -2008126,
        OST_ConduitFitting = -2008128,
        OST_DivisionProfile = -2008165,
        OST_FabricationDuctworkStiffeners = -2008228,
        OST_MEPAncillaryFraming = -2008231,
        OST_MechanicalControlDevices = -2008232,
        OST_PlumbingEquipment = -2008234,
        OST_ExpandedCalculationPoints = -2008240,
        OST_RebarShape = -2009013,
        OST_StructConnections = -2009030,
        OST_Truss = -2009600,
    }

    public enum BuiltInParameter
    {
        FAMILY_IS_INPLACE = -1002051,
    }

    public enum StorageType
    {
        Integer = 1,
    }

    public enum CategoryType
    {
        Model = 1,
        Annotation = 2,
        Internal = 3,
    }

    public enum ViewType
    {
        FloorPlan = 1,
        Elevation = 3,
        ThreeD = 4,
    }

    public enum ViewFamily
    {
        ThreeDimensional = 102,
        FloorPlan = 109,
        Elevation = 113,
    }

    public enum DisplayStyle
    {
        Wireframe = 1,
        HLR = 2,
        ShadingWithEdges = 4,
        Realistic = 6,
        FlatColors = 7,
        RealisticWithEdges = 8,
    }

    public enum ViewDetailLevel
    {
        Coarse = 1,
        Medium = 2,
        Fine = 3,
    }

    public enum ViewDuplicateOption
    {
        Duplicate = 0,
    }

    public enum PreviewFamilyVisibilityMode
    {
        Off = 0,
        On = 1,
    }

    public enum TemporaryViewMode
    {
        PreviewFamilyVisibility = 5,
    }

    public enum ZoomFitType
    {
        FitToPage = 0,
    }

    public enum ExportRange
    {
        SetOfViews = 2,
    }

    public enum ImageFileType
    {
        PNG = 4,
    }

    public enum ImageResolution
    {
        DPI_150 = 1,
    }

    public enum FitDirectionType
    {
        Horizontal = 0,
    }

    public enum FailureSeverity
    {
        None = 0,
        Warning = 1,
    }

    public enum FailureProcessingResult
    {
        Continue = 0,
        ProceedWithCommit = 2,
    }
}
