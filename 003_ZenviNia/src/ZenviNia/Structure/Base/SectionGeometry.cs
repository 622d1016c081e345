/*
 * Builds, measures and places structural cross-sections in the Y-Z plane at x = 0. Most section
 * classes describe their shape as closed point polygons made by SectionOutlines. They compute area
 * and inertias from these through SectionOutlines.Fill and GeomXsect.Moments, and hand the
 * outlines as curves to calcXSectFromCurve to build mGeom. GeomXsect orders its outlines largest
 * first, finds their centroid and can move everything onto it. From there it yields copies offset
 * to a cardinal point, as curves, a planar face, an extrusion or a mesh. StructGeomProperties
 * reads a section from text, and SectionBlend picks or interpolates a section between two.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using ZenviNia.Ifc;

namespace ZenviNia.Structure.Props
{
    /// <summary>
    /// Geometry of a cross-section: its outline curves in the section's Y-Z plane (x = 0) and
    /// optional template meshes; placed at a cardinal point on request.
    /// </summary>
    public class GeomXsect
    {
        internal string mName = "";
        /// <summary>
        /// Optional template meshes; GetMesh prefers mMesh to meshing the outline, and dak moves
        /// all four with the curves.
        /// </summary>
        internal Mesh mMesh, mMeshHatch, mMeshNoHatch, mMeshNoHatchNoFill;
        /// <summary>
        /// mCurves holds the outer outline first once dac has sorted it. mNoFillets is the
        /// alternative outline that Source returns when fillets are not wanted.
        /// </summary>
        internal List<Curve> mCurves = new List<Curve>(), mNoFillets;
        /// <summary>
        /// Set by dac and carried along by every transform in dak, so it stays in step with the
        /// curves.
        /// </summary>
        internal Point3d mCentroid = Point3d.Origin;

        public GeomXsect(GeomXsect g)
        {
            mName = g.mName;
            // Curves and meshes are duplicated, so transforming the copy leaves the source
            // section's geometry where it was.
            mMesh = g.mMesh?.DuplicateMesh(); mMeshHatch = g.mMeshHatch?.DuplicateMesh();
            mMeshNoHatch = g.mMeshNoHatch?.DuplicateMesh(); mMeshNoHatchNoFill = g.mMeshNoHatchNoFill?.DuplicateMesh();
            mCurves = g.mCurves.Select(c => c.DuplicateCurve()).ToList();
            mNoFillets = g.mNoFillets?.Select(c => c.DuplicateCurve()).ToList();
            mCentroid = g.mCentroid;
        }
        public GeomXsect(string name, Mesh mesh, Mesh hatch, Mesh noHatch, Mesh noHatchNoFill)
        {
            // This constructor leaves mCurves empty and the centroid at the origin until dac is
            // called.
            mName = name ?? ""; mMesh = mesh; mMeshHatch = hatch; mMeshNoHatch = noHatch; mMeshNoHatchNoFill = noHatchNoFill;
        }

        /// <summary>Points of a closed curve, sampled when it is not a polyline.</summary>
        internal static List<Point3d> Points(Curve c, int n = 64)
        {
            // A curve that is not a polyline is sampled at n + 1 evenly spaced parameters, so the
            // last point is the domain end. For a closed curve that equals the first point, which
            // Moments needs to close the polygon.
            if (c.TryGetPolyline(out Polyline pl))
                return pl.ToList();
            Interval d = c.Domain;
            List<Point3d> pts = new List<Point3d>();
            for (int i = 0; i <= n; ++i)
                pts.Add(c.PointAt(d.ParameterAt(i / (double)n)));
            return pts;
        }
        /// <summary>Signed area and first moments (about y and z) of a polygon in the Y-Z plane.</summary>
        internal static void Moments(List<Point3d> p, out double a, out double sy, out double sz, out double iyy, out double izz)
        {
            // Shoelace sums over consecutive point pairs, so the list must repeat its first point
            // at the end. c is twice the triangle area with the origin. Values are taken about the
            // y and z axes through the origin, and a counterclockwise polygon gives positive
            // values. For the unit square (0,0),(1,0),(1,1),(0,1),(0,0), a = 1, sy = sz = 0.5 and
            // iyy = izz = 1/3; reversing the order negates them all.
            a = sy = sz = iyy = izz = 0;
            for (int i = 0; i + 1 < p.Count; ++i)
            {
                double y0 = p[i].Y, z0 = p[i].Z, y1 = p[i + 1].Y, z1 = p[i + 1].Z, c = y0 * z1 - y1 * z0;
                a += c / 2;
                sy += (z0 + z1) * c / 6;
                sz += (y0 + y1) * c / 6;
                iyy += (z0 * z0 + z0 * z1 + z1 * z1) * c / 12;
                izz += (y0 * y0 + y0 * y1 + y1 * y1) * c / 12;
            }
        }
        /// <summary>Takes the outline curves; the largest is the outer one and the others are voids.</summary>
        internal void dac(List<Curve> curves, List<Curve> noFillets, bool forceSecCentroid, double tol)
        {
            // Null curves are dropped and the rest duplicated, so later transforms do not move the
            // caller's curves.
            mCurves = (curves ?? new List<Curve>()).Where(c => c != null).Select(c => c.DuplicateCurve()).ToList();
            mNoFillets = noFillets?.Where(c => c != null).Select(c => c.DuplicateCurve()).ToList();
            if (mCurves.Count == 0)
                return;
            // The outline with the longest bounding-box diagonal is treated as the outer boundary;
            // Box, CardinalOffset and GetOuterProfileCurve all rely on index 0 being it.
            mCurves = mCurves.OrderByDescending(c => c.GetBoundingBox(true).Diagonal.Length).ToList();
            double at = 0, syt = 0, szt = 0;
            for (int i = 0; i < mCurves.Count; ++i)
            {
                Moments(Points(mCurves[i]), out double a, out double sy, out double sz, out double iy, out double iz);
                // Multiplying by the sign of the area makes orientation irrelevant: the outer
                // outline always adds and every other one subtracts. A 10 x 10 outer square with a
                // 2 x 2 void gives at = 100 - 4 = 96, whichever way each is drawn.
                double s = (i == 0 ? 1 : -1) * Math.Sign(a);
                at += s * a; syt += s * sy; szt += s * sz;
            }
            // y comes from sz (the moment of y) and z from sy, both divided by the net area. A
            // zero net area leaves the centroid at the origin.
            mCentroid = Math.Abs(at) > 0 ? new Point3d(0, szt / at, syt / at) : Point3d.Origin;
            // The whole section is moved so its centroid sits at the origin, unless it is already
            // within tol of it.
            if (forceSecCentroid && mCentroid.DistanceTo(Point3d.Origin) > tol)
                dak(Transform.Translation(Point3d.Origin - mCentroid));
        }
        /// <summary>Turns the section about its axis (x) by radAng.</summary>
        internal void dae(double radAng, bool setVectors, bool forceSecCentroid, double tol) => dak(Transform.Rotation(radAng, Vector3d.XAxis, forceSecCentroid ? mCentroid : Point3d.Origin));
        internal void dak(Transform xform)
        {
            // Curves, fillet-free curves, meshes and the centroid are all transformed together so
            // they stay consistent with one another.
            foreach (Curve c in mCurves)
                c.Transform(xform);
            if (mNoFillets != null)
                foreach (Curve c in mNoFillets)
                    c.Transform(xform);
            foreach (Mesh m in new[] { mMesh, mMeshHatch, mMeshNoHatch, mMeshNoHatchNoFill })
                m?.Transform(xform);
            mCentroid.Transform(xform);
        }
        /// <summary>
        /// Only the outer outline sets the box; voids lie inside it.
        /// </summary>
        BoundingBox Box => mCurves.Count == 0 ? BoundingBox.Empty : mCurves[0].GetBoundingBox(true);
        /// <summary>Width (y extent) and depth (z extent) of the outline.</summary>
        internal double dag() => Box.IsValid ? Box.Max.Y - Box.Min.Y : 0;
        /// <summary>
        /// Both return 0 when there is no outline.
        /// </summary>
        internal double dah() => Box.IsValid ? Box.Max.Z - Box.Min.Z : 0;
        /// <summary>Moves the cardinal point to the origin.</summary>
        internal Transform CardinalOffset(IfcCardinalPointReference cp)
        {
            BoundingBox b = Box;
            if (!b.IsValid)
                return Transform.Identity;
            // Values 1 to 9 form a 3 x 3 grid: (i - 1) % 3 picks min, middle or max y, and i picks
            // the bottom, middle or top row in z. For example, 1 moves the bottom-left box corner
            // to the origin and 5 moves the box centre. 0 leaves the section as it is, and any
            // value above 9 moves the centroid to the origin.
            int i = (int)cp;
            if (i == 0)
                return Transform.Identity;
            if (i > 9)
                return Transform.Translation(Point3d.Origin - mCentroid);
            double y = (i - 1) % 3 == 0 ? b.Min.Y : (i - 1) % 3 == 1 ? (b.Min.Y + b.Max.Y) / 2 : b.Max.Y;
            double z = i <= 3 ? b.Min.Z : i <= 6 ? (b.Min.Z + b.Max.Z) / 2 : b.Max.Z;
            return Transform.Translation(new Vector3d(0, -y, -z));
        }
        /// <summary>
        /// The fillet-free outline is used only when fillets are not wanted and such an outline
        /// exists.
        /// </summary>
        List<Curve> Source(bool fillets) => !fillets && mNoFillets != null && mNoFillets.Count > 0 ? mNoFillets : mCurves;
        internal List<Curve> getProfileCurves(IfcCardinalPointReference cp, bool fillets)
        {
            Transform t = CardinalOffset(cp);
            // Each curve is duplicated before the offset, so the stored outline is never moved.
            return Source(fillets).Select(c => { Curve d = c.DuplicateCurve(); d.Transform(t); return d; }).ToList();
        }
        internal Curve GetOuterProfileCurve(IfcCardinalPointReference cp, bool fillets) => getProfileCurves(cp, fillets).FirstOrDefault();
        /// <summary>The section face.</summary>
        internal Brep GetBrepSect(IfcCardinalPointReference cp, bool fillets)
        {
            // All outlines are passed together with tolerance 0.0001, and only the first face
            // created is returned, or null when none is.
            Brep[] b = Brep.CreatePlanarBreps(getProfileCurves(cp, fillets), 0.0001);
            return b != null && b.Length > 0 ? b[0] : null;
        }
        /// <summary>The section extruded one unit along x.</summary>
        internal Brep GetBrep(IfcCardinalPointReference cp, bool cap, bool fillets)
        {
            Brep brep = null;
            foreach (Curve c in getProfileCurves(cp, fillets))
            {
                // Each outline is extruded separately one unit along x, and failed extrusions are
                // skipped. The pieces are appended into one Brep without being joined.
                Brep b = Surface.CreateExtrusion(c, Vector3d.XAxis)?.ToBrep();
                if (b == null)
                    continue;
                if (brep == null)
                    brep = b;
                else
                    brep.Append(b);
            }
            if (brep != null && cap)
                brep = brep.CapPlanarHoles(0.0001) ?? brep;
            return brep;
        }
        internal Mesh GetMesh(IfcCardinalPointReference cp, bool cap, bool fillets)
        {
            // A stored template mesh takes precedence. Only the cardinal offset is applied to it,
            // and cap and fillets are then ignored.
            if (mMesh != null)
            {
                Mesh m = mMesh.DuplicateMesh();
                m.Transform(CardinalOffset(cp));
                return m;
            }
            Brep b = GetBrep(cp, cap, fillets);
            if (b == null)
                return null;
            Mesh ret = new Mesh();
            // The meshes of the Brep's faces are appended into one mesh using the default meshing
            // parameters.
            foreach (Mesh m in Mesh.CreateFromBrep(b, MeshingParameters.Default) ?? new Mesh[0])
                ret.Append(m);
            return ret;
        }

        /// <summary>
        /// Mesh of a section outline extruded along x: caps from the face polygons (groups of four,
        /// else three, indices) and sides from the outline index pairs.
        /// </summary>
        static Mesh Build(StructBaseProperties.StructSectMesh sm, double length, double scale)
        {
            Mesh m = new Mesh();
            int n = sm.mFacePoints.Count;
            // The first n vertices are the face points and the next n the same points shifted by
            // length along x, so vertex i pairs with i + n. Only y and z are scaled.
            foreach (Point3d p in sm.mFacePoints)
                m.Vertices.Add(new Point3d(p.X, p.Y * scale, p.Z * scale));
            foreach (Point3d p in sm.mFacePoints)
                m.Vertices.Add(new Point3d(p.X + length, p.Y * scale, p.Z * scale));
            List<int> f = sm.mFaceConns ?? new List<int>();
            // Connections are read as quads when their count is a multiple of four, otherwise as
            // triangles. So 12 indices give three quads, not four triangles, and 9 give three
            // triangles.
            int g = f.Count % 4 == 0 ? 4 : 3;
            for (int i = 0; i + g <= f.Count; i += g)
            {
                if (g == 4)
                {
                    // The start cap is wound in reverse so its normal faces away from the end cap.
                    m.Faces.AddFace(f[i + 3], f[i + 2], f[i + 1], f[i]);
                    m.Faces.AddFace(f[i] + n, f[i + 1] + n, f[i + 2] + n, f[i + 3] + n);
                }
                else
                {
                    m.Faces.AddFace(f[i + 2], f[i + 1], f[i]);
                    m.Faces.AddFace(f[i] + n, f[i + 1] + n, f[i + 2] + n);
                }
            }
            List<int> s = sm.mSideConns ?? new List<int>();
            // Each consecutive index pair is one outline edge, joined to its shifted copy by a
            // quad; a trailing odd index is ignored.
            for (int i = 0; i + 1 < s.Count; i += 2)
                m.Faces.AddFace(s[i], s[i + 1], s[i + 1] + n, s[i] + n);
            m.Normals.ComputeNormals();
            return m;
        }
        /// <summary>
        /// The wrappers differ only in the extrusion length and y-z scale they pass; divisions is
        /// not used by Build.
        /// </summary>
        internal static Mesh createMeshFromSubD(StructBaseProperties.StructSectMesh sm, double divisions) => Build(sm, 1, 1);
        internal static Mesh adjustSectMesh(StructBaseProperties.StructSectMesh sm, double lengthFactor) => Build(sm, lengthFactor, 1);
        internal static Mesh extendMesh(StructBaseProperties.StructSectMesh sm, int length) => Build(sm, length, 1);
        internal static Mesh daj(StructBaseProperties.StructSectMesh sm, double scale) => Build(sm, 1, scale);
    }

    /// <summary>Helpers for sections whose outline is a set of polygons.</summary>
    internal static class SectionOutlines
    {
        internal static List<Point3d> Poly(params double[] yz)
        {
            List<Point3d> p = new List<Point3d>();
            // Values are read as (y, z) pairs at x = 0, and the first point is repeated to close
            // the polygon, as Moments needs. An odd trailing value is ignored.
            for (int i = 0; i + 1 < yz.Length; i += 2)
                p.Add(new Point3d(0, yz[i], yz[i + 1]));
            p.Add(p[0]);
            return p;
        }
        internal static List<Point3d> Ellipse(double a, double b, int n = 48)
        {
            List<Point3d> p = new List<Point3d>();
            // The loop runs to i = n, so the last point comes back to the first. a is the
            // semi-axis along y and b the one along z.
            for (int i = 0; i <= n; ++i)
                p.Add(new Point3d(0, a * Math.Cos(2 * Math.PI * i / n), b * Math.Sin(2 * Math.PI * i / n)));
            return p;
        }
        /// <summary>Area and second moments about the centroid of an outer polygon less its voids; fills only values still zero.</summary>
        internal static void Fill(StructBaseProperties s, List<Point3d> outer, params List<Point3d>[] voids)
        {
            double at = 0, syt = 0, szt = 0, iyt = 0, izt = 0;
            // The outer polygon gets sign +1 and each void -1. Each is also multiplied by the sign
            // of its own area, so drawing direction does not matter.
            foreach (var (p, sign) in new[] { (outer, 1.0) }.Concat(voids.Select(v => (v, -1.0))))
            {
                GeomXsect.Moments(p, out double a, out double sy, out double sz, out double iy, out double iz);
                double k = sign * Math.Sign(a);
                at += k * a; syt += k * sy; szt += k * sz; iyt += k * iy; izt += k * iz;
            }
            // A net area of zero or less leaves the section's values untouched.
            if (at <= 0)
                return;
            // The parallel-axis rule moves the inertias from the origin to the centroid. For a 100
            // wide, 200 deep RHS with 10 walls: A = 20000 - 14400 = 5600, the centroid is at 0,
            // and Iyy = 100·200³/12 - 80·180³/12 ≈ 27,786,667.
            double zc = syt / at, yc = szt / at;
            if (s.A == 0) s.A = at;
            if (s.Iyy == 0) s.Iyy = iyt - at * zc * zc;
            if (s.Izz == 0) s.Izz = izt - at * yc * yc;
        }
        /// <summary>
        /// Each polygon becomes one PolylineCurve, in the order given.
        /// </summary>
        internal static List<Curve> Curves(params List<Point3d>[] polys) => polys.Select(p => (Curve)new PolylineCurve(p)).ToList();
    }

    /// <summary>Rectangular hollow section: depth, width, web and flange walls, outer and inner corner radii.</summary>
    public class StructRHSProperties : StructRectProperties
    {
        /// <summary>
        /// tw is the wall on the vertical sides (it offsets y) and tf the wall on the top and
        /// bottom (it offsets z). r1 and r2 are used only for the IFC profile.
        /// </summary>
        internal double tw, tf, r1, r2;
        internal double h => mHeight;
        internal double b => mWidth;
        internal double dbb => tw;
        internal double dbc => tf;
        /// <summary>The section's placement (hides the base Transform method, so Transform also names the type in subclasses).</summary>
        internal Transform Transform => mTransform;
        public StructRHSProperties(string name) : base(name, 0, 0) { Title = name; }
        public StructRHSProperties(string name, double depth, double width, double thickWeb, double thickFlange) : base(name, depth, width) { tw = thickWeb; tf = thickFlange; }
        public StructRHSProperties(string name, double depth, double width, double thickWeb, double thickFlange, double rOuter, double rInner) : this(name, depth, width, thickWeb, thickFlange) { r1 = rOuter; r2 = rInner; }
        internal StructRHSProperties(StructRHSProperties p) : base(p) { tw = p.tw; tf = p.tf; r1 = p.r1; r2 = p.r2; }
        /// <summary>
        /// Both outlines are square-cornered rectangles centred on the origin, the inner one set in
        /// by tw across y and by tf across z.
        /// </summary>
        List<Point3d> Outer => SectionOutlines.Poly(-b / 2, -h / 2, b / 2, -h / 2, b / 2, h / 2, -b / 2, h / 2);
        List<Point3d> Inner => SectionOutlines.Poly(-b / 2 + tw, -h / 2 + tf, b / 2 - tw, -h / 2 + tf, b / 2 - tw, h / 2 - tf, -b / 2 + tw, h / 2 - tf);
        public override void computeAttributes()
        {
            SectionOutlines.Fill(this, Outer, Inner);
            if (TorsionConstant == 0 && tw > 0 && tf > 0)
            {
                // Bredt's thin-wall formula J = 4·Am² / Σ(s/t), with Am enclosed by the wall
                // midline. For b = 100, h = 200 and t = 10: Am = 90·190 = 17100, the sum is 18 +
                // 38 = 56, and J ≈ 20,886,429.
                double am = (b - tw) * (h - tf);
                TorsionConstant = 4 * am * am / (2 * (b - tw) / tf + 2 * (h - tf) / tw);
            }
        }
        protected override void genGeomXSectWorker(bool forceSecCentroid, double tol) => mGeom = calcXSectFromCurve(SectionOutlines.Curves(Outer, Inner), null, forceSecCentroid, tol);
        /// <summary>A hollow rectangle; IFC gives it one wall thickness, the web's. Radii at or below 1e-6 are left unset.</summary>
        internal override IfcProfileDef CreateIfcProfile(DatabaseIfc db, string name, double scale, List<int> ids)
        {
            IfcRectangleHollowProfileDef profile = new IfcRectangleHollowProfileDef(db, name, b * scale, h * scale, tw * scale);
            if (r1 > 0.000001)
                profile.OuterFilletRadius = r1 * scale;
            if (r2 > 0.000001)
                profile.InnerFilletRadius = r2 * scale;
            return profile;
        }
        /// <summary>
        /// The result has an empty name and every dimension, radii included, multiplied by s.
        /// </summary>
        public override StructBaseProperties scale(double s) => new StructRHSProperties("", h * s, b * s, tw * s, tf * s, r1 * s, r2 * s);
        public override StructBaseProperties extrapSect2d(double s) => scale(s);
        public override StructBaseProperties extrapSect2d(StructBaseProperties sect2, double s)
        {
            StructRHSProperties o = (StructRHSProperties)sect2;
            // Each dimension moves linearly from this section (s = 0) to sect2 (s = 1); a depth of
            // 200 going to 300 at s = 0.25 gives 225. Radii are not carried over. SectionBlend
            // calls this only when both sections have the same type, so the cast holds there.
            return new StructRHSProperties("", h + (o.h - h) * s, b + (o.b - b) * s, tw + (o.tw - tw) * s, tf + (o.tf - tf) * s);
        }
        /// <summary>
        /// A catalogue section shows its name; any other shows depth x width x web x flange.
        /// </summary>
        public override string ToString() => mIsCatalogue ? mName : "RHS " + h.ToString(ggBasic.ni) + "x" + b.ToString(ggBasic.ni) + "x" + tw.ToString(ggBasic.ni) + "x" + tf.ToString(ggBasic.ni);
    }

    /// <summary>Base of the open thin-walled shapes given by depth, width, web and flange thickness.</summary>
    public class StructOpenShapeProperties : StructBasePropertiesTypPerim
    {
        internal double mRadius, mEdgeRadius;
        public StructOpenShapeProperties(string name) : base(name) { }
        public StructOpenShapeProperties(string name, double depth, double width, double tw, double tf) : base(name)
        {
            // Web and flange thicknesses are kept in BackingWebThickness and
            // BackingFlangeThickness, which the subclass outlines read.
            mHeight = depth; mWidth = width; BackingWebThickness = tw; BackingFlangeThickness = tf;
        }
        public StructOpenShapeProperties(StructOpenShapeProperties p) : base(p) { mRadius = p.mRadius; mEdgeRadius = p.mEdgeRadius; }
        /// <summary>
        /// The base outline is the full bounding rectangle; each shape overrides it with its own
        /// polygon.
        /// </summary>
        internal virtual List<Point3d> Outline() => SectionOutlines.Poly(-mWidth / 2, -mHeight / 2, mWidth / 2, -mHeight / 2, mWidth / 2, mHeight / 2, -mWidth / 2, mHeight / 2);
        public override void computeAttributes() => SectionOutlines.Fill(this, Outline());
        protected override void genGeomXSectWorker(bool forceSecCentroid, double tol) => mGeom = calcXSectFromCurve(SectionOutlines.Curves(Outline()), null, forceSecCentroid, tol);
        /// <summary>
        /// The type name without "Struct" and "Properties" labels the shape, so
        /// StructAngleProperties gives, for example, "Angle 100x75x8x10".
        /// </summary>
        public override string ToString() => mIsCatalogue ? mName : GetType().Name.Replace("Struct", "").Replace("Properties", "") + " " + mHeight.ToString(ggBasic.ni) + "x" + mWidth.ToString(ggBasic.ni) + "x" + BackingWebThickness.ToString(ggBasic.ni) + "x" + BackingFlangeThickness.ToString(ggBasic.ni);
    }

    /// <summary>Angle (L): vertical leg depth with web thickness, horizontal leg width with flange thickness.</summary>
    public class StructAngleProperties : StructOpenShapeProperties
    {
        internal double dbs { get => mRadius; set => mRadius = value; }
        internal double dbt { get => mEdgeRadius; set => mEdgeRadius = value; }
        public StructAngleProperties(string name) : base(name) { Title = name; }
        public StructAngleProperties(string name, double depth, double width, double tw, double tf) : base(name, depth, width, tw, tf) { }
        internal StructAngleProperties(StructAngleProperties p) : base(p) { }
        internal override List<Point3d> Outline()
        {
            double d = mHeight, w = mWidth, t1 = BackingWebThickness, t2 = BackingFlangeThickness;
            // The heel is at the origin. The horizontal leg runs along +y with thickness t2 and
            // the vertical leg along +z with thickness t1. The outline is not centred, so dac
            // finds its centroid away from the origin. For d = 100, w = 75 and t = 10 the points
            // are (0,0), (75,0), (75,10), (10,10), (10,100), (0,100).
            return SectionOutlines.Poly(0, 0, w, 0, w, t2, t1, t2, t1, d, 0, d);
        }
        /// <summary>
        /// The radii are not passed on to the scaled section.
        /// </summary>
        public override StructBaseProperties scale(double s) => new StructAngleProperties("", mHeight * s, mWidth * s, BackingWebThickness * s, BackingFlangeThickness * s);
    }

    /// <summary>Channel (U): web on the left, flanges to the right.</summary>
    public class StructChannelProperties : StructOpenShapeProperties
    {
        public StructChannelProperties(string name, double depth, double width, double tw, double tf) : base(name, depth, width, tw, tf) { }
        public StructChannelProperties(string name, double depth, double width, double tw, double tf, double radius, double edgeRadius) : base(name, depth, width, tw, tf) { mRadius = radius; mEdgeRadius = edgeRadius; }
        internal StructChannelProperties(StructChannelProperties p) : base(p) { }
        internal override List<Point3d> Outline()
        {
            double d = mHeight / 2, w = mWidth, t1 = BackingWebThickness, t2 = BackingFlangeThickness;
            // The web spans y = 0 to t1 over the full depth, centred in z, and both flanges reach
            // out to y = w.
            return SectionOutlines.Poly(0, -d, w, -d, w, -d + t2, t1, -d + t2, t1, d - t2, w, d - t2, w, d, 0, d);
        }
        public override StructBaseProperties scale(double s) => new StructChannelProperties("", mHeight * s, mWidth * s, BackingWebThickness * s, BackingFlangeThickness * s);
    }

    /// <summary>Lipped cold-formed channel (C): depth, width, lip (girth) and wall thickness.</summary>
    public class StructCProperties : StructOpenShapeProperties
    {
        internal double mGirth;
        public StructCProperties(string name, double depth, double width, double girth, double t, double radius) : base(name, depth, width, t, t) { mGirth = girth; mRadius = radius; }
        internal StructCProperties(StructCProperties p) : base(p) { mGirth = p.mGirth; }
        internal override List<Point3d> Outline()
        {
            double d = mHeight / 2, w = mWidth, t = BackingWebThickness, g = mGirth;
            // All walls have thickness t. At each flange tip a lip of length g runs back toward
            // the centre line along the outer face at y = w.
            return SectionOutlines.Poly(0, -d, w, -d, w, -d + g, w - t, -d + g, w - t, -d + t, t, -d + t, t, d - t, w - t, d - t, w - t, d - g, w, d - g, w, d, 0, d);
        }
    }

    /// <summary>Z section: flanges point opposite ways from a central web.</summary>
    public class StructZProperties : StructOpenShapeProperties
    {
        public StructZProperties(string name, double depth, double width, double tw, double tf, double radius, double edgeRadius) : base(name, depth, width, tw, tf) { mRadius = radius; mEdgeRadius = edgeRadius; }
        internal StructZProperties(StructZProperties p) : base(p) { }
        internal override List<Point3d> Outline()
        {
            double d = mHeight / 2, f = mWidth / 2, t1 = BackingWebThickness / 2, t2 = BackingFlangeThickness;
            // The web spans y = -t1 to t1. The bottom flange runs from -f to t1 at the bottom and
            // the top flange from -t1 to f at the top.
            return SectionOutlines.Poly(-f, -d, t1, -d, t1, d - t2, f, d - t2, f, d, -t1, d, -t1, -d + t2, -f, -d + t2);
        }
    }

    /// <summary>I section with different top and bottom flanges.</summary>
    public class StructAsymmetricIProperties : StructOpenShapeProperties
    {
        internal double mBottomWidth, mTopFlange, mBottomFlange, dco;
        public StructAsymmetricIProperties(string name, double depth, double topWidth, double bottomWidth, double tw, double topFlange, double bottomFlange) : base(name, depth, topWidth, tw, topFlange)
        {
            // The base receives the top width as mWidth and the top flange thickness as its flange
            // thickness; the bottom values are kept here.
            mBottomWidth = bottomWidth; mTopFlange = topFlange; mBottomFlange = bottomFlange;
        }
        internal override List<Point3d> Outline()
        {
            double d = mHeight / 2, a = mWidth / 2, c = mBottomWidth / 2, t = BackingWebThickness / 2;
            // Traced from the bottom-left corner: bottom flange 2c wide and mBottomFlange thick,
            // web 2t wide, top flange 2a wide and mTopFlange thick.
            return SectionOutlines.Poly(-c, -d, c, -d, c, -d + mBottomFlange, t, -d + mBottomFlange, t, d - mTopFlange, a, d - mTopFlange, a, d, -a, d, -a, d - mTopFlange, -t, d - mTopFlange, -t, -d + mBottomFlange, -c, -d + mBottomFlange);
        }
    }

    /// <summary>I section with non-uniform (tapered) flanges, handled as an I section.</summary>
    public class StructINUFlange : StructIProperties
    {
        public StructINUFlange(string name, double depth, double width, double tw, double tf, double r) : base(name, depth, width, tw, tf, r) { }
        internal StructINUFlange(StructINUFlange p) : base(p) { }
    }

    /// <summary>Trapezoid: depth, top width and bottom width.</summary>
    public class StructTaperProperties : StructBasePropertiesTyp
    {
        internal double mTopWidth, mBottomWidth;
        public StructTaperProperties(string name, double depth, double topWidth, double bottomWidth) : base(name)
        {
            // mWidth is the larger of the two widths, so it covers the whole outline.
            mHeight = depth; mTopWidth = topWidth; mBottomWidth = bottomWidth; mWidth = Math.Max(topWidth, bottomWidth);
        }
        internal StructTaperProperties(StructTaperProperties p) : base(p) { mTopWidth = p.mTopWidth; mBottomWidth = p.mBottomWidth; }
        List<Point3d> Outline => SectionOutlines.Poly(-mBottomWidth / 2, -mHeight / 2, mBottomWidth / 2, -mHeight / 2, mTopWidth / 2, mHeight / 2, -mTopWidth / 2, mHeight / 2);
        public override void computeAttributes() => SectionOutlines.Fill(this, Outline);
        protected override void genGeomXSectWorker(bool forceSecCentroid, double tol) => mGeom = calcXSectFromCurve(SectionOutlines.Curves(Outline), null, forceSecCentroid, tol);
        public override StructBaseProperties scale(double s) => new StructTaperProperties("", mHeight * s, mTopWidth * s, mBottomWidth * s);
    }

    /// <summary>Solid ellipse given by its two semi-axes (along z and y).</summary>
    public class StructEllipseProperties : StructBasePropertiesTyp
    {
        /// <summary>
        /// The first semi-axis lies along z and sets the depth; the second lies along y and sets
        /// the width.
        /// </summary>
        public StructEllipseProperties(string name, double semiAxis1, double semiAxis2) : base(name) { mHeight = 2 * semiAxis1; mWidth = 2 * semiAxis2; }
        internal StructEllipseProperties(StructEllipseProperties p) : base(p) { }
        public override void computeAttributes()
        {
            // a is the semi-axis along y and b the one along z, so Iyy takes b³. For a circle with
            // a = b = r, J = π·r⁴/2.
            double a = mWidth / 2, b = mHeight / 2;
            if (A == 0) A = Math.PI * a * b;
            if (Iyy == 0) Iyy = Math.PI * a * b * b * b / 4;
            if (Izz == 0) Izz = Math.PI * b * a * a * a / 4;
            if (TorsionConstant == 0 && a + b > 0) TorsionConstant = Math.PI * a * a * a * b * b * b / (a * a + b * b);
        }
        protected override void genGeomXSectWorker(bool forceSecCentroid, double tol) => mGeom = calcXSectFromCurve(SectionOutlines.Curves(SectionOutlines.Ellipse(mWidth / 2, mHeight / 2)), null, forceSecCentroid, tol);
        /// <summary>
        /// Halves are passed back because the constructor takes semi-axes.
        /// </summary>
        public override StructBaseProperties scale(double s) => new StructEllipseProperties("", mHeight / 2 * s, mWidth / 2 * s);
    }

    /// <summary>Solid diamond (rhombus): depth and width across the corners.</summary>
    public class StructDiamProperties : StructBasePropertiesTyp
    {
        public StructDiamProperties(string name, double depth, double width) : base(name) { mHeight = depth; mWidth = width; }
        internal StructDiamProperties(StructDiamProperties p) : base(p) { }
        /// <summary>
        /// The corners lie on the z axis at ±depth/2 and on the y axis at ±width/2.
        /// </summary>
        List<Point3d> Outline => SectionOutlines.Poly(0, -mHeight / 2, mWidth / 2, 0, 0, mHeight / 2, -mWidth / 2, 0);
        public override void computeAttributes() => SectionOutlines.Fill(this, Outline);
        protected override void genGeomXSectWorker(bool forceSecCentroid, double tol) => mGeom = calcXSectFromCurve(SectionOutlines.Curves(Outline), null, forceSecCentroid, tol);
        public override StructBaseProperties scale(double s) => new StructDiamProperties("", mHeight * s, mWidth * s);
    }

    /// <summary>Rectangle with rounded corners (radius half the smaller side by default: a stadium).</summary>
    public class StructRectCircProperties : StructBasePropertiesTyp
    {
        internal double mRadius;
        /// <summary>
        /// The default radius is half the smaller side, so a 100 x 40 section gets radius 20 and
        /// fully rounded ends.
        /// </summary>
        public StructRectCircProperties(string name, double depth, double width) : this(name, depth, width, Math.Min(depth, width) / 2) { }
        public StructRectCircProperties(string name, double depth, double width, double radius) : base(name) { mHeight = depth; mWidth = width; mRadius = radius; }
        internal StructRectCircProperties(StructRectCircProperties p) : base(p) { mRadius = p.mRadius; }
        List<Point3d> Outline
        {
            get
            {
                // The radius is clamped to half the smaller side. Corner k sweeps the quarter arc
                // from k·90° to (k+1)·90° around its centre in 9 points. Starting at the upper
                // right, this goes counterclockwise in y-z.
                double w = mWidth / 2, d = mHeight / 2, r = Math.Min(mRadius, Math.Min(w, d));
                List<Point3d> p = new List<Point3d>();
                Point3d[] c = { new Point3d(0, w - r, d - r), new Point3d(0, -w + r, d - r), new Point3d(0, -w + r, -d + r), new Point3d(0, w - r, -d + r) };
                for (int k = 0; k < 4; ++k)
                    for (int i = 0; i <= 8; ++i)
                    {
                        double a = Math.PI / 2 * (k + i / 8.0);
                        p.Add(new Point3d(0, c[k].Y + r * Math.Cos(a), c[k].Z + r * Math.Sin(a)));
                    }
                p.Add(p[0]);
                return p;
            }
        }
        public override void computeAttributes() => SectionOutlines.Fill(this, Outline);
        protected override void genGeomXSectWorker(bool forceSecCentroid, double tol) => mGeom = calcXSectFromCurve(SectionOutlines.Curves(Outline), null, forceSecCentroid, tol);
        public override StructBaseProperties scale(double s) => new StructRectCircProperties("", mHeight * s, mWidth * s, mRadius * s);
    }

    /// <summary>A section given by drawn outline curves (outer first, then voids).</summary>
    public class StructUserCurveProperties : StructBaseProperties
    {
        internal List<Curve> mCurves = new List<Curve>();
        public StructUserCurveProperties(string name, IEnumerable<Curve> curves) : base(name)
        {
            // Null curves are dropped and the rest duplicated, so the caller's curves stay
            // separate from the section.
            mCurves = (curves ?? new List<Curve>()).Where(c => c != null).Select(c => c.DuplicateCurve()).ToList();
        }
        internal StructUserCurveProperties(StructUserCurveProperties p) : base(p) { mCurves = p.mCurves.Select(c => c.DuplicateCurve()).ToList(); }
        public override void computeAttributes()
        {
            // The curve with the longest bounding-box diagonal is taken as the outer outline, and
            // the others become voids. Each curve is sampled through Points. With no curves,
            // nothing is set.
            List<List<Point3d>> polys = mCurves.OrderByDescending(c => c.GetBoundingBox(true).Diagonal.Length).Select(c => GeomXsect.Points(c)).ToList();
            if (polys.Count > 0)
                SectionOutlines.Fill(this, polys[0], polys.Skip(1).ToArray());
        }
        protected override void genGeomXSectWorker(bool forceSecCentroid, double tol) => mGeom = calcXSectFromCurve(mCurves, null, forceSecCentroid, tol);
        public override StructBaseProperties scale(double s)
        {
            // Curves are scaled about the origin. Unlike the other scale overrides, the name is
            // kept.
            List<Curve> cs = mCurves.Select(c => { Curve d = c.DuplicateCurve(); d.Transform(Rhino.Geometry.Transform.Scale(Point3d.Origin, s)); return d; }).ToList();
            return new StructUserCurveProperties(mName, cs);
        }
    }

    /// <summary>A section given as a perimeter in GSA's geometric form.</summary>
    public class StructGeoPerim : StructUserCurveProperties
    {
        public StructGeoPerim(string name, IEnumerable<Curve> curves) : base(name, curves) { }
        internal StructGeoPerim(StructGeoPerim p) : base(p) { }
    }

    /// <summary>A section known only by its values (area, inertias ...).</summary>
    public class StructGenericProperties : StructBaseProperties
    {
        public StructGenericProperties(string name) : base(name) { }
        internal StructGenericProperties(StructGenericProperties p) : base(p) { }
    }

    /// <summary>Reads the geometric section form "GEO P(y|z) L(y|z) ... M(y|z) L(y|z) ...": P starts the perimeter, M starts a void.</summary>
    internal static class StructGeomProperties
    {
        internal static StructBaseProperties Parse(string def, double scale)
        {
            List<List<Point3d>> loops = new List<List<Point3d>>();
            // Each match is a letter and a (y|z) pair. Numbers are read with ggBasic.ni and
            // multiplied by scale.
            foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(def ?? "", @"([PLM])\(\s*([-+0-9.eE]+)\s*\|\s*([-+0-9.eE]+)\s*\)"))
            {
                Point3d p = new Point3d(0, double.Parse(m.Groups[2].Value, ggBasic.ni) * scale, double.Parse(m.Groups[3].Value, ggBasic.ni) * scale);
                // P and M start a new loop and L appends to the current one; an L before any loop
                // also starts one.
                if (m.Groups[1].Value != "L" || loops.Count == 0)
                    loops.Add(new List<Point3d>());
                loops[loops.Count - 1].Add(p);
            }
            // Loops of fewer than three points are dropped and the rest closed by repeating their
            // first point. "GEO P(0|0) L(100|0) L(100|200) L(0|200)" gives one closed loop of five
            // points, and the whole text becomes the section's name. With no usable loop, the
            // result is null.
            loops = loops.Where(l => l.Count > 2).ToList();
            if (loops.Count == 0)
                return null;
            foreach (List<Point3d> l in loops)
                l.Add(l[0]);
            return new StructGeoPerim(def, SectionOutlines.Curves(loops.ToArray()));
        }
    }

    /// <summary>A tapered (non-prismatic) section between a start and an end section.</summary>
    public class StructNonPrismaticProperties : StructBaseProperties
    {
        /// <summary>
        /// ddw is the start section and ddx the end section.
        /// </summary>
        internal StructBaseProperties ddw, ddx;
        public StructNonPrismaticProperties(StructBaseProperties start, StructBaseProperties end) : base(start?.Title ?? "")
        {
            ddw = start; ddx = end;
        }
        protected override void genGeomXSectWorker(bool forceSecCentroid, double tol)
        {
            // The geometry comes from the start section alone.
            ddw?.genGeomXSect(forceSecCentroid, tol);
            mGeom = ddw?.mGeom;
        }
    }

    /// <summary>Sections part way between two sections.</summary>
    internal static class SectionBlend
    {
        /// <summary>The section at t (0: a, 1: b); sections of different kinds switch at the middle.</summary>
        internal static StructBaseProperties Interpolate(StructBaseProperties a, StructBaseProperties b, double t, bool forceSecCentroid, double tol)
        {
            // When one section is missing the other is returned, and null when both are.
            if (a == null || b == null)
                return a ?? b;
            // Sections of the same runtime type are interpolated by extrapSect2d. When the types
            // differ, or that call gives null, t = 0.3 returns a and t = 0.7 returns b.
            StructBaseProperties ret = a.GetType() == b.GetType() ? a.extrapSect2d(b, t) : null;
            return ret ?? (t < 0.5 ? a : b);
        }
    }
}
