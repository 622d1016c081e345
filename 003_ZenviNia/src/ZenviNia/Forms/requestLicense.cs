using System;
using Eto.Forms;

namespace ZenviNia.Forms
{
	/// <summary>
	/// Licence request window: shows the request that LicenseManager builds for this machine so it
	/// can be copied and sent.
	/// </summary>
	internal class requestLicense : Dialog
	{
		readonly TextArea mRequest = new TextArea { ReadOnly = true, Wrap = false, Size = new Eto.Drawing.Size(600, 400) };

		internal requestLicense()
		{
			Title = j.ahe;
			Resizable = true;
			Button copy = new Button { Text = "Copy" };
			copy.Click += (s, e) => new Clipboard().Text = mRequest.Text;
			Button close = new Button { Text = "Close" };
			close.Click += (s, e) => Close();
			AbortButton = close;
			DefaultButton = close;
			Content = new StackLayout
			{
				Padding = 10,
				Spacing = 6,
				HorizontalContentAlignment = HorizontalAlignment.Stretch,
				Items =
				{
					new StackLayoutItem(mRequest, true),
					new StackLayout { Orientation = Orientation.Horizontal, Spacing = 6, Items = { null, copy, close } },
				},
			};
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			mRequest.Text = LicenseManager.BuildLicenseXml("", "");
		}
	}
}
