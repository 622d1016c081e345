/*
 * Builds one structural beam per solve from a section property ID, two ends given as a centreline
 * curve, node IDs, GH_Node values or points, an optional orientation input and an optional profile
 * angle and attribute set. SolveInstance resolves each input into IDs, positions or a curve, works
 * out a reference point at the middle of the beam, turns the orientation input into either an
 * orientation node ID or an orientation point offset from that reference point, then hands
 * everything to ggGHUtil.allocateBeam. Each valid beam's ID is stored in mExistData, and ClearData
 * releases those IDs through ggGHUtil.releaseElement before the list is emptied.
 */
using System;
using Rhino.Geometry;

using Kernel = Grasshopper.Kernel;
using GH_Types = Grasshopper.Kernel.Types;
using ZenviNia.GGRhino;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.Props;

namespace ZenviNia.GH.Structure
{
    /// <summary>
    /// Class providing Grasshopper Component functionality for ggCreateBeam
    /// </summary>
    public class ggCreateBeam : ggGHCompStructureElement
    {
        /// <summary>Default Constructor</summary>
        public ggCreateBeam()
          : base(ggGH.mPref +"Create" + ggGH.mLabelBeam, "gg" + ggGH.mLabelBeam, "Create Structural " + ggGH.mLabelBeam) { }

        /// <summary>Exposure level of this component</summary>
        public override Kernel.GH_Exposure Exposure { get { return Kernel.GH_Exposure.quarternary; } }

        /// <summary>Cleanup code once complete</summary>
        public override void ClearData()
        {
            // Releases every beam recorded by SolveInstance since the last clear, then empties the
            // list so the same IDs are not visited again on the next clear.
            for (int i = 0; i < mExistData.Count; i++)
                ggGHUtil.releaseElement(mExistData[i]);
            mExistData.Clear();
            base.ClearData();
        }

        /// <summary>Registers all the input parameters for this component. for code clarity</summary>
        protected override void RegisterInputParams(Kernel.GH_Component.GH_InputParamManager pManager)
        {
            // Inputs 0 (property ID) and 1 (first end or curve) stay required; SolveInstance
            // produces nothing unless both are read.
            pManager.AddIntegerParameter("Prop", "P", "Model id of Section Property", Kernel.GH_ParamAccess.item);
            pManager.AddGenericParameter("Node/CL", "NCL", "First Node or Curve CL", Kernel.GH_ParamAccess.item);
            pManager.AddGenericParameter("Node 2", "N2", "Second Node", Kernel.GH_ParamAccess.item);
            pManager.AddGenericParameter("Orientation", "O", "Orientation Vector or Surface Normal", Kernel.GH_ParamAccess.item);
            // Second node and orientation are optional: node 2 is not read when input 1 is a
            // curve, and without an orientation input neither orientNodeID nor orientPt is set.
            pManager[2].Optional = pManager[3].Optional = true;
            pManager.AddNumberParameter("Angle", "A", "Section profile orientation Angle (Degrees)", Kernel.GH_ParamAccess.item, 0);
            pManager.AddGenericParameter(ggGH.mLabelBeam + " Atts", "A", "Attributes of " + ggGH.mLabelBeam, Kernel.GH_ParamAccess.item);
            // Indices in pManager follow registration order, so this marks the angle (default 0)
            // and the attribute input as optional.
            pManager[4].Optional = pManager[5].Optional = true;
        }

        /// <summary>Registers all the output parameters for this component. for code clarity</summary>
        protected override void RegisterOutputParams(Kernel.GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Structure Model Beam", "B", "Structural Model Beam", Kernel.GH_ParamAccess.item);
        }

