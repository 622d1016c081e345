/*
 * Models a curve made of an ordered list of segments plus a self-intersection flag, and moves it
 * between STEP, JSON and XML, comparison, duplication and Rhino geometry. Geometry generation asks
 * each segment for its Rhino curve: it returns a line or polyline when every segment with geometry
 * is linear, and otherwise calls BuildPolyCurve, which joins the segments, closes gaps and may
 * close the loop. The Rhino-to-IFC constructors do the reverse, first converting a PolyCurve into
 * arcs and lines and then turning each span into a continuous composite segment through
 * BuildSegments. Simplify and TryRebuild both rely on BuildPolyCurve or GenerateCurve before they
 * replace or rebuild the segment list.
 */
using ZenviNia.STEP;
using Newtonsoft.Json.Linq;
using Rhino.Geometry.Intersect;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace ZenviNia.Ifc
{
   
public class IfcCompositeCurve : IfcBoundedCurve
	{
		public LIST<IfcSegment> Segments { get { return mSegments; } set { mSegments = value; } }
		public IfcLogicalEnum SelfIntersect { get { return mSelfIntersect; } set { mSelfIntersect = value; } }
		private LIST<IfcSegment> mSegments = new LIST<IfcSegment>();
		/// <summary>
		/// Starts as UNKNOWN and stays so unless parsing or the Rhino constructor's
		/// self-intersection test sets it.
		/// </summary>
		private IfcLogicalEnum mSelfIntersect = IfcLogicalEnum.UNKNOWN;
		internal IfcCompositeCurve() : base() { }
		internal IfcCompositeCurve(DatabaseIfc db, IfcCompositeCurve cc, DuplicateOptions options) : base(db, cc, options)
		{
			Segments.AddRange(cc.Segments.Select(x => db.Factory.Duplicate(x, options) as IfcSegment));
			mSelfIntersect = cc.mSelfIntersect;
			// The linear element is checked first, so at most one host is duplicated: a
			// positioning element is only looked up when no linear element refers to this curve.
			IfcLinearElement le = cc.GetInverse<IfcLinearElement>();
			if (le != null)
				db.Factory.Duplicate(le, new DuplicateOptions(options) { DuplicateHost = true });
			else
			{
				IfcPositioningElement pe = cc.GetInverse<IfcPositioningElement>();
				if (pe != null)
					db.Factory.Duplicate(pe, new DuplicateOptions(options) { DuplicateHost = true });
			}
		}
		/// <summary>
		/// The database comes from the first segment, so an empty sequence makes First() throw.
		/// </summary>
		public IfcCompositeCurve(IEnumerable<IfcSegment> segments) : base(segments.First().Database)
		{
			mSegments.AddRange(segments);
		}
		/// <summary>
		/// As above, an empty array makes segments[0] throw.
		/// </summary>
		public IfcCompositeCurve(params IfcSegment[] segments) : base(segments[0].Database)
		{
			mSegments.AddRange(segments);
		}
		protected override void setJSON(JObject obj, BaseClassIfc host, SetJsonOptions options)
		{
			base.setJSON(obj, host, options);
			createArray(obj, IfcJson.Segments, Segments, this, options);
			obj[IfcJson.SelfIntersect] = mSelfIntersect.ToString();
		}
		/// <summary>
		/// Two segments with step ids 12 and 15 give "(#12,#15), " followed by the logical text of
		/// the flag.
		/// </summary>
		protected override string BuildStringSTEP(ReleaseVersion release) { return "(" + string.Join(",", Segments.ConvertAll(x => "#" + x.StepId.ToString())) + "), " + ParserIfc.LogicalToString(mSelfIntersect); }
		internal override void ParseStepArguments(string p, ref int pos, ReleaseVersion release, int n, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			// Under IFC4X3 these two subclasses read only the self-intersect logical here and do
			// not read a segment list.
			bool skipSegments = release == ReleaseVersion.IFC4X3 && (this is IfcGradientCurve || this is IfcSegmentedReferenceCurve);
			if (!skipSegments)
				Segments.AddRange(ParserSTEP.StripListLink(p, ref pos, n).ConvertAll(x => dictionary[x] as IfcSegment));
			mSelfIntersect = ParserIfc.StripLogical(p, ref pos, n);
		}

		internal override void ParseXml(XmlElement element)
		{
			base.ParseXml(element);
			foreach (XmlNode node in element.ChildNodes)
			{
				// Only child elements named for segments are used, and each of their children is
				// parsed as one segment; children that do not parse as a segment are dropped.
				if (string.Compare(node.Name, IfcXml.Segments) != 0)
					continue;
				foreach (XmlNode nd in node.ChildNodes)
				{
					IfcSegment bc = Database.ParseXml<IfcSegment>(nd as XmlElement);
					if (bc != null)
						Segments.Add(bc);
				}
			}
			if (element.HasAttribute(IfcXml.SelfIntersect))
				Enum.TryParse(element.Attributes[IfcXml.SelfIntersect].Value, true, out mSelfIntersect);
		}
		internal override void WriteXml(XmlElement element, BaseClassIfc host, Dictionary<string, XmlElement> map)
		{
			base.WriteXml(element, host, map);
			// The segments element is appended even when the list is empty.
			XmlElement segs = element.OwnerDocument.CreateElement(IfcXml.Segments, Database.mXmlNamespace);
			element.AppendChild(segs);
			foreach (IfcSegment s in Segments)
				segs.AppendChild(s.WriteXml(element.OwnerDocument, "", this, map));
			setAttribute(element, IfcXml.SelfIntersect, mSelfIntersect.ToString().ToLower());
		}
		internal override bool Compare(BaseClassIfc other, double tol)
		{
			if (other is IfcCompositeCurve t)
			{
				// The comparison depends on order: segment i is compared only with segment i of
				// the other curve, and base.Compare runs only after every pair matches.
				List<IfcSegment> segs = Segments.ToList();
				List<IfcSegment> others = t.Segments.ToList();
				if (segs.Count != others.Count)
					return false;
				for (int i = 0; i < segs.Count; i++)
				{
					if (!segs[i].Compare(others[i], tol))
						return false;
				}
			}
			else
				return false;
			return base.Compare(other, tol);
		}
		internal override IfcRepresentationItem Simplify(IfcRoot.TessellationOptions options)
		{
			// Before IFC4 the curve is kept as it is, and only its segments are simplified in
			// place.
			if (options.Release < ReleaseVersion.IFC4)
			{
				Segments.ToList().ForEach(x => x.Simplify(options));
				return this;
			}
			double length = options.GenerateOptions.Tolerance;
			Rhino.Geometry.Curve c = Geometry(options.GenerateOptions, options.Cache);
			if (c == null)
				return this;
			Rhino.Geometry.PolyCurve pline = c as Rhino.Geometry.PolyCurve;
			IfcIndexedPolyCurve polycurve = null;
			if (pline != null)
			{
				polycurve = IfcIndexedPolyCurve.Create(Database, pline, new ConvertCurveOptions(length, length, 0.017453292519943295) { ConvertLines = IsCurve() }, new List<int>());
			}
			else
			{
				Rhino.Geometry.Polyline p = new Rhino.Geometry.Polyline();
				if (c.TryGetPolyline(out p))
				{
					bool zcoords = true;
					for (int i = 0; i < p.Count; i++)
					{
						if (Math.Abs(p[i].Z) > length)
						{
							zcoords = false;
							break;
						}
					}
					IfcCartesianPointList pl = null;
					// All points with |Z| no larger than the tolerance lead to a 2D point list; a
					// single point off that plane switches the whole list to 3D.
					if (zcoords)
						pl = new IfcCartesianPointList2D(Database, p.ConvertAll(x => new Rhino.Geometry.Point2d(x)));
					else
						pl = new IfcCartesianPointList3D(Database, p);
					polycurve = new IfcIndexedPolyCurve(pl);
				}
			}
			// A generated curve that is neither a PolyCurve nor a polyline leaves polycurve null,
			// so the original curve is returned.
			if (polycurve != null)
				ReplaceDatabase(polycurve);
			else
				return this;
			return polycurve;
		}
		internal override BaseClassIfc DuplicateCurve(DatabaseIfc dbTarget, DuplicateOptions options)
		{
			if (options.CommonGeometry)
			{
				IfcCompositeCurve newDup = dbTarget.Factory.Duplicate(this, options) as IfcCompositeCurve;
				string name = newDup.BuildStringSTEP(dbTarget.Release);
				// The key is the STEP argument string, which names the segments by step id, so a
				// cache hit needs the duplicated segments to have resolved to the same target
				// instances. On a hit the new duplicate is removed from the target and the cached
				// curve is returned.
				if (options.DuplicateCache.CompositeCurves.TryGetValue(name, out IfcCompositeCurve test))
				{
					dbTarget[newDup.StepId] = null;
					return test;
				}
				else
					options.DuplicateCache.CompositeCurves[name] = newDup;
				return newDup;
			}
			return null;
		}

		internal override int GetEndStepId()
		{
			IfcSegment s = Segments.LastOrDefault();
			if (s != null)
				return s.GetEndStepId();
			// With no segments the curve's own step id is returned.
			return StepId;
		}
		internal override Rhino.Geometry.Curve GenerateCurve(GeometryGenerateOptions options, IfcProduct.GeometryCache cache)
		{
			List<Rhino.Geometry.Point3d> pts = new List<Rhino.Geometry.Point3d>(mSegments.Count);
			Rhino.Geometry.Curve first = null;
			// i is left at the first segment that yields geometry; if that is also the last
			// segment, its curve is returned alone.
			int i = 0;
			for (; i < mSegments.Count; i++)
			{
				first = mSegments[i].Geometry(options, cache);
				if (first != null)
					break;
			}
			if (first == null)
				return null;
			if (i + 1 == mSegments.Count)
				return first;
			bool islinear = true;
			// For linear segments only end points are collected, so the start of each later
			// segment is not checked against the previous end. Segments without geometry are
			// skipped, and the first non-linear one sends everything to BuildPolyCurve. Three
			// linear segments give four points and a PolylineCurve, while one linear segment
			// followed only by empty ones gives a LineCurve.
			if (first.IsLinear(options.Tolerance))
			{
				pts.Add(first.PointAtStart);
				pts.Add(first.PointAtEnd);
				for (int j = i + 1; j < Segments.Count; j++)
				{
					first = mSegments[j].Geometry(options, cache);
					if (first != null)
					{
						if (first.IsLinear(options.Tolerance))
							pts.Add(first.PointAtEnd);
						else
						{
							islinear = false;
							break;
						}
					}
				}
			}
			else
				islinear = false;
			if (islinear)
			{
				if (pts.Count == 2)
					return new Rhino.Geometry.LineCurve(pts[0], pts[1]);
				return new Rhino.Geometry.PolylineCurve(pts);
			}
			return BuildPolyCurve(options, cache);
		}
		internal Rhino.Geometry.PolyCurve BuildPolyCurve(GeometryGenerateOptions options, IfcProduct.GeometryCache cache)
		{
			LIST<IfcSegment> segs = Segments;
			IfcSegment lastsegment = segs[segs.Count - 1];
			// Expects at least one segment with geometry; the first such one gives the start.
			Rhino.Geometry.Curve first = segs.Select(x => x.Geometry(options, cache)).FirstOrDefault(x => x != null);
			Rhino.Geometry.Point3d end_ = lastsegment.EndPoint(options, cache);
			Rhino.Geometry.PolyCurve pc = new Rhino.Geometry.PolyCurve();
			// Gaps and lengths are tested against half the tolerance: with a tolerance of 0.001, a
			// segment 0.0003 long is dropped and a 0.0007 gap is bridged.
			double toler = options.Tolerance / 2; 
			bool samepoints = false;
			Rhino.Geometry.Point3d lastEnd = Rhino.Geometry.Point3d.Unset;
			// When the last segment is not discontinuous and ends near the start of the first
			// geometry, measured as squared distance against DeviationTolerance, lastEnd is seeded
			// with that end point. The first appended segment is then snapped to it, and closing
			// is attempted after the loop.
			if (lastsegment.Transition != IfcTransitionCode.DISCONTINUOUS && end_.IsValid)
			{
				if (first.PointAtStart.DistanceToSquared(end_) < options.DeviationTolerance)
				{
					lastEnd = end_;
					samepoints = true;
				}
			}
			foreach (IfcSegment s in segs)
			{
				Rhino.Geometry.Curve curve = s.Geometry(options, cache);
				if (curve != null)
				{
					// A closed segment is skipped only when there is more than one segment.
					if (curve.IsClosed && segs.Count > 1)
						continue;
					double length = curve.GetLength(); 
					if (length < toler)
						continue;
					if (lastEnd.IsValid)
					{
						double d = curve.PointAtStart.DistanceTo(lastEnd);
						if (d > toler) 
						{
							// To bridge a gap, a linear span becomes a line from lastEnd and an
							// arc-like span becomes a three-point arc through lastEnd, its
							// midpoint and its end. Any other curve has its start point moved to
							// lastEnd.
							if (curve.IsLinear(options.Tolerance))
								curve = new Rhino.Geometry.LineCurve(lastEnd, curve.PointAtEnd);
							else if (CurveApproximation.TryFitArc(curve, options.Tolerance, out Rhino.Geometry.Arc arc))
								curve = new Rhino.Geometry.ArcCurve(new Rhino.Geometry.Arc(lastEnd, curve.PointAt(curve.Domain.Mid), curve.PointAtEnd)); 
							else
							{
								curve.MakeDeformable();
								curve.SetStartPoint(lastEnd);
							}
						}
						pc.Append(curve);
					}
					else
						pc.Append(curve);
					// A discontinuous transition, or a segment without geometry, clears lastEnd,
					// so the next segment is appended without bridging.
					lastEnd = s.Transition == IfcTransitionCode.DISCONTINUOUS ? Rhino.Geometry.Point3d.Unset : curve.PointAtEnd;
				}
				else
					lastEnd = Rhino.Geometry.Point3d.Unset;
			}
			if (samepoints && !pc.IsClosed)
			{
				if (pc.IsClosable(options.DeviationTolerance))
					pc.MakeClosed(options.DeviationTolerance);
				else
				{
					// When MakeClosed cannot be used, only a final arc or line segment is rebuilt
					// to end at the polycurve start; a final segment of any other type leaves the
					// curve open.
					Rhino.Geometry.Curve[] crvs = pc.DuplicateSegments();
					int last = crvs.Length - 1;
					Rhino.Geometry.Curve lastOne = crvs[last];
					if (lastOne is Rhino.Geometry.ArcCurve ac) 
					{
						Rhino.Geometry.Arc a = new Rhino.Geometry.Arc(lastOne.PointAtStart, ac.PointAtNormalizedLength(0.5), pc.PointAtStart);
						Rhino.Geometry.ArcCurve newseg = new Rhino.Geometry.ArcCurve(a);
						crvs[last] = newseg;
						pc = new Rhino.Geometry.PolyCurve();
						foreach (Rhino.Geometry.Curve c in crvs)
						{
							pc.Append(c);
						}
					}
					else if (lastOne is Rhino.Geometry.LineCurve lc)
					{
						Rhino.Geometry.LineCurve newseg = new Rhino.Geometry.LineCurve(lc.PointAtStart, pc.PointAtStart);
						crvs[last] = newseg;
						pc = new Rhino.Geometry.PolyCurve();
						foreach (Rhino.Geometry.Curve c in crvs)
							pc.Append(c);
					}
				}
			}
			return pc;
		}
		/// <summary>
		/// Decided by the first segment alone.
		/// </summary>
		internal override bool IsCurve() { return Segments[0].IsCurve(); }
		public IfcCompositeCurve(DatabaseIfc db, Rhino.Geometry.PolyCurve pc) : this(db, pc, new ConvertCurveOptions(db.Tolerance, db.Tolerance, 0.017453292519943295)) { }
		/// <summary>
		/// Each span of the PolyCurve becomes a same-sense, continuous segment directly, without
		/// the arc and line conversion done by the constructor that takes an octree.
		/// </summary>
		internal IfcCompositeCurve(DatabaseIfc db, Rhino.Geometry.PolyCurve pc, ConvertCurveOptions options) : base(db)
		{
			ZenviNia.Geometry.NodeOctree octree = new ZenviNia.Geometry.NodeOctree(db.Tolerance);
			System.Collections.Generic.List<Rhino.Geometry.Curve> curves = Enumerable.Range(0, pc.SegmentCount).Select(n => pc.SegmentCurve(n)).ToList();
			foreach (Rhino.Geometry.Curve curve in curves)
#pragma warning disable CS0612 // Type or member is obsolete
				mSegments.Add(new IfcCompositeCurveSegment(db, curve, true, IfcTransitionCode.CONTINUOUS, options, octree, new List<int>()));
#pragma warning restore CS0612 // Type or member is obsolete
		}
		internal IfcCompositeCurve(DatabaseIfc db, Rhino.Geometry.PolyCurve pc, ConvertCurveOptions options, List<int> polyItms) : this(db, pc, options, new ZenviNia.Geometry.NodeOctree(db.Tolerance), polyItms) { }
		internal IfcCompositeCurve(DatabaseIfc db, Rhino.Geometry.PolyCurve pc, ConvertCurveOptions options, ZenviNia.Geometry.NodeOctree octree, List<int> polyItms) : base(db)
		{
			// The curve's own step id is recorded before any of its segments add theirs.
			if (polyItms != null)
				polyItms.Add(StepId);
			CurveIntersections ips = Rhino.Geometry.Intersect.Intersection.CurveSelf(pc, db.Tolerance);
			if (ips != null && ips.Count > 0)
				mSelfIntersect = IfcLogicalEnum.TRUE;
			// The releases differ only in the second conversion argument: true before IFC4,
			// otherwise the inverse of GenerateAdvancedBreps.
			if (db.Release < ReleaseVersion.IFC4) 
			{
				Rhino.Geometry.PolyCurve polycurve = CurveApproximation.PolyCurveConvertArcLines(pc, true, options.DeviationTolerance, options.AngleTolerance, options.MaxArcRadius, false);
				BuildSegments(polycurve, options, octree, polyItms);
			}
			else
			{
				Rhino.Geometry.PolyCurve polycurve = CurveApproximation.PolyCurveConvertArcLines(pc, !options.GenerateAdvancedBreps, options.DeviationTolerance, options.AngleTolerance, options.MaxArcRadius, false);
				BuildSegments(polycurve, options, octree, polyItms);
			}
		}
		internal void BuildSegments(Rhino.Geometry.PolyCurve polycurve, ConvertCurveOptions options, ZenviNia.Geometry.NodeOctree octree, List<int> polyItms)
		{
			// If joining returns null, the converted input is used unchanged. Every resulting span
			// becomes a same-sense continuous segment that shares the given octree and step id
			// list.
			Rhino.Geometry.PolyCurve polyline = CurveApproximation.JoinAndCloseSegments(polycurve, options.ShortLineLength, options.Tolerance);
			if (polyline == null)
				polyline = polycurve;
			foreach (Rhino.Geometry.Curve curve in Enumerable.Range(0, polyline.SegmentCount).Select(n => polyline.SegmentCurve(n)).ToList())
			{
#pragma warning disable CS0612
				IfcCompositeCurveSegment cs = new IfcCompositeCurveSegment(Database, curve, true, IfcTransitionCode.CONTINUOUS, options, octree, polyItms);
				mSegments.Add(cs);
#pragma warning restore CS0612
			}
		}

		internal bool TryRebuild(double radiusAccuracyLimit, double angleAccuracyLimit)
		{
			// Rounding is removed before the polycurve is rebuilt, and it stays removed even when
			// this returns false.
			foreach (IfcCompositeCurveSegment segment in Segments)
				segment.RemoveRounding();
			Rhino.Geometry.PolyCurve crv = BuildPolyCurve(new GeometryGenerateOptions(radiusAccuracyLimit, radiusAccuracyLimit, angleAccuracyLimit), null);
			if (crv != null)
			{
				Rhino.Geometry.PolyCurve polycurve = CurveApproximation.BlendPolyCurveArcs(crv, radiusAccuracyLimit, angleAccuracyLimit);
				// The blended curve replaces the segments only when it has fewer spans than the
				// current nested segment count; otherwise the list is left as it stands.
				if (polycurve != null && polycurve.SegmentCount < CountNestedSegments())
				{
					ZenviNia.Geometry.NodeOctree octree = new ZenviNia.Geometry.NodeOctree(radiusAccuracyLimit);
					mSegments.Clear();
					BuildSegments(polycurve, new ConvertCurveOptions(radiusAccuracyLimit, radiusAccuracyLimit, angleAccuracyLimit) { ConvertLines = IsCurve() }, octree, new List<int>());
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Segment domain widths are summed from zero: domains [0,5] and [2,4] give [0,7]. Null
		/// segments are skipped.
		/// </summary>
		internal override Rhino.Geometry.Interval GetDomain()
		{
			double length = 0;
			for (int i = 0; i < mSegments.Count; i++)
			{
				IfcSegment s = mSegments[i];
				if (s != null)
				{
					Rhino.Geometry.Interval ii = s.GetDomain();
					length += (ii.Max - ii.Min);
				}
			}
			return new Rhino.Geometry.Interval(0, length);
		}
		internal double GetLengthWithinTolerance(double linear, double angular)
		{
			double offset = 0;
			double length = 0;
			foreach (IfcSegment s in Segments)
			{
				double sOffSet = s.TessellationLength(out Rhino.Geometry.Interval ii);
				length += (ii.Max - ii.Min);
				offset += sOffSet;
			}
			// The summed length is returned only when linear plus angular is below the summed
			// tessellation offsets; otherwise the result is NaN.
			if ((linear + angular) < offset)
				return length;
			return double.NaN;
		}
		public override Rhino.Geometry.BoundingBox GetBoundingBox(bool accurate, double tol)
		{
			// Starts from an empty box, so a curve without segments returns an empty box.
			Rhino.Geometry.BoundingBox bb = Rhino.Geometry.BoundingBox.Empty;
			Segments.ToList().ForEach(x => bb.Union(x.GetBoundingBox(accurate, tol)));
			return bb;
		}
		internal override void Scale(double factor)
		{
			Segments.ToList().ForEach(x => x.Scale(factor));
		}

		internal override int CountNestedSegments()
		{
			return Segments.Select(x => x.CountNestedSegments()).Sum();
		}
	}
}
