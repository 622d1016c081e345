using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Geometry;
using AXIS = ZenviNia.Structure.AXIS;

/// <summary>
/// The helpers of CurveApproximation that the other parts call: deviation measures between
/// curves, line-and-arc fitting of polylines, simplification, arc tests and the member
/// orientation plane.
/// </summary>
internal static partial class CurveApproximation
{
	const int Samples = 32;

	#region deviation
	static IEnumerable<Point3d> SamplePoints(Curve c, int count)
	{
		for (int i = 0; i <= count; i++)
			yield return c.PointAt(c.Domain.ParameterAt((double)i / count));
	}
	static double Deviation(IEnumerable<Point3d> points, Curve to)
	{
		double max = 0;
		foreach (Point3d p in points)
			if (to.ClosestPoint(p, out double t))
				max = Math.Max(max, p.DistanceTo(to.PointAt(t)));
		return max;
	}
	/// <summary>Largest distance from the curve's points to fit (samples of the curve and the curve's vertices).</summary>
	internal static double FitByCurveDistance(Curve fit, Curve crv, double prec)
	{
		IEnumerable<Point3d> pts = SamplePoints(crv, Samples);
		if (crv is PolylineCurve plc)
			pts = pts.Concat(plc.ToPolyline());
		return Deviation(pts, fit);
	}
	/// <summary>Largest distance between the two curves, measured both ways.</summary>
	internal static double bes(Curve a, Curve b, double tolerance) => Math.Max(Deviation(SamplePoints(a, Samples), b), Deviation(SamplePoints(b, Samples), a));
	internal static double findPointDistance(Curve a, Curve b, double tolerance) => bes(a, b, tolerance);
	/// <summary>Largest distance between two polylines, vertices and segment midpoints, both ways.</summary>
	internal static double ber(Polyline a, Polyline b, double tolerance)
	{
		double max = 0;
		foreach (Polyline[] pair in new[] { new[] { a, b }, new[] { b, a } })
			for (int i = 0; i < pair[0].Count; i++)
			{
				Point3d p = pair[0][i];
				max = Math.Max(max, p.DistanceTo(pair[1].ClosestPoint(p)));
				if (i + 1 < pair[0].Count)
				{
					Point3d m = (p + pair[0][i + 1]) / 2;
					max = Math.Max(max, m.DistanceTo(pair[1].ClosestPoint(m)));
				}
			}
		return max;
	}
	/// <summary>Size of a segment: the largest distance of its points from its start.</summary>
	internal static double CurveMaxDeviationFrom(Curve c, double tolerance) => SamplePoints(c, Samples).Max(p => p.DistanceTo(c.PointAtStart));
	internal static double GetLength(Curve c, double tolerance) => c.GetLength();
	#endregion

	#region arcs
	/// <summary>
	/// Arc through the curve's ends and middle when every sample lies within deviation of it and
	/// the end tangents agree within angleTolerance.
	/// </summary>
	internal static bool isValidArc(Curve c, double deviation, double tolerance, double angleTolerance, out Arc arc)
	{
		arc = Arc.Unset;
		if (c == null || c.IsLinear(tolerance))
			return false;
		Arc a = new Arc(c.PointAtStart, c.PointAt(c.Domain.Mid), c.PointAtEnd);
		if (!a.IsValid || a.Radius < tolerance)
			return false;
		ArcCurve ac = new ArcCurve(a);
		if (Deviation(SamplePoints(c, Samples), ac) > deviation)
			return false;
		if (Vector3d.VectorAngle(c.TangentAtStart, ac.TangentAtStart) > angleTolerance || Vector3d.VectorAngle(c.TangentAtEnd, ac.TangentAtEnd) > angleTolerance)
			return false;
		arc = a;
		return true;
	}
	internal static bool TryFitArc(Curve c, double deviation, double tolerance, double angleTolerance, out Arc arc) => isValidArc(c, deviation, tolerance, angleTolerance, out arc);
	internal static bool TryConvertToArc(Curve c, double deviation, double tolerance, double angleTolerance, out Arc arc) => isValidArc(c, deviation, tolerance, angleTolerance, out arc);
	#endregion

