/*
 * Pairs a linear release with a list of panel edge indices and outputs them as a GH_EdgeRelease.
 * Nothing is allocated, so unlike the element components there is no ClearData override and no IDs
 * are recorded.
 */
using System;
using Grasshopper.Kernel;
using ZenviNia.Structure.ROBOT;
using ZenviNia.GH.Types;
using System.Collections.Generic;
using Rhino.Geometry;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure;

namespace ZenviNia.GH.Structure
{
    public class ggCreateEdgeRelease : ggGHCompStructureAttributes
    {
        public ggCreateEdgeRelease() : base(ggGH.mPref + "EdgeRelease", "ggEdgeRelease", "Create Edge Release") { }
        public override GH_Exposure Exposure { get { return GH_Exposure.quinary; } }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Generic parameter; SolveInstance reads it as GH_LinearRelease.
            pManager.AddGenericParameter("Release", "R", "Linear Release", GH_ParamAccess.item);
            // The indices are passed through unchecked; nothing here enforces the 0 to n-1 range
            // the description states.
            pManager.AddIntegerParameter("Edge Indices", "E", "Edge Indices for Restraint application, zero to (n-1) edge ", GH_ParamAccess.list);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("EdgeRelease", "R", "Edge Release", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_LinearRelease goo = null;
            // If the release cannot be read, no output is set.
            if (DA.GetData(0, ref goo))
            {
                List<int> indices = new List<int>();
                if (DA.GetDataList(1, indices))
                {
                    // goo.Value and the index list go straight into the constructor; no copy or
                    // validation happens here.
                    DA.SetData(0, new GH_EdgeRelease(goo.Value, indices));
                }
            }
        }


        /// <summary>
        /// GUID identifies this component in saved definitions.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("f5be44d2-3b6d-439c-8dcc-dfe49aff4e3c"); } }
        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.NodeRestraint; } }
    }
}
