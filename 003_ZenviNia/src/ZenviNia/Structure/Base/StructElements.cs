/*
 * Holds the data carried by structural model items: elements with node numbers, offsets, releases
 * and section rotation; lines between nodes; axes; node restraints and spring supports; storeys;
 * areas; members; and small option and attribute holders. Many properties are aliases over one
 * backing field, so writing through any alias changes all of them. The drawing methods ceh and
 * DrawElement first remove the item's previous drawing object with deleteObj, then move model
 * geometry into CAD units with GGRhino's transform, add a new object and store its Guid on the
 * item. Node lookups go through ModelContext.Data.RobotNodes, so an item needs its model set
 * before it can be drawn or asked for CentLine.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using ZenviNia.Ifc;
using ZenviNia.Structure.Elements;

namespace ZenviNia.Structure
{
    /// <summary>Fields that every element (bar, finite element, surface) carries.</summary>
    [Serializable]
    public class StructElementBase : StructObj, System.Runtime.Serialization.ISerializable, IDisposable
    {
        /// <summary>
        /// Node numbers of the element; slots 0 and 1 are read as NodeA and NodeB. It may be null,
        /// and NodeAt then reads 0.
        /// </summary>
        internal int[] mNodeIndicies;
        internal Vector3d[] mOffsets;
        internal StructElementRelease[] mRelease;
        /// <summary>
        /// mPropIndex is shared by PropID and nProperty; mRefPointIndex is shared by nOrientNode,
        /// OrientNode and ReferenceNodeIndex.
        /// </summary>
        internal int mPropIndex, mRefPointIndex, mGroup, dwb, dst;
        /// <summary>
        /// Section rotation, also reached as rFiOffset, gamma and RotationAngle.
        /// </summary>
        internal double mSectRotation;
        /// <summary>
        /// Guid of an extra drawing object; deleteObj(doc, removeHigher) deletes it and resets it
        /// to Empty.
        /// </summary>
        internal Guid mXRef = Guid.Empty;
        internal string mShortLabel = "";
        internal bool mOffsetIsGlobal, inact;
        /// <summary>Relative positions of the element's result stations.</summary>
        internal double[] Positions = { 0, 1 };

        /// <summary>
        /// Both aliases read and write the inherited ModelContext, so setting either one sets the
        /// model for all three.
        /// </summary>
        internal StructureAnalysisModel mStructureModel { get => ModelContext; set => ModelContext = value; }
        internal StructureAnalysisModel model { get => ModelContext; set => ModelContext = value; }
        public int PropID { get => mPropIndex; set => mPropIndex = value; }
        public int[] NodeIndices { get => mNodeIndicies; set => mNodeIndicies = value; }
        internal StructElementRelease[] releases { get => mRelease; set => mRelease = value; }
        internal int nProperty { get => mPropIndex; set => mPropIndex = value; }
        internal double rFiOffset { get => mSectRotation; set => mSectRotation = value; }
        internal int nOrientNode { get => mRefPointIndex; set => mRefPointIndex = value; }
        internal int OrientNode { get => mRefPointIndex; set => mRefPointIndex = value; }
        internal int[] cIndex { get => mNodeIndicies; set => mNodeIndicies = value; }
        public int NodeA { get => NodeAt(0); set => SetNode(0, value); }
        public int NodeB { get => NodeAt(1); set => SetNode(1, value); }
        internal Vector3d[] offset { get => mOffsets; set => mOffsets = value; }
        internal int ReferenceNodeIndex { get => mRefPointIndex; set => mRefPointIndex = value; }
        internal int nGroup { get => mGroup; set => mGroup = value; }
        internal double gamma { get => mSectRotation; set => mSectRotation = value; }
        internal double RotationAngle { get => mSectRotation; set => mSectRotation = value; }
        /// <summary>
        /// The dummy flag is kept in the inherited crp field, so it is shared with other types that
        /// use crp.
        /// </summary>
        internal bool mDummy { get => crp; set => crp = value; }
        internal Color mColour { get => mColor; set => mColor = value; }

        public StructElementBase() { }
        public StructElementBase(int id) : base(id) { }
        /// <summary>
        /// The arrays are cloned, so resizing or replacing slots in the copy leaves the source's
        /// arrays alone; the release entries are class references, so both elements point to the
        /// same release objects.
        /// </summary>
        public StructElementBase(StructElementBase e) : base(e)
        {
            // With a null source the base constructor has also returned early, so every field
            // keeps its default.
            if (e == null)
                return;
            // The null-conditional keeps a null array null instead of throwing.
            mNodeIndicies = (int[])e.mNodeIndicies?.Clone();
            mOffsets = (Vector3d[])e.mOffsets?.Clone();
            mRelease = (StructElementRelease[])e.mRelease?.Clone();
            mPropIndex = e.mPropIndex; mRefPointIndex = e.mRefPointIndex; mGroup = e.mGroup; dwb = e.dwb; dst = e.dst;
            mSectRotation = e.mSectRotation; mXRef = e.mXRef; mShortLabel = e.mShortLabel; mOffsetIsGlobal = e.mOffsetIsGlobal; inact = e.inact;
        }
        /// <summary>
        /// A missing slot reads as 0; for example NodeB on a one-node array gives 0.
        /// </summary>
        int NodeAt(int i) => mNodeIndicies != null && mNodeIndicies.Length > i ? mNodeIndicies[i] : 0;
        /// <summary>
        /// Grows the array as needed. A null array becomes two slots, so setting NodeB on it gives
        /// {0, v}; a short array is resized to i + 1 and keeps its entries.
        /// </summary>
        void SetNode(int i, int v)
        {
            if (mNodeIndicies == null)
                mNodeIndicies = new int[2];
            else if (mNodeIndicies.Length <= i)
                Array.Resize(ref mNodeIndicies, i + 1);
            mNodeIndicies[i] = v;
        }
        /// <summary>
        /// Only ID, Name and the text record from ToString are written; the node, offset and
        /// release fields are not stored separately.
        /// </summary>
        public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("ID", mID);
            info.AddValue("Name", mName);
            info.AddValue("Record", ToString());
        }
        public virtual void Dispose() { }
        internal void prepareAttributes(ObjectAttributes atts) => addCommonUserString(atts);
        /// <summary>removeHigher also removes what is built on the element; the base removes the drawing objects.</summary>
        public virtual bool deleteObj(RhinoDoc doc, bool removeHigher)
        {
            // mXRef is cleared even when doc is null; the base overload then removes the main
            // object, and its result is returned.
            if (doc != null && mXRef != Guid.Empty)
                doc.Objects.Delete(mXRef, true);
            mXRef = Guid.Empty;
            return deleteObj(doc);
        }
        /// <summary>The IFC kind of a curve member; the name may be changed by subclasses.</summary>
        internal virtual IfcStructuralCurveMemberTypeEnum __nb50c70715eb4c08cb9cacfe3(ref string name) => IfcStructuralCurveMemberTypeEnum.RIGID_JOINED_MEMBER;
    }

    /// <summary>A line between two nodes (Indices: start, end and, optionally, material).</summary>
    public class StructLine : StructObj, IStructLine
    {
        public enum LINETYPE { LINE, ARC, POLYLINE }
        /// <summary>
        /// Node numbers: [0] start and [1] end. Any further entries only appear in ToString.
        /// </summary>
        internal int[] Indices;
        internal LINETYPE LineType = LINETYPE.LINE;
        public StructLine() { }
        public StructLine(int id) : base(id) { }
        public StructLine(IStructLine line) : base(line)
        {
            if (line is StructLine s)
            {
                Indices = (int[])s.Indices?.Clone();
                LineType = s.LineType;
            }
        }
        public StructLine(StructLine line) : this((IStructLine)line) { }
        /// <summary>The line between its end nodes, in CAD units.</summary>
        public Curve CentLine
        {
            get
            {
                // Gives null when Indices has fewer than two entries, when no model is set, or
                // when either node lookup is null. b is only looked up when a was found.
                StructNode a = Indices == null || Indices.Length < 2 ? null : ModelContext?.Data.RobotNodes[Indices[0]], b = a == null ? null : ModelContext.Data.RobotNodes[Indices[1]];
                // Uses the nodes' Point, while ceh uses ModelPoint with an explicit transform to
                // CAD.
                return a == null || b == null ? null : new LineCurve(a.Point, b.Point);
            }
        }
        /// <summary>
        /// Only the two end slots are checked, so a third entry equal to id does not count.
        /// </summary>
        internal bool ContainsNode(int id) => Indices != null && Indices.Take(2).Contains(id);
        /// <summary>
        /// Each index is appended after a tab; for example id 3, name "L" and indices {1,2} give
        /// "3\tL\t1\t2".
        /// </summary>
        public override string ToString() => base.ToString() + (Indices == null ? "" : "\t" + string.Join("\t", Indices));
        /// <summary>Draws the line between its end nodes on the model's line layer.</summary>
        internal void ceh(RhinoDoc doc)
        {
            if (doc == null || Indices == null || Indices.Length < 2 || ModelContext == null)
                return;
            StructNode a = ModelContext.Data.RobotNodes[Indices[0]], b = ModelContext.Data.RobotNodes[Indices[1]];
            if (a == null || b == null)
                return;
            // Removes the old drawing first, so each redraw leaves a single object for the line.
            deleteObj(doc);
            Line l = new Line(a.ModelPoint, b.ModelPoint);
            // Turns model coordinates into CAD units.
            l.Transform(GGRhino.GGRhino.mXformToCAD);
            ObjectAttributes atts = doc.CreateDefaultAttributes();
            atts.LayerIndex = StructureModel.mStructureDisplay.lines.LayerIndex;
            addCommonUserString(atts);
            // Storing the new Guid lets the next deleteObj find and remove this object.
            Guid = doc.Objects.AddLine(l, atts);
        }
    }

    /// <summary>A local coordinate system.</summary>
    public class StructAxis : StructObj, IStructAxis
    {
        /// <summary>
        /// Cartesian unless the constructor gives another type.
        /// </summary>
        internal STRUCTAXISTYPE mType = STRUCTAXISTYPE.CART;
        public Plane Plane { get; set; } = Plane.WorldXY;
        public Plane Axis => Plane;
        public StructAxis() { }
        public StructAxis(int id, string name, STRUCTAXISTYPE type, Plane plane) : base(id, name)
        {
            mType = type;
            Plane = plane;
        }
    }

    /// <summary>A coloured arrow from one point to another, drawn with results.</summary>
    public class AxisLine
    {
        internal Line mLine;
        internal Color mColor;
        internal AxisLine(Point3d from, Point3d to, Color color)
        {
            mLine = new Line(from, to);
            mColor = color;
        }
    }

    /// <summary>Translational and rotational restraints of a node.</summary>
    [Serializable]
    public class StructNodeRestraint
    {
        public bool X { get; set; }
        public bool Y { get; set; }
        public bool Z { get; set; }
        public bool XX { get; set; }
        public bool YY { get; set; }
        public bool ZZ { get; set; }
        public StructNodeRestraint() { }
        public StructNodeRestraint(bool x, bool y, bool z, bool xx, bool yy, bool zz)
        {
            X = x; Y = y; Z = z; XX = xx; YY = yy; ZZ = zz;
        }
        public StructNodeRestraint Duplicate() => new StructNodeRestraint(X, Y, Z, XX, YY, ZZ);
        /// <summary>
        /// Six letters in the order X, Y, Z, XX, YY, ZZ, with "X" for fixed and "f" for free;
        /// translations fixed and rotations free give "XXXfff".
        /// </summary>
        public override string ToString() => (X ? "X" : "f") + (Y ? "X" : "f") + (Z ? "X" : "f") + (XX ? "X" : "f") + (YY ? "X" : "f") + (ZZ ? "X" : "f");
    }

    /// <summary>Spring stiffnesses of a node support.</summary>
    [Serializable]
    public class StructNodeSupport
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public double XX { get; set; }
        public double YY { get; set; }
        public double ZZ { get; set; }
        public StructNodeSupport() { }
        public StructNodeSupport(double x, double y, double z, double xx, double yy, double zz)
        {
            X = x; Y = y; Z = z; XX = xx; YY = yy; ZZ = zz;
        }
        public StructNodeSupport Duplicate() => new StructNodeSupport(X, Y, Z, XX, YY, ZZ);
    }

    /// <summary>A storey at an elevation.</summary>
    public class BuildingStory : StructObj
    {
        internal double mElevation;
        public BuildingStory() { }
        public BuildingStory(int id, string name, double elevation) : base(id, name) { mElevation = elevation; }
        /// <summary>Horizontal plane at the storey's elevation, in CAD units.</summary>
        public Plane getPlane() => new Plane(new Point3d(0, 0, mElevation * GGRhino.GGRhino.mScaleToCAD), Vector3d.ZAxis);
    }

    /// <summary>Area bounded by a polyline (base of the Robot panels).</summary>
    public class StructArea : StructObj
    {
        internal Polyline mPerimeter;
        internal int mPropIndex;
        public StructArea() { }
        public StructArea(int id, int prop, Polyline perimeter, StructureAnalysisModel model) : base(id)
        {
            mPropIndex = prop;
            // Copies the points, so later edits to the caller's polyline do not change the area.
            mPerimeter = perimeter == null ? null : new Polyline(perimeter);
            ModelContext = model;
        }
        /// <summary>Draws the outline on the model's surface layer.</summary>
        internal virtual void DrawElement(RhinoDoc doc)
        {
            if (doc == null || mPerimeter == null)
                return;
            // Removes the previous outline so redrawing does not stack objects.
            deleteObj(doc);
            PolylineCurve c = new PolylineCurve(mPerimeter);
            // Moves the outline from model coordinates into CAD units.
            c.Transform(GGRhino.GGRhino.mXformToCAD);
            ObjectAttributes atts = doc.CreateDefaultAttributes();
            atts.LayerIndex = StructureModel.mStructureDisplay.surfaces.LayerIndex;
            addCommonUserString(atts);
            Guid = doc.Objects.AddCurve(c, atts);
        }
        public class StructAreaAtts : StructAtts
        {
            public StructAreaAtts() { }
        }
    }

    /// <summary>Attributes given to new nodes.</summary>
    public class StructNodeAttributes
    {
        public Color Color = Color.Empty;
        public StructNodeRestraint Restraint;
        public StructNodeSupport SupportStiffness;
        public string Name = "";
        public int ConstraintAxis, mLowID, SupportProperty;
        /// <summary>
        /// Aliases over Restraint, SupportStiffness and SupportProperty; writing either name
        /// changes the same field.
        /// </summary>
        public StructNodeRestraint mRestraint { get => Restraint; set => Restraint = value; }
        public StructNodeSupport mSpringStiff { get => SupportStiffness; set => SupportStiffness = value; }
        public int mSupportProperty { get => SupportProperty; set => SupportProperty = value; }
        public StructNodeAttributes() { }
        public StructNodeAttributes(Color color, StructNodeRestraint restraint, StructNodeSupport support, string name, int constraintAxis, int lowID)
        {
            Color = color; Restraint = restraint; SupportStiffness = support; Name = name ?? ""; ConstraintAxis = constraintAxis; mLowID = lowID;
        }
    }

    /// <summary>Lowest ids used for new lines and their nodes.</summary>
    public class LineAttributes
    {
        /// <summary>
        /// Both numbering starts default to 1.
        /// </summary>
        public int mLoID = 1, mLoNodeID = 1;
    }

    /// <summary>Two node numbers.</summary>
    internal class NodePair
    {
        internal int cdh, cdi;
        internal NodePair(int a, int b) { cdh = a; cdi = b; }
    }
}

namespace ZenviNia.Structure.Elements
{
    /// <summary>Analysis member made of elements.</summary>
    public class StructMember : StructObj
    {
        public enum RSAMemberType { Slab, Wall, Generic, VoidCutter }
        internal double mFireCloneCover, mFireCloneCross, mMeshCloneSize, mTimeExposure;
        internal int mMeshSet, mMemberGroup, Group;
        internal MemberTimeExposureParams mTimeExposureParams = new MemberTimeExposureParams();
        internal RSAMemberType mRSAMember = RSAMemberType.Generic;
        internal Color Colour { get => mColor; set => mColor = value; }
        internal bool Dummy { get => crp; set => crp = value; }
        public StructMember() { }
        public StructMember(int lowID) : base(lowID) { }
        /// <summary>
        /// Maps a 2D element type to its Robot member kind; any type other than slab, wall or void
        /// cutter gives Generic.
        /// </summary>
        internal static RSAMemberType convert(StructMember2d.ELEM2DTYPE type)
        {
            switch (type)
            {
                case StructMember2d.ELEM2DTYPE.SLAB: return RSAMemberType.Slab;
                case StructMember2d.ELEM2DTYPE.WALL: return RSAMemberType.Wall;
                case StructMember2d.ELEM2DTYPE.VOID_CUTTER_2D: return RSAMemberType.VoidCutter;
            }
            return RSAMemberType.Generic;
        }
        public class MemberMeshParams
        {
            public double mCloneSize;
            public int mSet;
        }
        public class MemberFireParams
        {
            public double mCloneCover, mCloneCross;
        }
        public class MemberTimeExposureParams
        {
            public double mExposure;
        }
    }

    public class StructMember1d : StructMember
    {
        public StructMember1d() { }
        public StructMember1d(int lowID) : base(lowID) { }
        public class StructMember1dAtts : StructAtts
        {
            public StructMember1dAtts() { }
        }
    }

    /// <summary>A named Robot release pair; ReleaseB is the end release.</summary>
    public class RobotElementRelease : StructElementRelease
    {
        public string Name = "";
        /// <summary>
        /// Flags for the second end; the inherited x…zz flags hold the first end.
        /// </summary>
        public bool x2, y2, z2, xx2, yy2, zz2;
        public RobotElementRelease(string name) { Name = name ?? ""; }
        /// <summary>
        /// Builds a plain release from the second-end flags, without the name.
        /// </summary>
        internal StructElementRelease ReleaseB() => new StructElementRelease { x = x2, y = y2, z = z2, xx = xx2, yy = yy2, zz = zz2 };
        /// <summary>
        /// Builds a plain release from the inherited first-end flags, dropping the name and the
        /// second-end flags.
        /// </summary>
        internal StructElementRelease copy() => new StructElementRelease { x = x, y = y, z = z, xx = xx, yy = yy, zz = zz };
    }
}

namespace ZenviNia.Structure
{
    /// <summary>Choices for writing a model to IFC.</summary>
    public class ExportOptions
    {
        /// <summary>
        /// IFC4 and Compliant default to true; the other two default to false.
        /// </summary>
        public bool IFC4 = true, Compliant = true, GenerateVerticalColumns, IncludeFiniteElements;
    }
}

namespace ZenviNia.Structure
{
    /// <summary>
    /// A model read back from a Karamba IFC file: its points and the Karamba items made from it
    /// (held as objects, since this assembly does not reference Karamba).
    /// </summary>
    public class ggKarambaModel
    {
        public List<Point3d> mPoints = new List<Point3d>();
        /// <summary>
        /// Each list holds untyped items, so readers must cast them to the Karamba types they
        /// expect.
        /// </summary>
        public List<object> mElements = new List<object>(), mSupports = new List<object>(), mLoads = new List<object>(), mSections = new List<object>(), mMaterials = new List<object>(), mJoints = new List<object>();
    }
}