	#region polylines
	/// <summary>A copy of the polyline without the vertices that lie within tolerance of the one before.</summary>
	internal static Polyline bem(Polyline pl, double tolerance)
	{
		Polyline result = new Polyline(pl.Count);
		foreach (Point3d p in pl)
			if (result.Count == 0 || result[result.Count - 1].DistanceTo(p) > tolerance)
				result.Add(p);
		return result;
	}
	/// <summary>Drops vertices that lie within deviation of the line through their neighbours (the ends stay).</summary>
	internal static Polyline SimplifyPolyline(Polyline pl, double deviation)
	{
		Polyline result = new Polyline(pl);
		bool removed = true;
		while (removed && result.Count > 2)
		{
			removed = false;
			for (int i = 1; i < result.Count - 1; i++)
				if (new Line(result[i - 1], result[i + 1]).DistanceTo(result[i], true) <= deviation)
				{
					result.RemoveAt(i);
					removed = true;
					break;
				}
		}
		return result;
	}
	/// <summary>The points in a chain (from the one farthest from their centre, each to the nearest left), simplified.</summary>
	internal static Polyline GetRelevantPolyline(IEnumerable<Point3d> points, double deviation) => SimplifyPolyline(new Polyline(ChainFromFarthest(points.ToList())), deviation);
	/// <summary>Takes the points out of left in a chain: from the one farthest from their centre, each followed by the nearest one left.</summary>
	internal static List<Point3d> ChainFromFarthest(List<Point3d> left)
	{
		List<Point3d> chain = new List<Point3d>();
		if (left.Count == 0)
			return chain;
		Point3d centre = new Point3d(left.Average(p => p.X), left.Average(p => p.Y), left.Average(p => p.Z));
		Point3d current = left.OrderByDescending(p => p.DistanceTo(centre)).First();
		while (true)
		{
			chain.Add(current);
			left.Remove(current);
			if (left.Count == 0)
				return chain;
			Point3d from = current;
			current = left.OrderBy(p => p.DistanceTo(from)).First();
		}
	}
	/// <summary>Bounding box of the points in the plane's coordinates.</summary>
	internal static BoundingBox GetBoundingBox(Polyline pl, Plane plane)
	{
		BoundingBox bb = BoundingBox.Empty;
		foreach (Point3d p in pl)
		{
			plane.RemapToPlaneSpace(p, out Point3d q);
			bb.Union(q);
		}
		return bb;
	}
	internal static bool IsInside(Polyline pl, Point3d p, double deviation)
	{
		Plane plane = GetPolylinePlane(pl, deviation);
		return plane.IsValid && IsPointInPolygonOnPlane(pl, p, plane, deviation);
	}
	/// <summary>Whether b is a itself moved: every vertex of each lies within deviation of the other once their centres meet.</summary>
	internal static bool IsSimilar(Polyline a, Polyline b, double deviation)
	{
		if (a == null || b == null || a.Count != b.Count || a.Count == 0)
			return false;
		Polyline moved = new Polyline(b);
		moved.Transform(Transform.Translation(a.CenterPoint() - b.CenterPoint()));
		return ber(a, moved, deviation) <= deviation;
	}
	internal static bool IsSimilarCurve(PolyCurve a, PolyCurve b, double deviation)
	{
		if (a == null || b == null || a.SegmentCount != b.SegmentCount)
			return false;
		PolyCurve moved = b.DuplicatePolyCurve();
		Point3d ca = Centre(a), cb = Centre(b);
		moved.Translate(ca - cb);
		return bes(a, moved, deviation) <= deviation;
	}
	static Point3d Centre(Curve c)
	{
		List<Point3d> pts = SamplePoints(c, Samples).ToList();
		return new Point3d(pts.Average(p => p.X), pts.Average(p => p.Y), pts.Average(p => p.Z));
	}
	internal static Point3d ClosestPoint(PolyCurve pc, Point3d p, double deviation) => pc.ClosestPoint(p, out double t) ? pc.PointAt(t) : Point3d.Unset;
	/// <summary>Samples the curve to a polyline (prec the chord deviation, minLength and maxAngle as in SampleCurveToPolyline).</summary>
	internal static Polyline bdd(Curve c, double maxLength, double prec, double minLength, double maxAngle) => SampleCurveToPolyline(c, prec, minLength, maxAngle);
	internal static Polyline DivideCurve(Curve c, double prec, double tolerance, double minLength, int conversion, double maxAngle) => SampleCurveToPolyline(c, prec, minLength, maxAngle);
	/// <summary>Appends to pl the points that keep each chord of the curve between t1 and t2 within prec (and no shorter than minLength).</summary>
	internal static void AppendPolylineSegments(Curve c, Polyline pl, double prec, double minLength, double maxAngle, double t1, double t2, Point3d start, Point3d end)
	{
		double tm = (t1 + t2) / 2;
		Point3d mid = c.PointAt(tm);
		Line chord = new Line(start, end);
		bool flat = chord.DistanceTo(mid, true) <= prec && chord.DistanceTo(c.PointAt((t1 + tm) / 2), true) <= prec && chord.DistanceTo(c.PointAt((tm + t2) / 2), true) <= prec;
		if (flat || start.DistanceTo(end) < 2 * minLength || t2 - t1 < c.Domain.Length * 1e-6)
		{
			pl.Add(end);
			return;
		}
		AppendPolylineSegments(c, pl, prec, minLength, maxAngle, t1, tm, start, mid);
		AppendPolylineSegments(c, pl, prec, minLength, maxAngle, tm, t2, mid, end);
	}
	#endregion

