using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using Rhino;
using Rhino.DocObjects;

namespace ZenviNia.Structure
{
    public interface IStructObj
    {
        int ID { get; }
        string Name { get; }
        Guid Guid { get; }
    }
    public interface IStructNode : IStructObj
    {
        Rhino.Geometry.Point3d Point { get; set; }
    }
    public interface IStructLine : IStructObj
    {
        Rhino.Geometry.Curve CentLine { get; }
    }
    /// <summary>A point of the model.</summary>
    public interface IPoint : IStructObj
    {
        Rhino.Geometry.Point3d Point { get; }
    }
    public interface IStructAxis : IStructObj
    {
        Rhino.Geometry.Plane Plane { get; }
        Rhino.Geometry.Plane Axis { get; }
    }
    /// <summary>Kind of Robot project; the numbers are Robot's project type numbers.</summary>
    public enum ProjectType { Undefined = 0, FRAME_2D = 1, TRUSS_2D = 2, GRILLAGE = 3, TRUSS_3D = 4, FRAME_3D = 5, PLATE = 6, SHELL = 7, VOLUMETRIC = 8, BUILDING = 19 }
    /// <summary>Local axis choice for the orientation of elements.</summary>
    public enum AXIS { X, Y, Z, NEGX, NEGY, NEGZ, NA }
    public enum CARTAXIS { X, Y, Z }
    public enum DIRECTION { X, Y, Z }
    public enum STRUCTAXISTYPE { CART, CYL }

    /// <summary>
    /// Root of the model's objects: identity (number, name, Guid), state, colour, text-record
    /// helpers and the back-reference to the owning model.
    /// </summary>
    [Serializable]
    public class StructObj : IStructObj
    {
        public enum STATUS { ACTIVE, INACTIVE, EXTERNAL, E, Existing = EXTERNAL }
        internal static string IFCTYPE = "IFCTYPE";
        internal static string NODE = "NODE", TO_NODE = "NODE", NAME_NODES = "N", TO_STAGE = "STAGE", TO_STAGEPROPERTY = "STAGE_PROP", TO_MATERIAL_ISO = "MAT_ELAS_ISO";
        internal static string[] _IDENT = { "RSA", "GSA" };
        internal const int RSA_ID = 0;
        internal static string _queryIndex = ":";
        internal static NumberFormatInfo ni => ggBasic.ni;

        internal int mID;
        /// <summary>Robot's number of the object, given by the bake; until then its own number.</summary>
        internal int mNumber;
        internal string mName = "";
        internal Color mColor = Color.Empty;
        internal bool crp;
        internal string cro = "", crn = "";
        internal string tagger { get => mName; set => mName = value; }
        internal STATUS mStatus = STATUS.ACTIVE;
        internal StructureAnalysisModel ModelContext;
        public Guid Guid { get; set; } = Guid.Empty;

        public int ID { get => mID; set => mID = value; }
        public int Index { get => mID; set => mID = value; }
        public int Number { get => mNumber != 0 ? mNumber : mID; set => mNumber = value; }
        public int Id { get => mID; set => mID = value; }
        internal int mId { get => mID; set => mID = value; }
        internal int mIndex { get => mID; set => mID = value; }
        public string Name { get => mName; set => mName = value; }
        internal string mTitle { get => mName; set => mName = value; }
        public STATUS Status { get => mStatus; set => mStatus = value; }

        public StructObj() { }
        public StructObj(int id) { mID = id; }
        public StructObj(int id, string name) { mID = id; mName = name ?? ""; }
        public StructObj(IStructObj dup)
        {
            if (dup == null)
                return;
            mID = dup.ID; mName = dup.Name; Guid = dup.Guid;
            if (dup is StructObj o)
            {
                mColor = o.mColor; crp = o.crp; cro = o.cro; mStatus = o.mStatus; ModelContext = o.ModelContext;
            }
        }

        internal bool crx() => mStatus == STATUS.ACTIVE;
        public virtual string genName() => string.IsNullOrEmpty(mName) ? genNamePref() + mID.ToString() : mName;
        public virtual string genNamePref() => GetType().Name;
        protected virtual void initFromFields(List<string> fields) { }
        public override string ToString() => mID.ToString() + "\t" + mName;

        /// <summary>Splits a tab-separated record into its fields; null for an empty record.</summary>
        internal static List<string> getFields(string str)
        {
            if (string.IsNullOrEmpty(str))
                return null;
            return str.Split('\t').Select(x => x.Trim()).ToList();
        }
        internal void addCommonUserString(ObjectAttributes oa)
        {
            oa.Name = genName();
            oa.SetUserString(StructureAnalysisModel.ElementKey, ToString());
        }
        /// <summary>Removes the drawing object of this item, if any.</summary>
        public virtual bool deleteObj(RhinoDoc doc)
        {
            if (doc == null || Guid == Guid.Empty)
                return false;
            bool ret = doc.Objects.Delete(Guid, true);
            Guid = Guid.Empty;
            return ret;
        }

        /// <summary>Record keyword helpers.</summary>
        internal static class ed
        {
            internal const string _Cable = "CABLE", _Link = "LINK";
            internal static string toDecimalIfPossible(string s)
            {
                int start = 0;
                return toDecimalIfPossible(s, ref start);
            }
            /// <summary>Returns the keyword of a field such as "NODE.2" and puts its version in start.</summary>
            internal static string toDecimalIfPossible(string s, ref int start)
            {
                if (s == null)
                    return "";
                s = s.Trim();
                int dot = s.IndexOf('.');
                if (dot < 0)
                    return s;
                if (int.TryParse(s.Substring(dot + 1), out int v))
                    start = v;
                return s.Substring(0, dot);
            }
        }

        /// <summary>Common attributes of the element kinds (low id, name, group, colour, dummy flag).</summary>
        public class StructAtts
        {
            internal int mLowID;
            internal string mName = "";
            internal int mGroup;
            internal Color mColour = Color.Empty;
            internal bool mDummy;
            internal Guid mGlobalID = Guid.Empty;
            internal Color mColor { get => mColour; set => mColour = value; }
            public string Name { get => mName; set => mName = value; }
            public StructAtts() { }
            public StructAtts(StructAtts atts)
            {
                if (atts == null)
                    return;
                mLowID = atts.mLowID; mName = atts.mName; mGroup = atts.mGroup; mColour = atts.mColour; mDummy = atts.mDummy;
            }
            public StructAtts(int lowID, string name, int group, Color colour, bool dummy)
            {
                mLowID = lowID; mName = name; mGroup = group; mColour = colour; mDummy = dummy;
            }
        }
    }

    /// <summary>Geometry item (node) that can be merged with coincident items.</summary>
    public class StructMergeableGeometry : StructObj
    {
        public StructMergeableGeometry() { }
        public StructMergeableGeometry(int id) : base(id) { }
        public StructMergeableGeometry(IStructObj dup) : base(dup) { }
        /// <summary>removeHigher also removes the items built on this one; the base has none.</summary>
        public virtual bool deleteObj(RhinoDoc doc, bool removeHigher) => deleteObj(doc);
        /// <summary>The IFC point connection made for the node.</summary>
        internal ZenviNia.Ifc.IfcStructuralPointConnection vertex => (this as StructNode)?.IfcConnection;
    }

    public class StructConstraint : StructObj
    {
        /// <summary>Master node and the restrained directions.</summary>
        internal int cdf;
        internal StructNodeRestraint cdg;
        public StructConstraint() { }
        public StructConstraint(int id, string name) : base(id, name) { }
    }
}
