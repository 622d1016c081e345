/*
 * Creates a Robot cladding panel from a single outline polyline, with no openings and a fixed load
 * distribution. It calls ggGHUtil.allocateCladding with a null openings list,
 * CladdingLoadDist.Single and Vector3d.Unset. Panel IDs are collected for release in ClearData.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using ZenviNia.Structure.ROBOT;
using ZenviNia.Structure;
using System.Linq;
using ZenviNia.GH.Types;
using ZenviNia.Properties;

namespace ZenviNia.GH.Structure
{
    public class ggCreateCladdingSS_OBSOLETE : ggGHCompStructureElement
    {
        public ggCreateCladdingSS_OBSOLETE() : base(ggGH.mPref + "CreateCladding", "ggClad", "Create Cladding Panel") { }
        public override GH_Exposure Exposure { get {return GH_Exposure.hidden;} }

        /// <summary>
        /// Each panel recorded in mExistData is released before the base clear runs.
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
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager) { pManager.AddGeometryParameter("Cladding", "C", "Robot Cladding", GH_ParamAccess.item); }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Curve gc = null;
            if (DA.GetData(0, ref gc))
            {
                Polyline topology;
                // A non-polyline outline silently produces nothing.
                if (gc.Value.TryGetPolyline(out topology))
                {
                    topology.Transform(ZenviNia.GGRhino.GGRhino.mXformFromCAD);
                    Brep b = null;
                    // The cast selects the List<Polyline> overload for a null argument; unlike the
                    // other cladding components, openings here are null rather than an empty list.
                    ZenviNia.Structure.ROBOT.RobotPanel sPanel = ggGHUtil.allocateCladding(topology, (List<Polyline>)null, RobotPanel.CladdingLoadDist.Single, Vector3d.Unset, ref b);
                    // The ID is recorded whether or not a Brep was produced.
                    mExistData.Add(sPanel.ID);
                    if(b != null)
                        DA.SetData(0, new GH_RobotPanel(sPanel));
                }
            }
        }

        public override Guid ComponentGuid { get { return new Guid("{e13aff59-8a4c-43ff-83bd-99d2676809c1}"); } }
        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.robotClad; } }
    }
}