	#region polyline to lines and arcs
	/// <summary>
	/// Lines and arcs through the polyline's vertices: straight runs become one line; runs of
	/// three or more segments that turn by less than maxTurn at each vertex, change length by at
	/// most the ratio and lie within deviation of one arc become that arc.
	/// </summary>
	internal static PolyCurve FitLinesAndArcs(Polyline pl, double maxTurn, double deviation, double ratio)
	{
		if (pl == null || pl.Count < 2)
			return null;
		PolyCurve pc = new PolyCurve();
		int n = pl.Count, i = 0;
		while (i < n - 1)
		{
			int j = i + 1;
			while (j + 1 < n && Enumerable.Range(i + 1, j - i).All(k => new Line(pl[i], pl[j + 1]).DistanceTo(pl[k], true) <= deviation))
				j++;
			Curve best = new LineCurve(pl[i], pl[j]);
			int bestEnd = j;
			for (int k = i + 3; k < n; k++)
			{
				Vector3d a = pl[k - 1] - pl[k - 2], b = pl[k] - pl[k - 1];
				double la = a.Length, lb = b.Length;
				if (la == 0 || lb == 0 || Vector3d.VectorAngle(a, b) > maxTurn || Math.Max(la, lb) > ratio * Math.Min(la, lb))
					break;
				Arc arc = new Arc(pl[i], pl[(i + k) / 2], pl[k]);
				if (!arc.IsValid)
					break;
				ArcCurve ac = new ArcCurve(arc);
				bool fits = true;
				for (int m = i; m < k && fits; m++)
					fits = Deviation(new[] { pl[m], (pl[m] + pl[m + 1]) / 2 }, ac) <= deviation;
				if (!fits)
					break;
				if (k > bestEnd)
				{
					best = ac;
					bestEnd = k;
				}
			}
			pc.Append(best);
			i = bestEnd;
		}
		return pc;
	}
	/// <summary>Profile as lines and arcs: vertices turning more than splitTolerance (radians) or maxAngle (degrees) are corners.</summary>
	internal static PolyCurve GetProfileCurve(Polyline pl, double splitTolerance, double deviation, double maxAngle) => FitLinesAndArcs(pl, Math.Min(splitTolerance, RhinoMath.ToRadians(maxAngle)), deviation, 1.5);
	/// <summary>Lines and arcs for a curve (bez with the angle tolerance, bfe with 1 degree).</summary>
	internal static Curve bez(Curve c, double tolerance, double angle) => ConvertCurve(c, tolerance, tolerance, angle, false) ?? c;
	internal static Curve bfe(Curve c, double tolerance) => bez(c, tolerance, RhinoMath.ToRadians(1));
	/// <summary>
	/// Every segment as a line or an arc: when convert is set, other segments (and arcs over
	/// maxRadius) are fitted with lines and arcs, or a polyline when toPolyline.
	/// </summary>
	internal static PolyCurve PolyCurveConvertArcLines(PolyCurve pc, bool convert, double deviation, double angleTolerance, double maxRadius, bool toPolyline)
	{
		PolyCurve source = pc.DuplicatePolyCurve();
		source.RemoveNesting();
		PolyCurve result = new PolyCurve();
		for (int i = 0; i < source.SegmentCount; i++)
		{
			Curve s = source.SegmentCurve(i);
			bool simple = s is LineCurve || (s is ArcCurve a && (double.IsNaN(maxRadius) || maxRadius <= 0 || a.Radius <= maxRadius));
			result.Append(convert && !simple ? ConvertCurveWithRadius(s, deviation, deviation, angleTolerance, toPolyline, maxRadius) ?? s : s);
		}
		return result;
	}
	/// <summary>
	/// Joins neighbouring segments that continue one another: collinear lines into one line and
	/// arcs lying on one circle into one arc. The two flags are false at every call and select
	/// nothing.
	/// </summary>
	internal static PolyCurve SimplifyPolyCurve(PolyCurve pc, bool a, bool b, double tolerance, double angleTolerance)
	{
		PolyCurve source = pc.DuplicatePolyCurve();
		source.RemoveNesting();
		List<Curve> segments = Enumerable.Range(0, source.SegmentCount).Select(k => source.SegmentCurve(k).DuplicateCurve()).ToList();
		for (int k = 0; k + 1 < segments.Count;)
		{
			Curve s = segments[k], t = segments[k + 1];
			Curve joined = null;
			if (s.IsLinear(tolerance) && t.IsLinear(tolerance) && Vector3d.VectorAngle(s.TangentAtEnd, t.TangentAtStart) <= angleTolerance)
				joined = new LineCurve(s.PointAtStart, t.PointAtEnd);
			else if (s is ArcCurve && t is ArcCurve && Vector3d.VectorAngle(s.TangentAtEnd, t.TangentAtStart) <= angleTolerance)
			{
				Arc arc = new Arc(s.PointAtStart, s.PointAtEnd, t.PointAtEnd);
				ArcCurve ac = new ArcCurve(arc);
				if (arc.IsValid && bes(s, ac, tolerance) <= tolerance && bes(t, ac, tolerance) <= tolerance)
					joined = ac;
			}
			if (joined == null)
				k++;
			else
			{
				segments[k] = joined;
				segments.RemoveAt(k + 1);
			}
		}
		PolyCurve result = new PolyCurve();
		foreach (Curve s in segments)
			result.Append(s);
		return result;
	}
	#endregion

