/*
 * Holds node restraints as a Grasshopper persistent parameter whose right-click menu embeds a
 * NodeRestraintUI editor. Opening the menu seeds the editor and snapshots the current data. Return
 * replaces the data with the edited restraint, and Escape or Cancel restores the snapshot. Both
 * then expire the solution so it recomputes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.GUI;

namespace ZenviNia.GH.Structure
{
    /// <summary>
    /// Node restraint input, edited in the right-click menu with NodeRestraintUI like the other
    /// persistent params.
    /// </summary>
    public class ggParamNodeRestraint : GH_PersistentParam<GH_NodeRestraint>
    {
        /// <summary>
        /// Copies of the data as it stood when the menu last opened, used to undo an edit on
        /// Escape.
        /// </summary>
        protected List<GH_NodeRestraint> m_old_options = new List<GH_NodeRestraint>();
        public ggParamNodeRestraint() : base(new GH_InstanceDescription("NodeRestraint", "R", "Node Restraint", ggGH.mGHCat, ggGH.mGHSubCat)) { }
        public override Guid ComponentGuid => new Guid("627858ab-3c86-4ff7-8682-c04500eed684");
        protected override System.Drawing.Bitmap Icon => ggGH.mNodeRestraint;
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        protected override ToolStripMenuItem Menu_CustomSingleValueItem()
        {
            ToolStripMenuItem item = new ToolStripMenuItem("NodeRestraint");
            Forms.NodeRestraintUI menu = new Forms.NodeRestraintUI();
            // The editor starts from the single stored restraint, or from a default one when there
            // are zero or several.
            menu.setArgs(PersistentData.DataCount == 1 ? PersistentData.get_FirstItem(true) : new GH_NodeRestraint());
            m_old_options = new List<GH_NodeRestraint>();
            // Duplicates are kept, not references, so edits to the live items cannot alter the
            // snapshot.
            foreach (GH_NodeRestraint m in PersistentData)
                m_old_options.Add(m.DuplicateNodeRestraint());
            GH_DocumentObject.Menu_AppendCustomItem(item.DropDown, menu, Menu_KeyDown);
            return item;
        }
        /// <summary>
        /// Picking several values is refused; picking one always succeeds with a default restraint.
        /// </summary>
        protected override GH_GetterResult Prompt_Plural(ref List<GH_NodeRestraint> values) { return GH_GetterResult.cancel; }
        protected override GH_GetterResult Prompt_Singular(ref GH_NodeRestraint value)
        {
            value = new GH_NodeRestraint();
            return GH_GetterResult.success;
        }
        protected void Menu_KeyDown(GH_MenuCustomControl sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                PersistentData.Clear();
                PersistentData.Append(((Forms.NodeRestraintUI)sender.Control).getArgs());
                ExpireSolution(true);
            }
            else if (e.KeyCode == Keys.Escape || e.KeyCode == Keys.Cancel)
            {
                PersistentData.Clear();
                PersistentData.AppendRange(m_old_options);
                ExpireSolution(true);
            }
        }
    }
}
