/*
 * Declares a hidden component that, when enabled, checks the Karamba installation and exports the
 * active model to IFC with the Ifc4DesignTransfer view. It then turns the first structural
 * analysis model found into Karamba data. Points, elements, supports, loads, sections, materials
 * and joints go out on seven list outputs in that order.
 */
using System;
using System.Linq;
using Rhino;


using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Attributes;
using ggic = ZenviNia.Structure;
using Ifc = ZenviNia.Ifc;
using ZenviNia.GH;

namespace ZenviNia {

  public class ggGHImportKaramba:ggGHSolveBase {
    public ggGHImportKaramba()
      : base("ggRobottoKaramba", "ggRobottoKaramba", "Import Robot model into Karamba", ggGH.mGHCat, ggGH.mGHSubCat) {
      this.Hidden = true;
    }
    public override GH_Exposure Exposure { get { return GH_Exposure.secondary; } }

    protected override void RegisterInputParams(GH_InputParamManager pManager) {
      // No default is given, so with nothing connected GetData fails and SolveInstance shows
      // Disabled.
      pManager.AddBooleanParameter("Enabled", "E", "Enabled", GH_ParamAccess.item);
    }
    protected override void RegisterOutputParams(GH_OutputParamManager pManager) {
      pManager.AddPointParameter("Points", "P", "Points", GH_ParamAccess.list);
      pManager.AddGenericParameter("Elements", "E", "Elements", GH_ParamAccess.list);
      pManager.AddGenericParameter("Supports", "S", "Supports", GH_ParamAccess.list);
      pManager.AddGenericParameter("Loads", "L", "Loads", GH_ParamAccess.list);
      pManager.AddGenericParameter("Sections", "S", "Sections", GH_ParamAccess.list);
      pManager.AddGenericParameter("Materials", "M", "Materials", GH_ParamAccess.list);
      pManager.AddGenericParameter("Joints", "J", "Joints", GH_ParamAccess.list); 
    }   
    // Enabled: the active model, as an IFC structural model (behind the licence check), becomes a Karamba model on the outputs.
    protected override void SolveInstance(IGH_DataAccess DA) {
      bool enabled = false;
      string log = "";
      // A failed read and a false value both end the solve with the Disabled message and no
      // outputs set.
      if (!DA.GetData(0, ref enabled) || !enabled) { Message = "Disabled"; return; }
      mEnabled = true; Message = "";
      ggKarambaDetect.CheckKaramba(ref log);
      // CheckKaramba leaves the log empty only for a supported Karamba version, so any text here
      // is reported as an error.
      if (!string.IsNullOrEmpty(log)) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, log); return; }
      Ifc.DatabaseIfc db = ggGHUtil.ExportToIFC(Ifc.ModelView.Ifc4DesignTransfer);
      // FirstOrDefault yields null when the exported database holds no IfcStructuralAnalysisModel,
      // and that null goes straight to importKarambaIFC.
      ggic.ggKarambaModel m = ggKaramba.importKarambaIFC(db.Objects.OfType<Ifc.IfcStructuralAnalysisModel>().FirstOrDefault());
      // Output indices follow the registration order in RegisterOutputParams, from 0 for Points
      // through 6 for Joints.
      DA.SetDataList(0, m.mPoints); DA.SetDataList(1, m.mElements); DA.SetDataList(2, m.mSupports); DA.SetDataList(3, m.mLoads);
      DA.SetDataList(4, m.mSections); DA.SetDataList(5, m.mMaterials); DA.SetDataList(6, m.mJoints);
    }
    public override Guid ComponentGuid { get { return new Guid("{F94EBB20-754A-4630-9DD7-8EBFB4DCDB1E}"); } }
    protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.robot_101; } }
  }
}
