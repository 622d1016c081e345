using System;
using System.Collections.Generic;
using System.Linq;
using ZenviNia.Ifc;
using Autodesk.SMX.Core.Schema;

using RobotOM;
using ZenviNia.Structure.StructLists;
using ZenviNia.Structure.Models;
using ZenviNia.Structure.Analytical;
using ZenviNia.Structure.ROBOT;
using ZenviNia.Structure.Elements;


namespace ZenviNia.Structure.StructLoads
{
    public class StructLoadAggregate : StructObj
    {
        public StructLoadAggregate() { }
        public StructLoadAggregate(StructLoadAggregate a) : base(a)
        {
        }
        public StructLoadAggregate(int id, string name) : base(id, name)
        {
        }
    }

    public class StructLoadCase : StructLoadAggregate
    {
        public enum NATURE
        {
            /// <summary>The load case is a linear static analysis, i.e. all effects are statically equivalent and applied simultaneously. The 'StructLoadCase' contains basic loads.</summary>
            LINEAR = 0,
            /// <summary>A nonlinear static load case will include the nonlinear effects in the model that are identified in the load case (e.g. instability due to large deflections).</summary>
            NONLINEAR = 1,
            /// <summary>The applied load may be split over multiple steps in an incremental load case.</summary>
            INCREMENTAL = 2,
            /// <summary>An elastic buckling analysis determines the instability point of a structure based on bifurcation theory </summary>
            BUCKLING = 3,
            /// <summary>A typical elastic modal analysis for the determination of natural vibration modes and corresponding periods.</summary>
            MODAL = 10,
            DYNAMIC_FOOTFALL = 15,
            NONE = -1
        }

        public enum TYPE
        {
            /// <summary>Loads due to the self-weight of the structure or fixed elements that do not change their position and value.</summary>
            PERMANENT = 0,
            /// <summary>Loads whose value and occurrence can differ significantly from the permanent loads(self-weight of structure... ) And whose position on the construction can sometimes not be clearly defined.</summary>
            LIVE = 1,
            /// <summary>Loads due to the effect of pressure wind on the structure and whose position are correlated with the geometry of the structure.</summary>
            WIND = 2,
            /// <summary>Loads due to snow precipitation.</summary>
            SNOW = 3,
            /// <summary>Loads from temperature deformation of all or part of a structure.</summary>
            TEMPERATURE = 4,
            /// <summary>All loads expected to act on a structure with a small probability but with significant consequences (e.g. crash, explosion, fire, localized failure) shall be considered as an accidental load.</summary>
            ACCIDENTAL = 5,
            SEISMIC = 6,
            NONE = -1
        }

        public TYPE mType;

        internal NATURE Nature;

        public string Description
        {
            get { return mDescription; }
            set { mDescription = value; }
        }
        private string mDescription = "";

        public bool mBridge = false;

        internal List<StructLoad> Loads = new List<StructLoad>();
        internal IfcStructuralLoadCase IfcLoadCase;

        public StructLoadCase() { }
        public StructLoadCase(int caseID, string title, TYPE type, bool bridge) : base(caseID, title)
        {
            mType = type;
            mBridge = bridge;
        }
        public StructLoadCase(int caseID, string title, TYPE type, NATURE nature) : base(caseID, title)
        {
            mType = type;
            Nature = nature;
        }
        protected StructLoadCase(int caseID, string title) : base(caseID, title) { }

        internal virtual bool CanBake(IRobotSimpleCase simpleCase, StructureAnalysisModel.BakeOptions bo) { return false; }

        /// <summary>
        /// Import mapping; any source without a case, including USERDEFINED, becomes PERMANENT.
        /// </summary>
        static internal TYPE ToLoadType(IfcActionSourceTypeEnum ifcLoadType)
        {
            switch (ifcLoadType)
            {
                case IfcActionSourceTypeEnum.DEAD_LOAD_G:
                    return TYPE.PERMANENT;
                case IfcActionSourceTypeEnum.LIVE_LOAD_Q:
                    return TYPE.LIVE;
                case IfcActionSourceTypeEnum.WIND_W:
                    return TYPE.WIND;
                case IfcActionSourceTypeEnum.SNOW_S:
                    return TYPE.SNOW;
                case IfcActionSourceTypeEnum.EARTHQUAKE_E:
                    return TYPE.SEISMIC;
                default:
                    return TYPE.PERMANENT;
            }
        }


