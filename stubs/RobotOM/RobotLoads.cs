// Stand-in for Autodesk Robot Structural Analysis (RobotOM COM interop): load cases, combinations, load records
// and the modal / footfall analysis parameters of a case.
using System;
using System.Collections.Generic;
using System.Linq;

namespace RobotOM
{
    /// <summary>
    /// Keeps load cases and combinations in memory, keyed by case number, with load records, case
    /// factors and combination components held in lists read by one-based index. A new simple
    /// case's record manager takes the server's Owner, and each record it creates gets an
    /// increasing UniqueId and an object selection typed for nodes, panels or bars. Analysis
    /// parameters go in and come out as deep copies made by a JSON round trip that keeps the
    /// concrete type, so an edited copy changes a case only once it is passed back through
    /// SetAnalysisParams.
    /// </summary>
    public interface IRobotCase : IRobotDataObject
    {
        int Number { get; }
        string Name { get; set; }
        IRobotCaseNature Nature { get; set; }
        IRobotCaseType Type { get; }
    }
    public abstract class RobotCase : IRobotCase
    {
        public int Number { get; set; }
        public string Name { get; set; } = "";
        public IRobotCaseNature Nature { get; set; }
        public IRobotCaseType Type { get; set; }
        public IRobotCaseAnalizeType AnalizeType { get; set; }
    }

    public interface IRobotSimpleCase : IRobotCase
    {
        RobotLoadRecordMngr Records { get; }
        IRobotCaseAnalizeType AnalizeType { get; }
        int ModesCount { get; }
        IRobotDataObject GetAnalysisParams();
        void SetAnalysisParams(IRobotDataObject prms);
    }
    public class RobotSimpleCase : RobotCase, IRobotSimpleCase
    {
        public RobotLoadRecordMngr Records { get; set; } = new RobotLoadRecordMngr();
        public IRobotDataObject AnalysisParams;
        public int ModesCount => (AnalysisParams as IRobotModalAnalysisParams)?.ModesCount ?? (AnalysisParams as IRobotFootfallAnalysisParams)?.ModalParams.ModesCount ?? 0;
        // Modal (11) and footfall (16) cases have their own parameters; the parameters are a copy until SetAnalysisParams.
        public IRobotDataObject GetAnalysisParams()
        {
            if (AnalysisParams != null) return Copy(AnalysisParams);
            if (AnalizeType == IRobotCaseAnalizeType.I_CAT_DYNAMIC_FOOTFALL) return new RobotFootfallAnalysisParams();
            if (AnalizeType == IRobotCaseAnalizeType.I_CAT_DYNAMIC_MODAL) return new RobotModalAnalysisParams();
            return null;
        }
        public void SetAnalysisParams(IRobotDataObject prms) => AnalysisParams = Copy(prms);
        static IRobotDataObject Copy(IRobotDataObject d)
        {
            var s = new Newtonsoft.Json.JsonSerializerSettings { TypeNameHandling = Newtonsoft.Json.TypeNameHandling.All };
            return (IRobotDataObject)Newtonsoft.Json.JsonConvert.DeserializeObject(Newtonsoft.Json.JsonConvert.SerializeObject(d, s), s);
        }
    }

    public class RobotCaseFactor { public int CaseNumber { get; set; } public double Factor { get; set; } }
    public class RobotCaseFactorMngr
    {
        public List<RobotCaseFactor> Items = new List<RobotCaseFactor>();
        public int Count => Items.Count;
        public RobotCaseFactor Get(int idx) => Items[idx - 1];
        public int New(int caseNumber, double factor) { Items.Add(new RobotCaseFactor { CaseNumber = caseNumber, Factor = factor }); return Items.Count; }
        public void Delete(int idx) => Items.RemoveAt(idx - 1);
    }
    public interface IRobotCaseCombination : IRobotCase { RobotCaseFactorMngr CaseFactors { get; } IRobotCombinationType CombinationType { get; set; } }
    public class RobotCaseCombination : RobotCase, IRobotCaseCombination
    {
        public RobotCaseFactorMngr CaseFactors { get; set; } = new RobotCaseFactorMngr();
        public IRobotCombinationType CombinationType { get; set; }
    }
    public class RobotCodeCmbFactor { public int CaseNumber { get; set; } public double Factor { get; set; } }
    public class RobotCodeCmbComponent
    {
        public List<RobotCodeCmbFactor> Items = new List<RobotCodeCmbFactor>();
        public int Count => Items.Count;
        public RobotCodeCmbFactor Get(int idx) => Items[idx - 1];
    }
    public class RobotCodeCmbComponentMngr
    {
        public List<RobotCodeCmbComponent> Items = new List<RobotCodeCmbComponent>();
        public int Count => Items.Count;
        public RobotCodeCmbComponent Get(int idx) => Items[idx - 1];
    }
    public class RobotCodeCombination : RobotCase
    {
        public IRobotCombinationType CombinationType { get; set; }
        public RobotCodeCmbComponentMngr Components { get; set; } = new RobotCodeCmbComponentMngr();
        public IRobotCodeCmbFlag Flag { get; set; }
    }

