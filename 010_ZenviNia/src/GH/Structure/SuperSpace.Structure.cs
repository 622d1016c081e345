/*
 * Defines Grasshopper components and parameters that build pieces of a structural model: a
 * cladding panel from a polyline, a solid from a faceted brep, orthotropic and hollow-core 2D
 * thickness properties, and beam end attributes. Components that allocate model objects through
 * ggGHUtil add what the allocator returns to mExistData and hand every entry back in ClearData
 * before the base class clears its outputs. A re-solve therefore releases the previous run's
 * objects before new ones are allocated. The three persistent parameters share one editing
 * pattern: they snapshot the stored values when the menu is built or opened, Return commits the
 * editor's value, Escape or Cancel restores the snapshot, and closing the drop-down empties the
 * snapshot.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Grasshopper.Kernel;
using System.Windows.Forms;
using System.Drawing;
using System.Linq;
using System.Data;
using ZenviNia.Structure;
using ZenviNia.Structure.ROBOT;
using ZenviNia.SolviFen;
using ZenviNia.Forms;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.Kernel.Types;
using ZenviNia.Geometry;
using ZenviNia.Export;
using GH_IO.Serialization;
using Rhino.Geometry.Intersect;
#pragma warning disable 1591

namespace ZenviNia.GH.Structure
{
     /// <summary>
     /// Hidden from the toolbar, but still loadable through its GUID. It turns a closed polyline
     /// and a property name into a cladding panel and keeps the panel's ID so the panel can be
     /// released later.
     /// </summary>
     public class ggCreatePanelSS_OBSOLETE : ggGHCompStructureElement
    {
        public ggCreatePanelSS_OBSOLETE() : base(ggGH.mPref + "CreatePanel", "ggPanel", "Create Panel") { }

        public override Grasshopper.Kernel.GH_Exposure Exposure => Grasshopper.Kernel.GH_Exposure.hidden;
        /// <summary>
        /// Each recorded panel ID is released before the list is emptied and before the base clears
        /// outputs. Skipping the release would leave the previous solution's panels allocated, and
        /// every re-solve would add more.
        /// </summary>
        public override void ClearData()
        {
            for (int i = 0; i < mExistData.Count; i++)
                ggGHUtil.releasePanel(mExistData[i]);
            mExistData.Clear();
            base.ClearData();
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Polyline", "PL", "Polyline for Cladding", GH_ParamAccess.item);
            pManager.AddTextParameter("Prop", "P", "Panel Property", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.Register_BRepParam("Panel", "P", "Robot Panel");
        }
        /// <summary>
        /// Output is set only when a curve, a polyline reading of it and a property name are all
        /// present and allocation returns a panel. A curve that is not a polyline raises an error,
        /// while a missing property leaves the output empty with no message.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Curve ghc = null;
            if (DA.GetData(0, ref ghc))
            {
                Polyline pl;
                // TryGetPolyline accepts only curves made of straight segments, so an arc or a
                // NURBS perimeter takes the error branch below.
                if (ghc.Value.TryGetPolyline(out pl))
                {
                    GH_String ghp = null;
                    if (DA.GetData(1, ref ghp))
                    {
                        // The panel is created without openings; the list is empty but not null,
                        // so the allocator receives a real collection.
                        List<Polyline> openings = new List<Polyline>();
                        // Only the perimeter, property name, an empty opening list and the
                        // CLADDING type are supplied. The remaining arguments are null or
                        // Vector3d.Unset, so the allocator works with whatever it does when those
                        // are absent.
                        RobotPanel panel = ggGHUtil.allocatePanel(pl, ghp.Value, openings, RobotPanel.Type.CLADDING, null, null, null, Vector3d.Unset, null);
                        if (panel != null)
                        {
                            // Recording the ID is what lets ClearData release this panel on the
                            // next solve; an allocation that returns null adds nothing.
                            mExistData.Add(panel.ID);
                            DA.SetData(0, new GH_RobotPanel(panel));
                        }
                    }
                }
                else
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Polyline must be used for perimeter");
            }
        }

        public override Guid ComponentGuid => new Guid("{220a4e72-2fe8-444d-a38f-4944b24704be}");

        protected override System.Drawing.Bitmap Icon => Properties.Resources.robotClad;
    }
    /// <summary>
    /// Persistent parameter holding one cladding load distribution value, edited through an
    /// embedded CladdingLoadDistUI control in the parameter's context menu instead of a prompt.
    /// </summary>
    public class ggCladdingLoadDistType : GH_PersistentParam<GH_CladdingLoadDistType>
    {
        /// <summary>
        /// Snapshot of the stored values used by Escape or Cancel to undo edits made in the
        /// drop-down. Each entry is a new wrapper built from a stored value.
        /// </summary>
        protected List<GH_CladdingLoadDistType> m_old_options = new List<GH_CladdingLoadDistType>();
        public ggCladdingLoadDistType() : base(new GH_InstanceDescription("Cladding Load Distribution", "D", "Cladding Load Distribution", ggGH.mGHCat, ggGH.mGHSubCat)) { }
        public override Guid ComponentGuid => new Guid("{20D12ABD-D21B-4e7d-893C-66026AB198D2}");

        protected override System.Drawing.Bitmap Icon => Properties.Resources.NodeRestraint;

        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <summary>
        /// Builds the menu entry and seeds the editor. With exactly one stored value the editor
        /// shows it; with none or several it shows the default from a freshly constructed
        /// GH_CladdingLoadDistType.
        /// </summary>
        protected override ToolStripMenuItem Menu_CustomSingleValueItem()
        {
            ToolStripMenuItem item = new ToolStripMenuItem("Cladding Load Distribution");
            Forms.CladdingLoadDistUI menu = new Forms.CladdingLoadDistUI();
            if (PersistentData.DataCount == 1)
                menu.setArgs(PersistentData.get_FirstItem(true).Value);
            else
                menu.setArgs(new GH_CladdingLoadDistType().Value);
            // A fresh list is assigned rather than clearing the old one, so the snapshot never
            // aliases a list the closed handler might empty.
            m_old_options = new List<GH_CladdingLoadDistType>();
            foreach (GH_CladdingLoadDistType m in PersistentData)
                m_old_options.Add(new GH_CladdingLoadDistType(m.Value));
            // The key handler is wired here, so Return and Escape typed inside the embedded
            // control reach Menu_LoftOptionsKeyDown.
            GH_DocumentObject.Menu_AppendCustomItem(item.DropDown, menu, Menu_LoftOptionsKeyDown);
            // The snapshot is dropped once the drop-down closes and taken again when it reopens.
            item.DropDownClosed += new EventHandler(Menu_LoftOptionsClosed);
            // The snapshot is retaken on every opening, so Escape restores the values present when
            // this drop-down opened, not when the menu was first built.
            item.DropDownOpening += (s, e) => { m_old_options = new List<GH_CladdingLoadDistType>(); foreach (GH_CladdingLoadDistType m in PersistentData) m_old_options.Add(new GH_CladdingLoadDistType(m.Value)); };
            return item;
        }
        protected void Menu_LoftOptionsClosed(object sender, EventArgs e)
        {
            m_old_options.Clear();
        }

        /// <summary>
        /// Setting several values is refused; this parameter is meant to carry one value chosen in
        /// the drop-down.
        /// </summary>
        protected override GH_GetterResult Prompt_Plural(ref List<GH_CladdingLoadDistType> values)
        {
            return GH_GetterResult.cancel;
        }
        /// <summary>
        /// Set-one-value returns a default instance at once, without showing any dialog.
        /// </summary>
        protected override GH_GetterResult Prompt_Singular(ref GH_CladdingLoadDistType value)
        {
            value = new GH_CladdingLoadDistType();
            return GH_GetterResult.success;
        }
        /// <summary>
        /// Only Return, Escape and Cancel are handled; other keys leave the stored data untouched.
        /// Both handled branches call ExpireSolution(true), so downstream components recompute
        /// right away.
        /// </summary>
        protected void Menu_LoftOptionsKeyDown(GH_MenuCustomControl sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Return:
                    {
                        // Return replaces all stored values with the one value currently in the
                        // editor. For example, three stored values become one.
                        PersistentData.Clear();
                        Forms.CladdingLoadDistUI m = (Forms.CladdingLoadDistUI)sender.Control;
                        PersistentData.Append(new GH_CladdingLoadDistType(m.getArgs()));
                        ExpireSolution(true);
                        break;
                    }
                case Keys.Escape:
                case Keys.Cancel:
                    {
                        // If the drop-down has already closed, the snapshot has been cleared, so
                        // this branch leaves the parameter with no stored values.
                        PersistentData.Clear();
                        if (m_old_options != null)
                            PersistentData.AppendRange(m_old_options);
                        ExpireSolution(true);
                        break;
                    }
            }
        }
    }
    /// <summary>
    /// Persistent parameter for one structure panel type. It mirrors the cladding distribution
    /// parameter, but uses the StructurePanelTypeUI editor and GH_StructPanelType values.
    /// </summary>
    public class ggStructPanelType : GH_PersistentParam<GH_StructPanelType>
    {
        /// <summary>
        /// Escape or Cancel restores from this snapshot. It is rebuilt from the stored values when
        /// the menu is built and each time the drop-down opens, and emptied when it closes.
        /// </summary>
        protected List<GH_StructPanelType> m_old_options = new List<GH_StructPanelType>();
        public ggStructPanelType() : base(new GH_InstanceDescription("Structure Panel Type", "T", "Structure Panel Type", ggGH.mGHCat, ggGH.mGHSubCat)) { }
        public override Guid ComponentGuid => new Guid("{037FFAAE-1BB5-45ca-A04C-1094FBE8CDD6}");

        protected override System.Drawing.Bitmap Icon => Properties.Resources.NodeRestraint;

        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <summary>
        /// The editor is seeded from the single stored value, or from a default GH_StructPanelType
        /// when the count is not exactly one.
        /// </summary>
        protected override ToolStripMenuItem Menu_CustomSingleValueItem()
        {
            ToolStripMenuItem item = new ToolStripMenuItem("Panel Type");
            Forms.StructurePanelTypeUI menu = new Forms.StructurePanelTypeUI();
            if (PersistentData.DataCount == 1)
                menu.setArgs(PersistentData.get_FirstItem(true).Value);
            else
                menu.setArgs(new GH_StructPanelType().Value);
            m_old_options = new List<GH_StructPanelType>();
            foreach (GH_StructPanelType m in PersistentData)
                m_old_options.Add(new GH_StructPanelType(m.Value));
            GH_DocumentObject.Menu_AppendCustomItem(item.DropDown, menu, Menu_LoftOptionsKeyDown);
            item.DropDownClosed += new EventHandler(Menu_LoftOptionsClosed);
            item.DropDownOpening += (s, e) => { m_old_options = new List<GH_StructPanelType>(); foreach (GH_StructPanelType m in PersistentData) m_old_options.Add(new GH_StructPanelType(m.Value)); };
            return item;
        }
        protected void Menu_LoftOptionsClosed(object sender, EventArgs e)
        {
            m_old_options.Clear();
        }

        /// <summary>
        /// Multiple values are refused, matching the single-value drop-down editor.
        /// </summary>
        protected override GH_GetterResult Prompt_Plural(ref List<GH_StructPanelType> values)
        {
            return GH_GetterResult.cancel;
        }
        protected override GH_GetterResult Prompt_Singular(ref GH_StructPanelType value)
        {
            value = new GH_StructPanelType();
            return GH_GetterResult.success;
        }
        /// <summary>
        /// Return stores the editor's current value as the only item; Escape or Cancel puts back
        /// the snapshot. Either way the solution is expired and recomputed.
        /// </summary>
        protected void Menu_LoftOptionsKeyDown(GH_MenuCustomControl sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Return:
                    {
                        PersistentData.Clear();
                        Forms.StructurePanelTypeUI m = (Forms.StructurePanelTypeUI)sender.Control;
                        PersistentData.Append(new GH_StructPanelType(m.getArgs()));
                        ExpireSolution(true);
                        break;
                    }
                case Keys.Escape:
                case Keys.Cancel:
                    {
                        PersistentData.Clear();
                        if (m_old_options != null)
                            PersistentData.AppendRange(m_old_options);
                        ExpireSolution(true);
                        break;
                    }
            }
        }
    }
    /// <summary>
    /// Hidden component that registers a faceted brep as a solid with a named property and records
    /// the solid's ID for release.
    /// </summary>
    public class ggCreateSolid : ggGHCompStructureElement
    {
        public ggCreateSolid() : base(ggGH.mPref + "CreateSolid", "ggSolid", "Create Solid") { }
        public override Grasshopper.Kernel.GH_Exposure Exposure => Grasshopper.Kernel.GH_Exposure.hidden;
        /// <summary>
        /// Releases every recorded solid through releaseSolid before clearing, so a new solve does
        /// not stack solids on those of the last one.
        /// </summary>
        public override void ClearData()
        {
            for (int i = 0; i < mExistData.Count; i++)
                ggGHUtil.releaseSolid(mExistData[i]);
            mExistData.Clear();
            base.ClearData();
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "B", "Faceted Brep with plane faces and straight edges", GH_ParamAccess.item);
            pManager.AddTextParameter("Prop", "P", "Panel Property", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.Register_BRepParam("Solid", "S", "Robot Solid");
        }
        /// <summary>
        /// Nothing is output unless both the brep and the property name arrive and allocation
        /// returns an object.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Brep gb = null;
            if (DA.GetData(0, ref gb))
            {
                GH_String ghp = null;
                if (DA.GetData(1, ref ghp))
                {
                    // The isnew flag filled by allocateSolid is not read afterwards, so an
                    // existing solid and a newly created one follow the same path.
                    bool isnew = false;
                    IStructObj panel = ggGHUtil.allocateSolid(gb.Value, ghp.Value, ref isnew);
                    if (panel != null)
                    {
                        mExistData.Add(panel.ID);
                        // The output is the input brep wrapper itself, not the allocated object;
                        // the allocated object is reachable only through the ID kept in
                        // mExistData.
                        DA.SetData(0, gb);
                    }
                }
            }
        }

        public override Guid ComponentGuid => new Guid("{06e684ed-7aba-46de-8e14-4e9823da7da2}");

        protected override System.Drawing.Bitmap Icon => Properties.Resources.robotClad;
    }
    /// <summary>
    /// Builds an orthotropic 2D thickness property from a name, thickness, material, optional
    /// orthotropy direction and optional modifiers, registers it, and outputs it.
    /// </summary>
    public class ggCreateProp2dOrthotropic : ggGHCompStructureAttributes
    {
        public ggCreateProp2dOrthotropic() : base(ggGH.mPref + "CreateThicknessPropOrthotropic", "ggTP", "Create Orthotropic Thickness Property for panels and finite elments") { }
        public override GH_Exposure Exposure => GH_Exposure.quinary;

        /// <summary>
        /// Each handle returned by allocate2dProp is passed back to release2dProp, so properties
        /// from earlier solves do not remain registered.
        /// </summary>
        public override void ClearData()
        {
            for (int i = 0; i < mExistData.Count; i++)
                ggGHUtil.release2dProp(mExistData[i]);
            mExistData.Clear();
            base.ClearData();
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "N", "Name of 2D Property", GH_ParamAccess.item);
            pManager.AddNumberParameter("Thickness", "t", "Thickness of 2D Property", GH_ParamAccess.item);
            pManager.AddGenericParameter("Material", "M", "Material", GH_ParamAccess.item);
            pManager.AddVectorParameter("Orthotropy Direction", "V", "Definition of main orthotropy direction, If Blank Automatic direction will be set based on the panels local X - Axis", GH_ParamAccess.item);
            pManager.AddGenericParameter("Modifiers", "M", "Modifiers", GH_ParamAccess.item);
            // Only direction and modifiers may be left empty. A missing name, thickness or
            // material stops the solve with no output.
            pManager[3].Optional = pManager[4].Optional = true;
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Structure Finite Element Property", "P", "Structure Finite Element Property", GH_ParamAccess.item);
        }

        /// <summary>
        /// Inputs 0 to 2 are read through the counter j, and inputs 3 and 4 by fixed index. Any
        /// exception is caught and reported with its message and stack trace as a component error,
        /// not thrown to Grasshopper.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            try
            {
                int j = 0;
                string name = "";
                if (DA.GetData(j++, ref name))
                {
                    // index1 is passed as-is to allocate2dProp as its second argument.
                    int index1 = 1;
                    double thick = 0;
                    if (DA.GetData(j++, ref thick))
                    {
                        StructMaterial mat = null;
                        IGH_Goo ghm = null;
                        if (DA.GetData(j++, ref ghm))
                        {
                            string matname = "";
                            // The material name comes from a GH_StructMaterial's Value.Name, or
                            // failing that from a cast of the input to text. An input that is
                            // neither stops the solve with an error.
                            GH_StructMaterial gmat = ghm as GH_StructMaterial;
                            if (gmat != null)
                                matname = gmat.Value.Name;
                            else
                            {
                                if (!ghm.CastTo(out matname))
                                {
                                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Unrecognized Material");
                                    return;
                                }
                                mat = new StructMaterial(0, matname);
                            }

                            // With no vector supplied the direction stays Vector3d.Unset. The
                            // input description says the panel's local X axis is then used.
                            Vector3d vdir = Vector3d.Unset;
                            DA.GetData(3, ref vdir);

                            Robot2dPropOrthotropic.RobotOrthotropicModifiers rm = null;
                            // A default wrapper is passed in, so when the optional input is empty,
                            // GetData returns false and rm stays null.
                            GH_ShellPropMod ghm2 = new GH_ShellPropMod();
                            if (DA.GetData(4, ref ghm2))
                                rm = ghm2.Value as Robot2dPropOrthotropic.RobotOrthotropicModifiers;

                            // Thickness is multiplied by GGRhino.mScaleFromCAD into model units.
                            // If that factor were 0.001, a thickness of 200 would be stored as
                            // 0.2.
                            ZenviNia.Structure.Props.Struct2DProp spropNew = new Robot2dPropOrthotropic(0, name, matname, thick * GGRhino.GGRhino.mScaleFromCAD, rm, vdir);

                            // The handle returned by registration is kept for release; the
                            // property object itself goes to the output.
                            mExistData.Add(ggGHUtil.allocate2dProp(spropNew, index1));

                            GH_Struct2dProp p = new GH_Struct2dProp(spropNew);
                            DA.SetData(0, p);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.Message + " " + ex.StackTrace);
            }
        }

        public override Guid ComponentGuid => new Guid("{FC560702-185B-43BF-99E4-7FC12E4D7B8F}");
        protected override System.Drawing.Bitmap Icon => ggGH.mAddFE;
    }
    /// <summary>
    /// Builds a hollow-core slab 2D property from a name, material and five dimensions, all scaled
    /// from CAD units, then registers and outputs it.
    /// </summary>
    public class ggCreateProp2dHollowCore : ggGHCompStructureAttributes
    {
        public ggCreateProp2dHollowCore() : base(ggGH.mPref + "CreateThicknessHollowCore", "ggTHC", "Create Orthotropic Thickness Property for HollowCore Slabs") { }
        public override GH_Exposure Exposure => GH_Exposure.quinary;

        /// <summary>
        /// Releases every registered hollow-core property before the base clears, so each solve
        /// keeps only its own registration.
        /// </summary>
        public override void ClearData()
        {
            for (int i = 0; i < mExistData.Count; i++)
                ggGHUtil.release2dProp(mExistData[i]);
            mExistData.Clear();
            base.ClearData();
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "N", "Name of 2D Property", GH_ParamAccess.item);
            pManager.AddGenericParameter("Material", "M", "Material", GH_ParamAccess.item);
            pManager.AddNumberParameter("Height", "H", "h Height (or Thickness) of 2D Property", GH_ParamAccess.item);
            pManager.AddNumberParameter("Spacing", "A", "a Spacing of hollow core", GH_ParamAccess.item);
            pManager.AddNumberParameter("HeightCore", "C", "ho height of hollow core", GH_ParamAccess.item);
            pManager.AddNumberParameter("WidthCore", "W", "a1 width of hollow core", GH_ParamAccess.item);
            pManager.AddNumberParameter("Offset", "C", "hc centre offset of hollow core from base of slab", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Structure Finite Element Property", "P", " Hollowcore Structure Finite Element Property", GH_ParamAccess.item);
        }

        /// <summary>
        /// All five dimensions must be present, checked before the material is read. If any one is
        /// missing the solve ends silently with no output.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            try
            {
                string name = "";
                if (DA.GetData(0, ref name))
                {
                    int index1 = 1;
                    double height = 0;
                    double r = 0;
                    double p = 0;
                    double w = 0;
                    double c = 0;
                    // Input indices map as: 2 is height, 3 is spacing into r, 4 is core height
                    // into p, 5 is core width into w, and 6 is the offset into c.
                    if (DA.GetData(2, ref height) && DA.GetData(3, ref r) && DA.GetData(4, ref p) && DA.GetData(5, ref w) && DA.GetData(6, ref c))
                    {
                        StructMaterial mat = null;
                        IGH_Goo ghm = null;
                        if (DA.GetData(1, ref ghm))
                        {
                            string matname = "";
                            GH_StructMaterial gmat = ghm as GH_StructMaterial;
                            if (gmat != null)
                                matname = gmat.Value.Name;
                            else
                            {
                                // A material that is neither a GH_StructMaterial nor castable to
                                // text ends the solve with an error and no output.
                                if (!ghm.CastTo(out matname))
                                {
                                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Unrecognized Material");
                                    return;
                                }
                                mat = new StructMaterial(0, matname);
                            }

                            // One scale factor is read once and applied to every length, so all
                            // five values reach the property in the same units.
                            double mScaleFromCAD = GGRhino.GGRhino.mScaleFromCAD;

                            // Arguments follow the constructor order: height, spacing, core
                            // height, then offset c before core width w. The order differs from
                            // the input order, so reordering either side changes which dimension
                            // lands where.
                            ZenviNia.Structure.Props.Struct2DProp spropNew = new Robot2dPropHollowCore(0, name, matname, height * mScaleFromCAD,
                                r * mScaleFromCAD, p * mScaleFromCAD, c * mScaleFromCAD, w * mScaleFromCAD);

                            // The registration handle is kept so ClearData can release it; index1
                            // is passed unchanged as 1.
                            mExistData.Add(ggGHUtil.allocate2dProp(spropNew, index1));

                            GH_Struct2dProp p1 = new GH_Struct2dProp(spropNew);
                            DA.SetData(0, p1);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.Message + " " + ex.StackTrace);
            }
        }

        public override Guid ComponentGuid => new Guid("{4CC8CCA9-C500-4A41-9AE1-6CFA007D6ADD}");
        protected override System.Drawing.Bitmap Icon => ggGH.mAddFE;
    }
    /// <summary>
    /// Persistent parameter for one bar type, edited with the BarTypeUI control in a context-menu
    /// drop-down. It follows the same snapshot, commit and restore pattern as the panel-type
    /// parameters.
    /// </summary>
    public class ggParamBarType : GH_PersistentParam<GH_BarType>
    {
        protected List<GH_BarType> m_old_options = new List<GH_BarType>();
        public ggParamBarType() : base(new GH_InstanceDescription("BarType", "T", "BarType", ggGH.mGHCat, ggGH.mGHSubCat)) { }
        public override Guid ComponentGuid => new Guid("{F7C7C7BE-FE21-4B87-BAE6-8A055E325B61}");

        protected override System.Drawing.Bitmap Icon => Properties.Resources.BakeStructure;

        public override GH_Exposure Exposure => GH_Exposure.hidden;

        protected override ToolStripMenuItem Menu_CustomSingleValueItem()
        {
            ToolStripMenuItem item = new ToolStripMenuItem("BarType");
            Forms.BarTypeUI menu = new Forms.BarTypeUI();
            // With anything other than exactly one stored value, the editor starts from
            // RobotBar.BARTYPE.FLEXURE.
            if (PersistentData.DataCount == 1)
                menu.setArgs(PersistentData.get_FirstItem(true).Value);
            else
                menu.setArgs(RobotBar.BARTYPE.FLEXURE);
            // Unlike the other two parameters, the snapshot holds the stored items themselves
            // rather than new wrappers built from their values.
            m_old_options = new List<GH_BarType>();
            foreach (GH_BarType m in PersistentData)
                m_old_options.Add(m);
            GH_DocumentObject.Menu_AppendCustomItem(item.DropDown, menu, Menu_LoftOptionsKeyDown);
            item.DropDownClosed += new EventHandler(Menu_LoftOptionsClosed);
            // The opening handler builds a new list from the stored data, so the closed handler's
            // Clear empties only that list and never PersistentData itself.
            item.DropDownOpening += (s, e) => m_old_options = new List<GH_BarType>(PersistentData);
            return item;
        }
        protected void Menu_LoftOptionsClosed(object sender, EventArgs e)
        {
            m_old_options.Clear();
        }

        /// <summary>
        /// Refuses multi-value entry; one bar type is chosen through the drop-down.
        /// </summary>
        protected override GH_GetterResult Prompt_Plural(ref List<GH_BarType> values)
        {
            return GH_GetterResult.cancel;
        }
        /// <summary>
        /// Assigns a default GH_BarType without prompting, so the user always gets a value.
        /// </summary>
        protected override GH_GetterResult Prompt_Singular(ref GH_BarType value)
        {
            value = new GH_BarType();
            return GH_GetterResult.success;
        }
        /// <summary>
        /// Return commits the editor's current bar type as the sole stored value. Escape or Cancel
        /// restores the snapshot, which is empty if the drop-down has already closed. Both branches
        /// expire the solution.
        /// </summary>
        protected void Menu_LoftOptionsKeyDown(GH_MenuCustomControl sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Return:
                    {
                        PersistentData.Clear();
                        Forms.BarTypeUI m = (Forms.BarTypeUI)sender.Control;
                        PersistentData.Append(new GH_BarType(m.getArgs()));
                        ExpireSolution(true);
                        break;
                    }
                case Keys.Escape:
                case Keys.Cancel:
                    {
                        PersistentData.Clear();
                        if (m_old_options != null)
                        {
                            PersistentData.AppendRange(m_old_options);
                        }
                        ExpireSolution(true);
                        break;
                    }
            }
        }
    }
    /// <summary>
    /// Hidden component that packs end releases, end offsets, starting node and beam IDs and a node
    /// coincidence tolerance into a StructCurveElemAtts, and outputs it as beam attributes.
    /// </summary>
    public class ggBeamAttsSS3_OBSOLETE : ggGHCompStructureAttributes
    {
        public ggBeamAttsSS3_OBSOLETE() : base(ggGH.mPref + ggGH.mLabelBeam + "Atts", "ggBA", "Create " + ggGH.mLabelBeam + " Attributes") { }
        public override Grasshopper.Kernel.GH_Exposure Exposure => Grasshopper.Kernel.GH_Exposure.hidden;
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Each release parameter gets a default GH_ElemRelease as persistent data, so both
            // release inputs carry a value even when nothing is wired in.
            ggParamBeamRelease ga = new ggParamBeamRelease();
            ga.SetPersistentData(new GH_ElemRelease());
            ggParamBeamRelease gb = new ggParamBeamRelease();
            gb.SetPersistentData(new GH_ElemRelease());
            pManager.AddParameter(ga, "ReleaseA", "RA", ggGH.mLabelBeam + " End Release end A", GH_ParamAccess.item);
            pManager.AddParameter(gb, "ReleaseB", "RB", ggGH.mLabelBeam + " End Release end B", GH_ParamAccess.item);
            pManager.AddVectorParameter("OffsetA", "OA", ggGH.mLabelBeam + " offset end A", GH_ParamAccess.item);
            pManager.AddVectorParameter("OffsetB", "OB", ggGH.mLabelBeam + " offset end B", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Low Node ID", "NID", "Generated node id lowest number", GH_ParamAccess.item, 1);
            pManager.AddIntegerParameter("Low Beam ID", "BID", "Generated beam id lowest number", GH_ParamAccess.item, 1);
            pManager.AddNumberParameter("Coincident Node Tol", "T", "Generated nodes coincidence tolerance for existing, negative to force creation, zero rhino plugin default", GH_ParamAccess.item, 0);
            // ParamCount minus 1 through minus 5 reach the tolerance, beam ID, node ID and both
            // offset inputs, making those five optional. The two release inputs are not made
            // optional here.
            pManager[pManager.ParamCount - 1].Optional = pManager[pManager.ParamCount - 2].Optional = pManager[pManager.ParamCount - 3].Optional = pManager[pManager.ParamCount - 4].Optional = pManager[pManager.ParamCount - 5].Optional = true;
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter(ggGH.mLabelBeam + "Atts", "A", "Attributes of " + ggGH.mLabelBeam + " Part", GH_ParamAccess.item);
        }
        /// <summary>
        /// Each GetData call leaves the preset value in place when its input is empty. Missing
        /// offsets become zero vectors, missing IDs become 1, and a missing tolerance becomes
        /// GH_Number's default.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Layer, colour and the boolean passed as the fourth argument have no inputs: they are
            // always an empty string, Color.Empty and GH_Boolean's default false.
            GH_String ghsLayer = new GH_String("");
            GH_Colour ghcCol = new GH_Colour(Color.Empty);
            // The index counter must follow the registration order exactly. Inserting an input
            // without updating this sequence would shift every later read by one.
            int index = 0;
            GH_ElemRelease ghra = new GH_ElemRelease();
            GH_ElemRelease ghrb = new GH_ElemRelease();
            DA.GetData(index++, ref ghra);
            DA.GetData(index++, ref ghrb);
            GH_Vector ghvOff1 = new GH_Vector(new Vector3d());
            GH_Vector ghvOff2 = new GH_Vector(new Vector3d());
            DA.GetData(index++, ref ghvOff1);
            DA.GetData(index++, ref ghvOff2);
            GH_Integer ghiNodeId = new GH_Integer(1);
            GH_Integer ghiBeamID = new GH_Integer(1);
            GH_Boolean ghbDummy = new GH_Boolean();
            DA.GetData(index++, ref ghiNodeId);
            DA.GetData(index++, ref ghiBeamID);
            GH_Number ghnTol = new GH_Number();
            // The input description gives the tolerance's meaning: negative forces new nodes, zero
            // uses the plugin default, positive merges with existing nodes within that distance.
            DA.GetData(index++, ref ghnTol);
            // Arguments go in constructor order: beam ID, layer, colour, flag, node ID, releases A
            // and B, offsets A and B, then tolerance. Node ID and beam ID are not adjacent here.
            ZenviNia.Structure.Elements.StructElem.StructCurveElemAtts s = new ZenviNia.Structure.Elements.StructElem.StructCurveElemAtts(ghiBeamID.Value, ghsLayer.Value, ghcCol.Value, ghbDummy.Value, ghiNodeId.Value,
                ghra.Value, ghrb.Value, ghvOff1.Value, ghvOff2.Value, ghnTol.Value);
            GH_BeamAtts gh = new GH_BeamAtts(s);
            DA.SetData(0, gh);
        }
        /// <summary>
        /// Adds nothing to the base serialization, so this component writes exactly what the base
        /// class writes.
        /// </summary>
        public override bool Write(GH_IWriter writer)
        {
            return base.Write(writer);
        }

        /// <summary>
        /// The GUID identifies this component in saved definitions; changing it would stop existing
        /// files from finding it.
        /// </summary>
        public override Guid ComponentGuid => new Guid("{4117da1d-4d46-4c5f-ac1c-f82d21df6cdd}");
        protected override System.Drawing.Bitmap Icon => ggGH.mBeamAtt;
    }
}
