// Stand-in for Rhino (RhinoCommon): GeometryBase and the curves (line, polyline, arc, NURBS, poly), points and text dots.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;

namespace Rhino.Geometry
{
  public enum CurveEnd { None = 0, Start = 1, End = 2, Both = 3 }
  public enum CurveExtensionStyle { Line = 0, Arc = 1, Smooth = 2 }
  public enum CurveKnotStyle { Uniform = 0, Chord = 1, ChordSquareRoot = 2, UniformPeriodic = 3, ChordPeriodic = 4, ChordSquareRootPeriodic = 5 }
  [Flags] public enum CurveSimplifyOptions { None = 0, SplitAtFullyMultipleKnots = 1, RebuildLines = 2, RebuildArcs = 4, RebuildRationals = 8, AdjustG1 = 16, Merge = 32, All = 63 }
  public enum Continuity { None = 0, C0_continuous = 1, C1_continuous = 2, C2_continuous = 3, G1_continuous = 4, G2_continuous = 5, C0_locus_continuous = 6, C1_locus_continuous = 7, C2_locus_continuous = 8, G1_locus_continuous = 9, G2_locus_continuous = 10, Cinfinity_continuous = 11, Gsmooth_continuous = 12 }
  internal enum CurveOrientation { Undefined = 0, Clockwise = -1, CounterClockwise = 1 }
  public enum PointContainment { Unset, Inside, Outside, Coincident }

  public abstract class GeometryBase : IDisposable
  {
    /// <summary>
    /// Does nothing in this stub; in RhinoCommon, Dispose releases the native geometry that the
    /// managed object wraps.
    /// </summary>
    public void Dispose() { }
    public virtual bool IsValid => true;
    public virtual ObjectType ObjectType => ObjectType.None;
    /// <summary>Points whose box is the geometry's box (exact or sampled).</summary>
    internal abstract IEnumerable<Point3d> BoxPoints();
    public abstract bool Transform(Transform xform);
    public bool Translate(Vector3d v) => Transform(Rhino.Geometry.Transform.Translation(v));
    public bool Scale(double s) => Transform(Rhino.Geometry.Transform.Scale(Point3d.Origin, s));
    /// <summary>
    /// The accurate flag is ignored here, and the box always comes from BoxPoints. For most curves
    /// those are 32 samples per span, so an extreme between samples can fall outside the box. For
    /// non-rational NURBS the control points are added, which can make the box loose. RhinoCommon's
    /// accurate box is tight.
    /// </summary>
    public BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(BoxPoints());
    public BoundingBox GetBoundingBox(Transform xform) => new BoundingBox(BoxPoints(), xform);
    public BoundingBox GetBoundingBox(Plane plane) => new BoundingBox(BoxPoints(), Rhino.Geometry.Transform.ChangeBasis(Plane.WorldXY, plane));
    public virtual GeometryBase Duplicate() => (GeometryBase)MemberwiseClone();
    /// <summary>
    /// Returns true and leaves the object as it is, while RhinoCommon may convert it (an arc curve
    /// to NURBS, for example) so that squishy transforms can act on it. In this stub an ArcCurve
    /// stays an arc, so SpaceMorph.Morph reaches its default case and returns false for it.
    /// </summary>
    public virtual bool MakeDeformable() => true;
  }

  /// <summary>A point-by-point deformation of space; geometry with control points or vertices is moved point by point.</summary>
  public abstract class SpaceMorph
  {
    public abstract Point3d MorphPoint(Point3d point);
    public bool Morph(GeometryBase geometry)
    {
      switch (geometry)
      {
        case Point p: p.Location = MorphPoint(p.Location); return true;
        case TextDot d: d.Point = MorphPoint(d.Point); return true;
        case LineCurve l: l.Line = new Line(MorphPoint(l.Line.From), MorphPoint(l.Line.To)); return true;
        case PolylineCurve pl: for (int i = 0; i < pl._pts.Count; i++) pl._pts[i] = MorphPoint(pl._pts[i]); return true;
        case NurbsCurve n: for (int i = 0; i < n._cv.Length; i++) n._cv[i] = MorphPoint(n._cv[i]); return true;
        case PolyCurve pc: return pc.Flat().All(Morph);
        case Mesh m: for (int i = 0; i < m._v.Count; i++) m._v[i] = MorphPoint(m._v[i]); return true;
        default: return false;
      }
    }
  }

  public class Point : GeometryBase
  {
    internal Point(Point3d location) { Location = location; }
    public Point3d Location { get; set; }
    public override ObjectType ObjectType => ObjectType.Point;
    internal override IEnumerable<Point3d> BoxPoints() { yield return Location; }
    public override bool Transform(Transform x) { var p = Location; p.Transform(x); Location = p; return true; }
  }

  public class TextDot : GeometryBase
  {
    /// <summary>
    /// The text argument is dropped and no text is stored, unlike RhinoCommon's TextDot, which
    /// keeps it in its Text property.
    /// </summary>
    public TextDot(string text, Point3d location) { Point = location; }
    internal Point3d Point { get; set; }
    public override ObjectType ObjectType => ObjectType.TextDot;
    internal override IEnumerable<Point3d> BoxPoints() { yield return Point; }
    public override bool Transform(Transform x) { var p = Point; p.Transform(x); Point = p; return true; }
  }

  /// <summary>A curve: each kind evaluates on its own natural domain; Domain maps onto it linearly.</summary>
  public abstract class Curve : GeometryBase
  {
    Interval? _dom;
    protected internal abstract Interval NaturalDomain { get; }
    protected internal abstract Point3d Eval(double s);
    protected internal virtual Vector3d Deriv(double s)
    {
      var d = NaturalDomain; double h = Math.Max(1e-9, Math.Abs(d.Length) * 1e-6);
      double a = Math.Max(d.Min, s - h), b = Math.Min(d.Max, s + h); return (Eval(b) - Eval(a)) / (b - a);
    }
    /// <summary>Natural-parameter breaks (kinks/spans), ends included.</summary>
    protected internal virtual double[] Spans() { var d = NaturalDomain; return new[] { d.T0, d.T1 }; }
    internal double ToNat(double t) { var d = Domain; var n = NaturalDomain; return d == n ? t : n.ParameterAt(d.NormalizedParameterAt(t)); }
    internal double FromNat(double s) { var d = Domain; var n = NaturalDomain; return d == n ? s : d.ParameterAt(n.NormalizedParameterAt(s)); }
    internal double DomainScale => NaturalDomain.Length == 0 ? 1 : Domain.Length / NaturalDomain.Length;

    public override ObjectType ObjectType => ObjectType.Curve;
    public Interval Domain { get => _dom ?? NaturalDomain; set => _dom = value; }
    public virtual int Degree => 3;
    public virtual int SpanCount => Spans().Length - 1;
    public override bool IsValid => Domain.IsValid && Domain.Length != 0;
    public virtual bool IsClosed { get { var d = NaturalDomain; var a = Eval(d.T0); return a.DistanceTo(Eval(d.T1)) <= RhinoMath.ZeroTolerance && (a.DistanceTo(Eval(d.ParameterAt(0.5))) > RhinoMath.ZeroTolerance || a.DistanceTo(Eval(d.ParameterAt(0.3))) > RhinoMath.ZeroTolerance); } }
    public virtual bool IsPeriodic => false;
    public Point3d PointAt(double t) => Eval(ToNat(t));
    public Point3d PointAtStart => PointAt(Domain.T0);
    public Point3d PointAtEnd => PointAt(Domain.T1);
    public Vector3d TangentAt(double t) { var v = Deriv(ToNat(t)); v.Unitize(); return v; }
    public Vector3d TangentAtStart => TangentAt(Domain.T0);
    public Vector3d TangentAtEnd => TangentAt(Domain.T1);
    public virtual bool SetStartPoint(Point3d p) => false;
    public virtual bool SetEndPoint(Point3d p) => false;
    public virtual bool Reverse() => false;
    public virtual NurbsCurve ToNurbsCurve() => null;
    public virtual Curve DuplicateCurve() => (Curve)Duplicate();
    internal override IEnumerable<Point3d> BoxPoints() => Sample(32).Select(s => Eval(s));

