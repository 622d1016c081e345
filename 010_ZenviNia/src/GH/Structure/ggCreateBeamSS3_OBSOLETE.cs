/*
 * A Grasshopper component, hidden from the toolbar, that creates one structural beam per solve. It
 * needs a section property id and then either a centreline curve, or two ends given as node ids,
 * node goo or points. It also takes an optional orientation, given as a node id, a node, a point
 * or a surface normal, plus an optional angle. The beam is allocated through ggGHUtil.allocateBeam
 * and output as a GH_Beam. The beam's id goes into mExistData, and ClearData uses that list to
 * release every recorded element before the component's data is cleared.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;

namespace ZenviNia.GH.Structure
{
    public class ggCreateBeamSS3_OBSOLETE : ggGHCompStructureElement
    {
        public ggCreateBeamSS3_OBSOLETE()
          : base(ggGH.mPref + "CreateBeam", "ggBeam", "Create Structural Beam")
        { }
        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
        /// <summary>
        /// Each element id recorded by an earlier solve is released and the list is emptied before
        /// the base clear runs, so the list only ever holds ids from the current run.
        /// </summary>
        public override void ClearData()
        {
            foreach (int id in mExistData)
                ggGHUtil.releaseElement(id);
            mExistData.Clear();
            base.ClearData();
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("Prop", "P", "Model id of Section Property", GH_ParamAccess.item);
            pManager.AddGenericParameter("Node/CL", "NCL", "First Node or Curve CL", GH_ParamAccess.item);
            pManager.AddGenericParameter("Node 2", "N2", "Second Node", GH_ParamAccess.item);
            pManager.AddGenericParameter("Orient Node", "O", "Orientation Node or Surface Normal", GH_ParamAccess.item);
            pManager.AddNumberParameter("Angle", "A", "Section profile orientation Angle (Degrees)", GH_ParamAccess.item);
            // Only the property id and the first input (node or curve) are required. The second
            // node, the orientation and the angle may all be left empty.
            pManager[3].Optional = true;
            pManager[4].Optional = true;
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Structure Model Beam", "B", "Structural Model Beam", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Group is fixed at 1, and angle starts as NaN until it is read or set to zero.
            GH_Integer propID = null;
            GH_Integer group = new GH_Integer(1);
            double angle = double.NaN;
            IGH_Goo ggnode = null, node2 = null, orientnode = null;
            Curve mCurveCL = null;
            Point3d pt0 = Point3d.Unset, pt1 = Point3d.Unset, pt2 = Point3d.Unset;
            // Distinct negative ids, together with Point3d.Unset points, mark ends and
            // orientations that were not supplied; only ids greater than zero are looked up as
            // model nodes.
            int n1 = -1, n2 = -2, orient = -3;

            // Without a property id the solve produces no output at all.
            if (DA.GetData(0, ref propID))
            {
                int index = 1;
                Point3d p = new Point3d();
                // index advances through the inputs in registration order, and the curve branch
                // below bumps it by hand so the later inputs still line up.
                if (DA.GetData(index++, ref ggnode))//Node ?? Curve
                {
                    // Curve conversion is tried first, so any input that converts to a curve is
                    // used as the centreline and no second node is read.
                    if (!Grasshopper.Kernel.GH_Convert.ToCurve(ggnode, ref mCurveCL, GH_Conversion.Both))
                    {
                        Grasshopper.Kernel.Types.GH_Integer gi = ggnode as Grasshopper.Kernel.Types.GH_Integer;
                        // A bare integer is taken as the id of an existing model node.
                        if (gi != null)//proxy node
                            n1 = gi.Value;
                        else
                        {
                            // After integers, a node goo supplies its ID, and otherwise a point is
                            // accepted. Any other kind of input ends the solve with no output.
                            GH_Node gg = ggnode as GH_Node;
                            if (gg != null)
                                n1 = gg.Value.ID;
                            else if (Grasshopper.Kernel.GH_Convert.ToPoint3d(ggnode, ref p, GH_Conversion.Both))
                                pt0 = p;
                            else return;
                        }
                    }
                    Point3d midpt = new Point3d();
                    // Without a centreline, the second end is mandatory, and a missing second
                    // input stops the solve.
                    if (mCurveCL == null)
                    {
                        if (DA.GetData(index++, ref node2))
                        {
                            Grasshopper.Kernel.Types.GH_Integer gi = node2 as Grasshopper.Kernel.Types.GH_Integer;
                            if (gi != null)//proxy node
                                n2 = gi.Value;
                            else
                            {
                                GH_Node gg = node2 as GH_Node;
                                if (gg != null)
                                    n2 = gg.Value.ID;
                                else
                                {
                                    // The primary point conversion is tried first and then the
                                    // secondary one; if neither gives a point, the solve stops.
                                    if (Grasshopper.Kernel.GH_Convert.ToPoint3d_Primary(node2, ref p) || Grasshopper.Kernel.GH_Convert.ToPoint3d_Secondary(node2, ref p))
                                        pt1 = p;
                                    else return;
                                }
                            }
                            // The midpoint of the two ends, e.g. (0,0,0) and (4,2,0) give
                            // (2,1,0); an end given by id takes its model node's position. If an
                            // end can't be resolved, the midpoint stays at the origin.
                            Point3d e0 = pt0 == Point3d.Unset && n1 > 0 ? ggGHUtil.Node(n1)?.Point ?? pt0 : pt0;
                            Point3d e1 = pt1 == Point3d.Unset && n2 > 0 ? ggGHUtil.Node(n2)?.Point ?? pt1 : pt1;
                            // The midpoint is only computed when both ends resolve; otherwise it
                            // stays at the origin and is used that way for any surface-normal
                            // lookup.
                            if (e0 != Point3d.Unset && e1 != Point3d.Unset)
                                midpt = new Point3d((e0.X + e1.X) / 2, (e0.Y + e1.Y) / 2, (e0.Z + e1.Z) / 2);
                        }
                        else return;
                    }
                    else
                    {
                        // This skips the unused Node 2 input, so the orientation is read from
                        // input 3 on both paths.
                        index++;
                        // The point at the middle of the curve's parameter domain; on an unevenly
                        // parameterised curve this need not be halfway along its length.
                        midpt = mCurveCL.PointAt(mCurveCL.Domain.Mid);
                    }

                    // If no orientation is given, orient stays -3 and pt2 stays Unset, and
                    // allocateBeam receives them as they are.
                    if (DA.GetData(index++, ref orientnode))
                    {
                        // An integer orientation is taken as a node id, in the same way as the end
                        // inputs.
                        if (orientnode is GH_Integer)
                            orient = ((GH_Integer)orientnode).Value;
                        else if (orientnode is GH_Surface)
                        {
                            Brep b = ((GH_Surface)orientnode).Value;
                            // The closest point on the surface to the beam midpoint gives a normal
                            // there, and the orientation point is set one normal vector away from
                            // the midpoint. For example, midpoint (2,1,0) with normal (0,0,1)
                            // gives (2,1,1). A maximum distance of 0 leaves the search unbounded,
                            // and if the lookup fails pt2 stays Unset.
                            if (b.ClosestPoint(midpt, out Point3d closept, out ComponentIndex ci, out double s, out double t, 0, out Vector3d normal))
                                pt2 = midpt + normal;
                        }
                        else if (orientnode is GH_Brep)
                        {
                            // A Brep input is handled the same way as a surface.
                            Brep b = ((GH_Brep)orientnode).Value;
                            if (b.ClosestPoint(midpt, out Point3d closept, out ComponentIndex ci, out double s, out double t, 0, out Vector3d normal))
                                pt2 = midpt + normal;
                        }
                        else
                        {
                            // Last of all, a node goo supplies its ID or a point supplies pt2.
                            // Anything else ends the solve without output.
                            GH_Node gg = orientnode as GH_Node;
                            if (gg != null)
                                orient = gg.Value.ID;
                            else if (Grasshopper.Kernel.GH_Convert.ToPoint3d_Primary(orientnode, ref p) || Grasshopper.Kernel.GH_Convert.ToPoint3d_Secondary(orientnode, ref p))
                                pt2 = p;
                            else return;
                        }
                    }
                    // A missing angle defaults to 0 degrees.
                    if (!DA.GetData(index++, ref angle))
                        angle = 0;
                    StructElem.StructCurveElemAtts satts = new StructElem.StructCurveElemAtts() { mGroup = group.Value };

                    // Unresolved ends arrive at allocateBeam as the negative sentinels or
                    // Point3d.Unset. The centreline, when there is one, is duplicated so the beam
                    // gets its own curve instance rather than the input's.
                    IStructBeam beam = ggGHUtil.allocateBeam(satts, propID.Value, n1, n2, pt0, pt1, mCurveCL == null ? null : mCurveCL.DuplicateCurve(), orient, pt2, angle);
                    GH_Beam gb = new GH_Beam(beam);
                    // Only a valid beam is output and has its id recorded for release in
                    // ClearData.
                    if (gb.IsValid)
                    {
                        DA.SetData(0, gb);
                        mExistData.Add(gb.Value.ID);
                    }
                }
            }
        }

        /// <summary>
        /// Grasshopper uses this GUID to identify the component in saved definitions, so changing
        /// it would break files that already contain the component.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("{ed4f98c2-530e-4e77-aaaa-59a40e418486}"); } }
        protected override System.Drawing.Bitmap Icon { get { return ggGH.mAddBeam; } }
    }
}
