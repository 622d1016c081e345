/*
 * Grasshopper component that finds a structural node at a point or creates one, optionally with
 * support data. It builds node attributes from the optional support input and reads the lowest
 * acceptable ID and a detection tolerance. It then asks ggGHUtil.allocateNode for the node. Every
 * returned node's ID goes into mExistData, and ClearData releases all of them before emptying the
 * list.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using ZenviNia.Structure;
using GH_IO.Serialization;
using Grasshopper.Kernel.Data;

namespace ZenviNia.GH.Structure
{
  public class ggCreateOrFindNode : ggGHCompStructureElement
  {//CreateOrFindNode
    public ggCreateOrFindNode()
      : base(ggGH.mPref + "CreateOrFindNode", "ggNode", "Locate Existing or Create Structural Node")
    { }
    public override GH_Exposure Exposure { get { return GH_Exposure.tertiary; } }
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddPointParameter("Point", "P", "Coordinate of Node", GH_ParamAccess.item);
      pManager.AddGenericParameter("Support", "S", "Node Support Condition", GH_ParamAccess.item);
      pManager.AddIntegerParameter("Low ID", "I", "Lowest Acceptable Node ID", GH_ParamAccess.item, 1);
      pManager.AddNumberParameter("Detect Tol", "T", "Tolerance for detection of existing nodes, zero denotes use plugin setting from Rhino document, negative to force Creation", GH_ParamAccess.item, 0);
      // Support, lowest ID and tolerance are all optional, so a point on its own is enough to get
      // a node.
      pManager[1].Optional = pManager[2].Optional = pManager[3].Optional = true;
    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddGenericParameter("Node", "N", "Structural Model Node", GH_ParamAccess.item);
    }
    public override void ClearData()
    {
      for (int i = 0; i < mExistData.Count; i++)
        ggGHUtil.releaseNode(mExistData[i]);
      mExistData.Clear();
      base.ClearData();
    }
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      GH_Point possiblePoint = null;
      if (DA.GetData(0, ref possiblePoint))
      {
        // An invalid point produces no node and no output.
        if (possiblePoint.IsValid)
        {
          // When no support is connected, the attributes keep their constructor defaults.
          StructNodeAttributes att = new StructNodeAttributes();
          GH_Support possibleGHSupport = new GH_Support();
          if (DA.GetData(1, ref possibleGHSupport))
          {
            // The support ID, restraint and spring stiffness all come from the same support
            // object.
            att.mSupportProperty = possibleGHSupport.Value.ID;
            att.mRestraint = possibleGHSupport.Value.getRestraint();
            att.mSpringStiff = possibleGHSupport.Value.getSuppport();
          }

          int lowID = 1;
          double nodeDetectTol = 0;
          // Both inputs have defaults of 1 and 0, so these reads normally overwrite the local
          // values with the same numbers unless the user supplies others.
          DA.GetData(2, ref lowID);
          DA.GetData(3, ref nodeDetectTol);
          // The tolerance is passed unchanged, so a negative value reaches allocateNode as it is.
          StructNode existing = ggGHUtil.allocateNode(possiblePoint.Value, att, lowID, nodeDetectTol, true);
          GH_Node gHNode = new GH_Node(existing);
          // Recorded so that the next ClearData releases this node.
          mExistData.Add(gHNode.Value.ID);
          DA.SetData(0, gHNode);
        }
      }
    }
    public override bool Write(GH_IWriter writer)
    {
      return base.Write(writer);
    }
    public override Guid ComponentGuid { get { return new Guid("{E75FBD32-279A-4B08-87E6-23843EF84CC4}"); } }
    protected override System.Drawing.Bitmap Icon { get { return ggGH.mAddNode; } }
  }
}//ns
