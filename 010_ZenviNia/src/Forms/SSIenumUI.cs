/*
 * Single-choice pickers for enums, each a list box showing one enum's names. The SSIenumUI base
 * builds the list box in InitializeComponent before any subclass constructor runs. Each subclass
 * constructor then binds the list to Enum.GetNames of its enum and, in most cases, picks a default
 * row. getArgs turns the selected row back into an enum value, and setArgs selects the row for a
 * given value. Apart from AreaTypeUI, both directions treat the row position as the enum's numeric
 * value. That holds only when the members are numbered 0, 1, 2… in the order GetNames returns
 * them.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Expressions;
using Rhino;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;
using ZenviNia.Structure;
using System;
using System.Windows.Forms;

namespace ZenviNia.Forms
{
    public partial class SSIenumUI : UserControl
    {
        public SSIenumUI()
        {
            // Creates listBox1; the derived constructors use it right after this base constructor
            // returns.
            InitializeComponent();
        }
    }
    public partial class InsertPointUI : SSIenumUI
    {
        public InsertPointUI()
        {
            // Enum.GetNames lists the names ordered by their underlying values, so row i holds the
            // name of the i-th value.
            this.listBox1.DataSource = System.Enum.GetNames(typeof(ZenviNia.Structure.Props.InsertPoint));
            // Selects the first name; an empty enum would make this setter throw
            // ArgumentOutOfRangeException.
            this.listBox1.SelectedIndex = 0;
        }
        internal Structure.Props.InsertPoint getArgs()
        {
            // The row index is cast straight to the enum. With nothing selected the index is -1,
            // and the result is the value -1, whether or not a member has that value.
            return (Structure.Props.InsertPoint)this.listBox1.SelectedIndex;
        }
        internal void setArgs(Structure.Props.InsertPoint type)
        {
            // The value is used as a row index. A value below -1, or one at or past the row count,
            // makes the ListBox setter throw ArgumentOutOfRangeException.
            this.listBox1.SelectedIndex = (int)type;
        }
    }
    public partial class CartAxisUI : SSIenumUI
    {
        public CartAxisUI()
        {
            this.listBox1.DataSource = System.Enum.GetNames(typeof(CARTAXIS));
            // Index 2 is the third name, so CARTAXIS needs at least three members or this line
            // throws.
            this.listBox1.SelectedIndex = 2;
        }
        internal Structure.CARTAXIS getArgs()
        {
            return (Structure.CARTAXIS)this.listBox1.SelectedIndex;
        }
        internal void setArgs(Structure.CARTAXIS type)
        {
            this.listBox1.SelectedIndex = (int)type;
        }
    }
    public partial class DirectionUI : SSIenumUI
    {
        public DirectionUI()
        {
            this.listBox1.DataSource = System.Enum.GetNames(typeof(DIRECTION));
            this.listBox1.SelectedIndex = 2;
        }
        internal Structure.DIRECTION getArgs()
        {
            return (DIRECTION)this.listBox1.SelectedIndex;
        }
        internal void setArgs(Structure.DIRECTION type)
        {
            this.listBox1.SelectedIndex = (int)type;
        }
    }
    public partial class RefAxisUI : SSIenumUI
    {
        public RefAxisUI()
        {
            // No default row is set here, so the initial selection is whatever the bound list box
            // chooses.
            this.listBox1.DataSource = System.Enum.GetNames(typeof(ZenviNia.Structure.StructLoads.AxisReference));
        }
        internal Structure.StructLoads.AxisReference getArgs()
        {
            return (ZenviNia.Structure.StructLoads.AxisReference)this.listBox1.SelectedIndex;
        }
        internal void setArgs(Structure.StructLoads.AxisReference type)
        {
            this.listBox1.SelectedIndex = (int)type;
        }
    }
    public partial class StructLCTypeUI : SSIenumUI
    {
        public StructLCTypeUI()
        {
            this.listBox1.DataSource = System.Enum.GetNames(typeof(Structure.StructLoads.StructLoadCase.TYPE));
            this.listBox1.SelectedIndex = 0;
        }
        internal Structure.StructLoads.StructLoadCase.TYPE getArgs()
        {
            return (ZenviNia.Structure.StructLoads.StructLoadCase.TYPE)this.listBox1.SelectedIndex;
        }
        internal void setArgs(Structure.StructLoads.StructLoadCase.TYPE type)
        {
            this.listBox1.SelectedIndex = (int)type;
        }
    }
    public partial class StructLComboTypeUI : SSIenumUI
    {
        public StructLComboTypeUI()
        {
            this.listBox1.DataSource = System.Enum.GetNames(typeof(Structure.StructLoads.StructLoadCaseCombination.Type));
            this.listBox1.SelectedIndex = 0;
        }
        internal Structure.StructLoads.StructLoadCaseCombination.Type getArgs()
        {
            return (ZenviNia.Structure.StructLoads.StructLoadCaseCombination.Type)this.listBox1.SelectedIndex;
        }
        internal void setArgs(Structure.StructLoads.StructLoadCaseCombination.Type type)
        {
            this.listBox1.SelectedIndex = (int)type;
        }
    }
    public partial class BarTypeUI : SSIenumUI
    {
        public BarTypeUI()
        {
            this.listBox1.DataSource = System.Enum.GetNames(typeof(Structure.ROBOT.RobotBar.BARTYPE));
            this.listBox1.SelectedIndex = 0;
        }
        internal Structure.ROBOT.RobotBar.BARTYPE getArgs()
        {
            return (Structure.ROBOT.RobotBar.BARTYPE)this.listBox1.SelectedIndex;
        }
        internal void setArgs(Structure.ROBOT.RobotBar.BARTYPE type)
        {
            this.listBox1.SelectedIndex = (int)type;
        }
    }
    public partial class Result2dLayerUI : SSIenumUI
    {
        public Result2dLayerUI()
        {
            this.listBox1.DataSource = System.Enum.GetNames(typeof(Structure.Results.Result2dLayer));
            // Index 1 selects the second name of Result2dLayer.
            this.listBox1.SelectedIndex = 1;
        }
        internal Structure.Results.Result2dLayer getArgs()
        {
            return (Structure.Results.Result2dLayer)this.listBox1.SelectedIndex;
        }
        internal void setArgs(Structure.Results.Result2dLayer type)
        {
            this.listBox1.SelectedIndex = (int)type;
        }
    }
    public partial class StructLCNatureUI : SSIenumUI
    {
        public StructLCNatureUI()
        {
            this.listBox1.DataSource = System.Enum.GetNames(typeof(Structure.StructLoads.StructLoadCase.NATURE));
            this.listBox1.SelectedIndex = 0;
        }
        internal Structure.StructLoads.StructLoadCase.NATURE getArgs()
        {
            return (ZenviNia.Structure.StructLoads.StructLoadCase.NATURE)this.listBox1.SelectedIndex;
        }
        internal void setArgs(Structure.StructLoads.StructLoadCase.NATURE type)
        {
            this.listBox1.SelectedIndex = (int)type;
        }
    }
    public partial class CableAssemTypeUI : SSIenumUI
    {
        public CableAssemTypeUI()
        {
            this.listBox1.DataSource = System.Enum.GetNames(typeof(Structure.ROBOT.RobotCableAssembling));
            // Selects the third name, the same default position as CartAxisUI and DirectionUI.
            this.listBox1.SelectedIndex = 2;
        }
        internal Structure.ROBOT.RobotCableAssembling getArgs()
        {
            return (Structure.ROBOT.RobotCableAssembling)this.listBox1.SelectedIndex;
        }
        internal void setArgs(Structure.ROBOT.RobotCableAssembling type)
        {
            this.listBox1.SelectedIndex = (int)type;
        }
    }
    public partial class CladdingLoadDistUI : SSIenumUI
    {
        public CladdingLoadDistUI()
        {
            this.listBox1.DataSource = System.Enum.GetNames(typeof(Structure.ROBOT.RobotPanel.CladdingLoadDist));
            this.listBox1.SelectedIndex = 0;
        }
        internal Structure.ROBOT.RobotPanel.CladdingLoadDist getArgs()
        {
            return (Structure.ROBOT.RobotPanel.CladdingLoadDist)this.listBox1.SelectedIndex;
        }
        internal void setArgs(Structure.ROBOT.RobotPanel.CladdingLoadDist type)
        {
            this.listBox1.SelectedIndex = (int)type;
        }
    }
    public partial class StructurePanelTypeUI : SSIenumUI
    {
        public StructurePanelTypeUI()
        {
            this.listBox1.DataSource = System.Enum.GetNames(typeof(Structure.ROBOT.RobotPanel.Type));
            this.listBox1.SelectedIndex = 2;
        }
        internal Structure.ROBOT.RobotPanel.Type getArgs()
        {
            return (Structure.ROBOT.RobotPanel.Type)this.listBox1.SelectedIndex;
        }
        internal void setArgs(Structure.ROBOT.RobotPanel.Type type)
        {
            this.listBox1.SelectedIndex = (int)type;
        }
    }
    public partial class StructureStandardMaterialUI : SSIenumUI
    {
        public StructureStandardMaterialUI()
        {
            this.listBox1.DataSource = System.Enum.GetNames(typeof(StructMaterial.StandardMaterials));
            this.listBox1.SelectedIndex = 0;
        }
        internal StructMaterial.StandardMaterials getArgs()
        {
            return (StructMaterial.StandardMaterials)this.listBox1.SelectedIndex;
        }
        internal void setArgs(StructMaterial.StandardMaterials sm)
        {
            this.listBox1.SelectedIndex = (int)sm;
        }
    }
    public partial class StructureMaterialTypeUI : SSIenumUI
    {
        public StructureMaterialTypeUI()
        {
            this.listBox1.DataSource = System.Enum.GetNames(typeof(StructMaterial.MaterialTypes));
            // Index 5 is the sixth name, so MaterialTypes must have at least six members for this
            // constructor to succeed.
            this.listBox1.SelectedIndex = 5;
        }
        internal StructMaterial.MaterialTypes getArgs()
        {
            return (StructMaterial.MaterialTypes)this.listBox1.SelectedIndex;
        }
        internal void setArgs(StructMaterial.MaterialTypes type)
        {
            this.listBox1.SelectedIndex = (int)type;
        }
    }
    public partial class AreaTypeUI : SSIenumUI
    {
        public AreaTypeUI()
        {
            this.listBox1.DataSource = System.Enum.GetNames(typeof(Structure.Props.Struct2DProp.PROP2DTYPE));
            this.listBox1.SelectedIndex = 2;
        }
        internal Structure.Props.Struct2DProp.PROP2DTYPE getArgs()
        {
            // Parses the selected name rather than casting its index, so the result is right
            // whatever the members' numeric values are. It throws if no row is selected, because
            // SelectedItem is then null.
            return (Structure.Props.Struct2DProp.PROP2DTYPE)System.Enum.Parse(typeof(Structure.Props.Struct2DProp.PROP2DTYPE), this.listBox1.SelectedItem.ToString());
        }
        internal void setArgs(Structure.Props.Struct2DProp.PROP2DTYPE type)
        {
            // Unlike getArgs just above, this still maps the value to a row by its number.
            this.listBox1.SelectedIndex = (int)type;
        }
    }
    public partial class AreaUnitUI : SSIenumUI
    {
        public AreaUnitUI()
        {
            this.listBox1.DataSource = System.Enum.GetNames(typeof(Units.Area));
            this.listBox1.SelectedIndex = 0;
        }
        internal Units.Area getArgs()
        {
            // Same index-to-value cast as the other pickers, with unit names in GetNames order.
            return (Units.Area)this.listBox1.SelectedIndex;
        }
        internal void setArgs(Units.Area type)
        {
            this.listBox1.SelectedIndex = (int)type;
        }
    }
}
