/*
 * Declares a hidden Grasshopper component with Name and Profile text inputs and a Map text output.
 * It also declares the ProfileMap class, which pairs a profile name with an IFC profile definition
 * and is carried by GH_ProfileMap.
 */
using System; using System.Collections.Generic;
using System.Drawing;
using Rhino;
using Grasshopper.Kernel;
using Ifc = ZenviNia.Ifc;
using ZenviNia.GH;
using Grasshopper.Kernel.Types;

namespace ZenviNia {
  public class ggMapProfile:GH_Component {
    public override System.Guid ComponentGuid { get { return new System.Guid("1E36D8AC-29A2-4D3A-8448-BD8CA60BF13F"); } }
    protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.logo_ifc24x24; } }
    /// <summary>
    /// The display name is built from ggGH.mPref, and the subcategory is ggGH.mGHSubCat with "Att"
    /// appended.
    /// </summary>
    public ggMapProfile()
      : base(ggGH.mPref + "Convert Ifc", "ggSBI", "Convert Ifc", ggGH.mGHCat, ggGH.mGHSubCat + "Att") { this.Hidden = true; }
    public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
    protected override void RegisterInputParams(GH_InputParamManager pManager) {
      pManager.AddTextParameter("Name", "N", "Name of Profile in Application", GH_ParamAccess.item);
      pManager.AddTextParameter("Profile", "P", "Profile to Adopt, IFC string or name", GH_ParamAccess.item);

    }
    protected override void RegisterOutputParams(GH_OutputParamManager pManager) {
      pManager.AddTextParameter("Map", "M", "Profile Map", GH_ParamAccess.item);
    }
    /// <summary>
    /// The Profile input is read only after Name was read; any exception is shown as an error with
    /// its message and stack trace.
    /// </summary>
    protected override void SolveInstance(IGH_DataAccess DA) {
      try {
        string name = "", str = "";
        if(DA.GetData(0, ref name)) { 
        if(DA.GetData(1, ref str)) {
        }
        }
      } catch(Exception exc) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, exc.Message + exc.StackTrace); }
    }
  }
  /// <summary>
  /// Name starts empty and Profile starts null until a caller assigns them.
  /// </summary>
  public class ProfileMap
  {
    public string Name = "";
    public Ifc.IfcProfileDef Profile = null;
    public ProfileMap() { }
  }

}