    public class RobotCaseCollection : IRobotCollection
    {
        public List<IRobotCase> Items = new List<IRobotCase>();
        public int Count => Items.Count;
        public IRobotCase Get(int idx) => Items[idx - 1];
        object IRobotCollection.Get(int idx) => Get(idx);
    }
    public class RobotCaseServer
    {
        public RobotStructure Owner;
        public SortedDictionary<int, IRobotCase> Items = new SortedDictionary<int, IRobotCase>();
        // The nature may come as any enum with Robot's codes (the callers pass their own).
        public RobotSimpleCase CreateSimple(int number, string name, Enum nature, IRobotCaseAnalizeType analizeType)
        {
            var c = new RobotSimpleCase { Number = number, Name = name, Nature = (IRobotCaseNature)Convert.ToInt32(nature), AnalizeType = analizeType, Type = IRobotCaseType.I_CT_SIMPLE };
            c.Records.Owner = Owner;
            Items[number] = c;
            return c;
        }
        public RobotCaseCombination CreateCombination(int number, string name, IRobotCombinationType combType, IRobotCaseNature nature, IRobotCaseAnalizeType analizeType)
        {
            var c = new RobotCaseCombination { Number = number, Name = name, Nature = nature, AnalizeType = analizeType, CombinationType = combType, Type = IRobotCaseType.I_CT_COMBINATION };
            Items[number] = c;
            return c;
        }
        public IRobotCase Get(int number) => Items.TryGetValue(number, out var c) ? c : null;
        public RobotCaseCollection GetAll() => new RobotCaseCollection { Items = Items.Values.ToList() };
        public int FreeNumber => Items.Count == 0 ? 1 : Items.Keys.Max() + 1;
        public void Delete(int number) => Items.Remove(number);
        /// <summary>
        /// Both calls are empty, so nothing is batched or held back: each change lands in Items at
        /// once, while in Robot these calls bracket a run of case edits.
        /// </summary>
        public void BeginMultiOperation() { }
        public void EndMultiOperation() { }
    }

