/*
 * Grasshopper component that turns a name and an elevation into a building storey in the plugin's
 * model and outputs it. The elevation is scaled by mScaleFromCAD before allocation. Each allocated
 * storey's ID is recorded in mExistData, and ClearData releases every one of them before the next
 * solve.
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
  public class ggCreateBuildingStorey : ggGHCompStructureElement
  {//CreateBuildingStorey
    public ggCreateBuildingStorey()
      : base(ggGH.mPref + "CreateBuildingStorey", "ggBS", "Create Building Storey")
    { }
    public override GH_Exposure Exposure { get { return GH_Exposure.tertiary; } }
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddTextParameter("Name", "N", "Name", GH_ParamAccess.item);
      pManager.AddNumberParameter("Elevation", "E", "Elevation", GH_ParamAccess.item);
    }
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddGenericParameter("BuildingStorey", "B", "BuildingStorey", GH_ParamAccess.item);
    }
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      string name = "";
      // Both inputs are required; if either read fails, nothing is allocated and nothing is
      // output.
      if (DA.GetData(0, ref name))
      {
        double elevation = 0;
        if (DA.GetData(1, ref elevation))
        {
          // Worked example: if mScaleFromCAD were 0.001, an input elevation of 3000 would be
          // passed on as 3.
          IStructObj existing = ggGHUtil.allocateStorey(name, elevation * GGRhino.GGRhino.mScaleFromCAD);
          GH_Storey data = new GH_Storey(existing as BuildingStory);
          DA.SetData(0, data);
          mExistData.Add(existing.ID);
        }
      }
    }
    public override void ClearData()
    {
      // Releases each recorded storey in order, then empties the list so no ID is released twice.
      for (int i = 0; i < mExistData.Count; i++)
        ggGHUtil.releaseStorey(mExistData[i]);
      mExistData.Clear();
      base.ClearData();
    }
    public override Guid ComponentGuid { get { return new Guid("{66DD2FDE-9484-4BB3-95E7-434E4FB89C49}"); } }
    protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.BRASATEC_IFC_Building_Storey; } }
  }
}//ns
