/*
 * Geometry helpers for Rhino polylines and curves: an in-plane point-in-polygon test, a
 * self-intersection check, polyline/plane crossing points, plane detection for curves, snapping of
 * near-orthogonal edges to the world axes, even division of lines and curves, and splitting two
 * overlapping or crossing lines at a shared point. GetCurvePlane tries several fallbacks in turn
 * and hands polylines to GetPolylineCurvePlane and GetPolylinePlane, which end in
 * FindPolylinePlane. FindPolylinePlane uses PolygonSignedArea to orient closed outlines, and
 * HasSelfIntersection tests segment pairs through LinesIntersectWithinTolerance. Every method is
 * static and no state is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Collections;

internal static partial class CurveApproximation
{
    /// <summary>
    /// Returns true when the point lies inside the polyline, judged in the plane's frame by
    /// counting how often a segment from outside the outline to the point crosses its edges.
    /// Returns false if a checked vertex is off the plane.
    /// </summary>
    internal static bool IsPointInPolygonOnPlane(Rhino.Geometry.Polyline polyline, Rhino.Geometry.Point3d point,
                    Rhino.Geometry.Plane plane, double tolerance)
    {
        // Only vertices from index 3 onward are remapped here. A failed remap, or a local height
        // |Z| above tolerance, ends the test with false before any crossings are counted.
        for (var vertexIndex = 3; vertexIndex < polyline.Count; vertexIndex++)
        {
            var local = Rhino.Geometry.Point3d.Unset;
            if (!plane.RemapToPlaneSpace(polyline[vertexIndex], out local))
                return false;
            if (Math.Abs(local.Z) > tolerance)
                return false;
        }

        // The transform is applied to a new Polyline built from the argument, so the caller's
        // vertices are not moved.
        var planarPolyline = new Rhino.Geometry.Polyline(polyline);
        // The ChangeBasis from WorldXY to the plane re-expresses the points in the plane's frame,
        // so the crossing test can work in that frame's X and Y.
        planarPolyline.Transform(Rhino.Geometry.Transform.ChangeBasis(
            Rhino.Geometry.Plane.WorldXY,
            plane));
        var bounds = new Rhino.Geometry.PolylineCurve(planarPolyline)
            .GetBoundingBox(true);
        // The box grows by 100 × tolerance in X and Y only. For example, a tolerance of 0.01 adds
        // 1 unit on each side, so bounds.Min lies outside the outline and can serve as the ray's
        // start.
        var margin = 100 * tolerance;
        bounds.Inflate(margin, margin, 0);
        var localPoint = point;
        localPoint.Transform(Rhino.Geometry.Transform.ChangeBasis(
            Rhino.Geometry.Plane.WorldXY,
            plane));
        // The ray is a finite segment from the outside corner to the transformed point, so only
        // edges between the two are counted.
        var ray = new Rhino.Geometry.Line(bounds.Min, localPoint);
        var crossings = 0;
        for (var index = 1; index < planarPolyline.Count; index++)
        {
            var segment = new Rhino.Geometry.Line(
                planarPolyline[index - 1],
                planarPolyline[index]);
            // The final true treats both lines as finite segments, so intersections beyond either
            // segment's ends are not reported.
            if (Rhino.Geometry.Intersect.Intersection.LineLine(
                ray,
                segment,
                out var rayParameter,
                out var segmentParameter,
                tolerance,
                true))
            {
                var hit = segment.PointAt(segmentParameter);
                // A hit at a segment's end vertex is skipped, so a vertex shared by two edges is
                // counted once, by the edge that starts there. A hit at the query point itself is
                // also skipped.
                if (hit.DistanceTo(segment.To) > tolerance &&
                    hit.DistanceTo(ray.To) > tolerance)
                    crossings++;
            }
        }

        // An odd number of crossings means the point is inside. For example, a point inside a
        // convex square gives 1 crossing, and a point outside gives 0 or 2.
        return crossings % 2 == 1;
    }

    /// <summary>
    /// Builds one Line per consecutive vertex pair and reports true as soon as any two non-adjacent
    /// segments come within tolerance. A polyline needs at least two points, because polyline[0]
    /// and segments[0] are indexed directly.
    /// </summary>
    internal static bool HasSelfIntersection(Rhino.Geometry.Polyline polyline, double tolerance)
    {
        var segments = new List<Rhino.Geometry.Line>();
        var previous = polyline[0];
        foreach (var current in polyline.Skip(1))
        {
            segments.Add(new Rhino.Geometry.Line(previous, current));
            previous = current;
        }

        var segment = segments[0];
        // For a closed polyline, the last segment shares the start vertex with segment 0. Skipping
        // it stops that shared vertex from being reported as an intersection.
        var skip = polyline.IsClosed ? 1 : 0;
        // Starting at index 2 leaves out segment 1, which touches segment 0 at vertex 1.
        for (var index = 2; index < segments.Count - skip; index++)
        {
            var other = segments[index];
            if (LinesIntersectWithinTolerance(other, segment, tolerance))
                return true;
        }

        // Every later segment is compared only with segments at least two positions ahead. For
        // example, with 5 segments, segment 1 is checked against 3 and 4, and segment 2 against 4.
        // Pairs with segment 0 were already covered by the loop above.
        for (var index = 1; index < segments.Count; index++)
        {
            segment = segments[index];
            for (var otherIndex = index + 2; otherIndex < segments.Count; otherIndex++)
            {
                var other = segments[otherIndex];
                if (LinesIntersectWithinTolerance(other, segment, tolerance))
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// True only when the finite segments intersect and their closest points, taken from the
    /// returned parameters, are strictly closer than tolerance.
    /// </summary>
    private static bool LinesIntersectWithinTolerance(
        Rhino.Geometry.Line first,
        Rhino.Geometry.Line second,
        double tolerance)
    {
        if (Rhino.Geometry.Intersect.Intersection.LineLine(
            first,
            second,
            out var firstParameter,
            out var secondParameter,
            tolerance,
            true))
        {
            var firstPoint = first.PointAt(firstParameter);
            var secondPoint = second.PointAt(secondParameter);
            var distance = firstPoint.DistanceTo(secondPoint);
            if (distance < tolerance)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Collects, in polyline order, the points where each segment meets the plane. A vertex lying
    /// on the plane can be added once by each of its two adjacent segments.
    /// </summary>
    internal static List<Rhino.Geometry.Point3d> IntersectPolylineWithPlane(
        Rhino.Geometry.Polyline polyline,
        Rhino.Geometry.Plane plane,
        double tolerance)
    {
        var points = new List<Rhino.Geometry.Point3d>();
        for (var index = 1; index < polyline.Count; index++)
        {
            var start = polyline[index - 1];
            var end = polyline[index];
            var segment = new Rhino.Geometry.Line(
                start,
                end);
            // A segment whose two ends are both within tolerance of the plane lies in it and
            // contributes no points.
            var startProjection = plane.ClosestPoint(segment.From);
            if (startProjection.DistanceTo(segment.From) < tolerance)
            {
                var endProjection = plane.ClosestPoint(segment.To);
                if (endProjection.DistanceTo(segment.To) < tolerance)
                    continue;
            }

            // When LinePlane reports no intersection, such as for a segment parallel to the plane,
            // the segment is skipped.
            if (!Rhino.Geometry.Intersect.Intersection.LinePlane(
                segment,
                plane,
                out var parameter))
                continue;
            var point = segment.PointAt(parameter);
            // A parameter strictly between 0 and 1 is an interior crossing. A parameter outside
            // that range is kept only when the point is within tolerance of an endpoint, which
            // catches crossings that fall just past a vertex.
            if (parameter > 0 && parameter < 1)
                points.Add(point);
            else if (point.DistanceTo(segment.From) < tolerance ||
                     point.DistanceTo(segment.To) < tolerance)
                points.Add(point);
        }

        return points;
    }


    /// <summary>
    /// Tries progressively weaker ways to find the curve's plane: polyline handling, Rhino's own
    /// TryGetPlane, a chord-based plane for nearly straight curves, an arc fit, and finally a point
    /// fit whose flatness is checked against the bounding box. Returns Plane.Unset when no way
    /// succeeds.
    /// </summary>
    internal static Rhino.Geometry.Plane GetCurvePlane(
        Rhino.Geometry.Curve curve,
        double tolerance)
    {
        if (curve is Rhino.Geometry.PolylineCurve polylineCurve)
            return GetPolylineCurvePlane(polylineCurve, tolerance);
        var polyline = new Rhino.Geometry.Polyline();
        if (curve.TryGetPolyline(out polyline))
            return GetPolylinePlane(polyline, tolerance);
        var plane = Rhino.Geometry.Plane.Unset;
        if (curve.TryGetPlane(
            out plane,
            tolerance))
            return plane;
        // A nearly straight curve has no unique plane, so one is built through its start point
        // with the X axis along the chord.
        if (IsNearlyLinear(curve, tolerance))
        {
            var direction = curve.PointAtEnd - curve.PointAtStart;
            // The Y direction is the cross product Z × chord, which is horizontal. For a chord
            // (1,0,0) it gives (0,1,0), so the plane is parallel to world XY. A chord within 0.1°
            // of ±Z would make that product vanish, so XAxis is used instead.
            return new Rhino.Geometry.Plane(
                curve.PointAtStart,
                direction,
                direction.IsParallelTo(
                    Rhino.Geometry.Vector3d.ZAxis,
                    0.1 * Math.PI / 180) != 0
                    ? Rhino.Geometry.Vector3d.XAxis
                    : Rhino.Geometry.Vector3d.CrossProduct(
                        Rhino.Geometry.Vector3d.ZAxis,
                        direction));
        }

        var arc = Rhino.Geometry.Arc.Unset;
        if (TryFitArc(curve, tolerance, out arc))
            return arc.Plane;
        // Only a PolyCurve fills this list. Each segment adds its start point, and each curved
        // segment also adds its midpoint. A curved segment that fits no arc and has no valid plane
        // of its own, found by recursion, makes the whole result Unset.
        var points = new List<Rhino.Geometry.Point3d>();
        var polyCurve = curve as Rhino.Geometry.PolyCurve;
        if (polyCurve != null)
            for (var index = 0; index < polyCurve.SegmentCount; index++)
            {
                var segment = polyCurve.SegmentCurve(index);
                points.Add(segment.PointAtStart);
                if (!IsNearlyLinear(
                    segment,
                    tolerance))
                {
                    if (!TryFitArc(segment, tolerance, out arc))
                    {
                        var segmentPlane = GetCurvePlane(segment, tolerance);
                        if (!segmentPlane.IsValid)
                            return Rhino.Geometry.Plane.Unset;
                    }

                    points.Add(segment.PointAt(segment.Domain.Mid));
                }
            }

        // The plane written by FitPlaneToPoints is accepted only if it is valid and passes the
        // flatness check below. For a curve that is not a PolyCurve the point list is empty.
        Rhino.Geometry.Plane.FitPlaneToPoints(
            points,
            out plane);
        if (!plane.IsValid)
            return plane;
        // The bounding box is taken in the fitted plane's coordinates, so a Z below −tolerance at
        // Min or above tolerance at Max means the curve leaves the plane.
        var box = curve.GetBoundingBox(plane);
        var corner = box.Min;
        if (Math.Abs(corner.Z) > tolerance)
            return Rhino.Geometry.Plane.Unset;
        corner = box.Max;
        if (Math.Abs(corner.Z) > tolerance)
            return Rhino.Geometry.Plane.Unset;
        return plane;
    }

    internal static Rhino.Geometry.Plane GetPolylineCurvePlane(
        Rhino.Geometry.PolylineCurve polylineCurve,
        double tolerance)
    {
        // Rhino's TryGetPlane is tried first. Only if it fails is the curve converted to a
        // Polyline for the vertex-based search.
        if (((Rhino.Geometry.Curve)polylineCurve).TryGetPlane(
            out var plane,
            tolerance))
            return plane;
        var polyline = polylineCurve.ToPolyline();
        return GetPolylinePlane(polyline, tolerance);
    }

    internal static Rhino.Geometry.Plane GetPolylinePlane(
        Rhino.Geometry.Polyline polyline,
        double tolerance)
    {
        // The same tolerance serves both as the closing-gap check and as the planarity limit, so
        // this path always uses the strict search unless tolerance is negative.
        return FindPolylinePlane(
            polyline,
            tolerance,
            tolerance);
    }

    /// <summary>
    /// Finds a plane through the polyline's vertices. A negative planarityTolerance selects a
    /// search for the least total deviation. Otherwise the first candidate plane that holds every
    /// vertex within planarityTolerance is returned. For closed polylines, the plane is turned so
    /// that the outline runs counter-clockwise in its XY.
    /// </summary>
    internal static Rhino.Geometry.Plane FindPolylinePlane(
        Rhino.Geometry.Polyline polyline,
        double tolerance,
        double planarityTolerance)
    {
        // polyline[0] is read before the count check, so an empty polyline fails here rather than
        // returning Unset.
        var origin = polyline[0];
        if (polyline.Count < 3)
            return Rhino.Geometry.Plane.Unset;
        if (polyline.Count == 3)
            return new Rhino.Geometry.Plane(
                origin,
                polyline[1],
                polyline[2]);
        // Four points whose first and last coincide within tolerance form a closed triangle, which
        // is handled like the three-point case.
        if (polyline.Count == 4)
        {
            var first = polyline[0];
            if (first.DistanceTo(polyline[3]) < tolerance)
                return new Rhino.Geometry.Plane(
                    origin,
                    polyline[1],
                    polyline[2]);
        }

        var polylineCurve = new Rhino.Geometry.PolylineCurve(polyline);
        var planarPoints = new List<Rhino.Geometry.Point2d>();
        var angleTolerance = Math.PI / 180;
        // In this branch, candidates take their base at one vertex, their X axis toward the next
        // vertex, and their Y toward each vertex two or more places ahead. Each candidate's score
        // is the sum of |Z| over all vertices, and the lowest score wins.
        if (planarityTolerance < 0)
        {
            var bestDeviation = double.MaxValue;
            var bestPlane = Rhino.Geometry.Plane.Unset;
            for (var index = 0; index < polyline.Count - 1; index++)
            {
                var basePoint = polyline[index];
                // The wrap to index 1 or 0 would apply only at the last vertex, where the inner
                // loop has no other vertices to pair with.
                var firstDirection = polyline[index + 1 < polyline.Count
                    ? index + 1
                    : polyline.IsClosed
                        ? 1
                        : 0] - basePoint;
                for (var otherIndex = index + 2; otherIndex < polyline.Count; otherIndex++)
                {
                    var secondDirection = polyline[otherIndex] - basePoint;
                    // A direction pair within 1° of parallel (or antiparallel) would give an
                    // unstable or invalid plane, so it is skipped.
                    if (firstDirection.IsParallelTo(secondDirection, angleTolerance) != 0)
                        continue;
                    secondDirection.Unitize();
                    var candidate = new Rhino.Geometry.Plane(basePoint, firstDirection, secondDirection);
                    if (!candidate.IsValid)
                        continue;
                    var deviation = 0.0;
                    var candidatePoints = new List<Rhino.Geometry.Point2d>();
                    foreach (var vertex in polyline)
                    {
                        candidate.RemapToPlaneSpace(
                            vertex,
                            out var local);
                        candidatePoints.Add(new Rhino.Geometry.Point2d(local.X, local.Y));
                        deviation += Math.Abs(local.Z);
                    }

                    if (deviation >= bestDeviation)
                        continue;
                    bestDeviation = deviation;
                    planarPoints = candidatePoints;
                    bestPlane = candidate;
                }

                // The method returns after the first base vertex that yields any valid candidate,
                // so only candidates anchored at that vertex are compared.
                if (!bestPlane.IsValid)
                    continue;
                if (polyline.IsClosed)
                {
                    // A negative area means the vertices run clockwise in the candidate's XY.
                    // Flipping the Y axis reverses the plane normal and makes the order
                    // counter-clockwise.
                    var area = PolygonSignedArea(planarPoints);
                    if (area < 0)
                        bestPlane = new Rhino.Geometry.Plane(
                            bestPlane.Origin,
                            bestPlane.XAxis,
                            -bestPlane.YAxis);
                }

                return bestPlane;
            }

            return Rhino.Geometry.Plane.Unset;
        }

        for (var index = 0; index < polyline.Count; index++)
        {
            var basePoint = polyline[index];
            var firstDirection = polyline[index + 1 < polyline.Count
                ? index + 1
                : polyline.IsClosed
                    ? 1
                    : 0] - basePoint;
            for (var otherIndex = index + 2; otherIndex < polyline.Count; otherIndex++)
            {
                var secondDirection = polyline[otherIndex] - basePoint;
                if (firstDirection.IsParallelTo(secondDirection, angleTolerance) != 0)
                    continue;
                secondDirection.Unitize();
                var candidate = new Rhino.Geometry.Plane(basePoint, firstDirection, secondDirection);
                if (!candidate.IsValid)
                    continue;
                // The list is reused for each candidate. It is cleared when any vertex is farther
                // than planarityTolerance from the plane, so an empty list afterwards marks a
                // rejected candidate.
                planarPoints.Clear();
                foreach (var vertex in polyline)
                {
                    candidate.RemapToPlaneSpace(
                        vertex,
                        out var local);
                    if (Math.Abs(local.Z) > planarityTolerance)
                    {
                        planarPoints.Clear();
                        break;
                    }
                    planarPoints.Add(new Rhino.Geometry.Point2d(local.X, local.Y));
                }

                if (planarPoints.Count <= 0)
                    continue;
                if (polyline.IsClosed)
                {
                    var area = PolygonSignedArea(planarPoints);
                    if (area < 0)
                        candidate = new Rhino.Geometry.Plane(
                            candidate.Origin,
                            candidate.XAxis,
                            -candidate.YAxis);
                }

                return candidate;
            }
        }

        return Rhino.Geometry.Plane.Unset;
    }

    /// <summary>
    /// Shoelace formula over the points, pairing each point with the one before it and starting
    /// from the last. For a closed polyline, the repeated end point adds a zero term. Square
    /// (0,0),(1,0),(1,1),(0,1),(0,0) gives 1, and the reversed order gives −1. An empty list throws
    /// at Last().
    /// </summary>
    private static double PolygonSignedArea(List<Rhino.Geometry.Point2d> points)
    {
        double area = 0;
        var previous = points.Last();
        foreach (var current in points)
        {
            area += previous.X * current.Y - current.X * previous.Y;
            previous = current;
        }

        return area / 2;
    }

    /// <summary>
    /// Aligns a given polyline to a x-& y-axis orientation
    /// </summary>
    /// <param name="polyline">Polyline as a planar closed or open polyline</param>
    /// <param name="angleTolerance">
    /// If the angle between an edge and x-axis is below this value in
    /// radians, an alignment will be triggered
    /// </param>
    internal static Rhino.Geometry.Polyline AlignPolylineToAxes(
        Rhino.Geometry.Polyline polyline,
        double tolerance,
        double angleTolerance)
    {
        // The loop then rewrites the vertices of bem's result in place.
        var aligned = bem(
            polyline,
            tolerance);
        // The walk starts with the last vertex as previous, so the edge leading into vertex 0 is
        // the wrap-around edge. Each step snaps current, at index − 1. The last index is never
        // written, and previous/current hold the values from before snapping.
        var previous = aligned[aligned.Count - 1];
        var current = aligned[0];
        var edge = current - previous;
        var parameter = 0.0;
        for (var index = 1; index < aligned.Count; index++)
        {
            var next = aligned[index];
            // The incoming edge counts as horizontal when its end Y values agree within tolerance
            // and its direction is within angleTolerance of ±X.
            if (Math.Abs(current.Y - previous.Y) < tolerance
                && edge.IsParallelTo(
                    Rhino.Geometry.Vector3d.XAxis,
                    angleTolerance) != 0)
            {
                var nextEdge = next - current;
                if (nextEdge.IsParallelTo(
                    Rhino.Geometry.Vector3d.YAxis,
                    angleTolerance) != 0)
                {
                    // When the outgoing edge is near-vertical, current moves to where a
                    // Y-direction line through next meets the plane y = previous.Y. For example,
                    // previous (0,0,0), current (5,0.001,0) and next (5.002,3,0) give (5.002,0,0),
                    // an exact corner.
                    var snapPlane = new Rhino.Geometry.Plane(
                        previous,
                        Rhino.Geometry.Vector3d.XAxis,
                        Rhino.Geometry.Vector3d.ZAxis);
                    var snapLine = new Rhino.Geometry.Line(
                        next,
                        next + Rhino.Geometry.Vector3d.YAxis);
                    if (Rhino.Geometry
                        .Intersect.Intersection.LinePlane(
                            snapLine,
                            snapPlane,
                            out parameter))
                        aligned[index - 1] = snapLine.PointAt(parameter);
                }
                else
                {
                    // Otherwise only current's Y is replaced with previous.Y, which makes the
                    // incoming edge exactly horizontal.
                    aligned[index - 1] = new Rhino.Geometry.Point3d(
                        current.X,
                        previous.Y,
                        current.Z);
                }
            }
            else if (Math.Abs(current.X - previous.X) < tolerance
                     && edge.IsParallelTo(
                         Rhino.Geometry.Vector3d.YAxis,
                         angleTolerance) != 0)
            {
                var nextEdge = next - current;
                if (nextEdge.IsParallelTo(
                    Rhino.Geometry.Vector3d.XAxis,
                    angleTolerance) != 0)
                {
                    var snapPlane = new Rhino.Geometry.Plane(
                        previous,
                        Rhino.Geometry.Vector3d.YAxis,
                        Rhino.Geometry.Vector3d.ZAxis);
                    var snapLine = new Rhino.Geometry.Line(
                        next,
                        next + Rhino.Geometry.Vector3d.XAxis);
                    if (Rhino.Geometry
                        .Intersect.Intersection.LinePlane(
                            snapLine,
                            snapPlane,
                            out parameter))
                        aligned[index - 1] = snapLine.PointAt(parameter);
                }
                else
                {
                    aligned[index - 1] = new Rhino.Geometry.Point3d(
                        previous.X,
                        current.Y,
                        current.Z);
                }
            }

            previous = current;
            current = next;
            edge = current - previous;
        }

        return aligned;
    }

    /// <summary>
    /// Returns both endpoints plus evenly spaced interior points, with spacing close to length.
    /// </summary>
    internal static List<Rhino.Geometry.Point3d> DivideLineEvenly(
        Rhino.Geometry.Line line,
        double length)
    {
        var ratio = line.Length / length;
        // Adding 0.25 before rounding favours one more piece. For a 10-unit line with length 4,
        // the ratio is 2.5, which becomes 2.75 and rounds to 3 pieces of about 3.33 units, giving
        // 4 points. A ratio below 0.25 gives 0 and only the two ends.
        var count = (int)Math.Round(ratio + 0.25, 0);
        var points = new List<Rhino.Geometry.Point3d>();
        var target = points;
        var start = line.From;
        target.Add(start);
        var direction = line.To - line.From;
        for (var step = 1; step < count; step++)
            points.Add(line.From + direction * step / count);
        points.Add(line.To);
        return points;
    }

    /// <summary>
    /// Places points along the curve about length apart, keeping the pattern symmetric about the
    /// curve's middle by length.
    /// </summary>
    internal static List<Rhino.Geometry.Point3d> DividePointsAlongCurve(
        Rhino.Geometry.Curve curve,
        double length)
    {
        // Fewer than 2 pieces returns just the ends. Exactly 2 adds the point at half the curve's
        // length.
        var count = (int)Math.Round(curve.GetLength() / length);
        if (count < 2)
            return new List<Rhino.Geometry.Point3d>
            {
                curve.PointAtStart,
                curve.PointAtEnd
            };
        var middle = curve.PointAtNormalizedLength(0.5);
        if (count == 2)
            return new List<Rhino.Geometry.Point3d>
            {
                curve.PointAtStart,
                middle,
                curve.PointAtEnd
            };
        // With ends excluded, DivideByCount(2) gives the single parameter at half the curve's
        // length, which is where the curve is split into two halves.
        var midParameter = curve.DivideByCount(
            2,
            false)[0];
        var firstHalf = curve.Trim(
            curve.Domain.Min,
            midParameter);
        var secondHalf = curve.Trim(
            midParameter,
            curve.Domain.Max);
        var points = new List<Rhino.Geometry.Point3d>();
        double[] parameters;
        // For an even count, the first half is divided starting from the middle (reverse set), so
        // the middle itself becomes a point and any shorter leftover piece sits at the curve's
        // ends. Skip(1) drops the second half's first point, which repeats the middle.
        if (count % 2 == 0)
        {
            parameters = firstHalf.DivideByLength(
                length,
                true,
                true);
            points.AddRange(parameters.Select(firstHalf.PointAt));
            parameters = secondHalf.DivideByLength(
                length,
                true);
            points.AddRange(
                parameters.Skip(1)
                    .Select(secondHalf.PointAt));
            return points;
        }

        // For an odd count, each half is divided at length / 2 with the ends excluded, and every
        // second point is kept. In the second half, points at even indices lie at odd multiples of
        // length / 2 from the middle, so the middle falls inside a piece.
        var halfParameters = firstHalf.DivideByLength(
            length / 2,
            false,
            true);
        points.Add(curve.PointAtStart);
        for (var index = 1; index < halfParameters.Length; index += 2)
            points.Add(firstHalf.PointAt(halfParameters[index]));
        halfParameters = secondHalf.DivideByLength(
            length / 2,
            false);
        for (var index = 0; index < halfParameters.Length; index += 2)
            points.Add(secondHalf.PointAt(halfParameters[index]));
        points.Add(curve.PointAtEnd);
        return points;
    }

    /// <summary>
    /// Resolves two lines that overlap or cross so that they meet at one shared point, returning
    /// the adjusted pair. Returns (Unset, second) when first lies entirely on second, and the
    /// inputs unchanged when nothing applies.
    /// </summary>
    private static Tuple<Rhino.Geometry.Line, Rhino.Geometry.Line> SplitOverlappingLines(
        Rhino.Geometry.Line first,
        Rhino.Geometry.Line second,
        double tolerance)
    {
        var firstFrom = first.From;
        var startProjection = second.ClosestPoint(firstFrom, true);
        var firstTo = first.To;
        var endProjection = second.ClosestPoint(firstTo, true);
        // When both ends of first project onto the same point of second, for example because first
        // is perpendicular to it, nothing is changed.
        if (startProjection.DistanceTo(endProjection) < tolerance)
            return new Tuple<Rhino.Geometry.Line, Rhino.Geometry.Line>(
                first,
                second);
        // When first starts on second, the shared span runs from first.From to the nearer end of
        // second and is split at its midpoint. For example, second 0..10 and first 8..15 on the X
        // axis give a middle of 9, so first becomes 9..15 and second becomes 0..9.
        if (startProjection.DistanceTo(firstFrom) < tolerance)
        {
            if (endProjection.DistanceTo(firstTo) < tolerance)
                return new Tuple<Rhino.Geometry.Line, Rhino.Geometry.Line>(
                    Rhino.Geometry.Line.Unset,
                    second);
            if (firstTo.DistanceTo(second.To) < firstTo.DistanceTo(second.From))
            {
                var middle = (second.To + firstFrom) / 2;
                return new Tuple<Rhino.Geometry.Line, Rhino.Geometry.Line>(
                    new Rhino.Geometry.Line(
                        middle,
                        firstTo),
                    new Rhino.Geometry.Line(
                        second.From,
                        middle));
            }
            else
            {
                var middle = (second.From + firstFrom) / 2;
                return new Tuple<Rhino.Geometry.Line, Rhino.Geometry.Line>(
                    new Rhino.Geometry.Line(
                        middle,
                        firstTo),
                    new Rhino.Geometry.Line(
                        middle,
                        second.To));
            }
        }

        // The same midpoint split applies when only first.To lies on second, using first.To as one
        // end of the shared span.
        if (endProjection.DistanceTo(firstTo) < tolerance)
        {
            if (firstFrom.DistanceTo(second.To) < firstFrom.DistanceTo(second.From))
            {
                var middle = (first.To + second.To) / 2;
                return new Tuple<Rhino.Geometry.Line, Rhino.Geometry.Line>(
                    new Rhino.Geometry.Line(
                        firstFrom,
                        middle),
                    new Rhino.Geometry.Line(
                        second.From,
                        middle));
            }
            else
            {
                var middle = (first.To + second.From) / 2;
                return new Tuple<Rhino.Geometry.Line, Rhino.Geometry.Line>(
                    new Rhino.Geometry.Line(
                        firstFrom,
                        middle),
                    new Rhino.Geometry.Line(
                        middle,
                        second.To));
            }
        }

        var firstParameter = 0.0;
        var secondParameter = 0.0;
        // For lines that merely cross, each one is cut at the intersection and keeps the end
        // farther from it.
        if (Rhino.Geometry.Intersect.Intersection.LineLine(
            first,
            second,
            out firstParameter,
            out secondParameter,
            tolerance,
            true))
        {
            var intersection = first.PointAt(firstParameter);
            if (intersection.DistanceTo(first
                .To) < intersection.DistanceTo(firstFrom))
            {
                if (intersection.DistanceTo(second.To) <
                    intersection.DistanceTo(second.From))
                    return new Tuple<Rhino.Geometry.Line,
                        Rhino.Geometry.Line>(
                        new Rhino.Geometry.Line(
                            firstFrom,
                            intersection),
                        new Rhino.Geometry.Line(
                            second.From,
                            intersection));
                return new Tuple<Rhino.Geometry.Line, Rhino.Geometry
                    .Line>(
                    new Rhino.Geometry.Line(
                        firstFrom,
                        intersection),
                    new Rhino.Geometry.Line(
                        intersection,
                        second.To));
            }
            else
            {
                if (intersection.DistanceTo(second.To) <
                    intersection.DistanceTo(second.From))
                    return new Tuple<Rhino.Geometry.Line,
                        Rhino.Geometry.Line>(
                        new Rhino.Geometry.Line(
                            intersection,
                            firstTo),
                        new Rhino.Geometry.Line(
                            second.From,
                            intersection));
                return new Tuple<Rhino.Geometry.Line, Rhino.Geometry
                    .Line>(
                    new Rhino.Geometry.Line(
                        intersection,
                        firstTo),
                    new Rhino.Geometry.Line(
                        intersection,
                        second.To));
            }
        }

        return new Tuple<Rhino.Geometry.Line, Rhino.Geometry.Line>(
            first,
            second);
    }
}
