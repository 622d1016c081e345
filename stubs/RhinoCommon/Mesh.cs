// Stand-in for Rhino (RhinoCommon): meshes as plain vertex/face lists, simple brep meshing, intersections.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino.DocObjects;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
  /// <summary>
  /// Imitates RhinoCommon meshes as plain lists of points, faces, colours, normals and n-gons held
  /// on Mesh, which the vertex, face, colour, normal and n-gon list wrappers read and change
  /// directly. Brep faces are meshed by ear clipping of their trim loops when planar, or by a grid
  /// kept inside the trims otherwise, then split down to a maximum edge length when one is asked
  /// for. Curve, line and brep intersections work on polyline approximations refined by bisection
  /// or by alternating closest points.
  /// </summary>
  public struct MeshFace
  {
    public MeshFace(int a, int b, int c) { A = a; B = b; C = c; D = c; }
    public MeshFace(int a, int b, int c, int d) { A = a; B = b; C = c; D = d; }
    public int A { get; set; }
    public int B { get; set; }
    public int C { get; set; }
    public int D { get; set; }
    public bool IsQuad => C != D;
    internal bool IsValid() => A >= 0 && B >= 0 && C >= 0 && D >= 0 && A != B && B != C && A != C;
    internal MeshFace Flip() => IsQuad ? new MeshFace(A, D, C, B) : new MeshFace(A, C, B);
    internal IEnumerable<(Point3d, Point3d, Point3d)> Triangles(MeshVertexList v)
    {
      yield return (v[A], v[B], v[C]); if (IsQuad) yield return (v[A], v[C], v[D]);
    }
    public override string ToString() => IsQuad ? $"Q({A}, {B}, {C}, {D})" : $"T({A}, {B}, {C})";
  }

  public class MeshNgon
  {
    internal uint[] _v, _f;
    internal static MeshNgon Create(IList<int> meshVertexIndexList, IList<int> meshFaceIndexList) => new MeshNgon { _v = meshVertexIndexList.Select(i => (uint)i).ToArray(), _f = meshFaceIndexList.Select(i => (uint)i).ToArray() };
    public uint[] BoundaryVertexIndexList() => (uint[])_v.Clone();
  }

  public class MeshingParameters
  {
    public MeshingParameters() { }
    public static MeshingParameters Default => new MeshingParameters();
    public static MeshingParameters Coarse => new MeshingParameters { GridMinCount = 4 };
    public static MeshingParameters Minimal => new MeshingParameters { GridMinCount = 2 };
    public double Tolerance { get; set; }
    public double RelativeTolerance { get; set; }
    public double MinimumEdgeLength { get; set; }
    public double MaximumEdgeLength { get; set; }
    internal int GridMinCount { get; set; } = 16;
  }

  public class Mesh : GeometryBase
  {
    internal List<Point3d> _v = new List<Point3d>(); internal List<MeshFace> _f = new List<MeshFace>(); internal List<Color> _c = new List<Color>(); internal List<MeshNgon> _ngons = new List<MeshNgon>(); internal List<Vector3f> _n = new List<Vector3f>();
    public Mesh() { }
    public override ObjectType ObjectType => ObjectType.Mesh;
    public MeshVertexList Vertices => new MeshVertexList(this);
    public MeshFaceList Faces => new MeshFaceList(this);
    public MeshVertexColorList VertexColors => new MeshVertexColorList(this);
    public MeshVertexNormalList Normals => new MeshVertexNormalList(this);
    public MeshNgonList Ngons => new MeshNgonList(this);
    public override bool IsValid => _v.Count > 0 && _f.Count > 0 && _f.All(f => f.A < _v.Count && f.B < _v.Count && f.C < _v.Count && f.D < _v.Count && f.IsValid());
    int Key(int i) { var p = _v[i]; for (int k = 0; k < i; k++) if (_v[k] == p) return k; return i; }
    public bool IsClosed
    {
      get
      {
        if (_f.Count == 0) return false; var cnt = new Dictionary<(int, int), int>();
        foreach (var (a0, b0) in _f.SelectMany(FaceEdges)) { int a = Key(a0), b = Key(b0); var k = a < b ? (a, b) : (b, a); cnt[k] = cnt.TryGetValue(k, out int c) ? c + 1 : 1; }
        return cnt.Values.All(c => c == 2);
      }
    }
    /// <summary>
    /// Vertex normals are cleared rather than transformed, unlike RhinoCommon, which transforms
    /// stored vertex normals along with the vertices.
    /// </summary>
    public override bool Transform(Transform x) { for (int i = 0; i < _v.Count; i++) { var p = _v[i]; p.Transform(x); _v[i] = p; } _n.Clear(); return true; }
    internal override IEnumerable<Point3d> BoxPoints() => _v;
    public Mesh DuplicateMesh() => (Mesh)Duplicate();
    public override GeometryBase Duplicate() { var m = new Mesh(); m.Append(this); return m; }
    public void Append(Mesh other)
    {
      if (other == null) return; int o = _v.Count; _v.AddRange(other._v); _c.AddRange(other._c); _n.AddRange(other._n);
      _f.AddRange(other._f.Select(f => new MeshFace(f.A + o, f.B + o, f.C + o, f.D + o)));
      int fo = _f.Count - other._f.Count; _ngons.AddRange(other._ngons.Select(g => new MeshNgon { _v = g._v.Select(x => x + (uint)o).ToArray(), _f = g._f.Select(x => x + (uint)fo).ToArray() }));
    }
    /// <summary>
    /// The faceNormals argument is ignored because this stub keeps no face normals, whereas
    /// RhinoCommon flips its stored face normals when it is true.
    /// </summary>
    public void Flip(bool vertexNormals, bool faceNormals, bool faceOrientation)
    {
      if (faceOrientation) for (int i = 0; i < _f.Count; i++) _f[i] = _f[i].Flip();
      if (vertexNormals) for (int i = 0; i < _n.Count; i++) _n[i] = new Vector3f(-_n[i].X, -_n[i].Y, -_n[i].Z);
    }
    internal double SignedVolume() { double v = 0; var vl = Vertices; foreach (var f in _f) foreach (var (p, q, r) in f.Triangles(vl)) v += new Vector3d(p) * Vector3d.CrossProduct(new Vector3d(q), new Vector3d(r)) / 6; return v; }
    /// <summary>+1 outward, -1 inward, 0 not closed.</summary>
    public int SolidOrientation() { if (!IsClosed) return 0; double v = SignedVolume(); return v > 0 ? 1 : v < 0 ? -1 : 0; }
    /// <summary>Makes neighbouring faces agree in orientation; returns how many faces were flipped.</summary>
    public int UnifyNormals()
    {
      if (_f.Count == 0) return -1; var seen = new bool[_f.Count]; int flipped = 0; var byEdge = new Dictionary<(int, int), List<int>>();
      for (int i = 0; i < _f.Count; i++) foreach (var (a0, b0) in FaceEdges(_f[i])) { int a = Key(a0), b = Key(b0); var k = a < b ? (a, b) : (b, a); if (!byEdge.TryGetValue(k, out var l)) byEdge[k] = l = new List<int>(); l.Add(i); }
      for (int s = 0; s < _f.Count; s++)
      {
        if (seen[s]) continue; seen[s] = true; var q = new Queue<int>(); q.Enqueue(s);
        while (q.Count > 0)
        {
          int i = q.Dequeue();
          foreach (var (a0, b0) in FaceEdges(_f[i]))
          {
            int a = Key(a0), b = Key(b0); var k = a < b ? (a, b) : (b, a);
            foreach (var j in byEdge[k])
            {
              if (seen[j]) continue; seen[j] = true;
              if (FaceEdges(_f[j]).Any(e => Key(e.Item1) == a && Key(e.Item2) == b)) { _f[j] = _f[j].Flip(); flipped++; }
              q.Enqueue(j);
            }
          }
        }
      }
      return flipped;
    }
    /// <summary>Face normal, not unitized: diagonals' cross product for a quad.</summary>
    internal Vector3d FaceNormal(MeshFace f) => f.IsQuad ? Vector3d.CrossProduct(_v[f.C] - _v[f.A], _v[f.D] - _v[f.B]) : Vector3d.CrossProduct(_v[f.B] - _v[f.A], _v[f.C] - _v[f.A]);
    internal static IEnumerable<(int, int)> FaceEdges(MeshFace f) => f.IsQuad ? new[] { (f.A, f.B), (f.B, f.C), (f.C, f.D), (f.D, f.A) } : new[] { (f.A, f.B), (f.B, f.C), (f.C, f.A) };
    /// <summary>Splits each vertex between groups of its faces whose normals differ by more than the angle (0 = every face gets its own vertices).</summary>
    public void Unweld(double angleToleranceRadians, bool modifyNormals)
    {
      var fn = _f.Select(f => { var n = FaceNormal(f); n.Unitize(); return n; }).ToList();
      var nv = new List<Point3d>(); var nc = new List<Color>(); bool col = _c.Count == _v.Count; var corners = _f.Select(f => f.IsQuad ? new[] { f.A, f.B, f.C, f.D } : new[] { f.A, f.B, f.C }).ToList();
      var newIdx = corners.Select(c => new int[c.Length]).ToList();
      for (int v = 0; v < _v.Count; v++)
      {
        var groups = new List<(Vector3d n, int idx)>();
        for (int fi = 0; fi < _f.Count; fi++)
          for (int k = 0; k < corners[fi].Length; k++)
          {
            if (corners[fi][k] != v) continue; int g = angleToleranceRadians <= 0 ? -1 : groups.FindIndex(x => Vector3d.VectorAngle(x.n, fn[fi]) <= angleToleranceRadians);
            if (g < 0) { groups.Add((fn[fi], nv.Count)); nv.Add(_v[v]); if (col) nc.Add(_c[v]); g = groups.Count - 1; }
            newIdx[fi][k] = groups[g].idx;
          }
      }
      _f = newIdx.Select(c => c.Length == 4 ? new MeshFace(c[0], c[1], c[2], c[3]) : new MeshFace(c[0], c[1], c[2])).ToList(); _v = nv; _c = col ? nc : new List<Color>(); _n.Clear(); _ngons.Clear();
    }
    /// <summary>
    /// The angle is ignored: only vertices at exactly equal positions are merged, and colours and
    /// normals are dropped, whereas RhinoCommon uses the angle between face normals to decide which
    /// vertices along an edge are shared.
    /// </summary>
    internal void Weld(double angleToleranceRadians)
    {
      var map = new int[_v.Count]; var nv = new List<Point3d>();
      for (int i = 0; i < _v.Count; i++) { int k = nv.IndexOf(_v[i]); if (k < 0) { k = nv.Count; nv.Add(_v[i]); } map[i] = k; }
      _f = _f.Select(f => new MeshFace(map[f.A], map[f.B], map[f.C], map[f.D])).ToList(); _v = nv; _c.Clear(); _n.Clear();
    }
    public IEnumerable<MeshNgon> GetNgonAndFacesEnumerable()
    {
      var inNgon = new HashSet<uint>(_ngons.SelectMany(g => g._f)); foreach (var g in _ngons) yield return g;
      for (int i = 0; i < _f.Count; i++) if (!inNgon.Contains((uint)i)) { var f = _f[i]; yield return MeshNgon.Create(f.IsQuad ? new[] { f.A, f.B, f.C, f.D } : new[] { f.A, f.B, f.C }, new[] { i }); }
    }
    public static Mesh[] CreateFromBrep(Brep brep, MeshingParameters meshingParameters)
    {
      // Only GridMinCount and MaximumEdgeLength are read from the parameters; Tolerance,
      // RelativeTolerance and MinimumEdgeLength have no effect here, while RhinoCommon's mesher
      // honours them.
      if (brep == null) return null; var r = brep._faces.Select(f => BrepMesher.MeshFace(f, meshingParameters?.GridMinCount ?? 16)).Where(m => m != null).ToArray();
      double max = meshingParameters?.MaximumEdgeLength ?? 0; if (max > 0) foreach (var m in r) BrepMesher.Split(m, max); return r.Length == 0 ? null : r;
    }
  }

  /// <summary>Meshes brep faces: planar faces by ear clipping of their loops, others by a grid kept where inside the trims.</summary>
  static class BrepMesher
  {
    internal static Mesh Mesh(Brep b)
    {
      var m = new Mesh(); foreach (var f in b._faces) m.Append(MeshFace(f, 32)); if (m._f.Count == 0) return null; m.Weld(0); return m;
    }
    static List<Point3d> LoopPoints(BrepLoop l)
    {
      var c = l.To3dCurve(); if (c == null) return new List<Point3d>(); var pts = c.TryGetPolyline(out Polyline pl) ? pl.ToList() : c.Sample(24).Select(s => c.Eval(s)).ToList();
      if (pts.Count > 1 && pts[0].DistanceTo(pts[pts.Count - 1]) < 1e-9) pts.RemoveAt(pts.Count - 1);
      for (int i = pts.Count - 1; i > 0; i--) if (pts[i].DistanceTo(pts[i - 1]) < 1e-12) pts.RemoveAt(i); return pts;
    }
    internal static bool InsideFace(BrepFace f, double u, double v)
    {
      if (f._loops.Count == 0 || f._untrimmed) return true; bool inside = false;
      foreach (var li in f._loops)
      {
        var poly = f._b._loops[li]._trims.SelectMany(t => f._b._trims[t].TrimCurve.BoxPoints()).ToList();
        bool inLoop = false; for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++) if ((poly[i].Y > v) != (poly[j].Y > v) && u < (poly[j].X - poly[i].X) * (v - poly[i].Y) / (poly[j].Y - poly[i].Y) + poly[i].X) inLoop = !inLoop;
        if (f._b._loops[li]._type == BrepLoopType.Outer) inside = inLoop; else if (inLoop) return false;
      }
      return inside;
    }
    internal static Mesh MeshFace(BrepFace f, int grid)
    {
      Mesh m;
      if (f.UnderlyingSurface().TryGetPlane(out Plane pl, 1e-9) && f._loops.Count > 0)
      {
        var outer = f.OuterLoop; if (outer == null) return null; var loops = new List<List<Point3d>> { LoopPoints(outer) }; loops.AddRange(f._loops.Select(l => f._b._loops[l]).Where(l => l != outer).Select(LoopPoints));
        m = Planar(pl, loops); if (m == null) return null;
        var n = f.UnderlyingSurface().NormalAt(f.Domain(0).Mid, f.Domain(1).Mid); if (AreaNormal(m) * n < 0) m.Flip(false, false, true);
      }
      else
      {
        var du = f.Domain(0); var dv = f.Domain(1); m = new Mesh(); int g = Math.Max(2, grid);
        for (int j = 0; j <= g; j++) for (int i = 0; i <= g; i++) m._v.Add(f.PointAt(du.ParameterAt(i / (double)g), dv.ParameterAt(j / (double)g)));
        for (int j = 0; j < g; j++) for (int i = 0; i < g; i++)
            if (InsideFace(f, du.ParameterAt((i + 0.5) / g), dv.ParameterAt((j + 0.5) / g))) { int a = j * (g + 1) + i; m._f.Add(new MeshFace(a, a + 1, a + g + 2, a + g + 1)); }
        m.Vertices.CullUnused(); if (m._f.Count == 0) return null;
      }
      if (f._rev) m.Flip(true, true, true); return m;
    }
    /// <summary>
    /// Splits faces (as triangles) at the midpoints of their longest edges until no edge is longer than max. An edge is split
    /// with every face on it, so no vertex hangs, and only when it is itself too long, so faces sharing a brep edge split it alike.
    /// </summary>
    internal static void Split(Mesh m, double max)
    {
      var t = new List<int[]>(); foreach (var f in m._f) { t.Add(new[] { f.A, f.B, f.C }); if (f.IsQuad) t.Add(new[] { f.A, f.C, f.D }); }
      double Len((int a, int b) e) => m._v[e.a].DistanceTo(m._v[e.b]);
      while (true)
      {
        var on = new Dictionary<(int, int), List<int>>();
        for (int i = 0; i < t.Count; i++) for (int k = 0; k < 3; k++) { int a = t[i][k], b = t[i][(k + 1) % 3]; var e = a < b ? (a, b) : (b, a); if (!on.TryGetValue(e, out var l)) on[e] = l = new List<int>(); l.Add(i); }
        var longs = on.Keys.Where(e => Len(e) > max).OrderByDescending(Len).ToList(); if (longs.Count == 0) break;
        // Longest first; a face is split once a round, at its longest edge (a face passed over keeps it for the next round).
        var done = new HashSet<int>();
        foreach (var e in longs)
        {
          bool skip = on[e].Any(done.Contains); foreach (int i in on[e]) done.Add(i); if (skip) continue;
          int mid = m._v.Count; m._v.Add((m._v[e.Item1] + m._v[e.Item2]) / 2);
          foreach (int i in on[e])
          {
            var f = t[i]; int k = 0; while (!((f[k] == e.Item1 && f[(k + 1) % 3] == e.Item2) || (f[k] == e.Item2 && f[(k + 1) % 3] == e.Item1))) k++;
            t[i] = new[] { f[k], mid, f[(k + 2) % 3] }; t.Add(new[] { mid, f[(k + 1) % 3], f[(k + 2) % 3] });
          }
        }
      }
      m._f = t.Select(f => new MeshFace(f[0], f[1], f[2])).ToList(); m._c.Clear(); m._n.Clear(); m._ngons.Clear();
    }
    static Vector3d AreaNormal(Mesh m) { var n = Vector3d.Zero; var v = m.Vertices; foreach (var f in m._f) foreach (var (a, b, c) in f.Triangles(v)) n += Vector3d.CrossProduct(b - a, c - a); return n; }
    /// <summary>Ear clipping of an outer polygon with holes (bridged in), in the plane's coordinates.</summary>
    internal static Mesh Planar(Plane pl, List<List<Point3d>> loops)
    {
      var L = loops.Where(l => l.Count >= 3).Select(l => l.Select(p => { pl.ClosestParameter(p, out double u, out double v); return (u, v, p); }).ToList()).ToList(); if (L.Count == 0) return null;
      double SArea(List<(double u, double v, Point3d p)> l) { double a = 0; for (int i = 0; i < l.Count; i++) { var q = l[i]; var r = l[(i + 1) % l.Count]; a += q.u * r.v - r.u * q.v; } return a / 2; }
      var poly = L[0]; if (SArea(poly) < 0) poly.Reverse();
      foreach (var h0 in L.Skip(1).OrderByDescending(h => h.Max(q => q.u)))
      {
        var h = h0; if (SArea(h) > 0) h.Reverse(); int hi = 0; for (int i = 1; i < h.Count; i++) if (h[i].u > h[hi].u) hi = i;
        int best = -1; double bd = double.MaxValue;
        for (int i = 0; i < poly.Count; i++)
        {
          double d = (poly[i].u - h[hi].u) * (poly[i].u - h[hi].u) + (poly[i].v - h[hi].v) * (poly[i].v - h[hi].v); if (d >= bd) continue;
          bool crosses = false;
          for (int k = 0; k < poly.Count && !crosses; k++) { int k2 = (k + 1) % poly.Count; if (k == i || k2 == i) continue; crosses = SegX(h[hi], poly[i], poly[k], poly[k2]); }
          for (int k = 0; k < h.Count && !crosses; k++) { int k2 = (k + 1) % h.Count; if (k == hi || k2 == hi) continue; crosses = SegX(h[hi], poly[i], h[k], h[k2]); }
          for (int k = 0; k < h.Count && !crosses; k++) if (k != hi) crosses = OnSeg(h[k], h[hi], poly[i]);
          for (int k = 0; k < poly.Count && !crosses; k++) if (k != i) crosses = OnSeg(poly[k], h[hi], poly[i]);
          if (!crosses) { bd = d; best = i; }
        }
        if (best < 0) return null; var ins = new List<(double, double, Point3d)>();
        for (int k = 0; k <= h.Count; k++) ins.Add(h[(hi + k) % h.Count]); ins.Add(poly[best]); poly.InsertRange(best + 1, ins);
      }
      var m = new Mesh(); foreach (var q in poly) m._v.Add(q.p); var idx = Enumerable.Range(0, poly.Count).ToList(); int guard = 0;
      while (idx.Count > 3 && guard++ < 100000)
      {
        bool cut = false;
        for (int i = 0; i < idx.Count && !cut; i++)
        {
          int a = idx[(i + idx.Count - 1) % idx.Count], b = idx[i], c = idx[(i + 1) % idx.Count]; var A = poly[a]; var B = poly[b]; var C = poly[c];
          double cr = (B.u - A.u) * (C.v - A.v) - (B.v - A.v) * (C.u - A.u); if (cr <= 1e-14) continue; bool any = false;
          foreach (var k in idx) { if (k == a || k == b || k == c) continue; var P = poly[k]; if ((P.u == A.u && P.v == A.v) || (P.u == B.u && P.v == B.v) || (P.u == C.u && P.v == C.v)) continue; if (InTri(P, A, B, C)) { any = true; break; } }
          if (any) continue; m._f.Add(new MeshFace(a, b, c)); idx.RemoveAt(i); cut = true;
        }
        if (!cut) break;
      }
      if (idx.Count == 3) m._f.Add(new MeshFace(idx[0], idx[1], idx[2]));
      m.Weld(0); return m._f.Count == 0 ? null : m;
    }
    static bool InTri((double u, double v, Point3d p) P, (double u, double v, Point3d p) A, (double u, double v, Point3d p) B, (double u, double v, Point3d p) C)
    {
      double d1 = (P.u - B.u) * (A.v - B.v) - (A.u - B.u) * (P.v - B.v), d2 = (P.u - C.u) * (B.v - C.v) - (B.u - C.u) * (P.v - C.v), d3 = (P.u - A.u) * (C.v - A.v) - (C.u - A.u) * (P.v - A.v);
      return !((d1 < 0 || d2 < 0 || d3 < 0) && (d1 > 0 || d2 > 0 || d3 > 0));
    }
    static bool OnSeg((double u, double v, Point3d p) q, (double u, double v, Point3d p) a, (double u, double v, Point3d p) b)
    {
      double dx = b.u - a.u, dy = b.v - a.v, l2 = dx * dx + dy * dy; if (l2 == 0) return false; double t = ((q.u - a.u) * dx + (q.v - a.v) * dy) / l2;
      if (t <= 1e-12 || t >= 1 - 1e-12) return false; double ex = a.u + t * dx - q.u, ey = a.v + t * dy - q.v; return ex * ex + ey * ey <= 1e-20 * l2;
    }
    static bool SegX((double u, double v, Point3d p) a, (double u, double v, Point3d p) b, (double u, double v, Point3d p) c, (double u, double v, Point3d p) d)
    {
      double O(double ax, double ay, double bx, double by, double cx, double cy) => (bx - ax) * (cy - ay) - (by - ay) * (cx - ax);
      double o1 = O(a.u, a.v, b.u, b.v, c.u, c.v), o2 = O(a.u, a.v, b.u, b.v, d.u, d.v), o3 = O(c.u, c.v, d.u, d.v, a.u, a.v), o4 = O(c.u, c.v, d.u, d.v, b.u, b.v);
      return o1 * o2 < 0 && o3 * o4 < 0;
    }
  }
}

