/*
 * Converts Rhino curves into simpler geometry (lines, arcs, polylines or one interpolated curve)
 * that stays within a precision prec. ConvertCurve and ConvertCurveWithRadius both call
 * ConvertCurveCore. It tries a chord line first, then a polyline when asked, then one fitted arc,
 * and otherwise rebuilds the curve piece by piece. AppendCurveSegments does that rebuild
 * recursively, splitting at kinks and parameter midpoints, and AppendArcSegments splits arcs whose
 * radius exceeds maxRadius; a NaN maxRadius means no limit. TryBuildPolyline and
 * SampleCurveToPolyline build on that path, while SimplifySegments, InterpolateThroughSegments and
 * JoinAndCloseSegments rework the segments of an existing PolyCurve.
 */
using ZenviNia;
using Rhino.Display;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

internal static partial class CurveApproximation
{
    internal static Polyline ArcToPolyline(Arc arc, int minSegments, double maxLength)
    {
        // Arcs shorter than maxLength are not converted, and the result is null.
        if (arc.Length < maxLength)
            return null;
        Interval dom = arc.AngleDomain;
        // Step angle whose chord lies maxLength from the arc, from the sagitta h = r(1 -
        // cos(θ/2)), signed to follow the angle domain's direction. Example: radius 10 and
        // maxLength 0.1 give 2·acos(0.99) ≈ 0.283 rad.
        double delta = 2 * Math.Acos(1 - maxLength / arc.Radius) * (dom.Max > dom.Min ? 1 : -1);
        double start = dom.Min;
        // One is added before truncating, and the count is never below minSegments; a quarter arc
        // of 1.571 rad with the 0.283 step gives (int)6.55 = 6.
        int segments = Math.Max((int)(1 + arc.Angle / delta), minSegments);
        if (arc.IsCircle)
        {
            // Full circles get at least 8 segments and an even step over the whole turn.
            segments = Math.Max(segments, Math.Max(minSegments, 8));
            delta = ggBasic.TWOPI / segments;
        }
        else
        {
            // With two segments the arc's midpoint is the only interior point, so the three points
            // are taken directly.
            if (segments == 2)
            {
                Polyline plout2 = new Polyline();
                plout2.Add(arc.StartPoint);
                plout2.Add(arc.MidPoint);
                plout2.Add(arc.EndPoint);
                return plout2;
            }
            Interval ar = arc.AngleDomain;
            // The step is recomputed so the segments split the angle domain evenly, e.g. 1.571 / 6
            // ≈ 0.262 rad.
            delta = ar.Length / segments;
        }
        Polyline res = new Polyline();
        // The exact start and end points are added outside the loop, so rounding in the stepped
        // angles never moves the ends; the loop adds only the segments - 1 interior points.
        res.Add(arc.StartPoint);
        for (int i = 1; i < segments; i++)
            res.Add(arc.PointAt(start + i * delta));
        res.Add(arc.EndPoint);
        return res;
    }

    /// <summary>
    /// Rebuilds each segment as a line, a three-point arc or a copy, and starts every piece at the
    /// previous piece's end so the pieces stay one connected chain.
    /// </summary>
    internal static PolyCurve SimplifySegments(PolyCurve c, double prec, double offset)
    {
        PolyCurve pc = new PolyCurve();
        Point3d prev = c.PointAtStart;
        for (int i = 0; i < c.SegmentCount; i++)
        {
            Arc ar = Arc.Unset;
            Curve cc = c.SegmentCurve(i);
            // Tests run in order: nearly straight, then arc fit, then the copy; the arc passes
            // through the original segment's domain midpoint and end.
            if (IsNearlyLinear(cc, prec))
                pc.Append(new Line(prev, cc.PointAtEnd));
            else if (TryFitArc(cc, prec, out ar))
                pc.Append(new Arc(prev, cc.PointAt(cc.Domain.Mid), cc.PointAtEnd));
            else
            {
                Curve cd = cc.DuplicateCurve();
                cd.SetStartPoint(prev);
                pc.Append(cd);
            }
            prev = cc.PointAtEnd;
        }
        return pc;
    }

