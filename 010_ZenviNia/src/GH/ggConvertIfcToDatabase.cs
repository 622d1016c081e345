/*
 * Grasshopper component that converts an IFC file into the plugin's model database when its button
 * is pressed or its Enabled input is true. It opens the file as a DatabaseIfc, builds conversion
 * options from either the file's SI scale or the supplied Options input, and passes them to
 * ggGHUtil.ConvertFromIFC. The Log output gets "Succeeded" or the returned error text. The
 * Database Insert choice is kept in a field so that ClearData can later reset the database and
 * re-run the document.
 */
using System;

using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;
using GH_IO.Serialization;
using Rhino.Collections;
using ZenviNia.Ifc;

namespace ZenviNia.GH
{
    public class ggConvertIfcToDatabase : ggGHButtonComponentSolveBase
    {
        protected override System.Drawing.Bitmap Icon { get { return ZenviNia.Properties.Resources.logo_ifc24x24; } }
        /// <summary>
        /// Shared by SolveInstance and ClearData. It is set from the Database Insert input and
        /// tells ClearData whether the database was appended to and so needs resetting.
        /// </summary>
        private bool mAppendDatabase = false;
        public ggConvertIfcToDatabase()
          : base(ggGH.mPref + "ConvertIfcToDatabase", "ggSBI", "Convert Ifc File to a " + ggGH.mApplication + " Database. Use a model decompose component to view the contents of the Model Database.", ggGH.mGHCat, ggGH.mGHSubCat)
        {
            Hidden = true;
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.primary | GH_Exposure.obscure;
            }
        }

        public override string getButtonText()
        { return "Convert From IFC"; }
        public override string getButtonTextTwo() { return ""; }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter("Enabled", "E", "Enabled", GH_ParamAccess.item, false);
            pManager.AddTextParameter("Ifc", "I", "Path to Ifc File", GH_ParamAccess.item);
            pManager.AddGenericParameter("Options", "O", "Structural Detection Options", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Database Insert", "I", "Insert Data into Grasshopper Plugin Database, else used for reference", GH_ParamAccess.item, true);
            // Only Options is optional. Enabled and Database Insert fall back to their defaults,
            // and the Ifc path has no default.
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Log", "L", "Log", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            bool activate = false;
            // The return value is ignored, so activate stays false when the input can't be read.
            DA.GetData<bool>(0, ref activate);
            if (ButtonActivate() || activate)
            {
                mEnabled = true;
                try
                {
                    Message = "";
                    string path = "", errorMessage = "";
                    string ggdbPath = OnPingDocument().FilePath;
                    if (DA.GetData<string>(1, ref path))
                    {
                        DatabaseIfc ifcDB = new DatabaseIfc(path);
                        // These defaults use the file's ScaleSI and include non-analysis members.
                        // A supplied Options value replaces them entirely, scale included.
                        IfcStructuralAnalysisModel.ConvertFromIfcOptions option = new IfcStructuralAnalysisModel.ConvertFromIfcOptions(ifcDB.ScaleSI) { AnalysisMembersOnly = false };
                        Structure.GH_ConvertFromIfcOptions gh = null;
                        if (DA.GetData<Structure.GH_ConvertFromIfcOptions>(2, ref gh))
                            option = gh.Value;
                        // If this read fails, the field keeps its value from an earlier solve.
                        DA.GetData<bool>(3, ref mAppendDatabase);
                        // On failure, errorMessage is filled through the ref parameter and written
                        // to Log in place of "Succeeded".
                        if (ggGHUtil.ConvertFromIFC(ifcDB, mAppendDatabase, option, ref errorMessage))
                            DA.SetData(0, "Succeeded");
                        else DA.SetData(0, errorMessage);
                    }
                }
                catch (Exception ex) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "ggIFC" + ex.Message + ex.StackTrace); }
            }
            else Message = "Disabled";
        }
        public override void ClearData()
        {
            if (mAppendDatabase)
            {
                // The flag is cleared before resetting. NewSolution(true) expires the document,
                // which can call ClearData again, and a cleared flag stops the reset from
                // repeating.
                mAppendDatabase = false;
                ggGHUtil.resetDatabase();
                GH_Document doc = OnPingDocument();
                if (doc != null)
                    doc.NewSolution(true);
            }
            base.ClearData();
        }
        public override System.Guid ComponentGuid
        {
            // Grasshopper identifies saved instances of this component by this fixed GUID, so
            // changing it stops existing documents from loading it.
            get { return new Guid("{56439B31-3B0C-43CD-989C-9104E73EA2AA}"); }
        }
    }
}
