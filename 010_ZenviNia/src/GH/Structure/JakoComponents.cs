/*
 * Grasshopper components and parameters that build inputs for a structural model. The timber
 * material component reads elastic and strength values, computes the shear modulus when it is
 * given as zero, and keeps each allocated material so ClearData can release it. Two persistent
 * parameters, material type and beam release, edit their one stored value through a drop-down
 * control: Return commits it, and Escape restores a snapshot taken when the menu opened. Two
 * hidden beam-attribute components pack end releases, offsets, starting IDs and a coincidence
 * tolerance into GH_BeamAtts. A shell component packs twelve factors into Robot orthotropic
 * modifiers.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using System.Drawing.Imaging;

using Grasshopper.Kernel;
using GH_IO.Serialization;
using Rhino.Geometry;
using Grasshopper.GUI;
using Grasshopper.Kernel.Special;
using Rhino.DocObjects;
using Grasshopper.Kernel.Types;
using ZenviNia.Structure;

namespace ZenviNia.GH.Structure
{  
  #region StructureGeometry
  #region Materials


  /// <summary>
  /// Builds a StructMaterial with timber strengths from fourteen inputs and keeps an allocation
  /// handle for each material so it can be released later.
  /// </summary>
  public class ggCreateTimberMaterial : ggGHCompStructureAttributes
  {
    public ggCreateTimberMaterial()
      : base(ggGH.mPref + "Create Timber Material", "ggTM", "Create Timber Material")
    {
    }
    public override GH_Exposure Exposure { get { return GH_Exposure.secondary; } }
    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      // SolveInstance reads inputs by position, so this registration order fixes indices 0 to 13.
      // Several nicknames repeat ("T", "C"), so only the index tells those inputs apart.
      pManager.AddTextParameter("Name", "N", "Name", GH_ParamAccess.item);
      pManager.AddTextParameter("Desc", "D", "Desc", GH_ParamAccess.item, "");
      pManager.AddNumberParameter("Elastic Modulus Pa", "E", "Elastic Modulus Pascal", GH_ParamAccess.item, 2.05e11);
      pManager.AddNumberParameter("Poisson's Ratio", "ν", "Poisson's Ratio", GH_ParamAccess.item, 0.3);
      // A zero here makes SolveInstance compute G = E / (2(1 + ν)). With the defaults, 2.05e11 /
      // 2.6 ≈ 7.885e10.
      pManager.AddNumberParameter("Shear Modulus Pa", "G", "Shear Modulus Pascal, 0 autocalc G = E /(2*1+ν)", GH_ParamAccess.item, 0);
      pManager.AddNumberParameter("Density", "ρ", "Density kg/m3", GH_ParamAccess.item, 7850);
      pManager.AddNumberParameter("Coefficient of Thermal expansion", "α", "Coefficient of Thermal expansion / degree celsius", GH_ParamAccess.item, 0.000012);
      pManager.AddNumberParameter("Damping Ratio", "%", "Damping Ratio", GH_ParamAccess.item, 0);
      // Timber
      pManager.AddNumberParameter("Strength for Bending Pa", "B", "Strength for Bending Pascal", GH_ParamAccess.item, 0);
      pManager.AddNumberParameter("Strength for Axial Tension Pa", "T", "Strength for Axial Tension Pascal", GH_ParamAccess.item, 0);
      pManager.AddNumberParameter("Strength for Transversal Tension Pa", "T", "Strength for Transversal Tension Pascal", GH_ParamAccess.item, 0);
      pManager.AddNumberParameter("Strength for Axial Compreggon Pa", "C", "Strength for Axial Compreggon Pascal", GH_ParamAccess.item, 0);
      pManager.AddNumberParameter("Strength for Transversal Compreggon Pa", "C", "Strength for Transversal Compreggon Pascal", GH_ParamAccess.item, 0);
      pManager.AddNumberParameter("Strength for Shear Pa", "S", "Strength for Shear Pascal", GH_ParamAccess.item, 0);
    }
    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddGenericParameter("Material", "M", "Structural Material", GH_ParamAccess.item);
    }
    public override void ClearData()
    {
      // Each stored allocation is released before the list is cleared, because clearing first
      // would lose the handles.
      for (int j = 0; j < mExistData.Count; j++)
        ggGHUtil.releaseMaterial(mExistData[j]);
      mExistData.Clear();
      base.ClearData();
    }
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      string name = null;
      string desc = null;
      double e = 0, g = 0, density = 0, nu = 0, alpha = 0, damp = 0;
      double strengthBending = 0, strengthaxT = 0, strengthtransT = 0, strengthaxC = 0,strengthtransC = 0, strengthshear = 0;

      // Name is the only input without a default, so when it is missing GetData returns false and
      // the output stays empty.
      if (DA.GetData(0, ref name))
      {
        DA.GetData(1, ref desc);
        DA.GetData(2, ref e);
        DA.GetData(3, ref nu);
        // This value is overwritten by the next read, since input 4 defaults to 0. The zero check
        // after the read is what actually applies the formula.
        g = e / (2.0 * (1 + nu));
        DA.GetData(4, ref g);
        // An exact zero, whether from the default or given by the user, becomes E/(2(1+ν)). Any
        // nonzero G is kept as given, including negative values.
        if (g == 0) g = e / (2.0 * (1 + nu));
        DA.GetData(5, ref density);
        DA.GetData(6, ref alpha);
        DA.GetData(7, ref damp);
        // Timber
        DA.GetData(8, ref strengthBending);
        DA.GetData(9, ref strengthaxT);
        DA.GetData(10, ref strengthtransT);
        DA.GetData(11, ref strengthaxC);
        DA.GetData(12, ref strengthtransC);
        DA.GetData(13, ref strengthshear);

        // Arguments follow the constructor's order: name, E, ν, G, density, α, damping, then the
        // six strengths in the same order as inputs 8 to 13.
        StructMaterial m = new StructMaterial(0,name,e,nu,g, density, alpha, damp, strengthBending, strengthaxT, strengthtransT,strengthaxC,strengthtransC, strengthshear);

        m.Description = desc;
        // The handle is stored so the next ClearData, which runs before a new solve, releases this
        // material.
        mExistData.Add(ggGHUtil.allocateMaterial(m, false));
        DA.SetData(0, new GH_StructMaterial(m));
      }
    }
    public override bool Write(GH_IWriter writer)
    {
      // Adds nothing to what the base class writes.
      return base.Write(writer);
    }
    public override Guid ComponentGuid
    {
      get { return new Guid("{D60F9769-4254-4c0b-96DE-861AF6C7082E}"); }
    }
    protected override Bitmap Icon { get { return Properties.Resources.rhMaterial; } }
  }
  #endregion
  #region Materials
  /// <summary>
  /// Persistent parameter holding a GH_StructMaterialType that is edited through a
  /// StructureMaterialTypeUI placed inside the context menu.
  /// </summary>
  public class ggStructMaterialType : GH_PersistentParam<GH_StructMaterialType>
  {
    /// <summary>
    /// Snapshot of the persistent data, restored when the user presses Escape or Cancel in the menu
    /// control.
    /// </summary>
    protected List<GH_StructMaterialType> m_old_options = new List<GH_StructMaterialType>();
    public ggStructMaterialType()
      : base(new GH_InstanceDescription("Structure Material Type", "T","Structure Material Type", ggGH.mGHCat, ggGH.mGHSubCat))
    {
    }
    public override Guid ComponentGuid
    {
      get { return new Guid("{97068211-a68e-474b-86ef-5a4a54c005cb}"); }
    }
    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return Properties.Resources.NodeRestraint;
      }
    }
    public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }

    protected override ToolStripMenuItem Menu_CustomSingleValueItem()
    {
      ToolStripMenuItem item = new ToolStripMenuItem("Material Type");
      Forms.StructureMaterialTypeUI ui = new Forms.StructureMaterialTypeUI();
      // The control shows the stored value only when exactly one exists. With none or several, it
      // shows a default GH_StructMaterialType value.
      if (PersistentData.DataCount == 1) ui.setArgs(PersistentData.get_FirstItem(true).Value);
      else ui.setArgs(new GH_StructMaterialType().Value);
      m_old_options = new List<GH_StructMaterialType>();
      // The snapshot holds new wrapper objects built from each value, not the stored items
      // themselves.
      foreach (GH_StructMaterialType d in PersistentData)
        m_old_options.Add(new GH_StructMaterialType(d.Value));
      // Hosts the control in the drop-down and sends its key presses to Menu_LoftOptionsKeyDown.
      Menu_AppendCustomItem(item.DropDown, ui, new GH_MenuCustomControl.KeyDownEventHandler(Menu_LoftOptionsKeyDown), true, 150, true);
      item.DropDownClosed += Menu_LoftOptionsClosed;
      // The snapshot is taken again each time the menu opens, so Escape restores the state as of
      // that opening rather than as of menu construction.
      item.DropDownOpening += (s, e) => { m_old_options = new List<GH_StructMaterialType>(); foreach (GH_StructMaterialType d in PersistentData) m_old_options.Add(new GH_StructMaterialType(d.Value)); };
      return item;
    }
    protected void Menu_LoftOptionsClosed(object sender, EventArgs e)
    {
      m_old_options.Clear();
    }
    protected override GH_GetterResult Prompt_Plural(ref List<GH_StructMaterialType> values)
    {
      // Returning cancel turns down the plural "set multiple" prompt without changing anything.
      return GH_GetterResult.cancel;
    }
    protected override GH_GetterResult Prompt_Singular(ref GH_StructMaterialType value)
    {
      // No dialog is shown; "set one" simply stores a default material type.
      value = new GH_StructMaterialType();
      return GH_GetterResult.success;
    }
    protected void Menu_LoftOptionsKeyDown(GH_MenuCustomControl sender, KeyEventArgs e)
    {
      switch (e.KeyCode)
      {
        case Keys.Return:
          // Return replaces all stored values with the single value read from the control, then
          // expires the solution so downstream components recompute.
          PersistentData.Clear();
          PersistentData.Append(new GH_StructMaterialType((sender.Control as Forms.StructureMaterialTypeUI).getArgs()));
          ExpireSolution(true);
          break;
        case Keys.Escape:
        case Keys.Cancel:
          // Escape or Cancel drops whatever is stored and puts the snapshot back, then recomputes.
          PersistentData.Clear();
          if (m_old_options != null) PersistentData.AppendRange(m_old_options);
          ExpireSolution(true);
          break;
      }
    }
  }
  #endregion
  #region Attributes

  /// <summary>
  /// Hidden component that builds beam attributes, including a coincident-node tolerance input at
  /// index 6.
  /// </summary>
  public class ggBeamAttsSS2_OBSOLETE : ggGHCompStructureAttributeCurve
  {
    public ggBeamAttsSS2_OBSOLETE()
      : base(ggGH.mPref + "BeamAtts", "ggBA", "Create Beam Attributes")
    {
    }
    public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      // Each release input gets a default GH_ElemRelease as persistent data, so an unconnected
      // input still supplies a release.
      ggParamBeamRelease pa = new ggParamBeamRelease();
      pa.SetPersistentData(new GH_ElemRelease());
      ggParamBeamRelease pb = new ggParamBeamRelease();
      pb.SetPersistentData(new GH_ElemRelease());
      pManager.AddParameter(pa, "ReleaseA", "RA", "Beam End Release end A", GH_ParamAccess.item);
      pManager.AddParameter(pb, "ReleaseB", "RB", "Beam End Release end B", GH_ParamAccess.item);
      pManager.AddVectorParameter("OffsetA", "OA", "Beam offset end A", GH_ParamAccess.item);
      pManager.AddVectorParameter("OffsetB", "OB", "Beam offset end B", GH_ParamAccess.item);
      pManager.AddIntegerParameter("Low Node ID", "NID", "Generated node id lowest number", GH_ParamAccess.item);
      pManager.AddIntegerParameter("Low Beam ID", "BID", "Generated beam id lowest number", GH_ParamAccess.item);
      pManager.AddNumberParameter("Coincident Node Tol", "T", "Generated nodes coincidence tolerance for existing, negative to force creation, zero rhino plugin default", GH_ParamAccess.item, 0);
      // Only inputs 0 to 5 are marked optional. The tolerance input is not, but it has a default
      // of 0.
      pManager[0].Optional = pManager[1].Optional = pManager[2].Optional = pManager[3].Optional = pManager[4].Optional = pManager[5].Optional = true;
    }
    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddGenericParameter("BeamAtts", "A", "Attributes of Beam", GH_ParamAccess.item);
    }
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // Name and colour are passed on as an empty string and Color.Empty, since this component has
      // no inputs for them.
      GH_String ph = new GH_String("");
      GH_Colour gh = new GH_Colour(System.Drawing.Color.Empty);
      GH_Integer gi = new GH_Integer(0);
      // Each read uses and then advances index, so the reads must follow the registration order
      // exactly.
      int index = 0;
      GH_ElemRelease GHrA = new GH_ElemRelease();
      GH_ElemRelease GHrB = new GH_ElemRelease();
      DA.GetData(index++, ref GHrA);
      DA.GetData(index++, ref GHrB);
      // Each local keeps its preset value when its input has no data: zero offsets, IDs of 1, and
      // a tolerance of 0.
      GH_Vector OA = new GH_Vector(default(Vector3d));
      GH_Vector OB = new GH_Vector(default(Vector3d));
      DA.GetData(index++, ref OA);
      DA.GetData(index++, ref OB);
      GH_Integer GHnodeID = new GH_Integer(1);
      GH_Integer GHbeamID = new GH_Integer(1);
      DA.GetData(index++, ref GHnodeID);
      DA.GetData(index++, ref GHbeamID);
      GH_Number GHcoinT = new GH_Number(0);
      DA.GetData(index++, ref GHcoinT);

      // Argument order is beam ID, name, colour, false, node ID, release A, release B, offset A,
      // offset B, tolerance. The two IDs are swapped relative to their input order.
      GH_BeamAtts ducv = new GH_BeamAtts(new ZenviNia.Structure.Elements.StructElem.StructCurveElemAtts(GHbeamID.Value, ph.Value, gh.Value, false, GHnodeID.Value, GHrA.Value, GHrB.Value, OA.Value, OB.Value, GHcoinT.Value));
      DA.SetData(0, ducv);
    }
    public override bool Write(GH_IWriter writer)
    {
      return base.Write(writer);
    }
    public override Guid ComponentGuid
    {
      get { return new Guid("{35ff58ab-cba5-4366-875c-f830d5517546}"); }
    }
    protected override System.Drawing.Bitmap Icon
    {
      get { return ggGH.mBeamAtt; }
    }
  }
  /// <summary>
  /// Hidden variant with the same inputs as ggBeamAttsSS2_OBSOLETE except the tolerance. It always
  /// passes a tolerance of 0.
  /// </summary>
  public class ggBeamAttsSS_OBSOLETE : ggGHCompStructureAttributeCurve
  {
    public ggBeamAttsSS_OBSOLETE()
      : base(ggGH.mPref + "BeamAtts", "ggBA", "Create Beam Attributes")
    {
    }
    public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      ggParamBeamRelease pa = new ggParamBeamRelease();
      pa.SetPersistentData(new GH_ElemRelease());
      ggParamBeamRelease pb = new ggParamBeamRelease();
      pb.SetPersistentData(new GH_ElemRelease());
      pManager.AddParameter(pa, "ReleaseA", "RA", "Beam End Release end A", GH_ParamAccess.item);
      pManager.AddParameter(pb, "ReleaseB", "RB", "Beam End Release end B", GH_ParamAccess.item);
      pManager.AddVectorParameter("OffsetA", "OA", "Beam offset end A", GH_ParamAccess.item);
      pManager.AddVectorParameter("OffsetB", "OB", "Beam offset end B", GH_ParamAccess.item);
      pManager.AddIntegerParameter("Low Node ID", "NID", "Generated node id lowest number", GH_ParamAccess.item);
      pManager.AddIntegerParameter("Low Beam ID", "BID", "Generated beam id lowest number", GH_ParamAccess.item);
      pManager[0].Optional = pManager[1].Optional = pManager[2].Optional = pManager[3].Optional = pManager[4].Optional = pManager[5].Optional = true;
    }
    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddGenericParameter("BeamAtts", "A", "Attributes of Beam", GH_ParamAccess.item);
    }
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      GH_String ph = new GH_String("");
      GH_Colour gh = new GH_Colour(System.Drawing.Color.Empty);
      GH_Integer gi = new GH_Integer(0);
      int index = 0;
      GH_ElemRelease GHrA = new GH_ElemRelease();
      GH_ElemRelease GHrB = new GH_ElemRelease();
      DA.GetData(index++, ref GHrA);
      DA.GetData(index++, ref GHrB);
      GH_Vector OA = new GH_Vector(default(Vector3d));
      GH_Vector OB = new GH_Vector(default(Vector3d));
      DA.GetData(index++, ref OA);
      DA.GetData(index++, ref OB);
      GH_Integer GHnodeID = new GH_Integer(1);
      GH_Integer GHbeamID = new GH_Integer(1);
      DA.GetData(index++, ref GHnodeID);
      DA.GetData(index++, ref GHbeamID);

      // The fixed final 0 stands in the position where the other variant passes its tolerance
      // input.
      GH_BeamAtts ducv = new GH_BeamAtts(new ZenviNia.Structure.Elements.StructElem.StructCurveElemAtts(GHbeamID.Value, ph.Value, gh.Value, false, GHnodeID.Value, GHrA.Value, GHrB.Value, OA.Value, OB.Value, 0));
      DA.SetData(0, ducv);
    }
    public override bool Write(GH_IWriter writer)
    {
      return base.Write(writer);
    }
    public override Guid ComponentGuid
    {
      get { return new Guid("{a05ed4ff-5608-45ae-a075-293875f171cc}"); }
    }
    protected override System.Drawing.Bitmap Icon
    {
      get { return ggGH.mBeamAtt; }
    }
  }
  /// <summary>
  /// Persistent parameter holding one GH_ElemRelease that is edited through a BeamReleaseUI in the
  /// context menu. It follows the same snapshot-and-restore pattern as ggStructMaterialType.
  /// </summary>
  public class ggParamBeamRelease : GH_PersistentParam<GH_ElemRelease>
  {
    protected List<GH_ElemRelease> m_old_options = new List<GH_ElemRelease>();
    public ggParamBeamRelease()
      : base(new GH_InstanceDescription("Beam Release", "BR", "End Release for Structural Beam", ggGH.mGHCat, ggGH.mGHSubCat))
    {
    }
    public override Guid ComponentGuid
    {
      get { return new Guid("{247477e5-82fc-412e-a35b-8f7be2322311}"); }
    }
    protected override System.Drawing.Bitmap Icon
    {
      get { return ggGH.mBeamRel; }
    }
    public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }

    protected override ToolStripMenuItem Menu_CustomSingleValueItem()
    {
      ToolStripMenuItem item = new ToolStripMenuItem("Beam Release");
      BeamReleaseUI ui = new BeamReleaseUI();
      // Unlike the material-type parameter, the control receives the goo object itself rather than
      // its Value.
      if (PersistentData.DataCount == 1) ui.setArgs(PersistentData.get_FirstItem(true));
      else ui.setArgs(new GH_ElemRelease());
      m_old_options = new List<GH_ElemRelease>();
      foreach (GH_ElemRelease d in PersistentData)
        m_old_options.Add(d.DuplicateElemRelease());
      Menu_AppendCustomItem(item.DropDown, ui, new GH_MenuCustomControl.KeyDownEventHandler(Menu_LoftOptionsKeyDown), true, 150, true);
      item.DropDownClosed += Menu_LoftOptionsClosed;
      // The snapshot is refreshed each time the menu opens, so Escape returns to the state at that
      // opening.
      item.DropDownOpening += (s, e) => { m_old_options = new List<GH_ElemRelease>(); foreach (GH_ElemRelease d in PersistentData) m_old_options.Add(d.DuplicateElemRelease()); };
      return item;
    }
    protected void Menu_LoftOptionsClosed(object sender, EventArgs e)
    {
      m_old_options.Clear();
    }
    protected override GH_GetterResult Prompt_Plural(ref List<GH_ElemRelease> values)
    {
      return GH_GetterResult.cancel;
    }
    protected override GH_GetterResult Prompt_Singular(ref GH_ElemRelease value)
    {
      // "Set one" stores a default release without showing any dialog.
      value = new GH_ElemRelease();
      return GH_GetterResult.success;
    }
    protected void Menu_LoftOptionsKeyDown(GH_MenuCustomControl sender, KeyEventArgs e)
    {
      switch (e.KeyCode)
      {
        case Keys.Return:
          PersistentData.Clear();
          // This is a direct cast, so a control that is not a BeamReleaseUI throws
          // InvalidCastException here instead of yielding null.
          PersistentData.Append(((BeamReleaseUI)sender.Control).getArgs());
          ExpireSolution(true);
          break;
        case Keys.Escape:
        case Keys.Cancel:
          PersistentData.Clear();
          // Restores the releases captured when the menu opened and recomputes.
          if (m_old_options != null) PersistentData.AppendRange(m_old_options);
          ExpireSolution(true);
          break;
      }
    }
  }
  #endregion

  /// <summary>
  /// Packs stiffness, mass and weight factors for shell properties into a RobotOrthotropicModifiers
  /// value.
  /// </summary>
  public class ggShellPropMod : ggGHCompStructureAttributes
  {
    public ggShellPropMod()
      : base(ggGH.mPref + "Shell Property Modifier", "ggSPM", "Create Shell Property Modifier")
    {
    }
    public override GH_Exposure Exposure { get { return GH_Exposure.quinary; } }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      // Every factor defaults to 1, so an unconnected input passes a factor of 1.
      pManager.AddNumberParameter("Membrane f11 Modifier", "f11", "Membrane f11 Modifier", GH_ParamAccess.item, 1);
      pManager.AddNumberParameter("Membrane f22 Modifier", "f22", "Membrane f22 Modifier", GH_ParamAccess.item, 1);
      pManager.AddNumberParameter("Membrane f12 Modifier", "f12", "Membrane f12 Modifier", GH_ParamAccess.item, 1);
      pManager.AddNumberParameter("Bending m11 Modifier", "m11", "Bending m11 Modifier", GH_ParamAccess.item, 1);
      pManager.AddNumberParameter("Bending m22 Modifier", "m22", "Bending m22 Modifier", GH_ParamAccess.item, 1);
      pManager.AddNumberParameter("Bending m12 Modifier", "m12", "Bending m12 Modifier", GH_ParamAccess.item, 1);
      pManager.AddNumberParameter("Shear v13 Modifier", "v13", "Shear v13 Modifier", GH_ParamAccess.item, 1);
      pManager.AddNumberParameter("Shear v23 Modifier", "v23", "Shear v23 Modifier", GH_ParamAccess.item, 1);
      pManager.AddNumberParameter("Mass Modifier", "M", "Mass Modifier", GH_ParamAccess.item, 1);
      pManager.AddNumberParameter("Weight Modifier", "W", "Weight Modifier", GH_ParamAccess.item, 1);

      // Inputs 10 and 11 share the nickname "M" with input 8, so they are told apart only by their
      // index.
      pManager.AddNumberParameter("Membrane Symmetrically", "M", "Membrane Symmetrically.  XXX Cannot be set via Robot API.", GH_ParamAccess.item, 1);
      pManager.AddNumberParameter("Stiffness Symmetrically", "M", "Stiffness Symmetrically.  XXX Cannot be set via Robot API.", GH_ParamAccess.item, 1);

    }
    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddGenericParameter("Shell Property Modifier", "M", "Shell Property Modifier", GH_ParamAccess.item);
    }
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      double f11Modifier = 1; double f22Modifier = 1; double f12Modifier = 1;
      double m11Modifier = 1; double m22Modifier = 1; double m12Modifier = 1;
      double v13Modifier = 1; double v23Modifier = 1;
      double massModifier = 1; double weightModifier = 1;
      double symmetrical = 1;
      double stiffness = 1;

      DA.GetData(0, ref f11Modifier);
      DA.GetData(1, ref f22Modifier);
      DA.GetData(2, ref f12Modifier);
      DA.GetData(3, ref m11Modifier);
      DA.GetData(4, ref m22Modifier);
      DA.GetData(5, ref m12Modifier);
      DA.GetData(6, ref v13Modifier);
      DA.GetData(7, ref v23Modifier);
      DA.GetData(8, ref massModifier);
      DA.GetData(9, ref weightModifier);

      DA.GetData(10, ref symmetrical);
      DA.GetData(11, ref stiffness);

      // The constructor order differs from the input order. Membrane f11, f22, f12 are followed by
      // symmetrical (input 10), and bending m11, m22, m12 are followed by stiffness (input 11).
      // After those come v13, v23, mass and weight.
      ZenviNia.Structure.ROBOT.Robot2dPropOrthotropic.RobotOrthotropicModifiers m =
        new ZenviNia.Structure.ROBOT.Robot2dPropOrthotropic.RobotOrthotropicModifiers(f11Modifier, f22Modifier, f12Modifier, symmetrical, m11Modifier, m22Modifier, m12Modifier, stiffness, v13Modifier, v23Modifier, massModifier, weightModifier);

      // The modifier set is wrapped in GH_ShellPropMod so it can travel through Grasshopper wires.
      DA.SetData(0, new GH_ShellPropMod(m));
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("{7C791193-E82B-46F7-8DA8-7CC4EAD1D0E3}"); }
    }
    protected override Bitmap Icon
    {
      get { return Properties.Resources.props; }
    }
  }
  #endregion
}
