/*
 * Two Grasshopper components for modal frequency results. ggQueryResultModal takes a case, checks
 * that it is a StructLoadCaseModal and outputs a ResultsExtractModalFreq built from it as a query.
 * ggResultModalFreqDecompose takes a modal frequency result set and splits it into its case name,
 * its frequency list and its period list. The query component only wraps what to fetch, while the
 * decompose component only reads fields of the set it is given.
 */
using System;
using Rhino.Geometry;
using Grasshopper.Kernel;
using ZenviNia.Structure.Results;
using ZenviNia.Structure.ROBOT;
using Rhino.UI;
using System.Windows.Forms;
using ggRhinoRobot.Helpers;
using Rhino;
using Grasshopper.Kernel.Data;
using System.Drawing;
using ZenviNia.Structure.Limits;
using Grasshopper.Kernel.Types.Transforms;
using Grasshopper.Kernel.Types;
using Rhino.Runtime.InteropWrappers;
using GH_IO.Serialization;
using Grasshopper.GUI;
using ZenviNia.Structure.FEM;

namespace ZenviNia.GH.Structure
{
    public class ggQueryResultModal : GH_Component
    {
        public ggQueryResultModal()
          : base(ggGH.mPref + "Query Modal", "ggQueryModal", "Query Modal", ggGH.mGHCat, ggGH.mGHSubCat + "Solver")
        { }
        public override GH_Exposure Exposure { get { return GH_Exposure.senary; } }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Case", "C", "Modal Case", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Result Query", "Q", "Result Query", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_LoadCase ghlc = null;
            // Without a case no query is built and the output stays empty.
            if ((DA.GetData(0, ref ghlc)))
            {
                // Any value that is not a modal case becomes null here, and the error message
                // below is raised.
                StructLoadCaseModal loadCase = ghlc.Value is StructLoadCaseModal ? ghlc.Value as StructLoadCaseModal : null;
                if (loadCase == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Load case must be a modal case");
                }
                ResultsExtractModalFreq ex = new ResultsExtractModalFreq(loadCase);
                DA.SetData(0, new GH_ResultsExtract(ex));
            }
        }
        public override bool Write(GH_IWriter writer) { return base.Write(writer); }
        public override Guid ComponentGuid { get { return new Guid("a3582b37-138a-47af-9b86-42c17f4d6102"); } }
        protected override System.Drawing.Bitmap Icon { get { return (ZenviNia.Properties.Resources.FEpoints); } }
    }

    /// <summary>
    /// Reads one set from input 0 and copies its fields to three outputs; when the input has no
    /// data, nothing is set.
    /// </summary>
    public class ggResultModalFreqDecompose : GH_Component
    {
        public ggResultModalFreqDecompose()
          : base(ggGH.mPref + "DecomposeResultSetModalFreq", "ggRDMF", "Decompose Modal Frequency Result Set", ggGH.mGHCat, ggGH.mGHSubCat+"Solver")
        { }
        public override GH_Exposure Exposure { get { return GH_Exposure.septenary; } }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Result Set ", "R", "Modal Frequency Result Set", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Case", "C", "Case", GH_ParamAccess.item);
            pManager.AddNumberParameter("Frequencies", "F", "Frequencies", GH_ParamAccess.list);
            pManager.AddNumberParameter("Periods", "P", "Periods", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_ResultSetModalFreqs gh_set = null;
            if (DA.GetData(0, ref gh_set))
            {
                ResultSetModalFreq set = gh_set.Value;
                // The case goes out as one item, while frequencies and periods are converted
                // element by element in the order the set stores them.
                DA.SetData(0, new GH_String(set.mCase));
                DA.SetDataList(1, set.mFreqs.ConvertAll(x => new GH_Number(x)));
                DA.SetDataList(2, set.mPeriods.ConvertAll(x => new GH_Number(x)));
            }
        }
        public override bool Write(GH_IWriter writer) { return base.Write(writer); }
        public override Guid ComponentGuid { get { return new Guid("64c64ed0-a5c3-4bd5-8182-e1a8a449fd0b"); } }
        protected override System.Drawing.Bitmap Icon { get { return (ZenviNia.Properties.Resources.BeamAttribute); } }
    }
}
