/*
 * A Grasshopper beam decomposer, hidden from the toolbar, with five outputs. It gives the property
 * id, the axis curve and both end node ids as integers. Orientation is output as the raw Z axis of
 * the beam's orientation plane, as a vector, and no plane, name or GUID is produced.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;

namespace ZenviNia.GH.Structure
{
    public class ggDecomposeBeamSS_OBSOLETE : ggGHCompStructureElement, ggGHDecomposeComponent
    {
        public ggDecomposeBeamSS_OBSOLETE()
          : base(ggGH.mPref + "Decompose" +ggGH.mLabelBeam, "gg" + ggGH.mLabelBeam, "Decompose Structural "+ggGH.mLabelBeam+"Part")
        { }
        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Structure Model Beam", "B", "Structural Model Beam", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("Prop", "P", "Model id of Section Property", GH_ParamAccess.item);
            pManager.AddCurveParameter("Axis", "A", "Axis Curve", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Node A", "A", "First Node", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Node B", "B", "Second Node", GH_ParamAccess.item);
            // Unlike the plane-based decomposers, orientation here is a vector output.
            pManager.AddVectorParameter("Orientation", "O", "Orientation Vector", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Beam gb = null;
            if (DA.GetData(0, ref gb))
            {
                IStructBeam beam = gb.Value;
                DA.SetData(0, new GH_Integer(beam.PropID));
                DA.SetData(1, new GH_Curve(beam.Curve));
                DA.SetData(2, new GH_Integer(beam.NodeA));
                DA.SetData(3, new GH_Integer(beam.NodeB));
                // The Z axis is output as it comes from OrientationPlane, with no unitizing and no
                // tangent-based plane.
                DA.SetData(4, new GH_Vector(beam.OrientationPlane().ZAxis));
            }
        }
        /// <summary>
        /// The GUID keeps existing definitions bound to this hidden component.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("{1f3d2ea8-bcf1-48fd-aeff-c648f2436fde}"); } }
        protected override System.Drawing.Bitmap Icon { get { return ggGH.mAddBeam; } }
    }
}
