/*
 * Defines IFC tessellated geometry: face sets whose faces index into one shared 3D point list,
 * their conversion to Rhino meshes, and reading and writing their STEP arguments. Triangulated
 * sets map straight to mesh triangles. Polygonal faces with three or four indices become mesh
 * faces directly. Larger faces are fitted to a plane and projected to 2D. Their outer loop is
 * cleaned and made counter-clockwise, holes are bridged into it, and
 * TessellationContext.Triangulate clips ears and returns 0-based indices for the mesh. Indices
 * stored in IFC entities are 1-based, so every conversion adds or subtracts one.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using ZenviNia.STEP;

namespace ZenviNia.Ifc
{
    [Serializable]
    public abstract partial class IfcTessellatedItem : IfcGeometricRepresentationItem
    {
        protected IfcTessellatedItem() : base() { }
        protected IfcTessellatedItem(DatabaseIfc db) : base(db) { }
        protected IfcTessellatedItem(DatabaseIfc db, IfcTessellatedItem i, DuplicateOptions options) : base(db, i, options) { }
    }
    /// <summary>Face sets indexed into one point list; also home of the polygon triangulator.</summary>
    [Serializable]
    public abstract partial class IfcTessellatedFaceSet : IfcTessellatedItem
    {
        internal IfcCartesianPointList3D mCoordinates = null;
        internal IfcLogicalEnum mClosed = IfcLogicalEnum.UNKNOWN;
        public IfcCartesianPointList3D Coordinates { get { return mCoordinates; } set { mCoordinates = value; } }
        /// <summary>
        /// UNKNOWN and FALSE both read as false, and the setter can only store TRUE or FALSE, so
        /// UNKNOWN cannot be restored through this property.
        /// </summary>
        public bool Closed { get { return mClosed == IfcLogicalEnum.TRUE; } set { mClosed = value ? IfcLogicalEnum.TRUE : IfcLogicalEnum.FALSE; } }
        protected IfcTessellatedFaceSet() : base() { }
        /// <summary>
        /// Coordinates must be non-null, because its Database decides which database the new item
        /// joins.
        /// </summary>
        protected IfcTessellatedFaceSet(IfcCartesianPointList3D coordinates) : base(coordinates.Database) { mCoordinates = coordinates; }
        /// <summary>
        /// The point list is duplicated into the target database through its factory, and the
        /// closed flag is copied as stored, including UNKNOWN.
        /// </summary>
        protected IfcTessellatedFaceSet(DatabaseIfc db, IfcTessellatedFaceSet s, DuplicateOptions options) : base(db, s, options) { mCoordinates = db.Factory.Duplicate(s.mCoordinates, options); mClosed = s.mClosed; }
        /// <summary>The face set as a mesh (1-based indices into the coordinates).</summary>
        public abstract Mesh Mesh();
        /// <summary>
        /// Options and cache are ignored; the mesh is rebuilt from the indices on every call.
        /// </summary>
        protected override Mesh getMeshWorker(GeometryGenerateOptions options, IfcProduct.GeometryCache cache) { return Mesh(); }
        internal override GeometryBase geometryWorker(GeometryGenerateOptions options, IfcProduct.GeometryCache cache) { return CreateMesh(options, cache); }

        /// <summary>Per-vertex data of a tessellation.</summary>
        public class TessellationData
        {
            public class VertexData
            {
                /// <summary>Which parameter direction of a closed surface collapses at a pole.</summary>
                public enum Nature { None, NorthSouthFocus, EastWestFocus }
            }
        }
        /// <summary>
        /// Triangulates a simple polygon with holes in 2D by ear clipping: holes are first bridged
        /// into the outer loop, interior points are then inserted into the triangles holding them.
        /// </summary>
        public class TessellationContext
        {
            public enum FocusFlag { None, EastWest, NorthSouth }
            /// <summary>
            /// Reset at the start of each Triangulate call; set when a pass finds nothing to clip
            /// or when no triangle results.
            /// </summary>
            public bool Failed { get; private set; }
            public class TessVertex : TessellationData.VertexData
            {
                /// <summary>
                /// Written into the output triangles. Vertices that share an Index are treated as
                /// the same point in the ear test, which lets the duplicated bridge vertices pass.
                /// </summary>
                public int Index;
                public Point2d Point;
                public Point3d Position = Point3d.Unset;
                public Nature VertexNature = Nature.None;
                public TessVertex(int index, Point2d point) { Index = index; Point = point; }
                public TessVertex(int index, Point2d point, Nature nature) : this(index, point) { VertexNature = nature; }
            }
            public class TessLoop
            {
                public List<TessVertex> Vertices;
                public TessLoop(List<TessVertex> vertices, double tol) { Vertices = Clean(vertices, tol); }
                /// <summary>
                /// Drops each vertex within tol of the last kept one, and drops a closing vertex
                /// that repeats the first. Example with tol 1e-9: (0,0),(0,0),(1,0),(1,1),(0,0)
                /// becomes (0,0),(1,0),(1,1).
                /// </summary>
                internal static List<TessVertex> Clean(List<TessVertex> vertices, double tol)
                {
                    List<TessVertex> result = new List<TessVertex>();
                    foreach (TessVertex v in vertices)
                        if (result.Count == 0 || result[result.Count - 1].Point.DistanceTo(v.Point) > tol) result.Add(v);
                    if (result.Count > 1 && result[0].Point.DistanceTo(result[result.Count - 1].Point) <= tol) result.RemoveAt(result.Count - 1);
                    return result;
                }
                /// <summary>
                /// Uses the shoelace sum, which is positive for counter-clockwise loops. Example:
                /// the square (0,0),(1,0),(1,1),(0,1) sums 0+1+1+0=2, so the area is 1.
                /// </summary>
                internal double Area() { double a = 0; for (int i = 0, n = Vertices.Count; i < n; i++) { Point2d p = Vertices[i].Point, q = Vertices[(i + 1) % n].Point; a += p.X * q.Y - q.X * p.Y; } return a / 2; }
            }
            public class TessPolygon : TessLoop
            {
                internal List<TessVertex> mSteiner = new List<TessVertex>();
                /// <summary>
                /// The outer loop is forced counter-clockwise because Triangulate treats a positive
                /// cross product as a convex corner.
                /// </summary>
                public TessPolygon(List<TessVertex> vertices, double tol) : base(vertices, tol) { if (Area() < 0) Vertices.Reverse(); }
                public void AddHoles(List<TessLoop> holes, double tol, ref List<TessLoop> failed) { AddHolesWithFocus(holes, FocusFlag.None, tol, ref failed); }
                /// <summary>Bridges each hole (rightmost vertex first) to a visible vertex of the outer loop.</summary>
                public void AddHolesWithFocus(List<TessLoop> holes, FocusFlag focus, double tol, ref List<TessLoop> failed)
                {
                    // Holes are taken by descending largest X, and empty holes sort last. Later
                    // holes are bridged into a ring that already holds the earlier ones.
                    foreach (TessLoop hole in holes.OrderByDescending(h => h.Vertices.Count == 0 ? double.MinValue : h.Vertices.Max(v => v.Point.X)))
                    {
                        // Holes with fewer than three vertices after cleaning go to failed and are
                        // not bridged.
                        if (hole.Vertices.Count < 3) { failed.Add(hole); continue; }
                        // Holes are turned clockwise, opposite to the outer loop, so the merged
                        // ring keeps a single winding.
                        if (hole.Area() > 0) hole.Vertices.Reverse();
                        int hi = 0;
                        // Picks the rightmost hole vertex; on equal X the first one is kept.
                        for (int i = 1; i < hole.Vertices.Count; i++) if (hole.Vertices[i].Point.X > hole.Vertices[hi].Point.X) hi = i;
                        Point2d hp = hole.Vertices[hi].Point;
                        int best = -1; double bestDist = double.MaxValue;
                        // Chooses the nearest ring vertex whose segment to the hole vertex crosses
                        // neither the current ring nor this hole.
                        for (int i = 0; i < Vertices.Count; i++)
                        {
                            double d = Vertices[i].Point.DistanceTo(hp);
                            if (d < bestDist && Visible(hp, Vertices[i].Point, hole)) { best = i; bestDist = d; }
                        }
                        if (best < 0) { failed.Add(hole); continue; }
                        // The merged ring runs outer[0..best], then the hole from hi all the way
                        // round back to hi, then best again, then the rest. Example: outer O0..O3,
                        // best=1, hole H0..H2, hi=2 gives O0,O1,H2,H0,H1,H2,O1,O2,O3. That is a
                        // zero-width bridge adding count+2 vertices.
                        List<TessVertex> merged = new List<TessVertex>();
                        merged.AddRange(Vertices.Take(best + 1));
                        for (int k = 0; k <= hole.Vertices.Count; k++) merged.Add(hole.Vertices[(hi + k) % hole.Vertices.Count]);
                        merged.Add(Vertices[best]);
                        merged.AddRange(Vertices.Skip(best + 1));
                        Vertices = merged;
                    }
                }
                private bool Visible(Point2d a, Point2d b, TessLoop hole)
                {
                    // Both the current ring and the hole are checked; a blocked segment is
                    // rejected.
                    if (Crosses(a, b, Vertices)) return false;
                    return !Crosses(a, b, hole.Vertices);
                }
                private static bool Crosses(Point2d a, Point2d b, List<TessVertex> loop)
                {
                    for (int i = 0, n = loop.Count; i < n; i++)
                    {
                        Point2d c = loop[i].Point, d = loop[(i + 1) % n].Point;
                        // Edges with an endpoint at either end of the tested segment are skipped,
                        // so edges meeting the bridge at its own endpoints never count as
                        // crossings.
                        if (c.DistanceTo(a) < 1e-12 || c.DistanceTo(b) < 1e-12 || d.DistanceTo(a) < 1e-12 || d.DistanceTo(b) < 1e-12) continue;
                        if (SegmentsIntersect(a, b, c, d)) return true;
                    }
                    return false;
                }
                /// <summary>Interior points to be inserted after triangulation; indices continue from index.</summary>
                internal void AddPoints(List<IfcRepresentationItem.LoopPoint> points, TessellationData.VertexData.Nature nature, double spacingU, double spacingV, double tol, ref int index)
                {
                    foreach (IfcRepresentationItem.LoopPoint p in points) mSteiner.Add(new TessVertex(index++, p.Point2D, nature));
                }
            }
            /// <summary>
            /// The z component of (a-o)×(b-o); positive when o, a, b turn left.
            /// </summary>
            internal static double Cross(Point2d o, Point2d a, Point2d b) { return (a.X - o.X) * (b.Y - o.Y) - (a.Y - o.Y) * (b.X - o.X); }
            internal static bool SegmentsIntersect(Point2d a, Point2d b, Point2d c, Point2d d)
            {
                // Strict signs mean only proper crossings count; touching or collinear segments
                // return false.
                double d1 = Cross(c, d, a), d2 = Cross(c, d, b), d3 = Cross(a, b, c), d4 = Cross(a, b, d);
                return ((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0));
            }
            private static bool InTriangle(Point2d p, Point2d a, Point2d b, Point2d c, double tol)
            {
                // Assumes a counter-clockwise triangle, and points on an edge within tol count as
                // inside.
                return Cross(a, b, p) >= -tol && Cross(b, c, p) >= -tol && Cross(c, a, p) >= -tol;
            }
            /// <summary>Triangles as vertex indices, counter-clockwise in the polygon's plane.</summary>
            public List<Tuple<int, int, int>> Triangulate(TessPolygon polygon, double tol)
            {
                Failed = false;
                List<Tuple<int, int, int>> result = new List<Tuple<int, int, int>>();
                // Works on a copy, so the polygon's own vertex list is left unchanged.
                List<TessVertex> ring = new List<TessVertex>(polygon.Vertices);
                // Cross products have units of area, hence tol squared; with tol 1e-9 this is
                // 1e-18.
                double areaTol = tol * tol;
                List<Tuple<TessVertex, TessVertex, TessVertex>> tris = new List<Tuple<TessVertex, TessVertex, TessVertex>>();
                // Caps the outer loop at n²+10 passes, for example 46 for a six-vertex ring.
                int guard = ring.Count * ring.Count + 10;
                while (ring.Count > 3 && guard-- > 0)
                {
                    bool clipped = false;
                    for (int i = 0; i < ring.Count; i++)
                    {
                        TessVertex a = ring[(i + ring.Count - 1) % ring.Count], b = ring[i], c = ring[(i + 1) % ring.Count];
                        double cr = Cross(a.Point, b.Point, c.Point);
                        // Reflex and near-flat corners are skipped. A flat corner is removed
                        // without a triangle only when its neighbours are distinct and b continues
                        // in the same direction (positive dot product). A flat corner that doubles
                        // back is just skipped.
                        if (cr <= areaTol) { if (Math.Abs(cr) <= areaTol && a.Point.DistanceTo(c.Point) > tol && (b.Point - a.Point) * (c.Point - b.Point) > 0) { ring.RemoveAt(i); clipped = true; break; } continue; }
                        bool ear = true;
                        foreach (TessVertex v in ring)
                        {
                            // Corner vertices and copies with the same Index are excluded, or
                            // bridge duplicates would block every ear next to a bridge.
                            if (v == a || v == b || v == c || v.Index == a.Index || v.Index == b.Index || v.Index == c.Index) continue;
                            // Any other ring vertex inside or on the candidate triangle blocks the
                            // ear.
                            if (InTriangle(v.Point, a.Point, b.Point, c.Point, areaTol)) { ear = false; break; }
                        }
                        if (!ear) continue;
                        tris.Add(new Tuple<TessVertex, TessVertex, TessVertex>(a, b, c));
                        ring.RemoveAt(i);
                        clipped = true;
                        break;
                    }
                    // If a full pass clips nothing, the ring is abandoned, and the triangles found
                    // so far are still returned.
                    if (!clipped) { Failed = true; break; }
                }
                // The last three vertices become a triangle only if they are not degenerate; after
                // a failure the remaining ring is dropped.
                if (!Failed && ring.Count == 3 && Math.Abs(Cross(ring[0].Point, ring[1].Point, ring[2].Point)) > areaTol) tris.Add(new Tuple<TessVertex, TessVertex, TessVertex>(ring[0], ring[1], ring[2]));
                foreach (TessVertex s in polygon.mSteiner)
                {
                    // Each interior point splits the first triangle containing it into three,
                    // keeping counter-clockwise order. Points outside every triangle are ignored.
                    int k = tris.FindIndex(t => InTriangle(s.Point, t.Item1.Point, t.Item2.Point, t.Item3.Point, areaTol));
                    if (k < 0) continue;
                    Tuple<TessVertex, TessVertex, TessVertex> t0 = tris[k];
                    tris.RemoveAt(k);
                    tris.Add(new Tuple<TessVertex, TessVertex, TessVertex>(t0.Item1, t0.Item2, s));
                    tris.Add(new Tuple<TessVertex, TessVertex, TessVertex>(t0.Item2, t0.Item3, s));
                    tris.Add(new Tuple<TessVertex, TessVertex, TessVertex>(t0.Item3, t0.Item1, s));
                }
                foreach (Tuple<TessVertex, TessVertex, TessVertex> t in tris) result.Add(new Tuple<int, int, int>(t.Item1.Index, t.Item2.Index, t.Item3.Index));
                // An empty result also counts as failure, for example a polygon left with fewer
                // than three vertices after cleaning.
                if (result.Count == 0) Failed = true;
                return result;
            }
        }
    }
    [Serializable]
    public partial class IfcTriangulatedFaceSet : IfcTessellatedFaceSet
    {
        /// <summary>
        /// Each tuple holds three 1-based indices into Coordinates.
        /// </summary>
        internal List<Tuple<int, int, int>> mCoordIndex = new List<Tuple<int, int, int>>();
        public List<Tuple<int, int, int>> CoordIndex { get { return mCoordIndex; } }
        internal IfcTriangulatedFaceSet() : base() { }
        internal IfcTriangulatedFaceSet(DatabaseIfc db, IfcTriangulatedFaceSet s, DuplicateOptions options) : base(db, s, options) { mCoordIndex.AddRange(s.mCoordIndex); }
        public IfcTriangulatedFaceSet(IfcCartesianPointList3D coordinates, IEnumerable<Tuple<int, int, int>> triangles) : base(coordinates) { mCoordIndex.AddRange(triangles); }
        /// <summary>Triangulated face set of a mesh (quads split).</summary>
        public IfcTriangulatedFaceSet(DatabaseIfc db, Mesh mesh) : base(new IfcCartesianPointList3D(db, mesh.Vertices.Select(v => new Point3d(v.X, v.Y, v.Z))))
        {
            foreach (MeshFace f in mesh.Faces)
            {
                mCoordIndex.Add(new Tuple<int, int, int>(f.A + 1, f.B + 1, f.C + 1));
                // A quad A,B,C,D is split along its A–C diagonal into ABC and ACD.
                if (f.IsQuad) mCoordIndex.Add(new Tuple<int, int, int>(f.A + 1, f.C + 1, f.D + 1));
            }
        }
        public override Mesh Mesh()
        {
            Mesh m = new Mesh();
            foreach (Point3d p in mCoordinates.Points()) m.Vertices.Add(p);
            // Indices are shifted back to 0-based for the Rhino mesh.
            foreach (Tuple<int, int, int> t in mCoordIndex) m.Faces.AddFace(t.Item1 - 1, t.Item2 - 1, t.Item3 - 1);
            return m;
        }
        // Coordinates, Normals, Closed, CoordIndex, PnIndex
        protected override string BuildStringSTEP(ReleaseVersion release)
        {
            // Normals and PnIndex are written as $, and an unknown Closed becomes $. A quad split
            // as above writes its indices as ((1,2,3),(1,3,4)).
            return Ref(mCoordinates) + ",$," + ParserIfc.LogicalToString(mClosed).Replace(".U.", "$") + ",(" + string.Join(",", mCoordIndex.Select(t => "(" + t.Item1 + "," + t.Item2 + "," + t.Item3 + ")")) + "),$";
        }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            mCoordinates = Link<IfcCartesianPointList3D>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            // The Normals field is read and discarded.
            ParserSTEP.StripField(str, ref pos, len);
            mClosed = ParserIfc.StripLogical(str, ref pos, len);
            foreach (string item in ParserSTEP.SplitList(ParserSTEP.StripField(str, ref pos, len)))
            {
                // Values are parsed as doubles and truncated to int; entries without exactly three
                // values are skipped.
                List<double> i = ParserSTEP.SplitList(item).ConvertAll(ParserSTEP.ParseDouble);
                if (i.Count == 3) mCoordIndex.Add(new Tuple<int, int, int>((int)i[0], (int)i[1], (int)i[2]));
            }
        }
    }
    [Serializable]
    public partial class IfcPolygonalFaceSet : IfcTessellatedFaceSet
    {
        internal List<IfcIndexedPolygonalFace> mFaces = new List<IfcIndexedPolygonalFace>();
        public List<IfcIndexedPolygonalFace> Faces { get { return mFaces; } }
        internal IfcPolygonalFaceSet() : base() { }
        public IfcPolygonalFaceSet(IfcCartesianPointList3D coordinates, IEnumerable<IfcIndexedPolygonalFace> faces) : base(coordinates) { mFaces.AddRange(faces); }
        public override Mesh Mesh()
        {
            Mesh m = new Mesh();
            List<Point3d> pts = mCoordinates.Points();
            foreach (Point3d p in pts) m.Vertices.Add(p);
            // Three- and four-index faces map directly. Larger faces are triangulated in 2D.
            foreach (IfcIndexedPolygonalFace f in mFaces)
            {
                List<int> idx = f.CoordIndex;
                if (idx.Count == 3) m.Faces.AddFace(idx[0] - 1, idx[1] - 1, idx[2] - 1);
                else if (idx.Count == 4) m.Faces.AddFace(idx[0] - 1, idx[1] - 1, idx[2] - 1, idx[3] - 1);
                else
                {
                    Plane pl;
                    // Faces whose points cannot be fitted to a plane are skipped and add no
                    // triangles.
                    if (Plane.FitPlaneToPoints(idx.Select(i => pts[i - 1]), out pl) != PlaneFitResult.Success) continue;
                    // Each index is projected to plane parameters and stored 0-based, so the
                    // triangles can be added to the mesh without shifting.
                    List<TessellationContext.TessVertex> verts = idx.Select(i => { double u, v; pl.ClosestParameter(pts[i - 1], out u, out v); return new TessellationContext.TessVertex(i - 1, new Point2d(u, v)); }).ToList();
                    TessellationContext.TessPolygon poly = new TessellationContext.TessPolygon(verts, 1e-9);
                    if (f is IfcIndexedPolygonalFaceWithVoids fv)
                    {
                        List<TessellationContext.TessLoop> holes = fv.InnerCoordIndices.Select(h => new TessellationContext.TessLoop(h.Select(i => { double u, v; pl.ClosestParameter(pts[i - 1], out u, out v); return new TessellationContext.TessVertex(i - 1, new Point2d(u, v)); }).ToList(), 1e-9)).ToList();
                        List<TessellationContext.TessLoop> failed = new List<TessellationContext.TessLoop>();
                        // Holes that fail to bridge are left out, and the face is triangulated
                        // without them.
                        poly.AddHoles(holes, 1e-9, ref failed);
                    }
                    // Any triangles found before a triangulation failure are still added.
                    foreach (Tuple<int, int, int> t in new TessellationContext().Triangulate(poly, 1e-9)) m.Faces.AddFace(t.Item1, t.Item2, t.Item3);
                }
            }
            return m;
        }
        // Coordinates, Closed, Faces, PnIndex
        protected override string BuildStringSTEP(ReleaseVersion release) { return Ref(mCoordinates) + "," + ParserIfc.LogicalToString(mClosed).Replace(".U.", "$") + "," + Refs(mFaces) + ",$"; }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            mCoordinates = Link<IfcCartesianPointList3D>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            // Closed follows the coordinates directly, with no Normals field to skip.
            mClosed = ParserIfc.StripLogical(str, ref pos, len);
            mFaces.AddRange(Links<IfcIndexedPolygonalFace>(dictionary, ParserSTEP.StripListLink(str, ref pos, len)));
        }
    }
    [Serializable]
    public partial class IfcIndexedPolygonalFace : IfcTessellatedItem
    {
        /// <summary>
        /// 1-based indices into the owning face set's coordinates, in loop order.
        /// </summary>
        internal List<int> mCoordIndex = new List<int>();
        public List<int> CoordIndex { get { return mCoordIndex; } }
        internal IfcIndexedPolygonalFace() : base() { }
        public IfcIndexedPolygonalFace(DatabaseIfc db, IEnumerable<int> coordIndex) : base(db) { mCoordIndex.AddRange(coordIndex); }
        protected override string BuildStringSTEP(ReleaseVersion release) { return "(" + string.Join(",", mCoordIndex) + ")"; }
        /// <summary>
        /// The list is read as doubles and truncated to int.
        /// </summary>
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary) { mCoordIndex.AddRange(ParserSTEP.StripListDouble(str, ref pos, len).Select(x => (int)x)); }
    }
    [Serializable]
    public partial class IfcIndexedPolygonalFaceWithVoids : IfcIndexedPolygonalFace
    {
        internal List<List<int>> mInnerCoordIndices = new List<List<int>>();
        public List<List<int>> InnerCoordIndices { get { return mInnerCoordIndices; } }
        internal IfcIndexedPolygonalFaceWithVoids() : base() { }
        public IfcIndexedPolygonalFaceWithVoids(DatabaseIfc db, IEnumerable<int> coordIndex, IEnumerable<IEnumerable<int>> voids) : base(db, coordIndex) { mInnerCoordIndices.AddRange(voids.Select(v => v.ToList())); }
        /// <summary>
        /// The inner loops are appended as a list of lists, for example (1,2,3,4),((5,6,7)).
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + ",(" + string.Join(",", mInnerCoordIndices.Select(v => "(" + string.Join(",", v) + ")")) + ")"; }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            // The outer loop is read first, so the parse position then sits on the inner-loop
            // list.
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            foreach (string v in ParserSTEP.SplitList(ParserSTEP.StripField(str, ref pos, len)))
                mInnerCoordIndices.Add(ParserSTEP.SplitList(v).Select(x => (int)ParserSTEP.ParseDouble(x)).ToList());
        }
    }
}
