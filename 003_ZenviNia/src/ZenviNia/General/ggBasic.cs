using System;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Rhino;

namespace ZenviNia
{
	/// <summary>
	/// Basic helpers: number formats, messages to the command line, dates, colours, clipboard.
	/// Not static, so that the alias names below can derive from it.
	/// </summary>
	public class ggBasic
	{
		public static readonly NumberFormatInfo niDOT = new NumberFormatInfo { NumberDecimalSeparator = ".", NumberGroupSeparator = "" };
		public static readonly NumberFormatInfo niCOMMA = new NumberFormatInfo { NumberDecimalSeparator = ",", NumberGroupSeparator = "" };
		public static NumberFormatInfo ni = niDOT;
		public const double TWOPI = 2 * Math.PI;
		public const double DEGREES_TO_RADIANS = Math.PI / 180;
		internal static bool mWarningsOLE = true;
		const string DateFormat = "yyyy-MM-dd", TimeFormat = "HHmm";

		public static void printMessage(string message) => RhinoApp.WriteLine(message);
		public static void warningsOLE(bool show) { mWarningsOLE = show; }
		/// <summary>Date as yyyy-MM-dd; with time, followed by |HHmm.</summary>
		public static string ggDateToString(DateTime date, bool includeTime)
		{
			string s = date.ToString(DateFormat, CultureInfo.InvariantCulture);
			return includeTime ? s + "|" + date.ToString(TimeFormat, CultureInfo.InvariantCulture) : s;
		}
		/// <summary>Reads a date written by ggDateToString; leaves date unchanged when it does not parse.</summary>
		public static void parseBRASATECDate(string text, ref DateTime date)
		{
			if (DateTime.TryParseExact((text ?? "").Trim(), DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime d))
				date = d;
		}
		/// <summary>Colour as the Windows RGB integer (red in the low byte).</summary>
		public static int ToRGB(Color c) => c.R | (c.G << 8) | (c.B << 16);
		/// <summary>Contour colour for t in 0..1, from blue (0) through green to red (1).</summary>
		public static Color contourColour(double t)
		{
			t = Math.Max(0, Math.Min(1, double.IsNaN(t) ? 0 : t));
			double h = (1 - t) * 240 / 60;
			int i = (int)Math.Floor(h);
			int f = (int)Math.Round(255 * (h - i)), q = 255 - f;
			switch (i)
			{
				case 0: return Color.FromArgb(255, f, 0);
				case 1: return Color.FromArgb(q, 255, 0);
				case 2: return Color.FromArgb(0, 255, f);
				case 3: return Color.FromArgb(0, q, 255);
				default: return Color.FromArgb(0, 0, 255);
			}
		}
		/// <summary>Drops every character outside 7-bit ASCII.</summary>
		public static string ASCII(string s)
		{
			StringBuilder sb = new StringBuilder();
			foreach (char c in s ?? "")
				if (c < 128)
					sb.Append(c);
			return sb.ToString();
		}
		public static void SetClipboardText(string text) => System.Windows.Forms.Clipboard.SetText(text);
		/// <summary>Wildcard text (* and ?) as a whole-string regular expression.</summary>
		public static string RegexPattern(string wildcard) => "^" + Regex.Escape(wildcard ?? "").Replace("\\*", ".*").Replace("\\?", ".") + "$";
		/// <summary>Robot text records: an empty piece ends the line, any other piece is itself.</summary>
		public static string str(string s) => string.IsNullOrEmpty(s) ? "\r\n" : s;
		public static string StructResultText(int id) => StringTable.Get(id);
		/// <summary>Separator between the numbers of a Robot selection list.</summary>
		public const string cm = " ";
	}

	/// <summary>The same helpers under the name the load and Robot classes use.</summary>
	internal class valleBex : ggBasic { }
}

namespace ZenviNia.General
{
	internal class ggBasic : ZenviNia.ggBasic { }
}

namespace ZenviNia.Structure
{
	internal class ggBasicMethod : ZenviNia.ggBasic { }
}