    /// <summary>
    /// Fits one cubic curve through points sampled on all segments and refines each segment's
    /// sampling until check points between the samples lie within half of prec. Returns null if
    /// interpolation fails or if six attempts don't pass the check.
    /// </summary>
    internal static Curve InterpolateThroughSegments(PolyCurve c, double prec, double offset)
    {
        double tol = prec / 2;
        int maximumSplits = c.SegmentCount;
        List<Curve> curves = new List<Curve>(maximumSplits);
        for (int i = 0; i < maximumSplits; i++)
            curves.Add(c.SegmentCurve(i));
        // Every segment starts with 4 divisions, and a failing segment's count doubles per
        // attempt, so a count reaches at most 4·2⁵ = 128 in the sixth attempt.
        List<int> pointsNr = Enumerable.Repeat(4, maximumSplits).ToList();
        Point3d prevPt = c.PointAtStart;
        for (int attempt = 0; attempt < 6; attempt++)
        {
            List<Point3d> pts = new List<Point3d>();
            pts.Add(prevPt);
            for (int i = 0; i < maximumSplits; i++)
                pts.AddRange(curves[i].DivideByCount(pointsNr[i], true).Skip(1).Select(x => curves[i].PointAt(x)));
            Curve cnc = Curve.CreateInterpolatedCurve(pts, 3);
            if (cnc == null)
                return null;
            bool good = true;
            for (int i = 0; i < maximumSplits; i++)
            {
                Curve crv = curves[i];
                int pts2 = pointsNr[i] * 2;
                // Twice as many divisions put every odd parameter halfway by length between two
                // interpolation samples, so only the gaps between samples are checked.
                double[] dds = crv.DivideByCount(pts2, true);
                for (int j = 1; j < dds.Length; j += 2)
                {
                    double t = dds[j];
                    double crvT = 0;

                    Point3d pt = crv.PointAt(t);
                    // With a maximum distance, ClosestPoint returns false when no point of the
                    // fitted curve lies within tol; the segment's count is then doubled and its
                    // remaining checks are skipped.
                    if (!cnc.ClosestPoint(pt, out crvT, tol))
                    {
                        pointsNr[i] = pts2;
                        good = false;
                        break;
                    }
                }
            }

            if (good)
            {
                // When RefitAndVerifyCurve yields null, the unrefined interpolated curve is
                // returned instead.
                Curve res = RefitAndVerifyCurve(cnc, tol, offset);
                return res == null ? cnc : res;
            }
        }
        return null;
    }

    /// <summary>
    /// Builds a polyline for the curve, then fills every edge longer than five times the shortest
    /// edge with evenly spaced chord points projected onto the curve; null when no polyline can be
    /// built.
    /// </summary>
    internal static Polyline SampleCurveToPolyline(Curve nc, double prec, double minLength, double maxAngle)
    {
        Polyline pl = TryBuildPolyline(nc, prec, minLength, maxAngle);
        if (pl == null)
            return null;
        double minSpacing = double.MaxValue;
        Point3d first = pl[0];
        Point3d prev = first;
        foreach (Point3d pt in pl.Skip(1))
        {
            double dist = pt.DistanceTo(prev);
            if (dist < minSpacing)
                minSpacing = dist;
            prev = pt;
        }
        double spacing = 5 * minSpacing;
        double t = 0;
        List<Point3d> pts = new List<Point3d>();
        pts.Add(first);
        prev = first;
        foreach (Point3d pt in pl.Skip(1))
        {
            double dist = pt.DistanceTo(prev);
            double ratio = dist / spacing;
            if (ratio > 1)
            {
                // Example: a shortest edge of 0.2 gives a spacing of 1; an edge of 3.4 gives ratio
                // 3.4 and count 4, adding points at 1/4, 2/4 and 3/4 of the chord.
                int count = 1 + (int)ratio;
                Vector3d dir = pt - prev;
                for (int j = 1; j < count; j++)
                {
                    Point3d sample = prev + dir * ((double)j / (double)count);
                    nc.ClosestPoint(sample, out t);
                    sample = nc.PointAt(t);
                    pts.Add(sample);
                }
            }
            // The original vertex follows its inserted points, so every vertex of the first
            // polyline is kept in order.
            pts.Add(pt);
            prev = pt;
        }
        return new Polyline(pts);
    }

