/*
 * Builds a Robot cladding panel from a closed outline polyline, optional opening polylines, a load
 * distribution and an optional local X axis. SolveInstance converts the outline and each opening
 * to polylines and applies GGRhino.mXformFromCAD to them. It then passes them to
 * ggGHUtil.allocateCladding, which returns the panel and fills a Brep by reference. Each allocated
 * panel ID is kept in mExistData so that ClearData can release them all before the next solution
 * runs.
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
    public class ggCreateCladding : ggGHCompStructureElement
    {
        public ggCreateCladding() : base(ggGH.mPref + "CreateCladding", "ggClad", "Create Cladding Panel") { }
        public override GH_Exposure Exposure { get { return GH_Exposure.quinary; } }

        /// <summary>
        /// Releases every panel ID that SolveInstance collected, then empties the list so panels
        /// from an earlier solution do not pile up across recomputes.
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
            // Persistent data gives the D input a default GH_CladdingLoadDistType, so the
            // component can solve without a wire on that input.
            load.SetPersistentData(new GH_CladdingLoadDistType());
            pManager.AddParameter(load, "Load Distribution", "D", "Load Distribution", GH_ParamAccess.item);
            pManager.AddVectorParameter("X Axis", "X", "Local X Axis", GH_ParamAccess.item);
            // Openings (index 1) and X axis (index 3) are optional; if no axis is connected,
            // localX stays Vector3d.Unset and is passed on to allocateCladding unchanged.
            pManager[1].Optional = pManager[3].Optional = true;
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager) { pManager.AddGeometryParameter("Cladding", "C", "Robot Cladding", GH_ParamAccess.item); }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Curve gc = null;
            Vector3d localX = Vector3d.Unset;
            // The result is ignored on purpose: a missing axis is allowed and simply leaves localX
            // as Unset.
            DA.GetData(3, ref localX);
            if (DA.GetData(0, ref gc))
            {
                Polyline topology;
                // An outline curve that is not a polyline gives no output and no message.
                if (gc.Value.TryGetPolyline(out topology))
                {
                    Polyline p;
                    List<GH_Curve> ghc = new List<GH_Curve>();
                    List<Polyline> ghp = new List<Polyline>();
                    if (DA.GetDataList(1, ghc))
                    {
                        for (int i = 0; i < ghc.Count; i++)
                        {
                            // A single opening that is not a polyline stops the whole solve with
                            // an error, before any panel is allocated.
                            if (ghc[i].Value.TryGetPolyline(out p))
                            {
                                // Openings get the same transform as the outline (applied later to
                                // topology), so both end up in one coordinate frame.
                                p.Transform(GGRhino.GGRhino.mXformFromCAD);
                                ghp.Add(p);
                            }
                            else
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Unable to identify void as polyline!");
                                return;
                            }
                        }

                    }

                    GH_CladdingLoadDistType gLoad = new GH_CladdingLoadDistType();
                    // If this read fails, gLoad keeps its freshly constructed default value.
                    DA.GetData(2, ref gLoad);

                    topology.Transform(GGRhino.GGRhino.mXformFromCAD);
                    Brep b = null;
                    ZenviNia.Structure.ROBOT.RobotPanel sPanel = ggGHUtil.allocateCladding(topology, ghp, gLoad.Value, localX, ref b);
                    // The ID is recorded even when no Brep came back, so ClearData still releases
                    // a panel that produced no output.
                    mExistData.Add(sPanel.ID);
                    // The output is the panel wrapped as GH_RobotPanel, not the Brep; the Brep
                    // only decides whether anything is emitted.
                    if (b != null)
                        DA.SetData(0, new GH_RobotPanel(sPanel));
                }
            }
        }

        /// <summary>
        /// Grasshopper uses this GUID to match the component in saved definitions, so changing it
        /// orphans existing instances.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("{EB0EA1F6-4B06-4F2A-84F7-4E89B2A33D1A}"); } }
        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.robotClad; } }
    }
}