    // One record class keeps every record kind: values by id, the objects it applies to, its points and contour.
    public interface IRobotLoadRecordCommon { int UniqueId { get; } bool IsAutoGenerated { get; } }
    public interface IRobotLoadRecord : IRobotLoadRecordCommon
    {
        IRobotLoadRecordType Type { get; }
        RobotSelection Objects { get; }
        void SetValue(int id, double value);
        double GetValue(int id);
    }
    public interface IRobotLoadRecord2 : IRobotLoadRecord { }
    public interface IRobotLoadRecordIn3Points : IRobotLoadRecord { void SetPoint(int idx, double x, double y, double z); }
    public interface IRobotLoadRecordInContour : IRobotLoadRecord { }
    public interface IRobotLoadRecordLinear3D : IRobotLoadRecord { void SetPoint(int idx, double x, double y, double z); }
    public interface IRobotLoadRecordBarTrapezoidal : IRobotLoadRecord { int PointCount { get; } int GetPoint(int idx, out double p, out double x, out double rel, out double offset); }
    public class RobotLoadRecord : IRobotLoadRecord2
    {
        public IRobotLoadRecordType Type { get; set; }
        public int UniqueId { get; set; }
        public bool IsAutoGenerated { get; set; }
        public RobotSelection Objects { get; set; } = new RobotSelection();
        public Dictionary<int, double> Values = new Dictionary<int, double>();
        public SortedDictionary<int, double[]> Points = new SortedDictionary<int, double[]>();
        public SortedDictionary<int, double[]> ContourPoints = new SortedDictionary<int, double[]>();
        public double[] Vector = new double[3];
        public RobotGeoObject GeoLimits;
        public void SetValue(int id, double value) => Values[id] = value;
        public double GetValue(int id) => Values.TryGetValue(id, out var v) ? v : 0;
        public void SetPoint(int idx, double x, double y, double z) => Points[idx] = new[] { x, y, z };
        public int GetPoint(int idx, out double x, out double y, out double z) => Read(Points, idx, out x, out y, out z);
        public void SetContourPoint(int idx, double x, double y, double z) => ContourPoints[idx] = new[] { x, y, z };
        public int GetContourPoint(int idx, out double x, out double y, out double z) => Read(ContourPoints, idx, out x, out y, out z);
        public void SetVector(double x, double y, double z) => Vector = new[] { x, y, z };
        public void SetGeoLimits(RobotGeoObject geo) => GeoLimits = geo;
        static int Read(SortedDictionary<int, double[]> d, int idx, out double x, out double y, out double z)
        {
            if (!d.TryGetValue(idx, out var p)) { x = y = z = 0; return 0; }
            x = p[0]; y = p[1]; z = p[2]; return 1;
        }
    }
    public class RobotLoadRecordInContour : RobotLoadRecord, IRobotLoadRecordInContour { }
    public class RobotLoadRecordLinear3D : RobotLoadRecord, IRobotLoadRecordLinear3D { }
    public class RobotLoadRecordIn3Points : RobotLoadRecord, IRobotLoadRecordIn3Points { }
    // Trapezoidal bar load: points set through SetPoint(idx, value, position, relative) with the offset kept as fourth value.
    public class RobotLoadRecordBarTrapezoidal : RobotLoadRecord, IRobotLoadRecordBarTrapezoidal
    {
        public SortedDictionary<int, double[]> TrapPoints = new SortedDictionary<int, double[]>();
        public int PointCount => TrapPoints.Count;
        public void SetPoint(int idx, double p, double x, double rel, double offset) => TrapPoints[idx] = new[] { p, x, rel, offset };
        public int GetPoint(int idx, out double p, out double x, out double rel, out double offset)
        {
            if (!TrapPoints.TryGetValue(idx, out var v)) { p = x = rel = offset = 0; return 0; }
            p = v[0]; x = v[1]; rel = v[2]; offset = v[3]; return 1;
        }
    }
    public interface IRobotLoadRecordMngr { IRobotLoadRecord Get(int idx); int New(IRobotLoadRecordType type); }
    public class RobotLoadRecordMngr : IRobotLoadRecordMngr
    {
        public RobotStructure Owner;
        public List<RobotLoadRecord> Items = new List<RobotLoadRecord>();
        public int NextUniqueId = 1;
        public int Count => Items.Count;
        public IRobotLoadRecord Get(int idx) => Items[idx - 1];
        public int New(IRobotLoadRecordType type)
        {
            RobotLoadRecord r;
            switch (type)
            {
                case IRobotLoadRecordType.I_LRT_IN_CONTOUR: r = new RobotLoadRecordInContour(); break;
                case IRobotLoadRecordType.I_LRT_LINEAR_3D: r = new RobotLoadRecordLinear3D(); break;
                case IRobotLoadRecordType.I_LRT_IN_3_POINTS: r = new RobotLoadRecordIn3Points(); break;
                case IRobotLoadRecordType.I_LRT_BAR_TRAPEZOIDALE: r = new RobotLoadRecordBarTrapezoidal(); break;
                default: r = new RobotLoadRecord(); break;
            }
            r.Type = type; r.UniqueId = NextUniqueId++;
            r.Objects = new RobotSelection(TargetType(type), Owner);
            Items.Add(r);
            return Items.Count;
        }
        public void Delete(int idx) => Items.RemoveAt(idx - 1);
        static IRobotObjectType TargetType(IRobotLoadRecordType t)
        {
            switch (t)
            {
                case IRobotLoadRecordType.I_LRT_NODE_FORCE: case IRobotLoadRecordType.I_LRT_NODE_DISPLACEMENT: return IRobotObjectType.I_OT_NODE;
                case IRobotLoadRecordType.I_LRT_UNIFORM: case IRobotLoadRecordType.I_LRT_IN_3_POINTS: case IRobotLoadRecordType.I_LRT_IN_CONTOUR:
                case IRobotLoadRecordType.I_LRT_LINEAR_3D: return IRobotObjectType.I_OT_PANEL;
                default: return IRobotObjectType.I_OT_BAR;
            }
        }
    }