    /// <summary>Natural parameters: n steps in each span.</summary>
    internal List<double> Sample(int perSpan)
    {
      var sp = Spans(); var r = new List<double>();
      for (int i = 0; i + 1 < sp.Length; i++) for (int j = 0; j < perSpan; j++) r.Add(sp[i] + (sp[i + 1] - sp[i]) * j / perSpan);
      r.Add(sp[sp.Length - 1]); return r;
    }
    static readonly double[] GX = { -0.9061798459386640, -0.5384693101056831, 0, 0.5384693101056831, 0.9061798459386640 };
    static readonly double[] GW = { 0.2369268850561891, 0.4786286704993665, 0.5688888888888889, 0.4786286704993665, 0.2369268850561891 };
    /// <summary>Length between natural parameters a and b.</summary>
    internal virtual double NatLength(double a, double b)
    {
      if (a == b) return 0; if (a > b) { var t = a; a = b; b = t; }
      var cuts = new List<double> { a }; foreach (var s in Spans()) if (s > a && s < b) cuts.Add(s); cuts.Add(b);
      double len = 0;
      for (int i = 0; i + 1 < cuts.Count; i++)
      {
        const int n = 16; double h = (cuts[i + 1] - cuts[i]) / n;
        for (int j = 0; j < n; j++) { double c = cuts[i] + (j + 0.5) * h; for (int k = 0; k < 5; k++) len += GW[k] * h / 2 * Deriv(c + GX[k] * h / 2).Length; }
      }
      return len;
    }
    public double GetLength() => NatLength(NaturalDomain.T0, NaturalDomain.T1);
    internal double GetLength(Interval subdomain) => NatLength(ToNat(subdomain.T0), ToNat(subdomain.T1));
    /// <summary>Cumulative arc length at fine natural-parameter samples.</summary>
    internal (double[] s, double[] L) LengthTable()
    {
      var ss = Sample(16).ToArray(); var L = new double[ss.Length]; for (int i = 1; i < ss.Length; i++) L[i] = L[i - 1] + NatLength(ss[i - 1], ss[i]); return (ss, L);
    }
    internal double NatAtLength(double len) => NatAtLength(len, LengthTable());
    internal double NatAtLength(double len, (double[] s, double[] L) tab)
    {
      var (ss, L) = tab; int n = ss.Length - 1; if (len <= 0) return ss[0]; if (len >= L[n]) return ss[n];
      int i = Array.BinarySearch(L, len); if (i >= 0) return ss[i]; i = ~i - 1; double lo = ss[i], hi = ss[i + 1];
      for (int k = 0; k < 50; k++) { double m = 0.5 * (lo + hi); if (L[i] + NatLength(ss[i], m) < len) lo = m; else hi = m; }
      return 0.5 * (lo + hi);
    }
    public Point3d PointAtNormalizedLength(double length) => Eval(NatAtLength(length * GetLength()));

    /// <summary>Closest natural parameter: sampling, then golden-section refinement.</summary>
    internal virtual double NatClosest(Point3d p)
    {
      var s = Sample(64); int bi = 0; double bd = double.MaxValue;
      for (int i = 0; i < s.Count; i++) { double d = Eval(s[i]).DistanceToSquared(p); if (d < bd) { bd = d; bi = i; } }
      double a = s[Math.Max(0, bi - 1)], b = s[Math.Min(s.Count - 1, bi + 1)]; const double g = 0.6180339887498949;
      double x1 = b - g * (b - a), x2 = a + g * (b - a), f1 = Eval(x1).DistanceToSquared(p), f2 = Eval(x2).DistanceToSquared(p);
      for (int i = 0; i < 80 && b - a > 1e-14; i++)
      {
        if (f1 < f2) { b = x2; x2 = x1; f2 = f1; x1 = b - g * (b - a); f1 = Eval(x1).DistanceToSquared(p); }
        else { a = x1; x1 = x2; f1 = f2; x2 = a + g * (b - a); f2 = Eval(x2).DistanceToSquared(p); }
      }
      double r = 0.5 * (a + b); return Eval(r).DistanceToSquared(p) <= bd ? r : s[bi];
    }
    public bool ClosestPoint(Point3d testPoint, out double t) { t = FromNat(NatClosest(testPoint)); return IsValid; }
    public bool ClosestPoint(Point3d testPoint, out double t, double maximumDistance)
    {
      t = FromNat(NatClosest(testPoint)); return IsValid && (maximumDistance <= 0 || PointAt(t).DistanceTo(testPoint) <= maximumDistance);
    }

    public double[] DivideByCount(int segmentCount, bool includeEnds)
    {
      if (segmentCount < 1 || !IsValid) return null; var tab = LengthTable(); double len = tab.L[tab.L.Length - 1]; var r = new List<double>(); bool closed = IsClosed;
      for (int i = 0; i <= segmentCount; i++) { if (!includeEnds && (i == 0 || i == segmentCount)) continue; if (closed && i == segmentCount) continue; r.Add(FromNat(NatAtLength(len * i / segmentCount, tab))); }
      return r.ToArray();
    }
    public double[] DivideByCount(int segmentCount, bool includeEnds, out Point3d[] points)
    {
      var t = DivideByCount(segmentCount, includeEnds); points = t?.Select(PointAt).ToArray(); return t;
    }
    public double[] DivideByLength(double segmentLength, bool includeEnds) => DivideByLength(segmentLength, includeEnds, false);
    public double[] DivideByLength(double segmentLength, bool includeEnds, bool reverse)
    {
      var tab = LengthTable(); double len = tab.L[tab.L.Length - 1]; if (segmentLength <= 0 || segmentLength > len || !IsValid) return null; var r = new List<double>(); bool closed = IsClosed;
      int n = (int)Math.Floor(len / segmentLength + 1e-9);
      for (int i = 0; i <= n; i++)
      {
        if (!includeEnds && i == 0) continue; double l = reverse ? len - i * segmentLength : i * segmentLength;
        if (closed && i > 0 && Math.Abs(i * segmentLength - len) < 1e-9) continue; r.Add(FromNat(NatAtLength(l, tab)));
      }
      if (includeEnds && !closed && Math.Abs(n * segmentLength - len) > 1e-9) r.Add(reverse ? Domain.T0 : Domain.T1);
      return r.ToArray();
    }

