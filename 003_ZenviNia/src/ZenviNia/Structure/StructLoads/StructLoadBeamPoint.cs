/*
 * Models a concentrated force on bars at a position given either directly or, when negative, as a
 * fraction of the bar length, and exports it to Robot and IFC. CanBakeRobot writes the force and
 * position into a concentrated bar load record. AssignToIfc makes a single IFC force and one
 * discrete curve action for each listed bar that has an IFC curve member.
 * StructLoadBeamPointMoment reuses loadPosition and this record layout.
 */
using ZenviNia.Ifc;
using ZenviNia.Structure.StructLoads;
using Rhino.Geometry;
using RobotOM;
using System.Collections.Generic;

namespace ZenviNia.Structure.StructLoads
{
    /// <summary>
    /// Class <c>StructLoadBeamPoint</c> representing the application of a force to beam element(s) at the specified position.
    /// </summary>
    public class StructLoadBeamPoint : StructLoadDist
    {
        /// <summary>
        /// Gets and sets the position along the element of the force.
        /// </summary>
        public double Position { get { return loadPosition; } set { loadPosition = value; } }
        /// <summary>
        /// Load position along the bar. A negative value marks a fraction of the bar length: -0.5
        /// on a bar of length 6 becomes position 3 in IFC, and goes to Robot as 0.5 with value 13
        /// set to 1.
        /// </summary>
        internal double loadPosition = 0.5;
        internal StructLoadBeamPoint(string list, int caseID, bool global, double position, Vector3d force) : base(list, caseID, !global, false, force) { loadPosition = position; }
        /// <summary>
        /// Writes one concentrated bar record: value 6 gets the position magnitude, 13 flags a
        /// negative position, 11 is 1 for local axes, and 0 to 2 carry the force.
        /// </summary>
        internal override bool CanBakeRobot(IRobotSimpleCase robotCase)
        {
            IRobotLoadRecordMngr mngr = robotCase.Records;
            int id = mngr.New(IRobotLoadRecordType.I_LRT_BAR_FORCE_CONCENTRATED);
            IRobotLoadRecord record = mngr.Get(id);
            record.Objects.FromText(ListExpression);
            record.SetValue(6, loadPosition < 0 ? -loadPosition : loadPosition);
            record.SetValue(13, loadPosition < 0 ? 1.0 : 0.0);
            record.SetValue(11, mAxisRef == AxisReference.LOCAL ? 1 : 0);
            record.SetValue(0, Direction.X);
            record.SetValue(1, Direction.Y);
            record.SetValue(2, Direction.Z);
            return true;
        }
        internal static StructLoadBeamPoint FromFields(List<string> strs, StructureModel.ScaleFactors scale)
        {
            if (strs == null)
                return null;
            string f = TextParser.cbl(strs[0]);
            string.Compare(f, StringTable.qtp(22140), true);
            return null;
        }
        internal override void AssignToIfc(IfcStructuralAnalysisModel m, IfcStructuralLoadCase lc)
        {
            // The id list is built for the type returned by GetListType, and a null list means
            // nothing is exported.
            Structure.StructLists.StructListType t = GetListType();
            List<int> ids = getIDs(t);
            if (ids == null)
                return;
            bool isglobal = true;
            Vector3d v1 = Direction, v2 = Vector3d.Zero;
            IfcStructuralLoadSingleForce ls = new IfcStructuralLoadSingleForce(m.ehg) { Name = StringTable.qtp(22038) + LoadCaseId.ToString() + StringTable.qtp(22041) + Name, Force = v1, Moment = v2 };
            double pos = loadPosition;
            IfcStructuralLoadConfiguration config = null;
            if (loadPosition >= 0)
                config = new IfcStructuralLoadConfiguration(ls, pos);
            List<IfcStructuralAction> actions = new List<IfcStructuralAction>();
            for (int i = 0; i < ids.Count; ++i)
            {
                IfcStructuralLoadConfiguration wconfig = config;
                Structure.Elements.StructElem se = ModelContext.Data.Bars[ids[i]];
                IfcStructuralCurveMember scm = se.ifcMember as IfcStructuralCurveMember;
                // Bars without an IFC curve member get no action.
                if (scm == null)
                    continue;
                // A negative position is resolved per bar because each bar's axis length can
                // differ.
                if (loadPosition < 0)
                {
                    Line l1 = se.GetAxisLine();
                    double length = l1.Length;
                    pos = length * -loadPosition;
                    wconfig = new IfcStructuralLoadConfiguration(ls, pos);
                }
                actions.Add(new IfcStructuralCurveAction(lc, scm, wconfig, isglobal, false, IfcStructuralCurveActivityTypeEnum.DISCRETE));
            }
        }
    }
}