    /// <summary>
    /// Returns the curve's own polyline when it already is one; otherwise it converts the curve in
    /// polyline mode with no radius limit and reads a polyline from the result. The result is null
    /// for null input or when neither step yields a polyline.
    /// </summary>
    internal static Polyline TryBuildPolyline(Curve nc, double prec, double minLength, double maxAngle)
    {
        if (nc == null)
            return null;
        Polyline radslp = new Polyline();
        if (nc.TryGetPolyline(out radslp))
            return radslp;
        Curve ofc = ConvertCurveWithRadius(nc, prec, minLength, maxAngle, true, double.NaN);
        if (ofc == null)
            return null;
        if (ofc.TryGetPolyline(out radslp))
            return radslp;
        return null;
    }

    /// <summary>
    /// Both wrappers start the rebuild at the curve's own start point; this one passes NaN, so arcs
    /// are never split by radius.
    /// </summary>
    internal static Curve ConvertCurve(Curve nc, double prec, double minLength, double maxAngle, bool toPolyline)
    {
        return ConvertCurveCore(nc, prec, minLength, maxAngle, nc.PointAtStart, toPolyline, double.NaN);
    }
    internal static Curve ConvertCurveWithRadius(Curve nc, double prec, double minLength, double maxAngle, bool toPolyline, double maxRadius)
    {
        return ConvertCurveCore(nc, prec, minLength, maxAngle, nc.PointAtStart, toPolyline, maxRadius);
    }
    /// <summary>
    /// Accepts RhinoCommon's IsLinear test first. Otherwise it rejects the curve when the
    /// domain-midpoint point lies more than prec from the infinite line through the ends, and only
    /// then requires FitByCurveDistance against the chord to be below prec.
    /// </summary>
    internal static bool IsNearlyLinear(Curve a, double prec)
    {
        if (a.IsLinear(prec))
            return true;
        Point3d sp = a.PointAtStart;
        Point3d ep = a.PointAtEnd;
        Line l = new Line(sp, ep);
        if (a is ArcCurve ac)
        {
            double m1 = ac.Arc.Length - l.Length;
            if (Math.Abs(m1 - l.Length) * 1000 < prec)
                return true;
        }
        Point3d mid = a.PointAt(a.Domain.Mid);
        Point3d midClosest = l.ClosestPoint(mid, true);
        if (mid.DistanceTo(midClosest) > prec)
            return false;
        return FitByCurveDistance(a, new LineCurve(a.PointAtStart, a.PointAtEnd), prec) < prec;
    }
    /// <summary>
    /// Results are tried from simplest to most involved, and the first that applies is returned.
    /// </summary>
    private static Curve ConvertCurveCore(Curve nc, double prec, double minLength, double maxAngle, Point3d startPoint, bool toPolyline, double maxRadius)
    {
        if (IsNearlyLinear(nc, prec))
            return new LineCurve(nc.PointAtStart, nc.PointAtEnd);
        if (toPolyline)
        {
            Polyline plsin = new Polyline();
            // plout is the same Polyline object as plsin, so the start point added through it
            // becomes the first vertex of the result.
            Polyline plout = plsin;
            plout.Add(nc.PointAtStart);
            if (nc is PolyCurve pc)
            {
                for (int i = 0; i < pc.SegmentCount; i++)
                {
                    Curve segment = pc.SegmentCurve(i);
                    // Segments for which CurveMaxDeviationFrom is below minLength add no vertex,
                    // so the polyline runs straight from the last kept point to the next kept
                    // vertices.
                    if (CurveMaxDeviationFrom(segment, prec) < minLength)
                        continue;
                    Polyline pline = new Polyline();
                    pline.Add(segment.PointAtStart);
                    AppendPolylineSegments(segment, pline, prec, minLength, maxAngle, segment.Domain.Min, segment.Domain.Max, segment.PointAtStart, segment.PointAtEnd);
                    // Each segment's own start point is dropped because the previous vertex
                    // already lies there.
                    if (pline.Count > 1)
                        plsin.AddRange(pline.Skip(1));
                }
                return new PolylineCurve(plsin);
            }
            else
            {
                AppendPolylineSegments(nc, plsin, prec, minLength, maxAngle, nc.Domain.Min, nc.Domain.Max, nc.PointAtStart, nc.PointAtEnd);
                return new PolylineCurve(plsin);
            }
        }
        if (TryFitArc(nc, prec, out Arc arc))
        {
            // A fitted arc with a radius above a given maxRadius is replaced by SplitCurveIntoArcs
            // on the original curve.
            if (!double.IsNaN(maxRadius) && arc.Radius > maxRadius)
                return SplitCurveIntoArcs(nc, prec, maxRadius);
            return new ArcCurve(arc);
        }
        PolyCurve pc1 = nc as PolyCurve;
        List<Curve> nws = new List<Curve>();
        if (pc1 != null)
        {
            // RemoveNesting flattens the copy so SegmentCurve walks leaf segments, and the input
            // PolyCurve is left unchanged.
            pc1 = pc1.DuplicatePolyCurve();
            pc1.RemoveNesting();
            // prevPt carries the end of the last emitted piece, and each replacement starts there
            // so the pieces join without gaps.
            Point3d prevPt = startPoint;
            for (int i = 0; i < pc1.SegmentCount; i++)
            {
                Curve segment = pc1.SegmentCurve(i);
                if (segment.IsLinear(prec))
                {
                    nws.Add(new LineCurve(prevPt, segment.PointAtEnd));
                    prevPt = segment.PointAtEnd;
                    continue;
                }

                LineCurve line2 = new LineCurve(prevPt, segment.PointAtEnd);
                // A segment that isn't strictly linear still becomes a line when
                // FitByCurveDistance to the chord from prevPt is below prec.
                double m2 = FitByCurveDistance(line2, segment, prec);
                if (m2 < prec)
                {
                    nws.Add(new LineCurve(prevPt, segment.PointAtEnd));
                    prevPt = segment.PointAtEnd;
                    continue;
                }
                if (segment.IsArc(prec))
                {
                    Arc arc1 = new Arc(prevPt, segment.PointAt(segment.Domain.Mid),
                      segment.PointAtEnd);
                    if (!double.IsNaN(maxRadius) && arc1.Radius > maxRadius)
                    {
                        PolyCurve pcSplit = SplitCurveIntoArcs(segment, prec, maxRadius);
                        for (int j = 0; j < pcSplit.SegmentCount; j++)
                            nws.Add(pcSplit.SegmentCurve(j));
                        prevPt = segment.PointAtEnd;
                        continue;
                    }
                    nws.Add(new ArcCurve(arc1));
                    prevPt = segment.PointAtEnd;
                    continue;
                }
                PolyCurve pc2 = new PolyCurve();
                // Segments that are neither lines nor arcs are rebuilt recursively; prevPt then
                // follows the rebuilt end instead of the segment end.
                AppendCurveSegments(segment, pc2, prec, maxAngle, segment.Domain.Min, segment.Domain.Max, prevPt, segment.PointAtEnd, maxRadius, minLength);
                for (int j = 0; j < pc2.SegmentCount; j++)
                    nws.Add(pc2.SegmentCurve(j));
                prevPt = pc2.PointAtEnd;
            }
            // Pieces are joined within prec, and only the first joined curve is returned.
            Curve[] cns1 = Curve.JoinCurves(nws, prec);
            if (cns1 == null || cns1.Length < 1)
                return null;
            return cns1[0];
        }

        double m = nc.GetLength();
        // The whole curve length is passed as the maximum segment length; a valid result is
        // returned as is, without the radius limit.
        PolyCurve pc0 = nc.ToArcsAndLines(prec, maxAngle, minLength, m);
        if (pc0 != null && pc0.IsValid)
            return pc0;
        pc0 = new PolyCurve();
        if (nc.IsClosed)
        {
            // Closed curves are rebuilt from startPoint back to startPoint, and the end is snapped
            // onto the start if the result did not close.
            AppendCurveSegments(nc, pc0, prec, maxAngle, nc.Domain.Min, nc.Domain.Max, startPoint, startPoint, maxRadius, minLength);
            if (!pc0.IsClosed)
                pc0.SetEndPoint(pc0.PointAtStart);
            return pc0;
        }

        AppendCurveSegments(nc, pc0, prec, maxAngle, nc.Domain.Min, nc.Domain.Max, startPoint, nc.PointAtEnd, maxRadius, minLength);
        // When nothing was appended, a three-point arc through the start, domain midpoint and end
        // is used instead, split if its radius is too large.
        if (pc0.SegmentCount == 0)
        {
            Arc ar = new Arc(nc.PointAtStart, nc.PointAt(nc.Domain.Mid),
              nc.PointAtEnd);
            if (!double.IsNaN(maxRadius) && ar.Radius > maxRadius)
            {
                PolyCurve pcfew = SplitCurveIntoArcs(nc, prec, maxRadius);
                for (int i = 0; i < pcfew.SegmentCount; i++)
                    pc0.Append(pcfew.SegmentCurve(i));
            }
            else
                pc0.Append(ar);
            return pc0;
        }
        return pc0;
    }