        /// <summary>
        /// TEMPERATURE and ACCIDENTAL have no matching source and go out as USERDEFINED, so a round
        /// trip through ToLoadType returns them as PERMANENT.
        /// </summary>
        static internal IfcActionSourceTypeEnum ToActionSource(TYPE t)
        {
            switch (t)
            {
                case TYPE.PERMANENT:
                    return IfcActionSourceTypeEnum.DEAD_LOAD_G;
                case TYPE.LIVE:
                    return IfcActionSourceTypeEnum.LIVE_LOAD_Q;
                case TYPE.WIND:
                    return IfcActionSourceTypeEnum.WIND_W;
                case TYPE.SNOW:
                    return IfcActionSourceTypeEnum.SNOW_S;
                case TYPE.SEISMIC:
                    return IfcActionSourceTypeEnum.EARTHQUAKE_E;
                default:
                    return IfcActionSourceTypeEnum.USERDEFINED;
            }
        }

        /// <summary>
        /// Only PERMANENT counts as permanent; TEMPERATURE and ACCIDENTAL map to NOTDEFINED.
        /// </summary>
        static internal IfcActionTypeEnum ToActionType(TYPE t)
        {
            switch (t)
            {
                case TYPE.PERMANENT:
                    return IfcActionTypeEnum.PERMANENT_G;
                case TYPE.LIVE:
                case TYPE.WIND:
                case TYPE.SNOW:
                case TYPE.SEISMIC:
                    return IfcActionTypeEnum.VARIABLE_Q;
                default:
                    return IfcActionTypeEnum.NOTDEFINED;
            }
        }

        /// <summary>
        /// The case ID goes into Description, which is where a later reader must look for it; the
        /// created case is also kept in IfcLoadCase for combinations to reference.
        /// </summary>
        internal IfcStructuralLoadCase CreateIfcLoadCase(IfcStructuralAnalysisModel m)
        {
            IfcStructuralLoadCase ifcSLC = new IfcStructuralLoadCase(m, mTitle);
            ifcSLC.Guid = Guid;
            ifcSLC.Description = mID.ToString();
            IfcLoadCase = ifcSLC;
            IfcLoadCase.ActionType = ToActionType(mType);
            IfcLoadCase.ActionSource = ToActionSource(mType);
            return IfcLoadCase;
        }

        /// <summary>
        /// Rewrites each load's list expression in its retracted form, using the list type matching
        /// that load's kind.
        /// </summary>
        public void retractLists()
        {
            foreach (StructLoad sl in Loads)
            {
                StructListType lt = sl.GetListType();
                StructList list = new StructList(0, "", lt, sl.ListExpression, ModelContext);
                list.Retract();
                sl.ListExpression = list.Expression.Trim();
            }
        }

        /// <summary>
        /// Scans every load in the model, not this case's Loads list; for each match a short class
        /// name is appended to the caller's types, kept index-aligned with the returned list.
        /// </summary>
        public List<StructLoad> getLoads(List<string> types)
        {
            List<StructLoad> retVal = new List<StructLoad>();
            foreach (StructLoad sl in ModelContext.Model.Loads)
            {
                if (sl == null)
                    continue;
                if (mID != sl.LoadCaseId)
                    continue;
                // Example: a type named A.B.StructLoadNode adds "StructLoadNode".
                types.Add(sl.GetType().ToString().Split('.').Last());
                retVal.Add(sl);
            }
            return retVal;
        }
    }

    public class StructLoadCaseCombination : StructLoadAggregate
    {
        public enum Type
        {
            /// <summary>Class of combinations for the ultimate limit states. An ultimate limit state is reached after the collapse of the structure. These states are connected to the safety (equilibrium, resistance).</summary>
            ULTIMATE = 0,
            /// <summary>Class of combinations for the serviceability limit states : Serviceability Limit State. A serviceability limit state is reached when certain conditions inherent to normal use are no longer satisfied. The basis of the operation concerns the deformation or the pace and / or comfort of users</summary>
            SERVICEABILITY = 1,
            /// <summary>Class of accidental combinations</summary>
            ACCIDENTAL = 2,
            /// <summary>Class of special combinations</summary>
            SPECIAL = 3
        }

        internal Type Kind;
        internal List<int> CaseIds = new List<int>();
        internal List<double> Factors = new List<double>();
        private IfcStructuralLoadGroup mLoadGroup;