    // shape queries
    List<Point3d> ShapePoints() => Sample(16).Select(s => Eval(s)).ToList();
    public bool IsLinear() => IsLinear(RhinoMath.ZeroTolerance);
    public virtual bool IsLinear(double tolerance)
    {
      var pts = ShapePoints(); var l = new Line(pts[0], pts[pts.Count - 1]); if (l.Length <= tolerance) return false;
      return pts.All(p => l.DistanceTo(p, true) <= tolerance) && Math.Abs(GetLength() - l.Length) <= Math.Max(tolerance, 1e-9 * l.Length);
    }
    public bool IsPlanar() => IsPlanar(RhinoMath.ZeroTolerance);
    internal bool IsPlanar(double tolerance) => TryGetPlane(out Plane _, tolerance) || IsLinear(tolerance);
    public bool TryGetPlane(out Plane plane) => TryGetPlane(out plane, RhinoMath.ZeroTolerance);
    public virtual bool TryGetPlane(out Plane plane, double tolerance)
    {
      plane = Plane.Unset; var pts = ShapePoints(); if (IsLinear(tolerance)) return false;
      if (Plane.FitPlaneToPoints(pts, out Plane pl) != PlaneFitResult.Success) return false;
      if (!pts.All(p => Math.Abs(pl.DistanceTo(p)) <= Math.Max(tolerance, 1e-9))) return false;
      var x = TangentAtStart; if (x.IsParallelTo(pl.ZAxis) == 0 && !x.IsTiny()) { var xd = x - (x * pl.ZAxis) * pl.ZAxis; pl = new Plane(pl.Origin, xd, Vector3d.CrossProduct(pl.ZAxis, xd)); }
      pl.Origin = PointAtStart; plane = pl; return true;
    }
    public virtual bool IsArc(double tolerance) => TryGetArc(out Arc _, tolerance);
    public virtual bool TryGetArc(out Arc arc, double tolerance)
    {
      arc = Arc.Unset; var d = NaturalDomain; var a = Eval(d.T0); var m = Eval(d.Mid); var e = Eval(d.T1);
      Arc c;
      if (IsClosed) { var q = Eval(d.ParameterAt(0.25)); var cc = new Circle(a, q, m); if (!cc.IsValid) return false; c = new Arc(cc, 2 * Math.PI); cc.ClosestParameter(a, out double t0); c.AngleDomain = new Interval(t0, t0 + 2 * Math.PI); }
      else { c = new Arc(a, m, e); if (!c.IsValid) return false; }
      var tol = Math.Max(tolerance, 1e-9 * c.Radius);
      foreach (var p in ShapePoints()) if (Math.Abs(c.Center.DistanceTo(p) - c.Radius) > tol || Math.Abs(c.Plane.DistanceTo(p)) > tol) return false;
      if (Math.Abs(GetLength() - c.Length) > Math.Max(tol, 1e-6 * c.Length)) return false;
      arc = c; return true;
    }
    /// <summary>Polyline whose segments stay within the tolerance of the curve (kinks kept).</summary>
    public bool TryGetPolyline(out Polyline polyline) => TryGetPolyline(out polyline, out double[] _);
    public virtual bool TryGetPolyline(out Polyline polyline, out double[] parameters) { polyline = null; parameters = null; return false; }
    internal CurveOrientation ClosedCurveOrientation(Vector3d upDirection)
    {
      if (!IsClosed) return CurveOrientation.Undefined; var pts = ShapePoints(); var a = Vector3d.Zero;
      for (int i = 0; i + 1 < pts.Count; i++) a += Vector3d.CrossProduct(new Vector3d(pts[i]), new Vector3d(pts[i + 1]));
      double s = a * upDirection; return s > 0 ? CurveOrientation.CounterClockwise : s < 0 ? CurveOrientation.Clockwise : CurveOrientation.Undefined;
    }
    /// <summary>Containment of a point in a closed planar curve (ray crossing in the plane).</summary>
    public PointContainment Contains(Point3d testPoint, Plane plane, double tolerance)
    {
      if (!IsClosed) return PointContainment.Unset; var pts = ShapePoints().Select(p => { plane.ClosestParameter(p, out double u, out double v); return new Point2d(u, v); }).ToList();
      plane.ClosestParameter(testPoint, out double x, out double y);
      if (PointAt(FromNat(NatClosest(plane.ClosestPoint(testPoint)))).DistanceTo(plane.ClosestPoint(testPoint)) <= tolerance) return PointContainment.Coincident;
      bool inside = false;
      for (int i = 0, j = pts.Count - 1; i < pts.Count; j = i++)
        if ((pts[i].Y > y) != (pts[j].Y > y) && x < (pts[j].X - pts[i].X) * (y - pts[i].Y) / (pts[j].Y - pts[i].Y) + pts[i].X) inside = !inside;
      return inside ? PointContainment.Inside : PointContainment.Outside;
    }

