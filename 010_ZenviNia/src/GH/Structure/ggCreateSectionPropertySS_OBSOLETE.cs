/*
 * Hidden Grasshopper component that declares a section-property input set: profile, name, material
 * with a default of STEEL, and lowest property ID. It has a single section-property output. Its
 * own members register these parameters and, in ClearData, release each section property recorded
 * in mExistData before the base class clears.
 */
using System;

using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using ZenviNia.Structure;
using GH_IO.Serialization;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;

namespace ZenviNia.GH.Structure
{
  public class ggCreateSectionPropertySS_OBSOLETE : ggGHCompStructureAttributes
  {//CreateSectionProp
    public ggCreateSectionPropertySS_OBSOLETE()
      : base(ggGH.mPref + "CreateSectionProp", "ggSP", "Create Structural Section Property")
    { }
    public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
    public override void ClearData()
    {
      // Releases run before base.ClearData and before the list is emptied, while the recorded IDs
      // are still available.
      for (int i = 0; i < mExistData.Count; i++)
        ggGHUtil.releaseSectionProperty(mExistData[i]);
      mExistData.Clear();
      base.ClearData();
    }
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddGenericParameter("Profile", "P", "String, planar curve or surface defining property", GH_ParamAccess.item);
      pManager.AddTextParameter("Name", "N", "Name for Property", GH_ParamAccess.item);
      pManager.AddTextParameter("Material", "M", "Property Material", GH_ParamAccess.item, "STEEL");
      pManager.AddIntegerParameter("Low Prop ID", "PID", "Generated property id lowest number", GH_ParamAccess.item, 1);
      // Index 2 is the material input; it is marked optional and falls back to the STEEL default
      // text.
      pManager[2].Optional = true;
    }
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddGenericParameter("Structure Property Section", "P", "Structural Property Section", GH_ParamAccess.item);
    }

    public override Guid ComponentGuid { get { return new Guid("{0c206d66-a6ad-47b6-a7d9-3bacb3d4070d}"); } }
    protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.props; } }
  }
}//ns
