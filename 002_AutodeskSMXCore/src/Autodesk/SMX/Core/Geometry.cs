using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using Autodesk.SMX.Core.Schema;

namespace Autodesk.SMX.Core
{
    /// <summary>Geometry of model nodes and contours. Points are also handled as double[3] and contours as flat xyz arrays.</summary>
    public static class Geometry
    {
        public const double Eps = 1e-6;
        public static Vector3D VectorEps { get { return new Vector3D(Eps, Eps, Eps); } }

        public static Point3D GetCooridinates(int nodeId, SMXModel model) { return GetCooridinates(model.NodesById[nodeId]); }
        public static Point3D GetCooridinates(Node node) { return new Point3D(node.X, node.Y, node.Z); }

        internal static double[] XYZ(int nodeId, SMXModel model) { var n = model.NodesById[nodeId]; return new[] { n.X, n.Y, n.Z }; }

        public static double[] GetDoubleArray(List<int> nodeIds, SMXModel model) { return nodeIds.SelectMany(n => XYZ(n, model)).ToArray(); }

        /// <summary>Points where the two polylines cross or touch (segments overlapping on one line give none; see GeometryModelSMX.GetCommonEdges).</summary>
        public static List<double[]> GetIntersectionsWithContour3D(IEnumerable<int> contour1, IEnumerable<int> contour2, bool closed1, bool closed2, SMXModel model)
        {
            var result = new List<double[]>();
            foreach (var s1 in V.Segments(GetDoubleArray(contour1.ToList(), model), closed1))
                foreach (var s2 in V.Segments(GetDoubleArray(contour2.ToList(), model), closed2))
                {
                    var p = V.SegmentIntersection(s1[0], s1[1], s2[0], s2[1]);
                    var o = p == null ? V.CollinearOverlap(s1[0], s1[1], s2[0], s2[1]) : null;
                    if (o != null && REXGeometry.PointsAreAlmostEqual(o[0], o[1])) p = o[0];
                    if (p != null && !GeometryModelSMX.IsPointOnList(p, result)) result.Add(p);
                }
            return result;
        }

        /// <summary>True when the segments n1-n2 and n3-n4 lie on one line and overlap over a length above Eps.</summary>
        public static bool DoSegmentsContainCommonSubsegment(int n1, int n2, int n3, int n4, SMXModel model)
        {
            var overlap = V.CollinearOverlap(XYZ(n1, model), XYZ(n2, model), XYZ(n3, model), XYZ(n4, model));
            return overlap != null && V.Len(V.Sub(overlap[1], overlap[0])) > Eps;
        }

        public static bool IsNodeOnControur(IEnumerable<int> contour, int nodeId, bool closed, SMXModel model)
        {
            var p = XYZ(nodeId, model);
            return V.Segments(GetDoubleArray(contour.ToList(), model), closed).Any(s => V.DistanceToSegment(p, s[0], s[1]) <= Eps);
        }

        /// <summary>Signed distance of p from origin measured along dir.</summary>
        public static double DirectedDistance(Point3D origin, Point3D p, Vector3D dir)
        {
            return Vector3D.DotProduct(p - origin, dir) / dir.Length;
        }

        public static double RoundToEps(double value) { return Math.Round(value / Eps) * Eps; }
    }

    public static class GeometryModelSMX
    {
        public static bool IsPointOnList(double[] point, List<double[]> points) { return points.Any(p => REXGeometry.PointsAreAlmostEqual(p, point)); }

