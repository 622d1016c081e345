/*
 * Gives StructBaseProperties extra names for its own members: each property reads and writes the
 * member it forwards to, so both names always hold the same value, and each method passes its
 * arguments straight on.
 */
using System.Collections.Generic;
using ZenviNia.Ifc;

namespace ZenviNia.Structure.Props
{
	/// <summary>Other names under which callers reach members of StructBaseProperties.</summary>
	public partial class StructBaseProperties
	{
		public double It { get => TorsionConstant; set => TorsionConstant = value; }
		public double WX { get => SectionModulusX; set => SectionModulusX = value; }
		public double WY { get => SectionModulusY; set => SectionModulusY = value; }
		public double WZ { get => SectionModulusZ; set => SectionModulusZ = value; }
		public double Wplzz { get => PlasticSectionModulusZ; set => PlasticSectionModulusZ = value; }
		public double iy { get => RadiusGyrationY; set => RadiusGyrationY = value; }
		public double iz { get => RadiusGyrationZ; set => RadiusGyrationZ = value; }
		public double ipy { get => PolarRadiusY; set => PolarRadiusY = value; }
		public double ipz { get => PolarRadiusZ; set => PolarRadiusZ = value; }
		/// <summary>
		/// create and FromIfcProfile return exactly what Create returns for the same profile, with
		/// no work of their own.
		/// </summary>
		internal static StructBaseProperties create(IfcProfileDef pd) => Create(pd);
		internal static StructBaseProperties FromIfcProfile(IfcProfileDef pd) => Create(pd);
		/// <summary>
		/// Passes section and scale unchanged to ApplyToRobotSection.
		/// </summary>
		internal void setSectionData(RobotOM.RobotBarSection section, double scale) => ApplyToRobotSection(section, scale);
		/// <summary>Outline measures about the centroid; the base has none.</summary>
		internal virtual SectionOutline computeSecCentroidW() => null;
	}
}
