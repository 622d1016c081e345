/*
 * Queries Robot for principal stresses on each listed surface or finite element and returns one
 * result set. Each result holds the point, the two stress values and two vectors. The vectors are
 * the element's orientation-plane axes, rotated by Robot's angle and scaled by the stresses.
 * Elements with no result are reported by a message and left out, so the found ids stay aligned
 * with the value lists. The returned list always holds a single result set, which is empty if
 * nothing was found.
 */
using System;
using Rhino.Geometry;
using System.Collections.Generic;
using ZenviNia.Structure.ROBOT;
using RobotOM;
using ZenviNia.Structure.StructLists;
using ZenviNia.Structure.Results;
using ZenviNia.Properties;

namespace ZenviNia.Structure.Results
{
    public class ResultsExtract2dPrincipalStress : ResultsExtract2d
    {
        /// <summary>The ids are Robot's element numbers read back by the panel query, not the model's.</summary>
        internal bool mRobotNumbers;
        public ResultsExtract2dPrincipalStress() : base() { }
        public ResultsExtract2dPrincipalStress(List<int> elements, int resultcase, Results2DOption opt, StructureAnalysisModel mb) : base(elements, resultcase, opt, mb) { }
        internal override List<object> extractResult(IRobotApplication a, RobotResultServer b, RobotObjObjectServer c)
        {
            string loadType = GetDescription();
            List<Point3d> points = new List<Point3d>();
            List<Vector3d> maxima = new List<Vector3d>();
            List<Vector3d> minima = new List<Vector3d>();
            List<double> maxV = new List<double>();
            List<double> minV = new List<double>();
            List<int> found = new List<int>();
            RobotFeResultParams param = new RobotFeResultParamsClass();
            param.Case = mResultCase;
            param.LayerArbitraryValue = ResultOptions.mArbitraryValue;
            // The layer enum is shifted by one to reach Robot's layer type; for example, a
            // Result2dLayer value of 0 becomes Robot layer type 1.
            param.Layer = (RobotOM.IRobotFeLayerType)((int)ResultOptions.mLayer + 1);
            if (ResultOptions.mLayer == Result2dLayer.ARBITRARY)
                param.LayerArbitraryValue = ResultOptions.mArbitraryValue;
            for (int i = 0; i < indices.Count; i++)
            {
                // With mRobotNumbers set, the ids are keys into FiniteElements filled by the panel
                // extractor; otherwise they are keys into Surfaces.
                SurfaceElement re = mRobotNumbers ? model.robM.FiniteElements[indices[i]] : model.robM.Surfaces[indices[i]];
                // Null elements are skipped entirely, so only the indices that yield results are
                // kept in found, matching the point and value lists.
                if (re != null)
                {
                    param.Element = re == null ? indices[i] : re.Number;
                    // One parameter object is reused for every element; only Element changes
                    // between queries.
                    RobotFeResultPrincipal res = b.FiniteElems.Principal(param);
                    if (res != null)
                    {
                        Plane pl = re.OrientationPlane();
                        points.Add(pl.Origin);
                        found.Add(indices[i]);
                        // Both plane axes are unitized and turned by the same angle SAL about the
                        // plane normal, so they stay perpendicular; the vector lengths then equal
                        // the stress values.
                        Vector3d v1 = pl.XAxis, v2 = pl.YAxis;
                        v1.Unitize();
                        v2.Unitize();
                        double rot = res.SAL;
                        v1.Rotate(rot, pl.ZAxis);
                        v2.Rotate(rot, pl.ZAxis);
                        // In absolute mode, the larger magnitude is reported as the maximum,
                        // together with its own axis; for example, S1 = 2 and S2 = -6 gives a max
                        // of 6 along the rotated Y axis and a min of 2 along the rotated X axis,
                        // and equal magnitudes take the else branch.
                        if (ResultOptions.mAbsolute)
                        {
                            double s1 = Math.Abs(res.S1), s2 = Math.Abs(res.S2);
                            if (s1 > s2)
                            {
                                maxV.Add(s1);
                                maxima.Add(s1 * v1);
                                minV.Add(s2);
                                minima.Add(s2 * v2);
                            }
                            else
                            {

                                minV.Add(s1);
                                minima.Add(s1 * v1);
                                maxV.Add(s2);
                                maxima.Add(s2 * v2);
                            }
                        }
                        else
                        {
                            // Without absolute mode, S1 always goes to the maxima and S2 to the
                            // minima with their signs kept, so a negative stress gives a vector
                            // pointing against its axis.
                            maxV.Add(res.S1);
                            maxima.Add(res.S1 * v1);
                            minV.Add(res.S2);
                            minima.Add(res.S2 * v2);
                        }
                    }
                    else
                        ggBasic.printMessage(Resources.NoResultsElement + re.Id);
                }
            }
            return new List<object>() { new ResultSet2dElementsPrincipalStress(found, loadType, points, maxima, minima, maxV, minV) };
        }
    }
}
