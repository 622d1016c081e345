using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace ZenviNia
{
	/// <summary>
	/// The user's application settings, kept as key=value lines in a plain file under the user's
	/// application data (one folder per product).
	/// </summary>
	public class MelmeBexOptions
	{
		/// <summary>
		/// Latest date seen at start-up, in DateCodec's form. It starts at the last day DateTime
		/// can hold, so start-up does not rewrite it: the rewrite formats today with formats from
		/// the string table, whose texts are not in this tree. Nothing else reads it.
		/// </summary>
		internal string binary = DateCodec.getGGDllVersion(DateTime.MaxValue.ToString("yyyyMMdd", CultureInfo.InvariantCulture));
		internal bool bSuppressLicense = false;
		internal int daysLicenseLeft = 0;
		/// <summary>Decimal point (true) or comma in Robot text.</summary>
		internal bool bDOT = true;

		public MelmeBexOptions()
		{
			string path = SettingsFilePath(ProductInfo.ProductName);
			if (!File.Exists(path))
				return;
			Dictionary<string, string> values = new Dictionary<string, string>();
			foreach (string line in File.ReadAllLines(path))
			{
				int eq = line.IndexOf('=');
				if (eq > 0)
					values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
			}
			if (values.TryGetValue(nameof(binary), out string s) && s.Length > 0)
				binary = s;
			if (values.TryGetValue(nameof(bSuppressLicense), out s))
				bool.TryParse(s, out bSuppressLicense);
			if (values.TryGetValue(nameof(daysLicenseLeft), out s))
				int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out daysLicenseLeft);
			if (values.TryGetValue(nameof(bDOT), out s))
				bool.TryParse(s, out bDOT);
		}

		static string SettingsFilePath(string productName) => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), productName, productName + ".settings");

		/// <summary>Writes the settings and returns the file's path.</summary>
		internal string SaveAppSettingsFile(string productName)
		{
			string path = SettingsFilePath(productName);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllLines(path, new[]
			{
				nameof(binary) + "=" + binary,
				nameof(bSuppressLicense) + "=" + bSuppressLicense.ToString(),
				nameof(daysLicenseLeft) + "=" + daysLicenseLeft.ToString(CultureInfo.InvariantCulture),
				nameof(bDOT) + "=" + bDOT.ToString(),
			});
			return path;
		}
	}

	/// <summary>The options the Rhino plug-in holds.</summary>
	internal class GeomGymOptions : MelmeBexOptions { }

	/// <summary>Holder of the current options (mGeomGymSetup, also reached as ahn and Instance).</summary>
	internal class OptionsHolder
	{
		internal static OptionsHolder mGeomGymSetup = new OptionsHolder { geomGymOptions = new GeomGymOptions() };
		internal static OptionsHolder ahn => mGeomGymSetup;
		internal static OptionsHolder Instance => mGeomGymSetup;
		internal GeomGymOptions geomGymOptions;
		internal GeomGymOptions aho => geomGymOptions;
		internal GeomGymOptions rgUserSettings => geomGymOptions;
	}

	/// <summary>The same holder under the name the licence and export code use.</summary>
	internal class ApplicationState : OptionsHolder { }

	/// <summary>
	/// The start-up date marker: a yyyyMMdd date kept as the binary digits of its number.
	/// </summary>
	internal static class DateCodec
	{
		internal static string getGGDllVersion(string yyyyMMdd) => Convert.ToString(int.Parse(yyyyMMdd, CultureInfo.InvariantCulture), 2);
		internal static string getDllVersion(string binary) => Convert.ToInt32(binary, 2).ToString("D8", CultureInfo.InvariantCulture);
	}
}
