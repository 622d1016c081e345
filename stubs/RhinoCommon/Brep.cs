// Stand-in for Rhino (RhinoCommon): surfaces, extrusions and boundary representations kept as plain data.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
  internal enum ComponentIndexType { InvalidType = 0, BrepVertex = 1, BrepEdge = 2, BrepFace = 3, BrepTrim = 4, BrepLoop = 5, MeshVertex = 11, MeshTopologyVertex = 12, MeshTopologyEdge = 13, MeshFace = 14, NoType = 268435455 }

  public struct ComponentIndex
  {
    /// <summary>
    /// ComponentIndexType, this constructor, both properties and Unset are all internal in this
    /// stub. RhinoCommon exposes them publicly, so code outside the stub cannot build a
    /// ComponentIndex or read its type and index.
    /// </summary>
    internal ComponentIndex(ComponentIndexType type, int index) { ComponentIndexType = type; Index = index; }
    internal ComponentIndexType ComponentIndexType { get; }
    internal int Index { get; }
    internal static ComponentIndex Unset => new ComponentIndex(ComponentIndexType.InvalidType, -1);
  }

  public abstract class Surface : GeometryBase
  {
    public override ObjectType ObjectType => ObjectType.Surface;
    public abstract Interval Domain(int direction);
    public abstract Point3d PointAt(double u, double v);
    public virtual int Degree(int direction) => 1;
    public virtual bool IsClosed(int direction) => false;
    public virtual Vector3d NormalAt(double u, double v)
    {
      var du = Domain(0); var dv = Domain(1); double hu = Math.Max(1e-9, du.Length * 1e-6), hv = Math.Max(1e-9, dv.Length * 1e-6);
      double u0 = Math.Max(du.Min, u - hu), u1 = Math.Min(du.Max, u + hu), v0 = Math.Max(dv.Min, v - hv), v1 = Math.Min(dv.Max, v + hv);
      var n = Vector3d.CrossProduct(PointAt(u1, v) - PointAt(u0, v), PointAt(u, v1) - PointAt(u, v0)); n.Unitize(); return n;
    }
    /// <summary>
    /// This stub finds the point by searching a 25 by 25 parameter grid, then runs 60 rounds of
    /// step-halving moves along u and v. The result is approximate and the method always returns
    /// true. RhinoCommon solves the closest point itself and can return false when it fails.
    /// </summary>
    public virtual bool ClosestPoint(Point3d p, out double u, out double v)
    {
      var du = Domain(0); var dv = Domain(1); double bu = du.T0, bv = dv.T0, bd = double.MaxValue; const int n = 24;
      for (int i = 0; i <= n; i++) for (int j = 0; j <= n; j++) { double uu = du.ParameterAt(i / (double)n), vv = dv.ParameterAt(j / (double)n), d = PointAt(uu, vv).DistanceToSquared(p); if (d < bd) { bd = d; bu = uu; bv = vv; } }
      double su = du.Length / n, sv = dv.Length / n;
      for (int it = 0; it < 60; it++)
      {
        bool moved = false;
        foreach (var (a, b) in new[] { (su, 0.0), (-su, 0.0), (0.0, sv), (0.0, -sv) })
        {
          double uu = RhinoMath.Clamp(bu + a, du.Min, du.Max), vv = RhinoMath.Clamp(bv + b, dv.Min, dv.Max), d = PointAt(uu, vv).DistanceToSquared(p);
          if (d < bd) { bd = d; bu = uu; bv = vv; moved = true; }
        }
        if (!moved) { su /= 2; sv /= 2; }
      }
      u = bu; v = bv; return true;
    }
    public virtual bool IsPlanar(double tolerance) => TryGetPlane(out Plane _, tolerance);
    public virtual bool TryGetPlane(out Plane plane, double tolerance)
    {
      plane = Plane.Unset; var pts = GridPoints(8).ToList(); if (Plane.FitPlaneToPoints(pts, out Plane pl) != PlaneFitResult.Success) return false;
      if (!pts.All(p => Math.Abs(pl.DistanceTo(p)) <= Math.Max(tolerance, 1e-9))) return false;
      var du = Domain(0); var dv = Domain(1); var o = PointAt(du.T0, dv.T0); var x = PointAt(du.T1, dv.T0) - o; var n = NormalAt(du.Mid, dv.Mid);
      if (n * pl.ZAxis < 0) pl.Flip(); if (!x.IsTiny()) pl = new Plane(o, x, Vector3d.CrossProduct(pl.ZAxis, x)); else pl.Origin = o;
      plane = pl; return true;
    }
    internal IEnumerable<Point3d> GridPoints(int n) { var du = Domain(0); var dv = Domain(1); for (int i = 0; i <= n; i++) for (int j = 0; j <= n; j++) yield return PointAt(du.ParameterAt(i / (double)n), dv.ParameterAt(j / (double)n)); }
    internal override IEnumerable<Point3d> BoxPoints() => GridPoints(16);
    public virtual Brep ToBrep() => Brep.CreateFromSurface(this);
    public static Surface CreateExtrusion(Curve profile, Vector3d direction) => profile == null || direction.IsTiny() ? null : new SumSurface(profile, direction);
  }

  /// <summary>Profile swept along a straight direction.</summary>
  internal class SumSurface : Surface
  {
    internal Curve _c; internal Vector3d _d;
    internal SumSurface(Curve c, Vector3d d) { _c = c.DuplicateCurve(); _d = d; }
    public override Interval Domain(int direction) => direction == 0 ? _c.Domain : new Interval(0, _d.Length);
    public override Point3d PointAt(double u, double v) { var d = _d; d.Unitize(); return _c.PointAt(u) + d * v; }
    public override int Degree(int direction) => direction == 0 ? _c.Degree : 1;
    public override bool IsClosed(int direction) => direction == 0 && _c.IsClosed;
    public override bool Transform(Transform x) { var e = _c.PointAtStart + _d; _c.Transform(x); e.Transform(x); _d = e - _c.PointAtStart; return true; }
    public override GeometryBase Duplicate() => new SumSurface(_c, _d);
  }

  public class PlaneSurface : Surface
  {
    Plane _p; Interval _x, _y;
    public PlaneSurface(Plane plane, Interval xExtents, Interval yExtents) { _p = plane; _x = xExtents; _y = yExtents; }
    public static PlaneSurface CreateThroughBox(Plane plane, BoundingBox box) => !box.IsValid || !plane.IsValid ? null : Through(plane, box.GetCorners());
    /// <summary>The plane's rectangle spanning the points' projections.</summary>
    internal static PlaneSurface Through(Plane plane, IEnumerable<Point3d> points)
    {
      var x = Interval.Unset; var y = Interval.Unset; bool f = true;
      foreach (var c in points) { plane.ClosestParameter(c, out double u, out double v); if (f) { x = new Interval(u, u); y = new Interval(v, v); f = false; } else { x.Grow(u); y.Grow(v); } }
      return new PlaneSurface(plane, x, y);
    }
    public override Interval Domain(int direction) => direction == 0 ? _x : _y;
    public override Point3d PointAt(double u, double v) => _p.PointAt(u, v);
    public override Vector3d NormalAt(double u, double v) => _p.ZAxis;
    public override bool ClosestPoint(Point3d p, out double u, out double v) { _p.ClosestParameter(p, out u, out v); u = RhinoMath.Clamp(u, _x.Min, _x.Max); v = RhinoMath.Clamp(v, _y.Min, _y.Max); return true; }
    public override bool TryGetPlane(out Plane plane, double tolerance) { plane = _p; return true; }
    public override bool Transform(Transform x)
    {
      var o = PointAt(_x.T0, _y.T0); var a = PointAt(_x.T1, _y.T0); var b = PointAt(_x.T0, _y.T1); o.Transform(x); a.Transform(x); b.Transform(x);
      double lx = o.DistanceTo(a), ly = o.DistanceTo(b); if (lx == 0 || ly == 0) return false;
      _p = new Plane(o, a - o, b - o); _x = new Interval(0, lx); _y = new Interval(0, ly); return true;
    }
    public override GeometryBase Duplicate() => new PlaneSurface(_p, _x, _y);
  }

  public class NurbsSurface : Surface
  {
    internal Point3d[,] _cv; internal double[,] _w; internal double[] _ku, _kv; internal int _du, _dv;
    internal NurbsSurface(int degreeU, int degreeV, int countU, int countV)
    {
      _du = degreeU; _dv = degreeV; _cv = new Point3d[countU, countV]; _w = new double[countU, countV]; for (int i = 0; i < countU; i++) for (int j = 0; j < countV; j++) _w[i, j] = 1;
      _ku = Uniform(countU, degreeU); _kv = Uniform(countV, degreeV);
    }
    static double[] Uniform(int n, int d) { var k = new double[n + d - 1]; for (int i = 0; i < k.Length; i++) k[i] = Math.Min(Math.Max(i - d + 1, 0), n - d); return k; }
    internal static NurbsSurface CreateFromCorners(Point3d a, Point3d b, Point3d c, Point3d d)
    {
      var s = new NurbsSurface(1, 1, 2, 2); s._cv[0, 0] = a; s._cv[1, 0] = b; s._cv[1, 1] = c; s._cv[0, 1] = d; return s;
    }
    public override int Degree(int direction) => direction == 0 ? _du : _dv;
    static double[] Full(double[] k) { var U = new double[k.Length + 2]; U[0] = k[0]; Array.Copy(k, 0, U, 1, k.Length); U[U.Length - 1] = k[k.Length - 1]; return U; }
    public override Interval Domain(int direction) { var k = direction == 0 ? _ku : _kv; int d = direction == 0 ? _du : _dv; int n = _cv.GetLength(direction == 0 ? 0 : 1); return new Interval(k[d - 1], k[n - 1]); }
    public override Point3d PointAt(double u, double v)
    {
      int nu = _cv.GetLength(0), nv = _cv.GetLength(1); var U = Full(_ku); var V = Full(_kv); double x = 0, y = 0, z = 0, w = 0;
      for (int i = 0; i < nu; i++)
      {
        double bu = NurbsCurve.Basis(U, _du, i, u, nu); if (bu == 0) continue;
        for (int j = 0; j < nv; j++) { double b = bu * NurbsCurve.Basis(V, _dv, j, v, nv) * _w[i, j]; if (b == 0) continue; x += b * _cv[i, j].X; y += b * _cv[i, j].Y; z += b * _cv[i, j].Z; w += b; }
      }
      return w == 0 ? Point3d.Unset : new Point3d(x / w, y / w, z / w);
    }
    public override bool Transform(Transform x) { for (int i = 0; i < _cv.GetLength(0); i++) for (int j = 0; j < _cv.GetLength(1); j++) _cv[i, j].Transform(x); return true; }
    public override GeometryBase Duplicate()
    {
      var s = new NurbsSurface(_du, _dv, _cv.GetLength(0), _cv.GetLength(1)); s._cv = (Point3d[,])_cv.Clone(); s._w = (double[,])_w.Clone(); s._ku = (double[])_ku.Clone(); s._kv = (double[])_kv.Clone(); return s;
    }
  }

  public class RevSurface : Surface
  {
    Curve _c; Line _axis; Interval _ang;
    public static RevSurface Create(Curve revoluteCurve, Line axisOfRevolution, double startAngleRadians, double endAngleRadians)
    {
      if (revoluteCurve == null || !axisOfRevolution.IsValid || endAngleRadians <= startAngleRadians) return null;
      return new RevSurface { _c = revoluteCurve.DuplicateCurve(), _axis = axisOfRevolution, _ang = new Interval(startAngleRadians, endAngleRadians) };
    }
    public Line Axis => _axis;
    public Curve Curve => _c;
    public override Interval Domain(int direction) => direction == 0 ? _ang : _c.Domain;
    public override Point3d PointAt(double u, double v) { var p = _c.PointAt(v); p.Transform(Rhino.Geometry.Transform.Rotation(u, _axis.Direction, _axis.From)); return p; }
    public override bool IsClosed(int direction) => direction == 0 ? Math.Abs(_ang.Length - 2 * Math.PI) < 1e-12 : _c.IsClosed;
    public override int Degree(int direction) => direction == 0 ? 2 : _c.Degree;
    public override bool Transform(Transform x) { _c.Transform(x); return _axis.Transform(x); }
    public override GeometryBase Duplicate() => new RevSurface { _c = _c.DuplicateCurve(), _axis = _axis, _ang = _ang };
  }

  /// <summary>Profiles in the XY plane swept along the path; the profile plane sits at the path start with Y = up.</summary>
  public class Extrusion : Surface
  {
    Curve _outer; readonly List<Curve> _inner = new List<Curve>(); bool _cap; Point3d _a, _b = new Point3d(0, 0, 1); Vector3d _up = Vector3d.YAxis;
    public Extrusion() { }
    public Vector3d MiterPlaneNormalAtStart { get; set; } = Vector3d.ZAxis;
    public Vector3d MiterPlaneNormalAtEnd { get; set; } = Vector3d.ZAxis;
    public override bool IsValid => _outer != null && _a.DistanceTo(_b) > 0;
    public bool SetOuterProfile(Curve outerProfile, bool cap) { if (outerProfile == null) return false; _outer = outerProfile.DuplicateCurve(); _cap = cap && outerProfile.IsClosed; return true; }
    public bool AddInnerProfile(Curve innerProfile) { if (_outer == null || innerProfile == null || !innerProfile.IsClosed || !_outer.IsClosed) return false; _inner.Add(innerProfile.DuplicateCurve()); return true; }
    public bool SetPathAndUp(Point3d a, Point3d b, Vector3d up) { if (a.DistanceTo(b) <= 0) return false; _a = a; _b = b; _up = up; return true; }
    internal Plane StartPlane() { var z = _b - _a; var y = _up - (_up * z) / (z * z) * z; var x = Vector3d.CrossProduct(y, z); return new Plane(_a, x, y); }
    /// <summary>Profile (XY of the profile frame) to world at path fraction s, on the blend of the start and end miter planes.</summary>
    internal Transform ProfileToWorld(double s)
    {
      var n = MiterPlaneNormalAtStart; var m = MiterPlaneNormalAtEnd; var sh = Rhino.Geometry.Transform.Identity;
      double nx = n.Z != 0 ? -n.X / n.Z : 0, ny = n.Z != 0 ? -n.Y / n.Z : 0, mx = m.Z != 0 ? -m.X / m.Z : 0, my = m.Z != 0 ? -m.Y / m.Z : 0;
      sh.M20 = (1 - s) * nx + s * mx; sh.M21 = (1 - s) * ny + s * my; sh.M23 = s * _a.DistanceTo(_b);
      return Rhino.Geometry.Transform.ChangeBasis(StartPlane(), Plane.WorldXY) * sh;
    }
    internal Curve Place(Curve c, double s) { var d = c.DuplicateCurve(); d.Transform(ProfileToWorld(s)); return d; }
    public override Interval Domain(int direction) => direction == 0 ? (_outer?.Domain ?? new Interval(0, 1)) : new Interval(0, _a.DistanceTo(_b));
    public override Point3d PointAt(double u, double v) { var p0 = _outer.PointAt(u); var p1 = p0; p0.Transform(ProfileToWorld(0)); p1.Transform(ProfileToWorld(1)); return Point3d.Interpolate(p0, p1, v / _a.DistanceTo(_b)); }
    public override bool IsClosed(int direction) => direction == 0 && _outer != null && _outer.IsClosed;
    public override bool Transform(Transform x)
    {
      var pl = StartPlane(); var tip = _a + _up; _a.Transform(x); _b.Transform(x); tip.Transform(x); _up = tip - _a;
      var np = StartPlane(); var m = Rhino.Geometry.Transform.ChangeBasis(Plane.WorldXY, np) * x * Rhino.Geometry.Transform.ChangeBasis(pl, Plane.WorldXY);
      _outer?.Transform(m); foreach (var c in _inner) c.Transform(m); return true;
    }
    internal override IEnumerable<Point3d> BoxPoints() => _outer == null ? new Point3d[0] : Place(_outer, 0).BoxPoints().Concat(Place(_outer, 1).BoxPoints());
    public override Brep ToBrep() => ToBrep(true);
    internal Brep ToBrep(bool splitKinkyFaces)
    {
      if (!IsValid) return null; var b = new Brep();
      foreach (var prof in new[] { _outer }.Concat(_inner))
      {
        var pieces = splitKinkyFaces ? prof.DuplicateSegments() : new[] { prof };
        foreach (var seg in pieces) b.Append(Brep.CreateFromSurface(new LoftSurface { _s = new[] { Place(seg, 0), Place(seg, 1) }, _straight = true }));
      }
      if (_cap)
      {
        foreach (var s in new[] { 0.0, 1.0 }) { var caps = Brep.CreatePlanarBreps(new[] { Place(_outer, s) }.Concat(_inner.Select(c => Place(c, s))), 1e-6); if (caps != null) foreach (var c in caps) b.Append(c); }
      }
      b.JoinNakedEdges(1e-6); if (b.IsSolid && b.SolidOrientation == BrepSolidOrientation.Inward) b.Flip(); return b;
    }
    public override GeometryBase Duplicate()
    {
      var e = new Extrusion { _outer = _outer?.DuplicateCurve(), _cap = _cap, _a = _a, _b = _b, _up = _up, MiterPlaneNormalAtStart = MiterPlaneNormalAtStart, MiterPlaneNormalAtEnd = MiterPlaneNormalAtEnd };
      foreach (var c in _inner) e._inner.Add(c.DuplicateCurve()); return e;
    }
    public override ObjectType ObjectType => ObjectType.Extrusion;
  }

  /// <summary>Shape carried along a rail by parallel-transported frames (the shape keeps its place relative to the rail start).</summary>
  class SweepSurface : Surface
  {
    internal Curve _rail, _shape; double[] _t; Transform[] _x;
    internal SweepSurface(Curve rail, Curve shape)
    {
      _rail = rail.DuplicateCurve(); _shape = shape.DuplicateCurve(); var d = _rail.Domain; int n = 64 * Math.Max(1, _rail.SpanCount);
      _t = new double[n + 1]; _x = new Transform[n + 1]; _x[0] = Rhino.Geometry.Transform.Identity;
      for (int i = 0; i <= n; i++)
      {
        _t[i] = d.ParameterAt(i / (double)n); if (i == 0) continue;
        var step = Rhino.Geometry.Transform.Translation(_rail.PointAt(_t[i]) - _rail.PointAt(_t[i - 1])) * Rhino.Geometry.Transform.Rotation(_rail.TangentAt(_t[i - 1]), _rail.TangentAt(_t[i]), _rail.PointAt(_t[i - 1]));
        _x[i] = step * _x[i - 1];
      }
    }
    public override Interval Domain(int direction) => direction == 0 ? _shape.Domain : _rail.Domain;
    public override int Degree(int direction) => direction == 0 ? _shape.Degree : _rail.Degree;
    public override Point3d PointAt(double u, double v)
    {
      int i = Array.BinarySearch(_t, v); if (i < 0) i = Math.Max(0, ~i - 1); if (i >= _t.Length) i = _t.Length - 1; var p = _shape.PointAt(u); p.Transform(_x[i]);
      if (v != _t[i]) { p.Transform(Rhino.Geometry.Transform.Translation(_rail.PointAt(v) - _rail.PointAt(_t[i])) * Rhino.Geometry.Transform.Rotation(_rail.TangentAt(_t[i]), _rail.TangentAt(v), _rail.PointAt(_t[i]))); }
      return p;
    }
    public override bool IsClosed(int direction) => direction == 0 ? _shape.IsClosed : _rail.IsClosed;
    public override bool Transform(Transform x) { _rail.Transform(x); _shape.Transform(x); var s = new SweepSurface(_rail, _shape); _t = s._t; _x = s._x; return true; }
    public override GeometryBase Duplicate() => new SweepSurface(_rail, _shape);
  }

  public enum LoftType { Normal = 0, Loose = 1, Tight = 2, Straight = 3, Developable = 4, Uniform = 5 }

  /// <summary>Surface through section curves: u runs along each (normalized) section, v across them (linear for Straight, natural cubic otherwise).</summary>
  class LoftSurface : Surface
  {
    internal Curve[] _s; internal bool _straight;
    public override Interval Domain(int direction) => direction == 0 ? new Interval(0, 1) : new Interval(0, _s.Length - 1);
    public override int Degree(int direction) => direction == 0 ? _s.Max(c => c.Degree) : _straight || _s.Length < 3 ? 1 : 3;
    public override Point3d PointAt(double u, double v)
    {
      var p = _s.Select(c => c.PointAt(c.Domain.ParameterAt(u))).ToArray(); int n = p.Length - 1; int i = Math.Min(Math.Max((int)Math.Floor(v), 0), n - 1); double t = v - i;
      if (_straight || n < 2) return Point3d.Interpolate(p[i], p[i + 1], t);
      var m = new Vector3d[n + 1]; var c2 = new double[n + 1]; var d = new Vector3d[n + 1];
      for (int k = 1; k < n; k++) d[k] = 6 * (new Vector3d(p[k + 1]) - 2 * new Vector3d(p[k]) + new Vector3d(p[k - 1]));
      // natural spline second derivatives (Thomas algorithm, diagonal 4, off-diagonals 1)
      for (int k = 1; k < n; k++) { double w = 4 - (k > 1 ? c2[k - 1] : 0); c2[k] = 1 / w; d[k] = (d[k] - (k > 1 ? d[k - 1] : Vector3d.Zero)) / w; }
      for (int k = n - 1; k >= 1; k--) m[k] = d[k] - c2[k] * m[k + 1];
      var a = new Vector3d(p[i]); var b = new Vector3d(p[i + 1]);
      return new Point3d((1 - t) * a + t * b + ((1 - t) * (1 - t) * (1 - t) - (1 - t)) / 6 * m[i] + (t * t * t - t) / 6 * m[i + 1]);
    }
    public override bool Transform(Transform x) { foreach (var c in _s) c.Transform(x); return true; }
    public override GeometryBase Duplicate() => new LoftSurface { _s = _s.Select(c => c.DuplicateCurve()).ToArray(), _straight = _straight };
  }

  /// <summary>Coons patch bounded by four curves (bottom, right, top, left after orientation).</summary>
  class EdgeSurface : Surface
  {
    internal Curve[] _c;
    public override Interval Domain(int direction) => new Interval(0, 1);
    Point3d C(int i, double t) => _c[i].PointAt(_c[i].Domain.ParameterAt(t));
    public override Point3d PointAt(double u, double v)
    {
      Point3d b = C(0, u), t = C(2, u), l = C(3, v), r = C(1, v); Point3d p00 = C(0, 0), p10 = C(0, 1), p01 = C(2, 0), p11 = C(2, 1);
      var ruled = new Vector3d((1 - v) * b + v * t) + new Vector3d((1 - u) * l + u * r);
      var bil = (1 - u) * (1 - v) * p00 + u * (1 - v) * p10 + (1 - u) * v * p01 + u * v * p11; return new Point3d(ruled) - new Vector3d(bil);
    }
    public override bool Transform(Transform x) { foreach (var c in _c) c.Transform(x); return true; }
    public override GeometryBase Duplicate() => new EdgeSurface { _c = _c.Select(c => c.DuplicateCurve()).ToArray() };
  }

  public enum BrepLoopType { Unknown = 0, Outer = 1, Inner = 2, Slit = 3, CurveOnSurface = 4, PointOnSurface = 5 }
  public enum BrepTrimType { Unknown = 0, Boundary = 1, Mated = 2, Seam = 3, Singular = 4, CurveOnSurface = 5, PointOnSurface = 6, Slit = 7 }
  public enum BrepSolidOrientation { None = 0, Outward = 1, Inward = -1, Unknown = 2 }

  public class BrepVertex : Point
  {
    internal Brep _b; internal int _i;
    internal BrepVertex(Brep b, int i, Point3d p) : base(p) { _b = b; _i = i; }
    public int VertexIndex => _i;
  }

  /// <summary>Curves owned by a brep component delegate evaluation to a curve held by the brep.</summary>
  public abstract class BrepCurveProxy : Curve
  {
    internal abstract Curve Inner { get; }
    internal abstract bool Rev { get; }
    protected internal override Interval NaturalDomain => Inner.Domain;
    protected internal override Point3d Eval(double s) => Inner.PointAt(Rev ? Inner.Domain.T0 + Inner.Domain.T1 - s : s);
    protected internal override Vector3d Deriv(double s) { var c = Inner; double t = Rev ? c.Domain.T0 + c.Domain.T1 - s : s; var d = c.TangentAt(t) * (c.Deriv(c.ToNat(t)).Length / c.DomainScale); return Rev ? -d : d; }
    protected internal override double[] Spans() => Inner.Spans().Select(Inner.FromNat).Select(t => Rev ? Inner.Domain.T0 + Inner.Domain.T1 - t : t).OrderBy(t => t).ToArray();
    public override int Degree => Inner.Degree;
    public override bool Transform(Transform x) => false;
    public override NurbsCurve ToNurbsCurve() { var c = DuplicateCurve(); return c.ToNurbsCurve(); }
    public override Curve DuplicateCurve() { var c = Inner.DuplicateCurve(); if (Rev) c.Reverse(); c.Domain = Domain; return c; }
    public override GeometryBase Duplicate() => DuplicateCurve();
    public override Curve Trim(double t0, double t1) => DuplicateCurve().Trim(t0, t1);
    public override bool TryGetPolyline(out Polyline polyline, out double[] parameters) => DuplicateCurve().TryGetPolyline(out polyline, out parameters);
    public override bool TryGetArc(out Arc arc, double tolerance) => DuplicateCurve().TryGetArc(out arc, tolerance);
    public override bool IsLinear(double tolerance) => DuplicateCurve().IsLinear(tolerance);
  }

  public class BrepEdge : BrepCurveProxy
  {
    internal Brep _b; internal int _i, _c3, _v0, _v1; internal List<int> _trims = new List<int>();
    internal override Curve Inner => _b._curves3d[_c3];
    internal override bool Rev => false;
    public int EdgeIndex => _i;
    public Curve EdgeCurve => _b._curves3d[_c3];
    public double Tolerance { get; set; }
    public BrepVertex StartVertex => _b._vertices[_v0];
    public BrepVertex EndVertex => _b._vertices[_v1];
    public int[] TrimIndices() => _trims.ToArray();
    public int[] AdjacentFaces() => _trims.Select(t => _b._loops[_b._trims[t]._loop]._face).ToArray();
  }

  public class BrepTrim : BrepCurveProxy
  {
    internal Brep _b; internal int _i, _edge, _loop; internal bool _rev; internal BrepTrimType _type = BrepTrimType.Boundary; Curve _uv;
    internal override Curve Inner => _b._curves3d[_b._edges[_edge]._c3];
    internal override bool Rev => _rev;
    public BrepEdge Edge => _edge < 0 ? null : _b._edges[_edge];
    public BrepLoop Loop => _b._loops[_loop];
    internal BrepFace Face => Loop.Face;
    public BrepTrimType TrimType { get => _type; set => _type = value; }
    public bool IsReversed() => _rev;
    /// <summary>A trim with no edge (a singular trim) sits where its neighbours in the loop meet.</summary>
    public BrepVertex StartVertex => Edge != null ? (_rev ? Edge.EndVertex : Edge.StartVertex) : Neighbour(-1).EndVertex;
    public BrepVertex EndVertex => Edge != null ? (_rev ? Edge.StartVertex : Edge.EndVertex) : Neighbour(1).StartVertex;
    BrepTrim Neighbour(int step) { var t = Loop._trims; return _b._trims[t[(t.IndexOf(_i) + step + t.Count) % t.Count]]; }
    /// <summary>The trim's curve in the face's parameter space (u, v, 0), pulled from the edge.</summary>
    public Curve TrimCurve { get { if (_uv == null) { var f = Face; var c = DuplicateCurve(); var pts = c.Sample(16).Select(s => { f.ClosestPoint(c.Eval(s), out double u, out double v); return new Point3d(u, v, 0); }); _uv = new PolylineCurve(pts); } return _uv; } }
    internal void Invalidate() => _uv = null;
  }

  public class BrepLoop : GeometryBase
  {
    internal Brep _b; internal int _i, _face; internal List<int> _trims = new List<int>(); internal BrepLoopType _type;
    public int LoopIndex => _i;
    public Brep Brep => _b;
    public BrepFace Face => _b._faces[_face];
    public BrepLoopType LoopType => _type;
    public BrepTrimList Trims => new BrepTrimList(_b, _trims);
    public Curve To3dCurve()
    {
      var cs = _trims.Select(t => _b._trims[t].DuplicateCurve()).ToList(); if (cs.Count == 0) return null; if (cs.Count == 1) return cs[0];
      var pc = new PolyCurve(); foreach (var c in cs) pc.Append(c); return pc;
    }
    internal override IEnumerable<Point3d> BoxPoints() => _trims.SelectMany(t => _b._trims[t].BoxPoints());
    public override bool Transform(Transform x) => false;
  }

  public class BrepFace : Surface
  {
    public enum ShrinkDisableSide { ShrinkAllSides = 0, DoNotShrinkSouthSide = 1, DoNotShrinkEastSide = 2, DoNotShrinkNorthSide = 4, DoNotShrinkWestSide = 8 }
    internal Brep _b; internal int _i, _s; internal List<int> _loops = new List<int>(); internal bool _rev, _untrimmed;
    Surface S => _b._surfaces[_s];
    public int FaceIndex => _i;
    public int SurfaceIndex => _s;
    public bool OrientationIsReversed { get => _rev; set => _rev = value; }
    public BrepLoopList Loops => new BrepLoopList(_b, _loops);
    public BrepLoop OuterLoop => _loops.Select(l => _b._loops[l]).FirstOrDefault(l => l._type == BrepLoopType.Outer);
    public Surface UnderlyingSurface() => S;
    public override Interval Domain(int direction) => S.Domain(direction);
    public override Point3d PointAt(double u, double v) => S.PointAt(u, v);
    public override Vector3d NormalAt(double u, double v) { var n = S.NormalAt(u, v); return _rev ? -n : n; }
    public override bool ClosestPoint(Point3d p, out double u, out double v) => S.ClosestPoint(p, out u, out v);
    public override int Degree(int direction) => S.Degree(direction);
    public override bool IsClosed(int direction) => S.IsClosed(direction);
    public override bool TryGetPlane(out Plane plane, double tolerance) { bool ok = S.TryGetPlane(out plane, tolerance); if (ok && _rev) plane.Flip(); return ok; }
    public override bool Transform(Transform x) => false;
    internal override IEnumerable<Point3d> BoxPoints() => _loops.Count == 0 ? S.BoxPoints() : _loops.SelectMany(l => _b._loops[l].BoxPoints()).Concat(IsPlanar(1e-9) ? new Point3d[0] : S.BoxPoints());
    /// <summary>
    /// The duplicateMeshes argument is ignored here. Faces in this stub carry no cached meshes to
    /// copy.
    /// </summary>
    public Brep DuplicateFace(bool duplicateMeshes) => _b.ExtractFaces(new[] { _i });
    public override Brep ToBrep() => DuplicateFace(false);
    public int[] AdjacentEdges() => _loops.SelectMany(l => _b._loops[l]._trims).Select(t => _b._trims[t]._edge).Where(e => e >= 0).Distinct().ToArray();
    public int[] AdjacentFaces() => AdjacentEdges().SelectMany(e => _b._edges[e].AdjacentFaces()).Where(f => f != _i).Distinct().ToArray();
    /// <summary>
    /// ShrinkFace does nothing and always returns false in this stub. RhinoCommon shrinks the
    /// face's underlying surface toward its trims and reports success.
    /// </summary>
    public bool ShrinkFace(ShrinkDisableSide disableSide) => false;
    public override GeometryBase Duplicate() => DuplicateFace(false);
  }

  public class Brep : GeometryBase
  {
    internal List<Surface> _surfaces = new List<Surface>(); internal List<Curve> _curves3d = new List<Curve>(); internal List<BrepVertex> _vertices = new List<BrepVertex>();
    internal List<BrepEdge> _edges = new List<BrepEdge>(); internal List<BrepFace> _faces = new List<BrepFace>(); internal List<BrepLoop> _loops = new List<BrepLoop>(); internal List<BrepTrim> _trims = new List<BrepTrim>();
    public Brep() { }
    public override ObjectType ObjectType => ObjectType.Brep;
    public BrepFaceList Faces => new BrepFaceList(this);
    public BrepEdgeList Edges => new BrepEdgeList(this);
    public BrepVertexList Vertices => new BrepVertexList(this);
    public BrepLoopList Loops => new BrepLoopList(this, null);
    public BrepTrimList Trims => new BrepTrimList(this, null);
    public BrepSurfaceList Surfaces => new BrepSurfaceList(this);
    public BrepCurveList Curves3D => new BrepCurveList(_curves3d);
    public override bool IsValid => _faces.Count > 0;
    public bool IsSolid => _faces.Count > 0 && _edges.Count > 0 && _edges.All(e => e._trims.Count == 2);
    public bool IsManifold => _edges.All(e => e._trims.Count <= 2);
    public BrepSolidOrientation SolidOrientation
    {
      get
      {
        if (!IsSolid) return BrepSolidOrientation.None; var m = BrepMesher.Mesh(this); if (m == null) return BrepSolidOrientation.Unknown;
        double v = m.SignedVolume(); return v > 0 ? BrepSolidOrientation.Outward : v < 0 ? BrepSolidOrientation.Inward : BrepSolidOrientation.Unknown;
      }
    }

    // building
    internal int AddVertex(Point3d p, double tol)
    {
      for (int i = 0; i < _vertices.Count; i++) if (_vertices[i].Location.DistanceTo(p) <= tol) return i;
      _vertices.Add(new BrepVertex(this, _vertices.Count, p)); return _vertices.Count - 1;
    }
    /// <summary>Adds a face on surface s bounded by closed 3-D loops (first outer); each loop is split into edges at its segments.</summary>
    internal BrepFace AddFace(Surface s, IEnumerable<Curve> loops, double tol)
    {
      _surfaces.Add(s); var f = new BrepFace { _b = this, _i = _faces.Count, _s = _surfaces.Count - 1 }; _faces.Add(f); bool first = true;
      foreach (var lc in loops)
      {
        var loop = new BrepLoop { _b = this, _i = _loops.Count, _face = f._i, _type = first ? BrepLoopType.Outer : BrepLoopType.Inner }; _loops.Add(loop); f._loops.Add(loop._i); first = false;
        foreach (var seg in lc.DuplicateSegments())
        {
          _curves3d.Add(seg); var e = new BrepEdge { _b = this, _i = _edges.Count, _c3 = _curves3d.Count - 1, _v0 = AddVertex(seg.PointAtStart, tol), _v1 = AddVertex(seg.PointAtEnd, tol), Tolerance = 0 }; _edges.Add(e);
          var t = new BrepTrim { _b = this, _i = _trims.Count, _edge = e._i, _loop = loop._i }; _trims.Add(t); e._trims.Add(t._i); loop._trims.Add(t._i);
        }
      }
      return f;
    }
    internal static Curve[] Boundary(Surface s)
    {
      var du = s.Domain(0); var dv = s.Domain(1);
      Curve Side(Func<double, Point3d> f) { var pts = Enumerable.Range(0, 17).Select(i => f(i / 16.0)).ToList(); var c = new PolylineCurve(pts); return c.IsLinear(1e-9) ? (Curve)new LineCurve(pts[0], pts[pts.Count - 1]) : Curve.CreateInterpolatedCurve(pts, 3); }
      var sides = new[] { Side(t => s.PointAt(du.ParameterAt(t), dv.T0)), Side(t => s.PointAt(du.T1, dv.ParameterAt(t))), Side(t => s.PointAt(du.ParameterAt(1 - t), dv.T1)), Side(t => s.PointAt(du.T0, dv.ParameterAt(1 - t))) };
      return sides.Where(c => c != null && c.GetLength() > 1e-12).ToArray();
    }
    public static Brep CreateFromSurface(Surface surface)
    {
      if (surface == null) return null; if (surface is BrepFace bf) return bf.DuplicateFace(false);
      var b = new Brep(); var bd = Boundary(surface); var pc = new PolyCurve(); foreach (var c in bd) pc.Append(c); b.AddFace((Surface)surface.Duplicate(), new[] { pc }, 1e-9)._untrimmed = true; b.JoinNakedEdges(1e-9); return b;
    }
    public static Brep CreateFromCornerPoints(Point3d a, Point3d b, Point3d c, double tolerance) => CreateFromCornerPoints(a, b, c, c, tolerance);
    public static Brep CreateFromCornerPoints(Point3d a, Point3d b, Point3d c, Point3d d, double tolerance)
    {
      var pts = new List<Point3d> { a, b, c, d }; for (int i = pts.Count - 1; i > 0; i--) if (pts[i].DistanceTo(pts[i - 1]) <= tolerance) pts.RemoveAt(i);
      if (pts.Count > 2 && pts[0].DistanceTo(pts[pts.Count - 1]) <= tolerance) pts.RemoveAt(pts.Count - 1); if (pts.Count < 3) return null;
      var poly = new Polyline(pts) { pts[0] };
      var br = new Brep();
      if (new PolylineCurve(poly).TryGetPlane(out Plane pl, tolerance)) br.AddFace(PlaneSurface.Through(pl, pts), new[] { new PolylineCurve(poly) }, tolerance);
      else br.AddFace(NurbsSurface.CreateFromCorners(a, b, c, d), new[] { new PolylineCurve(poly) }, tolerance);
      br.JoinNakedEdges(tolerance); return br;
    }
    public static Brep[] CreatePlanarBreps(Curve inputLoop, double tolerance) => CreatePlanarBreps(new[] { inputLoop }, tolerance);
    public static Brep[] CreatePlanarBreps(IEnumerable<Curve> inputLoops) => CreatePlanarBreps(inputLoops, 2.1e-3);
    /// <summary>Closed planar curves: each outer curve becomes a face, curves inside it in the same plane become holes.</summary>
    public static Brep[] CreatePlanarBreps(IEnumerable<Curve> inputLoops, double tolerance)
    {
      if (inputLoops == null) return null; if (tolerance <= 0) tolerance = 2.1e-3;
      var loops = new List<(Curve c, Plane p, double area)>();
      foreach (var c0 in inputLoops)
      {
        if (c0 == null || !c0.IsClosed || !c0.TryGetPlane(out Plane p, tolerance)) continue; var a = AreaMassProperties.Compute(c0); if (a == null) continue;
        loops.Add((c0.DuplicateCurve(), p, a.Area));
      }
      if (loops.Count == 0) return null; loops.Sort((a, b) => b.area.CompareTo(a.area)); var used = new bool[loops.Count]; var res = new List<Brep>();
      for (int i = 0; i < loops.Count; i++)
      {
        if (used[i]) continue; used[i] = true; var pl = loops[i].p; var outer = loops[i].c; var holes = new List<Curve>();
        for (int j = i + 1; j < loops.Count; j++)
        {
          if (used[j] || loops[j].p.ZAxis.IsParallelTo(pl.ZAxis, 1e-3) == 0 || Math.Abs(pl.DistanceTo(loops[j].p.Origin)) > tolerance) continue;
          if (outer.Contains(loops[j].c.PointAtStart, pl, tolerance) == PointContainment.Inside && !holes.Any(h => h.Contains(loops[j].c.PointAtStart, pl, tolerance) == PointContainment.Inside)) { holes.Add(loops[j].c); used[j] = true; }
        }
        if (outer.ClosedCurveOrientation(pl.ZAxis) == CurveOrientation.Clockwise) outer.Reverse();
        foreach (var h in holes) if (h.ClosedCurveOrientation(pl.ZAxis) == CurveOrientation.CounterClockwise) h.Reverse();
        var bb = outer.GetBoundingBox(pl); var srf = new PlaneSurface(pl, new Interval(bb.Min.X, bb.Max.X), new Interval(bb.Min.Y, bb.Max.Y));
        var b = new Brep(); b.AddFace(srf, new[] { outer }.Concat(holes), tolerance); b.JoinNakedEdges(tolerance); res.Add(b);
      }
      return res.ToArray();
    }
    public static Brep[] CreatePlanarBreps(Rhino.Collections.CurveList inputLoops, double tolerance) => CreatePlanarBreps((IEnumerable<Curve>)inputLoops, tolerance);
    /// <summary>Coons patch from 2 to 4 edge curves joined end to end.</summary>
    public static Brep CreateEdgeSurface(IEnumerable<Curve> curves)
    {
      var cs = curves?.Where(c => c != null).Select(c => c.DuplicateCurve()).ToList(); if (cs == null || cs.Count < 2 || cs.Count > 4) return null;
      var chain = new List<Curve> { cs[0] }; cs.RemoveAt(0); const double tol = 1e-3;
      while (cs.Count > 0)
      {
        var e = chain[chain.Count - 1].PointAtEnd; int k = cs.FindIndex(c => c.PointAtStart.DistanceTo(e) <= tol || c.PointAtEnd.DistanceTo(e) <= tol); if (k < 0) return null;
        var c1 = cs[k]; cs.RemoveAt(k); if (c1.PointAtStart.DistanceTo(e) > tol) c1.Reverse(); chain.Add(c1);
      }
      if (chain[chain.Count - 1].PointAtEnd.DistanceTo(chain[0].PointAtStart) > tol)
      {
        if (chain.Count == 4) return null; chain.Add(new LineCurve(chain[chain.Count - 1].PointAtEnd, chain[0].PointAtStart));
      }
      if (chain.Count == 2) return null;
      if (chain.Count == 3) chain.Insert(3, new LineCurve(chain[2].PointAtEnd, chain[2].PointAtEnd));
      var top = chain[2].DuplicateCurve(); top.Reverse(); var left = chain[3].DuplicateCurve(); left.Reverse();
      var s = new EdgeSurface { _c = new[] { chain[0], chain[1], top, left } }; var b = new Brep(); var pc = new PolyCurve(); foreach (var c in chain) if (c.GetLength() > 0) pc.Append(c);
      b.AddFace(s, new[] { pc }, tol); b.JoinNakedEdges(tol); return b;
    }
    /// <summary>Loft through open or closed section curves (end points and closed lofts not supported: null).</summary>
    public static Brep[] CreateFromLoft(IEnumerable<Curve> curves, Point3d start, Point3d end, LoftType loftType, bool closed)
    {
      var cs = curves?.Where(c => c != null).Select(c => c.DuplicateCurve()).ToList(); if (cs == null || cs.Count < 2 || closed || start.IsValid || end.IsValid) return null;
      if (cs.Any(c => c.IsClosed) && !cs.All(c => c.IsClosed)) return null;
      for (int i = 1; i < cs.Count; i++) if (!cs[i].IsClosed && cs[i].PointAtStart.DistanceTo(cs[i - 1].PointAtStart) > cs[i].PointAtEnd.DistanceTo(cs[i - 1].PointAtStart)) cs[i].Reverse();
      var s = new LoftSurface { _s = cs.ToArray(), _straight = loftType == LoftType.Straight }; var b = CreateFromSurface(s); return b == null ? null : new[] { b };
    }
    /// <summary>
    /// The closed flag and the tolerance are ignored in this stub. RhinoCommon's CreateFromSweep
    /// uses both when building the sweep.
    /// </summary>
    public static Brep[] CreateFromSweep(Curve rail, Curve shape, bool closed, double tolerance)
    {
      if (rail == null || shape == null || !rail.IsValid || !shape.IsValid) return null; var b = CreateFromSurface(new SweepSurface(rail, shape)); return b == null ? null : new[] { b };
    }
    /// <summary>
    /// Always null in this stub. RhinoCommon computes the difference and gives null only when the
    /// boolean operation fails.
    /// </summary>
    public static Brep[] CreateBooleanDifference(Brep firstBrep, Brep secondBrep, double tolerance) => null;
    public static Brep MergeBreps(IEnumerable<Brep> brepsToMerge, double tolerance)
    {
      var b = new Brep(); foreach (var x in brepsToMerge) if (x != null) b.Append(x); return b._faces.Count == 0 ? null : b;
    }
    /// <summary>Appends the breps and joins edges that coincide; one brep per connected group.</summary>
    public static Brep[] JoinBreps(IEnumerable<Brep> brepsToJoin, double tolerance)
    {
      var list = brepsToJoin?.Where(b => b != null).ToList(); if (list == null || list.Count == 0) return null;
      var all = MergeBreps(list, tolerance); all.JoinNakedEdges(tolerance); return all.GetConnectedComponents();
    }

    public void Append(Brep o)
    {
      if (o == null) return; int s0 = _surfaces.Count, c0 = _curves3d.Count, v0 = _vertices.Count, e0 = _edges.Count, f0 = _faces.Count, l0 = _loops.Count, t0 = _trims.Count;
      _surfaces.AddRange(o._surfaces.Select(s => (Surface)s.Duplicate())); _curves3d.AddRange(o._curves3d.Select(c => c.DuplicateCurve()));
      foreach (var v in o._vertices) _vertices.Add(new BrepVertex(this, v._i + v0, v.Location));
      foreach (var e in o._edges) { var n = new BrepEdge { _b = this, _i = e._i + e0, _c3 = e._c3 + c0, _v0 = e._v0 + v0, _v1 = e._v1 + v0, Tolerance = e.Tolerance }; n._trims.AddRange(e._trims.Select(t => t + t0)); _edges.Add(n); }
      foreach (var f in o._faces) { var n = new BrepFace { _b = this, _i = f._i + f0, _s = f._s + s0, _rev = f._rev, _untrimmed = f._untrimmed }; n._loops.AddRange(f._loops.Select(l => l + l0)); _faces.Add(n); }
      foreach (var l in o._loops) { var n = new BrepLoop { _b = this, _i = l._i + l0, _face = l._face + f0, _type = l._type }; n._trims.AddRange(l._trims.Select(t => t + t0)); _loops.Add(n); }
      foreach (var t in o._trims) _trims.Add(new BrepTrim { _b = this, _i = t._i + t0, _edge = t._edge < 0 ? -1 : t._edge + e0, _loop = t._loop + l0, _rev = t._rev, _type = t._type });
    }
    static bool SameCurve(Curve a, Curve b, double tol, out bool reversed)
    {
      reversed = false; if (a.PointAtStart.DistanceTo(b.PointAtStart) <= tol && a.PointAtEnd.DistanceTo(b.PointAtEnd) <= tol) reversed = false;
      else if (a.PointAtStart.DistanceTo(b.PointAtEnd) <= tol && a.PointAtEnd.DistanceTo(b.PointAtStart) <= tol) reversed = true; else return false;
      for (int i = 1; i < 8; i++) { var p = a.PointAt(a.Domain.ParameterAt(i / 8.0)); b.ClosestPoint(p, out double t); if (b.PointAt(t).DistanceTo(p) > tol) return false; }
      return true;
    }
    /// <summary>Merges naked edges lying on each other; returns how many were joined.</summary>
    internal int JoinNakedEdges(double tol)
    {
      int n = 0;
      for (int i = 0; i < _edges.Count; i++)
        for (int j = i + 1; j < _edges.Count; j++)
        {
          var a = _edges[i]; var b = _edges[j]; if (a._trims.Count == 0 || b._trims.Count == 0 || a._trims.Count > 1 || b._trims.Count > 1) continue;
          if (!SameCurve(a.EdgeCurve, b.EdgeCurve, tol, out bool rev)) continue;
          foreach (var t in b._trims) { _trims[t]._edge = a._i; if (rev) _trims[t]._rev = !_trims[t]._rev; _trims[t].Invalidate(); a._trims.Add(t); }
          b._trims.Clear(); a.Tolerance = Math.Max(a.Tolerance, 0); n++;
        }
      if (n > 0) Compact(); return n;
    }
    public bool Compact()
    {
      var keepE = _edges.Where(e => e._trims.Count > 0).ToList(); var emap = new Dictionary<int, int>(); for (int i = 0; i < keepE.Count; i++) emap[keepE[i]._i] = i;
      foreach (var t in _trims) t._edge = t._edge >= 0 && emap.ContainsKey(t._edge) ? emap[t._edge] : -1;
      for (int i = 0; i < keepE.Count; i++) keepE[i]._i = i; _edges = keepE;
      var usedV = _edges.SelectMany(e => new[] { e._v0, e._v1 }).Distinct().OrderBy(x => x).ToList(); var vmap = new Dictionary<int, int>(); for (int i = 0; i < usedV.Count; i++) vmap[usedV[i]] = i;
      _vertices = usedV.Select((v, i) => new BrepVertex(this, i, _vertices[v].Location)).ToList(); foreach (var e in _edges) { e._v0 = vmap[e._v0]; e._v1 = vmap[e._v1]; }
      // merge coincident vertices created by different faces
      for (int i = 0; i < _vertices.Count; i++) for (int j = _vertices.Count - 1; j > i; j--)
          if (_vertices[i].Location.DistanceTo(_vertices[j].Location) <= 1e-9)
          {
            foreach (var e in _edges) { if (e._v0 == j) e._v0 = i; if (e._v1 == j) e._v1 = i; if (e._v0 > j) e._v0--; if (e._v1 > j) e._v1--; }
            _vertices.RemoveAt(j); for (int k = j; k < _vertices.Count; k++) _vertices[k]._i = k;
          }
      var usedC = _edges.Select(e => e._c3).Distinct().OrderBy(x => x).ToList(); var cmap = new Dictionary<int, int>(); for (int i = 0; i < usedC.Count; i++) cmap[usedC[i]] = i;
      _curves3d = usedC.Select(c => _curves3d[c]).ToList(); foreach (var e in _edges) e._c3 = cmap[e._c3];
      return true;
    }
    internal Brep ExtractFaces(IEnumerable<int> faceIndices)
    {
      var b = new Brep();
      foreach (var fi in faceIndices)
      {
        var f = _faces[fi]; var loops = f._loops.Select(l => _loops[l].To3dCurve()).ToList(); var nf = b.AddFace((Surface)_surfaces[f._s].Duplicate(), loops, 1e-9); nf._rev = f._rev; nf._untrimmed = f._untrimmed;
      }
      b.JoinNakedEdges(1e-9); return b;
    }
    internal Brep[] GetConnectedComponents()
    {
      var seen = new bool[_faces.Count]; var res = new List<Brep>();
      for (int i = 0; i < _faces.Count; i++)
      {
        if (seen[i]) continue; var group = new List<int>(); var st = new Stack<int>(); st.Push(i); seen[i] = true;
        while (st.Count > 0) { int f = st.Pop(); group.Add(f); foreach (var a in _faces[f].AdjacentFaces()) if (!seen[a]) { seen[a] = true; st.Push(a); } }
        res.Add(_faces.Count == group.Count ? (Brep)Duplicate() : ExtractFaces(group.OrderBy(x => x)));
      }
      return res.ToArray();
    }

    public Brep DuplicateBrep() => (Brep)Duplicate();
    public override GeometryBase Duplicate() { var b = new Brep(); b.Append(this); return b; }
    public Curve[] DuplicateEdgeCurves() => DuplicateEdgeCurves(false);
    internal Curve[] DuplicateEdgeCurves(bool nakedOnly) => _edges.Where(e => !nakedOnly || e._trims.Count == 1).Select(e => e.DuplicateCurve()).ToArray();
    public Curve[] DuplicateNakedEdgeCurves(bool outer, bool inner) => _edges.Where(e => e._trims.Count == 1 && (_loops[_trims[e._trims[0]]._loop]._type == BrepLoopType.Outer ? outer : inner)).Select(e => e.DuplicateCurve()).ToArray();
    public Point3d[] DuplicateVertices() => _vertices.Select(v => v.Location).ToArray();
    public void Flip() { foreach (var f in _faces) f._rev = !f._rev; }
    public override bool Transform(Transform x)
    {
      foreach (var s in _surfaces) s.Transform(x); foreach (var c in _curves3d) c.Transform(x); foreach (var v in _vertices) v.Transform(x); foreach (var t in _trims) t.Invalidate();
      bool mirror = x.M00 * (x.M11 * x.M22 - x.M12 * x.M21) - x.M01 * (x.M10 * x.M22 - x.M12 * x.M20) + x.M02 * (x.M10 * x.M21 - x.M11 * x.M20) < 0; if (mirror) Flip(); return true;
    }
    internal override IEnumerable<Point3d> BoxPoints() => _faces.SelectMany(f => f.BoxPoints()).Concat(_vertices.Select(v => v.Location));
    public double GetArea() => AreaMassProperties.Compute(this)?.Area ?? 0;
    /// <summary>
    /// Both tolerances are ignored in this stub. The area is the same mesh-based value as
    /// GetArea().
    /// </summary>
    public double GetArea(double relativeTolerance, double absoluteTolerance) => GetArea();
    public bool ClosestPoint(Point3d testPoint, out Point3d closestPoint, out ComponentIndex ci, out double s, out double t, double maximumDistance, out Vector3d normal)
    {
      closestPoint = Point3d.Unset; ci = ComponentIndex.Unset; s = t = RhinoMath.UnsetValue; normal = Vector3d.Unset; double best = double.MaxValue;
      foreach (var f in _faces)
      {
        f.ClosestPoint(testPoint, out double u, out double v); var p = f.PointAt(u, v);
        if (!BrepMesher.InsideFace(f, u, v))
        {
          // outside the trims: nearest point on the face's boundary
          double bb = double.MaxValue;
          foreach (var l in f._loops) { var c = _loops[l].To3dCurve(); if (c == null) continue; c.ClosestPoint(testPoint, out double tc); var q = c.PointAt(tc); if (q.DistanceTo(testPoint) < bb) { bb = q.DistanceTo(testPoint); p = q; } }
          f.ClosestPoint(p, out u, out v);
        }
        double d = p.DistanceTo(testPoint); if (d < best) { best = d; closestPoint = p; ci = new ComponentIndex(ComponentIndexType.BrepFace, f._i); s = u; t = v; normal = f.NormalAt(u, v); }
      }
      return best < double.MaxValue && (maximumDistance <= 0 || best <= maximumDistance);
    }
    public Brep CapPlanarHoles(double tolerance)
    {
      var naked = DuplicateEdgeCurves(true); if (naked.Length == 0) return null; var loops = Curve.JoinCurves(naked, tolerance).Where(c => c.IsClosed && c.IsPlanar(tolerance)).ToList(); if (loops.Count == 0) return null;
      var caps = CreatePlanarBreps(loops, tolerance); if (caps == null) return null; var b = DuplicateBrep(); foreach (var c in caps) b.Append(c); b.JoinNakedEdges(tolerance);
      if (b.IsSolid && b.SolidOrientation == BrepSolidOrientation.Inward) b.Flip(); return b;
    }
    public Brep RemoveHoles(double tolerance)
    {
      var b = new Brep(); foreach (var f in _faces) { var o = f.OuterLoop; if (o == null) continue; var nf = b.AddFace((Surface)_surfaces[f._s].Duplicate(), new[] { o.To3dCurve() }, tolerance); nf._rev = f._rev; }
      b.JoinNakedEdges(tolerance); return b;
    }
    /// <summary>
    /// Never merges anything and always returns false in this stub. RhinoCommon merges adjacent
    /// coplanar faces and returns true when it did.
    /// </summary>
    public bool MergeCoplanarFaces(double tolerance) => false;
    /// <summary>
    /// Always an empty array in this stub. RhinoCommon cuts the brep with the cutter and returns
    /// the pieces.
    /// </summary>
    public Brep[] Split(Brep cutter, double intersectionTolerance) => new Brep[0];
  }

  public class AreaMassProperties
  {
    public double Area { get; private set; }
    public Point3d Centroid { get; private set; }
    public static AreaMassProperties Compute(Curve closedPlanarCurve) => Compute(closedPlanarCurve, 1e-6);
    /// <summary>Area and centroid of the polygon the curve traces (fine sampling) in its plane.</summary>
    internal static AreaMassProperties Compute(Curve closedPlanarCurve, double planarTolerance)
    {
      if (closedPlanarCurve == null || !closedPlanarCurve.IsClosed || !closedPlanarCurve.TryGetPlane(out Plane pl, Math.Max(planarTolerance, 1e-6))) return null;
      var c = closedPlanarCurve; var pts = (c.TryGetPolyline(out Polyline poly) ? (IEnumerable<Point3d>)poly : c.Sample(64).Select(s => c.Eval(s))).Select(p => { pl.ClosestParameter(p, out double u, out double v); return (u, v); }).ToList();
      double a = 0, cx = 0, cy = 0;
      for (int i = 0; i + 1 < pts.Count; i++) { double cr = pts[i].u * pts[i + 1].v - pts[i + 1].u * pts[i].v; a += cr; cx += (pts[i].u + pts[i + 1].u) * cr; cy += (pts[i].v + pts[i + 1].v) * cr; }
      if (Math.Abs(a) < 1e-300) return null; cx /= 3 * a; cy /= 3 * a; return new AreaMassProperties { Area = Math.Abs(a / 2), Centroid = pl.PointAt(cx, cy) };
    }
    public static AreaMassProperties Compute(Brep brep)
    {
      if (brep == null) return null; var m = BrepMesher.Mesh(brep); return m == null ? null : Compute(m);
    }
    public static AreaMassProperties Compute(Surface surface) => Compute(surface?.ToBrep());
    public static AreaMassProperties Compute(Mesh mesh)
    {
      if (mesh == null) return null; double a = 0; var c = Vector3d.Zero; var v = mesh.Vertices;
      foreach (var f in mesh.Faces) foreach (var (p, q, r) in f.Triangles(v)) { double ta = Vector3d.CrossProduct(q - p, r - p).Length / 2; a += ta; c += ta * new Vector3d(p + q + r) / 3; }
      return a <= 0 ? null : new AreaMassProperties { Area = a, Centroid = new Point3d(c / a) };
    }
  }

  public class VolumeMassProperties
  {
    public double Volume { get; private set; }
    public Point3d Centroid { get; private set; }
    public static VolumeMassProperties Compute(Brep brep) => brep == null || !brep.IsSolid ? null : Compute(BrepMesher.Mesh(brep));
    /// <summary>Divergence theorem over the closed mesh's triangles.</summary>
    public static VolumeMassProperties Compute(Mesh mesh)
    {
      if (mesh == null || mesh.Faces.Count == 0) return null; double vol = 0; var c = Vector3d.Zero; var v = mesh.Vertices;
      foreach (var f in mesh.Faces) foreach (var (p, q, r) in f.Triangles(v)) { double tv = new Vector3d(p) * Vector3d.CrossProduct(new Vector3d(q), new Vector3d(r)) / 6; vol += tv; c += tv * new Vector3d(p + q + r) / 4; }
      if (Math.Abs(vol) < 1e-300) return null; return new VolumeMassProperties { Volume = Math.Abs(vol), Centroid = new Point3d(c / vol) };
    }
  }
}

