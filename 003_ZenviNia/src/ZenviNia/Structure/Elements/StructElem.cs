/*
 * Represents one structural element of an analysis model (a bar, an area face or a volume) whose
 * geometry comes from indices into the shared node table of mStructureModel.mData, plus optional
 * per-node offsets. Node positions feed NodeCurve or Face. These feed OrientationPlane and then
 * the section property, which builds meshes, breps and extrusions in model units; every result is
 * moved into Rhino document space through GGRhino.mXformToCAD or mScaleToCAD before it is returned
 * or added. DrawElement walks mRobotBars by consecutive id, merges runs of joinable bars into one
 * solid and returns the last index it consumed, so callers continue from there. ConvertToIfcMember
 * builds the analytic IFC member and ConvertToIfc builds the physical beam, column, slab or wall.
 * Each of the two links itself to the other if that one already exists, so the link forms
 * whichever is created first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Runtime.Serialization;
using Rhino;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Collections;
using ZenviNia.STEP;
using ZenviNia.Ifc;
using ZenviNia.Geometry;
using ZenviNia.Structure.ROBOT;
using ZenviNia.Structure.Props;
using ZenviNia.DSTV;
using ZenviNia.GGRhino;

namespace ZenviNia.Structure.Elements
{
    /// <summary>
    /// Every geometric query below reads node points through
    /// mStructureModel.mData.mStructNodes[mNodeIndicies[i]], so the element must belong to a model
    /// and its indices must address entries of that table; a null entry usually makes the query
    /// return null or Unset.
    /// </summary>
    [Serializable()]
    public class StructElem : StructElementBase, IStructElement, IStructObj, ISerializable, IDisposable
    {
        /// <summary>
        /// Backing field for mAxisCurve: an explicit axis or boundary in model units. When set,
        /// NodeCurve returns a copy of it instead of a line built from the nodes, and GetAxisLine
        /// uses its end points.
        /// </summary>
        private Curve mCurve;
        /// <summary>
        /// Chooses the branch taken by nearly every geometric method: CURVE elements use NodeCurve
        /// and sections, AREA elements use the node polygon and a 2D property, VOLUME elements use
        /// an 8- or 5-node solid.
        /// </summary>
        internal ELEMTYPE elemType;
        /// <summary>
        /// When positive, this overrides the array length as the number of nodes used by Face,
        /// GetReferencePoint and DrawElement. In the plane builders a value of 0 means the array
        /// length decides whether the face is a quad.
        /// </summary>
        internal int nodeCount;
        internal int materialIndex;
        /// <summary>
        /// Area thickness stored on the element. DrawElement falls back to the 2D property when it
        /// is zero or negative, and ConvertToSurfaceMember falls back when it is below 1e-6.
        /// </summary>
        internal double areaThickness;
        internal IfcCardinalPointReference cardinalPoint;
        protected double mOffset;
        protected POS mPos;
        /// <summary>
        /// Analytic IFC member made by ConvertToIfcMember or ConvertToSurfaceMember; ConvertToIfc
        /// attaches it to the physical element and checks it to pick the wall-extraction path for
        /// areas.
        /// </summary>
        internal IfcStructuralMember ifcMember;
        /// <summary>
        /// Physical IFC element. ConvertToIfc returns it as is once set, and getMergeableElements
        /// refuses bars that already have one, so a bar is never merged into two exported elements.
        /// </summary>
        internal IfcBuiltElement ifcElement;
        /// <summary>
        /// The DSTV element type reported for this class is BEAM in every case.
        /// </summary>
        internal ElementTypeEnum GetDstvElementType()
        {
            return ElementTypeEnum.BEAM;
        }
        /// <summary>
        /// Extra transform applied to section profiles, meshes and breps before they are oriented
        /// along the axis; it starts as a zero translation, and bars with different values are not
        /// chained together when drawing.
        /// </summary>
        protected Transform mSectTransform = Transform.Translation(0, 0, 0);
        /// <summary>
        /// Orientation defaults passed as they are to CurveApproximation.CalcOrientationPlane
        /// through BuildOrientationPlane; the copy constructor copies all of them except mNorm's
        /// siblings mDefaultDirectionWhenNonVertical.
        /// </summary>
        protected Vector3d mNorm = Vector3d.Unset;
        protected AXIS mOrientionAxisWhenVertical = AXIS.Z;
        protected Vector3d mDefaultDirectionWhenNonVertical = Vector3d.ZAxis;
        protected Vector3d mVerticalDirection = Vector3d.ZAxis;
        protected Vector3d mDefaultDirectionWhenVertical = Vector3d.XAxis;
        protected AXIS mOrientationAxisWhenNonVertical = AXIS.Z;
        /// <summary>
        /// Unset means unused. When valid, OrientationPlane takes the start point plus this vector
        /// as the reference point, overriding any reference node; UpdateOrientation sets it only
        /// for one plane calculation and clears it again.
        /// </summary>
        private Vector3d referenceVector = Vector3d.Unset;
        /// <summary>
        /// Explicit end points. When startPoint is valid, NodeCurve and GetAxisLine use this pair
        /// instead of looking up the two nodes, and return null or Unset if endPoint is not also
        /// set.
        /// </summary>
        internal Point3d startPoint = Point3d.Unset;
        internal Point3d endPoint = Point3d.Unset;
        internal IfcStructuralCurveMemberTypeEnum curveMemberType = IfcStructuralCurveMemberTypeEnum.RIGID_JOINED_MEMBER;
        protected static string mDefaultRelese = StringTable.Get(49983);
        /// <summary>
        /// Cosine of one degree (about 0.99985), the angular tolerance handed to
        /// CalcOrientationPlane.
        /// </summary>
        private static double dCosTol = Math.Cos(1 * Math.PI / 180);

        public StructElem(int id) : base(id)
        {
        }
        /// <summary>
        /// Copies a generic element as a two-node bar. The base call casts elem to
        /// StructElementBase, so an IStructElement that is not one throws InvalidCastException.
        /// </summary>
        public StructElem(IStructElement elem) : base((StructElementBase)elem)
        {
            mNodeIndicies = new int[2];
            mNodeIndicies[0] = elem.NodeA;
            mNodeIndicies[1] = elem.NodeB;
            mPropIndex = elem.PropID;
        }
        /// <summary>
        /// Builds a single-face mesh from the area's corner nodes in document coordinates. It
        /// returns null for non-area elements, for a missing node array or for any missing node,
        /// and a new mesh is made on each call.
        /// </summary>
        public Mesh Face
        {
            get
            {
                if (IsArea())
                {
                    if (mNodeIndicies == null)
                        return null;
                    // The node count comes from the array length unless nodeCount is positive; for
                    // example an array of 4 with nodeCount 3 gives a triangle.
                    int iNumNodes = mNodeIndicies.GetUpperBound(0) + 1;
                    if (nodeCount > 0)
                        iNumNodes = nodeCount;
                    // A quad whose fourth index repeats the first or the third is collapsed, so
                    // {5,6,7,5} gives the triangle 5,6,7 instead of a degenerate quad.
                    if (iNumNodes == 4 && (mNodeIndicies[3] == mNodeIndicies[0] || mNodeIndicies[3] == mNodeIndicies[2]))
                        iNumNodes = 3;
                    Mesh mesh = new Mesh();
                    for (int i = 0; i < iNumNodes; i++)
                    {
                        StructNode node = mStructureModel.mData.mStructNodes[mNodeIndicies[i]];
                        if (node == null)
                            return null;
                        mesh.Vertices.Add(node.ModelPoint);
                    }
                    if (iNumNodes == 3)
                        mesh.Faces.AddFace(0, 1, 2);
                    else
                        mesh.Faces.AddFace(0, 1, 2, 3);
                    // Node points are in model units; the face is moved into document space before
                    // it is returned.
                    mesh.Transform(GGRhino.GGRhino.mXformToCAD);
                    return mesh; 
                }
                return null;
            }
        }

        /// <summary>
        /// The getter hands out NodeCurve's fresh copy transformed into document space. The setter
        /// stores a duplicate of the value moved back into model space with the inverse transform;
        /// if the inverse cannot be formed the copy is stored unchanged, and null clears the
        /// explicit axis.
        /// </summary>
        public Curve Curve
        {
            get
            {
                Curve c = NodeCurve;
                if (c == null)
                    return null;
                c.Transform(GGRhino.GGRhino.mXformToCAD);
                return c;
            }
            set
            {
                if (value == null)
                {
                    mAxisCurve = null;
                    return;
                }
                mAxisCurve = value.DuplicateCurve();
                Transform fromCAD;
                if (GGRhino.GGRhino.mXformToCAD.TryGetInverse(out fromCAD))
                    mAxisCurve.Transform(fromCAD);
            }
        }
        /// <summary>
        /// Scales the model-unit mesh from meshRep by mScaleToCAD only, without applying the rest
        /// of mXformToCAD as Face and Curve do; null from meshRep passes through.
        /// </summary>
        public Mesh MeshRep
        {
            get
            {
                Mesh mesh = meshRep();
                if (mesh != null)
                    mesh.Scale(GGRhino.GGRhino.mScaleToCAD);
                return mesh;
            }
        }
        /// <summary>
        /// Property wrapper over mCurve used by the rest of the class and by derived types.
        /// </summary>
        public Curve mAxisCurve { get { return mCurve; } set { mCurve = value; } }
        internal bool IsCurve()
        {
            return elemType == ELEMTYPE.CURVE;
        }
        internal bool IsArea()
        {
            return elemType == ELEMTYPE.AREA;
        }
        internal bool IsVolume()
        {
            return elemType == ELEMTYPE.VOLUME;
        }
        public ELEMTYPE Type { get { return elemType; } }
        internal Vector3d ReferenceVector { get { return referenceVector; } set { referenceVector = value; } }
        /// <summary>
        /// Empty hook that derived bar types override to push their settings to a RobotOM bar
        /// server.
        /// </summary>
        internal virtual void ApplyRobotBarServer(RobotOM.IRobotBarServer server, RobotOM.IRobotLabelServer labelServer)
        {

        }

        /// <summary>
        /// Copy constructor. The axis curve is duplicated so the two elements do not share a curve
        /// object; node indices and other base state are copied by the base constructor.
        /// </summary>
        internal StructElem(StructElem e) : base(e)
        {
            elemType = e.elemType;
            cardinalPoint = e.cardinalPoint;
            startPoint = e.startPoint;
            endPoint = e.endPoint;
            if (e.mAxisCurve != null)
                mAxisCurve = e.mAxisCurve.DuplicateCurve();
            materialIndex = e.materialIndex;
            mOrientionAxisWhenVertical = e.mOrientionAxisWhenVertical;
            mOrientationAxisWhenNonVertical = e.mOrientationAxisWhenNonVertical;
            mDefaultDirectionWhenVertical = e.mDefaultDirectionWhenVertical;
            mVerticalDirection = e.mVerticalDirection;
            referenceVector = e.referenceVector;
            areaThickness = e.areaThickness;
            mOffset = e.mOffset;
            nodeCount = e.nodeCount;
            mSectTransform = e.mSectTransform;
            areaThickness = e.areaThickness;
            mNorm = e.mNorm;
            mPos = e.mPos;
        }
        public StructElem()
        {
        }
        internal StructElem(int id, int iStruct2DProp, int I, int J) : this(id, iStruct2DProp, new int[] { I, J })
        {
        }
        /// <summary>
        /// The element type follows the node count: exactly two indices make a CURVE, any other
        /// count an AREA, and a VOLUME is never produced here. The array itself is stored, so later
        /// changes to it by the caller show through.
        /// </summary>
        internal StructElem(int id, int iStruct2DProp, int[] nodes) : base(id)
        {
            mPropIndex = iStruct2DProp;
            mNodeIndicies = nodes;
            elemType = nodes.Length== 2 ? ELEMTYPE.CURVE : ELEMTYPE.AREA;
        }
        /// <summary>
        /// Makes a placeholder bar with property 1 and the node indices -1 and -2, which do not
        /// address real nodes.
        /// </summary>
        internal static StructElem createArbitraryElem(int number)
        {
            return new StructElem(number, 1, -1, -2);
        }
        public override string ToString()
        {
            return base.ToString();
        }
        /// <summary>
        /// Parses one saved line into a new element. Lines that do not start with the expected
        /// keyword give null, and the line is split on every character of the separator string
        /// before initFromFields reads the fields by position.
        /// </summary>
        internal static StructElem Parse(string str, StructureAnalysisModel sm)
        {
            if (!str.StartsWith(StringTable.Get(21851)))
                return null;
            List<string> fields = str.Split(StringTable.Get(21705).ToCharArray()).ToList();
            StructElem elem = new StructElem();
            elem.initFromFields(fields);
            return elem;
        }
        /// <summary>
        /// Reads fields by position: [1] id, [2] GUID, [3] name, [4] short label, [5] dummy flag,
        /// then from index 6 on the node list, property, group, material, reference node, rotation,
        /// offsets, releases and cardinal point. Each list is a count followed by that many
        /// entries, so index moves on as fields are consumed; for example "2, 10, 11" at index 6
        /// gives nodes {10, 11} and the property is then read from index 9.
        /// </summary>
        protected override void initFromFields(List<string> fields)
        {
            int index = 6;
            mId = Int32.Parse(fields[1]);
            if (!string.IsNullOrEmpty(fields[2]))
            {
                try
                {
                    // A malformed GUID is ignored and the current Guid is kept; all other fields
                    // throw on bad text.
                    Guid = new Guid(fields[2]);
                }
                catch (Exception) { }
            }
            mName = fields[3];
            mShortLabel = fields[4];
            // The dummy flag is stored as an integer: 0 gives false and any other value true.
            mDummy = Convert.ToBoolean(Int32.Parse(fields[5]));
            int iNumNodes = Int32.Parse(fields[index++]);
            if (iNumNodes > 0)
            {
                mNodeIndicies = new int[iNumNodes];
                for (int i = 0; i < iNumNodes; i++)
                    mNodeIndicies[i] = Int32.Parse(fields[index++]);
            }
            mPropIndex = Int32.Parse(fields[index++]);
            mGroup = Int32.Parse(fields[index++]);
            materialIndex = Int32.Parse(fields[index++]);
            mRefPointIndex = Int32.Parse(fields[index++]);
            mSectRotation = Double.Parse(fields[index++]);
            // iNumNodes is reused as the count of the offset list, which need not match the number
            // of nodes.
            iNumNodes = Int32.Parse(fields[index++]);
            if (iNumNodes > 0)
            {
                mOffsets = new Vector3d[iNumNodes];
                for (int i = 0; i < iNumNodes; i++)
                    mOffsets[i] = BasicOpenNurbs.VecFromString(fields[index++]);
            }
            iNumNodes = Int32.Parse(fields[index++]);
            if (iNumNodes > 0)
            {
                mRelease = new StructElementRelease[iNumNodes];
                for (int i = 0; i < iNumNodes; i++)
                {
                    mRelease[i] = new StructElementRelease();
                    // Each release code holds one character per degree of freedom in the order x,
                    // y, z, xx, yy, zz, and only 'R' releases that freedom. A code with 'R' in the
                    // first and fifth places releases x and yy, and a code shorter than six
                    // characters throws.
                    string str = fields[index++];
                    if (str[0] == 'R')
                        mRelease[i].x = true;
                    if (str[1] == 'R')
                        mRelease[i].y = true;
                    if (str[2] == 'R')
                        mRelease[i].z = true;
                    if (str[3] == 'R')
                        mRelease[i].xx = true;
                    if (str[4] == 'R')
                        mRelease[i].yy = true;
                    if (str[5] == 'R')
                        mRelease[i].zz = true;
                }
            }
            // Enum.Parse is case-sensitive here and throws when the text is not a member name of
            // IfcCardinalPointReference.
            cardinalPoint = (IfcCardinalPointReference)Enum.Parse(typeof(IfcCardinalPointReference), fields[index++]);
        }
        internal virtual bool IsAnalyticOnly
        {
            get { return false; }
        }
        /// <summary>
        /// Linear scan over every stored index, whatever nodeCount says; it needs a node array to
        /// exist.
        /// </summary>
        internal bool ContainsNode(int iNode)
        {
            for (int i = 0; i < mNodeIndicies.Length; i++)
            {
                int iCurrNode = mNodeIndicies[i];
                if (iCurrNode == iNode)
                    return true;
            }
            return false;
        }
        internal virtual string[] GetAttributeNames()
        {
            return null;
        }
        /// <summary>
        /// Returns the neighbours of iNode around the element as [previous, next]. A bar gives its
        /// other end, a triangle or quad gives the two corners beside iNode in cyclic order, and
        /// null comes back for volumes, for a missing node array or when iNode is not a corner.
        /// </summary>
        internal List<int> GetAdjacentNodes(int iNode)
        {
            if (IsVolume())
                return null;
            if (!IsArea())
            {
                if (mNodeIndicies != null)
                {
                    if (mNodeIndicies[0] == iNode)
                        return new List<int> { mNodeIndicies[1] };
                    if (mNodeIndicies[1] == iNode)
                        return new List<int> { mNodeIndicies[0] };
                }
                return null;
            }
            if (mNodeIndicies == null)
                return null;
            // A three-index array, or a quad whose last two indices are equal, is treated as a
            // triangle; for {4,5,6,6} node 6 gets {5,4}.
            if (mNodeIndicies.GetUpperBound(0) == 2 || mNodeIndicies[2] == mNodeIndicies[3])
            {
                if (mNodeIndicies[0] == iNode)
                    return new List<int> { mNodeIndicies[2], mNodeIndicies[1] };
                if (mNodeIndicies[1] == iNode)
                    return new List<int> { mNodeIndicies[0], mNodeIndicies[2] };
                if (mNodeIndicies[2] == iNode)
                    return new List<int> { mNodeIndicies[1], mNodeIndicies[0] };
                return null;
            }
            // Quad case: node at position 0 gets {3,1}, so for {a,b,c,d} node a has neighbours d
            // and b.
            if (mNodeIndicies[0] == iNode)
                return new List<int> { mNodeIndicies[3], mNodeIndicies[1] };
            if (mNodeIndicies[1] == iNode)
                return new List<int> { mNodeIndicies[0], mNodeIndicies[2] };
            if (mNodeIndicies[2] == iNode)
                return new List<int> { mNodeIndicies[1], mNodeIndicies[3] };
            if (mNodeIndicies[3] == iNode)
                return new List<int> { mNodeIndicies[2], mNodeIndicies[0] };
            return null;
        }
        /// <summary>
        /// Stores Offset at slot Pos, creating or enlarging the array as needed while keeping
        /// existing entries; new slots hold zero vectors. The result is false in every case.
        /// </summary>
        public bool addOffsets(Vector3d Offset, int Pos)
        {
            if (mOffsets == null)
                mOffsets = new Vector3d[Pos + 1];
            if (mOffsets.GetUpperBound(0) < Pos)
            {
                Vector3d[] offsets = new Vector3d[Pos+1];
                mOffsets.CopyTo(offsets, 0);
                mOffsets = offsets;
            }
            mOffsets[Pos] = Offset;
            return false;
        }
        /// <summary>
        /// Reverses the winding of the element while keeping the first node in place. Two nodes are
        /// swapped; for three, positions 1 and 2 swap; for more, positions 1..max are reversed, so
        /// {a,b,c,d} becomes {a,d,c,b} and {a,b,c,d,e} becomes {a,e,d,c,b}. Volumes with more than
        /// three indices and single-node arrays return false unchanged.
        /// </summary>
        public bool flipElem()
        {
            int max = mNodeIndicies.GetUpperBound(0);
            if (max == 1)
            {
                int temp = mNodeIndicies[0];
                mNodeIndicies[0] = mNodeIndicies[1];
                mNodeIndicies[1] = temp;
                return true;
            }
            if (max == 2)
            {
                int temp = mNodeIndicies[1];
                mNodeIndicies[1] = mNodeIndicies[2];
                mNodeIndicies[2] = temp;
                return true;
            }
            if (IsVolume())
                return false;
            if (max > 2)
            {
                int iMid = max / 2;
                for (int i = 0; i < iMid; i++)
                {
                    int temp = mNodeIndicies[i+1];
                    mNodeIndicies[i+1] = mNodeIndicies[max-i];
                    mNodeIndicies[max - i] = temp;
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Applies creation settings to a bar and marks it as a CURVE even when atts is null.
        /// Offsets are added to any existing ones only when either end offset is longer than
        /// 0.0005, and releases are stored only when at least one end actually releases something.
        /// </summary>
        internal virtual void setAtts(StructCurveElemAtts atts)
        {
            elemType = ELEMTYPE.CURVE;
            if (atts == null)
                return;
            mColour = atts.mColor;
            mGroup = atts.mGroup;
            if (!string.IsNullOrEmpty(atts.Name))
                mName = atts.Name;
            mDummy = atts.mDummy;
            if (atts.offsetA.Length > 0.0005 || atts.offsetB.Length > 0.0005)
            {
                if (mOffsets == null)
                    mOffsets = new Vector3d[] { Vector3d.Zero, Vector3d.Zero };
                if (atts.offsetA.IsValid)
                    mOffsets[0] += atts.offsetA;
                if (atts.offsetB.IsValid)
                    mOffsets[1] += atts.offsetB;
            }
            bool bAssignRelease = false;
            StructElementRelease releaseA = atts.releaseA, releaseB = atts.releaseB;
            // A release of the RobotElementRelease type carries both ends, so its own B end
            // replaces atts.releaseB.
            RobotElementRelease rrelease = releaseA as RobotElementRelease;
            if (rrelease != null)
                releaseB = rrelease.ReleaseB();
            if (releaseA != null)
            {
                StructElementRelease release = atts.releaseA;
                if (release != null)
                {
                    // A release counts as real when any freedom flag is set or any spring
                    // stiffness is not NaN; NaN stands for no spring on that freedom.
                    if (release.x || release.y || release.z || release.xx || release.yy || release.zz || !double.IsNaN(release.Sx) || !double.IsNaN(release.Sy) || !double.IsNaN(release.Sz) || !double.IsNaN(release.Sxx) || !double.IsNaN(release.Syy) || !double.IsNaN(release.Szz))
                        bAssignRelease = true;
                }
            }
            if(!bAssignRelease && releaseB != null)
            {
                if (releaseB.x || releaseB.y || releaseB.z || releaseB.xx || releaseB.yy || releaseB.zz || !double.IsNaN(releaseB.Sx) || !double.IsNaN(releaseB.Sy) || !double.IsNaN(releaseB.Sz) || !double.IsNaN(releaseB.Sxx) || !double.IsNaN(releaseB.Syy) || !double.IsNaN(releaseB.Szz))
                    bAssignRelease = true;
            }
            // Both ends are stored together as a two-entry array, with a default release filling
            // in for an end that was null.
            if (bAssignRelease)
                mRelease = new StructElementRelease[] { releaseA==null ? new StructElementRelease() : releaseA, releaseB == null?new StructElementRelease():releaseB };
        }
        internal virtual string getKeyWord()
        {
            return StringTable.Get(21716);
        }
        internal virtual string GetKindLabel()
        {
            return StringTable.Get(21721);
        }
        /// <summary>
        /// Change-of-basis transform that maps world XY geometry onto the orientation plane. Only
        /// the origin is multiplied by scale, so the axes keep their directions while the position
        /// moves between unit systems; an invalid plane gives the identity.
        /// </summary>
        internal Transform GetOrientationTransform(double scale)
        {
            Plane pln = OrientationPlane();
            pln.Origin = scale * pln.Origin;
            if (pln.IsValid)
                return Transform.ChangeBasis(pln, Plane.WorldXY);
            return Transform.Identity;
        }
        /// <summary>
        /// Sets mSectRotation so that the section faces p0. The rotation, reference node and
        /// reference vector are cleared first, so both planes are built unrotated. The first plane
        /// uses the default orientation and the second uses the direction from the axis start to
        /// p0. The angle that calcAngleBetweenVectors returns for the two Y axes, with the second
        /// plane's X axis as the first argument, is converted to degrees, and offset is added
        /// unless it is NaN. Only mSectRotation keeps the result.
        /// </summary>
        internal double UpdateOrientation(Point3d p0, double offset)
        {
            mRefPointIndex = 0;
            mSectRotation = 0;
            referenceVector = Vector3d.Unset;
            Plane pln = OrientationPlane();
            Curve c = NodeCurve;
            // Without an axis the rotation has already been reset to 0, and 0 is returned.
            if (c == null)
                return 0;
            Vector3d v = p0 - c.PointAtStart;
            ReferenceVector = v;
            Plane pln2 = OrientationPlane();
            referenceVector = Vector3d.Unset;
            double angle = BasicOpenNurbs.calcAngleBetweenVectors(pln2.XAxis, pln.YAxis, pln2.YAxis) * 180 / Math.PI;
            RotationAngle = 0;
            mSectRotation = angle + (double.IsNaN(offset) ? 0 : offset);
            return mSectRotation;
        }
        /// <summary>
        /// Curves give the point 30% of the axis length along the chord from the start, in document
        /// space; a straight bar from (0,0,0) to (10,0,0) gives (3,0,0). Areas give the node
        /// average multiplied by mScaleToCAD.
        /// </summary>
        internal Point3d GetReferencePoint()
        {
            if (IsCurve())
            {
                Curve axis = NodeCurve;
                if (axis == null)
                    return default(Point3d);
                axis.Transform(GGRhino.GGRhino.mXformToCAD);
                Vector3d v = axis.PointAtEnd - axis.PointAtStart;
                v.Unitize();
                double length = axis.GetLength();
                v *= length * 0.3;
                return axis.PointAtStart + v;
            }
            int iNodes = nodeCount;
            // nodeCount wins when positive, else the whole array is averaged.
            if (iNodes <= 0)
                iNodes = mNodeIndicies.GetUpperBound(0) + 1;
            Point3d e = default(Point3d);
            for (int i = 0; i < iNodes; i++)
            {
                StructNode Node = mStructureModel.mData.mStructNodes[mNodeIndicies[i]];
                // A missing node adds nothing but is still counted in the divisor iNodes.
                if (Node != null)
                    e += Node.ModelPoint;
            }
            double d = GGRhino.GGRhino.mScaleToCAD / iNodes;
            e = new Point3d(d * e.X, d * e.Y, d * e.Z);
            return e;
        }
        /// <summary>
        /// Sets the section rotation from a direction plus an extra angle in degrees. An invalid
        /// vector just stores Angle. Areas add the angle between the plane's X axis and the vector,
        /// measured about the normal; curves hand the point start+vector to UpdateOrientation.
        /// Volumes return false.
        /// </summary>
        internal bool SetOrientationVector(Vector3d Vector, double Angle)
        {
            mSectRotation = Angle;
            if (!Vector.IsValid)
                return true;
            // This plane is built after mSectRotation has been set to Angle, so for areas its X
            // axis already includes that rotation.
            Plane pln = OrientationPlane();
            Vector3d v = Vector;
            v.Unitize();
            if (IsArea())
            {
                mSectRotation = BasicOpenNurbs.calcAngleBetweenVectors(pln.ZAxis, pln.XAxis, v) * 180 / Math.PI + Angle;
                return true;
            }
            if (IsCurve())
            {
                Curve c = NodeCurve;
                UpdateOrientation(c.PointAtStart + v, Angle);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Builds the local plane of an area from its (offset) corners with the reference point as
        /// origin; it returns Plane.Unset for non-area elements or missing corner nodes. Unlike
        /// OrientationPlane it does not apply mSectRotation.
        /// </summary>
        internal Plane BuildSurfacePlane(bool accurate)
        {
            Plane plane = Plane.Unset;
            if (IsArea())
            {
                Struct2DProp prop = mStructureModel.mData.mStruct2DProps[mPropIndex];
                StructNode node = mStructureModel.mData.mStructNodes[mNodeIndicies[0]];
                if (node == null)
                    return plane;
                Point3d p0 = node.ModelPoint;
                node = mStructureModel.mData.mStructNodes[mNodeIndicies[1]];
                if (node == null)
                    return plane;
                Point3d p1 = node.ModelPoint;
                node = mStructureModel.mData.mStructNodes[mNodeIndicies[2]];
                if (node == null)
                    return plane;
                // For a triangle p3 stays equal to p0, so the second direction below becomes p0 -
                // p1.
                Point3d p2 = node.ModelPoint;
                Point3d p3 = p0;
                int iHighNode = mNodeIndicies.GetUpperBound(0);
                // The face is a quad only when a fourth index exists and nodeCount is either unset
                // (0) or above 3.
                bool bQuad = iHighNode > 2 && (nodeCount == 0 || nodeCount > 3);
                if (bQuad)
                {
                    node = mStructureModel.mData.mStructNodes[mNodeIndicies[3]];
                    if (node != null)
                        p3 = node.ModelPoint;
                }
                // Offsets are added corner by corner, stopping at the end of the offset array;
                // Unset entries are skipped, and the fourth only counts for a quad.
                if (mOffsets != null)
                {
                    int iMaxIndex = mOffsets.GetUpperBound(0);
                    if (iMaxIndex >= 0)
                    {
                        Vector3d v = mOffsets[0];
                        if (v != Vector3d.Unset)
                            p0 += v;
                        if (iMaxIndex > 0)
                        {
                            v = mOffsets[1];
                            if (v != Vector3d.Unset)
                                p1 += v;
                            if (iMaxIndex > 1)
                            {
                                v = mOffsets[2];
                                if (v != Vector3d.Unset)
                                    p2 += v;
                                if (bQuad && iMaxIndex > 2)
                                {
                                    v = mOffsets[3];
                                    if (v != Vector3d.Unset)
                                        p3 += v;
                                }
                            }
                        }
                    }
                }
                // The normal is the cross product of the two diagonals p0→p2 and p1→p3, which
                // works for warped quads as well as triangles.
                Vector3d vQ1 = p2 - p0;
                Vector3d vQ2 = p3 - p1;
                vQ1.Unitize();
                vQ2.Unitize();
                Vector3d vNorm = Vector3d.CrossProduct(vQ1, vQ2);
                vNorm.Unitize();
              
                Point3d origin = GetReferencePoint();
                if (prop.orientX)
                {
                    // With orientX the axes follow world directions. For a horizontal slab (normal
                    // Z) the cosine is 0, so the else branch gives X along world X and Y along
                    // world Y. For a wall with normal X the first branch gives X along world Y and
                    // Y along world Z.
                    double ang = BasicOpenNurbs.calcAngleBetweenVectors(vNorm, Vector3d.XAxis);
                    if (Math.Abs(Math.Cos(ang)) > mStructureModel.mTol)
                    {
                        Vector3d vy = Vector3d.CrossProduct(vNorm, Vector3d.ZAxis);
                        Vector3d vx = Vector3d.CrossProduct(vy, vNorm);
                        return new Plane(origin, -vy, vx);
                    }
                    else
                    {
                        Vector3d vx = Vector3d.CrossProduct(vNorm, Vector3d.XAxis);
                        Vector3d vy = Vector3d.CrossProduct(vx, vNorm);
                        return new Plane(origin, vy, vx);
                    }
                }
                // Without orientX the local X runs along the first edge p0→p1 and Y is the normal
                // crossed with that edge; the Plane constructor normalizes both.
                Vector3d vx2 = p1 - p0;
                Vector3d vy2 = Vector3d.CrossProduct(vNorm, vx2);
                return new Plane(origin, vx2, vy2);
            }
            return plane;
        }

        /// <summary>
        /// Same corner and offset handling as BuildSurfacePlane, but the axes always follow world
        /// directions whatever orientX says, and they are turned by mSectRotation about world Z
        /// instead of about the normal. For a horizontal slab with a rotation of 90 the axes X and
        /// Y become Y and -X.
        /// </summary>
        internal Plane BuildRotatedSurfacePlane()
        {
            Plane plane = Plane.Unset;
            if (IsArea())
            {
                Struct2DProp prop = mStructureModel.mData.mStruct2DProps[mPropIndex];
                StructNode node = mStructureModel.mData.mStructNodes[mNodeIndicies[0]];
                if (node == null)
                    return plane;
                Point3d p1 = node.ModelPoint;
                node = mStructureModel.mData.mStructNodes[mNodeIndicies[1]];
                if (node == null)
                    return plane;
                Point3d p2 = node.ModelPoint;
                node = mStructureModel.mData.mStructNodes[mNodeIndicies[2]];
                if (node == null)
                    return plane;
                Point3d p3 = node.ModelPoint;
                Point3d p4 = p1;
                int iHighNode = mNodeIndicies.GetUpperBound(0);
                bool bQuad = iHighNode > 2 && (nodeCount == 0 || nodeCount > 3);
                if (bQuad)
                {
                    node = mStructureModel.mData.mStructNodes[mNodeIndicies[3]];
                    if (node != null)
                        p4 = node.ModelPoint;
                }
                if (mOffsets != null)
                {
                    int iMaxIndex = mOffsets.GetUpperBound(0);
                    if (iMaxIndex >= 0)
                    {
                        Vector3d v = mOffsets[0];
                        if (v != Vector3d.Unset)
                            p1 += v;
                        if (iMaxIndex > 0)
                        {
                            v = mOffsets[1];
                            if (v != Vector3d.Unset)
                                p2 += v;
                            if (iMaxIndex > 1)
                            {
                                v = mOffsets[2];
                                if (v != Vector3d.Unset)
                                    p3 += v;
                                if (bQuad && iMaxIndex > 2)
                                {
                                    v = mOffsets[3];
                                    if (v != Vector3d.Unset)
                                        p4 += v;
                                }
                            }
                        }
                    }
                }
                Vector3d vQ1 = p3 - p1;
                Vector3d vQ2 = p4 - p2;
                vQ1.Unitize();
                vQ2.Unitize();
                // The normal is not unitized here; only its direction matters for the angle test
                // that follows.
                Vector3d vNorm = Vector3d.CrossProduct(vQ1, vQ2);
                Point3d origin = GetReferencePoint();
                double ang = BasicOpenNurbs.calcAngleBetweenVectors(Vector3d.XAxis, vNorm);
                if (Math.Abs(Math.Cos(ang)) > mStructureModel.mTol)
                {
                    Vector3d vy = Vector3d.CrossProduct(vNorm, Vector3d.ZAxis);
                    vy.Unitize();
                    Vector3d vx = Vector3d.CrossProduct(vy, vNorm);
                    if (Math.Abs(mSectRotation) > 0.000001)
                    {
                        Transform t = Transform.Rotation(mSectRotation * Math.PI / 180, Vector3d.ZAxis, Point3d.Origin);
                        vx.Transform(t);
                        vy.Transform(t);
                    }
                    return new Plane(origin, vx, vy);
                }
                else
                {
                    Vector3d vx = Vector3d.CrossProduct(vNorm, Vector3d.XAxis);
                    vx.Unitize();
                    Vector3d vy = Vector3d.CrossProduct(vx, vNorm);
                    if (Math.Abs(mSectRotation) > 0.000001)
                    {
                        Transform t = Transform.Rotation(mSectRotation * Math.PI / 180, Vector3d.ZAxis, Point3d.Origin);
                        vy.Transform(t);
                        vx.Transform(t);
                    }
                    return new Plane(origin, vy, vx);
                }
            }
            return plane;
        }
        /// <summary>
        /// Builds the section plane at parameter t of crv, using the unit tangent there as the axis
        /// direction and the element's own orientation settings.
        /// </summary>
        internal Plane GetPlaneAtCurveParameter(double t, Point3d refPoint, Curve crv)
        {
            Vector3d tangent = crv.TangentAt(t);
            Point3d pt = crv.PointAt(t);
            return BuildOrientationPlane(pt, pt + tangent, refPoint);
        }
        /// <summary>
        /// Hands all orientation fields and the current mSectRotation to the shared calculator.
        /// refPoint may be Unset, in which case the default directions decide the up vector.
        /// </summary>
        internal Plane BuildOrientationPlane(Point3d p0, Point3d p1, Point3d refPoint)
        {
            return CurveApproximation.CalcOrientationPlane(p0, p1, refPoint, referenceVector, mSectRotation, mVerticalDirection, mDefaultDirectionWhenVertical, mOrientionAxisWhenVertical, mDefaultDirectionWhenNonVertical, mOrientationAxisWhenNonVertical, dCosTol);
        }
        /// <summary>
        /// Local axes of the element. Areas use the offset corner polygon with GetReferencePoint as
        /// origin and rotate about the normal by mSectRotation. Curves use the start of NodeCurve
        /// and its start tangent, with the reference node or reference vector choosing the up
        /// direction. Missing nodes give Plane.Unset.
        /// </summary>
        public virtual Plane OrientationPlane()
        {
            Plane plane = Plane.Unset;
            if (IsArea())
            {
                Struct2DProp prop = mStructureModel.mData.mStruct2DProps[mPropIndex];
                StructNode node = mStructureModel.mData.mStructNodes[mNodeIndicies[0]];
                if (node == null)
                    return plane;
                Point3d p0 = node.ModelPoint;
                node = mStructureModel.mData.mStructNodes[mNodeIndicies[1]];
                if (node == null)
                    return plane;
                Point3d p1 = node.ModelPoint;
                node = mStructureModel.mData.mStructNodes[mNodeIndicies[2]];
                if (node == null)
                    return plane;
                Point3d p2 = node.ModelPoint;
                Point3d p3 = p0;
                int iHighNode = mNodeIndicies.GetUpperBound(0);
                bool bQuad = iHighNode > 2 && (nodeCount == 0 || nodeCount > 3);
                if (bQuad)
                {
                    node = mStructureModel.mData.mStructNodes[mNodeIndicies[3]];
                    if (node != null)
                        p3 = node.ModelPoint;
                }
                if (mOffsets != null)
                {
                    int iMaxIndex = mOffsets.GetUpperBound(0);
                    if (iMaxIndex >= 0)
                    {
                        Vector3d v = mOffsets[0];
                        if (v != Vector3d.Unset)
                            p0 += v;
                        if (iMaxIndex > 0)
                        {
                            v = mOffsets[1];
                            if (v != Vector3d.Unset)
                                p1 += v;
                            if (iMaxIndex > 1)
                            {
                                v = mOffsets[2];
                                if (v != Vector3d.Unset)
                                    p2 += v;
                                if (bQuad && iMaxIndex > 2)
                                {
                                    v = mOffsets[3];
                                    if (v != Vector3d.Unset)
                                        p3 += v;
                                }
                            }
                        }
                    }
                }
                Vector3d vQ1 = p2 - p0;
                Vector3d vQ2 = p3 - p1;
                vQ1.Unitize();
                vQ2.Unitize();
                Vector3d vNorm = Vector3d.CrossProduct(vQ1, vQ2);
                vNorm.Unitize();
                Point3d origin = GetReferencePoint();
                // A missing property is treated like orientX off. X follows the first edge and is
                // turned about the normal by mSectRotation degrees, so 90 turns X onto the former
                // Y.
                if (prop == null || !prop.orientX)
                {
                    Vector3d vx = p1 - p0;
                    vx.Unitize();
                    Vector3d vy = Vector3d.CrossProduct(vNorm, vx);
                    if (Math.Abs(mSectRotation) > 0.000001)
                    {
                        Transform t = Transform.Rotation(mSectRotation * Math.PI / 180, vNorm, Point3d.Origin);
                        vx.Transform(t);
                        vy.Transform(t);
                    }
                    return new Plane(origin, vx, vy);
                }
                double ang = BasicOpenNurbs.calcAngleBetweenVectors(Vector3d.XAxis, vNorm);
                // With orientX the local axes follow a world axis. When the normal has a component
                // along X, the world Z axis is used instead of X.
                if (Math.Abs(Math.Cos(ang)) > mStructureModel.mTol)
                {
                    Vector3d vy = Vector3d.CrossProduct(vNorm, Vector3d.ZAxis);
                    vy.Unitize();
                    Vector3d vx = Vector3d.CrossProduct(vy, vNorm);
                    if (Math.Abs(mSectRotation) > 0.000001)
                    {
                        Transform t = Transform.Rotation(mSectRotation * Math.PI / 180, vNorm, Point3d.Origin);
                        vx.Transform(t);
                        vy.Transform(t);
                    }
                    return new Plane(origin, vx, vy);
                }
                Vector3d vx2 = Vector3d.CrossProduct(vNorm, Vector3d.XAxis);
                vx2.Unitize();
                Vector3d vy2 = Vector3d.CrossProduct(vx2, vNorm);
                if (Math.Abs(mSectRotation) > 0.000001)
                {
                    Transform t = Transform.Rotation(mSectRotation * Math.PI / 180, vNorm, Point3d.Origin);
                    vy2.Transform(t);
                    vx2.Transform(t);
                }
                return new Plane(origin, vy2, vx2);
            }
            // NodeCurve already includes the end offsets, so a curve's plane starts at the offset
            // start point and follows the offset axis direction.
            Curve crvAxis = NodeCurve;
            if (crvAxis == null)
                return Plane.Unset;
            Point3d pt0 = crvAxis.PointAtStart;
            Point3d pt1 = pt0 + crvAxis.TangentAt(crvAxis.Domain.Min);
            Point3d refPoint = Point3d.Unset;
            plane = Plane.Unset;
            // A reference node index of 0 means there is no reference node; a positive index whose
            // node is missing makes the plane Unset.
            if (mRefPointIndex > 0)
            {
                StructNode Node3 = mStructureModel.mData.mStructNodes[mRefPointIndex];
                if (Node3 == null)
                    return plane;
                refPoint = Node3.ModelPoint;
            }
            // A valid reference vector overrides the reference node.
            if (referenceVector.IsValid)
                refPoint = pt0 + referenceVector;
            return BuildOrientationPlane(pt0, pt1, refPoint);
        }

        /// <summary>
        /// Straight axis line of a bar. An explicit axis curve gives its end points with no offsets
        /// applied. Otherwise the points come from startPoint/endPoint or the two nodes, and
        /// offsets are added either as global vectors or as components along the orientation
        /// plane's axes, depending on mOffsetIsGlobal.
        /// </summary>
        internal Line GetAxisLine()
        {
            if (mAxisCurve != null)
                return new Line(mAxisCurve.PointAtStart, mAxisCurve.PointAtEnd);
            if (IsArea())
                return Line.Unset;
            if (IsVolume())
                return Line.Unset;
            Point3d p0 = Point3d.Unset;
            Point3d p1 = Point3d.Unset;
            if (startPoint.IsValid)
            {
                p0 = startPoint;
                if (!endPoint.IsValid)
                    return Line.Unset;
                p1 = endPoint;
            }
            else
            {
                // Two identical node indices would give a zero-length axis, so Unset is returned.
                if (mNodeIndicies[0] == mNodeIndicies[1])
                    return Line.Unset;
                StructNode node1 = mStructureModel.mData.mStructNodes[mNodeIndicies[0]];
                if (node1 == null)
                    return Line.Unset;
                p0 = node1.ModelPoint;
                node1 = mStructureModel.mData.mStructNodes[mNodeIndicies[1]];
                if (node1 == null)
                    return Line.Unset;
                p1 = node1.ModelPoint;
            }
            Point3d pointStart = p0;
            Point3d pointEnd = p1;
            if (mOffsets != null)
            {
                if (mOffsetIsGlobal)
                {
                    Vector3d v = mOffsets[0];
                    if (v != Vector3d.Unset)
                        pointStart = p0 + v;
                    if (mOffsets.GetUpperBound(0) > 0)
                    {
                        v = mOffsets[1];
                        if (v != Vector3d.Unset)
                            pointEnd = p1 + v;
                    }
                }
                else
                {
                    // Local offsets are read in OrientationPlane's axes: (0, 0, -0.1) moves the
                    // point 0.1 along the plane's negative Z. That plane is itself built from
                    // NodeCurve, which has the offsets added as global vectors.
                    Plane pln = OrientationPlane();
                    Vector3d v = mOffsets[0];
                    if (v != Vector3d.Unset)
                        pointStart = p0 + v.X * pln.XAxis + v.Y * pln.YAxis + v.Z * pln.ZAxis;
                    if (mOffsets.GetUpperBound(0) > 0)
                    {
                        v = mOffsets[1];
                        if (v != Vector3d.Unset)
                            pointEnd = p1 + v.X * pln.XAxis + v.Y * pln.YAxis + v.Z * pln.ZAxis;
                    }
                }
            }
            return new Line(pointStart, pointEnd);
        }
        internal virtual IfcCardinalPointReference CardinalPoint
        {
            get { return cardinalPoint; }
        }
        /// <summary>
        /// Returns the section outline placed on the axis in document space. The orientation
        /// transform is only checked for validity, which returns null when no usable plane exists;
        /// the up direction is one unit along the plane's Z axis from its origin.
        /// </summary>
        internal Curve GetSectionCurve()
        {
            Transform t = GetOrientationTransform(1.0);
            if (!t.IsValid)
                return null;
            StructPropSec sectProp = mStructureModel.mData.mROBOTSects[mPropIndex];
            if (sectProp == null)
                return null;
            Plane pln = OrientationPlane();
            Curve cl = NodeCurve;
            if (cl == null)
                return null;
            Curve crv = sectProp.getSectionCurve(cl, pln.Origin + pln.ZAxis, mSectRotation);
            if (crv != null)
                crv.Transform(GGRhino.GGRhino.mXformToCAD);
            return crv;
        }
        /// <summary>
        /// Works on a duplicate of the worker's brep, so the worker's result stays in model units
        /// while the returned copy is in document space.
        /// </summary>
        public Brep GetBrep(bool accurate)
        {
            Brep brep = getBrepWorker(accurate);
            if (brep == null)
                return null;
            brep = brep.DuplicateBrep();
            brep.Transform(GGRhino.GGRhino.mXformToCAD);
            return brep;
        }
        /// <summary>
        /// Builds the solid through getIfcProfile with rotation 0. In non-accurate mode caps and
        /// fillets are switched off for the call and set back afterwards. The tolerance is the
        /// document tolerance in model units, or 1e-5 with no active document. Inward-facing solids
        /// are flipped, and non-Brep results come back as null.
        /// </summary>
        protected virtual Brep getBrepWorker(bool accurate)
        {
            StructPropSec sectProp = mStructureModel.mData.mROBOTSects[mPropIndex];
            if (sectProp == null)
                return null;
            Curve cl = NodeCurve;
            Plane pln = OrientationPlane();
            bool cap = sectProp.mCap;
            bool rounded = sectProp.Fillets;
            if (!accurate)
            {
                sectProp.mCap = false;
                sectProp.Fillets = false;
            }
            double tol = 0.00001;
            RhinoDoc rhinoDoc = RhinoDoc.ActiveDoc;
            if (rhinoDoc != null)
                tol = rhinoDoc.ModelAbsoluteTolerance * GGRhino.GGRhino.mScaleFromCAD;
            GeometryBase mesh = sectProp.getIfcProfile(cl, pln.Origin + pln.ZAxis, 0, tol, accurate, CardinalPoint);
            sectProp.Cap = cap;
            sectProp.Fillets = rounded;
            if (mesh == null)
                return null;
            if (mSectTransform.IsValid)
                mesh.Transform(mSectTransform);
            Brep b = mesh as Brep;
            if (b != null && b.SolidOrientation == BrepSolidOrientation.Inward)
                b.Flip();
            return mesh as Brep;
        }
        /// <summary>
        /// Display mesh in model units. Curved axes are swept with caps and fillets off, and brep
        /// results are meshed with coarse settings and joined into one mesh. Straight axes take the
        /// section mesh, stretch it along X by the axis length and move it onto the axis with the
        /// orientation transform. Any exception gives null.
        /// </summary>
        internal virtual Mesh meshRep()
        {
            try
            {
                Transform t = GetOrientationTransform(1.0);
                if (!t.IsValid)
                    return null;
                Curve cl = NodeCurve;
                StructPropSec sectProp = mStructureModel.mData.mROBOTSects[mPropIndex];
                if (sectProp == null)
                    return null;
                Plane pln = OrientationPlane();
                double tol = 0.0001;
                RhinoDoc rhinoDoc = RhinoDoc.ActiveDoc;
                if (rhinoDoc != null)
                    tol = rhinoDoc.ModelAbsoluteTolerance * GGRhino.GGRhino.mScaleFromCAD;
                if (!cl.IsLinear(tol))
                {
                    bool cap = sectProp.mCap;
                    bool rounded = sectProp.Fillets;
                    sectProp.mCap = false;
                    sectProp.Fillets = false;
                    GeometryBase mesh = sectProp.getIfcProfile(cl, pln.Origin + pln.ZAxis, mSectRotation, tol, false, CardinalPoint);
                    sectProp.Cap = cap;
                    sectProp.Fillets = rounded;
                    if (mesh == null)
                        return null;
                    if (mSectTransform.IsValid)
                        mesh.Transform(mSectTransform);
                    if (mesh is Mesh)
                        return (Mesh)mesh;
                    Brep brep = mesh as Brep;
                    if (brep != null)
                    {
                        MeshingParameters mp = MeshingParameters.Coarse;
                        mp.RelativeTolerance = 0.2;
                        Mesh[] ms = Mesh.CreateFromBrep(brep, mp);
                        if (ms != null && ms.Length > 0)
                        {
                            Mesh returnMesh = ms[0];
                            for (int i = 1; i < ms.Length; i++)
                                returnMesh.Append(ms[i]);
                            return returnMesh;
                        }
                    }
                    return null;
                }
                Mesh m = sectProp.createMesh(CardinalPoint);
                if (m == null)
                    return null;
                if (mSectTransform.IsValid)
                    m.Transform(mSectTransform);
                // The section mesh is stretched by the axis length, so it is treated as one unit
                // long in X; a 4 m bar scales it by 4 before orientation.
                double d = cl.GetLength();
                Transform scaleTransform = Transform.Scale(Plane.WorldXY, d, 1, 1);
                m.Transform(scaleTransform);
                m.Transform(t);
                return m;
            }
            catch(Exception)
            { }
            return null;
        }

        /// <summary>
        /// Model points of every stored index in order, ignoring nodeCount; a single missing node
        /// makes the whole result null.
        /// </summary>
        internal List<Point3d> GetNodePoints()
        {
            List<Point3d> listPoints = new List<Point3d>();
            int max = mNodeIndicies.GetUpperBound(0);
            for (int i = 0; i <= max; i++)
            {
                StructNode structNode = mStructureModel.mData.mStructNodes[mNodeIndicies[i]];
                if (structNode == null)
                    return null;
                listPoints.Add(structNode.ModelPoint);
            }
            return listPoints;
        }
        /// <summary>
        /// An index beyond the array gives Point3d.Unset; the node at that index must exist.
        /// </summary>
        internal Point3d GetNodePoint(int index)
        {
            if (index > mNodeIndicies.GetUpperBound(0))
                return Point3d.Unset;
            StructNode structNode = mStructureModel.mData.mStructNodes[mNodeIndicies[index]];
            return structNode.ModelPoint;
        }
        /// <summary>
        /// Collects the run of bars that can be exported as one member with this bar, ordered from
        /// one end of the run to the other.
        /// </summary>
        internal List<StructElem> GetMergedElements()
        {
            return getMergeableElements(ChainScope.Full, true);
        }
        /// <summary>
        /// Recursive chain search over bars sharing a node. Full adds this bar and searches both
        /// ends; Single searches only the end node and returns; None searches only the start node.
        /// A neighbour qualifies when it has the same property, no IFC element yet, is not a dummy,
        /// is a line, continues in a straight line within 0.001, and has a Z axis within 0.1 degree
        /// of this bar's. A released end stops the search there.
        /// </summary>
        private List<StructElem> getMergeableElements(ChainScope scope, bool atStart)
        {
            if (IsArea())
                return new List<StructElem>();
            if (IsVolume())
                return new List<StructElem>();
            LineCurve lc = NodeCurve as LineCurve;
            if (lc == null)
                return new List<StructElem>();
            List<StructElem> list = new List<StructElem>();
            StructNode node = mStructureModel.mData.mStructNodes[mNodeIndicies[0]];
            StructNode node2 = mStructureModel.mData.mStructNodes[mNodeIndicies[1]];

            Plane basePlane = OrientationPlane();
            if (scope == ChainScope.Full)
                list.Add(this);
            // End-node side. Bars A(1→2), B(2→3) and C(3→4) called on B give [B], then [B,C] here,
            // then [A,B,C] from the start-node side below.
            if (scope != ChainScope.None)
            {
                bool ok = false;
                if (mRelease != null)
                {
                    StructElementRelease test = mRelease[1];
                    ok = test.x || test.y || test.z || test.xx || test.yy || test.zz;
                }
                if (!ok && node2 != null)
                {
                    foreach (int iIndex in node2.BarIds)
                    {
                        if (iIndex != mId)
                        {
                            RobotBar rb2 = mStructureModel.mData.mRobotBars[iIndex];
                            if (rb2 != null && rb2.mPropIndex == mPropIndex && rb2.ifcElement == null && !rb2.mDummy)
                            {
                                LineCurve rb2Crv = rb2.NodeCurve as LineCurve;
                                if (rb2Crv != null)
                                {
                                    // The neighbour's far end is whichever of its ends lies
                                    // farther from this bar's end; the test line runs from this
                                    // bar's start to that far end.
                                    bool useStart = rb2Crv.PointAtStart.DistanceTo(lc.PointAtEnd) > rb2Crv.PointAtEnd.DistanceTo(lc.PointAtEnd);
                                    Line rb2Ln = new Line(lc.PointAtStart, useStart ? rb2Crv.PointAtStart : rb2Crv.PointAtEnd);
                                    Point3d p = rb2Ln.ClosestPoint(lc.PointAtEnd, true);
                                    // This bar's end must lie within 0.001 of that line, which
                                    // means the two bars are collinear.
                                    if (!(p.DistanceTo(lc.PointAtEnd) > 0.001))
                                    {
                                        Plane plRB2 = rb2.OrientationPlane();
                                        Vector3d v = basePlane.ZAxis;
                                        if (v.IsParallelTo(plRB2.ZAxis, 0.0017453292519943296) == 1)
                                        {
                                            if (scope == ChainScope.Full || !atStart)
                                            {
                                                list.Add(rb2);
                                                // If the neighbour starts at this bar's end, Single
                                                // continues from its end node; if it is reversed,
                                                // None continues from its start node. Either way the
                                                // search moves on from the neighbour's far end.
                                                list.AddRange(rb2.getMergeableElements(rb2.NodeA == NodeB ? ChainScope.Single : ChainScope.None, false));
                                            }
                                            else
                                            {
                                                list.Insert(0, rb2);
                                                list.InsertRange(0, rb2.getMergeableElements(rb2.NodeA == NodeB ? ChainScope.Single : ChainScope.None, true));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // A Single call stops after the end side, so the start side is not searched back
            // toward the bar that made the call.
            if (scope == ChainScope.Single)
                return list;
            bool released = false;
            if (mRelease != null)
            {
                StructElementRelease test = mRelease[0];
                released = test.x || test.y || test.z || test.xx || test.yy || test.zz;
            }
            if (!released && node != null)
            {
                foreach (int iIndex in node.BarIds)
                {
                    if (iIndex != mId)
                    {
                        RobotBar rb2 = mStructureModel.mData.mRobotBars[iIndex];
                        if (rb2 != null && rb2.mPropIndex == mPropIndex && rb2.ifcElement == null && !rb2.mDummy)
                        {
                            LineCurve rb2Crv = rb2.NodeCurve as LineCurve;
                            if (rb2Crv != null)
                            {
                                bool rb2AtStart = rb2Crv.PointAtStart.DistanceTo(lc.PointAtStart) < rb2Crv.PointAtEnd.DistanceTo(lc.PointAtStart);
                                Line rb2Ln = new Line(rb2AtStart ? rb2Crv.PointAtEnd : rb2Crv.PointAtStart, lc.PointAtEnd);
                                Point3d p = rb2Ln.ClosestPoint(lc.PointAtStart, true);
                                if (!(p.DistanceTo(lc.PointAtStart) > 0.001))
                                {
                                    Plane plRB2 = rb2.OrientationPlane();
                                    Vector3d v = basePlane.ZAxis;
                                    if (v.IsParallelTo(plRB2.ZAxis, 0.0017453292519943296) == 1)
                                    {
                                        // atStart says which end of the final list this branch
                                        // grows, so bars found toward the start are inserted in
                                        // front and the list stays in order along the run.
                                        if (atStart)
                                        {
                                            list.Insert(0, rb2);
                                            list.InsertRange(0, rb2.getMergeableElements(rb2.NodeA == NodeA ? ChainScope.Single : ChainScope.None, atStart));
                                        }
                                        else
                                        {
                                            list.Add(rb2);
                                            list.AddRange(rb2.getMergeableElements(rb2.NodeA == NodeA ? ChainScope.Single : ChainScope.None, atStart));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return list;
        }
        /// <summary>
        /// Axis of a bar in model units, returned as a new object on every call so callers can
        /// transform it. An explicit axis is duplicated. Otherwise a line runs between
        /// startPoint/endPoint or the two nodes, with the offsets added as global vectors. Areas
        /// and volumes without an explicit curve, coincident nodes and missing nodes give null.
        /// </summary>
        internal virtual Curve NodeCurve
        {
            get
            {
                Curve crv = mAxisCurve;
                if (crv != null)
                    return mAxisCurve.DuplicateCurve();
                if (IsArea())
                    return null;
                if (IsVolume())
                    return null;
                Point3d p0 = Point3d.Unset;
                Point3d p1 = Point3d.Unset;
                if (startPoint.IsValid)
                {
                    p0 = startPoint;
                    if (endPoint == Point3d.Unset)
                        return null;
                    p1 = endPoint;
                }
                else
                {
                    if (mNodeIndicies[0] == mNodeIndicies[1])
                        return null;
                    StructNode node1 = mStructureModel.mData.mStructNodes[mNodeIndicies[0]];
                    if (node1 == null)
                        return null;
                    p0 = node1.ModelPoint;
                    node1 = mStructureModel.mData.mStructNodes[mNodeIndicies[1]];
                    if (node1 == null)
                        return null;
                    p1 = node1.ModelPoint;
                }
                Point3d pointAdjustedStart = p0;
                Point3d pointAdjustedEnd = p1;
                if (mOffsets != null)
                {
                    Vector3d vecStart = Vector3d.Unset;
                    Vector3d vecEnd = Vector3d.Unset;
                    // The start offset comes from entry 0 and the end offset from entry 1 only
                    // when that entry exists; Unset entries leave the point where it is.
                    vecStart = mOffsets[0];
                    if (mOffsets.GetUpperBound(0) > 0)
                        vecEnd = mOffsets[1];
                    if (vecStart != Vector3d.Unset)
                        pointAdjustedStart = p0 + vecStart;
                    if (vecEnd != Vector3d.Unset)
                        pointAdjustedEnd = p1 + vecEnd;
                }
                LineCurve lineCurve = new LineCurve(new Line(pointAdjustedStart, pointAdjustedEnd));
                return lineCurve;
            }
        }
        /// <summary>
        /// Builds a flat face from node indices. All indices but the last are taken as corners; the
        /// last is used only when it is nonzero and differs from the one before it, so {3,4,5,5}
        /// and {3,4,5,0} both give triangles. Four corners use CreateFromCornerPoints, and other
        /// counts use the first planar brep of the closed polyline.
        /// </summary>
        private Brep createPlanarBrep(List<int> indicies)
        {
            int iCount = indicies.Count;
            double tol = 0.0001;
            List<Point3d> loop = new List<Point3d>(iCount);
            for (int i = 0; i < iCount-1; i++)
            {
                StructNode Node = mStructureModel.mData.mStructNodes[indicies[i]];
                if (Node == null)
                    return null;
                loop.Add(Node.ModelPoint);
            }
            int index = indicies[iCount - 1];
            if (index != 0 && index != indicies[iCount-2])
            {
                StructNode Node = mStructureModel.mData.mStructNodes[index];
                if (Node == null)
                    return null;
                loop.Add(Node.ModelPoint);
            }
            loop.Add(loop[0]);
            if (loop.Count == 5)
                return Brep.CreateFromCornerPoints(loop[0], loop[1], loop[2], loop[3], tol);
            PolylineCurve pl = new PolylineCurve(loop);

            Brep[] b = Brep.CreatePlanarBreps(pl, tol);
            if (b != null)
            {
                if (b.Length > 0)
                    return b[0];
            }
            return null;
        }
        /// <summary>
        /// Builds a closed solid. A nonzero fourth index means a hexahedron: face 0-3 at the
        /// bottom, face 4-7 at the top and four side quads. Otherwise four triangular faces are
        /// taken from positions 0 to 4. A result exists only when the faces join into exactly one
        /// brep within 1e-4.
        /// </summary>
        private Brep createVolumeBrep()
        {
            double tol = 0.0001;
            Brep result = null;
            if (mNodeIndicies[3] != 0)
            {
                Brep[] breps = new Brep[6];
                List<int> nodes = new List<int> { mNodeIndicies[0], mNodeIndicies[1], mNodeIndicies[2], mNodeIndicies[3] };
                breps[0] = createPlanarBrep(nodes);
                nodes = new List<int> { mNodeIndicies[4], mNodeIndicies[5], mNodeIndicies[6], mNodeIndicies[7] };
                breps[1] = createPlanarBrep(nodes);
                nodes = new List<int> { mNodeIndicies[0], mNodeIndicies[1], mNodeIndicies[5], mNodeIndicies[4] };
                breps[2] = createPlanarBrep(nodes);
                nodes = new List<int> { mNodeIndicies[1], mNodeIndicies[2], mNodeIndicies[6], mNodeIndicies[5] };
                breps[3] = createPlanarBrep(nodes);
                nodes = new List<int> { mNodeIndicies[2], mNodeIndicies[3], mNodeIndicies[7], mNodeIndicies[6] };
                breps[4] = createPlanarBrep(nodes);
                nodes = new List<int> { mNodeIndicies[3], mNodeIndicies[0], mNodeIndicies[4], mNodeIndicies[7] };
                breps[5] = createPlanarBrep(nodes);
                Brep[] breps2 = Brep.JoinBreps(breps, tol);
                if (breps2.Length == 1)
                    result = breps2[0];
            }
            else
            {
                Brep[] breps = new Brep[4];
                List<int> nodes = new List<int> { mNodeIndicies[0], mNodeIndicies[1], mNodeIndicies[2] };
                breps[0] = createPlanarBrep(nodes);
                nodes = new List<int> { mNodeIndicies[0], mNodeIndicies[1], mNodeIndicies[4] };
                breps[1] = createPlanarBrep(nodes);
                nodes = new List<int> { mNodeIndicies[1], mNodeIndicies[2], mNodeIndicies[4] };
                breps[2] = createPlanarBrep(nodes);
                nodes = new List<int> { mNodeIndicies[2], mNodeIndicies[3], mNodeIndicies[4] };
                breps[3] = createPlanarBrep(nodes);
                Brep[] breps2 = Brep.JoinBreps(breps, tol);
                if (breps2.Length == 1)
                    result = breps2[0];
            }
            return result;
        }
        /// <summary>
        /// Flat area shape. An explicit boundary curve gives the first planar brep it bounds;
        /// otherwise the node polygon is used.
        /// </summary>
        private Brep getBrepFlat2D()
        {
            if (mAxisCurve != null)
                return Brep.CreatePlanarBreps(new CurveList(new Curve[] { mAxisCurve }))[0];
            Brep brep = createPlanarBrep(mNodeIndicies.ToList());
            if (brep == null)
                return null;
            return brep;
        }
        /// <summary>
        /// Attributes for a solid that may stand for the run of bars mId..lastIndex. The element
        /// key user string records both ids, and the name gains the last bar's name or id when the
        /// run is longer than one bar. Curves take layer, colour and section definition from the
        /// section; areas take layer from the 2D property. The element's own colour overrides the
        /// section colour.
        /// </summary>
        internal ObjectAttributes CreateObjectAttributes(RhinoDoc doc, int lastIndex)
        {
            ObjectAttributes atts = doc.CreateDefaultAttributes();
            atts.Name = genName();
            atts.SetUserString(UserStrings.ElementKey, StringTable.Get(21650) + mId.ToString() + StringTable.Get(23092) + lastIndex.ToString());
            if (lastIndex != mId)
            {
                StructElem elem = mStructureModel.mData.mRobotBars[lastIndex];
                if (elem != null)
                    atts.Name = atts.Name + StringTable.Get(23250) + elem.genName();
                else
                    atts.Name = atts.Name + StringTable.Get(23250) + lastIndex.ToString();
            }
            if (IsCurve())
            {
                StructPropSec prop = mStructureModel.mData.mROBOTSects[mPropIndex];
                if (prop != null)
                {
                    atts.LayerIndex = prop.get3DLayer(doc);
                    if (prop.mColour != Color.Empty)
                    {
                        atts.ObjectColor = prop.mColour;
                        atts.ColorSource = ObjectColorSource.ColorFromObject;
                    }
                }
                atts.SetUserString(StringTable.Get(23255), prop.Def);
            }
            else
            {
                Struct2DProp prop = mStructureModel.mData.mStruct2DProps.getByID(mPropIndex);
                if (prop != null)
                    atts.LayerIndex = prop.get3DLayer(doc);
            }
            if (mColour != Color.Empty)
            {
                atts.ObjectColor = mColour;
                atts.ColorSource = ObjectColorSource.ColorFromObject;
            }
            return atts;
        }
        /// <summary>
        /// True when the object carries a non-empty element key, as written by
        /// CreateObjectAttributes.
        /// </summary>
        internal static bool HasStoredId(ObjectAttributes atts)
        {
            string value = atts.GetUserString(UserStrings.ElementKey);
            return !string.IsNullOrEmpty(value);
        }
        /// <summary>
        /// Reads the element key from the solid mXRef and returns every id from the stored first to
        /// the stored last, without this one; a key of first 5 and last 8 on element 5 gives
        /// [6,7,8]. A missing solid or a key with fewer than three fields gives null, and an object
        /// without a key gives an empty list.
        /// </summary>
        internal List<int> FindStoredIndices(RhinoDoc doc)
        {
            List<int> result = new List<int>();
            RhinoObject obj = doc.Objects.Find(mXRef);
            if (obj == null)
                return null;
            ObjectAttributes atts = obj.Attributes;
            string value = atts.GetUserString(UserStrings.ElementKey);
            if (string.IsNullOrEmpty(value))
                return result;
            string[] fields = value.Split(StringTable.Get(23270).ToCharArray());
            if (fields.Length < 3)
                return null;
            int first = int.Parse(fields[1]);
            int last = int.Parse(fields[2]);
            for (int i = first; i <= last; i++)
            {
                if (i != mId)
                    result.Add(i);
            }
            return result;
        }
        /// <summary>
        /// Draws the solid for this element and returns the index of the last bar it used, so a
        /// caller can continue at that index plus one. Areas are drawn as extruded plates. Straight
        /// bars may absorb following bars, either as a loft or as one straight extrusion; curved or
        /// unjoinable bars are drawn alone. When nothing is drawn, mId is returned.
        /// </summary>
        internal virtual int DrawElement(RhinoDoc doc)
        {
            if (IsAnalyticOnly)
                return mId;
            StructPropSec section = mStructureModel.mData.mROBOTSects[mPropIndex];
            if (section == null)
                return mId;
            // With dummy drawing off, a dummy keeps any existing solid; with it on, the solid is
            // deleted just below and not redrawn.
            if (mDummy && !StructureModel.Settings.optDrawDummy)
                return mId;
            MiterCut startCut = null;
            MiterCut endCut = null;
            int lastIndex = mId;
            bool drawn = false;
            DeleteRhinoObject(doc);
            if (mDummy)
                return mId;
            if (IsVolume())
                return mId;
            // The document tolerance is converted into model units, the units node points are
            // stored in.
            double tol = doc.ModelAbsoluteTolerance * GGRhino.GGRhino.mScaleFromCAD;
            Curve axis;
            StructElem next;
            if (IsArea())
            {
                // Plate thickness comes from the element or else the 2D property, which also sets
                // the layer; a zero or negative result means nothing is drawn.
                double thickness = areaThickness;
                ObjectAttributes atts = CreateObjectAttributes(doc, mId);
                atts.LayerIndex = StructureModel.Layers.ElementLayer.LayerIndex;
                if (thickness <= 0)
                {
                    Struct2DProp prop = mStructureModel.mData.mStruct2DProps.getByID(mPropIndex);
                    if (prop == null)
                        return mId;
                    thickness = prop.mThickness;
                    atts.LayerIndex = prop.get3DLayer(doc);
                }
                if (thickness <= 0)
                    return mId;
                List<Point3d> points = new List<Point3d>();
                // The outline follows the nodes in stored order and is closed by repeating the
                // first point.
                int count = nodeCount > 0 ? nodeCount : mNodeIndicies.GetUpperBound(0) + 1;
                for (int i = 0; i < count; i++)
                    points.Add(mStructureModel.mData.mStructNodes[mNodeIndicies[i]].ModelPoint);
                points.Add(points[0]);
                Brep[] planar = Brep.CreatePlanarBreps(new PolylineCurve(points), tol);
                Brep brep = planar != null && planar.Length > 0 ? planar[0] : null;
                if (brep != null)
                {
                    if (thickness > 0)
                        brep = BrepExtrusionTools.ExtrudeAlongNormal(brep, thickness, tol);
                    brep.Transform(GGRhino.GGRhino.mXformToCAD);
                    mXRef = doc.Objects.AddBrep(brep, atts);
                    // The analytic object keeps the solid's id in its object key, so each can be
                    // found from the other.
                    RhinoObject obj = doc.Objects.Find(Guid);
                    if (obj != null)
                    {
                        ObjectAttributes objAtts = obj.Attributes;
                        objAtts.SetUserString(UserStrings.ObjectKey, mXRef.ToString());
                        objAtts.LayerIndex = objAtts.LayerIndex;
                        doc.Objects.ModifyAttributes(obj, objAtts, true);
                    }
                    return mId;
                }
                ggBasic.printMessage(StringTable.Get(23280) + mId.ToString() + StringTable.Get(22662));
                return mId;
            }
            if (!IsCurve())
                return mId;
            if (!section.mDrawSettings.mDrawSolid)
                return mId;
            axis = NodeCurve;
            if (axis == null)
                return mId;
            // Curved axes are always drawn alone, never chained.
            if (!axis.IsLinear())
            {
                DrawSingleElement(doc, axis, tol);
                drawn = true;
            }
            else if (section.getOutline() != null)
            {
                // Highest bar index; runs only grow through consecutive ids up to this value.
                int last = mStructureModel.mData.mRobotBars.Last;
                if (!section.mDrawSettings.mNoJoin)
                {
                    // Loft chain, used when the section lofts, mesh drawing is off and the next
                    // bar qualifies. For bars 10, 11 and 12 that join and bar 13 that does not,
                    // lastIndex moves to 12, the old solids of 11 and 12 are deleted and one loft
                    // covering 10..12 is drawn.
                    if (section.mDrawSettings.mLoft && !StructureModel.Settings.optDrawMeshElements && IsChainableWithNext(this))
                    {
                        next = mStructureModel.mData.mRobotBars[++lastIndex];
                        while (lastIndex < last && IsChainableWithNext(next))
                        {
                            next.DeleteRhinoObject(doc);
                            next = mStructureModel.mData.mRobotBars[++lastIndex];
                        }
                        next.DeleteRhinoObject(doc);
                        // The start miter is taken from this bar and the end miter from the run's
                        // last bar, each only when the relevant section asks for it.
                        if (section.mDrawSettings.mMiterStart)
                            startCut = GetEndMiter(true, tol);
                        StructPropSec lastSection = mStructureModel.mData.mROBOTSects[mStructureModel.mData.mRobotBars[lastIndex].mPropIndex];
                        if (lastSection.mDrawSettings.mMiterEnd)
                            endCut = mStructureModel.mData.mRobotBars[lastIndex].GetEndMiter(false, tol);
                        DrawLoftedSegments(doc, lastIndex, startCut, endCut);
                        drawn = true;
                    }
                    // Straight-extrusion chain: each further bar must have the same property and
                    // end exactly on the straight line from this bar's start. For bars of 3 and 2
                    // units along X from the origin, the second must end at (5,0,0).
                    if (!drawn)
                    {
                        Curve crv = NodeCurve;
                        if (crv == null)
                            return mId;
                        Vector3d direction = crv.PointAtEnd - crv.PointAtStart;
                        direction.Unitize();
                        Point3d origin = crv.PointAtStart;
                        double length = crv.GetLength();
                        if (IsChainableToPoint(this, origin, direction, length))
                        {
                            next = mStructureModel.mData.mRobotBars[++lastIndex];
                            crv = next.NodeCurve;
                            // length holds the summed length up to the bar just added, which
                            // IsChainableToPoint needs to predict where the following bar must
                            // end.
                            double nextLength = crv.GetLength();
                            length += nextLength;
                            while (lastIndex < last && IsChainableToPoint(next, origin, direction, length))
                            {
                                next.DeleteRhinoObject(doc);
                                next = mStructureModel.mData.mRobotBars[++lastIndex];
                                crv = next.NodeCurve;
                                length += crv.GetLength();
                            }
                            next.DeleteRhinoObject(doc);
                            if (section.mDrawSettings.mMiterStart)
                                startCut = GetEndMiter(true, tol);
                            StructPropSec lastSection = mStructureModel.mData.mROBOTSects[mStructureModel.mData.mRobotBars[lastIndex].mPropIndex];
                            // This calls GetEndMiter on the last bar of the run, as in the loft
                            // branch.
                            if (lastSection.mDrawSettings.mMiterEnd)
                                endCut = mStructureModel.mData.mRobotBars[lastIndex].GetEndMiter(false, tol);
                            DrawChainedElement(doc, lastIndex, startCut, endCut);
                            drawn = true;
                        }
                    }
                }
            }
            // After a chained draw, every bar of the run points at the shared solid and its
            // analytic object records that solid's id.
            if (!drawn)
                DrawSingleElement(doc, axis, tol);
            else
            {
                for (int i = mId; i <= lastIndex; i++)
                {
                    StructElem elem = mStructureModel.mData.mRobotBars[i];
                    elem.mXRef = mXRef;
                    RhinoObject obj = doc.Objects.Find(elem.Guid);
                    if (obj != null)
                    {
                        ObjectAttributes objAtts = obj.Attributes;
                        objAtts.SetUserString(UserStrings.ObjectKey, mXRef.ToString());
                        objAtts.LayerIndex = objAtts.LayerIndex;
                        doc.Objects.ModifyAttributes(obj, objAtts, true);
                    }
                }
            }
            return lastIndex;
        }
        /// <summary>
        /// Sweeps the section along cl, using one unit along the orientation plane's Z from its
        /// origin as the up point; a missing section gives null.
        /// </summary>
        protected Brep getSweptBrep(Curve cl, double tol)
        {
            StructPropSec section = mStructureModel.mData.mROBOTSects[mPropIndex];
            if (section == null)
                return null;
            Plane pln = OrientationPlane();
            return section.getSweptBrep(cl, pln.Origin + pln.ZAxis, mSectRotation, tol);
        }
        /// <summary>
        /// Draws one bar. Curved axes are swept through getIfcProfile as a mesh or brep; straight
        /// axes become a mesh in mesh mode, or else an extrusion with optional miters at both ends.
        /// The analytic object is then given the solid's id. It returns false when nothing could be
        /// added.
        /// </summary>
        private bool DrawSingleElement(RhinoDoc doc, Curve axis, double tol)
        {
            double scale = GGRhino.GGRhino.mScaleToCAD;
            StructPropSec section = mStructureModel.mData.mROBOTSects[mPropIndex];
            if (section == null)
                return false;
            SectionDrawSettings settings = section.mDrawSettings;
            ObjectAttributes atts = CreateObjectAttributes(doc, mId);
            atts.LayerIndex = section.get3DLayer(doc);
            if (!axis.IsLinear())
            {
                Plane pln = OrientationPlane();
                Point3d refPoint = pln.Origin + pln.ZAxis;
                GeometryBase geometry = section.getIfcProfile(axis, refPoint, mSectRotation, tol, StructureModel.Settings.optSimpleProfiles, CardinalPoint);
                if (geometry == null)
                    return false;
                geometry.Transform(GGRhino.GGRhino.mXformToCAD);
                if (geometry is Mesh)
                    mXRef = doc.Objects.AddMesh((Mesh)geometry, atts);
                else if (geometry is Brep)
                    mXRef = doc.Objects.AddBrep((Brep)geometry, atts);
                if (doc.Objects.Find(mXRef) != null)
                {
                    RhinoObject obj = doc.Objects.Find(Guid);
                    if (obj != null)
                    {
                        ObjectAttributes objAtts = obj.Attributes.Duplicate();
                        objAtts.SetUserString(UserStrings.ObjectKey, mXRef.ToString());
                        objAtts.LayerIndex = objAtts.LayerIndex;
                        doc.Objects.ModifyAttributes(obj, objAtts, true);
                    }
                }
                return true;
            }
            // The total length, with the scaled end extensions added, only checks for zero;
            // AddExtrudedProfile adds the extensions itself from the bare axis length.
            double length = axis.GetLength();
            length += scale * (settings.mExtendStart + settings.mExtendEnd);
            if (length == 0)
                return false;
            if (StructureModel.Settings.optDrawMeshElements)
            {
                Mesh mesh = meshRep();
                if (mesh == null)
                    return false;
                mesh.Transform(GGRhino.GGRhino.mXformToCAD);
                mXRef = doc.Objects.AddMesh(mesh, atts);
                if (doc.Objects.Find(mXRef) == null)
                    return false;
                RhinoObject meshObj = doc.Objects.Find(Guid);
                if (meshObj != null)
                {
                    ObjectAttributes meshAtts = meshObj.Attributes.Duplicate();
                    meshAtts.SetUserString(UserStrings.ObjectKey, mXRef.ToString());
                    meshAtts.LayerIndex = meshAtts.LayerIndex;
                    doc.Objects.ModifyAttributes(meshObj, meshAtts, true);
                }
                return true;
            }
            MiterCut startCut = null;
            MiterCut endCut = null;
            if (section.mDrawSettings.mMiterStart)
                startCut = GetEndMiter(true, tol);
            if (section.mDrawSettings.mMiterEnd)
                endCut = GetEndMiter(false, tol);
            mXRef = AddExtrudedProfile(doc, axis.GetLength(), startCut, endCut, atts, CardinalPoint);
            if (doc.Objects.Find(mXRef) == null)
                return false;
            RhinoObject analytic = doc.Objects.Find(Guid);
            if (analytic != null)
            {
                ObjectAttributes analyticAtts = analytic.Attributes.Duplicate();
                analyticAtts.SetUserString(UserStrings.ObjectKey, mXRef.ToString());
                analyticAtts.LayerIndex = analyticAtts.LayerIndex;
                doc.Objects.ModifyAttributes(analytic, analyticAtts, true);
            }
            return true;
        }
        /// <summary>
        /// Lofts one solid along a run of bars mId..lastIndex, which needs at least two bars. A
        /// cubic NURBS path passes through the start node and every bar's end node, offsets
        /// included. Profiles are placed at the extended path start, at each bar's midpoint and at
        /// the path end, then lofted, mitered and added.
        /// </summary>
        internal bool DrawLoftedSegments(RhinoDoc doc, int lastIndex, MiterCut startCut, MiterCut endCut)
        {
            int index;
            double tol = doc.ModelAbsoluteTolerance * GGRhino.GGRhino.mScaleFromCAD;
            List<Point3d> points = new List<Point3d>();
            int nodeIndex = mNodeIndicies[0];
            StructNode node = mStructureModel.mData.mStructNodes[nodeIndex];
            if (node == null)
                return false;
            Point3d point = node.ModelPoint;
            if (mOffsets != null)
                point += mOffsets[0];
            points.Add(point);
            index = mId;
            StructElem elem;
            // The loop adds the end points of all bars before the last one; the last bar's end
            // follows separately with its own null check.
            for (; index < lastIndex; index++)
            {
                elem = mStructureModel.mData.mRobotBars[index];
                nodeIndex = elem.mNodeIndicies[1];
                point = mStructureModel.mData.mStructNodes[nodeIndex].ModelPoint;
                if (elem.mOffsets != null)
                    point += elem.mOffsets[1];
                points.Add(point);
            }
            elem = mStructureModel.mData.mRobotBars[index];
            nodeIndex = elem.mNodeIndicies[1];
            node = mStructureModel.mData.mStructNodes[nodeIndex];
            if (node == null)
                return false;
            point = node.ModelPoint;
            if (elem.mOffsets != null)
                point += elem.mOffsets[1];
            points.Add(point);
            NurbsCurve path = NurbsCurve.Create(false, 3, points);
            List<Curve> profiles = new List<Curve>();
            Curve profile;
            StructPropSec otherSection;
            StructPropSec section = mStructureModel.mData.mROBOTSects[mPropIndex];
            double startExtension = section.mDrawSettings.mExtendStart;
            // A start miter extends the rail so that the cut plane clears the whole section; the
            // larger of width and depth is divided by atan of the cut angle in radians.
            if (startCut != null)
                startExtension += Math.Max(section.mProperties.getWidth(), section.mProperties.getDepth()) / Math.Atan(startCut.CutAngle);
            Curve rail = path.DuplicateCurve();
            rail.Extend(CurveEnd.Start, startExtension, CurveExtensionStyle.Smooth);
            Curve axis = NodeCurve;
            // When the second bar has another section, the start profile is blended between the
            // two sections. The ratio is the distance from the rail start to the second bar's
            // midpoint over the spacing between the first two midpoints; a distance of 3 over a
            // spacing of 2 passes 1.5 to Interpolate.
            Curve nextAxis = mStructureModel.mData.mRobotBars[mId + 1].NodeCurve;
            Point3d neighbourMid = nextAxis.PointAt(nextAxis.Domain.Mid);
            double spacing = axis.PointAt(axis.Domain.Mid).DistanceTo(neighbourMid);
            Point3d railStart = rail.PointAtStart;
            Curve neighbourAxis = mStructureModel.mData.mRobotBars[mId + 1].NodeCurve;
            neighbourMid = neighbourAxis.PointAt(neighbourAxis.Domain.Mid);
            double distance = railStart.DistanceTo(neighbourMid);
            StructBaseProperties otherProperties;
            StructBaseProperties properties = section.mProperties;
            elem = mStructureModel.mData.mRobotBars[mId + 1];
            if (elem.mPropIndex == section.mId)
                profile = section.getOutline();
            else
            {
                otherSection = mStructureModel.mData.mROBOTSects[elem.mPropIndex];
                otherProperties = otherSection.mProperties;
                profile = SectionBlend.Interpolate(properties, otherProperties, distance / spacing, false, tol).getOuterProfileCurveSI(section.IP, true);
            }
            if (elem.mSectTransform.IsValid)
                profile.Transform(elem.mSectTransform);
            Point3d refPoint = Point3d.Unset;
            // Index 0 is looked up like any other; the reference point stays Unset only when that
            // node is missing.
            StructNode refNode = mStructureModel.mData.mStructNodes[mRefPointIndex];
            if (refNode != null)
                refPoint = refNode.ModelPoint;
            Plane plane = GetPlaneAtCurveParameter(rail.Domain.Min, refPoint, rail);
            Transform xform = Transform.ChangeBasis(plane, Plane.WorldXY);
            profile.Transform(xform);
            profiles.Add(profile);
            Point3d previous = mStructureModel.mData.mStructNodes[mNodeIndicies[0]].ModelPoint;
            // mSectRotation is overwritten with each bar's rotation so that
            // GetPlaneAtCurveParameter orients each profile by its own bar. The saved value is put
            // back after the end plane, so an exception in between would leave it changed.
            double rotation = mSectRotation;
            for (index = mId; index <= lastIndex; index++)
            {
                elem = mStructureModel.mData.mRobotBars[index];
                mSectRotation = elem.mSectRotation;
                Point3d nextPoint = mStructureModel.mData.mStructNodes[elem.mNodeIndicies[1]].ModelPoint;
                if (elem.mOffsets != null)
                    nextPoint += elem.mOffsets[1];
                // Each inner profile sits at the rail point closest to the midpoint between the
                // previous and the current end point, using that bar's section and transform.
                Point3d mid = BasicOpenNurbs.calcMidPoint(previous, nextPoint);
                section = mStructureModel.mData.mROBOTSects[elem.mPropIndex];
                profile = section.getOutline();
                if (elem.mSectTransform.IsValid)
                    profile.Transform(elem.mSectTransform);
                refPoint = Point3d.Unset;
                refNode = mStructureModel.mData.mStructNodes[elem.mRefPointIndex];
                if (refNode != null)
                    refPoint = refNode.ModelPoint;
                double t = 0;
                rail.ClosestPoint(mid, out t);
                plane = GetPlaneAtCurveParameter(t, refPoint, rail);
                xform = Transform.ChangeBasis(plane, Plane.WorldXY);
                profile.Transform(xform);
                profiles.Add(profile);
                previous = nextPoint;
            }
            StructElem lastElem = mStructureModel.mData.mRobotBars[lastIndex];
            section = mStructureModel.mData.mROBOTSects[lastElem.mPropIndex];
            // The end miter extension uses the section width alone, while the start uses the
            // larger of width and depth.
            double endExtension = section.mDrawSettings.mExtendEnd;
            if (endCut != null)
                endExtension += section.mProperties.getWidth() / Math.Atan(endCut.CutAngle);
            rail.Extend(CurveEnd.End, endExtension, CurveExtensionStyle.Smooth);
            refPoint = Point3d.Unset;
            refNode = mStructureModel.mData.mStructNodes[lastElem.mRefPointIndex];
            if (refNode != null)
                refPoint = refNode.ModelPoint;
            mSectRotation = lastElem.mSectRotation;
            plane = GetPlaneAtCurveParameter(rail.Domain.Max, refPoint, path);
            mSectRotation = rotation;
            xform = Transform.ChangeBasis(plane, Plane.WorldXY);
            Point3d railEnd = rail.PointAtEnd;
            neighbourAxis = lastElem.NodeCurve;
            neighbourMid = neighbourAxis.PointAt(neighbourAxis.Domain.Mid);
            // Blending at the end mirrors the start, using the midpoints of the last two bars of
            // the run.
            StructElem previousElem = mStructureModel.mData.mRobotBars[lastIndex - 1];
            neighbourAxis = previousElem.NodeCurve;
            Point3d previousMid = neighbourAxis.PointAt(neighbourAxis.Domain.Mid);
            spacing = neighbourMid.DistanceTo(previousMid);
            distance = railEnd.DistanceTo(previousMid);
            properties = section.mProperties;
            otherSection = mStructureModel.mData.mROBOTSects[previousElem.mPropIndex];
            if (section.mId == otherSection.mId)
                profile = section.getOutline().DuplicateCurve();
            else
            {
                otherProperties = otherSection.mProperties;
                profile = SectionBlend.Interpolate(properties, otherProperties, distance / spacing, false, tol).getOuterProfileCurveSI(section.IP, true);
            }
            if (lastElem.mSectTransform.IsValid)
                profile.Transform(lastElem.mSectTransform);
            profile.Transform(xform);
            profiles.Add(profile);
            Brep brep = GGRhino.GGRhino.LoftSections(profiles, tol);
            if (brep != null)
            {
                // Each miter splits the loft with a plane surface sized from the padded box. The
                // start cut keeps piece 0 and the end cut keeps piece 1 of the split result.
                if (startCut != null || endCut != null)
                {
                    BoundingBox box = GetPaddedBoundingBox(brep);
                    PlaneSurface cutter;
                    Brep[] pieces;
                    if (startCut != null)
                    {
                        cutter = PlaneSurface.CreateThroughBox(startCut.CutPlane, box);
                        pieces = brep.Split(cutter.ToBrep(), tol);
                        brep = pieces[0];
                    }
                    if (endCut != null)
                    {
                        cutter = PlaneSurface.CreateThroughBox(endCut.CutPlane, box);
                        pieces = brep.Split(cutter.ToBrep(), tol);
                        brep = pieces[1];
                    }
                }
                brep.Transform(GGRhino.GGRhino.mXformToCAD);
                // The attributes cover the whole run, so the name and key record lastIndex.
                ObjectAttributes atts = CreateObjectAttributes(doc, lastIndex);
                mXRef = doc.Objects.AddBrep(brep, atts);
                return true;
            }
            ggBasic.printMessage(StringTable.Get(24478) + mId.ToString() + StringTable.Get(8914));
            return false;
        }
        /// <summary>
        /// Draws a straight run as one object. The extrusion length is the straight distance from
        /// this bar's start to the last bar's end. In mesh mode the section mesh is placed with
        /// this bar's orientation and transforms instead.
        /// </summary>
        internal bool DrawChainedElement(RhinoDoc doc, int lastIndex, MiterCut startCut, MiterCut endCut)
        {
            Curve first = NodeCurve;
            Curve last = mStructureModel.mData.mRobotBars[lastIndex].NodeCurve;
            Point3d end = last.PointAtEnd;
            double length = end.DistanceTo(first.PointAtStart);
            ObjectAttributes atts = CreateObjectAttributes(doc, lastIndex);
            if (!StructureModel.Settings.optDrawMeshElements)
            {
                mXRef = AddExtrudedProfile(doc, length, startCut, endCut, atts, CardinalPoint);
                return true;
            }
            Transform t = GetOrientationTransform(1.0);
            StructPropSec section = mStructureModel.mData.mROBOTSects[mPropIndex];
            Mesh mesh = section.createMesh(cardinalPoint);
            if (mesh == null)
                return false;
            if (mSectTransform.IsValid)
                mesh.Transform(mSectTransform);
            mesh.Transform(t);
            mesh.Transform(GGRhino.GGRhino.mXformToCAD);
            mXRef = doc.Objects.AddMesh(mesh, atts);
            return true;
        }
        /// <summary>
        /// Tapered bar solid: the section is extrapolated by the taper ratio for the start profile
        /// and by its inverse for the end, so a ratio of 1.2 gives 1.2 and about 0.833. The end
        /// profile is shifted by the axis length along local X before orientation, since t * shift
        /// applies the shift first; the two are lofted.
        /// </summary>
        internal Brep CreateSweptSolid(RhinoDoc doc)
        {
            double tol = doc.ModelAbsoluteTolerance * GGRhino.GGRhino.mScaleFromCAD;
            StructPropSec section = mStructureModel.mData.mROBOTSects[mPropIndex];
            List<Curve> profiles = new List<Curve>(2);
            Transform t = GetOrientationTransform(1.0);
            if (!t.IsValid)
                return null;
            profiles.Add(section.mProperties.extrapSect2d(section.mDrawSettings.mTaperRatio).getOuterProfileCurveSI(section.IP, true));
            profiles.Add(section.mProperties.extrapSect2d(1 / section.mDrawSettings.mTaperRatio).getOuterProfileCurveSI(section.IP, true));
            profiles[0].Transform(t);
            double length = NodeCurve.GetLength();
            Transform shift = Transform.Translation(new Vector3d(length, 0, 0));
            profiles[1].Transform(t * shift);
            Brep brep = GGRhino.GGRhino.LoftSections(profiles, tol);
            if (brep != null)
                brep.Transform(GGRhino.GGRhino.mXformToCAD);
            return brep;
        }
        /// <summary>
        /// Adds a Rhino Extrusion for the section and returns its id, or Guid.Empty when there are
        /// no outlines or the extrusion is invalid. The path runs along the orientation plane's X
        /// from startExtension before the origin to length plus endExtension past it. The first
        /// outline is the outer profile (capped when mCap is set) and the rest are holes. Miter
        /// normals come from the cut planes.
        /// </summary>
        internal Guid AddExtrudedProfile(RhinoDoc doc, double length, MiterCut startCut, MiterCut endCut, ObjectAttributes atts, IfcCardinalPointReference cardinal)
        {
            StructPropSec section = mStructureModel.mData.mROBOTSects[mPropIndex];
            double startExtension = section.mDrawSettings.mExtendStart * GGRhino.GGRhino.mScaleToCAD;
            double endExtension = section.mDrawSettings.mExtendEnd * GGRhino.GGRhino.mScaleToCAD;
            List<Curve> outlines = section.getOutlineCurves(cardinal);
            if (outlines == null)
                return Guid.Empty;
            Plane pln = OrientationPlane();
            Point3d start = pln.Origin - pln.XAxis * startExtension;
            Point3d end = pln.Origin + pln.XAxis * (length + endExtension);
            start.Transform(GGRhino.GGRhino.mXformToCAD);
            end.Transform(GGRhino.GGRhino.mXformToCAD);
            Extrusion extrusion = new Extrusion();
            extrusion.SetPathAndUp(start, end, pln.ZAxis);
            Curve outline = outlines[0];
            // Each outline gets mSectTransform first, then a change of basis between the world YZ
            // and XY planes, then the transform into document space.
            Transform xform = GGRhino.GGRhino.mXformToCAD * Transform.ChangeBasis(Plane.WorldXY, Plane.WorldYZ);
            if (mSectTransform.IsValid)
                outline.Transform(mSectTransform);
            outline.Transform(xform);
            extrusion.SetOuterProfile(outline, section.mCap);
            for (int i = 1; i < outlines.Count; i++)
            {
                outline = outlines[i];
                if (mSectTransform.IsValid)
                    outline.Transform(mSectTransform);
                outline.Transform(xform);
                extrusion.AddInnerProfile(outline);
            }
            if (startCut != null)
                extrusion.MiterPlaneNormalAtStart = startCut.CutPlane.ZAxis;
            if (endCut != null)
                extrusion.MiterPlaneNormalAtEnd = endCut.CutPlane.ZAxis;
            if (extrusion.IsValid)
                return doc.Objects.AddExtrusion(extrusion, atts);
            return Guid.Empty;
        }
        /// <summary>
        /// Solid for one bar built from the section's unit brep. The brep is stretched along X to
        /// the scaled length plus both extensions, shifted by the start extension and moved onto
        /// the axis, with the transforms applied right to left (shift, scale, orientation). A miter
        /// then splits it and keeps the piece whose area centroid lies closest to the opposite axis
        /// end; holes are capped after the end cut.
        /// </summary>
        internal Brep CreateTrimmedBrep(double length, MiterCut startCut, MiterCut endCut, bool accurate, double tol)
        {
            StructPropSec section = mStructureModel.mData.mROBOTSects[mPropIndex];
            double startExtension = section.mDrawSettings.mExtendStart * GGRhino.GGRhino.mScaleToCAD;
            double endExtension = section.mDrawSettings.mExtendEnd * GGRhino.GGRhino.mScaleToCAD;
            // A mitered end is lengthened by width over atan(cut angle) so the cut has material to
            // remove.
            if (startCut != null)
                startExtension += section.mProperties.getWidth() / Math.Atan(startCut.CutAngle) * GGRhino.GGRhino.mScaleToCAD;
            if (endCut != null)
                endExtension += section.mProperties.getWidth() / Math.Atan(endCut.CutAngle) * GGRhino.GGRhino.mScaleToCAD;
            Transform scale = Transform.Scale(Plane.WorldXY, length * GGRhino.GGRhino.mScaleToCAD + startExtension + endExtension, 1, 1);
            Transform shift = Transform.Translation(-startExtension, 0, 0);
            Transform orientation = GetOrientationTransform(GGRhino.GGRhino.mScaleToCAD);
            if (!orientation.IsValid)
                return null;
            Brep brep = section.createBrep(cardinalPoint);
            if (brep == null)
                return null;
            if (mSectTransform.IsValid)
                brep.Transform(mSectTransform);
            brep.Transform(orientation * scale * shift);
            if (startCut == null && endCut == null)
                return brep;
            BoundingBox box = GetPaddedBoundingBox(brep);
            PlaneSurface cutter;
            Brep[] pieces;
            Curve axis = NodeCurve;
            if (startCut != null)
            {
                cutter = PlaneSurface.CreateThroughBox(startCut.CutPlane, box);
                pieces = brep.Split(cutter.ToBrep(), tol);
                AreaMassProperties amp = AreaMassProperties.Compute(pieces[0]);
                double closest = amp.Centroid.DistanceTo(axis.PointAtEnd);
                int best = 0;
                for (int i = 1; i < pieces.Length; i++)
                {
                    amp = AreaMassProperties.Compute(pieces[i]);
                    double distance = amp.Centroid.DistanceTo(axis.PointAtEnd);
                    if (distance < closest)
                    {
                        closest = distance;
                        best = i;
                    }
                }
                brep = pieces[best];
            }
            if (endCut == null)
                return brep;
            cutter = PlaneSurface.CreateThroughBox(endCut.CutPlane, box);
            pieces = brep.Split(cutter.ToBrep(), tol);
            AreaMassProperties props = AreaMassProperties.Compute(pieces[0]);
            double nearest = props.Centroid.DistanceTo(axis.PointAtStart);
            int bestIndex = 0;
            for (int i = 1; i < pieces.Length; i++)
            {
                props = AreaMassProperties.Compute(pieces[i]);
                double distance = props.Centroid.DistanceTo(axis.PointAtStart);
                if (distance < nearest)
                {
                    nearest = distance;
                    bestIndex = i;
                }
            }
            brep = pieces[bestIndex];
            brep = brep.CapPlanarHoles(tol);
            return brep;
        }
        /// <summary>
        /// True when bar mId+1 can join this one in a loft. It must be a non-dummy curve with an
        /// outlined section that allows joining and lofting, start at this bar's end node and have
        /// the same section transform. Its property index may differ by at most startingId. The
        /// shared end must coincide within dNodeTol, and this end must lie within dNodeTol of the
        /// line from this start to the next end.
        /// </summary>
        internal static bool IsChainableWithNext(StructElem elem)
        {
            if (elem.mId >= elem.mStructureModel.mData.mRobotBars.Last)
                return false;
            StructElem next = elem.mStructureModel.mData.mRobotBars[elem.mId + 1];
            if (next == null)
                return false;
            if (next.mDummy)
                return false;
            if (!next.IsCurve())
                return false;
            StructPropSec section = elem.mStructureModel.mData.mROBOTSects[next.mPropIndex];
            if (section == null)
                return false;
            if (section.getOutline() == null)
                return false;
            if (section.mDrawSettings.mNoJoin)
                return false;
            if (section.mDrawSettings.mNoLoft)
                return false;
            if (!section.mDrawSettings.mLoft)
                return false;
            if (elem.mNodeIndicies[1] != next.mNodeIndicies[0])
                return false;
            if (Math.Abs(elem.mPropIndex - next.mPropIndex) > elem.mStructureModel.startingId)
                return false;
            if (elem.mSectTransform != next.mSectTransform)
                return false;
            Curve axis = elem.NodeCurve;
            Curve nextAxis = next.NodeCurve;
            Point3d end = axis.PointAtEnd;
            if (end.DistanceTo(nextAxis.PointAtStart) > StructureModel.Settings.dNodeTol)
                return false;
            Line line = new Line(axis.PointAtStart, nextAxis.PointAtEnd);
            Point3d closest = line.ClosestPoint(axis.PointAtEnd, true);
            if (closest.DistanceTo(axis.PointAtEnd) > StructureModel.Settings.dNodeTol)
                return false;
            return true;
        }
        /// <summary>
        /// Stricter test for a straight extrusion: the next bar must have the same property, start
        /// within pointTol of this end, and end within pointTol of origin + direction × (length +
        /// its own length). length is the summed length of the run so far.
        /// </summary>
        internal static bool IsChainableToPoint(StructElem elem, Point3d origin, Vector3d direction, double length)
        {
            if (elem.mId >= elem.mStructureModel.mData.mRobotBars.Last)
                return false;
            StructElem next = elem.mStructureModel.mData.mRobotBars[elem.mId + 1];
            if (next == null)
                return false;
            if (next.mDummy)
                return false;
            if (!next.IsCurve())
                return false;
            StructPropSec section = elem.mStructureModel.mData.mROBOTSects[next.mPropIndex];
            if (section == null)
                return false;
            if (section.getOutline() == null)
                return false;
            if (section.mDrawSettings.mNoJoin)
                return false;
            if (elem.mSectTransform != next.mSectTransform)
                return false;
            Curve axis = elem.NodeCurve;
            Curve nextAxis = next.NodeCurve;
            if (nextAxis == null)
                return false;
            Point3d end = axis.PointAtEnd;
            if (end.DistanceTo(nextAxis.PointAtStart) > StructureModel.Settings.pointTol)
                return false;
            if (elem.mPropIndex != next.mPropIndex)
                return false;
            double nextLength = nextAxis.GetLength();
            Point3d expected = origin + direction * (length + nextLength);
            end = nextAxis.PointAtEnd;
            if (end.DistanceTo(expected) > StructureModel.Settings.pointTol)
                return false;
            return true;
        }
        /// <summary>
        /// Expands the box by twice its size on each side, so every dimension grows fivefold (a
        /// 1×2×3 box becomes 5×10×15). This lets the cutter planes made from it cut through the
        /// whole solid.
        /// </summary>
        internal BoundingBox GetPaddedBoundingBox(Brep brep)
        {
            BoundingBox box = brep.GetBoundingBox(false);
            Vector3d v = box.Max - box.Min;
            v = new Vector3d(v.X * 2, v.Y * 2, v.Z * 2);
            return new BoundingBox(box.Min - v, box.Max + v);
        }
        /// <summary>
        /// An explicit name wins; otherwise the name is the layer name, keyword and id joined with
        /// separators.
        /// </summary>
        public override string genName()
        {
            if (!string.IsNullOrEmpty(mName))
                return mName;
            return StructureAnalysisModel.LayerName + StringTable.Get(8463) + getKeyWord() + StringTable.Get(8463) + mId.ToString();
        }
        public override string genNamePref()
        {
            return StructureAnalysisModel.LayerName + StringTable.Get(8471) + getKeyWord();
        }
        /// <summary>
        /// Draws the analytic representation on layerIndex and stores the new object's id in Guid.
        /// Volumes become a closed brep, areas become the face mesh when 2D drawing is on, and bars
        /// become the axis curve. Curves shorter than the document tolerance are rejected with a
        /// message. The element's colour overrides the section's, and volumes report true even when
        /// no brep was built.
        /// </summary>
        internal virtual bool DrawObject(RhinoDoc doc, int layerIndex)
        {
            doc.Objects.Delete(Guid, true);
            if (mDummy && !StructureModel.Settings.optDrawDummy)
                return false;
            ObjectAttributes atts = doc.CreateDefaultAttributes();
            atts.LayerIndex = layerIndex;
            prepareAttributes(atts);
            StructPropSec prop = mStructureModel.mData.mROBOTSects[mPropIndex];
            if (prop != null && prop.mColour != Color.Empty)
            {
                atts.ObjectColor = prop.mColour;
                atts.ColorSource = ObjectColorSource.ColorFromObject;
            }
            if (mColour != Color.Empty)
            {
                atts.ObjectColor = mColour;
                atts.ColorSource = ObjectColorSource.ColorFromObject;
            }
            if (IsVolume())
            {
                Brep brep = createVolumeBrep();
                if (brep != null)
                {
                    brep.Transform(GGRhino.GGRhino.mXformToCAD);
                    Guid = doc.Objects.AddBrep(brep, atts);
                }
                return true;
            }
            if (IsArea())
            {
                if (!StructureModel.Settings.optDraw2DCL)
                    return false;
                Mesh face = Face;
                if (face != null)
                {
                    Mesh mesh = face.DuplicateMesh();
                    Guid = doc.Objects.AddMesh(mesh, atts);
                    return true;
                }
                ggBasic.printMessage(StringTable.Get(8507) + mId.ToString() + StringTable.Get(8691));
                return false;
            }
            Curve l = NodeCurve;
            if (l == null)
            {
                // The message names the element and both node indices, which helps find a bar
                // whose nodes are missing.
                ggBasic.printMessage(StringTable.Get(8259) + mId.ToString() + StringTable.Get(8280) + mNodeIndicies[0].ToString() + StringTable.Get(8215) + mNodeIndicies[1].ToString() + StringTable.Get(8224));
                return false;
            }
            l.Transform(GGRhino.GGRhino.mXformToCAD);
            if (l.PointAtStart.DistanceTo(l.PointAtEnd) < doc.ModelAbsoluteTolerance)
            {
                ggBasic.printMessage(StringTable.Get(8259) + mId.ToString() + StringTable.Get(8227));
                return false;
            }
            Guid = doc.Objects.AddCurve(l, atts);
            return true;
        }
        /// <summary>
        /// Adds a brep of the section placed with the orientation transform, for bars with an
        /// outlined section. The result is false only when the transform or the brep cannot be
        /// made; areas, volumes and bars without an outline still report true.
        /// </summary>
        internal virtual bool DrawSolidObject(RhinoDoc doc)
        {
            if (IsCurve())
            {
                StructPropSec sectProp = mStructureModel.mData.mROBOTSects[mPropIndex];
                if (sectProp != null && sectProp.getOutline() != null)
                {
                    Transform t = GetOrientationTransform(1.0);
                    if (!t.IsValid)
                        return false;
                    Brep brep = sectProp.createBrep(cardinalPoint);
                    if (brep == null)
                        return false;
                    brep.Transform(t);
                    brep.Transform(GGRhino.GGRhino.mXformToCAD);
                    ObjectAttributes atr = doc.CreateDefaultAttributes();
                    atr.Name = StructureAnalysisModel.LayerName + StringTable.Get(8339) + getKeyWord() + StringTable.Get(8339) + mId.ToString();
                    mXRef = doc.Objects.AddBrep(brep, atr);
                }
            }
            return true;
        }
        /// <summary>
        /// Miter plane where this bar meets bar mId-1 (start) or mId+1 (end). The two bars must
        /// share the corner within tol. v1 points back along the incoming bar and v2 out along the
        /// outgoing one. A straight continuation (v1 = -v2) or a full fold-back (v1 = v2) gives
        /// null. The plane contains the bisector and the normal of the bend, so it halves the
        /// corner.
        /// </summary>
        internal MiterCut GetEndMiter(bool atStart, double tol)
        {
            Curve axis = NodeCurve;
            Vector3d v1, v2;
            Point3d corner;
            StructElem other;
            if (atStart)
            {
                other = mStructureModel.mData.mRobotBars[mId - 1];
                if (other == null)
                    return null;
                Curve otherAxis = other.NodeCurve;
                corner = otherAxis.PointAtEnd;
                if (corner.DistanceTo(axis.PointAtStart) > tol)
                    return null;
                v1 = otherAxis.TangentAtEnd * -1;
                v2 = axis.TangentAtStart;
            }
            else
            {
                if (mId >= mStructureModel.mData.mRobotBars.Last)
                    return null;
                other = mStructureModel.mData.mRobotBars[mId + 1];
                if (other == null)
                    return null;
                corner = axis.PointAtEnd;
                Curve otherAxis = other.NodeCurve;
                if (corner.DistanceTo(otherAxis.PointAtStart) > tol)
                    return null;
                v1 = axis.TangentAtEnd * -1;
                v2 = otherAxis.TangentAtStart;
            }
            v1.Unitize();
            v2.Unitize();
            Vector3d difference = v1 - v2;
            if (difference.IsTiny(tol))
                return null;
            Vector3d normal = Vector3d.CrossProduct(v1, v2);
            Vector3d bisector = v1 + v2;
            if (bisector.IsTiny(tol))
                return null;
            // The cut angle is half the supplement of the angle between v1 and v2; at a
            // right-angle corner the dot product is 0, acos is π/2 and the angle is π/4.
            double angle = (Math.PI - Math.Acos(Vector3d.Multiply(v1, v2))) / 2;
            Plane plane = new Plane(corner, bisector, normal);
            return new MiterCut(plane, angle);
        }
        /// <summary>
        /// Deletes only the solid recorded in mXRef, not the analytic object.
        /// </summary>
        internal bool DeleteRhinoObject(RhinoDoc doc)
        {
            return doc.Objects.Delete(mXRef, true);
        }
        /// <summary>
        /// removeHigher also removes the solid before the base class removes the element itself.
        /// </summary>
        public override bool deleteObj(RhinoDoc rhinoDoc, bool removeHigher)
        {
            if (removeHigher)
                DeleteRhinoObject(rhinoDoc);
            return base.deleteObj(rhinoDoc);
        }
        /// <summary>
        /// Overridable; the default returns the stored type and leaves description unchanged, so no
        /// object type is set.
        /// </summary>
        internal virtual IfcStructuralCurveMemberTypeEnum getCurveMemberType(ref string description)
        {
            return curveMemberType;
        }
        /// <summary>
        /// Copies the element name into the IFC member's name and description; ifcMember must
        /// already exist when a name is set.
        /// </summary>
        protected void setIfcAnalytic()
        {
            if (string.IsNullOrEmpty(mName))
                return;
            ifcMember.Description = mName;
            ifcMember.Name = mName;
        }
        /// <summary>
        /// Builds or returns the physical IFC element. Bars become a beam or a column typed by
        /// their section, with types cached per section id so bars share them. Areas become a slab
        /// or wall from their flat shape, or go through ConvertToWallMembers when an analytic
        /// surface member already exists. Dummy elements, missing properties and degenerate shapes
        /// give null.
        /// </summary>
        internal IfcBuiltElement ConvertToIfc(IfcProduct host, StructureAnalysisModel.ConvertToIfcOptions parameters, StructureModel.IFCObejcts allPreviousObjects, List<IfcStructuralSurfaceMember.StructSurfaceEntities> entities)
        {
            if (ifcElement != null)
                return ifcElement;
            if (mDummy)
                return null;
            DatabaseIfc db = host.Database;
            if (IsCurve())
            {
                StructPropSec prop = mStructureModel.mData.mROBOTSects[mPropIndex];
                if (prop == null)
                {
                    ggBasic.printMessage(StringTable.Get(8353) + mId.ToString() + StringTable.Get(10058) + mName);
                    return null;
                }
                if (!prop.isInitialized)
                    prop.initSection(true);
                if (prop.mIsExplicit && prop.mProperties == null)
                    return null;
                Line axLine = GetAxisLine();
                Plane plOri = OrientationPlane();

                List<StructElem> lstZ;
                // With merging on, the bar's run is collected and the axis is widened to span the
                // whole run.
                if (!parameters.MergeAdjacentCurveElements)
                {
                    lstZ = new List<StructElem>();
                    lstZ.Add(this);
                }
                else
                    lstZ = GetMergedElements();
                if (lstZ.Count > 1)
                {
                    StructElem e0 = lstZ[0];
                    Line lineTemp = e0.GetAxisLine();
                    // From becomes the end of the first bar's axis that is farther from the
                    // current end, and To the end of the last bar's axis that is farther from the
                    // new From. For a run [A,B,C] called on B, the line runs from A's outer end to
                    // C's outer end.
                    axLine.From = lineTemp.From.DistanceTo(axLine.To) > lineTemp.To.DistanceTo(axLine.To) ? lineTemp.From : lineTemp.To;
                    e0 = lstZ[lstZ.Count - 1];
                    lineTemp = e0.GetAxisLine();
                    axLine.To = lineTemp.To.DistanceTo(axLine.From) > lineTemp.From.DistanceTo(axLine.From) ? lineTemp.To : lineTemp.From;
                }
                // Runs shorter than 0.001 are skipped.
                if (axLine.Length < 0.001)
                    return null;
                Vector3d vOriRef = plOri.ZAxis;
                IfcCardinalPointReference ipref = IfcCardinalPointReference.MID;
                IfcMaterial material = null;
                if (materialIndex > 0)
                {
                    StructMaterial mat = mStructureModel.mData.mStructMaterials[materialIndex];
                    if (mat != null)
                        material = mat.ToIfcMaterial(db, allPreviousObjects);
                }

                IfcMaterialProfileSet matProSet = prop.getMaterialProfileSet(db, mStructureModel, material, allPreviousObjects);
                IfcMaterialProfile matPro = matProSet?.FirstProfile();
                IfcProfileDef prof = matPro?.Profile;
                // A profile of the bare IfcProfileDef class is rejected as well as a missing one;
                // only subclasses are accepted.
                if (prof == null || !prof.GetType().IsSubclassOf(typeof(IfcProfileDef)))
                    return null;
                Vector3d vAxis = axLine.To - axLine.From;
                IfcBuiltElement beam = null;
                // Axes within 10 degrees of vertical, either way, become columns and all others
                // become beams; a bar tilted 5 degrees from vertical is exported as a column.
                double angTol = 10.0 * Math.PI / 180;
                if (vAxis.IsParallelTo(Vector3d.ZAxis, angTol) == 0)
                {
                    // With custom settings, a near-horizontal beam with no rotation and no
                    // reference node is placed by its top middle instead of its centre.
                    if (parameters.hasCustomSettings && vAxis.IsPerpendicularTo(Vector3d.ZAxis, angTol) && Math.Abs(mSectRotation) < 0.000001 && mRefPointIndex == 0)
                        ipref = IfcCardinalPointReference.TOPMID;
                    IfcBeamType beamType = null;
                    if (!allPreviousObjects.mBeamTypes.TryGetValue(prop.mId, out beamType))
                    {
                        IfcBeamType newType;
                        // A tapered profile set is attached through mTapering instead of being
                        // passed to the type constructor.
                        if (matProSet.mTaperEnd != null)
                        {
                            newType = new IfcBeamType(db, prop.mName, IfcBeamTypeEnum.BEAM);
                            newType.mTapering = matProSet;
                        }
                        else
                            newType = new IfcBeamType(prop.mName, matProSet, IfcBeamTypeEnum.BEAM);
                        beamType = newType;
                        db.Context.AddDeclared(beamType);
                        allPreviousObjects.mBeamTypes[prop.mId] = beamType;
                    }
                    beam = new IfcBeamStandardCase(host, beamType, axLine, vOriRef, ipref, (List<Plane>)null, new List<int>()) { Guid = Guid, Name = Name };
                }
                else
                {
                    IfcColumnType colType = null;
                    if (!allPreviousObjects.mColTypes.TryGetValue(prop.mId, out colType))
                    {
                        IfcColumnType newType;
                        if (matProSet.mTaperEnd != null)
                        {
                            newType = new IfcColumnType(db, prop.mName, IfcColumnTypeEnum.COLUMN);
                            newType.mTapering = matProSet;
                        }
                        else
                            newType = new IfcColumnType(prop.mName, matProSet, IfcColumnTypeEnum.COLUMN);
                        colType = newType;
                        db.Context.AddDeclared(colType);
                        allPreviousObjects.mColTypes[prop.mId] = colType;
                    }
                    // Column axes are turned to run upward.
                    if (axLine.From.Z > axLine.To.Z)
                        axLine = new Line(axLine.To, axLine.From);
                    beam = new IfcColumn(host, colType, axLine, vOriRef, ipref, (List<Plane>)null, new List<int>()) { Guid = Guid, Name = Name };
                }
                // A GUID kept in the short label under the export key replaces the element's GUID,
                // and the final GUID is written back to the label, so a later export reuses it.
                string toExport = TextParser.getName(mShortLabel, StringTable.Get(10063));
                Guid exportGUID = Guid.NewGuid();
                if (!string.IsNullOrEmpty(toExport) && Guid.TryParse(toExport, out exportGUID))
                    beam.Guid = exportGUID;
                mShortLabel = TextParser.addName(mShortLabel, StringTable.Get(10063), beam.Guid.ToString());
                IfcStyleAssignmentSelect styles;
                // Items of the representation take the style cached for this property, but only
                // where they have no style yet and are not curves.
                if (allPreviousObjects.mMaterials.TryGetValue(mPropIndex, out styles) && beam.Representation != null)
                {
                    foreach (IfcRepresentationItem rep in beam.Representation.Representations.SelectMany(x => x.Items))
                    {
                        if (rep.mStyledByItem == null && !(rep is IfcCurve))
                            new IfcStyledItem(rep, styles);
                    }
                }

                // Every bar of a merged run points at the one element, and each analytic member
                // that exists is attached to it.
                if (lstZ.Count > 1)
                {
                    foreach(StructElem elem in lstZ)
                    {
                        if(elem.ifcMember!=null)
                            beam.AddMember(elem.ifcMember);
                        elem.ifcElement = beam;
                    }
                }
                else
                {
                    ifcElement = beam;
                    if(ifcMember!=null)
                        beam.AddMember(ifcMember);
                }
                return beam;
            }
            // Area elements: an existing surface member takes the wall-extraction path. Otherwise
            // faces within 30 degrees of horizontal become slabs, and four-node faces within 30
            // degrees of vertical become walls.
            if (mNodeIndicies.Length != 0)
            {
                IfcStructuralSurfaceMember surfaceMember = ifcMember as IfcStructuralSurfaceMember;
                if (surfaceMember != null)
                    return ConvertToWallMembers(host, surfaceMember, allPreviousObjects, entities);
                Brep shape = getBrepFlat2D();
                if (shape == null)
                    return null;
                Struct2DProp p = mStructureModel.mData.mStruct2DProps[mPropIndex];
                if (p == null)
                    return null;
                if (p.mThickness < db.Tolerance)
                    return null;
                Plane pln = new Plane();
                if (shape.Faces[0].TryGetPlane(out pln, host.Database.Tolerance))
                {
                    if (pln.Normal.IsParallelTo(Vector3d.ZAxis, Math.PI / 6.0) != 0)
                    {
                        IfcSlabType slabType = null;
                        if (!allPreviousObjects.mSlabTypes.TryGetValue(p.mId, out slabType))
                        {
                            slabType = new IfcSlabType(db, p.Name, IfcSlabTypeEnum.FLOOR);
                            StructMaterial mat = mStructureModel.mData.mStructMaterials[p.mMatIndex];
                            IfcMaterial matLayer = (mat == null ? null : mat.ToIfcMaterial(db, allPreviousObjects));
                            IfcMaterialLayer layer = (matLayer == null) ? new IfcMaterialLayer(db, p.mThickness, p.Name) : new IfcMaterialLayer(matLayer, p.mThickness, p.Name);
                            slabType.MaterialSelect = new IfcMaterialLayerSet(layer, p.Name);
                            allPreviousObjects.mSlabTypes[p.mId] = slabType;
                        }

                        IfcRepresentationItem.ConvertCurveOptions convertOptions = new IfcRepresentationItem.ConvertCurveOptions(db);
                        // The offset of minus half the thickness centres the slab's thickness on
                        // the surface.
                        IfcSlab slab = new IfcSlab((IfcObjectDefinition)host, slabType, shape, -p.mThickness / 2, true, new List<Plane>(), convertOptions, new List<int>());
                        ifcElement = slab;
                        return slab;
                    }

                    if (pln.Normal.IsPerpendicularTo(Vector3d.ZAxis, Math.PI / 6.0) && mNodeIndicies.Length == 4)
                    {
                        IfcWallType wallType = null;
                        if (!allPreviousObjects.mWallTypes.TryGetValue(p.mId, out wallType))
                        {
                            wallType = new IfcWallType(db, p.Name, IfcWallTypeEnum.STANDARD);
                            StructMaterial mat = mStructureModel.mData.mStructMaterials[p.mMatIndex];
                            IfcMaterial matLayer = (mat == null ? null : mat.ToIfcMaterial(db, allPreviousObjects));
                            IfcMaterialLayer layer = (matLayer == null) ? new IfcMaterialLayer(db, p.mThickness, p.Name) : new IfcMaterialLayer(matLayer, p.mThickness, p.Name);
                            wallType.MaterialSelect = new IfcMaterialLayerSet(layer, p.Name);
                            allPreviousObjects.mWallTypes[p.mId] = wallType;
                        }
                        // The wall axis is the edge whose midpoint is lowest. The length passed is
                        // that of an edge next to it, which for a vertical rectangle is the wall
                        // height.
                        List<Point3d> surfacePoints = mNodeIndicies.ToList().ConvertAll(x => mStructureModel.mData.mStructNodes[x].ModelPoint);
                        Line axis = new Line(surfacePoints[3], surfacePoints[0]);
                        double length = (surfacePoints[1].DistanceTo(surfacePoints[0]));
                        Point3d p0 = axis.PointAt(0.5);
                        for (int i = 0; i < 3; i++)
                        {
                            Line ln = new Line(surfacePoints[i], surfacePoints[i + 1]);
                            Point3d pt = ln.PointAt(0.5);
                            if (pt.Z < p0.Z)
                            {
                                p0 = pt;
                                axis = ln;
                                length = (i == 2 ? surfacePoints[1].DistanceTo(surfacePoints[2]) : surfacePoints[i + 2].DistanceTo(surfacePoints[i + 1]));
                            }
                        }
                        return ifcElement = new IfcWall(host, wallType, axis, length, -p.mThickness / 2, true, new List<Plane>(), new List<int>());
                    }
                }
            }
            return null;
        }

        internal virtual IfcRepresentationItem CreateRepresentationItem(DatabaseIfc db, List<IfcStyleAssignmentSelect> styles)
        {
            return null;
        }
        /// <summary>
        /// Builds the analytic IFC member. Bars connect the two end nodes' IFC connections, with
        /// the releases as boundary conditions and the offsets as eccentricities, a material
        /// profile from the section and the orientation Z as reference. Areas become shell surface
        /// members through ConvertToSurfaceMember. If a physical element already exists the new
        /// member is attached to it.
        /// </summary>
        internal virtual IfcStructuralMember ConvertToIfcMember(IfcStructuralAnalysisModel analysis, StructureAnalysisModel.ConvertToIfcOptions parameters, StructureModel.IFCObejcts allPreviousObjects)
        {
            if (mDummy && parameters.IgnoreDummyElements)
                return null;
            if (analysis == null)
                return null;
            DatabaseIfc db = analysis.Database;
            if (IsCurve())
            {
                // Coincident end nodes are reported and skipped.
                if (mNodeIndicies[0] == mNodeIndicies[1])
                {
                    ggBasic.printMessage(StringTable.Get(10157) + mId.ToString() + StringTable.Get(10171) + ToString());
                    return null;
                }
                StructNode pointStart = mStructureModel.mData.mStructNodes[mNodeIndicies[0]];
                StructNode pointEnd = mStructureModel.mData.mStructNodes[mNodeIndicies[1]];
                if (pointStart == null || pointEnd == null)
                    return null;
                StructPropSec prop = mStructureModel.mData.mROBOTSects[mPropIndex];
                Line axLine = GetAxisLine();
                Plane plOri = OrientationPlane();
                string description = "";
                IfcBoundaryNodeCondition cond1 = null;
                IfcBoundaryNodeCondition cond2 = null;
                // When releases exist both ends are read, so the array must hold two entries.
                if (mRelease != null)
                {
                    cond1 = db.Factory.GetBoundaryNodeCondition(mRelease[0], analysis.Database);
                    cond2 = db.Factory.GetBoundaryNodeCondition(mRelease[1], analysis.Database);
                }
                IfcStructuralCurveMember.ExtremityAttributes extra = new IfcStructuralCurveMember.ExtremityAttributes() { BoundaryCondition = cond1 };
                IfcStructuralCurveMember.ExtremityAttributes extra2 = new IfcStructuralCurveMember.ExtremityAttributes() { BoundaryCondition = cond2 };
                // Eccentricities come straight from the offset vectors, whatever mOffsetIsGlobal
                // says, and both entries must exist.
                if(mOffsets!=null)
                {
                    Vector3d v2 = mOffsets[0];
                    extra.Eccentricity = new Tuple<double,double,double> (v2.X, v2.Y,v2.Z);
                    v2 = mOffsets[1];
                    extra2.Eccentricity = new Tuple<double, double, double>(v2.X, v2.Y, v2.Z);
                }
                IfcMaterial material = null;
                if (materialIndex > 0)
                {
                    StructMaterial mat = mStructureModel.mData.mStructMaterials[materialIndex];
                    if (mat != null)
                        material = mat.ToIfcMaterial(db, allPreviousObjects);
                }
                IfcMaterialProfileSet matProSet = null;
                if (prop != null)
                    matProSet = prop.getMaterialProfileSet(db, mStructureModel, material, allPreviousObjects);
                IfcMaterialProfile matPro = null;
                // The first profile of the set is used; without a set the section is asked for a
                // single profile.
                if (matProSet != null)
                    matPro = matProSet.mMaterialProfiles[0];
                else if (prop != null)
                    matPro = prop.getMaterialProfile(db, mStructureModel, material, allPreviousObjects);

                // An invalid orientation plane falls back to world Z as the reference direction.
                Vector3d vOriRef = plOri.IsValid ? plOri.ZAxis : Vector3d.ZAxis;
                IfcStructuralCurveMember icm = new IfcStructuralCurveMember(analysis, pointStart.IfcConnection, extra, pointEnd.IfcConnection, extra2, matPro, vOriRef, mId);
                ifcMember = icm;
                icm.PredefinedType = getCurveMemberType(ref description);
                if (!string.IsNullOrEmpty(description))
                    icm.ObjectType = description;
                if (ifcElement != null)
                    ifcElement.AddMember(ifcMember);
                setIfcAnalytic();
                return icm;
            }
            // Indices of 0 or less are left out, so a collapsed position stored as 0 does not add
            // a vertex.
            List<IfcVertexPoint> vertices = mNodeIndicies.Where(x => x > 0).Select(x => mStructureModel.mData.mStructNodes[x].IfcConnection.Vertex).ToList();
            return ConvertToSurfaceMember(analysis, vertices, allPreviousObjects);
        }

        /// <summary>
        /// Shell member from the given vertices. Load-type properties yield none. The material
        /// comes from the element, then the property's index, then the property's material name.
        /// Thickness falls back from the element to the property depth and then the property
        /// thickness, each when the previous value is below 1e-6.
        /// </summary>
        internal IfcStructuralSurfaceMember ConvertToSurfaceMember(IfcStructuralAnalysisModel im, List<IfcVertexPoint> vertices, StructureModel.IFCObejcts allPreviousObjects)
        {
            List<int> indices = new List<int>();
            StructMaterial matStruct = null;
            if (materialIndex > 0)
                matStruct = mStructureModel.mData.mStructMaterials[materialIndex];

            double thickness = areaThickness;
            double tolerance = 1.0e-6;
            IfcFace shape = new IfcFace(vertices, indices);
            Struct2DProp prop = mStructureModel.mData.mStruct2DProps[mPropIndex];
            if (prop != null)
            {
                if (prop.mntype == Struct2DProp.PROP2DTYPE.LOAD)
                    return null;
                if (matStruct == null && prop.mMatIndex > 0)
                    matStruct = mStructureModel.mData.mStructMaterials[prop.mMatIndex];
                // A property that names its material only (as the Grasshopper thickness property does) finds it by name.
                if (matStruct == null)
                    matStruct = mStructureModel.mData.mStructMaterials.getByName(prop.mMaterialName);
                if (thickness < tolerance)
                    thickness = prop.mDepth;
                if(thickness<tolerance)
                    thickness = prop.mThickness;
            }
            IfcMaterial material = null;
            if (matStruct != null)
                material = matStruct.ToIfcMaterial(im.Database, allPreviousObjects); 
            IfcStructuralSurfaceMember icm = new IfcStructuralSurfaceMember(im, shape, IfcStructuralSurfaceMemberTypeEnum.SHELL, thickness, material, mId, indices) { Guid = Guid };
            ifcMember = icm;
            setIfcAnalytic();
            return icm;
        }
        /// <summary>
        /// Splits an analytic surface member into physical parts. Faces within 5 degrees of
        /// horizontal are grouped per property into a storey's face set. Faces within 5 degrees of
        /// vertical with one four-sided bound become walls attached to the member. The result is
        /// null in every case; the walls and grouped faces are its output. Load properties and
        /// thicknesses below the tolerance are skipped.
        /// </summary>
        internal IfcBuiltElement ConvertToWallMembers(IfcProduct host, IfcStructuralSurfaceMember sur, StructureModel.IFCObejcts allPreviousObjects, List<IfcStructuralSurfaceMember.StructSurfaceEntities> entities)
        {
            if (mPropIndex < 1)
                return null;
            Struct2DProp prop = mStructureModel.mData.mStruct2DProps[mPropIndex];
            Struct2dPropLoad loadProp = prop as Struct2dPropLoad;
            double tol = host.Database.Tolerance;
            if (loadProp != null || prop != null && prop.mThickness < tol)
                return null;
            
            bool isSlab = false, isWall = false;

            List<IfcFace> faces = sur.Representation.Extract<IfcFace>();
            if (faces.Count == 0)
                return null;
            Curve crv = faces[0].Bound.Bound.GetCurve(tol);
            Plane pl = Plane.Unset;
            if (!crv.TryGetPlane(out pl, 0.001 * host.Database.ScaleSI))
                return null;

            isSlab = pl.Normal.IsParallelTo(Vector3d.ZAxis, Math.PI / 180 * 5) != 0;
            isWall = pl.Normal.IsPerpendicularTo(Vector3d.ZAxis, Math.PI / 180 * 5);
            double zPos = pl.Origin.Z;
            if (isSlab)
            {
                foreach (IfcFace face in faces)
                {
                    IfcStructuralSurfaceMember.StructSurfaceEntities entt = entities[0];
                    for (int i = 1; i < entities.Count; i++)
                    {
                        // Entities are walked in order and the last one whose elevation is not
                        // more than one unit above the face is kept. With elevations 0, 3 and 6
                        // and a face at 3.2 the storey at 3 is chosen.
                        if (entities[i].Storey.Elevation > (zPos + 1))
                            break;
                        entt = entities[i];
                    }
                    if (!entt.m_2DIfcs.ContainsKey(mPropIndex))
                        entt.m_2DIfcs.Add(mPropIndex, new IfcConnectedFaceSet(new List<IfcFace>() { face }));
                    else
                        entt.m_2DIfcs[mPropIndex].CfsFaces.Add(face);
                }
                return null;
            }
            if (isWall)
            {
                foreach (IfcFace face in faces)
                {
                    SET<IfcFaceBound> bounds = face.Bounds;
                    if (bounds.Count != 1)
                        continue;
                    Polyline poly = bounds.First().Bound.Polyline(tol);
                    // Five points means a closed four-sided bound.
                    if (poly.Count != 5)
                        continue;
                    // Picks the bottom edge and the height. For the bound (0,0,3), (4,0,3),
                    // (4,0,0), (0,0,0) the third point is lower than the first, so h is 3 and the
                    // edge runs from (4,0,0) to (0,0,0).
                    Point3d p0 = poly[0];
                    Point3d p1 = poly[1];
                    Point3d p2 = poly[2];
                    double h = p2.Z - p0.Z;
                    if (p2.Z < p0.Z)
                    {
                        h = p0.Z - p2.Z;
                        if (p1.Z < poly[3].Z)
                        {
                            p0 = p1;
                            p1 = p2;
                        }
                        else
                        {
                            p0 = p2;
                            p1 = poly[3];
                        }
                    }
                    else if (poly[3].Z < p1.Z)
                    {
                        h = p1.Z - poly[3].Z;
                        p1 = p0;
                        p0 = poly[3];
                    }

                    IfcWallType wallType = null;
                    if (!allPreviousObjects.mWallTypes.TryGetValue(prop.mId, out wallType))
                    {
                        IfcMaterialLayer layer = prop.getMaterialLayer(host.Database, allPreviousObjects);
                        if (layer == null)
                            return null;
                        wallType = new IfcWallType(prop.Name, new IfcMaterialLayerSet(layer, ""), IfcWallTypeEnum.STANDARD);
                        allPreviousObjects.mWallTypes[prop.mId] = wallType;
                    }
                    IfcWall wall = new IfcWall(host, wallType, new Line(p0, p1), h, -prop.mThickness / 2, true, (List<Plane>)null, new List<int>());
                    wall.AddMember(sur);
                }
            }
            return null;
        }

        /// <summary>
        /// Settings applied to new bars through setAtts: per-end releases and offsets (zero by
        /// default), a global-offset flag that starts true, a lowest node id that starts at 1, and
        /// a coincidence tolerance. The copy constructor shares the release objects with the source
        /// instead of copying them.
        /// </summary>
        public class StructCurveElemAtts : StructObj.StructAtts
        {
            public RobotBar.BARTYPE mBarType;
            public bool mShearForDeformation;
            internal double coincidenceTol;
            public bool GlobalOffset { get { return globalOffset; } set { globalOffset = value; } }
            internal StructElementRelease releaseA = new StructElementRelease();
            internal StructElementRelease releaseB = new StructElementRelease();
            internal Vector3d offsetA = Vector3d.Zero;
            internal Vector3d offsetB = Vector3d.Zero;
            private bool globalOffset = true;
            public int mLowNodeID = 1;

            public StructCurveElemAtts(StructCurveElemAtts atts) : base(atts)
            {
                releaseA = atts.releaseA;
                releaseB = atts.releaseB;
                offsetA = atts.offsetA;
                offsetB = atts.offsetB;
                GlobalOffset = atts.GlobalOffset;
                mLowNodeID = atts.mLowNodeID;
                coincidenceTol = atts.coincidenceTol;
                mBarType = atts.mBarType;
                mShearForDeformation = atts.mShearForDeformation;
            }
            public StructCurveElemAtts()
            {
            }

            public StructCurveElemAtts(int lowID, string name, Color col, bool dummy, int lowNodeID, StructElementRelease rA, StructElementRelease rB, Vector3d offA, Vector3d offB, double coincTol) 
                : base(lowID, name, 0, col, dummy)
            {
                mLowNodeID = lowNodeID;
                releaseA = rA;
                releaseB = rB;
                offsetA = offA;
                offsetB = offB;
                coincidenceTol = coincTol;
            }
        }

        public class StructFiniteElemAtts : StructObj.StructAtts
        {
            internal StructElementRelease[] releases;
            internal Vector3d[] offsets;
            public double mCoincTol;
            public double mAngle;
            internal bool quadraticElements;
            public int mLowNodeID = 1;
            public StructFiniteElemAtts()
            {

            }
            public StructFiniteElemAtts(int lowID, string name, int group, Color col, bool dummy, int lowNodeID, StructElementRelease[] releases, Vector3d[] offsets, double coincTol, double angle = 0)
                : base (lowID, name, group, col, dummy)
            {
                mLowNodeID = lowNodeID;
                this.releases = releases;
                this.offsets = offsets;
                mCoincTol = coincTol;
                mAngle = angle;
            }
            public StructFiniteElemAtts(int lowID, string name, int group, Color col, bool dummy, int lowNodeID, StructElementRelease[] releases, Vector3d[]offsets, double coincTol, double angle, bool quadraticElems)
                : base(lowID, name, group, col, dummy)
            {
                mLowNodeID = lowNodeID;
                this.releases = releases;
                this.offsets = offsets;
                mCoincTol = coincTol;
                mAngle = angle;
                quadraticElements = quadraticElems;
            }
            /// <summary>
            /// Applies the settings to one element. Offsets are resized to nodeCount and padded
            /// with zeros, so two offsets on a four-node element give [o0, o1, 0, 0]. The release
            /// array is shared by reference, and colour and name are always overwritten.
            /// </summary>
            internal void ApplyToElement(StructElem elem)
            {
                if (offsets != null)
                {
                    elem.mOffsets = new Vector3d[elem.nodeCount];
                    for (int i = 0; i < elem.nodeCount; i++)
                        elem.mOffsets[i] = (i < offsets.Length ? offsets[i] : Vector3d.Zero);
                }
                if (releases != null)
                    elem.mRelease = releases;
                elem.mColour = mColor;
                elem.mName = Name;
            }
        }

        /// <summary>
        /// Miter made by GetEndMiter: the plane through the shared corner and the cut angle in
        /// radians.
        /// </summary>
        internal class MiterCut
        {
            internal Plane CutPlane;
            internal double CutAngle;
            internal MiterCut(Plane plane, double angle)
            {
                CutPlane = plane;
                CutAngle = angle;
            }
        }

        /// <summary>
        /// Maps a text axis name to AXIS by case-insensitive comparison with six table strings;
        /// text that matches none leaves NA. ToString maps back, with a separate string for NA.
        /// </summary>
        internal class OrientationAxis
        {
            internal AXIS mAxis = AXIS.NA;
            internal OrientationAxis(string str)
            {
                if (string.Compare(StringTable.Get(21878), str, true) == 0)
                    mAxis = AXIS.X;
                if (string.Compare(StringTable.Get(21766), str, true) == 0)
                    mAxis = AXIS.Y;
                if (string.Compare(StringTable.Get(21768), str, true) == 0)
                    mAxis = AXIS.Z;
                if (string.Compare(StringTable.Get(21770), str, true) == 0)
                    mAxis = AXIS.NEGX;
                if (string.Compare(StringTable.Get(21773), str, true) == 0)
                    mAxis = AXIS.NEGY;
                if (string.Compare(StringTable.Get(21776), str, true) == 0)
                    mAxis = AXIS.NEGZ;
            }

            public override string ToString()
            {
                if (mAxis == AXIS.X)
                    return StringTable.Get(21783);
                if (mAxis == AXIS.Y)
                    return StringTable.Get(21785);
                if (mAxis == AXIS.Z)
                    return StringTable.Get(21787);
                if (mAxis == AXIS.NEGX)
                    return StringTable.Get(21791);
                if (mAxis == AXIS.NEGY)
                    return StringTable.Get(21794);
                if (mAxis == AXIS.NEGZ)
                    return StringTable.Get(21797);
                return StringTable.Get(21800);
            }

            public enum AXIS
            {
                X,
                Y,
                Z,
                NEGX,
                NEGY,
                NEGZ,
                NA
            }
        }

        /// <summary>
        /// Holder for a label with token and note lists; only the label is set by the constructor.
        /// </summary>
        internal class ElementRecord
        {
            internal string Label;
            internal List<string> Tokens;
            internal List<string> Notes;
            internal ElementRecord(string label)
            {
                Label = label;
            }
        }

        /// <summary>
        /// Indexed pair of sample lists, both starting empty.
        /// </summary>
        internal class SampleSet
        {
            internal int Index;
            internal List<double> Xs = new List<double>();
            internal List<double> Ys = new List<double>();
            internal SampleSet(int index)
            {
                Index = index;
            }
        }

        /// <summary>
        /// Only CURVE, AREA and VOLUME have Is… checks in this class, so a MASS element fails all
        /// three and takes none of those branches.
        /// </summary>
        public enum ELEMTYPE
        {
            CURVE = 0,
            AREA,
            VOLUME,
            MASS
        }

        protected enum POS
        {
            CENT,
            ABOV,
            BELO
        }

        /// <summary>
        /// Scope of one getMergeableElements call: Full adds this bar and searches both ends,
        /// Single searches only the end node, None searches only the start node.
        /// </summary>
        internal enum ChainScope
        {
            None = 0,
            Single,
            Full
        }
    }
}