        /// <summary>The stretches where segments of the two contours lie on one line and overlap (a single touching point gives a two-equal-point entry).</summary>
        public static List<List<double[]>> GetCommonEdges(double[] contour1, double[] contour2, bool closed1, bool closed2)
        {
            var result = new List<List<double[]>>();
            foreach (var s1 in V.Segments(contour1, closed1))
                foreach (var s2 in V.Segments(contour2, closed2))
                {
                    var o = V.CollinearOverlap(s1[0], s1[1], s2[0], s2[1]);
                    if (o != null) result.Add(o.ToList());
                }
            // A touching point already on a found stretch (or found before) adds nothing.
            var lines = result.Where(e => !REXGeometry.PointsAreAlmostEqual(e[0], e[1])).ToList();
            var points = new List<double[]>();
            foreach (var e in result.Except(lines))
                if (!lines.Any(l => V.DistanceToSegment(e[0], l[0], l[1]) <= Geometry.Eps) && !IsPointOnList(e[0], points)) points.Add(e[0]);
            return lines.Concat(points.Select(p => new List<double[]> { p, p })).ToList();
        }
    }

    public class REXGeometry
    {
        public static bool PointsAreAlmostEqual(double[] p1, double[] p2) { return V.Len(V.Sub(p1, p2)) <= Geometry.Eps; }
    }

    public static class PointArrayExtensions
    {
        public static double X(this double[] p) { return p[0]; }
        public static double Y(this double[] p) { return p[1]; }
        public static double Z(this double[] p) { return p[2]; }
    }

    /// <summary>Plane and outline of a panel (its first face), for contact tests.</summary>
    public class PanelGeometry
    {
        readonly double[] _outline;
        readonly double[] _origin, _normal;

        public bool IsFlat { get; private set; }

        public PanelGeometry(Panel panel, SMXModel model)
        {
            _outline = panel.Faces.Count == 0 ? new double[0] : Geometry.GetDoubleArray(panel.Faces[0].GetNodesWithTessellation().ToList(), model);
            var pts = V.Points(_outline).ToList();
            _origin = pts.Count > 0 ? pts[0] : new double[3];
            // Newell's method: the normal of the best plane through the outline.
            var n = new double[3];
            for (int i = 0; i < pts.Count; i++)
            {
                var a = pts[i]; var b = pts[(i + 1) % pts.Count];
                n[0] += (a[1] - b[1]) * (a[2] + b[2]); n[1] += (a[2] - b[2]) * (a[0] + b[0]); n[2] += (a[0] - b[0]) * (a[1] + b[1]);
            }
            _normal = V.Len(n) > 0 ? V.Scale(n, 1 / V.Len(n)) : new double[] { 0, 0, 1 };
            IsFlat = pts.Count >= 3 && V.Len(n) > 0 && pts.All(p => Math.Abs(DistanceToPlane(p)) <= Geometry.Eps);
        }

        double DistanceToPlane(double[] p) { return V.Dot(V.Sub(p, _origin), _normal); }

        public bool IsContourOnPlane(double[] contour) { return IsFlat && V.Points(contour).All(p => Math.Abs(DistanceToPlane(p)) <= Geometry.Eps); }

        /// <summary>The parts of the contour's segments (lying in the panel's plane) that are inside or on the outline.</summary>
        public List<List<double[]>> GetIntersectionWithContourInSamePlane(double[] contour, bool closed)
        {
            var result = new List<List<double[]>>();
            foreach (var s in V.Segments(contour, closed))
            {
                var ts = new List<double> { 0, 1 };
                foreach (var e in V.Segments(_outline, true))
                {
                    var p = V.SegmentIntersection(s[0], s[1], e[0], e[1]);
                    if (p != null) ts.Add(V.Param(s[0], s[1], p));
                    var o = V.CollinearOverlap(s[0], s[1], e[0], e[1]);
                    if (o != null) { ts.Add(V.Param(s[0], s[1], o[0])); ts.Add(V.Param(s[0], s[1], o[1])); }
                }
                AddInsideIntervals(result, s[0], s[1], ts, InsideOrOn);
            }
            return result;
        }

