/*
 * These are base classes and helpers shared by the plugin's Grasshopper components. ggGHComp
 * remembers the Rhino object ids from its latest bake and deletes them before the next bake, and
 * it offers static tools that select, lock or unlock, or show or hide every ggGHComp in a
 * document. ggGHSolveBase adds an enable flag that lets the first solve through and is reset after
 * a computed solution. ggGuidComp hands out Guids from a GuidStorage in call order during each
 * solve and saves them in the document keyed by its InstanceGuid. As a result, reopening the file
 * restores the same ids, while an instance with a different InstanceGuid starts fresh.
 * ggGHSettingsDocObject is an invisible document object that holds bake options and document units
 * for each document.
 */
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Rhino.Geometry;
using Grasshopper.GUI.Canvas;
using GH_IO.Serialization;
using System.Linq;
using System.Runtime.CompilerServices;
using Rhino;

namespace ZenviNia.GH
{
    public abstract class ggGHComp : Grasshopper.Kernel.GH_Component
    {
        protected List<int> mExistData = new List<int>();
        /// <summary>
        /// Ids of the Rhino objects created by this component's latest bake.
        /// </summary>
        internal List<Guid> mBaked = new List<Guid>();
        public ggGHComp() : base("ABlank", "Agg", "ANot to be used", "A", "A") { }
        public ggGHComp(GH_InstanceDescription description) : base(description.Name, description.NickName, description.Description, description.Category, description.SubCategory) { }
        public ggGHComp(string sName, string sAbbreviation, string sDescription, string sCategory, string sSubCategory)
            : base(sName, sAbbreviation, sDescription, sCategory, sSubCategory) { }
        /// <summary>
        /// Each id from the previous bake is passed to deleteRhinoStructureElement first. The
        /// caller's list is then stored by reference before base.BakeGeometry runs, so the ids the
        /// base adds to obj_ids also end up in mBaked for the next bake.
        /// </summary>
        public override void BakeGeometry(Rhino.RhinoDoc doc, List<Guid> obj_ids)
        {
            for (int i = 0; i < mBaked.Count; i++)
                ggGHUtil.deleteRhinoStructureElement(doc, mBaked[i]);
            mBaked = obj_ids;
            base.BakeGeometry(doc, obj_ids);
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager) { }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) { }
        protected override void SolveInstance(IGH_DataAccess DA) { SolveInstance(DA, false); }
        protected void SolveInstanceIFCImport(IGH_DataAccess DA) { SolveInstance(DA, true); }
        private void SolveInstance(IGH_DataAccess DA, bool ifcImportCheck)
        {
            GH_Document doc = OnPingDocument();
        }
        public override GH_Exposure Exposure { get { return GH_Exposure.hidden | GH_Exposure.obscure; } }
        private static bool mIsRunningOnTrustedService;
        /// <summary>
        /// Selects every ggGHComp in the document without clearing the selection of other objects,
        /// then redraws the active canvas if there is one.
        /// </summary>
        public static void SelectBRASATEC(GH_Document doc)
        {
            List<GH_Component> components = new List<GH_Component>();
            foreach (IGH_DocumentObject ob in doc.Objects)
            {
                if (ob is GH_Component comp)
                {
                    if(comp is ggGHComp gComp) {
                        comp.Attributes.Selected = true;
                    }
                }
            }
            GH_Canvas canvas = Grasshopper.Instances.ActiveCanvas;
            if (canvas != null)
                canvas.Refresh();
        }
        /// <summary>
        /// Sets the global solution-event flag, then switches all ggGHComp instances together.
        /// Enabling unlocks them and expires them with a recompute. Disabling locks them and
        /// expires them without asking for a new solution.
        /// </summary>
        public static void enableBRASATEC(GH_Document doc, bool enable)
        {
            ggGHAssemblyPriority.Instance.mEventHandler.mSolutionEventEnabled = enable;
            List<GH_Component> components = new List<GH_Component>();
            if (enable)
            {
                foreach (IGH_DocumentObject ob in doc.Objects)
                {
                    if (ob is GH_Component comp)
                    {
                        if (comp is ggGHComp gComp)
                        {
                            comp.Locked = false;
                            comp.ExpireSolution(true);
                        }
                    }
                }
            }
            else
            {
                foreach (IGH_DocumentObject ob in doc.Objects)
                {
                    if (ob is GH_Component comp)
                    {
                        if (comp is ggGHComp gComp)
                        {
                            comp.Locked = true;
                            comp.ExpireSolution(false);
                        }
                    }
                }
            }
            GH_Canvas canvas = Grasshopper.Instances.ActiveCanvas;
            if (canvas != null)
                canvas.Refresh();
        }
        /// <summary>
        /// Only components whose Hidden value actually changes are touched, and only their preview
        /// is expired, so nothing is re-solved.
        /// </summary>
        public static void previewStatusBRASATEC(GH_Document doc, bool hidden)
        {
            List<GH_Component> components = new List<GH_Component>();
            foreach (IGH_DocumentObject ob in doc.Objects)
            {
                if (ob is GH_Component comp)
                {
                    if (comp is ggGHComp gComp)
                    {
                        if (gComp.Hidden != hidden)
                        {
                            gComp.Hidden = hidden;
                            gComp.ExpirePreview(true);
                        }
                    }
                }
            }
            GH_Canvas canvas = Grasshopper.Instances.ActiveCanvas;
            if (canvas != null)
                canvas.Refresh();
        }

