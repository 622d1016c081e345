/*
 * Describes a uniform load over a set of panels kept as IDs. CanBakeRobot adds a uniform record to
 * a Robot case, with objects from panelsList and with axis, projection and force values.
 * AssignToIfc passes the force to the IFC load case as a planar force, along with
 * GetSurfaceMembers.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using static ZenviNia.Structure.StructureModel;
using RobotOM;

namespace ZenviNia.Structure.StructLoads
{
    public class StructLoad2DFace : StructLoadDist
    {
        internal List<int> PanelIds = new List<int>();
        internal StructLoad2DFace() : base() { }
        /// <summary>
        /// Both panel constructors store each panel's ID.
        /// </summary>
        internal StructLoad2DFace(ROBOT.RobotPanel panel, int nCaseId, bool bProection, bool bLocalAxis, Vector3d vForceMagnitude) : base("", nCaseId, bProection, bLocalAxis, vForceMagnitude) {PanelIds.Add(panel.ID); }
        internal StructLoad2DFace(List<ROBOT.RobotPanel> panels, int nCaseId, bool bProection, bool bLocalAxis, Vector3d vForceMagnitude) : base("", nCaseId, bProection, bLocalAxis, vForceMagnitude) { PanelIds = panels.ConvertAll(x => x.ID); }
        /// <summary>
        /// AddRange copies the IDs into this load's own list, so the caller's list stays separate.
        /// </summary>
        internal StructLoad2DFace(List<int> panels, int nCaseId, bool bProection, bool bLocalAxis, Vector3d vForceMagnitude) : base("", nCaseId, bProection, bLocalAxis, vForceMagnitude) { PanelIds.AddRange(panels); }
        internal static StructLoad2DFace ParseFields2(List<string> fields, ScaleFactors scale)
        {
            return null;
        }
        protected string panelsList()
        {
            // Each stored id is looked up in ModelContext.Data.Panels and replaced by that entry's Robot number,
            // so a missing key throws instead of being skipped.
            List<int> pp = PanelIds.ConvertAll(x => ModelContext.Data.Panels[x].Number);
            // Example: stored IDs 7 and 9 whose panels have Numbers 12 and 15 give "12,15".
            return string.Join(",", pp);
        }

        internal override bool CanBakeRobot(IRobotSimpleCase robotCase)
        {
            int record = robotCase.Records.New(IRobotLoadRecordType.I_LRT_UNIFORM);
            IRobotLoadRecord r = robotCase.Records.Get(record);
            r.Objects.FromText(panelsList());
            // Booleans go to Robot as integers: 1 when the axis reference is LOCAL or the load is
            // projected, else 0.
            r.SetValue((int)IRobotUniformRecordValues.I_URV_LOCAL_SYSTEM, Convert.ToInt32(mAxisRef == StructLoads.AxisReference.LOCAL));
            r.SetValue((int)IRobotUniformRecordValues.I_URV_PROJECTED, Convert.ToInt32(mProjected));
            r.SetValue((int)IRobotUniformRecordValues.I_URV_PX, Direction.X);
            r.SetValue((int)IRobotUniformRecordValues.I_URV_PY, Direction.Y);
            r.SetValue((int)IRobotUniformRecordValues.I_URV_PZ, Direction.Z);
            return true;
        }
        internal override void AssignToIfc(Ifc.IfcStructuralAnalysisModel model, Ifc.IfcStructuralLoadCase loadCase)
        {
            Vector3d f = Direction;
            // The axis argument is true for a GLOBAL reference, so a LOCAL load passes false.
            loadCase.iwt(Name, GetSurfaceMembers(), new Ifc.IfcStructuralLoadPlanarForce(model.ehg) { Name = Name, PlanarForce = f }, mAxisRef == StructLoads.AxisReference.GLOBAL, mProjected, new List<int>());
        }
    }
}
