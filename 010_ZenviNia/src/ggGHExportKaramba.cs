/*
 * Declares a hidden Grasshopper component under the Karamba subcategory. It takes an Enabled flag,
 * a model, an Independent flag, a finite-element flag and an optional list of material-mapping
 * lines, and it outputs Log text. Its context menu adds two IFC export entries that pass the
 * chosen release version to an ExportToIFC overload taking an Ifc.ReleaseVersion.
 */
using System;
using System.Windows.Forms;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Attributes;
using Ifc = ZenviNia.Ifc;
using ZenviNia.GH;
using ZenviNia.Structure;
using Grasshopper.Kernel.Types;

namespace ZenviNia {
  public partial class ggGHExportKaramba:ggGHSolveBase {
    /// <summary>
    /// Holds the model the IFC export works from; it starts null.
    /// </summary>
    internal IGH_GeometricGoo mKarambaModel = null;
    public ggGHExportKaramba()
      : base("ggKarambaRobot", "ggKarambaRobot", "Export Karamba model to Autodesk Robot", ggGH.mGHCat, ggKarambaDetect.subcategory) {
      this.Hidden = true;
    }
    public override GH_Exposure Exposure { get { return GH_Exposure.primary; } }
    
    protected override void RegisterInputParams(GH_InputParamManager pManager) {
      pManager.AddBooleanParameter("Enabled", "E", "Enabled", GH_ParamAccess.item, false);
      pManager.AddGenericParameter("Model", "M", "Karamaba Model", GH_ParamAccess.item);
      pManager.AddBooleanParameter("Independent", "I", "Model independent from other ZenviNia components", GH_ParamAccess.item, true);
      pManager.AddBooleanParameter("FiniteElems", "F", "Include Finite Elements", GH_ParamAccess.item, true);
      pManager.AddTextParameter("Material Mapping", "M", "Material Mapping with ; delimiter each line", GH_ParamAccess.list);
      // Index 4 is the fifth input, Material Mapping, so the component can solve with nothing
      // connected there.
      pManager[4].Optional = true;
    }
    protected override void RegisterOutputParams(GH_OutputParamManager pManager) {
      pManager.AddTextParameter("Log", "L", "Log", GH_ParamAccess.item);
    }

    public override void AppendAdditionalMenuItems(ToolStripDropDown menu) {
      base.AppendAdditionalMenuItems(menu);
      Menu_AppendSeparator(menu);
      Menu_AppendItem(menu, "Export to IFC4", ExportToIFC4);
      Menu_AppendItem(menu, "Export to IFC2x3", ExportToIFC);
    }
    private void ExportToIFC4(object sender, EventArgs e) { ExportToIFC(Ifc.ReleaseVersion.IFC4); }
    private void ExportToIFC(object sender, EventArgs e) { ExportToIFC(Ifc.ReleaseVersion.IFC2x3); }
    /// <summary>
    /// Grasshopper stores this id in saved definitions to find the component again, so it must stay
    /// fixed.
    /// </summary>
    public override Guid ComponentGuid { get { return new Guid("{DA78D794-2E10-4713-A88F-CB9F6117AD4F}"); } }
    protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.robot_101; } }
  }
}
