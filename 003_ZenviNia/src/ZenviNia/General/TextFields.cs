using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

/// <summary>
/// Text records: a line is split into whitespace-separated fields; the first field is a keyword,
/// optionally followed by ':' and a qualifier (the record version when it is a number). Global
/// namespace: files of every namespace call it.
/// </summary>
internal class FieldTextUtil
{
	static readonly char[] Separators = { ' ', '\t' };

	/// <summary>The line's fields, empty ones dropped.</summary>
	internal static List<string> cbs(string line) => (line ?? "").Split(Separators, StringSplitOptions.RemoveEmptyEntries).ToList();
	/// <summary>Whether the line is a comment (starts with ';').</summary>
	internal static bool cbw(string line) => (line ?? "").TrimStart().StartsWith(";");
	/// <summary>The keyword of a first field.</summary>
	internal static string cbl(string field)
	{
		int i = (field ?? "").IndexOf(':');
		return (i < 0 ? field ?? "" : field.Substring(0, i)).Trim();
	}
	/// <summary>The qualifier of a first field, empty when there is none.</summary>
	internal static string ccd(string field)
	{
		int i = (field ?? "").IndexOf(':');
		return i < 0 ? "" : field.Substring(i + 1).Trim();
	}
	/// <summary>The keyword of a first field; version gets its qualifier when that is a number.</summary>
	internal static string cbk(string field, ref int version)
	{
		if (int.TryParse(ccd(field), out int v))
			version = v;
		return cbl(field);
	}
	/// <summary>Asks for a file (null when cancelled) and gives its lines.</summary>
	internal static List<string> cby(string filter, out string fileName)
	{
		fileName = "";
		Rhino.UI.OpenFileDialog dialog = new Rhino.UI.OpenFileDialog { Filter = filter };
		if (!dialog.ShowOpenDialog())
			return null;
		fileName = dialog.FileName;
		return File.ReadAllLines(fileName).ToList();
	}
}

namespace ZenviNia
{
	/// <summary>The record helpers, plus named values kept in a label as key=value pairs separated by ';'.</summary>
	internal class TextParser : FieldTextUtil
	{
		internal static string getName(string label, string key)
		{
			foreach (string pair in (label ?? "").Split(';'))
			{
				int eq = pair.IndexOf('=');
				if (eq > 0 && string.Compare(pair.Substring(0, eq).Trim(), key, true) == 0)
					return pair.Substring(eq + 1).Trim();
			}
			return "";
		}
		internal static string addName(string label, string key, string value)
		{
			List<string> pairs = (label ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Where(p =>
			{
				int eq = p.IndexOf('=');
				return eq <= 0 || string.Compare(p.Substring(0, eq).Trim(), key, true) != 0;
			}).ToList();
			pairs.Add(key + "=" + value);
			return string.Join(";", pairs);
		}
	}
}
