/*
 * Two Grasshopper components that create contour loads for 2d elements from a polyline contour:
 * one takes a single uniform pressure vector, and the other takes a pressure vector at each of
 * three index points. Both follow the same path. They require a load case and a curve, reject
 * curves that are not polylines, and move the polyline by GGRhino.mXformFromCAD. They then scale
 * the pressures by the selected stress unit and pass everything to a ggGHUtil allocation method.
 * The created load's ID goes into mExistData, and ClearData deletes those loads through
 * ggGHUtil.clearLoads before emptying the list.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;
using System.Drawing;
using Grasshopper.Kernel.Parameters;
using ZenviNia.Structure;
using ZenviNia.GGRhino;
using ZenviNia.Structure.ROBOT;
using StructLoads = ZenviNia.Structure.StructLoads;

namespace ZenviNia.GH.Structure
{
    /// <summary>
    /// Contour load whose pressure is given at three points; the three scaled vectors are passed in
    /// order to allocateLoad2dContourThreePoint together with the contour.
    /// </summary>
    public class ggLoad2dContourThreePoint : ggGHComp
    {
        public ggLoad2dContourThreePoint() : base(ggGH.mPref + "Load2dContour3Point", "ggCL", "Create Contour loads for 2d Elements. Specify Loading Data with 3 Points", ggGH.mGHCat, ggGH.mGHSubCat + "Loads") { }
        public override GH_Exposure Exposure { get { return GH_Exposure.senary; } }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Load" + ggLoadCase.mName, ggLoadCase.mAbrev, "Load " + ggLoadCase.mName, GH_ParamAccess.item);
            pManager.AddCurveParameter("Contour", "C", "Contour as a polyline.", GH_ParamAccess.item);
            pManager.AddVectorParameter("Pressure 1", "P1", "Pressure at First Index Point", GH_ParamAccess.item);
            pManager.AddVectorParameter("Pressure 2", "P2", "Pressure at Second Index Point", GH_ParamAccess.item);
            pManager.AddVectorParameter("Pressure 3", "P3", "Pressure at Third Index Point", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Local Axis", "L", "Local Axis", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Projected", "P", "Projected Loads", GH_ParamAccess.item, false);
            // ParameterPressure is an integer parameter whose persistent value starts at mPa, so
            // the unit input has a value even when nothing is connected.
            Param_Integer pressureParam = new ParameterPressure();
            pressureParam.SetPersistentData((int)Units.Stress.mPa);
            ggGHBasic.setIntParameterWithEnum(pressureParam, Enum.GetNames(typeof(Units.Stress)));
            // The unit input ends up at index 7, after the two boolean flags, which is the index
            // SolveInstance reads.
            pManager.AddParameter(pressureParam, "Pressure Unit", "U", "Pressure Unit", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) { pManager.AddGenericParameter("Face Loads", "L", "Face Loads", GH_ParamAccess.list); }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_LoadCase lc = null;
            if (DA.GetData(0, ref lc))
            {
                Curve c = null;
                if (DA.GetData(1, ref c))
                {
                    Polyline pline = new Polyline();
                    // TryGetPolyline succeeds only for curves that are exactly polylines; anything
                    // else, such as an arc or a smooth NURBS curve, stops with an error and no
                    // load.
                    if (!c.TryGetPolyline(out pline))
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Contour input should be a polyline!");
                        return;
                    }
                    // The contour is transformed in place from CAD coordinates before it reaches
                    // the allocator; the pressures are scaled separately below.
                    pline.Transform(GGRhino.GGRhino.mXformFromCAD);
                    // Pressures that are not supplied stay zero, so a missing P2 or P3 gives zero
                    // pressure at that point instead of stopping the solution.
                    Vector3d v1 = Vector3d.Zero;
                    DA.GetData(2, ref v1);
                    Vector3d v2 = Vector3d.Zero;
                    DA.GetData(3, ref v2);
                    Vector3d v3 = Vector3d.Zero;
                    DA.GetData(4, ref v3);
                    bool bProjected = false;
                    bool bLocal = false;
                    // Index 5 is Local Axis and index 6 is Projected, matching the registration
                    // order; both stay false when no value is read.
                    DA.GetData(5, ref bLocal);
                    DA.GetData(6, ref bProjected);
                    Units.Stress u = Units.Stress.mPa;
                    int i = 0;
                    if (DA.GetData(7, ref i))
                    {
                        try { u = (Units.Stress)i; }
                        catch (Exception) { }
                    }
                    // The stress unit with enum value 0 leaves the pressures as given; any other
                    // unit divides them by its factor. For example, a factor of 1000 turns a
                    // pressure component of 2 into 0.002.
                    double factor = u == default(Units.Stress) ? 1 : 1.0 / Units.GetPressureUnitFactor(u);
                    Vector3d vone = new Vector3d(v1.X * factor, v1.Y * factor, v1.Z * factor);
                    Vector3d vtwo = new Vector3d(v2.X * factor, v2.Y * factor, v2.Z * factor);
                    Vector3d vthree = new Vector3d(v3.X * factor, v3.Y * factor, v3.Z * factor);
                    StructLoads.StructLoad sl = ggGHUtil.allocateLoad2dContourThreePoint(lc.Value as StructLoads.StructLoadCase, bLocal, bProjected, vone, vtwo, vthree, pline);
                    DA.SetData(0, new GH_StructLoad(sl));
                    // The ID is stored so that ClearData can delete this load on the next
                    // recompute.
                    mExistData.Add(sl.ID);
                }
            }
        }
        public override void ClearData() { ggGHUtil.clearLoads(mExistData); mExistData.Clear(); base.ClearData(); }
        public override Guid ComponentGuid { get { return new Guid("{EA471A5F-793C-45B4-9B8C-0B71FFC23934}"); } }
        protected override System.Drawing.Bitmap Icon { get { return ZenviNia.Properties.Resources.TributoryLoad; } }
    }

    /// <summary>
    /// Contour load with one pressure vector applied over the whole polyline.
    /// </summary>
    public class ggLoad2dContour : ggGHComp
    {
        public ggLoad2dContour() : base(ggGH.mPref + "Load2dContourUniform", "ggCL", "Create Contour loads for 2d Elements", ggGH.mGHCat, ggGH.mGHSubCat + "Loads") { }
        public override GH_Exposure Exposure { get { return GH_Exposure.senary; } }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Load" + ggLoadCase.mName, ggLoadCase.mAbrev, "Load " + ggLoadCase.mName, GH_ParamAccess.item);
            pManager.AddCurveParameter("Contour", "C", "Contour as a polyline", GH_ParamAccess.item);
            pManager.AddVectorParameter("Pressure", "P", "Pressure", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Local Axis", "L", "Local Axis", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Projected", "P", "Projected Loads", GH_ParamAccess.item, false);
            Param_Integer pressureParam = new ParameterPressure();
            pressureParam.SetPersistentData((int)Units.Stress.mPa);
            ggGHBasic.setIntParameterWithEnum(pressureParam, Enum.GetNames(typeof(Units.Stress)));
            pManager.AddParameter(pressureParam, "Pressure Unit", "U", "Pressure Unit", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) { pManager.AddGenericParameter("Face Loads", "L", "Face Loads", GH_ParamAccess.list); }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_LoadCase lc = null;
            if (DA.GetData(0, ref lc))
            {
                Curve c = null;
                if (DA.GetData(1, ref c))
                {
                    Polyline pline = new Polyline();
                    if (!c.TryGetPolyline(out pline))
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Contour input should be a polyline!");
                        return;
                    }
                    pline.Transform(GGRhino.GGRhino.mXformFromCAD);
                    // Unlike the three-point component, the pressure is required here: without a
                    // value at input 2 nothing is created and no message is raised.
                    Vector3d v = Vector3d.Unset;
                    if (DA.GetData(2, ref v))
                    {
                        // A new GH_Boolean holds false, so both flags default to false when their
                        // inputs give nothing.
                        GH_Boolean bProjected = new GH_Boolean();
                        GH_Boolean bLocal = new GH_Boolean(false);
                        DA.GetData(3, ref bLocal);
                        DA.GetData(4, ref bProjected);
                        Units.Stress u = Units.Stress.mPa;
                        int i = 0;
                        if (DA.GetData(5, ref i))
                        {
                            try { u = (Units.Stress)i; }
                            catch (Exception) { }
                        }
                        // Same unit rule as the three-point component: the enum value 0 means no
                        // scaling, and any other unit divides by its factor.
                        double factor = u == default(Units.Stress) ? 1 : 1.0 / Units.GetPressureUnitFactor(u);
                        Vector3d vone = new Vector3d(v.X * factor, v.Y * factor, v.Z * factor);
                        // The arguments go local flag first, then projected flag, while the inputs
                        // are registered as Local Axis at index 3 and Projected at index 4.
                        StructLoads.StructLoad sl = ggGHUtil.allocateLoad2dContour(lc.Value as StructLoads.StructLoadCase, bLocal.Value, bProjected.Value, vone, pline);
                        DA.SetData(0, new GH_StructLoad(sl));
                        mExistData.Add(sl.ID);
                    }
                }
            }
        }
        /// <summary>
        /// IDs are used to delete the loads before the list is emptied, then the base data is
        /// cleared.
        /// </summary>
        public override void ClearData() { ggGHUtil.clearLoads(mExistData); mExistData.Clear(); base.ClearData(); }
        public override Guid ComponentGuid { get { return new Guid("{998F2C7A-5EF3-476C-8234-D9FCDE0CDE02}"); } }
        protected override System.Drawing.Bitmap Icon { get { return ZenviNia.Properties.Resources.TributoryLoad; } }
    }
}
