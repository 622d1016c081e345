/*
 * Models a topological edge between two vertices whose shape comes from an attached IFC curve, and
 * turns it into Rhino geometry. Most geometric queries (tangents, bounding box, arc, curve,
 * polycurve append) first try TryGetArc. TryGetArc recognises circles, near-circular ellipses,
 * arc-like B-splines and arc-fitting intersection curves, and places the arc between the vertex
 * locations. Lines and ellipses get their own handling next; any other curve falls back to Curve3d
 * of the geometry, reversed when SameSense is false. Assigning EdgeGeometry through the property
 * also links the curve back to this edge through mOfEdge. STEP text holds the base edge arguments,
 * then the curve reference, then the sense flag.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using ZenviNia.Geometry;
using ZenviNia.STEP;
using Rhino.Geometry;

namespace ZenviNia.Ifc
{
    [Serializable]

    public class IfcEdgeCurve : IfcEdge, IfcCurveOrEdgeCurve
    {
        /// <summary>
        /// Assigning this field directly skips the EdgeGeometry setter, so the curve's mOfEdge
        /// back-link is set only when the property is used.
        /// </summary>
        internal IfcCurve mEdgeGeometry;
        /// <summary>
        /// When false, the curve's own direction is reversed to give the edge direction from
        /// EdgeStart to EdgeEnd: TryGetArc reverses the circle, and the Curve3d fallbacks reverse
        /// the evaluated curve.
        /// </summary>
        internal bool mSameSense;
        /// <summary>
        /// The setter writes to value.mOfEdge, so assigning null throws a NullReferenceException.
        /// </summary>
        public IfcCurve EdgeGeometry { get { return mEdgeGeometry; } set { mEdgeGeometry = value; value.mOfEdge = this; } }
        public bool SameSense { get { return mSameSense; } set { mSameSense = value; } }

        internal IfcEdgeCurve() : base() { }
        /// <summary>
        /// Copy constructor: it duplicates the curve through the target database's factory and
        /// assigns it through the setter, so the copied curve points back to the copy.
        /// </summary>
        internal IfcEdgeCurve(DatabaseIfc db, IfcEdgeCurve d, DuplicateOptions options) : base(db, d, options) { EdgeGeometry = db.Factory.Duplicate(d.EdgeGeometry) as IfcCurve; mSameSense = d.mSameSense; }

        /// <summary>
        /// IfcEdgeCurve
        /// </summary>
        /// <param name="start">Used to define start point of underlying curve unless the curve has a proper domain or unless edge is closed loop</param>
        /// <param name="end">Used to define end point of underlying curve unless the curve has a proper domain or the edge is a closed loop</param>
        /// <param name="edge">defines curve shape of the edge, recommended that it has a proper domain to prevent ambiguity</param>
        /// <param name="sense">Should be true unless negation is required to get the correct sense of the edge traversal</param>
        public IfcEdgeCurve(IfcVertexPoint start, IfcVertexPoint end, IfcCurve edge, bool sense) : base(start, end) { EdgeGeometry = edge; mSameSense = sense; }

        /// <summary>
        /// Adds items of type T found in the edge geometry to those the base edge finds;
        /// EdgeGeometry must be non-null here.
        /// </summary>
        protected override List<T> Extract<T>(Type type)
        {
            List <T> list = base.Extract<T>(type);
            list.AddRange(EdgeGeometry.Extract<T>());
            return list;
        }
        protected override string BuildStringSTEP(ReleaseVersion release)
        {
            // Writes the curve as a #id reference, then the sense flag, after the base edge
            // arguments; this order must match ParseStepArguments.
            return base.BuildStringSTEP(release) + ",#" + mEdgeGeometry.StepId.ToString() + "," + ParserSTEP.BoolToString(mSameSense);
        }
        internal override void ParseStepArguments(string strDef, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(strDef, ref pos, release, len, dictionary);
            // The linked curve must already be in the dictionary, otherwise the indexer throws; it
            // is assigned through the setter, so its back-link is set.
            EdgeGeometry = dictionary[ParserSTEP.StripLink(strDef, ref pos, len)] as IfcCurve;
            mSameSense = ParserSTEP.StripBool(strDef, ref pos, len);
        }
        /// <summary>
        /// IfcEdgeCurve
        /// </summary>
        /// <param name="start">Used to define start point of underlying curve unless the curve has a proper domain or unless edge is closed loop</param>
        /// <param name="end">Used to define end point of underlying curve unless the curve has a proper domain or the edge is a closed loop</param>
        /// <param name="edge">defines curve shape of the edge, recommended that it has a proper domain to prevent ambiguity</param>
        /// <param name="sense">Should be true unless negation is required to get the correct sense of the edge traversal</param>
        /// <param name="genData">pass of representation data structures to check use the same vertex and cartesian points</param>
        public IfcEdgeCurve(IfcVertexPoint start, IfcVertexPoint end, IfcCurve edge, bool sense, List<int> genData) : base(start, end)
        {
            // Records only this edge's StepId in genData; the curve's id is not added here, unlike
            // in the curve-converting constructor.
            genData.Add(StepId);
            mEdgeGeometry = edge;
            mSameSense = sense;
        }
        protected override bool DisposeWorker(bool children)
        {
            // When disposing children, the curve is disposed before the base edge disposal runs.
            if(children)
            {
                IfcCurve curve = EdgeGeometry;
                if (curve != null)
                    curve.Dispose(true);
            }
            return base.DisposeWorker(children);
        }
        /// <summary>
        /// Puts one of this edge's two oriented edges in place of each use of pEdge in a loop,
        /// choosing the one that keeps the loop's traversal direction. It first detaches pEdge from
        /// its vertices' attached-edge lists. It reads mOfEdges[0] and [1], so this edge must
        /// already have at least two oriented edges.
        /// </summary>
        internal void ReplaceInLoops(IfcEdgeCurve pEdge)
        {

            pEdge.EdgeStart.mAttachedEdges.Remove(pEdge);
            pEdge.EdgeEnd.mAttachedEdges.Remove(pEdge);
            IfcOrientedEdge both1 = mOfEdges[0];
            IfcOrientedEdge both2 = mOfEdges[1];
            // Matching starts or ends mean the two edges run the same way. Then both2 stays
            // mOfEdges[1] only if its Orientation is false. When the pair differ in Orientation,
            // each use of pEdge therefore gets a substitute with the same Orientation value.
            if (pEdge.EdgeEnd.StepId == EdgeEnd.StepId || pEdge.mEdgeStart.StepId == mEdgeStart.StepId)
            {
                if (both2.Orientation)
                {
                    both1 = mOfEdges[1];
                    both2 = mOfEdges[0];
                }
            }
            else
            {
                // Otherwise the edges run opposite ways, so both2 stays mOfEdges[1] only if its
                // Orientation is true, and each use of pEdge gets the substitute with the flipped
                // Orientation.
                if (!both2.Orientation)
                {
                    both1 = mOfEdges[1];
                    both2 = mOfEdges[0];
                }
            }
            // Iterates a snapshot of pEdge.mOfEdges and swaps each oriented edge in place at its
            // own index, so the order of edges in each loop is preserved.
            foreach(IfcOrientedEdge e in pEdge.mOfEdges.ToList())
            {
                LIST<IfcOrientedEdge> loop = e.mOfLoop.EdgeList;
                // Locates the oriented edge in the loop by StepId rather than by reference.
                int index = loop.ConvertAll(x => x.StepId).IndexOf(e.StepId);
                loop.RemoveAt(index);
                loop.Insert(index, e.Orientation ? both1 : both2);
            }
        }

        /// <summary>
        /// Uses the curve's step number when there is a curve, otherwise the edge's own StepId.
        /// </summary>
        internal override int GetRepresentationId() { IfcRepresentationItem b = EdgeGeometry; if (b != null) return b.GetStepNumber(); return StepId; }
        /// <summary>
        /// Lines defer to the base edge. Arc-like geometry gives the tangent at the arc's minimum
        /// angle, with sense already applied by TryGetArc, which is called with the database
        /// tolerance rather than tol. Anything else evaluates the whole converted curve.
        /// </summary>
        internal override Vector3d TangentAtStart(double tol)
        {
            IfcCurve curve = EdgeGeometry;
            if (curve is IfcLine)
                return base.TangentAtStart(tol);
            Arc arc = Arc.Unset;
            Point3d p1 = EdgeStart.Location, p2 = EdgeEnd.Location;
            if (TryGetArc(p1, p2, out arc, Database.Tolerance))
                return arc.TangentAt(arc.AngleDomain.Min);
            Curve c = ToCurve(tol);
            return c.TangentAtStart;
        }
        /// <summary>
        /// Mirrors TangentAtStart, taking the tangent at the arc's maximum angle or at the end of
        /// the converted curve.
        /// </summary>
        internal override Vector3d TangentAtEnd(double tol)
        {
            IfcCurve curve = EdgeGeometry;
            if (curve is IfcLine)
                return base.TangentAtStart(tol);
            Arc arc = Arc.Unset;
            Point3d p1 = EdgeStart.Location, p2 = EdgeEnd.Location;
            if (TryGetArc(p1, p2, out arc, Database.Tolerance))
                return arc.TangentAt(arc.AngleDomain.Max);
            Curve c =ToCurve(tol);
            return c.TangentAtEnd;
        }
        /// <summary>
        /// Needs both ends as IfcVertexPoint. Arcs return their own bounds, and lines return the
        /// box of the two vertex locations, so the IfcLine itself is never evaluated. Every other
        /// case uses the base edge's box.
        /// </summary>
        public override BoundingBox GetBoundingBox(bool accurate, double tol)
        {
            Arc arc = Arc.Unset;
            IfcVertexPoint p1 = EdgeStart as IfcVertexPoint, p2 = EdgeEnd as IfcVertexPoint;
            if (p1 != null && p2 != null)
            {
                Point3d pt1 = p1.Location, pt2 = p2.Location;
                if (TryGetArc(pt1, pt2, out arc, tol))
                    return arc.BoundingBox();
                IfcLine line = EdgeGeometry as IfcLine;
                if (line != null)
                {
                    BoundingBox bb = BoundingBox.Empty;
                    bb.Union(pt1);
                    bb.Union(pt2);
                    return bb;
                }
            }
            return base.GetBoundingBox(accurate, tol);
        }
        /// <summary>
        /// Returns the segment between the vertex locations when the geometry is an IfcLine, or
        /// when its evaluated curve is nearly linear within tol; otherwise it returns Line.Unset.
        /// Unlike ToLine, it never falls back to the curve's own end points.
        /// </summary>
        internal Line ToLine2(double tol)
        {
            IfcCurve curve = EdgeGeometry;
            IfcLine line = curve as IfcLine;
            if (line != null)
                return new Line(EdgeStart.Location, EdgeEnd.Location);
            if (CurveApproximation.IsNearlyLinear(curve.Curve3d(new IfcRepresentationItem.GeometryGenerateOptions(tol, tol, Database.ToleranceAngleRadians), null), tol))
                return new Line(EdgeStart.Location, EdgeEnd.Location);
            return Line.Unset;
        }
        /// <summary>
        /// Only a full circle from TryGetArc is returned; partial arcs give Circle.Unset.
        /// </summary>
        internal Circle GetCircle(double tol)
        {
            Arc arc = Arc.Unset;
            if (TryGetArc(EdgeStart.Location, EdgeEnd.Location, out arc, tol))
            {
                if (arc.IsValid && arc.IsCircle)
                    return new Circle(arc);
            }
            return Circle.Unset;
        }
        internal Arc GetArc(double tol)
        {
            Arc arc = Arc.Unset;
            if (TryGetArc(EdgeStart.Location, EdgeEnd.Location, out arc, tol))
            {
                if (arc.IsValid)
                    return arc;
            }
            return Arc.Unset;
        }
        /// <summary>
        /// Builds the arc the edge traces from p1 to p2. Circles are used directly, and ellipses
        /// whose semi-axes differ by less than tol become circles of radius SemiAxis1. B-splines
        /// and intersection curves return their own arc fit without the sense and endpoint steps
        /// below.
        /// </summary>
        internal bool TryGetArc(Point3d p1, Point3d p2, out Arc arc, double tol)
        {
            arc = Arc.Unset;
            IfcCurve curve = EdgeGeometry;
            Circle circle = Circle.Unset;
            if (curve is IfcCircle)
            {
                circle = (curve as IfcCircle).Circle;
            }
            else
            {
                IfcEllipse ellipse = curve as IfcEllipse;
                if (ellipse != null && Math.Abs(ellipse.SemiAxis1 - ellipse.SemiAxis2) < tol)
                {
                    circle = new Circle(ellipse.Plane(), ellipse.SemiAxis1);
                }
                else
                {
                    IfcBSplineCurveWithKnots spline = curve as IfcBSplineCurveWithKnots;
                    if (spline != null)
                    {
                        // The spline's ToArc result is returned as it is, not placed between p1
                        // and p2.
                        arc = spline.ToArc(tol);
                        return arc.IsValid;
                    }
                    IfcIntersectionCurve inter = curve as IfcIntersectionCurve;
                    if (inter != null)
                    {
                        Curve c = inter.Curve3D.Curve3d(new IfcRepresentationItem.GeometryGenerateOptions(tol, Database.Tolerance, Database.ToleranceAngleRadians), null);
                        if (CurveApproximation.TryFitArc(c, tol, out arc))
                            return arc.IsValid;
                    }
                }
            }
            // Any other curve type, or an intersection curve whose fit failed, leaves circle unset
            // and returns false.
            if (!circle.IsValid)
                return false;
            // Reversing before the arc is built makes the tangent at p1 follow the edge's
            // direction, so the arc runs from p1 to p2 the way the edge does.
            if (!SameSense)
                circle.Reverse();
            // Ends that coincide within tol mean a closed edge, giving a full 2π arc that starts
            // where the circle itself starts rather than at p1.
            if (p1.DistanceTo(p2) < tol)
                arc = new Arc(circle, Math.PI * 2);
            else
            {
                // A start point, start tangent and end point fix a single arc. For example, on a
                // unit circle about the origin with p1 (1,0,0) and p2 (0,1,0), a counterclockwise
                // tangent (0,1,0) gives the quarter arc. The reversed tangent (0,-1,0) gives the
                // three-quarter arc.
                double t = 0;
                circle.ClosestParameter(p1, out t);
                Vector3d tangent = circle.TangentAt(t);
                arc = new Arc(p1, tangent, p2);
            }
            return true;
        }
        /// <summary>
        /// Appends the edge's geometry to pc, running from EdgeStart to EdgeEnd when orientation is
        /// true. It recognises curve types in the same order as ToCurve but reverses each result
        /// when orientation is false, and appends a duplicate of the built curve.
        /// </summary>
        public override bool Append(PolyCurve pc, bool orientation, double tol)
        {
            IfcVertexPoint p1 = EdgeStart as IfcVertexPoint;
            IfcVertexPoint p2 = EdgeEnd as IfcVertexPoint;
            if (p1 != null && p2 != null)
            {
                Point3d pt1 = p1.Location;
                Point3d pt2 = p2.Location;
                Arc arc = Arc.Unset;
                if (TryGetArc(pt1, pt2, out arc, tol))
                {
                    if (!orientation)
                        arc.Reverse();
                    return pc.Append(arc);
                }
                IfcCurve curve = EdgeGeometry;
                IfcLine line = curve as IfcLine;
                if (line != null)
                {
                    if (orientation)
                        return pc.Append(new Line(pt1, pt2));
                    return pc.Append(new Line(pt2, pt1));
                }
                IfcEllipse ellipse = curve as IfcEllipse;
                if (ellipse != null)
                {
                    // SameSense is passed into Ellipse instead of being applied by reversal in
                    // this branch.
                    Ellipse elli = ellipse.Ellipse(SameSense);
                    NurbsCurve nc1 = elli.ToNurbsCurve();
                    // Coincident ends make the whole ellipse the edge.
                    if (pt1.DistanceTo(pt2) < tol)
                    {
                        if (!orientation)
                            nc1.Reverse();
                        return pc.Append(nc1.DuplicateCurve());
                    }
                    Plane p = ellipse.Position.Plane();
                    Curve crv = null;
                    double startt = 0, endt = 0;
                    // Plain closest-point parameters are tried first; if either lookup or the trim
                    // fails, IfcEllipse.ClosestParameter supplies parameters using tol.
                    if (nc1.ClosestPoint(pt1, out startt) && nc1.ClosestPoint(pt2, out endt))
                        crv = nc1.Trim(startt, endt);
                    if (crv == null)
                    {
                        startt = IfcEllipse.ClosestParameter(elli, nc1, pt1, tol);
                        endt = IfcEllipse.ClosestParameter(elli, nc1, pt2, tol);
                        crv = nc1.Trim(startt, endt);
                    }
                    // Moves the trimmed ends exactly onto the vertex locations rather than the
                    // nearest points found on the ellipse.
                    crv.SetStartPoint(pt1);
                    crv.SetEndPoint(pt2);
                    if (!orientation)
                        crv.Reverse();
                    return pc.Append(crv.DuplicateCurve());
                }
            }
            // This fallback is also used when either vertex is not an IfcVertexPoint. It applies
            // SameSense and then orientation; two reversals cancel, so SameSense false with
            // orientation false leaves the curve as evaluated.
            Curve c = EdgeGeometry.Curve3d(new IfcRepresentationItem.GeometryGenerateOptions(tol, Database.Tolerance, Database.ToleranceAngleRadians), null);
            if (c == null)
                return false;
            if (!mSameSense)
                c.Reverse();
            if (!orientation)
                c.Reverse();
            return pc.Append(c.DuplicateCurve());
        }
        /// <summary>
        /// Same recognition order as Append but without the orientation step, so the result runs
        /// from EdgeStart to EdgeEnd; a closed ellipse edge returns the whole NURBS ellipse.
        /// </summary>
        internal override Curve ToCurve(double tol)
        {
            IfcVertexPoint p1 = EdgeStart as IfcVertexPoint;
            IfcVertexPoint p2 = EdgeEnd as IfcVertexPoint;
            if (p1 != null && p2 != null)
            {
                Point3d pt1 = p1.Location;
                Point3d pt2 = p2.Location;
                Arc arc = Arc.Unset;
                if (TryGetArc(pt1, pt2, out arc, tol))
                    return new ArcCurve(arc);
                IfcCurve curve = EdgeGeometry;
                IfcLine line = curve as IfcLine;
                if (line != null)
                    return new LineCurve(pt1, pt2);
                IfcEllipse ellipse = curve as IfcEllipse;
                if (ellipse != null)
                {
                    Ellipse elli = ellipse.Ellipse(SameSense);
                    NurbsCurve nc1 = elli.ToNurbsCurve();
                    if (pt1.DistanceTo(pt2) < tol)
                        return nc1;
                    Plane p = ellipse.Position.Plane();
                    Curve crv = null;
                    double startt = 0, endt = 0;
                    if (nc1.ClosestPoint(pt1, out startt) && nc1.ClosestPoint(pt2, out endt))
                        crv = nc1.Trim(startt, endt);
                    if (crv == null)
                    {
                        startt = IfcEllipse.ClosestParameter(elli, nc1, pt1, tol);
                        endt = IfcEllipse.ClosestParameter(elli, nc1, pt2, tol);
                        crv = nc1.Trim(startt, endt);
                    }
                    crv.SetStartPoint(pt1);
                    crv.SetEndPoint(pt2);
                    return crv;
                }
            }
            Curve c = EdgeGeometry.Curve3d(new IfcRepresentationItem.GeometryGenerateOptions(tol, Database.Tolerance, Database.ToleranceAngleRadians), null);
            if (c == null)
                return null;
            if (!mSameSense)
                c.Reverse();
            return c;
        }
        /// <summary>
        /// Prefers the segment between the vertex locations when both are IfcVertexPoint. Otherwise
        /// it uses the IfcLine's own line or the evaluated curve's end points, and returns
        /// Line.Unset for geometry that is not linear within tol.
        /// </summary>
        internal override Line ToLine(double tol)
        {
            IfcCurve curve = EdgeGeometry;
            IfcLine line = curve as IfcLine;
            IfcVertexPoint p1 = EdgeStart as IfcVertexPoint;
            IfcVertexPoint p2 = EdgeEnd as IfcVertexPoint;
            Line edgeLine = (p1 != null && p2 != null) ? new Line(p1.Location, p2.Location) : Line.Unset;
            if (line != null)
            {
                if (edgeLine.IsValid)
                    return edgeLine;
                return line.Line();
            }
            Curve c = EdgeGeometry.Curve3d(new IfcRepresentationItem.GeometryGenerateOptions(tol, Database.Tolerance, Database.ToleranceAngleRadians), null);
            if (c != null && c.IsLinear(tol))
            {
                if (edgeLine.IsValid)
                    return edgeLine;
                return new Line(c.PointAtStart, c.PointAtEnd);
            }
            return Line.Unset;
        }

        /// <summary>
        /// Builds an edge for curve, reusing vertices and cartesian points already found at its end
        /// points. nTreePt indexes vertex ids by location, and nTreeOfCartesianPts indexes
        /// cartesian point ids. On a vertex miss, the cartesian point is looked up or created,
        /// wrapped in a new IfcVertexPoint, and both are registered. Returns null when the curve
        /// cannot be converted, but any vertices created by then stay in the model and the trees.
        /// </summary>
        internal static IfcEdgeCurve CreateFromCurve(DatabaseIfc model, Curve curve, NodeOctree nTreePt, bool ss, double tol, double tol3d, NodeOctree nTreeOfCartesianPts)
        {
            TreeNode<int, PointLocation> pt1 = nTreePt.Search(curve.PointAtStart), pt2 = nTreePt.Search(curve.PointAtEnd);
            IfcCartesianPoint cp;
            if (pt1 == null)
            {
                TreeNode<int, PointLocation> lod1 = nTreeOfCartesianPts.Search(curve.PointAtStart);
                if (lod1 == null)
                {
                    cp = new IfcCartesianPoint(model, curve.PointAtStart);
                    nTreeOfCartesianPts.Add(cp.StepId, curve.PointAtStart);
                }
                else
                    cp = model[lod1.Id] as IfcCartesianPoint;
                IfcVertexPoint vp = new IfcVertexPoint(cp);
                pt1 = nTreePt.Add(vp.StepId, curve.PointAtStart);
            }
            // The end is searched only after the start is registered, so a curve whose end matches
            // that new start reuses the same vertex.
            if (pt2 == null)
            {
                TreeNode<int, PointLocation> lod2 = nTreeOfCartesianPts.Search(curve.PointAtEnd);
                if (lod2 == null)
                {
                    cp = new IfcCartesianPoint(model, curve.PointAtEnd);
                    nTreeOfCartesianPts.Add(cp.StepId, curve.PointAtEnd);
                }
                else
                    cp = model[lod2.Id] as IfcCartesianPoint;
                IfcVertexPoint vp = new IfcVertexPoint(cp);
                pt2 = nTreePt.Add(vp.StepId, curve.PointAtEnd);
            }
            IfcVertexPoint sp = model[pt1.Id] as IfcVertexPoint, ep = model[pt2.Id] as IfcVertexPoint;
            IfcBoundedCurve bc = IfcBoundedCurve.Convert(model, curve, new IfcRepresentationItem.ConvertCurveOptions(tol, tol, tol3d), nTreeOfCartesianPts, new List<int>());
            if (bc == null)
                return null;
            IfcEdgeCurve ec = new IfcEdgeCurve(sp, ep, bc, ss);
            return ec;
        }
        internal IfcEdgeCurve(IfcVertexPoint start, IfcVertexPoint end, Curve curve, IfcRepresentationItem.ConvertCurveOptions options) : this(start, end, curve, options, new List<int>()){ }
        /// <summary>
        /// Converts a Rhino curve into edge geometry. A linear curve becomes a line from the start
        /// vertex's cartesian point along the unit chord direction. A curve that fits an arc within
        /// the options becomes a circle on the arc's plane, and any other curve a bounded curve.
        /// SameSense is always true, and the ids of the edge and its geometry are appended to
        /// lRepItems.
        /// </summary>
        internal IfcEdgeCurve(IfcVertexPoint start, IfcVertexPoint end, Curve curve, IfcRepresentationItem.ConvertCurveOptions options, List<int> lRepItems) : base(start, end)
        {
            lRepItems.Add(StepId);
            double tolerance = options.Tolerance;
            double angleTol = options.AngleTolerance;
            double shortLineLength = options.ShortLineLength;
            double deviationTol = options.DeviationTolerance;
            Arc arc = Arc.Unset;
            if (curve.IsLinear(tolerance))
            {
                Vector3d dir = curve.PointAtEnd - curve.PointAtStart;
                dir.Unitize();
                // start.VertexGeometry must be an IfcCartesianPoint; the line stores only position
                // and direction, and the extent comes from the two vertices.
                EdgeGeometry = new IfcLine(start.VertexGeometry as IfcCartesianPoint, new IfcVector(Database, dir, lRepItems));
                lRepItems.Add(mEdgeGeometry.StepId);
            }
            else if (CurveApproximation.TryConvertToArc(curve, deviationTol, tolerance, angleTol, out arc))
            {
                // Only the plane and radius are stored; the arc's extent is recovered from the
                // vertices through TryGetArc.
                EdgeGeometry = new IfcCircle(new IfcAxis2Placement3D(Database, arc.Plane, lRepItems), arc.Radius);
                lRepItems.Add(mEdgeGeometry.StepId);
            }
            else
            {
                EdgeGeometry = IfcBoundedCurve.Convert(Database, curve, options, lRepItems);
                lRepItems.Add(mEdgeGeometry.StepId);
            }
            SameSense = true;
        }
        /// <summary>
        /// Tells whether the edge is short enough, against d, to be treated as a line. A chord
        /// longer than d returns false at once, and lines return true. Arcs compare their length to
        /// d: with d 1, a semicircle of chord 0.9 has length about 1.41 and returns false. Ellipses
        /// compare d to the distance from p1 to the generated curve's start. Any other geometry
        /// returns true.
        /// </summary>
        internal bool IsNearlyLinear(double d, double tol)
        {
            Point3d p1 = EdgeStart.Location, p2 = EdgeEnd.Location;
            double length = p1.DistanceTo(p2);
            if (length > d)
                return false;
            IfcCurve curve = EdgeGeometry;
            if (curve is IfcLine)
                return true;
            Arc arc = Arc.Unset;
            if (TryGetArc(p1, p2, out arc, tol))
                return arc.Length < d;
            IfcEllipse ellipse = curve as IfcEllipse;
            if (ellipse != null)
                return p1.DistanceTo(ellipse.Curve3d(new IfcRepresentationItem.GeometryGenerateOptions(Database), null).PointAtStart) > d;
            return true;
        }
    }
}