    // edits
    public virtual Curve Trim(double t0, double t1) => null;
    internal Curve[] Split(IEnumerable<double> t)
    {
      var ts = t.Where(x => x > Domain.Min && x < Domain.Max).Distinct().OrderBy(x => x).ToList(); ts.Insert(0, Domain.T0); ts.Add(Domain.T1);
      var r = new List<Curve>(); for (int i = 0; i + 1 < ts.Count; i++) { var c = Trim(ts[i], ts[i + 1]); if (c != null) r.Add(c); }
      return r.ToArray();
    }
    public Curve Extend(CurveEnd side, double length, CurveExtensionStyle style)
    {
      // Only LineCurve, PolylineCurve, ArcCurve (for the Arc and Smooth styles) and non-empty
      // PolyCurve extend themselves. Every NurbsCurve, and an arc with the Line style, instead
      // gets a PolyCurve with straight tangent segments added, whatever the style. RhinoCommon
      // honours the Arc and Smooth styles for NURBS curves as well.
      if (length <= 0) return DuplicateCurve(); var r = ExtendLocal(side, length, style); if (r != null) return r;
      var pc = new PolyCurve();
      if (side.HasFlag(CurveEnd.Start)) pc.Append(new LineCurve(PointAtStart - TangentAtStart * length, PointAtStart));
      pc.Append(DuplicateCurve());
      if (side.HasFlag(CurveEnd.End)) pc.Append(new LineCurve(PointAtEnd, PointAtEnd + TangentAtEnd * length));
      return pc;
    }
    internal virtual Curve ExtendLocal(CurveEnd side, double length, CurveExtensionStyle style) => null;
    public Curve ExtendByLine(CurveEnd side, IEnumerable<GeometryBase> geometry)
    {
      // extend along the end tangents to the nearest hit on the given curves; null when nothing is hit
      Curve r = DuplicateCurve(); bool any = false;
      foreach (var end in new[] { CurveEnd.Start, CurveEnd.End })
      {
        if (!side.HasFlag(end)) continue; var p = end == CurveEnd.Start ? r.PointAtStart : r.PointAtEnd; var d = end == CurveEnd.Start ? -r.TangentAtStart : r.TangentAtEnd;
        double best = double.MaxValue;
        // Only Curve boundaries are tested, so surfaces and Breps in the list are silently
        // skipped. RhinoCommon's ExtendByLine also extends to surface and Brep boundaries.
        foreach (var g in geometry.OfType<Curve>())
        {
          var ray = new LineCurve(p, p + d * 1e7); var ev = Rhino.Geometry.Intersect.Intersection.CurveCurve(ray, g, 1e-6, 1e-6);
          if (ev == null) continue; foreach (var e in ev) { double dist = e.PointA.DistanceTo(p); if (dist > 1e-9 && dist < best) best = dist; }
        }
        if (best == double.MaxValue) continue; any = true;
        r = r.Extend(end, best, CurveExtensionStyle.Line);
      }
      return any ? r : null;
    }
    /// <summary>
    /// The degree and both tolerances are ignored, and the curve is only converted with
    /// ToNurbsCurve, which gives null for a mixed PolyCurve. RhinoCommon fits a new curve of the
    /// requested degree.
    /// </summary>
    public virtual Curve Fit(int degree, double fitTolerance, double angleTolerance) => ToNurbsCurve();
    /// <summary>
    /// The options and the angle tolerance are ignored, and only a whole-curve replacement by a
    /// line or an open arc is tried. Anything else gives null. RhinoCommon applies the chosen
    /// options, such as merging segments and splitting at fully multiple knots.
    /// </summary>
    public virtual Curve Simplify(CurveSimplifyOptions options, double distanceTolerance, double angleToleranceRadians)
    {
      if (IsLinear(distanceTolerance)) return new LineCurve(PointAtStart, PointAtEnd);
      if (!IsClosed && TryGetArc(out Arc a, distanceTolerance)) return new ArcCurve(a);
      return null;
    }
    /// <summary>
    /// angleTolerance, minimumLength and maximumLength are ignored. A segment that is not a line,
    /// polyline or arc becomes chords only: the uniform split is doubled from 8 until every chord
    /// midpoint is within tolerance or the count passes 4096. RhinoCommon also fits arcs to such
    /// segments.
    /// </summary>
    public PolyCurve ToArcsAndLines(double tolerance, double angleTolerance, double minimumLength, double maximumLength)
    {
      var pc = new PolyCurve(); var segs = this is PolyCurve p ? p.Explode() : new[] { this };
      foreach (var s in segs)
      {
        if (s is LineCurve || s is ArcCurve) { pc.Append(s.DuplicateCurve()); continue; }
        if (s.TryGetPolyline(out Polyline pl)) { for (int i = 0; i + 1 < pl.Count; i++) pc.Append(new LineCurve(pl[i], pl[i + 1])); continue; }
        if (s.IsLinear(tolerance)) { pc.Append(new LineCurve(s.PointAtStart, s.PointAtEnd)); continue; }
        if (s.TryGetArc(out Arc a, tolerance)) { pc.Append(new ArcCurve(a)); continue; }
        int n = 8; Polyline poly;
        while (true)
        {
          poly = new Polyline(Enumerable.Range(0, n + 1).Select(i => s.PointAt(s.Domain.ParameterAt((double)i / n))));
          bool ok = true; for (int i = 0; i < n && ok; i++) ok = new Line(poly[i], poly[i + 1]).DistanceTo(s.PointAt(s.Domain.ParameterAt((i + 0.5) / n)), true) <= tolerance;
          if (ok || n > 4096) break; n *= 2;
        }
        for (int i = 0; i + 1 < poly.Count; i++) pc.Append(new LineCurve(poly[i], poly[i + 1]));
      }
      return pc.SegmentCount > 0 ? pc : null;
    }
    public bool GetNextDiscontinuity(Continuity continuityType, double t0, double t1, out double t)
    {
      t = RhinoMath.UnsetValue; bool fwd = t1 > t0;
      var cands = Spans().Select(FromNat).Where(x => fwd ? x > t0 + 1e-12 && x < t1 : x < t0 - 1e-12 && x > t1).OrderBy(x => fwd ? x : -x);
      foreach (var c in cands)
      {
        // A C0 request never reports anything in this stub, so gaps between segments are not
        // found. Every other type is tested only as a change of tangent direction at span breaks,
        // so curvature jumps asked for by the C2 and G2 types, and speed changes for C1, are
        // missed. RhinoCommon distinguishes these types.
        if (continuityType == Continuity.C0_continuous || continuityType == Continuity.C0_locus_continuous) break;
        var a = Deriv(ToNat(c) - 1e-9); var b = Deriv(ToNat(c) + 1e-9); a.Unitize(); b.Unitize();
        if (a.IsParallelTo(b, 1e-6) != 1) { t = c; return true; }
      }
      return false;
    }
    public Curve[] DuplicateSegments() => this is PolyCurve p ? p.Explode().Select(c => c.DuplicateCurve()).ToArray() : TryGetPolyline(out Polyline pl) ? pl.GetSegments().Select(l => (Curve)new LineCurve(l)).ToArray() : new[] { DuplicateCurve() };
    public bool IsClosable(double tolerance)
    {
      if (IsClosed) return false; double gap = PointAtStart.DistanceTo(PointAtEnd); return gap <= tolerance && GetLength() > 10 * gap;
    }
    public bool MakeClosed(double tolerance)
    {
      if (IsClosed) return true; if (PointAtStart.DistanceTo(PointAtEnd) > tolerance && tolerance > 0) return false; return SetEndPoint(PointAtStart);
    }

    // construction
    public static Curve CreateInterpolatedCurve(IEnumerable<Point3d> points, int degree) => CreateInterpolatedCurve(points, degree, CurveKnotStyle.Uniform);
    public static Curve CreateInterpolatedCurve(IEnumerable<Point3d> points, int degree, CurveKnotStyle knots) => CreateInterpolatedCurve(points, degree, knots, Vector3d.Unset, Vector3d.Unset);
    /// <summary>Global interpolation through the points (end tangents are not imposed).</summary>
    public static Curve CreateInterpolatedCurve(IEnumerable<Point3d> points, int degree, CurveKnotStyle knots, Vector3d startTangent, Vector3d endTangent)
    {
      var q = points?.ToList(); if (q == null || q.Count < 2) return null; if (degree % 2 == 0) degree++;
      int n = q.Count; int p = Math.Min(degree, n - 1); if (p < 1) return null; if (p == 1) return new PolylineCurve(q).ToNurbsCurve();
      var u = new double[n]; double total = 0;
      // The periodic knot styles are not handled. UniformPeriodic, ChordPeriodic and
      // ChordSquareRootPeriodic all fall through to plain chord length, and the result is never
      // closed or periodic. In RhinoCommon these styles produce a closed periodic curve.
      for (int i = 1; i < n; i++) { double d = knots == CurveKnotStyle.Uniform ? 1 : knots == CurveKnotStyle.ChordSquareRoot ? Math.Sqrt(q[i].DistanceTo(q[i - 1])) : q[i].DistanceTo(q[i - 1]); total += d; u[i] = total; }
      if (total <= 0) return null;
      var U = new double[n + p + 1]; for (int i = 0; i <= p; i++) { U[i] = 0; U[n + i] = total; }
      for (int j = 1; j < n - p; j++) { double s = 0; for (int i = j; i < j + p; i++) s += u[i]; U[j + p] = s / p; }
      var A = new double[n, n]; for (int i = 0; i < n; i++) for (int j = 0; j < n; j++) A[i, j] = NurbsCurve.Basis(U, p, j, u[i], n);
      var X = NurbsCurve.Solve(A, q.Select(v => v.X).ToArray()); var Y = NurbsCurve.Solve(A, q.Select(v => v.Y).ToArray()); var Z = NurbsCurve.Solve(A, q.Select(v => v.Z).ToArray());
      if (X == null) return null;
      var nc = new NurbsCurve(3, false, p + 1, n); for (int i = 0; i < n; i++) nc.Points.SetPoint(i, new Point3d(X[i], Y[i], Z[i]), 1);
      for (int i = 1; i < U.Length - 1; i++) nc.Knots[i - 1] = U[i]; return nc;
    }
    public static Curve[] JoinCurves(IEnumerable<Curve> inputCurves) => JoinCurves(inputCurves, 2.1e-3, false);
    public static Curve[] JoinCurves(IEnumerable<Curve> inputCurves, double joinTolerance) => JoinCurves(inputCurves, joinTolerance, false);
    /// <summary>Chains curves end to end (reversing copies where allowed) within the tolerance.</summary>
    internal static Curve[] JoinCurves(IEnumerable<Curve> inputCurves, double joinTolerance, bool preserveDirection)
    {
      var left = inputCurves.Where(c => c != null).Select(c => c.DuplicateCurve()).ToList(); var res = new List<Curve>();
      if (joinTolerance <= 0) joinTolerance = 2.1e-3;
      while (left.Count > 0)
      {
        var chain = new List<Curve> { left[0] }; left.RemoveAt(0); bool grown = true;
        while (grown && !(chain.Count > 1 && chain[0].PointAtStart.DistanceTo(chain[chain.Count - 1].PointAtEnd) <= joinTolerance))
        {
          grown = false; var s = chain[0].PointAtStart; var e = chain[chain.Count - 1].PointAtEnd;
          for (int i = 0; i < left.Count && !grown; i++)
          {
            var c = left[i];
            if (c.PointAtStart.DistanceTo(e) <= joinTolerance) { chain.Add(c); grown = true; }
            else if (!preserveDirection && c.PointAtEnd.DistanceTo(e) <= joinTolerance) { c.Reverse(); chain.Add(c); grown = true; }
            else if (c.PointAtEnd.DistanceTo(s) <= joinTolerance) { chain.Insert(0, c); grown = true; }
            else if (!preserveDirection && c.PointAtStart.DistanceTo(s) <= joinTolerance) { c.Reverse(); chain.Insert(0, c); grown = true; }
            if (grown) left.RemoveAt(i);
          }
        }
        if (chain.Count == 1) { res.Add(chain[0]); continue; }
        var pc = new PolyCurve(); foreach (var c in chain) pc.Append(c); res.Add(pc);
      }
      return res.ToArray();
    }
  }


