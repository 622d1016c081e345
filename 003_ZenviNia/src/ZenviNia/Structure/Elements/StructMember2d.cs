using System;
using System.Linq;
using System.Collections.Generic;
using Rhino.Geometry;
using System.Drawing;

namespace ZenviNia.Structure.Elements
{
    public class StructMember2d : StructMember
    {
        internal ANALYSISTYPE AnalysisType;
        internal Topology2dMember Topology;
        internal double OffsetZ;
        internal bool OffsetAutoInternal = true;

        /// <summary>
        /// A list of nodes that also keeps a comma-joined text of their IDs, used as its string
        /// form.
        /// </summary>
        public class NodeList : List<StructNode>
        {
            internal string IdText = "";
            public NodeList(IEnumerable<StructNode> list)
            {
                AddRange(list);
                // IdText is built once here from the IDs in the given order, so items added or
                // removed later are not reflected in ToString.
                IdText = string.Join(",", list.Select(a => a.ID));
            }

            public override string ToString()
            {
                return IdText;
            }
        }
       
        /// <summary>
        /// Stores a 2d member's outline and openings as node IDs rather than node objects, so it
        /// survives node objects being replaced as long as IDs stay stable.
        /// </summary>
        public class Topology2dMember
        {
            private List<int> mPerimeter = new List<int>();
            private List<List<int>> mVoids = new List<List<int>>();
            private List<List<int>> mLineOpenings = new List<List<int>>();
            private List<int> mPointOpenings = new List<int>();

            public Topology2dMember(List<StructNode> perimeter, List<NodeList> voids, List<NodeList> lines, List<StructNode> points)
            {
                // The perimeter is required; a null list throws here, while voids, line openings
                // and point openings may each be null and are then left empty.
                mPerimeter = perimeter.ConvertAll(a => a.ID);
                if (voids != null) foreach (List<StructNode> v in voids) mVoids.Add(v.ConvertAll(a => a.ID));
                if (lines != null) foreach (List<StructNode> v in lines) mLineOpenings.Add(v.ConvertAll(a => a.ID));
                if (points != null) mPointOpenings = points.ConvertAll(a => a.ID);

            }
            public override string ToString()
            {
                // Format: perimeter IDs, then each void wrapped as ";ids;", each line opening as
                // "//ids;", and all point openings once as "##ids;". For perimeter 1,2,3 and one
                // void 4,5 this gives "1,2,3;4,5;".
                string rvalue = string.Join(",", mPerimeter);
                foreach (List<int> arr in mVoids)
                    rvalue += ";" + string.Join(",", arr) + ";";
                foreach (List<int> arr in mLineOpenings)
                    rvalue += "//" + string.Join(",", arr) + ";";
                // The point-opening block is only written when there is at least one point
                // opening, so an empty set leaves no "##" marker.
                if (mPointOpenings.Count > 0)
                    rvalue += "##" + string.Join(",", mPointOpenings) + ";";
                return rvalue;
            }
            /// <summary>
            /// Joins the outer loops of the brep into one curve and returns the first result; a
            /// brep with no outer loop gives an empty join and the index throws.
            /// </summary>
            public static Curve GetPerimeterCurve(Brep brep)
            {
                List<Curve> crvs = new List<Curve>();
                foreach (BrepLoop loop in brep.Loops)
                    if (loop.LoopType == BrepLoopType.Outer)
                        crvs.Add(loop.To3dCurve());
                return Curve.JoinCurves(crvs)[0];
            }
            /// <summary>
            /// Inner loops are joined before returning, so touching holes can merge into one curve
            /// and the count may be lower than the number of inner loops.
            /// </summary>
            public static List<Curve> GetVoidCurves(Brep brep)
            {
                List<Curve> crvs = new List<Curve>();
                foreach (BrepLoop loop in brep.Loops)
                    if (loop.LoopType == BrepLoopType.Inner)
                        crvs.Add(loop.To3dCurve());
                return Curve.JoinCurves(crvs).ToList<Curve>();
            }
        }

