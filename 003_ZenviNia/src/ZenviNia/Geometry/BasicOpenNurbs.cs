using System;
using System.Globalization;
using Rhino.Geometry;

namespace ZenviNia.Geometry
{
	/// <summary>Vector and plane helpers.</summary>
	internal static class BasicOpenNurbs
	{
		/// <summary>Angle between two vectors, 0 to π.</summary>
		internal static double calcAngleBetweenVectors(Vector3d a, Vector3d b)
		{
			double la = a.Length, lb = b.Length;
			if (la == 0 || lb == 0)
				return 0;
			double c = (a * b) / (la * lb);
			return Math.Acos(Math.Max(-1, Math.Min(1, c)));
		}
		/// <summary>Angle from a to b turning anticlockwise about normal, 0 to 2π.</summary>
		internal static double calcAngleBetweenVectors(Vector3d normal, Vector3d a, Vector3d b)
		{
			double angle = calcAngleBetweenVectors(a, b);
			return Vector3d.CrossProduct(a, b) * normal < 0 ? 2 * Math.PI - angle : angle;
		}
		internal static Point3d calcMidPoint(Point3d a, Point3d b) => new Point3d((a.X + b.X) / 2, (a.Y + b.Y) / 2, (a.Z + b.Z) / 2);
		/// <summary>Reads a vector written as "x,y,z".</summary>
		internal static Vector3d VecFromString(string s)
		{
			string[] parts = s.Trim('(', ')', ' ').Split(',');
			return new Vector3d(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture), double.Parse(parts[2], CultureInfo.InvariantCulture));
		}
		/// <summary>
		/// The plane moved by the transform, kept orthonormal. remainder is what the new plane
		/// cannot carry (scaling, shear) in the plane's own coordinates, or Transform.Unset when
		/// the transform is rigid within tolerance.
		/// </summary>
		internal static Plane TransformPlane(Plane plane, Transform xform, double tolerance, out Transform remainder)
		{
			remainder = Transform.Unset;
			if (!plane.IsValid)
				return plane;
			Point3d o = plane.Origin, px = plane.Origin + plane.XAxis, py = plane.Origin + plane.YAxis;
			o.Transform(xform);
			px.Transform(xform);
			py.Transform(xform);
			Plane result = new Plane(o, px - o, py - o);
			Transform r = Transform.ChangeBasis(Plane.WorldXY, result) * xform * Transform.ChangeBasis(plane, Plane.WorldXY);
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
					if (Math.Abs(r[i, j] - (i == j ? 1 : 0)) > tolerance)
					{
						remainder = r;
						return result;
					}
			return result;
		}
	}
}
