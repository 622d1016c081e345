/*
 * Converts a source file to an IFC file when enabled and reports the path of the generated file.
 * SolveInstance does nothing unless the Enabled input reads true and a source path is supplied. It
 * then picks the IFC model view from the IFC4 flag, packs the merge and analysis flags into
 * conversion options and hands everything to ggGHUtil.ExportToIFC. Any exception is caught and
 * shown as an error message on the component.
 */
using Grasshopper.Kernel;
using Grasshopper.GUI.Canvas.Interaction;
using Grasshopper.GUI.Canvas;
using System;
using System.Linq;
using Rhino.Geometry;
using ZenviNia.Structure;
using GH = Grasshopper.Instances;
using Grasshopper.GUI;

namespace ZenviNia.GH.Structure
{
    public class ggConvertToIfc : ggGHSolveBase
    {   protected override System.Drawing.Bitmap Icon { get { return ZenviNia.Properties.Resources.logo_ifc24x24; } }
      public override GH_Exposure Exposure { get { return GH_Exposure.tertiary | GH_Exposure.obscure; } }
       /// <summary>
       /// Setting Hidden to true turns off the component's viewport preview.
       /// </summary>
       public ggConvertToIfc() : base(ggGH.mPref + "ConvertToIfc", "ggCTI", "Convert from nominated file path to Ifc", ggGH.mGHCat, ggGH.mGHSubCat) {Hidden = true;}
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter("Enabled", "E", "Enabled", GH_ParamAccess.item, false);
            pManager.AddTextParameter("Source", "S", "Source file path (.rtd)", GH_ParamAccess.item);
            pManager.AddBooleanParameter("IFC4", "R", "IFC4 schema", GH_ParamAccess.item, true);
            pManager.AddTextParameter("Path", "P", "FilePath", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Analysis", "A", "Include Structural Analysis definition", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Merge", "M", "Merge adjacent linear elements into a common physical.  Element end releases (such as torsion) will prevent merge", GH_ParamAccess.item, true);
            // Enabled and Path are optional; Enabled defaults to false, so the export stays off
            // until it is set.
            pManager[0].Optional = pManager[3].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Path", "P", "Path file to generated IFC file", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
         // The whole solve runs inside one try block, so a failure while reading inputs or during
         // the export becomes a component error instead of propagating to Grasshopper.
         try{
            bool enabled = false;
            // Both conditions must hold: GetData must succeed and the value must be true, so a
            // missing or false input skips the export and leaves the output empty.
            if(DA.GetData(0, ref enabled) && enabled)
            {   string source = "";
                if (DA.GetData(1, ref source))
                {   mEnabled = true;
                    bool IFC4 = true;
                    DA.GetData(2, ref IFC4);
                    string path = "", fileName = OnPingDocument().FilePath;
                    DA.GetData(3, ref path);
                    bool doAnalysis = true, merge = true;
                    DA.GetData(4, ref doAnalysis);
                    DA.GetData(5, ref merge);
                    ZenviNia.Ifc.ModelView mv = IFC4 ? ZenviNia.Ifc.ModelView.DesignTransfer : ZenviNia.Ifc.ModelView.CoordinationView_V2;
                    StructureAnalysisModel.ConvertToIfcOptions options = new StructureAnalysisModel.ConvertToIfcOptions();
                    options.MergeAdjacentCurveElements = merge;
                    options.GenerateStructureAnalysis = doAnalysis;
                    // The path returned by the export, not the Path input, is what goes to the
                    // output.
                    string outputPath = ggGHUtil.ExportToIFC(mv, source, path, options);
                    DA.SetData(0, outputPath);
                }
            }
        }catch(Exception e) {AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "ggIFC" + e.Message + e.StackTrace); }
        }
       public override Guid ComponentGuid { get { return new Guid("7bfd4f3f-ea4a-48db-980b-494558d37fbb"); } }
    }
}
