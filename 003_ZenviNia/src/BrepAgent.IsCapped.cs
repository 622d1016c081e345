/*
 * Simplifies and converts curve geometry with RhinoCommon. It builds fillet arcs between two
 * segments, trims a pair of curves to where they meet, and refits curves by resampling or by
 * Rhino's Fit. It also merges runs of tangent arc segments in a poly curve, splits a curve
 * recursively into arcs, and turns polylines into lines, arcs, interpolated curves or pieces split
 * by turning angle. All methods are static and share no state, and each caller passes in its own
 * tolerances. PolylineToCurve hands off to FitTangentCurve, which relies on RefitAndVerifyCurve
 * and TryFitArc; BlendPolyCurveArcs also relies on TryFitArc.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using ZenviNia.Geometry;

internal static partial class CurveApproximation
{
    /// <summary>
    /// Builds an arc of the given radius tangent to start→corner and corner→end, with Z forced to
    /// 0. Each segment is offset by the radius toward the inside of the turn, the offset lines meet
    /// at the center, and the tangent points are the center minus each offset. Example: start
    /// (0,0), corner (10,0), end (10,10), radius 2 gives offsets (0,2) and (-2,0), center (8,2),
    /// and tangent points (8,0) and (10,2).
    /// </summary>
    internal static Arc CreateFilletArc(Point2d start, Point2d corner, Point2d end, double radius)
    {
        Vector3d firstDirection = new Vector3d(corner.X - start.X, corner.Y - start.Y, 0);
        Vector3d secondDirection = new Vector3d(end.X - corner.X, end.Y - corner.Y, 0);
        firstDirection.Unitize();
        secondDirection.Unitize();
        Vector3d normal = Vector3d.CrossProduct(firstDirection, secondDirection);
        // normal × direction gives the perpendicular on the side the path turns toward, for left
        // and right turns alike, because the sign of the normal flips with the turn.
        Vector3d firstOffset = Vector3d.CrossProduct(normal, firstDirection);
        Vector3d secondOffset = Vector3d.CrossProduct(normal, secondDirection);
        firstOffset.Unitize();
        secondOffset.Unitize();
        firstOffset *= radius;
        secondOffset *= radius;
        Line firstLine = new Line(new Point3d(start.X + firstOffset.X, start.Y + firstOffset.Y, 0), firstDirection);
        Line secondLine = new Line(new Point3d(corner.X + secondOffset.X, corner.Y + secondOffset.Y, 0), secondDirection);
        double firstParameter = 0, secondParameter = 0;
        // The parameters are measured on infinite lines, so the center can lie beyond either
        // segment's ends.
        Intersection.LineLine(firstLine, secondLine, out firstParameter, out secondParameter);
        Point3d center = firstLine.PointAt(firstParameter);
        Point3d firstTangentPoint = new Point3d(center.X - firstOffset.X, center.Y - firstOffset.Y, 0);
        Point3d secondTangentPoint = new Point3d(center.X - secondOffset.X, center.Y - secondOffset.Y, 0);
        Vector3d xAxis = firstTangentPoint - center;
        Vector3d yAxis = secondTangentPoint - center;
        // The plane's X axis points at the first tangent point, so the arc starts there and sweeps
        // toward the second one.
        Plane plane = new Plane(center, xAxis, yAxis);
        double angle = BasicOpenNurbs.calcAngleBetweenVectors(yAxis, xAxis);
        return new Arc(new Circle(plane, radius), angle);
    }

    /// <summary>
    /// Extends the end of the first curve and the start of the second, then intersects them. If
    /// they do not meet, both are extended once more by the same amount and intersected again. On
    /// success, the first curve is kept up to the meeting point and the second from it. On failure
    /// the refs may already hold the extended curves, or null.
    /// </summary>
    private static bool TrimCurvesToIntersection(ref Curve first, ref Curve second, double tolerance, double extension)
    {
        first = first.Extend(CurveEnd.End, extension, CurveExtensionStyle.Smooth);
        second = second.Extend(CurveEnd.Start, extension, CurveExtensionStyle.Smooth);
        if (first == null || second == null)
            return false;
        CurveIntersections intersections = Intersection.CurveCurve(first, second, tolerance, tolerance);
        if (intersections == null || intersections.Count == 0)
        {
            first = first.Extend(CurveEnd.End, extension, CurveExtensionStyle.Smooth);
            second = second.Extend(CurveEnd.Start, extension, CurveExtensionStyle.Smooth);
            if (first == null || second == null)
                return false;
            intersections = Intersection.CurveCurve(first, second, tolerance, tolerance);
        }
        if (intersections == null || intersections.Count == 0)
            return false;
        // Takes the hit closest to the start of the first curve when the curves cross more than
        // once.
        IntersectionEvent intersection = intersections.OrderBy(x => x.ParameterA).First();
        first = first.Trim(first.Domain.Min, intersection.ParameterA);
        second = second.Trim(intersection.ParameterB, second.Domain.Max);
        return true;
    }

    internal static Curve RefitCurve(Curve curve, int maxDivisions, double tolerance)
    {
        return RefitCurveBySampling(curve, maxDivisions, tolerance, Vector3d.Unset, Vector3d.Unset);
    }

    /// <summary>
    /// Tries 2, 4, 8, … divisions up to maxDivisions. Each pass interpolates a degree-3 curve
    /// through the start, the divisions-1 interior points and the end, and accepts it once its
    /// length is within tolerance of the original's. With maxDivisions 16 it tries 2, 4, 8 and 16.
    /// If no pass is accepted, or maxDivisions is below 2, the input is returned.
    /// </summary>
    internal static Curve RefitCurveBySampling(Curve curve, int maxDivisions, double tolerance, Vector3d startTangent, Vector3d endTangent)
    {
        double length = curve.GetLength();
        for (int divisions = 2; divisions <= maxDivisions; divisions *= 2)
        {
            List<Point3d> points = new List<Point3d>();
            points.Add(curve.PointAtStart);
            double[] parameters = curve.DivideByCount(divisions, false);
            foreach (double t in parameters)
                points.Add(curve.PointAt(t));
            points.Add(curve.PointAtEnd);
            // Tangents are applied only when startTangent is set; endTangent is then passed
            // through as given.
            Curve test = startTangent.IsValid ? Curve.CreateInterpolatedCurve(points, 3, CurveKnotStyle.Uniform, startTangent, endTangent) : Curve.CreateInterpolatedCurve(points, 3);
            double testLength = test.GetLength();
            if (Math.Abs(testLength - length) < tolerance)
                return test;
        }
        return curve;
    }

    /// <summary>
    /// Walks the exploded segments of the simplified curve with a running start point, so every
    /// appended piece begins where the previous one ended. A segment that fits an arc starts a run.
    /// Following segments that also fit arcs and leave in the same direction are absorbed while one
    /// three-point arc still stays within tolerance of the run. The final segment is handled after
    /// the loop.
    /// </summary>
    internal static PolyCurve BlendPolyCurveArcs(PolyCurve polyCurve, double tolerance, double angleTolerance)
    {
        PolyCurve result = new PolyCurve();
        PolyCurve simplified = SimplifyPolyCurve(polyCurve, false, false, tolerance, angleTolerance);
        Curve[] segments = simplified.Explode();
        int index = 0;
        // The running start point is taken from the input start, so for a closed poly curve the
        // first segment begins at the seam point.
        Point3d start = polyCurve.PointAtStart;
        for (; index < segments.Length - 1; index++)
        {
            Curve segment = segments[index];
            // Segments shorter than tolerance are dropped. The running start does not move, so the
            // next kept segment is stretched back to cover the gap.
            if (segment.GetLength() < tolerance)
                continue;
            Arc arc = Arc.Unset;
            ArcCurve merged = null;
            if (TryFitArc(segment, tolerance, out arc))
            {
                // The arc is rebuilt from the running start so it joins the output already
                // appended.
                arc = new Arc(start, arc.MidPoint, arc.EndPoint);
                Arc previous = arc;
                PolyCurve combined = new PolyCurve();
                combined.Append(arc);
                int next = index + 1;
                while (TryFitArc(segments[next], tolerance, out arc))
                {
                    Vector3d tangent = arc.TangentAt(0);
                    // IsParallelTo returns 1 only for the same direction, so reversing (-1) or
                    // turning (0) tangents end the run.
                    if (tangent.IsParallelTo(previous.TangentAt(previous.EndAngle), angleTolerance) != 1)
                        break;
                    combined.Append(arc);
                    // Candidate single arc through the run start, the combined curve's domain
                    // midpoint and its end.
                    ArcCurve candidate = new ArcCurve(new Arc(start, combined.PointAt(combined.Domain.Mid), combined.PointAtEnd));
                    double deviation = findPointDistance(candidate, combined, tolerance);
                    // Written as a negated less-than, so a NaN deviation also stops the run.
                    if (!(deviation < tolerance))
                        break;
                    merged = candidate;
                    if (++next >= segments.Length)
                        break;
                    previous = arc;
                }
                if (merged != null)
                {
                    result.Append(merged);
                    // The loop's increment moves index to next, the first segment not absorbed. If
                    // the run reached the last segment, index becomes segments.Length and the tail
                    // append below is skipped.
                    index = next - 1;
                    start = merged.PointAtEnd;
                    continue;
                }
            }
            // Moving the start point closes any gap left by dropped or merged segments.
            segment.SetStartPoint(start);
            result.Append(segment);
            start = segment.PointAtEnd;
        }
        // The loop stops one short of the end, so the last segment is appended here unless an arc
        // run already used it.
        if (index < segments.Length)
        {
            Curve last = segments[index];
            last.SetStartPoint(start);
            result.Append(last);
        }
        return result;
    }

    /// <summary>
    /// Treats infliction as a radius threshold. The curve is returned unchanged for NaN, MaxValue
    /// or a value below tolerance, and a three-point arc is returned when its radius is below
    /// infliction. Otherwise it tries one arc through a point derived from a sphere of radius
    /// infliction at the curve start. If that arc is not within tolerance, the curve is halved at
    /// its domain midpoint and each half is processed again.
    /// </summary>
    private static PolyCurve SplitCurveIntoArcs(Curve curve, double tolerance, double infliction)
    {
        PolyCurve newCurve = new PolyCurve();

        if (double.IsNaN(infliction) || infliction < tolerance || infliction == double.MaxValue)
        {
            newCurve.Append(curve);
            return newCurve;
        }

        Point3d midPoint = curve.PointAt(curve.Domain.Mid);
        Point3d pStarts = Point3d.Unset;// intersecting points between the line segment points/midpt and the sphere
        Point3d pEnds = Point3d.Unset;
        Arc arc = new Arc(curve.PointAtStart, midPoint, curve.PointAtEnd);

        if (arc.Radius < infliction)
        {
            newCurve.Append(arc);
            return newCurve;
        }
        Sphere sphere = new Sphere(curve.PointAtStart, infliction);

        Line testLine = new Line(arc.Center, midPoint);
        LineSphereIntersection lsI = Intersection.LineSphere(testLine, sphere, out pStarts, out pEnds);

        //if there is no intersection, the distance target is too big, return input
        if (lsI == LineSphereIntersection.None)
        {
            newCurve.Append(curve);
            return newCurve;
        }

        //if there is two intersections, check which point corrosponds to the closer distance, and use that as the point
        if (lsI == LineSphereIntersection.Multiple)
            pStarts = pStarts.DistanceTo(arc.Center) < pEnds.DistanceTo(arc.Center) ? pStarts : pEnds;

        var lineDirection = testLine.To - testLine.From;
        lineDirection.Unitize();
        // The kept crossing is pushed a further infliction along the center-to-midpoint direction
        // to give the arc's middle point.
        Point3d pA = pStarts + lineDirection * infliction;

        Arc A1 = new Arc(curve.PointAtStart, pA, curve.PointAtEnd);

        ArcCurve AC1 = new ArcCurve(A1);
        double distance = findPointDistance(curve, AC1, tolerance);

        if (distance < tolerance)
        {
            newCurve.Append(A1);
            return newCurve;
        }

        // The left half is appended before the right half so segments stay in curve order.
        PolyCurve leftHalf = SplitCurveIntoArcs(curve.Trim(curve.Domain.Min, curve.Domain.Mid), tolerance, infliction);
        for (int i = 0; i < leftHalf.SegmentCount; i++)
            newCurve.Append(leftHalf.SegmentCurve(i));

        PolyCurve rightHalf = SplitCurveIntoArcs(curve.Trim(curve.Domain.Mid, curve.Domain.Max), tolerance, infliction);

        for (int i = 0; i < rightHalf.SegmentCount; i++)
            newCurve.Append(rightHalf.SegmentCurve(i));

        return newCurve;
    }

    /// <summary>
    /// Fits with the curve's own degree and rejects the result if it is null or invalid, or if its
    /// length ratio to the input is off by more than 1%. Example: an input of length 100 and a fit
    /// of 101.5 give |100/101.5 − 1| ≈ 0.0148, which is rejected.
    /// </summary>
    private static Curve RefitAndVerifyCurve(Curve curve, double tolerance, double fitTolerance)
    {
        double length = curve.GetLength();
        Curve test = curve.Fit(curve.Degree, tolerance, fitTolerance);
        if (test == null || !test.IsValid)
            return null;
        double d = test.GetLength();
        if (Math.Abs((length / d) - 1) > 0.01)
            return null;
        return test;
    }

    /// <summary>
    /// Attempts to convert the input polyline to the most simple curve without changing deviation
    /// </summary>
    /// <param name="polyline"></param>
    /// <param name="tol">tolerance to use when creating arc/line</param>
    /// <param name="curveToPolyline">curve to polyline tolerance</param>
    /// <param name="polylineAngleTol">angle tolerance used when fitting</param>
    /// <returns></returns>
    internal static Curve PolylineToCurve(Polyline polyline, double tol, double curveToPolyline, double polylineAngleTol)
    {
        return FitTangentCurve(new TangentedPolyline(polyline), tol, curveToPolyline, polylineAngleTol);
    }

    /// <summary>
    /// Attempts to convert the input polyline to the most simple curve without changing deviation
    /// </summary>
    /// <param name="curveStruct"></param>
    /// <param name="tol">tolerance to use when creating arc/line</param>
    /// <param name="curveToPolyline">curve to polyline tolerance</param>
    /// <param name="polylineAngleTol">angle tolerance used when fitting</param>
    /// <returns></returns>
    internal static Curve FitTangentCurve(TangentedPolyline curveStruct, double tol, double curveToPolyline, double polylineAngleTol)
    {

        Polyline polyline = curveStruct.crv;
        // A two-point polyline becomes a line when each end tangent is unset or points the same
        // way as the line.
        if (polyline.Count() == 2)
        {
            Line line = new Line(polyline[0], polyline[1]);
            if ((!curveStruct.startTangent.IsValid || curveStruct.startTangent.IsParallelTo(line.UnitTangent) == 1)
                && (!curveStruct.endTangent.IsValid || curveStruct.endTangent.IsParallelTo(line.UnitTangent) == 1))
                return new LineCurve(line);
        }

        CurveKnotStyle style = CurveKnotStyle.Chord;
        Curve test = Curve.CreateInterpolatedCurve(polyline, 3, style, curveStruct.startTangent, curveStruct.endTangent);

        // Keeps the first interpolation, because test is reassigned later and every sampling pass
        // below starts from it.
        Curve copy = test;

        Curve fitCurve = RefitAndVerifyCurve(test, curveToPolyline, polylineAngleTol);

        if (fitCurve != null)
            test = fitCurve;

        else
        {
            double tolerence = curveToPolyline / 2;
            // Ten passes, with i = 512, 256, … 1, from coarse to fine. The first candidate whose
            // interpolation passes the vertex check ends the loop. If none passes, test holds the
            // last candidate built.
            for (int i = 512; i > 0; i /= 2)
            {
                Polyline simpilier = null;
                if (i == 1)
                    simpilier = SampleCurveToPolyline(copy, curveToPolyline, curveToPolyline, polylineAngleTol * 2);
                else
                    simpilier = SampleCurveToPolyline(copy, i * curveToPolyline, curveToPolyline, polylineAngleTol * 5);
                if (simpilier == null)
                    continue;
                test = Curve.CreateInterpolatedCurve(simpilier, 3, style);
                bool failedChecking = false;
                // Every vertex after the first must lie within half of curveToPolyline of the
                // candidate.
                foreach (Point3d p in polyline.Skip(1))
                {
                    test.ClosestPoint(p, out double t);
                    Point3d Pt = test.PointAt(t);
                    double distance = Pt.DistanceTo(p);
                    if (distance > tolerence)
                    {
                        failedChecking = true;
                        break;
                    }
                }
                if (!failedChecking)
                    break;
            }
            fitCurve = RefitAndVerifyCurve(test, tolerence, polylineAngleTol);
            if (fitCurve != null)
                test = fitCurve;
        }

        // Checks the simplest shape first: a line, then an arc, then the free curve.
        if (IsNearlyLinear(test, tol))
            return new LineCurve(test.PointAtStart, test.PointAtEnd);

        Arc arc = Arc.Unset;
        if (TryFitArc(test, tol, out arc))
            return new ArcCurve(arc);

        return test;
    }

    /// <summary>
    /// Splits the polyline where the direction changes by more than the angle and joins the parts
    /// </summary>
    /// <param name="polyline"></param>
    /// <param name="angle">maximum angle between consecutive segments within one part</param>
    /// <returns></returns>
    internal static Curve ConvertPolylineByAngle(Polyline polyline, double angle)
    {
        // Collects points into runs and closes a run when a segment turns from the previous
        // segment by more than angle. The comparison is with the immediately previous segment, not
        // the run's first one. A closed run of two points becomes a line and a longer one a
        // degree-3 curve, and the next run starts at the shared vertex. Example:
        // (0,0),(1,0),(2,0),(2,1) gives a curve through the first three points and a line from
        // (2,0) to (2,1). At least two points are needed.
        List<Curve> crvs = new List<Curve>();
        Vector3d dirFirst = polyline[1] - polyline[0];
        List<Point3d> pts = new List<Point3d>();
        pts.Add(polyline[0]);
        pts.Add(polyline[1]);
        Point3d prev = polyline[1];
        for (int i = 2; i < polyline.Count; i++)
        {
            Point3d current = polyline[i];
            Vector3d dir = current - prev;
            double angleBetween = BasicOpenNurbs.calcAngleBetweenVectors(dirFirst, dir);
            if (Math.Abs(angleBetween) > angle)
            {
                if (pts.Count == 2)
                    crvs.Add(new LineCurve(pts[0], pts[1]));
                else
                    crvs.Add(Curve.CreateInterpolatedCurve(pts, 3));
                pts.Clear();
                pts.Add(prev);
            }
            pts.Add(current);
            dirFirst = dir;
            prev = current;
        }
        if (pts.Count == 2)
            crvs.Add(new LineCurve(pts[0], pts[1]));
        else if (pts.Count > 2)
            crvs.Add(Curve.CreateInterpolatedCurve(pts, 3));
        // A single run is returned bare rather than wrapped in a PolyCurve.
        if (crvs.Count == 1)
            return crvs[0];
        PolyCurve pc = new PolyCurve();
        foreach (Curve c in crvs)
            pc.Append(c);
        return pc;
    }

    /// <summary>
    /// Returns false when the closest point is farther than tol. When the nearest vertex is also
    /// farther than tol, the closest parameter is returned as is. Otherwise the point sits near a
    /// vertex, and the method looks for a segment whose interior projection lies within tol of the
    /// point and more than tol from both segment ends. If none exists it returns false, and
    /// parameter keeps the closest-parameter value.
    /// </summary>
    internal static bool TryGetParameterNearPoint(Polyline polyline, Point3d point, double tol, out double parameter)
    {
        parameter = polyline.ClosestParameter(point);
        double distance = point.DistanceTo(polyline.PointAt(parameter));
        if (distance > tol)
            return false;
        Point3d pt = polyline[polyline.ClosestIndex(point)];
        if (pt.DistanceTo(point) > tol)
            return true;
        for (int i = 1; i < polyline.Count; i++)
        {
            Line l = new Line(polyline[i - 1], polyline[i]);
            double p = l.ClosestParameter(point);
            if (p <= 0 || p >= 1)
                continue;
            Point3d closest = l.PointAt(p);
            if (closest.DistanceTo(point) >= tol)
                continue;
            if (l.From.DistanceTo(closest) > tol && l.To.DistanceTo(closest) > tol)
            {
                // Polyline parameters are the segment index plus the fraction along it: i = 3 and
                // p = 0.25 give 2.25.
                parameter = i - 1 + p;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// returns an Arc if all points in polyline are within tol of the arc, else returns Unset Arc
    /// </summary>
    /// <param name="polyline">input Polyline</param>
    /// <param name="tol">maximum tol between</param>
    /// <returns>Unset Arc if polyline is not an arc close enough to tolerance, else an Arc</returns>
    internal static Arc FitArcToPoints(Polyline polyline, double tol)
    {
        // Fewer than three points, or points not planar within tol, give Unset.
        if (polyline.Count < 3)
            return Arc.Unset;

        Plane plane = Plane.Unset;
        if (!new PolylineCurve(polyline).TryGetPlane(out plane, tol))
            return Arc.Unset;

        // A closed polyline is tested as a full circle. The first point is skipped because it
        // repeats the last. Example: (5,0),(0,5),(-5,0),(0,-5),(5,0) has mean (0,0) and average
        // distance 5, giving a circle of radius 5.
        if (polyline.First.DistanceTo(polyline.Last) < tol)
        {
            double sumX = 0, sumY = 0, sumZ = 0;
            for (int i = 1; i < polyline.Count; i++)
            {
                sumX += polyline[i].X;
                sumY += polyline[i].Y;
                sumZ += polyline[i].Z;
            }
            Point3d mean = new Point3d(sumX / (polyline.Count - 1), sumY / (polyline.Count - 1), sumZ / (polyline.Count - 1));
            double sumDist = 0;
            for (int i = 1; i < polyline.Count; i++)
                sumDist += polyline[i].DistanceTo(mean);
            double averageRadius = sumDist / (polyline.Count - 1);
            for (int i = 1; i < polyline.Count; i++)
            {
                double distance = polyline[i].DistanceTo(mean);
                if (Math.Abs(distance - averageRadius) > tol)
                    return Arc.Unset;
            }
            return new Arc(new Plane(mean, plane.Normal), averageRadius, 2 * Math.PI);
        }
        // For an open polyline the arc passes through the first, middle (Count/2) and last
        // vertices, so only interior vertices need the tolerance check.
        Arc arc = new Arc(polyline.First, polyline[polyline.Count / 2], polyline.Last);
        for (int i = 1; i < polyline.Count - 1; i++)
        {
            if (arc.ClosestPoint(polyline[i]).DistanceTo(polyline[i]) > tol)
                return Arc.Unset;
        }
        return arc;
    }

    internal static bool TryFitArc(Curve curve, double tol, out Arc a)
    {
        // Uses tol for both distance arguments and a fixed angle tolerance of one degree.
        return isValidArc(curve, tol, tol, RhinoMath.ToRadians(1), out a);
    }
}
