/*
 * Grasshopper component that turns six optional flags into a beam element release and outputs it
 * wrapped in GH_ElemRelease. The name input acts as a gate: the six directional flags are read
 * only when a name can be read, and the release is then built from them; otherwise a default
 * StructElementRelease is output.
 */
using System;
using System.Drawing;

using Grasshopper.Kernel;
using Rhino.Geometry;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;

namespace ZenviNia.GH.Structure
{
    public class ggRelease : ggGHCompStructureAttributeCurve
    {
        public ggRelease() : base(ggGH.mPref + ggGH.mLabelBeam + "Release","R",ggGH.mLabelBeam + " Release") { }
        public override GH_Exposure Exposure { get { return GH_Exposure.quarternary; } }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "N", "Optional Support Label", GH_ParamAccess.item);
            pManager.AddGenericParameter("Release x", "x", "Release x Direction", GH_ParamAccess.item);
            pManager.AddGenericParameter("Release y", "y", "Release y Direction", GH_ParamAccess.item);
            pManager.AddGenericParameter("Release z", "z", "Release z Direction", GH_ParamAccess.item);
            pManager.AddGenericParameter("Release xx", "xx", "Release xx Direction", GH_ParamAccess.item);
            pManager.AddGenericParameter("Release yy", "yy", "Release yy Direction", GH_ParamAccess.item);
            pManager.AddGenericParameter("Release zz", "zz", "Release zz Direction", GH_ParamAccess.item);

            // Inputs 1–6 are optional, so the name at index 0 is the only required input.
            pManager[1].Optional = pManager[2].Optional = pManager[3].Optional = pManager[4].Optional = pManager[5].Optional = pManager[6].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Release", "R", ggGH.mLabelBeam + "Element Release", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // This default instance is what gets output when no name can be read.
            StructElementRelease release = new StructElementRelease();
            string label = "";
            if (DA.GetData(0, ref label))
            {
                // Each flag starts false, so an unconnected or empty input leaves that direction
                // false.
                bool x = false;
                bool y = false;
                bool z = false;
                bool xx = false;
                bool yy = false;
                bool zz = false;
                DA.GetData(1, ref x);
                DA.GetData(2, ref y);
                DA.GetData(3, ref z);
                DA.GetData(4, ref xx);
                DA.GetData(5, ref yy);
                DA.GetData(6, ref zz);
                // Arguments go in input order: indices 1–6 map to x, y, z, xx, yy, zz.
                release = new StructElementRelease(x, y, z, xx, yy, zz);
            }
            // The wrapper lets the release travel through the generic output parameter.
            GH_ElemRelease elemRelease = new GH_ElemRelease(release);
            DA.SetData(0, elemRelease);
        }

        /// <summary>
        /// The output carries no geometry, so there is nothing to bake.
        /// </summary>
        public override bool IsBakeCapable
        {
            get
            {
                return false;
            }
        }

        public override Guid ComponentGuid
        {
            // Grasshopper uses this GUID to identify the component in saved definitions, so
            // changing it breaks existing files.
            get { return new Guid("98409f2a-fd4f-41fe-9548-939a801b0d84"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return ggGH.mBeamRel;
            }
        }
    }
}
