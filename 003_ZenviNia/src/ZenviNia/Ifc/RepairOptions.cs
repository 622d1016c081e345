/*
 * Groups settings as mutable properties whose initializers supply the defaults, so a new instance
 * is usable as is and callers may override single values.
 */
namespace ZenviNia.Ifc
{
    public class RepairOptions
	{
		public double DeviationTolerance { get; set; } = 0.005;
		public int CapElementGenerations { get; set; } = 0;
		public bool IFC2x3ShapeRepresentations { get; set; } = true;
		public bool EnforceUniqueIds { get; set; } = true;
		public double BoundingBoxDiagonalThreshold { get; set; } = 0.0;
		public bool SplitDisjointMesh { get; set; } = true;
	}
}
