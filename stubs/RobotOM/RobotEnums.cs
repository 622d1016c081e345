// Stand-in for Autodesk Robot Structural Analysis (RobotOM COM interop): the enums the callers use.
// Where the callers cast codes (object type 4 panels / 5 finite elements, label 21 cladding, component 41 points
// array, structural types 0,1,2,4,5, and the codes the callers' own enums share with Robot: case natures, project types,
// material types, analysis kinds) the values match those codes; the others are sequential.
namespace RobotOM
{
    /// <summary>
    /// Only four project types are declared here, whereas Robot has more. A code of any other type
    /// is held only as a number, which StringEnumConverter writes out as a plain number.
    /// </summary>
    public enum IRobotProjectType { I_PT_BAR = 0, I_PT_BUILDING = 1, I_PT_FRAME_3D = 3, I_PT_SHELL = 8 }
    public enum IRobotLabelType
    {
        I_LT_SUPPORT = 0, I_LT_BAR_SECTION = 1, I_LT_BAR_RELEASE = 2, I_LT_BAR_OFFSET = 3, I_LT_BAR_CABLE = 4, I_LT_MATERIAL = 6,
        I_LT_PANEL_THICKNESS = 9, I_LT_PANEL_REINFORCEMENT = 10, I_LT_MEMBER_TYPE = 12, I_LT_BAR_MEMBER_DEFINITION = 13,
        I_LT_SOLID_PROPERTIES = 14, I_LT_LINEAR_RELEASE = 15, I_LT_PANEL_CALC_MODEL = 16, I_LT_NODE_RIGID_LINK = 17, I_LT_RIGIDLINK = 18, I_LT_CLADDING = 21
    }
    public enum IRobotObjectType { I_OT_NODE = 0, I_OT_BAR = 1, I_OT_CASE = 2, I_OT_GEOMETRY = 3, I_OT_PANEL = 4, I_OT_FINITE_ELEMENT = 5 }
    public enum IRobotObjectStructuralType
    {
        I_OST_BAR_SIMPLE = 0, I_STRUC_NONE = 0, I_OST_BAR_BEAM = 1, I_OST_BEAM = 1, I_OST_BAR_COLUMN = 2, I_OST_COLUMN = 2,
        I_OST_PLATE_SHELL = 4, I_STRUC_SHELL_PLATE = 4, I_OST_WALL = 5, I_STRUC_SHELL_WALL = 5, I_OST_INACTIVE = 6
    }
    public enum IRobotLoadRecordType
    {
        I_LRT_NODE_FORCE = 0, I_LRT_NODE_DISPLACEMENT = 1, I_LRT_BAR_DILATATION = 2, I_LRT_BAR_FORCE_CONCENTRATED = 3, I_LRT_BAR_MOMENT_DISTRIBUTED = 4,
        I_LRT_BAR_UNIFORM = 5, I_LRT_BAR_TRAPEZOIDALE = 6, I_LRT_DEAD = 7, I_LRT_BAR_THERMAL = 8, I_LRT_UNIFORM = 26, I_LRT_IN_3_POINTS = 27,
        I_LRT_IN_CONTOUR = 28, I_LRT_POINT_AUXILIARY = 29, I_LRT_LINEAR_3D = 30
    }
    public enum IRobotCaseNature { I_CN_PERMANENT = 0, I_CN_EXPLOATATION = 1, I_CN_WIND = 2, I_CN_SNOW = 3, I_CN_TEMPERATURE = 4, I_CN_ACCIDENTAL = 5, I_CN_SEISMIC = 6 }
    public enum IRobotCaseType { I_CT_SIMPLE = 0, I_CT_COMBINATION = 1, I_CT_CODE_COMBINATION = 2, I_CT_MOBILE = 3 }
    // Robot's codes are one more than the project's analysis kinds: 1 linear static, 11 modal, 16 footfall.
    public enum IRobotCaseAnalizeType { I_CAT_COMB = 0, I_CAT_STATIC_LINEAR = 1, I_CAT_DYNAMIC_MODAL = 11, I_CAT_DYNAMIC_FOOTFALL = 16 }
    public enum IRobotCombinationType { I_CBT_ULS = 0, I_CBT_SLS = 1 }
    public enum IRobotCodeCmbFlag { I_CCF_START = 0 }
    public enum IRobotMaterialType { I_MT_STEEL = 1, I_MT_CONCRETE = 2, I_MT_ALUMINIUM = 3, I_MT_GENERIC = 5 }
    public enum IRobotComponentType
    {
        I_CT_GEO_POINT_3D = 30, I_CT_GEO_SEGMENT_LINE = 31, I_CT_GEO_SEGMENT_ARC = 32, I_CT_GEO_CONTOUR = 33, I_CT_GEO_POLYLINE = 34,
        I_CT_GEO_LAYER = 35, I_CT_POINTS_ARRAY = 41
    }
    public enum IRobotPredefinedLabel
    {
        I_PL_BMEMB_BETON, I_PL_CMEMB_TYP_BEAM, I_PL_CMEMB_TYP_TRUSS, I_PL_PANEL_CALC_MODEL_SHELL, I_PL_PANEL_REINFORCEMENT_SLAB,
        I_PL_PANEL_REINFORCEMENT_WALL, I_PL_TMEMB_TYP_BEAM, I_PL_TMEMB_TYP_PILLAR, I_PL_TMEMB_TYP_RAFTER, I_PL_CMEMB_TYP_COLUMN
    }
    public enum IRobotBarEndReleaseValue { I_BERV_NONE = 0, I_BERV_STD = 1 }
    public enum IRobotBarTensionCompression { I_BTC_TENSION_COMPRESSION = 0, I_BTC_TENSION = 1, I_BTC_COMPRESSION = 2 }
    public enum IRobotThicknessType { I_TT_HOMOGENEOUS = 0, I_TT_ORTHOTROPIC = 1 }
    public enum IRobotThicknessHomoType { I_THT_CONSTANT = 0 }
    public enum IRobotThicknessUpliftType { I_TUT_NONE = 0 }
    /// <summary>
    /// This enum declares no members, and neither do the other empty enums below it, unlike
    /// Robot's, which name their values. Here their values exist only as integer codes cast in, so
    /// they print and serialize as plain numbers.
    /// </summary>
    public enum IRobotThicknessOrthoType { }
    public enum IRobotThicknessOrthoDirType { }
    public enum IRobotMeshGenerationType { IRMGT_Default = 0, IRMGT_Absolute = 1, I_MGT_ELEMENT_SIZE = 2 }
    public enum IRobotMeshDelaunayType { }
    public enum IRobotMeshForcingRatio { }
    public enum IRobotMeshPanelDivType { }
    public enum IRobotCableAssemblingParamType { }
    public enum IRobotMeshMethodType { IRMMT_COONS = 1, IRMMT_DELAUNAY = 2 }
    public enum IRobotObjLocalXDirDefinitionType { I_OLXDDT_CARTESIAN = 0, I_OLXDT_VECTOR = 1 }
    public enum IRobotGeoObjectType { I_GOT_CONTOUR = 0, I_GOT_POLYLINE = 1 }
    public enum IRobotGeoCoordinateSystem { I_GCS_GLOBAL = 0 }
    public enum IRobotDirectory { I_D_EXECUTDLL_APP = 0 }
    public enum IRobotNodeSupportFixingDirection { I_NSFD_UX = 0, I_NSFD_UY = 1, I_NSFD_UZ = 2, I_NSFD_RX = 3, I_NSFD_RY = 4, I_NSFD_RZ = 5 }
    public enum IRobotNodeSupportOneDirectionFixingType { }
    public enum IRobotLinearReleaseDefinitionType { I_LRDT_RIGID = 0, I_LRDT_FLEXIBLE = 1 }
    public enum IRobotModalAnalysisLimitType { I_MALT_FREQUENCY = 0, I_MALT_PERIOD = 1, I_MALT_PULSATION = 2 }
    public enum IRobotModalAnalysisMassMatrixType { }
    public enum IRobotModalAnalysisMethod { }
    public enum IRobotModalAnalysisMode { }
    public enum IRobotFootfallAnalysisNodeSelectionType { I_FANST_ALL_NODES = 0, I_FANST_SELECTED_NODES = 1 }
    public enum IRobotFootfallAnalysisExcitationForces { }
    public enum IRobotFootfallAnalysisExcitationMethod { }
    public enum IRobotFeLayerType { }
    public enum IRobotCladdingType { }
    public enum IRobotViewProjection { }
    public enum IRobotUnitType
    {
        I_UT_LENGTH_LARGE, I_UT_LENGTH_MEDIUM, I_UT_LENGTH_SMALL, I_UT_LENGTH_SECTIONS, I_UT_LENGTH_2D_MEDIUM, I_UT_LENGTH_2D_THICK, I_UT_AREA_2D,
        I_UT_BENDING_ARM_2D, I_UT_BUCK_2D, I_UT_INERTIA_MOMENT, I_UT_INERTIA_MOMENT_LARGE, I_UT_INERTIA_MOMENT_SMALL, I_UT_STIFF_MOMENT_2D,
        I_UT_STIFF_MOMENT_2D_REINFORCEMENT, I_UT_SUSP_2D
    }
    public enum IRobotBarSectionType { I_BST_STANDARD, I_BST_TUBE, I_BST_NONSTD_STD, I_BST_NONSTD_STEEL, I_BST_NONSTD_USER, I_BST_NS_I, I_BST_NS_II, I_BST_NS_RECT, I_BST_NS_TEE, I_BST_NS_TUBE }
    public enum IRobotBarSectionShapeType
    {
        I_BSST_UNKNOWN, I_BSST_STD_I_A, I_BSST_STD_I_B, I_BSST_STD_I_C, I_BSST_STD_CHANNEL, I_BSST_STD_ANGLE_L, I_BSST_STD_PIPE, I_BSST_STD_TUBE,
        I_BSST_STD_TUBE_WELDED, I_BSST_STD_RECT_WELDED, I_BSST_STD_RHSC_PR, I_BSST_STD_WP_PP, I_BSST_STD_WP_PP2, I_BSST_STD_WP_PP3, I_BSST_STD_WP_PP4,
        I_BSST_STD_WP_PP5, I_BSST_NONSTD_ANGLE_L, I_BSST_NONSTD_WF_PP, I_BSST_PIPE_INT_NONSTD, I_BSST_QUAD_BOX_WELDED_QUAD_N, I_BSST_RECT_NONSTD,
        I_BSST_TUBE_UNIFORM, I_BSST_UNIFORM_CL_PP, I_BSST_UNIFORM_CLOSED, I_BSST_UNIFORM_OPENED, I_BSST_USER_I_BISYM, I_BSST_WELD_II, I_BSST_WELD_T,
        I_BSST_CONCR_BEAM_I, I_BSST_CONCR_BEAM_RECT, I_BSST_CONCR_BEAM_T, I_BSST_CONCR_COL_C, I_BSST_CONCR_COL_R, I_BSST_WOOD_RECT, I_BSST_WOOD_ROUND, I_BSST_USER_CIRC_FILLED
    }
    public enum IRobotBarSectionDataValue
    {
        I_BSDV_AX, I_BSDV_AY, I_BSDV_AZ, I_BSDV_IX, I_BSDV_IY, I_BSDV_IZ, I_BSDV_VY, I_BSDV_VPY, I_BSDV_VZ, I_BSDV_VPZ, I_BSDV_WX, I_BSDV_WY, I_BSDV_WZ,
        I_BSDV_ZY, I_BSDV_ZZ, I_BSDV_IOMEGA, I_BSDV_BF, I_BSDV_D, I_BSDV_TF, I_BSDV_TW, I_BSDV_RA, I_BSDV_RI
    }
    public enum IRobotBarSectionNonstdDataValue
    {
        I_BSNDV_I_H, I_BSNDV_I_B, I_BSNDV_I_TW, I_BSNDV_I_TF, I_BSNDV_II_H, I_BSNDV_II_B1, I_BSNDV_II_B2, I_BSNDV_II_TW, I_BSNDV_II_TF1, I_BSNDV_II_TF2,
        I_BSNDV_T_H, I_BSNDV_T_B, I_BSNDV_T_TW, I_BSNDV_T_TF, I_BSNDV_RECT_H, I_BSNDV_RECT_B, I_BSNDV_TUBE_D, I_BSNDV_TUBE_T,
        I_BSNONSTD_VALUE_HEIGHT, I_BSNONSTD_VALUE_WIDTH, I_BSNONSTD_VALUE_TW, I_BSNONSTD_VALUE_TF, I_BSNONSTD_VALUE_DIAMETER, I_BSNONSTD_VALUE_GAP,
        I_BSNONSTD_VALUE_LID, I_BSNSE_HEIGHT, I_BSNSE_WIDTH
    }
    public enum IRobotBarSectionConcreteDataValue { I_BSCDV_BEAM_H, I_BSCDV_BEAM_B, I_BSCDV_BEAM_B1, I_BSCDV_BEAM_B2, I_BSCDV_BEAM_HF1, I_BSCDV_BEAM_HF2, I_BSCDV_T_B, I_BSCDV_T_HF, I_BSCDV_COL_DE }
    public enum IRobotUniformRecordValues { I_URV_PX = 0, I_URV_PY = 1, I_URV_PZ = 2, I_URV_LOCAL_SYSTEM = 11, I_URV_PROJECTED = 12 }
    public enum IRobotBarDilatationRecordValues { I_BDRV_DL = 0, I_BDRV_EPSILON = 1 }
    public enum IRobotInContourRecordValues
    {
        I_ICRV_PX1 = 0, I_ICRV_PY1 = 1, I_ICRV_PZ1 = 2, I_ICRV_PX2 = 3, I_ICRV_PY2 = 4, I_ICRV_PZ2 = 5, I_ICRV_PX3 = 6, I_ICRV_PY3 = 7, I_ICRV_PZ3 = 8,
        I_ICRV_LOCAL = 11, I_ICRV_PROJECTED = 12, I_ICRV_NPOINTS = 13
    }
    public enum IRobotIn3PointsRecordValues
    {
        I_3PRV_PX1 = 0, I_3PRV_PY1 = 1, I_3PRV_PZ1 = 2, I_3PRV_PX2 = 3, I_3PRV_PY2 = 4, I_3PRV_PZ2 = 5, I_3PRV_PX3 = 6, I_3PRV_PY3 = 7, I_3PRV_PZ3 = 8, I_3PRV_LOCAL = 11
    }
    public enum IRobotLinear3DRecordValues
    {
        I_L3DRV_PX1 = 0, I_L3DRV_PY1 = 1, I_L3DRV_PZ1 = 2, I_L3DRV_MX1 = 3, I_L3DRV_MY1 = 4, I_L3DRV_MZ1 = 5,
        I_L3DRV_PX2 = 6, I_L3DRV_PY2 = 7, I_L3DRV_PZ2 = 8, I_L3DRV_MX2 = 9, I_L3DRV_MY2 = 10, I_L3DRV_MZ2 = 11, I_L3DRV_LOCAL = 12, I_L3DRV_RELATIVE = 13
    }
    // RDim (steel design) code parameter enums.
    public enum IRDimBuckDiagramBS59 { None, Critical_load_ratio_for_flexural_buckling_UpperFlange }
    public enum IRDimBuckDiagramBS59_2000 { None, Elastic_critical_load_upper_flange }
    public enum IRDimBuckDiagramCM66 { None, ElasticCritLoadFactor_UpperFlange }
    public enum IRDimBuckDiagramEC3 { None, ElasticCritLoadFactor_UpperFlange }
    public enum IRDimBuckDiagramLRFD { None, ElasticCritLoadFactor_UpperFlange }
    public enum IRDimBuckDiagramNS34 { None, ElasticCritLoadFactor_UpperFlange }
    public enum IRDimLatBuckCbCoeffDiagramLRFD { BucklingCoefDuringMoment_1 }
    public enum IRDimLatBuckCoefDiagramCM66 { BucklingCoefDuringMoment_1 }
    public enum IRDimLatBuckCoefDiagramLRFD { BucklingCoefDuringMoment_1 }
    public enum IRDimLatBuckCoefDiagramNS34 { BucklingCoefDuringMoment_1 }
    public enum IRDimLatBuckCoeffDiagramEC3 { C1_1 }
    public enum IRDimLatBuckLengthCoefDiagramBS59 { Center }
    public enum IRDimLatBuckLengthCoefDiagramBS59_2000 { Center }
    public enum IRDimLaterBuckTypeBS59 { Beam_with_Torsional_Restraint, Beam_without_Torsional_Restraint }
    public enum IRDimLaterBuckTypeBS59_2000 { Beam_with_lateral_restraint, Beam_without_lateral_restraint }
    public enum IRDimLaterBuckTypeCM66 { Automatic, Monosymetric_i }
    public enum IRDimLaterBuckTypeEC3 { Auto, Monosymetric_i }
    public enum IRDimLoadLevelCM66 { Point_Load_or_Uniform_Distribution, Uniform_or_Linear_Distribution_Strong_Axis }
    public enum IRDimLoadLevelEC3 { Point_Load_or_Uniform_Distribution, Uniform_or_Linear_Distribution_Strong_Axis }
    public enum IRDimLoadLevelNS34 { Point_Load_or_Uniform_Distribution, Uniform_or_Linear_Distribution_Strong_Axis }
    public enum IRDimLoadTypeCM66 { Load_Graph_Uniform_Linear_Distribution_or_Two_Point_Loads, Without_Axial_Force_Nx }
    public enum IRDimLoadTypeEC3 { Load_Graph_Uniform_Linear_Distribution_or_Two_Point_Loads, Without_Axial_Force_Nx }
    public enum IRDimLoadTypeNS34 { Load_Graph_Uniform_Linear_Distribution_or_Two_Point_Loads, Without_Axial_Force_Nx }
}
