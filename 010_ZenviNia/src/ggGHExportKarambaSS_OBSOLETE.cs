/*
 * Declares a hidden Grasshopper component in the Karamba tab's Export group with Enabled and Model
 * inputs and a Log output. Unlike the other export components, it derives directly from
 * GH_Component and adds no menu entries.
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
  public class ggGHExportKarambaSS_OBSOLETE:GH_Component {
    public ggGHExportKarambaSS_OBSOLETE()
      : base("ggKarambaRobot", "ggKarambaRobot", "Export Karamba model to Autodesk Robot","Karamba","Export") {
      this.Hidden = true;
    }
    public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
    
    protected override void RegisterInputParams(GH_InputParamManager pManager) {
      // The Enabled input defaults to false when nothing is connected.
      pManager.AddBooleanParameter("Enabled", "E", "Enabled", GH_ParamAccess.item, false);
      pManager.AddGenericParameter("Model", "M", "Karamaba Model", GH_ParamAccess.item);
    }
    protected override void RegisterOutputParams(GH_OutputParamManager pManager) {
      pManager.AddTextParameter("Log", "L", "Log", GH_ParamAccess.item);
    }

    /// <summary>
    /// Its fixed id keeps it separate from the other export components in saved definitions.
    /// </summary>
    public override Guid ComponentGuid { get { return new Guid("{F38E65FE-4B75-4A45-84BA-693B88A8DC39}"); } }
    protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.robot_101; } }
  }
}
