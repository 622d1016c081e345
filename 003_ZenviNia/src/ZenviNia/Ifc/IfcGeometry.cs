/*
 * Models the geometric items of an IFC model (points, directions, placements, transformation
 * operators, point lists, curves, surfaces and solids) and moves them between STEP text, Rhino
 * geometry and copies in another model. Each entity writes its attributes in order with
 * BuildStringSTEP and reads them back in the same order with ParseStepArguments, resolving
 * references through the dictionary of entities already read. Copy constructors duplicate
 * referenced items through the target model's factory. Placements resolve to Rhino planes and
 * transforms, and a missing direction falls back to a world axis. Curves build Rhino curves
 * through GenerateCurve, which composite, trimmed and surface curves call on their parts. Static
 * Convert and Create methods go the other way, turning Rhino geometry into new entities and
 * recording new step ids in the caller's list.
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
    public abstract partial class IfcGeometricRepresentationItem : IfcRepresentationItem
    {
        protected IfcGeometricRepresentationItem() : base() { }
        protected IfcGeometricRepresentationItem(DatabaseIfc db) : base(db) { }
        protected IfcGeometricRepresentationItem(DatabaseIfc db, IfcGeometricRepresentationItem i, DuplicateOptions options) : base(db, i, options) { }
        /// <summary>The model whose units and tolerance apply to this item.</summary>
        internal DatabaseIfc IfcUnit { get { return mDatabase; } }
    }
    [Serializable]
    public abstract partial class IfcPoint : IfcGeometricRepresentationItem, IfcGeometricSetSelect
    {
        protected IfcPoint() : base() { }
        protected IfcPoint(DatabaseIfc db) : base(db) { }
        protected IfcPoint(DatabaseIfc db, IfcPoint p, DuplicateOptions options) : base(db, p, options) { }
        /// <summary>
        /// Placements and curves read positions through this property, so a subclass decides how
        /// its stored coordinates become a 3D point.
        /// </summary>
        public abstract Point3d Location { get; set; }
    }
    [Serializable]
    public partial class IfcCartesianPoint : IfcPoint, IfcTrimmingSelectValue
    {
        /// <summary>
        /// Holds the position of a 3D point. It is ignored while mPreferTwoDimensionalCoordinates
        /// is set.
        /// </summary>
        internal Point3d mCoordinates = Point3d.Origin;
        /// <summary>
        /// Holds the position of a 2D point, which Location lifts to z = 0.
        /// </summary>
        internal Point2d mCoordinates2 = Point2d.Unset;
        /// <summary>
        /// Selects which coordinate field is live and whether STEP output writes two or three
        /// values. Setting Location clears it, so a 2D point that is given a 3D location becomes
        /// 3D.
        /// </summary>
        internal bool mPreferTwoDimensionalCoordinates = false;
        internal IfcVertexPoint mOfVertex = null;
        /// <summary>Location; a 2D point has z = 0.</summary>
        public override Point3d Location { get { return mPreferTwoDimensionalCoordinates ? new Point3d(mCoordinates2.X, mCoordinates2.Y, 0) : mCoordinates; } set { mCoordinates = value; mPreferTwoDimensionalCoordinates = false; } }
        internal IfcCartesianPoint() : base() { }
        /// <summary>
        /// Copies both coordinate forms and the flag, so the duplicate writes the same number of
        /// coordinates as the source.
        /// </summary>
        internal IfcCartesianPoint(DatabaseIfc db, IfcCartesianPoint p, DuplicateOptions options) : base(db, p, options) { mCoordinates = p.mCoordinates; mCoordinates2 = p.mCoordinates2; mPreferTwoDimensionalCoordinates = p.mPreferTwoDimensionalCoordinates; }
        public IfcCartesianPoint(DatabaseIfc db, Point3d p) : base(db) { mCoordinates = p; }
        /// <summary>
        /// Records the new point's step id in the caller's list, so callers can gather the entities
        /// they create.
        /// </summary>
        public IfcCartesianPoint(DatabaseIfc db, Point3d p, List<int> ids) : this(db, p) { ids.Add(StepId); }
        public IfcCartesianPoint(DatabaseIfc db, Point3f p) : this(db, new Point3d(p.X, p.Y, p.Z)) { }
        /// <summary>
        /// A 2D point leaves mCoordinates at the origin and writes only x and y.
        /// </summary>
        public IfcCartesianPoint(DatabaseIfc db, Point2d p) : base(db) { mCoordinates2 = p; mPreferTwoDimensionalCoordinates = true; }
        public IfcCartesianPoint(DatabaseIfc db, Point2d p, List<int> ids) : this(db, p) { ids.Add(StepId); }
        public IfcCartesianPoint(DatabaseIfc db, double x, double y, double z) : this(db, new Point3d(x, y, z)) { }
        public IfcCartesianPoint(DatabaseIfc db, double x, double y) : this(db, new Point2d(x, y)) { }
        protected override string BuildStringSTEP(ReleaseVersion release)
        {
            // A 2D point writes a two-value list and a 3D point a three-value list.
            // BuildStringSTEP is the inverse of ParseStepArguments below.
            if (mPreferTwoDimensionalCoordinates) return "(" + ParserSTEP.DoubleToString(mCoordinates2.X) + "," + ParserSTEP.DoubleToString(mCoordinates2.Y) + ")";
            return "(" + ParserSTEP.DoubleToString(mCoordinates.X) + "," + ParserSTEP.DoubleToString(mCoordinates.Y) + "," + ParserSTEP.DoubleToString(mCoordinates.Z) + ")";
        }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            // The number of values decides the form. Two values make a 2D point. Three or more
            // make a 3D point from the first three. One value gives a point on the x axis. An
            // empty list leaves the point at the origin.
            List<double> c = ParserSTEP.StripListDouble(str, ref pos, len);
            if (c.Count == 2) { mCoordinates2 = new Point2d(c[0], c[1]); mPreferTwoDimensionalCoordinates = true; }
            else if (c.Count >= 3) mCoordinates = new Point3d(c[0], c[1], c[2]);
            else if (c.Count == 1) mCoordinates = new Point3d(c[0], 0, 0);
        }
        /// <summary>
        /// Compares by Location, so a 2D point at (1,2) is a duplicate of a 3D point at (1,2,0)
        /// when tol allows.
        /// </summary>
        internal override bool isDuplicate(BaseClassIfc other, double tol) { return other is IfcCartesianPoint p && p.Location.DistanceTo(Location) <= tol; }
    }
    [Serializable]
    public partial class IfcDirection : IfcGeometricRepresentationItem
    {
        /// <summary>
        /// Defaults to the world x direction. It may hold two or three ratios, and the ratios are
        /// never normalised here.
        /// </summary>
        internal double[] mDirectionRatios = new double[] { 1, 0, 0 };
        /// <summary>
        /// Missing components read as 0, so the 2D direction (0,1) gives (0,1,0). The vector keeps
        /// the stored length, so callers that need a unit vector unitize it themselves.
        /// </summary>
        public Vector3d Vector { get { return new Vector3d(mDirectionRatios[0], mDirectionRatios.Length > 1 ? mDirectionRatios[1] : 0, mDirectionRatios.Length > 2 ? mDirectionRatios[2] : 0); } }
        internal IfcDirection() : base() { }
        /// <summary>
        /// Clones the ratio array so the copy and the source don't share it.
        /// </summary>
        internal IfcDirection(DatabaseIfc db, IfcDirection d, DuplicateOptions options) : base(db, d, options) { mDirectionRatios = (double[])d.mDirectionRatios.Clone(); }
        /// <summary>
        /// Stores the components as given, without unitizing. IfcVector passes a unit vector, but
        /// other callers may not.
        /// </summary>
        public IfcDirection(DatabaseIfc db, Vector3d v) : base(db) { mDirectionRatios = new[] { v.X, v.Y, v.Z }; }
        public IfcDirection(DatabaseIfc db, Vector3d v, List<int> ids) : this(db, v) { ids.Add(StepId); }
        public IfcDirection(DatabaseIfc db, Vector2d v) : base(db) { mDirectionRatios = new[] { v.X, v.Y }; }
        public IfcDirection(DatabaseIfc db, double x, double y, double z) : this(db, new Vector3d(x, y, z)) { }
        protected override string BuildStringSTEP(ReleaseVersion release) { return ParserSTEP.ListDoubleToString(mDirectionRatios); }
        /// <summary>
        /// An empty ratio list falls back to the x direction, so Vector never indexes an empty
        /// array.
        /// </summary>
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary) { mDirectionRatios = ParserSTEP.StripListDouble(str, ref pos, len).ToArray(); if (mDirectionRatios.Length == 0) mDirectionRatios = new double[] { 1, 0, 0 }; }
    }
    [Serializable]
    public partial class IfcVector : IfcGeometricRepresentationItem
    {
        internal IfcDirection mOrientation = null;
        /// <summary>
        /// The vector's length. Vector multiplies it by the unitized orientation.
        /// </summary>
        internal double mMagnitude = 1;
        public IfcDirection Orientation { get { return mOrientation; } }
        public double Magnitude { get { return mMagnitude; } }
        /// <summary>
        /// The orientation is unitized first, so orientation (0,3,0) with magnitude 2 gives
        /// (0,2,0). A missing orientation uses the world x axis.
        /// </summary>
        public Vector3d Vector { get { Vector3d v = mOrientation == null ? Vector3d.XAxis : mOrientation.Vector; v.Unitize(); return v * mMagnitude; } }
        internal IfcVector() : base() { }
        internal IfcVector(DatabaseIfc db, IfcVector v, DuplicateOptions options) : base(db, v, options) { mOrientation = db.Factory.Duplicate(v.mOrientation, options); mMagnitude = v.mMagnitude; }
        /// <summary>
        /// Splits the vector into its length and a unit direction entity. For example, (3,4,0)
        /// becomes magnitude 5 and direction (0.6,0.8,0).
        /// </summary>
        public IfcVector(DatabaseIfc db, Vector3d v) : base(db) { mMagnitude = v.Length; Vector3d u = v; u.Unitize(); mOrientation = new IfcDirection(db, u); }
        /// <summary>
        /// Adds the direction's id before the vector's own, in the order the two were created.
        /// </summary>
        public IfcVector(DatabaseIfc db, Vector3d v, List<int> ids) : this(db, v) { ids.Add(mOrientation.StepId); ids.Add(StepId); }
        protected override string BuildStringSTEP(ReleaseVersion release) { return Ref(mOrientation) + "," + ParserSTEP.DoubleToString(mMagnitude); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            mOrientation = Link<IfcDirection>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            mMagnitude = ParserSTEP.StripDouble(str, ref pos, len);
        }
    }

    // ---- placements
    /// <summary>2D or 3D axis placement.</summary>
    public interface IfcAxis2Placement : IBaseClassIfc { Plane Plane(); }
    [Serializable]
    public abstract partial class IfcPlacement : IfcGeometricRepresentationItem
    {
        /// <summary>
        /// The placement's origin. Code that reads it treats null as the world origin.
        /// </summary>
        internal IfcCartesianPoint mLocation = null;
        public IfcCartesianPoint Location { get { return mLocation; } set { mLocation = value; } }
        protected IfcPlacement() : base() { }
        protected IfcPlacement(DatabaseIfc db) : base(db) { }
        /// <summary>
        /// The model is taken from the location point, so location must not be null.
        /// </summary>
        protected IfcPlacement(IfcCartesianPoint location) : base(location.Database) { mLocation = location; }
        protected IfcPlacement(DatabaseIfc db, IfcPlacement p, DuplicateOptions options) : base(db, p, options) { mLocation = db.Factory.Duplicate(p.mLocation, options); }
        /// <summary>
        /// Writes the location reference first. Subclasses append their attributes after it and
        /// parse them back in the same order.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return Ref(mLocation); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary) { mLocation = Link<IfcCartesianPoint>(dictionary, ParserSTEP.StripLink(str, ref pos, len)); }
    }
    [Serializable]
    public partial class IfcAxis2Placement3D : IfcPlacement, IfcAxis2Placement
    {
        /// <summary>
        /// When both are null the placement is world-aligned, and Plane() substitutes world z and
        /// world x.
        /// </summary>
        internal IfcDirection mAxis = null, mRefDirection = null;
        public IfcDirection Axis { get { return mAxis; } set { mAxis = value; } }
        public IfcDirection RefDirection { get { return mRefDirection; } set { mRefDirection = value; } }
        internal IfcAxis2Placement3D() : base() { }
        internal IfcAxis2Placement3D(DatabaseIfc db, IfcAxis2Placement3D p, DuplicateOptions options) : base(db, p, options) { mAxis = db.Factory.Duplicate(p.mAxis, options); mRefDirection = db.Factory.Duplicate(p.mRefDirection, options); }
        public IfcAxis2Placement3D(IfcCartesianPoint location) : base(location) { }
        public IfcAxis2Placement3D(IfcCartesianPoint location, IfcDirection axis, IfcDirection refDirection) : base(location) { mAxis = axis; mRefDirection = refDirection; }
        /// <summary>Placement of a plane; world-aligned axes are left out.</summary>
        public IfcAxis2Placement3D(DatabaseIfc db, Plane plane) : base(new IfcCartesianPoint(db, plane.Origin))
        {
            // IsParallelTo returns 1 only for vectors that are parallel with the same sense. If
            // both z and x already match the world axes, no directions are written. Any other
            // plane stores both axes.
            if (!plane.ZAxis.IsParallelTo(Vector3d.ZAxis).Equals(1) || !plane.XAxis.IsParallelTo(Vector3d.XAxis).Equals(1))
            {
                mAxis = new IfcDirection(db, plane.ZAxis);
                mRefDirection = new IfcDirection(db, plane.XAxis);
            }
        }
        public IfcAxis2Placement3D(DatabaseIfc db, Plane plane, List<int> ids) : this(db, plane) { ids.Add(StepId); }
        public Plane Plane()
        {
            // A missing location, axis or reference direction defaults to the origin, world z and
            // world x respectively.
            Point3d o = mLocation == null ? Point3d.Origin : mLocation.Location;
            Vector3d z = mAxis == null ? Vector3d.ZAxis : mAxis.Vector;
            Vector3d x = mRefDirection == null ? Vector3d.XAxis : mRefDirection.Vector;
            z.Unitize();
            // Removes the part of x that lies along z, so a reference direction that is not
            // perpendicular still gives an orthonormal frame. For example, z = (0,0,1) and x =
            // (1,0,1) give x = (1,0,0).
            x = x - (x * z) * z;
            // When x is parallel to z, nothing is left to unitize. A substitute perpendicular is
            // then built from world z, or from world x when the axis is nearly vertical.
            if (!x.Unitize()) { x = Vector3d.CrossProduct(Math.Abs(z.Z) < 0.9 ? Vector3d.ZAxis : Vector3d.XAxis, z); x.Unitize(); }
            // The y axis is z × x, which keeps the frame right-handed and makes the placement axis
            // the plane normal.
            return new Plane(o, x, Vector3d.CrossProduct(z, x));
        }
        /// <summary>
        /// The attribute order is location, axis, reference direction, and ParseStepArguments
        /// consumes them in that same order.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + Ref(mAxis) + "," + Ref(mRefDirection); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            // The base reads the location first, which leaves pos at the axis attribute.
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            mAxis = Link<IfcDirection>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            mRefDirection = Link<IfcDirection>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
        }
    }
    [Serializable]
    public partial class IfcAxis2Placement2D : IfcPlacement, IfcAxis2Placement
    {
        /// <summary>
        /// Null means the local x axis is world x.
        /// </summary>
        internal IfcDirection mRefDirection = null;
        public IfcDirection RefDirection { get { return mRefDirection; } set { mRefDirection = value; } }
        internal IfcAxis2Placement2D() : base() { }
        internal IfcAxis2Placement2D(DatabaseIfc db, IfcAxis2Placement2D p, DuplicateOptions options) : base(db, p, options) { mRefDirection = db.Factory.Duplicate(p.mRefDirection, options); }
        public IfcAxis2Placement2D(DatabaseIfc db, Point2d location, Vector2d dir) : base(new IfcCartesianPoint(db, location))
        {
            // A reference direction is stored only if dir differs from (1,0) by more than 1e-9 in
            // either component, so an aligned placement writes none. dir is stored without
            // normalising.
            if (Math.Abs(dir.X - 1) > 1e-9 || Math.Abs(dir.Y) > 1e-9) mRefDirection = new IfcDirection(db, dir);
        }
        public Plane Plane()
        {
            Point3d o = mLocation == null ? Point3d.Origin : mLocation.Location;
            // Drops any z ratio so the plane stays parallel to world XY, then unitizes x.
            Vector3d x = mRefDirection == null ? Vector3d.XAxis : new Vector3d(mRefDirection.Vector.X, mRefDirection.Vector.Y, 0);
            x.Unitize();
            // The y axis is world z × x, which is x turned 90° counter-clockwise. The plane's
            // normal is therefore always world z.
            return new Plane(o, x, Vector3d.CrossProduct(Vector3d.ZAxis, x));
        }
        protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + Ref(mRefDirection); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            mRefDirection = Link<IfcDirection>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
        }
    }
    [Serializable]
    public abstract partial class IfcCartesianTransformationOperator : IfcGeometricRepresentationItem
    {
        /// <summary>
        /// Axis1 and Axis2 give the images of the x and y axes. Null uses world x and world y.
        /// </summary>
        internal IfcDirection mAxis1 = null, mAxis2 = null;
        internal IfcCartesianPoint mLocalOrigin = null;
        /// <summary>
        /// NaN marks an unset scale. Like a scale of 1, it leaves the transform unscaled.
        /// </summary>
        internal double mScale = double.NaN;
        protected IfcCartesianTransformationOperator() : base() { }
        protected IfcCartesianTransformationOperator(DatabaseIfc db) : base(db) { }
        public virtual Transform Transform()
        {
            Vector3d x = mAxis1 == null ? Vector3d.XAxis : mAxis1.Vector, y = mAxis2 == null ? Vector3d.YAxis : mAxis2.Vector;
            x.Unitize(); y.Unitize();
            Point3d o = mLocalOrigin == null ? Point3d.Origin : mLocalOrigin.Location;
            // Rhino's plane constructor only needs y to be non-parallel to x and makes it
            // perpendicular itself. Axes that are nearly orthogonal therefore still give a valid
            // frame.
            Plane p = new Plane(o, x, y);
            Transform t = Rhino.Geometry.Transform.PlaneToPlane(Rhino.Geometry.Plane.WorldXY, p);
            // The scale about the origin is applied before the plane mapping. With scale 2 and
            // local origin (10,0,0), the point (1,0,0) goes to (2,0,0) and then to (12,0,0).
            if (!double.IsNaN(mScale) && mScale != 1) t = t * Rhino.Geometry.Transform.Scale(Point3d.Origin, mScale);
            return t;
        }
        /// <summary>
        /// The attribute order is axis1, axis2, local origin, scale. The 3D subclass appends axis3
        /// after these.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return Ref(mAxis1) + "," + Ref(mAxis2) + "," + Ref(mLocalOrigin) + "," + Dbl(mScale); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            mAxis1 = Link<IfcDirection>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            mAxis2 = Link<IfcDirection>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            mLocalOrigin = Link<IfcCartesianPoint>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            mScale = ParserSTEP.StripDouble(str, ref pos, len);
        }
    }
    [Serializable]
    public partial class IfcCartesianTransformationOperator3D : IfcCartesianTransformationOperator
    {
        internal IfcDirection mAxis3 = null;
        internal IfcCartesianTransformationOperator3D() : base() { }
        internal IfcCartesianTransformationOperator3D(DatabaseIfc db) : base(db) { }
        /// <summary>Operator with the transform's axes, origin and (uniform) scale.</summary>
        public static IfcCartesianTransformationOperator3D FromTransform(DatabaseIfc db, Transform t, List<int> ids)
        {
            IfcCartesianTransformationOperator3D op = new IfcCartesianTransformationOperator3D(db);
            // The images of the origin and of the three unit points give the translation and the
            // mapped axes. For example, a uniform scale of 2 with translation (5,0,0) makes x =
            // (2,0,0).
            Point3d o = Point3d.Origin, px = new Point3d(1, 0, 0), py = new Point3d(0, 1, 0), pz = new Point3d(0, 0, 1);
            o.Transform(t); px.Transform(t); py.Transform(t); pz.Transform(t);
            Vector3d x = px - o, y = py - o, z = pz - o;
            // The scale is read from the image of the x axis alone, so the operator reproduces the
            // transform only when all three axes stretch equally.
            double scale = x.Length;
            x.Unitize(); y.Unitize(); z.Unitize();
            op.mAxis1 = new IfcDirection(db, x); op.mAxis2 = new IfcDirection(db, y); op.mAxis3 = new IfcDirection(db, z);
            op.mLocalOrigin = new IfcCartesianPoint(db, o);
            // Scales within 1e-9 of 1 stay NaN, so no scale factor is stored.
            if (Math.Abs(scale - 1) > 1e-9) op.mScale = scale;
            // Only the operator's own id goes into ids, not the ids of the directions and point it
            // created.
            ids.Add(op.StepId);
            return op;
        }
        protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + Ref(mAxis3); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            mAxis3 = Link<IfcDirection>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
        }
    }
    /// <summary>Placement of a product, possibly relative to another.</summary>
    [Serializable]
    public abstract partial class IfcObjectPlacement : BaseClassIfc
    {
        protected IfcObjectPlacement() : base() { }
        protected IfcObjectPlacement(DatabaseIfc db) : base(db) { }
        protected IfcObjectPlacement(DatabaseIfc db, IfcObjectPlacement p, DuplicateOptions options) : base(db, p, options) { }
        /// <summary>
        /// Maps coordinates local to the product into model coordinates.
        /// </summary>
        public abstract Transform Transform();
        /// <summary>
        /// Moves world XY by the full transform, so the plane carries the placement's origin and
        /// axes.
        /// </summary>
        public Plane Plane() { Plane p = Rhino.Geometry.Plane.WorldXY; p.Transform(Transform()); return p; }
    }
    [Serializable]
    public partial class IfcLocalPlacement : IfcObjectPlacement
    {
        /// <summary>
        /// Null means this placement is relative to the world.
        /// </summary>
        internal IfcObjectPlacement mPlacementRelTo = null;
        /// <summary>
        /// Null makes the local part of the transform the identity.
        /// </summary>
        internal IfcAxis2Placement mRelativePlacement = null;
        internal IfcLocalPlacement() : base() { }
        internal IfcLocalPlacement(DatabaseIfc db, IfcLocalPlacement p, DuplicateOptions options) : base(db, p, options)
        {
            // The parent placement is duplicated only when it exists, so a root placement stays a
            // root in the copy.
            if (p.mPlacementRelTo != null) mPlacementRelTo = db.Factory.Duplicate(p.mPlacementRelTo, options);
            // Duplicate works on BaseClassIfc, so the interface is cast there and back. A result
            // that is not an axis placement becomes null.
            mRelativePlacement = db.Factory.Duplicate(p.mRelativePlacement as BaseClassIfc, options) as IfcAxis2Placement;
        }
        /// <summary>
        /// The model comes from placement, so placement must not be null. relativeTo may be null.
        /// </summary>
        public IfcLocalPlacement(IfcObjectPlacement relativeTo, IfcAxis2Placement placement) : base(placement.Database) { mPlacementRelTo = relativeTo; mRelativePlacement = placement; }
        public override Transform Transform()
        {
            // The local part maps world XY onto the plane of the relative placement.
            Transform local = mRelativePlacement == null ? Rhino.Geometry.Transform.Identity : Rhino.Geometry.Transform.PlaneToPlane(Rhino.Geometry.Plane.WorldXY, mRelativePlacement.Plane());
            // The parent's transform is applied after the local one, so the chain resolves
            // recursively from the root. A parent at (10,0,0) with a local origin of (0,5,0) puts
            // that origin at (10,5,0).
            return mPlacementRelTo == null ? local : mPlacementRelTo.Transform() * local;
        }
        /// <summary>
        /// Written directly as #id, or $ when it is missing, because the relative placement is held
        /// through an interface.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return Ref(mPlacementRelTo) + "," + (mRelativePlacement == null ? "$" : "#" + mRelativePlacement.StepId); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            mPlacementRelTo = Link<IfcObjectPlacement>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            mRelativePlacement = Link<IfcAxis2Placement>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
        }
    }

    // ---- point lists
    [Serializable]
    public abstract partial class IfcCartesianPointList : IfcGeometricRepresentationItem
    {
        protected IfcCartesianPointList() : base() { }
        protected IfcCartesianPointList(DatabaseIfc db) : base(db) { }
        protected IfcCartesianPointList(DatabaseIfc db, IfcCartesianPointList l, DuplicateOptions options) : base(db, l, options) { }
        /// <summary>
        /// Both list types return 3D points. Points from a 2D list get z = 0.
        /// </summary>
        public abstract List<Point3d> Points();
    }
    [Serializable]
    public partial class IfcCartesianPointList2D : IfcCartesianPointList
    {
        /// <summary>
        /// Each entry is an (x, y) pair in input order. Indexed poly curves refer to entries by
        /// their 1-based position.
        /// </summary>
        internal List<Tuple<double, double>> mCoordList = new List<Tuple<double, double>>();
        public List<Tuple<double, double>> CoordList { get { return mCoordList; } }
        internal IfcCartesianPointList2D() : base() { }
        public IfcCartesianPointList2D(DatabaseIfc db, IEnumerable<Point2d> points) : base(db) { mCoordList.AddRange(points.Select(p => new Tuple<double, double>(p.X, p.Y))); }
        public override List<Point3d> Points() { return mCoordList.Select(t => new Point3d(t.Item1, t.Item2, 0)).ToList(); }
        /// <summary>
        /// Writes a nested list with one parenthesised pair per point, inside an outer pair of
        /// parentheses.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return "(" + string.Join(",", mCoordList.Select(t => "(" + ParserSTEP.DoubleToString(t.Item1) + "," + ParserSTEP.DoubleToString(t.Item2) + ")")) + ")"; }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            // Each inner list is one point. Entries with fewer than two numbers are skipped.
            foreach (string item in ParserSTEP.SplitList(ParserSTEP.StripField(str, ref pos, len)))
            {
                List<double> c = ParserSTEP.SplitList(item).ConvertAll(ParserSTEP.ParseDouble);
                if (c.Count >= 2) mCoordList.Add(new Tuple<double, double>(c[0], c[1]));
            }
        }
    }
    [Serializable]
    public partial class IfcCartesianPointList3D : IfcCartesianPointList
    {
        internal List<Tuple<double, double, double>> mCoordList = new List<Tuple<double, double, double>>();
        public List<Tuple<double, double, double>> CoordList { get { return mCoordList; } }
        internal IfcCartesianPointList3D() : base() { }
        /// <summary>
        /// Tuples are immutable, so copying the entries leaves nothing mutable shared with the
        /// source.
        /// </summary>
        internal IfcCartesianPointList3D(DatabaseIfc db, IfcCartesianPointList3D l, DuplicateOptions options) : base(db, l, options) { mCoordList.AddRange(l.mCoordList); }
        public IfcCartesianPointList3D(DatabaseIfc db, IEnumerable<Point3d> points) : base(db) { mCoordList.AddRange(points.Select(p => new Tuple<double, double, double>(p.X, p.Y, p.Z))); }
        public IfcCartesianPointList3D(DatabaseIfc db, IEnumerable<Tuple<double, double, double>> points) : base(db) { mCoordList.AddRange(points); }
        public override List<Point3d> Points() { return mCoordList.Select(t => new Point3d(t.Item1, t.Item2, t.Item3)).ToList(); }
        protected override string BuildStringSTEP(ReleaseVersion release) { return "(" + string.Join(",", mCoordList.Select(t => "(" + ParserSTEP.DoubleToString(t.Item1) + "," + ParserSTEP.DoubleToString(t.Item2) + "," + ParserSTEP.DoubleToString(t.Item3) + ")")) + ")"; }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            foreach (string item in ParserSTEP.SplitList(ParserSTEP.StripField(str, ref pos, len)))
            {
                List<double> c = ParserSTEP.SplitList(item).ConvertAll(ParserSTEP.ParseDouble);
                // Only the first three numbers of each entry are used, and entries with fewer than
                // three are dropped.
                if (c.Count >= 3) mCoordList.Add(new Tuple<double, double, double>(c[0], c[1], c[2]));
            }
        }
    }

    // ---- curves
    public interface IfcCurveOrEdgeCurve : IBaseClassIfc { }
    public interface IfcGeometricSetSelect : IBaseClassIfc { }
    /// <summary>Value kinds of a trimming select.</summary>
    public interface IfcTrimmingSelectValue { }
    /// <summary>Trim of a curve by a point and/or a parameter.</summary>
    [Serializable]
    public class IfcTrimmingSelect
    {
        /// <summary>
        /// The trim by point, if set. A ParameterValue of NaN means there is no parameter trim.
        /// </summary>
        public IfcCartesianPoint CartesianPoint { get; set; }
        public double ParameterValue { get; set; } = double.NaN;
        public IfcTrimmingSelect() { }
        public IfcTrimmingSelect(double parameter) { ParameterValue = parameter; }
        public IfcTrimmingSelect(IfcCartesianPoint point) { CartesianPoint = point; }
        public IfcTrimmingSelect(double parameter, IfcCartesianPoint point) { ParameterValue = parameter; CartesianPoint = point; }
        /// <summary>
        /// Writes the point before the parameter and leaves out whichever is absent. With neither
        /// set, it writes an empty list ().
        /// </summary>
        internal string ToStep()
        {
            List<string> items = new List<string>();
            if (CartesianPoint != null) items.Add("#" + CartesianPoint.StepId);
            if (!double.IsNaN(ParameterValue)) items.Add("IFCPARAMETERVALUE(" + ParserSTEP.DoubleToString(ParameterValue) + ")");
            return "(" + string.Join(",", items) + ")";
        }
        internal static IfcTrimmingSelect Parse(string field, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            IfcTrimmingSelect t = new IfcTrimmingSelect();
            foreach (string item in ParserSTEP.SplitList(field))
            {
                // An item starting with # is looked up among the entities already read. An unknown
                // id or a non-point entity leaves CartesianPoint null. Any other item is parsed as
                // the parameter, so a later parameter replaces an earlier one.
                if (item.StartsWith("#")) { BaseClassIfc e; if (dictionary.TryGetValue(ParserSTEP.ParseLink(item), out e)) t.CartesianPoint = e as IfcCartesianPoint; }
                else t.ParameterValue = ParserSTEP.ParseDouble(item);
            }
            return t;
        }
    }
    [Serializable]
    public abstract partial class IfcCurve : IfcGeometricRepresentationItem, IfcGeometricSetSelect, IfcCurveOrEdgeCurve
    {
        internal IfcEdgeCurve mOfEdge = null;
        protected IfcCurve() : base() { }
        protected IfcCurve(DatabaseIfc db) : base(db) { }
        protected IfcCurve(DatabaseIfc db, IfcCurve c, DuplicateOptions options) : base(db, c, options) { }
        /// <summary>The curve as Rhino geometry (model coordinates).</summary>
        internal virtual Curve GenerateCurve(GeometryGenerateOptions options, IfcProduct.GeometryCache cache) { return null; }
        /// <summary>
        /// Uses the tolerance for both distance settings, a one-degree angle tolerance and no
        /// cache.
        /// </summary>
        public Curve Curve(double tolerance) { return GenerateCurve(new GeometryGenerateOptions(tolerance, tolerance, Math.PI / 180), null); }
        /// <summary>
        /// Connects curves to the generic geometry generation, which then receives the curve
        /// itself.
        /// </summary>
        internal override GeometryBase geometryWorker(GeometryGenerateOptions options, IfcProduct.GeometryCache cache) { return GenerateCurve(options, cache); }
        internal virtual BaseClassIfc DuplicateCurve(DatabaseIfc dbTarget, DuplicateOptions options) { return dbTarget.Factory.Duplicate(this, options); }
        internal virtual int GetEndStepId() { return StepId; }
        internal virtual bool IsCurve() { return true; }
        /// <summary>
        /// Falls back to 1e-5 when the curve has no model. Interval.Unset signals a curve that
        /// could not be generated.
        /// </summary>
        internal virtual Interval GetDomain() { Curve c = Curve(Database == null ? 1e-5 : Database.Tolerance); return c == null ? Interval.Unset : c.Domain; }
        /// <summary>
        /// Scaling is about the world origin. Factor 1000 moves a point at (0.5,0,0) to (500,0,0).
        /// </summary>
        internal virtual void Scale(double factor) { TransformGeometry(new PointTransformer(Rhino.Geometry.Transform.Scale(Point3d.Origin, factor))); }
        /// <summary>
        /// A plain curve counts as one segment. Segment types report the count of their parent
        /// curve instead.
        /// </summary>
        internal virtual int CountNestedSegments() { return 1; }
        internal virtual IfcRepresentationItem Simplify(IfcRoot.TessellationOptions options) { return this; }
        internal Curve Geometry(GeometryGenerateOptions options, IfcProduct.GeometryCache cache) { return GenerateCurve(options, cache); }
        /// <summary>
        /// Hands off to the bounded-curve converter, so the result is always an IfcBoundedCurve or
        /// null.
        /// </summary>
        public static IfcCurve Convert(DatabaseIfc db, Curve curve, IfcRepresentationItem.ConvertCurveOptions options, List<int> ids) { return IfcBoundedCurve.Convert(db, curve, options, null, ids); }
        internal Curve Curve3d(GeometryGenerateOptions options, IfcProduct.GeometryCache cache) { return GenerateCurve(options, cache); }
        internal Curve fre(GeometryGenerateOptions options, IfcProduct.GeometryCache cache) { return GenerateCurve(options, cache); }
        /// <summary>Polyline through the curve (closed curves repeat the first point).</summary>
        public virtual Polyline Polyline(double tolerance)
        {
            // Returns null when the curve cannot be generated. Otherwise it samples within the
            // same tolerance.
            Curve c = Curve(tolerance);
            return c == null ? null : Sample(c, tolerance);
        }
        /// <summary>Points along a curve: ends of lines, otherwise divisions fine enough for the tolerance (at most 256).</summary>
        internal static Polyline Sample(Curve c, double tolerance)
        {
            Polyline pl;
            // Polylines keep their own vertices and straight curves keep their two ends, so no
            // divisions are added.
            if (c.TryGetPolyline(out pl)) return pl;
            if (c.IsLinear(tolerance)) return new Polyline { c.PointAtStart, c.PointAtEnd };
            Arc arc;
            // Curves that are neither straight nor arcs use 64 divisions.
            int count = 64;
            // For an arc, the step angle is the one whose chord sags by the tolerance: 2·acos(1 −
            // tol/r). With r = 1 and tol = 0.01 the step is about 0.283 rad, so a half circle
            // needs 12 divisions.
            if (c.TryGetArc(out arc, tolerance) && arc.Radius > tolerance)
            {
                double step = 2 * Math.Acos(Math.Max(-1, 1 - tolerance / arc.Radius));
                // The step is held at 1e-3 rad or more, so a tiny tolerance cannot push the count
                // up before the clamp.
                count = (int)Math.Ceiling(arc.Angle / Math.Max(step, 1e-3));
            }
            // Clamps the count to between 4 and 256 divisions, whatever the curve.
            count = Math.Max(4, Math.Min(256, count));
            Point3d[] pts;
            // Both ends are included in the division. If the division fails, pts stays null and
            // null is returned.
            c.DivideByCount(count, true, out pts);
            return pts == null ? null : new Polyline(pts);
        }
    }
    [Serializable]
    public abstract partial class IfcBoundedCurve : IfcCurve
    {
        protected IfcBoundedCurve() : base() { }
        protected IfcBoundedCurve(DatabaseIfc db) : base(db) { }
        protected IfcBoundedCurve(DatabaseIfc db, IfcBoundedCurve c, DuplicateOptions options) : base(db, c, options) { }
        internal virtual bool Compare(IfcBoundedCurve other, double tol) { return base.Compare(other, tol); }
        /// <summary>IFC curve for a Rhino curve: polylines and lines become IfcPolyline, arcs trimmed circles, others a composite or sampled polyline.</summary>
        public static IfcBoundedCurve Convert(DatabaseIfc db, Curve curve, IfcRepresentationItem.ConvertCurveOptions options, ZenviNia.Geometry.NodeOctree octree, List<int> ids)
        {
            if (curve == null) return null;
            // An explicit options tolerance takes precedence over the model's tolerance.
            double tol = options == null ? db.Tolerance : options.Tolerance;
            Polyline pl;
            // Polylines are tried first, and Rhino's TryGetPolyline also accepts single line
            // segments. The IfcPolyline constructor reuses the first point when the end closes
            // back on it.
            if (curve.TryGetPolyline(out pl)) { IfcPolyline p = new IfcPolyline(db, pl); ids.Add(p.StepId); return p; }
            Arc arc;
            // Only open arcs become trimmed circles. A full circle falls through to the composite
            // or sampled branches.
            if (curve.TryGetArc(out arc, tol) && !curve.IsClosed) { IfcTrimmedCurve t = new IfcTrimmedCurve(db, arc, true); ids.Add(t.StepId); return t; }
            PolyCurve pc = curve as PolyCurve;
            // Only polycurves with more than one segment become composites. A missing options
            // object is replaced with defaults for the model.
            if (pc != null && pc.SegmentCount > 1) { IfcCompositeCurve cc = new IfcCompositeCurve(db, pc, options ?? new IfcRepresentationItem.ConvertCurveOptions(db)); ids.Add(cc.StepId); return cc; }
            // Everything else, such as single-segment polycurves, splines and full circles, is
            // approximated by a polyline sampled within the tolerance.
            pl = IfcCurve.Sample(curve, tol);
            if (pl != null) { IfcPolyline p = new IfcPolyline(db, pl); ids.Add(p.StepId); return p; }
            return null;
        }
        public static IfcBoundedCurve Convert(DatabaseIfc db, Curve curve, IfcRepresentationItem.ConvertCurveOptions options, List<int> ids) { return Convert(db, curve, options, null, ids); }
        /// <summary>
        /// Collects ids in a throwaway list, so callers of this overload never see the new step
        /// ids.
        /// </summary>
        public static IfcBoundedCurve ConvertBoundedCurve(DatabaseIfc db, Curve curve, IfcRepresentationItem.ConvertCurveOptions options) { return Convert(db, curve, options, null, new List<int>()); }
        public static IfcBoundedCurve ConvertCurve(DatabaseIfc db, Curve curve, IfcRepresentationItem.ConvertCurveOptions options, List<int> ids) { return Convert(db, curve, options, null, ids); }
        internal static IfcBoundedCurve fcj(DatabaseIfc db, Curve curve, IfcRepresentationItem.ConvertCurveOptions options, List<int> ids) { return Convert(db, curve, options, null, ids); }
    }
    [Serializable]
    public partial class IfcPolyline : IfcBoundedCurve
    {
        internal LIST<IfcCartesianPoint> mPoints = new LIST<IfcCartesianPoint>();
        public LIST<IfcCartesianPoint> Points { get { return mPoints; } }
        internal IfcPolyline() : base() { }
        internal IfcPolyline(DatabaseIfc db, IfcPolyline p, DuplicateOptions options) : base(db, p, options) { mPoints.AddRange(p.mPoints.Select(x => db.Factory.Duplicate(x, options))); }
        public IfcPolyline(IfcCartesianPoint start, IfcCartesianPoint end) : base(start.Database) { mPoints.Add(start); mPoints.Add(end); }
        /// <summary>
        /// The model comes from the first point, so points must not be empty.
        /// </summary>
        public IfcPolyline(IEnumerable<IfcCartesianPoint> points) : base(points.First().Database) { mPoints.AddRange(points); }
        /// <summary>Points of the polyline; a closed polyline reuses its first point at the end.</summary>
        public IfcPolyline(DatabaseIfc db, IEnumerable<Point3d> points) : base(db)
        {
            List<Point3d> pts = points.ToList();
            // The polyline counts as closed when it has more than two points and its last point
            // lies within the model tolerance of its first. A square given as five points becomes
            // four new points plus the first again.
            bool closed = pts.Count > 2 && pts[0].DistanceTo(pts[pts.Count - 1]) < db.Tolerance;
            for (int i = 0; i < pts.Count - (closed ? 1 : 0); i++) mPoints.Add(new IfcCartesianPoint(db, pts[i]));
            // Reuses the first entity, so the STEP output references one point twice instead of
            // creating an equal copy.
            if (closed) mPoints.Add(mPoints[0]);
        }
        public IfcPolyline(DatabaseIfc db, IEnumerable<Point2d> points) : base(db)
        {
            List<Point2d> pts = points.ToList();
            // Same closing rule as the 3D overload. The points are created as 2D coordinates.
            bool closed = pts.Count > 2 && pts[0].DistanceTo(pts[pts.Count - 1]) < db.Tolerance;
            for (int i = 0; i < pts.Count - (closed ? 1 : 0); i++) mPoints.Add(new IfcCartesianPoint(db, pts[i]));
            if (closed) mPoints.Add(mPoints[0]);
        }
        /// <summary>
        /// Builds straight segments between the point locations, so the options and cache have no
        /// effect.
        /// </summary>
        internal override Curve GenerateCurve(GeometryGenerateOptions options, IfcProduct.GeometryCache cache) { return new PolylineCurve(mPoints.Select(x => x.Location)); }
        /// <summary>
        /// Returns the stored vertices directly instead of sampling a generated curve.
        /// </summary>
        public override Polyline Polyline(double tolerance) { return new Polyline(mPoints.Select(x => x.Location)); }
        /// <summary>
        /// Returns the id of the last point, or the polyline's own id when there are no points.
        /// </summary>
        internal override int GetEndStepId() { return mPoints.Count == 0 ? StepId : mPoints[mPoints.Count - 1].StepId; }
        protected override string BuildStringSTEP(ReleaseVersion release) { return Refs(mPoints); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary) { mPoints.AddRange(Links<IfcCartesianPoint>(dictionary, ParserSTEP.StripListLink(str, ref pos, len))); }
    }
    [Serializable]
    public partial class IfcLine : IfcCurve
    {
        internal IfcCartesianPoint mPnt = null;
        internal IfcVector mDir = null;
        public IfcCartesianPoint Pnt { get { return mPnt; } set { mPnt = value; } }
        internal IfcLine() : base() { }
        internal IfcLine(DatabaseIfc db, IfcLine l, DuplicateOptions options) : base(db, l, options) { mPnt = db.Factory.Duplicate(l.mPnt, options); mDir = db.Factory.Duplicate(l.mDir, options); }
        public IfcLine(IfcCartesianPoint point, IfcVector dir) : base(point.Database) { mPnt = point; mDir = dir; }
        /// <summary>
        /// Stores the start point and the full direction vector, so the magnitude equals the line's
        /// length.
        /// </summary>
        public IfcLine(DatabaseIfc db, Line line) : this(new IfcCartesianPoint(db, line.From), new IfcVector(db, line.Direction)) { }
        /// <summary>
        /// The end is the start plus magnitude times the unit orientation. Missing parts default to
        /// the origin and a unit x vector.
        /// </summary>
        public Line Line() { Point3d p = mPnt == null ? Point3d.Origin : mPnt.Location; return new Line(p, p + (mDir == null ? Vector3d.XAxis : mDir.Vector)); }
        internal override Curve GenerateCurve(GeometryGenerateOptions options, IfcProduct.GeometryCache cache) { return new LineCurve(Line()); }
        protected override string BuildStringSTEP(ReleaseVersion release) { return Ref(mPnt) + "," + Ref(mDir); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            mPnt = Link<IfcCartesianPoint>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            mDir = Link<IfcVector>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
        }
    }
    [Serializable]
    public abstract partial class IfcConic : IfcCurve
    {
        internal IfcAxis2Placement mPosition = null;
        public IfcAxis2Placement Position { get { return mPosition; } set { mPosition = value; } }
        protected IfcConic() : base() { }
        protected IfcConic(IfcAxis2Placement position) : base(position.Database) { mPosition = position; }
        protected IfcConic(DatabaseIfc db, IfcConic c, DuplicateOptions options) : base(db, c, options) { mPosition = db.Factory.Duplicate(c.mPosition as BaseClassIfc, options) as IfcAxis2Placement; }
        /// <summary>
        /// Without a position, the conic is centred on world XY.
        /// </summary>
        protected Plane PositionPlane { get { return mPosition == null ? Plane.WorldXY : mPosition.Plane(); } }
        /// <summary>
        /// Written directly as #id or $ because the position is held through the interface.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return mPosition == null ? "$" : "#" + mPosition.StepId; }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary) { mPosition = Link<IfcAxis2Placement>(dictionary, ParserSTEP.StripLink(str, ref pos, len)); }
    }
    [Serializable]
    public partial class IfcCircle : IfcConic
    {
        internal double mRadius = 1;
        public double Radius { get { return mRadius; } set { mRadius = value; } }
        internal IfcCircle() : base() { }
        internal IfcCircle(DatabaseIfc db, IfcCircle c, DuplicateOptions options) : base(db, c, options) { mRadius = c.mRadius; }
        public IfcCircle(IfcAxis2Placement position, double radius) : base(position) { mRadius = radius; }
        /// <summary>
        /// Places the circle on its plane. No axis entities are written when that plane is
        /// world-aligned.
        /// </summary>
        public IfcCircle(DatabaseIfc db, Circle c) : base(new IfcAxis2Placement3D(db, c.Plane)) { mRadius = c.Radius; }
        public Circle Circle { get { return new Circle(PositionPlane, mRadius); } }
        /// <summary>
        /// Always a full circle. Trimming is left to a parent trimmed curve.
        /// </summary>
        internal override Curve GenerateCurve(GeometryGenerateOptions options, IfcProduct.GeometryCache cache) { return new ArcCurve(Circle); }
        protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + ParserSTEP.DoubleToString(mRadius); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            mRadius = ParserSTEP.StripDouble(str, ref pos, len);
        }
    }
    [Serializable]
    public partial class IfcEllipse : IfcConic
    {
        internal double mSemiAxis1 = 1, mSemiAxis2 = 1;
        public double SemiAxis1 { get { return mSemiAxis1; } set { mSemiAxis1 = value; } }
        public double SemiAxis2 { get { return mSemiAxis2; } set { mSemiAxis2 = value; } }
        internal IfcEllipse() : base() { }
        public IfcEllipse(IfcAxis2Placement position, double semiAxis1, double semiAxis2) : base(position) { mSemiAxis1 = semiAxis1; mSemiAxis2 = semiAxis2; }
        public Plane Plane() { return PositionPlane; }
        /// <summary>The ellipse; against the sense its plane's y axis is reversed.</summary>
        public Ellipse Ellipse(bool sense)
        {
            Plane pl = PositionPlane;
            // Reversing y flips the plane's normal and the direction of travel, while the first
            // semi-axis stays along x.
            if (!sense) pl = new Plane(pl.Origin, pl.XAxis, -pl.YAxis);
            return new Ellipse(pl, mSemiAxis1, mSemiAxis2);
        }
        /// <summary>
        /// Generated with sense true, so parameters run counter-clockwise about the position's
        /// axis.
        /// </summary>
        internal override Curve GenerateCurve(GeometryGenerateOptions options, IfcProduct.GeometryCache cache) { return Ellipse(true).ToNurbsCurve(); }
        /// <summary>Parameter on the ellipse's curve of the point nearest p, found from the angle of p in the ellipse's plane.</summary>
        public static double ClosestParameter(Ellipse ellipse, NurbsCurve curve, Point3d p, double tol)
        {
            Plane pl = ellipse.Plane;
            double u, v;
            // Gets the coordinates of p in the ellipse's plane.
            pl.ClosestParameter(p, out u, out v);
            // Dividing by the radii gives the eccentric angle. With radii 2 and 1 and p at local
            // (1,1), the angle is atan2(1, 0.5) ≈ 1.107 rad.
            double angle = Math.Atan2(v / ellipse.Radius2, u / ellipse.Radius1);
            // Normalises the angle into [0, 2π).
            if (angle < 0) angle += 2 * Math.PI;
            Point3d onEllipse = pl.PointAt(ellipse.Radius1 * Math.Cos(angle), ellipse.Radius2 * Math.Sin(angle));
            double t;
            // Projects the ellipse point onto the NURBS curve. If that fails, the angle's fraction
            // of a full turn is mapped onto the curve's domain instead.
            return curve.ClosestPoint(onEllipse, out t) ? t : curve.Domain.ParameterAt(angle / (2 * Math.PI));
        }
        protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + ParserSTEP.DoubleToString(mSemiAxis1) + "," + ParserSTEP.DoubleToString(mSemiAxis2); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            mSemiAxis1 = ParserSTEP.StripDouble(str, ref pos, len);
            mSemiAxis2 = ParserSTEP.StripDouble(str, ref pos, len);
        }
    }
    public enum IfcTrimmingPreference { CARTESIAN, PARAMETER, UNSPECIFIED }
    [Serializable]
    public partial class IfcTrimmedCurve : IfcBoundedCurve
    {
        internal IfcCurve mBasisCurve = null;
        /// <summary>
        /// Both trims start empty, with no point and a NaN parameter.
        /// </summary>
        internal IfcTrimmingSelect mTrim1 = new IfcTrimmingSelect(), mTrim2 = new IfcTrimmingSelect();
        internal bool mSenseAgreement = true;
        /// <summary>
        /// The master representation. Parsing falls back to UNSPECIFIED when the enum cannot be
        /// read.
        /// </summary>
        internal IfcTrimmingPreference mMasterRepresentation = IfcTrimmingPreference.PARAMETER;
        public IfcCurve BasisCurve { get { return mBasisCurve; } set { mBasisCurve = value; } }
        public IfcTrimmingSelect Trim1 { get { return mTrim1; } set { mTrim1 = value; } }
        public IfcTrimmingSelect Trim2 { get { return mTrim2; } set { mTrim2 = value; } }
        public bool SenseAgreement { get { return mSenseAgreement; } set { mSenseAgreement = value; } }
        internal IfcTrimmedCurve() : base() { }
        internal IfcTrimmedCurve(DatabaseIfc db, IfcTrimmedCurve c, DuplicateOptions options) : base(db, c, options)
        {
            // Trims are rebuilt rather than shared, so the copy's trim points are duplicated into
            // the target model.
            mBasisCurve = db.Factory.Duplicate(c.mBasisCurve, options); mSenseAgreement = c.mSenseAgreement; mMasterRepresentation = c.mMasterRepresentation;
            mTrim1 = new IfcTrimmingSelect(c.mTrim1.ParameterValue, db.Factory.Duplicate(c.mTrim1.CartesianPoint, options));
            mTrim2 = new IfcTrimmingSelect(c.mTrim2.ParameterValue, db.Factory.Duplicate(c.mTrim2.CartesianPoint, options));
        }
        public IfcTrimmedCurve(IfcCurve basis, IfcTrimmingSelect trim1, IfcTrimmingSelect trim2, bool sense, IfcTrimmingPreference preference) : base(basis.Database)
        {
            mBasisCurve = basis; mTrim1 = trim1; mTrim2 = trim2; mSenseAgreement = sense; mMasterRepresentation = preference;
        }
        /// <summary>Arc as a circle trimmed by angle (in the model's angle unit, radians here) and end points.</summary>
        public IfcTrimmedCurve(DatabaseIfc db, Arc arc, bool sense) : base(db)
        {
            Plane pl = arc.Plane;
            if (!sense) pl = new Plane(pl.Origin, pl.XAxis, -pl.YAxis);
            // The basis circle uses the arc's own plane, so the angle trims are measured from that
            // plane's x axis.
            mBasisCurve = new IfcCircle(db, new Circle(arc.Plane, arc.Radius));
            // Each trim carries both the angle and the end point, and circle1 prefers the angle
            // when rebuilding the arc.
            mTrim1 = new IfcTrimmingSelect(arc.AngleDomain.T0, new IfcCartesianPoint(db, arc.StartPoint));
            mTrim2 = new IfcTrimmingSelect(arc.AngleDomain.T1, new IfcCartesianPoint(db, arc.EndPoint));
            mSenseAgreement = true;
        }
        public bool GetSenseAgreement() { return mSenseAgreement; }
        /// <summary>True when the basis is a circle; arc is the trimmed portion.</summary>
        internal bool circle1(out Arc arc, double tol)
        {
            arc = Arc.Unset;
            IfcCircle c = mBasisCurve as IfcCircle;
            if (c == null) return false;
            Circle circle = c.Circle;
            // Each end comes from its parameter, or else from its point projected onto the circle.
            // A trim with neither gives 0.
            double t0 = TrimParameter(mTrim1, circle), t1 = TrimParameter(mTrim2, circle);
            // Against the sense, the arc is built from trim2 to trim1, so it is the
            // counter-clockwise piece between the two trims.
            if (!mSenseAgreement) { double t = t0; t0 = t1; t1 = t; }
            // Wraps across zero. Trims of 5.5 and 0.5 rad give the interval 5.5 to about 6.78, an
            // arc of about 1.28 rad. Equal trims give a full circle.
            if (t1 <= t0) t1 += 2 * Math.PI;
            arc = new Arc(circle, new Interval(t0, t1));
            // An invalid arc, for example one with a non-positive radius, returns false and sends
            // GenerateCurve down the general path.
            return arc.IsValid;
        }
        private static double TrimParameter(IfcTrimmingSelect trim, Circle circle)
        {
            // When both are set, the parameter wins over the point.
            if (!double.IsNaN(trim.ParameterValue)) return trim.ParameterValue;
            if (trim.CartesianPoint != null) { double t; circle.ClosestParameter(trim.CartesianPoint.Location, out t); return t; }
            return 0;
        }
        internal override Curve GenerateCurve(GeometryGenerateOptions options, IfcProduct.GeometryCache cache)
        {
            Arc arc;
            // For a circle basis, the arc is reversed against the sense so the curve runs from
            // trim1 to trim2.
            if (circle1(out arc, options.Tolerance)) { ArcCurve ac = new ArcCurve(arc); if (!mSenseAgreement) ac.Reverse(); return ac; }
            Curve basis = mBasisCurve == null ? null : mBasisCurve.GenerateCurve(options, cache);
            if (basis == null) return null;
            // Other bases are trimmed only when both trims are points. With any parameter trim,
            // the whole basis is returned.
            if (mTrim1.CartesianPoint != null && mTrim2.CartesianPoint != null)
            {
                double t0, t1;
                basis.ClosestPoint(mTrim1.CartesianPoint.Location, out t0);
                basis.ClosestPoint(mTrim2.CartesianPoint.Location, out t1);
                // Trims between the two projected parameters in increasing order. If trim1 lies
                // after trim2, the result is reversed so it still starts at trim1.
                Curve c = basis.Trim(Math.Min(t0, t1), Math.Max(t0, t1));
                if (c != null && t0 > t1) c.Reverse();
                return c;
            }
            return basis;
        }
        /// <summary>
        /// Writes the basis, both trim lists, the sense and the master representation in the dotted
        /// enum form, for example .PARAMETER.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return Ref(mBasisCurve) + "," + mTrim1.ToStep() + "," + mTrim2.ToStep() + "," + ParserSTEP.BoolToString(mSenseAgreement) + ",." + mMasterRepresentation + "."; }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            mBasisCurve = Link<IfcCurve>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            // Each trim is a parenthesised select list that is read as one field.
            mTrim1 = IfcTrimmingSelect.Parse(ParserSTEP.StripField(str, ref pos, len), dictionary);
            mTrim2 = IfcTrimmingSelect.Parse(ParserSTEP.StripField(str, ref pos, len), dictionary);
            // The sense is read before the master representation, matching the order
            // BuildStringSTEP writes.
            mSenseAgreement = ParserSTEP.StripBool(str, ref pos, len);
            mMasterRepresentation = ParserIfc.StripEnum(str, ref pos, len, IfcTrimmingPreference.UNSPECIFIED);
        }
    }
    [Serializable]
    public partial class IfcIndexedPolyCurve : IfcBoundedCurve
    {
        internal IfcCartesianPointList mPoints = null;
        /// <summary>
        /// Each segment lists 1-based indices into mPoints. Three indices mean an arc through
        /// start, middle and end, and any other count means a polyline.
        /// </summary>
        internal List<List<int>> mSegments = new List<List<int>>();
        internal bool mSelfIntersect = false;
        public IfcCartesianPointList Points { get { return mPoints; } }
        internal IfcIndexedPolyCurve() : base() { }
        /// <summary>
        /// The model comes from the point list, so points must not be null. With no segments, the
        /// curve is one polyline through all the points.
        /// </summary>
        public IfcIndexedPolyCurve(IfcCartesianPointList points) : base(points.Database) { mPoints = points; }
        /// <summary>Polyline as an indexed poly curve on a 2D or 3D point list.</summary>
        public static IfcIndexedPolyCurve Create(DatabaseIfc db, Polyline pl, bool twoD)
        {
            IfcCartesianPointList list;
            // A 2D list drops the z coordinates.
            if (twoD) list = new IfcCartesianPointList2D(db, pl.Select(p => new Point2d(p.X, p.Y)));
            else list = new IfcCartesianPointList3D(db, pl);
            // No segments are stored, so the curve reads as one polyline through the list.
            return new IfcIndexedPolyCurve(list);
        }
        /// <summary>Indexed poly curve of a polycurve: arcs (when converted) as arc indices, all else as line indices.</summary>
        public static IfcIndexedPolyCurve Create(DatabaseIfc db, PolyCurve pc, IfcRepresentationItem.ConvertCurveOptions options, List<int> ids)
        {
            List<Point3d> pts = new List<Point3d>();
            List<List<int>> segments = new List<List<int>>();
            // Returns the 1-based index of p. If p lies within the tolerance of the previously
            // added point, that index is reused so joined segments share their joint.
            Func<Point3d, int> index = p => { if (pts.Count > 0 && pts[pts.Count - 1].DistanceTo(p) <= options.Tolerance) return pts.Count; pts.Add(p); return pts.Count; };
            for (int i = 0; i < pc.SegmentCount; i++)
            {
                Curve c = pc.SegmentCurve(i);
                Arc arc;
                Polyline pl;
                // Arcs are converted only when options allow, and each becomes three indices:
                // start, midpoint and end. Polyline segments keep every vertex. Any other segment
                // is sampled within the tolerance.
                if (options.ConvertArcs && c.TryGetArc(out arc, options.Tolerance))
                    segments.Add(new List<int> { index(arc.StartPoint), index(arc.MidPoint), index(arc.EndPoint) });
                else if (c.TryGetPolyline(out pl))
                    segments.Add(pl.Select(p => index(p)).ToList());
                else
                    segments.Add(IfcCurve.Sample(c, options.Tolerance).Select(p => index(p)).ToList());
            }
            // If a segment does not start at the previous segment's last index, that index is
            // prepended so each segment starts where the last one ended.
            for (int i = 1; i < segments.Count; i++) if (segments[i][0] != segments[i - 1][segments[i - 1].Count - 1]) segments[i].Insert(0, segments[i - 1][segments[i - 1].Count - 1]);
            IfcIndexedPolyCurve result = new IfcIndexedPolyCurve(new IfcCartesianPointList3D(db, pts));
            // Segments with a single index cannot form a line or arc and are left out.
            result.mSegments.AddRange(segments.Where(s => s.Count > 1));
            // Adds the point list's id before the curve's own id.
            ids.Add(result.mPoints.StepId); ids.Add(result.StepId);
            return result;
        }
        internal override Curve GenerateCurve(GeometryGenerateOptions options, IfcProduct.GeometryCache cache)
        {
            List<Point3d> pts = mPoints == null ? new List<Point3d>() : mPoints.Points();
            // No segments means a single polyline through all points in list order.
            if (mSegments.Count == 0) return new PolylineCurve(pts);
            PolyCurve pc = new PolyCurve();
            foreach (List<int> seg in mSegments)
            {
                // Indices are 1-based, so index 1 is pts[0]. Three indices make an arc through the
                // three points.
                if (seg.Count == 3) pc.Append(new Arc(pts[seg[0] - 1], pts[seg[1] - 1], pts[seg[2] - 1]));
                else pc.Append(new PolylineCurve(seg.Select(i => pts[i - 1])));
            }
            return pc;
        }
        protected override string BuildStringSTEP(ReleaseVersion release)
        {
            // Segments of three indices are written as IFCARCINDEX and all others as IFCLINEINDEX.
            // An empty segment list writes $.
            string segs = mSegments.Count == 0 ? "$" : "(" + string.Join(",", mSegments.Select(s => (s.Count == 3 ? "IFCARCINDEX(" : "IFCLINEINDEX(") + "(" + string.Join(",", s) + "))")) + ")";
            return Ref(mPoints) + "," + segs + "," + ParserSTEP.BoolToString(mSelfIntersect);
        }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            mPoints = Link<IfcCartesianPointList>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            foreach (string seg in ParserSTEP.SplitList(ParserSTEP.StripField(str, ref pos, len)))
            {
                int open = seg.IndexOf('(');
                // Takes the text between the first ( and the last ) of each typed item, so
                // IFCLINEINDEX((1,2,3)) yields the inner list (1,2,3).
                string inner = seg.Substring(open + 1, seg.LastIndexOf(')') - open - 1);
                // The type name is not kept. GenerateCurve and BuildStringSTEP tell arcs from
                // lines by a count of three.
                mSegments.Add(ParserSTEP.SplitList(inner).ConvertAll(x => (int)ParserSTEP.ParseDouble(x)));
            }
            mSelfIntersect = ParserSTEP.StripBool(str, ref pos, len);
        }
    }
    [Serializable]
    public abstract partial class IfcBSplineCurve : IfcBoundedCurve
    {
        protected IfcBSplineCurve() : base() { }
        protected IfcBSplineCurve(DatabaseIfc db) : base(db) { }
    }
    [Serializable]
    public partial class IfcBSplineCurveWithKnots : IfcBSplineCurve
    {
        /// <summary>
        /// Degree of the spline. Each value in mKnots occurs as many times as the matching entry in
        /// mKnotMultiplicities.
        /// </summary>
        internal int mDegree = 1;
        internal List<IfcCartesianPoint> mControlPointsList = new List<IfcCartesianPoint>();
        internal List<int> mKnotMultiplicities = new List<int>();
        internal List<double> mKnots = new List<double>();
        internal IfcBSplineCurveWithKnots() : base() { }
        internal override Curve GenerateCurve(GeometryGenerateOptions options, IfcProduct.GeometryCache cache)
        {
            // Rhino's order is degree + 1. The curve is 3D and non-rational.
            NurbsCurve nc = new NurbsCurve(3, false, mDegree + 1, mControlPointsList.Count);
            for (int i = 0; i < mControlPointsList.Count; i++) nc.Points.SetPoint(i, mControlPointsList[i].Location);
            List<double> knots = new List<double>();
            // Expands knots by multiplicity. A degree-2 curve with 3 control points, knots (0,1)
            // and multiplicities (3,3) gives 0,0,0,1,1,1.
            for (int i = 0; i < mKnots.Count; i++) for (int j = 0; j < mKnotMultiplicities[i]; j++) knots.Add(mKnots[i]);
            // IFC lists two more knots than Rhino, so the first and last expanded values are
            // dropped. In the example, Rhino gets 0,0,1,1, which is order + count − 2 = 4 knots.
            for (int i = 1; i < knots.Count - 1 && i - 1 < nc.Knots.Count; i++) nc.Knots[i - 1] = knots[i];
            return nc;
        }
        /// <summary>The curve as an arc if it is one within tolerance.</summary>
        public Arc ToArc(double tolerance) { Curve c = GenerateCurve(new GeometryGenerateOptions(tolerance, tolerance, Math.PI / 180), null); Arc a; return c != null && c.TryGetArc(out a, tolerance) ? a : Arc.Unset; }
        // Degree, ControlPointsList, CurveForm, ClosedCurve, SelfIntersect, KnotMultiplicities, Knots, KnotSpec
        protected override string BuildStringSTEP(ReleaseVersion release)
        {
            // Curve form, closed curve, self-intersect and knot spec are written as fixed values,
            // because none of them is stored.
            return mDegree + "," + Refs(mControlPointsList) + ",.UNSPECIFIED.,.F.,.F.,(" + string.Join(",", mKnotMultiplicities) + ")," + ParserSTEP.ListDoubleToString(mKnots) + ",.UNSPECIFIED.";
        }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            mDegree = ParserSTEP.StripInt(str, ref pos, len);
            mControlPointsList.AddRange(Links<IfcCartesianPoint>(dictionary, ParserSTEP.StripListLink(str, ref pos, len)));
            // Skips the curve form, closed curve and self-intersect fields.
            ParserSTEP.StripField(str, ref pos, len); ParserSTEP.StripField(str, ref pos, len); ParserSTEP.StripField(str, ref pos, len);
            // Multiplicities are read as doubles and truncated to integers.
            mKnotMultiplicities.AddRange(ParserSTEP.StripListDouble(str, ref pos, len).Select(x => (int)x));
            mKnots.AddRange(ParserSTEP.StripListDouble(str, ref pos, len));
        }
    }
    public enum IfcTransitionCode { DISCONTINUOUS, CONTINUOUS, CONTSAMEGRADIENT, CONTSAMEGRADIENTSAMECURVATURE }
    [Serializable]
    public abstract partial class IfcSegment : IfcGeometricRepresentationItem
    {
        /// <summary>
        /// Defaults to CONTINUOUS, which is also the fallback when parsing fails.
        /// </summary>
        internal IfcTransitionCode mTransition = IfcTransitionCode.CONTINUOUS;
        public IfcTransitionCode Transition { get { return mTransition; } set { mTransition = value; } }
        protected IfcSegment() : base() { }
        protected IfcSegment(DatabaseIfc db, IfcTransitionCode transition) : base(db) { mTransition = transition; }
        protected IfcSegment(DatabaseIfc db, IfcSegment s, DuplicateOptions options) : base(db, s, options) { mTransition = s.mTransition; }
        internal virtual bool IsCurve() { return true; }
        internal virtual Curve GenerateCurve(GeometryGenerateOptions options, IfcProduct.GeometryCache cache) { return null; }
        internal Curve Geometry(GeometryGenerateOptions options, IfcProduct.GeometryCache cache) { return GenerateCurve(options, cache); }
        /// <summary>
        /// Returns Point3d.Unset when the segment has no curve.
        /// </summary>
        internal Point3d EndPoint(GeometryGenerateOptions options, IfcProduct.GeometryCache cache) { Curve c = GenerateCurve(options, cache); return c == null ? Point3d.Unset : c.PointAtEnd; }
        internal virtual int GetEndStepId() { return StepId; }
        /// <summary>
        /// The domain is arc length starting at 0, measured with the model's default generate
        /// options.
        /// </summary>
        internal Interval GetDomain() { Curve c = GenerateCurve(new GeometryGenerateOptions(Database), null); return c == null ? new Interval(0, 0) : new Interval(0, c.GetLength()); }
        /// <summary>Length of the segment (domain ii) and how far its chord deviates from it.</summary>
        internal double TessellationLength(out Interval ii)
        {
            Curve c = GenerateCurve(new GeometryGenerateOptions(Database), null);
            if (c == null) { ii = new Interval(0, 0); return 0; }
            double length = c.GetLength();
            ii = new Interval(0, length);
            // Returns length minus chord, so a straight segment gives about 0 and a half circle of
            // radius 1 gives π − 2 ≈ 1.14.
            return length - c.PointAtStart.DistanceTo(c.PointAtEnd);
        }
        internal virtual void Scale(double factor) { TransformGeometry(new PointTransformer(Transform.Scale(Point3d.Origin, factor))); }
        internal virtual int CountNestedSegments() { return 1; }
        internal virtual IfcRepresentationItem Simplify(IfcRoot.TessellationOptions options) { return this; }
        /// <summary>
        /// Writes the transition as the first attribute. Subclasses append theirs after it.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return "." + mTransition + "."; }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary) { mTransition = ParserIfc.StripEnum(str, ref pos, len, IfcTransitionCode.CONTINUOUS); }
    }
    [Serializable]
    public partial class IfcCompositeCurveSegment : IfcSegment
    {
        internal bool mSameSense = true;
        internal IfcCurve mParentCurve = null;
        public bool SameSense { get { return mSameSense; } set { mSameSense = value; } }
        public IfcCurve ParentCurve { get { return mParentCurve; } set { mParentCurve = value; } }
        internal IfcCompositeCurveSegment() : base() { }
        internal IfcCompositeCurveSegment(DatabaseIfc db, IfcCompositeCurveSegment s, DuplicateOptions options) : base(db, s, options) { mSameSense = s.mSameSense; mParentCurve = db.Factory.Duplicate(s.mParentCurve, options); }
        /// <summary>
        /// The model comes from parent, so parent must not be null.
        /// </summary>
        public IfcCompositeCurveSegment(IfcTransitionCode transition, bool sameSense, IfcCurve parent) : base(parent.Database, transition) { mSameSense = sameSense; mParentCurve = parent; }
        /// <summary>Segment of a Rhino curve: line, arc or other bounded curve.</summary>
        [Obsolete]
        internal IfcCompositeCurveSegment(DatabaseIfc db, Curve curve, bool sameSense, IfcTransitionCode transition, IfcRepresentationItem.ConvertCurveOptions options, ZenviNia.Geometry.NodeOctree octree, List<int> ids) : base(db, transition)
        {
            // The segment's id goes in before the ids of the converted parent, because the segment
            // is created first.
            ids.Add(StepId);
            mSameSense = sameSense;
            // The parent is converted as a bounded curve and is null when the curve cannot be
            // converted.
            mParentCurve = IfcBoundedCurve.Convert(db, curve, options, octree, ids);
        }
        /// <summary>
        /// The end id comes from the parent, so a polyline parent gives its last point's id.
        /// </summary>
        internal override int GetEndStepId() { return mParentCurve == null ? StepId : mParentCurve.GetEndStepId(); }
        /// <summary>
        /// Scales only the parent, because the segment holds no coordinates of its own.
        /// </summary>
        internal override void Scale(double factor) { if (mParentCurve != null) mParentCurve.Scale(factor); }
        internal override int CountNestedSegments() { return mParentCurve == null ? 1 : mParentCurve.CountNestedSegments(); }
        /// <summary>
        /// Keeps the old parent when simplification yields something that is not a curve.
        /// </summary>
        internal override IfcRepresentationItem Simplify(IfcRoot.TessellationOptions options) { if (mParentCurve != null) mParentCurve = mParentCurve.Simplify(options) as IfcCurve ?? mParentCurve; return this; }
        internal override bool IsCurve() { return mParentCurve != null && mParentCurve.IsCurve(); }
        internal override Curve GenerateCurve(GeometryGenerateOptions options, IfcProduct.GeometryCache cache)
        {
            Curve c = mParentCurve == null ? null : mParentCurve.GenerateCurve(options, cache);
            // Duplicates before reversing, so the curve the parent returned is never reversed in
            // place.
            if (c != null && !mSameSense) { c = c.DuplicateCurve(); c.Reverse(); }
            return c;
        }
        /// <summary>Replaces a fillet (arc) parent with the straight chord between its ends.</summary>
        internal void RemoveRounding()
        {
            // Only trimmed circles count as roundings, so other parents are left as they are.
            if (mParentCurve is IfcTrimmedCurve tc && tc.BasisCurve is IfcCircle)
            {
                Curve c = tc.GenerateCurve(new GeometryGenerateOptions(Database), null);
                // Uses the ends of the generated arc, which already follow the trimmed curve's
                // sense.
                if (c != null) mParentCurve = new IfcPolyline(Database, new[] { c.PointAtStart, c.PointAtEnd });
            }
        }
        /// <summary>
        /// Two segments are equal when their senses match and both parents exist and compare equal
        /// within tol. A null parent on either side makes them differ.
        /// </summary>
        internal override bool Compare(BaseClassIfc other, double tol) { return other is IfcCompositeCurveSegment s && s.mSameSense == mSameSense && s.mParentCurve != null && mParentCurve != null && mParentCurve.Compare(s.mParentCurve, tol); }
        protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + ParserSTEP.BoolToString(mSameSense) + "," + Ref(mParentCurve); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            mSameSense = ParserSTEP.StripBool(str, ref pos, len);
            mParentCurve = Link<IfcCurve>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
        }
    }
    [Serializable] public partial class IfcGradientCurve : IfcCompositeCurve { internal IfcGradientCurve() : base() { } }
    [Serializable] public partial class IfcSegmentedReferenceCurve : IfcCompositeCurve { internal IfcSegmentedReferenceCurve() : base() { } }
    [Serializable]
    public abstract partial class IfcSurfaceCurve : IfcCurve
    {
        internal IfcCurve mCurve3D = null;
        public IfcCurve Curve3D { get { return mCurve3D; } }
        protected IfcSurfaceCurve() : base() { }
        /// <summary>
        /// Only the 3D curve is used to generate geometry.
        /// </summary>
        internal override Curve GenerateCurve(GeometryGenerateOptions options, IfcProduct.GeometryCache cache) { return mCurve3D == null ? null : mCurve3D.GenerateCurve(options, cache); }
        /// <summary>
        /// Writes an empty list of associated geometry and CURVE3D as the master representation.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return Ref(mCurve3D) + ",(),.CURVE3D."; }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary) { mCurve3D = Link<IfcCurve>(dictionary, ParserSTEP.StripLink(str, ref pos, len)); }
    }
    [Serializable] public partial class IfcIntersectionCurve : IfcSurfaceCurve { internal IfcIntersectionCurve() : base() { } }

    // ---- surfaces and solids
    [Serializable]
    public abstract partial class IfcSurface : IfcGeometricRepresentationItem, IfcGeometricSetSelect
    {
        protected IfcSurface() : base() { }
        protected IfcSurface(DatabaseIfc db) : base(db) { }
        protected IfcSurface(DatabaseIfc db, IfcSurface s, DuplicateOptions options) : base(db, s, options) { }
        /// <summary>IFC surface for a planar Rhino surface (IfcPlane); other surfaces are not converted.</summary>
        public static IfcSurface convert(DatabaseIfc db, Surface surface, IfcRepresentationItem.GeometryOptions options, List<int> ids)
        {
            Plane pl;
            // Planarity uses the options tolerance, or the model's tolerance when there are no
            // options. A null or curved surface returns null without adding ids.
            if (surface != null && surface.TryGetPlane(out pl, options == null ? db.Tolerance : options.Tolerance))
            {
                // Only the plane's id goes into ids.
                IfcPlane p = new IfcPlane(new IfcAxis2Placement3D(db, pl));
                ids.Add(p.StepId);
                return p;
            }
            return null;
        }
    }
    [Serializable]
    public abstract partial class IfcElementarySurface : IfcSurface
    {
        internal IfcAxis2Placement3D mPosition = null;
        public IfcAxis2Placement3D Position { get { return mPosition; } set { mPosition = value; } }
        protected IfcElementarySurface() : base() { }
        protected IfcElementarySurface(IfcAxis2Placement3D position) : base(position.Database) { mPosition = position; }
        protected IfcElementarySurface(DatabaseIfc db, IfcElementarySurface s, DuplicateOptions options) : base(db, s, options) { mPosition = db.Factory.Duplicate(s.mPosition, options); }
        protected override string BuildStringSTEP(ReleaseVersion release) { return Ref(mPosition); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary) { mPosition = Link<IfcAxis2Placement3D>(dictionary, ParserSTEP.StripLink(str, ref pos, len)); }
    }
    [Serializable]
    public partial class IfcPlane : IfcElementarySurface
    {
        internal IfcPlane() : base() { }
        internal IfcPlane(DatabaseIfc db, IfcPlane p, DuplicateOptions options) : base(db, p, options) { }
        public IfcPlane(IfcAxis2Placement3D position) : base(position) { }
        /// <summary>
        /// Without a position, the plane is world XY.
        /// </summary>
        public Plane Plane() { return mPosition == null ? Rhino.Geometry.Plane.WorldXY : mPosition.Plane(); }
    }
    [Serializable]
    public partial class IfcSurfaceOfLinearExtrusion : IfcSurface
    {
        internal IfcProfileDef mSweptCurve = null;
        internal IfcAxis2Placement3D mPosition = null;
        internal IfcDirection mExtrudedDirection = null;
        internal double mDepth = 1;
        internal IfcSurfaceOfLinearExtrusion() : base() { }
        public IfcSurfaceOfLinearExtrusion(IfcProfileDef profile, IfcAxis2Placement3D position, double depth) : base(profile.Database)
        {
            // Always extrudes along the local z axis of the position.
            mSweptCurve = profile; mPosition = position; mDepth = depth; mExtrudedDirection = new IfcDirection(profile.Database, Vector3d.ZAxis);
        }
        protected override string BuildStringSTEP(ReleaseVersion release) { return Ref(mSweptCurve) + "," + Ref(mPosition) + "," + Ref(mExtrudedDirection) + "," + ParserSTEP.DoubleToString(mDepth); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            mSweptCurve = Link<IfcProfileDef>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            mPosition = Link<IfcAxis2Placement3D>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            mExtrudedDirection = Link<IfcDirection>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            mDepth = ParserSTEP.StripDouble(str, ref pos, len);
        }
    }
    public interface IfcBooleanOperand : IBaseClassIfc { }
    public enum IfcBooleanOperator { UNION, INTERSECTION, DIFFERENCE }
    [Serializable]
    public abstract partial class IfcSolidModel : IfcGeometricRepresentationItem, IfcBooleanOperand
    {
        protected IfcSolidModel() : base() { }
        protected IfcSolidModel(DatabaseIfc db) : base(db) { }
        protected IfcSolidModel(DatabaseIfc db, IfcSolidModel s, DuplicateOptions options) : base(db, s, options) { }
    }
    [Serializable]
    public abstract partial class IfcSweptAreaSolid : IfcSolidModel
    {
        internal IfcProfileDef mSweptArea = null;
        internal IfcAxis2Placement3D mPosition = null;
        /// <summary>
        /// Keeps the profile's back-references in step. The old profile forgets this solid before
        /// the new one records it.
        /// </summary>
        public IfcProfileDef SweptArea { get { return mSweptArea; } set { if (mSweptArea != null) mSweptArea.mSweptSolids.Remove(this); mSweptArea = value; if (value != null) value.mSweptSolids.Add(this); } }
        public IfcAxis2Placement3D Position { get { return mPosition; } set { mPosition = value; } }
        protected IfcSweptAreaSolid() : base() { }
        /// <summary>
        /// Assigns through the property so the profile records this solid.
        /// </summary>
        protected IfcSweptAreaSolid(IfcProfileDef profile, IfcAxis2Placement3D position) : base(profile.Database) { SweptArea = profile; mPosition = position; }
        protected IfcSweptAreaSolid(DatabaseIfc db, IfcSweptAreaSolid s, DuplicateOptions options) : base(db, s, options) { SweptArea = db.Factory.Duplicate(s.mSweptArea, options); mPosition = db.Factory.Duplicate(s.mPosition, options); }
        protected override string BuildStringSTEP(ReleaseVersion release) { return Ref(mSweptArea) + "," + Ref(mPosition); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            // Parsing also goes through the property, which registers the solid with the linked
            // profile.
            SweptArea = Link<IfcProfileDef>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            mPosition = Link<IfcAxis2Placement3D>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
        }
    }
    [Serializable]
    public partial class IfcExtrudedAreaSolid : IfcSweptAreaSolid
    {
        internal IfcDirection mExtrudedDirection = null;
        internal double mDepth = 1;
        public IfcDirection ExtrudedDirection { get { return mExtrudedDirection; } set { mExtrudedDirection = value; } }
        public double Depth { get { return mDepth; } set { mDepth = value; } }
        internal IfcExtrudedAreaSolid() : base() { }
        internal IfcExtrudedAreaSolid(DatabaseIfc db, IfcExtrudedAreaSolid s, DuplicateOptions options) : base(db, s, options) { mExtrudedDirection = db.Factory.Duplicate(s.mExtrudedDirection, options); mDepth = s.mDepth; }
        public IfcExtrudedAreaSolid(IfcProfileDef profile, IfcAxis2Placement3D position, IfcDirection direction, double depth) : base(profile, position) { mExtrudedDirection = direction; mDepth = depth; }
        /// <summary>
        /// The extrusion direction defaults to local z.
        /// </summary>
        public IfcExtrudedAreaSolid(IfcProfileDef profile, IfcAxis2Placement3D position, double depth) : this(profile, position, new IfcDirection(profile.Database, Vector3d.ZAxis), depth) { }
        /// <summary>
        /// Adds the direction's id before the solid's. The profile and position ids are left to the
        /// caller.
        /// </summary>
        public IfcExtrudedAreaSolid(IfcProfileDef profile, IfcAxis2Placement3D position, double depth, List<int> ids) : this(profile, position, depth) { ids.Add(mExtrudedDirection.StepId); ids.Add(StepId); }
        /// <summary>
        /// With no position, the solid sits in the world frame.
        /// </summary>
        public IfcExtrudedAreaSolid(IfcProfileDef profile, double depth) : this(profile, null, depth) { }
        internal override Brep CreateBrep(GeometryGenerateOptions options, IfcProduct.GeometryCache cache)
        {
            // The profile curve is built in its local frame. A missing profile or curve gives
            // null.
            Curve c = mSweptArea == null ? null : mSweptArea.CreateCurve(options, cache);
            if (c == null) return null;
            Vector3d dir = mExtrudedDirection == null ? Vector3d.ZAxis : mExtrudedDirection.Vector;
            // The direction is unitized so Depth alone sets the length. Direction (0,0,2) with
            // depth 3 extrudes 3 units along z.
            dir.Unitize();
            Surface s = Surface.CreateExtrusion(c, dir * mDepth);
            Brep b = s == null ? null : s.ToBrep();
            // Caps the planar ends, keeping the open surface if capping fails, then moves the
            // solid from world XY onto the position plane.
            if (b != null) { b = b.CapPlanarHoles(options.Tolerance) ?? b; if (mPosition != null) b.Transform(Transform.PlaneToPlane(Plane.WorldXY, mPosition.Plane())); }
            return b;
        }
        protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + Ref(mExtrudedDirection) + "," + ParserSTEP.DoubleToString(mDepth); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            mExtrudedDirection = Link<IfcDirection>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            mDepth = ParserSTEP.StripDouble(str, ref pos, len);
        }
    }
    [Serializable]
    public partial class IfcFixedReferenceSweptAreaSolid : IfcSweptAreaSolid
    {
        internal IfcCurve mDirectrix = null;
        /// <summary>
        /// NaN marks an unset start or end parameter.
        /// </summary>
        internal double mStartParam = double.NaN, mEndParam = double.NaN;
        internal IfcDirection mFixedReference = null;
        internal IfcFixedReferenceSweptAreaSolid() : base() { }
        /// <summary>
        /// Has no position. The directrix and fixed reference are stored as given.
        /// </summary>
        public IfcFixedReferenceSweptAreaSolid(IfcProfileDef profile, IfcCurve directrix, IfcDirection fixedReference) : base(profile, null) { mDirectrix = directrix; mFixedReference = fixedReference; }
        protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + Ref(mDirectrix) + "," + Dbl(mStartParam) + "," + Dbl(mEndParam) + "," + Ref(mFixedReference); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            mDirectrix = Link<IfcCurve>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            mStartParam = ParserSTEP.StripDouble(str, ref pos, len);
            mEndParam = ParserSTEP.StripDouble(str, ref pos, len);
            mFixedReference = Link<IfcDirection>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
        }
    }
    [Serializable]
    public partial class IfcSweptDiskSolid : IfcSolidModel
    {
        internal IfcCurve mDirectrix = null;
        /// <summary>
        /// NaN marks an unset inner radius, start parameter or end parameter.
        /// </summary>
        internal double mRadius = 1, mInnerRadius = double.NaN, mStartParam = double.NaN, mEndParam = double.NaN;
        public IfcCurve Directrix { get { return mDirectrix; } }
        internal IfcSweptDiskSolid() : base() { }
        public IfcSweptDiskSolid(IfcCurve directrix, double radius) : base(directrix.Database) { mDirectrix = directrix; mRadius = radius; }
        protected override string BuildStringSTEP(ReleaseVersion release) { return Ref(mDirectrix) + "," + ParserSTEP.DoubleToString(mRadius) + "," + Dbl(mInnerRadius) + "," + Dbl(mStartParam) + "," + Dbl(mEndParam); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            mDirectrix = Link<IfcCurve>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            mRadius = ParserSTEP.StripDouble(str, ref pos, len);
            mInnerRadius = ParserSTEP.StripDouble(str, ref pos, len);
            mStartParam = ParserSTEP.StripDouble(str, ref pos, len);
            mEndParam = ParserSTEP.StripDouble(str, ref pos, len);
        }
    }
    [Serializable]
    public abstract partial class IfcManifoldSolidBrep : IfcSolidModel
    {
        internal IfcClosedShell mOuter = null;
        public IfcClosedShell Outer { get { return mOuter; } }
        protected IfcManifoldSolidBrep() : base() { }
        protected IfcManifoldSolidBrep(IfcClosedShell outer) : base(outer.Database) { mOuter = outer; }
        protected override string BuildStringSTEP(ReleaseVersion release) { return Ref(mOuter); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary) { mOuter = Link<IfcClosedShell>(dictionary, ParserSTEP.StripLink(str, ref pos, len)); }
    }
    [Serializable]
    public partial class IfcFacetedBrep : IfcManifoldSolidBrep
    {
        internal IfcFacetedBrep() : base() { }
        public IfcFacetedBrep(IfcClosedShell outer) : base(outer) { }
    }
    [Serializable]
    public partial class IfcCsgSolid : IfcSolidModel
    {
        internal IfcBooleanOperand mTreeRootExpression = null;
        internal IfcCsgSolid() : base() { }
        public IfcCsgSolid(IfcBooleanResult root) : base(root.Database) { mTreeRootExpression = root; }
        public IfcCsgSolid(IfcBooleanOperand root) : base(root.Database) { mTreeRootExpression = root; }
        /// <summary>
        /// The root expression must be set, because it is written as a bare reference without a
        /// null check.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return "#" + mTreeRootExpression.StepId; }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary) { mTreeRootExpression = Link<IfcBooleanOperand>(dictionary, ParserSTEP.StripLink(str, ref pos, len)); }
    }
    [Serializable]
    public partial class IfcBooleanResult : IfcGeometricRepresentationItem, IfcBooleanOperand
    {
        /// <summary>
        /// Defaults to DIFFERENCE, which is also the fallback when the operator cannot be parsed.
        /// </summary>
        internal IfcBooleanOperator mOperator = IfcBooleanOperator.DIFFERENCE;
        internal IfcBooleanOperand mFirstOperand = null, mSecondOperand = null;
        public IfcBooleanOperator Operator { get { return mOperator; } }
        public IfcBooleanOperand FirstOperand { get { return mFirstOperand; } }
        public IfcBooleanOperand SecondOperand { get { return mSecondOperand; } }
        internal IfcBooleanResult() : base() { }
        /// <summary>
        /// The model comes from the first operand, so first must not be null.
        /// </summary>
        public IfcBooleanResult(IfcBooleanOperator op, IfcBooleanOperand first, IfcBooleanOperand second) : base(first.Database) { mOperator = op; mFirstOperand = first; mSecondOperand = second; }
        /// <summary>
        /// Both operands must be set, because each is written as #id without a null check.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return "." + mOperator + ".,#" + mFirstOperand.StepId + ",#" + mSecondOperand.StepId; }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            mOperator = ParserIfc.StripEnum(str, ref pos, len, IfcBooleanOperator.DIFFERENCE);
            mFirstOperand = Link<IfcBooleanOperand>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            mSecondOperand = Link<IfcBooleanOperand>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
        }
    }
    [Serializable]
    public partial class IfcBooleanClippingResult : IfcBooleanResult
    {
        internal IfcBooleanClippingResult() : base() { }
        /// <summary>
        /// Clipping is always a difference, with a half space as the second operand.
        /// </summary>
        public IfcBooleanClippingResult(IfcBooleanOperand first, IfcHalfSpaceSolid second) : base(IfcBooleanOperator.DIFFERENCE, first, second) { }
    }
    [Serializable]
    public partial class IfcHalfSpaceSolid : IfcGeometricRepresentationItem, IfcBooleanOperand
    {
        internal IfcSurface mBaseSurface = null;
        internal bool mAgreementFlag = false;
        public IfcSurface BaseSurface { get { return mBaseSurface; } }
        internal IfcHalfSpaceSolid() : base() { }
        /// <summary>Half space bounded by a plane (IfcPlane).</summary>
        public IfcHalfSpaceSolid(DatabaseIfc db, Plane plane, bool agreement) : this(db, plane, agreement, new List<int>()) { }
        /// <summary>
        /// The placement's constructor adds its id first, then the plane's id is added and finally
        /// the half space's, in creation order.
        /// </summary>
        public IfcHalfSpaceSolid(DatabaseIfc db, Plane plane, bool agreement, List<int> ids) : this(new IfcPlane(new IfcAxis2Placement3D(db, plane, ids)), agreement) { ids.Add(mBaseSurface.StepId); ids.Add(StepId); }
        public IfcHalfSpaceSolid(IfcSurface surface, bool agreement) : base(surface.Database) { mBaseSurface = surface; mAgreementFlag = agreement; }
        protected override string BuildStringSTEP(ReleaseVersion release) { return Ref(mBaseSurface) + "," + ParserSTEP.BoolToString(mAgreementFlag); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            mBaseSurface = Link<IfcSurface>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            mAgreementFlag = ParserSTEP.StripBool(str, ref pos, len);
        }
    }
    [Serializable]
    public partial class IfcShellBasedSurfaceModel : IfcGeometricRepresentationItem
    {
        internal SET<IfcShell> mSbsmBoundary = new SET<IfcShell>();
        public SET<IfcShell> SbsmBoundary { get { return mSbsmBoundary; } }
        internal IfcShellBasedSurfaceModel() : base() { }
        /// <summary>
        /// Starts with one shell and takes the model from it.
        /// </summary>
        public IfcShellBasedSurfaceModel(IfcShell shell) : base(shell.Database) { mSbsmBoundary.Add(shell); }
        protected override string BuildStringSTEP(ReleaseVersion release) { return "(" + string.Join(",", mSbsmBoundary.Select(x => "#" + x.StepId)) + ")"; }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary) { mSbsmBoundary.AddRange(Links<IfcShell>(dictionary, ParserSTEP.StripListLink(str, ref pos, len))); }
    }
    [Serializable]
    public partial class IfcFaceBasedSurfaceModel : IfcGeometricRepresentationItem
    {
        internal SET<IfcConnectedFaceSet> mFbsmFaces = new SET<IfcConnectedFaceSet>();
        internal IfcFaceBasedSurfaceModel() : base() { }
        public IfcFaceBasedSurfaceModel(IfcConnectedFaceSet faces) : base(faces.Database) { mFbsmFaces.Add(faces); }
        protected override string BuildStringSTEP(ReleaseVersion release) { return Refs(mFbsmFaces); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary) { mFbsmFaces.AddRange(Links<IfcConnectedFaceSet>(dictionary, ParserSTEP.StripListLink(str, ref pos, len))); }
    }
    [Serializable]
    public partial class IfcGeometricSet : IfcGeometricRepresentationItem
    {
        internal SET<IfcGeometricSetSelect> mElements = new SET<IfcGeometricSetSelect>();
        public SET<IfcGeometricSetSelect> Elements { get { return mElements; } }
        internal IfcGeometricSet() : base() { }
        /// <summary>
        /// The model comes from the first element, so elements must not be empty.
        /// </summary>
        public IfcGeometricSet(IEnumerable<IfcGeometricSetSelect> elements) : base(elements.First().Database) { mElements.AddRange(elements); }
        protected override string BuildStringSTEP(ReleaseVersion release) { return "(" + string.Join(",", mElements.Select(x => "#" + x.StepId)) + ")"; }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary) { mElements.AddRange(Links<IfcGeometricSetSelect>(dictionary, ParserSTEP.StripListLink(str, ref pos, len))); }
    }
    [Serializable]
    public partial class IfcGeometricCurveSet : IfcGeometricSet
    {
        internal IfcGeometricCurveSet() : base() { }
        public IfcGeometricCurveSet(IEnumerable<IfcGeometricSetSelect> elements) : base(elements) { }
    }
    [Serializable]
    public partial class IfcBoundingBox : IfcGeometricRepresentationItem
    {
        internal IfcCartesianPoint mCorner = null;
        internal double mXDim, mYDim, mZDim;
        public IfcCartesianPoint Corner { get { return mCorner; } }
        internal IfcBoundingBox() : base() { }
        public IfcBoundingBox(IfcCartesianPoint corner, double x, double y, double z) : base(corner.Database) { mCorner = corner; mXDim = x; mYDim = y; mZDim = z; }
        protected override string BuildStringSTEP(ReleaseVersion release) { return Ref(mCorner) + "," + ParserSTEP.DoubleToString(mXDim) + "," + ParserSTEP.DoubleToString(mYDim) + "," + ParserSTEP.DoubleToString(mZDim); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            mCorner = Link<IfcCartesianPoint>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            mXDim = ParserSTEP.StripDouble(str, ref pos, len); mYDim = ParserSTEP.StripDouble(str, ref pos, len); mZDim = ParserSTEP.StripDouble(str, ref pos, len);
        }
    }
    [Serializable]
    public partial class IfcTextLiteral : IfcGeometricRepresentationItem
    {
        internal string mLiteral = "";
        internal IfcAxis2Placement mPlacement = null;
        public IfcAxis2Placement Placement { get { return mPlacement; } set { mPlacement = value; } }
        internal IfcTextLiteral() : base() { }
        /// <summary>
        /// The path attribute is always written as .LEFT., and parsing skips it.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return Str(mLiteral) + "," + (mPlacement == null ? "$" : "#" + mPlacement.StepId) + ",.LEFT."; }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            mLiteral = ParserSTEP.StripString(str, ref pos, len);
            mPlacement = Link<IfcAxis2Placement>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            ParserSTEP.StripField(str, ref pos, len);
        }
    }
    [Serializable] public partial class IfcTextLiteralWithExtent : IfcTextLiteral { internal IfcTextLiteralWithExtent() : base() { } }
    [Serializable]
    public partial class IfcAnnotationFillArea : IfcGeometricRepresentationItem
    {
        internal IfcCurve mOuterBoundary = null;
        internal List<IfcCurve> mInnerBoundaries = new List<IfcCurve>();
        public IfcCurve OuterBoundary { get { return mOuterBoundary; } }
        internal IfcAnnotationFillArea() : base() { }
        /// <summary>
        /// An empty list of inner boundaries is written as $.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return Ref(mOuterBoundary) + "," + (mInnerBoundaries.Count == 0 ? "$" : Refs(mInnerBoundaries)); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            mOuterBoundary = Link<IfcCurve>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            mInnerBoundaries.AddRange(Links<IfcCurve>(dictionary, ParserSTEP.StripListLink(str, ref pos, len)));
        }
    }
}
