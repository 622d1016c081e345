/*
 * Same cladding-panel flow as ggCreateCladding: outline and optional openings are converted to
 * polylines, transformed by GGRhino.mXformFromCAD and handed to ggGHUtil.allocateCladding together
 * with a load distribution. It has no local X axis input, so allocateCladding always receives
 * Vector3d.Unset. Panel IDs go into mExistData and are released in ClearData. Hidden exposure
 * keeps it off the toolbar, but its own GUID lets existing definitions still load it.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using ZenviNia.Structure.ROBOT;
using ZenviNia.Structure;
using ZenviNia.GH.Types;
using ZenviNia.Properties;

namespace ZenviNia.GH.Structure
{
    public class ggCreateCladdingSS2_OBSOLETE : ggGHCompStructureElement
    {
        public ggCreateCladdingSS2_OBSOLETE() : base(ggGH.mPref + "CreateCladding", "ggClad", "Create Cladding Panel") { }
        /// <summary>
        /// Hidden exposure removes the component from the ribbon; instances already placed in
        /// documents keep working.
        /// </summary>
        public override GH_Exposure Exposure { get {return GH_Exposure.hidden;} }

        /// <summary>
        /// Releases each allocated panel before the base clear, so recomputes do not leave earlier
        /// panels allocated.
        /// </summary>
        public override void ClearData()
        {
            for (int i = 0; i < mExistData.Count; i++)
                ggGHUtil.releasePanel(mExistData[i]);
            mExistData.Clear();
            base.ClearData();
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Polyline", "PL", "Polyline for Cladding", GH_ParamAccess.item);
            pManager.AddCurveParameter("Openings", "O", "Polyline Opening perimeters", GH_ParamAccess.list);
            ggCladdingLoadDistType load = new ggCladdingLoadDistType();
            load.SetPersistentData(new GH_CladdingLoadDistType());
            pManager.AddParameter(load, "Load Distribution", "D", "Load Distribution", GH_ParamAccess.item);
            // Only the openings input is optional; the load distribution falls back to its
            // persistent default.
            pManager[1].Optional = true;
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager) { pManager.AddGeometryParameter("Cladding", "C", "Robot Cladding", GH_ParamAccess.item); }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Curve gc = null;
            if (DA.GetData(0, ref gc))
            {
                Polyline topology;
                if (gc.Value.TryGetPolyline(out topology))
                {
                    Polyline p;
                    List<GH_Curve> ghc = new List<GH_Curve>();
                    List<Polyline> ghp = new List<Polyline>();
                    // Openings are optional; if none arrive, ghp stays an empty list rather than
                    // null.
                    if (DA.GetDataList(1, ghc))
                    {
                        for (int i = 0;i < ghc.Count;i++)
                        {
                            if (ghc[i].Value.TryGetPolyline(out p))
                            {
                                p.Transform(ZenviNia.GGRhino.GGRhino.mXformFromCAD);
                                ghp.Add(p);
                            }
                            else
                            {
                                // Any opening that is not a polyline aborts the solve with an
                                // error, so no panel is allocated for this run.
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Unable to identify void as polyline!");
                                return;
                            }
                        }

                    }

                    GH_CladdingLoadDistType gLoad = new GH_CladdingLoadDistType();
                    // If the read fails, gLoad keeps its default-constructed value.
                    DA.GetData(2, ref gLoad);
                    topology.Transform(ZenviNia.GGRhino.GGRhino.mXformFromCAD);
                    Brep b = null;
                    // Vector3d.Unset stands where ggCreateCladding passes its optional X axis
                    // input.
                    ZenviNia.Structure.ROBOT.RobotPanel sPanel = ggGHUtil.allocateCladding(topology, ghp, gLoad.Value, Vector3d.Unset, ref b);
                    // Recorded even if the Brep stays null, so the panel is still released on
                    // clear.
                    mExistData.Add(sPanel.ID);
                    if(b != null)
                        DA.SetData(0, new GH_RobotPanel(sPanel));
                }
            }
        }

        /// <summary>
        /// This GUID differs from ggCreateCladding's, which is why both can coexist despite sharing
        /// display names.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("{EF25AECB-B998-4795-95B3-E291B3C47063}"); } }
        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.robotClad; } }
    }
}
