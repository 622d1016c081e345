/*
 * Defines the containers that carry analysis results out of the extractors. ResultSet and its
 * subclasses hold a list of ids, a case string, a result name and a unit, with the per-result data
 * in public fields set by the constructors. ToString joins the naming fields into an
 * underscore-separated key. Result and its subclasses instead describe one node with an integer id
 * and an integer case. Most constructors store the lists they are given by reference instead of
 * copying them.
 */
using System.Collections.Generic;
using Rhino.Geometry;
using ZenviNia.Structure.StructLoads;

namespace ZenviNia.Structure.Results
{
    /// <summary>
    /// Base of the set results; here mCase is a string, unlike the integer mCase of Result further
    /// down.
    /// </summary>
    public class ResultSet
    {
        /// <summary>
        /// The string fields stay null unless a constructor sets them, while mIDs starts as an
        /// empty list for the constructors that take no ids.
        /// </summary>
        public string mCase = null;
        public List<int> mIDs = new List<int>();
        public string mResult = null;
        public string mUnit = null;
        public ResultSet() { }
        public ResultSet(string result, string unit)
        {
            mResult = result;
            mUnit = unit;
        }
        public ResultSet(List<int> ids, string result, string unit)
        {
            // The caller's list is stored, not copied, so later changes to it show up here.
            mIDs = ids;
            mResult = result;
            mUnit = unit;
        }
        public ResultSet(List<int> ids, string caseID, string result, string unit)
        {
            mIDs = ids;
            mCase = caseID;
            mResult = result;
            mUnit = unit;
        }
        /// <summary>
        /// Null fields concatenate as empty text: mResult "Reactions", mCase null and mUnit "" give
        /// "Reactions__".
        /// </summary>
        public override string ToString()
        {
            return mResult + "_" + mCase + "_" + mUnit;
        }
    }
    /// <summary>
    /// Holds three force components, three moment components and a Centre point, all zero by
    /// default; the full constructor always passes a fresh empty id list.
    /// </summary>
    public class ResultBaseReaction : ResultSet
    {
        public double RX = 0;
        public double RY = 0;
        public double RZ = 0;
        public double MX = 0;
        public double MY = 0;
        public double MZ = 0;
        public Point3d Centre = new Point3d();
        public ResultBaseReaction() { }
        public ResultBaseReaction(string caseID, string result, string unit, double rx, double ry, double rz, double mx, double my, double mz, Point3d g)
            : base(new List<int>(), caseID, result, unit)
        {
            RX = rx;
            RY = ry;
            RZ = rz;
            MX = mx;
            MY = my;
            MZ = mz;
            Centre = g;
        }
    }
    /// <summary>
    /// Each buckling quantity is kept in its own list; the constructor stores them as given and
    /// checks neither their lengths nor their order.
    /// </summary>
    public class ResultSetBucklingFactors : ResultSet
    {
        public List<StructLoadAggregate> mCases = new List<StructLoadAggregate>();
        public List<int> mModes = new List<int>();
        public List<double> mLoadFactor = new List<double>();
        public List<double> mTolerance = new List<double>();
        public List<int> mInterations = new List<int>();
        public List<StructNode> mNodeMaxTrans = new List<StructNode>();
        public List<AXIS> mTransAxis = new List<AXIS>();
        public List<StructNode> mNodeMaxRot = new List<StructNode>();
        public List<AXIS> mRotAxis = new List<AXIS>();
        public ResultSetBucklingFactors()
        {
            mResult = "BucklingFactors";
        }
        /// <summary>
        /// This constructor calls the parameterless base, so mIDs stays empty and mCase and mUnit
        /// stay null.
        /// </summary>
        public ResultSetBucklingFactors(string result, List<StructLoadAggregate> loadcases, List<int> modes, List<double> loadfactor,
            List<double> tolerance, List<int> iterations, List<StructNode> maxtrans, List<AXIS> transaxis, List<StructNode> maxrot, List<AXIS> rotaxis)
        {
            mResult = result;
            mCases = loadcases;
            mModes = modes;
            mLoadFactor = loadfactor;
            mTolerance = tolerance;
            mInterations = iterations;
            mNodeMaxTrans = maxtrans;
            mNodeMaxRot = maxrot;
            mRotAxis = rotaxis;
            mTransAxis = transaxis;
        }
    }
    public class ResultSetModalFreq : ResultSet
    {
        public List<int> mModes = new List<int>();
        public List<double> mPeriods = new List<double>();
        public List<double> mFreqs = new List<double>();
        public ResultSetModalFreq() { }
        /// <summary>
        /// Only mCase, mPeriods and mFreqs are filled, the two lists by copying through AddRange;
        /// mModes stays empty and mResult stays null, so case 5 gives the key "_5_".
        /// </summary>
        public ResultSetModalFreq(int caseID, List<double> periods, List<double> freqs)
        {
            mCase = caseID.ToString();
            mPeriods.AddRange(periods);
            mFreqs.AddRange(freqs);
        }
    }
    /// <summary>
    /// The three factor lists stay null until the full constructor sets them; max and min are taken
    /// as given, not computed from the lists.
    /// </summary>
    public class ResultSetFootfallSummary : ResultSet
    {
        public double mMax;
        public double mMin;
        public List<double> mResultsResonantResponseFactor;
        public List<double> mResultsTransientResponseFactor;
        public List<double> mResultsMaxResponseFactor;
        public ResultSetFootfallSummary() { }
        public ResultSetFootfallSummary(List<int> ids, string caseID, string result, string unit, List<double> resonantresponsefactors, List<double> transientresponsefactors, List<double> maxresponsefactors, double max, double min)
            : base(ids, caseID, result, unit)
        {
            mResultsResonantResponseFactor = resonantresponsefactors;
            mResultsTransientResponseFactor = transientresponsefactors;
            mResultsMaxResponseFactor = maxresponsefactors;
            mMax = max;
            mMin = min;
        }
    }
    /// <summary>
    /// ResultsExtractNodeReactionF fills this with reaction vectors and passes as mMax and mMin the
    /// vectors of greatest and least length.
    /// </summary>
    public class ResultSetNode : ResultSet
    {
        public Vector3d mMax;
        public Vector3d mMin;
        public List<Vector3d> mResults;
        public ResultSetNode() { }
        public ResultSetNode(List<int> ids, string caseID, string result, string unit,
            List<Vector3d> disps, Vector3d max, Vector3d min)
            : base(ids, caseID, result, unit)
        {
            mResults = disps;
            mMax = max;
            mMin = min;
        }
    }
    public class ResultNodeReaction : ResultSet
    {
        public Vector3d Force
        {
            get { return mForce; }
            set { mForce = value; }
        }
        public Vector3d Moment
        {
            get { return mMoment; }
            set { mMoment = value; }
        }
        /// <summary>
        /// Both vectors start at zero, so a default-constructed reaction reads as no force and no
        /// moment.
        /// </summary>
        private Vector3d mForce = Vector3d.Zero;
        private Vector3d mMoment = Vector3d.Zero;
        public ResultNodeReaction() { }
        /// <summary>
        /// The single id is wrapped in a new one-element list.
        /// </summary>
        public ResultNodeReaction(int id, string caseID, string result, string unit, Vector3d force, Vector3d moment)
            : base(new List<int>() { id }, caseID, result, unit)
        {
            Force = force;
            Moment = moment;
        }
    }
    public class ResultSetFootfall : ResultSet
    {
        public List<ResultFootfall> mFootfallResults = new List<ResultFootfall>();
        public ResultSetFootfall() { }
        /// <summary>
        /// The given results are copied into this set's own list, so later changes to the caller's
        /// list do not affect it.
        /// </summary>
        public ResultSetFootfall(List<ResultFootfall> results)
        {
            mFootfallResults.AddRange(results);
        }
    }
    public class ResultSetUtilisationSummary : ResultSet
    {
        public double mMax;
        public double mMin;
        public List<List<double>> mPos = new List<List<double>>();
        public List<List<double>> mResults = new List<List<double>>();
       
