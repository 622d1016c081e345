/*
 * Builds a GH_EdgeRelease from an element release and a list of edge indices, using a
 * ggParamBeamRelease input seeded with a default GH_ElemRelease. Hidden from the ribbon. Nothing
 * is allocated, so there is no cleanup.
 */
using System;
using Grasshopper.Kernel;
using ZenviNia.Structure.ROBOT;
using ZenviNia.GH.Types;
using System.Collections.Generic;
using Rhino.Geometry;

namespace ZenviNia.GH.Structure
{
    public class ggCreateEdgeRelease_OBSOLETE : ggGHCompStructureAttributes
    {
        public ggCreateEdgeRelease_OBSOLETE() : base(ggGH.mPref + "EdgeRelease", "ggEdgeRelease", "Create Edge Release") { }
        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            ggParamBeamRelease load = new ggParamBeamRelease();
            // The default GH_ElemRelease lets the R input solve when nothing is connected.
            load.SetPersistentData(new GH_ElemRelease());
            pManager.AddParameter(load, "Release", "R", "Release", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Edge Indices", "E", "Edge Indices for Restraint application, zero to (n-1) edge ", GH_ParamAccess.list);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("EdgeRelease", "R", "Edge Release", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Pre-constructed so that goo is never null, even though GetData overwrites it on
            // success.
            GH_ElemRelease goo = new GH_ElemRelease();
            if (DA.GetData(0, ref goo))
            {
                List<int> indices = new List<int>();
                // Indices are forwarded without any range check against the panel's edge count.
                if (DA.GetDataList(1, indices))
                {
                    // Same GH_EdgeRelease constructor as the linear-release component, but it is
                    // fed a GH_ElemRelease value here.
                    DA.SetData(0, new GH_EdgeRelease(goo.Value, indices));
                }
            }
        }



        /// <summary>
        /// Kept distinct from ggCreateEdgeRelease's GUID so older definitions resolve to this
        /// class.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("{62E3352F-7F4B-4978-A2FF-291AE49F2C32}"); } }
        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.NodeRestraint; } }
    }
}
