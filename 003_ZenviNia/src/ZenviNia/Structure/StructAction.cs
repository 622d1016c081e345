/*
 * Holds one action as three offsets and three rotations about X, Y and Z. Duplicate returns a new
 * instance built from the same six values.
 */
using Rhino.Commands;
using Rhino.Input;
using System;

namespace ZenviNia.Structure
{
	/// <summary>
	/// Action
	/// </summary>
	public struct StructAction
	{
		public double OffsetX, OffsetY, OffsetZ, RotationX, RotationY, RotationZ;
		/// <summary> Constructor </summary>
		public StructAction(double x, double y, double z, double xx, double yy, double zz)
		{
			this.OffsetX = x;
			this.OffsetY = y;
			this.OffsetZ = z;
			this.RotationX = xx;
			this.RotationY = yy;
			this.RotationZ = zz;
		}

		/// <summary> Duplicate</summary>
		public StructAction Duplicate()
		{
			return new StructAction(OffsetX, OffsetY, OffsetZ, RotationX, RotationY, RotationZ);
		}
	}
}
