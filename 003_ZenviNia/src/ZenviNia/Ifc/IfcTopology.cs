/*
 * Models the boundary topology of IFC solids: vertices, edges, oriented edges, loops, face bounds
 * and faces. Each type writes its attributes as STEP arguments and reads them back in the same
 * order. Each can also be turned into Rhino geometry, as lines, polylines, planar breps or mesh
 * faces. Setters and constructors keep back-references up to date: a vertex's attached edges, an
 * edge's oriented uses, and the loop or face that owns a bound. Loops reduce to closed polylines
 * through Polyline(tol), which faces then use for planes, breps, meshes and tolerance checks. A
 * NodeOctree keyed by location lets later items reuse cartesian points or mesh vertices that
 * already exist at the same spot.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using ZenviNia.Geometry;
using ZenviNia.STEP;

namespace ZenviNia.Ifc
{
    /// <summary>
    /// A shell is reached only through its set of faces; the three interfaces mark which items can
    /// serve as shells, as solids-or-shells and as layered items.
    /// </summary>
    public interface IfcShell : IBaseClassIfc { SET<IfcFace> CfsFaces { get; } }
    public interface IfcSolidOrShell : IBaseClassIfc { }
    public interface IfcLayeredItem : IBaseClassIfc { }

    [Serializable]
    public abstract partial class IfcTopologicalRepresentationItem : IfcRepresentationItem
    {
        protected IfcTopologicalRepresentationItem() : base() { }
        protected IfcTopologicalRepresentationItem(DatabaseIfc db) : base(db) { }
        protected IfcTopologicalRepresentationItem(DatabaseIfc db, IfcTopologicalRepresentationItem i, DuplicateOptions options) : base(db, i, options) { }
        /// <summary>The model whose units and tolerance apply to this item.</summary>
        internal DatabaseIfc IfcUnit { get { return mDatabase; } }
        /// <summary>True when the item's extent is not smaller than dim (so it is not degenerate at that tolerance).</summary>
        internal virtual bool IsWithinTolerance(double dim) { return !CheckBoundingBoxEdges(dim); }
        /// <summary>
        /// The base version returns null, meaning no tessellated form; subclasses that can
        /// tessellate override it.
        /// </summary>
        internal virtual IfcRepresentationItem ToTessellatedFaceSet(IfcRoot.TessellationOptions options) { return null; }
        /// <summary>
        /// The base version returns null, so CreateOptimizedGeometry yields null for any subclass
        /// that does not override OptimizeWorker.
        /// </summary>
        internal virtual List<IfcRepresentationItem> OptimizeWorker(GeometryOptimizeOptions options) { return null; }
        internal override List<IfcRepresentationItem> CreateOptimizedGeometry(GeometryOptimizeOptions options) { return OptimizeWorker(options); }
        /// <summary>Registers the item's points in the octree, so later items can share them.</summary>
        internal void insert(NodeOctree octree)
        {
            // A null octree makes the call a no-op, so callers can pass one only when point
            // sharing is wanted.
            if (octree == null) return;
            // A point is added only when no entry already exists at its location, so the first
            // point registered at a location keeps that slot and later duplicates are skipped.
            foreach (IfcCartesianPoint p in Extract<IfcCartesianPoint>())
                if (octree.Search(p.Location) == null) octree.Add(p.StepId, p.Location);
        }
    }

    // ---- vertices and edges
    [Serializable]
    public abstract partial class IfcVertex : IfcTopologicalRepresentationItem
    {
        /// <summary>
        /// Filled and emptied by the EdgeStart and EdgeEnd setters of IfcEdge, so it lists every
        /// edge that ends at this vertex. An edge whose start and end are the same vertex appears
        /// twice.
        /// </summary>
        internal List<IfcEdge> mAttachedEdges = new List<IfcEdge>();
        protected IfcVertex() : base() { }
        protected IfcVertex(DatabaseIfc db) : base(db) { }
        protected IfcVertex(DatabaseIfc db, IfcVertex v, DuplicateOptions options) : base(db, v, options) { }
        public abstract Point3d Location { get; }
    }
    [Serializable]
    public partial class IfcVertexPoint : IfcVertex
    {
        internal IfcPoint mVertexGeometry = null;
        /// <summary>
        /// The setter also records this vertex on a cartesian point (mOfVertex); other IfcPoint
        /// kinds get no back-link.
        /// </summary>
        public IfcPoint VertexGeometry { get { return mVertexGeometry; } set { mVertexGeometry = value; if (value is IfcCartesianPoint cp) cp.mOfVertex = this; } }
        /// <summary>
        /// Only a cartesian point has a direct location; any other point geometry, or none at all,
        /// yields Point3d.Unset.
        /// </summary>
        public override Point3d Location { get { return mVertexGeometry is IfcCartesianPoint cp ? cp.Location : Point3d.Unset; } }
        internal IfcVertexPoint() : base() { }
        /// <summary>
        /// The point is duplicated through the target database's factory and assigned through the
        /// setter, so the copy's point links back to the copy.
        /// </summary>
        internal IfcVertexPoint(DatabaseIfc db, IfcVertexPoint v, DuplicateOptions options) : base(db, v, options) { VertexGeometry = db.Factory.Duplicate(v.mVertexGeometry, options); }
        public IfcVertexPoint(IfcPoint point) : base(point.Database) { VertexGeometry = point; }
        public IfcVertexPoint(DatabaseIfc db, Point3d point) : this(new IfcCartesianPoint(db, point)) { }
        /// <summary>
        /// ids collects step ids of newly created entities; the point constructor receives the list
        /// first, and the vertex then appends its own id.
        /// </summary>
        public IfcVertexPoint(DatabaseIfc db, Point3d point, List<int> ids) : this(new IfcCartesianPoint(db, point, ids)) { ids.Add(StepId); }
        protected override List<T> Extract<T>(Type type) { List<T> result = base.Extract<T>(type); if (mVertexGeometry != null) result.AddRange(mVertexGeometry.Extract<T>()); return result; }
        /// <summary>
        /// The STEP form is a single reference to the point.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return Ref(mVertexGeometry); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary) { VertexGeometry = Link<IfcPoint>(dictionary, ParserSTEP.StripLink(str, ref pos, len)); }
    }
    [Serializable]
    public partial class IfcEdge : IfcTopologicalRepresentationItem
    {
        internal IfcVertex mEdgeStart = null, mEdgeEnd = null;
        internal List<IfcOrientedEdge> mOfEdges = new List<IfcOrientedEdge>();
        /// <summary>
        /// The old start vertex is detached before the new one is attached, so each vertex's
        /// mAttachedEdges stays in step with the edges that actually use it.
        /// </summary>
        public IfcVertex EdgeStart { get { return mEdgeStart; } set { if (mEdgeStart != null) mEdgeStart.mAttachedEdges.Remove(this); mEdgeStart = value; if (value != null) value.mAttachedEdges.Add(this); } }
        public IfcVertex EdgeEnd { get { return mEdgeEnd; } set { if (mEdgeEnd != null) mEdgeEnd.mAttachedEdges.Remove(this); mEdgeEnd = value; if (value != null) value.mAttachedEdges.Add(this); } }
        internal IfcEdge() : base() { }
        protected IfcEdge(DatabaseIfc db) : base(db) { }
        /// <summary>
        /// Both vertices are duplicated into the target database and set through the setters, which
        /// registers the copy with the duplicated vertices.
        /// </summary>
        internal IfcEdge(DatabaseIfc db, IfcEdge e, DuplicateOptions options) : base(db, e, options) { EdgeStart = db.Factory.Duplicate(e.mEdgeStart, options); EdgeEnd = db.Factory.Duplicate(e.mEdgeEnd, options); }
        public IfcEdge(IfcVertex start, IfcVertex end) : base(start.Database) { EdgeStart = start; EdgeEnd = end; }
        /// <summary>
        /// A plain edge is straight, so its tangent is the unit vector from start to end, and tol
        /// is not used at this level. For example, start (0,0,0) and end (0,0,4) give (0,0,1).
        /// </summary>
        internal virtual Vector3d TangentAtStart(double tol) { Vector3d v = mEdgeEnd.Location - mEdgeStart.Location; v.Unitize(); return v; }
        /// <summary>
        /// A straight edge has the same tangent at both ends.
        /// </summary>
        internal virtual Vector3d TangentAtEnd(double tol) { return TangentAtStart(tol); }
        internal virtual int GetRepresentationId() { return StepId; }
        /// <summary>
        /// Curved subclasses override ToCurve and ToLine; the base builds a straight LineCurve
        /// between the two vertex locations.
        /// </summary>
        internal virtual Curve ToCurve(double tol) { return new LineCurve(ToLine(tol)); }
        internal virtual Line ToLine(double tol) { return new Line(mEdgeStart.Location, mEdgeEnd.Location); }
        /// <summary>Appends the edge (reversed when orientation is false) to a polycurve.</summary>
        public virtual bool Append(PolyCurve pc, bool orientation, double tol)
        {
            Line l = ToLine(tol);
            // A false orientation flips the line, so the polycurve runs from EdgeEnd to EdgeStart.
            // PolyCurve.Append reports whether the segment could be joined.
            if (!orientation) l.Flip();
            return pc.Append(l);
        }
        /// <summary>
        /// Gathers matching items from this edge and from both vertices, and through them from the
        /// vertices' points.
        /// </summary>
        protected override List<T> Extract<T>(Type type)
        {
            List<T> result = base.Extract<T>(type);
            if (mEdgeStart != null) result.AddRange(mEdgeStart.Extract<T>());
            if (mEdgeEnd != null) result.AddRange(mEdgeEnd.Extract<T>());
            return result;
        }
        /// <summary>
        /// An edge displays as its curve, at the tolerance set in the options.
        /// </summary>
        internal override GeometryBase geometryWorker(GeometryGenerateOptions options, IfcProduct.GeometryCache cache) { return ToCurve(options.Tolerance); }
        /// <summary>
        /// Start and end references are written in that order, which ParseStepArguments reads back.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return Ref(mEdgeStart) + "," + Ref(mEdgeEnd); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            EdgeStart = Link<IfcVertex>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            EdgeEnd = Link<IfcVertex>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
        }
    }
    [Serializable]
    public partial class IfcOrientedEdge : IfcEdge
    {
        /// <summary>
        /// The underlying edge that this oriented use refers to; its own start and end are derived
        /// from it.
        /// </summary>
        internal IfcEdge mEdgeElement = null;
        internal bool mOrientation = true;
        internal IfcEdgeLoop mOfLoop = null;
        public bool Orientation { get { return mOrientation; } set { mOrientation = value; } }
        internal IfcOrientedEdge() : base() { }
        public IfcOrientedEdge(IfcEdge edge, bool orientation) : base(edge.Database)
        {
            // The oriented edge registers itself in the element's mOfEdges, so an edge can find
            // every loop use of it.
            mEdgeElement = edge; mOrientation = orientation; edge.mOfEdges.Add(this);
            // A false orientation swaps the element's ends. For example, an element running from A
            // to B gives start B and end A here. The fields are assigned directly, so the
            // vertices' attached-edge lists are not changed by this.
            mEdgeStart = orientation ? edge.EdgeStart : edge.EdgeEnd; mEdgeEnd = orientation ? edge.EdgeEnd : edge.EdgeStart;
        }
        /// <summary>
        /// Combines the caller's direction with this edge's own. Equal flags mean forward, so
        /// caller false with mOrientation false appends the element forward, because the two
        /// reversals cancel.
        /// </summary>
        public override bool Append(PolyCurve pc, bool orientation, double tol) { return mEdgeElement.Append(pc, orientation == mOrientation, tol); }
        /// <summary>
        /// The curve is duplicated before Reverse, so the curve returned by the element is not
        /// reversed in place.
        /// </summary>
        internal override Curve ToCurve(double tol) { Curve c = mEdgeElement.ToCurve(tol); if (c != null && !mOrientation) { c = c.DuplicateCurve(); c.Reverse(); } return c; }
        /// <summary>
        /// Skips IfcEdge.Extract, because this edge's start and end are the element's own vertices;
        /// they are gathered once, through the element.
        /// </summary>
        protected override List<T> Extract<T>(Type type) { List<T> result = new List<T>(); if (this is T t) result.Add(t); result.AddRange(mEdgeElement.Extract<T>()); return result; }
        /// <summary>
        /// Start and end are written as "*" because they are derived from the element and not
        /// stored in the file.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return "*,*," + Ref(mEdgeElement) + "," + ParserSTEP.BoolToString(mOrientation); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            // Skips the two derived "*" fields for start and end.
            ParserSTEP.StripField(str, ref pos, len); ParserSTEP.StripField(str, ref pos, len);
            mEdgeElement = Link<IfcEdge>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            mOrientation = ParserSTEP.StripBool(str, ref pos, len);
        }
        /// <summary>
        /// Runs after parsing, once all links are resolved. It does the registration and end
        /// derivation that the public constructor does, since ParseStepArguments sets only the
        /// element and the orientation.
        /// </summary>
        internal override void PostParse()
        {
            // An unresolved element leaves the edge without start and end.
            if (mEdgeElement == null) return;
            mEdgeElement.mOfEdges.Add(this);
            mEdgeStart = mOrientation ? mEdgeElement.EdgeStart : mEdgeElement.EdgeEnd; mEdgeEnd = mOrientation ? mEdgeElement.EdgeEnd : mEdgeElement.EdgeStart;
        }
    }

    // ---- loops
    [Serializable]
    public abstract partial class IfcLoop : IfcTopologicalRepresentationItem
    {
        protected IfcLoop() : base() { }
        protected IfcLoop(DatabaseIfc db) : base(db) { }
        protected IfcLoop(DatabaseIfc db, IfcLoop l, DuplicateOptions options) : base(db, l, options) { }
        /// <summary>The loop as a closed polyline, or null.</summary>
        public abstract Polyline Polyline(double tol);
        /// <summary>
        /// Wraps the loop's polyline in a PolylineCurve, or returns null when Polyline gives null.
        /// </summary>
        internal Curve ToCurve(double tol) { Polyline pl = Polyline(tol); return pl == null ? null : new PolylineCurve(pl); }
        /// <summary>
        /// Public entry point returning the same curve as ToCurve.
        /// </summary>
        public Curve GetCurve(double tol) { return ToCurve(tol); }
    }
    [Serializable]
    public partial class IfcPolyLoop : IfcLoop
    {
        internal LIST<IfcCartesianPoint> mPolygon = new LIST<IfcCartesianPoint>();
        public LIST<IfcCartesianPoint> Polygon { get { return mPolygon; } }
        internal IfcPolyLoop() : base() { }
        internal IfcPolyLoop(DatabaseIfc db, IfcPolyLoop l, DuplicateOptions options) : base(db, l, options) { mPolygon.AddRange(l.mPolygon.Select(x => db.Factory.Duplicate(x, options))); }
        /// <summary>
        /// The database is taken from the first point, so an empty sequence throws from First.
        /// </summary>
        public IfcPolyLoop(IEnumerable<IfcCartesianPoint> points) : base(points.First().Database) { mPolygon.AddRange(points); }
        public IfcPolyLoop(IfcCartesianPoint p1, IfcCartesianPoint p2, IfcCartesianPoint p3) : this(new[] { p1, p2, p3 }) { }
        public IfcPolyLoop(IfcCartesianPoint p1, IfcCartesianPoint p2, IfcCartesianPoint p3, IfcCartesianPoint p4) : this(new[] { p1, p2, p3, p4 }) { }
        public override Polyline Polyline(double tol)
        {
            // The stored polygon normally omits the closing point. The polyline is closed by
            // appending the first point when the ends are more than tol apart; an empty polygon
            // returns an empty polyline, not null.
            Polyline pl = new Polyline(mPolygon.Select(x => x.Location));
            if (pl.Count > 0 && pl[0].DistanceTo(pl[pl.Count - 1]) > tol) pl.Add(pl[0]);
            return pl;
        }
        /// <summary>Loops for a closed polyline, reusing points already registered in the octree.</summary>
        internal static List<IfcPolyLoop> convert(DatabaseIfc db, Polyline pl, NodeOctree octree, double tol, List<int> ids)
        {
            if (pl == null || pl.Count < 3) return null;
            // A closing point that repeats the first is dropped. For example, a five-point closed
            // square (A,B,C,D,A) gives count 4.
            int count = pl.Count - (pl[0].DistanceTo(pl[pl.Count - 1]) < tol ? 1 : 0);
            List<IfcCartesianPoint> pts = new List<IfcCartesianPoint>();
            for (int i = 0; i < count; i++)
            {
                IfcCartesianPoint cp = null;
                if (octree != null)
                {
                    // A point already registered within the octree's tolerance is reused by its
                    // step id, looked up in the database.
                    TreeNode<int, PointLocation> node = octree.Search(pl[i]);
                    if (node != null) cp = db[node.Id] as IfcCartesianPoint;
                }
                if (cp == null)
                {
                    cp = new IfcCartesianPoint(db, pl[i]);
                    // New points are registered so that later loops converting to the same
                    // locations share them.
                    if (octree != null) octree.Add(cp.StepId, pl[i]);
                    if (ids != null) ids.Add(cp.StepId);
                }
                // Consecutive vertices that resolve to the same point object are collapsed, so
                // snapping cannot produce zero-length sides.
                if (pts.Count == 0 || pts[pts.Count - 1] != cp) pts.Add(cp);
            }
            // Fewer than three distinct points cannot form a face loop, so null is returned. Any
            // points created above stay in the database and in ids.
            if (pts.Count < 3) return null;
            IfcPolyLoop loop = new IfcPolyLoop(pts);
            // ids receives every new point id in order and then the loop id.
            if (ids != null) ids.Add(loop.StepId);
            return new List<IfcPolyLoop> { loop };
        }
        /// <summary>
        /// Gathers matching items from the loop and from each polygon point.
        /// </summary>
        protected override List<T> Extract<T>(Type type) { List<T> result = base.Extract<T>(type); foreach (IfcCartesianPoint p in mPolygon) result.AddRange(p.Extract<T>()); return result; }
        /// <summary>
        /// Written as one list of point references, in polygon order.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return Refs(mPolygon); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary) { mPolygon.AddRange(Links<IfcCartesianPoint>(dictionary, ParserSTEP.StripListLink(str, ref pos, len))); }
    }
    [Serializable]
    public partial class IfcEdgeLoop : IfcLoop
    {
        internal LIST<IfcOrientedEdge> mEdgeList = new LIST<IfcOrientedEdge>();
        public LIST<IfcOrientedEdge> EdgeList { get { return mEdgeList; } }
        internal IfcEdgeLoop() : base() { }
        /// <summary>
        /// Duplicated edges go through Add, so each copy points back to the new loop.
        /// </summary>
        internal IfcEdgeLoop(DatabaseIfc db, IfcEdgeLoop l, DuplicateOptions options) : base(db, l, options) { foreach (IfcOrientedEdge e in l.mEdgeList) Add(db.Factory.Duplicate(e, options)); }
        public IfcEdgeLoop(IEnumerable<IfcOrientedEdge> edges) : base(edges.First().Database) { foreach (IfcOrientedEdge e in edges) Add(e); }
        /// <summary>
        /// Every way of filling the list, whether constructor, copy or parse, goes through Add,
        /// which keeps mOfLoop set on each member edge.
        /// </summary>
        private void Add(IfcOrientedEdge e) { mEdgeList.Add(e); e.mOfLoop = this; }
        public override Polyline Polyline(double tol)
        {
            Polyline pl = new Polyline();
            foreach (IfcOrientedEdge e in mEdgeList)
            {
                // Each edge gives its curve already reversed when its orientation is false, so the
                // samples follow the loop direction.
                Curve c = e.ToCurve(tol);
                if (c == null) continue;
                Polyline part = IfcCurve.Sample(c, tol);
                if (part == null) continue;
                // A sample is kept only when it is more than tol from the last kept point. This
                // drops the shared endpoint between consecutive edges and any near-duplicate
                // samples.
                foreach (Point3d p in part) if (pl.Count == 0 || pl[pl.Count - 1].DistanceTo(p) > tol) pl.Add(p);
            }
            // The loop is closed only when it has at least three points and does not already end
            // on its start.
            if (pl.Count > 2 && pl[0].DistanceTo(pl[pl.Count - 1]) > tol) pl.Add(pl[0]);
            // A result with fewer than two points, for example when every edge failed to give a
            // curve, is returned as null.
            return pl.Count < 2 ? null : pl;
        }
        protected override List<T> Extract<T>(Type type) { List<T> result = base.Extract<T>(type); foreach (IfcOrientedEdge e in mEdgeList) result.AddRange(e.Extract<T>()); return result; }
        protected override string BuildStringSTEP(ReleaseVersion release) { return Refs(mEdgeList); }
        /// <summary>
        /// Parsed edges are added through Add so they link back to this loop.
        /// </summary>
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary) { foreach (IfcOrientedEdge e in Links<IfcOrientedEdge>(dictionary, ParserSTEP.StripListLink(str, ref pos, len))) Add(e); }
    }

    // ---- faces
    [Serializable]
    public partial class IfcFaceBound : IfcTopologicalRepresentationItem
    {
        /// <summary>
        /// The loop bounding the face; Orientation false means the loop runs opposite to the face's
        /// sense.
        /// </summary>
        internal IfcLoop mBound = null;
        internal bool mOrientation = true;
        /// <summary>
        /// The owning face, set by IfcFace's constructors and parser.
        /// </summary>
        internal IfcFace mOfFace = null;
        public IfcLoop Bound { get { return mBound; } set { mBound = value; } }
        public bool Orientation { get { return mOrientation; } set { mOrientation = value; } }
        internal IfcFaceBound() : base() { }
        /// <summary>
        /// The loop is duplicated into the target database and the orientation copied.
        /// </summary>
        internal IfcFaceBound(DatabaseIfc db, IfcFaceBound b, DuplicateOptions options) : base(db, b, options) { mBound = db.Factory.Duplicate(b.mBound, options); mOrientation = b.mOrientation; }
        public IfcFaceBound(IfcLoop bound, bool orientation) : base(bound.Database) { mBound = bound; mOrientation = orientation; }
        public IfcFaceBound(IfcLoop bound) : this(bound, true) { }
        /// <summary>
        /// Plain bounds report false; IfcFaceOuterBound overrides this to true, which GetBounds
        /// uses to put the outer loop first.
        /// </summary>
        public virtual bool IsOuter { get { return false; } }
        protected override List<T> Extract<T>(Type type) { List<T> result = base.Extract<T>(type); if (mBound != null) result.AddRange(mBound.Extract<T>()); return result; }
        /// <summary>
        /// A bound displays as the closed polyline of its loop, or null when there is no loop or no
        /// polyline.
        /// </summary>
        internal override GeometryBase geometryWorker(GeometryGenerateOptions options, IfcProduct.GeometryCache cache) { Polyline pl = mBound == null ? null : mBound.Polyline(options.Tolerance); return pl == null ? null : new PolylineCurve(pl); }
        /// <summary>
        /// The loop reference is followed by the orientation flag, in the order ParseStepArguments
        /// reads them.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return Ref(mBound) + "," + ParserSTEP.BoolToString(mOrientation); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            mBound = Link<IfcLoop>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            mOrientation = ParserSTEP.StripBool(str, ref pos, len);
        }
    }
    [Serializable]
    public partial class IfcFaceOuterBound : IfcFaceBound
    {
        internal IfcFaceOuterBound() : base() { }
        internal IfcFaceOuterBound(DatabaseIfc db, IfcFaceOuterBound b, DuplicateOptions options) : base(db, b, options) { }
        public IfcFaceOuterBound(IfcLoop bound, bool orientation) : base(bound, orientation) { }
        public IfcFaceOuterBound(IfcLoop bound) : base(bound, true) { }
        public override bool IsOuter { get { return true; } }
    }
    [Serializable]
    public partial class IfcFace : IfcTopologicalRepresentationItem
    {
        /// <summary>
        /// Holds all bounds of the face. The outer one is not guaranteed to come first here, so
        /// GetBounds is used wherever order matters.
        /// </summary>
        internal SET<IfcFaceBound> mBounds = new SET<IfcFaceBound>();
        public SET<IfcFaceBound> Bounds { get { return mBounds; } }
        internal IfcFace() : base() { }
        internal IfcFace(DatabaseIfc db, IfcFace f, DuplicateOptions options) : base(db, f, options) { mBounds.AddRange(f.mBounds.Select(x => db.Factory.Duplicate(x, options))); }
        /// <summary>
        /// Each constructor sets mOfFace on the bounds it adds.
        /// </summary>
        public IfcFace(IfcFaceOuterBound bound) : base(bound.Database) { mBounds.Add(bound); bound.mOfFace = this; }
        public IfcFace(IfcFaceOuterBound outer, IfcFaceBound inner) : this(outer) { mBounds.Add(inner); inner.mOfFace = this; }
        /// <summary>
        /// The database is taken from the first bound, so an empty sequence throws from First.
        /// </summary>
        public IfcFace(IEnumerable<IfcFaceBound> bounds) : base(bounds.First().Database) { foreach (IfcFaceBound b in bounds) { mBounds.Add(b); b.mOfFace = this; } }
        /// <summary>Face with one poly loop through the vertices' points.</summary>
        public IfcFace(List<IfcVertexPoint> vertices, List<int> ids) : this(new IfcFaceOuterBound(new IfcPolyLoop(vertices.Select(v => v.VertexGeometry as IfcCartesianPoint)), true))
        {
            IfcFaceBound b = mBounds[0];
            // New ids are appended in the order loop, bound, face.
            ids.Add(b.Bound.StepId); ids.Add(b.StepId); ids.Add(StepId);
        }
        /// <summary>Bounds with the outer bound first.</summary>
        public List<IfcFaceBound> GetBounds()
        {
            // Bounds flagged outer come first, then the rest, with their order within each group
            // kept.
            List<IfcFaceBound> result = mBounds.Where(x => x.IsOuter).ToList();
            result.AddRange(mBounds.Where(x => !x.IsOuter));
            // When the first entry is not outer, no bound is flagged outer, because outer bounds
            // were put first. A lone bound is then taken as outer as it is.
            if (result.Count > 0 && !result[0].IsOuter && mBounds.Count > 1)
            {
                // without an explicit outer bound the one with the largest extent is taken as outer
                IfcFaceBound largest = result.OrderByDescending(x => { Polyline p = x.Bound.Polyline(1e-6); return p == null ? 0 : p.BoundingBox.Diagonal.Length; }).First();
                result.Remove(largest); result.Insert(0, largest);
            }
            return result;
        }
        /// <summary>
        /// Returns the same list as GetBounds.
        /// </summary>
        public List<IfcFaceBound> fzw() { return GetBounds(); }
        /// <summary>The outer bound.</summary>
        public IfcFaceBound Bound { get { List<IfcFaceBound> b = GetBounds(); return b.Count == 0 ? null : b[0]; } }
        /// <summary>
        /// Returns the same list as GetBounds.
        /// </summary>
        internal List<IfcFaceBound> getLoops() { return GetBounds(); }
        /// <summary>Distinct corner points of all bounds.</summary>
        internal IEnumerable<Point3d> getPoints(double tol)
        {
            List<Point3d> result = new List<Point3d>();
            foreach (IfcFaceBound b in mBounds)
            {
                Polyline pl = b.Bound == null ? null : b.Bound.Polyline(tol);
                if (pl == null) continue;
                // The last polyline point is skipped, because Polyline closes a loop by repeating
                // its first point.
                for (int i = 0; i < pl.Count - 1; i++) result.Add(pl[i]);
            }
            return result;
        }
        /// <summary>Makes the poly loops of this face share cartesian points with the ones already in the octree (same location within tolerance).</summary>
        internal void bolsterBounds(GeometryOptimizeOptions options, NodeOctree octree)
        {
            // Only poly loops are changed; bounds with other loop types are left as they are.
            foreach (IfcFaceBound b in mBounds)
            {
                IfcPolyLoop loop = b.Bound as IfcPolyLoop;
                if (loop == null) continue;
                for (int i = 0; i < loop.mPolygon.Count; i++)
                {
                    IfcCartesianPoint p = loop.mPolygon[i];
                    TreeNode<int, PointLocation> node = octree.Search(p.Location);
                    // A point with no entry at its location registers itself, so later faces snap
                    // to it.
                    if (node == null) octree.Add(p.StepId, p.Location);
                    else if (node.Id != p.StepId && mDatabase[node.Id] is IfcCartesianPoint shared) loop.mPolygon[i] = shared;
                }
                // Snapping can make neighbouring points identical, so consecutive duplicates are
                // removed from the end backwards. For example, with C and D within tolerance,
                // A,B,C,D becomes A,B,C,C and then A,B,C.
                for (int i = loop.mPolygon.Count - 1; i > 0; i--) if (loop.mPolygon[i] == loop.mPolygon[i - 1]) loop.mPolygon.RemoveAt(i);
                // A first point repeated at the end is removed, because poly loops are closed
                // implicitly.
                if (loop.mPolygon.Count > 1 && loop.mPolygon[0] == loop.mPolygon[loop.mPolygon.Count - 1]) loop.mPolygon.RemoveAt(loop.mPolygon.Count - 1);
            }
        }
        /// <summary>The face's plane from its outer bound (Unset when it is not planar).</summary>
        public Plane Plane(double tol)
        {
            List<IfcFaceBound> bounds = GetBounds();
            // The plane comes from the outer bound only; holes do not take part.
            Polyline pl = bounds.Count == 0 ? null : bounds[0].Bound.Polyline(tol);
            Plane plane;
            // At least three points are needed and the fit must succeed; otherwise Plane.Unset is
            // returned.
            if (pl == null || pl.Count < 3 || Rhino.Geometry.Plane.FitPlaneToPoints(pl, out plane) != PlaneFitResult.Success) return Rhino.Geometry.Plane.Unset;
            return plane;
        }
        internal override Brep CreateBrep(GeometryGenerateOptions options, IfcProduct.GeometryCache cache)
        {
            List<Curve> loops = new List<Curve>();
            foreach (IfcFaceBound b in GetBounds())
            {
                // Loops are taken outer first, so the outer curve leads the list given to
                // CreatePlanarBreps.
                Polyline pl = b.Bound == null ? null : b.Bound.Polyline(options.Tolerance);
                // A closed polyline needs more than three points to enclose area, since a triangle
                // is four points with the first repeated. Smaller loops are skipped.
                if (pl != null && pl.Count > 3) loops.Add(new PolylineCurve(pl));
            }
            if (loops.Count == 0) return null;
            Brep[] breps = Brep.CreatePlanarBreps(loops, options.Tolerance);
            // Only the first planar brep is returned; null comes back when none could be built.
            return breps == null || breps.Length == 0 ? null : breps[0];
        }
        /// <summary>Adds the face to a mesh: its outer loop as a fan of triangles (quads kept), vertices shared by point id (dict) or by location (octree).</summary>
        internal void GetMesh(Mesh mesh, GeometryGenerateOptions options, bool dict, Dictionary<int, int> byCartesianPoints, NodeOctree octree)
        {
            // Only the outer bound is meshed; inner bounds are not added to the mesh.
            List<IfcFaceBound> bounds = GetBounds();
            if (bounds.Count == 0) return;
            List<int> indices = new List<int>();
            // A poly loop gives its points directly, without a closing repeat, and their step ids
            // can serve as keys for vertex sharing.
            if (bounds[0].Bound is IfcPolyLoop loop)
            {
                foreach (IfcCartesianPoint p in loop.Polygon)
                    indices.Add(VertexIndex(mesh, p.Location, p.StepId, dict, byCartesianPoints, octree));
            }
            else
            {
                // Other loop kinds are sampled to a closed polyline; the repeated last point is
                // skipped, and sharing by id is turned off with id -1 and dict false.
                Polyline pl = bounds[0].Bound.Polyline(options.Tolerance);
                if (pl == null) return;
                for (int i = 0; i < pl.Count - 1; i++) indices.Add(VertexIndex(mesh, pl[i], -1, false, byCartesianPoints, octree));
            }
            // A reversed bound flips the winding, so face normals follow the face's sense.
            if (!bounds[0].Orientation) indices.Reverse();
            AddFaces(mesh, indices);
        }
        /// <summary>
        /// Finds or adds the mesh vertex for one point. In dict mode it is keyed by cartesian point
        /// step id; otherwise it is keyed by location in the octree, whose entries hold mesh vertex
        /// indices here, unlike the step ids stored by insert and bolsterBounds.
        /// </summary>
        private static int VertexIndex(Mesh mesh, Point3d p, int id, bool dict, Dictionary<int, int> byCartesianPoints, NodeOctree octree)
        {
            int index;
            // Ids of 0 or less, such as the -1 used for sampled loops, are never looked up or
            // stored.
            if (dict && id > 0 && byCartesianPoints.TryGetValue(id, out index)) return index;
            if (!dict && octree != null)
            {
                TreeNode<int, PointLocation> node = octree.Search(p);
                // A vertex already at this location within the octree's tolerance is reused, so
                // adjacent faces share it.
                if (node != null) return node.Id;
            }
            index = mesh.Vertices.Add(p);
            if (dict && id > 0) byCartesianPoints[id] = index;
            // The new mesh index is recorded so that later faces sharing this location reuse the
            // vertex.
            if (!dict && octree != null) octree.Add(index, p);
            return index;
        }
        private static void AddFaces(Mesh mesh, List<int> indices)
        {
            // Triangles and quads are added as single faces. Larger polygons are fanned from the
            // first index; for example, five indices give (0,1,2), (0,2,3) and (0,3,4). Fewer than
            // three indices add nothing.
            if (indices.Count == 3) mesh.Faces.AddFace(indices[0], indices[1], indices[2]);
            else if (indices.Count == 4) mesh.Faces.AddFace(indices[0], indices[1], indices[2], indices[3]);
            else for (int i = 1; i < indices.Count - 1; i++) mesh.Faces.AddFace(indices[0], indices[i], indices[i + 1]);
        }
        /// <summary>Adds this face to mesh, sharing vertices by location through the octree.</summary>
        internal void AddMesh(Mesh mesh, double tol, NodeOctree octree)
        {
            // Uses location-based sharing with no id dictionary. The options are built with tol
            // for the first two values and one degree (π/180) for the third.
            GetMesh(mesh, new GeometryGenerateOptions(tol, tol, Math.PI / 180), false, null, octree);
        }
        internal override bool IsWithinTolerance(double dim)
        {
            List<IfcFaceBound> bounds = GetBounds();
            Polyline pl = bounds.Count == 0 ? null : bounds[0].Bound.Polyline(dim);
            // The outer loop must be closed with at least three corners (more than three points)
            // and its bounding-box diagonal must exceed dim.
            return pl != null && pl.Count > 3 && pl.BoundingBox.Diagonal.Length > dim;
        }
        protected override List<T> Extract<T>(Type type) { List<T> result = base.Extract<T>(type); foreach (IfcFaceBound b in mBounds) result.AddRange(b.Extract<T>()); return result; }
        /// <summary>
        /// The bounds are written as one list of references, which ParseStepArguments reads back,
        /// setting each bound's owner.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return Refs(mBounds); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary) { foreach (IfcFaceBound b in Links<IfcFaceBound>(dictionary, ParserSTEP.StripListLink(str, ref pos, len))) { mBounds.Add(b); b.mOfFace = this; } }
    }
    [Serializable]
    public partial class IfcFaceSurface : IfcFace
    {
        internal IfcSurface mFaceSurface = null;
        internal bool mSameSense = true;
        public IfcSurface FaceSurface { get { return mFaceSurface; } set { mFaceSurface = value; } }
        public bool SameSense { get { return mSameSense; } set { mSameSense = value; } }
        internal IfcFaceSurface() : base() { }
        public IfcFaceSurface(IEnumerable<IfcFaceBound> bounds, IfcSurface surface, bool sameSense) : base(bounds) { mFaceSurface = surface; mSameSense = sameSense; }
        public IfcFaceSurface(IfcFaceOuterBound bound, IfcSurface surface, bool sameSense) : base(bound) { mFaceSurface = surface; mSameSense = sameSense; }
        /// <summary>
        /// The face surface and the same-sense flag are appended after the bounds list written by
        /// IfcFace, matching the read order in ParseStepArguments.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + Ref(mFaceSurface) + "," + ParserSTEP.BoolToString(mSameSense); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            // The bounds are read first through IfcFace, then the surface link and the flag.
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            mFaceSurface = Link<IfcSurface>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            mSameSense = ParserSTEP.StripBool(str, ref pos, len);
        }
    }
    [Serializable]
    public partial class IfcAdvancedFace : IfcFaceSurface
    {
        internal IfcAdvancedFace() : base() { }
        public IfcAdvancedFace(IEnumerable<IfcFaceBound> bounds, IfcSurface surface, bool sameSense) : base(bounds, surface, sameSense) { }
        public IfcAdvancedFace(IfcFaceOuterBound bound, IfcSurface surface, bool sameSense) : base(bound, surface, sameSense) { }
        /// <summary>Cylinder through the face's points when they lie on one within tol (Unset otherwise).</summary>
        internal Cylinder ApproximateCylinder(BoundingBox bbox, double tol)
        {
            // Uses every cartesian point reachable from the face through its bounds, loops, edges
            // and vertices.
            List<Point3d> pts = Extract<IfcCartesianPoint>().Select(x => x.Location).ToList();
            // At least six points and a valid box are needed; otherwise a default Cylinder is
            // returned.
            if (pts.Count < 6 || !bbox.IsValid) return new Cylinder();
            Vector3d d = bbox.Diagonal;
            // The axis is the world axis along the longest side of the box. For example, a
            // diagonal of (10,2,2) picks X; ties prefer X, then Y.
            Vector3d axis = d.X >= d.Y && d.X >= d.Z ? Vector3d.XAxis : d.Y >= d.Z ? Vector3d.YAxis : Vector3d.ZAxis;
            Plane basePlane = new Plane(bbox.Center, axis);
            // Points are projected onto the plane through the box centre that is perpendicular to
            // the axis, so every point of a matching cylinder lands on its circle.
            List<Point3d> projected = pts.Select(p => basePlane.ClosestPoint(p)).ToList();
            Point3d centre = new Point3d(projected.Average(p => p.X), projected.Average(p => p.Y), projected.Average(p => p.Z));
            // The centre is the mean of the projections and the radius is their mean distance from
            // it.
            double radius = projected.Average(p => p.DistanceTo(centre));
            // The fit is rejected when the radius is under tol or when any projected point is more
            // than tol off the circle.
            if (radius < tol || projected.Any(p => Math.Abs(p.DistanceTo(centre) - radius) > tol)) return new Cylinder();
            // The height runs from the lowest to the highest point measured along the axis from
            // the centre, and the base circle sits at the lowest one.
            double min = pts.Min(p => (p - centre) * axis), max = pts.Max(p => (p - centre) * axis);
            Plane pl = new Plane(centre + axis * min, axis);
            return new Cylinder(new Circle(pl, radius), max - min);
        }
    }
}