  public class LineCurve : Curve
  {
    Line _line;
    public LineCurve(Line line) { _line = line; Domain = new Interval(0, line.Length); }
    public LineCurve(Point3d from, Point3d to) : this(new Line(from, to)) { }
    internal LineCurve(Line line, double t0, double t1) { _line = line; Domain = new Interval(t0, t1); }
    public LineCurve(LineCurve other) { _line = other._line; Domain = other.Domain; }
    public Line Line { get => _line; set => _line = value; }
    protected internal override Interval NaturalDomain => new Interval(0, 1);
    protected internal override Point3d Eval(double s) => _line.PointAt(s);
    protected internal override Vector3d Deriv(double s) => _line.Direction;
    internal override double NatLength(double a, double b) => Math.Abs(b - a) * _line.Length;
    internal override double NatClosest(Point3d p) => RhinoMath.Clamp(_line.ClosestParameter(p), 0, 1);
    internal override IEnumerable<Point3d> BoxPoints() => new[] { _line.From, _line.To };
    public override int Degree => 1;
    public override bool IsValid => _line.IsValid;
    public override bool IsClosed => false;
    public override bool IsLinear(double tolerance) => _line.IsValid;
    public override bool TryGetArc(out Arc arc, double tolerance) { arc = Arc.Unset; return false; }
    public override bool TryGetPolyline(out Polyline polyline, out double[] parameters) { polyline = new Polyline { _line.From, _line.To }; parameters = new[] { Domain.T0, Domain.T1 }; return true; }
    public override bool TryGetPlane(out Plane plane, double tolerance) { plane = Plane.Unset; return false; }
    public override bool Transform(Transform x) => _line.Transform(x);
    public override bool SetStartPoint(Point3d p) { _line.From = p; return true; }
    public override bool SetEndPoint(Point3d p) { _line.To = p; return true; }
    public override bool Reverse() { _line.Flip(); var d = Domain; Domain = new Interval(-d.T1, -d.T0); return true; }
    public override Curve Trim(double t0, double t1) => t0 >= t1 ? null : new LineCurve(new Line(PointAt(t0), PointAt(t1)), t0, t1);
    internal override Curve ExtendLocal(CurveEnd side, double length, CurveExtensionStyle style)
    {
      var l = _line; l.Extend(side.HasFlag(CurveEnd.Start) ? length : 0, side.HasFlag(CurveEnd.End) ? length : 0); return new LineCurve(l);
    }
    public override NurbsCurve ToNurbsCurve() { var n = NurbsCurve.Create(false, 1, new[] { _line.From, _line.To }); n.Domain = Domain; return n; }
    public override GeometryBase Duplicate() => new LineCurve(this);
  }

  public class PolylineCurve : Curve
  {
    internal List<Point3d> _pts; internal List<double> _t;
    internal PolylineCurve() { _pts = new List<Point3d>(); _t = new List<double>(); }
    public PolylineCurve(IEnumerable<Point3d> points) { _pts = points.ToList(); _t = Enumerable.Range(0, _pts.Count).Select(i => (double)i).ToList(); }
    public PolylineCurve(PolylineCurve other) { _pts = new List<Point3d>(other._pts); _t = new List<double>(other._t); Domain = other.Domain; }
    protected internal override Interval NaturalDomain => new Interval(_t.Count > 0 ? _t[0] : 0, _t.Count > 0 ? _t[_t.Count - 1] : 0);
    int Seg(double s) { int i = 0; while (i < _t.Count - 2 && s > _t[i + 1]) i++; return i; }
    protected internal override Point3d Eval(double s)
    {
      if (_pts.Count == 0) return Point3d.Unset; if (_pts.Count == 1) return _pts[0];
      int i = Seg(s); double f = (s - _t[i]) / (_t[i + 1] - _t[i]); return Point3d.Interpolate(_pts[i], _pts[i + 1], f);
    }
    protected internal override Vector3d Deriv(double s) { if (_pts.Count < 2) return Vector3d.Zero; int i = Seg(s); return (_pts[i + 1] - _pts[i]) / (_t[i + 1] - _t[i]); }
    protected internal override double[] Spans() => _t.ToArray();
    internal override double NatLength(double a, double b)
    {
      if (a > b) { var t = a; a = b; b = t; } double l = 0;
      for (int i = 0; i + 1 < _pts.Count; i++) { double lo = Math.Max(a, _t[i]), hi = Math.Min(b, _t[i + 1]); if (hi > lo) l += (hi - lo) / (_t[i + 1] - _t[i]) * _pts[i].DistanceTo(_pts[i + 1]); }
      return l;
    }
    internal override double NatClosest(Point3d p)
    {
      double best = double.MaxValue, bs = NaturalDomain.T0;
      for (int i = 0; i + 1 < _pts.Count; i++)
      {
        var l = new Line(_pts[i], _pts[i + 1]); double f = RhinoMath.Clamp(l.ClosestParameter(p), 0, 1); double d = l.PointAt(f).DistanceToSquared(p);
        if (d < best) { best = d; bs = _t[i] + f * (_t[i + 1] - _t[i]); }
      }
      return bs;
    }
    internal override IEnumerable<Point3d> BoxPoints() => _pts;
    public override int Degree => 1;
    public override bool IsValid => _pts.Count >= 2 && GetLength() > 0;
    public override bool IsClosed => _pts.Count > 2 && _pts[0].DistanceTo(_pts[_pts.Count - 1]) <= RhinoMath.ZeroTolerance;
    public override bool TryGetPolyline(out Polyline polyline, out double[] parameters) { polyline = new Polyline(_pts); parameters = _t.Select(FromNat).ToArray(); return true; }
    public Polyline ToPolyline() => new Polyline(_pts);
    public override bool Transform(Transform x) { for (int i = 0; i < _pts.Count; i++) { var p = _pts[i]; p.Transform(x); _pts[i] = p; } return true; }
    public override bool SetStartPoint(Point3d p) { if (_pts.Count == 0) return false; _pts[0] = p; return true; }
    public override bool SetEndPoint(Point3d p) { if (_pts.Count == 0) return false; _pts[_pts.Count - 1] = p; return true; }
    public override bool Reverse() { var d = Domain; _pts.Reverse(); var t = _t.Select(x => -x).Reverse().ToList(); _t = t; Domain = new Interval(-d.T1, -d.T0); return true; }
    public override Curve Trim(double t0, double t1)
    {
      if (t0 >= t1) return null; double a = ToNat(t0), b = ToNat(t1); var pts = new List<Point3d> { Eval(a) }; var ts = new List<double> { a };
      for (int i = 0; i < _t.Count; i++) if (_t[i] > a + 1e-12 && _t[i] < b - 1e-12) { pts.Add(_pts[i]); ts.Add(_t[i]); }
      pts.Add(Eval(b)); ts.Add(b); var r = new PolylineCurve { _pts = pts, _t = ts }; return r;
    }
    internal override Curve ExtendLocal(CurveEnd side, double length, CurveExtensionStyle style)
    {
      if (_pts.Count < 2) return null; var r = new PolylineCurve(this);
      if (side.HasFlag(CurveEnd.Start)) { var d = _pts[0] - _pts[1]; d.Unitize(); r._pts[0] = _pts[0] + d * length; }
      if (side.HasFlag(CurveEnd.End)) { int n = _pts.Count; var d = _pts[n - 1] - _pts[n - 2]; d.Unitize(); r._pts[n - 1] = _pts[n - 1] + d * length; }
      return r;
    }
    public override NurbsCurve ToNurbsCurve()
    {
      if (_pts.Count < 2) return null; var n = new NurbsCurve(3, false, 2, _pts.Count);
      for (int i = 0; i < _pts.Count; i++) { n.Points.SetPoint(i, _pts[i], 1); n.Knots[i] = _t[i]; }
      n.Domain = Domain; return n;
    }
    public override GeometryBase Duplicate() => new PolylineCurve(this);
  }

