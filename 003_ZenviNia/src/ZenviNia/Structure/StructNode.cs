/*
 * Represents a structural node whose position is kept in model units and mirrored as a point
 * object in the active Rhino document. Setting ModelPoint moves that document point by the scaled
 * difference, Point converts between model and CAD scale, and AddToDocument recreates the point
 * and records its Guid. The node also tracks connected lines plus bar and element ids, and carries
 * restraint and spring support data. It is built from text fields and exports itself as an IFC
 * point connection whose boundary condition merges restraints with support stiffnesses.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino;
using ZenviNia.Ifc;
using RO = ZenviNia.Structure.ROBOT;
using ZenviNia.SolviFen;
using System.Drawing;

namespace ZenviNia.Structure
{
    /// <summary>
    /// <see cref="StructNode"/> is the key node class and represents the endpoints of <see cref="StructCurve"/>. Everty StructBar has a reference to a pair of StructNodes
    /// </summary>
    public class StructNode : StructMergeableGeometry, IStructNode
    {
        #region Custom Properties
        /// <summary>
        /// Coordinate of <see cref="StructNode"/>.
        /// </summary>
        public Point3d Point { get { return ModelPoint * GGRhino.GGRhino.mScaleToCAD; } set { ModelPoint = value * GGRhino.GGRhino.mScaleFromCAD; } }
        /// <summary>
        /// Holds the model-space coordinate. Writing this field directly, as the copy constructor
        /// does, skips the document update done by ModelPoint.
        /// </summary>
        protected Point3d mPt;
        /// <summary>
        /// The setter stores the value, then finds the document object by Guid. If that object is a
        /// point, its location is brought into model space with mXformFromCAD, and the object is
        /// translated by (new − current) scaled with mScaleToCAD, replacing the original. Other
        /// object kinds, or no object, leave the document untouched. The setter reads
        /// RhinoDoc.ActiveDoc, so constructors that assign ModelPoint depend on that document.
        /// </summary>
        internal virtual Point3d ModelPoint
        {
            get { return mPt; }
            set
            {
                mPt = value;
                RhinoObject ro = Rhino.RhinoDoc.ActiveDoc.Objects.Find(Guid);
                if (ro is Rhino.DocObjects.PointObject)
                {
                    Rhino.DocObjects.PointObject ppo = (Rhino.DocObjects.PointObject)ro;
                    Point3d p = ppo.PointGeometry.Location;
                    p.Transform(GGRhino.GGRhino.mXformFromCAD);
                    Transform xform = Rhino.Geometry.Transform.Translation((ModelPoint - p) * GGRhino.GGRhino.mScaleToCAD);
                    Rhino.RhinoDoc.ActiveDoc.Objects.Transform(Guid, xform, true);
                }
            }
        }
        #endregion

        #region Temporary Design Properties
        /// <summary>
        /// Listing of <see cref="StructBar"/>s connecteded to this node.
        /// </summary>
        internal HashSet<StructLine> Lines = new HashSet<StructLine>();
        /// <summary>
        /// Returns the first connected line that contains the given node id, skipping null entries.
        /// HashSet order is unspecified, so when several lines match, which one is returned is not
        /// fixed.
        /// </summary>
        internal StructLine FindLine(int id)
        {
            foreach (StructLine bar in Lines)
            {
                if (bar?.ContainsNode(id) ?? false)
                    return bar;
            }
            return null;
        }
        internal bool AddLine(StructLine bar)
        { return Lines.Add(bar); }
        internal bool RemoveLine(StructLine bar)
        { return Lines.Remove(bar); }
        /// <summary>
        /// These id lists are kept free of duplicates by AddBarId and AddElementId.
        /// </summary>
        internal List<int> BarIds = new List<int>();
        internal List<int> ElementIds = new List<int>();
        internal List<int> ExtraIds = new List<int>();
        internal Plane LocalPlane = Plane.Unset;
        #endregion
        #region Analysis Properties
        /// <summary>
        /// Both stay null until assigned. The copy, attribute and full constructors store
        /// duplicates rather than the caller's instances.
        /// </summary>
        internal StructNodeRestraint RestraintData = null;
        internal StructNodeSupport SupportData = null;
        /// <summary>
        /// Support modelling conditions for this <see cref="StructNode"/>.
        /// </summary>
        public StructNodeRestraint Restraint { get { return RestraintData; } set { RestraintData = value; } }
        /// <summary>
        /// Support stiffness conditions for this <see cref="StructNode"/>.
        /// </summary>
        public StructNodeSupport Support { get { return SupportData; } set { SupportData = value; } }
        /// <summary>
        /// SupportPropertyIndex changes only when ApplyAttributes receives a value above 0.
        /// </summary>
        internal int SupportPropertyIndex, ConstraintAxis;
        internal int Reserved;
        internal bool IsSynced;
        internal IfcStructuralPointConnection IfcConnection;
        #endregion

        #region Constructors     
        /// <summary>
        /// Assigns through Point, so the coordinate is multiplied by mScaleFromCAD and goes through
        /// the ModelPoint document update.
        /// </summary>
        internal StructNode(IStructNode node)
            : base((IStructObj)node)
        {
            Point = node.Point;
        }
        /// <summary>
        /// New <see cref="StructNode"/> that makes a copy of <paramref name="dup"/>
        /// </summary>
        /// <param name="dup"> Existing <see cref="StructNode"/> to be duplicated</param>
        internal StructNode(StructNode dup)
            : base((IStructObj)dup)
        {
            // Copies the coordinate without the document move, and duplicates restraint and
            // support so the copy does not share them with the source.
            mPt = dup.mPt; 
            if (dup.RestraintData != null)
                RestraintData = dup.RestraintData.Duplicate();
            if (dup.SupportData != null)
                SupportData = dup.SupportData.Duplicate();
         }
        /// <summary>
        /// New <see cref="StructNode"/> 
        /// </summary>
        public StructNode() : base()
        {
        }
        internal StructNode(int id, Point3d pt)
            : base(id)
        {
            ModelPoint = new Point3d(pt.X, pt.Y, pt.Z);
        }
        internal StructNode(int id, string name, Point3d pt)
            : this(id, pt)
        { mName = name; }
        internal StructNode(int id)
            : this(id, new Point3d())
        { }

        /// <summary>
        /// Sets the index after the parameterless base constructor. Non-null restraint and support
        /// are duplicated, so later edits to the caller's objects do not reach this node.
        /// </summary>
        internal StructNode(int id, Point3d pt, int constraintAxis, StructNodeRestraint restraint, StructNodeSupport support)
            : base()
        {
            mIndex = id; ModelPoint = pt;
            if (restraint != null)
                RestraintData = restraint.Duplicate();
            if (support != null)
                SupportData = support.Duplicate();
            ConstraintAxis = constraintAxis;
        }

        #endregion 


        #region Methods
        /// <summary>
        /// Ignores null attributes. Name, restraint, support property and support stiffness are
        /// taken only when present (non-empty, non-null or above 0); otherwise current values are
        /// kept. Colour and constraint axis are always overwritten, even with default values.
        /// </summary>
        internal void ApplyAttributes(StructNodeAttributes other)
        {
            if (other == null)
                return;
            if (!string.IsNullOrEmpty(other.Name))
            {
                mName = other.Name.Replace(HTML.newline, " ");
                mName = mName.Replace(HTML.newline, " ");
            }
            if (other.Restraint != null)
                RestraintData = other.Restraint.Duplicate();
            if (other.SupportProperty > 0)
                SupportPropertyIndex = other.SupportProperty;
            if (other.SupportStiffness != null)
                SupportData = other.SupportStiffness.Duplicate();
            mColor = other.Color;
            ConstraintAxis = other.ConstraintAxis;
        }

        internal static StructNode Parse(StructureAnalysisModel m, string str)
        {  return CreateFromFields(m, StructObj.getFields(str)); }
        internal static StructNode CreateFromFields(StructureAnalysisModel m, List<string> fields)
        {  return CreateFromFieldsScaled(m, fields, 1, 1); }
        /// <summary>
        /// Accepts only fields whose first entry equals NODE, ignoring case. Field 1 is the id, and
        /// fields 2 to 4 are coordinates, each multiplied by scale; with scale 1000, fields NODE,
        /// 5, 1.5, 0, 2 give node 5 at (1500, 0, 2000). The point is assigned twice, first the
        /// origin and then the parsed value, and each assignment goes through the ModelPoint
        /// document update.
        /// </summary>
        internal static StructNode CreateFromFieldsScaled(StructureAnalysisModel m, List<string> fields, double scale, double massUnitFactor)
        {
            if (fields == null)
                return null;
            if (string.Compare(fields[0], NODE, true) != 0)
                return null;
            int id = int.Parse(fields[1]);
            StructNode ret = new StructNode(id);
            ret.ModelPoint = new Point3d(double.Parse(fields[2], ni) * scale, double.Parse(fields[3], ni) * scale, double.Parse(fields[4], ni) * scale);
            return ret;
        }
        /// <summary>
        /// Produces six tab-separated flags in the order X, Y, Z, XX, YY, ZZ, with X for fixed and
        /// f for free; a node fixed only in translation gives X\tX\tX\tf\tf\tf. The result is empty
        /// when no restraint is set.
        /// </summary>
        protected string restraintToString()
        {
            if (RestraintData != null)
                return (RestraintData.X ? "X" : "f") + "\t" + (RestraintData.Y ? "X" : "f") + "\t" + (RestraintData.Z ? "X" : "f") + "\t"
                    + (RestraintData.XX ? "X" : "f") + "\t" + (RestraintData.YY ? "X" : "f") + "\t" + (RestraintData.ZZ ? "X" : "f");
            return "";
        }
        /// <summary>
        /// Produces six tab-separated stiffness values in the same axis order, formatted with ni,
        /// and is empty without support data.
        /// </summary>
        protected string supportToString()
        {
            if (SupportData != null)
                return (SupportData.X).ToString(ni) + '\t'
                    + (SupportData.Y).ToString(ni) + '\t'
                    + (SupportData.Z).ToString(ni) + '\t'
                    + (SupportData.XX).ToString(ni) + '\t'
                    + (SupportData.YY).ToString(ni) + '\t'
                    + (SupportData.ZZ).ToString(ni);
            return "";
        }
        /// <summary>
        /// Falls back to the layer name, the NAME_NODES prefix and the index when no name is set;
        /// genNamePref returns that prefix alone.
        /// </summary>
        public override string genName()
        {            return string.IsNullOrEmpty(mName) ? StructureAnalysisModel.LayerName + NAME_NODES + mIndex.ToString() : mName;  }
        public override string genNamePref() 
        { return StructureAnalysisModel.LayerName + NAME_NODES; }
        /// <summary>
        /// Deletes any object already holding this Guid, then converts the model point to CAD with
        /// mXformToCAD. The point goes on the current model's node layer, with the object colour
        /// used only when mColor is not empty, and is tagged with common user strings and the node
        /// IFC type. The new Guid is then stored. The method returns true whenever it completes.
        /// </summary>
        internal virtual bool AddToDocument(RhinoDoc doc)
        {
            RhinoObject ro = doc.Objects.Find(Guid);
            if (ro != null)
                doc.Objects.Delete(ro.Id, true);
            Point3d pt = ModelPoint;
            pt.Transform(GGRhino.GGRhino.mXformToCAD);
            ObjectAttributes oa = doc.CreateDefaultAttributes();
            oa.LayerIndex = StructureModel.Current.NodeLayer.LayerIndex;
            if (mColor != Color.Empty)
            {
                oa.ColorSource = ObjectColorSource.ColorFromObject;
                oa.ObjectColor = mColor;
            }
            addCommonUserString(oa);
            oa.SetUserString(StructObj.IFCTYPE, TO_NODE);
            Guid = doc.Objects.AddPoint(pt, oa);
            IsSynced = true;
            return true;
        }
        /// <summary>
        /// Removes <see cref="StructNode"/> from <see cref="RhinoDoc"/> and all lower level <see cref="StructMergeableGeometry"/>.
        /// </summary>
        /// <param name="doc">Current <see cref="RhinoDoc"/></param>
        public override bool deleteObj(RhinoDoc doc, bool removeHigher)
        {
            // When a model context exists, the matching node is removed from the Robot model
            // before the base removal from the document.
            if (ModelContext != null)
                ModelContext.RobotModel.removeNodeObj(mIndex,false);
            return base.deleteObj(doc, removeHigher);
        }
        public override bool deleteObj(RhinoDoc doc)
        {
            if (ModelContext != null)
                ModelContext.RobotModel.removeNodeObj(mIndex, false);
            return base.deleteObj(doc);
        }
        /// <summary>
        /// Uses the same flag order as restraintToString but with no separators, for example
        /// XXXfff, and res must not be null.
        /// </summary>
        private string printRes(StructNodeRestraint res)
        {
            return ((res.X ? "X" : "f") + (res.Y ? "X" : "f") + (res.Z ? "X" : "f") + (res.XX ? "X" : "f") + (res.YY ? "X" : "f") + (res.ZZ? "X" : "f"));
        }
        /// <summary>
        /// Checks only the translational flags of RestraintData, so a node restrained only in
        /// rotation returns false. The loop runs at most once and serves as a null check.
        /// </summary>
        internal bool HasAnyRestraint()
        {
            StructNodeRestraint n = RestraintData;
            while (n != null)
            {
                if (RestraintData.X || RestraintData.Y || RestraintData.Z) return true;
                break;
            }
            return false;
        }
        /// <summary>
        /// Returns false and leaves the list unchanged when the id is already present;
        /// RemoveElementId removes one occurrence.
        /// </summary>
        internal bool AddElementId(int index)
        {
            if (ElementIds.Contains(index))
                return false;
            ElementIds.Add(index);
            return true;
        }
        internal bool RemoveElementId(int index)
        { return ElementIds.Remove(index); }
        internal bool AddBarId(int index)
        {
            if (BarIds.Contains(index))
                return false;
            BarIds.Add(index);
            return true;
        }

        internal bool RemoveBarId(int index)
        { return BarIds.Remove(index); } 

        /// <summary>
        /// Builds the boundary condition in two passes. First, restraint flags become fixed
        /// stiffness entries on a condition named after the node. Then support stiffnesses fill
        /// only the directions still empty whose magnitude is above 1e-9, so a restraint wins: Z
        /// fixed with support Z 5e6 stays fixed, while support X 1000 with X free gives linear
        /// stiffness 1000. With neither restraint nor support, AppliedCondition is null.
        /// </summary>
        internal IfcStructuralPointConnection ToIfc(IfcStructuralAnalysisModel ifcam, StructureAnalysisModel.ConvertToIfcOptions options, List<int> topoIndices)
        {
            const double tolerance = 1e-9;
            DatabaseIfc db = ifcam.Database;
            IfcBoundaryNodeCondition bnc = null;
            StructNodeRestraint n = RestraintData;
            while (n != null)
            {
                if (RestraintData.X || RestraintData.Y || RestraintData.Z || RestraintData.XX || RestraintData.YY || RestraintData.ZZ)
                {
                    bnc = new IfcBoundaryNodeCondition(db) { Name = mName };
                    if (RestraintData.X)
                        bnc.TranslationalStiffnessX = new IfcTranslationalStiffnessSelect(RestraintData.X);
                    if (RestraintData.Y)
                        bnc.TranslationalStiffnessY = new IfcTranslationalStiffnessSelect(RestraintData.Y);
                    if (RestraintData.Z)
                        bnc.TranslationalStiffnessZ = new IfcTranslationalStiffnessSelect(RestraintData.Z);
                    if (RestraintData.XX)
                        bnc.RotationalStiffnessX = new IfcRotationalStiffnessSelect(RestraintData.XX);
                    if (RestraintData.YY)
                        bnc.RotationalStiffnessY = new IfcRotationalStiffnessSelect(RestraintData.YY);
                    if (RestraintData.ZZ)
                        bnc.RotationalStiffnessZ = new IfcRotationalStiffnessSelect(RestraintData.ZZ);
                }
                break;
            }
            if (SupportData != null)
            {
                // The condition is created without a name when only support data exists.
                if (bnc == null)
                    bnc = new IfcBoundaryNodeCondition(db);
                if (Math.Abs(SupportData.X) > tolerance && bnc.mTranslationalStiffnessX == null)
                    bnc.TranslationalStiffnessX = new IfcTranslationalStiffnessSelect(new IfcLinearStiffnessMeasure(SupportData.X));
                if (Math.Abs(SupportData.Y) > tolerance && bnc.mTranslationalStiffnessY == null)
                    bnc.TranslationalStiffnessY = new IfcTranslationalStiffnessSelect(new IfcLinearStiffnessMeasure(SupportData.Y));
                if (Math.Abs(SupportData.Z) > tolerance && bnc.mTranslationalStiffnessZ == null)
                    bnc.TranslationalStiffnessZ = new IfcTranslationalStiffnessSelect(new IfcLinearStiffnessMeasure(SupportData.Z));
                if (Math.Abs(SupportData.XX) > tolerance && bnc.RotationalStiffnessX == null)
                    bnc.RotationalStiffnessX = new IfcRotationalStiffnessSelect(new IfcRotationalStiffnessMeasure(SupportData.XX));
                if (Math.Abs(SupportData.YY) > tolerance && bnc.RotationalStiffnessY == null)
                    bnc.RotationalStiffnessY = new IfcRotationalStiffnessSelect(new IfcRotationalStiffnessMeasure(SupportData.YY));
                if (Math.Abs(SupportData.ZZ) > tolerance && bnc.RotationalStiffnessZ == null)
                    bnc.RotationalStiffnessZ = new IfcRotationalStiffnessSelect(new IfcRotationalStiffnessMeasure(SupportData.ZZ));
            }
            // The vertex uses the model-space point, not the CAD point. The result carries the
            // node Guid, the name and the index as description, and is kept in IfcConnection.
            Point3d pt = ModelPoint;
            IfcStructuralPointConnection ret = new IfcStructuralPointConnection(ifcam, new IfcVertexPoint(db, pt, topoIndices), mIndex, topoIndices) { Guid = Guid, Name = mName, Description = mIndex.ToString(), AppliedCondition = bnc };
            IfcConnection = ret;
            return ret;
        }
        /// <summary>
        /// Looks up each connected bar id in the Robot model's bars and returns the first non-null
        /// one containing node ind, or null if none does.
        /// </summary>
        internal RO.RobotElement FindElement(int ind)
        {
            foreach (int i in BarIds)
            {
                RO.RobotElement ebi = ModelContext.RobotModel.mBars[i];
                if ((ebi != null) && ebi.ContainsNode(ind))
                    return ebi;
            }
            return null;
        }
        #endregion
    }
}
