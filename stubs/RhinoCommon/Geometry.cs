// Stand-in for Rhino (RhinoCommon): points, vectors, intervals, planes, transforms, lines, polylines, bounding boxes, unit maths.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino
{
  /// <summary>
  /// Only some of Rhino's unit systems are listed. Rhino's enum has further members, such as Yards
  /// and CustomUnits, which this stub cannot name; RhinoMath.UnitScale would treat them as meters.
  /// </summary>
  public enum UnitSystem { None = 0, Microns = 1, Millimeters = 2, Centimeters = 3, Meters = 4, Kilometers = 5, Microinches = 6, Mils = 7, Inches = 8, Feet = 9, Miles = 10, Decimeters = 14, Unset = 255 }

  public static class RhinoMath
  {
    internal const double UnsetValue = -1.23432101234321e+308;
    internal const double ZeroTolerance = 2.3283064365386963e-10;
    internal const double DefaultAngleTolerance = Math.PI / 180.0;
    public static double ToRadians(double degrees) => degrees * Math.PI / 180.0;
    internal static bool IsValidDouble(double x) => x != UnsetValue && !double.IsInfinity(x) && !double.IsNaN(x);
    internal static double Clamp(double v, double min, double max) => v < min ? min : v > max ? max : v;
    static double Meters(UnitSystem u)
    {
      switch (u)
      {
        case UnitSystem.Microns: return 1e-6; case UnitSystem.Millimeters: return 1e-3; case UnitSystem.Centimeters: return 1e-2;
        case UnitSystem.Decimeters: return 0.1; case UnitSystem.Kilometers: return 1000; case UnitSystem.Microinches: return 2.54e-8;
        case UnitSystem.Mils: return 2.54e-5; case UnitSystem.Inches: return 0.0254; case UnitSystem.Feet: return 0.3048;
        case UnitSystem.Miles: return 1609.344; default: return 1.0;
      }
    }
    /// <summary>Scale from one unit system to another (value in "from" times this = value in "to").</summary>
    public static double UnitScale(UnitSystem from, UnitSystem to) => (from == UnitSystem.None || to == UnitSystem.None) ? 1.0 : Meters(from) / Meters(to);
  }
}