  public class ArcCurve : Curve
  {
    Arc _arc;
    public ArcCurve(Arc arc) { _arc = arc; Domain = new Interval(0, arc.Length > 0 ? arc.Length : 1); }
    public ArcCurve(Circle circle) : this(new Arc(circle, 2 * Math.PI)) { }
    internal ArcCurve(Arc arc, double t0, double t1) { _arc = arc; Domain = new Interval(t0, t1); }
    public ArcCurve(ArcCurve other) { _arc = other._arc; Domain = other.Domain; }
    public Arc Arc => _arc;
    public double Radius => _arc.Radius;
    protected internal override Interval NaturalDomain => _arc.AngleDomain;
    protected internal override Point3d Eval(double s) => _arc.PointAt(s);
    protected internal override Vector3d Deriv(double s) => _arc.Radius * (-Math.Sin(s) * _arc.Plane.XAxis + Math.Cos(s) * _arc.Plane.YAxis);
    internal override double NatLength(double a, double b) => Math.Abs(b - a) * _arc.Radius;
    internal override double NatClosest(Point3d p) => _arc.ClosestParameter(p);
    public override int Degree => 2;
    public override bool IsValid => _arc.IsValid;
    public override bool IsClosed => _arc.IsCircle;
    public override bool TryGetArc(out Arc arc, double tolerance) { arc = _arc; return _arc.IsValid; }
    public override bool TryGetPlane(out Plane plane, double tolerance) { plane = _arc.Plane; return _arc.IsValid; }
    public override bool IsLinear(double tolerance) => false;
    public override bool Transform(Transform x) { var d = Domain; bool ok = _arc.Transform(x); Domain = d; return ok; }
    public override bool Reverse() { var d = Domain; _arc.Reverse(); Domain = new Interval(-d.T1, -d.T0); return true; }
    public override Curve Trim(double t0, double t1) { if (t0 >= t1) return null; var a = _arc; a.AngleDomain = new Interval(ToNat(t0), ToNat(t1)); return new ArcCurve(a, t0, t1); }
    internal override Curve ExtendLocal(CurveEnd side, double length, CurveExtensionStyle style)
    {
      if (style == CurveExtensionStyle.Line) return null; var a = _arc; double da = length / a.Radius; var d = a.AngleDomain;
      if (side.HasFlag(CurveEnd.Start)) d.T0 -= da; if (side.HasFlag(CurveEnd.End)) d.T1 += da; if (d.Length > 2 * Math.PI) return null; a.AngleDomain = d; return new ArcCurve(a);
    }
    public override NurbsCurve ToNurbsCurve() { var n = _arc.ToNurbsCurve(); if (n != null) n.Domain = Domain; return n; }
    public override GeometryBase Duplicate() => new ArcCurve(this);
  }

