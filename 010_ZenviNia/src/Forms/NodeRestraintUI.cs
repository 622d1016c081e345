/*
 * A user control of six check boxes that edits one node restraint held in mArgs. setArgs loads a
 * restraint and mirrors its six flags X, Y, Z, XX, YY, ZZ onto the boxes in that order. Each box's
 * CheckedChanged handler then rebuilds mArgs.Value with only its own flag replaced by the box
 * state. getArgs returns mArgs. Setting Checked inside setArgs raises the handler of every box
 * whose state changes, but each handler writes back the flag it was just given, so the loaded
 * value is kept.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using ZenviNia.Structure;
using System;
using System.Windows.Forms;

using Grasshopper.Kernel.Special;

namespace ZenviNia.Forms
{
    public partial class NodeRestraintUI : UserControl
    {
        /// <summary>
        /// The restraint being edited, starting with the default-constructed value; setArgs
        /// replaces it and the six handlers update its Value.
        /// </summary>
        internal GH.Structure.GH_NodeRestraint mArgs = new GH.Structure.GH_NodeRestraint();

        public NodeRestraintUI()
        {
            InitializeComponent();
        }

        internal GH.Structure.GH_NodeRestraint getArgs()
        {
            return mArgs;
        }

        internal void setArgs(GH.Structure.GH_NodeRestraint restraint)
        {
            mArgs = new GH.Structure.GH_NodeRestraint(restraint);
            // Assigning Checked raises checkBox1_CheckedChanged only when the state actually
            // changes; the other five lines behave the same for their boxes.
            checkBox1.Checked = mArgs.Value.X;
            checkBox2.Checked = mArgs.Value.Y;
            checkBox3.Checked = mArgs.Value.Z;
            checkBox4.Checked = mArgs.Value.XX;
            checkBox5.Checked = mArgs.Value.YY;
            checkBox6.Checked = mArgs.Value.ZZ;
        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            // StructNodeRestraint is rebuilt whole, with arguments in the order X, Y, Z, XX, YY,
            // ZZ, so only the first slot takes the box state and the other five are read back from
            // the current value.
            mArgs.Value = new StructNodeRestraint(checkBox1.Checked, mArgs.Value.Y, mArgs.Value.Z, mArgs.Value.XX, mArgs.Value.YY, mArgs.Value.ZZ);
        }

        private void checkBox2_CheckedChanged(object sender, EventArgs e)
        {
            mArgs.Value = new StructNodeRestraint(mArgs.Value.X, checkBox2.Checked, mArgs.Value.Z, mArgs.Value.XX, mArgs.Value.YY, mArgs.Value.ZZ);
        }

        private void checkBox3_CheckedChanged(object sender, EventArgs e)
        {
            mArgs.Value = new StructNodeRestraint(mArgs.Value.X, mArgs.Value.Y, checkBox3.Checked, mArgs.Value.XX, mArgs.Value.YY, mArgs.Value.ZZ);
        }

        private void checkBox4_CheckedChanged(object sender, EventArgs e)
        {
            mArgs.Value = new StructNodeRestraint(mArgs.Value.X, mArgs.Value.Y, mArgs.Value.Z, checkBox4.Checked,  mArgs.Value.YY, mArgs.Value.ZZ);
        }

        private void checkBox5_CheckedChanged(object sender, EventArgs e)
        {
            mArgs.Value = new StructNodeRestraint(mArgs.Value.X, mArgs.Value.Y, mArgs.Value.Z,  mArgs.Value.XX, checkBox5.Checked, mArgs.Value.ZZ);
        }

        private void checkBox6_CheckedChanged(object sender, EventArgs e)
        {
            mArgs.Value = new StructNodeRestraint(mArgs.Value.X, mArgs.Value.Y, mArgs.Value.Z,  mArgs.Value.XX, mArgs.Value.YY, checkBox6.Checked);
        }
    }
}
