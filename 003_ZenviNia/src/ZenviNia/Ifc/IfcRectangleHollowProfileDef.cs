/*
 * Builds a hollow rectangular profile by adding a wall thickness and optional inner and outer
 * fillet radii to the inherited rectangle. It stores these values through JSON, STEP and XML,
 * compares them when detecting duplicates, and turns them into Rhino curves for the outer and
 * inner boundaries. NaN marks an unset fillet radius: the JSON and XML writers skip it, STEP
 * writes "$", and geometry treats it as a sharp corner. Each reader and writer runs the base class
 * first, so the three added values follow the inherited ones in the same order. getProfileCurves
 * returns the outer loop and then any inner loop, while CreateCurve returns only the outer
 * boundary.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System.Xml;
using System.Linq;
using System.Collections.Concurrent;
using Rhino.Geometry;
using ZenviNia.STEP;

namespace ZenviNia.Ifc
{
	[Serializable]
	public class IfcRectangleHollowProfileDef : IfcRectangleProfileDef
	{
		/// <summary>
		/// Has no initializer, so the parameterless constructor leaves it at 0 until a reader fills
		/// it.
		/// </summary>
		internal double mWallThickness;
		public double WallThickness { get { return mWallThickness; } set { mWallThickness = value; } }
		public double InnerFilletRadius { get { return mInnerFilletRadius; } set { mInnerFilletRadius = value; } }
		public double OuterFilletRadius { get { return mOuterFilletRadius; } set { mOuterFilletRadius = value; } }
		/// <summary>
		/// NaN means no radius was given, and every writer checks this with IsNaN, so keep NaN
		/// rather than 0 for an absent radius.
		/// </summary>
		internal double mInnerFilletRadius = double.NaN;
		internal double mOuterFilletRadius = double.NaN;

		internal IfcRectangleHollowProfileDef() : base () { }
		/// <summary>
		/// Copy constructor used when duplicating into database m; radii are copied as they are,
		/// including NaN.
		/// </summary>
		internal IfcRectangleHollowProfileDef(DatabaseIfc m, IfcRectangleHollowProfileDef p, DuplicateOptions options) : base(m, p, options) { mWallThickness = p.mWallThickness; mInnerFilletRadius = p.mInnerFilletRadius;  mOuterFilletRadius = p.mOuterFilletRadius; }
		/// <summary>
		/// Radii stay NaN here, so a profile made this way has sharp corners until the radii are
		/// set.
		/// </summary>
		public IfcRectangleHollowProfileDef(DatabaseIfc m, string name, double xDim, double yDim, double wallThickness ) : base(m, name, xDim, yDim) { mWallThickness = wallThickness; }

		internal override void parseJSON(JObject jObj)
		{
			base.parseJSON(jObj);
			// Runs after base.parseJSON, so the inherited rectangle fields are already in place
			// when these three are read.
			WallThickness = extractDouble(jObj[CNST_WALLTHICKNESS]);
			mInnerFilletRadius = extractDouble(jObj[CNST_INNERFILLETRADIUS]);
			mOuterFilletRadius = extractDouble(jObj[CNST_OUTERFILLETRADIUS]);
		}
		protected override void setJSON(JObject obj, BaseClassIfc host, SetJsonOptions options)
		{
			base.setJSON(obj, host, options);
			// Wall thickness is always written; a radius key is written only when that radius is
			// not NaN.
			obj[CNST_WALLTHICKNESS] = WallThickness;
			if (!double.IsNaN(mInnerFilletRadius))
				obj[CNST_INNERFILLETRADIUS] = InnerFilletRadius;
			if (!double.IsNaN(mOuterFilletRadius))
				obj[CNST_OUTERFILLETRADIUS] = OuterFilletRadius;
		}

		internal override void ReadStep(string str, ref int pos, ReleaseVersion schema, int nestedIndex, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.ReadStep(str, ref pos, schema, nestedIndex, dictionary);
			// These three reads must follow the base attributes in exactly this order, the same
			// order that BuildStringSTEP writes them.
			mWallThickness = ParserSTEP.StripDouble(str, ref pos, nestedIndex);
			mInnerFilletRadius = ParserSTEP.StripDouble(str, ref pos, nestedIndex);
			mOuterFilletRadius = ParserSTEP.StripDouble(str, ref pos, nestedIndex);
		}

		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			// A radius that is NaN or below DatabaseHelper.Tolerance is written as "$". For
			// example, an unset inner radius with an outer radius of 2 appends ", t, $, 2" to the
			// base text, where t is the wall thickness. A zero radius therefore also goes out as
			// unset.
			return base.BuildStringSTEP(release) + ", " + ToStringInvariant(mWallThickness) + (double.IsNaN(mInnerFilletRadius) || mInnerFilletRadius < DatabaseHelper.Tolerance ? ", $, " : ", " + ToStringInvariant(mInnerFilletRadius) + ", ")
				 + (double.IsNaN(mOuterFilletRadius) || mOuterFilletRadius < DatabaseHelper.Tolerance ? "$" : ToStringInvariant(mOuterFilletRadius));
		}
		internal override void ReadXml(XmlElement xml)
		{
			base.ReadXml(xml);
			// A missing attribute leaves the current value, so an absent radius stays NaN.
			if (xml.HasAttribute(CNST_WALLTHICKNESS))
				mWallThickness = double.Parse(xml.Attributes[CNST_WALLTHICKNESS].Value);
			if (xml.HasAttribute(CNST_INNERFILLETRADIUS))
				mInnerFilletRadius = double.Parse(xml.Attributes[CNST_INNERFILLETRADIUS].Value);
			if (xml.HasAttribute(CNST_OUTERFILLETRADIUS))
				mOuterFilletRadius = double.Parse(xml.Attributes[CNST_OUTERFILLETRADIUS].Value);
		}

		internal override void WriteXml(XmlElement xml, BaseClassIfc host, Dictionary<string, XmlElement> dictionary)
		{
			base.WriteXml(xml, host, dictionary);
			xml.SetAttribute(CNST_WALLTHICKNESS, (mWallThickness).ToString());
			if(!double.IsNaN(mInnerFilletRadius))
				xml.SetAttribute(CNST_INNERFILLETRADIUS, (mInnerFilletRadius).ToString());
			if (!double.IsNaN(mOuterFilletRadius))
				xml.SetAttribute(CNST_OUTERFILLETRADIUS, (mOuterFilletRadius).ToString());
		}
		/// <summary>
		/// Matches only another hollow rectangle that the base comparison also accepts, with
		/// thickness, both radii and the Y dimension each within tol.
		/// </summary>
		internal override bool isDuplicate(BaseClassIfc obj, double tol)
		{
			if (obj is IfcRectangleHollowProfileDef si)
			{
				if (base.isDuplicate(si, tol))
				{
					// Wall thickness and fillet radii must match within tol before the Y dimension is compared.
					if (Math.Abs(mWallThickness - si.mWallThickness) < tol && sameRadius(mInnerFilletRadius, si.mInnerFilletRadius, tol) && sameRadius(mOuterFilletRadius, si.mOuterFilletRadius, tol))
						return Math.Abs(mYDim - si.mYDim) < tol;
				}
			}
			return false;
		}
		/// <summary>
		/// Two NaN radii count as equal, and NaN against any number counts as different. So NaN and
		/// 0 differ, even though both draw as a sharp corner.
		/// </summary>
		private static bool sameRadius(double a, double b, double tol)
		{
			if (double.IsNaN(a) || double.IsNaN(b))
				return double.IsNaN(a) && double.IsNaN(b);
			return Math.Abs(a - b) < tol;
		}
		internal IfcRectangleHollowProfileDef(DatabaseIfc m, string name, double xDim, double yDim, double wallThickness, List<int> reps) : base(m, name, xDim, yDim, reps) { mWallThickness = wallThickness; }

		internal override string GetIdsEntityType()
		{
			return "";
		}
		/// <summary>
		/// Returns the outer loop, then the inner loop when one exists. Both are drawn centred on
		/// the origin and then moved by Transform().
		/// </summary>
		protected override List<Curve> getProfileCurves(IfcRepresentationItem.GeometryGenerateOptions options, IfcProduct.GeometryCache cache)
		{
			List<Curve> c = new List<Curve>();
			double t = options.DeviationTolerance;
			bool precise = options.Precise;
			// When the options are not precise, both fillets are dropped (radius 0), so only
			// straight polylines are produced.
			double outerRadius = double.IsNaN(mOuterFilletRadius) || !precise ? 0 : mOuterFilletRadius;
			double innerRadius = double.IsNaN(mInnerFilletRadius) || !precise ? 0 : mInnerFilletRadius;
			// An outer radius below the deviation tolerance gives a sharp rectangle, closed by
			// repeating its first point.
			if (outerRadius < t)
			{
				double x = mXDim / 2, y = mYDim / 2;
				Polyline pl = new Polyline();
				pl.Add(new Point3d(-x, -y, 0));
				pl.Add(new Point3d(-x, y, 0));
				pl.Add(new Point3d(x, y, 0));
				pl.Add(new Point3d(x, -y, 0));
				pl.Add(new Point3d(-x, -y, 0));
				// Transform() places the curve in the profile's position; each loop is built in
				// local coordinates first and then transformed.
				pl.Transform(Transform());
				c.Add(new PolylineCurve(pl));
			}
			else
			{
				double xDim = mXDim, yDim = mYDim;
				Curve curve = null;
				// A radius equal to half the width makes the short ends fully round. For example,
				// X 100, Y 200 and r 50 give ySeg 50: straight sides from y -50 to 50, and arcs
				// through (0, ±100).
				if (Math.Abs(xDim - 2 * outerRadius) < t)
				{
					if (Math.Abs(yDim - 2 * outerRadius) < t)
						curve = new ArcCurve(new Circle(mOuterFilletRadius));
					else
					{
						PolyCurve pcurve = new PolyCurve();
						double ySeg = yDim * 0.5 - outerRadius, xMid = xDim * 0.5;
						pcurve.Append(new Line(-xMid, -ySeg, 0, -xMid, ySeg, 0));
						pcurve.Append(new Arc(new Point3d(-xMid, ySeg, 0), new Point3d(0, mYDim * .5, 0), new Point3d(xMid, ySeg, 0)));
						pcurve.Append(new Line(xMid, ySeg, 0, xMid, -ySeg, 0));
						pcurve.Append(new Arc(new Point3d(xMid, -ySeg, 0), new Point3d(0, -mYDim * .5, 0), new Point3d(-xMid, -ySeg, 0)));
						curve = pcurve;
					}
				}
				else if (Math.Abs(yDim - 2 * outerRadius) < options.DeviationTolerance)
				{
					PolyCurve pcurve = new PolyCurve();
					double xSeg = xDim * 0.5 - outerRadius, yMid = yDim * 0.5;
					pcurve.Append(new Line(-xSeg, yMid, 0, xSeg, yMid, 0));
					pcurve.Append(new Arc(new Point3d(xSeg, yMid, 0), new Point3d(mXDim * .5, 0, 0), new Point3d(xSeg, -yMid, 0)));
					pcurve.Append(new Line(xSeg, -yMid, 0, -xSeg, -yMid, 0));
					pcurve.Append(new Arc(new Point3d(-xSeg, -yMid, 0), new Point3d(-mXDim * .5, 0, 0), new Point3d(-xSeg, yMid, 0)));
					curve = pcurve;
				}
				else
				{
					PolyCurve pcurve = new PolyCurve();
					// General case with four edges and four quarter arcs, each arc given by start
					// point, start tangent and end point. For example, X 200, Y 100 and r 10 give
					// xSeg 90 and ySeg 40: the top edge runs from (-90, 50) to (90, 50), then an
					// arc starts tangent to +X and ends at (100, 40).
					double xMid = xDim * 0.5, xSeg = xMid - outerRadius, yMid = yDim * 0.5, ySeg = yMid - outerRadius;
					pcurve.Append(new Line(-xSeg, yMid, 0, xSeg, yMid, 0));
					pcurve.Append(new Arc(new Point3d(xSeg, yMid, 0), Vector3d.XAxis, new Point3d(xMid, ySeg, 0)));
					pcurve.Append(new Line(xMid, ySeg, 0, xMid, -ySeg, 0));
					pcurve.Append(new Arc(new Point3d(xMid, -ySeg, 0), -Vector3d.YAxis, new Point3d(xSeg, -yMid, 0)));
					pcurve.Append(new Line(xSeg, -yMid, 0, -xSeg, -yMid, 0));
					pcurve.Append(new Arc(new Point3d(-xSeg, -yMid, 0), -Vector3d.XAxis, new Point3d(-xMid, -ySeg, 0)));
					pcurve.Append(new Line(-xMid, -ySeg, 0, -xMid, ySeg, 0));
					pcurve.Append(new Arc(new Point3d(-xMid, ySeg, 0), Vector3d.YAxis, new Point3d(-xSeg, yMid, 0)));
					curve = pcurve;
				}
				curve.Transform(Transform());
				c.Add(curve);
			}
			// An inner radius below the tolerance gives a sharp inner rectangle.
			if (innerRadius < options.DeviationTolerance)
			{
				// The inner half-sizes are the outer half-sizes minus the wall. For example, 100 ×
				// 50 with a wall of 5 gives x 45 and y 20.
				double x = mXDim / 2 - mWallThickness, y = mYDim / 2 - mWallThickness;
				// The cavity is skipped when the wall is too thin or the opening collapses, and
				// the result is then the outer loop alone.
				if (mWallThickness > t && x > t && y > t)
				{
					Polyline pl = new Polyline();
					pl.Add(new Point3d(-x, -y, 0));
					pl.Add(new Point3d(-x, y, 0));
					pl.Add(new Point3d(x, y, 0));
					pl.Add(new Point3d(x, -y, 0));
					pl.Add(new Point3d(-x, -y, 0));
					pl.Transform(Transform());
					c.Add(new PolylineCurve(pl));
				}
				return c;
			}
			// The filleted inner loop uses the cavity size X − 2w by Y − 2w and the same three
			// cases as the outer loop. No wall or size check is made on this path.
			double xD = mXDim - 2 * mWallThickness;
			double yD = mYDim - 2 * mWallThickness;
			Curve cur = null;
			if (Math.Abs(xD - 2 * innerRadius) < t)
			{
				if (Math.Abs(yD - 2 * innerRadius) < t)
					cur = new ArcCurve(new Circle(innerRadius));
				else
				{
					PolyCurve pcurve = new PolyCurve();
					double ySeg = yD * 0.5 - innerRadius, xMid = xD * 0.5;
					pcurve.Append(new Line(-xMid, -ySeg, 0, -xMid, ySeg, 0));
					pcurve.Append(new Arc(new Point3d(-xMid, ySeg, 0), new Point3d(0, yD * .5, 0), new Point3d(xMid, ySeg, 0)));
					pcurve.Append(new Line(xMid, ySeg, 0, xMid, -ySeg, 0));
					pcurve.Append(new Arc(new Point3d(xMid, -ySeg, 0), new Point3d(0, -yD * .5, 0), new Point3d(-xMid, -ySeg, 0)));
					cur = pcurve;
				}
			}
			else if (Math.Abs(yD - 2 * innerRadius) < t)
			{
				PolyCurve pcurve = new PolyCurve();
				double xSeg = xD * 0.5 - innerRadius, yMid = yD * 0.5;
				pcurve.Append(new Line(-xSeg, yMid, 0, xSeg, yMid, 0));
				pcurve.Append(new Arc(new Point3d(xSeg, yMid, 0), new Point3d(xD * .5, 0, 0), new Point3d(xSeg, -yMid, 0)));
				pcurve.Append(new Line(xSeg, -yMid, 0, -xSeg, -yMid, 0));
				pcurve.Append(new Arc(new Point3d(-xSeg, -yMid, 0), new Point3d(-xD * .5, 0, 0), new Point3d(-xSeg, yMid, 0)));
				cur = pcurve;
			}
			else
			{
				PolyCurve pcurve = new PolyCurve();
				double xMid = xD * 0.5, xSeg = xMid - innerRadius, yMid = yD * 0.5, ySeg = yMid - innerRadius;
				pcurve.Append(new Line(-xSeg, yMid, 0, xSeg, yMid, 0));
				pcurve.Append(new Arc(new Point3d(xSeg, yMid, 0), new Vector3d(1, 0, 0), new Point3d(xMid, ySeg, 0)));
				pcurve.Append(new Line(xMid, ySeg, 0, xMid, -ySeg, 0));
				pcurve.Append(new Arc(new Point3d(xMid, -ySeg, 0), new Vector3d(0, -1, 0), new Point3d(xSeg, -yMid, 0)));
				pcurve.Append(new Line(xSeg, -yMid, 0, -xSeg, -yMid, 0));
				pcurve.Append(new Arc(new Point3d(-xSeg, -yMid, 0), new Vector3d(-1, 0, 0), new Point3d(-xMid, -ySeg, 0)));
				pcurve.Append(new Line(-xMid, -ySeg, 0, -xMid, ySeg, 0));
				pcurve.Append(new Arc(new Point3d(-xMid, ySeg, 0), new Vector3d(0, 1, 0), new Point3d(-xSeg, yMid, 0)));
				cur = pcurve;
			}
			// Uses the same Transform() as the outer loop, so both loops stay aligned.
			cur.Transform(Transform());
			c.Add(cur);
			return c;
		}

		/// <summary>
		/// Builds only the outer boundary and leaves the cavity out.
		/// </summary>
		internal override Curve CreateCurve(IfcRepresentationItem.GeometryGenerateOptions options, IfcProduct.GeometryCache cache)
		{
			Curve curve = null;
			// Without precise output or profile fillets, the base rectangle is built from a copy
			// of the options with Precise turned off.
			if (!options.Precise || !options.ProfileFillets)
			{
				return base.CreateCurve(new IfcRepresentationItem.GeometryGenerateOptions(options) { Precise = false }, cache);
			}
			double outerRadius = mOuterFilletRadius;
			// An unset or near-zero outer radius also falls back to the base rectangle.
			if (double.IsNaN(outerRadius) || outerRadius < options.DeviationTolerance)
				return base.CreateCurve(new IfcRepresentationItem.GeometryGenerateOptions(options) { Precise = false }, cache);
			else
			{
				// Uses the same three cases as the outer loop in getProfileCurves (round ends
				// along Y, round ends along X, or four rounded corners), with the stored outer
				// radius read directly.
				if (Math.Abs(mXDim - 2 * outerRadius) < options.DeviationTolerance)
				{
					if (Math.Abs(mYDim - 2 * outerRadius) < options.DeviationTolerance)
						curve = new ArcCurve(new Circle(mOuterFilletRadius));
					else
					{
						PolyCurve pcurve = new PolyCurve();
						double ySeg = mYDim * 0.5 - mOuterFilletRadius, xMid = mXDim * 0.5;
						pcurve.Append(new Line(-xMid, -ySeg, 0, -xMid, ySeg, 0));
						pcurve.Append(new Arc(new Point3d(-xMid, ySeg, 0), new Point3d(0, mYDim * .5, 0), new Point3d(xMid, ySeg, 0)));
						pcurve.Append(new Line(xMid, ySeg, 0, xMid, -ySeg, 0));
						pcurve.Append(new Arc(new Point3d(xMid, -ySeg, 0), new Point3d(0, -mYDim * .5, 0), new Point3d(-xMid, -ySeg, 0)));
						curve = pcurve;
					}
				}
				else if (Math.Abs(mYDim - 2 * outerRadius) < options.DeviationTolerance)
				{
					PolyCurve pcurve = new PolyCurve();
					double xSeg = mXDim * 0.5 - mOuterFilletRadius, yMid = mYDim * 0.5;
					pcurve.Append(new Line(-xSeg, yMid, 0, xSeg, yMid, 0));
					pcurve.Append(new Arc(new Point3d(xSeg, yMid, 0), new Point3d(mXDim * .5, 0, 0), new Point3d(xSeg, -yMid, 0)));
					pcurve.Append(new Line(xSeg, -yMid, 0, -xSeg, -yMid, 0));
					pcurve.Append(new Arc(new Point3d(-xSeg, -yMid, 0), new Point3d(-mXDim * .5, 0, 0), new Point3d(-xSeg, yMid, 0)));
					curve = pcurve;
				}
				else
				{
					PolyCurve pcurve = new PolyCurve();
					double xMid = mXDim * 0.5, xSeg = xMid - mOuterFilletRadius, yMid = mYDim * 0.5, ySeg = yMid - mOuterFilletRadius;
					pcurve.Append(new Line(-xSeg, yMid, 0, xSeg, yMid, 0));
					pcurve.Append(new Arc(new Point3d(xSeg, yMid, 0), Vector3d.XAxis, new Point3d(xMid, ySeg, 0)));
					pcurve.Append(new Line(xMid, ySeg, 0, xMid, -ySeg, 0));
					pcurve.Append(new Arc(new Point3d(xMid, -ySeg, 0), -Vector3d.YAxis, new Point3d(xSeg, -yMid, 0)));
					pcurve.Append(new Line(xSeg, -yMid, 0, -xSeg, -yMid, 0));
					pcurve.Append(new Arc(new Point3d(-xSeg, -yMid, 0), -Vector3d.XAxis, new Point3d(-xMid, -ySeg, 0)));
					pcurve.Append(new Line(-xMid, -ySeg, 0, -xMid, ySeg, 0));
					pcurve.Append(new Arc(new Point3d(-xMid, ySeg, 0), Vector3d.YAxis, new Point3d(-xSeg, yMid, 0)));
					curve = pcurve;
				}
			}
			curve.Transform(Transform());
			return curve;
		}
	}
}
