/*
 * Six check boxes edit the six flags of a StructElementRelease held in mArgs. setArgs copies a
 * release in and mirrors its flags onto the boxes. Each box's CheckedChanged handler then builds a
 * new StructElementRelease that takes that one flag from the box and the other five from the
 * current value. getArgs returns the mArgs object itself.
 */
using System;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Parameters.Hints;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino;
using ZenviNia.GH.Structure;
using ZenviNia.Structure.Elements;

namespace ZenviNia
{
  public partial class BeamReleaseUI:UserControl
  {
    public BeamReleaseUI()
    {
      InitializeComponent();
    }
    internal GH_ElemRelease getArgs() { return mArgs; }
    /// <summary>
    /// mArgs is replaced before the boxes are set, because setting Checked to a different value
    /// raises CheckedChanged and those handlers rebuild mArgs.Value; in the other order they would
    /// write into the old object.
    /// </summary>
    internal void setArgs(GH_ElemRelease release)
    {
      mArgs = new GH_ElemRelease(release);
      checkBox1.Checked = mArgs.Value.x;
      checkBox2.Checked = mArgs.Value.y;
      checkBox3.Checked = mArgs.Value.z;
      checkBox4.Checked = mArgs.Value.xx;
      checkBox5.Checked = mArgs.Value.yy;
      checkBox6.Checked = mArgs.Value.zz;
    }
    /// <summary>
    /// Initialised at declaration, so the handlers have a value to read even if setArgs is never
    /// called.
    /// </summary>
    internal GH_ElemRelease mArgs = new GH_ElemRelease();
    private void checkBox1_CheckedChanged(object sender, EventArgs e)
    {
      mArgs.Value = new StructElementRelease(checkBox1.Checked, mArgs.Value.y, mArgs.Value.z, mArgs.Value.xx, mArgs.Value.yy, mArgs.Value.zz);
    }

    private void checkBox2_CheckedChanged(object sender, EventArgs e)
    {
      mArgs.Value = new StructElementRelease(mArgs.Value.x, checkBox2.Checked, mArgs.Value.z, mArgs.Value.xx, mArgs.Value.yy, mArgs.Value.zz);

    }

    private void checkBox3_CheckedChanged(object sender, EventArgs e)
    {
      mArgs.Value = new StructElementRelease(mArgs.Value.x, mArgs.Value.y, checkBox3.Checked, mArgs.Value.xx, mArgs.Value.yy, mArgs.Value.zz);

    }

    private void checkBox4_CheckedChanged(object sender, EventArgs e)
    {
      mArgs.Value = new StructElementRelease(mArgs.Value.x, mArgs.Value.y, mArgs.Value.z, checkBox4.Checked, mArgs.Value.yy, mArgs.Value.zz);

    }

    private void checkBox5_CheckedChanged(object sender, EventArgs e)
    {
      mArgs.Value = new StructElementRelease(mArgs.Value.x, mArgs.Value.y, mArgs.Value.z, mArgs.Value.xx, checkBox5.Checked, mArgs.Value.zz);

    }

    private void checkBox6_CheckedChanged(object sender, EventArgs e)
    {
      mArgs.Value = new StructElementRelease(mArgs.Value.x, mArgs.Value.y, mArgs.Value.z, mArgs.Value.xx, mArgs.Value.yy, checkBox6.Checked);

    }
  }
 
}