	#region extension
	internal static PolyCurve Extend(PolyCurve pc, CurveEnd end, double length, CurveExtensionStyle style, double tolerance)
	{
		Curve extended = pc.Extend(end, length, style);
		if (extended == null)
			return pc;
		if (extended is PolyCurve p)
			return p;
		PolyCurve result = new PolyCurve();
		result.Append(extended);
		return result;
	}
	/// <summary>Lengthens both ends of the curve with lines along their tangents up to the box's faces across direction.</summary>
	internal static void ExtendToBoundingBox(PolyCurve pc, Vector3d direction, double tolerance, BoundingBox bb)
	{
		direction.Unitize();
		double lo = Math.Min(direction * (Vector3d)bb.Min, direction * (Vector3d)bb.Max), hi = Math.Max(direction * (Vector3d)bb.Min, direction * (Vector3d)bb.Max);
		for (int side = 0; side < 2; side++)
		{
			Point3d p = pc.PointAtEnd;
			Vector3d t = pc.TangentAtEnd;
			double along = t * direction;
			if (Math.Abs(along) > 1e-9)
			{
				double target = along > 0 ? hi : lo;
				double s = (target - direction * (Vector3d)p) / along;
				if (s > tolerance)
					pc.Append(new Line(p, p + t * s));
			}
			pc.Reverse();
		}
	}
	#endregion