        public ResultSetUtilisationSummary() { }
        /// <summary>
        /// The full constructor replaces the initial empty nested lists with the caller's lists, so
        /// passing null leaves those fields null.
        /// </summary>
        public ResultSetUtilisationSummary(List<int> ids, string caseID, string result, string unit, List<List<double>> pos,
            List<List<double>> results, double max, double min)
            : base(ids, caseID, result, unit)
        {
            mMax = max;
            mMin = min;
            mPos = pos;
            mResults = results;
        }
    }
    /// <summary>
    /// Same shape as ResultSetUtilisationSummary: a max, a min and two nested lists stored as
    /// given.
    /// </summary>
    public class ResultSet1dElements : ResultSet
    {
        public double mMax;
        public double mMin;
        public List<List<double>> mPos = new List<List<double>>();
        public List<List<double>> mResults = new List<List<double>>();
        public ResultSet1dElements() { }
        public ResultSet1dElements(List<int> ids, string caseID, string result, string unit, List<List<double>> pos, List<List<double>> results, double max, double min)
            : base(ids, caseID, result, unit)
        {
            mMax = max;
            mMin = min;
            mPos = pos;
            mResults = results;
        }
    }
    /// <summary>
    /// Each of the six force and moment components has its own nested list beside the shared mPos;
    /// the four-argument constructor leaves all seven lists empty.
    /// </summary>
    public class ResultSet1dElementForces : ResultSet
    {
        public List<List<double>> mPos = new List<List<double>>();
        public List<List<double>> mResultFx = new List<List<double>>();
        public List<List<double>> mResultFy = new List<List<double>>();
        public List<List<double>> mResultFz = new List<List<double>>();
        public List<List<double>> mResultMxx = new List<List<double>>();
        public List<List<double>> mResultMyy = new List<List<double>>();
        public List<List<double>> mResultMzz = new List<List<double>>();
        public ResultSet1dElementForces() { }
        public ResultSet1dElementForces(List<int> ids, string caseID, string result, string unit) : base(ids, caseID, result, unit) { }
        public ResultSet1dElementForces(List<int> ids, string caseID, string result, string unit, List<List<double>> pos,
            List<List<double>> resultFx, List<List<double>> resultFy, List<List<double>> resultFz,
            List<List<double>> resultMx, List<List<double>> resultMy, List<List<double>> resultMz)
            : base(ids, caseID, result, unit)
        {
            mPos = pos;
            mResultFx = resultFx; mResultFy = resultFy; mResultFz = resultFz;
            mResultMxx = resultMx; mResultMyy = resultMy; mResultMzz = resultMz;
        }
    }
    public class ResultSet2dElementsBase : ResultSet
    {
        /// <summary>
        /// mMax starts at double.MinValue and mMin at double.MaxValue, so any real value compared
        /// against them replaces them; the default and four-argument constructors keep these
        /// starting values.
        /// </summary>
        public double mMax = double.MinValue;
        public double mMin = double.MaxValue;
        public ResultSet2dElementsBase() { }
        public ResultSet2dElementsBase(List<int> ids, string caseID, string result, string unit) : base(ids, caseID, result, unit) { }
        public ResultSet2dElementsBase(List<int> ids, string caseID, string result, string unit, double max, double min) : base(ids, caseID, result, unit)
        {
            mMax = max;
            mMin = min;
        }
    }
    public class ResultSet2dElements : ResultSet2dElementsBase
    {
        public List<List<int>> mNodes = new List<List<int>>();
        public List<List<double>> mResults = new List<List<double>>();
        public ResultSet2dElements() { }
        public ResultSet2dElements(List<int> ids, string caseID, string result, string unit) : base(ids, caseID, result, unit) { }
        public ResultSet2dElements(List<int> ids, string caseID, string result, string unit, List<List<int>> nodes, List<List<double>> results, double max, double min)
            : base(ids, caseID, result, unit, max, min)
        {
            mNodes = nodes;
            mResults = results;
        }
    }
    public class ResultSet2dElementsPrincipalStress : ResultSet2dElementsBase
    {
        public List<Point3d> mLocations;
        public List<Vector3d> mDirMax;
        public List<Vector3d> mDirMin;
        public List<double> mStressMax;
        public List<double> mStressMin;
        public ResultSet2dElementsPrincipalStress() { }
        /// <summary>
        /// The result name is fixed to "PrincipalStress", and max and min are set to 0 instead of
        /// keeping the base's starting values; the location, direction and stress lists are stored
        /// as given.
        /// </summary>
        public ResultSet2dElementsPrincipalStress(List<int> ids, string caseID,
            List<Point3d> locations, List<Vector3d> dirMax, List<Vector3d> dirMin, List<double> maxStresses, List<double> minStresses)
            : base(ids, caseID, "PrincipalStress", "", 0, 0)
        {
            mLocations = locations;
            mDirMax = dirMax;
            mDirMin = dirMin; mStressMax = maxStresses;
            mStressMin = minStresses;
        }
    }
    public class ResultSetUtilization : ResultSet
    {
        /// <summary>
        /// Every utilisation figure starts at 0; the id constructor fixes the result name to
        /// "Utilization" with an empty unit.
        /// </summary>
        public double OverAll { get; set; } = 0;
        public double LocalCombined { get; set; } = 0;
        public double BucklingCombined { get; set; } = 0;
        public double LocalAxial { get; set; } = 0;
        public double LocalShearMajor { get; set; } = 0;
        public double LocalShearMinor { get; set; } = 0;
        public double LocalTorsion { get; set; } = 0;
        public double LocalMomMajor { get; set; } = 0;
        public double LocalMomMinor { get; set; } = 0;
        public double BucklingAxialMajor { get; set; } = 0;
        public double BucklingAxialMinor { get; set; } = 0;
        public double BucklingLateralTorsion { get; set; } = 0;
        public double BucklingAxialTorsion { get; set; } = 0;
        public double BucklingAxialFlexuralTorsion { get; set; } = 0;
        public ResultSetUtilization()
            : base() { }
        public ResultSetUtilization(int id, string caseID) : base(new List<int>() { id }, caseID, "Utilization", "") { }
    }
    public class ResultSetStorey : ResultSet
    {
        public List<List<Vector3d>> mResults;
        public Vector3d mMax;
        public Vector3d mMin;
        public List<List<string>> mLocations;
        public string mStepID;
        public string mStepType;
        public ResultSetStorey() { }
        public ResultSetStorey(List<int> ids, string caseID, string result, string unit, string stepid, string steptype, List<List<string>> locations,
            List<List<Vector3d>> ForcesR, Vector3d max, Vector3d min)
            : base(ids, caseID, result, unit)
        {
            mStepID = stepid;
            mStepType = steptype;
            mResults = ForcesR;
            mLocations = locations;
            mMax = max;
            mMin = min;
        }
        /// <summary>
        /// Adds the step type and step id to the key: result "R", case "C", type "T", id "S" and
        /// unit "U" give "R_C_T_S_U".
        /// </summary>
        public override string ToString()
        {
            return mResult + "_" + mCase + "_" + mStepType + "_" + mStepID + "_" + mUnit;
        }
    }
    public class ResultSetDiaphragm : ResultSet
    {
        public List<List<string>> mStories;
        public List<List<Vector3d>> mResults;
        public List<List<Point3d>> mLocations;
        public string mStepID;
        public string mStepType;
        public Vector3d mMax;
        public Vector3d mMin;
        public ResultSetDiaphragm() { }
        public ResultSetDiaphragm(List<int> ids, string caseID, string result, string unit, List<List<string>> stories, string stepid, string steptype, List<List<Point3d>> locations, List<List<Vector3d>> ForcesR, Vector3d max, Vector3d min)
            : base(ids, caseID, result, unit)
        {
            mStories = stories;
            mStepID = stepid;
            mStepType = steptype;
            mResults = ForcesR;
            mLocations = locations;
            mMax = max;
            mMin = min;
        }
        /// <summary>
        /// Uses the same key format as ResultSetStorey.
        /// </summary>
        public override string ToString()
        {
            return mResult + "_" + mCase + "_" + mStepType + "_" + mStepID + "_" + mUnit;
        }
    }

