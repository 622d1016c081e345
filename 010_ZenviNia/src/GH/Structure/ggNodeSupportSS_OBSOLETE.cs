/*
 * Hidden Grasshopper component that builds an elastic node support from six optional spring
 * stiffnesses: three translational values in kN/m and three rotational values in kNm/deg, as the
 * input labels state. SolveInstance scales these values and wraps a new StructNodeSupport in
 * GH_NodeSupport. No ID is recorded, so there is nothing for ClearData to release.
 */
using System;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino.Collections;
using Rhino.Display;
using ZenviNia.Structure;

namespace ZenviNia.GH.Structure
{
    public class ggNodeSupportSS_OBSOLETE : ggGHCompStructureAttributes
    {
        public ggNodeSupportSS_OBSOLETE()
            : base(ggGH.mPref + "NodeSupport", "ggNS", "Create Node Support")
        {
        }
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Support X", "X", "Support X Direction kN/m", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("Support Y", "Y", "Support Y Direction kN/m", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("Support Z", "Z", "Support Z Direction kN/m", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("Support XX", "XX", "Support XX Direction kNm/deg", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("Support YY", "YY", "Support YY Direction kNm/deg", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("Support ZZ", "ZZ", "Support ZZ Direction kNm/deg", GH_ParamAccess.item, 0);

            // All six inputs are optional and default to 0, so any unwired direction gets zero
            // stiffness.
            for (int i = 0; i < pManager.ParamCount; i++)
                pManager[i].Optional = true;
        }
        
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("NodeSupport", "S", "Node Support", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            double springX = 0, springY = 0, springZ = 0, springXX = 0, springYY = 0, springZZ = 0;
            // Indices 0 to 5 follow the registration order X, Y, Z, XX, YY and ZZ.
            DA.GetData(0, ref springX); DA.GetData(1,ref springY); DA.GetData(2, ref springZ);
            DA.GetData(3, ref springXX); DA.GetData(4,ref springYY); DA.GetData(5, ref springZZ);
            // Translational values are multiplied by 1000, which turns kN/m into N/m. Rotational
            // values are multiplied by 180000/π, about 57295.8, which turns kNm/deg into Nm/rad,
            // since 1 kNm/deg is 1000 Nm per π/180 rad.
            double forcedisp = 1000, moment = 180000 / Math.PI;
            // The scaled values go to the constructor in the same X to ZZ order.
            GH_NodeSupport nInput = new GH_NodeSupport(new StructNodeSupport(springX * forcedisp, springY * forcedisp, springZ * forcedisp, springXX * moment, springYY * moment, springZZ * moment));

            DA.SetData(0, nInput);
        }
        public override bool IsBakeCapable => false;
        public override Guid ComponentGuid => new Guid("{2955D652-C150-4FBC-A9C8-A7733E019790}");

        protected override System.Drawing.Bitmap Icon => ggGH.mNodeSupport;

    }
}
