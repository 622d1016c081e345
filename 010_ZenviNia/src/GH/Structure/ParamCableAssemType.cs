/*
 * A persistent Grasshopper parameter holding cable assembly types, edited through a custom control
 * in its right-click menu. The stored items are copied into m_old_options when the menu item is
 * built and again when the dropdown opens. Pressing Return replaces the stored data with the
 * control's value. Escape or Cancel puts the copied items back. Either key expires the solution,
 * and closing the dropdown empties the copy.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ZenviNia.Forms;
using ZenviNia.Structure;
using ZenviNia.Structure.ROBOT;
using Grasshopper.GUI;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace ZenviNia.GH.Structure
{
    public class ParamCableAssemType : GH_PersistentParam<GH_CableAssemType>
    {
        /// <summary>
        /// Copy of the stored items taken before editing, restored on Escape or Cancel and emptied
        /// when the dropdown closes.
        /// </summary>
        protected List<GH_CableAssemType> m_old_options = new List<GH_CableAssemType>() { };
        public ParamCableAssemType() : base(new GH_InstanceDescription("Cable Assembly", "T", "Cable Assembly", ggGH.mGHCat, ggGH.mGHSubCat)) { }
        public override Guid ComponentGuid => new Guid("{C2D1E1CD-970A-43f1-BF73-8938030B37F4}");
        protected override Bitmap Icon => ZenviNia.Properties.Resources.TributoryLoad;
        public override GH_Exposure Exposure => GH_Exposure.hidden | GH_Exposure.obscure;
        protected override ToolStripMenuItem Menu_CustomSingleValueItem()
        {
            ToolStripMenuItem m = new ToolStripMenuItem("Cable Assembly");
            CableAssemTypeUI ui = new CableAssemTypeUI();
            // The editor only starts from the stored value when there is exactly one item;
            // otherwise it shows the force assembly default.
            if(PersistentData.DataCount==1)
                ui.setArgs(PersistentData.get_FirstItem(true).Value);
            else
                ui.setArgs(RobotCableAssembling.FORCE_FO);
            // The copy is taken here as well as on opening, so one exists as soon as the menu item
            // is built.
            m_old_options = new List<GH_CableAssemType>() { };
            foreach (GH_CableAssemType cat in this.PersistentData)
                m_old_options.Add(cat);
            // The control is 150 pixels wide, and its key presses are routed to
            // Menu_LoftOptionsKeyDown.
            GH_DocumentObject.Menu_AppendCustomItem(m.DropDown, ui, new GH_MenuCustomControl.KeyDownEventHandler(Menu_LoftOptionsKeyDown), true, 150, true);
            m.DropDownClosed += new EventHandler(Menu_LoftOptionsClosed);
            m.DropDownOpening += new EventHandler(Menu_LoftOptionsOpening);
            return m;
        }
        private void Menu_LoftOptionsOpening(object sender, EventArgs e)
        {
            m_old_options = new List<GH_CableAssemType>() { };
            foreach (GH_CableAssemType cat in this.PersistentData)
                m_old_options.Add(cat);
        }
        protected void Menu_LoftOptionsClosed(object sender, EventArgs e) { this.m_old_options.Clear(); }
        /// <summary>
        /// Picking several values is always cancelled; picking one yields a default-constructed
        /// cable assembly type with no prompt.
        /// </summary>
        protected override GH_GetterResult Prompt_Plural(ref List<GH_CableAssemType> values) { return GH_GetterResult.cancel; }
        protected override GH_GetterResult Prompt_Singular(ref GH_CableAssemType value) { value = new GH_CableAssemType(); return GH_GetterResult.success; }
        protected void Menu_LoftOptionsKeyDown(GH_MenuCustomControl sender, System.Windows.Forms.KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Return:
                {
                    // Clearing first leaves the parameter with exactly the one value read back
                    // from the control.
                    PersistentData.Clear();
                    RobotCableAssembling c = ((CableAssemTypeUI)sender.Control).getArgs();
                    PersistentData.Append(new GH_CableAssemType(c));
                    ExpireSolution(true);
                }
                break;
                case Keys.Escape:
                case Keys.Cancel:
                {
                    PersistentData.Clear();
                    // The copy may already have been emptied by a close, in which case the
                    // parameter ends up with no data.
                    if(m_old_options!=null)
                    {
                        PersistentData.AppendRange(m_old_options);
                    }
                    ExpireSolution(true);
                }
                break;
            }
        }
    }
}
