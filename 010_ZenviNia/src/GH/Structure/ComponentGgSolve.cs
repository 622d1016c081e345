/*
 * Runs the structural analysis through ggGHUtil.solve and outputs the extracted results as a
 * Grasshopper data tree. In each component, SolveInstance reads the enable flag, if the component
 * has one, and builds a BakeOptions from the document's stored settings. It then sets the
 * new-model flag and the template and save paths from the inputs, checking that each path ends in
 * .rtd. The flattened result queries are unwrapped and passed to ggGHUtil.solve, which fills a
 * list of lists that GH_ResultsExtract.convert turns into the output tree. Any exception thrown
 * inside the try block becomes an error message, and the output is left unset. Three of the four
 * classes are marked Obsolete and hidden, and each keeps its own ComponentGuid.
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
using System.Linq;
using ZenviNia.GGRhino;

namespace ZenviNia.GH.Structure
{
    /// <summary>
    /// Solver component with five inputs: enable flag, new-model flag, optional template path,
    /// optional save path and result queries.
    /// </summary>
    public class ggSolve : ggGHSolveBase
    {
        public ggSolve()
            : base(ggGH.mPref + "Solver", "ggS", "This component will execute Structural Analysis solution process and query results. Advised to have only one solver component per model and manage result extraction using list access in Grasshopper.", ggGH.mGHCat, ggGH.mGHSubCat + "Solver")
        { }
        public override GH_Exposure Exposure { get { return GH_Exposure.primary; } }
        protected override void RegisterInputParams(Grasshopper.Kernel.GH_Component.GH_InputParamManager pManager)
        {
            // Defaults to false, so with nothing connected SolveInstance returns before any
            // settings are read or any analysis is run.
            pManager.AddBooleanParameter("Enabled", "E", "Solver Enabled", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("New Model", "N", "New Model", GH_ParamAccess.item, true);
            pManager.AddTextParameter("Template", "T", "Template file name as basis of import (file name should end with .rtd)", GH_ParamAccess.item, "");
            pManager.AddTextParameter("Model File", "F", "Folder or file name for saved model (file name should end with .rtd)", GH_ParamAccess.item, "");
            pManager.AddGenericParameter("Result Queries", "Q", "Result Queries", GH_ParamAccess.list);
            // Template and save path are optional. A missing or empty path leaves the matching
            // path from the document settings in place.
            pManager[2].Optional = pManager[3].Optional = true;
            // Flatten collapses whatever tree of queries arrives into one branch, so one call to
            // SolveInstance receives every query in a single list.
            pManager[4].DataMapping = GH_DataMapping.Flatten;
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager) {
            // Tree access because solve fills one inner list per query, and convert maps that
            // nesting onto branches.
            pManager.AddGenericParameter("Results", "R", "Results", GH_ParamAccess.tree);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // mEnabled is cleared before the enable input is read, so a false or missing input
            // leaves it false. It is set true only after the input reads true.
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
                // Input values below are written onto this BakeOptions object, which is built from
                // the document's stored bake options.
                BakeOptions bakeOptions = new BakeOptions(settings.BakeOptions);
                bool input = true;
                // NewFile is overridden only when GetData yields a value; otherwise it keeps the
                // value from the settings.
                if (DA.GetData(1, ref input))
                    bakeOptions.NewFile = input;
                List<string> rtdModels = new List<string>(), rtdTemplates = new List<string>(), slbFiles = new List<string>(), slbModels = new List<string>();
                List<GH_ResultsExtract> resultReqs = new List<GH_ResultsExtract>();
                // An empty template string is skipped. The extension check lowercases first, so
                // "Model.RTD" passes, while "model.txt" throws into the catch below and is
                // reported as an error.
                if (DA.GetData(2, ref filePath) && !string.IsNullOrEmpty(filePath)) { 
                    if (!filePath.ToLower().EndsWith(".rtd"))
                        throw new Exception("XXX Template File extension should be .rtd");
                    bakeOptions.TemplatePath = filePath;
                }
                if (DA.GetData(3, ref path) && !string.IsNullOrEmpty(path)) { 
                    if (!path.ToLower().EndsWith(".rtd"))
                        throw new Exception("XXX Save File extension should be .rtd");
                    bakeOptions.DocumentPath = path;
                }

                // If no queries arrive, resultReqs stays empty and solve is still called with an
                // empty query list.
                DA.GetDataList(4, resultReqs);

                // ConvertAll unwraps each GH_ResultsExtract to its Value. solve writes extracted
                // results into output. ggSolveWithoutBake passes false as the first argument where
                // this passes true.
                result = ggGHUtil.solve(true, bakeOptions, resultReqs.ConvertAll(x=>x.Value), output);
            }
            catch (Exception ex)
            {
                // The exception text is appended to the message, and the method returns without
                // setting the output, so R carries no data for this run.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Error in conducting analysis or extracting result.  Please contact Sam for assistance " + ex.Message);
                return;
            }

            GH_Structure<IGH_Goo> results = new GH_Structure<IGH_Goo>();
            // Results are set only on the success path; convert builds the tree from the nested
            // lists filled by solve.
            DA.SetDataTree(0, GH_ResultsExtract.convert(output));
        }

        /// <summary>
        /// Write only delegates to the base class.
        /// </summary>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer) { return base.Write(writer); }

        /// <summary>
        /// Grasshopper identifies this component type in saved documents by this GUID, so it must
        /// stay unchanged and distinct from the GUIDs of the other solver classes.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("52f9976f-1dba-45dc-8fb3-21bef819aa6e"); } }
        protected override Bitmap Icon { get { return ggGH.mBeamAtt; } }
    }
    [Obsolete]
    public class ggSolveSS4_OBSOLETE : ggGHSolveBase
    {
        public ggSolveSS4_OBSOLETE()
            : base(ggGH.mPref + "Solver", "ggS", "This component will execute Structural Analysis solution process and query results. Advised to have only one solver component per model and manage result extraction using list access in Grasshopper.", ggGH.mGHCat, ggGH.mGHSubCat + "Solver")
        { }
        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
        protected override void RegisterInputParams(Grasshopper.Kernel.GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter("Enabled", "E", "Solver Enabled", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("New Model", "N", "New Model", GH_ParamAccess.item, true);
            pManager.AddTextParameter("Model File", "F", "Folder or file name for saved model (file name should end with .rtd)", GH_ParamAccess.item, "");
            pManager.AddGenericParameter("Result Queries", "Q", "Result Queries", GH_ParamAccess.list);
            // Index 3 is the query input here; it is flattened into one list as in ggSolve.
            pManager[3].DataMapping = GH_DataMapping.Flatten;
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager) {
            pManager.AddGenericParameter("Results", "R", "Results", GH_ParamAccess.tree);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            mEnabled = false;
            bool enabled = false;
            string path = "";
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
                bool input = true;
                if (DA.GetData(1, ref input))
                    bakeOptions.NewFile = input;
                List<string> rtdModels = new List<string>(), rtdTemplates = new List<string>(), slbFiles = new List<string>(), slbModels = new List<string>();
                List<GH_ResultsExtract> resultReqs = new List<GH_ResultsExtract>();
                // The return value of GetData is ignored; if no value arrives, path stays "" and
                // the empty check skips the save path.
                DA.GetData(2, ref path);
                if (!string.IsNullOrEmpty(path))
                {
                    // Lowercased comparison, so any casing of .rtd is accepted; another extension
                    // throws and is caught below.
                    if (!path.ToLower().EndsWith(".rtd"))
                        throw new Exception("XXX File extension should be .rtd");
                    bakeOptions.DocumentPath = path;
                }

                DA.GetDataList(3, resultReqs);

                // Same call as in ggSolve, with the queries unwrapped by ConvertAll.
                result = ggGHUtil.solve(true, bakeOptions, resultReqs.ConvertAll(x=>x.Value), output);
            }
            catch (Exception ex)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Error in conducting analysis or extracting result.  Please contact Sam for assistance " + ex.Message);
                return;
            }

            GH_Structure<IGH_Goo> results = new GH_Structure<IGH_Goo>();
            DA.SetDataTree(0, GH_ResultsExtract.convert(output));
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer) { return base.Write(writer); }

        public override Guid ComponentGuid { get { return new Guid("{5DB6C19A-7A99-4D27-BE15-646216B01F40}"); } }
        protected override Bitmap Icon { get { return ggGH.mBeamAtt; } }
    }

    [Obsolete]
    public class ggSolveSS3_OBSOLETE : ggGHSolveBase
    {
        public ggSolveSS3_OBSOLETE()
            : base(ggGH.mPref + "Solver", "ggS", "This component will execute Structural Analysis solution process and query results.  Advisable to have only one solver component per model and manage result extraction using list access in Grasshopper.", ggGH.mGHCat, ggGH.mGHSubCat + "Solver")
        { }
        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
        protected override void RegisterInputParams(Grasshopper.Kernel.GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter("Enabled", "E", "Solver Enabled", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("New Model", "N", "New Model", GH_ParamAccess.item, true);
            pManager.AddGenericParameter("Result Queries", "Q", "Result Queries", GH_ParamAccess.list);
            // Flatten is set on index 2, the query input, before the log input is added at index
            // 3.
            pManager[2].DataMapping = GH_DataMapping.Flatten;
            pManager.AddBooleanParameter("Log", "L", "Capture Log file", GH_ParamAccess.item, false);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager) {
            pManager.AddGenericParameter("Results", "R", "Results", GH_ParamAccess.tree);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // The enable flag is read through a GH_Boolean wrapper, and its Value decides whether
            // to run.
            GH_Boolean enabled = new GH_Boolean(false);
            List<List<object>> output = new List<List<object>>();
            string result = "";
            DA.GetData(0, ref enabled);
            // mEnabled is only ever assigned true in this method, after the flag reads true.
            if (!enabled.Value)
                return;
            mEnabled = true;
            try
            {
                ggGHSettingsDocObject settings = ggGHSettingsDocObject.EnsureSettings(OnPingDocument());
                BakeOptions bakeOptions = new BakeOptions(settings.BakeOptions);
                bool input = true;
                DA.GetData(1, ref input);
                List<string> rtdModels = new List<string>(), rtdTemplates = new List<string>(), slbFiles = new List<string>(), slbModels = new List<string>();
                List<GH_ResultsExtract> resultReqs = new List<GH_ResultsExtract>();
                DA.GetDataList(2, resultReqs);

                // The BakeOptions passed here carry the document settings with no input overrides
                // applied.
                result = ggGHUtil.solve(true, bakeOptions, resultReqs.ConvertAll(x=>x.Value), output);
            }
            catch (Exception ex)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Error in conducting analysis or extracting result.  Please contact Sam for assistance " + ex.Message);
                return;
            }

            GH_Structure<IGH_Goo> results = new GH_Structure<IGH_Goo>();
            DA.SetDataTree(0, GH_ResultsExtract.convert(output));
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer) { return base.Write(writer); }

        public override Guid ComponentGuid { get { return new Guid("{6464DB77-96BE-4c73-A1F6-E418C1B2B9E8}"); } }
        protected override Bitmap Icon { get { return ggGH.mBeamAtt; } }
    }

    [Obsolete]
    public class ggSolveSS2_OBSOLETE : ggGHSolveBase
    {
        public ggSolveSS2_OBSOLETE()
            : base(ggGH.mPref + "Solver", "ggS", "This component will execute Structural Analysis solution process and query results.  Advisable to have only one solver component per model and manage result extraction using list access in Grasshopper.", ggGH.mGHCat, ggGH.mGHSubCat + "Solver")
        { }
        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
        protected override void RegisterInputParams(Grasshopper.Kernel.GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter("New Model", "N", "New Model", GH_ParamAccess.item, true);
            pManager.AddGenericParameter("Result Queries", "Q", "Result Queries", GH_ParamAccess.list);
            pManager[1].DataMapping = GH_DataMapping.Flatten;
            // The log input is added after the query input, so it sits at index 2.
            pManager.AddBooleanParameter("Log", "L", "Capture Log file", GH_ParamAccess.item, false);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager) {
            pManager.AddGenericParameter("Results", "R", "Results", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Settings are read outside the try block, so an exception here is not turned into
            // this component's error message.
            ggGHSettingsDocObject settings = ggGHSettingsDocObject.EnsureSettings(OnPingDocument());
            BakeOptions bakeOptions = new BakeOptions(settings.BakeOptions);
            bool input = true;
            List<List<object>> output = new List<List<object>>();
            string result = "";
            try
            {
                // The new-model flag is input 0 in this component and overrides NewFile only when
                // a value is present.
                if (DA.GetData(0, ref input))
                    bakeOptions.NewFile = input;
                List<string> rtdModels = new List<string>(), rtdTemplates = new List<string>(), slbFiles = new List<string>(), slbModels = new List<string>();
                List<GH_ResultsExtract> resultReqs = new List<GH_ResultsExtract>();
                GH_Boolean results = null;
                DA.GetDataList(1, resultReqs);
                DA.GetData(2, ref results);
                // Unwraps each query by hand, which gives the same list that ConvertAll builds in
                // the other classes.
                List<ResultsExtract> resultsExtract = new List<ResultsExtract>(resultReqs.Count);
                for (int i = 0; i < resultReqs.Count; i++)
                    resultsExtract.Add(resultReqs[i].Value);

                result = ggGHUtil.solve(true, bakeOptions, resultsExtract, output);
            }
            catch (Exception ex)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Error in conducting analysis or extracting result.  Please contact Sam for assistance " + ex.Message);
                return;
            }

            GH_Structure<IGH_Goo> results2 = new GH_Structure<IGH_Goo>();
            DA.SetDataTree(0, GH_ResultsExtract.convert(output));
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer) { return base.Write(writer); }

        public override Guid ComponentGuid { get { return new Guid("{289d6926-8e7c-4b01-9e91-8d9d311b1422}"); } }
        protected override Bitmap Icon { get { return ggGH.mBeamAtt; } }

        /// <summary>
        /// This component has no Enabled input, and IsEnabled returns true in every case.
        /// </summary>
        internal override bool IsEnabled()
        {
            return true;
        }
    }
}