        public StructLoadCaseCombination() { }
        internal StructLoadCaseCombination(int id, string name, Type type, List<int> caseIds, List<double> caseFactors) : base(id, name)
        {
            Kind = type;
            CaseIds = caseIds;
            Factors = caseFactors;
        }
        /// <summary>
        /// A factor missing for a case defaults to 1.0, so Factors may be shorter than CaseIds;
        /// extra factors are ignored.
        /// </summary>
        internal LoadCombination SmxCombination
        {
            get
            {
                LoadCombination comb = new Autodesk.SMX.Core.Schema.LoadCombination() { Name = Name };
                comb.Id = mID;

                int i = 0;
                while (i < CaseIds.Count)
                {
                    comb.Components.Add(new LoadCombinationComponent() { Coefficient = i < Factors.Count ? Factors[i] : 1.0, LoadCaseId = CaseIds[i] });
                    ++i;
                }
                return comb;
            }
        }
        internal RobotCaseCombination CreateRobotCombination(RobotCaseServer caseServer)
        {
            // The Kind value is cast straight to the Robot combination type, so the enum order
            // must match Robot's numbering.
            RobotCaseCombination comb = caseServer.CreateCombination(mID, mTitle, (IRobotCombinationType)Kind, IRobotCaseNature.I_CN_PERMANENT, IRobotCaseAnalizeType.I_CAT_STATIC_LINEAR);
            int i = 0;
            while (i < CaseIds.Count)
            {
                int index = comb.CaseFactors.New(CaseIds[i], i < Factors.Count ? Factors[i] : 1.0);
                ++i;
            }
            return comb;
        }

        /// <summary>
        /// Each referenced case must already have had CreateIfcLoadCase run, since its IfcLoadCase
        /// is what gets grouped; missing cases are reported and skipped.
        /// </summary>
        internal void CreateIfcLoadGroup(IfcStructuralAnalysisModel model, List<int> mBuildingStoryIDs)
        {
            bool ultimate = (Kind == Type.ULTIMATE);
            List<IfcStructuralLoadGroup> loadgroups = new List<IfcStructuralLoadGroup>(CaseIds.Count);
            List<double> factors = new List<double>(CaseIds.Count);
            int n = 0;
            foreach (int i in CaseIds)
            {
                StructLoadCase sg = ModelContext.Model.LoadCases[i];
                if (sg != null)
                {
                    loadgroups.Add((IfcStructuralLoadGroup)sg.IfcLoadCase);
                    if (n < Factors.Count)
                        factors.Add(Factors[n]);
                }
                else
                    valleBex.printMessage(StringTable.Get(20627) + i);
                ++n;
            }

            // Only the factors of the cases kept are passed, so factors and groups stay in
            // step.
            IfcStructuralLoadGroup grp = new IfcStructuralLoadGroup(model, mTitle, factors, loadgroups, ultimate);
            grp.Description = mID.ToString();
        }

    }


    public class StructLoad : StructObj
    {
        public int CaseId { get { return LoadCaseId; } }
        internal int LoadCaseId;
        internal string ListExpression;
        internal double LoadValue;
        public StructLoad() { }
        public void SetLoad(double loadValue) { LoadValue = loadValue; }
        protected StructLoad(string list, int caseID, double load = 0)
        {
            ListExpression = list;
            LoadCaseId = caseID;
            LoadValue = load;
        }

        protected StructLoad(StructLoad sl) : base(sl)
        {
            ListExpression = sl.ListExpression;
            LoadCaseId = sl.LoadCaseId;
            LoadValue = sl.LoadValue;
        }

        internal static StructLoad Parse(string str)
        {
            List<string> Fields = StructObj.getFields(str);
            StructureModel.ScaleFactors sf = new StructureModel.ScaleFactors();
            return ParseFields(Fields, sf);
        }

        /// <summary>
        /// Parsers are tried in order and the first non-null wins; a record several parsers accept
        /// goes to the earliest, so the order matters. Returns null when none matches.
        /// </summary>
        internal static StructLoad ParseFields(List<string> Fields, StructureModel.ScaleFactors sf)
        {
            StructLoad retVal = StructLoadFlagged.ParseFields6(Fields, sf);
            if (retVal == null)
                retVal = StructLoadDistributed.ParseFields7(Fields, sf);
            if (retVal == null)
                retVal = StructLoadBeamPrestress.FromFields(Fields, sf);
            if (retVal == null)
                retVal = StructLoadBeamLinear.FromFields(Fields, sf);
            if (retVal == null)
                retVal = StructLoadBeamStrain.FromFields(Fields, sf);
            if (retVal == null)
                retVal = StructLoadBeamPoint.FromFields(Fields, sf);
            if (retVal == null)
                retVal = StructLoadBeamTemp.FromFields(Fields, sf);
            if (retVal == null)
                retVal = StructLoadBeamUDL.FromFields(Fields, sf);
            if (retVal == null)
                retVal = StructLoadNode.ParseNode(Fields, sf);
            if (retVal == null)
                retVal = StructLoadGravity.ParseGravity(Fields, sf);
            if (retVal == null)
                retVal = StructLoadSettlement.ParseSettlement(Fields, sf);
            if (retVal == null)
                retVal = StructLoad2DFace.ParseFields2(Fields, sf);
            if (retVal == null)
                retVal = StructLoadDirectedLine.ParseFields5(Fields, sf);
            return retVal;
        }

