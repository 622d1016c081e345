// Stand-in for Autodesk Robot Structural Analysis (RobotOM COM interop): labels (sections, materials, supports,
// releases, offsets, cables, thickness, rigid links, claddings, member definitions ...) and their data objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace RobotOM
{
    public interface IRobotLabel
    {
        IRobotLabelType Type { get; }
        string Name { get; set; }
        IRobotDataObject Data { get; }
        int UniqueId { get; }
        int UserId { get; set; }
    }
    public class RobotLabel : IRobotLabel
    {
        public IRobotLabelType Type { get; set; }
        public string Name { get; set; } = "";
        public IRobotDataObject Data { get; set; }
        public int UniqueId { get; set; }
        public int UserId { get; set; }
        internal static IRobotDataObject NewData(IRobotLabelType type)
        {
            switch (type)
            {
                case IRobotLabelType.I_LT_BAR_SECTION: return new RobotBarSectionData();
                case IRobotLabelType.I_LT_MATERIAL: return new RobotMaterialData();
                case IRobotLabelType.I_LT_SUPPORT: return new RobotNodeSupportData();
                case IRobotLabelType.I_LT_BAR_RELEASE: return new RobotBarReleaseData();
                case IRobotLabelType.I_LT_BAR_OFFSET: return new RobotBarOffsetData();
                case IRobotLabelType.I_LT_BAR_CABLE: return new RobotBarCableData();
                case IRobotLabelType.I_LT_PANEL_THICKNESS: return new RobotThicknessData();
                case IRobotLabelType.I_LT_LINEAR_RELEASE: return new RobotLinearReleaseData();
                case IRobotLabelType.I_LT_NODE_RIGID_LINK:
                case IRobotLabelType.I_LT_RIGIDLINK: return new RobotNodeRigidLinkData();
                case IRobotLabelType.I_LT_CLADDING: return new RobotCladdingData();
                case IRobotLabelType.I_LT_MEMBER_TYPE:
                case IRobotLabelType.I_LT_BAR_MEMBER_DEFINITION: return new RDimMembDefData();
                // Label types not listed above get a data object with no members in this stub.
                // Examples are panel calculation model, panel reinforcement and solid properties.
                // Robot gives each of these types its own set of properties.
                default: return new RobotLabelData();
            }
        }
    }
    public class RobotLabelData : IRobotDataObject { }
    public class RobotBarSection : RobotLabel { }

    public interface IRobotLabelServer
    {
        RobotLabel Create(IRobotLabelType type, string name);
        void Store(IRobotLabel label);
        RobotCollection GetAll();
    }
    // Create gives a label that is kept once Store is called; Get gives the stored label itself.
    public class RobotLabelServer : IRobotLabelServer
    {
        public RobotStructure Owner;
        public List<RobotLabel> Items = new List<RobotLabel>();
        public int NextUniqueId = 1;
        RobotLabel Find(IRobotLabelType type, string name) => Items.FirstOrDefault(l => l.Type == type && l.Name == name);
        public RobotLabel Create(IRobotLabelType type, string name)
        {
            var l = type == IRobotLabelType.I_LT_BAR_SECTION ? new RobotBarSection() : new RobotLabel();
            l.Type = type; l.Name = name; l.Data = RobotLabel.NewData(type);
            return l;
        }
        public void Store(IRobotLabel label)
        {
            var l = (RobotLabel)label;
            var old = Find(l.Type, l.Name);
            if (old != null && old != l) Items.Remove(old);
            if (!Items.Contains(l)) { if (l.UniqueId == 0) l.UniqueId = NextUniqueId++; Items.Add(l); }
        }
        public IRobotLabel Get(IRobotLabelType type, string name) => Find(type, name);
        public int Exist(IRobotLabelType type, string name) => Find(type, name) != null ? 1 : 0;
        public int Delete(IRobotLabelType type, string name) => Items.RemoveAll(l => l.Type == type && l.Name == name) > 0 ? 1 : 0;
        public bool IsAvailable(IRobotLabelType type, string name) => Find(type, name) != null;
        public RobotNamesArray GetAvailableNames(IRobotLabelType type) => new RobotNamesArray(Items.Where(l => l.Type == type).Select(l => l.Name));
        public RobotCollection GetMany(IRobotLabelType type) => new RobotCollection(Items.Where(l => l.Type == type));
        public RobotCollection GetAll() => new RobotCollection(Items);
        // No label database here: the predefined label is named by its own code.
        public string GetPredefinedName(IRobotPredefinedLabel label) => label.ToString();
    }

    public interface IRobotBarSectionData : IRobotDataObject
    {
        string Name { get; set; }
        string MaterialName { get; set; }
        IRobotBarSectionType Type { get; set; }
        IRobotBarSectionShapeType ShapeType { get; set; }
        double GetValue(IRobotBarSectionDataValue id);
        int LoadFromDBase(string name);
        RobotBarSectionNonstdData CreateNonstd(double position);
        IRobotBarSectionNonstdData GetNonstd(int idx);
        void CalcNonstdGeometry();
        RobotBarSectionConcreteData Concrete { get; }
    }
    public class RobotBarSectionData : IRobotBarSectionData
    {
        public string Name { get; set; } = "";
        public string MaterialName { get; set; } = "";
        public IRobotBarSectionType Type { get; set; }
        public IRobotBarSectionShapeType ShapeType { get; set; }
        public Dictionary<IRobotBarSectionDataValue, double> Values = new Dictionary<IRobotBarSectionDataValue, double>();
        public List<RobotBarSectionNonstdData> Nonstd = new List<RobotBarSectionNonstdData>();
        public RobotBarSectionConcreteData Concrete { get; set; } = new RobotBarSectionConcreteData();
        public void SetValue(IRobotBarSectionDataValue id, double value) => Values[id] = value;
        public double GetValue(IRobotBarSectionDataValue id) => Values.TryGetValue(id, out var v) ? v : 0;
        // No section database in the stand-in: nothing is found.
        public int LoadFromDBase(string name) => 0;
        public RobotBarSectionNonstdData CreateNonstd(double position) { var n = new RobotBarSectionNonstdData { Position = position }; Nonstd.Add(n); return n; }
        public IRobotBarSectionNonstdData GetNonstd(int idx) => idx >= 1 && idx <= Nonstd.Count ? Nonstd[idx - 1] : null;
        // Area and second moments of the first non-standard shape (rectangle, I, T, tube, box).
        public void CalcNonstdGeometry()
        {
            if (Nonstd.Count == 0) return;
            var n = Nonstd[0];
            double A = 0, Iy = 0, Iz = 0;
            switch (ShapeType)
            {
                case IRobotBarSectionShapeType.I_BSST_RECT_NONSTD:
                case IRobotBarSectionShapeType.I_BSST_CONCR_BEAM_RECT:
                case IRobotBarSectionShapeType.I_BSST_CONCR_COL_R:
                case IRobotBarSectionShapeType.I_BSST_WOOD_RECT:
                    {
                        double h = n.Get(IRobotBarSectionNonstdDataValue.I_BSNDV_RECT_H), b = n.Get(IRobotBarSectionNonstdDataValue.I_BSNDV_RECT_B);
                        A = b * h; Iy = b * h * h * h / 12; Iz = h * b * b * b / 12; break;
                    }
                case IRobotBarSectionShapeType.I_BSST_PIPE_INT_NONSTD:
                case IRobotBarSectionShapeType.I_BSST_TUBE_UNIFORM:
                    {
                        double d = n.Get(IRobotBarSectionNonstdDataValue.I_BSNDV_TUBE_D), t = n.Get(IRobotBarSectionNonstdDataValue.I_BSNDV_TUBE_T);
                        double di = t > 0 ? d - 2 * t : 0;
                        A = Math.PI / 4 * (d * d - di * di); Iy = Iz = Math.PI / 64 * (Math.Pow(d, 4) - Math.Pow(di, 4)); break;
                    }
                // Every shape not named in the cases above is read from the I-section values I_H,
                // I_B, I_TW and I_TF, whatever its real outline is. An empty or unset value counts
                // as 0.
                default:
                    {
                        double h = n.Get(IRobotBarSectionNonstdDataValue.I_BSNDV_I_H), b = n.Get(IRobotBarSectionNonstdDataValue.I_BSNDV_I_B);
                        double tw = n.Get(IRobotBarSectionNonstdDataValue.I_BSNDV_I_TW), tf = n.Get(IRobotBarSectionNonstdDataValue.I_BSNDV_I_TF);
                        double hw = h - 2 * tf;
                        A = 2 * b * tf + hw * tw;
                        Iy = (b * h * h * h - (b - tw) * hw * hw * hw) / 12;
                        Iz = (2 * tf * b * b * b + hw * tw * tw * tw) / 12; break;
                    }
            }
            // Only AX, IY and IZ are written here. Other values such as IX, VY or WX keep whatever
            // SetValue last put there, whereas Robot computes the section's whole set of
            // properties.
            Values[IRobotBarSectionDataValue.I_BSDV_AX] = A; Values[IRobotBarSectionDataValue.I_BSDV_IY] = Iy; Values[IRobotBarSectionDataValue.I_BSDV_IZ] = Iz;
        }
    }
    public interface IRobotBarSectionNonstdData { void SetValue(IRobotBarSectionNonstdDataValue id, double value); double GetValue(IRobotBarSectionNonstdDataValue id); }
    public class RobotBarSectionNonstdData : IRobotBarSectionNonstdData
    {
        public double Position;
        public Dictionary<IRobotBarSectionNonstdDataValue, double> Values = new Dictionary<IRobotBarSectionNonstdDataValue, double>();
        public void SetValue(IRobotBarSectionNonstdDataValue id, double value) => Values[id] = value;
        public double GetValue(IRobotBarSectionNonstdDataValue id) => Get(id);
        internal double Get(IRobotBarSectionNonstdDataValue id) => Values.TryGetValue(id, out var v) ? v : 0;
    }
    public interface IRobotBarSectionConcreteData { void SetValue(IRobotBarSectionConcreteDataValue id, double value); }
    public class RobotBarSectionConcreteData : IRobotBarSectionConcreteData
    {
        public Dictionary<IRobotBarSectionConcreteDataValue, double> Values = new Dictionary<IRobotBarSectionConcreteDataValue, double>();
        public void SetValue(IRobotBarSectionConcreteDataValue id, double value) => Values[id] = value;
    }

    public interface IRobotMaterialData : IRobotDataObject
    {
        string Name { get; set; }
        IRobotMaterialType Type { get; set; }
        double E { get; set; }
        double NU { get; set; }
        double GMean { get; set; }
        double RO { get; set; }
        double LX { get; set; }
        double DumpCoef { get; set; }
    }
    public class RobotMaterialData : IRobotMaterialData
    {
        public string Name { get; set; } = "";
        public string SecondName { get; set; } = "";
        public IRobotMaterialType Type { get; set; }
        public string Nuance { get; set; } = "";
        public double E { get; set; }
        public double NU { get; set; }
        public double GMean { get; set; }
        public double Kirchoff { get; set; }
        public double RO { get; set; }
        public double LX { get; set; }
        public double DumpCoef { get; set; }
        public double RE { get; set; }
        public double RT { get; set; }
        public double CS { get; set; }
        public double RE_AxCompr { get; set; }
        public double RE_AxTens { get; set; }
        public double RE_Bending { get; set; }
        public double RE_Shear { get; set; }
        public double RE_TrCompr { get; set; }
        public double RE_TrTens { get; set; }
        // No material database in the stand-in: nothing is found.
        public int LoadFromDBase(string name) => 0;
        /// <summary>
        /// SaveToDBase stores nothing and gives 0 in this stub, whereas Robot writes the material
        /// into its material database.
        /// </summary>
        public int SaveToDBase() => 0;
    }

    public interface IRobotNodeSupportData : IRobotDataObject
    {
        int UX { get; set; }
        int UY { get; set; }
        int UZ { get; set; }
        int RX { get; set; }
        int RY { get; set; }
        int RZ { get; set; }
        double KX { get; set; }
        double KY { get; set; }
        double KZ { get; set; }
        double HX { get; set; }
        double HY { get; set; }
        double HZ { get; set; }
        double Alpha { get; set; }
        double Beta { get; set; }
        double Gamma { get; set; }
        void SetFixed(IRobotNodeSupportFixingDirection dir, int value);
        void SetOneDir(IRobotNodeSupportFixingDirection dir, IRobotNodeSupportOneDirectionFixingType type);
    }
    public class RobotNodeSupportData : IRobotNodeSupportData
    {
        // UX..RZ are the fixings SetFixed sets: one state under two names, as in Robot.
        public int UX { get => GetFixed(IRobotNodeSupportFixingDirection.I_NSFD_UX); set => SetFixed(IRobotNodeSupportFixingDirection.I_NSFD_UX, value); }
        public int UY { get => GetFixed(IRobotNodeSupportFixingDirection.I_NSFD_UY); set => SetFixed(IRobotNodeSupportFixingDirection.I_NSFD_UY, value); }
        public int UZ { get => GetFixed(IRobotNodeSupportFixingDirection.I_NSFD_UZ); set => SetFixed(IRobotNodeSupportFixingDirection.I_NSFD_UZ, value); }
        public int RX { get => GetFixed(IRobotNodeSupportFixingDirection.I_NSFD_RX); set => SetFixed(IRobotNodeSupportFixingDirection.I_NSFD_RX, value); }
        public int RY { get => GetFixed(IRobotNodeSupportFixingDirection.I_NSFD_RY); set => SetFixed(IRobotNodeSupportFixingDirection.I_NSFD_RY, value); }
        public int RZ { get => GetFixed(IRobotNodeSupportFixingDirection.I_NSFD_RZ); set => SetFixed(IRobotNodeSupportFixingDirection.I_NSFD_RZ, value); }
        public double KX { get; set; }
        public double KY { get; set; }
        public double KZ { get; set; }
        public double HX { get; set; }
        public double HY { get; set; }
        public double HZ { get; set; }
        public double Alpha { get; set; }
        public double Beta { get; set; }
        public double Gamma { get; set; }
        public Dictionary<IRobotNodeSupportFixingDirection, int> Fixed = new Dictionary<IRobotNodeSupportFixingDirection, int>();
        public Dictionary<IRobotNodeSupportFixingDirection, IRobotNodeSupportOneDirectionFixingType> OneDir = new Dictionary<IRobotNodeSupportFixingDirection, IRobotNodeSupportOneDirectionFixingType>();
        public void SetFixed(IRobotNodeSupportFixingDirection dir, int value) => Fixed[dir] = value;
        public int GetFixed(IRobotNodeSupportFixingDirection dir) => Fixed.TryGetValue(dir, out var v) ? v : 0;
        public void SetOneDir(IRobotNodeSupportFixingDirection dir, IRobotNodeSupportOneDirectionFixingType type) => OneDir[dir] = type;
    }

    public class RobotBarEndReleaseData
    {
        public IRobotBarEndReleaseValue UX { get; set; }
        public IRobotBarEndReleaseValue UY { get; set; }
        public IRobotBarEndReleaseValue UZ { get; set; }
        public IRobotBarEndReleaseValue RX { get; set; }
        public IRobotBarEndReleaseValue RY { get; set; }
        public IRobotBarEndReleaseValue RZ { get; set; }
    }
    public interface IRobotBarReleaseData : IRobotDataObject { RobotBarEndReleaseData StartNode { get; } RobotBarEndReleaseData EndNode { get; } }
    public class RobotBarReleaseData : IRobotBarReleaseData
    {
        public RobotBarEndReleaseData StartNode { get; set; } = new RobotBarEndReleaseData();
        public RobotBarEndReleaseData EndNode { get; set; } = new RobotBarEndReleaseData();
    }
    public class RobotBarOffsetOneEndData { public double UX { get; set; } public double UY { get; set; } public double UZ { get; set; } }
    public interface IRobotBarOffsetData : IRobotDataObject { IRobotGeoCoordinateSystem CoordinateSystem { get; set; } RobotBarOffsetOneEndData Start { get; } RobotBarOffsetOneEndData End { get; } }
    public class RobotBarOffsetData : IRobotBarOffsetData
    {
        public IRobotGeoCoordinateSystem CoordinateSystem { get; set; }
        public RobotBarOffsetOneEndData Start { get; set; } = new RobotBarOffsetOneEndData();
        public RobotBarOffsetOneEndData End { get; set; } = new RobotBarOffsetOneEndData();
    }
    public interface IRobotBarCableData : IRobotDataObject { string MaterialName { get; set; } double SectionAX { get; set; } Enum AssemblingParam { get; set; } double AssemblingParamValue { get; set; } }
    public class RobotBarCableData : IRobotBarCableData
    {
        public string MaterialName { get; set; } = "";
        public double SectionAX { get; set; }
        public int AssemblingParamCode;
        public Enum AssemblingParam { get => (IRobotCableAssemblingParamType)AssemblingParamCode; set => AssemblingParamCode = Convert.ToInt32(value); }
        public double AssemblingParamValue { get; set; }
    }

    public interface IRobotThicknessHomoData : IRobotDataObject { double ThickConst { get; set; } }
    public class RobotThicknessHomoData : IRobotThicknessHomoData { public IRobotThicknessHomoType Type { get; set; } public double ThickConst { get; set; } }
    public interface IRobotThicknessOrthoData : IRobotDataObject
    {
        IRobotThicknessOrthoType Type { get; set; }
        IRobotThicknessOrthoDirType DirType { get; set; }
        double H { get; set; }
        double H0 { get; set; }
        double H1 { get; set; }
        double H2 { get; set; }
        double HA { get; set; }
        double HB { get; set; }
        double HC { get; set; }
        double A { get; set; }
        double A1 { get; set; }
        double B { get; set; }
        double B1 { get; set; }
        double N1 { get; set; }
        double N2 { get; set; }
        void SetVector(double x, double y, double z);
    }
    public class RobotThicknessOrthoData : IRobotThicknessOrthoData
    {
        public IRobotThicknessOrthoType Type { get; set; }
        public IRobotThicknessOrthoDirType DirType { get; set; }
        public double H { get; set; }
        public double H0 { get; set; }
        public double H1 { get; set; }
        public double H2 { get; set; }
        public double HA { get; set; }
        public double HB { get; set; }
        public double HC { get; set; }
        public double A { get; set; }
        public double A1 { get; set; }
        public double B { get; set; }
        public double B1 { get; set; }
        public double N1 { get; set; }
        public double N2 { get; set; }
        public double[] Vector = new double[3];
        public void SetVector(double x, double y, double z) => Vector = new[] { x, y, z };
    }
    public interface IRobotThicknessData : IRobotDataObject
    {
        IRobotThicknessType ThicknessType { get; set; }
        string MaterialName { get; set; }
        IRobotDataObject Data { get; }
        double ElasticFoundation { get; set; }
        IRobotThicknessUpliftType Uplift { get; set; }
    }
    // Data is the homogeneous or the orthotropic part, after ThicknessType.
    public class RobotThicknessData : IRobotThicknessData
    {
        public IRobotThicknessType ThicknessType { get; set; } = IRobotThicknessType.I_TT_HOMOGENEOUS;
        public string MaterialName { get; set; } = "";
        public RobotThicknessHomoData Homo = new RobotThicknessHomoData();
        public RobotThicknessOrthoData Ortho = new RobotThicknessOrthoData();
        public IRobotDataObject Data => ThicknessType == IRobotThicknessType.I_TT_ORTHOTROPIC ? (IRobotDataObject)Ortho : Homo;
        public double ElasticFoundation { get; set; }
        public IRobotThicknessUpliftType Uplift { get; set; }
    }

    public interface IRobotLinearReleaseData : IRobotDataObject
    {
        IRobotLinearReleaseDefinitionType UX { get; set; }
        IRobotLinearReleaseDefinitionType UY { get; set; }
        IRobotLinearReleaseDefinitionType UZ { get; set; }
        IRobotLinearReleaseDefinitionType RX { get; set; }
        double KX { get; set; }
        double KY { get; set; }
        double KZ { get; set; }
        double HX { get; set; }
    }
    public class RobotLinearReleaseData : IRobotLinearReleaseData
    {
        public IRobotLinearReleaseDefinitionType UX { get; set; }
        public IRobotLinearReleaseDefinitionType UY { get; set; }
        public IRobotLinearReleaseDefinitionType UZ { get; set; }
        public IRobotLinearReleaseDefinitionType RX { get; set; }
        public double KX { get; set; }
        public double KY { get; set; }
        public double KZ { get; set; }
        public double HX { get; set; }
    }
    public class RobotNodeRigidLinkData : IRobotDataObject
    {
        public bool UX { get; set; }
        public bool UY { get; set; }
        public bool UZ { get; set; }
        public bool RX { get; set; }
        public bool RY { get; set; }
        public bool RZ { get; set; }
    }
    public interface IRobotCladdingData : IRobotDataObject { IRobotCladdingType Type { get; set; } }
    public class RobotCladdingData : IRobotCladdingData { public IRobotCladdingType Type { get; set; } }

    // RDim member definition with its design-code parameters. They are LRFD ones: the callers test for LRFD first, so
    // another code's parameters would never be reached.
    public interface IRDimMembParams { }
    public interface IRDimMembDefData : IRobotDataObject { IRDimMembParams CodeParams { get; } }
    public class RDimMembDefData : IRDimMembDefData { public IRDimMembParams CodeParams { get; set; } = new RDimMembParams(); }
    public interface IRDimMembParamsEC3 : IRDimMembParams
    {
        double BuckLengthCoeffY { get; set; }
        double BuckLengthCoeffZ { get; set; }
        IRDimBuckDiagramEC3 BucklingDiagramY { get; set; }
        IRDimBuckDiagramEC3 BucklingDiagramZ { get; set; }
        IRDimLaterBuckTypeEC3 LatBuckType { get; set; }
        IRDimLatBuckCoeffDiagramEC3 LatCoeffLowerFlange { get; set; }
        IRDimLatBuckCoeffDiagramEC3 LatCoeffUpperFlange { get; set; }
        IRDimLoadLevelEC3 LoadLevel { get; set; }
        IRDimLoadTypeEC3 LoadTypeY { get; set; }
        IRDimLoadTypeEC3 LoadTypeZ { get; set; }
        double MaterCoeffGamma0 { get; set; }
        double MaterCoeffGamma1 { get; set; }
        double TensAreaNetGros { get; set; }
    }
    public interface IRDimMembParamsLRFD : IRDimMembParams
    {
        double BuckLenghtCoeffY { get; set; }
        double BuckLenghtCoeffZ { get; set; }
        IRDimBuckDiagramLRFD BucklingDiagramY { get; set; }
        IRDimBuckDiagramLRFD BucklingDiagramZ { get; set; }
        double FactAnetto { get; set; }
        int LatBuck { get; set; }
        double LatBuckCbCoeff { get; set; }
        IRDimLatBuckCbCoeffDiagramLRFD LatBuckCbCoeffDiagram { get; set; }
        IRDimLatBuckCoefDiagramLRFD LatBuckCoef_LowFlan { get; set; }
        IRDimLatBuckCoefDiagramLRFD LatBuckCoef_UppFlan { get; set; }
    }
    public interface IRDimMembParamsCM66 : IRDimMembParams
    {
        double BuckLenghtCoeffY { get; set; }
        double BuckLenghtCoeffZ { get; set; }
        IRDimBuckDiagramCM66 BucklingDiagramY { get; set; }
        IRDimBuckDiagramCM66 BucklingDiagramZ { get; set; }
        IRDimLatBuckCoefDiagramCM66 LatBuckCoef_LowFlan { get; set; }
        IRDimLatBuckCoefDiagramCM66 LatBuckCoef_UppFlan { get; set; }
        IRDimLaterBuckTypeCM66 LatBuckType { get; set; }
        IRDimLoadLevelCM66 LoadLevel { get; set; }
        IRDimLoadTypeCM66 LoadTypeY { get; set; }
        IRDimLoadTypeCM66 LoadTypeZ { get; set; }
        double TensAreaNetGros { get; set; }
    }
    public interface IRDimMembParamsNS34 : IRDimMembParams
    {
        double BuckLenghtCoeffY { get; set; }
        double BuckLenghtCoeffZ { get; set; }
        IRDimBuckDiagramNS34 BucklingDiagramY { get; set; }
        IRDimBuckDiagramNS34 BucklingDiagramZ { get; set; }
        int LatBuck { get; set; }
        IRDimLatBuckCoefDiagramNS34 LatBuckCoef_LowFlan { get; set; }
        IRDimLatBuckCoefDiagramNS34 LatBuckCoef_UppFlan { get; set; }
        IRDimLoadLevelNS34 LoadLevel { get; set; }
        IRDimLoadTypeNS34 LoadTypeY { get; set; }
        IRDimLoadTypeNS34 LoadTypeZ { get; set; }
        double TensAreaNetGros { get; set; }
    }
    public interface IRDimMembParamsBS59 : IRDimMembParams
    {
        double BuckLengthCoeffY { get; set; }
        double BuckLengthCoeffZ { get; set; }
        IRDimBuckDiagramBS59 BucklingDiagramY { get; set; }
        IRDimBuckDiagramBS59 BucklingDiagramZ { get; set; }
        IRDimLatBuckLengthCoefDiagramBS59 LatBuckLengthCoef_LowFlan { get; set; }
        IRDimLatBuckLengthCoefDiagramBS59 LatBuckLengthCoef_UppFlan { get; set; }
        IRDimLaterBuckTypeBS59 LatBuckType { get; set; }
    }
    public interface IRDimMembParamsBS59_2000 : IRDimMembParams
    {
        double BuckLengthCoeffY { get; set; }
        double BuckLengthCoeffZ { get; set; }
        IRDimBuckDiagramBS59_2000 BucklingDiagramY { get; set; }
        IRDimBuckDiagramBS59_2000 BucklingDiagramZ { get; set; }
        IRDimLatBuckLengthCoefDiagramBS59_2000 LatBuckLengthCoef_LowFlan { get; set; }
        IRDimLatBuckLengthCoefDiagramBS59_2000 LatBuckLengthCoef_UppFlan { get; set; }
        IRDimLaterBuckTypeBS59_2000 LatBuckType { get; set; }
    }
    public class RDimMembParams : IRDimMembParamsLRFD
    {
        public double BuckLenghtCoeffY { get; set; }
        public double BuckLenghtCoeffZ { get; set; }
        public IRDimBuckDiagramLRFD BucklingDiagramY { get; set; }
        public IRDimBuckDiagramLRFD BucklingDiagramZ { get; set; }
        public double FactAnetto { get; set; }
        public int LatBuck { get; set; }
        public double LatBuckCbCoeff { get; set; }
        public IRDimLatBuckCbCoeffDiagramLRFD LatBuckCbCoeffDiagram { get; set; }
        public IRDimLatBuckCoefDiagramLRFD LatBuckCoef_LowFlan { get; set; }
        public IRDimLatBuckCoefDiagramLRFD LatBuckCoef_UppFlan { get; set; }
    }
}
