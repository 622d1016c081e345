/*
 * Provides the bake entry points on the Grasshopper canvas. An abstract button component has a
 * context menu for baking, SMX baking, IFC export, remote opening and bulk actions on the prefixed
 * components. A floating string parameter has almost the same menu plus project-type and unit
 * settings, and its attributes draw it as a name capsule beside a clickable icon capsule. Bake
 * settings live in the per-document settings object from ggGHSettingsDocObject.EnsureSettings, so
 * menu toggles and later bakes share that state. The parameter bakes at once from its menu or a
 * double-click, while the component's Bake Model item only raises a flag and asks for a new
 * solution.
 */
namespace ZenviNia.GH
{
    /// <summary>
    /// Hidden base for bake button components: derived classes add outputs, a GUID and SaveState,
    /// and inherit the shared context menu and the menu-activation flag.
    /// </summary>
    public abstract class ggBakeAbstract : ggGHButtonComponentSolveBase, Grasshopper.Kernel.IGH_StateAwareObject
    {
      static string description = "Bake Structure. Note that this component does not require dependency or wire connectivity to other components";

      /// <summary>
      /// Set in Read to the instance most recently loaded from a file, so with several bake
      /// components it points at the last one read; it stays null until a document is read.
      /// </summary>
      internal static ggBakeAbstract mBake = null;
      public ggBakeAbstract()
        : base(ggGH.mPref + "BakeModel", "ggBS", description, ggGH.mGHCat, ggGH.mGHSubCat)
      { }
      /// <summary>
      /// Raised by the Bake Model menu item and consumed by MenuActivate; it is not serialized, so
      /// a reopened document starts with it false.
      /// </summary>
      internal bool mActivateByMenu = false;
      /// <summary>
      /// Returns true only once per menu click: the first call after Menu_Clicked clears the flag,
      /// so any later call returns false until the menu is clicked again.
      /// </summary>
      protected bool MenuActivate()
      {
        if (mActivateByMenu)
        {
          mActivateByMenu = false;
          return true;
        }
        else
          return false;
      }
      /// <summary>
      /// Hidden keeps the abstract base out of the component panel; ggBakeModel overrides this with
      /// primary.
      /// </summary>
      public override Grasshopper.Kernel.GH_Exposure Exposure
      {
        get { return Grasshopper.Kernel.GH_Exposure.hidden; }
      }
      protected override System.Drawing.Bitmap Icon
      {
        get { return ZenviNia.Properties.Resources.BakeStructure; }
      }
      public override string getButtonText()
      {
        return "Bake Model";
      }
      /// <summary>
      /// Derived classes supply the string Grasshopper stores for state snapshots; LoadState below
      /// ignores whatever it receives.
      /// </summary>
      public abstract string SaveState();
      /// <summary>
      /// Restoring a state only marks the solution expired without scheduling a new one, so
      /// switching states does not itself start a bake.
      /// </summary>
      public void LoadState(string state)
      {
        ExpireSolution(false);
      }
      /// <summary>
      /// Rebuilt each time the context menu opens, so the check mark on Suppress License Warnings
      /// shows ggGHUtil.LicenseSuppression as it is at that moment.
      /// </summary>
      public override void AppendAdditionalMenuItems(System.Windows.Forms.ToolStripDropDown menu)
      {
        Grasshopper.Kernel.GH_DocumentObject.Menu_AppendSeparator(menu);
        ggGHSettingsDocObject dos = ggGHSettingsDocObject.EnsureSettings(this);
        Grasshopper.Kernel.GH_DocumentObject.Menu_AppendItem(menu, "Bake Model SMX", Menu_ClickedSMX);
        Grasshopper.Kernel.GH_DocumentObject.Menu_AppendItem(menu, "Suppress License Warnings", LicenseToggle, true, ggGHUtil.LicenseSuppression);
        Grasshopper.Kernel.GH_DocumentObject.Menu_AppendSeparator(menu);
        // Unlike the same item on the parameter's menu, this one does not bake directly; see
        // Menu_Clicked.
        Grasshopper.Kernel.GH_DocumentObject.Menu_AppendItem(menu, "Bake Model", Menu_Clicked);
        System.Windows.Forms.ToolStripMenuItem miExportToIfc = Grasshopper.Kernel.GH_DocumentObject.Menu_AppendItem(menu, "Export Model to IFC");
        Grasshopper.Kernel.GH_DocumentObject.Menu_AppendItem(miExportToIfc.DropDown, "Export Model to IFC4", BakeToIFC4);
        Grasshopper.Kernel.GH_DocumentObject.Menu_AppendItem(miExportToIfc.DropDown, "Export Model to IFC2x3", BakeToIFC2x3);
        // The label ends with ggGH.mApplication, while the parameter's menu uses a fixed label.
        Grasshopper.Kernel.GH_DocumentObject.Menu_AppendItem(menu, "Open Model in " + ggGH.mApplication, OpenMenu_Clicked);
        System.Windows.Forms.ToolStripMenuItem menuPrefix = Grasshopper.Kernel.GH_DocumentObject.Menu_AppendItem(menu, ggGH.mPref + " Components");
        Grasshopper.Kernel.GH_DocumentObject.Menu_AppendItem(menuPrefix.DropDown, "Select all " + ggGH.mPref + " Components", SelectBRASATEC);
        Grasshopper.Kernel.GH_DocumentObject.Menu_AppendItem(menuPrefix.DropDown, "Enable all " + ggGH.mPref + " Components", EnableBRASATEC);
        Grasshopper.Kernel.GH_DocumentObject.Menu_AppendItem(menuPrefix.DropDown, "Disble all " + ggGH.mPref + " Components", DisableBRASATEC);
        Grasshopper.Kernel.GH_DocumentObject.Menu_AppendItem(menuPrefix.DropDown, "Enable Preview all " + ggGH.mPref + " Components", EnablePreviewBRASATEC);
        Grasshopper.Kernel.GH_DocumentObject.Menu_AppendItem(menuPrefix.DropDown, "Disble Preview all " + ggGH.mPref + " Components", DisablePreviewBRASATEC);
        Grasshopper.Kernel.GH_DocumentObject.Menu_AppendItem(menu, "Minimize Component Unique Identifiers", MinimizeUniqueIDs);
      }
      /// <summary>
      /// Builds a new BakeOptions from the document's settings and sets UseSMX on that new object
      /// only, so dos.BakeOptions itself is not switched to SMX.
      /// </summary>
      protected void Menu_ClickedSMX(object sender, System.EventArgs e)
      {
        ggGHSettingsDocObject dos = ggGHSettingsDocObject.EnsureSettings(this);
        ggGHUtil.bakeVirtual(new ZenviNia.Structure.StructureAnalysisModel.BakeOptions(dos.BakeOptions) { UseSMX = true });
      }
      /// <summary>
      /// The flag is a member of ggGHUtil reached through the type, so flipping it here also
      /// changes what the parameter's identical toggle shows.
      /// </summary>
      protected void LicenseToggle(object sender, System.EventArgs e)
      {
        ggGHUtil.LicenseSuppression = !ggGHUtil.LicenseSuppression;
      }
      /// <summary>
      /// The flag is set before ExpireSolution(true) so that the solution it schedules can find it
      /// through MenuActivate.
      /// </summary>
      protected void Menu_Clicked(object sender, System.EventArgs e)
      {
        mActivateByMenu = true;
        ExpireSolution(true);
      }
      /// <summary>
      /// Each bulk handler passes the owning document from OnPingDocument to a ggGHComp helper;
      /// enableBRASATEC takes true to enable and false to disable.
      /// </summary>
      protected void SelectBRASATEC(object sender, System.EventArgs e)
      {
        ggGHComp.SelectBRASATEC(OnPingDocument());
      }
      protected void DisableBRASATEC(object sender, System.EventArgs e)
      {
        ggGHComp.enableBRASATEC(OnPingDocument(), false);
      }
      protected void EnableBRASATEC(object sender, System.EventArgs e)
      {
        ggGHComp.enableBRASATEC(OnPingDocument(), true);
      }
      protected void DisablePreviewBRASATEC(object sender, System.EventArgs e)
      {
        // previewStatusBRASATEC takes true to hide the preview, which is the reverse of enableBRASATEC's
        // flag.
        ggGHComp.previewStatusBRASATEC(OnPingDocument(), true);
      }
      protected void EnablePreviewBRASATEC(object sender, System.EventArgs e)
      {
        ggGHComp.previewStatusBRASATEC(OnPingDocument(), false);
      }
      /// <summary>
      /// Acts on the whole document returned by OnPingDocument, not only on this component.
      /// </summary>
      protected void MinimizeUniqueIDs(object sender, System.EventArgs e)
      {
        ggGuidComp.MinimizeUniqueIds(OnPingDocument());
      }
      /// <summary>
      /// Both IFC exports pass an empty path and default ConvertToIfcOptions; only the model view
      /// differs, Ifc4DesignTransferView here and DesignTransferView for IFC2x3.
      /// </summary>
      protected void BakeToIFC4(object sender, System.EventArgs e)
      {
        ggGHUtil.ExportToIFC(ZenviNia.Ifc.ModelView.Ifc4DesignTransferView, "", new ZenviNia.Structure.StructureAnalysisModel.ConvertToIfcOptions());
      }
      protected void BakeToIFC2x3(object sender, System.EventArgs e)
      {
        ggGHUtil.ExportToIFC(ZenviNia.Ifc.ModelView.DesignTransferView, "", new ZenviNia.Structure.StructureAnalysisModel.ConvertToIfcOptions());
      }
      /// <summary>
      /// Calls remoteOpen with an empty string and false, the same call the parameter's menu makes.
      /// </summary>
      protected void OpenMenu_Clicked(object sender, System.EventArgs e)
      {
        ggGHUtil.remoteOpen("", false);
      }
      /// <summary>
      /// Records this instance in mBake and copies an optional ClipSummary boolean into the
      /// document's PlaceInClipboard setting; when the key is absent the setting keeps its value.
      /// base.Read then loads the standard component data.
      /// </summary>
      public override bool Read(GH_IO.Serialization.GH_IReader reader)
      {
        mBake = this;
        bool br = false;
        ggGHSettingsDocObject dos = ggGHSettingsDocObject.EnsureSettings(this);
        if (reader.TryGetBoolean("ClipSummary", ref br))
          dos.BakeOptions.PlaceInClipboard = br;
        return base.Read(reader);
      }
      /// <summary>
      /// Adds nothing to base.Write, so ClipSummary is read in Read but not written here.
      /// </summary>
      public override bool Write(GH_IO.Serialization.GH_IWriter writer)
      {
        return base.Write(writer);
      }
    }
    /// <summary>
    /// Gives the bake button its outputs, panel placement and GUID; it is still abstract, so only a
    /// further subclass can be instantiated.
    /// </summary>
    public abstract class ggBakeModel : ggBakeAbstract
    {
      /// <summary>
      /// Three item outputs in a fixed order, Log, Succeeded and API Object; code that sets outputs
      /// by index depends on this order.
      /// </summary>
      protected override void RegisterOutputParams(Grasshopper.Kernel.GH_Component.GH_OutputParamManager pManager)
      {
        pManager.AddTextParameter("Log", "L", "Log of Bake", Grasshopper.Kernel.GH_ParamAccess.item);
        pManager.AddBooleanParameter("Succeeded", "S", "Succeeded", Grasshopper.Kernel.GH_ParamAccess.item);
        pManager.AddGenericParameter("API Object", "M", "The application COM/API Object" + ggGHBasic.NotImplementedMsg(), Grasshopper.Kernel.GH_ParamAccess.item);
      }
      public ggBakeModel()
      {
      }
      /// <summary>
      /// Replaces the base's hidden exposure so subclasses appear in the primary panel section.
      /// </summary>
      public override Grasshopper.Kernel.GH_Exposure Exposure
      {
        get { return Grasshopper.Kernel.GH_Exposure.primary; }
      }
      /// <summary>
      /// Grasshopper matches saved components to their class by this GUID, so changing it stops
      /// existing documents from finding the component.
      /// </summary>
      public override System.Guid ComponentGuid
      {
        get { return new System.Guid("13ef0fe5-b5ee-480d-ba1d-93fafc785e42"); }
      }
      /// <summary>
      /// The saved state is always the text False, which LoadState ignores.
      /// </summary>
      public override string SaveState() { return false.ToString(); }
    }
    /// <summary>
    /// Floating string parameter drawn as a bake switch by GH_GGBakeSwitchAttributes; here baking
    /// runs immediately through bake() instead of through a component solve.
    /// </summary>
    public class GH_GGBakeStructure : Grasshopper.Kernel.GH_Param<Grasshopper.Kernel.Types.GH_String>, Grasshopper.Kernel.IGH_StateAwareObject
    {
      /// <summary>
      /// Set in Read to the last instance read from a file, separately from ggBakeAbstract.mBake.
      /// </summary>
      internal static GH_GGBakeStructure mBake = null;
      public GH_GGBakeStructure()
        : base(new Grasshopper.Kernel.GH_InstanceDescription(ggGH.mPref + "BakeModel", ggGH.mPref + "Bake", "Bake Model", ggGH.mGHCat, ggGH.mGHSubCat))
      {
      }
      /// <summary>
      /// Lets a caller supply its own name, nickname and category instead of the defaults above.
      /// </summary>
      public GH_GGBakeStructure(Grasshopper.Kernel.GH_InstanceDescription description)
        : base(description)
      { }
      public override Grasshopper.Kernel.GH_Exposure Exposure
      {
        get { return Grasshopper.Kernel.GH_Exposure.hidden; }
      }
      /// <summary>
      /// The single string this parameter outputs through CollectVolatileData_Custom; empty unless
      /// assigned.
      /// </summary>
      internal string mDataString = "";
      /// <summary>
      /// Bakes with UseSMX false on a new BakeOptions built from the document's settings, leaving
      /// dos.BakeOptions unchanged. Called by the Bake Model menu item and by a left double-click
      /// on the attributes.
      /// </summary>
      internal void bake()
      {
        ggGHSettingsDocObject dos = ggGHSettingsDocObject.EnsureSettings(this);
        ggGHUtil.bakeVirtual(new ZenviNia.Structure.StructureAnalysisModel.BakeOptions(dos.BakeOptions) { UseSMX = false });
      }
      /// <summary>
      /// Clears any previous data and appends exactly one item, so each collection yields one
      /// string even when mDataString is empty.
      /// </summary>
      protected override void CollectVolatileData_Custom()
      {
        m_data.Clear();
        m_data.Append(new Grasshopper.Kernel.Types.GH_String(mDataString));
      }
      /// <summary>
      /// Installs GH_GGBakeSwitchAttributes, which lay out and draw the name, icon and output grip
      /// themselves.
      /// </summary>
      public override void CreateAttributes()
      {
        m_attributes = new GH_GGBakeSwitchAttributes(this);
      }
      public void LoadState(string state)
      {
        ExpireSolution(false);
      }
      /// <summary>
      /// Adds a ProjectType submenu and an ImperialUnits toggle to the items the component's menu
      /// has; both read their current values from the document settings each time the menu opens.
      /// </summary>
      public override void AppendAdditionalMenuItems(System.Windows.Forms.ToolStripDropDown menu)
      {
        Grasshopper.Kernel.GH_DocumentObject.Menu_AppendSeparator(menu);
        ggGHSettingsDocObject dos = ggGHSettingsDocObject.EnsureSettings(this);
        System.Windows.Forms.ToolStripMenuItem menuPT = Grasshopper.Kernel.GH_DocumentObject.Menu_AppendItem(menu, "ProjectType");
        // Each enum name becomes one menu item, and UpdateProjectType depends on the item text
        // being exactly that name.
        string[] ptNames = System.Enum.GetNames(typeof(ZenviNia.Structure.ProjectType));
        System.EventHandler updatePT = new System.EventHandler(UpdateProjectType);
        // The entry checked is the one named as the project type.
        int ptIndex = System.Array.IndexOf(ptNames, dos.BakeOptions.ProjectType.ToString());
        // Every item shares updatePT and is checked only where its index equals ptIndex; if the
        // current value's name is not found, IndexOf gives -1 and no item is checked.
        for (int i = 0; i < ptNames.Length; i++)
          Grasshopper.Kernel.GH_DocumentObject.Menu_AppendItem(menuPT.DropDown, ptNames[i], updatePT, true, ptIndex == i);

        Grasshopper.Kernel.GH_DocumentObject.Menu_AppendItem(menu, "Bake Model SMX", Menu_ClickedSMX);
        Grasshopper.Kernel.GH_DocumentObject.Menu_AppendItem(menu, "ImperialUnits", ImperialUnits, true, dos.BakeOptions.SetImperialUnits);
        Grasshopper.Kernel.GH_DocumentObject.Menu_AppendItem(menu, "Suppress License Warnings", LicenseToggle, true, ggGHUtil.LicenseSuppression);
        Grasshopper.Kernel.GH_DocumentObject.Menu_AppendSeparator(menu);
        Grasshopper.Kernel.GH_DocumentObject.Menu_AppendItem(menu, "Bake Model", Menu_Clicked);
        System.Windows.Forms.ToolStripMenuItem miExportToIfc = Grasshopper.Kernel.GH_DocumentObject.Menu_AppendItem(menu, "Export Model to IFC");
        Grasshopper.Kernel.GH_DocumentObject.Menu_AppendItem(miExportToIfc.DropDown, "Export Model to IFC4", BakeToIFC4);
        Grasshopper.Kernel.GH_DocumentObject.Menu_AppendItem(miExportToIfc.DropDown, "Export Model to IFC2x3", BakeToIFC2x3);
        Grasshopper.Kernel.GH_DocumentObject.Menu_AppendItem(menu, "Open Model in ROBOT", OpenMenu_Clicked);
        System.Windows.Forms.ToolStripMenuItem menuPrefix = Grasshopper.Kernel.GH_DocumentObject.Menu_AppendItem(menu, ggGH.mPref + " Components");
        Grasshopper.Kernel.GH_DocumentObject.Menu_AppendItem(menuPrefix.DropDown, "Select all " + ggGH.mPref + " Components", SelectBRASATEC);
        Grasshopper.Kernel.GH_DocumentObject.Menu_AppendItem(menuPrefix.DropDown, "Enable all " + ggGH.mPref + " Components", EnableBRASATEC);
        Grasshopper.Kernel.GH_DocumentObject.Menu_AppendItem(menuPrefix.DropDown, "Disble all " + ggGH.mPref + " Components", DisableBRASATEC);
        Grasshopper.Kernel.GH_DocumentObject.Menu_AppendItem(menuPrefix.DropDown, "Enable Preview all " + ggGH.mPref + " Components", EnablePreviewBRASATEC);
        Grasshopper.Kernel.GH_DocumentObject.Menu_AppendItem(menuPrefix.DropDown, "Disble Preview all " + ggGH.mPref + " Components", DisablePreviewBRASATEC);
        Grasshopper.Kernel.GH_DocumentObject.Menu_AppendItem(menu, "Minimize Component Unique Identifiers", MinimizeUniqueIDs);
      }
      /// <summary>
      /// Turns the clicked item's text back into a ProjectType with Enum.Parse, which works only
      /// because the items are labelled with the enum names; text that is not a name makes Parse
      /// throw. The value goes straight into the shared settings and applies to the next bake.
      /// </summary>
      protected void UpdateProjectType(object sender, System.EventArgs e)
      {
        System.Windows.Forms.ToolStripMenuItem menuPT = sender as System.Windows.Forms.ToolStripMenuItem;
        ggGHSettingsDocObject dos = ggGHSettingsDocObject.EnsureSettings(OnPingDocument());
        dos.BakeOptions.ProjectType = (ZenviNia.Structure.ProjectType)System.Enum.Parse(typeof(ZenviNia.Structure.ProjectType), menuPT.Text);
      }
      protected void Menu_ClickedSMX(object sender, System.EventArgs e)
      {
        ggGHSettingsDocObject dos = ggGHSettingsDocObject.EnsureSettings(this);
        ggGHUtil.bakeVirtual(new ZenviNia.Structure.StructureAnalysisModel.BakeOptions(dos.BakeOptions) { UseSMX = true });
      }
      /// <summary>
      /// Flips SetImperialUnits in the document settings; the check mark shows the new value the
      /// next time the menu opens.
      /// </summary>
      protected void ImperialUnits(object sender, System.EventArgs e)
      {
        ggGHSettingsDocObject dos = ggGHSettingsDocObject.EnsureSettings(OnPingDocument());
        dos.BakeOptions.SetImperialUnits = !dos.BakeOptions.SetImperialUnits;
      }
      protected void LicenseToggle(object sender, System.EventArgs e)
      {
        ggGHUtil.LicenseSuppression = !ggGHUtil.LicenseSuppression;
      }
      /// <summary>
      /// Bakes immediately, where ggBakeAbstract.Menu_Clicked only sets a flag and expires the
      /// solution.
      /// </summary>
      protected void Menu_Clicked(object sender, System.EventArgs e)
      {
        bake();
      }
      protected void SelectBRASATEC(object sender, System.EventArgs e)
      {
        ggGHComp.SelectBRASATEC(OnPingDocument());
      }
      protected void DisableBRASATEC(object sender, System.EventArgs e)
      {
        ggGHComp.enableBRASATEC(OnPingDocument(), false);
      }
      protected void EnableBRASATEC(object sender, System.EventArgs e)
      {
        ggGHComp.enableBRASATEC(OnPingDocument(), true);
      }
      protected void DisablePreviewBRASATEC(object sender, System.EventArgs e)
      {
        ggGHComp.previewStatusBRASATEC(OnPingDocument(), true);
      }
      protected void EnablePreviewBRASATEC(object sender, System.EventArgs e)
      {
        ggGHComp.previewStatusBRASATEC(OnPingDocument(), false);
      }
      protected void MinimizeUniqueIDs(object sender, System.EventArgs e)
      {
        ggGuidComp.MinimizeUniqueIds(OnPingDocument());
      }
      protected void BakeToIFC4(object sender, System.EventArgs e)
      {
        ggGHUtil.ExportToIFC(ZenviNia.Ifc.ModelView.Ifc4DesignTransferView, "", new ZenviNia.Structure.StructureAnalysisModel.ConvertToIfcOptions());
      }
      protected void BakeToIFC2x3(object sender, System.EventArgs e)
      {
        ggGHUtil.ExportToIFC(ZenviNia.Ifc.ModelView.DesignTransferView, "", new ZenviNia.Structure.StructureAnalysisModel.ConvertToIfcOptions());
      }
      protected void OpenMenu_Clicked(object sender, System.EventArgs e)
      {
        ggGHUtil.remoteOpen("", false);
      }
      /// <summary>
      /// Same as ggBakeAbstract.Read: records this instance in mBake and copies a stored
      /// ClipSummary into PlaceInClipboard when present.
      /// </summary>
      public override bool Read(GH_IO.Serialization.GH_IReader reader)
      {
        mBake = this;
        bool br = false;
        ggGHSettingsDocObject dos = ggGHSettingsDocObject.EnsureSettings(this);
        if (reader.TryGetBoolean("ClipSummary", ref br))
          dos.BakeOptions.PlaceInClipboard = br;
        return base.Read(reader);
      }
      /// <summary>
      /// Always reports the text False, which LoadState ignores.
      /// </summary>
      public string SaveState()
      {
        return false.ToString();
      }
      public override bool Write(GH_IO.Serialization.GH_IWriter writer)
      {
        return base.Write(writer);
      }
      public override Grasshopper.Kernel.GH_ParamData DataType
      {
        get { return Grasshopper.Kernel.GH_ParamData.remote; }
      }
      /// <summary>
      /// Floating means the parameter stands alone on the canvas rather than serving as a
      /// component's input or output.
      /// </summary>
      public override Grasshopper.Kernel.GH_ParamKind Kind
      {
        get { return Grasshopper.Kernel.GH_ParamKind.floating; }
      }
      public override System.Guid ComponentGuid
      {
        get { return new System.Guid("{c8fcf7c6-58ac-4276-9909-9e0b2c68a557}"); }
      }
      protected override System.Drawing.Bitmap Icon
      {
        get { return ZenviNia.Properties.Resources.BakeStructure; }
      }
      /// <summary>
      /// Turns off Grasshopper's icon display mode for this parameter; the attributes draw the icon
      /// in the switch capsule instead.
      /// </summary>
      public override bool IconCapableUI
      {
        get { return false; }
      }
    }
    /// <summary>
    /// Draws the parameter as a text capsule holding the nickname, with a switch capsule to its
    /// right that holds the bake icon and the output grip; there is no input grip.
    /// </summary>
    public class GH_GGBakeSwitchAttributes : Grasshopper.Kernel.GH_Attributes<GH_GGBakeStructure>
    {
      /// <summary>
      /// Both capsules are built lazily in PrepareForRender and disposed together in ExpireLayout,
      /// so they are rebuilt as a pair.
      /// </summary>
      protected Grasshopper.GUI.Canvas.GH_Capsule mNameCapsule = null;
      protected Grasshopper.GUI.Canvas.GH_Capsule mSwitchCapsule = null;
      /// <summary>
      /// Width of the switch capsule; the heights derive from it, 20 in Layout and 26 in
      /// PrepareForRender.
      /// </summary>
      private const int mSwitchWidth = 40;
      public override bool HasOutputGrip
      {
        get { return true; }
      }
      public override bool HasInputGrip
      {
        get { return false; }
      }
      public override bool TooltipEnabled
      {
        get { return false; }
      }
      public GH_GGBakeSwitchAttributes(GH_GGBakeStructure owner)
        : base(owner)
      {
        PerformLayout();
      }
      /// <summary>
      /// Disposes and clears both capsules after base.ExpireLayout so that the next
      /// PrepareForRender recreates them from the new Bounds.
      /// </summary>
      public override void ExpireLayout()
      {
        base.ExpireLayout();
        if (mNameCapsule != null)
        {
          mNameCapsule.Dispose();
          mNameCapsule = null;
        }
        if (mSwitchCapsule != null)
        {
          mSwitchCapsule.Dispose();
          mSwitchCapsule = null;
        }
      }
      /// <summary>
      /// Width is the larger of half the switch width and the nickname width plus 10, plus the full
      /// switch width; height is half the switch width. For a nickname 50 wide: max(20, 60) + 40 =
      /// 100 by 20.
      /// </summary>
      protected override void Layout()
      {
        System.Drawing.Size size = Grasshopper.Kernel.GH_FontServer.MeasureString(Owner.NickName, Grasshopper.Kernel.GH_FontServer.Standard);
        Bounds = new System.Drawing.RectangleF(Pivot.X, Pivot.Y, (float)System.Math.Max(GH_GGBakeSwitchAttributes.mSwitchWidth * 0.5f, size.Width + 10 ) + GH_GGBakeSwitchAttributes.mSwitchWidth, GH_GGBakeSwitchAttributes.mSwitchWidth * 0.5f);
      }
      /// <summary>
      /// Only the left button bakes. ExpireLayout forces the capsules to be rebuilt, and
      /// ExpireSolution(true) recomputes so connected components receive the parameter's string
      /// again; other buttons return Ignore.
      /// </summary>
      public override Grasshopper.GUI.Canvas.GH_ObjectResponse RespondToMouseDoubleClick(Grasshopper.GUI.Canvas.GH_Canvas sender, Grasshopper.GUI.GH_CanvasMouseEvent e)
      {
        if (e.Button == System.Windows.Forms.MouseButtons.Left)
        {
          Owner.bake();
          ExpireLayout();
          Owner.ExpireSolution(true);
          return Grasshopper.GUI.Canvas.GH_ObjectResponse.Handled;
        }
        return Grasshopper.GUI.Canvas.GH_ObjectResponse.Ignore;
      }
      /// <summary>
      /// The name capsule must be built first: it shrinks Bounds by the switch width, so the switch
      /// capsule starts at that shrunk right edge, and Bounds is then widened back. With Layout's
      /// 100 by 20, the name capsule is 60 by 26, the switch spans Pivot.X+60 to +100, and Bounds
      /// ends as 100 by 26.
      /// </summary>
      protected override void PrepareForRender(Grasshopper.GUI.Canvas.GH_Canvas iCanvas)
      {
        if (mNameCapsule == null)
        {
          System.Drawing.RectangleF rec0 = Bounds;
          rec0.Width -= GH_GGBakeSwitchAttributes.mSwitchWidth;
          rec0.Height = GH_GGBakeSwitchAttributes.mSwitchWidth * 0.65f;
          Bounds = rec0;
          mNameCapsule = Grasshopper.GUI.Canvas.GH_Capsule.CreateTextCapsule(rec0, rec0, Grasshopper.GUI.Canvas.GH_Palette.Normal, Owner.NickName);
        }
        if (mSwitchCapsule == null)
        {
          System.Drawing.RectangleF bds = Bounds;
          bds.X = bds.Right;
          bds.Width = GH_GGBakeSwitchAttributes.mSwitchWidth;
          bds.Height = GH_GGBakeSwitchAttributes.mSwitchWidth * 0.65f;
          mSwitchCapsule = Grasshopper.GUI.Canvas.GH_Capsule.CreateCapsule(bds, Grasshopper.GUI.Canvas.GH_Palette.Transparent);
          bds = Bounds;
          bds.Width = bds.Width + GH_GGBakeSwitchAttributes.mSwitchWidth;
          Bounds = bds;
          // OutputGrip is read after Bounds is restored to full width, so the grip's height comes
          // from the final shape.
          mSwitchCapsule.AddOutputGrip(OutputGrip.Y);
        }
      }
      /// <summary>
      /// Draws only on the Objects channel and only when Bounds, padded by 10, is in view; it uses
      /// the capsules that PrepareForRender builds before rendering.
      /// </summary>
      protected override void Render(Grasshopper.GUI.Canvas.GH_Canvas canvas, System.Drawing.Graphics graphics, Grasshopper.GUI.Canvas.GH_CanvasChannel channel)
      {
        if (channel != Grasshopper.GUI.Canvas.GH_CanvasChannel.Objects)
          return;

        System.Drawing.RectangleF el = Bounds;
        bool visible = canvas.Viewport.IsVisible(ref el, 10f);
        if (!visible)
          return;
        mNameCapsule.Render(canvas.Graphics, Selected, Owner.Locked, true);
        mSwitchCapsule.Render(canvas.Graphics, Selected, Owner.Locked, false);
        // The icon is skipped at zoom 0.4 and below. It is 24 square and centred in the switch:
        // for a 40-wide box, X is Box.X + (40 - 24) / 2 = Box.X + 8, and Y is 1 below the box top.
        if (canvas.Viewport.Zoom > 0.4)
        {
          int num = 24;
          System.Drawing.Rectangle bounds = default(System.Drawing.Rectangle);
          bounds.Width = num;
          bounds.Height = num;
          bounds.X = mSwitchCapsule.Box.X + ((mSwitchCapsule.Box.Width - num) / 2);
          bounds.Y = mSwitchCapsule.Box.Y + 1;
          canvas.Graphics.DrawImage(ZenviNia.Properties.Resources.BakeStructure, bounds);
        }
      }
    }
}
