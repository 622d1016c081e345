using Grasshopper.Kernel;
using ZenviNia.Structure;
using Ifc = ZenviNia.Ifc;

namespace ZenviNia {
  public partial class ggGHExportKaramba {
    // Same steps as ggGHExportKarambaSSRobot: Karamba must be detected and a model set before the export.
    private void ExportToIFC(Ifc.ReleaseVersion version) {
      string strLog = "";
      ggKarambaDetect.CheckKaramba(ref strLog);
      if (!string.IsNullOrEmpty(strLog)) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, strLog); return; }
      if (mKarambaModel == null) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Can't detect Karamba Model"); return; }
      Ifc.DatabaseIfc db = ggKaramba.exportKaramba(mKarambaModel, new ExportOptions() { IFC4 = version != Ifc.ReleaseVersion.IFC2x3 });
      if (db != null)
        db.WriteFile();
    }
  }
}