namespace Rhino.Geometry
{
  public struct Point2d
  {
    public double X { get; set; }
    public double Y { get; set; }
    public Point2d(double x, double y) { X = x; Y = y; }
    public Point2d(Point3d p) { X = p.X; Y = p.Y; }
    public static Point2d Unset => new Point2d(RhinoMath.UnsetValue, RhinoMath.UnsetValue);
    public bool IsValid => RhinoMath.IsValidDouble(X) && RhinoMath.IsValidDouble(Y);
    public double DistanceTo(Point2d o) => Math.Sqrt((X - o.X) * (X - o.X) + (Y - o.Y) * (Y - o.Y));
    public static Vector2d operator -(Point2d a, Point2d b) => new Vector2d(a.X - b.X, a.Y - b.Y);
    public static bool operator ==(Point2d a, Point2d b) => a.X == b.X && a.Y == b.Y;
    public static bool operator !=(Point2d a, Point2d b) => !(a == b);
    public override bool Equals(object o) => o is Point2d p && p == this;
    public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 7);
    public override string ToString() => $"{X},{Y}";
  }

  public struct Vector2d
  {
    public double X { get; set; }
    public double Y { get; set; }
    public Vector2d(double x, double y) { X = x; Y = y; }
    public double Length => Math.Sqrt(X * X + Y * Y);
    public static double operator *(Vector2d a, Vector2d b) => a.X * b.X + a.Y * b.Y;
    public override string ToString() => $"{X},{Y}";
  }

  public struct Point3f
  {
    public float X { get; set; }
    public float Y { get; set; }
    public float Z { get; set; }
    public Point3f(float x, float y, float z) { X = x; Y = y; Z = z; }
    public static bool operator ==(Point3f a, Point3f b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
    public static bool operator !=(Point3f a, Point3f b) => !(a == b);
    public override bool Equals(object o) => o is Point3f p && p == this;
    public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 7) ^ (Z.GetHashCode() * 13);
    public override string ToString() => $"{X},{Y},{Z}";
  }

  public struct Vector3f
  {
    public float X { get; set; }
    public float Y { get; set; }
    public float Z { get; set; }
    public Vector3f(float x, float y, float z) { X = x; Y = y; Z = z; }
    public override string ToString() => $"{X},{Y},{Z}";
  }

  public struct Point3d : IEquatable<Point3d>, IComparable<Point3d>
  {
    public double X { get; set; }
    public double Y { get; set; }
    public double Z { get; set; }
    public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
    public Point3d(Vector3d v) { X = v.X; Y = v.Y; Z = v.Z; }
    public Point3d(Point3f p) { X = p.X; Y = p.Y; Z = p.Z; }
    public static Point3d Origin => new Point3d(0, 0, 0);
    public static Point3d Unset => new Point3d(RhinoMath.UnsetValue, RhinoMath.UnsetValue, RhinoMath.UnsetValue);
    public bool IsValid => RhinoMath.IsValidDouble(X) && RhinoMath.IsValidDouble(Y) && RhinoMath.IsValidDouble(Z);
    public double DistanceTo(Point3d o) => Math.Sqrt(DistanceToSquared(o));
    public double DistanceToSquared(Point3d o) { double dx = X - o.X, dy = Y - o.Y, dz = Z - o.Z; return dx * dx + dy * dy + dz * dz; }
    public void Transform(Transform x)
    {
      double w = x.M30 * X + x.M31 * Y + x.M32 * Z + x.M33; if (w == 0) w = 1;
      double nx = (x.M00 * X + x.M01 * Y + x.M02 * Z + x.M03) / w, ny = (x.M10 * X + x.M11 * Y + x.M12 * Z + x.M13) / w, nz = (x.M20 * X + x.M21 * Y + x.M22 * Z + x.M23) / w;
      X = nx; Y = ny; Z = nz;
    }
    public static Point3d operator +(Point3d a, Point3d b) => new Point3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
    public static Point3d operator +(Point3d a, Vector3d b) => new Point3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
    public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
    public static Point3d operator -(Point3d a, Vector3d b) => new Point3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
    public static Point3d operator *(Point3d a, double t) => new Point3d(a.X * t, a.Y * t, a.Z * t);
    public static Point3d operator *(double t, Point3d a) => new Point3d(a.X * t, a.Y * t, a.Z * t);
    public static Point3d operator /(Point3d a, double t) => new Point3d(a.X / t, a.Y / t, a.Z / t);
    public static bool operator ==(Point3d a, Point3d b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
    public static bool operator !=(Point3d a, Point3d b) => !(a == b);
    public static implicit operator Point3d(Point3f p) => new Point3d(p);
    public static explicit operator Vector3d(Point3d p) => new Vector3d(p);
    public static explicit operator Point3f(Point3d p) => new Point3f((float)p.X, (float)p.Y, (float)p.Z);
    public bool Equals(Point3d o) => this == o;
    public override bool Equals(object o) => o is Point3d p && p == this;
    public int CompareTo(Point3d o) { int c = X.CompareTo(o.X); if (c != 0) return c; c = Y.CompareTo(o.Y); return c != 0 ? c : Z.CompareTo(o.Z); }
    public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 7) ^ (Z.GetHashCode() * 13);
    public override string ToString() => string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1},{2}", X, Y, Z);
    internal static Point3d Interpolate(Point3d a, Point3d b, double t) => new Point3d(a.X + (b.X - a.X) * t, a.Y + (b.Y - a.Y) * t, a.Z + (b.Z - a.Z) * t);
  }

  public struct Vector3d : IEquatable<Vector3d>
  {
    public double X { get; set; }
    public double Y { get; set; }
    public double Z { get; set; }
    public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
    public Vector3d(Vector3d v) { X = v.X; Y = v.Y; Z = v.Z; }
    public Vector3d(Point3d p) { X = p.X; Y = p.Y; Z = p.Z; }
    public static Vector3d Zero => new Vector3d(0, 0, 0);
    public static Vector3d XAxis => new Vector3d(1, 0, 0);
    public static Vector3d YAxis => new Vector3d(0, 1, 0);
    public static Vector3d ZAxis => new Vector3d(0, 0, 1);
    public static Vector3d Unset => new Vector3d(RhinoMath.UnsetValue, RhinoMath.UnsetValue, RhinoMath.UnsetValue);
    public bool IsValid => RhinoMath.IsValidDouble(X) && RhinoMath.IsValidDouble(Y) && RhinoMath.IsValidDouble(Z);
    public bool IsZero => X == 0 && Y == 0 && Z == 0;
    public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
    internal double this[int i] { get => i == 0 ? X : i == 1 ? Y : Z; set { if (i == 0) X = value; else if (i == 1) Y = value; else Z = value; } }
    public bool IsTiny(double tol) => Math.Abs(X) <= tol && Math.Abs(Y) <= tol && Math.Abs(Z) <= tol;
    internal bool IsTiny() => IsTiny(RhinoMath.ZeroTolerance);
    public bool Unitize() { double l = Length; if (l <= 0 || !IsValid) return false; X /= l; Y /= l; Z /= l; return true; }
    public void Reverse() { X = -X; Y = -Y; Z = -Z; }
    public void Transform(Transform x)
    {
      double nx = x.M00 * X + x.M01 * Y + x.M02 * Z, ny = x.M10 * X + x.M11 * Y + x.M12 * Z, nz = x.M20 * X + x.M21 * Y + x.M22 * Z;
      X = nx; Y = ny; Z = nz;
    }
    public bool Rotate(double angleRadians, Vector3d axis)
    {
      var t = Geometry.Transform.Rotation(angleRadians, axis, Point3d.Origin); if (!t.IsValid) return false; Transform(t); return true;
    }
    /// <summary>1 parallel, -1 antiparallel, 0 not parallel (angle tolerance in radians).</summary>
    public int IsParallelTo(Vector3d o, double angleTolerance)
    {
      double l = Length * o.Length; if (l <= 0) return 0;
      double c = (this * o) / l, ct = Math.Cos(angleTolerance);
      return c >= ct ? 1 : c <= -ct ? -1 : 0;
    }
    public int IsParallelTo(Vector3d o) => IsParallelTo(o, RhinoMath.DefaultAngleTolerance);
    public bool IsPerpendicularTo(Vector3d o, double angleTolerance)
    {
      double l = Length * o.Length; if (l <= 0) return false;
      return Math.Abs((this * o) / l) <= Math.Sin(angleTolerance);
    }
    public bool IsPerpendicularTo(Vector3d o) => IsPerpendicularTo(o, RhinoMath.DefaultAngleTolerance);
    /// <summary>Sets this to a vector perpendicular to v.</summary>
    internal bool PerpendicularTo(Vector3d v)
    {
      double ax = Math.Abs(v.X), ay = Math.Abs(v.Y), az = Math.Abs(v.Z); int i, j, k; double a, b;
      if (ay > ax) { if (az > ay) { i = 2; j = 1; k = 0; a = v.Z; b = -v.Y; } else if (az >= ax) { i = 1; j = 2; k = 0; a = v.Y; b = -v.Z; } else { i = 1; j = 0; k = 2; a = v.Y; b = -v.X; } }
      else if (az > ax) { i = 2; j = 0; k = 1; a = v.Z; b = -v.X; }
      else if (az > ay) { i = 0; j = 2; k = 1; a = v.X; b = -v.Z; }
      else { i = 0; j = 1; k = 2; a = v.X; b = -v.Y; }
      this[i] = b; this[j] = a; this[k] = 0; return a != 0;
    }
    public static Vector3d CrossProduct(Vector3d a, Vector3d b) => new Vector3d(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
    public static double Multiply(Vector3d a, Vector3d b) => a * b;
    public static double VectorAngle(Vector3d a, Vector3d b)
    {
      double l = a.Length * b.Length; if (l <= 0) return RhinoMath.UnsetValue;
      return Math.Acos(RhinoMath.Clamp((a * b) / l, -1, 1));
    }
    public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
    public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
    public static Vector3d operator -(Vector3d a) => new Vector3d(-a.X, -a.Y, -a.Z);
    public static Vector3d operator *(Vector3d a, double t) => new Vector3d(a.X * t, a.Y * t, a.Z * t);
    public static Vector3d operator *(double t, Vector3d a) => new Vector3d(a.X * t, a.Y * t, a.Z * t);
    public static double operator *(Vector3d a, Vector3d b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;
    public static Vector3d operator /(Vector3d a, double t) => new Vector3d(a.X / t, a.Y / t, a.Z / t);
    public static bool operator ==(Vector3d a, Vector3d b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
    public static bool operator !=(Vector3d a, Vector3d b) => !(a == b);
    public static explicit operator Vector3f(Vector3d v) => new Vector3f((float)v.X, (float)v.Y, (float)v.Z);
    public bool Equals(Vector3d o) => this == o;
    public override bool Equals(object o) => o is Vector3d v && v == this;
    public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 7) ^ (Z.GetHashCode() * 13);
    public override string ToString() => string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1},{2}", X, Y, Z);
  }

  public struct Interval : IEquatable<Interval>
  {
    public double T0 { get; set; }
    public double T1 { get; set; }
    public Interval(double t0, double t1) { T0 = t0; T1 = t1; }
    public static Interval Unset => new Interval(RhinoMath.UnsetValue, RhinoMath.UnsetValue);
    public double Min => Math.Min(T0, T1);
    public double Max => Math.Max(T0, T1);
    public double Mid => 0.5 * (T0 + T1);
    public double Length => T1 - T0;
    internal bool IsValid => RhinoMath.IsValidDouble(T0) && RhinoMath.IsValidDouble(T1);
    public double ParameterAt(double n) => T0 + n * (T1 - T0);
    internal double NormalizedParameterAt(double t) => T1 == T0 ? 0 : (t - T0) / (T1 - T0);
    internal void Grow(double t) { if (t < Min) { if (T0 <= T1) T0 = t; else T1 = t; } else if (t > Max) { if (T0 <= T1) T1 = t; else T0 = t; } }
    public static bool operator ==(Interval a, Interval b) => a.T0 == b.T0 && a.T1 == b.T1;
    public static bool operator !=(Interval a, Interval b) => !(a == b);
    public bool Equals(Interval o) => this == o;
    public override bool Equals(object o) => o is Interval i && i == this;
    public override int GetHashCode() => T0.GetHashCode() ^ (T1.GetHashCode() * 7);
    public override string ToString() => string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1}", T0, T1);
  }

  public enum PlaneFitResult { Failure = -1, Success = 0, Inconclusive = 1 }

  public struct Plane : IEquatable<Plane>
  {
    Point3d _o; Vector3d _x, _y, _z;
    public Point3d Origin { get => _o; set => _o = value; }
    public double OriginZ { get => _o.Z; set => _o.Z = value; }
    public Vector3d XAxis { get => _x; set => _x = value; }
    public Vector3d YAxis { get => _y; set => _y = value; }
    public Vector3d ZAxis { get => _z; set => _z = value; }
    public Vector3d Normal => _z;
    public Plane(Plane o) { _o = o._o; _x = o._x; _y = o._y; _z = o._z; }
    public Plane(Point3d origin, Vector3d normal)
    {
      _o = origin; _z = normal; _z.Unitize(); _x = new Vector3d(); _x.PerpendicularTo(_z); _x.Unitize(); _y = Vector3d.CrossProduct(_z, _x); _y.Unitize();
    }
    public Plane(Point3d origin, Vector3d xDirection, Vector3d yDirection)
    {
      _o = origin; _x = xDirection; _x.Unitize(); _y = yDirection - (yDirection * _x) * _x; _y.Unitize(); _z = Vector3d.CrossProduct(_x, _y); _z.Unitize();
    }
    public Plane(Point3d origin, Point3d xPoint, Point3d yPoint) : this(origin, xPoint - origin, yPoint - origin) { }
    public static Plane WorldXY => new Plane { _o = Point3d.Origin, _x = Vector3d.XAxis, _y = Vector3d.YAxis, _z = Vector3d.ZAxis };
    public static Plane WorldYZ => new Plane { _o = Point3d.Origin, _x = Vector3d.YAxis, _y = Vector3d.ZAxis, _z = Vector3d.XAxis };
    public static Plane Unset => new Plane { _o = Point3d.Unset, _x = Vector3d.Unset, _y = Vector3d.Unset, _z = Vector3d.Unset };
    public bool IsValid => _o.IsValid && _x.IsValid && _y.IsValid && _z.IsValid && Math.Abs(_x.Length - 1) < 1e-6 && Math.Abs(_y.Length - 1) < 1e-6 && Math.Abs(_x * _y) < 1e-6;
    public Point3d PointAt(double u, double v) => _o + u * _x + v * _y;
    public Point3d PointAt(double u, double v, double w) => _o + u * _x + v * _y + w * _z;
    public bool ClosestParameter(Point3d p, out double s, out double t) { var d = p - _o; s = d * _x; t = d * _y; return true; }
    public Point3d ClosestPoint(Point3d p) { ClosestParameter(p, out double s, out double t); return PointAt(s, t); }
    public double DistanceTo(Point3d p) => (p - _o) * _z;
    public bool RemapToPlaneSpace(Point3d p, out Point3d planeCoords) { var d = p - _o; planeCoords = new Point3d(d * _x, d * _y, d * _z); return true; }
    public void Flip() { var t = _x; _x = _y; _y = t; _z = -_z; }
    public bool Rotate(double angle, Vector3d axis) => Transform(Geometry.Transform.Rotation(angle, axis, _o));
    public bool Rotate(double angle, Vector3d axis, Point3d center) => Transform(Geometry.Transform.Rotation(angle, axis, center));
    public bool Transform(Transform x)
    {
      if (!x.IsValid) return false;
      var px = _o + _x; var py = _o + _y; var o = _o; o.Transform(x); px.Transform(x); py.Transform(x);
      var nx = px - o; var ny = py - o; if (nx.IsTiny() || ny.IsTiny()) return false;
      this = new Plane(o, nx, ny); return true;
    }
    public static PlaneFitResult FitPlaneToPoints(IEnumerable<Point3d> points, out Plane plane)
    {
      plane = Unset; var pts = points?.ToList() ?? new List<Point3d>(); if (pts.Count < 2) return PlaneFitResult.Failure;
      var c = new Point3d(pts.Average(p => p.X), pts.Average(p => p.Y), pts.Average(p => p.Z));
      var m = new double[3, 3];
      foreach (var p in pts) { var d = p - c; for (int i = 0; i < 3; i++) for (int j = 0; j < 3; j++) m[i, j] += d[i] * d[j]; }
      Jacobi(m, out double[] ev, out Vector3d[] vecs);
      int imin = 0; for (int i = 1; i < 3; i++) if (ev[i] < ev[imin]) imin = i;
      int imax = imin == 0 ? 1 : 0; for (int i = 0; i < 3; i++) if (i != imin && ev[i] > ev[imax]) imax = i;
      var n = vecs[imin]; if (n.IsTiny()) return PlaneFitResult.Failure;
      var xd = vecs[imax]; plane = new Plane(c, xd, Vector3d.CrossProduct(n, xd));
      if (plane.ZAxis * n < 0) plane = new Plane(c, xd, -Vector3d.CrossProduct(n, xd));
      return PlaneFitResult.Success;
    }
    static void Jacobi(double[,] a, out double[] ev, out Vector3d[] vecs)
    {
      var v = new double[3, 3]; for (int i = 0; i < 3; i++) v[i, i] = 1;
      for (int sweep = 0; sweep < 50; sweep++)
      {
        double off = Math.Abs(a[0, 1]) + Math.Abs(a[0, 2]) + Math.Abs(a[1, 2]); if (off < 1e-15) break;
        for (int p = 0; p < 2; p++) for (int q = p + 1; q < 3; q++)
          {
            if (Math.Abs(a[p, q]) < 1e-300) continue;
            double th = 0.5 * Math.Atan2(2 * a[p, q], a[q, q] - a[p, p]), c = Math.Cos(th), s = Math.Sin(th);
            for (int k = 0; k < 3; k++) { double akp = a[k, p], akq = a[k, q]; a[k, p] = c * akp - s * akq; a[k, q] = s * akp + c * akq; }
            for (int k = 0; k < 3; k++) { double apk = a[p, k], aqk = a[q, k]; a[p, k] = c * apk - s * aqk; a[q, k] = s * apk + c * aqk; }
            for (int k = 0; k < 3; k++) { double vkp = v[k, p], vkq = v[k, q]; v[k, p] = c * vkp - s * vkq; v[k, q] = s * vkp + c * vkq; }
          }
      }
      ev = new[] { a[0, 0], a[1, 1], a[2, 2] };
      vecs = new Vector3d[3]; for (int i = 0; i < 3; i++) { vecs[i] = new Vector3d(v[0, i], v[1, i], v[2, i]); vecs[i].Unitize(); }
    }
    public static bool operator ==(Plane a, Plane b) => a._o == b._o && a._x == b._x && a._y == b._y && a._z == b._z;
    public static bool operator !=(Plane a, Plane b) => !(a == b);
    public bool Equals(Plane o) => this == o;
    public override bool Equals(object o) => o is Plane p && p == this;
    public override int GetHashCode() => _o.GetHashCode() ^ _z.GetHashCode();
    public override string ToString() => $"Origin={_o} XAxis={_x}, YAxis={_y}, ZAxis={_z}";
  }

  public struct Transform : IEquatable<Transform>
  {
    public double M00, M01, M02, M03, M10, M11, M12, M13, M20, M21, M22, M23, M30, M31, M32, M33;
    public Transform(double diagonal) : this() { M00 = M11 = M22 = diagonal; M33 = 1; }
    public static Transform Identity => new Transform(1.0);
    public static Transform Unset { get { var t = new Transform(); for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) t[i, j] = RhinoMath.UnsetValue; return t; } }
    public bool IsValid { get { for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) if (!RhinoMath.IsValidDouble(this[i, j])) return false; return true; } }
    public double this[int r, int c]
    {
      get { switch (r * 4 + c) { case 0: return M00; case 1: return M01; case 2: return M02; case 3: return M03; case 4: return M10; case 5: return M11; case 6: return M12; case 7: return M13; case 8: return M20; case 9: return M21; case 10: return M22; case 11: return M23; case 12: return M30; case 13: return M31; case 14: return M32; case 15: return M33; } throw new IndexOutOfRangeException(); }
      set { switch (r * 4 + c) { case 0: M00 = value; break; case 1: M01 = value; break; case 2: M02 = value; break; case 3: M03 = value; break; case 4: M10 = value; break; case 5: M11 = value; break; case 6: M12 = value; break; case 7: M13 = value; break; case 8: M20 = value; break; case 9: M21 = value; break; case 10: M22 = value; break; case 11: M23 = value; break; case 12: M30 = value; break; case 13: M31 = value; break; case 14: M32 = value; break; case 15: M33 = value; break; default: throw new IndexOutOfRangeException(); } }
    }
    public static Transform Translation(Vector3d m) { var t = Identity; t.M03 = m.X; t.M13 = m.Y; t.M23 = m.Z; return t; }
    public static Transform Translation(double dx, double dy, double dz) => Translation(new Vector3d(dx, dy, dz));
    public static Transform Scale(Point3d anchor, double s) => Scale(new Plane(anchor, Vector3d.XAxis, Vector3d.YAxis), s, s, s);
    public static Transform Scale(Plane plane, double xs, double ys, double zs)
    {
      // T = P * diag * P^-1 where P maps world to plane axes.
      var toWorld = ChangeBasis(plane, Plane.WorldXY); var toPlane = ChangeBasis(Plane.WorldXY, plane);
      var d = Identity; d.M00 = xs; d.M11 = ys; d.M22 = zs; return toWorld * d * toPlane;
    }
    public static Transform Rotation(double angle, Vector3d axis, Point3d center) => Rotation(Math.Sin(angle), Math.Cos(angle), axis, center);
    internal static Transform Rotation(double sin, double cos, Vector3d axis, Point3d c)
    {
      var a = axis; if (!a.Unitize()) return Identity;
      double x = a.X, y = a.Y, z = a.Z, t = 1 - cos; var r = Identity;
      r.M00 = t * x * x + cos; r.M01 = t * x * y - sin * z; r.M02 = t * x * z + sin * y;
      r.M10 = t * x * y + sin * z; r.M11 = t * y * y + cos; r.M12 = t * y * z - sin * x;
      r.M20 = t * x * z - sin * y; r.M21 = t * y * z + sin * x; r.M22 = t * z * z + cos;
      r.M03 = c.X - (r.M00 * c.X + r.M01 * c.Y + r.M02 * c.Z); r.M13 = c.Y - (r.M10 * c.X + r.M11 * c.Y + r.M12 * c.Z); r.M23 = c.Z - (r.M20 * c.X + r.M21 * c.Y + r.M22 * c.Z);
      return r;
    }
    public static Transform Rotation(Vector3d startDirection, Vector3d endDirection, Point3d center)
    {
      var a = startDirection; var b = endDirection; if (!a.Unitize() || !b.Unitize()) return Identity;
      var axis = Vector3d.CrossProduct(a, b); double s = axis.Length, c = a * b;
      if (s < 1e-12) { if (c > 0) return Identity; axis.PerpendicularTo(a); return Rotation(0, -1, axis, center); }
      return Rotation(s, c, axis, center);
    }
    /// <summary>Maps coordinates relative to plane0 to coordinates relative to plane1.</summary>
    public static Transform ChangeBasis(Plane plane0, Plane plane1)
    {
      var r = Identity; var d = plane0.Origin - plane1.Origin;
      var a = new[] { plane0.XAxis, plane0.YAxis, plane0.ZAxis }; var b = new[] { plane1.XAxis, plane1.YAxis, plane1.ZAxis };
      for (int i = 0; i < 3; i++) { for (int j = 0; j < 3; j++) r[i, j] = b[i] * a[j]; r[i, 3] = b[i] * d; }
      return r;
    }
    public static Transform PlaneToPlane(Plane plane0, Plane plane1) => ChangeBasis(plane1, Plane.WorldXY) * ChangeBasis(Plane.WorldXY, plane0);
    public static Transform PlanarProjection(Plane plane)
    {
      var r = Identity; var x = plane.XAxis; var y = plane.YAxis; var o = new Vector3d(plane.Origin);
      for (int i = 0; i < 3; i++) for (int j = 0; j < 3; j++) r[i, j] = x[i] * x[j] + y[i] * y[j];
      for (int i = 0; i < 3; i++) r[i, 3] = o[i] - (r[i, 0] * o.X + r[i, 1] * o.Y + r[i, 2] * o.Z);
      return r;
    }
    public static Transform operator *(Transform a, Transform b)
    {
      var r = new Transform();
      for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) { double s = 0; for (int k = 0; k < 4; k++) s += a[i, k] * b[k, j]; r[i, j] = s; }
      return r;
    }
    public static Point3d operator *(Transform t, Point3d p) { p.Transform(t); return p; }
    public bool TryGetInverse(out Transform inverse)
    {
      var a = new double[4, 8]; for (int i = 0; i < 4; i++) { for (int j = 0; j < 4; j++) a[i, j] = this[i, j]; a[i, 4 + i] = 1; }
      inverse = Unset;
      for (int c = 0; c < 4; c++)
      {
        int p = c; for (int r = c + 1; r < 4; r++) if (Math.Abs(a[r, c]) > Math.Abs(a[p, c])) p = r;
        if (Math.Abs(a[p, c]) < 1e-14) return false;
        for (int k = 0; k < 8; k++) { double t = a[c, k]; a[c, k] = a[p, k]; a[p, k] = t; }
        double d = a[c, c]; for (int k = 0; k < 8; k++) a[c, k] /= d;
        for (int r = 0; r < 4; r++) if (r != c) { double f = a[r, c]; for (int k = 0; k < 8; k++) a[r, k] -= f * a[c, k]; }
      }
      inverse = new Transform(); for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) inverse[i, j] = a[i, 4 + j];
      return true;
    }
    public static bool operator ==(Transform a, Transform b) { for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) if (a[i, j] != b[i, j]) return false; return true; }
    public static bool operator !=(Transform a, Transform b) => !(a == b);
    public bool Equals(Transform o) => this == o;
    public override bool Equals(object o) => o is Transform t && t == this;
    public override int GetHashCode() => M00.GetHashCode() ^ M03.GetHashCode() ^ M13.GetHashCode() ^ M23.GetHashCode();
  }

  public struct Line : IEquatable<Line>
  {
    Point3d _from, _to;
    public Line(Point3d from, Point3d to) { _from = from; _to = to; }
    public Line(Point3d start, Vector3d span) { _from = start; _to = start + span; }
    public Line(double x0, double y0, double z0, double x1, double y1, double z1) { _from = new Point3d(x0, y0, z0); _to = new Point3d(x1, y1, z1); }
    public static Line Unset => new Line(Point3d.Unset, Point3d.Unset);
    public Point3d From { get => _from; set => _from = value; }
    public Point3d To { get => _to; set => _to = value; }
    public double FromX { get => _from.X; set => _from.X = value; }
    public double FromY { get => _from.Y; set => _from.Y = value; }
    public double FromZ { get => _from.Z; set => _from.Z = value; }
    public double ToX { get => _to.X; set => _to.X = value; }
    public double ToY { get => _to.Y; set => _to.Y = value; }
    public double ToZ { get => _to.Z; set => _to.Z = value; }
    public bool IsValid => _from.IsValid && _to.IsValid && _from != _to;
    public double Length { get => _from.DistanceTo(_to); set { var d = UnitTangent; _to = _from + d * value; } }
    public Vector3d Direction => _to - _from;
    public Vector3d UnitTangent { get { var d = Direction; d.Unitize(); return d; } }
    public Point3d PointAt(double t) => Point3d.Interpolate(_from, _to, t);
    public double ClosestParameter(Point3d p) { var d = Direction; double l2 = d * d; return l2 <= 0 ? 0 : ((p - _from) * d) / l2; }
    public Point3d ClosestPoint(Point3d p, bool limitToFiniteSegment)
    {
      double t = ClosestParameter(p); if (limitToFiniteSegment) t = RhinoMath.Clamp(t, 0, 1); return PointAt(t);
    }
    public double DistanceTo(Point3d p, bool limitToFiniteSegment) => p.DistanceTo(ClosestPoint(p, limitToFiniteSegment));
    public void Flip() { var t = _from; _from = _to; _to = t; }
    internal bool Extend(double startLength, double endLength) { var d = UnitTangent; if (d.IsZero) return false; _from -= d * startLength; _to += d * endLength; return true; }
    public bool Transform(Transform x) { _from.Transform(x); _to.Transform(x); return true; }
    public static bool operator ==(Line a, Line b) => a._from == b._from && a._to == b._to;
    public static bool operator !=(Line a, Line b) => !(a == b);
    public bool Equals(Line o) => this == o;
    public override bool Equals(object o) => o is Line l && l == this;
    public override int GetHashCode() => _from.GetHashCode() ^ (_to.GetHashCode() * 3);
    public override string ToString() => $"{_from},{_to}";
  }

  public struct BoundingBox
  {
    Point3d _min, _max;
    public BoundingBox(Point3d min, Point3d max) { _min = min; _max = max; }
    public BoundingBox(IEnumerable<Point3d> points) : this(points, Rhino.Geometry.Transform.Identity) { }
    public BoundingBox(IEnumerable<Point3d> points, Transform xform)
    {
      _min = Point3d.Unset; _max = Point3d.Unset; bool first = true;
      foreach (var q in points) { var p = q; p.Transform(xform); if (first) { _min = p; _max = p; first = false; } else Union(p); }
    }
    public static BoundingBox Empty => new BoundingBox(new Point3d(1, 0, 0), new Point3d(-1, 0, 0));
    public static BoundingBox Unset => new BoundingBox(Point3d.Unset, Point3d.Unset);
    public Point3d Min { get => _min; set => _min = value; }
    public Point3d Max { get => _max; set => _max = value; }
    public bool IsValid => _min.IsValid && _max.IsValid && _min.X <= _max.X && _min.Y <= _max.Y && _min.Z <= _max.Z;
    public Point3d Center => 0.5 * (_min + _max);
    public Vector3d Diagonal => _max - _min;
    public void Inflate(double amount) => Inflate(amount, amount, amount);
    public void Inflate(double x, double y, double z) { if (!IsValid) return; _min -= new Vector3d(x, y, z); _max += new Vector3d(x, y, z); }
    public bool MakeValid()
    {
      if (!_min.IsValid || !_max.IsValid) return false;
      var a = new Point3d(Math.Min(_min.X, _max.X), Math.Min(_min.Y, _max.Y), Math.Min(_min.Z, _max.Z));
      var b = new Point3d(Math.Max(_min.X, _max.X), Math.Max(_min.Y, _max.Y), Math.Max(_min.Z, _max.Z)); _min = a; _max = b; return true;
    }
    public void Union(Point3d p)
    {
      if (!IsValid) { _min = p; _max = p; return; }
      _min = new Point3d(Math.Min(_min.X, p.X), Math.Min(_min.Y, p.Y), Math.Min(_min.Z, p.Z)); _max = new Point3d(Math.Max(_max.X, p.X), Math.Max(_max.Y, p.Y), Math.Max(_max.Z, p.Z));
    }
    public void Union(BoundingBox b) { if (!b.IsValid) return; if (!IsValid) { this = b; return; } Union(b._min); Union(b._max); }
    internal Point3d[] GetCorners() => new[] { new Point3d(_min.X, _min.Y, _min.Z), new Point3d(_max.X, _min.Y, _min.Z), new Point3d(_max.X, _max.Y, _min.Z), new Point3d(_min.X, _max.Y, _min.Z),
      new Point3d(_min.X, _min.Y, _max.Z), new Point3d(_max.X, _min.Y, _max.Z), new Point3d(_max.X, _max.Y, _max.Z), new Point3d(_min.X, _max.Y, _max.Z) };
    public override string ToString() => $"{_min} - {_max}";
  }

  public class Polyline : Rhino.Collections.Point3dList
  {
    public Polyline() { }
    public Polyline(int capacity) : base(capacity) { }
    public Polyline(IEnumerable<Point3d> points) : base(points) { }
    public bool IsClosed => Count > 2 && this[0].DistanceTo(this[Count - 1]) <= RhinoMath.ZeroTolerance;
    public int SegmentCount => Math.Max(0, Count - 1);
    public double Length { get { double l = 0; for (int i = 1; i < Count; i++) l += this[i - 1].DistanceTo(this[i]); return l; } }
    internal Line SegmentAt(int i) => new Line(this[i], this[i + 1]);
    internal Line[] GetSegments() { var r = new Line[SegmentCount]; for (int i = 0; i < r.Length; i++) r[i] = SegmentAt(i); return r; }
    public Point3d PointAt(double t)
    {
      if (Count == 0) return Point3d.Unset; if (Count == 1) return this[0];
      int i = (int)Math.Floor(t); if (i < 0) i = 0; if (i > Count - 2) i = Count - 2; return Point3d.Interpolate(this[i], this[i + 1], t - i);
    }
    public double ClosestParameter(Point3d p)
    {
      if (Count == 1) return 0; double best = double.MaxValue, bt = 0;
      for (int i = 0; i < Count - 1; i++) { var l = new Line(this[i], this[i + 1]); double t = RhinoMath.Clamp(l.ClosestParameter(p), 0, 1); double d = l.PointAt(t).DistanceToSquared(p); if (d < best) { best = d; bt = i + t; } }
      return bt;
    }
    public Point3d ClosestPoint(Point3d p) => PointAt(ClosestParameter(p));
    public Point3d CenterPoint()
    {
      if (Count == 0) return Point3d.Unset; int n = IsClosed ? Count - 1 : Count; var c = Point3d.Origin; for (int i = 0; i < n; i++) c += this[i]; return c / n;
    }
    public BoundingBox BoundingBox => new BoundingBox(this);
    public bool Transform(Transform x) { for (int i = 0; i < Count; i++) { var p = this[i]; p.Transform(x); this[i] = p; } return true; }
    internal NurbsCurve ToNurbsCurve() => Count < 2 ? null : NurbsCurve.Create(false, 1, this);
  }
}
