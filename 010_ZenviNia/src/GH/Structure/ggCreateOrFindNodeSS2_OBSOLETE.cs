using System;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using ZenviNia.Structure;
using ZenviNia.GGRhino;

namespace ZenviNia.GH.Structure
{
    /// <summary>
    /// Class providing Grasshopper Component functionality for ggCreateOrFindNodeSS
    /// </summary>
    public class ggCreateOrFindNodeSS2_OBSOLETE : ggGHCompStructureElement, ggGHFirstSolve
    {
        /// <summary>Default Constructor</summary>
        public ggCreateOrFindNodeSS2_OBSOLETE()
          : base(ggGH.mPref + "CreateOrFindNode", "ggNode", "Locate Existing or Create Structural Node") { }

        /// <summary>Exposure level of this component</summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
        /// <summary>Registers all the input parameters for this component. for code clarity</summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Point", "P", "Coordinate of Node", GH_ParamAccess.item);
        }

        /// <summary>Registers all the output parameters for this component. for code clarity</summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Node", "N", "Structural Model Node", GH_ParamAccess.item);
        }

        /// <summary>Function body for this component</summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Point p = null;
            if (DA.GetData(0, ref p))
            {
                if (p.IsValid)
                {
                    // Null attributes and a lowest ID of 1 are passed, so only the point decides
                    // which node is found or created.
                    StructNode n = ggGHUtil.allocateNode(p.Value, (StructNodeAttributes)null, 1, 0, true);
                    GH_Node node = new GH_Node(n);
                    // The ID is tracked for release in ClearData.
                    mExistData.Add(node.Value.ID);
                    DA.SetData(0, node);
                }
            }
        }

        /// <summary>Cleanup code once complete</summary>
        public override void ClearData()
        {
            // Each node ID recorded since the last clear is released, then the list is emptied
            // before the base cleanup.
            for (int i = 0; i < mExistData.Count; i++)
                ggGHUtil.releaseNode(mExistData[i]);
            mExistData.Clear();
            base.ClearData();
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            return base.Write(writer);
        }
        /// <summary>Unique identifier for the component.</summary>
        public override Guid ComponentGuid { get { return new Guid("{cfa0e6b1-524c-4a50-900c-add29d289667}"); } }
        /// <summary>Provides an Icon for the component.</summary>
        protected override System.Drawing.Bitmap Icon { get { return ggGH.mAddNode; } }
    }
}
