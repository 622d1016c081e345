/*
 * Two hidden variants of the create-or-find-node component. The SS4 variant takes point,
 * restraint, support, lowest ID, tolerance and axis plane; the SS3 variant takes the same inputs
 * without support. Both build node attributes only when restraint or support is connected, and
 * fall back to the attributes' lowest ID when none is given. Both clamp a negative tolerance to
 * zero and pass the axis plane on to ggGHUtil.allocateNode. Each node's ID is recorded in
 * mExistData so that ClearData can release them all.
 */
using System;
using System.Linq;

using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using ZenviNia.Structure;
using GH_IO.Serialization;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;

namespace ZenviNia.GH.Structure
{
  public class ggCreateOrFindNodeAttsSS4_OBSOLETE : ggGHCompStructureElement
  {//CreateOrFindNode
    public ggCreateOrFindNodeAttsSS4_OBSOLETE()
      : base(ggGH.mPref + "CreateOrFindNode", "ggNode", "Locate Existing or Create Structural Node")
    { }
    public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddPointParameter("Point", "P", "Coordinate of Node", GH_ParamAccess.item);
      ggParamNodeRestraint gGNodeRes = new ggParamNodeRestraint();
      pManager.AddParameter(gGNodeRes, "Restraint", "R", "Node Restraint", GH_ParamAccess.item);
      pManager.AddGenericParameter("Support", "S", "Node Support", GH_ParamAccess.item);
      pManager.AddIntegerParameter("LowNodeID", "I", "Lowest Acceptable Node ID", GH_ParamAccess.item);
      pManager.AddNumberParameter("Tol", "T", "Tolerance for detection of existing nodes, negative denotes use plugin setting from Rhino document", GH_ParamAccess.item, -1);
      pManager.AddPlaneParameter("Axis", "A", "Restraint axis orientation", GH_ParamAccess.item);
      // Every input except the point is optional, so a bare point is enough to get a node.
      pManager[1].Optional = pManager[2].Optional = pManager[3].Optional = pManager[4].Optional = pManager[5].Optional = true;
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
        if (possiblePoint.IsValid)
        {
          // Stays null unless a restraint or support arrives, so allocateNode can receive null
          // attributes.
          StructNodeAttributes att = null;
          GH_NodeRestraint possibleGHRestraint = new GH_NodeRestraint();
          if (DA.GetData(1, ref possibleGHRestraint))
          {
            att = new StructNodeAttributes();
            att.Restraint = possibleGHRestraint.Value;
          }

          GH_NodeSupport possibleGHSupport = new GH_NodeSupport();
          if (DA.GetData(2, ref possibleGHSupport))
          {
            // A support on its own still needs an attributes object, and one already created for
            // the restraint is reused.
            if (att == null)
              att = new StructNodeAttributes();
            att.SupportStiffness = possibleGHSupport.Value;
          }

          // If the lowest-ID read fails and no attributes exist, the 1 set here is the value
          // passed on.
          GH_Integer lowID = new GH_Integer(1);
          GH_Number nodeDetectTol = null;
          // The attributes' mLowID is used only when no ID is supplied.
          if (!DA.GetData(3, ref lowID))
          {
            if (att != null)
              lowID.Value = att.mLowID;
          }
          DA.GetData(4, ref nodeDetectTol);
          Plane axis = Plane.Unset;
          DA.GetData(5, ref axis);
          // Math.Max clamps the tolerance: the default -1 becomes 0, while 0.5 stays 0.5. The 0
          // argument sits between the lowest ID and the tolerance.
          StructNode existing = ggGHUtil.allocateNode(possiblePoint.Value, att, axis, lowID.Value, 0, Math.Max(0, nodeDetectTol.Value), true);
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
    public override Guid ComponentGuid { get { return new Guid("{EC9EA806-862C-402C-B04C-B49B9FC0C38A}"); } }
    protected override System.Drawing.Bitmap Icon { get { return ggGH.mAddNode; } }
  }
  /// <summary>
  /// Variant without the support input, so lowest ID, tolerance and axis sit one index lower than
  /// in the SS4 variant.
  /// </summary>
  public class ggCreateOrFindNodeAttsSS3_OBSOLETE : ggGHCompStructureElement
  {//CreateOrFindNode
    public ggCreateOrFindNodeAttsSS3_OBSOLETE()
      : base(ggGH.mPref + "CreateOrFindNode", "ggNode", "Locate Existing or Create Structural Node")
    { }
    public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddPointParameter("Point", "P", "Coordinate of Node", GH_ParamAccess.item);
      ggParamNodeRestraint gGNodeRes = new ggParamNodeRestraint();
      pManager.AddParameter(gGNodeRes, "Restraint", "R", "Node Restraint", GH_ParamAccess.item);
      pManager.AddIntegerParameter("LowNodeID", "I", "Lowest Acceptable Node ID", GH_ParamAccess.item);
      pManager.AddNumberParameter("Tol", "T", "Tolerance for detection of existing nodes, negative denotes use plugin setting from Rhino document", GH_ParamAccess.item, -1);
      pManager.AddPlaneParameter("Axis", "A", "Restraint axis orientation", GH_ParamAccess.item);
      // Axis, restraint, lowest ID and tolerance are marked optional; only the point is required.
      pManager[4].Optional = true;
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
        if (possiblePoint.IsValid)
        {
          // Attributes exist only when a restraint is connected, because this variant has no
          // support input.
          StructNodeAttributes att = null;
          GH_NodeRestraint possibleGHRestraint = new GH_NodeRestraint();
          if (DA.GetData(1, ref possibleGHRestraint))
          {
            att = new StructNodeAttributes();
            att.Restraint = possibleGHRestraint.Value;
          }

          GH_Integer lowID = new GH_Integer(1);
          GH_Number nodeDetectTol = null;
          // The attributes' mLowID is used only when no lowest ID is supplied.
          if (!DA.GetData(2, ref lowID))
          {
            if (att != null)
              lowID.Value = att.mLowID;
          }
          DA.GetData(3, ref nodeDetectTol);
          Plane axis = Plane.Unset;
          DA.GetData(4, ref axis);
          // The tolerance is clamped as in the SS4 variant: a negative input, including the -1
          // default, reaches allocateNode as 0.
          StructNode existing = ggGHUtil.allocateNode(possiblePoint.Value, att, axis, lowID.Value, 0, Math.Max(0, nodeDetectTol.Value), true);
          GH_Node gHNode = new GH_Node(existing);
          mExistData.Add(gHNode.Value.ID);
          DA.SetData(0, gHNode);
        }
      }
    }
    public override bool Write(GH_IWriter writer)
    {
      return base.Write(writer);
    }
    internal static string mType = "Node";
    public override Guid ComponentGuid { get { return new Guid("{d6eddbd2-1b14-40fd-a85f-b9c3258930e5}"); } }
    protected override System.Drawing.Bitmap Icon { get { return ggGH.mAddNode; } }
  }
}//ns