    /// <summary>
    /// Base of the single-node results, where mCase is an integer rather than ResultSet's string.
    /// </summary>
    public abstract class Result
    {
        public int mID;
        public int mCase;
        protected Result(int id, int loadCase)
        {
            mID = id;
            mCase = loadCase;
        }
    }
    public class ResultNodeDisplacement : Result
    {
        /// <summary>
        /// Built from the three components given to the constructor.
        /// </summary>
        internal Vector3d displacement;
        public ResultNodeDisplacement(int node, int loadCase, double x, double y, double z)
            : base(node, loadCase)
        {
            displacement = new Vector3d(x, y, z);
        }
        public override string ToString()
        {
            // Each coordinate is formatted with valleBex.ni, giving space-separated text: node,
            // case, x, y, z.
            return "node: " + mID.ToString() + " " + mCase.ToString() + " " + displacement.X.ToString(valleBex.ni) + " " + displacement.Y.ToString(valleBex.ni) + " " + displacement.Z.ToString(valleBex.ni);
        }
    }
    public class ResultNodeMass : Result
    {
        /// <summary>
        /// The mass and the six inertia values are left at 0 by the constructor and must be set on
        /// the fields directly.
        /// </summary>
        public double mMass;
        public double mIXX;
        public double mIYY;
        public double mIZZ;
        public double mIXY;
        public double mIYZ;
        public double mIZX;
        public string mCaseStr = "";
        /// <summary>
        /// The load case is kept as text in mCaseStr, and the integer mCase is set to 0.
        /// </summary>
        public ResultNodeMass(int node, string loadCase)
            : base(node, 0)
        {
            mCaseStr = loadCase;
        }
        public override string ToString()
        {
            // Prints node, case text, mass, then IXX, IYY, IZZ, IXY, IYZ and IZX, space-separated
            // and using the same formatter as ResultNodeDisplacement.
            return "node: " + mID.ToString() + " " + mCaseStr + " " + mMass.ToString(valleBex.ni) + " " + mIXX.ToString(valleBex.ni) + " " + mIYY.ToString(valleBex.ni) + " " + mIZZ.ToString(valleBex.ni) + " " + mIXY.ToString(valleBex.ni) + " " + mIYZ.ToString(valleBex.ni) + " " + mIZX.ToString(valleBex.ni);
        }
    }
}