        /// <summary>Function body for this component</summary>
        protected override void SolveInstance(Kernel.IGH_DataAccess DA)
        {
            double angle = 0;
            Kernel.Types.IGH_Goo nodeCL = null, node2 = null, orientation = null;
            Point3d n1Pos = Point3d.Unset, n2Pos = Point3d.Unset, orientPt = Point3d.Unset;
            // The three IDs start at distinct negative values and stay there unless an input
            // supplies an ID; the node lookups below only run for IDs above zero, and the
            // positions stay Point3d.Unset until a point input fills them.
            int startID = -1, endID = -2, orientNodeID = -3;
            Curve curve = null;
            int iProp = 0;
            if (DA.GetData(0, ref iProp))
            {
                Point3d pt = new Point3d();
                if (DA.GetData(1, ref nodeCL))
                {
                    // Input 1 is tried as a curve first, then as an integer node ID, then as a
                    // GH_Node, then as a point; if none of these conversions succeeds the solve
                    // returns without output.
                    if (!Kernel.GH_Convert.ToCurve(nodeCL, ref curve, Kernel.GH_Conversion.Primary))
                    {
                        GH_Types.GH_Integer ghi = nodeCL as GH_Types.GH_Integer;
                        if (ghi != null)
                            startID = ghi.Value;
                        else
                        {
                            GH_Node n = nodeCL as GH_Node;
                            if (n != null)
                                startID = n.Value.ID;
                            else
                            {
                                if (Kernel.GH_Convert.ToPoint3d(nodeCL, ref pt, Kernel.GH_Conversion.Primary))
                                    n1Pos = pt;
                                else
                                    return;
                            }
                        }
                    }
                    // Reference point for orientation; it stays at the origin unless both ends
                    // resolve to points or a curve is given.
                    Point3d refPos = new Point3d();
                    if (curve == null)
                    {
                        // Without a curve the second end is required, and a missing input 2 ends
                        // the solve with no output; it is read in the same order as the first end:
                        // integer, GH_Node, point.
                        if (DA.GetData(2, ref node2))
                        {
                            GH_Types.GH_Integer ghi = node2 as GH_Types.GH_Integer;
                            if (ghi != null)
                                endID = ghi.Value;
                            else
                            {
                                GH_Node n = node2 as GH_Node;
                                if (n != null)
                                    endID = n.Value.ID;
                                else
                                {
                                    if (Kernel.GH_Convert.ToPoint3d(node2, ref pt, Kernel.GH_Conversion.Primary))
                                        n2Pos = pt;
                                    else
                                        return;
                                }
                            }
                            Point3d p1 = n1Pos;
                            Point3d p2 = n2Pos;
                            // Ends given by ID are looked up only to find the midpoint; the IDs
                            // themselves, not these positions, go to allocateBeam. An ID with no
                            // matching node leaves that end unresolved and refPos at the origin.
                            if (!p1.IsValid && startID > 0)
                            {
                                IStructNode node = ggGHUtil.Node(startID);
                                if (node != null)
                                    p1 = node.Point;
                            }
                            if (!p2.IsValid && endID > 0)
                            {
                                IStructNode node = ggGHUtil.Node(endID);
                                if (node != null)
                                    p2 = node.Point;
                            }
                            // Midpoint of the two ends, e.g. ends (0,0,0) and (4,2,6) give refPos
                            // (2,1,3).
                            if (p1.IsValid && p2.IsValid)
                                refPos = new Point3d((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2, (p1.Z + p2.Z) / 2);
                        }
                        else
                            return;
                    }
                    else
                    {
                        // Uses the midpoint of the curve's parameter domain, which on a curve with
                        // uneven parameterisation need not be halfway along its length.
                        Point3d p = curve.PointAt(curve.Domain.Mid);
                        refPos = new Point3d(p.X, p.Y, p.Z);
                    }
                    // Orientation input is tried as a Brep, then a surface converted to a Brep,
                    // then a GH_Node, a vector, a primary or secondary point, and finally an
                    // integer node ID; a value that fits none of these ends the solve with no
                    // output.
                    if (DA.GetData(3, ref orientation))
                    {
                        Brep brep = null;
                        Rhino.Geometry.Surface surface = null;
                        if (!Kernel.GH_Convert.ToBrep(orientation, ref brep, Kernel.GH_Conversion.Primary))
                        {
                            if (Kernel.GH_Convert.ToSurface(orientation, ref surface, Kernel.GH_Conversion.Primary))
                                brep = surface.ToBrep();
                        }
                        if (brep != null)
                        {
                            Point3d closestPt;
                            ComponentIndex ci;
                            double param1, param2;
                            Vector3d dir;
                            // A maximum distance of 0 lets RhinoCommon search without a distance
                            // limit; dir is the surface normal at the closest point, so orientPt
                            // lies one mScaleToCAD step from refPos along that normal.
                            if (brep.ClosestPoint(refPos, out closestPt, out ci, out param1, out param2, 0, out dir))
                            {
                                orientPt = refPos + dir * GGRhino.GGRhino.mScaleToCAD;
                            }
                            else
                                AddRuntimeMessage(Kernel.GH_RuntimeMessageLevel.Warning, "Unable to detect orientation point!");
                        }
                        else
                        {
                            GH_Node n = orientation as GH_Node;
                            if (n != null)
                            {
                                orientNodeID = n.Value.ID;
                            }
                            else
                            {
                                Vector3d dir = Vector3d.XAxis;
                                if (Kernel.GH_Convert.ToVector3d(orientation, ref dir, Kernel.GH_Conversion.Primary))
                                {
                                    if (dir.IsValid)
                                    {
                                        // Unitizing makes the offset independent of the input
                                        // length: a vector (0,0,5) becomes (0,0,1) and orientPt =
                                        // refPos + (0,0,mScaleToCAD). An invalid vector leaves
                                        // orientPt unset.
                                        dir.Unitize();
                                        orientPt = refPos + dir * GGRhino.GGRhino.mScaleToCAD;
                                    }
                                }
                                else
                                {
                                    if (!Kernel.GH_Convert.ToPoint3d_Primary(orientation, ref pt))
                                    {
                                        if (!Kernel.GH_Convert.ToPoint3d_Secondary(orientation, ref pt))
                                            if (!Kernel.GH_Convert.ToInt32(orientation, out orientNodeID, Kernel.GH_Conversion.Primary))
                                                return;
                                    }
                                    orientPt = pt;
                                }
                            }
                        }
                    }
                    // Missing angle or attribute inputs leave the defaults: angle 0 and a freshly
                    // constructed GH_BeamAtts.
                    DA.GetData(4, ref angle);
                    GH_BeamAtts att = new GH_BeamAtts();
                    DA.GetData(5, ref att);
                    // Unresolved arguments keep their defaults: an end given by ID keeps its
                    // position Unset, an end given by point keeps its negative ID, and a curve
                    // input leaves both IDs and both positions at their defaults.
                    IStructBeam beam = ggGHUtil.allocateBeam(att.Value, iProp, startID, endID, n1Pos, n2Pos, curve, orientNodeID, orientPt, angle);
                    GH_Beam gb = new GH_Beam(beam);
                    // Only a valid beam is output and recorded for release in ClearData; an
                    // invalid one yields no output.
                    if (gb.IsValid)
                    {
                        DA.SetData(0, gb);
                        mExistData.Add(gb.Value.ID);
                    }
                }
            }
        }

        /// <summary>Unique identifier for the component.</summary>
        public override Guid ComponentGuid { get { return new Guid("{5e0652de-c624-479b-94bd-a3d7be69a67b}"); } }
        /// <summary>Provides an Icon for the component.</summary>
        protected override System.Drawing.Bitmap Icon { get { return ggGH.mAddBeam; } }


    }
}
