/*
 * Exports this component's Karamba model to IFC through ggGHExportKaramba's checked steps.
 */
using Ifc = ZenviNia.Ifc;

namespace ZenviNia {
  public partial class ggGHExportKarambaSS2_OBSOLETE {
    private void ExportToIFC(Ifc.ReleaseVersion version) { ggGHExportKaramba.ExportToIFC(this, mKarambaModel, version); }
  }
}
