using Eto.Forms;
using ZenviNia.Structure;

namespace ZenviNia
{
	/// <summary>
	/// Drawing options asked before a Robot model is drawn: the same five switches as the
	/// command-line prompt, written to the model options on OK (ShowModal then gives true).
	/// </summary>
	internal class InterpretOptions : Dialog<bool>
	{
		/// <summary>newFile: whether the model is read from a new file (the caller's flow; the switches are the same).</summary>
		internal InterpretOptions(bool newFile)
		{
			Title = StringTable.qtp(10499);
			CheckBox nodes = Switch(10548, StructureModel.cgz.optDrawNodes), lines = Switch(10688, StructureModel.cgz.optDrawCL),
				linesOn3d = Switch(10668, StructureModel.cgz.optDrawCLon3dLayer), solids = Switch(10325, StructureModel.cgz.optDraw3D),
				solidsByLayer = Switch(10425, StructureModel.cgz.optDraw3DbyLayer);
			Button ok = new Button { Text = "OK" }, cancel = new Button { Text = "Cancel" };
			ok.Click += (s, e) =>
			{
				StructureModel.cgz.optDrawNodes = nodes.Checked == true;
				StructureModel.cgz.optDrawCL = lines.Checked == true;
				StructureModel.cgz.optDrawCLon3dLayer = linesOn3d.Checked == true;
				StructureModel.cgz.optDraw3D = solids.Checked == true;
				StructureModel.cgz.optDraw3DbyLayer = solidsByLayer.Checked == true;
				Close(true);
			};
			cancel.Click += (s, e) => Close(false);
			DefaultButton = ok;
			AbortButton = cancel;
			Content = new StackLayout
			{
				Padding = 10,
				Spacing = 6,
				Items = { nodes, lines, linesOn3d, solids, solidsByLayer, new StackLayout { Orientation = Orientation.Horizontal, Spacing = 6, Items = { ok, cancel } } },
			};
		}
		static CheckBox Switch(int textId, bool value) => new CheckBox { Text = StringTable.qtp(textId), Checked = value };
	}
}