        /// <summary>
        /// Copies default attributes onto this member. The name is only replaced when the
        /// attributes carry a non-empty one, so an existing name is kept otherwise.
        /// </summary>
        internal void ApplyAtts(StructMember2dAtts a)
        {
            if (!string.IsNullOrEmpty(a.Name))
                Name = a.Name;
            OffsetZ = a.mOffZ;
            AnalysisType = a.mAnalysisType2d;
            OffsetAutoInternal = a.mOffAutoInternal;
            mFireCloneCover = a.mFireParams.mCloneCover;
            mFireCloneCross = a.mFireParams.mCloneCross;
            mMeshCloneSize = a.mMeshParams.mCloneSize;
            mMeshSet = a.mMeshParams.mSet;
            mTimeExposure = a.mTimeExposureParams.mExposure;
            // Both the exposure value and the whole parameter object are taken, so the member
            // shares that parameter object with the attributes.
            mTimeExposureParams = a.mTimeExposureParams;
            mRSAMember = StructMember.convert(a.mType);
            Group = a.mGroup;
            Colour = a.mColour;
            Dummy = a.mDummy;
        }
        public StructMember2d() { }
        /// <summary>
        /// The group is stored in mMemberGroup here, while ApplyAtts writes Group instead.
        /// </summary>
        internal StructMember2d(int lowID, int group, Topology2dMember topology) : base(lowID)
        {
            mMemberGroup = group;
            Topology = topology;
        }
        /// <summary>
        /// Class holdig default properties for a 2d member.  Used when constructing a 2d member.  Changing these value will not change properties in an StructModel
        /// </summary>
        public class StructMember2dAtts : StructObj.StructAtts
        {
            /// <summary>
            /// Type of 2d member either SLAB, WALL, GENERIC_2D or VOID_CUTTER_2D.  Default GENERIC_2D
            /// </summary>
            public ELEM2DTYPE mType = ELEM2DTYPE.GENERIC_2D;
            /// <summary>
            /// Default is true.  When true offset will be automatically update when making internal copy for analysis (not affecting Grasshopper geometry).  When false offset is not updated and also ignored when exposed to ETABS.
            /// </summary>
            public bool mOffAutoInternal = true;
            /// <summary>
            /// Vertical offset applied from plane of element to centreline when creating internal copy for analysis.  When making internal cop intersecting 2d element against Beams, beams will have their local coordinate z translated relative to this offset.
            /// </summary>
            public double mOffZ = 0;
            /// <summary>
            /// Mesh parameters for a 2d member.
            /// </summary>
            public StructMember.MemberMeshParams mMeshParams = new StructMember.MemberMeshParams();
            /// <summary>
            /// Fire parameters for a 2d member.
            /// </summary>
            public StructMember.MemberFireParams mFireParams = new StructMember.MemberFireParams();
            /// <summary>
            /// Time exposure parameters for a 2d member.
            /// </summary>
            public StructMember.MemberTimeExposureParams mTimeExposureParams = new StructMember.MemberTimeExposureParams();
            public ANALYSISTYPE mAnalysisType2d = ANALYSISTYPE.LINEAR;
            /// <summary>
            /// Default constructor
            /// </summary>
            public StructMember2dAtts() { }
            /// <summary>
            /// Constructor duplicate properties from another
            /// </summary>
            public StructMember2dAtts(StructMember2d.StructMember2dAtts atts) : base(atts.mLowID, "", atts.mGroup, atts.mColour, atts.mDummy)
            {
                mType = atts.mType;
                mOffAutoInternal = atts.mOffAutoInternal;
                mOffZ = atts.mOffZ;
                mAnalysisType2d = atts.mAnalysisType2d;
                // Mesh, fire and time-exposure parameters are assigned by reference, so the
                // duplicate shares these objects with the source and changes to one show in the
                // other.
                mMeshParams = atts.mMeshParams;
                mFireParams = atts.mFireParams;
                mTimeExposureParams = atts.mTimeExposureParams;
            }
            /// <summary>
            /// Class holdig default properties for a 2d member.  Used when constructing a 2d member.  Changing these value will not change properties in an StructModel
            /// </summary>
            /// <param name="lowID">Suggested integer ID.  Not guaranteed to be used when elements are stored in a StructureAnalysisModel</param>
            /// <param name="name">Default name given to 2d Member.  Names will not be used when elements are stored in a StructureAnalysisModel</param>
            /// <param name="group">Default group given make 2d member.  Groups will not be used when elements are stored in a StructureAnalysisModel</param>
            /// <param name="col">Default colour used when displaying the 2d member 2d member.  Colours will not be used when elements are stored in a StructureAnalysisModel</param>
            /// <param name="dummy">Default dummy status given to 2d member.  Unused in Grasshopper</param>
            /// <param name="offset">Default offset used in 2d member constructor</param>
            /// <param name="autoInternalOffset">Methodolofy used in creation of Internal Copy for analysis</param>
            public StructMember2dAtts(int lowID, string name, int group, Color col, bool dummy, double offset, bool autoInternalOffset, ELEM2DTYPE memberType, ANALYSISTYPE analysisType, StructMember.MemberMeshParams meshParams, StructMember.MemberFireParams fireParams, StructMember.MemberTimeExposureParams timeParams) : base(lowID, name, group, col, dummy)
            {
                mType = memberType;
                mOffAutoInternal = autoInternalOffset;
                mOffZ = offset;
                mAnalysisType2d = analysisType;
                mMeshParams = meshParams;
                mFireParams = fireParams;
                mTimeExposureParams = timeParams;
            }
        }
        public enum ANALYSISTYPE { LINEAR, PARABOLIC, RIGID };
        public enum ELEM2DTYPE { SLAB, WALL, GENERIC_2D, VOID_CUTTER_2D };
    }
    /// <summary>
    /// Releases on reaction edge of StructMember2d's Reaction Edges
    /// </summary>
    public class StructMemberEnd : StructObj
    {
        internal Restraint RestraintKind = Restraint.Pinned;
        internal Release FirstRelease = Release.None;
        internal Release SecondRelease = Release.None;
        public enum Release { None, x, y, z, xy, yz, zx, All };
        public enum Restraint { Pinned, Fixed, Free, FullRotational, PartialRotational, TopFlangeLateral };
        public StructMemberEnd() { }
        internal StructMemberEnd(int lowID, string name, Restraint restraint, Release relx, Release rely) : base(lowID, name)
        {
            RestraintKind = restraint;
            FirstRelease = relx;
            SecondRelease = rely;
        }
        /// <summary>
        /// Three restraints get short codes; every other value falls back to its enum name, e.g.
        /// Pinned gives "Pinned".
        /// </summary>
        private static string toString(Restraint rel)
        {
            switch (rel)
            {
                case Restraint.FullRotational:
                    return "FR";
                case Restraint.PartialRotational:
                    return "PR";
                case Restraint.TopFlangeLateral:
                    return "TFL";
            }
            return rel.ToString();
        }
        /// <summary>
        /// Maps a release to a hinge label. All returns its enum name "All" because it has no case.
        /// </summary>
        private static string toString(Release rel)
        {
            switch (rel)
            {
                case Release.None:
                    return "Rigid";
                case Release.x:
                    return "Hinged12";
                case Release.y:
                    return "Hinged22";
                case Release.z:
                    return "Hinged32";
                case Release.xy:
                    return "Hinged1";
                case Release.yz:
                    return "Hinged3";
                case Release.zx:
                    return "Hinged2";
            }
            return rel.ToString();
        }
    }
    /// <summary>
    /// Class to handle releases at the edge of StructMember2d objects and how they behave
    /// </summary>
    public class StructElementRelease
    {
        /// <summary>
        /// True if release in x direction, false if fixed in x direction
        /// </summary>
        public bool x;
        /// <summary>
        /// True if release in y direction, false if fixed in y direction
        /// </summary>
        public bool y;
        /// <summary>
        /// True if release in z direction, false if fixed in z direction
        /// </summary>
        public bool z;
        /// <summary>
        /// True if release in xx direction, false if fixed in xx direction
        /// </summary>
        public bool xx;
        /// <summary>
        /// True if release in yy direction, false if fixed in yy direction
        /// </summary>
        public bool yy;
        /// <summary>
        /// True if release in zz direction, false if fixed in zz direction
        /// </summary>
        public bool zz;
        /// <summary>
        /// If not released x in x direction, set to number to produce a linear spring instead of hinge
        /// </summary>
        public double Sx = double.NaN;
        /// <summary>
        /// If not released x in y direction, set to number to produce a linear spring instead of hinge
        /// </summary>
        public double Sy = double.NaN;
        /// <summary>
        /// If not released x in z direction, set to number to produce a linear spring instead of hinge
        /// </summary>
        public double Sz = double.NaN;
        /// <summary>
        /// If not released x in xx direction, set to number to produce a linear spring instead of hinge
        /// </summary>
        public double Sxx = double.NaN;
        /// <summary>
        /// If not released x in yy direction, set to number to produce a linear spring instead of hinge
        /// </summary>
        public double Syy = double.NaN;
        /// <summary>
        /// If not released x in zz direction, set to number to produce a linear spring instead of hinge
        /// </summary>
        public double Szz = double.NaN;
        /// <summary>
        /// Default constructor
        /// </summary>
        public StructElementRelease()
        { }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="x">True if release in x direction, false if fixed</param>
        /// <param name="y">True if release in y direction, false if fixed</param>
        /// <param name="z">True if release in z direction, false if fixed</param>
        /// <param name="xx">True if release in xx direction, false if fixed</param>
        /// <param name="yy">True if release in yy direction, false if fixed</param>
        /// <param name="zz">True if release in zzdirection, false if fixed</param>
        public StructElementRelease(bool x, bool y, bool z, bool xx, bool yy, bool zz)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.xx = xx;
            this.yy = yy;
            this.zz = zz;
        }
        /// <summary>
        /// Create a deep copy
        /// </summary>
        public StructElementRelease Duplicate()
        {
            // Spring stiffnesses are not constructor arguments, so they must be copied in the
            // initializer or the copy would revert to NaN.
            return new StructElementRelease(x, y, z, xx, yy, zz) { Sx = Sx, Sy = Sy, Sz = Sz, Sxx = Sxx, Syy = Syy, Szz = Szz };
        }
        /// <summary>
        /// returns the string representation of the relase defubition xxxxxx for baked naming convention
        /// </summary>
        public override string ToString()
        {
            // Six letters in order x, y, z, xx, yy, zz, R for released and F for fixed; x and zz
            // released gives "RFFFFR".
            return (x ? "R" : "F") + (y ? "R" : "F") + (z ? "R" : "F") + (xx ? "R" : "F") + (yy ? "R" : "F") + (zz ? "R" : "F");
        }
        /// <summary>
        /// Gets stiffness if any degree of freedom is not struck
        /// </summary>
        /// <returns>array of 6 doubles for degress of freedom in turn.  Zero where no spring stiffness is set</returns>
        public double[] getStiffness()
        {
            // An unset stiffness is NaN and is reported as 0, so a spring set explicitly to 0
            // cannot be told apart from no spring.
            double[] rvalue = new double[6];
            if (!double.IsNaN(Sx))
                { rvalue[0] = Sx; }
            if (!double.IsNaN(Sy))
                { rvalue[1] = Sy; }
            if (!double.IsNaN(Sz))
                { rvalue[2] = Sz; }
            if (!double.IsNaN(Sxx))
                { rvalue[3] = Sxx; }
            if (!double.IsNaN(Syy))
                { rvalue[4] = Syy; }
            if (!double.IsNaN(Szz))
                { rvalue[5] = Szz; }
            return rvalue;
        }
    }
}
