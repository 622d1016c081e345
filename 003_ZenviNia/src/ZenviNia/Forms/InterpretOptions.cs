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
			CheckBox nodes = Switch(10548, StructureModel.Settings.optDrawNodes), lines = Switch(10688, StructureModel.Settings.optDrawCL),
				linesOn3d = Switch(10668, StructureModel.Settings.optDrawCLon3dLayer), solids = Switch(10325, StructureModel.Settings.optDraw3D),
				solidsByLayer = Switch(10425, StructureModel.Settings.optDraw3DbyLayer);
			Button ok = new Button { Text = "OK" }, cancel = new Button { Text = "Cancel" };
			ok.Click += (s, e) =>
			{
				StructureModel.Settings.optDrawNodes = nodes.Checked == true;
				StructureModel.Settings.optDrawCL = lines.Checked == true;
				StructureModel.Settings.optDrawCLon3dLayer = linesOn3d.Checked == true;
				StructureModel.Settings.optDraw3D = solids.Checked == true;
				StructureModel.Settings.optDraw3DbyLayer = solidsByLayer.Checked == true;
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