        /// <summary>Points where the contour meets the panel's outline.</summary>
        public List<double[]> GetIntersectionWithExternalEdge(double[] contour)
        {
            var result = new List<double[]>();
            foreach (var s in V.Segments(contour, false))
                foreach (var e in V.Segments(_outline, true))
                {
                    var p = V.SegmentIntersection(s[0], s[1], e[0], e[1]);
                    if (p != null && !GeometryModelSMX.IsPointOnList(p, result)) result.Add(p);
                }
            return result;
        }

        public List<List<double[]>> GetCommonEdges(double[] contour, bool closed) { return GeometryModelSMX.GetCommonEdges(contour, _outline, closed, true); }
        public List<List<double[]>> GetCommonEdges(PanelGeometry other) { return GeometryModelSMX.GetCommonEdges(_outline, other._outline, true, true); }

        public bool IsPanelParallel(PanelGeometry other) { return V.Len(V.Cross(_normal, other._normal)) <= Geometry.Eps; }
        public bool IsPanelCoplanar(PanelGeometry other) { return IsPanelParallel(other) && Math.Abs(DistanceToPlane(other._origin)) <= Geometry.Eps; }

        /// <summary>Where two coplanar panels meet: the shared stretches of their outlines.</summary>
        public List<List<double[]>> GetIntersectionWithPanelInSamePlane(PanelGeometry other) { return GetCommonEdges(other); }

        /// <summary>Where the two panels meet: for panels in one plane their shared edges, else the stretches of the planes' common line on both.</summary>
        public List<List<double[]>> GetIntersectionWithPanel(PanelGeometry other)
        {
            var result = new List<List<double[]>>();
            if (IsPanelParallel(other)) return IsPanelCoplanar(other) ? GetIntersectionWithPanelInSamePlane(other) : result;
            var dir = V.Cross(_normal, other._normal);
            dir = V.Scale(dir, 1 / V.Len(dir));
            // A point on both planes: along the direction in this plane perpendicular to the line.
            var inPlane = V.Cross(_normal, dir);
            var k = -other.DistanceToPlane(_origin) / V.Dot(inPlane, other._normal);
            var p0 = V.Add(_origin, V.Scale(inPlane, k));
            var mine = Intervals(p0, dir, other);
            var theirs = other.Intervals(p0, dir, this);
            foreach (var a in mine)
                foreach (var b in theirs)
                {
                    double lo = Math.Max(a[0], b[0]), hi = Math.Min(a[1], b[1]);
                    if (hi >= lo - Geometry.Eps)
                        result.Add(new List<double[]> { V.Add(p0, V.Scale(dir, lo)), V.Add(p0, V.Scale(dir, Math.Max(lo, hi))) });
                }
            return result;
        }

        /// <summary>Parameter intervals of the line p0 + t·dir (lying in this plane and in plane's) that are on this panel.</summary>
        List<double[]> Intervals(double[] p0, double[] dir, PanelGeometry plane)
        {
            var ts = new List<double>();
            foreach (var e in V.Segments(_outline, true))
            {
                double da = plane.DistanceToPlane(e[0]), db = plane.DistanceToPlane(e[1]);
                if (Math.Abs(da) <= Geometry.Eps) ts.Add(V.Dot(V.Sub(e[0], p0), dir));
                if (Math.Abs(db) <= Geometry.Eps) ts.Add(V.Dot(V.Sub(e[1], p0), dir));
                if (da * db < 0 && Math.Abs(da) > Geometry.Eps && Math.Abs(db) > Geometry.Eps)
                    ts.Add(V.Dot(V.Sub(V.Add(e[0], V.Scale(V.Sub(e[1], e[0]), da / (da - db))), p0), dir));
            }
            var result = new List<double[]>();
            ts = ts.OrderBy(t => t).ToList();
            if (ts.Count == 0) return result;
            if (ts.Count == 1 || ts.Last() - ts.First() <= Geometry.Eps) { result.Add(new[] { ts[0], ts[0] }); return result; }
            var a = V.Add(p0, V.Scale(dir, 0)); var b = V.Add(p0, dir);
            var merged = new List<List<double[]>>();
            AddInsideIntervals(merged, a, b, ts, InsideOrOn);
            return merged.Select(m => new[] { V.Dot(V.Sub(m[0], p0), dir), V.Dot(V.Sub(m[1], p0), dir) }).ToList();
        }

