/*
 * Gives a tributary load definition a height value for a point, through the virtual
 * ElevationDelta. The base returns 0, a constant-pressure definition returns its fixed pressure,
 * and the Brep-based definition measures the Brep's height above a reference plane.
 */
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

namespace ZenviNia.Structure.Models
{
    public abstract partial class TribLoadDefinition
    {
        /// <summary>
        /// Default for definitions that do not override it: no elevation change at any point.
        /// </summary>
        internal virtual double ElevationDelta(Point3d edgeMidpoint, double distTol) { return 0; }
    }
    public class TribLoadConstantPressure : TribLoadDefinition
    {
        double mPressure;
        public TribLoadConstantPressure(double pressure)
        {
            mPressure = pressure;
        }
        internal override double ElevationDelta(Point3d edgeMidpoint, double distTol)
        {
            // The point and tolerance are ignored, so every edge gets the same value.
            return mPressure;
        }
    }
    public class TribLoadByBrep : TribLoadDefinition
    {
        Brep mBrep;
        Plane mSurfaceRef = Plane.WorldXY, mLoadRef = Plane.WorldXY;
        public TribLoadByBrep(Brep brep, Plane sRef, Plane lRef)
        {
            mBrep = brep;
            mSurfaceRef = sRef;
            mLoadRef = lRef;
        }
        internal override double ElevationDelta(Point3d p, double distTol)
        {
            double u = 0, v = 0;
            // Maps p to (u,v) on the surface reference plane, then takes the same (u,v) on the
            // load plane, so the two planes may differ in origin and orientation.
            mSurfaceRef.ClosestParameter(p, out u, out v);
            Point3d pt = mLoadRef.PointAt(u, v);
            LineCurve lc = new LineCurve(pt, pt + mLoadRef.ZAxis);
            lc.Transform(GGRhino.GGRhino.mXformToCAD);
            Curve[] leftOver;
            Point3d[] allPoints;
            Point3d ptToRef;
            // The first hit is used; if the unit segment misses the Brep, it is extended backward
            // and then forward before giving up with 0.
            if (Intersection.CurveBrep(lc, mBrep, distTol, out leftOver, out allPoints) && allPoints.Length >= 1)
                ptToRef = allPoints[0];
            else
            {
                Curve crv = lc.ExtendByLine(CurveEnd.Start, new Brep[] { mBrep });
                if (crv != null)
                    ptToRef = crv.PointAtStart;
                else
                {
                    crv = lc.ExtendByLine(CurveEnd.End, new Brep[] { mBrep });
                    if (crv == null)
                        return 0;
                    ptToRef = crv.PointAtEnd;
                }
            }
            // Re-expresses the hit in mLoadRef coordinates, so Z is the signed offset along the
            // load plane's normal.
            ptToRef.Transform(Transform.ChangeBasis(Plane.WorldXY, mLoadRef));
            return ptToRef.Z;
        }
    }
}
