/*
 * Two Grasshopper components load an IFC file from a path into a DatabaseIfc and pass it, with
 * structural conversion options, to ggGHUtil.BakeFromIFC, then report the outcome on a single Log
 * output. The current component runs when ButtonActivate reports a press or the Enabled input is
 * true, takes optional options from the Options input, and resolves the output path through a
 * helper when ComBake is false. The obsolete component runs only on a true Enabled input, builds
 * default options from the database scale on every run, and derives a ".rtd" path itself.
 * Exceptions in either become error messages on the component.
 */
using Grasshopper.Kernel;
using System;
using System.Windows.Forms;
using Rhino.Geometry;
using Grasshopper.GUI.Canvas;
using ZenviNia.Ifc;
using System.IO;
using ZenviNia.Structure;

namespace ZenviNia.GH
{
    public class ggConvertFromIfc : ggGHButtonComponentSolveBase
    {
        public override Guid ComponentGuid { get { return new Guid("DB3DC611-CFA4-4634-87A1-F413AEC4F104"); } }
        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.logo_ifc24x24; } }
        public ggConvertFromIfc() : base(ggGH.mPref + "ConvertFromIfc", "ggCFI", "Convert From Ifc", ggGH.mGHCat, ggGH.mGHSubCat)
        {
            // New instances start with their geometry preview switched off.
            Hidden = true;
        }
        public override GH_Exposure Exposure { get { return Grasshopper.Kernel.GH_Exposure.primary | Grasshopper.Kernel.GH_Exposure.obscure; } }
        public override string getButtonText() { return "Convert"; }
        public override string getButtonTextTwo() { return ""; }
        /// <summary>
        /// SolveInstance reads inputs by index (0 Enabled, 1 Ifc, 2 Options, 3 ComBake, 4 Path), so
        /// this registration order must stay in step with it.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter("Enabled", "E", "Enabled", GH_ParamAccess.item, false);
            pManager.AddTextParameter("Ifc", "I", "Path to Ifc File", GH_ParamAccess.item);
            pManager.AddGenericParameter("Options", "O", "Structural Detection Options", GH_ParamAccess.item);
            // When Options is not connected, the defaults built from the loaded file's scale are
            // used.
            pManager[2].Optional = true;
            pManager.AddBooleanParameter("ComBake", "C", "Combake", GH_ParamAccess.item, true);
            pManager.AddTextParameter("Path", "P", "FilePath if writing to file", GH_ParamAccess.item);
            // An empty Path is still passed through filePathWithGhDefault when ComBake is false.
            pManager[4].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Log", "L", "Log", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // bCombake starts false, but input 3 has a default of true, so GetData normally
            // overwrites it.
            bool bEnabled = false, bCombake = false;
            // A true Enabled input sets mEnabled; a false or missing value leaves mEnabled
            // unchanged.
            if (DA.GetData(0, ref bEnabled) && bEnabled)
                mEnabled = true;
            // A conversion starts on either a button press or a true Enabled input; otherwise the
            // only visible effect is the "Disabled" message.
            if (ButtonActivate() || bEnabled)
            {
                try
                {
                    // Clears a "Disabled" message left by an earlier solve.
                    Message = "";
                    string sIFC = "", sPath = "", sLog = "", sFilePath = OnPingDocument().FilePath;
                    // Without an IFC path nothing is converted and the Log output stays unset.
                    if (DA.GetData(1, ref sIFC))
                    {
                        // The file is loaded before the other inputs are read because the default
                        // options need its ScaleSI value.
                        DatabaseIfc db = new DatabaseIfc(sIFC);
                        Ifc.IfcStructuralAnalysisModel.ConvertFromIfcOptions options = new Ifc.IfcStructuralAnalysisModel.ConvertFromIfcOptions(db.ScaleSI) { AnalysisMembersOnly = false };
                        Structure.GH_ConvertFromIfcOptions ghOptions = null;
                        // Connected options replace the defaults completely, including their scale
                        // factor.
                        if (DA.GetData(2, ref ghOptions))
                            options = ghOptions.Value;
                        DA.GetData(3, ref bCombake);
                        DA.GetData(4, ref sPath);
                        // When ComBake is false the result is written to a file, so the path is
                        // resolved against the Grasshopper document with the plugin's text
                        // extension.
                        if (!bCombake)
                        {
                            sPath = ggGHBasic.filePathWithGhDefault(sPath, OnPingDocument(), ggPluginBasic.mExtText, true);
                        }
                        bool b = ggGHUtil.BakeFromIFC(db, true, sPath, options, ref sLog);
                        // The run counts as a success only if BakeFromIFC returns true and leaves
                        // sLog empty; any log text is output instead. For example, with ComBake
                        // false and sPath "model.txt", the Log reads "Succeeded File written to :
                        // model.txt".
                        if (b && string.IsNullOrEmpty(sLog))
                            DA.SetData(0, "Succeeded" + (bCombake ? "" : string.IsNullOrEmpty(sPath) ? "" : " File written to : " + sPath));
                        else
                            DA.SetData(0, sLog);
                    }
                }
                catch (Exception ex) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "ggIFC" + ex.Message + ex.StackTrace); }
            }
            else
                Message = "Disabled";
        }
    }
    public class ggConvertIfc_OBSOLETE : ggGHSolveBase
    {
        public override Guid ComponentGuid { get { return new Guid("{C9ADD6E0-D9AF-47B1-9484-76DA8166533F}"); } }
        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.logo_ifc24x24; } }
        /// <summary>
        /// This constructor registers the component under the "Att" subcategory, and its Exposure
        /// hides it from the toolbar.
        /// </summary>
        public ggConvertIfc_OBSOLETE() : base(ggGH.mPref + "Convert Ifc", "ggSBI", "Convert Ifc", ggGH.mGHCat, ggGH.mGHSubCat + "Att")
        {
            Hidden = true;
        }
        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter("Enabled", "E", "Enabled", GH_ParamAccess.item, false);
            pManager.AddTextParameter("Ifc", "I", "Path to Ifc File", GH_ParamAccess.item);
            pManager.AddBooleanParameter("ComBake", "C", "Combake", GH_ParamAccess.item, true);
            pManager.AddTextParameter("Path", "P", "FilePath if writing to file", GH_ParamAccess.item);
            // Enabled and Path are optional here, and ComBake and Path sit at indices 2 and 3
            // because this component has no Options input.
            pManager[0].Optional = pManager[3].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Log", "L", "Log", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            try
            {
                bool bEnabled = false, bCombake = false;
                // This component has no button, so only a true Enabled input triggers a run.
                if (DA.GetData(0, ref bEnabled) && bEnabled)
                {
                    mEnabled = true;
                    Message = "";
                    string sIFC = "", sPath = "", sLog = "", sFilePath = OnPingDocument().FilePath;
                    if (DA.GetData(1, ref sIFC))
                    {
                        DatabaseIfc db = new DatabaseIfc(sIFC);
                        DA.GetData(2, ref bCombake);
                        DA.GetData(3, ref sPath);
                        // For a document saved as "frame.gh", the default becomes "frame.rtd" in
                        // the same folder. An unsaved document throws, and the catch below reports
                        // the exception.
                        if (!bCombake && string.IsNullOrEmpty(sPath))
                        {
                            if (string.IsNullOrEmpty(sFilePath))
                                throw (new Exception("GH Document not saved, please do so or define file path"));
                            sPath = Path.Combine(System.IO.Path.GetDirectoryName(sFilePath), System.IO.Path.GetFileNameWithoutExtension(sFilePath) + ".rtd");
                        }
                        // A path without an extension, such as "out", becomes "out.rtd".
                        if (!Path.HasExtension(sPath))
                            sPath = sPath + ".rtd";
                        bool b = ggGHUtil.BakeFromIFC(db, true, sPath, new Ifc.IfcStructuralAnalysisModel.ConvertFromIfcOptions(db.ScaleSI), ref sLog);
                        if (b && string.IsNullOrEmpty(sLog))
                            DA.SetData(0, "Succeeded" + (bCombake ? "" : (" File written to : " + sPath)));
                        else
                            DA.SetData(0, sLog);
                    }
                }
                else
                    Message = "Disabled";
            }
            catch (Exception ex) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "ggIFC" + ex.Message + ex.StackTrace); }
        }
    }
}
