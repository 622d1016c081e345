/*
 * Declares a Grasshopper component under the Karamba subcategory with the same Enabled, Model,
 * Independent and FiniteElems inputs and Log output as ggGHExportKaramba, but with no
 * material-mapping input. Its hidden exposure keeps it off the toolbar. Its menu entries send IFC4
 * or IFC2x3 to an ExportToIFC overload taking the release version.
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
  public partial class ggGHExportKarambaSS2_OBSOLETE:ggGHSolveBase {
    internal IGH_GeometricGoo mKarambaModel = null;
    public ggGHExportKarambaSS2_OBSOLETE()
      : base("ggKarambaRobot", "ggKarambaRobot", "Export Karamba model to Autodesk Robot", ggGH.mGHCat, ggKarambaDetect.subcategory) {
      this.Hidden = true;
    }
    public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
    
    protected override void RegisterInputParams(GH_InputParamManager pManager) {
      pManager.AddBooleanParameter("Enabled", "E", "Enabled", GH_ParamAccess.item, false);
      pManager.AddGenericParameter("Model", "M", "Karamaba Model", GH_ParamAccess.item);
      pManager.AddBooleanParameter("Independent", "I", "Model independent from other ZenviNia components", GH_ParamAccess.item, true);
      pManager.AddBooleanParameter("FiniteElems", "F", "Include Finite Elements", GH_ParamAccess.item, true);
    }
    protected override void RegisterOutputParams(GH_OutputParamManager pManager) {
      pManager.AddTextParameter("Log", "L", "Log", GH_ParamAccess.item);
    }

    /// <summary>
    /// Keeps the base menu items, then adds a separator and the two export entries.
    /// </summary>
    public override void AppendAdditionalMenuItems(ToolStripDropDown menu) {
      base.AppendAdditionalMenuItems(menu);
      Menu_AppendSeparator(menu);
      Menu_AppendItem(menu, "Export to IFC4", ExportToIFC4);
      Menu_AppendItem(menu, "Export to IFC2x3", ExportToIFC);
    }
    private void ExportToIFC4(object sender, EventArgs e) { ExportToIFC(Ifc.ReleaseVersion.IFC4); }
    private void ExportToIFC(object sender, EventArgs e) { ExportToIFC(Ifc.ReleaseVersion.IFC2x3); }
    /// <summary>
    /// This id differs from those of the other export components, so saved definitions resolve each
    /// one separately.
    /// </summary>
    public override Guid ComponentGuid { get { return new Guid("{0D4B7BBB-541B-4232-AD3D-493DEB92BA7D}"); } }
    protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.robot_101; } }
  }
}
