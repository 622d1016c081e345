/*
 * Models uniform distributed loads on bars, as forces in StructLoadBeamUDL and as moments in
 * StructLoadBeamUniformMoment, and exports them to IFC, an SMX model and Robot. Both classes take
 * the vector from the inherited Direction together with the axis reference and projection flags.
 * AssignToIfc passes one IFC linear force object with the curve members to lc.iwr. AddToSmxModel
 * expands the element list into ids and adds one uniform line load per id. CanBakeRobot fills one
 * bar load record. The moment class overrides all three to place the vector in moment slots.
 */
using ZenviNia.Ifc;
using Rhino.Geometry;
using Autodesk.SMX.Core.Schema;
using RobotOM;
using System.Collections.Generic;

namespace ZenviNia.Structure.StructLoads
{
    /// <summary>
    /// Class <c>StructLoadBeamUDL</c> representing the application of a uniformly distrubted load (or moment) to beam elements
    /// </summary>
	public class StructLoadBeamUDL : StructLoadDist
    {
        public StructLoadBeamUDL() :base() { }
        internal StructLoadBeamUDL(string list, int caseID, bool global, bool proj, Vector3d force) : base(list, caseID, global, proj, force) { }
        internal static StructLoadBeamUDL Parse(string str)
        {
            return FromFields(StructObj.getFields(str), new StructureModel.ScaleFactors());
        }
        internal static StructLoadBeamUDL FromFields(List<string> strs, StructureModel.ScaleFactors scale)
        {
            if (strs == null)
                return null;
            string f = TextParser.cbl(strs[0]);
            string.Compare(f, StringTable.qtp(22223), true);
            return null;
        }
        internal override void AssignToIfc(IfcStructuralAnalysisModel m, IfcStructuralLoadCase lc)
        {
            // The IFC global flag is the inverse of a local axis reference, matching value 11 in
            // the Robot export.
            bool isglobal = !(mAxisRef == AxisReference.LOCAL);
            Vector3d v1 = Direction, v2 = Vector3d.Zero;
            IfcStructuralLoadLinearForce llf = new IfcStructuralLoadLinearForce(m.ehg) { Name = Name };
            // Zero vectors are left unset rather than written as zero; v2 is always zero here, so
            // only the force can be set.
            if (!v1.IsZero)
                llf.LinearForce = v1;
            if (!v2.IsZero)
                llf.LinearMoment = v2;
            lc.iwr(Name, GetCurveMembers(), llf, isglobal, mProjected, new List<int>());
        }
        /// <summary>
        /// Returns the number of line loads added, one per expanded id, so an empty list adds none
        /// and returns 0. Only the first-end components Fx1 to Fz1 are set, and only when Direction
        /// is valid.
        /// </summary>
        internal override int AddToSmxModel(SMXModel model)
        {
            int cnt = 0;
            StructLists.StructList list = new StructLists.StructList(0, "", StructLists.StructListType.ELEMENT, ListExpression);
            List<int> lids = list.ExpandIds(ModelContext.Data.Lists);
            foreach (int id in lids)
            {
                LineLoad rl = new LineLoad() { LoadCaseId = LoadCaseId, HostId = id, IsUniform = true };
                if (Direction.IsValid)
                    rl.Fx1 = Direction.X;
                if (Direction.IsValid)
                    rl.Fy1 = Direction.Y;
                if (Direction.IsValid)
                    rl.Fz1 = Direction.Z;
                model.Loads.Add(rl);
                ++cnt;
            }
            return cnt;
        }
        /// <summary>
        /// Value 12 is 1 when the load is projected, 11 is 1 for local axes, and 0 to 2 carry the
        /// vector components.
        /// </summary>
        internal override bool CanBakeRobot(IRobotSimpleCase robotCase)
        {
            IRobotLoadRecordMngr mngr = robotCase.Records;
            int id = mngr.New(IRobotLoadRecordType.I_LRT_BAR_UNIFORM);
            IRobotLoadRecord record = mngr.Get(id);
            record.Objects.FromText(ListExpression);
            record.SetValue(12, mProjected ? 1.0 : 0.0);
            record.SetValue(11, mAxisRef == AxisReference.LOCAL ? 1 : 0);
            record.SetValue(0, Direction.X);
            record.SetValue(1, Direction.Y);
            record.SetValue(2, Direction.Z);
            return true;
        }
    }
    /// <summary>
    /// Uniform distributed moment: the inherited vector is treated as a moment in every export.
    /// </summary>
    public class StructLoadBeamUniformMoment : StructLoadBeamUDL
    {
        internal StructLoadBeamUniformMoment(string list, int caseID, bool global, bool proj, Vector3d force) : base(list, caseID, global, proj, force) { }
        internal override void AssignToIfc(IfcStructuralAnalysisModel m, IfcStructuralLoadCase lc)
        {
            bool isglobal = !(mAxisRef == AxisReference.LOCAL);
            // Force and moment are both set even when zero, whereas the force class skips zero
            // vectors.
            Vector3d v1 = Vector3d.Zero, v2 = Direction;
            IfcStructuralLoadLinearForce llf = new IfcStructuralLoadLinearForce(m.ehg) { Name = Name, LinearForce = v1, LinearMoment = v2 };
            lc.iwr(Name, GetCurveMembers(), llf, isglobal, mProjected, new List<int>());
        }
        /// <summary>
        /// Uses the same id expansion and count as the force version, but writes Mx1 to Mz1.
        /// </summary>
        internal override int AddToSmxModel(SMXModel model)
        {
            int cnt = 0;
            StructLists.StructList list = new StructLists.StructList(0, "", StructLists.StructListType.ELEMENT, ListExpression);
            List<int> lids = list.ExpandIds(ModelContext.Data.Lists);
            foreach (int id in lids)
            {
                LineLoad rl = new LineLoad() { LoadCaseId = LoadCaseId, HostId = id, IsUniform = true };
                if (Direction.IsValid)
                    rl.Mx1 = Direction.X;
                if (Direction.IsValid)
                    rl.My1 = Direction.Y;
                if (Direction.IsValid)
                    rl.Mz1 = Direction.Z;
                model.Loads.Add(rl);
                ++cnt;
            }
            return cnt;
        }
        /// <summary>
        /// Uses the distributed moment record type with the same value layout as the uniform force
        /// record.
        /// </summary>
        internal override bool CanBakeRobot(IRobotSimpleCase robotCase)
        {
            IRobotLoadRecordMngr mngr = robotCase.Records;
            int id = mngr.New(IRobotLoadRecordType.I_LRT_BAR_MOMENT_DISTRIBUTED);
            IRobotLoadRecord record = mngr.Get(id);
            record.Objects.FromText(ListExpression);
            record.SetValue(12, mProjected ? 1.0 : 0.0);
            record.SetValue(11, mAxisRef == AxisReference.LOCAL ? 1 : 0);
            record.SetValue(0, Direction.X);
            record.SetValue(1, Direction.Y);
            record.SetValue(2, Direction.Z);
            return true;
        }
    }
}