        /// <summary>Splits a..b at the parameters ts and adds the runs whose middles pass the test (a lone point if ts collapse to one).</summary>
        static void AddInsideIntervals(List<List<double[]>> result, double[] a, double[] b, List<double> ts, Func<double[], bool> inside)
        {
            var sorted = ts.OrderBy(t => t).ToList();
            double? start = null, end = null;
            for (int i = 0; i + 1 < sorted.Count; i++)
            {
                double t0 = sorted[i], t1 = sorted[i + 1];
                if (t1 - t0 <= 1e-12) continue;
                bool keep = inside(V.Lerp(a, b, (t0 + t1) / 2));
                if (keep) { if (start == null) start = t0; end = t1; }
                else if (start != null) { result.Add(new List<double[]> { V.Lerp(a, b, start.Value), V.Lerp(a, b, end.Value) }); start = null; }
            }
            if (start != null) result.Add(new List<double[]> { V.Lerp(a, b, start.Value), V.Lerp(a, b, end.Value) });
        }

        /// <summary>Point (in the plane) inside or on the outline: on an edge, or an odd winding crossing count in the plane's 2D frame.</summary>
        bool InsideOrOn(double[] p)
        {
            var edges = V.Segments(_outline, true).ToList();
            if (edges.Any(e => V.DistanceToSegment(p, e[0], e[1]) <= Geometry.Eps)) return true;
            var u = Math.Abs(_normal[0]) < 0.9 ? V.Cross(_normal, new double[] { 1, 0, 0 }) : V.Cross(_normal, new double[] { 0, 1, 0 });
            u = V.Scale(u, 1 / V.Len(u));
            var w = V.Cross(_normal, u);
            Func<double[], double[]> to2D = q => new[] { V.Dot(V.Sub(q, _origin), u), V.Dot(V.Sub(q, _origin), w) };
            var pp = to2D(p);
            bool inside = false;
            foreach (var e in edges)
            {
                var a = to2D(e[0]); var b = to2D(e[1]);
                if ((a[1] > pp[1]) != (b[1] > pp[1]) && pp[0] < a[0] + (pp[1] - a[1]) * (b[0] - a[0]) / (b[1] - a[1])) inside = !inside;
            }
            return inside;
        }
    }

    /// <summary>Vector arithmetic on double[3].</summary>
    internal static class V
    {
        public static double[] Sub(double[] a, double[] b) { return new[] { a[0] - b[0], a[1] - b[1], a[2] - b[2] }; }
        public static double[] Add(double[] a, double[] b) { return new[] { a[0] + b[0], a[1] + b[1], a[2] + b[2] }; }
        public static double[] Scale(double[] a, double k) { return new[] { a[0] * k, a[1] * k, a[2] * k }; }
        public static double Dot(double[] a, double[] b) { return a[0] * b[0] + a[1] * b[1] + a[2] * b[2]; }
        public static double[] Cross(double[] a, double[] b) { return new[] { a[1] * b[2] - a[2] * b[1], a[2] * b[0] - a[0] * b[2], a[0] * b[1] - a[1] * b[0] }; }
        public static double Len(double[] a) { return Math.Sqrt(Dot(a, a)); }
        public static double[] Lerp(double[] a, double[] b, double t) { return Add(a, Scale(Sub(b, a), t)); }

        public static IEnumerable<double[]> Points(double[] flat) { for (int i = 0; i + 2 < flat.Length; i += 3) yield return new[] { flat[i], flat[i + 1], flat[i + 2] }; }

