/*
 * A Grasshopper decompose component, hidden from the toolbar, with the same seven outputs as the
 * current beam decomposer. The difference is that the end nodes are output as plain integer ids
 * rather than node goo. The orientation is output as a plane at the axis start: its X axis follows
 * the start tangent and its Y axis is the orientation Z crossed with that tangent. The name and
 * the GUID text follow.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;

namespace ZenviNia.GH.Structure
{
    public class ggDecomposeBeamSS4_OBSOLETE : ggGHCompStructureElement, ggGHDecomposeComponent
    {
        public ggDecomposeBeamSS4_OBSOLETE()
          : base(ggGH.mPref + "Decompose" + ggGH.mLabelBeam, "gg" + ggGH.mLabelBeam, "Decompose Structural " + ggGH.mLabelBeam + "Part")
        { }
        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter(ggGH.mLabelBeam +" Element", "B", "Structural Model" + ggGH.mLabelBeam + "Element", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("Prop", "P", "Model id of " +ggGH.mLabelBeam+" Property", GH_ParamAccess.item);
            pManager.AddCurveParameter("Axis", "A", "Axis Curve", GH_ParamAccess.item);
            // Both node outputs are integer parameters and carry only node ids.
            pManager.AddIntegerParameter("Node A", "A", "First Node", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Node B", "B", "Second Node", GH_ParamAccess.item);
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
                // The beam's NodeA and NodeB values are passed through as integers without looking
                // up the nodes.
                DA.SetData(2, new GH_Integer(beam.NodeA));
                DA.SetData(3, new GH_Integer(beam.NodeB));
                // Both the orientation Z and the start tangent are unitized before they are
                // crossed.
                Vector3d zaxis = beam.OrientationPlane().ZAxis;
                Vector3d tan = axis.TangentAtStart;
                zaxis.Unitize();
                tan.Unitize();
                // For example, a tangent of (1,0,0) and an orientation Z of (0,0,1) give a Y
                // direction of (0,1,0).
                Vector3d xaxis = Vector3d.CrossProduct(zaxis, tan);
                // The plane is built from the start point, the tangent as its X direction and the
                // cross-product vector as its Y direction.
                DA.SetData(4, new Plane(axis.PointAtStart, tan, xaxis));
                DA.SetData(5, beam.Name);
                DA.SetData(6, beam.Guid.ToString());
            }
        }
        /// <summary>
        /// This GUID identifies the component in saved definitions, separately from the other
        /// decompose components.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("{FA573A3F-ADFC-4559-AC4F-1D09990D1726}"); } }
        protected override System.Drawing.Bitmap Icon { get { return ggGH.mAddBeam; } }
    }
}