    /// <summary>
    /// Appends lines and arcs approximating nc over [t1, t2], from startPoint to EndPoint, and
    /// returns the parameter where the appended part ends so the caller can continue from there.
    /// </summary>
    private static double AppendCurveSegments(Curve nc, PolyCurve pc, double prec, double maxAngle, double t1, double t2, Point3d startPoint, Point3d EndPoint, double maxRadius, double minLength)
    {
        // k, one thousandth of the domain, is the small parameter step used to pass a kink, sample
        // tangents on both sides and stop subdividing.
        double k = nc.Domain.Length / 1000;
        double t21 = (t1 + t2) / 2;
        if (nc.GetNextDiscontinuity(Continuity.C1_continuous, t1 + k, t2, out double transitionTime) && t2 - transitionTime > k)
        {
            Curve crvl = nc.DuplicateCurve().Trim(t1, transitionTime);
            if (crvl != null)
            {
                double m = crvl.PointAtStart.DistanceTo(crvl.PointAtEnd) ;
                bool next = true;
                // A piece before the break whose ends lie closer than prec is too short to split
                // off, so the search moves to the next C1 break; if none is left, no kink split is
                // made.
                while (m < prec)
                {
                    if (!nc.GetNextDiscontinuity(Continuity.C1_continuous, transitionTime + k, t2, out transitionTime))
                    {
                        next = false;
                        break;
                    }
                    crvl = nc.DuplicateCurve().Trim(t1, transitionTime);
                    if (crvl == null)
                    {
                        next = false;
                        break;
                    }
                    m = crvl.PointAtStart.DistanceTo(crvl.PointAtEnd);
                }
                crvl = next ? nc.Trim(transitionTime, t2) : null;
                double m1 = crvl == null ? 0 : crvl.GetLength();
                if (next && m1 > prec)
                {
                    // Only a tangent turn larger than maxAngle across the break splits the range
                    // there: first the left part, then the right part from the returned parameter.
                    Vector3d v3 = nc.TangentAt(transitionTime - k), v3a = nc.TangentAt(transitionTime + k);
                    if (v3.IsParallelTo(v3a, maxAngle) != 1)
                    {
                        Point3d pp1 = nc.PointAt(transitionTime);
                        transitionTime = AppendCurveSegments(nc, pc, prec, maxAngle, t1, transitionTime, startPoint, pp1, maxRadius, minLength);
                        return AppendCurveSegments(nc, pc, prec, maxAngle, transitionTime, t2, pp1, EndPoint, maxRadius, minLength);
                    }
                }
            }
        }
        Curve crv = nc.DuplicateCurve();
        // Trimming is skipped when [t1, t2] already matches the domain within 1e-5.
        if (Math.Abs(t1 - crv.Domain.Min) > 1e-5 || Math.Abs(t2 - crv.Domain.Max) > 1e-5)
            crv = crv.Trim(t1, t2);
        double length = crv.GetLength();
        Point3d midClosest = nc.PointAt(t21);
        Point3d mid = midClosest;
        // The candidate arc runs through the range's start, the point at the parameter midpoint,
        // and its end; collinear points make it invalid.
        Arc arc = new Arc(startPoint, mid, EndPoint);
        // Ranges shorter than twice minLength are not subdivided: an arc is appended if valid,
        // otherwise a line.
        if (length < 2 * minLength)
        {
            if (arc.IsValid)
                AppendArcSegments(pc, arc, prec, maxRadius);
            else
                pc.Append(new Line(startPoint, EndPoint));
            return t2;
        }
        // Line tests apply only to open curves, since a closed curve rebuilt as one range has
        // equal start and end points.
        if (!nc.IsClosed)
        {
            Line line = new Line(startPoint, EndPoint);
            if (crv.IsLinear(prec))
            {
                if (pc.SegmentCount > 0)
                {
                    Curve last = pc.SegmentCurve(pc.SegmentCount - 1);
                    if (last.IsLinear(prec))
                    {
                        Line sl = new Line(last.PointAtStart, EndPoint);
                        // If startPoint lies within prec of the line from the previous straight
                        // segment's start to the new end, that segment is extended to EndPoint
                        // instead of a line being added.
                        if (startPoint.DistanceTo(sl.ClosestPoint(startPoint, true)) < prec && pc.SetEndPoint(EndPoint))
                            line = Line.Unset;
                    }
                }
                if (line.IsValid)
                    pc.Append(new LineCurve(line));
                return t2;
            }
            Curve line2 = new LineCurve(line);
            double m = FitByCurveDistance(line2, crv, prec);
            if (m < prec)
            {
                pc.Append(line);
                return t2;
            }
        }
        // A range narrower than 2k in parameter is appended as an arc even without a fit, which
        // ends the subdivision. An arc whose centre is within prec of the previous arc's centre
        // extends that arc instead.
        if (TryFitArc(crv, prec, out _) || t2 - t1 < 2 * k)
        {
            if (pc.SegmentCount > 0)
            {
                Curve cm = pc.SegmentCurve(pc.SegmentCount - 1);
                if (cm.TryGetArc(out Arc ac1, prec))
                {
                    if (ac1.Center.DistanceTo(arc.Center) < prec && pc.SetEndPoint(EndPoint))
                        arc = Arc.Unset;
                }
            }
            if (arc.IsValid)
            {
                AppendArcSegments(pc, arc, prec, maxRadius);
                return t2;
            }
        }

        Vector3d v1 = arc.TangentAt(arc.StartAngle), v2 = arc.TangentAt(arc.EndAngle);

        // The arc counts as a fit only if its end tangents match the curve's within maxAngle and
        // FitByCurveDistance is below prec.
        bool avgFit = v1.IsParallelTo(crv.TangentAtStart, maxAngle) == 1 && v2.IsParallelTo(crv.TangentAtEnd, maxAngle) == 1;

        if (avgFit)
        {
            double m = FitByCurveDistance(new ArcCurve(arc), crv, prec);
            if (m < prec)
            {
                if (pc.SegmentCount > 0)
                {
                    Curve cnb = pc.SegmentCurve(pc.SegmentCount - 1);
                    Arc ar = Arc.Unset;
                    if (cnb.TryGetArc(out ar, prec))
                        if (ar.Center.DistanceTo(arc.Center) < prec && pc.SetEndPoint(EndPoint))
                            arc = Arc.Unset;
                }
                if (arc.IsValid)
                    AppendArcSegments(pc, arc, prec, maxRadius);
                return t2;
            }
        }
        // Otherwise the range is halved at the parameter midpoint, whose curve point is the shared
        // end, and the halves are processed in order.
        t21 = AppendCurveSegments(nc, pc, prec, maxAngle, t1, t21, startPoint, midClosest, maxRadius, minLength);
        return AppendCurveSegments(nc, pc, prec, maxAngle, t21, t2, midClosest, EndPoint, maxRadius, minLength);
    }

