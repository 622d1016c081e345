/*
 * Converts the structural data held in Data to a Robot host project or an SMX model, reads a host
 * project or text back into Data, draws the model into a Rhino document and exports it to IFC.
 * BakeCore drives output: it points BakeOptions at either an SMX targetModel or the host's
 * robotStructure, checks the licence, then runs the Bake steps in a fixed order, and most steps
 * branch on which target is set. LoadRobotModel, ParseModelText and ParseModelRecords fill Data.
 * DrawModel and ApplyListSelection put it on screen. StructureModel.Settings is static, so every
 * instance shares and resets it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Autodesk.SMX.Core;
using Autodesk.SMX.RSA;
using ZenviNia.Geometry;
using ZenviNia.Ifc;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.Props;
using ZenviNia.Structure.ROBOT;
using ZenviNia.Structure.Results;
using ZenviNia.Structure.StructLists;
using ZenviNia.Structure.StructLoads;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using RobotOM;
using Schema = Autodesk.SMX.Core.Schema;
using RobotBar = ZenviNia.Structure.ROBOT.RobotBar;

#nullable enable
namespace ZenviNia.Structure;

/// <summary>
/// Analysis and Geometry Model is the object model for storage and subsequent conversion 
/// </summary>
public partial class StructureAnalysisModel : StructureModel, IObserver
{
  internal static string ResourceRoot = StringTable.qtp(13977);
  /// <summary>
  /// ImportAndDraw hands this filter to FieldTextUtil.cby when no document path is given, and that
  /// call returns the file's lines and the chosen file name.
  /// </summary>
  internal static string InputFilter = StringTable.qtp(14007);
  internal static string ProductTitle = StringTable.qtp(13671);
  internal static string LayerPrefix = StringTable.qtp(13577);
  /// <summary>
  /// ClearLayerObjects passes LayerName to the display's cpx call. It is read from the same string
  /// table entry as ProductTitle, so the two hold the same text.
  /// </summary>
  internal static string LayerName = StringTable.qtp(13671);
  /// <summary>
  /// ShowLinkedObjects, ApplyListSelection and PrepareDocumentObjects read this user-string key
  /// from Rhino object attributes to find objects drawn from the model. The first delimited token
  /// of the value is parsed back into a bar or node. NodeKey comes from the same string table
  /// entry, so the two keys are equal.
  /// </summary>
  internal static string ElementKey = StringTable.qtp(13582);
  internal static string NodeKey = StringTable.qtp(13582);
  /// <summary>
  /// Built once per load of the type. Its constructor replaces the shared StructureModel.Settings
  /// options, as every other instance does.
  /// </summary>
  internal static StructureAnalysisModel DefaultInstance = new StructureAnalysisModel();
  /// <summary>
  /// GetCategory returns this value whatever category it is asked for, and GetSecondaryCategory
  /// goes through GetCategory, so both give DefaultCategory.
  /// </summary>
  internal static string DefaultCategory = StringTable.qtp(13586);
  /// <summary>
  /// LoadRobotModel sets this from the opened project's name. When it is not empty, ConvertToIfc
  /// uses it as the IFC project name ahead of the model title.
  /// </summary>
  internal string projectName = "";
  internal bool isDirty = true;
  /// <summary>
  /// Only Title is read in this file: ConvertToIfc uses a non-empty Title for both the building
  /// name and the project name, the latter unless projectName overrides it.
  /// </summary>
  internal StructureAnalysisModel.ModelInformation modelInformation = new StructureAnalysisModel.ModelInformation();
  internal bool autoRecalcEnabled = true;
  internal bool isBakeInProgress;
  internal int startingId = 1;

  /// <summary>
  /// Passing no application sends BakeCore down the SMX branch, where a new Model is created and
  /// the steps write into BakeOptions.targetModel.
  /// </summary>
  internal Model BakeStandalone(bool perform_bake, StructureAnalysisModel.BakeOptions a_options) => 
    this.BakeWithApplication(perform_bake, (IRobotApplication?) null, a_options);

  /// <summary>
  /// An empty file name means BakeCore saves nothing, so callers that need a file save it
  /// themselves, as ExportToRobotFile does.
  /// </summary>
  internal Model BakeWithApplication(bool perform_bake, IRobotApplication? a_app, StructureAnalysisModel.BakeOptions a_options) => 
    this.BakeCore(perform_bake, a_app, "", a_options);

  /// <summary>
  /// Convert a Geometry Model into a Robot model or an SMX model
  /// </summary>
  /// <param name="perform_bake">Bake request flag</param>
  /// <param name="a_app">Robot Application to convert into or null to create an SMX model</param>
  /// <param name="a_filename">Filename to write the model to</param>
  /// <param name="a_options">Conversion options</param>
  /// <returns>SMX model or null if conversion not performed or unsuccessful</returns>
  internal Model BakeCore(
    bool perform_bake,
    IRobotApplication? a_app,
    string a_filename,
    StructureAnalysisModel.BakeOptions a_options)
  {
    // OLE warnings are switched off for the bake and switched on again after the steps succeed and
    // once more before saving.
    ggBasic.warningsOLE(false);
    ggBasic.warningsOLE(false);
    bool flag = true;
    Model model1 = (Model) null;
    // ProjectType is cast straight to the host's project type enum, so the integer values of the
    // two enums must line up. The value is only used when the host has no active project or
    // PrepareProject starts a new one.
    IRobotProjectType enumerator = (IRobotProjectType) a_options.ProjectType;
    if (a_app != null)
    {
      // While objects are written, the host is non-interactive and hidden, and all structure edits
      // are batched in one multi-operation with automatic hole recalculation off. That batch is
      // ended, and the host shown again, after the last step succeeds.
      a_app.Interactive = 0;
      a_app.Visible = 0;
      if (a_app.Project.IsActive == 0)
        a_app.Project.New(enumerator);
      a_app.Project.Structure.Objects.BeginMultiOperation();
      a_app.Project.Structure.Objects.AutoRecalcHoles = false;
    }
    else
      model1 = new Model();
    // ApplyTargets decides the branch each step takes. With no application, targetModel gets the
    // new Model and robotStructure is left as it was. With an application, targetModel becomes
    // null and robotStructure and componentFactory come from the open project.
    a_options.ApplyTargets(model1, a_app);
    string SchemaVersion_Root = "";
    // Validate writes its message into the string it is given. That message is printed when the
    // licence is not valid, and the bake returns null before any model data is written.
    if (LicenseManager.Instance.Validate(ref SchemaVersion_Root) != LicenseManager.VALIDATE.VALID)
    {
      ggBasic.printMessage(SchemaVersion_Root);
      return (Model) null;
    }
    try
    {
      StructureAnalysisModel.BakeFactory a_factory = new StructureAnalysisModel.BakeFactory();
      // The order matters. PrepareProject may open a template or start a project, so it comes
      // first. Materials precede the sections and thicknesses that name them. Nodes and supports
      // precede bars, panels and rigid links. BakePanels numbers finite elements after Bars.Last.
      // BakeLoads creates the simple cases that loads and the later combinations refer to. An
      // exception that escapes a step ends the bake in the catch below.
      this.PrepareProject(a_options, a_app, flag, enumerator);
      this.BakeMaterials(a_options, a_factory);
      this.BakeSections(a_options, a_factory);
      this.BakeStoreys(a_options, a_factory);
      this.BakeNodes(a_options);
      this.BakeSupports(a_options);
      this.BakeBars(a_options, a_factory);
      this.BakeLinesAndAreas(a_options);
      this.BakeGridLines(a_options, a_factory);
      this.BakePanels(a_options, a_factory);
      this.BakeGroups(a_options);
      this.BakeRigidLinks(a_options, a_factory);
      this.BakeLoads(a_options, a_factory);
      this.BakeCombinations(a_options);
      // logBuilder exists only for options built for the command line or copied from such options,
      // so otherwise the per-object log and its footer are skipped.
      if (a_options.logBuilder != null)
        a_options.logBuilder.Append(this.GetReportFooter());
      if (a_app != null)
      {
        // Finite elements and bars are updated before the multi-operation opened at the start is
        // ended. The host is then made interactive and visible again, and view 1 gets a fixed
        // projection, is redrawn and shown.
        a_app.Project.Structure.FiniteElems.Update();
        a_app.Project.Structure.Bars.Update();
        a_app.Project.Structure.Objects.EndMultiOperation();
        a_app.Interactive = 1;
        a_app.Visible = 1;
        IRobotView view = a_app.Project.ViewMngr.GetView(1);
        view.Projection = (IRobotViewProjection) 3;
        view.Redraw(Convert.ToInt32(true));
        a_app.Project.ViewMngr.Refresh();
        view.Visible = Convert.ToInt32(true);
      }
      ggBasic.warningsOLE(true);
      // Substring(2) drops the first two characters of the summary text that the steps appended
      // before it is printed.
      ggBasic.printMessage(a_options.summaryBuilder.ToString().Substring(2));
    }
    catch (Exception ex)
    {
      // On failure the host is made interactive and visible again and its views are redrawn. The
      // partial summary is printed, then the exception message and its stack trace, and null tells
      // the caller that no model came out.
      if (a_app != null)
      {
        a_app.Interactive = Convert.ToInt32(true);
        a_app.Visible = Convert.ToInt32(true);
        for (int viewCount = a_app.Project.ViewMngr.ViewCount, index = 1; index < viewCount; ++index)
        {
          RobotView view = a_app.Project.ViewMngr.GetView(index);
          ((IRobotView2) view).Redraw(1);
        }
      }
      string str = a_options.summaryBuilder.ToString();
      if (!string.IsNullOrEmpty(str) && str.Length > 2)
        ggBasic.printMessage(str.Substring(2));
      ggBasic.printMessage($"{StringTable.qtp(32654)}{ex.Message}{StringTable.qtp(32209)}{ex.StackTrace}{StringTable.qtp(32209)}");
      return (Model) null;
    }
    // Imperial units are applied only to a host project and only after a successful bake. Each
    // unit type follows the same pattern: read its current data, set E to false, give it a name
    // from the string table and a precision, then write it back with Set. Refresh applies the
    // whole set at the end.
    if (a_options.SetImperialUnits && a_app != null)
    {
      RobotUnitMngr units = a_app.Project.Preferences.Units;
      RobotUnitData a = units.Get(IRobotUnitType.I_UT_LENGTH_LARGE);
      a.E = false;
      a.Name = StringTable.qtp(31832);
      a.Precision = 3;
      units.Set(IRobotUnitType.I_UT_LENGTH_LARGE, a);
      RobotUnitData iRobotUnitData1 = a_app.Project.Preferences.Units.Get(IRobotUnitType.I_UT_LENGTH_MEDIUM);
      iRobotUnitData1.E = false;
      iRobotUnitData1.Name = StringTable.qtp(31969);
      iRobotUnitData1.Precision = 2;
      units.Set(IRobotUnitType.I_UT_LENGTH_MEDIUM, iRobotUnitData1);
      RobotUnitData iRobotUnitData2 = a_app.Project.Preferences.Units.Get(IRobotUnitType.I_UT_LENGTH_SMALL);
      iRobotUnitData2.E = false;
      iRobotUnitData2.Name = StringTable.qtp(31969);
      iRobotUnitData2.Precision = 3;
      units.Set(IRobotUnitType.I_UT_LENGTH_SMALL, iRobotUnitData2);
      RobotUnitData iRobotUnitData3 = a_app.Project.Preferences.Units.Get(IRobotUnitType.I_UT_LENGTH_SECTIONS);
      iRobotUnitData3.E = false;
      iRobotUnitData3.Name = StringTable.qtp(31969);
      iRobotUnitData3.Precision = 3;
      units.Set(IRobotUnitType.I_UT_LENGTH_SECTIONS, iRobotUnitData3);
      RobotUnitData iRobotUnitData5 = a_app.Project.Preferences.Units.Get(IRobotUnitType.I_UT_LENGTH_2D_MEDIUM);
      iRobotUnitData5.E = false;
      iRobotUnitData5.Name = StringTable.qtp(31969);
      iRobotUnitData5.Precision = 1;
      units.Set(IRobotUnitType.I_UT_LENGTH_2D_MEDIUM, iRobotUnitData5);
      RobotUnitData iRobotUnitData6 = a_app.Project.Preferences.Units.Get(IRobotUnitType.I_UT_LENGTH_2D_THICK);
      iRobotUnitData6.E = false;
      iRobotUnitData6.Name = StringTable.qtp(31974);
      iRobotUnitData6.Precision = 2;
      units.Set(IRobotUnitType.I_UT_LENGTH_2D_THICK, iRobotUnitData6);
      RobotUnitData iRobotUnitData7 = a_app.Project.Preferences.Units.Get(IRobotUnitType.I_UT_INERTIA_MOMENT);
      iRobotUnitData7.E = false;
      iRobotUnitData7.Name = StringTable.qtp(31881);
      iRobotUnitData7.Precision = 2;
      units.Set(IRobotUnitType.I_UT_INERTIA_MOMENT, iRobotUnitData7);
      // The 2D moment stiffness types hold complex unit data with a second name. They are cast to
      // IRobotUnitComplexData to set Name2 and cast back to RobotUnitData when stored.
      IRobotUnitComplexData unit1 = units.Get(IRobotUnitType.I_UT_STIFF_MOMENT_2D) as IRobotUnitComplexData;
      unit1.E = false;
      unit1.Name = StringTable.qtp(31881);
      unit1.Name2 = StringTable.qtp(31832);
      unit1.Precision = 2;
      units.Set(IRobotUnitType.I_UT_STIFF_MOMENT_2D, unit1 as RobotUnitData);
      IRobotUnitComplexData unit2 = a_app.Project.Preferences.Units.Get(IRobotUnitType.I_UT_STIFF_MOMENT_2D_REINFORCEMENT) as IRobotUnitComplexData;
      unit2.E = false;
      unit2.Name = StringTable.qtp(31881);
      unit2.Name2 = StringTable.qtp(31974);
      unit2.Precision = 2;
      units.Set(IRobotUnitType.I_UT_STIFF_MOMENT_2D_REINFORCEMENT, unit2 as RobotUnitData);
      RobotUnitData iRobotUnitData8 = a_app.Project.Preferences.Units.Get(IRobotUnitType.I_UT_BENDING_ARM_2D);
      iRobotUnitData8.E = false;
      iRobotUnitData8.Name = StringTable.qtp(31969);
      iRobotUnitData8.Precision = 1;
      units.Set(IRobotUnitType.I_UT_BENDING_ARM_2D, iRobotUnitData8);
      RobotUnitData iRobotUnitData9 = a_app.Project.Preferences.Units.Get(IRobotUnitType.I_UT_AREA_2D);
      iRobotUnitData9.E = false;
      iRobotUnitData9.Name = StringTable.qtp(31890);
      iRobotUnitData9.Precision = 1;
      units.Set(IRobotUnitType.I_UT_AREA_2D, iRobotUnitData9);
      RobotUnitData iRobotUnitData10 = a_app.Project.Preferences.Units.Get(IRobotUnitType.I_UT_BUCK_2D);
      iRobotUnitData10.E = false;
      iRobotUnitData10.Name = StringTable.qtp(31894);
      iRobotUnitData10.Precision = 2;
      units.Set(IRobotUnitType.I_UT_BUCK_2D, iRobotUnitData10);
      RobotUnitData iRobotUnitData11 = a_app.Project.Preferences.Units.Get(IRobotUnitType.I_UT_SUSP_2D);
      iRobotUnitData11.E = false;
      iRobotUnitData11.Name = StringTable.qtp(31898);
      iRobotUnitData11.Precision = 2;
      units.Set(IRobotUnitType.I_UT_SUSP_2D, iRobotUnitData11);
      RobotUnitData iRobotUnitData12 = a_app.Project.Preferences.Units.Get(IRobotUnitType.I_UT_INERTIA_MOMENT_LARGE);
      iRobotUnitData12.E = false;
      iRobotUnitData12.Name = StringTable.qtp(31881);
      iRobotUnitData12.Precision = 2;
      units.Set(IRobotUnitType.I_UT_INERTIA_MOMENT_LARGE, iRobotUnitData12);
      RobotUnitData iRobotUnitData13 = a_app.Project.Preferences.Units.Get(IRobotUnitType.I_UT_INERTIA_MOMENT_SMALL);
      iRobotUnitData13.E = false;
      iRobotUnitData13.Name = StringTable.qtp(31902);
      iRobotUnitData13.Precision = 2;
      units.Set(IRobotUnitType.I_UT_INERTIA_MOMENT_SMALL, iRobotUnitData13);
      a_app.Project.Preferences.Units.Refresh();
    }
    ggBasic.warningsOLE(true);
    // A non-empty file name saves the result: the host project through its SaveAs, or the SMX
    // model when one was built.
    if (!string.IsNullOrEmpty(a_filename))
    {
      if (a_app != null)
        a_app.Project.SaveAs(a_filename);
      else if (a_options.targetModel != null)
        a_options.targetModel.SaveAs(a_filename);
    }
    // The failure paths returned null above; a bake into the host gives an empty model, so callers see its success.
    return a_options.targetModel ?? new Model();
  }

  /// <summary>
  /// Writes every non-null material whose text is not empty, logs that text and appends the count
  /// to the summary. For SMX a Schema.Material is added per material. For a host, a label is
  /// created only when no material label of that name exists, so an existing label keeps its
  /// values. An exception ends the loop, prints its message and skips the summary count.
  /// </summary>
  private void BakeMaterials(StructureAnalysisModel.BakeOptions a_options, StructureAnalysisModel.BakeFactory a_factory)
  {
    try
    {
      int num = 0;
      int last = this.Data.Materials.Last + 1;
      for (int index = 1; index < last; ++index)
      {
        StructMaterial cms = this.Data.Materials[index];
        if (cms != null)
        {
          string str = cms.ToString();
          if (!(str == ""))
          {
            ++num;
            if (a_options.logBuilder != null)
              a_options.logBuilder.Append($"{str}{StringTable.qtp(17266)}");
            if (a_options.robotStructure == null)
            {
              // The SMX type is looked up by the name of mMaterialType, so it resolves only when
              // the SMX enum has a member with that exact name. Otherwise it keeps the fixed
              // fallback it starts with.
              Schema.MaterialType result = (Schema.MaterialType) 4;
              if (!System.Enum.TryParse<Schema.MaterialType>(cms.mMaterialType.ToString(), out result))
                result = (Schema.MaterialType) 4;
              // Timber is forced to SMX type value 1 whatever the name lookup gave, and only that
              // value receives the six timber strengths below.
              if (cms.mMaterialType == StructMaterial.MaterialTypes.TIMBER)
                result = (Schema.MaterialType) 1;
              // RO is density times 9.806. LoadRobotModel divides RO by the same factor, so a
              // material read back from the host gets its DensityValue again. For example, density
              // 7850 gives RO 76977.1.
              Schema.Material material = new Schema.Material()
              {
                Name = cms.Name,
                E = cms.ElasticModulus,
                GMEAN = cms.ShearModulus,
                RO = cms.DensityValue * 9.806,
                NU = cms.PoissonValue,
                LX = cms.ThermalValue,
                DAMPCOEF = cms.DampingValue,
                MaterialType = result
              };
              a_options.targetModel.Data.Materials.Add(material);
              if (result == (Schema.MaterialType) 1)
              {
                material.RE_AXCOMP = cms.AxialCompressiveStrength;
                material.RE_AXTENS = cms.AxialTensileStrength;
                material.RE_BENDING = cms.BendingStrength;
                material.RE_SHEAR = cms.ShearStrength;
                material.RE_TRCOMPR = cms.TransverseCompressiveStrength;
                material.RE_TRTENS = cms.TransverseTensileStrength;
              }
            }
            else
            {
              RobotLabelServer labels = a_options.robotStructure.Labels;
              // Exist returns an integer flag, so Convert.ToBoolean takes any non-zero result as
              // an existing label, and that material is left untouched.
              if (!Convert.ToBoolean(labels.Exist(IRobotLabelType.I_LT_MATERIAL, cms.Name)))
              {
                IRobotLabel iRobotLabel = labels.Create(IRobotLabelType.I_LT_MATERIAL, cms.Name);
                RobotMaterialData data = (RobotMaterialData) iRobotLabel.Data;
                // LoadFromDBase fills catalogue materials from the name alone, so none of the
                // model's own property values are written for them.
                if (cms.IsCatalouge)
                {
                  data.LoadFromDBase(cms.Name);
                }
                else
                {
                  data.E = cms.ElasticModulus;
                  data.Kirchoff = cms.ShearModulus;
                  data.RO = cms.DensityValue * 9.806;
                  data.NU = cms.PoissonValue;
                  data.LX = cms.ThermalValue;
                  data.DumpCoef = cms.DampingValue;
                  // Yield strength is written only when its magnitude exceeds 1E-06, so a zero
                  // yield leaves the label's default RE in place.
                  if (Math.Abs(cms.YieldStrength) > 1E-06)
                    data.RE = cms.YieldStrength;
                  // mMaterialType is cast by value to the host material type, so its integer
                  // values must match the host enum.
                  IRobotMaterialType mMaterialType = (IRobotMaterialType) cms.mMaterialType;
                  data.Type = mMaterialType;
                  if (cms.mMaterialType == StructMaterial.MaterialTypes.TIMBER)
                  {
                    data.RE_AxCompr = cms.AxialCompressiveStrength;
                    data.RE_AxTens = cms.AxialTensileStrength;
                    data.RE_Bending = cms.BendingStrength;
                    data.RE_Shear = cms.ShearStrength;
                    data.RE_TrCompr = cms.TransverseCompressiveStrength;
                    data.RE_TrTens = cms.TransverseTensileStrength;
                  }
                  data.SaveToDBase();
                }
                labels.Store(iRobotLabel);
              }
            }
          }
        }
      }
      a_options.summaryBuilder.Append($"{StringTable.qtp(17271)}{num}");
    }
    catch (Exception ex)
    {
      ggBasic.printMessage($"{StringTable.qtp(17175)}{ex.Message}");
    }
  }

  /// <summary>
  /// Writes bar sections and then panel thicknesses (Profiles), then stores linear release labels.
  /// Section labels are written inside their own multi-operation.
  /// </summary>
  private void BakeSections(StructureAnalysisModel.BakeOptions a_options, StructureAnalysisModel.BakeFactory a_factory)
  {
    try
    {
      // lServer also acts as the target switch: null means SMX output, and set means host labels.
      // The host branch opens its own multi-operation inside the one BakeCore opened and ends it
      // only after thicknesses and releases are stored.
      RobotLabelServer? lServer = (RobotLabelServer?) null;
      if (a_options.robotStructure != null)
      {
        lServer = a_options.robotStructure.Labels;
        a_options.robotStructure.Objects.BeginMultiOperation();
      }
      int last1 = this.Data.Sections.Last + 1;
      int num1 = 0;
      for (int index = 1; index < last1; ++index)
      {
        RobotSect robotSect = this.Data.Sections[index];
        // A section is written when it is present, active or covered by BakeAll, not flagged crp,
        // and not EXTERNAL. EXTERNAL sections are skipped even with BakeAll.
        if (robotSect != null && (a_options.BakeAll || robotSect.Status == StructObj.STATUS.ACTIVE) && (!robotSect.crp && robotSect.Status != StructObj.STATUS.EXTERNAL))
        {
          // initSection runs before ToString. An empty ToString result marks a section with
          // nothing to write, and such a section is neither counted nor converted.
          robotSect.initSection(false);
          string str = robotSect.ToString();
          if (str != "")
          {
            ++num1;
            if (a_options.logBuilder != null)
              a_options.logBuilder.Append($"{str}{StringTable.qtp(17378)}");
            if (lServer == null)
            {
              // convert can return null. Such a section is still counted and logged but is not
              // added to the SMX model.
              Schema.Section model = robotSect.convert();
              if (model != null)
                a_options.targetModel.Data.Sections.Add(model);
            }
            else
              robotSect.ApplyToLabel(lServer, 1.0);
          }
        }
      }
      // The section count is appended only when at least one section was written, unlike the
      // material and node counts, which are always appended.
      if (num1 > 0)
        a_options.summaryBuilder.Append(StringTable.qtp(17406) + num1.ToString());
      int num2 = 0;
      int last3 = this.Data.Profiles.Last + 1;
      for (int index = 1; index < last3; ++index)
      {
        Struct2DProp cmd = this.Data.Profiles[index];
        if (cmd != null && (a_options.BakeAll || cmd.Status == StructObj.STATUS.ACTIVE))
        {
          string str = cmd.ToString();
          if (str != "")
          {
            ++num2;
            if (a_options.logBuilder != null)
              a_options.logBuilder.Append($"{str}{StringTable.qtp(17378)}");
            if (lServer == null)
            {
              Schema.PanelSection model = new Schema.PanelSection();
              model.Name = cmd.Name;
              model.MaterialId = cmd.mMatIndex;
              model.Thickness = cmd.mThickness;
              // The SMX panel section keeps the local id (ID), which SMX panels reference through
              // PanelSectionId.
              model.Id = cmd.ID;
              a_options.targetModel.Data.PanelSections.Add(model);
            }
            else
            {
              // Each thickness becomes a panel-thickness label named after the profile and
              // carrying its material name. The profile's subclass picks the thickness type:
              // orthotropic, hollow core, or homogeneous for any other.
              IRobotLabel iRobotLabel = lServer.Create(IRobotLabelType.I_LT_PANEL_THICKNESS, cmd.Name);
              IRobotThicknessData data1 = (IRobotThicknessData) iRobotLabel.Data;
              data1.MaterialName = cmd.Material;
              if (cmd is Robot2dPropOrthotropic propOrthotropic)
              {
                data1.ThicknessType = IRobotThicknessType.I_TT_ORTHOTROPIC;
                IRobotThicknessOrthoData data2 = (IRobotThicknessOrthoData) data1.Data;
                data2.Type = (IRobotThicknessOrthoType) 14;
                data2.H = propOrthotropic.mThickness;
                // When Modifiers is null, the ortho fields keep the values the label starts with.
                // A direction vector is set only when PropDirection is valid.
                Robot2dPropOrthotropic.RobotOrthotropicModifiers orthotropicModifiers = propOrthotropic.Modifiers;
                if (orthotropicModifiers != null)
                {
                  data2.B1 = orthotropicModifiers.Weight;
                  data2.HA = orthotropicModifiers.Factor11;
                  data2.HB = orthotropicModifiers.Factor12;
                  data2.H2 = orthotropicModifiers.Moment11;
                  data2.H1 = orthotropicModifiers.Factor22;
                  data2.A = orthotropicModifiers.Moment12;
                  data2.N1 = orthotropicModifiers.Moment22;
                  data2.N2 = orthotropicModifiers.Shear13;
                  data2.B = orthotropicModifiers.Shear23;
                }
                if (propOrthotropic.PropDirection.IsValid)
                {
                  data2.DirType = (IRobotThicknessOrthoDirType) 3;
                  data2.SetVector(propOrthotropic.PropDirection.X, propOrthotropic.PropDirection.Y, propOrthotropic.PropDirection.Z);
                }
              }
              else if (cmd is Robot2dPropHollowCore robot2dPropHollowCore)
              {
                data1.ThicknessType = IRobotThicknessType.I_TT_ORTHOTROPIC;
                IRobotThicknessOrthoData data3 = (IRobotThicknessOrthoData) data1.Data;
                data3.Type = (IRobotThicknessOrthoType) 15;
                data3.H = robot2dPropHollowCore.mThickness;
                data3.H0 = robot2dPropHollowCore.efh;
                data3.A = robot2dPropHollowCore.efg;
                data3.A1 = robot2dPropHollowCore.efj;
                data3.HC = robot2dPropHollowCore.efi;
              }
              else
              {
                data1.ThicknessType = IRobotThicknessType.I_TT_HOMOGENEOUS;
                IRobotThicknessHomoData data4 = (IRobotThicknessHomoData) data1.Data;
                data4.ThickConst = cmd.mThickness;
              }
              // Elastic foundation data is optional. Uplift maps NONE to 0 and RESTRAINT to 1, and
              // every other uplift condition maps to 2.
              if (cmd.mFoundationSupportParms != null)
              {
                data1.ElasticFoundation = cmd.mFoundationSupportParms.mElasticStiffness;
                if (cmd.mFoundationSupportParms.mUpliftCondition == RobotSupport.RIGIDSUPPORTUPLIFT.NONE)
                  data1.Uplift = (IRobotThicknessUpliftType) 0;
                else if (cmd.mFoundationSupportParms.mUpliftCondition == RobotSupport.RIGIDSUPPORTUPLIFT.RESTRAINT)
                  data1.Uplift = (IRobotThicknessUpliftType) 1;
                else
                  data1.Uplift = (IRobotThicknessUpliftType) 2;
              }
              lServer.Store(iRobotLabel);
            }
          }
        }
      }
      if (num2 > 0)
        a_options.summaryBuilder.Append(StringTable.qtp(17304) + num2.ToString());
      // A linear release label is stored for every non-null release, whatever BakeAll or status
      // say. For an SMX bake lServer is null and is passed on as it is.
      foreach (RobotLinearRelease robotLinearRelease in this.Data.LinearReleases.Values)
        robotLinearRelease?.StoreLinearReleaseLabel(lServer);
      // Only the host branch opened a multi-operation, so only that branch ends one here.
      if (lServer == null)
        return;
      a_options.robotStructure.Objects.EndMultiOperation();
    }
    catch (Exception ex)
    {
      ggBasic.printMessage($"{StringTable.qtp(17325)}{ex.Message}");
    }
  }

  /// <summary>
  /// Builds one list of stories sorted by elevation, then writes it either as SMX levels or as host
  /// storeys.
  /// </summary>
  private void BakeStoreys(StructureAnalysisModel.BakeOptions a_options, StructureAnalysisModel.BakeFactory a_factory)
  {
    int last = this.Data.Stories.Last;
    List<BuildingStory> buildingStoryList = new List<BuildingStory>();
    for (int index1 = 1; index1 <= last; ++index1)
    {
      BuildingStory buildingStory = this.Data.Stories[index1];
      if (buildingStory != null)
      {
        int index2 = 0;
        // The new story is inserted after every story at or below its elevation, which keeps equal
        // elevations in input order. For example, stories at 3, then 0, then a second 3 give the
        // list 0, 3, 3, with the first 3 ahead of the second.
        while (index2 < buildingStoryList.Count && buildingStoryList[index2].mElevation <= buildingStory.mElevation)
          ++index2;
        buildingStoryList.Insert(index2, buildingStory);
      }
    }
    // With no stories nothing is written, so existing host storeys are kept.
    if (buildingStoryList.Count <= 0)
      return;
    RobotStoreyMngr? robotStoreyMngr = (RobotStoreyMngr?) null;
    if (a_options.robotStructure != null)
      robotStoreyMngr = a_options.robotStructure.Storeys;
    if (robotStoreyMngr == null)
    {
      foreach (BuildingStory buildingStory in buildingStoryList)
        a_options.targetModel.Data.Levels.Add(new Schema.Level()
        {
          Name = buildingStory.Name,
          Elevation = buildingStory.mElevation
        });
      return;
    }
    // Existing host storeys are deleted first so that a repeated bake does not stack copies.
    // BaseLevel is set to the lowest elevation. Every storey but the highest is created at its own
    // elevation with automatic selection on, and the number returned is kept on the BuildingStory.
    robotStoreyMngr.DeleteAll();
    robotStoreyMngr.BaseLevel = buildingStoryList[0].mElevation;
    for (int index2 = 0; index2 < buildingStoryList.Count - 1; ++index2)
    {
      BuildingStory buildingStory = buildingStoryList[index2];
      buildingStory.Number = robotStoreyMngr.Create2(buildingStory.Name, buildingStory.mElevation);
      robotStoreyMngr.Get(buildingStory.Number).AutomaticSelection = true;
    }
    // The highest story is created at its elevation plus 3.0 and without automatic selection. For
    // example, stories at 0, 3 and 6 give host storeys at 0, 3 and 9.
    BuildingStory buildingStory1 = buildingStoryList[buildingStoryList.Count - 1];
    buildingStory1.Number = robotStoreyMngr.Create2(buildingStory1.Name, buildingStory1.mElevation + 3.0);
  }

  private void BakeNodes(StructureAnalysisModel.BakeOptions a_options)
  {
    // Maps each baked node index to the support label name it must carry. The labels are applied
    // only after the nodes and the support labels exist in the host.
    Dictionary<int, string> dictionary = new Dictionary<int, string>();
    RobotNodeServer? robotNodeServer1 = (RobotNodeServer?) null;
    // For a host, new nodes are collected in a structure cache and added in one ApplyCache call
    // after the loop.
    RobotStructureCache? robotStructureCache = (RobotStructureCache?) null;
    if (a_options.robotStructure != null)
    {
      robotNodeServer1 = a_options.robotStructure.Nodes;
      robotStructureCache = a_options.robotStructure.CreateCache();
    }
    Model? targetModel = a_options.targetModel;
    int last = this.Data.RobotNodes.Last + 1;
    int num1 = 0;
    for (int index = 1; index < last; ++index)
    {
      ROBOTNode structNode = this.Data.RobotNodes[index];
      if (structNode != null && (structNode.Status == StructObj.STATUS.ACTIVE || a_options.BakeAll))
      {
        ++num1;
        string str = structNode.ToString();
        if (a_options.logBuilder != null)
          a_options.logBuilder.Append($"{str}{StringTable.qtp(17036)}");
        // Positions are multiplied by scaleFactor, which is 1.0 unless copied from other options.
        Point3d point3d = a_options.scaleFactor * ((StructNode) structNode).ModelPoint;
        // There are three cases. For SMX, a node is added with Id equal to the model index. For a
        // host bake into an existing file, an existing node is moved only when it is more than
        // 0.0001 away, and a missing one is cached. For a new file, every node goes into the
        // cache.
        if (targetModel != null)
        {
          Schema.Node node = new Schema.Node();
          node.Id = index;
          node.X = point3d.X;
          node.Y = point3d.Y;
          node.Z = point3d.Z;
          targetModel.Data.Nodes.Add(node);
        }
        else if (!a_options.NewFile)
        {
          RobotNode robotNode = (RobotNode) robotNodeServer1.Get(index);
          if (robotNode != null)
          {
            if (new Point3d(robotNode.X, robotNode.Y, robotNode.Z).DistanceTo(point3d) > 0.0001)
            {
              robotNode.X = point3d.X;
              robotNode.Y = point3d.Y;
              robotNode.Z = point3d.Z;
            }
          }
          else
            robotStructureCache.AddNode(index, point3d.X, point3d.Y, point3d.Z);
        }
        else
          robotStructureCache.AddNode(index, point3d.X, point3d.Y, point3d.Z);
        // A node with a SupportPropertyIndex takes that support's name if the support exists.
        // Otherwise restraint or support data creates or reuses a support, and the node index is
        // recorded with that support's name.
        if (structNode.SupportPropertyIndex > 0)
        {
          RobotSupport byId = this.Data.Supports.getByID(structNode.SupportPropertyIndex);
          if (byId != null)
            dictionary.Add(index, byId.Name);
        }
        else if (structNode.RestraintData != null || structNode.SupportData != null)
        {
          StructNodeRestraint cel = structNode.RestraintData;
          StructNodeSupport cem = structNode.SupportData;
          // Support data alone is enough. Restraint data counts only when at least one of its six
          // directions is fixed, so an all-free restraint gives no support.
          if (cem != null || cel != null && (cel.X || cel.Y || cel.Z || cel.XX || cel.YY || cel.ZZ))
          {
            string str1 = StringTable.qtp(16715);
            int supportIndex = this.Data.Supports.NextIndex(1);
            // A valid local plane, or explicit support data, gives a per-node support named with
            // the node ID; with a plane, rotation angles are also computed from it. Only a plain
            // restraint is shared: a support named exactly as the restraint's text is reused, and
            // otherwise a new one is built from the restraint.
            if (structNode.LocalPlane.IsValid)
            {
              string str2 = str1 + StringTable.qtp(16747) + structNode.ID.ToString();
              RobotSupport robotSupport = new RobotSupport(supportIndex, str2, structNode.RestraintData, structNode.SupportData);
              robotSupport.ComputeRotationAngles(structNode.LocalPlane);
              // The new support is added to Data.Supports, so it remains part of the model after
              // the bake.
              this.Data.Supports.Add(robotSupport);
              dictionary.Add(index, robotSupport.Name);
            }
            else if (cem != null)
            {
              string str3 = str1 + StringTable.qtp(16749) + structNode.ID.ToString();
              RobotSupport robotSupport = new RobotSupport(supportIndex, str3, structNode.RestraintData, structNode.SupportData);
              this.Data.Supports.Add(robotSupport);
              dictionary.Add(index, robotSupport.Name);
            }
            else
            {
              // string.Compare here is culture-based and case-sensitive, so a reused support must
              // carry the restraint's text exactly.
              bool flag = false;
              for (int index1 = 0; index1 < this.Data.Supports.Count; ++index1)
              {
                RobotSupport robotSupport = this.Data.Supports[index1];
                if (robotSupport != null && string.Compare(robotSupport.Name, cel.ToString()) == 0)
                {
                  flag = true;
                  dictionary.Add(index, robotSupport.Name);
                }
              }
              if (!flag)
              {
                RobotSupport robotSupport = new RobotSupport(supportIndex, structNode.RestraintData);
                this.Data.Supports.Add(robotSupport);
                dictionary.Add(index, robotSupport.Name);
              }
            }
          }
        }
      }
    }
    // The cache is applied before the label loop below fetches nodes from the node server, so
    // newly cached nodes are in the structure by then.
    if (robotStructureCache != null)
      a_options.robotStructure.ApplyCache(robotStructureCache);
    // BakeSupports writes labels for all supports, including those created above, so the names
    // recorded in the dictionary exist when they are assigned; BakeCore calls it again right after
    // this method. For SMX it returns at once, and the new supports only stay in Data.Supports.
    this.BakeSupports(a_options);
    if (robotNodeServer1 != null)
    {
      foreach (KeyValuePair<int, string> keyValuePair in dictionary)
      {
        IRobotNode robotNode = (IRobotNode) robotNodeServer1.Get(keyValuePair.Key);
        robotNode.SetLabel(IRobotLabelType.I_LT_SUPPORT, keyValuePair.Value);
      }
    }
    a_options.summaryBuilder.Append(StringTable.qtp(16751) + num1.ToString());
  }

  private void BakeRigidLinks(StructureAnalysisModel.BakeOptions a_options, StructureAnalysisModel.BakeFactory a_factory)
  {
    // Rigid links are written only to a host, so an SMX bake gets none.
    if (a_options.robotStructure == null)
      return;
    int last = this.Data.Joints.Last + 1;
    RobotLabelServer robotLabelServer1 = a_options.robotStructure.Labels;
    RobotNodeRigidLinkServer link = a_options.robotStructure.Nodes.RigidLinks;
    a_options.robotStructure.Objects.BeginMultiOperation();
    for (int index = 1; index < last; ++index)
    {
      RigidLinkConstraint rigidLink = this.Data.Joints[index];
      if (rigidLink != null)
        rigidLink.WriteRigidLink(robotLabelServer1, link);
    }
    a_options.robotStructure.Objects.EndMultiOperation();
  }

  private void BakeBars(StructureAnalysisModel.BakeOptions a_options, StructureAnalysisModel.BakeFactory a_factory)
  {
    // For SMX, each RobotBar is added through ToSchemaBar. For a host, bars go through
    // ApplyRobotBarServer inside a multi-operation, and the bar server is updated before that
    // multi-operation ends.
    RobotBarServer? robotBarServer = (RobotBarServer?) null;
    RobotLabelServer? robotLabelServer = (RobotLabelServer?) null;
    RobotParamServer? robotParamServer = (RobotParamServer?) null;
    if (a_options.robotStructure != null)
    {
      robotBarServer = a_options.robotStructure.Bars;
      a_options.robotStructure.Objects.BeginMultiOperation();
      robotLabelServer = a_options.robotStructure.Labels;
      robotParamServer = a_options.robotStructure.ExtParams;
    }
    int last1 = this.Data.Bars.Last + 1;
    int num1 = 0;
    for (int index = 1; index < last1; ++index)
    {
      StructElem structElem = this.Data.Bars[index];
      if (structElem != null && (structElem.Status == StructObj.STATUS.ACTIVE || a_options.BakeAll))
      {
        // The count covers every active element, or every element with BakeAll, including any that
        // is not a RobotBar and so is not written.
        ++num1;
        string str = structElem.ToString();
        if (a_options.logBuilder != null)
          a_options.logBuilder.Append($"{str}{StringTable.qtp(16451)}");
        if (structElem is RobotBar robotBar1)
        {
          if (robotBarServer == null)
          {
            a_options.targetModel.Data.Bars.Add(robotBar1.ToSchemaBar());
          }
          else
          {
            robotBar1.ApplyRobotBarServer(robotBarServer, robotLabelServer);
            if (a_options.setParameters)
            {
              // The host bar is looked up by its Data.Bars index. A fixed parameter name and value
              // from the string table are attached to its unique id when setParameters is on.
              int uniqueId = robotBarServer.GetUniqueId(index);
              robotParamServer.SetParam(uniqueId, StringTable.qtp(16459), StringTable.qtp(16477));
            }
          }
        }
      }
    }
    a_options.summaryBuilder.Append(StringTable.qtp(16485) + num1.ToString());
    if (robotBarServer == null)
      return;
    robotBarServer.Update();
    a_options.robotStructure.Objects.EndMultiOperation();
  }

  private void BakePanels(StructureAnalysisModel.BakeOptions a_options, StructureAnalysisModel.BakeFactory a_factory)
  {
    // Profiles holds panel thicknesses. intListList has one list of finite element numbers per
    // thickness slot.
    int last1 = this.Data.Profiles.Last + 1;
    // There is one list per thickness slot, index 0 included, so intListList[PropID] is valid for
    // any PropID from 0 to Profiles.Last.
    List<List<int>> intListList = new List<List<int>>(last1);
    for (int index = 0; index < last1; ++index)
      intListList.Add(new List<int>());
    // With exactly one thickness slot (Profiles.Last == 1) no per-thickness lists are filled,
    // because a single object covering all finite elements is made instead.
    bool flag1 = true;
    if (last1 == 2)
      flag1 = false;
    // flag2 becomes true once a baked surface has LocalIndex <= 0, and only then are objects made
    // on the finite elements.
    bool flag2 = false;
    IRobotObjObject? iRobotObjObject1 = (IRobotObjObject?) null;
    RobotStructure? clr = a_options.robotStructure;
    RobotParamServer? robotParamServer = (RobotParamServer?) null;
    RobotObjObjectServer? robotObjObjectServer = (RobotObjObjectServer?) null;
    RobotLabelServer? robotLabelServer = (RobotLabelServer?) null;
    RobotComponentFactory? cmpntFactory = (RobotComponentFactory?) null;
    RobotSelectionFactory? robotSelectionFactory = (RobotSelectionFactory?) null;
    if (clr != null)
    {
      robotParamServer = clr.ExtParams;
      robotObjObjectServer = clr.Objects;
      robotLabelServer = clr.Labels;
      cmpntFactory = a_options.componentFactory;
      robotObjObjectServer.BeginMultiOperation();
      robotSelectionFactory = a_options.robotStructure.Selections;
    }
    int last2 = this.Data.Surfaces.Last + 1;
    if (last2 > 1)
    {
      if (clr == null)
      {
        Model targetModel = a_options.targetModel;
        for (int index = 1; index < last2; ++index)
        {
          SurfaceElement surface = this.Data.Surfaces[index];
          if (surface != null && (a_options.BakeAll || surface.Status == StructObj.STATUS.ACTIVE))
          {
            // An SMX panel is built from the surface's node indices and refers to its thickness
            // through PanelSectionId = PropID.
            Schema.Panel panel = targetModel.Data.AddPanel((IEnumerable<int>) surface.NodeIndices);
            panel.PanelSectionId = surface.PropID;
          }
        }
      }
      else
      {
        // Finite element numbers continue after the bar numbers: with Bars.Last = 10, the first
        // baked surface gets 11 and the next gets 12. The number is stored on the surface.
        int l = this.Data.Bars.Last + 1;
        RobotFiniteElementServer finiteElems = clr.FiniteElems;
        for (int index = 1; index < last2; ++index)
        {
          SurfaceElement surface = this.Data.Surfaces[index];
          if (surface != null && (a_options.BakeAll || surface.Status == StructObj.STATUS.ACTIVE))
          {
            surface.Number = l++;
            RobotNumbersArray robotNumbersArray = new RobotNumbersArrayClass();
            int upperBound = surface.NodeIndices.Length;
            // Host number arrays are 1-based, so index2 - 1 maps to the 0-based NodeIndices.
            robotNumbersArray.SetSize(upperBound);
            for (int index2 = 1; index2 <= upperBound; ++index2)
              robotNumbersArray.Set(index2, surface.NodeIndices[index2 - 1]);
            finiteElems?.Create(surface.Number, (IRobotNumbersArray) robotNumbersArray, false);
            // Only surfaces with LocalIndex <= 0 are grouped by thickness, and only when more than
            // one thickness slot exists.
            if (surface.LocalIndex <= 0)
            {
              flag2 = true;
              if (flag1)
                intListList[surface.PropID].Add(surface.Number);
            }
          }
        }
        finiteElems.Update();
        if (flag2)
        {
          // The single-thickness object covers all finite elements, so surfaces with LocalIndex >
          // 0 are included too. Any error here is printed, and the bake goes on.
          if (last1 == 2)
          {
            try
            {
              // Object type 5 is used for the full finite element selection. The single thickness
              // comes from Profiles[1].
              RobotSelection selection = robotSelectionFactory.CreateFull((IRobotObjectType) 5);
              string str1 = selection.ToText().Trim();
              int num5 = robotObjObjectServer.FreeNumber;
              robotObjObjectServer.CreateOnFiniteElems(str1, num5);
              RobotObjObject robotObjObject1 = (RobotObjObject) robotObjObjectServer.Get(num5);
              if (robotObjObject1 != null)
              {
                ((IRobotObjMesh) robotObjObject1.Mesh).Freeze = true;
                Struct2DProp cmd = this.Data.Profiles[1];
                if (cmd != null)
                  robotObjObject1.SetLabel(IRobotLabelType.I_LT_PANEL_THICKNESS, cmd.Name);
                robotObjObject1.Update();
                robotParamServer.SetParam(robotObjObject1.UniqueId, StringTable.qtp(18247), StringTable.qtp(18385));
              }
            }
            catch (Exception ex)
            {
              ggBasic.printMessage(StringTable.qtp(18393) + ex.Message);
            }
          }
          else
          {
            // Otherwise each thickness slot with grouped elements gets its own object. A selection
            // of those element numbers is made, FreeNumber is read just before creation as the new
            // object's number, the mesh is frozen, and the slot's thickness label and the fixed
            // parameter are set.
            for (int index = 1; index < last1; ++index)
            {
              List<int> source = intListList[index];
              if (source.Count > 0)
              {
                IRobotSelection selection = robotSelectionFactory.Create((IRobotObjectType) 5);
                for (int index3 = 0; index3 < source.Count; ++index3)
                  selection.AddOne(source[index3]);
                int num3 = robotObjObjectServer.FreeNumber;
                string str2 = selection.ToText();
                robotObjObjectServer.CreateOnFiniteElems(str2, num3);
                IRobotDataObject iRobotDataObject = robotObjObjectServer.Get(num3);
                if (iRobotDataObject != null)
                {
                  iRobotObjObject1 = iRobotDataObject as IRobotObjObject;
                  ((IRobotObjMesh) iRobotObjObject1.Mesh).Freeze = true;
                  Struct2DProp cmd = this.Data.Profiles[index];
                  if (cmd != null)
                    iRobotObjObject1.SetLabel(IRobotLabelType.I_LT_PANEL_THICKNESS, cmd.Name);
                  iRobotObjObject1.Update();
                  robotParamServer.SetParam(iRobotObjObject1.UniqueId, StringTable.qtp(18247), StringTable.qtp(18385));
                }
              }
            }
          }
        }
      }
    }
    // CreateRobotObject may append polylines to polylineList. Each of them becomes a separate
    // contour object after all panels are made.
    List<Polyline> polylineList = new List<Polyline>();
    int last4 = this.Data.Panels.Last + 1;
    if (clr == null)
    {
      Model targetModel = a_options.targetModel;
      for (int index = 1; index < last4; ++index)
      {
        RobotPanel robotPanel = this.Data.Panels[index];
        if (robotPanel != null && (robotPanel.Status == StructObj.STATUS.ACTIVE || a_options.BakeAll))
          robotPanel.CreateSchemaPanel(targetModel);
      }
    }
    else
    {
      for (int index = 1; index < last4; ++index)
      {
        RobotPanel robotPanel = this.Data.Panels[index];
        if (robotPanel != null && (robotPanel.Status == StructObj.STATUS.ACTIVE || a_options.BakeAll))
        {
          iRobotObjObject1 = robotPanel.CreateRobotObject(robotObjObjectServer, cmpntFactory, robotParamServer, robotLabelServer, robotSelectionFactory, polylineList);
          robotParamServer.SetParam(iRobotObjObject1.UniqueId, StringTable.qtp(18247), StringTable.qtp(18385));
        }
      }
    }
    for (int index = 0; index < polylineList.Count; ++index)
    {
      Polyline polyline = polylineList[index];
      if (clr != null)
      {
        // Component type 41 is cast to a points array whose Set takes 1-based positions, hence
        // index4 + 1. FreeNumber is read just before CreateContour so that the new contour can be
        // fetched by that number.
        RobotPointsArray obj = (RobotPointsArray) cmpntFactory.Create((IRobotComponentType) 41);
        obj.SetSize(polyline.Count);
        for (int index4 = 0; index4 < polyline.Count; ++index4)
        {
          Point3d point3d = polyline[index4];
          obj.Set(index4 + 1, point3d.X, point3d.Y, point3d.Z);
        }
        int freeNumber = robotObjObjectServer.FreeNumber;
        robotObjObjectServer.CreateContour(freeNumber, obj);
        RobotObjObject robotObjObject2 = (RobotObjObject) robotObjObjectServer.Get(freeNumber);
        robotObjObject2.Initialize();
      }
    }
    // Surface loads and solid items are host-only: the clr check inside each condition skips them
    // entirely for an SMX bake.
    int last5 = this.Data.SurfaceLoads.Last + 1;
    for (int index = 1; index < last5; ++index)
    {
      StructLathe lathe = this.Data.SurfaceLoads[index];
      if (lathe != null && (lathe.Status == StructObj.STATUS.ACTIVE || a_options.BakeAll) && clr != null)
      {
        iRobotObjObject1 = lathe.CreateLatheObject(robotObjObjectServer);
        if (a_options.setParameters)
          robotParamServer.SetParam(iRobotObjObject1.UniqueId, StringTable.qtp(18247), StringTable.qtp(18385));
      }
    }
    int last7 = this.Data.ListItems.Last + 1;
    if (last7 > 1)
    {
      for (int index = 1; index < last7; ++index)
      {
        BrepSolidObject solid = this.Data.ListItems[index];
        if (solid != null && (solid.Status == StructObj.STATUS.ACTIVE || a_options.BakeAll) && clr != null)
        {
          iRobotObjObject1 = solid.CreateRobotSolid(robotObjObjectServer, cmpntFactory);
          robotParamServer.SetParam(iRobotObjObject1.UniqueId, StringTable.qtp(18247), StringTable.qtp(18385));
        }
      }
    }
    if (clr != null)
      robotObjObjectServer.EndMultiOperation();
  }

  private void BakeGridLines(StructureAnalysisModel.BakeOptions a_options, StructureAnalysisModel.BakeFactory a_factory)
  {
  }

  private void BakeLinesAndAreas(StructureAnalysisModel.BakeOptions a_options)
  {
    // Lines and areas are only counted and logged. Nothing is sent to SMX or the host for them,
    // and each count reaches the summary only when it is non-zero.
    int num1 = 0;
    int last2 = this.Data.Lines.Last + 1;
    for (int index2 = 1; index2 < last2; ++index2)
    {
      StructLine structLine = this.Data.Lines[index2];
      if (structLine != null && (structLine.Status == StructObj.STATUS.ACTIVE || a_options.BakeAll))
      {
        ++num1;
        string str = structLine.ToString();
        if (a_options.logBuilder != null)
          a_options.logBuilder.Append($"{str}{StringTable.qtp(17835)}");
      }
    }
    if (num1 > 0)
      a_options.summaryBuilder.Append(StringTable.qtp(17840) + num1.ToString());
    int num2 = 0;
    int last3 = this.Data.Areas.Last + 1;
    for (int index2 = 1; index2 < last3; ++index2)
    {
      StructArea structArea = this.Data.Areas[index2];
      if (structArea != null && (structArea.Status == StructObj.STATUS.ACTIVE || a_options.BakeAll))
      {
        ++num2;
        string str = structArea.ToString();
        if (a_options.logBuilder != null)
          a_options.logBuilder.Append($"{str}{StringTable.qtp(17835)}");
      }
    }
    if (num2 > 0)
      a_options.summaryBuilder.Append(StringTable.qtp(17484) + num2.ToString());
  }

  /// <summary>
  /// Host only. Node lists use their own text. Element and region lists are rebuilt from the
  /// current numbers (ID, Number) of the referenced bars or panels, sorted by index.
  /// </summary>
  private void BakeGroups(StructureAnalysisModel.BakeOptions a_options)
  {
    // Lists.Last is inclusive here. Group creation needs a host, so an SMX bake loops through the
    // lists without writing anything.
    int last3 = this.Data.Lists.Last;
    RobotGroupServer? robotGroupServer = a_options.robotStructure == null ? (RobotGroupServer?) null : a_options.robotStructure.Groups;
    for (int index = 1; index <= last3; ++index)
    {
      StructList cnj = this.Data.Lists[index];
      if (cnj != null && (cnj.Status == StructObj.STATUS.ACTIVE || a_options.BakeAll) && robotGroupServer != null)
      {
        if (cnj.Type == StructListType.NODE)
        {
          robotGroupServer.Create(IRobotObjectType.I_OT_NODE, cnj.Name, cnj.dpy, ggBasic.ToRGB(cnj.mColor));
        }
        else if (cnj.Type == StructListType.ELEMENT)
        {
          // ExpandIds receives the list collection of the list's own ModelContext, which may
          // differ from this model, and bars are looked up there too. For example, ids {7, 3} sort
          // to {3, 7}, and bars with ID 3 and 7 give the text delimiter, 3, delimiter, 7. Indices
          // with no bar are skipped.
          List<int> intList2 = cnj.ExpandIds(cnj.ModelContext.Data.Lists);
          intList2.Sort();
          string str = "";
          foreach (int index1 in intList2)
          {
            StructElem structElem = cnj.ModelContext.Data.Bars[index1];
            if (structElem != null)
              str = str + StringTable.qtp(17434) + structElem.ID.ToString();
          }
          // Substring(1) drops the delimiter in front of the first number; an empty list stays empty.
          DelimitedStructList list = new DelimitedStructList(0, "", str.Length > 0 ? str.Substring(1) : str, StructListType.ELEMENT);
          robotGroupServer.Create(IRobotObjectType.I_OT_BAR, cnj.Name, list.dpy, ggBasic.ToRGB(cnj.mColor));
        }
        else if (cnj.Type == StructListType.REGION)
        {
          List<int> intList3 = cnj.ExpandIds(cnj.ModelContext.Data.Lists);
          intList3.Sort();
          string str = "";
          foreach (int index2 in intList3)
          {
            // Regions take each panel's host Number, not its ID, so the numbers must already be
            // set on the panels; BakePanels runs earlier in BakeCore.
            RobotPanel robotPanel = cnj.ModelContext.Data.Panels[index2];
            if (robotPanel != null)
              str = str + StringTable.qtp(17434) + robotPanel.Number.ToString();
          }
          DelimitedStructList list = new DelimitedStructList(0, "", str.Length > 0 ? str.Substring(1) : str, StructListType.REGION);
          robotGroupServer.Create((IRobotObjectType) 4, cnj.Name, list.dpy, ggBasic.ToRGB(cnj.mColor));
        }
      }
    }
  }

  private void BakeCombinations(StructureAnalysisModel.BakeOptions a_options)
  {
    // A combination goes to SMX when a target model exists and to the host case server otherwise.
    // Each combination has its own try block, so one failure is printed and the rest are still
    // written. No count is added to the summary.
    RobotCaseServer? robotCaseServer = a_options.robotStructure == null ? (RobotCaseServer?) null : a_options.robotStructure.Cases;
    Model? targetModel = a_options.targetModel;
    int last1 = this.Data.LoadCaseCombinations.Last + 1;
    for (int index = 1; index < last1; ++index)
    {
      StructLoadCaseCombination cmy = this.Data.LoadCaseCombinations[index];
      if (cmy != null)
      {
        try
        {
          string str = cmy.ToString();
          if (str != "")
          {
            if (a_options.logBuilder != null)
              a_options.logBuilder.Append($"{str}{StringTable.qtp(19386)}");
            if (targetModel != null)
              targetModel.Data.LoadCombinations.Add(cmy.SmxCombination);
            else
              cmy.CreateRobotCombination(robotCaseServer);
          }
        }
        catch (Exception ex)
        {
          ggBasic.printMessage(StringTable.qtp(19389) + cmy.ToString() + StringTable.qtp(19042) + ex.Message);
        }
      }
    }
  }

  private void BakeLoads(StructureAnalysisModel.BakeOptions a_options, StructureAnalysisModel.BakeFactory a_factory)
  {
    int num1 = 0;
    RobotCaseServer? robotCaseServer = a_options.robotStructure != null ? a_options.robotStructure.Cases : (RobotCaseServer?) null;
    int last = this.Data.LoadCases.Last + 1;
    // In the SMX branch, every non-crp case becomes a Schema.LoadCase that keeps its ID, whatever
    // its status or BakeAll. Loads add themselves through AddToSmxModel, whose return values are
    // summed but not added to the summary.
    if (robotCaseServer == null)
    {
      Model model = a_options.targetModel;
      for (int index1 = 1; index1 < last; ++index1)
      {
        StructLoadCase cmw = this.Data.LoadCases[index1];
        if (cmw != null && !cmw.crp)
        {
          Schema.LoadCase loadCase = new Schema.LoadCase() { Name = cmw.Name };
          loadCase.Id = cmw.ID;
          model.Data.LoadCases.Add(loadCase);
          ++num1;
        }
      }
      a_options.summaryBuilder.Append(StringTable.qtp(19198) + num1.ToString());
      num1 = 0;
      int last2 = this.Data.Loads.Last + 1;
      for (int index = 1; index < last2; ++index)
      {
        StructLoad cmx = this.Data.Loads[index];
        if (cmx != null && (a_options.BakeAll || cmx.Status == StructObj.STATUS.ACTIVE))
          num1 += cmx.AddToSmxModel(model.Data);
      }
      return;
    }
    // Indexed by case number (ID), so every case number must be below LoadCases.Last + 1.
    IRobotSimpleCase[] irobotSimpleCaseArray = new IRobotSimpleCase[last];
    List<IRobotSimpleCase> irobotSimpleCaseList = new List<IRobotSimpleCase>();
    // Existing host simple cases are collected first so that a model case can reuse one with the
    // same name instead of creating a duplicate.
    RobotCaseCollection all = robotCaseServer.GetAll();
    for (int index1 = 1; index1 < all.Count + 1; ++index1)
    {
      if (all.Get(index1) is IRobotSimpleCase robotSimpleCase)
        irobotSimpleCaseList.Add(robotSimpleCase);
    }
    foreach (StructLoadCase cmw in this.Data.LoadCases)
    {
      if (cmw != null && !cmw.crp)
      {
        string str = cmw.ToString();
        if (!string.IsNullOrEmpty(str))
        {
          ++num1;
          if (a_options.logBuilder != null)
            a_options.logBuilder.Append($"{str}{StringTable.qtp(19101)}");
          // Names are matched case-insensitively, and the first match is stored at the case's ID
          // even if its host number differs. Without a match, a new simple case is created with
          // the case ID and analysis type Nature plus 1; LoadRobotModel reverses this by
          // subtracting 1.
          foreach (RobotSimpleCase robotSimpleCase in irobotSimpleCaseList)
          {
            if (string.Compare(robotSimpleCase.Name, cmw.Name, true) == 0)
            {
              irobotSimpleCaseArray[cmw.ID] = robotSimpleCase;
              break;
            }
          }
          IRobotSimpleCase robotSimpleCase1 = irobotSimpleCaseArray[cmw.ID];
          if (robotSimpleCase1 == null)
            robotSimpleCase1 = robotCaseServer.CreateSimple(cmw.ID, cmw.Name, cmw.mType, (IRobotCaseAnalizeType) (1 + (int) cmw.Nature));
          // CanBake receives the host case and the options. The case is then stored at index ID
          // for the load loop below.
          cmw.CanBake(robotSimpleCase1, a_options);
          irobotSimpleCaseArray[cmw.ID] = robotSimpleCase1;
        }
      }
    }
    if (num1 > 0)
      a_options.summaryBuilder.Append(StringTable.qtp(19198) + num1.ToString());
    num1 = 0;
    int last1 = this.Data.Loads.Last + 1;
    for (int index = 1; index < last1; ++index)
    {
      StructLoad cmx = this.Data.Loads[index];
      if (cmx != null && (a_options.BakeAll || cmx.Status == StructObj.STATUS.ACTIVE))
      {
        // Load-to-mass conversions go to the host case numbered -1, and every other load goes to
        // the case stored at its LoadCaseId. A load whose case was skipped finds null and is
        // neither logged, written nor counted. LoadCaseId must also be below LoadCases.Last + 1 to
        // index the array.
        IRobotSimpleCase a_case = cmx is LoadToMassConversion ? robotCaseServer.Get(-1) as IRobotSimpleCase : irobotSimpleCaseArray[cmx.LoadCaseId];
        if (a_case != null)
        {
          string str = cmx.ToString();
          if (a_options.logBuilder != null)
            a_options.logBuilder.Append($"{str}{StringTable.qtp(19101)}");
          cmx.CanBakeRobot(a_case);
          ++num1;
        }
      }
    }
    if (num1 <= 0)
      return;
    a_options.summaryBuilder.Append(StringTable.qtp(19104) + num1.ToString());
  }

  internal string GetCategory(string category) => DefaultCategory;

  internal string GetReportFooter() => StringTable.qtp(18916);

  /// <summary>
  /// Reads text in blocks opened by header lines: node rows, bar rows, a block that is skipped, and
  /// a block of sections with materials. Lines for which FieldTextUtil.cbw is true are ignored. It
  /// returns true in every case.
  /// </summary>
  internal bool ParseModelText(List<string> lines, StructObj.STATUS a_status)
  {
    int count1 = lines.Count;
    for (int index1 = 0; index1 < count1; ++index1)
    {
      string line = lines[index1];
      if (FieldTextUtil.cbw(line))
        continue;
      List<string> splitStringParsedEmptyValues = FieldTextUtil.cbs(line);
      if (line.StartsWith(StringTable.qtp(18926), true, CultureInfo.CurrentCulture))
      {
        // A header is recognised only when its line splits into at most one field. A line that
        // starts with the header text but has more fields is passed over.
        if (splitStringParsedEmptyValues.Count > 1)
          continue;
        int num2;
        for (num2 = index1 + 1; num2 < count1; ++num2)
        {
          if (!FieldTextUtil.cbw(lines[num2]))
          {
            // An empty line ends the node block. Each row is prefixed with ROBOTNode.DefaultLabel
            // before splitting, so the row's first value arrives as the second field, and the
            // block ends at the first row whose second field is not an integer.
            if (lines[num2] == "")
              break;
            List<string> nodeFields = FieldTextUtil.cbs(ROBOTNode.DefaultLabel + lines[num2]);
            if (nodeFields.Count < 1 || !int.TryParse(nodeFields[1], out int _))
              break;
            ROBOTNode robotNode = ROBOTNode.ParseFromList(this, nodeFields);
            if (robotNode != null)
              this.Data.RobotNodes.Add(robotNode);
          }
        }
        // index1 is set to one before the line that stopped the block, so the outer loop's ++
        // examines that line next, and a header right after a block is still seen.
        index1 = num2 - 1;
      }
      else if (line.StartsWith(StringTable.qtp(18930), true, CultureInfo.CurrentCulture))
      {
        if (splitStringParsedEmptyValues.Count > 1)
          continue;
        int num4;
        for (num4 = index1 + 1; num4 < count1; ++num4)
        {
          if (!FieldTextUtil.cbw(lines[num4]))
          {
            // Bar rows get the same treatment with RobotBar.DefaultSectionLabel as the prefix. A
            // row with fewer than two fields, or with a non-integer second field, ends the block.
            List<string> list = FieldTextUtil.cbs(RobotBar.DefaultSectionLabel + lines[num4]);
            if (list.Count < 2 || !int.TryParse(list[1], out int _))
              break;
            RobotBar robotBar = RobotElement.ParseBarFields(list, this);
            if (robotBar != null)
              this.Data.AddBar(robotBar);
          }
        }
        index1 = num4 - 1;
      }
      else if (line.StartsWith(StringTable.qtp(18843), true, CultureInfo.CurrentCulture))
      {
        // The skipped block runs to the next empty line, and the outer ++ then steps past that
        // empty line.
        while (index1 < count1 && lines[index1] != "")
          ++index1;
      }
      else if (line.StartsWith(StringTable.qtp(18875), true, CultureInfo.CurrentCulture))
      {
        // next1 and next2 start at the first free section and material indices. A row whose second
        // field is an integer lists bar IDs followed by a section definition. Any other row names
        // a material.
        int next1 = this.Data.Sections.NextIndex(1);
        int next2 = this.Data.Materials.NextIndex(1);
        int num5;
        for (num5 = index1 + 1; num5 < count1; ++num5)
        {
          if (FieldTextUtil.cbw(lines[num5]))
            continue;
          List<string> splitStringParsedCleaned = FieldTextUtil.cbs(lines[num5]);
          if (splitStringParsedCleaned.Count < 1)
            break;
          if (splitStringParsedCleaned.Count > 1 && int.TryParse(splitStringParsedCleaned[1], out int _))
          {
            int count2 = splitStringParsedCleaned.Count;
            int index2;
            // Leading integer fields are bar IDs: each existing bar gets the current section index
            // as PropID and the current material index as dst. The first non-integer field starts
            // the section definition. For example, fields 12, 14, X give bars 12 and 14, and Def
            // is built from X onward.
            for (index2 = 0; index2 < count2; ++index2)
            {
              if (!int.TryParse(splitStringParsedCleaned[index2], out int result))
                break;
              RobotBar byId = this.Data.Bars.getByID(result);
              if (byId != null)
              {
                byId.PropID = next1;
                byId.dst = next2;
              }
            }
            RobotSect robotSect = new RobotSect();
            robotSect.ID = next1;
            robotSect.Def = RobotSect.FormatToken(splitStringParsedCleaned, index2);
            next1 = this.Data.Sections.NextIndex(next1 + 1);
            this.Data.Sections.Add(robotSect);
          }
          else
          {
            // NextIndex(next2) returns next2 itself while that slot is free, so the first material
            // takes the slot that earlier bar rows already used. Later bar rows keep this material
            // until another material row moves next2 on. For example, with slot 3 free, a material
            // row takes 3, its bar rows get dst 3, and the next material row takes the next free
            // slot. The name is the first field with a string-table text removed.
            next2 = this.Data.Materials.NextIndex(next2);
            StructMaterial structMaterial = new StructMaterial(next2, splitStringParsedCleaned[0].Replace(StringTable.qtp(18879), ""));
            this.Data.Materials.Add(structMaterial);
          }
        }
        index1 = num5 - 1;
      }
    }
    return true;
  }

  /// <summary>
  /// Clears ReleaseLabels and LabelNames for both targets. For a host it then opens the template
  /// when one is given, or starts a new project when perform_bake is set. A template path that does
  /// not exist is printed and thrown, and BakeCore's catch turns that into a null result.
  /// </summary>
  private void PrepareProject(
    StructureAnalysisModel.BakeOptions a_options,
    IRobotApplication? a_app,
    bool perform_bake,
    IRobotProjectType enumType)
  {
    this.Data.ReleaseLabels.Clear();
    this.Data.LabelNames.Clear();
    if (a_app == null)
      return;
    if (string.IsNullOrEmpty(a_options.TemplatePath))
    {
      if (perform_bake)
        a_app.Project.New(enumType);
      return;
    }
    if (File.Exists(a_options.TemplatePath))
    {
      a_app.Project.Open(a_options.TemplatePath);
      return;
    }
    string str = StringTable.qtp(18436) + a_options.TemplatePath;
    ggBasic.printMessage(str);
    throw new Exception(str);
  }

  internal bool LoadRobotProject(string a_filename) => this.LoadRobotModel(StructObj.STATUS.ACTIVE, a_filename);

  /// <summary>
  /// Reads a host project into Data. It takes nodes with restraints from support labels; sections,
  /// materials and cables from labels; bars; finite elements as surfaces; contour objects as
  /// panels; and simple cases with four kinds of load records plus combinations of type
  /// I_CT_COMBINATION. A new application instance is made non-interactive while reading.
  /// </summary>
  internal bool LoadRobotModel(StructObj.STATUS eImportStatusFlag, string a_filename)
  {
    ggBasic.printMessage(StringTable.qtp(18484));
    IRobotApplication robotApplication1 = new RobotApplicationClass();
    RobotProject project = robotApplication1.Project;
    robotApplication1.Interactive = 0;
    // A file is opened only when the application has no active project; an already active project
    // is read as it is. The dialog is shown only when no file name is given. If no project is
    // active afterwards, false is returned with the application made interactive again.
    if (project.IsActive == 0)
    {
      if (!string.IsNullOrEmpty(a_filename))
      {
        project.Open(a_filename);
      }
      else
      {
        OpenFileDialog openFileDialog = new OpenFileDialog();
        openFileDialog.CheckFileExists = true;
        openFileDialog.Filter = StringTable.qtp(18617);
        if (openFileDialog.ShowDialog() == DialogResult.OK)
          project.Open(openFileDialog.FileName);
      }
      if (project.IsActive == 0)
      {
        ggBasic.printMessage(StringTable.qtp(20321));
        robotApplication1.Interactive = 1;
        return false;
      }
    }
    this.projectName = robotApplication1.Project.Name;
    RobotStructure structure = project.Structure;
    IRobotNodeServer nodes = structure.Nodes;
    IRobotCollection all1 = nodes.GetAll();
    for (int index = 1; index <= all1.Count; ++index)
    {
      RobotNode robotNode = (RobotNode) all1.Get(index);
      ROBOTNode robotNode1 = new ROBOTNode(robotNode.Number, new Point3d(robotNode.X, robotNode.Y, robotNode.Z));
      // Only the six fixed directions of a support label are read, with a non-zero flag counting
      // as fixed. Stiffness values and rotations are not carried over.
      if (Convert.ToBoolean(robotNode.HasLabel(IRobotLabelType.I_LT_SUPPORT)))
      {
        IRobotLabel label = robotNode.GetLabel(IRobotLabelType.I_LT_SUPPORT);
        if (label != null)
        {
          IRobotNodeSupportData data = (IRobotNodeSupportData) label.Data;
          robotNode1.RestraintData = new StructNodeRestraint(Convert.ToBoolean(data.UX), Convert.ToBoolean(data.UY), Convert.ToBoolean(data.UZ), Convert.ToBoolean(data.RX), Convert.ToBoolean(data.RY), Convert.ToBoolean(data.RZ));
        }
      }
      this.Data.RobotNodes.Add(robotNode1);
    }
    IRobotLabelServer labels = structure.Labels;
    IRobotCollection all2 = labels.GetAll();
    List<string> stringList = new List<string>();
    List<IRobotBarReleaseData> barReleaseDataList = new List<IRobotBarReleaseData>();
    // Labels are walked from the last to the first. Sections, bar offsets and type 22 leave
    // through continue, so no summary line is printed for them. Every other label, including one
    // whose handling threw, ends with a printed line of its index, name, type and unique id.
    for (int index = all2.Count; index > 0; --index)
    {
      IRobotLabel robotLabel = (IRobotLabel) all2.Get(index);
      try
      {
        if (robotLabel.Type == IRobotLabelType.I_LT_BAR_SECTION)
        {
          IRobotBarSectionData data1 = (IRobotBarSectionData) robotLabel.Data;
          // A section whose name already exists in Data gets that section's ID, and a new name
          // takes the first free index.
          RobotSect robotSect1 = this.Data.Sections.establishByName(robotLabel.Name);
          RobotSect robotSect = new RobotSect(robotLabel.UserId, robotLabel.Name, data1);
          robotSect.ID = robotSect1 == null ? this.Data.Sections.NextIndex(1) : robotSect1.ID;
          this.Data.Sections.Add(robotSect);
          continue;
        }
        if (robotLabel.Type == IRobotLabelType.I_LT_MATERIAL)
        {
          IRobotMaterialData data2 = (IRobotMaterialData) robotLabel.Data;
          // RO is divided by 9.806 to undo the factor BakeMaterials applies. The host type is cast
          // by value to the model's material type.
          StructMaterial structMaterial = new StructMaterial(this.Data.Materials.NextIndex(1), data2.Name, data2.E, data2.NU, data2.GMean, data2.RO / 9.806, data2.LX, data2.DumpCoef, (StructMaterial.MaterialTypes) data2.Type);
          this.Data.Materials.Add(structMaterial);
        }
        else if (robotLabel.Type == (IRobotLabelType) 21)
        {
          IRobotCladdingData data3 = (IRobotCladdingData) robotLabel.Data;
          string str = StringTable.qtp(20235);
          IRobotCladdingType type = data3.Type;
          ggBasic.printMessage(string.Concat(str, type.ToString(), StringTable.qtp(20245)));
        }
        else
        {
          if (robotLabel.Type == IRobotLabelType.I_LT_BAR_OFFSET)
            continue;
          if (robotLabel.Type == (IRobotLabelType) 22)
            continue;
          if (robotLabel.Type == IRobotLabelType.I_LT_BAR_CABLE)
          {
            IRobotBarCableData data6 = (IRobotBarCableData) robotLabel.Data;
            RobotSect robotSect2 = new RobotSect(this.Data.Sections.NextIndex(1), robotLabel.Name, data6);
            this.Data.Sections.Add(robotSect2);
          }
          else if (robotLabel.Type == IRobotLabelType.I_LT_BAR_RELEASE)
          {
            IRobotBarReleaseData data7 = (IRobotBarReleaseData) robotLabel.Data;
            barReleaseDataList.Add(data7);
          }
          else
          {
            // Any other label type is recorded once by its type name.
            string str1 = robotLabel.Type.ToString();
            if (!stringList.Contains(str1))
              stringList.Add(robotLabel.Type.ToString());
          }
        }
      }
      catch (Exception ex)
      {
        ggBasic.printMessage(StringTable.qtp(19588) + ex.Message + StringTable.qtp(20245));
      }
      string[] strArray = new string[7]
      {
        index.ToString(),
        robotLabel.Name,
        StringTable.qtp(22303),
        null,
        null,
        null,
        null
      };
      IRobotLabelType type2 = robotLabel.Type;
      strArray[3] = type2.ToString();
      strArray[4] = StringTable.qtp(22303);
      int num = robotLabel.UniqueId;
      strArray[5] = num.ToString();
      strArray[6] = StringTable.qtp(22317);
      ggBasic.printMessage(string.Concat(strArray));
    }
    IRobotBarServer bars = structure.Bars;
    IRobotCollection all3 = bars.GetAll();
    // A bar that fails to convert is skipped without any message.
    for (int index = 1; index <= all3.Count; ++index)
    {
      try
      {
        RobotOM.RobotBar elem = (RobotOM.RobotBar) all3.Get(index);
        RobotBar robotBar = new RobotBar(elem, this);
        this.Data.AddBar(robotBar);
      }
      catch (Exception)
      {
      }
    }
    IRobotFiniteElementServer finiteElems = structure.FiniteElems;
    IRobotCollection all4 = finiteElems.GetAll();
    for (int index = 1; index <= all4.Count; ++index) // Robot collections count from 1
    {
      RobotFiniteElement elem = (RobotFiniteElement) all4.Get(index);
      SurfaceElement surface = new SurfaceElement(elem);
      this.Data.AddSurface(surface);
    }
    RobotObjObjectServer objects = structure.Objects;
    IRobotCollection all5 = objects.GetAll();
    for (int index = 1; index <= all5.Count; ++index)
    {
      // Only objects whose main geometry is a contour are read. Each segment gives its start point
      // P1, so a contour of n segments gives n points.
      if (all5.Get(index) is RobotObjObject robotObjObject && robotObjObject.Main.GetGeometry() is RobotGeoContour robotGeoContour)
      {
        IRobotCollection robotCollection = robotGeoContour.Segments;
        List<Point3d> point3dList = new List<Point3d>();
        for (int index1 = 1; index1 <= robotCollection.Count; ++index1)
        {
          if (robotCollection.Get(index1) is RobotGeoSegment robotGeoSegment)
          {
            Point3d point3d = new Point3d(robotGeoSegment.P1.X, robotGeoSegment.P1.Y, robotGeoSegment.P1.Z);
            point3dList.Add(point3d);
          }
        }
        // A contour needs more than three points to become a panel, so a three-segment contour is
        // dropped. The panel is built with the object's collection position, an undefined type,
        // empty supports and releases, and default meshing.
        if (point3dList.Count > 3)
        {
          List<RobotPanel.RobotEdgeSupport> sp_support = new List<RobotPanel.RobotEdgeSupport>();
          List<StructElementRelease> edge_releases = new List<StructElementRelease>();
          RobotPanel robotPanel = new RobotPanel(index, new Polyline((IEnumerable<Point3d>) point3dList), (List<Polyline>) null, "", RobotPanel.Type.UNDEFINED, sp_support, edge_releases, (RobotSupport) null, this, Vector3d.Unset, new RobotMeshing());
          this.Data.Panels.Add(robotPanel);
        }
      }
    }
    RobotCaseCollection all6 = structure.Cases.GetAll();
    int index1Load = 1;
    for (int index2 = 1; index2 <= all6.Count; ++index2)
    {
      object caseObject = all6.Get(index2);
      // Only I_CT_COMBINATION combinations are read, and they keep only the cases with non-zero
      // factors. For example, factors 1.35, 0 and 1.5 on cases 1, 2 and 3 give cases 1 and 3 with
      // 1.35 and 1.5.
      if (caseObject is IRobotCaseCombination robotCaseCombination)
      {
        if (robotCaseCombination.Type == IRobotCaseType.I_CT_COMBINATION)
        {
          List<int> intList = new List<int>();
          List<double> doubleList = new List<double>();
          for (int index3 = 1; index3 <= robotCaseCombination.CaseFactors.Count; ++index3)
          {
            RobotCaseFactor factor = robotCaseCombination.CaseFactors.Get(index3);
            if (factor.Factor != 0.0)
            {
              doubleList.Add(factor.Factor);
              intList.Add(factor.CaseNumber);
            }
          }
          StructLoadCaseCombination loadCaseCombination = new StructLoadCaseCombination(robotCaseCombination.Number, robotCaseCombination.Name, (StructLoadCaseCombination.Type) robotCaseCombination.CombinationType, intList, doubleList);
          this.Data.LoadCaseCombinations.Add(loadCaseCombination);
        }
      }
      else if (caseObject is IRobotSimpleCase irobotSimpleCase)
      {
        // The case takes its host number. Nature is cast to the model's type, and AnalizeType
        // minus one becomes its nature, matching the plus one used when baking.
        this.Data.LoadCases.Add(new StructLoadCase(irobotSimpleCase.Number, irobotSimpleCase.Name, (StructLoadCase.TYPE) irobotSimpleCase.Nature, (StructLoadCase.NATURE) (irobotSimpleCase.AnalizeType - 1)));
        int count = irobotSimpleCase.Records.Count;
        for (int index4 = 1; index4 <= count; ++index4)
        {
          IRobotLoadRecord record = irobotSimpleCase.Records.Get(index4);
          if (record.Type == IRobotLoadRecordType.I_LRT_NODE_FORCE)
          {
            Vector3d udlDir = new Vector3d(record.GetValue((short) 0), record.GetValue((short) 1), record.GetValue((short) 2));
            StructLoadNode structLoadNode = new StructLoadNode(record.Objects.ToText(), irobotSimpleCase.Number, 0, udlDir, Vector3d.Zero);
            int num;
            // NextIndex gives the next free load slot from index1Load, so load numbers grow across all
            // cases.
            structLoadNode.ID = num = this.Data.Loads.NextIndex(index1Load);
            index1Load = num;
            this.Data.Loads.Add(structLoadNode);
          }
          else if (record.Type == IRobotLoadRecordType.I_LRT_BAR_UNIFORM)
          {
            Vector3d udlVec = new Vector3d(record.GetValue((short) 0), record.GetValue((short) 1), record.GetValue((short) 2));
            StructLoadBeamUDL loadBeamUdl = new StructLoadBeamUDL(record.Objects.ToText(), irobotSimpleCase.Number, Convert.ToBoolean(record.GetValue((short) 11)), Convert.ToBoolean(record.GetValue((short) 12)), udlVec);
            int num;
            loadBeamUdl.ID = num = this.Data.Loads.NextIndex(index1Load);
            index1Load = num;
            this.Data.Loads.Add(loadBeamUdl);
          }
          else if (record.Type == IRobotLoadRecordType.I_LRT_BAR_DILATATION)
          {
            // A dilatation record becomes a strain load only when its value at index 13 is
            // non-zero; otherwise it is dropped without a message. Unknown record types print a
            // message.
            if (Convert.ToBoolean(record.GetValue((short) 13)))
            {
              StructLoadBeamStrain loadBeamStrain = new StructLoadBeamStrain(record.Objects.ToText(), irobotSimpleCase.Number, record.GetValue((short) 0));
              int num;
              loadBeamStrain.ID = num = this.Data.Loads.NextIndex(index1Load);
              index1Load = num;
              this.Data.Loads.Add(loadBeamStrain);
            }
          }
          else if (record.Type == IRobotLoadRecordType.I_LRT_BAR_THERMAL)
          {
            Vector3d strain1 = new Vector3d(record.GetValue((short) 0), record.GetValue((short) 1), record.GetValue((short) 2));
            StructLoadBeamTemp structLoadBeamTemp = new StructLoadBeamTemp(record.Objects.ToText(), irobotSimpleCase.Number, strain1);
            int num;
            structLoadBeamTemp.ID = num = this.Data.Loads.NextIndex(index1Load);
            index1Load = num;
            this.Data.Loads.Add(structLoadBeamTemp);
          }
          else
            ggBasic.printMessage(StringTable.qtp(22983));
        }
      }
    }
    // On success the application is left interactive and visible with the project open.
    robotApplication1.Interactive = Convert.ToInt32(true);
    robotApplication1.Visible = Convert.ToInt32(true);
    ggBasic.printMessage(StringTable.qtp(22919));
    return true;
  }

  internal bool ExportToRobotFile(IRobotApplication a_app, string a_filename, ProjectType proj_type)
  {
    // Bakes into the given application with default options except the project type, then saves
    // the host project under a_filename.
    this.BakeWithApplication(true, a_app, new StructureAnalysisModel.BakeOptions()
    {
      ProjectType = proj_type
    });
    a_app.Project.SaveAs(a_filename);
    return true;
  }

  /// <summary>Run analysis and collect results</summary>
  /// <param name="app">Robot Application</param>
  /// <param name="vResults">Results requests</param>
  /// <param name="ResultsRaw">[out] Results collected as list of lists with sublist sized according to results request</param>
  internal bool CalculateAndExtract(
    IRobotApplication app,
    List<ResultsExtract> vResults,
    List<List<object>> ResultsRaw)
  {
    // OLE alert dialogs are switched off before calculating.
    bool bOleAlertsDisplayed = false;
    Rhino.Runtime.HostUtils.DisplayOleAlerts(bOleAlertsDisplayed);
    if (app == null)
      return false;
    // A Calculate result of 0 is treated as failure, and the method ends before any result is
    // read.
    int Result = app.Project.CalcEngine.Calculate();
    if (Result == 0)
    {
      ggBasic.printMessage(StringTable.qtp(24513));
      return false;
    }
    ggBasic.printMessage(StringTable.qtp(24575));
    RobotResultServer rResultServer = app.Project.Structure.Results;
    RobotObjObjectServer objectServer = app.Project.Structure.Objects;
    // One result list per request is appended in request order, so when ResultsRaw starts empty,
    // ResultsRaw[i] belongs to vResults[i].
    foreach (ResultsExtract vResult in vResults)
      ResultsRaw.Add(vResult.extractResult(app, rResultServer, objectServer));
    return true;
  }

  internal void OpenRobotFileDialog(string a_filename)
  {
    IRobotApplication app = new RobotApplicationClass();
    OpenFileDialog openFileDialog = new OpenFileDialog();
    openFileDialog.CheckFileExists = true;
    openFileDialog.Filter = StringTable.qtp(8828);
    if (openFileDialog.ShowDialog() != DialogResult.OK)
      return;
    app.Project.Open(openFileDialog.FileName);
    app.Visible = 1;
    app.Interactive = 1;
  }

  /// <summary>
  /// For a host only, writes a support label for every non-null entry of Data.Supports, from index
  /// 0 up to Last inclusive. A failure on one support is printed, and the others continue.
  /// </summary>
  private void BakeSupports(StructureAnalysisModel.BakeOptions a_options)
  {
    RobotStructure? clr = a_options.robotStructure;
    if (clr == null)
      return;
    RobotLabelServer labels = clr.Labels;
    int last = this.Data.Supports.Last + 1;
    for (int index = 0; index < last; ++index)
    {
      RobotSupport robotSupport = this.Data.Supports[index];
      if (robotSupport != null)
      {
        try
        {
          IRobotLabel iRobotLabel = labels.Create(IRobotLabelType.I_LT_SUPPORT, robotSupport.Name);
          IRobotNodeSupportData data = (IRobotNodeSupportData) iRobotLabel.Data;
          // Elastic stiffness is written only when it is non-zero, so rigid directions keep the
          // label defaults.
          if (Math.Abs(robotSupport.mUXSupportCondition.mElasticStiffness) > 0.0)
            data.KX = robotSupport.mUXSupportCondition.mElasticStiffness;
          if (Math.Abs(robotSupport.mUYSupportCondition.mElasticStiffness) > 0.0)
            data.KY = robotSupport.mUYSupportCondition.mElasticStiffness;
          if (Math.Abs(robotSupport.mUZSupportCondition.mElasticStiffness) > 0.0)
            data.KZ = robotSupport.mUZSupportCondition.mElasticStiffness;
          if (Math.Abs(robotSupport.mRXSupportCondition.mElasticStiffness) > 0.0)
            data.HX = robotSupport.mRXSupportCondition.mElasticStiffness;
          if (Math.Abs(robotSupport.mRYSupportCondition.mElasticStiffness) > 0.0)
            data.HY = robotSupport.mRYSupportCondition.mElasticStiffness;
          if (Math.Abs(robotSupport.mRZSupportCondition.mElasticStiffness) > 0.0)
            data.HZ = robotSupport.mRZSupportCondition.mElasticStiffness;
          // The model's uplift enum sits one above the host's one-direction fixing type, so each
          // value is reduced by one when cast.
          data.SetOneDir(IRobotNodeSupportFixingDirection.I_NSFD_UX, (IRobotNodeSupportOneDirectionFixingType) ((int) robotSupport.mUXSupportCondition.mUpliftCondition - 1));
          data.SetOneDir(IRobotNodeSupportFixingDirection.I_NSFD_UY, (IRobotNodeSupportOneDirectionFixingType) ((int) robotSupport.mUYSupportCondition.mUpliftCondition - 1));
          data.SetOneDir(IRobotNodeSupportFixingDirection.I_NSFD_UZ, (IRobotNodeSupportOneDirectionFixingType) ((int) robotSupport.mUZSupportCondition.mUpliftCondition - 1));
          data.SetOneDir(IRobotNodeSupportFixingDirection.I_NSFD_RX, (IRobotNodeSupportOneDirectionFixingType) ((int) robotSupport.mRXSupportCondition.mUpliftCondition - 1));
          data.SetOneDir(IRobotNodeSupportFixingDirection.I_NSFD_RY, (IRobotNodeSupportOneDirectionFixingType) ((int) robotSupport.mRYSupportCondition.mUpliftCondition - 1));
          data.SetOneDir(IRobotNodeSupportFixingDirection.I_NSFD_RZ, (IRobotNodeSupportOneDirectionFixingType) ((int) robotSupport.mRZSupportCondition.mUpliftCondition - 1));
          data.SetFixed(IRobotNodeSupportFixingDirection.I_NSFD_UX, Convert.ToInt32(robotSupport.mUXSupportCondition.mDirectionFixed));
          data.SetFixed(IRobotNodeSupportFixingDirection.I_NSFD_UY, Convert.ToInt32(robotSupport.mUYSupportCondition.mDirectionFixed));
          data.SetFixed(IRobotNodeSupportFixingDirection.I_NSFD_UZ, Convert.ToInt32(robotSupport.mUZSupportCondition.mDirectionFixed));
          data.SetFixed(IRobotNodeSupportFixingDirection.I_NSFD_RX, Convert.ToInt32(robotSupport.mRXSupportCondition.mDirectionFixed));
          data.SetFixed(IRobotNodeSupportFixingDirection.I_NSFD_RY, Convert.ToInt32(robotSupport.mRYSupportCondition.mDirectionFixed));
          data.SetFixed(IRobotNodeSupportFixingDirection.I_NSFD_RZ, Convert.ToInt32(robotSupport.mRZSupportCondition.mDirectionFixed));
          // Rotations map Z to Alpha, Y to Beta and X to Gamma.
          data.Alpha = robotSupport.RotationZ;
          data.Beta = robotSupport.RotationY;
          data.Gamma = robotSupport.RotationX;
          labels.Store(iRobotLabel);
        }
        catch (Exception ex)
        {
          ggBasic.printMessage(ex.Message);
        }
      }
    }
  }

  /// <summary>Import SMX (Autodesk's Structural Message Exchange) into Robot</summary>
  /// <param name="model">Structural Message Exchange model to be imported</param>
  /// <param name="app">Robot Application</param>
  internal bool ImportSmx(Model model, IRobotApplication app)
  {
    bool flag = true;
    app.Visible = -1;
    // ~ flips every bit of IsActive: 0 gives -1, so a new project is created. Only -1 gives 0 and
    // keeps the open project; 1 would give -2 and also create one.
    int num = ~app.Project.IsActive;
    if (num != 0)
      app.Project.New((IRobotProjectType) 19);
    // This model is passed as the observer, so importer messages and confirmations arrive at the
    // IObserver members below. The importer is disposed when the using block ends. Any result
    // other than value 1 reports failure, yet the view is still refreshed and shown.
    using (SMXImporter smxImporter = new SMXImporter(model, (RobotApplication) app, (IObserver) this))
    {
      if (smxImporter.ImportFromSMX(true, (List<int>) null, (List<int>) null, (UpdateAspectSelection) null) != (ETransferResult) 1)
        flag = false;
    }
    app.Interactive = 1;
    app.Visible = 1;
    IRobotView view = app.Project.ViewMngr.GetView(1);
    view.Projection = (IRobotViewProjection) 3;
    view.Redraw(Convert.ToInt32(true));
    app.Project.ViewMngr.Refresh();
    view.Visible = Convert.ToInt32(true);
    return flag;
  }

  void IObserver.Message(Autodesk.SMX.Core.Message message)
  {
    Autodesk.SMX.Core.Message.MessageType type = message.Type;
    // Only message types 3 and 2 are printed, and only when their data is not empty. Other types
    // are dropped.
    if ((int) type != 3 && (int) type != 2)
      return;
    if (!string.IsNullOrEmpty(message.Data))
      ggBasic.printMessage(message.Data.ToString());
  }

  /// <summary>
  /// Always true, so the observer never cancels an SMX import.
  /// </summary>
  bool IObserver.ShouldContinue() => true;

  /// <summary>Provide user feedback on a potentially destructive action (like removing existing contents)</summary>
  /// <param name="request">Confirmation request; message will provide specifics</param>
  /// <returns>true if it is appropriate to proceed; false if not</returns>
  bool IObserver.Confirm(ObserverConfirmationDesc request) => MessageBox.Show(request.ToString(), request.ToString(), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes;

  /// <summary>Constructor </summary>
  internal StructureAnalysisModel()
    : this(RhinoDoc.ActiveDoc == null ? 0.001 : RhinoDoc.ActiveDoc.ModelAbsoluteTolerance * ZenviNia.GGRhino.GGRhino.mScaleFromCAD)
  {
  }

  /// <summary>Constructor of Analysis and Geometry Model</summary>
  /// <param name="abstol">Model tolerance to be used</param>
  internal StructureAnalysisModel(double abstol)
    : base(abstol)
  {
    // The point tolerance of the replaced options is kept in cgu before Settings is reset to defaults.
    if (StructureModel.Settings != null)
      this.cgu = StructureModel.Settings.pointTol;
    // cgt is static, so every construction sets it again to the cosine of the same fixed small
    // angle.
    StructureModel.cgt = Math.Cos(0.0010471975511965976);
    StructureModel.Settings = new StructDocOptions();
  }

  /// <summary>Constructor of Analysis and Geometry Model as a copy of another StructureAnalysisModel</summary>
  /// <param name="model">Model to be copied</param>
  internal StructureAnalysisModel(StructureAnalysisModel model)
    : this(model.Data.PointTolerance)
  {
    // The copy takes the source's point tolerance and goes through the same settings reset as any
    // new instance. It then builds its ModelData from the source's data, with this model as owner.
    this.Data = new ModelData(this, model.Data);
  }

  /// <summary>
  /// Clears the model's layer from the document when one is given, resets the data arrays (deleting
  /// first when asked) and clears the display's cpv flag. It returns 0 in every case.
  /// </summary>
  internal int ClearLayerObjects(RhinoDoc rDoc, bool delete_first)
  {
    if (rDoc != null)
      StructureModel.mStructureDisplay.cpx(rDoc, LayerName, false);
    if (this.Data != null)
      this.Data.ResetArrays(delete_first);
    StructureModel.mStructureDisplay.cpv = false;
    return 0;
  }

  internal Rhino.Commands.Result DrawModel(RhinoDoc rDoc)
  {
    // Number formatting is switched to the dot format while drawing and restored at the end.
    NumberFormatInfo ni = ggBasic.ni;
    ggBasic.ni = ggBasic.niDOT;
    bool flag = false;
    // If the event watcher is active (aol), it is paused with aoq during drawing and resumed with
    // aop(true) afterwards. A watcher that was inactive stays inactive.
    if (GGRhinoUtil.Instance.eventWatcher.aol)
    {
      flag = true;
      GGRhinoUtil.Instance.eventWatcher.aoq();
    }
    StructureModel.mStructureDisplay.cpw(rDoc, this, true, false);
    // Each kind is drawn only when its data is not empty and its option is set, and curves and 3D
    // bodies also need bars or surfaces. CreateLayers runs before, and AssignLayerParents after,
    // the drawing that places objects on section layers.
    if (StructureModel.Settings.optDrawNodes && this.Data.RobotNodes.Last + this.Data.StructNodes.Last > 0)
    {
      this.DrawNodes(rDoc);
      rDoc?.Views.Redraw();
    }
    if (this.Data.Bars.Last > 0 || this.Data.Surfaces.Last > 0)
    {
      if (StructureModel.Settings.optDrawCL)
      {
        if (StructureModel.Settings.optDrawCLon3dLayer)
          this.CreateLayers(rDoc);
        this.DrawElementCurves(rDoc, StructureModel.Settings.optDraw2DCL, StructureModel.Settings.optDrawCLon3dLayer);
        if (StructureModel.Settings.optDrawCLon3dLayer)
          this.AssignLayerParents(rDoc);
        rDoc?.Views.Redraw();
      }
      if (StructureModel.Settings.optDraw3D)
      {
        this.CreateLayers(rDoc);
        this.ExtrudeElements(rDoc);
        this.AssignLayerParents(rDoc);
        rDoc?.Views.Redraw();
      }
    }
    if (this.Data.Lines.Last > 0 && StructureModel.Settings.optDrawLines)
      this.DrawLines(rDoc);
    if (this.Data.Areas.Last > 0 && StructureModel.Settings.optDrawArea)
      this.DrawAreas(rDoc);
    if (this.Data.PolyLines.Last > 0)
      this.DrawPolyLines(rDoc);
    if (this.Data.GridLines.Last > 0)
      this.DrawGridLines(rDoc);
    if (flag)
      GGRhinoUtil.Instance.eventWatcher.aop(true);
    ggBasic.ni = ni;
    return Rhino.Commands.Result.Success;
  }

  /// <summary>
  /// Without a valid licence, nodes are drawn up to a cap. The counter is checked after each node
  /// is added, so the 151st node is drawn before the message and the return. Every path returns
  /// true.
  /// </summary>
  internal bool DrawNodes(RhinoDoc rDoc)
  {
    int last2 = this.Data.RobotNodes.Last;
    string print_string = "";
    if (LicenseManager.Instance.Validate(ref print_string) != LicenseManager.VALIDATE.VALID)
    {
      int num1 = 0;
      int num5 = 150;
      for (int index = 1; index <= last2; ++index)
      {
        StructNode structNode = this.Data.RobotNodes[index];
        if (structNode != null)
        {
          structNode.AddToDocument(rDoc);
          ++num1;
          if (num1 > num5)
          {
            ggBasic.printMessage($"{StringTable.qtp(8753)}{num5.ToString()}{StringTable.qtp(8929)}");
            return true;
          }
        }
      }
      return true;
    }
    // With both dummy and unused drawing on, every node is drawn. Otherwise the elements that use
    // a node decide whether it is drawn.
    if (StructureModel.Settings.optDrawDummyNodes && StructureModel.Settings.optDrawUnused)
    {
      for (int index = 1; index <= last2; ++index)
      {
        StructNode structNode = this.Data.RobotNodes[index];
        if (structNode != null)
          structNode.AddToDocument(rDoc);
      }
      return true;
    }
    // flagArray1 marks nodes of ordinary elements and of deferred node pairs. flagArray2 marks
    // nodes of dummy (crp) elements only while dummy nodes are hidden; with that option on, dummy
    // elements take the ordinary branch. Indices outside 0 to RobotNodes.Last are ignored.
    int last = this.Data.Bars.Last;
    bool[] flagArray1 = new bool[last2 + 1];
    bool[] flagArray2 = new bool[last2 + 1];
    for (int index = 1; index <= last; ++index)
    {
      RobotElement robotElement = this.Data.Bars[index];
      if (robotElement != null)
      {
        if (robotElement.crp && !StructureModel.Settings.optDrawDummyNodes)
        {
          int upperBound = robotElement.NodeIndices.GetUpperBound(0);
          for (int num7 = 0; num7 <= upperBound; ++num7)
          {
            int index1 = robotElement.NodeIndices[num7];
            if (index1 <= last2 && index1 >= 0)
              flagArray2[index1] = true;
          }
        }
        else
        {
          int num8 = robotElement.NodeIndices.GetUpperBound(0);
          for (int index3 = 0; index3 <= num8; ++index3)
          {
            int index4 = robotElement.NodeIndices[index3];
            if (index4 <= last2 && index4 >= 0)
              flagArray1[index4] = true;
          }
        }
      }
    }
    int num10 = this.Data.DeferredItems.Count;
    for (int index = 0; index < num10; ++index)
    {
      NodePair efVar = this.Data.DeferredItems[index];
      if (efVar != null)
      {
        int cdi = efVar.cdi;
        if (cdi >= 0 && cdi <= last2)
          flagArray1[cdi] = true;
        int cdh = efVar.cdh;
        if (cdh >= 0 && cdh <= last2)
          flagArray1[cdh] = true;
      }
    }
    bool dwWasWasContent = StructureModel.Settings.optDrawUnused;
    bool drawDummyNodes = StructureModel.Settings.optDrawDummyNodes;
    for (int index = 1; index <= last2; ++index)
    {
      ROBOTNode structNode = this.Data.RobotNodes[index];
      // A node is drawn when an ordinary element uses it, when a dummy element uses it and dummy
      // drawing is on, or when no dummy element uses it and unused drawing is on. For example,
      // with unused on and dummy off, a node used only by dummy elements is not drawn, while one
      // used by nothing is.
      if (structNode != null && (flagArray1[index] || drawDummyNodes && flagArray2[index] || !flagArray2[index] && dwWasWasContent))
        structNode.AddToDocument(rDoc);
    }
    return true;
  }

  /// <summary>
  /// Draws bar curves, and also surfaces when optDraw2DCL is set. With dwLine false everything goes
  /// on the display's cpp layer. With dwLine true each bar goes on its section's 3D layer, or layer
  /// 0 when the section is missing, while surfaces still use cpp.
  /// </summary>
  internal bool DrawElementCurves(RhinoDoc rDoc, bool elements_2D, bool dwLine)
  {
    int last1 = this.Data.Bars.Last;
    // Without a valid licence only bars are counted: after the 151st bar is drawn, the method
    // returns false without the final redraw. The surface loops check the count but do not raise
    // it.
    int num1 = 150;
    bool num2 = LicenseManager.Instance.ValidateAndLog() == LicenseManager.VALIDATE.VALID;
    int num3 = 0;
    if (!dwLine)
    {
      if (num2)
      {
        for (int index = 1; index <= last1; ++index)
        {
          StructElem structElem = this.Data.Bars[index];
          if (structElem != null)
            structElem.DrawObject(rDoc, StructureModel.mStructureDisplay.cpp.LayerIndex);
        }
        if (StructureModel.Settings.optDraw2DCL)
        {
          int last3 = this.Data.Surfaces.Last;
          for (int index = 1; index <= last3; ++index)
          {
            SurfaceElement surface = this.Data.Surfaces[index];
            surface?.DrawObject(rDoc, StructureModel.mStructureDisplay.cpp.LayerIndex);
          }
        }
      }
      else
      {
        for (int index = 1; index <= last1; ++index)
        {
          StructElem structElem = this.Data.Bars[index];
          if (structElem != null)
          {
            structElem.DrawObject(rDoc, StructureModel.mStructureDisplay.cpp.LayerIndex);
            ++num3;
            if (num3 > num1)
              return false;
          }
        }
        if (StructureModel.Settings.optDraw2DCL)
        {
          int last3 = this.Data.Surfaces.Last;
          for (int index = 1; index <= last3; ++index)
          {
            SurfaceElement surface = this.Data.Surfaces[index];
            if (surface != null)
            {
              surface.DrawObject(rDoc, StructureModel.mStructureDisplay.cpp.LayerIndex);
              if (num3 > num1)
                return false;
            }
          }
        }
      }
    }
    else if (num2)
    {
      for (int index = 1; index <= last1; ++index)
      {
        StructElem structElem = this.Data.Bars[index];
        if (structElem != null)
        {
          StructPropSec structPropSec = this.Data.Sections[structElem.PropID];
          int num4 = 0;
          if (structPropSec != null)
            num4 = structPropSec.get3DLayer(rDoc);
          structElem.DrawObject(rDoc, num4);
        }
      }
      if (StructureModel.Settings.optDraw2DCL)
      {
        int last2 = this.Data.Surfaces.Last;
        for (int index = 1; index <= last2; ++index)
        {
          SurfaceElement surface = this.Data.Surfaces[index];
          surface?.DrawObject(rDoc, StructureModel.mStructureDisplay.cpp.LayerIndex);
        }
      }
    }
    else
    {
      for (int index = 1; index <= last1; ++index)
      {
        StructElem structElem = this.Data.Bars[index];
        if (structElem != null)
        {
          StructPropSec structPropSec = this.Data.Sections[structElem.PropID];
          int num5 = 0;
          if (structPropSec != null)
            num5 = structPropSec.get3DLayer(rDoc);
          structElem.DrawObject(rDoc, num5);
          ++num3;
          if (num3 > num1)
            return false;
        }
      }
      if (StructureModel.Settings.optDraw2DCL)
      {
        int last4 = this.Data.Surfaces.Last;
        for (int index = 1; index <= last4; ++index)
        {
          SurfaceElement surface = this.Data.Surfaces[index];
          if (surface != null)
          {
            surface.DrawObject(rDoc, StructureModel.mStructureDisplay.cpp.LayerIndex);
            if (num3 > num1)
              return false;
          }
        }
      }
    }
    rDoc.Views.Redraw();
    return true;
  }

  internal bool DrawLines(RhinoDoc rDoc)
  {
    int last1 = this.Data.Lines.Last;
    for (int index = 1; index <= last1; ++index)
    {
      StructLine structLine = this.Data.Lines[index];
      if (structLine != null)
        structLine.ceh(rDoc);
    }
    rDoc.Views.Redraw();
    return true;
  }

  /// <summary>
  /// Polylines go on the display's cpr layer.
  /// </summary>
  internal bool DrawPolyLines(RhinoDoc rDoc)
  {
    int last1 = this.Data.PolyLines.Last;
    for (int index = 1; index <= last1; ++index)
    {
      StructPolyLine structPolyLine = this.Data.PolyLines[index];
      if (structPolyLine != null)
        structPolyLine.AddToDocument(rDoc, StructureModel.mStructureDisplay.cpr.LayerIndex);
    }
    rDoc.Views.Redraw();
    return true;
  }

  /// <summary>
  /// Each grid line is drawn and also saved as a named construction plane: a string-table prefix
  /// plus the grid name. The plane starts at the curve start with its X axis along the start
  /// tangent and its Y axis toward world Z, so a horizontal grid gives a vertical plane. An
  /// existing plane with that name is updated rather than added again.
  /// </summary>
  internal bool DrawGridLines(RhinoDoc rDoc)
  {
    int last1 = this.Data.GridLines.Last;
    for (int index = 1; index <= last1; ++index)
    {
      StructGridLine structGridLine2 = this.Data.GridLines[index];
      if (structGridLine2 != null)
      {
        structGridLine2.AddToDocument(rDoc);
        Curve curve = structGridLine2.getCurve(true);
        if (curve != null)
        {
          Point3d point3d = curve.PointAtStart;
          Plane Plane0 = new Plane(point3d, point3d + curve.TangentAt(curve.Domain.Min), point3d + new Vector3d(0.0, 0.0, 1.0));
          string constructionPlane = StringTable.qtp(8852) + structGridLine2.Name;
          int num2 = rDoc.NamedConstructionPlanes.Find(constructionPlane);
          if (num2 < 0)
            rDoc.NamedConstructionPlanes.Add(StringTable.qtp(8852) + structGridLine2.Name, Plane0);
          else
            rDoc.NamedConstructionPlanes[num2].Plane = Plane0;
        }
      }
    }
    rDoc.Views.Redraw();
    return true;
  }

  internal bool DrawAreas(RhinoDoc rDoc)
  {
    int last1 = this.Data.Areas.Last;
    for (int index = 1; index <= last1; ++index)
    {
      StructArea structArea2 = this.Data.Areas[index];
      if (structArea2 != null)
      {
        structArea2.DrawElement(rDoc);
        if (StructureModel.Settings.optDraw3D && StructureModel.Settings.optExtrudeArea)
          structArea2.DrawElement(rDoc);
      }
    }
    rDoc.Views.Redraw();
    return true;
  }

  /// <summary>
  /// Bodies are drawn only with a valid licence, and area bars and surfaces only when optExtrude2d
  /// is set. Contour sub-layers are updated whenever optContourLayers is set, licence or not.
  /// </summary>
  internal bool ExtrudeElements(RhinoDoc rDoc)
  {
    LicenseManager.VALIDATE vr = LicenseManager.Instance.ValidateAndLog();
    if (vr == LicenseManager.VALIDATE.VALID)
    {
      int last2 = this.Data.Bars.Last;
      for (int num2 = 1; num2 <= last2; ++num2)
      {
        StructElem robotBar = this.Data.Bars[num2];
        if (robotBar != null)
        {
          if (robotBar.IsArea())
          {
            if (StructureModel.Settings.optExtrude2d)
              robotBar.DrawElement(rDoc);
          }
          else
            robotBar.DrawElement(rDoc);
        }
      }
      if (StructureModel.Settings.optExtrude2d)
      {
        int last3 = this.Data.Surfaces.Last + 1;
        for (int index = 1; index < last3; ++index)
        {
          SurfaceElement surface = this.Data.Surfaces[index];
          if (surface != null)
            surface.DrawElement(rDoc);
        }
      }
    }
    if (StructureModel.Settings.optContourLayers)
      ZenviNia.GGRhino.GGRhino.contourSubLayers(rDoc, StructureModel.mStructureDisplay.cpo, true, 0.0, 1.0);
    rDoc.Views.Redraw();
    return true;
  }

  /// <summary>
  /// For each list whose dql text contains the suffix marker, findLayer is called with the
  /// display's cpo parent. A list without the marker gives an empty name and no layer.
  /// </summary>
  internal bool CreateLayers(RhinoDoc rDoc)
  {
    int last1 = this.Data.Lists.Last;
    for (int index = 1; index <= last1; ++index)
    {
      StructList structList2 = this.Data.Lists[index];
      if (structList2 != null)
      {
        string dql = this.StripLayerSuffix(structList2.dql());
        if (!string.IsNullOrEmpty(dql))
          ZenviNia.GGRhino.GGRhino.findLayer(rDoc, dql, StructureModel.mStructureDisplay.cpo, true);
      }
    }
    return true;
  }

  /// <summary>
  /// Removes the first case-insensitive occurrence of a string-table marker by taking out five
  /// characters from where it starts. Text without the marker gives an empty string. For example,
  /// with the marker at index 4 of a 12-character name, characters 0 to 3 and the last 3 are kept.
  /// </summary>
  private string StripLayerSuffix(string A_1)
  {
    int startIndex = A_1.IndexOf(StringTable.qtp(8532), StringComparison.InvariantCultureIgnoreCase);
    if (0 <= startIndex)
      return A_1.Substring(0, startIndex) + A_1.Substring(startIndex + 5, A_1.Length - startIndex - 5);
    return "";
  }

  /// <summary>
  /// For each list with a layer, tokens of its dqn text that start with a marker character are read
  /// as section indices, and each section's 3D layer becomes a child of the list's layer. int.Parse
  /// throws when the rest of such a token is not an integer, and indices above Sections.Last are
  /// skipped.
  /// </summary>
  internal bool AssignLayerParents(RhinoDoc rDoc)
  {
    int last1 = this.Data.Lists.Last;
    for (int index = 1; index <= last1; ++index)
    {
      StructList structList2 = this.Data.Lists[index];
      if (structList2 == null)
        continue;
      string dql = this.StripLayerSuffix(structList2.dql());
      if (string.IsNullOrEmpty(dql))
        continue;
      string dqn = structList2.dqn(this.Data.Lists);
      string[] strArray = StructList.drd(dqn);
      Layer layer1 = ZenviNia.GGRhino.GGRhino.findLayer(rDoc, dql, StructureModel.mStructureDisplay.cpo, true);
      for (int rec = 0; rec <= strArray.GetUpperBound(0); ++rec)
      {
        string key = strArray[rec];
        if (key.Length >= 1 && key.Substring(0, 1) == StringTable.qtp(8542))
        {
          int int32 = int.Parse(key.Substring(1));
          if (int32 <= this.Data.Sections.Last)
          {
            StructPropSec structPropSec = this.Data.Sections[int32];
            if (structPropSec != null)
            {
              int layerIndex = structPropSec.get3DLayer(rDoc);
              if (layerIndex >= 0)
              {
                Layer layer3 = rDoc.Layers[layerIndex];
                layer3.ParentLayerId = layer1.Id;
                rDoc.Layers.Modify(layer3, layerIndex, true);
              }
            }
          }
        }
      }
    }
    return true;
  }

  /// <summary>
  /// Finds the curve bar, other than eid, that meets node nid at pt and runs closest to axis within
  /// 45 degrees. A bar starting at nid is judged by its end tangent and a bar ending at nid by its
  /// chord direction; both need the curve end within dNodeTol of pt. flip is set only when a
  /// candidate is taken, true for the end-node case, and the chosen bar is then flipped.
  /// </summary>
  internal StructElem? FindNearestElement(
    Vector3d axis,
    Point3d pt,
    int eid,
    int nid,
    bool orient,
    double length,
    ref bool flip)
  {
    StructElem? structElem1 = (StructElem?) null;
    // num3 holds the best angle so far and starts at 45 degrees, so a bar must be strictly closer
    // to be chosen. For example, with candidates at 30 and then 10 degrees, the 30 degree bar is
    // taken first (0.524 < 0.785 rad) and then replaced by the 10 degree one.
    double num3 = ggBasic.DEGREES_TO_RADIANS * 45.0;
    double Tol = 1E-05;
    axis.Unitize();
    int last = this.Data.Bars.Last;
    for (int index = 1; index <= last; ++index)
    {
      StructElem structElem2 = this.Data.Bars[index];
      if (structElem2 != null && structElem2.IsCurve() && structElem2.ID != eid)
      {
        if (structElem2.NodeIndices[0] == nid)
        {
          Curve ec = structElem2.NodeCurve;
          ec.Transform(ZenviNia.GGRhino.GGRhino.mXformToCAD);
          if (ec.PointAtEnd.DistanceTo(pt) < StructureModel.Settings.dNodeTol)
          {
            Vector3d tangentAtEnd = ec.TangentAtEnd;
            tangentAtEnd.Unitize();
            // A nearly identical direction sets the best angle to 0. After that no later
            // non-identical candidate can replace it, though a later identical one still can.
            if ((tangentAtEnd - axis).IsTiny(Tol))
            {
              num3 = 0.0;
              flip = false;
              structElem1 = structElem2;
              continue;
            }
            double num4 = Math.Acos(axis * tangentAtEnd);
            if (num4 < num3)
            {
              num3 = num4;
              flip = false;
              structElem1 = structElem2;
            }
          }
        }
        if (structElem2.NodeIndices[1] == nid)
        {
          Curve c = structElem2.NodeCurve;
          c.Transform(ZenviNia.GGRhino.GGRhino.mXformToCAD);
          if (c.PointAtEnd.DistanceTo(pt) < StructureModel.Settings.dNodeTol)
          {
            Vector3d v = c.PointAtEnd - c.PointAtStart;
            v.Unitize();
            if ((v - axis).IsTiny(Tol))
            {
              num3 = 0.0;
              flip = true;
              structElem1 = structElem2;
            }
            else
            {
              double num5 = Math.Acos(Vector3d.Multiply(axis, v) / axis.Length / v.Length);
              if (num5 < num3)
              {
                num3 = num5;
                flip = true;
                structElem1 = structElem2;
              }
            }
          }
        }
      }
    }
    if (structElem1 != null & flip)
      structElem1.flipElem();
    return structElem1;
  }

  /// <summary>
  /// Every object carrying ElementKey is examined. When the first token parses as an element, the
  /// object is shown along with the drawn object of the matching bar, found by its Guid. When it
  /// parses as a node instead, only the object itself is shown. Lights and grips are left out.
  /// </summary>
  internal bool ShowLinkedObjects(RhinoDoc rDoc)
  {
    ObjectEnumeratorSettings settings = new ObjectEnumeratorSettings()
    {
      IncludeLights = false,
      IncludeGrips = false
    };
    string A_0 = "";
    foreach (RhinoObject rhinoObject in rDoc.Objects.GetObjectList(settings))
    {
      A_0 = rhinoObject.Attributes.GetUserString(ElementKey);
      if (A_0 != null)
      {
        string[] strArray = A_0.Split(StringTable.qtp(8448).ToCharArray());
        RobotElement robotElement1 = RobotElement.Parse(strArray[0], this);
        if (robotElement1 != null)
        {
          rDoc.Objects.Show(rhinoObject, true);
          RobotElement robotElement2 = this.Data.Bars[robotElement1.ID];
          if (robotElement2 != null)
            rDoc.Objects.Show(robotElement2.Guid, true);
        }
        else
        {
          ROBOTNode robotNode = ROBOTNode.Parse(this, strArray[0]);
          if (robotNode != null)
            rDoc.Objects.Show(rhinoObject, true);
        }
      }
    }
    return true;
  }

  /// <summary>
  /// Selects, or shows and hides, the Rhino objects of a node or element list. A node index set and
  /// an element index set are built, and the list fills the set of its own type. Objects are
  /// matched by the first token of their ElementKey string. With dwSelect, matches are selected.
  /// Otherwise matches are shown, and the pass that follows shows the related nodes or elements and
  /// hides the rest.
  /// </summary>
  internal bool ApplyListSelection(
    StructList item,
    RhinoDoc rDoc,
    bool dwSelect,
    bool dwIndividual,
    StructList.StructListCollection relStructLists)
  {
    StructList.gi giVar1;
    StructList.gi giVar2;
    int num1;
    double pointTol = StructureModel.Settings.pointTol;
    int count1 = this.Data.RobotNodes.Last;
    int count2 = this.Data.Bars.Last;
    if (item.Type == StructListType.NODE)
    {
      giVar1 = new StructList.gi(item, count1);
      giVar2 = new StructList.gi((StructList) null, count2);
      num1 = count1;
    }
    else
    {
      giVar1 = new StructList.gi((StructList) null, count1);
      giVar2 = new StructList.gi(item, count2);
      num1 = count2;
    }
    StructList.SectionFlag gdVar1 = (StructList.SectionFlag) 0;
    string dqp = item.dqp(relStructLists);
    StructListType type = item.Type;
    string line = "";
    ObjectEnumeratorSettings objectEnumeratorSettings = new ObjectEnumeratorSettings()
    {
      IncludeLights = false,
      IncludeGrips = false
    };
    // Hidden objects are enumerated only when dwIndividual is set.
    if (!dwIndividual)
      objectEnumeratorSettings.HiddenObjects = false;
    // When dqg is true, the dqp text is split into integer tokens that are marked straight into
    // the set, and int.Parse throws on any non-integer token. Otherwise dqt runs first, then dqi
    // chooses between dqs, which is given points and a tolerance, and dqr, which is given names
    // only.
    if (item.dqg(this.Data.Lists))
    {
      string[] strArray1 = StructList.drd(dqp);
      int upperBound = strArray1.GetUpperBound(0);
      if (type == StructListType.NODE)
      {
        for (int index = 0; index <= upperBound; ++index)
          giVar1.dsi(int.Parse(strArray1[index]));
        if (rDoc != null)
        {
          foreach (RhinoObject rhinoObject in rDoc.Objects.GetObjectList(objectEnumeratorSettings))
          {
            line = rhinoObject.Attributes.GetUserString(ElementKey);
            if (line != null)
            {
              line = line.Split(StringTable.qtp(8503).ToCharArray())[0];
              gdVar1 = (StructList.SectionFlag) 0;
              StructNode structNode = ROBOTNode.Parse(this, line);
              if (structNode != null)
              {
                gdVar1 = giVar1.dsk(structNode.ID, new string[1]
                {
                  $"{StringTable.qtp(8673)}{structNode.ID.ToString()}{StringTable.qtp(8673)}"
                });
                if (gdVar1 == (StructList.SectionFlag) 1)
                {
                  if (dwSelect)
                    rhinoObject.Select(true);
                  else
                    rDoc.Objects.Show(rhinoObject, true);
                }
                else if (!dwSelect)
                  rDoc.Objects.Show(rhinoObject, true);
              }
            }
          }
        }
        if (!dwSelect && rDoc != null)
        {
          foreach (RhinoObject rhinoObject in rDoc.Objects.GetObjectList(objectEnumeratorSettings))
          {
            line = rhinoObject.Attributes.GetUserString(ElementKey);
            if (line != null)
            {
              line = line.Split(StringTable.qtp(8503).ToCharArray())[0];
              RobotElement robotElement = RobotElement.Parse(line, this);
              gdVar1 = (StructList.SectionFlag) 0;
              if (robotElement != null)
              {
                // The bar stored in Data replaces the parsed one when it exists, so NodeIndices
                // and Guid come from the model rather than from the user string.
                RobotElement el = this.Data.Bars[robotElement.ID];
                if (el != null)
                  robotElement = el;
                if (robotElement.NodeIndices != null)
                {
                  int upperBound1 = robotElement.NodeIndices.GetUpperBound(0);
                  for (int index = 0; index <= upperBound1; ++index)
                  {
                    int Node0 = robotElement.NodeIndices[index];
                    if (giVar1.dsk(Node0, null) == (StructList.SectionFlag) 1)
                    {
                      gdVar1 = (StructList.SectionFlag) 1;
                      rDoc.Objects.Show(rhinoObject, true);
                      if (robotElement.Guid != Guid.Empty)
                        rDoc.Objects.Show(robotElement.Guid, true);
                      break;
                    }
                  }
                  if (gdVar1 != (StructList.SectionFlag) 1)
                  {
                    rDoc.Objects.Hide(rhinoObject, true);
                    rDoc.Objects.Hide(robotElement.Guid, true);
                  }
                }
              }
            }
          }
        }
      }
      else if (type == StructListType.ELEMENT)
      {
        for (int index = 0; index <= upperBound; ++index)
          giVar2.dsi(int.Parse(strArray1[index]));
        foreach (RhinoObject rhinoObject in rDoc.Objects.GetObjectList(objectEnumeratorSettings))
        {
          line = rhinoObject.Attributes.GetUserString(ElementKey);
          if (line != null)
          {
            line = line.Split(StringTable.qtp(8503).ToCharArray())[0];
            StructElem structElem = RobotElement.Parse(line, this);
            if (structElem != null)
            {
              StructElem el = this.Data.Bars[structElem.ID];
              if (el != null)
                structElem = el;
              gdVar1 = giVar2.dsk(structElem.ID, new string[1]
              {
                $"{StringTable.qtp(8673)}{structElem.ID.ToString()}{StringTable.qtp(8673)}"
              });
              // The nodes of each matching element are added to the node set. The follow-up pass
              // uses that set to show those nodes and hide all others.
              if (gdVar1 == (StructList.SectionFlag) 1)
              {
                int upperBound1 = structElem.NodeIndices.GetUpperBound(0);
                for (int index = 0; index <= upperBound1; ++index)
                  giVar1.dsi(structElem.NodeIndices[index]);
                if (dwSelect)
                  rhinoObject.Select(true);
                else
                {
                  rDoc.Objects.Show(rhinoObject, true);
                  rDoc.Objects.Show(structElem.Guid, true);
                }
              }
              else if (!dwSelect)
              {
                rDoc.Objects.Hide(rhinoObject, true);
                rDoc.Objects.Hide(structElem.Guid, true);
              }
            }
          }
        }
        if (!dwSelect)
        {
          foreach (RhinoObject rhinoObject in rDoc.Objects.GetObjectList(objectEnumeratorSettings))
          {
            line = rhinoObject.Attributes.GetUserString(ElementKey);
            if (!string.IsNullOrEmpty(line))
            {
              line = line.Split(StringTable.qtp(8503).ToCharArray())[0];
              ROBOTNode robotNode = ROBOTNode.Parse(this, line);
              if (robotNode != null)
              {
                if (giVar1.dsk(robotNode.ID, null) == (StructList.SectionFlag) 1)
                  rDoc.Objects.Show(rhinoObject.Id, true);
                else
                  rDoc.Objects.Hide(rhinoObject.Id, true);
              }
            }
          }
        }
      }
    }
    else
    {
      item.dqt();
      if (item.dqi(this.Data.Lists))
      {
        if (type == StructListType.NODE)
        {
          for (int Node0 = 1; Node0 <= num1; ++Node0)
          {
            StructNode node0 = this.Data.RobotNodes[Node0];
            if (node0 != null && item.dqs(new string[1]
            {
              $"{StringTable.qtp(8673)}{Node0.ToString()}{StringTable.qtp(8673)}"
            }, new List<Point3d>() { node0.ModelPoint }, pointTol) == (StructList.SectionFlag) 1)
              giVar1.dsi(Node0);
          }
          foreach (RhinoObject rhinoObject in rDoc.Objects.GetObjectList(objectEnumeratorSettings))
          {
            line = rhinoObject.Attributes.GetUserString(ElementKey);
            if (line != null)
            {
              line = line.Split(StringTable.qtp(8503).ToCharArray())[0];
              ROBOTNode robotNode = ROBOTNode.Parse(this, line);
              if (robotNode != null)
              {
                PointObject? pointObject = rhinoObject as PointObject;
                // Within the node range, a point object counts as a match from the set only if its
                // location lies within dNodeTol of the model point, while other objects count by
                // ID alone. When that gives no match, dqs is asked again with the node's model
                // point.
                if (robotNode.ID > 0 && robotNode.ID <= num1)
                {
                  if (pointObject == null)
                  {
                    gdVar1 = giVar1.dsk(robotNode.ID, null);
                  }
                  else
                  {
                    Point3d location = pointObject.PointGeometry.Location;
                    if (location.DistanceTo(((StructNode) this.Data.RobotNodes[robotNode.ID]).ModelPoint) < StructureModel.Settings.dNodeTol)
                      gdVar1 = giVar1.dsk(robotNode.ID, null);
                  }
                }
                if ((int) gdVar1 == 0)
                {
                  Point3d pt = ((StructNode) robotNode).ModelPoint;
                  gdVar1 = item.dqs(new string[1]
                  {
                    $"{StringTable.qtp(8673)}{robotNode.ID.ToString()}{StringTable.qtp(8673)}"
                  }, new List<Point3d>() { pt }, StructureModel.Settings.dNodeTol);
                }
                if (gdVar1 == (StructList.SectionFlag) 1)
                {
                  if (dwSelect)
                    rhinoObject.Select(true);
                  else
                    rDoc.Objects.Show(rhinoObject, true);
                }
                else if (!dwSelect)
                  rDoc.Objects.Hide(rhinoObject, true);
              }
            }
          }
          if (!dwSelect)
          {
            foreach (RhinoObject rhinoObject in rDoc.Objects.GetObjectList(objectEnumeratorSettings))
            {
              line = rhinoObject.Attributes.GetUserString(ElementKey);
              if (!string.IsNullOrEmpty(line))
              {
                line = line.Split(StringTable.qtp(8503).ToCharArray())[0];
                RobotElement robotElement = RobotElement.Parse(line, this);
                gdVar1 = (StructList.SectionFlag) 0;
                if (robotElement != null)
                {
                  RobotElement el = this.Data.Bars[robotElement.ID];
                  if (el != null)
                    robotElement = el;
                  int upperBound1 = robotElement.NodeIndices.GetUpperBound(0);
                  for (int index = 0; index <= upperBound1; ++index)
                  {
                    int Node0 = robotElement.NodeIndices[index];
                    if (giVar1.dsk(Node0, null) == (StructList.SectionFlag) 1)
                    {
                      gdVar1 = (StructList.SectionFlag) 1;
                      rDoc.Objects.Show(rhinoObject.Id, true);
                      RhinoObject rhinoObject1 = rDoc.Objects.Find(robotElement.Guid);
                      if (rhinoObject1 == null)
                        break;
                      rDoc.Objects.Show(rhinoObject1.Id, true);
                      break;
                    }
                  }
                  if (gdVar1 != (StructList.SectionFlag) 1)
                  {
                    rDoc.Objects.Hide(rhinoObject.Id, true);
                    RhinoObject rhinoObject1 = rDoc.Objects.Find(robotElement.Guid);
                    if (rhinoObject1 != null)
                      rDoc.Objects.Hide(rhinoObject1.Id, true);
                  }
                }
              }
            }
          }
        }
        else if (type == StructListType.ELEMENT)
        {
          for (int Node0 = 1; Node0 <= num1; ++Node0)
          {
            RobotElement el = this.Data.Bars[Node0];
            if (el != null && item.dqs(el.GetAttributeNames(), el.GetNodePoints(), pointTol) == (StructList.SectionFlag) 1)
              giVar2.dsi(el.ID);
          }
          foreach (RhinoObject rhinoObject in rDoc.Objects.GetObjectList(objectEnumeratorSettings))
          {
            line = rhinoObject.Attributes.GetUserString(ElementKey);
            if (line != null)
            {
              line = line.Split(StringTable.qtp(8503).ToCharArray())[0];
              gdVar1 = (StructList.SectionFlag) 0;
              RobotElement structElem = RobotElement.Parse(line, this);
              if (structElem != null)
              {
                RobotElement el = this.Data.Bars[structElem.ID];
                if (el != null)
                  structElem = el;
                gdVar1 = giVar2.dsk(structElem.ID, null);
                if (gdVar1 == (StructList.SectionFlag) 1)
                {
                  int upperBound1 = structElem.NodeIndices.GetUpperBound(0);
                  for (int index = 0; index <= upperBound1; ++index)
                    giVar1.dsi(structElem.NodeIndices[index]);
                  if (dwSelect)
                    rhinoObject.Select(true);
                  else
                  {
                    rDoc.Objects.Show(rhinoObject, true);
                    rDoc.Objects.Show(structElem.Guid, true);
                  }
                }
                else if (!dwSelect)
                {
                  rDoc.Objects.Hide(rhinoObject, true);
                  rDoc.Objects.Hide(structElem.Guid, true);
                }
              }
            }
          }
          if (!dwSelect)
          {
            foreach (RhinoObject rhinoObject in rDoc.Objects.GetObjectList(objectEnumeratorSettings))
            {
              line = rhinoObject.Attributes.GetUserString(ElementKey);
              if (!string.IsNullOrEmpty(line))
              {
                line = line.Split(StringTable.qtp(8503).ToCharArray())[0];
                ROBOTNode robotNode = ROBOTNode.Parse(this, line);
                if (robotNode != null)
                {
                  if (giVar1.dsk(robotNode.ID, null) == (StructList.SectionFlag) 1)
                    rDoc.Objects.Show(rhinoObject.Id, true);
                  else
                    rDoc.Objects.Hide(rhinoObject.Id, true);
                }
              }
            }
          }
        }
      }
      else if (type == StructListType.NODE)
      {
        // Without dqi, membership is decided by dqr on the node's name text alone, with no
        // geometry.
        for (int Node0 = 1; Node0 <= num1; ++Node0)
        {
          StructNode node0 = this.Data.RobotNodes[Node0];
          if (node0 != null && item.dqr(new string[1]
          {
            $"{StringTable.qtp(8673)}{Node0.ToString()}{StringTable.qtp(8673)}"
          }) == (StructList.SectionFlag) 1)
            giVar1.dsi(Node0);
        }
        foreach (RhinoObject rhinoObject in rDoc.Objects.GetObjectList(objectEnumeratorSettings))
        {
          line = rhinoObject.Attributes.GetUserString(ElementKey);
          if (!string.IsNullOrEmpty(line))
          {
            line = line.Split(StringTable.qtp(8503).ToCharArray())[0];
            gdVar1 = (StructList.SectionFlag) 0;
            ROBOTNode robotNode = ROBOTNode.Parse(this, line);
            if (robotNode != null)
            {
              gdVar1 = giVar1.dsk(robotNode.ID, new string[1]
              {
                $"{StringTable.qtp(8673)}{robotNode.ID.ToString()}{StringTable.qtp(8673)}"
              });
              if (gdVar1 == (StructList.SectionFlag) 1)
              {
                if (dwSelect)
                  rhinoObject.Select(true);
                else
                  rDoc.Objects.Show(rhinoObject, true);
              }
              else if (!dwSelect)
                rDoc.Objects.Hide(rhinoObject, true);
            }
          }
        }
        if (!dwSelect)
        {
          foreach (RhinoObject rhinoObject in rDoc.Objects.GetObjectList(objectEnumeratorSettings))
          {
            line = rhinoObject.Attributes.GetUserString(ElementKey);
            if (!string.IsNullOrEmpty(line))
            {
              line = line.Split(StringTable.qtp(8503).ToCharArray())[0];
              RobotElement robotElement = RobotElement.Parse(line, this);
              gdVar1 = (StructList.SectionFlag) 0;
              if (robotElement != null)
              {
                RobotElement el = this.Data.Bars[robotElement.ID];
                if (el != null)
                  robotElement = el;
                int upperBound1 = robotElement.NodeIndices.GetUpperBound(0);
                for (int index = 0; index <= upperBound1; ++index)
                {
                  int Node0 = robotElement.NodeIndices[index];
                  if (giVar1.dsk(Node0, null) == (StructList.SectionFlag) 1)
                  {
                    gdVar1 = (StructList.SectionFlag) 1;
                    rDoc.Objects.Show(rhinoObject.Id, true);
                    RhinoObject rhinoObject1 = rDoc.Objects.Find(robotElement.Guid);
                    if (rhinoObject1 == null)
                      break;
                    rDoc.Objects.Show(rhinoObject1.Id, true);
                    break;
                  }
                }
                if (gdVar1 != (StructList.SectionFlag) 1)
                {
                  rDoc.Objects.Hide(rhinoObject.Id, true);
                  RhinoObject rhinoObject1 = rDoc.Objects.Find(robotElement.Guid);
                  if (rhinoObject1 != null)
                    rDoc.Objects.Hide(rhinoObject1.Id, true);
                }
              }
            }
          }
        }
      }
      else if (type == StructListType.ELEMENT)
      {
        foreach (RhinoObject rhinoObject in rDoc.Objects.GetObjectList(objectEnumeratorSettings))
        {
          line = rhinoObject.Attributes.GetUserString(ElementKey);
          if (line != null)
          {
            line = line.Split(StringTable.qtp(8503).ToCharArray())[0];
            gdVar1 = (StructList.SectionFlag) 0;
            RobotElement structElem = RobotElement.Parse(line, this);
            if (structElem != null)
            {
              RobotElement el = this.Data.Bars[structElem.ID];
              if (el != null)
                structElem = el;
              gdVar1 = item.dqr(structElem.GetAttributeNames());
              if (gdVar1 == (StructList.SectionFlag) 1)
              {
                int upperBound1 = structElem.NodeIndices.GetUpperBound(0);
                for (int index = 0; index <= upperBound1; ++index)
                  giVar1.dsi(structElem.NodeIndices[index]);
                if (dwSelect)
                  rhinoObject.Select(true);
                else
                {
                  rDoc.Objects.Show(rhinoObject, true);
                  rDoc.Objects.Show(structElem.Guid, true);
                }
              }
              else if (!dwSelect)
              {
                rDoc.Objects.Hide(rhinoObject, true);
                rDoc.Objects.Hide(structElem.Guid, true);
              }
            }
          }
        }
        if (!dwSelect)
        {
          foreach (RhinoObject rhinoObject in rDoc.Objects.GetObjectList(objectEnumeratorSettings))
          {
            line = rhinoObject.Attributes.GetUserString(ElementKey);
            if (line != null)
            {
              line = line.Split(StringTable.qtp(8503).ToCharArray())[0];
              ROBOTNode robotNode = ROBOTNode.Parse(this, line);
              if (robotNode != null)
              {
                if (giVar1.dsk(robotNode.ID, null) == (StructList.SectionFlag) 1)
                  rDoc.Objects.Show(rhinoObject.Id, true);
                else
                  rDoc.Objects.Hide(rhinoObject.Id, true);
              }
            }
          }
        }
      }
    }
    // Every path that completes prints the same message, redraws the views and returns true.
    ggBasic.printMessage(StringTable.qtp(8612));
    rDoc.Views.Redraw();
    return true;
  }

  /// <summary>
  /// When A_5 is empty, asks for a list name in a dialog, and a cancelled dialog returns its own
  /// result. A name that matches an existing list case-insensitively uses that list. Any other text
  /// becomes a temporary list of the requested type, with that text as its definition and no model.
  /// </summary>
  internal DialogResult SelectStructList(
    RhinoDoc rDoc,
    StructListType enumType,
    bool dwSelect,
    bool dwIndividual,
    string A_5)
  {
    string a_line = A_5;
    string[] strArray = this.Data.Lists.GetNames(enumType);
    if (a_line == "")
    {
      ListDlg listDlg = new ListDlg(strArray, dwSelect ? StringTable.qtp(10863) : StringTable.qtp(9279), StringTable.qtp(10878), dwSelect ? StringTable.qtp(10804) : StringTable.qtp(10756), true);
      DialogResult dialogResult = listDlg.ShowDialog();
      if (dialogResult != DialogResult.OK)
        return dialogResult;
      a_line = listDlg.nomList;
    }
    int upperBound = strArray.GetUpperBound(0);
    int index;
    for (index = 0; index <= upperBound; ++index)
    {
      if (string.Compare(strArray[index], a_line, true) == 0)
        break;
    }
    StructList structList = index > upperBound ? new StructList(0, StringTable.qtp(10956), enumType, a_line, (StructureAnalysisModel) null) : this.Data.Lists.getByName(a_line);
    structList.dqt();
    // ApplyListSelection returns true on every path that completes, so OK is returned unless it
    // throws.
    if (this.ApplyListSelection(structList, rDoc, dwSelect, dwIndividual, this.Data.Lists))
      return DialogResult.OK;
    return DialogResult.Abort;
  }

  /// <summary>
  /// A file is chosen only when importNew and importReplaceExisting are both set. FieldTextUtil.cby
  /// reads through InputFilter when no document path is given, and the file name sets LabelSuffix
  /// and, without its extension, LabelPrefix. A null result aborts. The project is then loaded from
  /// that file, or from a_document_path, and drawn.
  /// </summary>
  internal bool ImportAndDraw(RhinoDoc rDoc, bool importNew, bool importReplaceExisting, string a_document_path)
  {
    string fileName = "";
    if (LicenseManager.Instance.ValidateAndLog() != LicenseManager.VALIDATE.VALID)
      return false;
    ggBasic.printMessage(StringTable.qtp(10940));
    List<string> vals = new List<string>();
    if (importNew && importReplaceExisting)
    {
      if (a_document_path == "")
        vals = FieldTextUtil.cby(StructureAnalysisModel.InputFilter, out fileName);
      else
        fileName = a_document_path;
      this.Data.LabelSuffix = fileName;
      this.Data.LabelPrefix = Path.GetFileNameWithoutExtension(fileName);
      if (vals == null)
        return false;
    }
    this.PrepareDocumentObjects(rDoc);
    if (!this.ShowDrawOptions(importReplaceExisting, importNew))
      return false;
    if (!this.LoadRobotProject(fileName == "" ? a_document_path : fileName))
      return false;
    return this.DrawModel(rDoc) == Rhino.Commands.Result.Success;
  }

  internal bool ShowDrawOptions(bool bBaking, bool a_new_file)
  {
    // In baking mode the Eto InterpretOptions dialog decides. Otherwise a command-line prompt
    // offers five toggles that write straight into the shared Settings.
    if (bBaking)
    {
      InterpretOptions convertOptions = new InterpretOptions(a_new_file);
      return convertOptions.ShowModal((Eto.Forms.Control) Rhino.UI.RhinoEtoApp.MainWindow);
    }
    GetOption a_msg = new GetOption();
    a_msg.SetCommandPrompt(StringTable.qtp(10499));
    a_msg.AcceptNothing(true);
    OptionToggle a_toggle1 = new OptionToggle(StructureModel.Settings.optDrawNodes, StringTable.qtp(10518), StringTable.qtp(10542));
    OptionToggle a_toggle2 = new OptionToggle(StructureModel.Settings.optDrawCL, StringTable.qtp(10518), StringTable.qtp(10542));
    OptionToggle a_toggle3 = new OptionToggle(StructureModel.Settings.optDrawCLon3dLayer, StringTable.qtp(10518), StringTable.qtp(10542));
    OptionToggle a_toggle4 = new OptionToggle(StructureModel.Settings.optDraw3D, StringTable.qtp(10518), StringTable.qtp(10542));
    OptionToggle a_toggle5 = new OptionToggle(StructureModel.Settings.optDraw3DbyLayer, StringTable.qtp(10518), StringTable.qtp(10542));
    // Options are cleared and added again on each pass so that every toggle shows its current
    // value.
    while (true)
    {
      a_msg.ClearCommandOptions();
      int option1 = a_msg.AddOptionToggle(StringTable.qtp(10548), ref a_toggle1);
      int option2 = a_msg.AddOptionToggle(StringTable.qtp(10688), ref a_toggle2);
      int option3 = a_msg.AddOptionToggle(StringTable.qtp(10668), ref a_toggle3);
      int option4 = a_msg.AddOptionToggle(StringTable.qtp(10325), ref a_toggle4);
      int option5 = a_msg.AddOptionToggle(StringTable.qtp(10425), ref a_toggle5);
      GetResult getResult = a_msg.Get();
      // Enter with no option accepts and returns true, while cancel or any other result returns
      // false. Toggles already changed stay in Settings even when the prompt is then cancelled.
      if (getResult == GetResult.Nothing)
        return true;
      if (getResult == GetResult.Cancel)
        return false;
      if (getResult != GetResult.Option)
        return false;
      CommandLineOption commandLineOption = a_msg.Option();
      int index = commandLineOption.Index;
      if (index == option1)
        StructureModel.Settings.optDrawNodes = a_toggle1.CurrentValue;
      if (index == option2)
        StructureModel.Settings.optDrawCL = a_toggle2.CurrentValue;
      if (index == option3)
        StructureModel.Settings.optDrawCLon3dLayer = a_toggle3.CurrentValue;
      if (index == option4)
        StructureModel.Settings.optDraw3D = a_toggle4.CurrentValue;
      if (index == option5)
        StructureModel.Settings.optDraw3DbyLayer = a_toggle5.CurrentValue;
    }
  }

  /// <summary>
  /// Fills the output lists with the non-null objects in index order. It returns nine text lists in
  /// a fixed order: nodes, sections, materials, thicknesses, bars, surfaces, lists, load cases and
  /// combinations. Each text list matches its output list entry for entry when that list started
  /// empty.
  /// </summary>
  internal List<List<string>> CollectModelLines(
    List<StructNode> vNodes,
    List<IStructBeam> vStructBeams,
    List<IStructFiniteElement> vStructFiniteElements,
    List<StructMaterial> vMaterials,
    List<StructPropSec> vSections,
    List<Struct2DProp> v2DProperties,
    List<StructList> vStructLists,
    List<StructLoadCase> vLoadCases,
    List<StructLoadCaseCombination> vLoadCombinations)
  {
    int last = this.Data.RobotNodes.Last;
    List<List<string>> stringListList = new List<List<string>>();
    List<string> values1 = new List<string>(last + 1);
    for (int index = 1; index <= last; ++index)
    {
      ROBOTNode robotNode = this.Data.RobotNodes[index];
      if (robotNode != null)
      {
        vNodes.Add((StructNode) robotNode);
        values1.Add(robotNode.ToString());
      }
    }
    stringListList.Add(values1);
    int last2 = this.Data.Sections.Last;
    List<string> values2 = new List<string>(last2 + 1);
    for (int index = 1; index <= last2; ++index)
    {
      RobotSect robotSect = this.Data.Sections[index];
      if (robotSect != null)
      {
        vSections.Add((StructPropSec) robotSect);
        values2.Add(robotSect.ToString());
      }
    }
    stringListList.Add(values2);
    List<string> values3 = new List<string>();
    int last4 = this.Data.Materials.Last;
    for (int index = 1; index <= last4; ++index)
    {
      StructMaterial cms = this.Data.Materials[index];
      if (cms != null)
      {
        vMaterials.Add(cms);
        values3.Add(cms.ToString());
      }
    }
    stringListList.Add(values3);
    int last6 = this.Data.Profiles.Last;
    List<string> values4 = new List<string>(last6 + 1);
    for (int index = 1; index <= last6; ++index)
    {
      Struct2DProp struct2DProp = this.Data.Profiles[index];
      if (struct2DProp != null)
      {
        v2DProperties.Add(struct2DProp);
        values4.Add(struct2DProp.ToString());
      }
    }
    stringListList.Add(values4);
    int last8 = this.Data.Bars.Last;
    List<string> values5 = new List<string>(last8 + 1);
    for (int num1 = 1; num1 <= last8; ++num1)
    {
      RobotBar robotBar = this.Data.Bars[num1];
      if (robotBar != null)
      {
        vStructBeams.Add((IStructBeam) robotBar);
        values5.Add(robotBar.ToString());
      }
    }
    stringListList.Add(values5);
    int last9 = this.Data.Surfaces.Last + 1;
    List<string> values6 = new List<string>(last9);
    for (int num2 = 1; num2 < last9; ++num2)
    {
      SurfaceElement surface = this.Data.Surfaces[num2];
      if (surface != null)
      {
        vStructFiniteElements.Add((IStructFiniteElement) surface);
        values6.Add(surface.ToString());
      }
    }
    stringListList.Add(values6);
    int last10 = this.Data.Lists.Last;
    List<string> values7 = new List<string>(last10 + 1);
    for (int index = 1; index <= last10; ++index)
    {
      StructList cnj = this.Data.Lists[index];
      if (cnj != null)
      {
        vStructLists.Add(cnj);
        values7.Add(cnj.ToString());
      }
    }
    stringListList.Add(values7);
    int last12 = this.Data.LoadCases.Last;
    List<string> values8 = new List<string>(last12 + 1);
    for (int index = 1; index <= last12; ++index)
    {
      StructLoadCase cmw = this.Data.LoadCases[index];
      if (cmw != null)
      {
        vLoadCases.Add(cmw);
        values8.Add(cmw.ToString());
      }
    }
    stringListList.Add(values8);
    int last14 = this.Data.LoadCaseCombinations.Last;
    List<string> values9 = new List<string>(last14 + 1);
    for (int index = 1; index <= last14; ++index)
    {
      StructLoadCaseCombination cmy = this.Data.LoadCaseCombinations[index];
      if (cmy != null)
      {
        vLoadCombinations.Add(cmy);
        values9.Add(cmy.ToString());
      }
    }
    stringListList.Add(values9);
    return stringListList;
  }

  /// <summary>
  /// The shared Settings choose one of three modes. With multiple models, the layer objects are
  /// cleared without deleting first, and objects on the cpn layer may also be deleted. With
  /// delete-existing, clearing deletes as well. Otherwise every object carrying ElementKey is
  /// selected. The method returns true in every case.
  /// </summary>
  internal bool PrepareDocumentObjects(RhinoDoc rDoc)
  {
    if (StructureModel.Settings.optMultipleModel)
    {
      this.ClearLayerObjects(rDoc, false);
      if (StructureModel.Settings.optDeleteExisting && StructureModel.mStructureDisplay.cpn != (Layer) null)
        StructureModelUtils.DeleteLayerObjects(this, StructureModel.mStructureDisplay.cpn, rDoc);
      return true;
    }
    if (StructureModel.Settings.optDeleteExisting)
    {
      this.ClearLayerObjects(rDoc, true);
      return true;
    }
    if (rDoc != null)
    {
      foreach (RhinoObject rhinoObject in rDoc.Objects.GetObjectList(new ObjectEnumeratorSettings()))
      {
        string userString = rhinoObject.Attributes.GetUserString(ElementKey);
        if (!string.IsNullOrEmpty(userString))
          rDoc.Objects.Select(rhinoObject.Id);
      }
    }
    return true;
  }

  /// <summary>
  /// The event watcher is paused around DrawModel and resumed only if it was active. List names are
  /// refreshed after drawing, and the first message is printed only when existing objects were not
  /// deleted.
  /// </summary>
  internal bool FinishBake(RhinoDoc rDoc)
  {
    bool flag1 = GGRhinoUtil.Instance.eventWatcher.aol;
    GGRhinoUtil.Instance.eventWatcher.aoq();
    rDoc.Objects.UnselectAll();
    this.DrawModel(rDoc);
    if (flag1)
      GGRhinoUtil.Instance.eventWatcher.aop(true);
    this.Data.RefreshListNames();
    if (!StructureModel.Settings.optDeleteExisting)
      ggBasic.printMessage(StringTable.qtp(12050));
    ggBasic.printMessage(StringTable.qtp(12176));
    return true;
  }

  /// <summary>
  /// Builds an IFC database in this order: building and project, grids, storeys, materials, an
  /// optional analysis model with nodes, members and physical elements from bars and surfaces,
  /// slabs from the collected face sets, then analysis loads, groups and lists. Slab types and
  /// materials are shared through the construction cache.
  /// </summary>
  internal DatabaseIfc? ConvertToIfc(ModelView view, StructureAnalysisModel.ConvertToIfcOptions options)
  {
    this.chf = this.cjz(options.primaryReferencePath, true);
    this.chg = this.cjz(options.secondaryReferencePath, true);
    StructureModel.eg construction = new StructureModel.eg();
    ModelView IFCRevision = view;
    // Generating analysis changes the schema view: the 2x3 coordination view becomes its
    // not-assigned form, and any other view with a value below 5 becomes the IFC4 not-assigned
    // view.
    if (options.GenerateStructureAnalysis)
    {
      if (IFCRevision == ModelView.Ifc2x3Coordination)
        IFCRevision = ModelView.Ifc2x3NotAssigned;
      else if ((int) IFCRevision < 5)
        IFCRevision = ModelView.Ifc4NotAssigned;
    }
    DatabaseIfc databaseIfc = new DatabaseIfc(IFCRevision);
    databaseIfc.Factory.Options.GenerateOwnerHistory = false;
    string name = StringTable.qtp(11820);
    string newValue1 = StringTable.qtp(12001);
    string newValue3 = StringTable.qtp(11559);
    // A non-empty Title names both the building and the project. A non-empty projectName then
    // overrides the project name only.
    if (this.modelInformation != null && !string.IsNullOrEmpty(this.modelInformation.Title))
    {
      name = this.modelInformation.Title;
      newValue1 = this.modelInformation.Title;
    }
    if (!string.IsNullOrEmpty(this.projectName))
      name = this.projectName;
    IfcBuilding building = new IfcBuilding(databaseIfc, newValue1);
    building.Description = newValue3;
    new IfcProject(building, name, IfcUnitAssignment.Length.Metre).UnitsInContext.jnd();
    int last1 = this.Data.GridLines.Last + 1;
    List<IfcGridAxis> cgAxes1 = new List<IfcGridAxis>();
    List<IfcGridAxis> cgAxes2 = new List<IfcGridAxis>();
    for (int index = 1; index < last1; ++index)
    {
      StructGridLine structGridLine = this.Data.GridLines[index];
      if (structGridLine != null)
      {
        IfcGridAxis ifcGridAxis = structGridLine.ToIfcGridAxis(databaseIfc);
        if (ifcGridAxis != null)
        {
          // Grid names that contain a digit go to the first axis list and all others to the
          // second. A grid is made only if at least one axis exists.
          if (structGridLine.Name.Any<char>(char.IsDigit))
            cgAxes1.Add(ifcGridAxis);
          else
            cgAxes2.Add(ifcGridAxis);
        }
      }
    }
    if (cgAxes1.Count > 0 || cgAxes2.Count > 0)
      new IfcGrid((IfcSpatialElement) building, cgAxes1, cgAxes2, (List<IfcGridAxis>) null, new List<int>());
    int last3 = this.Data.GridPlanes.Last + 1;
    List<IfcBuildingStorey> pxBuildingStoreys = new List<IfcBuildingStorey>();
    Dictionary<string, IfcBuildingStorey> dictionary = new Dictionary<string, IfcBuildingStorey>();
    for (int num = 1; num < last3; ++num)
    {
      StructGridPlane structGridPlane = this.Data.GridPlanes[num];
      if (structGridPlane != null && structGridPlane.isStorey)
      {
        // Storeys from grid planes flagged as storeys, and from stories, share one list kept
        // sorted by elevation, with equal elevations in insertion order.
        int index = 0;
        while (index < pxBuildingStoreys.Count && pxBuildingStoreys[index].Elevation <= structGridPlane.elevation)
          ++index;
        IfcBuildingStorey ifcBuildingStorey = new IfcBuildingStorey((IfcFacility) building, structGridPlane.Name, (IfcObjectPlacement) new IfcLocalPlacement(building.ObjectPlacement, (IfcAxis2Placement) new IfcAxis2Placement3D(new IfcCartesianPoint(databaseIfc, 0.0, 0.0, structGridPlane.elevation))), (IfcProductDefinitionShape) null);
        ifcBuildingStorey.Elevation = structGridPlane.elevation;
        pxBuildingStoreys.Insert(index, ifcBuildingStorey);
        dictionary[ifcBuildingStorey.Name] = ifcBuildingStorey;
      }
    }
    int last4 = this.Data.Stories.Last + 1;
    for (int num = 1; num < last4; ++num)
    {
      BuildingStory buildingStory = this.Data.Stories[num];
      if (buildingStory != null)
      {
        int index = 0;
        while (index < pxBuildingStoreys.Count && pxBuildingStoreys[index].Elevation <= buildingStory.mElevation)
          ++index;
        IfcBuildingStorey ifcBuildingStorey = new IfcBuildingStorey((IfcFacility) building, buildingStory.Name, (IfcObjectPlacement) new IfcLocalPlacement(building.ObjectPlacement, (IfcAxis2Placement) new IfcAxis2Placement3D(new IfcCartesianPoint(databaseIfc, 0.0, 0.0, buildingStory.mElevation))), (IfcProductDefinitionShape) null);
        ifcBuildingStorey.Elevation = buildingStory.mElevation;
        pxBuildingStoreys.Insert(index, ifcBuildingStorey);
        dictionary[ifcBuildingStorey.Name] = ifcBuildingStorey;
      }
    }
    int last5 = this.Data.Materials.Last + 1;
    for (int num = 1; num < last5; ++num)
    {
      StructMaterial cms = this.Data.Materials[num];
      cms?.ToIfcMaterial(databaseIfc, construction);
    }
    IfcStructuralAnalysisModel? sourceStructuralAnalysisModel = (IfcStructuralAnalysisModel?) null;
    if (options.GenerateStructureAnalysis)
    {
      sourceStructuralAnalysisModel = new IfcStructuralAnalysisModel((IfcSpatialElement) building, "", IfcAnalysisModelTypeEnum.LOADING_3D);
      int last6 = this.Data.RobotNodes.Last + 1;
      for (int num = 1; num < last6; ++num)
      {
        StructNode cml = this.Data.RobotNodes[num];
        cml?.ToIfc(sourceStructuralAnalysisModel, options, new List<int>());
      }
    }
    // Each storey gets an entity collector that element conversion fills. With no storeys, a
    // single default storey at elevation 0 is added so the list is never empty.
    List<IfcStructuralSurfaceMember.StructSurfaceEntities> list1 = pxBuildingStoreys.ConvertAll<IfcStructuralSurfaceMember.StructSurfaceEntities>(x => new IfcStructuralSurfaceMember.StructSurfaceEntities(x));
    if (pxBuildingStoreys.Count == 0)
      list1.Add(new IfcStructuralSurfaceMember.StructSurfaceEntities(new IfcBuildingStorey((IfcFacility) building, StringTable.qtp(11713), 0.0)));
    int last7 = this.Data.Bars.Last + 1;
    List<StructElem> structElemList = new List<StructElem>();
    for (int num = 1; num < last7; ++num)
    {
      StructElem structElem = this.Data.Bars[num];
      if (structElem != null)
      {
        structElem.ifcElement = null;
        structElem.ifcMember = null;
        if (options.GenerateStructureAnalysis)
          structElem.ConvertToIfcMember(sourceStructuralAnalysisModel, options, construction);
        // Analytic-only bars get an analysis member but no physical element. Physical conversion
        // runs only after every bar has its member.
        if (!structElem.IsAnalyticOnly)
          structElemList.Add(structElem);
      }
    }
    for (int index = 0; index < structElemList.Count; ++index)
      structElemList[index].ConvertToIfc(building, options, construction, list1);
    int last8 = this.Data.Surfaces.Last + 1;
    for (int num = 1; num < last8; ++num)
    {
      SurfaceElement surface = this.Data.Surfaces[num];
      if (surface != null)
      {
        surface.ifcElement = null;
        surface.ifcMember = null;
        surface.ConvertToIfcMember(sourceStructuralAnalysisModel, options, construction);
        surface.ConvertToIfc(building, options, construction, list1);
      }
    }
    foreach (IfcStructuralSurfaceMember.StructSurfaceEntities acx in list1)
    {
      IfcSpatialElement containerObject = acx.iyk;
      // With exactly one storey, slabs are placed in the building itself instead of in the
      // entity's own container.
      if (pxBuildingStoreys.Count == 1)
        containerObject = (IfcSpatialElement) building;
      foreach (KeyValuePair<int, IfcConnectedFaceSet> keyValuePair in acx.iym)
      {
        Struct2DProp cmd = this.Data.Profiles[keyValuePair.Key];
        StructMaterial? structMaterial = cmd == null ? (StructMaterial?) null : this.Data.Materials[cmd.mMatIndex];
        if (structMaterial != null)
        {
          IfcMaterial ifcMaterial = structMaterial.ToIfcMaterial(databaseIfc, construction);
          IfcSlabType? ifcSlabType = null;
          // Slab types are cached per thickness ID in construction.cia. All faces with the same
          // thickness therefore share one type, which has a single material layer of that
          // thickness.
          if (!construction.cia.TryGetValue(cmd.ID, out ifcSlabType) && ifcSlabType == null)
          {
            ifcSlabType = new IfcSlabType(cmd.Name, new IfcMaterialLayerSet(new IfcMaterialLayer(ifcMaterial, cmd.mThickness, ""), cmd.Name), IfcSlabTypeEnum.FLOOR);
            construction.cia[cmd.ID] = ifcSlabType;
          }
          IfcMaterialLayerSet layerSet = ifcSlabType.grt();
          NodeOctree nodeOctree = new NodeOctree(this.Data.PointTolerance, keyValuePair.Value.GetBoundingBox(false));
          // The face set is optimised with the point tolerance and an octree over its box before
          // each face becomes a precise Brep. Each slab is placed with the layer set offset
          // negated, and a face that fails is printed and skipped.
          keyValuePair.Value.fmq(new IfcRepresentationItem.GeometryOptimizeOptions(this.Data.PointTolerance, databaseIfc.Tolerance, databaseIfc.ToleranceAngleRadians), nodeOctree);
          foreach (IfcFace cfsFace in keyValuePair.Value.CfsFaces)
          {
            Brep brep = cfsFace.GetBrep(new IfcRepresentationItem.GeometryGenerateOptions(this.Data.PointTolerance, databaseIfc.Tolerance, databaseIfc.ToleranceAngleRadians)
            {
              Precise = true
            });
            if (brep != null)
            {
              try
              {
                IfcRepresentationItem.ConvertCurveOptions convertOptions = new IfcRepresentationItem.ConvertCurveOptions(databaseIfc);
                new IfcSlab((IfcObjectDefinition) containerObject, ifcSlabType, brep, -layerSet.raq, true, (List<Plane>) null, convertOptions, new List<int>());
              }
              catch (Exception ex)
              {
                ggBasic.printMessage(ex.Message);
              }
            }
          }
        }
      }
    }
    if (options.GenerateStructureAnalysis)
    {
      int last9 = this.Data.LoadCases.Last + 1;
      for (int num = 1; num < last9; ++num)
      {
        StructLoadCase cmw = this.Data.LoadCases[num];
        cmw?.CreateIfcLoadCase(sourceStructuralAnalysisModel);
      }
      int last10 = this.Data.Loads.Last + 1;
      for (int num = 1; num < last10; ++num)
      {
        StructLoad cmx = this.Data.Loads[num];
        if (cmx != null)
        {
          // A load is attached only when its case produced an IFC load case, and any exception
          // here is swallowed.
          try
          {
            StructLoadCase cmw = this.Data.LoadCases[cmx.LoadCaseId];
            if (cmw != null && cmw.IfcLoadCase != null)
              cmx.AssignToIfc(sourceStructuralAnalysisModel, cmw.IfcLoadCase);
          }
          catch (Exception)
          {
          }
        }
      }
      int last11 = this.Data.LoadCaseCombinations.Last + 1;
      for (int num = 1; num < last11; ++num)
      {
        StructLoadCaseCombination cmy = this.Data.LoadCaseCombinations[num];
        cmy?.CreateIfcLoadGroup(sourceStructuralAnalysisModel, new List<int>());
      }
      int last12 = this.Data.Lists.Last + 1;
      for (int num = 1; num < last12; ++num)
      {
        StructList cnj = this.Data.Lists[num];
        cnj?.drc(sourceStructuralAnalysisModel);
      }
    }
    return databaseIfc;
  }

  /// <summary>
  /// Makes a two-node bar per curve, with both end nodes found or added through
  /// GetOrAddRobotNodeWithTolerance. A negative tolerance uses 0.001 for the nodes, yet curves are
  /// compared against the raw value, so in that case none are dropped for length.
  /// </summary>
  internal bool ImportCurves(List<Curve> curves, bool dwWasDonotReplicate, double tolerance)
  {
    double num1 = tolerance;
    if (num1 < 0.0)
      num1 = 0.001;
    int count = curves.Count;
    int length1 = 1;
    int Node0 = 1;
    for (int index = 0; index < count; ++index)
    {
      Curve curve = curves[index];
      if (curve.GetLength() < tolerance)
        continue;
      Point3d pointAtStart = curve.PointAtStart;
      ROBOTNode robotNode1 = this.Data.GetOrAddRobotNodeWithTolerance(pointAtStart, ref length1, num1, out bool _);
      pointAtStart = curve.PointAtEnd;
      ROBOTNode robotNode2 = this.Data.GetOrAddRobotNodeWithTolerance(pointAtStart, ref length1, num1, out bool _);
      // With dwWasDonotReplicate, a curve is skipped when FindElement on the start node with the
      // end node's ID returns an element. CreateBar gets 1, 2, 3 and so on for the accepted
      // curves, counting from 1 on every call, and the curve is kept as the bar's axis.
      if (dwWasDonotReplicate && robotNode1.FindElement(robotNode2.ID) != null)
        continue;
      RobotBar robotBar = RobotElement.CreateBar(Node0++);
      robotBar.NodeIndices = new int[2]
      {
        robotNode1.ID,
        robotNode2.ID
      };
      robotBar.mAxisCurve = curve;
      this.Data.AddBar(robotBar);
    }
    return true;
  }

  /// <summary>
  /// The message box appears only when the licence is not valid.
  /// </summary>
  internal void ShowVersionMessage()
  {
    if (LicenseManager.Instance.ValidateAndLog() == LicenseManager.VALIDATE.VALID)
      return;
    string text = StringTable.qtp(13067);
    text = text + Constants.ajo + StringTable.qtp(13311);
    MessageBox.Show(text, StringTable.qtp(13884), MessageBoxButtons.OK);
  }

  /// <summary>
  /// Returns a bar parsed from the text, or null for empty text, no fields, or text that parses as
  /// a node.
  /// </summary>
  internal StructObj? ParseStructObject(string A_1)
  {
    if (A_1 == "")
      return (StructObj?) null;
    List<string> A_0 = FieldTextUtil.cbs(A_1);
    if (A_0.Count < 1)
      return (StructObj?) null;
    if (ROBOTNode.ParseFromList(this, A_0) != null)
      return (StructObj?) null;
    RobotElement A_0_1 = RobotElement.ParseBarFields(A_0, this);
    return A_0_1 == null ? (StructObj?) null : (StructObj) A_0_1;
  }

  /// <summary>
  /// Each line is offered to parsers in a fixed order: node, bar, surface, section, thickness, then
  /// material. The first parser that succeeds keeps the line, so a line an earlier parser reads
  /// never reaches a later one. An exception ends the loop and is printed, and true is returned
  /// either way.
  /// </summary>
  internal bool ParseModelRecords(List<string> A_1)
  {
    try
    {
      List<List<string>> stringListList = new List<List<string>>();
      for (int index = 0; index < A_1.Count; ++index)
      {
        string A_0 = A_1[index];
        if (!(A_0 == "") && !FieldTextUtil.cbw(A_0))
        {
          List<string> A_0_1 = FieldTextUtil.cbs(A_0);
          if (A_0_1.Count >= 1)
          {
            ROBOTNode robotNode = ROBOTNode.ParseFromList(this, A_0_1);
            if (robotNode != null)
            {
              this.Data.AddRobotNode(robotNode);
              continue;
            }
            RobotBar robotBar = RobotElement.ParseBarFields(A_0_1, this);
            if (robotBar != null)
            {
              this.Data.AddBar(robotBar);
              continue;
            }
            SurfaceElement surface = SurfaceElement.ParseSurfaceFields(A_0_1, this, 1.0);
            if (surface != null)
            {
              this.Data.Surfaces.Add(surface);
              continue;
            }
            RobotSect robotSect = RobotSect.Parse(A_0);
            if (robotSect != null)
            {
              this.Data.Sections.Add(robotSect);
              continue;
            }
            Struct2DProp struct2DProp = Struct2DProp.Parse(this, A_0);
            if (struct2DProp != null)
            {
              this.Data.Profiles.Add(struct2DProp);
              continue;
            }
            StructMaterial structMaterial = StructMaterial.parseFields(A_0_1);
            if (structMaterial != null)
              this.Data.Materials.Add(structMaterial);
            else
              stringListList.Add(A_0_1);
          }
        }
      }
    }
    catch (Exception ex)
    {
      ggBasic.printMessage(ex.Message);
    }
    return true;
  }

  internal string GetSecondaryCategory() => this.GetCategory(StringTable.qtp(13969));

  /// <summary>
  /// Holds no members; BakeCore makes one per bake and hands it to the steps that take it.
  /// </summary>
  public class BakeFactory
  {
  }

  /// <summary>Model Information relevant to any bake</summary>
  public class ModelInformation
  {
    private string title = "";
    private string subTitle = "";
    private string jobNumber = "";

    /// <summary>Model Title used in conversions that require it</summary>
    /// <value>Title</value>
    public string Title
    {
      get => this.title;
      set => this.title = value;
    }

    /// <summary>Model Subtitle used in conversions that require it</summary>
    /// <value>SubTitle</value>
    public string SubTitle
    {
      get => this.subTitle;
      set => this.subTitle = value;
    }

    /// <summary>Model Job Number used in conversions that require it</summary>
    /// <value>JobNumber</value>
    public string JobNumber
    {
      get => this.jobNumber;
      set => this.jobNumber = value;
    }
  }

  /// <summary>Options for the conversion to IFC</summary>
  public class ConvertToIfcOptions
  {
    /// <summary>
    /// Of these fields, this file reads GenerateStructureAnalysis and the two reference paths; the
    /// whole options object is passed on to the element conversions.
    /// </summary>
    internal bool hasCustomSettings;
    public bool IgnoreDummyElements = true;
    public bool VerticalElementsAsColumns = true;
    public bool GenerateStructureAnalysis = true;
    public bool MergeAdjacentCurveElements = true;
    internal string primaryReferencePath = "";
    internal string secondaryReferencePath = "";
  }

  /// <summary>
  /// Maps text keys to values, normalising each key by lowering, trimming and ggBasic.ASCII, so
  /// lookups ignore case and outer spaces. Adding the same key twice keeps the last value.
  /// </summary>
  internal class AsciiKeyMap
  {
    private Dictionary<string, string> entries = new Dictionary<string, string>();

    internal void AddEntry(string A_1, string A_2) => this.entries[ggBasic.ASCII(A_1.ToLower().Trim())] = A_2.Trim();

    /// <summary>
    /// A missing key returns the input unchanged. For example, after AddEntry(" Steel ", "S "),
    /// LookupEntry("STEEL") gives "S", while LookupEntry("Wood") gives "Wood".
    /// </summary>
    internal string LookupEntry(string A_1)
    {
      string key = ggBasic.ASCII(A_1.ToLower().Trim());
      string empty = "";
      return this.entries.TryGetValue(key, out empty) ? empty : A_1;
    }
  }

  /// <summary>
  /// Carries the settings of one bake and, once ApplyTargets has run, its target: targetModel for
  /// SMX, or robotStructure with componentFactory for a host. summaryBuilder collects counts from
  /// the steps, and logBuilder, when present, collects the text of each object.
  /// </summary>
  public class BakeOptions
  {
    private bool useSmx;
    private bool setImperialUnits;
    public bool PlaceInClipboard;
    private bool comBake;
    internal StringBuilder? logBuilder;
    internal Model? targetModel;
    internal RobotStructure? robotStructure;
    internal RobotComponentFactory? componentFactory;

    public bool UseSMX
    {
      get => this.useSmx;
      set => this.useSmx = value;
    }

    public bool SetImperialUnits
    {
      get => this.setImperialUnits;
      set => this.setImperialUnits = value;
    }

    public bool ComBake
    {
      get => this.comBake;
      set => this.comBake = value;
    }

    internal void ApplyTargets(Model? a_model, IRobotApplication? a_app)
    {
      this.targetModel = a_model;
      if (a_app == null)
        return;
      this.robotStructure = a_app.Project.Structure;
      this.componentFactory = a_app.CmpntFactory;
    }

    public bool BakeAll = true;
    public bool NewFile = true;
    public string DocumentPath = "";
    public string TemplatePath = "";
    public ProjectType ProjectType = ProjectType.BUILDING;
    internal StringBuilder summaryBuilder = new StringBuilder();
    internal double scaleFactor = 1.0;
    internal double unusedScale = 1.0;
    internal bool setParameters = true;

    public BakeOptions()
    {
    }

    /// <summary>
    /// Used for command-line bakes, and only then is a log started.
    /// </summary>
    internal BakeOptions(bool a_combake, bool a_new_file, bool a_cmd_line, bool dwBakeAll = true)
      : this()
    {
      this.ComBake = a_combake;
      if (a_cmd_line)
        this.logBuilder = new StringBuilder();
      this.NewFile = a_new_file;
      this.BakeAll = dwBakeAll;
      this.summaryBuilder = new StringBuilder();
    }

    /// <summary>
    /// Copies the user settings but not the targets, the component factory or setParameters, which
    /// keeps its default of true. The copy gets an empty log only if the source had one, and it
    /// always gets a fresh summary.
    /// </summary>
    public BakeOptions(BakeOptions options)
    {
      this.ComBake = options.ComBake;
      this.PlaceInClipboard = options.PlaceInClipboard;
      this.NewFile = options.NewFile;
      this.BakeAll = options.BakeAll;
      if (options.logBuilder != null)
        this.logBuilder = new StringBuilder();
      this.summaryBuilder = new StringBuilder();
      this.DocumentPath = options.DocumentPath;
      this.TemplatePath = options.TemplatePath;
      this.UseSMX = options.UseSMX;
      this.ProjectType = options.ProjectType;
      this.SetImperialUnits = options.SetImperialUnits;
      this.scaleFactor = options.scaleFactor;
      this.unusedScale = options.unusedScale;
    }
  }

  internal enum ModelLevel
  {
    Basic,
    Detailed,
    Full,
  }
}
