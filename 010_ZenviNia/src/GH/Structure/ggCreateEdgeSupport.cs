/*
 * Wraps an existing Robot support and a list of panel edge indices into a
 * RobotPanel.RobotEdgeSupport, output as GH_EdgeSupport. Only the support's ID is stored, so the
 * edge support refers to a support allocated elsewhere, and this component allocates or releases
 * nothing itself.
 */
using System;
using Grasshopper.Kernel;
using ZenviNia.GH.Types;
using Rhino.Geometry;
using System.Collections.Generic;
using ZenviNia.Structure.ROBOT;

namespace ZenviNia.GH.Structure
{
    public class ggCreateEdgeSupport : ggGHCompStructureAttributes
    {
        public ggCreateEdgeSupport() : base(ggGH.mPref + "EdgeSupport", "ggEdgeSupport", "Create Edge Support") { }
        public override GH_Exposure Exposure { get { return GH_Exposure.quinary; } }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Support", "S", "Robot Support", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Edge Indices", "E", "Edge Indices for Restraint application, zero to (n-1) edge ", GH_ParamAccess.list);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Edge Support", "S", "Edge Support", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Pre-constructed so the local is non-null before GetData replaces it.
            GH_Support goo = new GH_Support();
            if (DA.GetData(0, ref goo))
            {
                List<int> indices = new List<int>();
                // Edge indices are forwarded as given; their 0 to n-1 range is not checked here.
                if (DA.GetDataList(1, indices))
                {
                    // Only goo.Value.ID is taken from the support, so the edge support depends on
                    // that ID staying allocated.
                    RobotPanel.RobotEdgeSupport e = new RobotPanel.RobotEdgeSupport(goo.Value.ID, indices);
                    DA.SetData(0, new GH_EdgeSupport(e));
                }
            }
        }

        /// <summary>
        /// GUID identifies this component in saved definitions.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("{27D0BAE1-FC3C-4608-A5AE-68FC2660F6B9}"); } }
        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.NodeRestraint; } }
    }
}