    // Modal and footfall analysis parameters.
    public class RobotModalAnalysisBase { public List<object[]> Items = new List<object[]>(); public void Add(string name, bool a, bool b, bool c) => Items.Add(new object[] { name, a, b, c }); }
    public interface IRobotModalAnalysisLimits { void DefineLimits(IRobotModalAnalysisLimitType type, double value); }
    public class RobotModalAnalysisLimits : IRobotModalAnalysisLimits
    {
        public Dictionary<IRobotModalAnalysisLimitType, double> Limits = new Dictionary<IRobotModalAnalysisLimitType, double>();
        public void DefineLimits(IRobotModalAnalysisLimitType type, double value) => Limits[type] = value;
    }
    public interface IRobotMassEccentricities { bool IsDirX { get; set; } bool IsDirY { get; set; } bool RelativeValues { get; set; } double ValueDirX { get; set; } double ValueDirY { get; set; } }
    public class RobotMassEccentricities : IRobotMassEccentricities
    {
        public bool IsDirX { get; set; }
        public bool IsDirY { get; set; }
        public bool RelativeValues { get; set; }
        public double ValueDirX { get; set; }
        public double ValueDirY { get; set; }
    }
    public class RobotModalShifts { public int IterationsCount { get; set; } }
    public interface IRobotModalAnalysisParams : IRobotDataObject
    {
        int ModesCount { get; set; }
        int IterationsCount { get; set; }
        double Tolerance { get; set; }
        RobotModalAnalysisBase Base { get; }
        bool IncludeDampingInCalculations { get; set; }
        double Damping { get; set; }
        IRobotModalAnalysisMassMatrixType MassMatrix { get; set; }
        bool DisregardDensity { get; set; }
        bool SturmVerification { get; set; }
        IRobotModalAnalysisMode Mode { get; set; }
        IRobotModalAnalysisMethod Method { get; set; }
        RobotModalShifts Shifts { get; }
        RobotModalAnalysisLimits Limits { get; }
        double MassParticipation { get; set; }
        RobotMassEccentricities MassEccentricities { get; }
    }
    public class RobotModalAnalysisParams : IRobotModalAnalysisParams
    {
        public int ModesCount { get; set; } = 10;
        public int IterationsCount { get; set; } = 40;
        public double Tolerance { get; set; } = 0.0001;
        public RobotModalAnalysisBase Base { get; set; } = new RobotModalAnalysisBase();
        public bool IncludeDampingInCalculations { get; set; }
        public double Damping { get; set; }
        public IRobotModalAnalysisMassMatrixType MassMatrix { get; set; }
        public bool DisregardDensity { get; set; }
        public bool IgnoreDensity { get; set; }
        public bool SturmVerification { get; set; }
        public IRobotModalAnalysisMode Mode { get; set; }
        public IRobotModalAnalysisMethod Method { get; set; }
        public RobotModalShifts Shifts { get; set; } = new RobotModalShifts();
        public RobotModalAnalysisLimits Limits { get; set; } = new RobotModalAnalysisLimits();
        public double MassParticipation { get; set; }
        public double FrequencyLimit { get; set; }
        public RobotMassEccentricities MassEccentricities { get; set; } = new RobotMassEccentricities();
        public bool IncludeMassForDirX { get; set; }
        public bool IncludeMassForDirY { get; set; }
        public bool IncludeMassForDirZ { get; set; } = true;
    }
    public class RobotDampingParams { public double ConstValue { get; set; } }
    public class RobotFootfallNodes
    {
        public IRobotFootfallAnalysisNodeSelectionType Type { get; set; }
        public RobotSelection SelectedNodes { get; set; } = new RobotSelection { Type = IRobotObjectType.I_OT_NODE };
    }
    public interface IRobotFootfallAnalysisParams : IRobotDataObject
    {
        IRobotFootfallAnalysisExcitationForces ExcitationForces { get; set; }
        IRobotFootfallAnalysisExcitationMethod ExcitationMethod { get; set; }
        int FootstepsNumber { get; set; }
        double MinWalkingFrequency { get; set; }
        double MaxWalkingFrequency { get; set; }
        double WalkersWeight { get; set; }
        RobotModalAnalysisParams ModalParams { get; }
        RobotDampingParams Damping { get; }
        RobotFootfallNodes ExcitationNodes { get; }
        RobotFootfallNodes ResponseNodes { get; }
    }
    public class RobotFootfallAnalysisParams : IRobotFootfallAnalysisParams
    {
        public IRobotFootfallAnalysisExcitationForces ExcitationForces { get; set; }
        public IRobotFootfallAnalysisExcitationMethod ExcitationMethod { get; set; }
        public int FootstepsNumber { get; set; }
        public double MinWalkingFrequency { get; set; }
        public double MaxWalkingFrequency { get; set; }
        public double WalkersWeight { get; set; }
        public RobotModalAnalysisParams ModalParams { get; set; } = new RobotModalAnalysisParams();
        public RobotDampingParams Damping { get; set; } = new RobotDampingParams();
        public RobotFootfallNodes ExcitationNodes { get; set; } = new RobotFootfallNodes();
        public RobotFootfallNodes ResponseNodes { get; set; } = new RobotFootfallNodes();
    }
}