        /// <summary>
        /// Returns true only for inch or foot model units in the active Rhino document; with no
        /// active document it returns false.
        /// </summary>
        protected bool isActiveRhinoImperial()
        {
            RhinoDoc rDoc = RhinoDoc.ActiveDoc;
            if (rDoc != null)
            {
                UnitSystem us = rDoc.ModelUnitSystem;
                return (us == UnitSystem.Inches || us == UnitSystem.Feet);
            }
            return false;
        }
    }
    public abstract class ggGHSolveBase : ggGHComp
    {
        internal bool mEnabled = true;
        internal bool mPreviouslySolved = false;
        public ggGHSolveBase(string sName, string sAbbreviation, string sDescription, string sCategory, string sSubCategory) : base(sName, sAbbreviation, sDescription, sCategory, sSubCategory) { }
        /// <summary>
        /// The first call after construction always returns true and records that a solve happened;
        /// later calls return mEnabled. For example, a new component with mEnabled false returns
        /// true, then false.
        /// </summary>
        internal virtual bool IsEnabled()
        {
            if (!mPreviouslySolved)
            {
                mPreviouslySolved = true;
                return true;
            }
            return mEnabled;
        }
        /// <summary>
        /// When the previous solution had reached the Computed phase, mEnabled is reset, so an
        /// Enable that SolveInstance sets lasts for one computed solution.
        /// </summary>
        public override void ClearData()
        {
            base.ClearData();
            if (Phase == GH_SolutionPhase.Computed)
                mEnabled = false;
        }
    }
    /// <summary>
    /// Each enum parameter type needs its own fixed ComponentGuid so that saved documents map back
    /// to the right parameter type.
    /// </summary>
    public class ParameterAreaUnit : ggEnumParam<Units.Area>
    {
        public ParameterAreaUnit() { }
        public override Guid ComponentGuid { get { return new Guid("{2b811bd5-fa07-4e26-ac4c-0761e766e07f}"); } }
    }
    public class ParameterForceUnit : ggEnumParam<Units.Force>
    {
        public ParameterForceUnit() { }
        public override Guid ComponentGuid { get { return new Guid("{4e09ba41-f399-4307-9876-a7d2f32e13dd}"); } }
    }
    public class ParameterMomentUnit : ggEnumParam<Units.Moment>
    {
        public ParameterMomentUnit() { }
        public override Guid ComponentGuid { get { return new Guid("{0aea6cb4-f4f4-45bb-8841-9eed5df87128}"); } }
    }
    /// <summary>
    /// The abstract bases from here on mostly fix the category and a subcategory suffix, which
    /// decides the toolbar panel their components appear in.
    /// </summary>
    public abstract class ggGHCompStructureElement : ggGuidCompIFC
    {
        public ggGHCompStructureElement(string sName, string sAbbreviation, string sDescription) : base(sName, sAbbreviation, sDescription, ggGH.mGHCat, ggGH.mGHSubCat + "Elem") { }
    }
    public abstract class ggGHCompReference : ggGuidCompIFC
    {
        public ggGHCompReference(string sName, string sAbbreviation, string sDescription) : base(sName, sAbbreviation, sDescription, ggGH.mGHCat, ggGH.mGHSubCat + "Reference") { }
    }
    public abstract class ggGHCompStructureDesign : ggGHComp
    {
        public ggGHCompStructureDesign(string sName, string sAbbreviation, string sDescription) : base(sName, sAbbreviation, sDescription, ggGH.mGHCat, ggGH.mGHSubCat + "Solver") { }
    }
    public abstract class ggGHCompProject : ggGHComp
    {
        public ggGHCompProject(string sName, string sAbbreviation, string sDescription) : base(sName, sAbbreviation, sDescription, ggGH.mGHCat, ggGH.mGHSubCat) { }
    }
    public abstract class ggGHCompStructureAttributes : ggGHComp
    {
        public ggGHCompStructureAttributes(string sName, string sAbbreviation, string sDescription) : base(sName, sAbbreviation, sDescription, ggGH.mGHCat, ggGH.mGHSubCat + "Att") { }
    }
    public abstract class ggGHCompStructureAttributeCurve : ggGHCompStructureAttributes
    {
        protected ggGHCompStructureAttributeCurve(string sName, string sAbbreviation, string sDescription) : base(sName, sAbbreviation, sDescription) { }
    }
    public abstract class ggGHCompStructureAttributeMaterial : ggGHComp
    {
        public ggGHCompStructureAttributeMaterial(string sName, string sAbbreviation, string sDescription) : base(sName, sAbbreviation, sDescription, ggGH.mGHCat, ggGH.mGHSubCat + "Att") { }
    }
    public abstract class ggGHCompStructureAttributePoint : ggGHComp
    {
        public ggGHCompStructureAttributePoint(string sName, string sAbbreviation, string sDescription) : base(sName, sAbbreviation, sDescription, ggGH.mGHCat, ggGH.mGHSubCat + "Att") { }
    }
    /// <summary>
    /// Holds an ordered pool of ids. mCount is the number handed out in the current solve, mMax the
    /// highest count recorded as used, mStoredMax the mMax value when mSaveList was last built, and
    /// mSaveList the cached semicolon-joined ids.
    /// </summary>
    class GuidStorage
    {
        internal string mSaveList = "";
        internal int mCount = 0;
        internal int mMax = 0;
        internal int mStoredMax = 0;
        internal List<Guid> mIds = new List<Guid>();
        /// <summary>
        /// Reuses the id at position mCount when it exists and appends a new one otherwise. For
        /// example, with 2 stored ids and 3 requests, two are reused and one is created.
        /// </summary>
        internal Guid getGuid()
        {
            if (mCount == mIds.Count)
            {
                mIds.Add(Guid.NewGuid());
            }
            return mIds[mCount++];
        }
        internal void Clear() { mCount = mMax = mStoredMax = 0; mIds.Clear(); mSaveList = ""; }
        /// <summary>
        /// Drops the ids beyond those handed out in the latest solve. For example, 5 ids with
        /// mCount 3 leave 3 ids and mMax 3. Setting mStoredMax to 0 makes the next Write rebuild
        /// the saved list whenever mMax is non-zero.
        /// </summary>
        internal void Minimize()
        {
            mIds.RemoveRange(mCount, mIds.Count - mCount);
            mMax = mCount;
            mStoredMax = 0;
        }
    }
    public abstract class ggGuidCompIFC : ggGuidComp
    {
        public ggGuidCompIFC(string sName, string sAbbreviation, string sDescription, string sCategory, string sSubCategory) : base(sName, sAbbreviation, sDescription, sCategory, sSubCategory) { }
    }
    public abstract class ggGuidCompBCF : ggGuidComp
    {
        public ggGuidCompBCF(string sName, string sAbbreviation, string sDescription, string sCategory, string sSubCategory) : base(sName, sAbbreviation, sDescription, sCategory, sSubCategory) { }
    }
    public abstract class ggGuidComp : ggGHComp
    {
        /// <summary>
        /// The InstanceGuid that the stored ids belong to; ClearData keeps the ids only while this
        /// matches the current instance.
        /// </summary>
        private Guid mReadCompId = Guid.Empty;
        internal GuidStorage mActiveIds = new GuidStorage();
        /// <summary>
        /// When storage is empty, the storage is claimed for the current instance first, so
        /// ClearData keeps ids that were generated fresh. Ids are then reused or appended in call
        /// order, so the same request sequence in each solve yields the same ids.
        /// </summary>
        protected Guid getGuid()
        {
            if (mActiveIds.mIds.Count == 0)
                mReadCompId = InstanceGuid;

            if (mActiveIds.mCount == mActiveIds.mIds.Count)
            {
                Guid gd = Guid.NewGuid();
                mActiveIds.mIds.Add(gd);
            }
            return mActiveIds.mIds[mActiveIds.mCount++];
        }
        /// <summary>
        /// Returns the ids from earlier solves that the current solve did not hand out, from mCount
        /// up to mMax (capped at the list length). For example, mMax 5 and mCount 3 return ids 3
        /// and 4. If more were used than recorded, such as mMax 2 and mCount 4, the list is empty,
        /// mMax rises to 4 and the document is marked modified so the new ids get saved. This must
        /// be called after the solve's getGuid calls.
        /// </summary>
        internal List<Guid> UnusedIds()
        {
            List<Guid> ids = new List<Guid>();
            int max = Math.Min(mActiveIds.mMax, mActiveIds.mIds.Count), j = mActiveIds.mCount;
            for (; j < max; j++)
                ids.Add(mActiveIds.mIds[j]);

            if (mActiveIds.mCount > mActiveIds.mMax)
            {
                mActiveIds.mMax = mActiveIds.mCount;
                OnPingDocument().Modified();
            }
            return ids;
        }
        /// <summary>
        /// Ids that belong to another InstanceGuid are discarded. Resetting the counter makes the
        /// next solve hand out the stored ids again from the start.
        /// </summary>
        public override void ClearData()
        {
            if (mReadCompId != InstanceGuid)
            {
                mActiveIds.Clear();
            }
            mActiveIds.mCount = 0;
            base.ClearData();
        }
        public ggGuidComp(string sName, string sAbbreviation, string sDescription, string sCategory, string sSubCategory) : base(sName, sAbbreviation, sDescription, sCategory, sSubCategory) { }
        /// <summary>
        /// The saved string has the form "instanceGuid;id1;id2;...". Its ids are adopted only when
        /// the first entry matches this InstanceGuid. Any exception is printed, and the method
        /// returns true regardless.
        /// </summary>
        public override bool Read(GH_IReader reader)
        {
            try
            {
                base.Read(reader);
                if (reader.ChunkExists(ggGH.mGHSubCat))
                {
                    GH_IReader cr = reader.FindChunk(ggGH.mGHSubCat);
                    if (cr.ItemExists("ggIds"))
                    {
                        string sSavedIds = cr.GetString("ggIds");
                        string[] saIds = sSavedIds.Split(";".ToCharArray());
                        int szIds = saIds.Length;

                        // An unparsable first entry leaves mReadCompId as Guid.Empty, so no ids
                        // are loaded.
                        Guid.TryParse(saIds[0], out mReadCompId);
                        if (InstanceGuid == mReadCompId)
                        {
                            for (int ii = 1; ii < szIds; ii++)
                            {
                                mActiveIds.mIds.Add(new Guid(saIds[ii]));
                            }
                        }
                        // The cached list and the stored maximum are set to match what was loaded,
                        // so an unchanged component's Write reuses mSaveList without rebuilding
                        // it.
                        mActiveIds.mStoredMax = mActiveIds.mMax = mActiveIds.mIds.Count;
                        mActiveIds.mSaveList = string.Join(";", mActiveIds.mIds);
                    }
                }
            }
            catch (Exception ex)
            {
                ggBasic.printMessage(ex.Message);
            }
            return true;
        }
        public override bool Write(GH_IWriter writer)
        {
            // The cached list is rebuilt only when mMax changed since it was last stored.
            if (mActiveIds.mStoredMax != mActiveIds.mMax)
            {
                mActiveIds.mSaveList = "";
                mActiveIds.mStoredMax = mActiveIds.mMax;
                if (mActiveIds.mMax > 0)
                {
                    mActiveIds.mSaveList = mActiveIds.mIds[0].ToString();
                    // The limit is capped by the list length; with 4 ids and mMax 2, entries 0 to
                    // 2 are joined.
                    int limit = Math.Min(mActiveIds.mMax + 1, mActiveIds.mIds.Count);
                    for (int ii = 1; ii < limit; ii++)
                        mActiveIds.mSaveList = mActiveIds.mSaveList + ";" + mActiveIds.mIds[ii].ToString();
                }
            }
            // The chunk is written only when there are ids, prefixed with InstanceGuid so Read can
            // check ownership.
            if (!string.IsNullOrEmpty(mActiveIds.mSaveList))
            {
                GH_IWriter cw = writer.CreateChunk(ggGH.mGHSubCat);
                cw.SetString("ggIds", InstanceGuid.ToString() + ";" + mActiveIds.mSaveList);
            }
            return base.Write(writer);
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("Number", "N", "Number of global ids to generate", GH_ParamAccess.item, 1);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Ids", "I", "Ids", GH_ParamAccess.list);
        }
        /// <summary>
        /// Trims each ggGuidCompIFC, and no other ggGuidComp kind, to the ids used in its latest
        /// solve.
        /// </summary>
        public static void MinimizeUniqueIds(GH_Document doc)
        {
            foreach (IGH_DocumentObject ob in doc.Objects)
            {
                if (ob is GH_Component comp && comp is ggGuidCompIFC cmp)
                {
                    cmp.mActiveIds.Minimize();
                }
            }
            GH_Canvas canvas = Grasshopper.Instances.ActiveCanvas;
            if (canvas != null)
                canvas.Refresh();
        }
        /// <summary>
        /// Lets the user pick a .gh or .ghx archive, removes any chunk named "ggIFC" from each
        /// object's container, and saves the result under a second chosen name. Cancelling a dialog
        /// or hitting a missing archive level returns silently, and nothing is written unless the
        /// save dialog is confirmed.
        /// </summary>
        public static void MinimizeUniqueIdsExternal()
        {
            GH_Archive archive = new GH_Archive();
            string sFilter = "GH (*.gh,*.ghx)|*.gh;*.ghx";
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.CheckFileExists = true;
            ofd.Filter = sFilter;
            DialogResult dr = ofd.ShowDialog();
            if (dr != DialogResult.OK)
                return;
            bool success = archive.ReadFromFile(ofd.FileName);
            if (!success)
                return;
            GH_Chunk root = archive.GetRootNode;
            if (root == null)
                return;
            GH_Chunk definition = root.FindChunk("Definition") as GH_Chunk;
            if (definition == null)
                return;

            GH_Chunk objects = definition.FindChunk("DefinitionObjects") as GH_Chunk;
            if (objects == null)
                return;

            int count = objects.GetInt32("ObjectCount");
            // Loop over objects
            for (int i = 0; i < count; i++)
            {
                // Get the object from the chunk
                GH_Chunk proxy = objects.FindChunk("Object", i) as GH_Chunk;
                if (proxy == null)
                    continue;

                GH_Chunk container = proxy.FindChunk("Container") as GH_Chunk;
                if (container == null)
                    continue;
                GH_Chunk dataChunk = container.FindChunk("ggIFC") as GH_Chunk;

                // Find the data chunk
                if (dataChunk == null)
                    continue;
                container.RemoveChunk(dataChunk);
            }
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = sFilter;
            dr = dlg.ShowDialog();
            if (dr != DialogResult.OK)
                return;
            archive.WriteToFile(dlg.FileName, true, false);
        }
    }
    /// <summary>
    /// These attributes make the settings object inert on the canvas. It cannot be selected or
    /// picked, has no grips, tooltip or menu, draws nothing, and sits at a fixed off-view point
    /// with zero size.
    /// </summary>
    public sealed class ggGHSettingsAttributes : GH_Attributes<ggGHSettingsDocObject>
    {
        public ggGHSettingsAttributes(ggGHSettingsDocObject owner) : base(owner) { }
        public override bool AllowMessageBalloon { get { return false; } }
        public override bool HasInputGrip { get { return false; } }
        public override bool HasOutputGrip { get { return false; } }
        public override bool Selected { get { return false; } set { } }
        public override System.Drawing.PointF Pivot { get { return new System.Drawing.PointF(-50, -50); } set { } }
        public override System.Drawing.RectangleF Bounds { get { return new System.Drawing.RectangleF(Pivot, System.Drawing.SizeF.Empty); } set { } }
        public override bool IsPickRegion(System.Drawing.PointF point) { return false; }
        public override bool IsPickRegion(System.Drawing.RectangleF box, GH_PickBox method) { return false; }
        public override bool IsTooltipRegion(System.Drawing.PointF point) { return false; }
        public override bool IsMenuRegion(System.Drawing.PointF point) { return false; }
        protected override void Render(GH_Canvas canvas, System.Drawing.Graphics graphics, GH_CanvasChannel channel) { }
    }
    public sealed class ggGHSettingsDocObject : GH_DocumentObject
    {
        /// <summary>
        /// A settings object created while no document is available. FindSettings returns it for
        /// any document until FinishOpeningDoc hands it over.
        /// </summary>
        internal static ggGHSettingsDocObject mOpeningSettings;

        public UnitSystem DocumentUnits = UnitSystem.None;
        public ZenviNia.Structure.StructureAnalysisModel.BakeOptions BakeOptions = new ZenviNia.Structure.StructureAnalysisModel.BakeOptions();
        public ggGHSettingsDocObject() : base("ggGrasshopperSettings", "ggGrasshopperSettings", "ggGrasshopperSettings", string.Empty, string.Empty) { }
        public override void CreateAttributes()
        {
            m_attributes = new ggGHSettingsAttributes(this);
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("{3FB29C4F-0E2B-44E8-94D9-7685BD081378}"); }
        }
        public override GH_Exposure Exposure { get { return GH_Exposure.hidden | GH_Exposure.obscure; } }
        public override bool Obsolete { get { return true; } }
        /// <summary>
        /// Lookup order: first the held opening object, then a new held object when doc is null,
        /// then the first settings object in the document. The method returns null only when a
        /// document has none.
        /// </summary>
        public static ggGHSettingsDocObject FindSettings(GH_Document doc)
        {
            if (mOpeningSettings != null)
                return mOpeningSettings;
            if (doc == null)
                return mOpeningSettings = new ggGHSettingsDocObject();
            foreach (IGH_DocumentObject d in doc.Objects)
            {
                if (d is ggGHSettingsDocObject s)
                    return s;
            }
            return null;
        }
        public static ggGHSettingsDocObject EnsureSettings(GH_DocumentObject docObject) { return EnsureSettings(docObject.OnPingDocument()); }
        /// <summary>
        /// If the document has no settings object, a new one is added to it. With a null doc,
        /// FindSettings already returns a non-null held object, so AddObject is not reached.
        /// </summary>
        public static ggGHSettingsDocObject EnsureSettings(GH_Document doc)
        {
            ggGHSettingsDocObject settings = FindSettings(doc);
            if (settings == null)
            {
                settings = new ggGHSettingsDocObject();
                doc.AddObject(settings, false, int.MaxValue);
            }
            return settings;
        }
        public static void RemoveSettings(GH_Document doc)
        {
            IGH_DocumentObject[] obs = doc.Objects.ToArray();
            foreach (IGH_DocumentObject ob in obs)
            {
                if (ob is ggGHSettingsDocObject sett)
                    doc.RemoveObject(ob, false);
            }
        }
        /// <summary>
        /// The static is cleared before FindSettings runs so the search looks at the document
        /// itself. The held object is then added only if the document has no settings object of its
        /// own.
        /// </summary>
        public static void FinishOpeningDoc(GH_Document doc)
        {
            if (mOpeningSettings != null)
            {
                ggGHSettingsDocObject opening = mOpeningSettings;
                mOpeningSettings = null;
                if (FindSettings(doc) == null)
                    doc.AddObject(opening, false, int.MaxValue);
            }
        }
        /// <summary>
        /// ProjectType is always written, while SetImperialUnits is written only when true.
        /// DocumentUnits is refreshed from the active Rhino document unless Rhino runs headless,
        /// and it is written only when it is not None. Exceptions in the units step are ignored so
        /// the base write still happens.
        /// </summary>
        public override bool Write(GH_IWriter writer)
        {
            GH_IWriter sub = writer.CreateChunk("SettingsData");
            sub.SetString("ProjectType", BakeOptions.ProjectType.ToString());
            if (BakeOptions.SetImperialUnits)
                sub.SetBoolean("SetImperialUnits", true);
            try
            {
                if (!Rhino.RhinoApp.IsRunningHeadless && Rhino.RhinoDoc.ActiveDoc is RhinoDoc rDoc)
                    DocumentUnits = rDoc.ModelUnitSystem;
                if (DocumentUnits != UnitSystem.None)
                    sub.SetString("DocumentUnits", DocumentUnits.ToString());
            }
            catch { }
            return base.Write(writer);
        }
        /// <summary>
        /// Missing or unparsable values keep their current settings. SetImperialUnits can only be
        /// switched on here, never off.
        /// </summary>
        public override bool Read(GH_IReader reader)
        {
            GH_IReader sub = reader.FindChunk("SettingsData");
            if (sub != null)
            {
                string sProj = "";
                if (sub.TryGetString("ProjectType", ref sProj))
                {
                    if (Enum.TryParse(sProj, out ZenviNia.Structure.ProjectType pt))
                        BakeOptions.ProjectType = pt;
                }
                bool bbb = false;
                if (sub.TryGetBoolean("SetImperialUnits", ref bbb) && bbb)
                    BakeOptions.SetImperialUnits = true;
                bool bby = false;
                if (sub.TryGetBoolean("NewFile", ref bby))
                    BakeOptions.NewFile = bby;
                string sUnits = "";
                if (sub.TryGetString("DocumentUnits", ref sUnits))
                {
                    if (Enum.TryParse(sUnits, out UnitSystem us))
                        DocumentUnits = us;
                }
            }
            return base.Read(reader);
        }
    }
}
