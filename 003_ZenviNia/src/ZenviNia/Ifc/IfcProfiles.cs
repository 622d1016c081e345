/*
 * Models IFC profile (cross-section) definitions, the property sets attached to them and the
 * external-reference links that tie them to libraries. Each type can be written as STEP arguments
 * and read back, and profile types can also be written to and read from JSON. Parametric profiles
 * list their numeric attributes once, through a Dims visitor. That single ordered walk drives STEP
 * output and parsing, JSON, copying between databases and duplicate checks, so the order inside
 * each Dims is the attribute order. Geometry comes from getProfileCurves, outer boundary first:
 * parametric types build a closed outline around the origin with the shared Outline helper and
 * then move it by Position, while getIfcShape goes the other way, turning a planar Rhino curve
 * into a circle or an arbitrary closed profile. Property sets and reference relationships keep
 * inverse lists on the profile, filled in their constructors and again by PostParse after links
 * are resolved.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Rhino.Geometry;
using ZenviNia.STEP;

namespace ZenviNia.Ifc
{
    public enum IfcProfileTypeEnum { CURVE, AREA }
    /// <summary>
    /// Static and mutable, so a value assigned here is seen by every reader in the process; 1e-9 is
    /// only the starting value.
    /// </summary>
    public static class DatabaseHelper { public static double Tolerance = 1e-9; }

    /// <summary>Profile (cross-section) definitions; a plain IfcProfileDef carries only a name.</summary>
    [Serializable]
    public partial class IfcProfileDef : BaseClassIfc
    {
        internal const string CNST_WALLTHICKNESS = "WallThickness", CNST_INNERFILLETRADIUS = "InnerFilletRadius", CNST_OUTERFILLETRADIUS = "OuterFilletRadius";
        /// <summary>
        /// Starts as AREA; the open-profile constructor switches it to CURVE, and STEP or JSON
        /// parsing overwrites it from the input.
        /// </summary>
        internal IfcProfileTypeEnum mProfileType = IfcProfileTypeEnum.AREA;
        /// <summary>
        /// Kept non-null because the Name setter turns null into an empty string; setJSON leaves
        /// the key out when it is empty.
        /// </summary>
        internal string mProfileName = "";
        internal List<IfcSweptAreaSolid> mSweptSolids = new List<IfcSweptAreaSolid>();
        /// <summary>
        /// Inverse list filled by IfcProfileProperties, both in its constructor and in PostParse
        /// after a file is read, with a Contains check against repeats.
        /// </summary>
        internal List<IfcProfileProperties> mHasProperties = new List<IfcProfileProperties>();
        /// <summary>
        /// Inverse list filled by IfcExternalReferenceRelationship.PostParse for every relationship
        /// that names this profile among its related objects.
        /// </summary>
        internal List<IfcExternalReferenceRelationship> mHasExternalReference = new List<IfcExternalReferenceRelationship>();
        public string Name { get { return mProfileName; } set { mProfileName = value ?? ""; } }
        public IfcProfileTypeEnum ProfileType { get { return mProfileType; } set { mProfileType = value; } }
        public List<IfcProfileProperties> HasProperties { get { return mHasProperties; } }
        public List<IfcExternalReferenceRelationship> HasExternalReference { get { return mHasExternalReference; } }
        internal IfcProfileDef() : base() { }
        /// <summary>
        /// Name goes through the property setter, so a null name is stored as an empty string.
        /// </summary>
        public IfcProfileDef(DatabaseIfc db, string name) : base(db) { Name = name; }
        /// <summary>
        /// Copies only the profile type and name; property sets, external references and swept
        /// solids are not carried over here, and subclasses copy their own attributes in their own
        /// duplicate constructors.
        /// </summary>
        protected IfcProfileDef(DatabaseIfc db, IfcProfileDef p, DuplicateOptions options) : base(db, p, options) { mProfileType = p.mProfileType; mProfileName = p.mProfileName; }
        /// <summary>
        /// Returns NaN for a missing token or for text that does not parse. Parsing uses the
        /// invariant culture with NumberStyles.Float, so "0.25" and "2.5E-1" both give 0.25 on any
        /// machine, while "0,25" is rejected and yields NaN.
        /// </summary>
        internal static double extractDouble(JToken token) { if (token == null) return double.NaN; double d; return double.TryParse(token.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : double.NaN; }
        /// <summary>
        /// Delegates to ParserSTEP.DoubleToString so numbers use the same text form as the STEP
        /// writer.
        /// </summary>
        internal static string ToStringInvariant(double d) { return ParserSTEP.DoubleToString(d); }
        internal virtual string GetIdsEntityType() { return StepClassName; }
        /// <summary>The profile's outer boundary in its own XY plane.</summary>
        internal virtual Curve CreateCurve(IfcRepresentationItem.GeometryGenerateOptions options, IfcProduct.GeometryCache cache) { List<Curve> c = getProfileCurves(options, cache); return c == null || c.Count == 0 ? null : c[0]; }
        /// <summary>
        /// Forwards to CreateCurve with the same arguments, so any subclass override of CreateCurve
        /// is used here as well.
        /// </summary>
        internal Curve hmx(IfcRepresentationItem.GeometryGenerateOptions options, IfcProduct.GeometryCache cache) { return CreateCurve(options, cache); }
        /// <summary>All boundaries, outer first.</summary>
        protected virtual List<Curve> getProfileCurves(IfcRepresentationItem.GeometryGenerateOptions options, IfcProduct.GeometryCache cache) { return new List<Curve>(); }
        /// <summary>
        /// Public entry point that builds the curves without a geometry cache, passing null through
        /// to getProfileCurves.
        /// </summary>
        public List<Curve> ProfileCurves(IfcRepresentationItem.GeometryGenerateOptions options) { return getProfileCurves(options, null); }
        /// <summary>Box of the profile's curves after transform.</summary>
        public BoundingBox GetBoundingBox(Transform transform, IfcRepresentationItem.GeometryGenerateOptions options, IfcProduct.GeometryCache cache)
        {
            // Starting from BoundingBox.Empty means a profile with no curves returns an empty,
            // invalid box rather than a box at the origin.
            BoundingBox bb = BoundingBox.Empty;
            // Each curve is measured after the transform is applied to it, so the box is
            // axis-aligned in the transformed space rather than a transformed copy of the local
            // box.
            foreach (Curve c in getProfileCurves(options, cache)) bb.Union(c.GetBoundingBox(transform));
            return bb;
        }
        /// <summary>Profile for a planar closed curve: rectangles and circles by parameters, other outlines as arbitrary closed profiles.</summary>
        public static IfcProfileDef getIfcShape(DatabaseIfc db, string name, Curve curve, IfcRepresentationItem.ConvertCurveOptions options, List<int> ids)
        {
            // Tolerance comes from the conversion options when they are given, otherwise from the
            // database; it drives both the arc test and the off-origin test below.
            double tol = options == null ? db.Tolerance : options.Tolerance;
            Arc arc;
            // Takes the circle path only for a full circle whose plane normal is parallel or
            // anti-parallel to world Z; IsParallelTo returns 1 or -1 in those cases and 0
            // otherwise, so a tilted circle falls through to the general conversion.
            if (curve.TryGetArc(out arc, tol) && arc.IsCircle && arc.Plane.ZAxis.IsParallelTo(Vector3d.ZAxis) != 0)
            {
                // Rebuilt from the arc's plane and radius so that only the radius and centre are
                // used below.
                Circle circle = new Circle(arc.Plane, arc.Radius);
                IfcCircleProfileDef c = new IfcCircleProfileDef(db, name, circle.Radius);
                // A centre farther than tol from the origin becomes a 2D placement with X
                // direction (1,0); the centre's Z and any in-plane rotation of the arc's plane are
                // not kept. Example: radius 50 centred at (100, 0, 0) gives radius 50 placed at
                // (100, 0), while a centred circle keeps a null Position.
                if (circle.Center.DistanceTo(Point3d.Origin) > tol) c.Position = new IfcAxis2Placement2D(db, new Point2d(circle.Center.X, circle.Center.Y), new Vector2d(1, 0));
                // Appends the new profile's StepId to the caller's list; the placement's id is not
                // added here.
                ids.Add(c.StepId);
                return c;
            }
            // Any curve that is not a suitable circle goes to IfcBoundedCurve.Convert, which
            // receives the same ids list.
            IfcBoundedCurve bc = IfcBoundedCurve.Convert(db, curve, options, null, ids);
            // A curve that cannot be converted yields null instead of a profile, and no profile id
            // is appended.
            if (bc == null) return null;
            // The profile takes its database from the converted curve through the
            // IfcArbitraryClosedProfileDef constructor.
            IfcArbitraryClosedProfileDef result = new IfcArbitraryClosedProfileDef(name, bc);
            ids.Add(result.StepId);
            return result;
        }
        /// <summary>
        /// Forwards unchanged to getIfcShape.
        /// </summary>
        internal static IfcProfileDef hna(DatabaseIfc db, string name, Curve curve, IfcRepresentationItem.ConvertCurveOptions options, List<int> ids) { return getIfcShape(db, name, curve, options, ids); }
        protected override void setJSON(JObject obj, BaseClassIfc host, SetJsonOptions options)
        {
            base.setJSON(obj, host, options);
            // Writes the enum name, for example "AREA", on every call.
            obj["ProfileType"] = mProfileType.ToString();
            // The name key is left out when empty, and parseJSON then keeps the empty default, so
            // an empty name survives a round trip.
            if (!string.IsNullOrEmpty(mProfileName)) obj["ProfileName"] = mProfileName;
        }
        internal override void parseJSON(JObject job)
        {
            base.parseJSON(job);
            // Matches the enum name ignoring case, so "area" and "AREA" both read as AREA; a
            // missing key leaves the current value in place.
            JToken t = job["ProfileType"]; if (t != null) Enum.TryParse(t.ToString(), true, out mProfileType);
            t = job["ProfileName"]; if (t != null) mProfileName = t.ToString();
        }
        /// <summary>
        /// Produces the first two STEP arguments, the enum between dots followed by Str of the
        /// name. Every subclass appends its own arguments after these, so this order begins every
        /// profile entity.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return "." + mProfileType + ".," + Str(mProfileName); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            // Reads in the same order BuildStringSTEP writes, advancing pos past each field so
            // subclass parsing continues from there; AREA is passed to StripEnum as the default
            // value.
            mProfileType = ParserIfc.StripEnum(str, ref pos, len, IfcProfileTypeEnum.AREA);
            mProfileName = ParserSTEP.StripString(str, ref pos, len);
        }
        /// <summary>
        /// Two profiles count as duplicates only when their runtime types match exactly and their
        /// names are equal. tol is not used at this level; parametric subclasses add a dimension
        /// check on top.
        /// </summary>
        internal override bool isDuplicate(BaseClassIfc other, double tol) { return other is IfcProfileDef p && p.GetType() == GetType() && p.mProfileName == mProfileName; }
        /// <summary>
        /// Builds a closed polyline in the XY plane from flat x,y pairs. The first point is
        /// appended again to close it, so n pairs give n+1 vertices. Callers pass at least one
        /// pair, and an unpaired trailing value is ignored by the loop bound.
        /// </summary>
        protected static Curve Outline(params double[] xy)
        {
            Polyline pl = new Polyline();
            for (int i = 0; i + 1 < xy.Length; i += 2) pl.Add(new Point3d(xy[i], xy[i + 1], 0));
            pl.Add(pl[0]);
            return new PolylineCurve(pl);
        }
    }

    /// <summary>Visits each dimension of a parameterized profile: its attribute name, value and setter.</summary>
    internal delegate void DimVisitor(string name, Func<double> get, Action<double> set);
    [Serializable]
    public abstract partial class IfcParameterizedProfileDef : IfcProfileDef
    {
        /// <summary>
        /// Null leaves the outline where Outline builds it, centred on the origin, and Transform()
        /// then returns identity.
        /// </summary>
        internal IfcAxis2Placement2D mPosition = null;
        public IfcAxis2Placement2D Position { get { return mPosition; } set { mPosition = value; } }
        protected IfcParameterizedProfileDef() : base() { }
        protected IfcParameterizedProfileDef(DatabaseIfc db, string name) : base(db, name) { }
        protected IfcParameterizedProfileDef(DatabaseIfc db, IfcParameterizedProfileDef p, DuplicateOptions options) : base(db, p, options)
        {
            // The placement is copied through the target database's factory so the copy belongs to
            // db.
            if (p.mPosition != null) mPosition = db.Factory.Duplicate(p.mPosition, options);
            // Copies dimensions by reading every value from the source in Dims order, then
            // replaying them into this object in the same order. This works because both objects
            // have the same Dims sequence. The virtual call runs from a base constructor, but C#
            // runs derived field initializers before base constructors, so the values set here are
            // not reset to the subclass defaults afterwards.
            List<double> values = new List<double>(); p.Dims((n, g, s) => values.Add(g()));
            // The counter i is captured by the lambda and advances once per visited dimension,
            // pairing each setter with the value read at the same position.
            int i = 0; Dims((n, g, s) => s(values[i++]));
        }
        /// <summary>
        /// Each subclass visits its numeric attributes in STEP attribute order. When extending a
        /// parent it calls base.Dims first, as IfcCircleHollowProfileDef does, so parent attributes
        /// stay ahead of its own. STEP writing and parsing, JSON, copying and isDuplicate all rely
        /// on this one order.
        /// </summary>
        internal abstract void Dims(DimVisitor v);
        /// <summary>Transform from the profile's own plane to its position.</summary>
        public Transform Transform() { return mPosition == null ? Rhino.Geometry.Transform.Identity : Rhino.Geometry.Transform.PlaneToPlane(Plane.WorldXY, mPosition.Plane()); }
        /// <summary>Outline before the position is applied.</summary>
        protected abstract Curve Outline();
        /// <summary>
        /// Overrides the base version, which would return the first of getProfileCurves. Because
        /// getProfileCurves below calls back into CreateCurve, removing this override would make
        /// the two methods call each other without end.
        /// </summary>
        internal override Curve CreateCurve(IfcRepresentationItem.GeometryGenerateOptions options, IfcProduct.GeometryCache cache)
        {
            // Each Outline in this hierarchy builds a new curve on every call, so transforming it
            // in place does not change any stored geometry.
            Curve c = Outline();
            if (c != null) c.Transform(Transform());
            return c;
        }
        protected override List<Curve> getProfileCurves(IfcRepresentationItem.GeometryGenerateOptions options, IfcProduct.GeometryCache cache)
        {
            // Wraps the single transformed outline; a null outline gives an empty list rather than
            // a list holding null.
            Curve c = CreateCurve(options, cache);
            return c == null ? new List<Curve>() : new List<Curve> { c };
        }
        protected override string BuildStringSTEP(ReleaseVersion release)
        {
            // After the two base arguments come the Position reference, then one number per
            // dimension in Dims order. Example: a rectangle with XDim 200 and YDim 100 writes the
            // type, the name, the position reference, then Dbl(200) and Dbl(100). NaN dimensions
            // go through Dbl like any other value.
            string s = base.BuildStringSTEP(release) + "," + Ref(mPosition);
            Dims((n, g, set) => s += "," + Dbl(g()));
            return s;
        }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            // Position is the third argument and is resolved through the dictionary of entities
            // already read.
            mPosition = Link<IfcAxis2Placement2D>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            // A lambda cannot capture a ref parameter, so the position is copied to a local,
            // advanced inside the visitor and written back afterwards; without the write-back the
            // caller would resume before the dimensions.
            int p = pos;
            Dims((n, g, set) => set(ParserSTEP.StripDouble(str, ref p, len)));
            pos = p;
        }
        protected override void setJSON(JObject obj, BaseClassIfc host, SetJsonOptions options)
        {
            base.setJSON(obj, host, options);
            // NaN marks an optional attribute that was never set and is not written, so the JSON
            // holds only dimensions that have values.
            Dims((n, g, s) => { double d = g(); if (!double.IsNaN(d)) obj[n] = d; });
        }
        internal override void parseJSON(JObject job)
        {
            base.parseJSON(job);
            // A key absent from the JSON leaves the field at its current value; a key that is
            // present but does not parse sets NaN through extractDouble.
            Dims((n, g, s) => { JToken t = job[n]; if (t != null) s(extractDouble(t)); });
        }
        internal override bool isDuplicate(BaseClassIfc other, double tol)
        {
            // Passing the base check guarantees the other object has the same runtime type, which
            // makes the cast below valid and gives both lists the same length for Zip.
            if (!base.isDuplicate(other, tol)) return false;
            List<double> a = new List<double>(), b = new List<double>();
            Dims((n, g, s) => a.Add(g())); ((IfcParameterizedProfileDef)other).Dims((n, g, s) => b.Add(g()));
            // Values match when both are NaN or when they differ by less than tol; one NaN against
            // one number never matches. With tol 1e-9, 200 and 200.0000000005 match, while 200 and
            // 200.01 do not.
            return a.Zip(b, (x, y) => (double.IsNaN(x) && double.IsNaN(y)) || Math.Abs(x - y) < tol).All(x => x);
        }
    }
    [Serializable]
    public partial class IfcRectangleProfileDef : IfcParameterizedProfileDef
    {
        /// <summary>
        /// Full widths along local X and Y, both 0 until set; Outline halves them to centre the
        /// rectangle on the origin.
        /// </summary>
        internal double mXDim = 0, mYDim = 0;
        public double XDim { get { return mXDim; } set { mXDim = value; } }
        public double YDim { get { return mYDim; } set { mYDim = value; } }
        internal IfcRectangleProfileDef() : base() { }
        internal IfcRectangleProfileDef(DatabaseIfc db, IfcRectangleProfileDef p, DuplicateOptions options) : base(db, p, options) { }
        public IfcRectangleProfileDef(DatabaseIfc db, string name, double xDim, double yDim) : base(db, name) { mXDim = xDim; mYDim = yDim; }
        /// <summary>
        /// Also appends the new StepId to the caller's ids list.
        /// </summary>
        internal IfcRectangleProfileDef(DatabaseIfc db, string name, double xDim, double yDim, List<int> ids) : this(db, name, xDim, yDim) { ids.Add(StepId); }
        internal override void Dims(DimVisitor v) { v("XDim", () => mXDim, d => mXDim = d); v("YDim", () => mYDim, d => mYDim = d); }
        /// <summary>
        /// Corners run counterclockwise from bottom-left. Example: XDim 200 and YDim 100 give
        /// (-100,-50), (100,-50), (100,50), (-100,50), then back to (-100,-50).
        /// </summary>
        protected override Curve Outline() { double x = mXDim / 2, y = mYDim / 2; return Outline(-x, -y, x, -y, x, y, -x, y); }
    }
    [Serializable]
    public partial class IfcRoundedRectangleProfileDef : IfcRectangleProfileDef
    {
        internal double mRoundingRadius = 0;
        internal IfcRoundedRectangleProfileDef() : base() { }
        public IfcRoundedRectangleProfileDef(DatabaseIfc db, string name, double xDim, double yDim, double radius) : base(db, name, xDim, yDim) { mRoundingRadius = radius; }
        /// <summary>
        /// Adds RoundingRadius after the rectangle's XDim and YDim, so it is the third dimension in
        /// STEP and in copies.
        /// </summary>
        internal override void Dims(DimVisitor v) { base.Dims(v); v("RoundingRadius", () => mRoundingRadius, d => mRoundingRadius = d); }
    }
    [Serializable]
    public partial class IfcCircleProfileDef : IfcParameterizedProfileDef
    {
        internal double mRadius = 0;
        public double Radius { get { return mRadius; } set { mRadius = value; } }
        internal IfcCircleProfileDef() : base() { }
        internal IfcCircleProfileDef(DatabaseIfc db, IfcCircleProfileDef p, DuplicateOptions options) : base(db, p, options) { }
        public IfcCircleProfileDef(DatabaseIfc db, string name, double radius) : base(db, name) { mRadius = radius; }
        internal override void Dims(DimVisitor v) { v("Radius", () => mRadius, d => mRadius = d); }
        /// <summary>
        /// A full circle of radius mRadius on world XY around the origin, before Position is
        /// applied.
        /// </summary>
        protected override Curve Outline() { return new ArcCurve(new Circle(mRadius)); }
    }
    [Serializable]
    public partial class IfcCircleHollowProfileDef : IfcCircleProfileDef
    {
        internal double mWallThickness = 0;
        public double WallThickness { get { return mWallThickness; } set { mWallThickness = value; } }
        internal IfcCircleHollowProfileDef() : base() { }
        internal IfcCircleHollowProfileDef(DatabaseIfc db, IfcCircleHollowProfileDef p, DuplicateOptions options) : base(db, p, options) { }
        public IfcCircleHollowProfileDef(DatabaseIfc db, string name, double radius, double wallThickness) : base(db, name, radius) { mWallThickness = wallThickness; }
        /// <summary>
        /// Radius comes first through base.Dims, then WallThickness.
        /// </summary>
        internal override void Dims(DimVisitor v) { base.Dims(v); v("WallThickness", () => mWallThickness, d => mWallThickness = d); }
        /// <summary>
        /// Returns two curves, the outer circle first, then an inner circle of radius Radius minus
        /// WallThickness, each moved by the same Position transform. Example: radius 50 and wall 5
        /// give circles of radius 50 and 45 sharing one centre.
        /// </summary>
        protected override List<Curve> getProfileCurves(IfcRepresentationItem.GeometryGenerateOptions options, IfcProduct.GeometryCache cache)
        {
            List<Curve> result = base.getProfileCurves(options, cache);
            Curve inner = new ArcCurve(new Circle(mRadius - mWallThickness)); inner.Transform(Transform());
            result.Add(inner);
            return result;
        }
    }
    [Serializable]
    public partial class IfcEllipseProfileDef : IfcParameterizedProfileDef
    {
        internal double mSemiAxis1 = 0, mSemiAxis2 = 0;
        internal IfcEllipseProfileDef() : base() { }
        public IfcEllipseProfileDef(DatabaseIfc db, string name, double semiAxis1, double semiAxis2) : base(db, name) { mSemiAxis1 = semiAxis1; mSemiAxis2 = semiAxis2; }
        internal override void Dims(DimVisitor v) { v("SemiAxis1", () => mSemiAxis1, d => mSemiAxis1 = d); v("SemiAxis2", () => mSemiAxis2, d => mSemiAxis2 = d); }
        /// <summary>
        /// SemiAxis1 lies along local X and SemiAxis2 along local Y; the ellipse is centred on the
        /// origin and converted to a NURBS curve.
        /// </summary>
        protected override Curve Outline() { return new Ellipse(Plane.WorldXY, mSemiAxis1, mSemiAxis2).ToNurbsCurve(); }
    }
    [Serializable]
    public partial class IfcIShapeProfileDef : IfcParameterizedProfileDef
    {
        /// <summary>
        /// The four main dimensions start at 0; fillet, edge radius and slope start as NaN, which
        /// JSON output skips.
        /// </summary>
        internal double mOverallWidth = 0, mOverallDepth = 0, mWebThickness = 0, mFlangeThickness = 0, mFilletRadius = double.NaN, mFlangeEdgeRadius = double.NaN, mFlangeSlope = double.NaN;
        public double OverallWidth { get { return mOverallWidth; } set { mOverallWidth = value; } }
        public double OverallDepth { get { return mOverallDepth; } set { mOverallDepth = value; } }
        public double WebThickness { get { return mWebThickness; } set { mWebThickness = value; } }
        public double FlangeThickness { get { return mFlangeThickness; } set { mFlangeThickness = value; } }
        public double FilletRadius { get { return mFilletRadius; } set { mFilletRadius = value; } }
        internal IfcIShapeProfileDef() : base() { }
        internal IfcIShapeProfileDef(DatabaseIfc db, IfcIShapeProfileDef p, DuplicateOptions options) : base(db, p, options) { }
        public double FlangeEdgeRadius { get { return mFlangeEdgeRadius; } set { mFlangeEdgeRadius = value; } }
        public double FlangeSlope { get { return mFlangeSlope; } set { mFlangeSlope = value; } }
        /// <summary>Note the argument order: width before depth.</summary>
        public IfcIShapeProfileDef(DatabaseIfc db, string name, double width, double depth, double webThickness, double flangeThickness) : base(db, name)
        {
            mOverallWidth = width; mOverallDepth = depth; mWebThickness = webThickness; mFlangeThickness = flangeThickness;
        }
        internal override void Dims(DimVisitor v)
        {
            // The order matches the STEP attributes: width, depth, web, flange, then the three
            // optional values.
            v("OverallWidth", () => mOverallWidth, d => mOverallWidth = d); v("OverallDepth", () => mOverallDepth, d => mOverallDepth = d);
            v("WebThickness", () => mWebThickness, d => mWebThickness = d); v("FlangeThickness", () => mFlangeThickness, d => mFlangeThickness = d);
            v("FilletRadius", () => mFilletRadius, d => mFilletRadius = d); v("FlangeEdgeRadius", () => mFlangeEdgeRadius, d => mFlangeEdgeRadius = d); v("FlangeSlope", () => mFlangeSlope, d => mFlangeSlope = d);
        }
        protected override Curve Outline()
        {
            // Only width, depth, web thickness and flange thickness shape the outline; w is half
            // the web thickness and t is the full flange thickness.
            double b = mOverallWidth / 2, h = mOverallDepth / 2, w = mWebThickness / 2, t = mFlangeThickness;
            // Twelve corners run counterclockwise from bottom-left around a symmetric I. Example:
            // width 200, depth 400, web 10 and flange 20 give b=100, h=200 and w=5, so the bottom
            // flange spans y -200 to -180 and the web spans x -5 to 5.
            return Outline(-b, -h, b, -h, b, -h + t, w, -h + t, w, h - t, b, h - t, b, h, -b, h, -b, h - t, -w, h - t, -w, -h + t, -b, -h + t);
        }
    }
    [Serializable]
    public partial class IfcAsymmetricIShapeProfileDef : IfcParameterizedProfileDef
    {
        internal double mBottomFlangeWidth = 0, mOverallDepth = 0, mWebThickness = 0, mBottomFlangeThickness = 0, mBottomFlangeFilletRadius = double.NaN;
        /// <summary>
        /// Top-flange width and thickness start as NaN, which Outline reads as equal to the bottom
        /// flange.
        /// </summary>
        internal double mTopFlangeWidth = double.NaN, mTopFlangeThickness = double.NaN, mTopFlangeFilletRadius = double.NaN;
        internal double mBottomFlangeEdgeRadius = double.NaN, mBottomFlangeSlope = double.NaN, mTopFlangeEdgeRadius = double.NaN, mTopFlangeSlope = double.NaN;
        public double BottomFlangeEdgeRadius { get { return mBottomFlangeEdgeRadius; } set { mBottomFlangeEdgeRadius = value; } }
        public double TopFlangeThickness { get { return mTopFlangeThickness; } set { mTopFlangeThickness = value; } }
        internal IfcAsymmetricIShapeProfileDef() : base() { }
        /// <summary>Arguments in attribute order: bottom width, depth, web, bottom flange thickness, top width (top thickness as bottom unless set).</summary>
        public IfcAsymmetricIShapeProfileDef(DatabaseIfc db, string name, double bottomFlangeWidth, double depth, double webThickness, double bottomFlangeThickness, double topFlangeWidth) : base(db, name)
        {
            mBottomFlangeWidth = bottomFlangeWidth; mOverallDepth = depth; mWebThickness = webThickness; mBottomFlangeThickness = bottomFlangeThickness; mTopFlangeWidth = topFlangeWidth;
        }
        internal override void Dims(DimVisitor v)
        {
            // Bottom flange and web values come first, then the top flange, then the four
            // edge-radius and slope values, in that fixed order.
            v("BottomFlangeWidth", () => mBottomFlangeWidth, d => mBottomFlangeWidth = d); v("OverallDepth", () => mOverallDepth, d => mOverallDepth = d);
            v("WebThickness", () => mWebThickness, d => mWebThickness = d); v("BottomFlangeThickness", () => mBottomFlangeThickness, d => mBottomFlangeThickness = d);
            v("BottomFlangeFilletRadius", () => mBottomFlangeFilletRadius, d => mBottomFlangeFilletRadius = d); v("TopFlangeWidth", () => mTopFlangeWidth, d => mTopFlangeWidth = d);
            v("TopFlangeThickness", () => mTopFlangeThickness, d => mTopFlangeThickness = d); v("TopFlangeFilletRadius", () => mTopFlangeFilletRadius, d => mTopFlangeFilletRadius = d);
            v("BottomFlangeEdgeRadius", () => mBottomFlangeEdgeRadius, d => mBottomFlangeEdgeRadius = d); v("BottomFlangeSlope", () => mBottomFlangeSlope, d => mBottomFlangeSlope = d);
            v("TopFlangeEdgeRadius", () => mTopFlangeEdgeRadius, d => mTopFlangeEdgeRadius = d); v("TopFlangeSlope", () => mTopFlangeSlope, d => mTopFlangeSlope = d);
        }
        protected override Curve Outline()
        {
            // A NaN top width falls back to the bottom width before halving. Example: bottom width
            // 300 with no top width gives bb = bt = 150.
            double bb = mBottomFlangeWidth / 2, bt = (double.IsNaN(mTopFlangeWidth) ? mBottomFlangeWidth : mTopFlangeWidth) / 2, h = mOverallDepth / 2, w = mWebThickness / 2;
            // A NaN top thickness likewise takes the bottom thickness, so with neither top value
            // set the shape is a symmetric I.
            double tb = mBottomFlangeThickness, tt = double.IsNaN(mTopFlangeThickness) ? tb : mTopFlangeThickness;
            // The same twelve-corner walk as the symmetric I, except that the top flange uses bt
            // and tt.
            return Outline(-bb, -h, bb, -h, bb, -h + tb, w, -h + tb, w, h - tt, bt, h - tt, bt, h, -bt, h, -bt, h - tt, -w, h - tt, -w, -h + tb, -bb, -h + tb);
        }
    }
    [Serializable]
    public partial class IfcTShapeProfileDef : IfcParameterizedProfileDef
    {
        /// <summary>
        /// Depth is the full height including the flange; the five radius and slope values start as
        /// NaN.
        /// </summary>
        internal double mDepth = 0, mFlangeWidth = 0, mWebThickness = 0, mFlangeThickness = 0, mFilletRadius = double.NaN, mFlangeEdgeRadius = double.NaN, mWebEdgeRadius = double.NaN, mWebSlope = double.NaN, mFlangeSlope = double.NaN;
        internal IfcTShapeProfileDef() : base() { }
        public IfcTShapeProfileDef(DatabaseIfc db, string name, double depth, double flangeWidth, double webThickness, double flangeThickness) : base(db, name)
        {
            mDepth = depth; mFlangeWidth = flangeWidth; mWebThickness = webThickness; mFlangeThickness = flangeThickness;
        }
        internal override void Dims(DimVisitor v)
        {
            v("Depth", () => mDepth, d => mDepth = d); v("FlangeWidth", () => mFlangeWidth, d => mFlangeWidth = d); v("WebThickness", () => mWebThickness, d => mWebThickness = d);
            v("FlangeThickness", () => mFlangeThickness, d => mFlangeThickness = d); v("FilletRadius", () => mFilletRadius, d => mFilletRadius = d); v("FlangeEdgeRadius", () => mFlangeEdgeRadius, d => mFlangeEdgeRadius = d);
            v("WebEdgeRadius", () => mWebEdgeRadius, d => mWebEdgeRadius = d); v("WebSlope", () => mWebSlope, d => mWebSlope = d); v("FlangeSlope", () => mFlangeSlope, d => mFlangeSlope = d);
        }
        protected override Curve Outline()
        {
            // The web is centred on x = 0 and the flange sits on top, spanning y from h - t to h.
            double b = mFlangeWidth / 2, h = mDepth / 2, w = mWebThickness / 2, t = mFlangeThickness;
            // Eight corners counterclockwise from the bottom of the web. Example: depth 200,
            // flange width 100, web 10 and flange 15 give a web from (-5,-100) up to y 85 and a
            // flange from x -50 to 50.
            return Outline(-w, -h, w, -h, w, h - t, b, h - t, b, h, -b, h, -b, h - t, -w, h - t);
        }
    }
    [Serializable]
    public partial class IfcLShapeProfileDef : IfcParameterizedProfileDef
    {
        /// <summary>
        /// Width starts as NaN, which Outline reads as an equal-legged angle.
        /// </summary>
        internal double mDepth = 0, mWidth = double.NaN, mThickness = 0, mFilletRadius = double.NaN, mEdgeRadius = double.NaN, mLegSlope = double.NaN;
        internal IfcLShapeProfileDef() : base() { }
        public IfcLShapeProfileDef(DatabaseIfc db, string name, double depth, double width, double thickness) : base(db, name) { mDepth = depth; mWidth = width; mThickness = thickness; }
        internal override void Dims(DimVisitor v)
        {
            v("Depth", () => mDepth, d => mDepth = d); v("Width", () => mWidth, d => mWidth = d); v("Thickness", () => mThickness, d => mThickness = d);
            v("FilletRadius", () => mFilletRadius, d => mFilletRadius = d); v("EdgeRadius", () => mEdgeRadius, d => mEdgeRadius = d); v("LegSlope", () => mLegSlope, d => mLegSlope = d);
        }
        protected override Curve Outline()
        {
            // A NaN width takes the depth, so depth 100 with no width gives a 100 by 100 angle;
            // both legs use the same thickness.
            double b = double.IsNaN(mWidth) ? mDepth : mWidth, h = mDepth, t = mThickness;
            // The vertical leg lies along the left edge and the horizontal leg along the bottom,
            // with the bounding box centred on the origin. Example: depth 100, thickness 10 and no
            // width give (-50,-50), (50,-50), (50,-40), (-40,-40), (-40,50), (-50,50).
            return Outline(-b / 2, -h / 2, b / 2, -h / 2, b / 2, -h / 2 + t, -b / 2 + t, -h / 2 + t, -b / 2 + t, h / 2, -b / 2, h / 2);
        }
    }
    [Serializable]
    public partial class IfcUShapeProfileDef : IfcParameterizedProfileDef
    {
        internal double mDepth = 0, mFlangeWidth = 0, mWebThickness = 0, mFlangeThickness = 0, mFilletRadius = double.NaN, mEdgeRadius = double.NaN, mFlangeSlope = double.NaN;
        internal IfcUShapeProfileDef() : base() { }
        public IfcUShapeProfileDef(DatabaseIfc db, string name, double depth, double flangeWidth, double webThickness, double flangeThickness) : base(db, name)
        {
            mDepth = depth; mFlangeWidth = flangeWidth; mWebThickness = webThickness; mFlangeThickness = flangeThickness;
        }
        internal override void Dims(DimVisitor v)
        {
            v("Depth", () => mDepth, d => mDepth = d); v("FlangeWidth", () => mFlangeWidth, d => mFlangeWidth = d); v("WebThickness", () => mWebThickness, d => mWebThickness = d);
            v("FlangeThickness", () => mFlangeThickness, d => mFlangeThickness = d); v("FilletRadius", () => mFilletRadius, d => mFilletRadius = d); v("EdgeRadius", () => mEdgeRadius, d => mEdgeRadius = d); v("FlangeSlope", () => mFlangeSlope, d => mFlangeSlope = d);
        }
        protected override Curve Outline()
        {
            // Here w is the full web thickness, not half, because the web sits against the left
            // edge rather than on the centre line.
            double b = mFlangeWidth / 2, h = mDepth / 2, w = mWebThickness, t = mFlangeThickness;
            // The web is on the left and the flanges open to the right. Example: depth 200, flange
            // width 80, web 6 and flange 10 give an inner web face at x -34 running from y -90 to
            // 90.
            return Outline(-b, -h, b, -h, b, -h + t, -b + w, -h + t, -b + w, h - t, b, h - t, b, h, -b, h);
        }
    }
    [Serializable]
    public partial class IfcCShapeProfileDef : IfcParameterizedProfileDef
    {
        internal double mDepth = 0, mWidth = 0, mWallThickness = 0, mGirth = 0, mInternalFilletRadius = double.NaN;
        public double Depth { get { return mDepth; } set { mDepth = value; } }
        public double Width { get { return mWidth; } set { mWidth = value; } }
        public double WallThickness { get { return mWallThickness; } set { mWallThickness = value; } }
        public double Girth { get { return mGirth; } set { mGirth = value; } }
        public double InternalFilletRadius { get { return mInternalFilletRadius; } set { mInternalFilletRadius = value; } }
        internal IfcCShapeProfileDef() : base() { }
        public IfcCShapeProfileDef(DatabaseIfc db, string name, double depth, double width, double wallThickness, double girth) : base(db, name) { mDepth = depth; mWidth = width; mWallThickness = wallThickness; mGirth = girth; }
        internal override void Dims(DimVisitor v)
        {
            v("Depth", () => mDepth, d => mDepth = d); v("Width", () => mWidth, d => mWidth = d); v("WallThickness", () => mWallThickness, d => mWallThickness = d);
            v("Girth", () => mGirth, d => mGirth = d); v("InternalFilletRadius", () => mInternalFilletRadius, d => mInternalFilletRadius = d);
        }
        protected override Curve Outline()
        {
            // g is the girth, the length of the lips at the open side; t is one wall thickness
            // shared by web, flanges and lips.
            double b = mWidth / 2, h = mDepth / 2, t = mWallThickness, g = mGirth;
            // Twelve corners from bottom-left: the bottom flange runs right, the lower lip rises
            // to -h + g, the path returns along the inner faces to the upper lip and ends at
            // top-left. Example: depth 200, width 80, wall 2 and girth 20 give lips at x 38 to 40,
            // from y -100 to -80 and from 80 to 100.
            return Outline(-b, -h, b, -h, b, -h + g, b - t, -h + g, b - t, -h + t, -b + t, -h + t, -b + t, h - t, b - t, h - t, b - t, h - g, b, h - g, b, h, -b, h);
        }
    }
    [Serializable]
    public partial class IfcZShapeProfileDef : IfcParameterizedProfileDef
    {
        internal double mDepth = 0, mFlangeWidth = 0, mWebThickness = 0, mFlangeThickness = 0, mFilletRadius = double.NaN, mEdgeRadius = double.NaN;
        internal IfcZShapeProfileDef() : base() { }
        public IfcZShapeProfileDef(DatabaseIfc db, string name, double depth, double flangeWidth, double webThickness, double flangeThickness) : base(db, name)
        {
            mDepth = depth; mFlangeWidth = flangeWidth; mWebThickness = webThickness; mFlangeThickness = flangeThickness;
        }
        internal override void Dims(DimVisitor v)
        {
            v("Depth", () => mDepth, d => mDepth = d); v("FlangeWidth", () => mFlangeWidth, d => mFlangeWidth = d); v("WebThickness", () => mWebThickness, d => mWebThickness = d);
            v("FlangeThickness", () => mFlangeThickness, d => mFlangeThickness = d); v("FilletRadius", () => mFilletRadius, d => mFilletRadius = d); v("EdgeRadius", () => mEdgeRadius, d => mEdgeRadius = d);
        }
        protected override Curve Outline()
        {
            // f is the full flange width and is not halved; the web of thickness 2w is centred on
            // x = 0.
            double f = mFlangeWidth, h = mDepth / 2, w = mWebThickness / 2, t = mFlangeThickness;
            // The bottom flange reaches right from x = -w to f - w, and the top flange reaches
            // left from w to -f + w. Example: depth 200, flange 60, web 6 and flange thickness 8
            // give a bottom flange from x -3 to 57 and a top flange from 3 to -57.
            return Outline(-w, -h, f - w, -h, f - w, -h + t, w, -h + t, w, h, -f + w, h, -f + w, h - t, -w, h - t);
        }
    }
    [Serializable]
    public partial class IfcTrapeziumProfileDef : IfcParameterizedProfileDef
    {
        /// <summary>
        /// TopXOffset is measured from the left end of the bottom edge to the left end of the top
        /// edge.
        /// </summary>
        internal double mBottomXDim = 0, mTopXDim = 0, mYDim = 0, mTopXOffset = 0;
        internal IfcTrapeziumProfileDef() : base() { }
        public IfcTrapeziumProfileDef(DatabaseIfc db, string name, double bottomXDim, double topXDim, double yDim, double topXOffset) : base(db, name) { mBottomXDim = bottomXDim; mTopXDim = topXDim; mYDim = yDim; mTopXOffset = topXOffset; }
        internal override void Dims(DimVisitor v)
        {
            v("BottomXDim", () => mBottomXDim, d => mBottomXDim = d); v("TopXDim", () => mTopXDim, d => mTopXDim = d); v("YDim", () => mYDim, d => mYDim = d); v("TopXOffset", () => mTopXOffset, d => mTopXOffset = d);
        }
        protected override Curve Outline()
        {
            double b = mBottomXDim / 2, h = mYDim / 2;
            // The bottom edge is centred on the origin, and the top edge starts TopXOffset to the
            // right of the bottom-left corner. Example: bottom 100, top 60, height 40 and offset
            // 20 give (-50,-20), (50,-20), (30,20), (-30,20).
            return Outline(-b, -h, b, -h, -b + mTopXOffset + mTopXDim, h, -b + mTopXOffset, h);
        }
    }
    [Serializable]
    public partial class IfcArbitraryClosedProfileDef : IfcProfileDef
    {
        /// <summary>
        /// The single boundary of this type; IfcArbitraryProfileDefWithVoids adds inner curves
        /// after it.
        /// </summary>
        internal IfcCurve mOuterCurve = null;
        public IfcCurve OuterCurve { get { return mOuterCurve; } set { mOuterCurve = value; } }
        internal IfcArbitraryClosedProfileDef() : base() { }
        /// <summary>
        /// The outer curve is copied through the target database's factory so the copy refers to an
        /// entity in db.
        /// </summary>
        internal IfcArbitraryClosedProfileDef(DatabaseIfc db, IfcArbitraryClosedProfileDef p, DuplicateOptions options) : base(db, p, options) { mOuterCurve = db.Factory.Duplicate(p.mOuterCurve, options); }
        /// <summary>
        /// Takes its database from the curve, so outer has to be non-null here.
        /// </summary>
        public IfcArbitraryClosedProfileDef(string name, IfcCurve outer) : base(outer.Database, name) { mOuterCurve = outer; }
        protected override List<Curve> getProfileCurves(IfcRepresentationItem.GeometryGenerateOptions options, IfcProduct.GeometryCache cache)
        {
            // A missing curve, or one that fails to generate, gives an empty list, and the
            // inherited CreateCurve then returns null.
            Curve c = mOuterCurve == null ? null : mOuterCurve.GenerateCurve(options, cache);
            return c == null ? new List<Curve>() : new List<Curve> { c };
        }
        /// <summary>
        /// Appends the outer curve reference after the type and name.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + Ref(mOuterCurve); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            mOuterCurve = Link<IfcCurve>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
        }
    }
    [Serializable]
    public partial class IfcArbitraryProfileDefWithVoids : IfcArbitraryClosedProfileDef
    {
        internal List<IfcCurve> mInnerCurves = new List<IfcCurve>();
        public List<IfcCurve> InnerCurves { get { return mInnerCurves; } }
        internal IfcArbitraryProfileDefWithVoids() : base() { }
        public IfcArbitraryProfileDefWithVoids(string name, IfcCurve outer, IEnumerable<IfcCurve> inner) : base(name, outer) { mInnerCurves.AddRange(inner); }
        public IfcArbitraryProfileDefWithVoids(string name, IfcCurve outer, IfcCurve inner) : base(name, outer) { mInnerCurves.Add(inner); }
        protected override List<Curve> getProfileCurves(IfcRepresentationItem.GeometryGenerateOptions options, IfcProduct.GeometryCache cache)
        {
            List<Curve> result = base.getProfileCurves(options, cache);
            // Inner curves follow the outer one in their stored order. Any that fail to generate
            // are dropped, so the list can be shorter than one plus InnerCurves.Count.
            result.AddRange(mInnerCurves.Select(x => x.GenerateCurve(options, cache)).Where(x => x != null));
            return result;
        }
        /// <summary>
        /// The voids are written as one aggregate argument after the outer curve, matching the
        /// parse order below.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + Refs(mInnerCurves); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            // AddRange appends to the existing list, which is empty on an object built by the
            // parameterless constructor.
            mInnerCurves.AddRange(Links<IfcCurve>(dictionary, ParserSTEP.StripListLink(str, ref pos, len)));
        }
    }
    [Serializable]
    public partial class IfcArbitraryOpenProfileDef : IfcProfileDef
    {
        internal IfcBoundedCurve mCurve = null;
        public IfcBoundedCurve Curve { get { return mCurve; } set { mCurve = value; } }
        internal IfcArbitraryOpenProfileDef() : base() { }
        /// <summary>
        /// Replaces the AREA default from the field initializer with CURVE.
        /// </summary>
        public IfcArbitraryOpenProfileDef(string name, IfcBoundedCurve curve) : base(curve.Database, name) { mCurve = curve; mProfileType = IfcProfileTypeEnum.CURVE; }
        protected override List<Curve> getProfileCurves(IfcRepresentationItem.GeometryGenerateOptions options, IfcProduct.GeometryCache cache)
        {
            // Same pattern as the closed profile: a missing or failed curve gives an empty list.
            Curve c = mCurve == null ? null : mCurve.GenerateCurve(options, cache);
            return c == null ? new List<Curve>() : new List<Curve> { c };
        }
        protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + Ref(mCurve); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            // Resolves the curve as an IfcBoundedCurve from the entities already read.
            mCurve = Link<IfcBoundedCurve>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
        }
    }
    [Serializable]
    public partial class IfcDerivedProfileDef : IfcProfileDef
    {
        internal IfcProfileDef mParentProfile = null;
        internal IfcCartesianTransformationOperator mOperator = null;
        internal string mLabel = "";
        public IfcProfileDef ParentProfile { get { return mParentProfile; } }
        public IfcCartesianTransformationOperator Operator { get { return mOperator; } }
        internal IfcDerivedProfileDef() : base() { }
        /// <summary>
        /// The derived profile takes the parent's database and name; the label is stored
        /// separately.
        /// </summary>
        public IfcDerivedProfileDef(IfcProfileDef parent, IfcCartesianTransformationOperator op, string label) : base(parent.Database, parent.Name) { mParentProfile = parent; mOperator = op; mLabel = label; }
        protected override List<Curve> getProfileCurves(IfcRepresentationItem.GeometryGenerateOptions options, IfcProduct.GeometryCache cache)
        {
            // Curves come from the parent's public ProfileCurves, so the cache argument is not
            // passed on; a missing parent gives an empty list.
            List<Curve> result = mParentProfile == null ? new List<Curve>() : mParentProfile.ProfileCurves(options);
            // The operator's transform is applied in place to each returned curve; without an
            // operator the parent's curves are returned unchanged.
            if (mOperator != null) foreach (Curve c in result) c.Transform(mOperator.Transform());
            return result;
        }
        /// <summary>
        /// After the base two arguments come the parent reference, the operator reference and the
        /// label.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + Ref(mParentProfile) + "," + Ref(mOperator) + "," + Str(mLabel); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            mParentProfile = Link<IfcProfileDef>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            mOperator = Link<IfcCartesianTransformationOperator>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            mLabel = ParserSTEP.StripString(str, ref pos, len);
        }
    }

    /// <summary>Named property set of a profile (IFC4 IfcProfileProperties).</summary>
    [Serializable]
    public partial class IfcProfileProperties : BaseClassIfc
    {
        internal string mName = "", mDescription = "";
        /// <summary>
        /// Keyed by property name, so a second property with the same name replaces the first.
        /// </summary>
        internal Dictionary<string, IfcProperty> mProperties = new Dictionary<string, IfcProperty>();
        internal IfcProfileDef mProfileDefinition = null;
        public string Name { get { return mName; } set { mName = value ?? ""; } }
        public Dictionary<string, IfcProperty> Properties { get { return mProperties; } }
        public IfcProfileDef ProfileDefinition { get { return mProfileDefinition; } }
        /// <summary>
        /// Returns null for an absent name instead of throwing.
        /// </summary>
        public IfcProperty this[string name] { get { IfcProperty p; return mProperties.TryGetValue(name, out p) ? p : null; } }
        internal IfcProfileProperties() : base() { }
        /// <summary>
        /// Registers itself in the profile's HasProperties list right away, so a profile built in
        /// code sees its property sets without PostParse.
        /// </summary>
        public IfcProfileProperties(string name, IfcProfileDef profile) : base(profile.Database) { mName = name; mProfileDefinition = profile; profile.mHasProperties.Add(this); }
        public IfcProfileProperties(string name, IEnumerable<IfcProperty> properties, IfcProfileDef profile) : this(name, profile) { foreach (IfcProperty p in properties) mProperties[p.Name] = p; }
        /// <summary>
        /// Replaces any existing property of that name with a new single value created in this
        /// object's database.
        /// </summary>
        protected void SetValue(string name, IfcMeasureValue value) { mProperties[name] = new IfcPropertySingleValue(mDatabase, name, value); }
        /// <summary>
        /// Returns NaN unless the property exists, is a single value and has a measure as its
        /// nominal value; before any setter has run, every name returns NaN.
        /// </summary>
        protected double GetValue(string name) { IfcProperty p = this[name]; return p is IfcPropertySingleValue sv && sv.NominalValue is IfcMeasureValue m ? m.Measure : double.NaN; }
        /// <summary>
        /// Writes name, description, the property references as one list, then the profile
        /// reference; dictionary enumeration decides the list order.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return Str(mName) + "," + Str(mDescription) + "," + Refs(mProperties.Values) + "," + Ref(mProfileDefinition); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            mName = ParserSTEP.StripString(str, ref pos, len);
            mDescription = ParserSTEP.StripString(str, ref pos, len);
            // Properties are keyed by their own Name on read, so duplicates in the file collapse
            // to the last one.
            foreach (IfcProperty p in Links<IfcProperty>(dictionary, ParserSTEP.StripListLink(str, ref pos, len))) mProperties[p.Name] = p;
            mProfileDefinition = Link<IfcProfileDef>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
        }
        /// <summary>
        /// Runs after all links are resolved; the Contains check keeps the inverse list free of
        /// repeats when the constructor has already added this object.
        /// </summary>
        internal override void PostParse() { if (mProfileDefinition != null && !mProfileDefinition.mHasProperties.Contains(this)) mProfileDefinition.mHasProperties.Add(this); }
    }
    /// <summary>Mechanical properties of a profile as the IFC4 property set Pset_ProfileMechanical.</summary>
    [Serializable]
    public partial class Pset_ProfileMechanical : IfcProfileProperties
    {
        /// <summary>
        /// Written to STEP as an IfcProfileProperties entity rather than under this class's own
        /// name.
        /// </summary>
        public override string StepClassName { get { return "IfcProfileProperties"; } }
        /// <summary>
        /// The set name is fixed, and the base constructor registers the object on the profile.
        /// </summary>
        public Pset_ProfileMechanical(IfcProfileDef profile) : base("Pset_ProfileMechanical", profile) { }
        /// <summary>
        /// Each getter reads the stored single value and returns NaN until its setter has run; each
        /// setter replaces the property with a fresh value wrapped in the matching measure type.
        /// </summary>
        public double CrossSectionArea { get { return GetValue("CrossSectionArea"); } set { SetValue("CrossSectionArea", new IfcAreaMeasure(value)); } }
        public double MomentOfInertiaY { get { return GetValue("MomentOfInertiaY"); } set { SetValue("MomentOfInertiaY", new IfcMomentOfInertiaMeasure(value)); } }
        public double MomentOfInertiaZ { get { return GetValue("MomentOfInertiaZ"); } set { SetValue("MomentOfInertiaZ", new IfcMomentOfInertiaMeasure(value)); } }
        public double TorsionalConstantX { get { return GetValue("TorsionalConstantX"); } set { SetValue("TorsionalConstantX", new IfcMomentOfInertiaMeasure(value)); } }
        public double ShearAreaY { get { return GetValue("ShearAreaY"); } set { SetValue("ShearAreaY", new IfcAreaMeasure(value)); } }
        public double ShearAreaZ { get { return GetValue("ShearAreaZ"); } set { SetValue("ShearAreaZ", new IfcAreaMeasure(value)); } }
    }
    /// <summary>IFC2x3 structural profile properties (IfcStructuralProfileProperties).</summary>
    [Serializable]
    public partial class IfcStructuralProfileProperties : IfcProfileProperties
    {
        /// <summary>
        /// Every value starts as NaN, meaning not given.
        /// </summary>
        public double PhysicalWeight = double.NaN, Perimeter = double.NaN, MinimumPlateThickness = double.NaN, MaximumPlateThickness = double.NaN;
        public double CrossSectionArea { get; set; } = double.NaN;
        public double TorsionalConstantX { get; set; } = double.NaN;
        public double MomentOfInertiaYZ { get; set; } = double.NaN;
        public double MomentOfInertiaY { get; set; } = double.NaN;
        public double MomentOfInertiaZ { get; set; } = double.NaN;
        public double WarpingConstant { get; set; } = double.NaN;
        public double ShearCentreZ { get; set; } = double.NaN;
        public double ShearCentreY { get; set; } = double.NaN;
        public double ShearDeformationAreaZ { get; set; } = double.NaN;
        public double ShearDeformationAreaY { get; set; } = double.NaN;
        internal IfcStructuralProfileProperties() : base() { }
        /// <summary>
        /// Takes the profile's name as its own name.
        /// </summary>
        public IfcStructuralProfileProperties(IfcProfileDef profile) : base(profile.Name, profile) { }
        /// <summary>
        /// Fixed order of the fourteen values. BuildStringSTEP writes them in this order and
        /// ParseStepArguments assigns v[0] to v[13] in the same order, so the two must change
        /// together.
        /// </summary>
        private double[] Values() { return new[] { PhysicalWeight, Perimeter, MinimumPlateThickness, MaximumPlateThickness, CrossSectionArea, TorsionalConstantX, MomentOfInertiaYZ, MomentOfInertiaY, MomentOfInertiaZ, WarpingConstant, ShearCentreZ, ShearCentreY, ShearDeformationAreaZ, ShearDeformationAreaY }; }
        // ProfileName, ProfileDefinition, then the general and structural values; the remaining section moduli and centre of gravity are left unset
        protected override string BuildStringSTEP(ReleaseVersion release) { return Str(mName) + "," + Ref(mProfileDefinition) + "," + string.Join(",", Values().Select(Dbl)) + ",$,$,$,$,$,$,$"; }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            // Reads a layout unlike the base class: name and profile reference only, with no
            // description or property list before the numbers.
            mName = ParserSTEP.StripString(str, ref pos, len);
            mProfileDefinition = Link<IfcProfileDef>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            // Reads exactly fourteen numbers and stops, leaving any later arguments in the string
            // unread.
            double[] v = new double[14];
            for (int i = 0; i < 14; i++) v[i] = ParserSTEP.StripDouble(str, ref pos, len);
            PhysicalWeight = v[0]; Perimeter = v[1]; MinimumPlateThickness = v[2]; MaximumPlateThickness = v[3]; CrossSectionArea = v[4]; TorsionalConstantX = v[5];
            MomentOfInertiaYZ = v[6]; MomentOfInertiaY = v[7]; MomentOfInertiaZ = v[8]; WarpingConstant = v[9]; ShearCentreZ = v[10]; ShearCentreY = v[11]; ShearDeformationAreaZ = v[12]; ShearDeformationAreaY = v[13];
        }
    }

    // ---- external references (profile libraries)
    [Serializable]
    public abstract partial class IfcExternalReference : BaseClassIfc
    {
        /// <summary>
        /// All three start empty, and the Name setter keeps mName non-null.
        /// </summary>
        internal string mLocation = "", mIdentification = "", mName = "";
        internal List<IfcExternalReferenceRelationship> mHasExternalReference = new List<IfcExternalReferenceRelationship>();
        public string Name { get { return mName; } set { mName = value ?? ""; } }
        public List<IfcExternalReferenceRelationship> HasExternalReference { get { return mHasExternalReference; } }
        protected IfcExternalReference() : base() { }
        protected IfcExternalReference(DatabaseIfc db) : base(db) { }
        /// <summary>
        /// Location, identification and name in that order; subclasses append their arguments after
        /// these.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return Str(mLocation) + "," + Str(mIdentification) + "," + Str(mName); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            mLocation = ParserSTEP.StripString(str, ref pos, len);
            mIdentification = ParserSTEP.StripString(str, ref pos, len);
            mName = ParserSTEP.StripString(str, ref pos, len);
        }
    }
    [Serializable]
    public partial class IfcClassificationReference : IfcExternalReference
    {
        /// <summary>
        /// Resolved as BaseClassIfc, so it can link to an entity of any type.
        /// </summary>
        internal BaseClassIfc mReferencedSource = null;
        internal string mDescription = "", mSort = "";
        public string Sort { get { return mSort; } set { mSort = value ?? ""; } }
        internal IfcClassificationReference() : base() { }
        public IfcClassificationReference(DatabaseIfc db) : base(db) { }
        /// <summary>
        /// Adds the referenced source, description and sort after the three base strings.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + Ref(mReferencedSource) + "," + Str(mDescription) + "," + Str(mSort); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            mReferencedSource = Link<BaseClassIfc>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            mDescription = ParserSTEP.StripString(str, ref pos, len);
            mSort = ParserSTEP.StripString(str, ref pos, len);
        }
    }
    [Serializable]
    public partial class IfcExternalReferenceRelationship : BaseClassIfc
    {
        internal string mName = "", mDescription = "";
        internal IfcExternalReference mRelatingReference = null;
        /// <summary>
        /// Only the profiles and external references in this list receive an inverse entry in
        /// PostParse.
        /// </summary>
        internal List<BaseClassIfc> mRelatedResourceObjects = new List<BaseClassIfc>();
        public IfcExternalReference RelatingReference { get { return mRelatingReference; } }
        internal IfcExternalReferenceRelationship() : base() { }
        /// <summary>
        /// Calls PostParse at once so the related object lists this relationship without waiting
        /// for a file read.
        /// </summary>
        public IfcExternalReferenceRelationship(IfcExternalReference reference, BaseClassIfc related) : base(reference.Database) { mRelatingReference = reference; mRelatedResourceObjects.Add(related); PostParse(); }
        /// <summary>
        /// Name, description, the single relating reference, then the related objects as one list.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return Str(mName) + "," + Str(mDescription) + "," + Ref(mRelatingReference) + "," + Refs(mRelatedResourceObjects); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            mName = ParserSTEP.StripString(str, ref pos, len);
            mDescription = ParserSTEP.StripString(str, ref pos, len);
            mRelatingReference = Link<IfcExternalReference>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            // Appends to the list, which on a freshly built object starts empty.
            mRelatedResourceObjects.AddRange(Links<BaseClassIfc>(dictionary, ParserSTEP.StripListLink(str, ref pos, len)));
        }
        internal override void PostParse()
        {
            // Adds this relationship to the inverse list of each related profile or external
            // reference; related objects of other types are skipped.
            foreach (BaseClassIfc o in mRelatedResourceObjects)
            {
                // The Contains check keeps the entry unique when PostParse runs again after the
                // constructor has already called it.
                if (o is IfcProfileDef p && !p.mHasExternalReference.Contains(this)) p.mHasExternalReference.Add(this);
                if (o is IfcExternalReference r && !r.mHasExternalReference.Contains(this)) r.mHasExternalReference.Add(this);
            }
        }
    }
}