        internal virtual StructListType GetListType() { return StructListType.ELEMENT; }

        public StructLoadCase getLoadCase()
        {
            StructLoadCase value = ModelContext.Model.LoadCases[LoadCaseId];
            return value;
        }

        public double getLoad(double scaleFactor)
        {
            return LoadValue * scaleFactor;
        }

        /// <summary>
        /// Returns null for a null or empty expression. Surrounding quotes are stripped once; a
        /// quote still leading the text marks a named list, resolved by name before falling back to
        /// parsing the text as IDs.
        /// </summary>
        public List<int> getIDs(StructListType type)
        {
            if (string.IsNullOrEmpty(ListExpression))
                return null;
            string ids = ListExpression.Trim();
            if (ids[0] == '"' && ids[ids.Length - 1] == '"')
                ids = ids.Substring(1, ids.Length - 2);
            if (ids[0] == '"')
            {
                StructList named = ModelContext.Model.Lists.establishByName(ids.Replace(StringTable.Get(20659), ""));
                if (named != null)
                    return named.ExpandIds(ModelContext.Model.Lists);
            }
            StructList sl = new StructList(0, "", type, ids);
            return sl.ExpandIds(ModelContext.Model.Lists);
        }
        internal virtual int AddToSmxModel(SMXModel model) { return 0; }
        internal virtual bool CanBakeRobot(IRobotSimpleCase simpleCase) { return false; }

        internal virtual void AssignToIfc(IfcStructuralAnalysisModel model, IfcStructuralLoadCase slc)
        { }

        /// <summary>
        /// getIDs can return null, in which case an empty list is returned; IDs with no node are skipped.
        /// </summary>
        internal List<IfcStructuralPointConnection> GetPointConnections()
        {
            List<int> ids = getIDs(GetListType());
            if (ids == null)
                return new List<IfcStructuralPointConnection>();
            List<IfcStructuralPointConnection> retVal = new List<IfcStructuralPointConnection>(ids.Count);
            foreach (int i in ids)
            {
                StructNode sn = ModelContext.Model.Nodes[i];
                if (sn != null)
                    retVal.Add(sn.IfcConnection);
            }
            return retVal;
        }

        /// <summary>
        /// Expands the IDs without the model's named lists, so only literal ID expressions resolve
        /// here; IDs that aren't curve members are skipped.
        /// </summary>
        internal List<IfcStructuralCurveMember> GetCurveMembers()
        {
            StructList sl = new StructList(0, "", StructListType.ELEMENT, ListExpression);
            List<int> ids = sl.ExpandIds(null);
            List<IfcStructuralCurveMember> retVal = new List<IfcStructuralCurveMember>(ids.Count);
            foreach (int i in ids)
            {
                StructElem structElem = ModelContext.Model.CurveElements[i];
                if (structElem != null && structElem.ifcMember is IfcStructuralCurveMember curveMember)
                    retVal.Add(curveMember);
            }
            return retVal;
        }

        /// <summary>
        /// Same rules as GetCurveMembers, but looked up among surface elements.
        /// </summary>
        internal List<IfcStructuralSurfaceMember> GetSurfaceMembers()
        {
            StructList sl = new StructList(0, "", StructListType.ELEMENT, ListExpression);
            List<int> ids = sl.ExpandIds(null);
            List<IfcStructuralSurfaceMember> retVal = new List<IfcStructuralSurfaceMember>(ids.Count);

            foreach (int i in ids)
            {
                StructElem structElem = ModelContext.Model.SurfaceElements[i];
                if (structElem != null && structElem.ifcMember is IfcStructuralSurfaceMember surfaceMember)
                    retVal.Add(surfaceMember);
            }
            return retVal;
        }
    }
}
