/*
 * Grasshopper components that export the model to an IFC file when their Enabled input is true,
 * using a boolean input to choose between the IFC4 and IFC2x3 design transfer views. Each solve
 * reads its inputs by index, builds ConvertToIfcOptions and calls ggGHUtil.ExportToIFC. The path
 * is sent to the output only when the export reports success, and any exception becomes an error
 * message on the component. The obsolete variant has a separate GUID and fewer inputs, and
 * resolves the path with filePathWithGhDefault before exporting.
 */
using System;

using Grasshopper.Kernel;
namespace ZenviNia.GH
{
  /// <summary>
  /// Current variant, which adds analysis and merge switches to the obsolete variant's inputs.
  /// </summary>
  public class ggStreamBakeIfc : ggGHSolveBase
  {

    protected override System.Drawing.Bitmap Icon
    {
      get { return ZenviNia.Properties.Resources.logo_ifc24x24; }
    }
    public ggStreamBakeIfc()
      : base(ggGH.mPref + "StreamBakeToIfc", "ggSBI", "Stream Bake Ifc", ggGH.mGHCat, ggGH.mGHSubCat)
    {
      // Hidden turns off the component's viewport preview; panel visibility is set by Exposure.
      Hidden = true;
    }
    public override GH_Exposure Exposure
    {
      get { return Grasshopper.Kernel.GH_Exposure.quarternary | Grasshopper.Kernel.GH_Exposure.obscure; }
    }

    /// <summary>
    /// SolveInstance reads inputs by index, so the order is fixed: Enabled, IFC4, Path, Analysis,
    /// Merge. Enabled and Path are optional, and the booleans have defaults.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddBooleanParameter("Enabled", "E", "Enabled", GH_ParamAccess.item, false);
      pManager.AddBooleanParameter("IFC4", "R", "IFC4 schema", GH_ParamAccess.item, true);
      pManager.AddTextParameter("Path", "P", "FilePath", GH_ParamAccess.item);
      pManager.AddBooleanParameter("Analysis", "A", "Include Structural Analysis definition", GH_ParamAccess.item, true);
      pManager.AddBooleanParameter("Merge", "M", "Merge adjacent linear elements into a common physical.  Element end releases (such as torsion) will prevent merge", GH_ParamAccess.item, true);
      pManager[0].Optional = pManager[2].Optional = true;
    }
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddTextParameter("Path", "P", "Path file to generated IFC file", GH_ParamAccess.item);
    }

    /// <summary>
    /// Nothing is exported or output unless Enabled is supplied and true. Unlike the obsolete
    /// variant, the path string reaches ExportToIFC exactly as given, possibly empty.
    /// </summary>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      try
      {
        bool bEnabled = false;
        bool bIfc4 = true;
        bool ifcAnalysis = true;
        bool bMerge = true;
        if (DA.GetData(0, ref bEnabled) && bEnabled)
        {
          mEnabled = true;
          DA.GetData(1, ref bIfc4);
          string str = "";
          string model = OnPingDocument().FilePath;
          DA.GetData(2, ref str);
          DA.GetData(3, ref ifcAnalysis);
          DA.GetData(4, ref bMerge);
          ZenviNia.Ifc.ModelView db = bIfc4 ? ZenviNia.Ifc.ModelView.Ifc4DesignTransferView : ZenviNia.Ifc.ModelView.DesignTransferView;
          ZenviNia.Structure.StructureAnalysisModel.ConvertToIfcOptions options = new ZenviNia.Structure.StructureAnalysisModel.ConvertToIfcOptions() { MergeAdjacentCurveElements = bMerge, GenerateStructureAnalysis = ifcAnalysis };
          // The output is set only on success, so a failed export leaves Path without data.
          if (ggGHUtil.ExportToIFC(db, str, options))
            DA.SetData(0, str);
        }
      }
      catch (System.Exception ex)
      {
        // The message and stack trace follow the ggIFC prefix with no separator between them.
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "ggIFC" + ex.Message + ex.StackTrace);
      }
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("c42321a7-f221-46e5-89fa-c4b1c43c4293"); }
    }
  }
  /// <summary>
  /// Has hidden exposure and its own GUID, only three inputs, and default export options.
  /// </summary>
  public class ggStreamBakeIfc_OBSOLETE : ggGHSolveBase
  {

    protected override System.Drawing.Bitmap Icon
    {
      get { return ZenviNia.Properties.Resources.logo_ifc24x24; }
    }
    public ggStreamBakeIfc_OBSOLETE()
      : base(ggGH.mPref + "StreamBakeToIfc", "ggSBI", "Stream Bake Ifc", ggGH.mGHCat, ggGH.mGHSubCat)
    {
      Hidden = true;
    }
    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.hidden; }
    }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddBooleanParameter("Enabled", "E", "Enabled", GH_ParamAccess.item, false);
      pManager.AddBooleanParameter("IFC4", "R", "IFC4 schema", GH_ParamAccess.item, true);
      pManager.AddTextParameter("Path", "P", "FilePath", GH_ParamAccess.item);
      pManager[0].Optional = pManager[2].Optional = true;
    }
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddTextParameter("Path", "P", "Path file to written file", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      try
      {
        bool bEnabled = false;
        bool bIfc4 = true;
        if (DA.GetData(0, ref bEnabled) && bEnabled)
        {
          mEnabled = true;
          DA.GetData(1, ref bIfc4);
          string str = "";
          string model = OnPingDocument().FilePath;
          DA.GetData(2, ref str);
          // The path is first passed to filePathWithGhDefault with the document and the .ifc
          // extension, which the current variant does not do.
          str = ggGHBasic.filePathWithGhDefault(str, OnPingDocument(), ".ifc", false);
          ZenviNia.Structure.StructureAnalysisModel.ConvertToIfcOptions options = new ZenviNia.Structure.StructureAnalysisModel.ConvertToIfcOptions() { };
          ZenviNia.Ifc.ModelView db = bIfc4 ? ZenviNia.Ifc.ModelView.Ifc4DesignTransferView : ZenviNia.Ifc.ModelView.DesignTransferView;
          if (ggGHUtil.ExportToIFC(db, str, options))
            DA.SetData(0, str);
        }
      }
      catch (System.Exception ex)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "ggIFC" + ex.Message + ex.StackTrace);
      }
    }
    public override Guid ComponentGuid
    {
      get { return new Guid("{765AC5BA-47D4-41A0-86B6-2249857DE69E}"); }
    }
  }
}
