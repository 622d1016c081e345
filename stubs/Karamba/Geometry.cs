// Stand-in for Karamba (KarambaCommon): the small geometry types Karamba.Geometry, with plain maths.
using System;
using System.Collections.Generic;

namespace Karamba.Geometry
{
    public struct Point3
    {
        public double X, Y, Z;
        public Point3(double x, double y, double z) { X = x; Y = y; Z = z; }
        public static Point3 Zero => new Point3(0, 0, 0);
        public static Point3 operator *(Point3 p, double f) => new Point3(p.X * f, p.Y * f, p.Z * f);
        public static Point3 operator +(Point3 p, Vector3 v) => new Point3(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
        public static Vector3 operator -(Point3 a, Point3 b) => new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public override string ToString() => X + "," + Y + "," + Z;
    }

    public struct Vector3
    {
        public double X, Y, Z;
        public Vector3(double x, double y, double z) { X = x; Y = y; Z = z; }
        public static Vector3 XAxis => new Vector3(1, 0, 0);
        public static Vector3 YAxis => new Vector3(0, 1, 0);
        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
        public bool IsTiny(double tolerance) => Math.Abs(X) <= tolerance && Math.Abs(Y) <= tolerance && Math.Abs(Z) <= tolerance;
        public static Vector3 operator *(Vector3 v, double f) => new Vector3(v.X * f, v.Y * f, v.Z * f);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        internal static double Dot(Vector3 a, Vector3 b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        internal static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        internal Vector3 Unit() { double l = Length; return l > 0 ? this * (1 / l) : this; }
        public override string ToString() => X + "," + Y + "," + Z;
    }

    /// <summary>Plane through Origin; the axes are made unit and orthogonal (YAxis is taken square to XAxis).</summary>
    public struct Plane3
    {
        public Point3 Origin;
        public Vector3 XAxis, YAxis;
        public Plane3(Point3 origin, Vector3 xAxis, Vector3 yAxis)
        {
            Origin = origin;
            XAxis = xAxis.Unit();
            YAxis = (yAxis - XAxis * Vector3.Dot(yAxis, XAxis)).Unit();
        }
    }

    public struct Face3
    {
        public int A, B, C;
        public Face3(int a, int b, int c) { A = a; B = b; C = c; }
    }

    public interface IMesh
    {
        List<Point3> Vertices { get; }
        List<Face3> Faces { get; }
    }

    public class Mesh3 : IMesh
    {
        public List<Point3> Vertices { get; } = new List<Point3>();
        public List<Face3> Faces { get; } = new List<Face3>();
        public Mesh3() { }
        public int AddVertex(double x, double y, double z) { Vertices.Add(new Point3(x, y, z)); return Vertices.Count - 1; }
        public int AddFace(int a, int b, int c) { Faces.Add(new Face3(a, b, c)); return Faces.Count - 1; }
    }
}
