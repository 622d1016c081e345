/*
 * Creates a structural node from a point through ggGHUtil.allocateNode, using a node restraint and
 * a lowest acceptable node ID as its attributes, and outputs it wrapped in a GH_Node. Each created
 * node's ID is kept in mExistData, which ClearData releases through ggGHUtil.releaseNode before
 * emptying the list. The component has hidden exposure.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using Rhino.Geometry;

using ZenviNia.Structure;
using ZenviNia.GGRhino;

namespace ZenviNia.GH.Structure
{
    /// <summary>
    /// Class providing Grasshopper Component functionality for ggCreateOrFindNodeSS
    /// </summary>
    public class ggCreateOrFindNodeAttsSS_OBSOLETE : ggGHCompStructureElement, ggGHFirstSolve
    {
        /// <summary>Default Constructor</summary>
        public ggCreateOrFindNodeAttsSS_OBSOLETE()
          : base(ggGH.mPref + "CreateOrFindNode", "ggNode", "Locate Existing or Create Structural Node") { }

        /// <summary>Exposure level of this component</summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }

        /// <summary>Registers all the input parameters for this component. for code clarity</summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Point", "P", "Coordinate of Node", GH_ParamAccess.item);
            ggParamNodeRestraint pr = new ggParamNodeRestraint();
            // Persistent data gives the restraint input a default GH_NodeRestraint value, so the
            // component still solves when nothing is connected to it.
            pr.SetPersistentData(new GH_NodeRestraint());
            pManager.AddParameter(pr, "Node Restraint", "NR", "Node Restraint", GH_ParamAccess.item);
            pManager.AddIntegerParameter("LowNodeID", "NID", "Lowest Acceptable Node ID", GH_ParamAccess.item);
            // Restraint and lowest ID are optional; only the point is required.
            pManager[2].Optional = true;
            pManager[1].Optional = true;
        }

        /// <summary>Registers all the output parameters for this component. for code clarity</summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Node", "N", "Structural Model Node", GH_ParamAccess.item);
        }

        /// <summary>Cleanup code once complete</summary>
        public override void ClearData()
        {
            // Releases every node recorded by SolveInstance, then empties the list so later solves
            // start from none.
            for (int i = 0; i < mExistData.Count; i++)
                ggGHUtil.releaseNode(mExistData[i]);
            mExistData.Clear();
            base.ClearData();
        }
        /// <summary>Function body for this component</summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Point p = null;
            if (DA.GetData(0, ref p))
            {
                // An invalid point produces no output and allocates nothing.
                if (p.IsValid)
                {
                    GH_NodeAtts att = new GH_NodeAtts();
                    GH_NodeRestraint r = new GH_NodeRestraint();
                    DA.GetData(1, ref r);
                    att.Value.Restraint = r.Value;
                    // Lowest ID defaults to 1 when input 2 is not connected; the value read is
                    // stored in the attributes and also passed to allocateNode.
                    GH_Integer l = new GH_Integer(1);
                    DA.GetData(2, ref l);
                    att.Value.mLowID = l.Value;
                    if (att != null)
                        l.Value = att.Value.mLowID;

                    StructNode n = ggGHUtil.allocateNode(p.Value, att.Value, l.Value, 0, true);
                    GH_Node node = new GH_Node(n);
                    // The node's ID is recorded so ClearData can release it later.
                    mExistData.Add(node.Value.ID);
                    DA.SetData(0, node);
                }
            }
        }
        /// <summary>
        /// Serialisation adds nothing beyond the base component.
        /// </summary>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            return base.Write(writer);
        }
        /// <summary>Unique identifier for the component.</summary>
        public override Guid ComponentGuid { get { return new Guid("{b2b9a94b-5ed7-48a0-8761-eaee13e211ca}"); } }
        /// <summary>Provides an Icon for the component.</summary>
        protected override System.Drawing.Bitmap Icon { get { return ggGH.mAddNode; } }
    }
}
