/*
 * Runs the analysis on an existing saved .rtd model rather than one created from the current
 * definition, and outputs the extracted results as a tree. SolveInstance gates on the enable flag
 * and takes bake options from the document settings. It requires a model path that exists on disk
 * and ends in .rtd, then calls ggGHUtil.solve with false as its first argument. A missing file
 * stops with an error, and any exception is reported as an error with no output set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using ZenviNia.Structure;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.Results;
using Rhino;

using Grasshopper.Kernel.Data;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Display;
using Grasshopper.GUI;
using System.Windows.Forms;
using System.IO;
using DocumentFormat.OpenXml.Wordprocessing;
using static ZenviNia.Structure.StructureAnalysisModel;
using Grasshopper.GUI.Canvas;

namespace ZenviNia.GH.Structure
{
    public class ggSolveWithoutBake : ggGHSolveBase
    {
        public ggSolveWithoutBake()
            : base(ggGH.mPref + "Solver", "ggS", "This component will execute Structural Analysis solution process and query results on existing file. Advised to have only one solver component per model and manage result extraction using list access in Grasshopper.  Best to have imported model into database", ggGH.mGHCat, ggGH.mGHSubCat + "Solver")
        { }
        /// <summary>
        /// Shown as primary alongside ggSolve, and both use the same name and nickname, "Solver"
        /// and "ggS".
        /// </summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.primary; } }
        protected override void RegisterInputParams(Grasshopper.Kernel.GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter("Enabled", "E", "Solver Enabled", GH_ParamAccess.item, false);
            pManager.AddTextParameter("Model File", "F", "Folder or file name for existing model (file name should end with .rtd)", GH_ParamAccess.item, "");
            pManager.AddGenericParameter("Result Queries", "Q", "Result Queries", GH_ParamAccess.list);
            // Marked optional, yet SolveInstance reports an error and stops when no usable path
            // arrives.
            pManager[1].Optional = true;
            pManager[2].DataMapping = GH_DataMapping.Flatten;
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager) {
            pManager.AddGenericParameter("Results", "R", "Results", GH_ParamAccess.tree);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Cleared first, so a false or missing enable input leaves mEnabled false.
            mEnabled = false;
            bool enabled = false;
            string path = "", filePath = "";
            List<List<object>> output = new List<List<object>>();
            string result = "";
            DA.GetData(0, ref enabled);
            if (!enabled)
                return;
            mEnabled = true;
            try
            {
                ggGHSettingsDocObject settings = ggGHSettingsDocObject.EnsureSettings(OnPingDocument());
                BakeOptions bakeOptions = new BakeOptions(settings.BakeOptions);

                List<string> rtdModels = new List<string>(), rtdTemplates = new List<string>(), slbFiles = new List<string>(), slbModels = new List<string>();
                List<GH_ResultsExtract> resultReqs = new List<GH_ResultsExtract>();
                // All three conditions must hold for the path to be used. File.Exists runs before
                // the extension check, so an existing file without .rtd throws, while a missing
                // file goes to the else branch.
                if (DA.GetData(1, ref path) && !string.IsNullOrEmpty(path) && File.Exists(path)) { 
                    if (!path.ToLower().EndsWith(".rtd"))
                        throw new Exception("XXX Save File extension should be .rtd");
                    bakeOptions.DocumentPath = path;
                }
                else
                {
                    // Returns inside the try block without calling solve, so the output stays
                    // unset.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Please provide valid file path to existing saved model");
                    return;
                }

                DA.GetDataList(2, resultReqs);

                // Passes false as the first argument, where ggSolve passes true, with the given
                // file as the DocumentPath.
                result = ggGHUtil.solve(false, bakeOptions, resultReqs.ConvertAll(x => x.Value), output);
            }
            catch (Exception ex)
            {
                // Reports the exception text and returns, leaving R without data.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Error in conducting analysis or extracting result.  Please contact Sam for assistance " + ex.Message);
                return;
            }

            GH_Structure<IGH_Goo> results = new GH_Structure<IGH_Goo>();
            DA.SetDataTree(0, GH_ResultsExtract.convert(output));
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer) { return base.Write(writer); }

        /// <summary>
        /// Grasshopper identifies this component type in saved documents by this GUID, so it must
        /// stay unchanged.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("7ccb7038-1e6f-4182-9ac7-cd72440600bd"); } }
        protected override Bitmap Icon { get { return ggGH.mBeamAtt; } }
    }
}
