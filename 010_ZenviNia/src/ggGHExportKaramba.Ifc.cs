using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using ZenviNia.Structure;
using Ifc = ZenviNia.Ifc;

namespace ZenviNia {
  public partial class ggGHExportKaramba {
    // Enabled: the model given (kept for the IFC menu) goes to IFC and, behind the licence check, to a ZenviNia model baked to Robot.
    protected override void SolveInstance(IGH_DataAccess DA) {
      bool enabled = false, independent = true, finiteElements = true;
      string log = "";
      if (!DA.GetData(0, ref enabled) || !enabled) { Message = "Disabled"; return; }
      mEnabled = true; Message = "";
      if (!DA.GetData(1, ref mKarambaModel)) return;
      ggKarambaDetect.CheckKaramba(ref log);
      DA.GetData(2, ref independent); DA.GetData(3, ref finiteElements);
      if (string.IsNullOrEmpty(log) && ggKaramba.exportFromKaramba(mKarambaModel, independent, finiteElements, ref log) && string.IsNullOrEmpty(log)) log = "Succeeded";
      DA.SetData(0, log);
    }
    private void ExportToIFC(Ifc.ReleaseVersion version) { ExportToIFC(this, mKarambaModel, version); }
    // Same steps as ggGHExportKarambaSSRobot: Karamba must be detected and a model set before the export.
    internal static void ExportToIFC(GH_ActiveObject owner, IGH_GeometricGoo karambaModel, Ifc.ReleaseVersion version) {
      string strLog = "";
      ggKarambaDetect.CheckKaramba(ref strLog);
      if (!string.IsNullOrEmpty(strLog)) { owner.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, strLog); return; }
      if (karambaModel == null) { owner.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Can't detect Karamba Model"); return; }
      Ifc.DatabaseIfc db = ggKaramba.exportKaramba(karambaModel, new ExportOptions() { IFC4 = version != Ifc.ReleaseVersion.IFC2x3 });
      if (db != null)
        db.WriteFile();
    }
  }
}
