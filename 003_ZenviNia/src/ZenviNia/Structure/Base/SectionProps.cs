/*
 * Defines the property records that bar, shell and spring elements refer to; sections and shell
 * properties can also be read from a text record of fields and written back as tab-separated
 * fields by ToString. A section keeps its profile in mProperties and turns it into geometry and
 * IFC data. Its outline is placed on a plane built at the start of an axis, then extruded along a
 * straight axis or swept along a curved one. Shell properties turn thickness and material into an
 * IFC material layer, and spring properties hold stiffness and limit pairs per direction or a 6x6
 * matrix.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using ZenviNia.Ifc;
using ZenviNia.Structure.ROBOT;

namespace ZenviNia.Structure.Props
{
    /// <summary>How a section is drawn along its elements.</summary>
    public class SectionDrawSettings
    {
        /// <summary>
        /// In a multiple declaration an initializer belongs only to the name it follows, so
        /// mDrawSolid starts true and every other flag starts false.
        /// </summary>
        public bool mNoJoin, mMiterStart, mMiterEnd, mLoft, mNoLoft, mDrawSolid = true;
        /// <summary>
        /// mExtendStart and mExtendEnd start at 0 and mTaperRatio at 1.
        /// </summary>
        public double mExtendStart, mExtendEnd, mTaperRatio = 1;
    }

    /// <summary>
    /// A bar section: its profile properties (mProperties), material and drawing settings. Text
    /// record: keyword, id, name, material, profile definition.
    /// </summary>
    public class StructPropSec : StructObj
    {
        internal const string KEYWORD = "SECTION";
        internal StructBaseProperties mProperties;
        internal string mStrMaterial = "", mInputUsageTag = "", Def = "", dej = "";
        internal int mMatIndex;
        internal SectionDrawSettings mDrawSettings = new SectionDrawSettings();
        /// <summary>
        /// Only mCap and mIsShape start true; Fillets, ManuallyModified, mIsExplicit and dei start
        /// false.
        /// </summary>
        internal bool Fillets, mCap = true, mIsShape = true, ManuallyModified, mIsExplicit, dei;
        internal IfcCardinalPointReference IP;

        internal StructBaseProperties prop { get => mProperties; set => mProperties = value; }
        internal string Material { get => mStrMaterial; set => mStrMaterial = value; }
        internal string name { get => mName; set => mName = value; }
        internal Color mColour { get => mColor; set => mColor = value; }
        internal bool IsCatalogue => mProperties != null && mProperties.mIsCatalogue;
        internal bool Cap { get => mCap; set => mCap = value; }
        /// <summary>
        /// A non-zero area is the sign that computeAttributes has run; initSection uses the same
        /// test to decide whether to compute.
        /// </summary>
        internal bool isInitialized => mProperties != null && mProperties.A != 0;
        public enum TYPE { ROLLED, WELDED, COLD_FORMED }

        public StructPropSec() { }
        public StructPropSec(int id) : base(id) { }
        public StructPropSec(int id, string name) : base(id, name) { }
        public StructPropSec(int id, string name, string material) : base(id, name) { mStrMaterial = material ?? ""; }
        /// <summary>
        /// Fields are assigned by reference, so the copy shares the SectionDrawSettings object with
        /// s, and changing one's draw settings changes the other's.
        /// </summary>
        public StructPropSec(StructPropSec s) : base(s)
        {
            // With a null source every field keeps its default.
            if (s == null)
                return;
            mProperties = s.mProperties; mStrMaterial = s.mStrMaterial; mInputUsageTag = s.mInputUsageTag; Def = s.Def; dej = s.dej; mMatIndex = s.mMatIndex;
            mDrawSettings = s.mDrawSettings; Fillets = s.Fillets; mCap = s.mCap; mIsShape = s.mIsShape; ManuallyModified = s.ManuallyModified; mIsExplicit = s.mIsExplicit; dei = s.dei; IP = s.IP;
        }

        internal static StructPropSec Parse(string str) => parse(getFields(str));
        internal static StructPropSec parse(List<string> fields)
        {
            // Fewer than five fields, or a first field that does not equal KEYWORD ignoring case
            // after ed.toDecimalIfPossible, gives null rather than an exception.
            if (fields == null || fields.Count < 5 || string.Compare(ed.toDecimalIfPossible(fields[0]), KEYWORD, true) != 0)
                return null;
            // A non-numeric id makes int.Parse throw. For example, the fields SECTION, 3, B1,
            // S235, then a profile text give id 3, name B1, material S235, and both Def and the
            // parsed profile come from the fifth field.
            StructPropSec s = new StructPropSec(int.Parse(fields[1]), fields[2], fields[3]);
            s.Def = fields[4];
            s.mProperties = StructBaseProperties.Parse(fields[4]);
            return s;
        }
        public override string ToString()
        {
            // With neither a profile nor a definition text, nothing is written.
            if (mProperties == null && string.IsNullOrEmpty(Def))
                return "";
            // Def wins over mProperties.ToString(), so a section read by parse is written back
            // with the text it was read from.
            return KEYWORD + "\t" + mID + "\t" + mName + "\t" + mStrMaterial + "\t" + (string.IsNullOrEmpty(Def) && mProperties != null ? mProperties.ToString() : Def);
        }
        /// <summary>Works out the section values; with force they are worked out again.</summary>
        internal void initSection(bool force)
        {
            if (mProperties == null)
                return;
            // Without force, an already computed profile is left as it is.
            if (force || mProperties.A == 0)
                mProperties.computeAttributes();
            // The tag is set only while empty, so a later forced recompute keeps the first tag.
            if (string.IsNullOrEmpty(mInputUsageTag))
                mInputUsageTag = mProperties.ToString();
        }
        /// <summary>Takes the given profile, or the one the name describes; false when there is none.</summary>
        internal bool dfl(StructBaseProperties profile, string def, double scale)
        {
            // An explicit profile wins; def is parsed only when profile is null.
            StructBaseProperties p = profile ?? StructBaseProperties.Parse(def);
            // A scale of 1 skips scaling, and if scaling gives null the unscaled profile is kept.
            if (p != null && scale != 1)
                p = p.scale(scale) ?? p;
            // On failure mProperties keeps its previous value.
            if (p == null)
                return false;
            mProperties = p;
            return true;
        }
        /// <summary>Takes the profile from drawn geometry (curves, or the outer edges of a planar brep).</summary>
        internal bool dfm(GeometryBase g, double tol, double angTol)
        {
            List<Curve> curves = new List<Curve>();
            // Geometry that is neither a curve nor a brep yields no curves and so returns false.
            if (g is Curve c)
                curves.Add(c);
            else if (g is Brep b)
                curves.AddRange(Curve.JoinCurves(b.DuplicateNakedEdgeCurves(true, false), tol));
            // Open curves cannot bound a profile and are dropped; if none are closed, the call
            // fails and the current profile stays.
            curves = curves.Where(x => x != null && x.IsClosed).ToList();
            if (curves.Count == 0)
                return false;
            // The user curve profile replaces any catalogue or parsed profile.
            mProperties = new StructUserCurveProperties(mName, curves);
            mIsShape = true;
            return true;
        }
        internal Curve getOutline() => mProperties?.getOuterProfileCurveSI(IP, Fillets);
        internal List<Curve> getOutlineCurves(IfcCardinalPointReference cp) => mProperties?.getProfileCurvesSI(cp, Fillets);
        internal Mesh createMesh(IfcCardinalPointReference cp) => mProperties?.getMesh(cp, mCap, Fillets);
        internal Brep createBrep(IfcCardinalPointReference cp) => mProperties?.GetBrep(cp, mCap, Fillets);
        /// <summary>
        /// Uses the section's own cardinal point IP and keeps fillets when Fillets is set.
        /// </summary>
        internal Brep getSweptBrep(Curve axis, Point3d refPoint, double rotation, double tol) => getIfcProfile(axis, refPoint, rotation, tol, false, IP) as Brep;
        /// <summary>The profile placed at the start of the axis.</summary>
        internal Curve getSectionCurve(Curve axis, Point3d refPoint, double rotation) => Place(getOutline(), axis, refPoint, rotation);
        /// <summary>The solid of a profile along a curve.</summary>
        internal static Brep dfr(GeomXsect section, Curve curve, Point3d orientPoint, double rotation, double tol, IfcCardinalPointReference cp, bool cap, bool fillets)
            => Sweep(section?.GetOuterProfileCurve(cp, fillets), curve, orientPoint, rotation, tol, cap);
        internal IfcMaterialProfile getMaterialProfile(DatabaseIfc db, StructureAnalysisModel model, IfcMaterial material, StructureModel.IFCObejcts objs)
        {
            IfcProfileDef pd = mProperties?.GetIFC(db, 1);
            if (pd == null)
                return null;
            // Without an element material the section's own material goes with its profile: by index, else by its name (as read from Robot).
            if (material == null)
                material = (mMatIndex > 0 ? model?.Data.Materials[mMatIndex] : model?.Data.Materials.getByName(mStrMaterial))?.ToIfcMaterial(db, objs);
            // The IFC profile carries the section name, not the profile's own name.
            pd.Name = mName;
            return new IfcMaterialProfile(mName, material, pd);
        }
        internal IfcMaterialProfileSet getMaterialProfileSet(DatabaseIfc db, StructureAnalysisModel model, IfcMaterial material, StructureModel.IFCObejcts objs)
        {
            // No IFC profile means no set either.
            IfcMaterialProfile mp = getMaterialProfile(db, model, material, objs);
            return mp == null ? null : new IfcMaterialProfileSet(mName, mp);
        }
        /// <summary>
        /// A copy of the profile (drawn in the Y-Z plane) standing at the start of the axis: x along
        /// the axis, local z toward refPoint, turned by rotation (degrees).
        /// </summary>
        static Curve Place(Curve profile, Curve axis, Point3d refPoint, double rotation)
        {
            if (profile == null || axis == null)
                return null;
            // Works on a duplicate so the section's outline is not moved.
            profile = profile.DuplicateCurve();
            // Mapping WorldXY onto the section plane sends world X along the axis tangent and
            // world Z toward refPoint. For an axis from (0,0,0) to (10,0,0) with refPoint (0,0,5)
            // the plane equals WorldXY, so the profile stays in the world Y-Z plane.
            profile.Transform(Transform.PlaneToPlane(Plane.WorldXY, SectionPlane(axis, refPoint, rotation)));
            return profile;
        }
        /// <summary>The placed profile extruded (straight axis) or swept (curved axis), capped when cap is set.</summary>
        static Brep Sweep(Curve profile, Curve axis, Point3d refPoint, double rotation, double tol, bool cap)
        {
            profile = Place(profile, axis, refPoint, rotation);
            if (profile == null)
                return null;
            Brep brep = null;
            // A straight axis within tol is extruded along the vector from its start to its end.
            if (axis.IsLinear(tol))
                brep = Surface.CreateExtrusion(profile, axis.PointAtEnd - axis.PointAtStart)?.ToBrep();
            else
            {
                // Of the breps the sweep may return, only the first is used; none gives null.
                Brep[] sweep = Brep.CreateFromSweep(axis, profile, false, tol);
                brep = sweep != null && sweep.Length > 0 ? sweep[0] : null;
            }
            if (brep != null && cap)
                brep = brep.CapPlanarHoles(tol) ?? brep;
            return brep;
        }
        static Plane SectionPlane(Curve axis, Point3d refPoint, double rotation)
        {
            Point3d start = axis.PointAtStart;
            // TangentAtStart is a unit vector, which the projection below relies on.
            Vector3d x = axis.TangentAtStart;
            Vector3d z = refPoint - start;
            // Removes the part of z along the tangent so that z is square to the axis.
            z = z - (z * x) * x;
            // Unitize fails when refPoint lies on the tangent line. The fallback is world Z made
            // square to the axis, or world X when the axis is almost vertical (|x.Z| of 0.999 or
            // more).
            if (!z.Unitize())
                z = Math.Abs(x.Z) < 0.999 ? Vector3d.ZAxis - x.Z * x : Vector3d.XAxis;
            // Plane's Y axis is z×x, so its normal x×(z×x) points along z, toward refPoint.
            Plane pl = new Plane(start, x, Vector3d.CrossProduct(z, x));
            // Rotation is given in degrees and turns the plane about its X axis, the axis tangent;
            // 90 turns local z a quarter turn about the bar.
            if (rotation != 0)
                pl.Rotate(rotation * Math.PI / 180, pl.XAxis);
            return pl;
        }
        /// <summary>Layer of the section under the model's element layer.</summary>
        internal int get3DLayer(RhinoDoc doc) => StructureModel.mStructureDisplay.ItemLayer(doc, this, StructureModel.mStructureDisplay.cpp, Color.SteelBlue);
        /// <summary>The solid of the section along an axis (see Sweep); simple leaves out the fillets.</summary>
        internal GeometryBase getIfcProfile(Curve axis, Point3d refPoint, double rotation, double tol, bool simple, IfcCardinalPointReference cp)
        {
            if (axis == null || mProperties == null)
                return null;
            // Uses the cp argument, not IP, and drops fillets when simple is set even if Fillets
            // is true; capping follows mCap.
            return Sweep(mProperties.getOuterProfileCurveSI(cp, Fillets && !simple), axis, refPoint, rotation, tol, mCap);
        }

        /// <summary>Analysis modifiers of a section (factors on its values).</summary>
        public class Section_Analysis
        {
            public double mAreaFactor = 1, mIyyFactor = 1, mIzzFactor = 1, mTorsionFactor = 1;
        }
        /// <summary>Choices for a new section: lowest id and geometric tolerance.</summary>
        public class Parameters
        {
            internal int dfs = 1;
            internal double dfx = 0.0001;
        }
    }

    /// <summary>A shell (2D) property: thickness, material and type.</summary>
    public class Struct2DProp : StructObj
    {
        public enum PROP2DTYPE { SLAB, WALL, SHELL, MEMBRANE, PLATE, LOAD }
        internal double mThickness;
        internal int mMatIndex;
        internal string mMaterialName = "";
        internal PROP2DTYPE mntype = PROP2DTYPE.SLAB;
        internal RobotSupport.RobotSupportDirParams mFoundationSupportParms;
        internal Parameters mParameters = new Parameters();
        internal StructMaterial mMaterial;
        internal bool orientX;
        internal double mDepth { get => mThickness; set => mThickness = value; }
        internal string Material { get => mMaterialName; set => mMaterialName = value; }
        internal int get3DLayer(RhinoDoc doc) => StructureModel.mStructureDisplay.ItemLayer(doc, this, StructureModel.mStructureDisplay.surfaces, Color.LightGray);
        internal IfcMaterialLayer getMaterialLayer(DatabaseIfc db, StructureModel.IFCObejcts objs)
        {
            // A directly held material wins; otherwise mMatIndex is looked up in the model's
            // materials, and a missing ModelContext gives no material.
            StructMaterial m = mMaterial ?? ModelContext?.Data.Materials[mMatIndex];
            IfcMaterial im = m?.ToIfcMaterial(db, objs);
            // Without an IFC material the layer is still made, from thickness and name alone.
            return im == null ? new IfcMaterialLayer(db, mThickness, mName) : new IfcMaterialLayer(im, mThickness, mName);
        }

        public Struct2DProp() { }
        public Struct2DProp(int id, string name) : base(id, name) { }
        public Struct2DProp(int id, string name, string material, double thick) : base(id, name)
        {
            mMaterialName = material ?? "";
            mThickness = thick;
        }
        public Struct2DProp(int id, string name, double thick, StructMaterial material, Parameters parameters) : base(id, name)
        {
            mThickness = thick;
            mMaterial = material;
            // A null material leaves the name empty and the index 0.
            if (material != null)
            {
                mMaterialName = material.Name;
                mMatIndex = material.mId;
            }
            // Null parameters mean the defaults, so the type becomes SLAB.
            mParameters = parameters ?? new Parameters();
            mntype = mParameters.mType;
        }
        /// <summary>Reads "keyword, id, name, material, thickness[, type]"; null for another record.</summary>
        internal static Struct2DProp Parse(StructureAnalysisModel model, string str)
        {
            List<string> f = getFields(str);
            // The record needs at least five fields and a first field equal to PROP_2D ignoring
            // case; anything else gives null.
            if (f == null || f.Count < 5 || string.Compare(ed.toDecimalIfPossible(f[0]), "PROP_2D", true) != 0)
                return null;
            // int.Parse and double.Parse throw on text that is not a number.
            Struct2DProp p = new Struct2DProp(int.Parse(f[1]), f[2], f[3], double.Parse(f[4], ni));
            // Without a sixth field the type stays SLAB; an unknown type text also gives SLAB,
            // since Enum.TryParse sets its out value to the enum's default, SLAB, when it fails.
            if (f.Count > 5)
                Enum.TryParse(f[5], true, out p.mntype);
            p.ModelContext = model;
            // The material index is found by name; with no model or no match it stays 0.
            StructMaterial m = model?.Data.Materials.getByName(p.mMaterialName);
            if (m != null)
                p.mMatIndex = m.mId;
            return p;
        }
        /// <summary>
        /// Writes the same six fields that Parse reads, the thickness included, so the type
        /// survives a round trip.
        /// </summary>
        public override string ToString() => "PROP_2D\t" + mID + "\t" + mName + "\t" + mMaterialName + "\t" + mThickness.ToString(ni) + "\t" + mntype;

        /// <summary>Choices for a new shell property.</summary>
        public class Parameters
        {
            public PROP2DTYPE mType = PROP2DTYPE.SLAB;
        }
        /// <summary>Stiffness, mass and weight factors of a shell property.</summary>
        public class Struct2DPropModifiers
        {
            public Struct2DPropModifiers() { }
        }
    }

    /// <summary>A shell property that only carries load.</summary>
    public class Struct2dPropLoad : Struct2DProp
    {
        public Struct2dPropLoad() { mntype = PROP2DTYPE.LOAD; }
        public Struct2dPropLoad(int id, string name) : base(id, name) { mntype = PROP2DTYPE.LOAD; }
    }
}

namespace ZenviNia.Structure
{
    /// <summary>Hollow-core slab: total thickness, spacing, core height, offset and core width.</summary>
    public class Robot2dPropHollowCore : Props.Struct2DProp
    {
        internal double efg, efh, efi, efj;
        public Robot2dPropHollowCore(int id, string name, string material, double thick, double spacing, double coreHeight, double offset, double coreWidth)
            : base(id, name, material, thick)
        {
            // The constructor arguments spacing, coreHeight, offset and coreWidth go to efg, efh,
            // efi and efj in that order.
            efg = spacing; efh = coreHeight; efi = offset; efj = coreWidth;
        }
    }

    /// <summary>6x6 spring stiffness matrix (upper triangle used).</summary>
    public class StructSpringMatrix
    {
        public double[,] mValues = new double[6, 6];
        /// <summary>
        /// Both indices must be 0 to 5, or the array access throws.
        /// </summary>
        public double this[int i, int j] { get => mValues[i, j]; set => mValues[i, j] = value; }
    }
}

namespace ZenviNia.Structure.ROBOT
{
    /// <summary>Spring property: stiffnesses (and gaps or lock-up limits) per direction, and damping.</summary>
    public class StructPropSpring : StructObj
    {
        public enum TYPE { GENERAL, AXIAL, TORSIONAL, AXIAL_GAP_TENSION, AXIAL_GAP_COMPRESSION, LOCKUP, MATRIX, TRANSLATIONAL, ROTATIONAL }
        public enum AXIALTYPE { TENSION, COMPRESSION }
        internal TYPE mType = TYPE.GENERAL;
        internal int mAxis;
        internal double mDamping;
        /// <summary>Pairs of (stiffness, limit) for x, y, z, xx, yy, zz.</summary>
        internal double[] mValues = new double[12];
        internal StructSpringMatrix mMatrix;
        internal double mPosLockUp, mNegLockUp;
        /// <summary>
        /// Even slots hold stiffnesses and odd slots their limits, so the stiffnesses are slots 0,
        /// 2, 4, 6, 8 and 10.
        /// </summary>
        public double mStiffX => mValues[0];
        public double mStiffY => mValues[2];
        public double mStiffZ => mValues[4];
        public double mStiffXX => mValues[6];
        public double mStiffYY => mValues[8];
        public double mStiffZZ => mValues[10];

        public StructPropSpring() { }
        /// <summary>
        /// All public constructors pass through here to set colour, axis, type and damping.
        /// </summary>
        StructPropSpring(int id, string name, Color col, int axis, TYPE type, double damping) : base(id, name)
        {
            mColor = col; mAxis = axis; mType = type; mDamping = damping;
        }
        public StructPropSpring(int id, string name, Color col, int axis, StructSpringMatrix matrix, double damping) : this(id, name, col, axis, TYPE.MATRIX, damping)
        {
            mMatrix = matrix;
        }
        public StructPropSpring(int id, string name, Color col, int axis, TYPE type, double posLockUp, double negLockUp, double stiffness, double damping) : this(id, name, col, axis, type, damping)
        {
            // Only the x stiffness (slot 0) is set; the other directions stay 0.
            mPosLockUp = posLockUp; mNegLockUp = negLockUp; mValues[0] = stiffness;
        }
        public StructPropSpring(int id, string name, Color col, int axis, TYPE type, double stiffness, double damping) : this(id, name, col, axis, type, damping)
        {
            mValues[0] = stiffness;
        }
        public StructPropSpring(int id, string name, Color col, int axis, bool translational, double x0, double x, double y0, double y, double z0, double z, double damping)
            : this(id, name, col, axis, translational ? TYPE.TRANSLATIONAL : TYPE.ROTATIONAL, damping)
        {
            // Translational values fill slots 0 to 5 and rotational ones slots 6 to 11. A
            // rotational x stiffness therefore goes to slot 6 and reads back as mStiffXX.
            // Arguments come limit first, but each stiffness is stored before its limit.
            int o = translational ? 0 : 6;
            mValues[o] = x; mValues[o + 1] = x0; mValues[o + 2] = y; mValues[o + 3] = y0; mValues[o + 4] = z; mValues[o + 5] = z0;
        }
        public StructPropSpring(int id, string name, Color col, int axis, TYPE type, double x, double x0, double y, double y0, double z, double z0,
            double xx, double xx0, double yy, double yy0, double zz, double zz0, double damping) : this(id, name, col, axis, type, damping)
        {
            // Replaces the whole array; here the arguments come stiffness first, then limit, for
            // each of the six directions.
            mValues = new[] { x, x0, y, y0, z, z0, xx, xx0, yy, yy0, zz, zz0 };
        }
    }
}
