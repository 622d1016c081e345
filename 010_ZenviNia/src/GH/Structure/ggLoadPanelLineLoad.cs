/*
 * Two Grasshopper components that place loads on panel (2d) elements: a line load between two
 * points and a three-point load. Each reads a load case and either a list of 2d elements or a
 * single GH_RobotPanel. Positions are scaled by GGRhino.mScaleFromCAD and load vectors by a unit
 * factor before they go to ggGHUtil.allocateLoad2dFaceLine or allocateLoad2dFace3Point. The list
 * path is tried first and rejects lists of any other element type, and the panel path accepts only
 * valid panels. Created load IDs are stored in mExistData so ClearData can delete them through
 * ggGHUtil.clearLoads before the next solution.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using System.Drawing;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;
using ZenviNia.Structure;
using ZenviNia.Structure.ROBOT;
using ZenviNia.GGRhino;
using StructLoads = ZenviNia.Structure.StructLoads;
using StructLists = ZenviNia.Structure.StructLists;

namespace ZenviNia.GH.Structure
{
    /// <summary>
    /// Line load on panels, with a load vector at each end of a segment running from Pos1 to Pos2.
    /// </summary>
    public class ggLoadFaceLine : ggGHComp
    {
        public ggLoadFaceLine() : base(ggGH.mPref+"LoadPanelLineLoad", "ggPLL", "Create Line Load on Panel Elements",  ggGH.mGHCat, ggGH.mGHSubCat + "Loads") { }
        public override GH_Exposure Exposure { get { return GH_Exposure.tertiary; } }
        protected override System.Drawing.Bitmap Icon { get { return ZenviNia.Properties.Resources.TributoryLoad; } }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("LoadCase", "C", "Load case or load case ID", GH_ParamAccess.item);
            pManager.AddGenericParameter("Loaded Elements", "E", "Loaded Element or List of Elements", GH_ParamAccess.item);
            pManager.AddPointParameter("Pos1", "A", "Position 1", GH_ParamAccess.item);
            pManager.AddVectorParameter("Load1", "L", "Loading Vector at position 1", GH_ParamAccess.item);
            pManager.AddPointParameter("Pos2", "B", "Position 2", GH_ParamAccess.item);
            pManager.AddVectorParameter("Load2", "L", "Loading Vector at position 2, defaults to load at 1", GH_ParamAccess.item);
            // Load2 may be left empty; SolveInstance then reuses Load1 for the second end.
            pManager[5].Optional = true;
            // The force-per-length unit parameter starts with enum value 1 as persistent data and
            // sits at index 6.
            Param_Integer pi = new ParameterForcePerLength();
            pi.SetPersistentData(1);
            ggGHBasic.setIntParameterWithEnum(pi, Enum.GetNames(typeof(Units.ForcePerLength)));
            pManager.AddParameter(pi, "Load Units", "U", "Load Unit", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) { pManager.AddGenericParameter("PanelLineLoads", "L", "Panel Line Loads", GH_ParamAccess.list); }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_Goo structGoo = null;
            GH_LoadCase lc = null;
            if (DA.GetData(0, ref lc))
                if (DA.GetData(1, ref structGoo))
                {
                    Point3d a = new Point3d();
                    Point3d b = new Point3d();
                    // Pos1 is required; Pos2 is read but not required, so without it b stays at
                    // the origin (0,0,0).
                    if (DA.GetData(2, ref a))
                    {
                        DA.GetData(4, ref b);
                        GH_Vector v = new GH_Vector(new Vector3d());
                        if (DA.GetData(3, ref v))
                        {
                            // vb starts as a copy of Load1, and GetData leaves it untouched when
                            // the optional Load2 has no data, which gives the default described on
                            // that input.
                            GH_Vector vb = new GH_Vector(v.Value);
                            DA.GetData(5, ref vb);
                            // This is the enum member with value 0, used only when input 6 gives
                            // nothing.
                            Units.ForcePerLength u = default(Units.ForcePerLength);
                            int i = 0;
                            if (DA.GetData(6, ref i))
                            {
                                try { u = (Units.ForcePerLength)i; }
                                catch (Exception) { }
                            }
                            // Here the factor multiplies the loads directly, with no reciprocal
                            // and no special case for the value-0 unit. For example, a factor of
                            // 0.001 turns a load component of 5000 into 5.
                            double factor = Units.getForcePerLengthUnitFactor(u);
                            GH_List gList = structGoo as GH_List;
                            if (gList != null)
                            {
                                StructLists.StructList sl = gList.Value as StructLists.StructList;
                                if (sl != null)
                                {
                                    // Only 2d-element lists are accepted; a list of any other type
                                    // returns with an error and no output.
                                    if (sl.Type != StructLists.StructListType.Elements2d)
                                    {
                                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "List must comprise of elements");
                                        return;
                                    }
                                    // Both load vectors are scaled by the unit factor and both
                                    // points by mScaleFromCAD. If that scale were 0.001, a point
                                    // at (2000, 0, 0) would be passed as (2, 0, 0).
                                    StructLoads.StructLoad sta = ggGHUtil.allocateLoad2dFaceLine(sl, lc.Value as StructLoads.StructLoadCase, factor * v.Value, factor * vb.Value, GGRhino.GGRhino.mScaleFromCAD * a, GGRhino.GGRhino.mScaleFromCAD * b);
                                    mExistData.Add(sta.ID);
                                    DA.SetData(0, new GH_StructLoad(sta));
                                    return;
                                }
                            }
                            // Single panel path: an invalid GH_RobotPanel falls through to the
                            // error below.
                            GH_RobotPanel pgoo = structGoo as GH_RobotPanel;
                            if (pgoo != null)
                            {
                                if (pgoo.IsValid)
                                {
                                    StructLoads.StructLoad sta = ggGHUtil.allocateLoad2dFaceLine(pgoo.Value, lc.Value as StructLoads.StructLoadCase, factor * v.Value, factor * vb.Value, GGRhino.GGRhino.mScaleFromCAD * a, GGRhino.GGRhino.mScaleFromCAD * b);
                                    GH_StructLoad sa = new GH_StructLoad(sta);
                                    mExistData.Add(sta.ID);
                                    DA.SetData(0, sa);
                                    return;
                                }
                            }
                            // Reached when E is neither a StructList inside a GH_List nor a valid
                            // GH_RobotPanel.
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input E  must be of type Panel List or Panel");
                        }
                    }
                }
        }
        public override void ClearData() { ggGHUtil.clearLoads(mExistData); mExistData.Clear(); base.ClearData(); }
        public override Guid ComponentGuid { get { return new Guid("{F5042538-34AA-4E2E-BA01-843E2421E970}"); } }
    }

    /// <summary>
    /// Panel load defined by three points with a load vector at each; Load2 and Load3 fall back to
    /// Load1 when empty.
    /// </summary>
    public class ggLoadFace3Point : ggGHComp
    {
        public ggLoadFace3Point() : base(ggGH.mPref + "LoadPanel3PointLoad", "ggPLL", "Create 3Point Load on Panel Elements", ggGH.mGHCat, ggGH.mGHSubCat + "Loads") { }
        public override GH_Exposure Exposure { get { return GH_Exposure.tertiary; } }
        protected override System.Drawing.Bitmap Icon { get { return ZenviNia.Properties.Resources.TributoryLoad; } }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("LoadCase", "C", "Load case or load case ID", GH_ParamAccess.item);
            pManager.AddGenericParameter("Panels", "E", "Loaded Panel or List of Panels", GH_ParamAccess.item);
            pManager.AddPointParameter("Pos1", "A", "Position 1", GH_ParamAccess.item);
            pManager.AddVectorParameter("Load1", "L", "Loading Vector at position 1", GH_ParamAccess.item);
            pManager.AddPointParameter("Pos2", "B", "Position 2", GH_ParamAccess.item);
            pManager.AddVectorParameter("Load2", "L", "Loading Vector at position 2, defaults to load at 1", GH_ParamAccess.item);
            pManager.AddPointParameter("Pos3", "C", "Position 3", GH_ParamAccess.item);
            pManager.AddVectorParameter("Load3", "L", "Loading Vector at position 2, defaults to load at 1", GH_ParamAccess.item);
            // Only Load2 (index 5) and Load3 (index 7) are optional; all three positions must be
            // supplied.
            pManager[5].Optional = pManager[7].Optional = true;
            pManager.AddBooleanParameter("Local", "L", "Local axis", GH_ParamAccess.item, false);
            string[] names = Enum.GetNames(typeof(Units.Stress));
            // The Stress unit input becomes index 9, after Local at index 8; its default value is
            // 1.
            pManager.AddIntegerParameter("Units", "U", "Units " + ggGHBasic.summarizeEnum(names), GH_ParamAccess.item, 1);
            ggGHBasic.setIntParameterWithEnum(pManager[9] as Param_Integer, names);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) { pManager.AddGenericParameter("Panel3PointLoads", "L", "Panel 3 Point Loads", GH_ParamAccess.list); }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_Goo structGoo = null;
            GH_LoadCase lc = null;
            if (DA.GetData(0, ref lc))
                if (DA.GetData(1, ref structGoo))
                {
                    Point3d a = new Point3d();
                    Point3d b = new Point3d();
                    Point3d c = new Point3d();
                    // The && short-circuits, so if Pos1 has no data the later positions are not
                    // read; all three must be present to go on.
                    if (DA.GetData(2, ref a) && DA.GetData(4, ref b) && DA.GetData(6, ref c))
                    {
                        Vector3d v = new Vector3d();
                        if (DA.GetData(3, ref v))
                        {
                            // va and vb start as copies of Load1 and keep that value when the
                            // optional Load2 and Load3 inputs are empty.
                            Vector3d va = new Vector3d(v);
                            Vector3d vb = new Vector3d(v);
                            DA.GetData(5, ref va);
                            DA.GetData(7, ref vb);
                            Units.Stress u = Units.Stress.mPa;
                            int i = 0;
                            if (DA.GetData(9, ref i))
                            {
                                try { u = (Units.Stress)i; }
                                catch (Exception) { }
                            }
                            // Every unit, including the value-0 one, divides by its factor here.
                            // For example, a factor of 4 turns a load component of 8 into 2.
                            double factor = 1.0 / Units.GetPressureUnitFactor(u);
                            // Positions are converted from CAD units by this scale before
                            // allocation.
                            double factorg = GGRhino.GGRhino.mScaleFromCAD;
                            bool bLocal = false;
                            DA.GetData(8, ref bLocal);
                            GH_List gList = structGoo as GH_List;
                            if (gList != null)
                            {
                                StructLists.StructList sl = gList.Value as StructLists.StructList;
                                if (sl != null)
                                {
                                    if (sl.Type != StructLists.StructListType.Elements2d)
                                    {
                                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "List must comprise of elements");
                                        return;
                                    }
                                    // Argument order: local flag, the three scaled load vectors
                                    // for Pos1, Pos2 and Pos3, then the three scaled points.
                                    StructLoads.StructLoad sta = ggGHUtil.allocateLoad2dFace3Point(sl, lc.Value as StructLoads.StructLoadCase, bLocal, factor * v, factor * va, factor * vb, factorg * a, factorg * b, factorg * c);
                                    mExistData.Add(sta.ID);
                                    DA.SetData(0, new GH_StructLoad(sta));
                                    return;
                                }
                            }
                            // Single panel path: only a valid GH_RobotPanel is loaded, and an
                            // invalid one falls through to the error.
                            GH_RobotPanel pgoo = structGoo as GH_RobotPanel;
                            if (pgoo != null)
                            {
                                if (pgoo.IsValid)
                                {
                                    StructLoads.StructLoad sta = ggGHUtil.allocateLoad2dFace3Point(pgoo.Value, lc.Value as StructLoads.StructLoadCase, bLocal, factor * v, factor * va, factor * vb, factorg * a, factorg * b, factorg * c);
                                    GH_StructLoad sa = new GH_StructLoad(sta);
                                    mExistData.Add(sta.ID);
                                    DA.SetData(0, sa);
                                    return;
                                }
                            }
                            // Reached when E is neither a 2d StructList inside a GH_List nor a
                            // valid GH_RobotPanel.
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input E  must be of type Panel List or Panel");
                        }
                    }
                }
        }
        /// <summary>
        /// Stored loads are deleted by ID before the ID list is emptied, so no load from the
        /// previous solution stays behind.
        /// </summary>
        public override void ClearData() { ggGHUtil.clearLoads(mExistData); mExistData.Clear(); base.ClearData(); }
        public override Guid ComponentGuid { get { return new Guid("aaf759bc-19cd-47e1-b03b-1749761a5363"); } }
    }
}
