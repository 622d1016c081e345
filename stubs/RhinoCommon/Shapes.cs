// Stand-in for Rhino (RhinoCommon): circles, arcs, spheres, cylinders, ellipses, and Rhino.Collections lists.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.Geometry
{
  public struct Circle
  {
    Plane _plane; double _r;
    public Circle(double radius) : this(Plane.WorldXY, radius) { }
    public Circle(Plane plane, double radius) { _plane = plane; _r = radius; }
    public Circle(Arc arc) { _plane = arc.Plane; _r = arc.Radius; }
    public Circle(Point3d a, Point3d b, Point3d c)
    {
      _plane = Plane.Unset; _r = RhinoMath.UnsetValue;
      var ab = b - a; var ac = c - a; var n = Vector3d.CrossProduct(ab, ac); double n2 = n * n; if (n2 < 1e-24) return;
      var cen = a + (Vector3d.CrossProduct(n, ab) * (ac * ac) + Vector3d.CrossProduct(ac, n) * (ab * ab)) / (2 * n2);
      _plane = new Plane(cen, a - cen, Vector3d.CrossProduct(n, a - cen)); _r = cen.DistanceTo(a);
    }
    public static Circle Unset => new Circle(Plane.Unset, RhinoMath.UnsetValue);
    public Plane Plane { get => _plane; set => _plane = value; }
    public double Radius { get => _r; set => _r = value; }
    public Point3d Center { get => _plane.Origin; set => _plane.Origin = value; }
    public bool IsValid => _plane.IsValid && RhinoMath.IsValidDouble(_r) && _r > 0;
    public Point3d PointAt(double t) => _plane.PointAt(_r * Math.Cos(t), _r * Math.Sin(t));
    public Vector3d TangentAt(double t) { var v = -Math.Sin(t) * _plane.XAxis + Math.Cos(t) * _plane.YAxis; v.Unitize(); return v; }
    public bool ClosestParameter(Point3d p, out double t)
    {
      _plane.ClosestParameter(p, out double u, out double v); t = (u == 0 && v == 0) ? 0 : Math.Atan2(v, u); if (t < 0) t += 2 * Math.PI; return true;
    }
    internal bool Transform(Transform x) { var p = PointAt(0); p.Transform(x); if (!_plane.Transform(x)) return false; _r = _plane.Origin.DistanceTo(p); return true; }
    public void Reverse() { _plane.YAxis = -_plane.YAxis; _plane.ZAxis = -_plane.ZAxis; }
    internal NurbsCurve ToNurbsCurve() => IsValid ? new Arc(this, 2 * Math.PI).ToNurbsCurve() : null;
  }

  public struct Arc
  {
    Plane _plane; double _r; Interval _ang;
    public Arc(Circle circle, double angleRadians) : this(circle, new Interval(0, angleRadians)) { }
    public Arc(Circle circle, Interval angleIntervalRadians) { _plane = circle.Plane; _r = circle.Radius; _ang = angleIntervalRadians; }
    public Arc(Plane plane, double radius, double angleRadians) { _plane = plane; _r = radius; _ang = new Interval(0, angleRadians); }
    public Arc(Point3d startPoint, Point3d pointOnInterior, Point3d endPoint)
    {
      var c = new Circle(startPoint, pointOnInterior, endPoint); _plane = c.Plane; _r = c.Radius; _ang = Interval.Unset;
      if (!c.IsValid) return;
      c.ClosestParameter(endPoint, out double te); _ang = new Interval(0, te);
    }
    public Arc(Point3d pA, Vector3d tangentA, Point3d pB)
    {
      _plane = Plane.Unset; _r = RhinoMath.UnsetValue; _ang = Interval.Unset;
      var t = tangentA; if (!t.Unitize()) return; var chord = pB - pA; var n = Vector3d.CrossProduct(t, chord); if (n.IsTiny(1e-12)) return;
      var toC = Vector3d.CrossProduct(n, t); toC.Unitize(); double r = (chord * chord) / (2 * (chord * toC)); var cen = pA + toC * r;
      _r = Math.Abs(r); var x = pA - cen; _plane = new Plane(cen, x, t);
      new Circle(_plane, _r).ClosestParameter(pB, out double te); _ang = new Interval(0, te);
    }
    public static Arc Unset => new Arc { _plane = Plane.Unset, _r = RhinoMath.UnsetValue, _ang = Interval.Unset };
    public Plane Plane { get => _plane; set => _plane = value; }
    public double Radius { get => _r; set => _r = value; }
    public Point3d Center { get => _plane.Origin; set => _plane.Origin = value; }
    public Interval AngleDomain { get => _ang; set => _ang = value; }
    public double StartAngle { get => _ang.T0; set => _ang.T0 = value; }
    public double EndAngle { get => _ang.T1; set => _ang.T1 = value; }
    public double Angle { get => _ang.Length; set => _ang.T1 = _ang.T0 + value; }
    public bool IsValid => _plane.IsValid && RhinoMath.IsValidDouble(_r) && _r > 0 && _ang.IsValid && _ang.Length > 0 && _ang.Length <= 2 * Math.PI + 1e-12;
    public bool IsCircle => Math.Abs(Angle - 2 * Math.PI) <= RhinoMath.ZeroTolerance;
    public double Length => Math.Abs(Angle * _r);
    public Point3d StartPoint => PointAt(_ang.T0);
    public Point3d MidPoint => PointAt(_ang.Mid);
    public Point3d EndPoint => PointAt(_ang.T1);
    public Point3d PointAt(double t) => _plane.PointAt(_r * Math.Cos(t), _r * Math.Sin(t));
    public Vector3d TangentAt(double t) { var v = -Math.Sin(t) * _plane.XAxis + Math.Cos(t) * _plane.YAxis; v.Unitize(); return v; }
    internal double ClosestParameter(Point3d p)
    {
      new Circle(_plane, _r).ClosestParameter(p, out double t);
      while (t < _ang.T0) t += 2 * Math.PI; while (t > _ang.T0 + 2 * Math.PI) t -= 2 * Math.PI;
      if (t <= _ang.T1) return t;
      return PointAt(_ang.T0).DistanceTo(p) <= PointAt(_ang.T1).DistanceTo(p) ? _ang.T0 : _ang.T1;
    }
    public Point3d ClosestPoint(Point3d p) => PointAt(ClosestParameter(p));
    /// <summary>
    /// The box is built from 65 evenly spaced sample points, so it can fall slightly short of an
    /// extreme that lies between samples, unlike in Rhino, which gives the arc's exact box.
    /// </summary>
    public BoundingBox BoundingBox() { var a = this; return new BoundingBox(Enumerable.Range(0, 65).Select(i => a.PointAt(a._ang.ParameterAt(i / 64.0)))); }
    public bool Transform(Transform x)
    {
      var s = StartPoint; var m = MidPoint; var e = EndPoint; s.Transform(x); m.Transform(x); e.Transform(x);
      if (IsCircle) { var c = new Circle(_plane, _r); if (!c.Transform(x)) return false; _plane = c.Plane; _r = c.Radius; return true; }
      var a = new Arc(s, m, e); if (!a.IsValid) return false; this = a; return true;
    }
    public void Reverse() { var s = _ang; _plane.YAxis = -_plane.YAxis; _plane.ZAxis = -_plane.ZAxis; _ang = new Interval(-s.T1, -s.T0); }
    internal NurbsCurve ToNurbsCurve()
    {
      if (!IsValid) return null;
      int n = (int)Math.Ceiling(Math.Abs(Angle) / (Math.PI / 2) - 1e-9); if (n < 1) n = 1; double d = Angle / n, w = Math.Cos(d / 2);
      var nc = new NurbsCurve(3, true, 3, 2 * n + 1);
      for (int i = 0; i < n; i++)
      {
        double a0 = StartAngle + i * d; nc.Points.SetPoint(2 * i, PointAt(a0), 1);
        var mid = _plane.PointAt(_r / w * Math.Cos(a0 + d / 2), _r / w * Math.Sin(a0 + d / 2)); nc.Points.SetPoint(2 * i + 1, mid, w);
      }
      nc.Points.SetPoint(2 * n, EndPoint, 1);
      for (int i = 0; i <= n; i++) { double k = StartAngle + i * d; nc.Knots[2 * i] = k; nc.Knots[2 * i + 1] = k; }
      return nc;
    }
  }

  /// <summary>
  /// This stub keeps only the centre and radius, and both are internal, so outside code cannot read
  /// them back, unlike Rhino's Sphere, which exposes them publicly.
  /// </summary>
  public struct Sphere
  {
    public Sphere(Point3d center, double radius) { Center = center; Radius = radius; }
    internal Point3d Center { get; }
    internal double Radius { get; }
  }

  public struct Cylinder
  {
    public Cylinder(Circle baseCircle, double height) { BasePlane = baseCircle.Plane; Radius = baseCircle.Radius; Height1 = 0; Height2 = height; }
    public Plane BasePlane { get; set; }
    public double Radius { get; set; }
    public double Height1 { get; set; }
    /// <summary>
    /// Height2 is internal here, so outside code can set the top height only through the
    /// constructor, unlike in Rhino, where it is a public property.
    /// </summary>
    internal double Height2 { get; set; }
    public double TotalHeight => Height2 - Height1;
    public bool IsValid => BasePlane.IsValid && Radius > 0;
  }

  public struct Ellipse
  {
    public Ellipse(Plane plane, double radius1, double radius2) { Plane = plane; Radius1 = radius1; Radius2 = radius2; }
    public Plane Plane { get; set; }
    public double Radius1 { get; set; }
    public double Radius2 { get; set; }
    internal bool IsValid => Plane.IsValid && Radius1 > 0 && Radius2 > 0;
    /// <summary>Exact rational quadratic: a unit circle NURBS scaled along the plane axes.</summary>
    public NurbsCurve ToNurbsCurve()
    {
      if (!IsValid) return null; var c = new Circle(Plane.WorldXY, 1).ToNurbsCurve();
      c.Transform(Rhino.Geometry.Transform.PlaneToPlane(Plane.WorldXY, Plane) * Rhino.Geometry.Transform.Scale(Plane.WorldXY, Radius1, Radius2, 1)); return c;
    }
  }
}

namespace Rhino.Collections
{
  public class RhinoList<T> : List<T>
  {
    public RhinoList() { }
    internal RhinoList(int capacity) : base(capacity) { }
    internal RhinoList(IEnumerable<T> items) : base(items) { }
    public T First { get => this[0]; set => this[0] = value; }
    public T Last { get => this[Count - 1]; set => this[Count - 1] = value; }
  }

  public class Point3dList : RhinoList<Point3d>
  {
    public Point3dList() { }
    internal Point3dList(int capacity) : base(capacity) { }
    internal Point3dList(IEnumerable<Point3d> points) : base(points) { }
    public void Add(double x, double y, double z) => Add(new Point3d(x, y, z));
    public int ClosestIndex(Point3d p)
    {
      int best = -1; double d = double.MaxValue; for (int i = 0; i < Count; i++) { double di = this[i].DistanceToSquared(p); if (di < d) { d = di; best = i; } }
      return best;
    }
  }

  public class CurveList : RhinoList<Curve>
  {
    public CurveList() { }
    public CurveList(IEnumerable<Curve> curves) : base(curves) { }
  }
}