  public class NurbsCurve : Curve
  {
    internal Point3d[] _cv; internal double[] _w; internal double[] _k; int _order; bool _rational;
    /// <summary>
    /// The dimension argument is ignored, and control points are always 3-D points. RhinoCommon
    /// creates the curve with the given dimension.
    /// </summary>
    public NurbsCurve(int dimension, bool rational, int order, int pointCount)
    {
      _order = order; _rational = rational; _cv = new Point3d[pointCount]; _w = Enumerable.Repeat(1.0, pointCount).ToArray(); _k = new double[pointCount + order - 2];
    }
    internal NurbsCurve(NurbsCurve other) { _order = other._order; _rational = other._rational; _cv = (Point3d[])other._cv.Clone(); _w = (double[])other._w.Clone(); _k = (double[])other._k.Clone(); Domain = other.Domain; }
    public static NurbsCurve Create(bool periodic, int degree, IEnumerable<Point3d> points)
    {
      var pts = points.ToList(); if (degree < 1 || pts.Count < 2) return null; if (degree > pts.Count - 1) degree = pts.Count - 1;
      if (periodic)
      {
        if (pts.Count > 2 && pts[0].DistanceTo(pts[pts.Count - 1]) <= RhinoMath.ZeroTolerance) pts.RemoveAt(pts.Count - 1);
        int m = pts.Count; for (int i = 0; i < degree; i++) pts.Add(pts[i]);
        var pc = new NurbsCurve(3, false, degree + 1, pts.Count); for (int i = 0; i < pts.Count; i++) pc._cv[i] = pts[i];
        for (int i = 0; i < pc._k.Length; i++) pc._k[i] = i - (degree - 1); pc._periodic = true; return pc;
      }
      var nc = new NurbsCurve(3, false, degree + 1, pts.Count); for (int i = 0; i < pts.Count; i++) nc._cv[i] = pts[i];
      int n = pts.Count; for (int i = 0; i < nc._k.Length; i++) nc._k[i] = Math.Min(Math.Max(i - degree + 1, 0), n - degree);
      return nc;
    }
    bool _periodic;
    public override bool IsPeriodic => _periodic;
    public override int Degree => _order - 1;
    internal bool IsRational => _rational || _w.Any(w => w != 1);
    public NurbsCurvePointList Points => new NurbsCurvePointList(this);
    public NurbsCurveKnotList Knots => new NurbsCurveKnotList(this);
    double[] FullKnots() { var U = new double[_k.Length + 2]; U[0] = _k[0]; Array.Copy(_k, 0, U, 1, _k.Length); U[U.Length - 1] = _k[_k.Length - 1]; return U; }
    protected internal override Interval NaturalDomain => _k.Length == 0 ? new Interval(0, 0) : new Interval(_k[_order - 2], _k[_cv.Length - 1]);
    protected internal override double[] Spans() { var d = NaturalDomain; return _k.Where(k => k >= d.T0 && k <= d.T1).Distinct().ToArray(); }
    protected internal override Point3d Eval(double s)
    {
      var U = FullKnots(); int p = Degree, n = _cv.Length; double x = 0, y = 0, z = 0, w = 0;
      int k = p; while (k < n - 1 && U[k + 1] <= s) k++;
      for (int i = Math.Max(0, k - p); i <= Math.Min(n - 1, k + 1); i++)
      {
        double b = Basis(U, p, i, s, n); if (b == 0) continue; double wb = b * _w[i];
        x += wb * _cv[i].X; y += wb * _cv[i].Y; z += wb * _cv[i].Z; w += wb;
      }
      return w == 0 ? Point3d.Unset : new Point3d(x / w, y / w, z / w);
    }
    /// <summary>Cox-de Boor basis N(i,p) at u over full knot vector U (n control points; u at the domain end belongs to the last span).</summary>
    internal static double Basis(double[] U, int p, int i, double u, int n)
    {
      double lo = U[p], hi = U[n]; if (u >= hi) u = hi; if (u <= lo) u = lo;
      if (u == hi) { if (U[n] == U[n + p]) return i == n - 1 ? 1.0 : 0.0; u = hi - 1e-12 * Math.Max(1, hi - lo); }
      return BasisRec(U, p, i, u);
    }
    static double BasisRec(double[] U, int p, int i, double u)
    {
      if (p == 0) return U[i] <= u && u < U[i + 1] ? 1 : 0;
      double a = 0, b = 0, d1 = U[i + p] - U[i], d2 = U[i + p + 1] - U[i + 1];
      if (d1 > 0) a = (u - U[i]) / d1 * BasisRec(U, p - 1, i, u);
      if (d2 > 0) b = (U[i + p + 1] - u) / d2 * BasisRec(U, p - 1, i + 1, u);
      return a + b;
    }
    internal static double[] Solve(double[,] A0, double[] b0)
    {
      int n = b0.Length; var A = (double[,])A0.Clone(); var b = (double[])b0.Clone();
      for (int c = 0; c < n; c++)
      {
        int p = c; for (int r = c + 1; r < n; r++) if (Math.Abs(A[r, c]) > Math.Abs(A[p, c])) p = r; if (Math.Abs(A[p, c]) < 1e-14) return null;
        for (int k = 0; k < n; k++) { var t = A[c, k]; A[c, k] = A[p, k]; A[p, k] = t; } { var t = b[c]; b[c] = b[p]; b[p] = t; }
        for (int r = c + 1; r < n; r++) { double f = A[r, c] / A[c, c]; if (f == 0) continue; for (int k = c; k < n; k++) A[r, k] -= f * A[c, k]; b[r] -= f * b[c]; }
      }
      var x = new double[n]; for (int r = n - 1; r >= 0; r--) { double s = b[r]; for (int k = r + 1; k < n; k++) s -= A[r, k] * x[k]; x[r] = s / A[r, r]; }
      return x;
    }
    internal override IEnumerable<Point3d> BoxPoints() => base.BoxPoints().Concat(IsRational ? new Point3d[0] : _cv);
    public override bool IsValid => _cv.Length >= _order && _order >= 2 && NaturalDomain.Length > 0;
    public override bool Transform(Transform x) { for (int i = 0; i < _cv.Length; i++) _cv[i].Transform(x); return true; }
    public override bool TryGetPolyline(out Polyline polyline, out double[] parameters)
    {
      polyline = null; parameters = null; if (Degree != 1) return false; polyline = new Polyline(_cv); parameters = _k.Select(FromNat).ToArray(); return true;
    }
    public override bool SetStartPoint(Point3d p) { if (IsClosed) return false; _cv[0] = p; return true; }
    public override bool SetEndPoint(Point3d p) { if (IsClosed) return false; _cv[_cv.Length - 1] = p; return true; }
    public override bool Reverse()
    {
      var d = Domain; Array.Reverse(_cv); Array.Reverse(_w); var k = _k.Select(x => -x).Reverse().ToArray(); _k = k; Domain = new Interval(-d.T1, -d.T0); return true;
    }
    /// <summary>Knot insertion (Boehm) until the knot has full multiplicity; returns the knot index.</summary>
    void InsertFull(double u)
    {
      int p = Degree;
      while (true)
      {
        var U = FullKnots(); int mult = _k.Count(v => Math.Abs(v - u) < 1e-12); if (mult >= p) return;
        int n = _cv.Length, k = p; while (k < n - 1 && U[k + 1] <= u) k++;
        var Q = new Point3d[n + 1]; var W = new double[n + 1];
        for (int i = 0; i <= n; i++)
        {
          if (i <= k - p) { Q[i] = _cv[i] * _w[i]; W[i] = _w[i]; continue; }
          if (i > k) { Q[i] = _cv[i - 1] * _w[i - 1]; W[i] = _w[i - 1]; continue; }
          double a = (u - U[i]) / (U[i + p] - U[i]);
          Q[i] = (1 - a) * (_cv[i - 1] * _w[i - 1]) + a * (_cv[i] * _w[i]); W[i] = (1 - a) * _w[i - 1] + a * _w[i];
        }
        for (int i = 0; i <= n; i++) Q[i] = Q[i] / W[i];
        var nk = _k.ToList(); int pos = nk.FindIndex(v => v > u); if (pos < 0) pos = nk.Count; nk.Insert(pos, u);
        _cv = Q; _w = W; _k = nk.ToArray();
      }
    }
    public override Curve Trim(double t0, double t1)
    {
      if (t0 >= t1) return null; if (IsPeriodic) return ToNonPeriodic()?.Trim(t0, t1);
      double a = ToNat(t0), b = ToNat(t1); var d = NaturalDomain; if (a < d.T0 - 1e-12 || b > d.T1 + 1e-12) return null;
      var c = new NurbsCurve(this); c.InsertFull(a); c.InsertFull(b); int p = Degree;
      int m = Array.FindIndex(c._k, v => Math.Abs(v - a) < 1e-12), q = Array.FindIndex(c._k, v => Math.Abs(v - b) < 1e-12);
      if (m < 0 || q < 0) return null; int cnt = q - m + 1; if (cnt < p + 1) return null;
      var r = new NurbsCurve(3, c._rational, p + 1, cnt);
      for (int i = 0; i < cnt; i++) { r._cv[i] = c._cv[m + i]; r._w[i] = c._w[m + i]; }
      for (int i = 0; i < r._k.Length; i++) r._k[i] = c._k[m + i];
      r.Domain = new Interval(t0, t1); return r;
    }
    NurbsCurve ToNonPeriodic() => NurbsCurve.Create(false, Degree, Enumerable.Range(0, 8 * _cv.Length + 1).Select(i => PointAt(Domain.ParameterAt(i / (8.0 * _cv.Length)))));
    internal override Curve ExtendLocal(CurveEnd side, double length, CurveExtensionStyle style) => null;
    public override NurbsCurve ToNurbsCurve() => new NurbsCurve(this);
    public override GeometryBase Duplicate() => new NurbsCurve(this);
  }

  public class NurbsCurvePointList
  {
    readonly NurbsCurve _c; internal NurbsCurvePointList(NurbsCurve c) { _c = c; }
    /// <summary>
    /// Keeps the existing weight at that index, whereas RhinoCommon's SetPoint(int, Point3d) sets
    /// the weight to 1.
    /// </summary>
    public bool SetPoint(int i, Point3d p) { _c._cv[i] = p; return true; }
    internal bool SetPoint(int i, Point3d p, double weight) { _c._cv[i] = p; _c._w[i] = weight; return true; }
  }

