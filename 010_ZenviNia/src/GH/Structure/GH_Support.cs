/*
 * Wraps structural supports, releases, spring supports, node attributes and nodes as Grasshopper
 * goo so they can pass between component parameters and be duplicated when Grasshopper copies
 * data. Rigid supports and edge releases convert to and from short strings of 'R' and 'F' flags,
 * one character per degree of freedom. The node wrappers keep a Rhino point or polyline next to
 * the wrapped structural data. That geometry drives bounding boxes, viewport preview, casting to
 * Grasshopper and RhinoCommon types, and baking, and CastFrom writes a new point into both the
 * field and the wrapped node.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.Props;
using ZenviNia.Structure.ROBOT;
using GH_IO.Serialization;
using System.Drawing;

namespace ZenviNia.GH.Structure
{
  /// <summary>
  /// Holds a RobotSupport whose six directional conditions (three translations, three rotations)
  /// are shown and parsed as a six-character flag string.
  /// </summary>
  public class GH_Support : GH_Goo<RobotSupport>
  {
    public GH_Support()   {      Value = new RobotSupport();     }
    internal GH_Support(RobotSupport r) : base(r) { }
    internal GH_Support(GH_Support restr) : base(restr) { }
    public GH_Support DuplicateSupport() { return new GH_Support(this); }
    /// <summary>
    /// Builds a support from a flag string. Character positions 0 to 5 map to UX, UY, UZ, RX, RY
    /// and RZ, and only an uppercase 'R' marks that direction as fixed. Any other character leaves
    /// that condition as a new RobotSupport has it. For example, "RRRFFF" fixes the three
    /// translations and leaves the rotations alone. A string whose length is not exactly six yields
    /// a default support with nothing set.
    /// </summary>
    internal RobotSupport Parse(string str)
    {
      // The length check comes before any indexing, so the six character reads that follow cannot
      // run past the end of the string.
      if (str.Length != 6)
        return new RobotSupport();
      RobotSupport r = new RobotSupport();
      if (str[0] == 'R')
        r.mUXSupportCondition.mDirectionFixed = true;
      if (str[1] == 'R')
        r.mUYSupportCondition.mDirectionFixed = true;
      if (str[2] == 'R')
        r.mUZSupportCondition.mDirectionFixed = true;
      if (str[3] == 'R')
        r.mRXSupportCondition.mDirectionFixed = true;
      if (str[4] == 'R')
        r.mRYSupportCondition.mDirectionFixed = true;
      if (str[5] == 'R')
        r.mRZSupportCondition.mDirectionFixed = true;
      return r;
    }
    /// <summary>
    /// Emits the same six-position layout that Parse reads, writing 'R' for each fixed direction
    /// and 'F' otherwise, in the order UX, UY, UZ, RX, RY, RZ.
    /// </summary>
    public override string ToString() { return (Value.mUXSupportCondition.mDirectionFixed ? "R" : "F") + (Value.mUYSupportCondition.mDirectionFixed ? "R" : "F") + (Value.mUZSupportCondition.mDirectionFixed ? "R" : "F") + (Value.mRXSupportCondition.mDirectionFixed ? "R" : "F") + (Value.mRYSupportCondition.mDirectionFixed ? "R" : "F") + (Value.mRZSupportCondition.mDirectionFixed ? "R" : "F"); }
    public override IGH_Goo Duplicate() { return DuplicateSupport(); }

    public override bool IsValid { get { return true; } }

    public override string TypeDescription { get { return "StructuralSupport"; } }
    public override string TypeName { get { return "StructSupport"; } }

    public override bool Read(GH_IReader reader)
    {
      return true;
    }

    public override bool Write(GH_IWriter writer)
    {
      return true;
    }
  }

  /// <summary>
  /// Goo wrapper for the nested per-direction parameter type of RobotSupport. Its ToString returns
  /// a fixed label rather than any field value.
  /// </summary>
  public class GH_RobotSupportDirParams : GH_Goo<RobotSupport.RobotSupportDirParams>
  {
    public GH_RobotSupportDirParams() { Value = new RobotSupport.RobotSupportDirParams(); }
    public GH_RobotSupportDirParams(RobotSupport.RobotSupportDirParams sprt) : base(sprt)   {    }
    public GH_RobotSupportDirParams(GH_RobotSupportDirParams sprt) : base(sprt)   {    }
    public override string ToString() { return "RobotSupportDircParams";  }
    public GH_RobotSupportDirParams DuplicateSupportDirParams() { return new GH_RobotSupportDirParams(this); }
    public override bool IsValid { get { return true; } }
    public override IGH_Goo Duplicate() { return DuplicateSupportDirParams(); }
    public override string TypeDescription { get { return "ROBOTStructuralSupportDirParam"; } }
    public override string TypeName { get { return "ROBOTStrSpprtsDircParams"; } }
  }
  /// <summary>
  /// Goo wrapper for a panel edge support. ToString returns a fixed label, so edge supports with
  /// different settings display the same text.
  /// </summary>
  public class GH_EdgeSupport : GH_Goo<RobotPanel.RobotEdgeSupport>
  {
    public GH_EdgeSupport()  {     Value = new RobotPanel.RobotEdgeSupport();    }
    internal GH_EdgeSupport(RobotPanel.RobotEdgeSupport r) : base(r) { }
    internal GH_EdgeSupport(GH_EdgeSupport restr) : base(restr) { }
    public GH_EdgeSupport DuplicateEdgeRestraint() { return new GH_EdgeSupport(this); }
    public override string ToString() { return "Robot Edge Support"; }
    public override IGH_Goo Duplicate() { return DuplicateEdgeRestraint(); }

    public override bool IsValid { get { return true; } }

    public override string TypeDescription { get { return "Structural Edge Support"; } }
    public override string TypeName { get { return "StrEdgeSupport"; } }

    public override bool Read(GH_IReader reader)
    {
      return true;
    }

    public override bool Write(GH_IWriter writer)
    {
      return true;
    }
  }
  /// <summary>
  /// Pairs an element release with the list of edge indices it applies to.
  /// </summary>
  public class GH_EdgeRelease : GH_Goo<StructElementRelease>
  {
    /// <summary>
    /// Each instance creates its own list. The constructors append to it with AddRange, so a
    /// duplicate gets a separate list holding the same indices.
    /// </summary>
    internal List<int> mEdges = new List<int>();
    public GH_EdgeRelease()  {      Value = new StructElementRelease();    }
    internal GH_EdgeRelease(StructElementRelease r, List<int> edges) : base(r) { mEdges.AddRange(edges); }
    internal GH_EdgeRelease(GH_EdgeRelease release) : base(release)
    {
      mEdges.AddRange(release.mEdges);
    }
    public GH_EdgeRelease DuplicateEdgeRestraint() { return new GH_EdgeRelease(this); }
    /// <summary>
    /// Accepts strings of four to six characters but reads only the first four, mapping positions 0
    /// to 3 onto x, y, z and xx. An uppercase 'R' sets the flag. For example, "RRFRFF" sets x, y
    /// and xx, and its last two characters are ignored. Lengths below four or above six return a
    /// default release.
    /// </summary>
    internal StructElementRelease Parse(string str)
    {
      if (str.Length > 6 || str.Length < 4)
        return new StructElementRelease();
      StructElementRelease r = new StructElementRelease();
      if (str[0] == 'R')
        r.x = true;
      if (str[1] == 'R')
        r.y = true;
      if (str[2] == 'R')
        r.z = true;
      if (str[3] == 'R')
        r.xx = true;
      return r;
    }
    /// <summary>
    /// Always writes exactly four characters, so a five- or six-character string given to Parse
    /// comes back in its four-character form.
    /// </summary>
    public override string ToString() { return (Value.x ? "R" : "F") + (Value.y ? "R" : "F") + (Value.z ? "R" : "F") + (Value.xx ? "R" : "F"); }
    public override IGH_Goo Duplicate() { return DuplicateEdgeRestraint(); }

    public override bool IsValid { get { return true; } }

    public override string TypeDescription { get { return "Structural Edge Release"; } }
    public override string TypeName { get { return "StrEdgeRls"; } }

    public override bool Read(GH_IReader reader)
    {
      return true;
    }

    public override bool Write(GH_IWriter writer)
    {
      return true;
    }
  }
  /// <summary>
  /// Goo wrapper for a linear release. Its text comes entirely from the wrapped value's own
  /// ToString.
  /// </summary>
  public class GH_LinearRelease : GH_Goo<RobotLinearRelease>
  {
    public GH_LinearRelease() { Value = new RobotLinearRelease();    }
    internal GH_LinearRelease(RobotLinearRelease r) : base(r) { }
    internal GH_LinearRelease(GH_LinearRelease release)
      : base(release)   {    }
    public override string ToString() { return Value.ToString(); }
    public override IGH_Goo Duplicate() { return new GH_LinearRelease(this); }

    public override bool IsValid { get { return true; } }

    public override string TypeDescription { get { return "Linear Release"; } }
    public override string TypeName { get { return "LinearRelease"; } }

    public override bool Read(GH_IReader reader)
    {
      return true;
    }

    public override bool Write(GH_IWriter writer)
    {
      return true;
    }
  }
  /// <summary>
  /// Goo wrapper for a spring support. ToString lists the six stiffness values after "Support ",
  /// separated by spaces, in the order X, Y, Z, XX, YY, ZZ.
  /// </summary>
  public class GH_NodeSpringSupport : GH_Goo<StructPropSpring>
  {
    public GH_NodeSpringSupport() { Value = new StructPropSpring(); }
    public GH_NodeSpringSupport(StructPropSpring sprt) : base(sprt) {    }
    public GH_NodeSpringSupport(GH_NodeSpringSupport sprt) : base(sprt)    {    }
    public override string ToString() { return "Support " + Value.mStiffX.ToString() + " " + Value.mStiffY.ToString() + " " + Value.mStiffZ.ToString() + " " + Value.mStiffXX.ToString() + " " +  Value.mStiffYY.ToString() + " " + Value.mStiffZZ.ToString(); }
    public GH_NodeSpringSupport DuplicateNodeSupport() { return new GH_NodeSpringSupport(this); }
    public override bool IsValid { get { return true; } }
    public override IGH_Goo Duplicate() { return DuplicateNodeSupport(); }
    public override string TypeDescription { get { return "Structural Node Spring Support"; } }
    public override string TypeName { get { return "StrSpringSpprts"; } }
  }
  /// <summary>
  /// Goo wrapper for a node support, displayed as "Support " followed by its X, Y, Z, XX, YY and ZZ
  /// values separated by spaces.
  /// </summary>
  public class GH_NodeSupport : GH_Goo<StructNodeSupport>
  {
    public GH_NodeSupport() { Value = new StructNodeSupport(); }
    public GH_NodeSupport(StructNodeSupport sprt) : base(sprt) {    }
    public GH_NodeSupport(GH_NodeSupport sprt) : base(sprt)    {    }
    public override string ToString() { return "Support " + Value.X.ToString() + " " + Value.Y.ToString() + " " + Value.Z.ToString() + " " + Value.XX.ToString() + " " + Value.YY.ToString() + " " + Value.ZZ.ToString(); }
    public GH_NodeSupport DuplicateNodeSupport() { return new GH_NodeSupport(this); }
    public override bool IsValid { get { return true; } }
    public override IGH_Goo Duplicate() { return DuplicateNodeSupport(); }
    public override string TypeDescription { get { return "Structural Node Support"; } }
    public override string TypeName { get { return "StrNdSpprts"; } }
  }
  public class GH_NodeAtts : GH_Goo<StructNodeAttributes>
  {
    public GH_NodeAtts()      {      Value = new StructNodeAttributes();     }
    public GH_NodeAtts(GH_NodeAtts na) : base(na)   {  }
    public GH_NodeAtts(StructNodeAttributes na) : base(na)  {  }
    public override string ToString() { return "MelmeBex Node Atts"; }
    public GH_NodeAtts DuplicateNodeAtts() { return new GH_NodeAtts(this); }
    public override IGH_Goo Duplicate() { return DuplicateNodeAtts(); }
    public override bool IsValid { get { return true; } }

    public override string TypeDescription { get { return "Structural Node Attributes"; } }
    public override string TypeName { get { return "StrNodeAtts"; } }

    public override bool Read(GH_IReader reader)
    {
      return true;
    }

    public override bool Write(GH_IWriter writer)
    {
      return true;
    }
  }
  /// <summary>
  /// Geometric goo for a structural node. It keeps the node's location in mPoint, which is the
  /// point used for bounds, preview, casting and baking.
  /// </summary>
  internal class GH_Node : GH_GeometricGoo<StructNode>, IGH_BakeAwareData, IGH_PreviewData
  {
    /// <summary>
    /// Filled from the node's Point when the wrapper is constructed, and reassigned by CastFrom.
    /// </summary>
    internal Point3d mPoint;
    public GH_Node() { }
    internal GH_Node(GH_Node node)
      : base(node.Value)
    {
      if (node != null)
        mPoint = node.Value.Point;
    }
    internal GH_Node(StructNode node) : base(node)
    {
      if (node != null)
        mPoint = node.Point;
    }
   
    /// <summary>
    /// Transforms a local copy of the point, so mPoint is unchanged, and returns a zero-size box at
    /// the transformed location.
    /// </summary>
    public override BoundingBox GetBoundingBox(Transform xform)
    {
      Point3d p = mPoint;
      p.Transform(xform);
      BoundingBox bb = new BoundingBox(p, p);
      bb.MakeValid();
      return bb;
    }
    public override IGH_GeometricGoo DuplicateGeometry()
    {
      return new GH_Node(this);
    }
    public override IGH_GeometricGoo Transform(Transform xform)
    {
      return null;
    }

    public override IGH_GeometricGoo Morph(SpaceMorph xMorph)
    {
      return null;
    }

    public override bool LoadGeometry()
    {
      return false;
    }

    public override bool LoadGeometry(RhinoDoc doc)
    {
      return false;
    }
    public BoundingBox CalculateBoundingBox()
    {
      return Boundingbox;
    }
    /// <summary>
    /// A new box is built from mPoint on each read, so it follows any later change made by
    /// CastFrom.
    /// </summary>
    public override BoundingBox Boundingbox
    {
      get { return new BoundingBox(mPoint, mPoint); }
    }
    public override bool IsGeometryLoaded
    {
      get { return true; }
    }
    public override bool IsReferencedGeometry
    {
      get { return false; }
    }
    public override Guid ReferenceID
    {
      get { return Guid.Empty; }
      set {  }
    }
    /// <summary>
    /// Uses secondary conversion, so any source Grasshopper can turn into a point is accepted. The
    /// point is applied only when a node is already wrapped, and a successful conversion with a
    /// null Value still returns false.
    /// </summary>
    public override bool CastFrom(object source)
    {
      GH_Point p = new GH_Point();
      if (GH_Convert.ToGHPoint(source, GH_Conversion.Secondary, ref p))
      {
        if (Value != null)
        {
          mPoint = p.Value;
          Value.Point = mPoint;
          return true;
        }
      }
      return false;
    }
    /// <summary>
    /// The branches are tested in order: GH_Point, Point3d, GH_Integer, then int. Because
    /// IsAssignableFrom is used, a request for a base type such as IGH_Goo or object matches the
    /// first branch and receives a GH_Point rather than the node ID.
    /// </summary>
    public override bool CastTo<T>(ref T target)
    {
      if (typeof(T).IsAssignableFrom(GH_TypeLib.t_gh_point))
      {
        object obj = new GH_Point(mPoint);
        target = (T)obj;
        return true;
      }
      else if (typeof(T).IsAssignableFrom(GH_TypeLib.t_rc_point3d))
      {
        object obj = mPoint;
        target = (T)obj;
        return true;
      }
      // The integer casts expose the node's ID rather than any coordinate, so a node wired into an
      // integer input yields its ID.
      if (typeof(T).IsAssignableFrom(GH_TypeLib.t_gh_int))
      {
        object obj = new GH_Integer(Value.ID);
        target = (T)obj;
        return true;
      }
      if (typeof(T).IsAssignableFrom(GH_TypeLib.t_int32))
      {
        object obj = Value.ID;
        target = (T)obj;
        return true;
      }

      target = default(T);
      return false;
    }

    public override IGH_Goo Duplicate()
    {
      return new GH_Node(this);
    }

    public override bool IsValid { get { return true; } }

    public override string TypeDescription { get { return "Structural Node"; } }
    public override string TypeName { get { return "Node"; } }

    public bool Read(GH_IO.Serialization.GH_IReader reader)
    {      return true;    }

    /// <summary>
    /// Stores the node's text form under the "NODE" key in a child chunk named "ReferenceData".
    /// </summary>
    public bool Write(GH_IO.Serialization.GH_IWriter writer)
    {
      GH_IO.Serialization.GH_IWriter chunk = writer.CreateChunk("ReferenceData");
      chunk.SetString("NODE", Value.ToString());
      return true;
    }

    /// <summary>
    /// Writes mPoint back into the node before baking so the baked object sits where the preview
    /// draws it. The returned id comes from ggGHUtil.bakeNode.
    /// </summary>
    public bool BakeGeometry(RhinoDoc doc, ObjectAttributes att, out Guid obj_guid)
    {
      Value.Point = mPoint;
      obj_guid = ggGHUtil.bakeNode(doc, Value);
      return true;
    }

    public BoundingBox ClippingBox
    {
      get { return Boundingbox; }
    }
    public override string ToString()
    {
      return Value != null ? Value.ToString() : "Null Node";
    }
    void IGH_PreviewData.DrawViewportMeshes(GH_PreviewMeshArgs args)
    {   }

    void IGH_PreviewData.DrawViewportWires(GH_PreviewWireArgs args)
    {
      // Draws the node as an active-style point, 5 pixels in size, in the colour Grasshopper
      // supplies for this preview.
      args.Pipeline.DrawPoint(mPoint, Rhino.Display.PointStyle.ActivePoint, 5, args.Color);
    }
  }
  /// <summary>
  /// Geometric goo for an ordered list of nodes, previewed and baked as the polyline through their
  /// points.
  /// </summary>
  internal class GH_NodeList : GH_GeometricGoo<StructMember2d.NodeList>, IGH_PreviewData
  {
    internal Polyline mPolyline;
    /// <summary>
    /// Space-separated node IDs, set only by the constructor that takes a node list, and returned
    /// by ToString.
    /// </summary>
    internal string mString = "";
    public GH_NodeList() { }
    internal GH_NodeList(GH_NodeList list)
      : base(list.Value)
    {
      mPolyline = list.mPolyline;
    }
    /// <summary>
    /// Adds one polyline vertex per node in list order, so the polyline follows the list sequence.
    /// The IDs are joined in the same order; nodes with IDs 3, 7 and 12 give "3 7 12".
    /// </summary>
    internal GH_NodeList(StructMember2d.NodeList list)
      : base(list)
    {
      mPolyline = new Polyline();
      foreach (StructNode n in list)
        mPolyline.Add(n.Point);
      mString = string.Join(" ", list.ConvertAll(x => x.ID));
    }

    /// <summary>
    /// Transforms a copy of the polyline, so the stored geometry is not moved by a bounding-box
    /// query.
    /// </summary>
    public override BoundingBox GetBoundingBox(Transform xform)
    {
      Polyline p = new Polyline(mPolyline);
      p.Transform(xform);
      return p.BoundingBox;
    }
    public override IGH_GeometricGoo DuplicateGeometry()
    {
      return new GH_NodeList(this);
    }
    public override IGH_GeometricGoo Transform(Transform xform)
    {
      return null;
    }

    public override IGH_GeometricGoo Morph(SpaceMorph xMorph)
    {
      return null;
    }

    public override bool LoadGeometry()
    {
      return false;
    }

    public override bool LoadGeometry(RhinoDoc doc)
    {
      return false;
    }
    public BoundingBox CalculateBoundingBox()
    {
      return Boundingbox;
    }
    public override BoundingBox Boundingbox
    {
      get { return mPolyline.BoundingBox; }
    }
    public override bool IsGeometryLoaded
    {
      get { return true; }
    }
    public override bool IsReferencedGeometry
    {
      get { return false; }
    }
    public override Guid ReferenceID
    {
      get { return Guid.Empty; }
      set { }
    }
    
    /// <summary>
    /// A new PolylineCurve is built from mPolyline on each successful cast, for both the
    /// Grasshopper and the RhinoCommon curve branch.
    /// </summary>
    public override bool CastTo<T>(ref T target)
    {
      if (typeof(T).IsAssignableFrom(GH_TypeLib.t_gh_curve))
      {
        object obj = new GH_Curve(new PolylineCurve(mPolyline));
        target = (T)obj;
        return true;
      }
      else if (typeof(T).IsAssignableFrom(GH_TypeLib.t_rc_curve))
      {
        object obj = new PolylineCurve(mPolyline);
        target = (T)obj;
        return true;
      }
      
      target = default(T);
      return false;
    }

    public override IGH_Goo Duplicate()
    {
      return new GH_NodeList(this);
    }

    public override bool IsValid { get { return true; } }

    public override string TypeDescription { get { return "Node List"; } }
    public override string TypeName { get { return "Node List"; } }

    /// <summary>
    /// Adds the polyline straight to the document's object table and returns the new object's id.
    /// </summary>
    public bool BakeGeometry(RhinoDoc doc, ObjectAttributes att, out Guid obj_guid)
    {
      obj_guid = doc.Objects.AddPolyline(mPolyline);
      return true;
    }

    public BoundingBox ClippingBox
    {
      get { return Boundingbox; }
    }
    public override string ToString()
    {
      return mString;
    }
    void IGH_PreviewData.DrawViewportMeshes(GH_PreviewMeshArgs args)
    {   }

    void IGH_PreviewData.DrawViewportWires(GH_PreviewWireArgs args)
    {
      args.Pipeline.DrawPolyline(mPolyline, args.Color, args.Thickness);
    }
  }
  /// <summary>
  /// Geometric goo for a point-like structural node held through the IStructNode interface. It
  /// keeps its own copy of the location for preview and casting.
  /// </summary>
  internal class GH_SPoint : GH_GeometricGoo<IStructNode>, IGH_BakeAwareData, IGH_PreviewData
  {
    /// <summary>
    /// Starts at the origin, so the field keeps that value when the source point given to the
    /// constructor is not valid.
    /// </summary>
    internal Point3d mPoint = new Point3d();
    internal GH_SPoint() { }
    /// <summary>
    /// The wrapped node is allocated by ggGHUtil.allocatePoint from the point, the attributes and
    /// lowID before the constructor body runs. mPoint is then copied only when the incoming
    /// GH_Point is valid.
    /// </summary>
    internal GH_SPoint(GH_Point pt, StructNodeAttributes atts, int lowID) : base(ggGHUtil.allocatePoint(pt.Value, atts, lowID, 0d)) {
      if (pt.IsValid)
        mPoint = pt.Value;
    }
    /// <summary>
    /// The wrapped node is produced by ggGHUtil.duplicateNode, and the stored point is carried over
    /// from the source wrapper.
    /// </summary>
    internal GH_SPoint(GH_SPoint node) : base(ggGHUtil.duplicateNode(node.Value)) { mPoint = node.mPoint; }
    
    public override BoundingBox GetBoundingBox(Transform xform)
    {
      Point3d p = mPoint;
      p.Transform(xform);
      BoundingBox bb = new BoundingBox(p, p);
      bb.MakeValid();
      return bb;
    }
    public override IGH_GeometricGoo DuplicateGeometry()
    {
      return new GH_SPoint(this);
    }
    public override IGH_GeometricGoo Transform(Transform xform)
    {
      return null;
    }

    public override IGH_GeometricGoo Morph(SpaceMorph xMorph)
    {
      return null;
    }

    public override bool LoadGeometry()
    {
      return false;
    }

    public override bool LoadGeometry(RhinoDoc doc)
    {
      return false;
    }
    public BoundingBox CalculateBoundingBox()
    {
      return Boundingbox;
    }
    public override BoundingBox Boundingbox
    {
      get { return new BoundingBox(mPoint, mPoint); }
    }
    public override bool IsGeometryLoaded
    {
      get { return true; }
    }
    public override bool IsReferencedGeometry
    {
      get { return false; }
    }
    public override Guid ReferenceID
    {
      get { return Guid.Empty; }
      set {  }
    }
    public override bool CastFrom(object source)
    {
      GH_Point p = new GH_Point();
      if (GH_Convert.ToGHPoint(source, GH_Conversion.Secondary, ref p))
      {
        // The cast updates both the previewed point and the wrapped node so that they stay equal.
        // As in GH_Node, the point is taken only when a node is already wrapped.
        if (Value != null)
        {
          mPoint = p.Value;
          Value.Point = mPoint;
          return true;
        }
      }
      return false;
    }
    /// <summary>
    /// Unlike GH_Node, only point casts are offered here, so a request for an integer returns false
    /// and no node ID is exposed.
    /// </summary>
    public override bool CastTo<T>(ref T target)
    {
      if (typeof(T).IsAssignableFrom(GH_TypeLib.t_gh_point))
      {
        object obj = new GH_Point(mPoint);
        target = (T)obj;
        return true;
      }
      else if (typeof(T).IsAssignableFrom(GH_TypeLib.t_rc_point3d))
      {
        object obj = mPoint;
        target = (T)obj;
        return true;
      }
      
      target = default(T);
      return false;
    }

    public override IGH_Goo Duplicate()
    {
      return new GH_SPoint(this);
    }

    public override bool IsValid { get { return true; } }

    public override string TypeDescription { get { return "Structural Point"; } }
    public override string TypeName { get { return "StructPoint"; } }

    public override bool Read(GH_IO.Serialization.GH_IReader reader)
    {      return true;    }

    /// <summary>
    /// Uses the same chunk name and key as GH_Node, storing the node's text form.
    /// </summary>
    public override bool Write(GH_IO.Serialization.GH_IWriter writer)
    {
      GH_IO.Serialization.GH_IWriter chunk = writer.CreateChunk("ReferenceData");
      chunk.SetString("NODE", Value.ToString());
      return true;
    }

    /// <summary>
    /// Synchronises the node's Point with mPoint first, so the bake uses the same location as the
    /// preview.
    /// </summary>
    public bool BakeGeometry(RhinoDoc doc, ObjectAttributes att, out Guid obj_guid)
    {
      Value.Point = mPoint;
      obj_guid = ggGHUtil.bakeNode(doc, Value);
      return true;
    }

    public BoundingBox ClippingBox
    {
      get { return Boundingbox; }
    }
    public override string ToString()
    {
      // Unlike GH_Node, there is no null guard here, so the text always comes from the wrapped
      // node's ToString.
      return Value.ToString();
    }
    void IGH_PreviewData.DrawViewportMeshes(GH_PreviewMeshArgs args)
    {   }

    void IGH_PreviewData.DrawViewportWires(GH_PreviewWireArgs args)
    {
      args.Pipeline.DrawPoint(mPoint, Rhino.Display.PointStyle.ActivePoint, 5, args.Color);
    }
  }
}
