/*
 * Declares a hidden Grasshopper component in the Karamba tab's Export group, with Enabled, Model
 * and Independent inputs and a Log output. Its context menu exports the Karamba model held in
 * mKarambaModel to an IFC file. The export first checks the Karamba installation through
 * ggKarambaDetect, then converts the model with ggKaramba.exportKaramba and writes the resulting
 * database.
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
  public class ggGHExportKarambaSSRobot:ggGHSolveBase {
    internal IGH_GeometricGoo mKarambaModel = null;
    public ggGHExportKarambaSSRobot()
      : base("ggKarambaRobot", "ggKarambaRobot", "Export Karamba model to Autodesk Robot", "Karamba", "Export") {
      this.Hidden = true;
    }
    public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
    
    protected override void RegisterInputParams(GH_InputParamManager pManager) {
      pManager.AddBooleanParameter("Enabled", "E", "Enabled", GH_ParamAccess.item, false);
      pManager.AddGenericParameter("Model", "M", "Karamaba Model", GH_ParamAccess.item);
      pManager.AddBooleanParameter("Independent", "I", "Model independent from other ZenviNia components", GH_ParamAccess.item, true);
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
    /// The export stops with an error in two cases: CheckKaramba returns a non-empty log (it clears
    /// the log only for a supported Karamba version), or no model is held yet. IFC4 is chosen for
    /// every version other than IFC2x3, so the IFC4 menu entry sets it true. A null database from
    /// the conversion means nothing is written.
    /// </summary>
    private void ExportToIFC(Ifc.ReleaseVersion version) {
      string strLog = "";
      KarambaReference @ref = ggKarambaDetect.CheckKaramba(ref strLog);
      if (!string.IsNullOrEmpty(strLog)) {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, strLog);
        return;
      } else if (mKarambaModel == null) {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Can't detect Karamba Model");
        return;
      }
      ExportOptions options = new ExportOptions();
      options.IFC4 = (version != Ifc.ReleaseVersion.IFC2x3);
      Ifc.DatabaseIfc db = ggKaramba.exportKaramba(mKarambaModel, options);
      if (db != null)
        db.WriteFile();
    }
    public override Guid ComponentGuid { get { return new Guid("{A7107E0A-E2FC-43A0-860F-C8AC31DF7C11}"); } }
    protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.robot_101; } }
  }
}
