/*
 * Holds the working data for turning breps and IFC face sets into faces, merges coplanar
 * neighbouring mesh faces into polygon outlines, and meshes breps with extra vertices inserted at
 * given points. BrepCache builds FaceContext objects that register themselves in its Faces
 * dictionary. Each FaceContext holds LoopRecords whose EdgeSegments share CacheVertex instances,
 * so loops citing the same point reach the same vertex. FaceMerger turns a mesh into closed index
 * loops and an undirected edge table, and unions coplanar faces across edges that have exactly two
 * faces. It then drops the edges shared inside each group and chains the rest into polylines.
 * MeshBrepConverter meshes with Rhino, welds duplicate vertices, then splits faces around each
 * given point that lies on the brep within tolerance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace ZenviNia.Ifc
{
    /// <summary>A vertex of a brep being converted to faces, with its merged index.</summary>
    internal class CacheVertex
    {
        /// <summary>
        /// Merged index; in the face-set cache it is the point entity's StepId, so every loop
        /// citing that entity shares this object.
        /// </summary>
        internal int Index;
        internal Point3d Position;
        internal CacheVertex(int index, Point3d position) { Index = index; Position = position; }
    }
    /// <summary>A piece of a brep edge between two cached vertices, last used by Parent.</summary>
    internal class EdgeSegment
    {
        internal FaceContext Parent;
        internal CacheVertex Start, End;
        internal EdgeSegment(FaceContext parent, CacheVertex start, CacheVertex end) { Parent = parent; Start = start; End = end; }
        /// <summary>Same key for both directions of the segment.</summary>
        internal string Key { get { return Math.Min(Start.Index, End.Index) + "_" + Math.Max(Start.Index, End.Index); } }
    }
    /// <summary>A segment met while walking a trim, with the vertex the walk reaches first.</summary>
    internal class PointRecord
    {
        internal EdgeSegment Edge;
        internal bool Reversed;
        internal PointRecord(EdgeSegment edge, bool reversed) { Edge = edge; Reversed = reversed; }
        /// <summary>
        /// Reversed means the trim runs the segment from End to Start, so End is met first.
        /// </summary>
        internal CacheVertex Vertex { get { return Reversed ? Edge.End : Edge.Start; } }
    }
    /// <summary>A closed loop of a face: vertex indices, segments and polyline (closed).</summary>
    internal class LoopRecord
    {
        internal FaceContext Face;
        internal List<int> Indices;
        internal List<EdgeSegment> Segments;
        /// <summary>
        /// Closed: the first point is repeated at the end, so a non-empty loop has one more point
        /// than Indices, while Segments has one entry per index.
        /// </summary>
        internal Polyline Polyline;
        internal LoopRecord(FaceContext face, List<int> indices, List<EdgeSegment> segments, Polyline polyline) { Face = face; Indices = indices; Segments = segments; Polyline = polyline; }
    }
    /// <summary>A face being converted: its plane and loops (outer first); registered in its cache by index.</summary>
    internal class FaceContext
    {
        internal Plane Plane;
        internal int Index;
        internal List<LoopRecord> Loops = new List<LoopRecord>();
        internal FaceContext(BrepCache cache, int index, Plane plane)
        {
            Index = index; Plane = plane;
            // Registration overwrites any face already stored under the same index; a null cache
            // or negative index leaves the face unregistered.
            if (cache != null && index >= 0) cache.Faces[index] = this;
        }
    }
    /// <summary>Vertices and faces of a brep or face set, shared while converting.</summary>
    internal class BrepCache
    {
        internal Dictionary<int, CacheVertex> Vertices = new Dictionary<int, CacheVertex>();
        internal Dictionary<int, FaceContext> Faces = new Dictionary<int, FaceContext>();
        internal BrepCache() { }
        /// <summary>Cache of a face set: one vertex per cartesian point, one face per IfcFace (poly loops only).</summary>
        internal BrepCache(IfcConnectedFaceSet faceSet)
        {
            // Without a database, the tolerance used to fit each face plane falls back to 1e-5.
            double tol = faceSet.Database == null ? 1e-5 : faceSet.Database.Tolerance;
            foreach (IfcFace face in faceSet.CfsFaces)
            {
                // Faces.Count is read before the constructor registers the face, so indices run 0,
                // 1, 2... in CfsFaces order.
                FaceContext fc = new FaceContext(this, Faces.Count, face.Plane(tol));
                foreach (IfcFaceBound bound in face.GetBounds())
                {
                    IfcPolyLoop loop = bound.Bound as IfcPolyLoop;
                    // Bounds of any other loop type are skipped, so such a face may end with fewer
                    // loops or none.
                    if (loop == null) continue;
                    List<CacheVertex> vs = new List<CacheVertex>();
                    foreach (IfcCartesianPoint p in loop.Polygon)
                    {
                        CacheVertex v;
                        // Vertices are keyed by StepId, not by coordinates, so distinct point
                        // entities at equal positions stay separate vertices.
                        if (!Vertices.TryGetValue(p.StepId, out v)) Vertices[p.StepId] = v = new CacheVertex(p.StepId, p.Location);
                        vs.Add(v);
                    }
                    List<EdgeSegment> segs = new List<EdgeSegment>();
                    // The modulo closes the ring: four points give segments 0-1, 1-2, 2-3, 3-0,
                    // and a single point gives one segment from it to itself.
                    for (int i = 0; i < vs.Count; i++) segs.Add(new EdgeSegment(fc, vs[i], vs[(i + 1) % vs.Count]));
                    // Appending the first position closes the polyline; an empty loop yields an
                    // empty polyline.
                    Polyline pl = new Polyline(vs.Select(x => x.Position)); if (vs.Count > 0) pl.Add(vs[0].Position);
                    fc.Loops.Add(new LoopRecord(fc, vs.Select(x => x.Index).ToList(), segs, pl));
                }
            }
        }
    }
    internal static class PlaneFinder
    {
        /// <summary>The face's plane when it is planar within deviation; Unset otherwise.</summary>
        internal static Plane GetFacePlane(BrepFace face, double deviation, double tolerance)
        {
            Plane pl;
            // Planarity is tested at the larger of the two values, e.g. deviation 0.001 and
            // tolerance 0.01 test at 0.01.
            if (face.TryGetPlane(out pl, Math.Max(deviation, tolerance)))
            {
                // Flipping makes the normal follow the face's orientation rather than that of its
                // underlying surface.
                if (face.OrientationIsReversed) pl.Flip();
                return pl;
            }
            return Plane.Unset;
        }
    }
    /// <summary>Merges coplanar neighbouring faces into larger faces.</summary>
    internal static class FaceMerger
    {
        internal class EdgeKey
        {
            internal int a, b;
            internal string key;
            /// <summary>
            /// (3,7) and (7,3) both give "3_7", so both directions of an edge reach one EdgeRecord.
            /// </summary>
            internal EdgeKey(int i, int j) { a = i; b = j; key = Math.Min(i, j) + "_" + Math.Max(i, j); }
        }
        internal class EdgeRecord
        {
            internal double length;
            internal int index;
            /// <summary>
            /// Faces using this edge, in the order they were met; only edges with exactly two faces
            /// let faces merge.
            /// </summary>
            internal List<int> faces = new List<int>();
            internal EdgeRecord(double length, int index, int face) { this.length = length; this.index = index; faces.Add(face); }
        }
        /// <summary>
        /// Groups faces joined across edges by coplanar neighbours (faces in excluded are kept out), and returns
        /// each group's boundary as closed polylines, outer (longest) first.
        /// </summary>
        internal static List<List<Polyline>> SplitFaces(Dictionary<string, EdgeRecord> edgeLookup, List<Point3d> points, List<EdgeKey> edges, List<List<int>> loops, List<HashSet<int>> faceEdges, List<Plane> facePlanes, HashSet<int> excluded, BoundingBox box, double deviation, double tolerance)
        {
            int n = loops.Count;
            int[] group = Enumerable.Range(0, n).ToArray();
            Func<int, int> find = null;
            // Union-find over face indices: find follows parents to the root and rewrites each
            // visited entry to point straight at it.
            find = i => group[i] == i ? i : (group[i] = find(group[i]));
            foreach (EdgeRecord er in edgeLookup.Values)
            {
                // Open edges with one face, and edges shared by three or more faces, never join
                // faces.
                if (er.faces.Count != 2) continue;
                int f0 = er.faces[0], f1 = er.faces[1];
                if (excluded.Contains(f0) || excluded.Contains(f1)) continue;
                // Only f1's loop is tested against f0's plane, and joining is transitive, so a
                // chain of faces can form one group even where its far ends are not within
                // deviation of each other.
                if (Coplanar(facePlanes[f0], facePlanes[f1], points, loops[f1], deviation)) group[find(f0)] = find(f1);
            }
            List<List<Polyline>> result = new List<List<Polyline>>();
            // Faces are grouped by their root; excluded faces form no group.
            foreach (IGrouping<int, int> g in Enumerable.Range(0, n).Where(i => !excluded.Contains(i)).GroupBy(find))
            {
                Dictionary<int, int> count = new Dictionary<int, int>();
                List<Tuple<int, int>> directed = new List<Tuple<int, int>>();
                foreach (int f in g)
                {
                    List<int> loop = loops[f];
                    // Loops repeat their first index at the end, so j + 1 < Count visits each side
                    // once.
                    for (int j = 0; j + 1 < loop.Count; j++) directed.Add(new Tuple<int, int>(loop[j], loop[j + 1]));
                }
                // An undirected edge seen more than once in the group lies between two of its
                // faces; e.g. triangles 0-1-2 and 0-2-3 share 0-2, leaving 0-1, 1-2, 2-3, 3-0 as
                // the boundary.
                HashSet<string> inner = new HashSet<string>(directed.GroupBy(d => Math.Min(d.Item1, d.Item2) + "_" + Math.Max(d.Item1, d.Item2)).Where(x => x.Count() > 1).Select(x => x.Key));
                List<Tuple<int, int>> boundary = directed.Where(d => !inner.Contains(Math.Min(d.Item1, d.Item2) + "_" + Math.Max(d.Item1, d.Item2))).ToList();
                List<Polyline> polylines = Chain(boundary, points);
                // One failed chain discards the whole result, not only this group.
                if (polylines == null) return null;
                // Largest bounding-box diagonal first, which puts an outer boundary ahead of any
                // holes inside it.
                result.Add(polylines.OrderByDescending(p => p.BoundingBox.Diagonal.Length).ToList());
            }
            return result;
        }
        private static bool Coplanar(Plane a, Plane b, List<Point3d> points, List<int> loopB, double deviation)
        {
            // Because the absolute dot product is used, normals pointing in opposite directions
            // also pass.
            if (Math.Abs(a.Normal * b.Normal) < 1 - 1e-6) return false;
            // Only the points of loopB are tested, as distances from plane a.
            return loopB.All(i => Math.Abs(a.DistanceTo(points[i])) <= deviation);
        }
        /// <summary>Links directed boundary edges into closed loops of points.</summary>
        private static List<Polyline> Chain(List<Tuple<int, int>> edges, List<Point3d> points)
        {
            Dictionary<int, List<int>> next = new Dictionary<int, List<int>>();
            // Each start vertex maps to its outgoing ends in input order; where a vertex has
            // several, the walk takes the first.
            foreach (Tuple<int, int> e in edges) { List<int> l; if (!next.TryGetValue(e.Item1, out l)) next[e.Item1] = l = new List<int>(); l.Add(e.Item2); }
            List<Polyline> result = new List<Polyline>();
            while (next.Count > 0)
            {
                int start = next.Keys.First(), current = start;
                Polyline pl = new Polyline();
                // The guard limits the walk to edges.Count + 1 steps, so a path that never returns
                // to start ends instead of looping.
                int guard = edges.Count + 1;
                do
                {
                    pl.Add(points[current]);
                    List<int> l;
                    // A dead end means the boundary does not form closed loops, and the whole
                    // chain fails.
                    if (!next.TryGetValue(current, out l) || l.Count == 0) return null;
                    int to = l[0]; l.RemoveAt(0);
                    if (l.Count == 0) next.Remove(current);
                    current = to;
                } while (current != start && guard-- > 0);
                if (current != start) return null;
                pl.Add(points[start]);
                // A loop needs three distinct points plus the closing one: 0,1,2 gives 0,1,2,0
                // (four points) and is kept, while 0,1,0 is dropped.
                if (pl.Count > 3) result.Add(pl);
            }
            return result;
        }
        /// <summary>Merges a mesh's coplanar neighbouring faces; each group's boundary loops (outer first).</summary>
        internal static List<List<Polyline>> CreateConnectedFaces(Mesh mesh, bool mergeCoplanar, double tolerance, double deviation)
        {
            List<Point3d> points = new List<Point3d>();
            // Point list indices match the mesh's vertex indices, so loops can index into it
            // directly.
            for (int i = 0; i < mesh.Vertices.Count; i++) points.Add(new Point3d(mesh.Vertices[i].X, mesh.Vertices[i].Y, mesh.Vertices[i].Z));
            List<List<int>> loops = new List<List<int>>();
            List<Plane> planes = new List<Plane>();
            Dictionary<string, EdgeRecord> lookup = new Dictionary<string, EdgeRecord>();
            for (int f = 0; f < mesh.Faces.Count; f++)
            {
                MeshFace mf = mesh.Faces[f];
                // Closed loops repeating the first index: five entries for a quad, four for a
                // triangle.
                List<int> loop = mf.IsQuad ? new List<int> { mf.A, mf.B, mf.C, mf.D, mf.A } : new List<int> { mf.A, mf.B, mf.C, mf.A };
                loops.Add(loop);
                // The plane comes from the first three corners; a quad's fourth corner does not
                // affect it.
                planes.Add(new Plane(points[mf.A], points[mf.B], points[mf.C]));
                for (int j = 0; j + 1 < loop.Count; j++)
                {
                    string k = new EdgeKey(loop[j], loop[j + 1]).key;
                    EdgeRecord r;
                    // Each new EdgeRecord takes the table size as its index, numbering edges 0, 1,
                    // 2... in discovery order.
                    if (lookup.TryGetValue(k, out r)) r.faces.Add(f);
                    else lookup[k] = new EdgeRecord(points[loop[j]].DistanceTo(points[loop[j + 1]]), lookup.Count, f);
                }
            }
            // Without merging, each face becomes one closed polyline of its own corners.
            if (!mergeCoplanar) return loops.Select(l => new List<Polyline> { new Polyline(l.Select(i => points[i])) }).ToList();
            // No faces are excluded, and the larger of deviation and tolerance is the coplanarity
            // distance.
            return SplitFaces(lookup, points, null, loops, null, planes, new HashSet<int>(), BoundingBox.Empty, Math.Max(deviation, tolerance), tolerance);
        }
    }
}
namespace ZenviNia
{
    /// <summary>Meshes breps and joins meshes.</summary>
    internal static class MeshBrepConverter
    {
        internal class MeshOptions
        {
            /// <summary>
            /// Serves as the meshing tolerance and as the distance within which points snap to the
            /// brep and to existing vertices.
            /// </summary>
            internal double Tolerance;
            /// <summary>bja: refine to the target edge; bjb: minimum edge; bjc: angle tolerance; bjd: new vertices allowed.</summary>
            internal bool bja = false, bjd = true;
            internal double bjb = 0, bjc = Math.PI / 180;
            internal MeshOptions(double tolerance) { Tolerance = tolerance; }
        }
        internal static Mesh Combine(IEnumerable<Mesh> meshes)
        {
            if (meshes == null) return null;
            Mesh result = new Mesh();
            foreach (Mesh m in meshes) if (m != null) result.Append(m);
            // Null entries are skipped; a result with no vertices, including one from an empty
            // sequence, is returned as null.
            return result.Vertices.Count == 0 ? null : result;
        }
        /// <summary>Meshes a faceted brep with edges about edgeLength long; points are added as vertices where they lie on it.</summary>
        internal static Mesh bir(Brep brep, List<Point3d> points, double edgeLength, MeshOptions options, ref string message)
        {
            if (brep == null) { message = "No brep"; return null; }
            // A MaximumEdgeLength of 0 sets no maximum, so edgeLength only matters when bja is
            // set.
            MeshingParameters mp = new MeshingParameters() { Tolerance = options.Tolerance, MaximumEdgeLength = options.bja ? edgeLength : 0, MinimumEdgeLength = options.bjb };
            Mesh m = Combine(Mesh.CreateFromBrep(brep, mp));
            if (m == null) { message = "Meshing failed"; return null; }
            // Merges coincident vertices while ignoring normals and other vertex data, so each
            // location has one vertex before points are inserted.
            m.Vertices.CombineIdentical(true, true);
            // Points farther than Tolerance from the brep are skipped; the rest are moved to their
            // closest brep point first.
            if (points != null && options.bjd)
                foreach (Point3d p in points)
                    if (brep.ClosestPoint(p, out Point3d cp, out _, out _, out _, options.Tolerance, out _))
                        AddVertex(m, cp, options.Tolerance);
            return m;
        }
        /// <summary>Makes the point a vertex: each face it lies in is split into triangles from it to the face's edges it is not on.</summary>
        static void AddVertex(Mesh m, Point3d p, double tol)
        {
            Point3d[] v = m.Vertices.ToPoint3dArray();
            // A point within tol of an existing vertex is already represented, so the mesh is left
            // unchanged.
            if (v.Any(x => x.DistanceTo(p) <= tol))
                return;
            // count is taken first, so triangles appended below are not revisited; iv stays -1
            // until some face actually contains p.
            int iv = -1, count = m.Faces.Count;
            for (int i = 0; i < count; i++)
            {
                MeshFace f = m.Faces[i];
                int[] c = f.IsQuad ? new[] { f.A, f.B, f.C, f.D } : new[] { f.A, f.B, f.C };
                // onEdge[k] tests the side from corner k to corner k+1 as a finite segment.
                bool[] onEdge = c.Select((x, k) => new Line(v[x], v[c[(k + 1) % c.Length]]).DistanceTo(p, true) <= tol).ToArray();
                // A face is only changed if p lies on one of its sides or inside a fan triangle
                // (0,1,2), or for a quad also (0,2,3).
                if (!onEdge.Any(x => x) && !Enumerable.Range(1, c.Length - 2).Any(k => InTriangle(p, v[c[0]], v[c[k]], v[c[k + 1]], tol)))
                    continue;
                if (iv < 0)
                    iv = m.Vertices.Add(p);
                bool first = true;
                for (int k = 0; k < c.Length; k++)
                {
                    // Skipping the side p lies on avoids a zero-area triangle: an interior point
                    // splits a triangle into three and a quad into four, and a point on one side
                    // of a triangle splits it into two.
                    if (onEdge[k]) continue;
                    MeshFace tri = new MeshFace(c[k], c[(k + 1) % c.Length], iv);
                    // The first triangle reuses slot i, so the indices of other faces stay valid,
                    // and the order c[k], c[k+1], iv keeps the face's winding.
                    if (first) m.Faces[i] = tri; else m.Faces.AddFace(tri.A, tri.B, tri.C);
                    first = false;
                }
            }
        }
        static bool InTriangle(Point3d p, Point3d a, Point3d b, Point3d c, double tol)
        {
            Vector3d n = Vector3d.CrossProduct(b - a, c - a);
            double n2 = n * n;
            // Rejects a zero-area triangle and any point farther than tol from its plane, since (p
            // - a)·n divided by |n| is that distance.
            if (n2 == 0 || Math.Abs((p - a) * n) > tol * Math.Sqrt(n2))
                return false;
            // u and w are the barycentric weights of a and b, and 1 - u - w is that of c; for
            // a=(0,0,0), b=(1,0,0), c=(0,1,0), p=(0.25,0.25,0): n=(0,0,1), u=0.5, w=0.25, so p is
            // inside.
            double u = Vector3d.CrossProduct(c - b, p - b) * n / n2, w = Vector3d.CrossProduct(a - c, p - c) * n / n2;
            return u >= 0 && w >= 0 && u + w <= 1;
        }
    }
}
