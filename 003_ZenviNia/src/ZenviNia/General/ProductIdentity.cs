using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace ZenviNia
{
	/// <summary>Product name and version, read from this assembly's attributes.</summary>
	internal static class ProductInfo
	{
		static readonly Assembly mAssembly = typeof(ProductInfo).Assembly;
		internal static string ProductName => mAssembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? mAssembly.GetName().Name;
		internal static Version ProductVersion => mAssembly.GetName().Version;
	}

	/// <summary>Plug-in identity: Rhino takes the plug-in's id from the assembly's Guid attribute.</summary>
	internal static class PluginIds
	{
		internal static readonly Guid PlugInId = new Guid(typeof(PluginIds).Assembly.GetCustomAttribute<GuidAttribute>().Value);
		internal static string ProductName => ProductInfo.ProductName;
		internal static string CommandPrefix => ggPlugin.productPrefix;
		/// <summary>Contact suffix appended to messages.</summary>
		internal static string ajo => Constants.ajo;
	}

	internal static class Constants
	{
		/// <summary>Contact suffix appended to messages: the plug-in's contact address.</summary>
		internal static string ajo => " " + ggPlugin.contactAddress;
		/// <summary>Product id a cloud lease must carry.</summary>
		internal static Guid ajg => PluginIds.PlugInId;
	}

	/// <summary>Product name (ahe) and version (qxb) used in licence entries.</summary>
	internal static class j
	{
		internal static string ahe => ProductInfo.ProductName;
		internal static string qxb => ProductInfo.ProductVersion.ToString();
	}

	/// <summary>Names for licence files and tags; the table's text is used as it is.</summary>
	internal static class dn
	{
		internal static string bns(string name) => name;
	}

	/// <summary>
	/// Build date of this assembly, read from its version (yy.M.d.n, as 26.04.20.8 for
	/// 2026-04-20).
	/// </summary>
	internal static class Timestamp
	{
		internal static DateTime BuildAt
		{
			get
			{
				Version v = typeof(Timestamp).Assembly.GetName().Version;
				return new DateTime(2000 + v.Major, v.Minor, v.Build);
			}
		}
	}

	internal static class HTML
	{
		internal const string newline = "<br>";
	}

	/// <summary>User-string keys on Rhino objects.</summary>
	internal static class UserStrings
	{
		internal const string ObjectKey = nameof(ObjectKey), ElementKey = nameof(ElementKey);
	}

	internal static class Constants2
	{
		/// <summary>1 - cos 45°: where the 45° point of a quarter-circle fillet sits, as a fraction of the radius.</summary>
		internal static readonly double ahh = 1 - Math.Sqrt(0.5);
	}

	/// <summary>
	/// Generic material names and their two aliases each. Their original texts are not in this
	/// tree, so each holds its own name.
	/// </summary>
	internal static class GenericMaterialNames
	{
		internal const string _NAME_A = nameof(_NAME_A), _ALIAS_A1 = nameof(_ALIAS_A1), _ALIAS_A2 = nameof(_ALIAS_A2);
		internal const string _NAME_B = nameof(_NAME_B), _ALIAS_B1 = nameof(_ALIAS_B1), _ALIAS_B2 = nameof(_ALIAS_B2);
		internal const string _NAME_C = nameof(_NAME_C), _ALIAS_C1 = nameof(_ALIAS_C1), _ALIAS_C2 = nameof(_ALIAS_C2);
		internal const string _NAME_D = nameof(_NAME_D), _ALIAS_D1 = nameof(_ALIAS_D1), _ALIAS_D2 = nameof(_ALIAS_D2);
		internal const string _NAME_E = nameof(_NAME_E), _ALIAS_E1 = nameof(_ALIAS_E1), _ALIAS_E2 = nameof(_ALIAS_E2);
		internal const string _NAME_F = nameof(_NAME_F), _ALIAS_F1 = nameof(_ALIAS_F1), _ALIAS_F2 = nameof(_ALIAS_F2);
	}
}

namespace ZenviNia.Structure.Results
{
	/// <summary>Names of the 1D force results.</summary>
	internal static class CommonStrings
	{
		internal const string sAxial = "Axial", sShearY = "ShearY", sShearZ = "ShearZ", sTorsion = "Torsion", sMomentYY = "MomentYY", sMomentZZ = "MomentZZ", sInternalForces = "InternalForces";
	}
}