  public class NurbsCurveKnotList : IEnumerable<double>
  {
    readonly NurbsCurve _c; internal NurbsCurveKnotList(NurbsCurve c) { _c = c; }
    public int Count => _c._k.Length;
    public double this[int i] { get => _c._k[i]; set => _c._k[i] = value; }
    public IEnumerator<double> GetEnumerator() => ((IEnumerable<double>)_c._k).GetEnumerator();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public class PolyCurve : Curve
  {
    readonly List<Curve> _segs = new List<Curve>();
    public PolyCurve() { }
    internal PolyCurve(PolyCurve other) { foreach (var s in other._segs) _segs.Add(s.DuplicateCurve()); if (other._segs.Count > 0) Domain = other.Domain; }
    public int SegmentCount => _segs.Count;
    public Curve SegmentCurve(int index) => index >= 0 && index < _segs.Count ? _segs[index] : null;
    protected internal override Interval NaturalDomain { get { double t0 = _segs.Count > 0 ? _segs[0].Domain.T0 : 0; return new Interval(t0, t0 + _segs.Sum(s => s.Domain.Length)); } }
    double[] Starts() { var r = new double[_segs.Count + 1]; r[0] = NaturalDomain.T0; for (int i = 0; i < _segs.Count; i++) r[i + 1] = r[i] + _segs[i].Domain.Length; return r; }
    int SegAt(double s, out double local) { var st = Starts(); int i = 0; while (i < _segs.Count - 1 && s > st[i + 1]) i++; local = _segs[i].Domain.T0 + (s - st[i]); return i; }
    protected internal override Point3d Eval(double s) { if (_segs.Count == 0) return Point3d.Unset; int i = SegAt(s, out double l); return _segs[i].PointAt(l); }
    protected internal override Vector3d Deriv(double s) { if (_segs.Count == 0) return Vector3d.Zero; int i = SegAt(s, out double l); return _segs[i].Deriv(_segs[i].ToNat(l)) / _segs[i].DomainScale; }
    protected internal override double[] Spans() => Starts();
    internal override double NatLength(double a, double b)
    {
      if (a > b) { var t = a; a = b; b = t; } var st = Starts(); double len = 0;
      for (int i = 0; i < _segs.Count; i++)
      {
        double lo = Math.Max(a, st[i]), hi = Math.Min(b, st[i + 1]); if (hi <= lo) continue; var s = _segs[i]; double o = s.Domain.T0 - st[i];
        len += s.GetLength(new Interval(lo + o, hi + o));
      }
      return len;
    }
    internal override double NatClosest(Point3d p)
    {
      var st = Starts(); double best = double.MaxValue, bs = NaturalDomain.T0;
      for (int i = 0; i < _segs.Count; i++) { _segs[i].ClosestPoint(p, out double t); double d = _segs[i].PointAt(t).DistanceToSquared(p); if (d < best) { best = d; bs = st[i] + (t - _segs[i].Domain.T0); } }
      return bs;
    }
    internal override IEnumerable<Point3d> BoxPoints() => _segs.SelectMany(s => s.BoxPoints());
    public override int Degree => _segs.Count == 0 ? 0 : _segs.Max(s => s.Degree);
    public override bool IsValid => _segs.Count > 0 && _segs.All(s => s.IsValid);
    public override bool IsClosed => _segs.Count > 0 && PointAtStart.DistanceTo(PointAtEnd) <= RhinoMath.ZeroTolerance && (_segs.Count > 1 || _segs[0].IsClosed);
    public bool Append(Curve curve)
    {
      // Only null is rejected. The copy is added without moving its start to the current end, even
      // when this curve or the new segment is closed. RhinoCommon's Append matches the segment's
      // start to the polycurve's end and fails when the polycurve is closed or a closed segment is
      // appended to a non-empty one.
      if (curve == null) return false; var d = _segs.Count > 0 ? Domain : (Interval?)null; var c = curve.DuplicateCurve(); _segs.Add(c);
      if (d.HasValue) Domain = new Interval(d.Value.T0, d.Value.T1 + c.Domain.Length * (d.Value.Length / (NaturalDomain.Length - c.Domain.Length))); else Domain = c.Domain;
      return true;
    }
    public bool Append(Line line) => Append(new LineCurve(line));
    public bool Append(Arc arc) => Append(new ArcCurve(arc));
    internal Curve[] Flat() => _segs.SelectMany(s => s is PolyCurve p ? p.Flat() : new[] { s }).ToArray();
    public Curve[] Explode() => Flat().Select(s => s.DuplicateCurve()).ToArray();
    public bool RemoveNesting() { var all = Explode().ToList(); var d = Domain; _segs.Clear(); _segs.AddRange(all); Domain = d; return true; }
    public PolyCurve DuplicatePolyCurve() => new PolyCurve(this);
    public override bool TryGetPolyline(out Polyline polyline, out double[] parameters)
    {
      polyline = null; parameters = null; var pl = new Polyline(); var ps = new List<double>();
      foreach (var s in Explode()) { if (!s.TryGetPolyline(out Polyline p)) return false; if (pl.Count > 0) p.RemoveAt(0); pl.AddRange(p); }
      polyline = pl; parameters = Enumerable.Range(0, pl.Count).Select(i => FromNat(NatClosest(pl[i]))).ToArray(); return true;
    }
    public override bool Transform(Transform x) { foreach (var s in _segs) s.Transform(x); return true; }
    public override bool SetStartPoint(Point3d p) => _segs.Count > 0 && _segs[0].SetStartPoint(p);
    public override bool SetEndPoint(Point3d p) => _segs.Count > 0 && _segs[_segs.Count - 1].SetEndPoint(p);
    public override bool Reverse() { var d = Domain; _segs.Reverse(); foreach (var s in _segs) s.Reverse(); Domain = new Interval(-d.T1, -d.T0); return true; }
    public override Curve Trim(double t0, double t1)
    {
      if (t0 >= t1) return null; double a = ToNat(t0), b = ToNat(t1); var st = Starts(); var r = new PolyCurve();
      for (int i = 0; i < _segs.Count; i++)
      {
        double lo = Math.Max(a, st[i]), hi = Math.Min(b, st[i + 1]); if (hi - lo <= 1e-12) continue; var s = _segs[i]; double o = s.Domain.T0 - st[i];
        var piece = (lo <= st[i] && hi >= st[i + 1]) ? s.DuplicateCurve() : s.Trim(lo + o, hi + o); if (piece != null) r.Append(piece);
      }
      if (r.SegmentCount == 0) return null; r.Domain = new Interval(t0, t1); return r;
    }
    internal override Curve ExtendLocal(CurveEnd side, double length, CurveExtensionStyle style)
    {
      if (_segs.Count == 0) return null; var r = DuplicatePolyCurve(); r.RemoveNesting(); var segs = r._segs;
      if (side.HasFlag(CurveEnd.Start)) { var e = segs[0].Extend(CurveEnd.Start, length, style); if (e == null) return null; segs[0] = e; }
      if (side.HasFlag(CurveEnd.End)) { var e = segs[segs.Count - 1].Extend(CurveEnd.End, length, style); if (e == null) return null; segs[segs.Count - 1] = e; }
      r.Domain = r.NaturalDomain; return r;
    }
    public override NurbsCurve ToNurbsCurve()
    {
      var parts = Explode(); if (parts.Length == 1) return parts[0].ToNurbsCurve();
      if (parts.All(s => s.TryGetPolyline(out Polyline _)) && TryGetPolyline(out Polyline pl)) return pl.ToNurbsCurve();
      // With more than one segment, any segment that is not polyline-like (an arc or a
      // higher-degree NURBS, for example) makes this return null. RhinoCommon converts a valid
      // polycurve of any segment kinds into a single NURBS curve.
      return null;
    }
    public override GeometryBase Duplicate() => new PolyCurve(this);
  }
}
