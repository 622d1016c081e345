/*
 * Grasshopper component that spreads one reduced panel result over thirteen outputs. It reads a
 * ResultPanelReduced from input 0 and copies its ID, case, cut position, dimensions, moments,
 * in-plane force and stress values to outputs 0 to 12 in that order. Only height and length are
 * multiplied by GGRhino.mScaleToCAD; the forces, moments and stresses are passed on as stored.
 */
using ZenviNia.Structure.Results;
using Grasshopper.Kernel;
using GH_IO.Serialization;
using System;
using System.Drawing;

namespace ZenviNia.GH.Structure
{
    public class ggResultPanelReducedDecompose : GH_Component
    {
        public ggResultPanelReducedDecompose()
          : base(ggGH.mPref + "DecomposeResultSetPanelReduced", "ggRDPanelRed", "Decompose Panel Reduced Forces Result Set", ggGH.mGHCat, ggGH.mGHSubCat+"Solver")
        { }
        public override GH_Exposure Exposure { get { return GH_Exposure.septenary; } }
        /// <summary>
        /// The input uses item access, so each solve handles a single result, and Grasshopper
        /// repeats the solve for each result in a list or tree.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)       {
            pManager.AddGenericParameter("Set Results Panel Reduced", "R", "Set Results Panel Reduced", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("Element ID", "I", "Element ID", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Case", "C", "Case", GH_ParamAccess.item);
            pManager.AddTextParameter("Position", "P", "Position", GH_ParamAccess.item);
            pManager.AddNumberParameter("Height", "H", "Panel height", GH_ParamAccess.item);
            pManager.AddNumberParameter("Length", "L", "Length of panel cut", GH_ParamAccess.item);
            pManager.AddNumberParameter("MY", "Y", "MRy reduced moment outside the panel plane", GH_ParamAccess.item);
            pManager.AddNumberParameter("MZ", "Z", "MRz reduced moment in the panel plane", GH_ParamAccess.item);
            pManager.AddNumberParameter("NX", "N", "NRx reduced force in the panel plane", GH_ParamAccess.item);
            pManager.AddNumberParameter("SE", "E", "SRe normal stress in the middle layer", GH_ParamAccess.item);
            pManager.AddNumberParameter("SO", "O", "SRo normal stress in the middle layer", GH_ParamAccess.item);
            pManager.AddNumberParameter("TR", "T", "TR shear stress in the middle layer", GH_ParamAccess.item);
            pManager.AddNumberParameter("TY", "Y", "TR shear stress in the middle layer", GH_ParamAccess.item);
            pManager.AddNumberParameter("TZ", "Z", "TRz shear force outside the panel plane", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_ResultPanelReduced ghres = null;
            // When the input has no data, none of the outputs are set.
            if (DA.GetData(0, ref ghres))
            {
                ResultPanelReduced result = ghres.Value;
                DA.SetData(0, result.mID);
                DA.SetData(1, result.mCase);
                // The cut position is output as the enum member name, such as HORIZONTAL_MIDDLE,
                // not as its numeric value.
                DA.SetData(2, result.mCutPosition.ToString());
                // Height and length are converted by the CAD scale factor; with a factor of 1000,
                // for example, a height of 0.3 becomes 300.
                DA.SetData(3, result.mHeight * GGRhino.GGRhino.mScaleToCAD);
                DA.SetData(4, result.mLength * GGRhino.GGRhino.mScaleToCAD);
                // Outputs 5 to 12 follow the order in which the parameters are registered, so
                // reordering either side would put values on the wrong outputs.
                DA.SetData(5, result.mMomentY);
                DA.SetData(6, result.mMomentZ);
                DA.SetData(7, result.mInPlane);
                DA.SetData(8, result.mSRe);
                DA.SetData(9, result.mSRo);
                DA.SetData(10, result.mTr);
                DA.SetData(11, result.mTy);
                DA.SetData(12, result.mTz);
            }
        }
        public override bool Write(GH_IWriter writer) { return base.Write(writer); }
        public override Guid ComponentGuid { get { return new Guid("{B86AFA0C-E896-4F8A-A05A-DD92280EB4B0}"); } }
        protected override System.Drawing.Bitmap Icon { get { return (ZenviNia.Properties.Resources.BeamAttribute); } }
    }
}
