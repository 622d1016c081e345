/*
 * Describes a load over a polygon contour, optionally with extra force vectors at three points.
 * The constructors build a new Polyline from the given one and take the normal of its fitted plane
 * when one is found. CanBakeRobot writes an IN_CONTOUR record with the axis and projection flags,
 * the first force, the normal and each contour point. When HasNormals is set, it also writes three
 * points and two more forces.
 */
using Rhino.Geometry;
using RobotOM;
using System;

namespace ZenviNia.Structure.StructLoads
{
    public class StructLoadInContour : StructLoadDist
    {
        internal Polyline Contour;
        internal bool HasNormals = false;
        /// <summary>
        /// Replaced by the fitted plane's Z axis only when GetPolylinePlane returns a valid plane.
        /// </summary>
        internal Vector3d Normal = Vector3d.ZAxis;
        internal int Index1 = -1, Index2 = -1, Index3 = -1;
        internal Vector3d StartVector = Vector3d.Zero, EndVector = Vector3d.Zero;
        internal StructLoadInContour() : base() {}
        internal StructLoadInContour(int nCaseId, bool bProection, bool bLocalAxis, Vector3d vForce, Polyline poly) : base("", nCaseId, bProection, bLocalAxis, vForce) { Contour = new Polyline(poly);
            Plane pl = CurveApproximation.GetPolylinePlane(poly, 0.001);
            if (pl.IsValid)
                Normal = pl.ZAxis;
        }
        /// <summary>
        /// Runs the contour constructor first, so Normal is already set before HasNormals and the
        /// two extra forces are stored.
        /// </summary>
        internal StructLoadInContour(int nCaseId, bool bProection, bool bLocalAxis, Vector3d vForceAtLinePoint, Vector3d vLCoef, Vector3d vNCoef, Polyline poly) : this(nCaseId, bProection, bLocalAxis, vForceAtLinePoint, poly) { HasNormals = true; StartVector = vLCoef; EndVector = vNCoef; }
        internal override bool CanBakeRobot(IRobotSimpleCase robotCase)
        {
            int nRecord = robotCase.Records.New(IRobotLoadRecordType.I_LRT_IN_CONTOUR);
            RobotOM.RobotLoadRecordInContour r = robotCase.Records.Get(nRecord) as RobotOM.RobotLoadRecordInContour;
            r.SetValue(-1, Convert.ToInt32(true));
            r.SetValue((int)IRobotInContourRecordValues.I_ICRV_LOCAL, Convert.ToInt32(mAxisRef == AxisReference.LOCAL));
            r.SetValue((int)IRobotInContourRecordValues.I_ICRV_PROJECTED, Convert.ToInt32(mProjected));
            r.SetValue((int)IRobotInContourRecordValues.I_ICRV_PX1, Direction.X);
            r.SetValue((int)IRobotInContourRecordValues.I_ICRV_PY1, Direction.Y);
            r.SetValue((int)IRobotInContourRecordValues.I_ICRV_PZ1, Direction.Z);
            // A closed polyline repeats its first point at the end, so that point is not sent
            // twice: a closed square of 5 points gives 4 contour points.
            int nNumber = Contour.Count - (Contour.IsClosed ? 1 : 0);
            r.SetValue((int)IRobotInContourRecordValues.I_ICRV_NPOINTS, nNumber);
            r.SetVector(Normal.X, Normal.Y, Normal.Z);
            for (int j=0;j< nNumber;j++)
            {
                Point3d p = Contour[j];
                r.SetContourPoint(j + 1, p.X, p.Y, p.Z);
                // Only the first three contour points become the record's points, matching the
                // three force slots.
                if (HasNormals && j < 3)
                    r.SetPoint(j + 1, p.X, p.Y, p.Z);
            }
            if (HasNormals)
            {
                r.SetValue((int)IRobotInContourRecordValues.I_ICRV_PX2, StartVector.X);
                r.SetValue((int)IRobotInContourRecordValues.I_ICRV_PY2, StartVector.Y);
                r.SetValue((int)IRobotInContourRecordValues.I_ICRV_PZ2, StartVector.Z);
                r.SetValue((int)IRobotInContourRecordValues.I_ICRV_PX3, EndVector.X);
                r.SetValue((int)IRobotInContourRecordValues.I_ICRV_PY3, EndVector.Y);
                r.SetValue((int)IRobotInContourRecordValues.I_ICRV_PZ3, EndVector.Z);
            }
            return true;
        }
    }
}