namespace Rhino.Geometry.Collections
{
  public class BrepVertexList : IEnumerable<BrepVertex>
  {
    readonly Brep _b; internal BrepVertexList(Brep b) { _b = b; }
    public IEnumerator<BrepVertex> GetEnumerator() => _b._vertices.GetEnumerator();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public class BrepEdgeList : IEnumerable<BrepEdge>
  {
    readonly Brep _b; internal BrepEdgeList(Brep b) { _b = b; }
    public int Count => _b._edges.Count;
    public BrepEdge this[int i] => _b._edges[i];
    /// <summary>Splits the edge's curve at the parameters; returns how many splits were made.</summary>
    public int SplitEdgeAtParameters(int edgeIndex, IEnumerable<double> edgeParameters)
    {
      var e = _b._edges[edgeIndex]; var ts = edgeParameters.Where(t => t > e.Domain.Min && t < e.Domain.Max).Distinct().OrderBy(t => t).ToList(); if (ts.Count == 0) return 0;
      var pieces = e.EdgeCurve.Split(ts); if (pieces == null || pieces.Length < 2) return 0;
      // rebuild: first piece keeps the edge, later pieces get new edges with new trims in every loop using the edge
      _b._curves3d[e._c3] = pieces[0]; int v1 = e._v1; e._v1 = _b.AddVertex(pieces[0].PointAtEnd, 0);
      int prev = e._i;
      for (int k = 1; k < pieces.Length; k++)
      {
        _b._curves3d.Add(pieces[k]); var ne = new BrepEdge { _b = _b, _i = _b._edges.Count, _c3 = _b._curves3d.Count - 1, _v0 = _b.AddVertex(pieces[k].PointAtStart, 0), _v1 = k == pieces.Length - 1 ? v1 : _b.AddVertex(pieces[k].PointAtEnd, 0) }; _b._edges.Add(ne);
        foreach (var ti in e._trims.ToList())
        {
          var tr = _b._trims[ti]; var loop = _b._loops[tr._loop]; int pos = loop._trims.IndexOf(ti);
          var nt = new BrepTrim { _b = _b, _i = _b._trims.Count, _edge = ne._i, _loop = tr._loop, _rev = tr._rev, _type = tr._type }; _b._trims.Add(nt); ne._trims.Add(nt._i);
          int prevPos = loop._trims.FindIndex(x => _b._trims[x]._edge == prev && _b._trims[x]._loop == tr._loop);
          loop._trims.Insert(tr._rev ? prevPos : prevPos + 1, nt._i); tr.Invalidate();
        }
        prev = ne._i;
      }
      return pieces.Length - 1;
    }
    public IEnumerator<BrepEdge> GetEnumerator() => _b._edges.GetEnumerator();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public class BrepFaceList : IEnumerable<BrepFace>
  {
    readonly Brep _b; internal BrepFaceList(Brep b) { _b = b; }
    public int Count => _b._faces.Count;
    public BrepFace this[int i] => _b._faces[i];
    /// <summary>
    /// An empty body in this stub. RhinoCommon shrinks the surfaces under the faces toward their
    /// trims.
    /// </summary>
    public void ShrinkFaces() { }
    /// <summary>
    /// Does nothing and always returns false in this stub. RhinoCommon splits faces at tangent
    /// discontinuities and reports whether it split any.
    /// </summary>
    public bool SplitFacesAtTangents() => false;
    /// <summary>
    /// Does nothing and always returns false in this stub. RhinoCommon splits faces whose surfaces
    /// have kinks and reports whether it split any.
    /// </summary>
    public bool SplitKinkyFaces() => false;
    public IEnumerator<BrepFace> GetEnumerator() => _b._faces.GetEnumerator();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public class BrepLoopList : IEnumerable<BrepLoop>
  {
    readonly Brep _b; readonly List<int> _idx; internal BrepLoopList(Brep b, List<int> idx) { _b = b; _idx = idx; }
    public int Count => _idx?.Count ?? _b._loops.Count;
    public BrepLoop this[int i] => _b._loops[_idx == null ? i : _idx[i]];
    public IEnumerator<BrepLoop> GetEnumerator() { for (int i = 0; i < Count; i++) yield return this[i]; }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public class BrepTrimList : IEnumerable<BrepTrim>
  {
    readonly Brep _b; readonly List<int> _idx; internal BrepTrimList(Brep b, List<int> idx) { _b = b; _idx = idx; }
    public int Count => _idx?.Count ?? _b._trims.Count;
    public BrepTrim this[int i] => _b._trims[_idx == null ? i : _idx[i]];
    public IEnumerator<BrepTrim> GetEnumerator() { for (int i = 0; i < Count; i++) yield return this[i]; }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public class BrepSurfaceList : IEnumerable<Surface>
  {
    readonly Brep _b; internal BrepSurfaceList(Brep b) { _b = b; }
    public Surface this[int i] => _b._surfaces[i];
    public IEnumerator<Surface> GetEnumerator() => _b._surfaces.GetEnumerator();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public class BrepCurveList : IEnumerable<Curve>
  {
    readonly List<Curve> _c; internal BrepCurveList(List<Curve> c) { _c = c; }
    public int Count => _c.Count;
    public Curve this[int i] => _c[i];
    public IEnumerator<Curve> GetEnumerator() => _c.GetEnumerator();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
