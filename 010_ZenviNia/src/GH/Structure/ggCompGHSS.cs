/*
 * Grasshopper components that send the plugin's structural model out to an analysis export or read
 * a structural data file back in. The two bake components read a project type, an imperial-units
 * flag and, in the current one, a template path. They build bake options from the document
 * settings, overwrite those fields, and pass the options to ggGHUtil.bakeVirtual only when the
 * button or menu trigger fires. The import component reads a file path and lets
 * ggGHUtil.extractModel fill a set of empty lists, whose items are wrapped in Grasshopper data
 * types for the outputs. Its ClearData resets the plugin database only when the last run inserted
 * into it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;

using Rhino.Geometry;
using Rhino.Display;
using Rhino.Collections;
using Rhino.DocObjects;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Data;
using Grasshopper;

using GH_IO.Serialization;

using ZenviNia.GGRhino;
using ZenviNia.Structure;

namespace ZenviNia.GH.Structure
{
  /// <summary>
  /// Bake component whose inputs are project type at index 0, template path at index 1 and imperial
  /// units at index 2; SolveInstance reads them by these indices, so the registration order must
  /// stay as it is.
  /// </summary>
  public class ggBakeModelRobot : ggBakeModel
  {
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      // Enum names come back in declaration order, and that order decides which integer selects
      // which project type.
      string[] types = Enum.GetNames(typeof(ProjectType));
      // The default is the position of BUILDING among the enum names.
      pManager.AddIntegerParameter("Project Type", "P", "Project Type" + ggGHBasic.summarizeEnum(types), GH_ParamAccess.item, Array.IndexOf(types, ProjectType.BUILDING.ToString()));
      // pManager[0] is the integer input added just above, because it was registered first; the
      // enum names are attached to it here.
      ggGHBasic.setIntParameterWithEnum(pManager[0] as Param_Integer, types);
      pManager.AddTextParameter("Template", "T", "Template file path as basis of import", GH_ParamAccess.item);
      pManager.AddBooleanParameter("Imperial Units", "U", "Export to Imperial Units", GH_ParamAccess.item, false);
      // Only the template is marked optional; when it is absent, the template path from the
      // settings stays in effect.
      pManager[1].Optional = true;
    }
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      string file = "";
      ggGHSettingsDocObject settings = ggGHSettingsDocObject.EnsureSettings(this);
      // Starts from the document's stored bake options; project type, template and units are then
      // set on this new object before baking.
      StructureAnalysisModel.BakeOptions basis = new StructureAnalysisModel.BakeOptions(settings.BakeOptions);
      int typeInt = 0;
      ProjectType type = ProjectType.Undefined;
      // The input has a default, so typeInt normally holds a position; it stays 0 only if the read
      // fails.
      DA.GetData(0, ref typeInt);
      try
      {
        // The input index is a position among the enum's values, which are Robot's project type
        // numbers; an out-of-range index throws and keeps Undefined.
        type = ggGHBasic.enumAtPosition<ProjectType>(typeInt);
      }
      catch (Exception) { }
      basis.ProjectType = type;
      bool imperialUnit = false;
      // An empty or missing path leaves the template path that came from the settings untouched.
      if (DA.GetData(1, ref file) && !String.IsNullOrEmpty(file))
        basis.TemplatePath = file;
      DA.GetData(2, ref imperialUnit);
      basis.SetImperialUnits = imperialUnit;
      // Any exception from the trigger check or the bake becomes an error message on the
      // component, including its stack trace, instead of stopping the solve.
      try
      {
        // Baking runs only on an explicit trigger, not on every solve, so changing inputs alone
        // exports nothing.
        if (ButtonActivate() || MenuActivate())
        {
          ggGHUtil.bakeVirtual(basis);
        }
      }
      catch (Exception ex) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ggGH.mPref + ex.Message + ex.StackTrace); }
    }
    public override Guid ComponentGuid { get { return new Guid("daf5e090-8e54-4c41-bd9a-c9abd681adf5"); } }
  }
  
  /// <summary>
  /// Same bake flow without a template input, so the imperial-units flag sits at index 1; Exposure
  /// hides it from the toolbar.
  /// </summary>
  public class ggBakeModelRobot_OBSOLETE : ggBakeModel
  {//ggBakeModel
    public ggBakeModelRobot_OBSOLETE()
    { }
    public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      string[] types = Enum.GetNames(typeof(ProjectType));
      pManager.AddIntegerParameter("Project Type", "P", "Project Type" + ggGHBasic.summarizeEnum(types), GH_ParamAccess.item, Array.IndexOf(types, ProjectType.BUILDING.ToString()));
      ggGHBasic.setIntParameterWithEnum(pManager[0] as Param_Integer, types);
      pManager.AddBooleanParameter("Imperial Units", "U", "Export to Imperial Units", GH_ParamAccess.item, false);
    }
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      ggGHSettingsDocObject settings = ggGHSettingsDocObject.EnsureSettings(this);
      // Takes the same starting point as the current component: stored settings, with per-run
      // fields set afterwards.
      StructureAnalysisModel.BakeOptions basis = new StructureAnalysisModel.BakeOptions(settings.BakeOptions);
      int typeInt = 0;
      ProjectType type = ProjectType.Undefined;
      DA.GetData(0, ref typeInt);
      try
      {
        // Same mapping from input position to enum value as the current component.
        type = ggGHBasic.enumAtPosition<ProjectType>(typeInt);
      }
      catch (Exception) { }
      basis.ProjectType = type;
      bool imperialUnit = false;
      // Index 1 here is the units flag, whereas in ggBakeModelRobot it is the template path.
      DA.GetData(1, ref imperialUnit);
      basis.SetImperialUnits = imperialUnit;
      try
      {
        if (ButtonActivate() || MenuActivate())
        {
          ggGHUtil.bakeVirtual(basis);
        }
      }
      catch (Exception ex) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ggGH.mPref + ex.Message + ex.StackTrace); }
    }
    public override Guid ComponentGuid { get { return new Guid("{D75F20C0-B8C2-4257-94BF-870B478F33C3}"); } }
  }
  
  /// <summary>
  /// Import component that reads a structural data file and lists its nodes, elements, materials,
  /// properties and load cases as Grasshopper data; Exposure hides it from the toolbar.
  /// </summary>
  public class ggImportData_OBSOLETE : ggGHCompProject, ggGHImportModel
  {//ImportData
    /// <summary>
    /// Records whether the last solve asked for database insertion; ClearData uses it to decide
    /// whether to reset the plugin database.
    /// </summary>
    bool mAppendDatabase = false;
    public ggImportData_OBSOLETE()
      : base(ggGH.mPref + "ImportData", "ggID", "Import Structural Analysis Data")
    { }
    public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddTextParameter("FilePath", "F", "FilePath", GH_ParamAccess.item);
      pManager.AddBooleanParameter("Database Insert", "I", "Insert Data into Grasshopper Plugin Database, else used for reference", GH_ParamAccess.item, true);
    }
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddGeometryParameter("Nodes", "Nodes", "Structural Model Nodes", GH_ParamAccess.list);
      pManager.AddGeometryParameter("Curve Elements", "Curve El", "Curve Elements", GH_ParamAccess.list);
      pManager.AddGeometryParameter("Area Elements", "Area El", "Area Elements", GH_ParamAccess.list);
      pManager.AddGenericParameter("Material", "Materials", "Materials", GH_ParamAccess.list);
      pManager.AddGenericParameter("Section Properties", "SecProps", "Section Properties", GH_ParamAccess.list);
      pManager.AddGenericParameter("Area Properties", "AreaProps", "Area Properties", GH_ParamAccess.list);
      pManager.AddGenericParameter("Load Cases", "LoadCases", "Load Cases", GH_ParamAccess.list);
      pManager.AddGenericParameter("Analysis Cases", "AnalysisCases", "Analysis Cases", GH_ParamAccess.list);
      pManager.AddGenericParameter("Constraints", "Constraints", "Constraints NOT IMPLEMENTED YET", GH_ParamAccess.list);
      pManager.AddGenericParameter("Lists/Groups", "Lists", "Lists/Groups", GH_ParamAccess.list);
      pManager.AddGenericParameter("Axis", "Axis", "Axis" + ggGHBasic.NotImplementedMsg(), GH_ParamAccess.list);
      pManager.AddGeometryParameter("Building Stories", "Building Stories", "Building Stories of the model" + ggGHBasic.NotImplementedMsg(), GH_ParamAccess.list);
    }
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      string file = "";
      if (DA.GetData(0, ref file))
      {
        // A missing file only reports an error and leaves every output empty.
        if (!File.Exists(file))
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "File not found!");
        }
        else
        {
          // Read only after the file check, so an invalid path never changes the insert flag.
          DA.GetData(1, ref mAppendDatabase);
          List<StructNode> nodes = new List<StructNode>();
          List<ZenviNia.Structure.Elements.IStructBeam> beams = new List<ZenviNia.Structure.Elements.IStructBeam>();
          List<ZenviNia.Structure.Elements.IStructFiniteElement> finite = new List<ZenviNia.Structure.Elements.IStructFiniteElement>();
          List<StructMaterial> materials = new List<StructMaterial>();
          List<ZenviNia.Structure.Props.StructPropSec> prop1ds = new List<ZenviNia.Structure.Props.StructPropSec>();
          List<ZenviNia.Structure.Props.Struct2DProp> prop2ds = new List<ZenviNia.Structure.Props.Struct2DProp>();
          List<ZenviNia.Structure.StructLists.StructList> lists = new List<ZenviNia.Structure.StructLists.StructList>();
          List<ZenviNia.Structure.StructLoads.StructLoadCaseCombination> combinations = new List<ZenviNia.Structure.StructLoads.StructLoadCaseCombination>();
          List<ZenviNia.Structure.StructLoads.StructLoadCase> cases = new List<ZenviNia.Structure.StructLoads.StructLoadCase>();

          // The lists are filled in place by extractModel, and the insert flag is passed along
          // with them; the outputs below read the same list objects.
          ggGHUtil.extractModel(file, mAppendDatabase, nodes, beams, finite, materials, prop1ds, prop2ds, lists, cases, combinations);

          // Output indices follow the registration order: 0 nodes, 1 curve elements, 2 area
          // elements, 3 materials, 4 section properties, 5 area properties, 6 load cases.
          DA.SetDataList(0, nodes.ConvertAll(x => new GH_Node(x)));
          DA.SetDataList(1, beams.ConvertAll(x => new GH_Beam(x)));
          DA.SetDataList(2, finite.ConvertAll(x => new GH_FiniteElem(x)));
          DA.SetDataList(3, materials.ConvertAll(x => new GH_StructMaterial(x)));
          DA.SetDataList(4, prop1ds.ConvertAll(x => new GH_StructPropSec(x)));
          DA.SetDataList(5, prop2ds.ConvertAll(x => new GH_Struct2dProp(x)));
          DA.SetDataList(6, cases.ConvertAll(x => new GH_LoadCase(x)));

        }
      }
    }
    /// <summary>
    /// The flag is cleared before the reset, so a second ClearData without a new inserting solve
    /// does not reset the database again.
    /// </summary>
    public override void ClearData()
    {
      if (mAppendDatabase)
      {
        mAppendDatabase = false;
        ggGHUtil.resetDatabase();
      }
      base.ClearData();
    }
    public override bool Write(GH_IWriter writer)
    {
      return base.Write(writer);
    }
    public override Guid ComponentGuid { get { return new Guid("{D29A9E5D-748D-4BE9-9B51-F71D92EEC956}"); } }
    protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.GWAExtract; } }
  }
}//ns
