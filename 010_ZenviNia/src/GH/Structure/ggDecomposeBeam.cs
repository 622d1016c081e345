/*
 * A Grasshopper decompose component that splits a structural beam back into its parts. The outputs
 * are the property id, the axis curve, both end nodes as node goo fetched through
 * ggGHUtil.RetrieveNode, an orientation plane, the name and the GUID as text. The plane sits at
 * the axis start, with its X axis along the start tangent and its Y axis at right angles to both
 * the tangent and the beam's orientation Z axis.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;

namespace ZenviNia.GH.Structure
{
    public class ggDecomposeBeam : ggGHCompStructureElement, ggGHDecomposeComponent
    {
        public ggDecomposeBeam()
          : base(ggGH.mPref + "Decompose" + ggGH.mLabelBeam, "gg" + ggGH.mLabelBeam, "Decompose Structural " + ggGH.mLabelBeam + " Element")
        { }
        public override GH_Exposure Exposure { get { return GH_Exposure.quarternary; } }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter(ggGH.mLabelBeam + " Element", "B", "Structural Model" + ggGH.mLabelBeam + "Element", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("Prop", "P", "Model id of " + ggGH.mLabelBeam + " Property", GH_ParamAccess.item);
            pManager.AddCurveParameter("Axis", "A", "Axis Curve", GH_ParamAccess.item);
            pManager.AddGenericParameter("Node A", "A", "First Node", GH_ParamAccess.item);
            pManager.AddGenericParameter("Node B", "B", "Second Node", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Orientation", "O", "Orientation Vector", GH_ParamAccess.item);
            pManager.AddTextParameter("Name", "N", "Name", GH_ParamAccess.item);
            pManager.AddTextParameter("ID", "I", "Unique Identifier", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Beam gb = null;
            if (DA.GetData(0, ref gb))
            {
                IStructBeam beam = gb.Value;
                DA.SetData(0, new GH_Integer(beam.PropID));
                Curve axis = beam.Curve;
                DA.SetData(1, new GH_Curve(beam.Curve));
                // Node ids are turned back into node goo through ggGHUtil.RetrieveNode rather than
                // being output as integers.
                DA.SetData(2, new GH_Node(ggGHUtil.RetrieveNode(beam.NodeA)));
                DA.SetData(3, new GH_Node(ggGHUtil.RetrieveNode(beam.NodeB)));
                // Both vectors are made unit length before the cross product is taken.
                Vector3d zaxis = beam.OrientationPlane().ZAxis;
                Vector3d tan = axis.TangentAtStart;
                zaxis.Unitize();
                tan.Unitize();
                // The Y direction is the orientation Z crossed with the tangent. For example,
                // orientation Z (0,0,1) and tangent (1,0,0) give (0,1,0), so the output plane's
                // normal comes back as (0,0,1).
                Vector3d xaxis = Vector3d.CrossProduct(zaxis, tan);
                // The plane's origin is the start of the axis, its X direction is the start
                // tangent and its Y direction is the cross-product vector.
                DA.SetData(4, new Plane(axis.PointAtStart, tan, xaxis));
                DA.SetData(5, beam.Name);
                DA.SetData(6, beam.Guid.ToString());
            }
        }
        /// <summary>
        /// Saved definitions match the component by this GUID, so it must stay stable.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("{5C321C70-1857-4E82-B539-CD3138BE624A}"); } }
        protected override System.Drawing.Bitmap Icon { get { return ggGH.mAddBeam; } }
    }
}
