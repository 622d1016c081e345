/*
 * Describes a panel load given by three points, each with its own force vector. The constructors
 * pass the first force and the panels to StructLoad2DFace, always with false for the local-axis
 * argument, and keep the other two forces and the points here. CanBakeRobot writes a Robot
 * IN_3_POINTS record targeting panelsList with the three forces and points. AssignToIfc exports
 * Direction as a planar force, as the parent does.
 */
using Rhino.Geometry;
using RobotOM;
using System;
using System.Collections.Generic;
using static ZenviNia.Structure.StructureModel;

namespace ZenviNia.Structure.StructLoads
{
    public class StructLoad2DFace3Point : StructLoad2DFace
    {
        internal Point3d Point1 = Point3d.Origin;
        internal Point3d Point2 = Point3d.Origin;
        internal Point3d Point3 = Point3d.Origin;
        /// <summary>
        /// FirstVector holds the second point's force and SecondVector the third's; the first
        /// point's force is the inherited Direction.
        /// </summary>
        internal Vector3d FirstVector;
        internal Vector3d SecondVector;
        internal StructLoad2DFace3Point() : base() { }
        /// <summary>
        /// Parameter order is pt1, pt2, pt3, then vForce1 to vForce3; the list overloads below use
        /// the same mapping.
        /// </summary>
        internal StructLoad2DFace3Point(ROBOT.RobotPanel panel, int nCaseId, bool bProection, Point3d pt1, Point3d pt2, Point3d pt3, Vector3d vForce1, Vector3d vForce2, Vector3d vForce3) : base(panel, nCaseId, bProection, false, vForce1) { Point1 = pt1; Point2 = pt2; Point3 = pt3; FirstVector = vForce2; SecondVector = vForce3; }
        internal StructLoad2DFace3Point(List<ROBOT.RobotPanel> panels, int nCaseId, bool bProection, Point3d pt1, Point3d pt2, Point3d pt3, Vector3d vForce1, Vector3d vForce2, Vector3d vForce3) : base(panels, nCaseId, bProection, false, vForce1) { Point1 = pt1; Point2 = pt2; Point3 = pt3; FirstVector = vForce2; SecondVector = vForce3; }
        internal StructLoad2DFace3Point(List<int> panels, int nCaseId, bool bProection, Point3d pt1, Point3d pt2, Point3d pt3, Vector3d vForce1, Vector3d vForce2, Vector3d vForce3) : base(panels, nCaseId, bProection, false, vForce1) { Point1 = pt1; Point2 = pt2; Point3 = pt3; FirstVector = vForce2; SecondVector = vForce3; }
        internal static StructLoad2DFace ParseFields3(List<string> fields, ScaleFactors scale) { return null; }

        internal override bool CanBakeRobot(IRobotSimpleCase robotCase)
        {
            int record = robotCase.Records.New(IRobotLoadRecordType.I_LRT_IN_3_POINTS);
            IRobotLoadRecordIn3Points r = (IRobotLoadRecordIn3Points)robotCase.Records.Get(record);
            r.Objects.FromText(panelsList());
            r.SetValue((int)IRobotIn3PointsRecordValues.I_3PRV_LOCAL, Convert.ToInt32(mAxisRef == AxisReference.LOCAL));
            // Force slots 1, 2 and 3 match points 1, 2 and 3 below: Direction with Point1,
            // FirstVector with Point2, SecondVector with Point3.
            r.SetValue((int)IRobotIn3PointsRecordValues.I_3PRV_PX1, Direction.X);
            r.SetValue((int)IRobotIn3PointsRecordValues.I_3PRV_PY1, Direction.Y);
            r.SetValue((int)IRobotIn3PointsRecordValues.I_3PRV_PZ1, Direction.Z);
            r.SetValue((int)IRobotIn3PointsRecordValues.I_3PRV_PX2, FirstVector.X);
            r.SetValue((int)IRobotIn3PointsRecordValues.I_3PRV_PY2, FirstVector.Y);
            r.SetValue((int)IRobotIn3PointsRecordValues.I_3PRV_PZ2, FirstVector.Z);
            r.SetValue((int)IRobotIn3PointsRecordValues.I_3PRV_PX3, SecondVector.X);
            r.SetValue((int)IRobotIn3PointsRecordValues.I_3PRV_PY3, SecondVector.Y);
            r.SetValue((int)IRobotIn3PointsRecordValues.I_3PRV_PZ3, SecondVector.Z);
            // Points are numbered 1 to 3 to match the force slots above.
            r.SetPoint(1, Point1.X, Point1.Y, Point1.Z);
            r.SetPoint(2, Point2.X, Point2.Y, Point2.Z);
            r.SetPoint(3, Point3.X, Point3.Y, Point3.Z);
            return true;
        }
        internal override void AssignToIfc(Ifc.IfcStructuralAnalysisModel model, Ifc.IfcStructuralLoadCase loadCase)
        {
            // Only Direction reaches IFC; the other two forces and the three points are not passed
            // to iwt.
            Vector3d f = Direction;
            loadCase.iwt(Name, GetSurfaceMembers(), new Ifc.IfcStructuralLoadPlanarForce(model.ehg) {Name = Name, PlanarForce = f}, mAxisRef == StructLoads.AxisReference.GLOBAL, mProjected, new List<int>());
        }
    }
}