        public static IEnumerable<double[][]> Segments(double[] flat, bool closed)
        {
            var p = Points(flat).ToList();
            for (int i = 0; i + 1 < p.Count; i++) yield return new[] { p[i], p[i + 1] };
            if (closed && p.Count > 2) yield return new[] { p[p.Count - 1], p[0] };
        }

        /// <summary>Parameter of p's projection on a..b (0 at a, 1 at b).</summary>
        public static double Param(double[] a, double[] b, double[] p) { var d = Sub(b, a); var l = Dot(d, d); return l == 0 ? 0 : Dot(Sub(p, a), d) / l; }

        public static double DistanceToSegment(double[] p, double[] a, double[] b)
        {
            var t = Math.Max(0, Math.Min(1, Param(a, b, p)));
            return Len(Sub(p, Lerp(a, b, t)));
        }

        /// <summary>The common point of two non-parallel segments, or null.</summary>
        public static double[] SegmentIntersection(double[] a, double[] b, double[] c, double[] d)
        {
            var u = Sub(b, a); var v = Sub(d, c); var w = Sub(a, c);
            double uu = Dot(u, u), uv = Dot(u, v), vv = Dot(v, v), uw = Dot(u, w), vw = Dot(v, w);
            double den = uu * vv - uv * uv;
            if (uu == 0 || vv == 0 || Len(Cross(u, v)) <= Geometry.Eps * Math.Sqrt(uu * vv)) return null;
            double s = Math.Max(0, Math.Min(1, (uv * vw - vv * uw) / den));
            double t = Math.Max(0, Math.Min(1, (uu * vw - uv * uw) / den));
            var p = Lerp(a, b, s); var q = Lerp(c, d, t);
            // Clamping may leave the pair off the closest points; re-project each end on the other segment.
            t = Math.Max(0, Math.Min(1, Param(c, d, p))); q = Lerp(c, d, t);
            s = Math.Max(0, Math.Min(1, Param(a, b, q))); p = Lerp(a, b, s);
            return Len(Sub(p, q)) <= Geometry.Eps ? p : null;
        }

        /// <summary>The overlap [from, to] of two segments on one line (equal points when they only touch), or null.</summary>
        public static double[][] CollinearOverlap(double[] a, double[] b, double[] c, double[] d)
        {
            if (Len(Sub(b, a)) <= Geometry.Eps || DistanceToLine(c, a, b) > Geometry.Eps || DistanceToLine(d, a, b) > Geometry.Eps) return null;
            double tc = Param(a, b, c), td = Param(a, b, d);
            double lo = Math.Max(0, Math.Min(tc, td)), hi = Math.Min(1, Math.Max(tc, td));
            double tol = Geometry.Eps / Len(Sub(b, a));
            if (hi < lo - tol) return null;
            return new[] { Lerp(a, b, lo), Lerp(a, b, Math.Max(lo, hi)) };
        }

        static double DistanceToLine(double[] p, double[] a, double[] b) { return Len(Sub(p, Lerp(a, b, Param(a, b, p)))); }
    }

    /// <summary>A set of intervals of numbers, starting as one interval and cut by RemoveRange.</summary>
    public class Range
    {
        public class AtomRange
        {
            public double Start { get; set; }
            public double End { get; set; }
        }

        readonly List<AtomRange> _ranges = new List<AtomRange>();
        public IEnumerable<AtomRange> SimpleRanges { get { return _ranges; } }

        public Range(double start, double end) { _ranges.Add(new AtomRange { Start = start, End = end }); }

        public void RemoveRange(double start, double end)
        {
            var kept = new List<AtomRange>();
            foreach (var r in _ranges)
            {
                if (end <= r.Start || start >= r.End) { kept.Add(r); continue; }
                if (start > r.Start) kept.Add(new AtomRange { Start = r.Start, End = start });
                if (end < r.End) kept.Add(new AtomRange { Start = end, End = r.End });
            }
            _ranges.Clear();
            _ranges.AddRange(kept);
        }
    }
}