    /// <summary>
    /// Appends the arc as is when maxRadius is NaN or not exceeded; otherwise every segment from
    /// SplitCurveIntoArcs is appended.
    /// </summary>
    private static void AppendArcSegments(PolyCurve pc, Arc arc, double prec, double maxRadius)
    {
        bool bb = double.IsNaN(maxRadius);
        if (!bb)
        {
            double r = arc.Radius;
            double mr = maxRadius;
            if (r > mr)
            {
                PolyCurve pcFewArcs = SplitCurveIntoArcs(new ArcCurve(arc), prec, maxRadius);
                for (int i = 0; i < pcFewArcs.SegmentCount; i++)
                    pc.Append(pcFewArcs.SegmentCurve(i));
                return;
            }
        }
        pc.Append(arc);
    }

    /// <summary>
    /// Keeps only segments whose CurveMaxDeviationFrom with offset exceeds prec, then trims
    /// neighbours to their intersections as a cycle. It returns null if fewer than three remain, if
    /// none were dropped, or on any exception, and it returns c when a gap can't be trimmed.
    /// </summary>
    internal static PolyCurve JoinAndCloseSegments(PolyCurve c, double prec, double offset)
    {
        try
        {
            List<Curve> newCurves = new List<Curve>();
            for (int i = 0; i < c.SegmentCount; i++)
            {
                Curve segment = c.SegmentCurve(i);
                if (segment == null)
                    continue;
                double d1 = CurveMaxDeviationFrom(segment, offset);
                if (d1 > prec)
                    newCurves.Add(segment);
            }

            if (newCurves.Count < 3 || newCurves.Count == c.SegmentCount)
                return null;
            // Gaps up to a tenth of offset are left without trimming.
            double close = offset / 10;

            // Starting with the last curve as predecessor lets the pass also handle the wrap from
            // the last segment to the first.
            Curve lastCurve = newCurves[newCurves.Count - 1];
            for (int i = 0; i < newCurves.Count; i++)
            {
                Curve nc = newCurves[i];
                if (lastCurve.PointAtEnd.DistanceTo(nc.PointAtStart) > close)
                {
                    if (TrimCurvesToIntersection(ref lastCurve, ref nc, offset, prec))
                    {
                        // Trimmed curves are written back in place, with the predecessor index
                        // wrapping to the last entry for i = 0; a null result keeps the old curve.
                        if (lastCurve != null)
                            newCurves[i == 0 ? newCurves.Count - 1 : i - 1] = lastCurve;
                        if (nc != null)
                            newCurves[i] = nc;
                    }
                    else
                        return c;
                }
                lastCurve = nc;
            }
            Curve fc = newCurves[0];
            // The closing gap between the last and first curves is checked once more after the
            // pass.
            if (lastCurve.PointAtEnd.DistanceTo(fc.PointAtStart) > close)
            {
                if (!TrimCurvesToIntersection(ref lastCurve, ref fc, offset, prec))
                    return c;
                newCurves[newCurves.Count - 1] = lastCurve;
                newCurves[0] = fc;
            }
            PolyCurve res = new PolyCurve();
            foreach (Curve nc in newCurves)
                res.Append(nc);
            // The result is closed only when the input was closed and the result can be closed
            // within offset.
            if (c.IsClosed && !res.IsClosed && res.IsClosable(offset))
                res.MakeClosed(offset);
            return res;
        }
        catch { }
        return null;
    }
}
