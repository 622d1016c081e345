/*
 * Asks for a list name in a fixed-size WinForms dialog: the given names fill a combo box, the
 * first one is preselected, free typing is allowed only when editable, and nomList reads the combo
 * box text after OK or Cancel closes it.
 */
using System.Windows.Forms;

namespace ZenviNia
{
	/// <summary>
	/// Asks for a list name: picked from the model's lists, or typed when editable. nomList holds
	/// the answer after OK.
	/// </summary>
	internal class ListDlg : Form
	{
		readonly ComboBox mNames = new ComboBox { Dock = DockStyle.Top };
		internal string nomList => mNames.Text;

		internal ListDlg(string[] names, string title, string prompt, string okText, bool editable)
		{
			Text = title;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(320, 90);
			mNames.DropDownStyle = editable ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
			// Null names leave the list empty, so nothing is preselected.
			mNames.Items.AddRange(names ?? new string[0]);
			if (mNames.Items.Count > 0)
				mNames.SelectedIndex = 0;
			Button ok = new Button { Text = okText, DialogResult = DialogResult.OK, Dock = DockStyle.Right };
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
			Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
			buttons.Controls.Add(ok);
			buttons.Controls.Add(cancel);
			// Docking lays out the last-added control first, so the label ends up above the combo
			// box and Cancel sits right of OK.
			Controls.Add(buttons);
			Controls.Add(mNames);
			Controls.Add(new Label { Text = prompt, Dock = DockStyle.Top });
			AcceptButton = ok;
			CancelButton = cancel;
		}
	}
}