namespace Rhino.Geometry.Collections
{
  public class MeshVertexList : IEnumerable<Point3f>
  {
    readonly Mesh _m; internal MeshVertexList(Mesh m) { _m = m; }
    public int Count => _m._v.Count;
    public Point3f this[int i] { get => (Point3f)_m._v[i]; set => _m._v[i] = value; }
    public int Add(Point3d p) { _m._v.Add(p); return _m._v.Count - 1; }
    public Point3d[] ToPoint3dArray() => _m._v.ToArray();
    public int CullUnused()
    {
      var used = new bool[_m._v.Count]; foreach (var f in _m._f) { used[f.A] = used[f.B] = used[f.C] = used[f.D] = true; }
      var map = new int[used.Length]; var nv = new List<Point3d>(); var nc = new List<Color>(); bool col = _m._c.Count == _m._v.Count;
      for (int i = 0; i < used.Length; i++) { map[i] = -1; if (!used[i]) continue; map[i] = nv.Count; nv.Add(_m._v[i]); if (col) nc.Add(_m._c[i]); }
      int removed = _m._v.Count - nv.Count; _m._v = nv; if (col) _m._c = nc; _m._f = _m._f.Select(f => new MeshFace(map[f.A], map[f.B], map[f.C], map[f.D])).ToList(); _m._n.Clear(); return removed;
    }
    /// <summary>
    /// Both flags are ignored and the result is always true: vertices merge only on exactly equal
    /// positions, and colours and normals are cleared, whereas RhinoCommon also compares normals
    /// and other vertex data unless told to ignore them.
    /// </summary>
    public bool CombineIdentical(bool ignoreNormals, bool ignoreAdditional) { _m.Weld(0); return true; }
    public IEnumerator<Point3f> GetEnumerator() { for (int i = 0; i < Count; i++) yield return this[i]; }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public class MeshFaceList : IEnumerable<MeshFace>
  {
    readonly Mesh _m; internal MeshFaceList(Mesh m) { _m = m; }
    public int Count => _m._f.Count;
    public MeshFace this[int i] { get => _m._f[i]; set => _m._f[i] = value; }
    public int AddFace(int a, int b, int c) => AddFace(new MeshFace(a, b, c));
    public int AddFace(int a, int b, int c, int d) => AddFace(new MeshFace(a, b, c, d));
    internal int AddFace(MeshFace f) { _m._f.Add(f); return _m._f.Count - 1; }
    public MeshFace GetFace(int index) => _m._f[index];
    /// <summary>Merges pairs of triangles sharing an edge when they are nearly coplanar and not too stretched.</summary>
    public bool ConvertTrianglesToQuads(double angleToleranceRadians, double minimumDiagonalLengthRatio)
    {
      var v = _m._v; var faces = _m._f; var done = new bool[faces.Count]; var res = new List<MeshFace>(); bool any = false;
      for (int i = 0; i < faces.Count; i++)
      {
        if (done[i]) continue; var f = faces[i]; if (f.IsQuad) { res.Add(f); done[i] = true; continue; }
        int[] a = { f.A, f.B, f.C }; bool merged = false;
        for (int j = i + 1; j < faces.Count && !merged; j++)
        {
          if (done[j] || faces[j].IsQuad) continue; int[] b = { faces[j].A, faces[j].B, faces[j].C };
          for (int e = 0; e < 3 && !merged; e++)
          {
            int p = a[e], q = a[(e + 1) % 3], r = a[(e + 2) % 3]; int k = Array.FindIndex(b, x => x == q); if (k < 0 || b[(k + 1) % 3] != p) continue; int s = b[(k + 2) % 3];
            var n1 = Vector3d.CrossProduct(v[q] - v[p], v[r] - v[p]); var n2 = Vector3d.CrossProduct(v[p] - v[q], v[s] - v[q]);
            if (Vector3d.VectorAngle(n1, n2) > angleToleranceRadians) continue;
            double d1 = v[p].DistanceTo(v[q]), d2 = v[r].DistanceTo(v[s]); if (Math.Min(d1, d2) / Math.Max(d1, d2) < 1 / Math.Max(1, minimumDiagonalLengthRatio)) continue;
            res.Add(new MeshFace(p, s, q, r)); done[i] = done[j] = true; merged = any = true;
          }
        }
        if (!merged) { res.Add(f); done[i] = true; }
      }
      _m._f = res; return any;
    }
    public IEnumerator<MeshFace> GetEnumerator() => _m._f.ToList().GetEnumerator();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public class MeshVertexColorList : IEnumerable<Color>
  {
    readonly Mesh _m; internal MeshVertexColorList(Mesh m) { _m = m; }
    public int Add(Color c) { _m._c.Add(c); return _m._c.Count - 1; }
    public IEnumerator<Color> GetEnumerator() => _m._c.GetEnumerator();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public class MeshVertexNormalList : IEnumerable<Vector3f>
  {
    readonly Mesh _m; internal MeshVertexNormalList(Mesh m) { _m = m; }
    public bool ComputeNormals()
    {
      var n = new Vector3d[_m._v.Count];
      foreach (var f in _m._f) { var fn = _m.FaceNormal(f); foreach (var i in new[] { f.A, f.B, f.C, f.D }.Distinct()) n[i] += fn; }
      _m._n = n.Select(x => { x.Unitize(); return (Vector3f)x; }).ToList(); return true;
    }
    public IEnumerator<Vector3f> GetEnumerator() => _m._n.GetEnumerator();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public class MeshNgonList : IEnumerable<MeshNgon>
  {
    readonly Mesh _m; internal MeshNgonList(Mesh m) { _m = m; }
    public int Count => _m._ngons.Count;
    public void Clear() => _m._ngons.Clear();
    /// <summary>Groups edge-connected coplanar faces into n-gons (boundary walked in order); returns the count added.</summary>
    public int AddPlanarNgons(double coplanarTolerance)
    {
      var f = _m._f; var v = _m._v; var used = new HashSet<int>(_m._ngons.SelectMany(g => g._f).Select(x => (int)x)); int added = 0;
      Vector3d N(MeshFace x) { var n = Vector3d.CrossProduct(v[x.B] - v[x.A], v[x.C] - v[x.A]); n.Unitize(); return n; }
      for (int i = 0; i < f.Count; i++)
      {
        if (used.Contains(i)) continue; var pl = new Plane(v[f[i].A], N(f[i])); var group = new List<int> { i }; used.Add(i); bool grown = true;
        while (grown)
        {
          grown = false;
          for (int j = 0; j < f.Count; j++)
          {
            if (used.Contains(j)) continue; var fj = f[j]; if (new[] { fj.A, fj.B, fj.C, fj.D }.Any(k => Math.Abs(pl.DistanceTo(v[k])) > coplanarTolerance) || N(fj) * pl.ZAxis < 0) continue;
            if (!group.Any(g => Mesh.FaceEdges(f[g]).Any(e => Mesh.FaceEdges(fj).Any(e2 => e2.Item1 == e.Item2 && e2.Item2 == e.Item1)))) continue;
            group.Add(j); used.Add(j); grown = true;
          }
        }
        if (group.Count < 2) continue;
        var cnt = new Dictionary<(int, int), int>(); foreach (var g in group) foreach (var e in Mesh.FaceEdges(f[g])) { var k = e.Item1 < e.Item2 ? e : (e.Item2, e.Item1); cnt[k] = cnt.TryGetValue(k, out int c) ? c + 1 : 1; }
        var bnd = group.SelectMany(g => Mesh.FaceEdges(f[g])).Where(e => cnt[e.Item1 < e.Item2 ? e : (e.Item2, e.Item1)] == 1).ToList(); if (bnd.Count == 0) continue;
        var loop = new List<int> { bnd[0].Item1 }; int cur = bnd[0].Item2; int guard = 0;
        while (cur != loop[0] && guard++ < bnd.Count) { loop.Add(cur); var nx = bnd.FirstOrDefault(e => e.Item1 == cur); cur = nx.Item2; }
        if (loop.Count != bnd.Count) { foreach (var g in group) used.Remove(g); used.Add(i); continue; }
        _m._ngons.Add(MeshNgon.Create(loop, group)); added++;
      }
      return added;
    }
    public IEnumerator<MeshNgon> GetEnumerator() => _m._ngons.GetEnumerator();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
  }
}

namespace Rhino.Geometry.Intersect
{
  public enum LineSphereIntersection { None = 0, Single = 1, Multiple = 2 }

  public class IntersectionEvent
  {
    public bool IsPoint { get; internal set; } = true;
    internal Point3d PointA { get; set; }
    public double ParameterA { get; internal set; }
    public double ParameterB { get; internal set; }
    public Interval OverlapA { get; internal set; }
  }

  public class CurveIntersections : IEnumerable<IntersectionEvent>
  {
    internal readonly List<IntersectionEvent> _e = new List<IntersectionEvent>();
    public int Count => _e.Count;
    public IntersectionEvent this[int i] => _e[i];
    public IEnumerator<IntersectionEvent> GetEnumerator() => _e.GetEnumerator();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public static class Intersection
  {
    /// <summary>Closest parameters of two infinite lines; false when parallel.</summary>
    public static bool LineLine(Line lineA, Line lineB, out double a, out double b)
    {
      a = b = 0; var u = lineA.Direction; var v = lineB.Direction; var w = lineA.From - lineB.From;
      double A = u * u, B = u * v, C = v * v, D = u * w, E = v * w, den = A * C - B * B; if (A == 0 || C == 0 || Math.Abs(den) <= 1e-12 * A * C) return false;
      a = (B * E - C * D) / den; b = (A * E - B * D) / den; return true;
    }
    public static bool LineLine(Line lineA, Line lineB, out double a, out double b, double tolerance, bool finiteSegments)
    {
      if (!LineLine(lineA, lineB, out a, out b)) return false;
      if (finiteSegments)
      {
        a = RhinoMath.Clamp(a, 0, 1); b = RhinoMath.Clamp(lineB.ClosestParameter(lineA.PointAt(a)), 0, 1); a = RhinoMath.Clamp(lineA.ClosestParameter(lineB.PointAt(b)), 0, 1);
      }
      return tolerance <= 0 || lineA.PointAt(a).DistanceTo(lineB.PointAt(b)) <= tolerance;
    }
    public static bool LinePlane(Line line, Plane plane, out double lineParameter)
    {
      lineParameter = 0; double d = line.Direction * plane.ZAxis; if (Math.Abs(d) < 1e-15) return false;
      lineParameter = ((plane.Origin - line.From) * plane.ZAxis) / d; return true;
    }
    public static LineSphereIntersection LineSphere(Line line, Sphere sphere, out Point3d intersectionPoint1, out Point3d intersectionPoint2)
    {
      intersectionPoint1 = intersectionPoint2 = Point3d.Unset; var d = line.Direction; var f = line.From - sphere.Center;
      double a = d * d, b = 2 * (f * d), c = f * f - sphere.Radius * sphere.Radius, disc = b * b - 4 * a * c; if (a == 0) return LineSphereIntersection.None;
      if (disc < -1e-12 * b * b) return LineSphereIntersection.None;
      if (Math.Abs(disc) <= 1e-12 * Math.Max(1, b * b)) { intersectionPoint1 = intersectionPoint2 = line.PointAt(-b / (2 * a)); return LineSphereIntersection.Single; }
      double s = Math.Sqrt(disc); intersectionPoint1 = line.PointAt((-b - s) / (2 * a)); intersectionPoint2 = line.PointAt((-b + s) / (2 * a)); return LineSphereIntersection.Multiple;
    }
    static List<double> Params(Curve c) => c is LineCurve ? new List<double> { c.Domain.T0, c.Domain.T1 } : c.TryGetPolyline(out Polyline _, out double[] ps) ? ps.ToList() : c.Sample(64).Select(c.FromNat).ToList();
    /// <summary>Crossings of the two curves: segments of their polyline approximations, then refined by alternating closest points.</summary>
    public static CurveIntersections CurveCurve(Curve curveA, Curve curveB, double tolerance, double overlapTolerance)
    {
      // overlapTolerance is ignored and every event is a point, whereas RhinoCommon also reports
      // overlapping stretches as events with IsPoint false.
      if (curveA == null || curveB == null) return null; var r = new CurveIntersections(); var ta = Params(curveA); var tb = Params(curveB); if (tolerance <= 0) tolerance = 1e-3;
      for (int i = 0; i + 1 < ta.Count; i++)
        for (int j = 0; j + 1 < tb.Count; j++)
        {
          var la = new Line(curveA.PointAt(ta[i]), curveA.PointAt(ta[i + 1])); var lb = new Line(curveB.PointAt(tb[j]), curveB.PointAt(tb[j + 1]));
          double s, t; if (!LineLine(la, lb, out s, out t, 0, true)) { s = RhinoMath.Clamp(la.ClosestParameter(lb.From), 0, 1); t = RhinoMath.Clamp(lb.ClosestParameter(la.PointAt(s)), 0, 1); }
          if (la.PointAt(s).DistanceTo(lb.PointAt(t)) > Math.Max(tolerance, 0.05 * Math.Max(la.Length, lb.Length))) continue;
          double pa = ta[i] + s * (ta[i + 1] - ta[i]), pb = tb[j] + t * (tb[j + 1] - tb[j]);
          for (int k = 0; k < 20; k++) { curveB.ClosestPoint(curveA.PointAt(pa), out pb); curveA.ClosestPoint(curveB.PointAt(pb), out pa); }
          var A = curveA.PointAt(pa); var B = curveB.PointAt(pb); if (A.DistanceTo(B) > tolerance) continue;
          if (r._e.Any(e => e.PointA.DistanceTo(A) <= tolerance)) continue;
          r._e.Add(new IntersectionEvent { PointA = A, ParameterA = pa, ParameterB = pb, OverlapA = new Interval(pa, pa) });
        }
      r._e.Sort((x, y) => x.ParameterA.CompareTo(y.ParameterA)); return r;
    }
    /// <summary>Self crossings between non-adjacent pieces of the curve's polyline approximation.</summary>
    public static CurveIntersections CurveSelf(Curve curve, double tolerance)
    {
      // Only point events are produced here; RhinoCommon also reports stretches where the curve
      // overlaps itself as overlap events.
      if (curve == null) return null; var r = new CurveIntersections(); var t = Params(curve); if (tolerance <= 0) tolerance = 1e-3;
      for (int i = 0; i + 1 < t.Count; i++)
        for (int j = i + 2; j + 1 < t.Count; j++)
        {
          if (curve.IsClosed && i == 0 && j == t.Count - 2) continue;
          var la = new Line(curve.PointAt(t[i]), curve.PointAt(t[i + 1])); var lb = new Line(curve.PointAt(t[j]), curve.PointAt(t[j + 1]));
          if (!LineLine(la, lb, out double s, out double u, tolerance, true)) continue;
          double pa = t[i] + s * (t[i + 1] - t[i]), pb = t[j] + u * (t[j + 1] - t[j]); var A = curve.PointAt(pa); var B = curve.PointAt(pb); if (A.DistanceTo(B) > tolerance) continue;
          r._e.Add(new IntersectionEvent { PointA = A, ParameterA = pa, ParameterB = pb, OverlapA = new Interval(pa, pa) });
        }
      return r;
    }
    /// <summary>Points where the curve crosses the brep's planar faces (inside their trims); non-planar faces are not intersected.</summary>
    public static bool CurveBrep(Curve curve, Brep brep, double tolerance, out Curve[] overlapCurves, out Point3d[] intersectionPoints)
    {
      // overlapCurves is always empty here, whereas RhinoCommon returns the parts of the curve
      // that lie on the brep.
      overlapCurves = new Curve[0]; intersectionPoints = new Point3d[0]; if (curve == null || brep == null) return false; var pts = new List<Point3d>(); var t = Params(curve);
      foreach (var f in brep._faces)
      {
        if (!f.UnderlyingSurface().TryGetPlane(out Plane pl, tolerance)) continue;
        for (int i = 0; i + 1 < t.Count; i++)
        {
          double a = t[i], b = t[i + 1], fa = pl.DistanceTo(curve.PointAt(a)), fb = pl.DistanceTo(curve.PointAt(b)); if (fa * fb > 0 || (fa == 0 && fb == 0)) continue;
          for (int k = 0; k < 60; k++) { double m = 0.5 * (a + b), fm = pl.DistanceTo(curve.PointAt(m)); if (fa * fm <= 0) { b = m; fb = fm; } else { a = m; fa = fm; } }
          var p = curve.PointAt(0.5 * (a + b)); f.ClosestPoint(p, out double u, out double v);
          if (BrepMesher.InsideFace(f, u, v) && !pts.Any(q => q.DistanceTo(p) <= tolerance)) pts.Add(p);
        }
      }
      intersectionPoints = pts.ToArray(); return true;
    }
    public static bool BrepBrep(Brep brepA, Brep brepB, double tolerance, out Curve[] intersectionCurves, out Point3d[] intersectionPoints)
    {
      // Always fails with empty results, whereas RhinoCommon computes the intersection curves and
      // points of the two breps.
      intersectionCurves = new Curve[0]; intersectionPoints = new Point3d[0]; return false;
    }
  }
}