	/// <summary>
	/// Local axes of a member from p0 to p1: X along the member; the orientation direction (to
	/// refPoint, else referenceVector, else the default for a vertical or a non-vertical member)
	/// gives the local axis named for that case; then the axes turn by rotation degrees about X.
	/// </summary>
	internal static Plane CalcOrientationPlane(Point3d p0, Point3d p1, Point3d refPoint, Vector3d referenceVector, double rotation, Vector3d verticalDirection, Vector3d defaultWhenVertical, AXIS axisWhenVertical, Vector3d defaultWhenNonVertical, AXIS axisWhenNonVertical, double cosTolerance)
	{
		Vector3d x = p1 - p0;
		if (!x.Unitize())
			return Plane.Unset;
		Vector3d vertical = verticalDirection;
		vertical.Unitize();
		bool isVertical = Math.Abs(x * vertical) >= cosTolerance;
		AXIS axis = isVertical ? axisWhenVertical : axisWhenNonVertical;
		Vector3d dir = refPoint.IsValid ? refPoint - p0 : referenceVector.IsValid ? referenceVector : (isVertical ? defaultWhenVertical : defaultWhenNonVertical);
		dir -= (dir * x) * x;
		if (!dir.Unitize())
		{
			dir = isVertical ? defaultWhenVertical : defaultWhenNonVertical;
			dir -= (dir * x) * x;
			if (!dir.Unitize())
				dir = x.IsParallelTo(Vector3d.ZAxis) != 0 ? Vector3d.XAxis : Vector3d.ZAxis - (x * Vector3d.ZAxis) * x;
			dir.Unitize();
		}
		Vector3d y, z;
		switch (axis)
		{
			case AXIS.Y: y = dir; z = Vector3d.CrossProduct(x, y); break;
			case AXIS.NEGY: y = -dir; z = Vector3d.CrossProduct(x, y); break;
			case AXIS.NEGZ: z = -dir; y = Vector3d.CrossProduct(z, x); break;
			default: z = dir; y = Vector3d.CrossProduct(z, x); break;
		}
		Plane plane = new Plane(p0, x, y);
		if (rotation != 0)
			plane.Rotate(RhinoMath.ToRadians(rotation), x, p0);
		return plane;
	}

	/// <summary>Curves and surfaces from the closed loops of the frame topology.</summary>
	internal static class CurveSurfaceFactory
	{
		/// <summary>The loop's curves joined into one curve (tolerance a).</summary>
		internal static Curve bft(List<Curve> loop, double a, double b, double c, double d, double e)
		{
			Curve[] joined = Curve.JoinCurves(loop, a);
			return joined != null && joined.Length == 1 ? joined[0] : null;
		}
		/// <summary>The loop's surface: planar when the joined loop is planar, else an edge surface from two to four curves (tolerance a).</summary>
		internal static Brep bfv(List<Curve> loop, double a, double b, double c, double d, double e, double f)
		{
			Curve joined = bft(loop, a, b, c, d, e);
			if (joined != null)
			{
				Brep[] planar = Brep.CreatePlanarBreps(joined, a);
				if (planar != null && planar.Length > 0)
					return planar[0];
			}
			return loop.Count >= 2 && loop.Count <= 4 ? Brep.CreateEdgeSurface(loop) : null;
		}
	}
}
