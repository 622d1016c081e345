/*
 * Models the structural-analysis part of IFC: analysis models, curve members and point
 * connections, actions grouped into load cases and combinations, load values and boundary
 * conditions. Each entity writes its attributes as a STEP argument string and reads them back in
 * the same order, with every subclass calling its base first and appending its own fields.
 * Construction goes through the analysis model: items assign themselves to it, members link to
 * point connections through connection relationships, and actions join a load group and attach to
 * an item. Geometry is stored as topology in the model's shared placement; world coordinates come
 * from applying the placement transform. IFC2x3 output omits or renames several attributes and
 * classes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using ZenviNia.STEP;

namespace ZenviNia.Ifc
{
    /// <summary>
    /// Enum member names are written verbatim between dots in STEP output, for example
    /// ".LOADING_3D.", so renaming a member changes what is written and what can be parsed back.
    /// </summary>
    public enum IfcAnalysisModelTypeEnum { IN_PLANE_LOADING_2D, OUT_PLANE_LOADING_2D, LOADING_3D, USERDEFINED, NOTDEFINED }
    /// <summary>
    /// The full member constructor always sets RIGID_JOINED_MEMBER; NOTDEFINED is the field default
    /// and the parse fallback.
    /// </summary>
    public enum IfcStructuralCurveMemberTypeEnum { RIGID_JOINED_MEMBER, PIN_JOINED_MEMBER, CABLE, TENSION_MEMBER, COMPRESSION_MEMBER, USERDEFINED, NOTDEFINED }
    public enum IfcStructuralSurfaceMemberTypeEnum { BENDING_ELEMENT, MEMBRANE_ELEMENT, SHELL, USERDEFINED, NOTDEFINED }
    /// <summary>
    /// CONST is the default for curve actions, and DISCRETE is chosen by the constructor that
    /// places a single load at one position along a member.
    /// </summary>
    public enum IfcStructuralCurveActivityTypeEnum { CONST, LINEAR, POLYGONAL, EQUIDISTANT, SINUS, PARABOLA, DISCRETE, USERDEFINED, NOTDEFINED }
    public enum IfcStructuralSurfaceActivityTypeEnum { CONST, BILINEAR, DISCRETE, ISOCONTOUR, USERDEFINED, NOTDEFINED }
    /// <summary>
    /// LOAD_CASE is set by IfcStructuralLoadCase and LOAD_COMBINATION by the factored-combination
    /// constructor; the field default is LOAD_GROUP.
    /// </summary>
    public enum IfcLoadGroupTypeEnum { LOAD_GROUP, LOAD_CASE, LOAD_COMBINATION, USERDEFINED, NOTDEFINED }
    /// <summary>
    /// Written for every load group after the group type; NOTDEFINED is both the field default and
    /// the parse fallback.
    /// </summary>
    public enum IfcActionTypeEnum { PERMANENT_G, VARIABLE_Q, EXTRAORDINARY_A, USERDEFINED, NOTDEFINED }
    /// <summary>
    /// Written third among the load group's own attributes; left at NOTDEFINED unless set through
    /// ActionSource.
    /// </summary>
    public enum IfcActionSourceTypeEnum { DEAD_LOAD_G, COMPLETION_G1, LIVE_LOAD_Q, SNOW_S, WIND_W, PRESTRESSING_P, SETTLEMENT_U, TEMPERATURE_T, EARTHQUAKE_E, FIRE, IMPULSE, IMPACT, TRANSPORT, ERECTION, PROPPING, SYSTEM_IMPERFECTION, SHRINKAGE, CREEP, LACK_OF_FIT, BUOYANCY, ICE, CURRENT, WAVE, RAIN, BRAKES, USERDEFINED, NOTDEFINED }
    /// <summary>
    /// Chosen from the bool global passed to the activity constructor: true gives GLOBAL_COORDS,
    /// false gives LOCAL_COORDS.
    /// </summary>
    public enum IfcGlobalOrLocalEnum { GLOBAL_COORDS, LOCAL_COORDS }
    /// <summary>
    /// Exposed on curve actions as the bool Projected; TRUE_LENGTH is the default on both curve and
    /// surface actions.
    /// </summary>
    public enum IfcProjectedOrTrueLengthEnum { PROJECTED_LENGTH, TRUE_LENGTH }

    /// <summary>Anything a structural activity may be assigned to (items, elements).</summary>
    public interface IfcStructuralActivityAssignmentSelect : IBaseClassIfc { }

    /// <summary>Members and connections of an analysis model.</summary>
    [Serializable]
    public abstract partial class IfcStructuralItem : IfcProduct
    {
        /// <summary>
        /// Model-side number of the item, kept apart from StepId; it stays 0 unless a constructor
        /// or the ID setter gives it a value, and the duplicate constructor carries it over.
        /// </summary>
        internal int mID = 0;
        /// <summary>Number of the member or node in the analysis model it came from.</summary>
        public int ID { get { return mID; } set { mID = value; } }
        /// <summary>
        /// Has no backing field here: reads and writes go through GetMaterialSelect and
        /// SetMaterialSelect, so the material lives wherever those methods keep it.
        /// </summary>
        public IfcMaterialSelect MaterialSelect { get { return GetMaterialSelect(); } set { SetMaterialSelect(value); } }
        protected IfcStructuralItem() : base() { }
        protected IfcStructuralItem(DatabaseIfc db) : base(db) { }
        /// <summary>
        /// Copies mID so a duplicated item keeps the analysis-model number of its source.
        /// </summary>
        protected IfcStructuralItem(DatabaseIfc db, IfcStructuralItem i, DuplicateOptions options) : base(db, i, options) { mID = i.mID; }
        /// <summary>
        /// Creates the item in the model's database, then assigns it to the model so it appears in
        /// the model's Items and, for point connections, is found by FindOrCreatePoint.
        /// </summary>
        protected IfcStructuralItem(IfcStructuralAnalysisModel sm, int id) : base(sm.Database)
        {
            // The id is stored before Assign, so the item already carries its number when it joins
            // the model group.
            mID = id;
            sm.Assign(this);
        }
        /// <summary>The model group this item is assigned to.</summary>
        public IfcStructuralAnalysisModel AnalysisModel() { return mHasAssignments.Select(x => x.RelatingGroup).OfType<IfcStructuralAnalysisModel>().FirstOrDefault(); }
    }

    [Serializable]
    public abstract partial class IfcStructuralMember : IfcStructuralItem
    {
        /// <summary>
        /// Connection relationships of this member; Connections projects each one to its connected
        /// node, in list order.
        /// </summary>
        internal List<IfcRelConnectsStructuralMember> mConnectedBy = new List<IfcRelConnectsStructuralMember>();
        public List<IfcRelConnectsStructuralMember> ConnectedBy { get { return mConnectedBy; } }
        protected IfcStructuralMember() : base() { }
        protected IfcStructuralMember(DatabaseIfc db, IfcStructuralMember m, DuplicateOptions options) : base(db, m, options) { }
        /// <summary>
        /// Runs after the base constructor, so the member is already assigned to the model when the
        /// material is set.
        /// </summary>
        protected IfcStructuralMember(IfcStructuralAnalysisModel sm, IfcMaterialSelect material, int id) : base(sm, id)
        {
            // A null material leaves MaterialSelect untouched instead of clearing it.
            if (material != null) MaterialSelect = material;
        }
        /// <summary>The physical element this member stands for (IfcRelAssignsToProduct).</summary>
        public IfcElement getElement() { return mAssignedToProduct.Select(x => x.RelatingProduct).OfType<IfcElement>().FirstOrDefault(); }
        /// <summary>
        /// Product assignments of this member, read by getElement.
        /// </summary>
        internal List<IfcRelAssignsToProduct> mAssignedToProduct = new List<IfcRelAssignsToProduct>();
        /// <summary>Predefined types that an older release does not know fall back to NOTDEFINED.</summary>
        internal static T validPredefinedType<T>(T value, ReleaseVersion release) where T : struct { return value; }
        /// <summary>
        /// Lazily projects the relationships in mConnectedBy; for a member made by the full
        /// constructor the start node's relation is created before the end node's.
        /// </summary>
        public IEnumerable<IfcStructuralConnection> Connections { get { return mConnectedBy.Select(x => x.RelatedStructuralConnection); } }
    }

    [Serializable]
    public partial class IfcStructuralCurveMember : IfcStructuralMember
    {
        /// <summary>
        /// Stays NOTDEFINED when parsed from a file without a readable value; members built by the
        /// full constructor get RIGID_JOINED_MEMBER.
        /// </summary>
        internal IfcStructuralCurveMemberTypeEnum mPredefinedType = IfcStructuralCurveMemberTypeEnum.NOTDEFINED;
        /// <summary>
        /// Orientation direction of the member; written only for releases other than IFC2x3, where
        /// the attribute is absent.
        /// </summary>
        internal IfcDirection mAxis = null;
        public IfcStructuralCurveMemberTypeEnum PredefinedType { get { return mPredefinedType; } set { mPredefinedType = value; } }
        public IfcDirection Axis { get { return mAxis; } set { mAxis = value; } }
        /// <summary>What one end of a member brings: its release and its offset from the node.</summary>
        public class ExtremityAttributes
        {
            public IfcBoundaryCondition BoundaryCondition { get; set; }
            /// <summary>
            /// Offset in x, y and z from the node to the member end; any non-zero component
            /// switches connect to an eccentric relationship.
            /// </summary>
            public Tuple<double, double, double> Eccentricity { get; set; }
        }
        internal IfcStructuralCurveMember() : base() { }
        /// <summary>
        /// Copies the predefined type and duplicates the axis into the target database through its
        /// factory; a null axis stays null.
        /// </summary>
        internal IfcStructuralCurveMember(DatabaseIfc db, IfcStructuralCurveMember m, DuplicateOptions options) : base(db, m, options) { mPredefinedType = m.mPredefinedType; if (m.mAxis != null) mAxis = db.Factory.Duplicate(m.mAxis, options); }
        /// <summary>Member between two point connections, z axis along orientation.</summary>
        public IfcStructuralCurveMember(IfcStructuralAnalysisModel sm, IfcStructuralPointConnection start, IfcStructuralPointConnection end, IfcDirection orientation, int id)
            : this(sm, start, null, end, null, null, orientation, id) { }
        /// <summary>
        /// Wraps the vector in a new IfcDirection in the model's database and hands everything to
        /// the constructor that takes an IfcDirection.
        /// </summary>
        public IfcStructuralCurveMember(IfcStructuralAnalysisModel sm, IfcStructuralPointConnection start, ExtremityAttributes startAtts, IfcStructuralPointConnection end, ExtremityAttributes endAtts, IfcMaterialSelect material, Vector3d orientation, int id)
            : this(sm, start, startAtts, end, endAtts, material, new IfcDirection(sm.Database, orientation), id) { }
        /// <summary>
        /// The base constructor assigns the member to the model and sets its material first; then
        /// axis, type, placement, edge geometry and the two end connections are set up in that
        /// order.
        /// </summary>
        internal IfcStructuralCurveMember(IfcStructuralAnalysisModel sm, IfcStructuralPointConnection start, ExtremityAttributes startAtts, IfcStructuralPointConnection end, ExtremityAttributes endAtts, IfcMaterialSelect material, IfcDirection orientation, int id) : base(sm, material, id)
        {
            DatabaseIfc db = sm.Database;
            mAxis = orientation;
            mPredefinedType = IfcStructuralCurveMemberTypeEnum.RIGID_JOINED_MEMBER;
            // Uses the model's shared placement object, so member edges and node vertices share
            // one coordinate frame; FindOrCreatePoint stores vertices in that frame.
            ObjectPlacement = sm.GetSharedPlacement();
            // The edge reuses the two connections' vertex objects, so member and nodes share
            // topology; Vertex is null when a connection has no vertex representation.
            IfcEdge edge = new IfcEdge(start.Vertex, end.Vertex);
            // The edge becomes the only item of a topology representation in the Reference
            // subcontext obtained from the factory.
            Representation = new IfcProductDefinitionShape(new IfcTopologyRepresentation(db.Factory.SubContext(IfcGeometricRepresentationSubContext.SubContextIdentifier.Reference), edge));
            // The start end is connected before the end end, which fixes the order seen in
            // ConnectedBy and Connections.
            connect(start, startAtts);
            connect(end, endAtts);
        }
        /// <summary>
        /// Picks the relationship class from the end's attributes. Example: Eccentricity (0, 0,
        /// 0.2) creates IfcRelConnectsWithEccentricity with an IfcConnectionPointEccentricity at
        /// the node; (0, 0, 0) or null creates a plain IfcRelConnectsStructuralMember.
        /// </summary>
        private void connect(IfcStructuralPointConnection point, ExtremityAttributes atts)
        {
            IfcRelConnectsStructuralMember rel = atts != null && atts.Eccentricity != null && (atts.Eccentricity.Item1 != 0 || atts.Eccentricity.Item2 != 0 || atts.Eccentricity.Item3 != 0)
                ? new IfcRelConnectsWithEccentricity(this, point, new IfcConnectionPointEccentricity(point, atts.Eccentricity)) : new IfcRelConnectsStructuralMember(this, point);
            // When attributes exist their BoundaryCondition is applied even if it is null; with no
            // attributes AppliedCondition keeps the relationship's own default.
            if (atts != null) rel.AppliedCondition = atts.BoundaryCondition;
        }
        /// <summary>The member's material and profile, from its material profile (set), else its element's type.</summary>
        public void MaterialProfile(ref IfcMaterial material, ref IfcProfileDef profile)
        {
            IfcMaterialSelect ms = MaterialSelect;
            IfcElement element = getElement();
            // The type fallback runs only when the element's own MaterialSelect() returns null and
            // RelatingType is an IfcTypeObject; otherwise ms stays as found.
            if (ms == null && element != null) ms = element.MaterialSelect() ?? (element.RelatingType as IfcTypeObject)?.MaterialSelect;
            // Both ref arguments are overwritten whatever they held on entry, and ms may still be
            // null when passed on.
            material = IfcMaterialSelectExtensions.MaterialAndProfile(ms, out profile);
        }
        /// <summary>Start and end vertex of the member's edge.</summary>
        public IfcEdge Edge { get { return Representation == null ? null : Representation.Representations.SelectMany(x => x.Items).OfType<IfcEdge>().FirstOrDefault(); } }
        /// <summary>
        /// Builds the member axis in world coordinates: the edge's start and end locations, which
        /// are local to the placement, are moved by PlacementTransform. Example: placement shifted
        /// by (10, 0, 0), edge (0, 0, 0) to (5, 0, 0) gives the line (10, 0, 0) to (15, 0, 0).
        /// </summary>
        public Line AxisLine()
        {
            IfcEdge e = Edge;
            // Line.Unset marks a member without an edge, so callers must check validity before
            // measuring it.
            if (e == null) return Line.Unset;
            Transform t = PlacementTransform();
            Point3d a = e.EdgeStart.Location, b = e.EdgeEnd.Location;
            // Point3d is a struct, so transforming the copies leaves the stored vertex locations
            // unchanged.
            a.Transform(t); b.Transform(t);
            return new Line(a, b);
        }
        /// <summary>
        /// Appends the predefined type as an enumeration and, outside IFC2x3, a reference to the
        /// axis; for IFC2x3 the axis attribute is left out entirely.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release)
        {
            return base.BuildStringSTEP(release) + ",." + mPredefinedType + "." + (release == ReleaseVersion.IFC2x3 ? "" : "," + Ref(mAxis));
        }
        /// <summary>
        /// Reads fields in the order BuildStringSTEP writes them: base attributes, the predefined
        /// type with NOTDEFINED as fallback, then the axis for releases other than IFC2x3.
        /// </summary>
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            mPredefinedType = ParserIfc.StripEnum(str, ref pos, len, IfcStructuralCurveMemberTypeEnum.NOTDEFINED);
            // Skipping this read for IFC2x3 keeps pos in step with files that have no Axis
            // attribute.
            if (release != ReleaseVersion.IFC2x3) mAxis = Link<IfcDirection>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
        }
    }

    [Serializable]
    public abstract partial class IfcStructuralConnection : IfcStructuralItem
    {
        /// <summary>
        /// Support condition of the node; FindOrCreatePoint fills it only when it is still null.
        /// </summary>
        internal IfcBoundaryNodeCondition mAppliedCondition = null;
        public IfcBoundaryNodeCondition AppliedCondition { get { return mAppliedCondition; } set { mAppliedCondition = value; } }
        protected IfcStructuralConnection() : base() { }
        /// <summary>
        /// Duplicates the applied condition into the target database through its factory; a null
        /// condition stays null.
        /// </summary>
        protected IfcStructuralConnection(DatabaseIfc db, IfcStructuralConnection c, DuplicateOptions options) : base(db, c, options) { if (c.mAppliedCondition != null) mAppliedCondition = db.Factory.Duplicate(c.mAppliedCondition, options); }
        protected IfcStructuralConnection(IfcStructuralAnalysisModel sm, int id) : base(sm, id) { }
        /// <summary>
        /// The condition reference is the connection's only own attribute and comes right after the
        /// base attributes.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + Ref(mAppliedCondition); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            // Reads back the reference written by BuildStringSTEP, resolving it through the parse
            // dictionary.
            mAppliedCondition = Link<IfcBoundaryNodeCondition>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
        }
    }
    [Serializable]
    public partial class IfcStructuralPointConnection : IfcStructuralConnection
    {
        /// <summary>
        /// Local frame for the boundary condition; serialized only for releases other than IFC2x3.
        /// </summary>
        internal IfcAxis2Placement3D mConditionCoordinateSystem = null;
        public IfcAxis2Placement3D ConditionCoordinateSystem { get { return mConditionCoordinateSystem; } set { mConditionCoordinateSystem = value; } }
        internal IfcStructuralPointConnection() : base() { }
        internal IfcStructuralPointConnection(DatabaseIfc db, IfcStructuralPointConnection c, DuplicateOptions options) : base(db, c, options) { }
        /// <summary>
        /// Supplies a list that is discarded, for callers that do not need the created StepIds.
        /// </summary>
        public IfcStructuralPointConnection(IfcStructuralAnalysisModel sm, IfcVertexPoint point, int id) : this(sm, point, id, new List<int>()) { }
        /// <summary>
        /// Creates the node, records its StepId, places it in the model's shared placement and
        /// wraps the vertex in a Reference-subcontext topology representation and a product shape,
        /// adding each new StepId to ids.
        /// </summary>
        internal IfcStructuralPointConnection(IfcStructuralAnalysisModel sm, IfcVertexPoint point, int id, List<int> ids) : base(sm, id)
        {
            // The StepId is read after the base constructor has assigned the node to the model.
            ids.Add(StepId);
            ObjectPlacement = sm.GetSharedPlacement();
            IfcTopologyRepresentation tr = new IfcTopologyRepresentation(Database.Factory.SubContext(IfcGeometricRepresentationSubContext.SubContextIdentifier.Reference), point);
            // ids receives three entries in order: the connection, its topology representation and
            // its product definition shape.
            ids.Add(tr.StepId);
            Representation = new IfcProductDefinitionShape(tr);
            ids.Add(Representation.StepId);
        }
        /// <summary>The vertex the connection is represented by.</summary>
        public IfcVertexPoint Vertex { get { return Representation == null ? null : Representation.Representations.SelectMany(x => x.Items).OfType<IfcVertexPoint>().FirstOrDefault(); } }
        /// <summary>
        /// Same value as Location: the vertex in world coordinates.
        /// </summary>
        public Point3d Coordinates { get { return Location; } }
        /// <summary>World location (placement applied).</summary>
        public Point3d Location
        {
            // Takes the first vertex point of the representation and applies PlacementTransform,
            // giving world coordinates; Point3d.Unset when there is no vertex.
            get
            {
                IfcVertexPoint v = Vertex;
                if (v == null) return Point3d.Unset;
                // Transforms a copy, since Point3d is a value type, so the stored vertex stays in
                // placement coordinates.
                Point3d p = v.Location; p.Transform(PlacementTransform());
                return p;
            }
        }
        /// <summary>
        /// Outside IFC2x3 the condition coordinate system is appended as a reference; IFC2x3 stops
        /// after the applied condition.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + (release == ReleaseVersion.IFC2x3 ? "" : "," + Ref(mConditionCoordinateSystem)); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            // Mirrors BuildStringSTEP: the extra reference is read only when it was written.
            if (release != ReleaseVersion.IFC2x3) mConditionCoordinateSystem = Link<IfcAxis2Placement3D>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
        }
    }

    /// <summary>A load (action) applied to an item, grouped by a load case.</summary>
    [Serializable]
    public abstract partial class IfcStructuralActivity : IfcProduct
    {
        /// <summary>
        /// Load object applied by this activity; the duplicate constructor duplicates it into the
        /// target database.
        /// </summary>
        internal IfcStructuralLoad mAppliedLoad = null;
        internal IfcGlobalOrLocalEnum mGlobalOrLocal = IfcGlobalOrLocalEnum.GLOBAL_COORDS;
        /// <summary>
        /// Relationship linking the activity to its item; no setter here, and the constructor's
        /// relationship is created without storing it in this field directly.
        /// </summary>
        internal IfcRelConnectsStructuralActivity mAssignedToStructuralItem = null;
        public IfcStructuralLoad AppliedLoad { get { return mAppliedLoad; } set { mAppliedLoad = value; } }
        public IfcGlobalOrLocalEnum GlobalOrLocal { get { return mGlobalOrLocal; } set { mGlobalOrLocal = value; } }
        public IfcRelConnectsStructuralActivity AssignedToStructuralItem { get { return mAssignedToStructuralItem; } }
        protected IfcStructuralActivity() : base() { }
        /// <summary>
        /// Duplicates the applied load through the target database's factory and copies the
        /// coordinate choice.
        /// </summary>
        protected IfcStructuralActivity(DatabaseIfc db, IfcStructuralActivity a, DuplicateOptions options) : base(db, a, options) { mAppliedLoad = db.Factory.Duplicate(a.mAppliedLoad, options); mGlobalOrLocal = a.mGlobalOrLocal; }
        /// <summary>
        /// Order matters: the load and coordinate system are stored, the activity joins the load
        /// group, a relationship to the item is created when one is given, and the item's placement
        /// is shared when the item is a product.
        /// </summary>
        protected IfcStructuralActivity(IfcStructuralLoadGroup loadGroup, IfcStructuralActivityAssignmentSelect item, IfcStructuralLoad load, bool global) : base(loadGroup.Database)
        {
            mAppliedLoad = load;
            // Example: global true stores GLOBAL_COORDS, written ".GLOBAL_COORDS."; false stores
            // LOCAL_COORDS.
            mGlobalOrLocal = global ? IfcGlobalOrLocalEnum.GLOBAL_COORDS : IfcGlobalOrLocalEnum.LOCAL_COORDS;
            loadGroup.Assign(this);
            // The relationship is created for its effect on the activity and item; a null item
            // gives a free-standing action.
            if (item != null) new IfcRelConnectsStructuralActivity(item, this);
            IfcProduct p = item as IfcProduct;
            // Shares the item's placement object, so an action on a member or node sits in that
            // item's frame; a null item, or one that is not a product, leaves the placement unset
            // here.
            if (p != null) ObjectPlacement = p.ObjectPlacement;
        }
        /// <summary>
        /// Appends the load reference, then the coordinate choice as an enumeration.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + Ref(mAppliedLoad) + ",." + mGlobalOrLocal + "."; }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            mAppliedLoad = Link<IfcStructuralLoad>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            // A missing or unreadable enumeration falls back to GLOBAL_COORDS, the same as the
            // field default.
            mGlobalOrLocal = ParserIfc.StripEnum(str, ref pos, len, IfcGlobalOrLocalEnum.GLOBAL_COORDS);
        }
    }
    [Serializable]
    public abstract partial class IfcStructuralAction : IfcStructuralActivity
    {
        /// <summary>
        /// Whether the load is destabilizing; written as a STEP boolean, false unless set
        /// internally or parsed.
        /// </summary>
        internal bool mDestabilizingLoad = false;
        protected IfcStructuralAction() : base() { }
        protected IfcStructuralAction(DatabaseIfc db, IfcStructuralAction a, DuplicateOptions options) : base(db, a, options) { mDestabilizingLoad = a.mDestabilizingLoad; }
        protected IfcStructuralAction(IfcStructuralLoadGroup loadGroup, IfcStructuralActivityAssignmentSelect item, IfcStructuralLoad load, bool global) : base(loadGroup, item, load, global) { }
        /// <summary>
        /// For IFC2x3 an extra attribute follows, written empty as "$", so the subclass fields
        /// after it stay in the right positions.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + ParserSTEP.BoolToString(mDestabilizingLoad) + (release == ReleaseVersion.IFC2x3 ? ",$" : ""); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            mDestabilizingLoad = ParserSTEP.StripBool(str, ref pos, len);
            // Skips the IFC2x3-only field that BuildStringSTEP writes as "$", keeping pos aligned
            // with the fields of subclasses.
            if (release == ReleaseVersion.IFC2x3) ParserSTEP.StripField(str, ref pos, len);
        }
    }
    [Serializable]
    public partial class IfcStructuralPointAction : IfcStructuralAction
    {
        internal IfcStructuralPointAction() : base() { }
        internal IfcStructuralPointAction(DatabaseIfc db, IfcStructuralPointAction a, DuplicateOptions options) : base(db, a, options) { }
        /// <summary>
        /// Differs from the next overload only in load type; IfcStructuralLoadSingleForce derives
        /// from IfcStructuralLoadStatic, so a single force binds here and both reach the same base
        /// constructor.
        /// </summary>
        public IfcStructuralPointAction(IfcStructuralLoadGroup loadCase, IfcStructuralActivityAssignmentSelect item, IfcStructuralLoadSingleForce load, bool global) : base(loadCase, item, load, global) { }
        public IfcStructuralPointAction(IfcStructuralLoadGroup loadCase, IfcStructuralActivityAssignmentSelect item, IfcStructuralLoadStatic load, bool global) : base(loadCase, item, load, global) { }
    }
    [Serializable]
    public partial class IfcStructuralCurveAction : IfcStructuralAction
    {
        /// <summary>
        /// TRUE_LENGTH by default; set through Projected and written after the action attributes in
        /// every release.
        /// </summary>
        internal IfcProjectedOrTrueLengthEnum mProjectedOrTrue = IfcProjectedOrTrueLengthEnum.TRUE_LENGTH;
        internal IfcStructuralCurveActivityTypeEnum mPredefinedType = IfcStructuralCurveActivityTypeEnum.CONST;
        public IfcStructuralCurveActivityTypeEnum PredefinedType { get { return mPredefinedType; } set { mPredefinedType = value; } }
        /// <summary>
        /// Maps the bool to the enumeration: true gives PROJECTED_LENGTH, false gives TRUE_LENGTH.
        /// </summary>
        public bool Projected { get { return mProjectedOrTrue == IfcProjectedOrTrueLengthEnum.PROJECTED_LENGTH; } set { mProjectedOrTrue = value ? IfcProjectedOrTrueLengthEnum.PROJECTED_LENGTH : IfcProjectedOrTrueLengthEnum.TRUE_LENGTH; } }
        internal IfcStructuralCurveAction() : base() { }
        /// <summary>
        /// Copies the length choice and predefined type; the applied load is duplicated by the base
        /// chain.
        /// </summary>
        internal IfcStructuralCurveAction(DatabaseIfc db, IfcStructuralCurveAction a, DuplicateOptions options) : base(db, a, options) { mProjectedOrTrue = a.mProjectedOrTrue; mPredefinedType = a.mPredefinedType; }
        public IfcStructuralCurveAction(IfcStructuralLoadGroup loadCase, IfcStructuralActivityAssignmentSelect member, IfcStructuralLoad load, bool global, bool projected, IfcStructuralCurveActivityTypeEnum type) : base(loadCase, member, load, global)
        {
            // Set after the base constructor, so the action already belongs to the load group and
            // its item.
            Projected = projected; mPredefinedType = type;
        }
        /// <summary>A single load at distance position along the member (a DISCRETE configuration).</summary>
        public IfcStructuralCurveAction(IfcStructuralLoadGroup loadCase, IfcStructuralActivityAssignmentSelect member, IfcStructuralLoadOrResult load, double position, bool global)
            : this(loadCase, member, new IfcStructuralLoadConfiguration(load, position), global, false, IfcStructuralCurveActivityTypeEnum.DISCRETE) { }
        /// <summary>
        /// A database set to IFC2x3 writes this class as IfcStructuralLinearAction; the choice
        /// depends on the database's release, not the release argument passed to BuildStringSTEP.
        /// </summary>
        public override string StepClassName { get { return mDatabase != null && mDatabase.Release == ReleaseVersion.IFC2x3 ? "IfcStructuralLinearAction" : base.StepClassName; } }
        /// <summary>
        /// IFC2x3 stops after the length choice; other releases append the activity type as well,
        /// for example ",.TRUE_LENGTH.,.CONST.".
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release)
        {
            if (release == ReleaseVersion.IFC2x3) return base.BuildStringSTEP(release) + ",." + mProjectedOrTrue + ".";
            return base.BuildStringSTEP(release) + ",." + mProjectedOrTrue + ".,." + mPredefinedType + ".";
        }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            // TRUE_LENGTH is the fallback; the predefined type is read only outside IFC2x3,
            // matching BuildStringSTEP.
            mProjectedOrTrue = ParserIfc.StripEnum(str, ref pos, len, IfcProjectedOrTrueLengthEnum.TRUE_LENGTH);
            if (release != ReleaseVersion.IFC2x3) mPredefinedType = ParserIfc.StripEnum(str, ref pos, len, IfcStructuralCurveActivityTypeEnum.CONST);
        }
    }
    [Serializable]
    public partial class IfcStructuralLinearAction : IfcStructuralCurveAction
    {
        internal IfcStructuralLinearAction() : base() { }
        /// <summary>
        /// Fixes the activity type at CONST, a uniform distribution along the member.
        /// </summary>
        public IfcStructuralLinearAction(IfcStructuralLoadGroup loadCase, IfcStructuralActivityAssignmentSelect member, IfcStructuralLoad load, bool global, bool projected) : base(loadCase, member, load, global, projected, IfcStructuralCurveActivityTypeEnum.CONST) { }
    }
    [Serializable]
    public partial class IfcStructuralSurfaceAction : IfcStructuralAction
    {
        /// <summary>
        /// Same pattern as the curve action: TRUE_LENGTH by default, written in every release.
        /// </summary>
        internal IfcProjectedOrTrueLengthEnum mProjectedOrTrue = IfcProjectedOrTrueLengthEnum.TRUE_LENGTH;
        internal IfcStructuralSurfaceActivityTypeEnum mPredefinedType = IfcStructuralSurfaceActivityTypeEnum.CONST;
        public IfcStructuralSurfaceActivityTypeEnum PredefinedType { get { return mPredefinedType; } set { mPredefinedType = value; } }
        internal IfcStructuralSurfaceAction() : base() { }
        /// <summary>
        /// Stores the length choice and surface activity type after the base constructor has
        /// attached the action to group and item.
        /// </summary>
        public IfcStructuralSurfaceAction(IfcStructuralLoadGroup loadCase, IfcStructuralActivityAssignmentSelect member, IfcStructuralLoad load, bool global, bool projected, IfcStructuralSurfaceActivityTypeEnum type) : base(loadCase, member, load, global)
        {
            mProjectedOrTrue = projected ? IfcProjectedOrTrueLengthEnum.PROJECTED_LENGTH : IfcProjectedOrTrueLengthEnum.TRUE_LENGTH; mPredefinedType = type;
        }
        /// <summary>
        /// A database set to IFC2x3 writes this class as IfcStructuralPlanarAction, chosen from the
        /// database's release.
        /// </summary>
        public override string StepClassName { get { return mDatabase != null && mDatabase.Release == ReleaseVersion.IFC2x3 ? "IfcStructuralPlanarAction" : base.StepClassName; } }
        /// <summary>
        /// IFC2x3 writes only the length choice; other releases add the surface activity type, for
        /// example ",.PROJECTED_LENGTH.,.CONST.".
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release)
        {
            if (release == ReleaseVersion.IFC2x3) return base.BuildStringSTEP(release) + ",." + mProjectedOrTrue + ".";
            return base.BuildStringSTEP(release) + ",." + mProjectedOrTrue + ".,." + mPredefinedType + ".";
        }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            mProjectedOrTrue = ParserIfc.StripEnum(str, ref pos, len, IfcProjectedOrTrueLengthEnum.TRUE_LENGTH);
            // The predefined type is read only outside IFC2x3, mirroring BuildStringSTEP.
            if (release != ReleaseVersion.IFC2x3) mPredefinedType = ParserIfc.StripEnum(str, ref pos, len, IfcStructuralSurfaceActivityTypeEnum.CONST);
        }
    }
    [Serializable]
    public partial class IfcStructuralPlanarAction : IfcStructuralSurfaceAction
    {
        internal IfcStructuralPlanarAction() : base() { }
        /// <summary>
        /// Always uses the CONST surface activity type.
        /// </summary>
        public IfcStructuralPlanarAction(IfcStructuralLoadGroup loadCase, IfcStructuralActivityAssignmentSelect member, IfcStructuralLoad load, bool global, bool projected) : base(loadCase, member, load, global, projected, IfcStructuralSurfaceActivityTypeEnum.CONST) { }
    }

    /// <summary>Load groups, load cases and combinations.</summary>
    [Serializable]
    public partial class IfcStructuralLoadGroup : IfcGroup
    {
        /// <summary>
        /// LOAD_GROUP is the field default, while parsing falls back to NOTDEFINED when the value
        /// is missing.
        /// </summary>
        internal IfcLoadGroupTypeEnum mPredefinedType = IfcLoadGroupTypeEnum.LOAD_GROUP;
        internal IfcActionTypeEnum mActionType = IfcActionTypeEnum.NOTDEFINED;
        internal IfcActionSourceTypeEnum mActionSource = IfcActionSourceTypeEnum.NOTDEFINED;
        /// <summary>
        /// NaN marks an unset coefficient; it is written through Dbl and read back with
        /// StripDouble.
        /// </summary>
        internal double mCoefficient = double.NaN;
        /// <summary>
        /// Holds "ULS" or "SLS" for combinations built by the factored constructor, and is empty
        /// otherwise.
        /// </summary>
        internal string mPurpose = "";
        public IfcLoadGroupTypeEnum PredefinedType { get { return mPredefinedType; } set { mPredefinedType = value; } }
        public IfcActionTypeEnum ActionType { get { return mActionType; } set { mActionType = value; } }
        public IfcActionSourceTypeEnum ActionSource { get { return mActionSource; } set { mActionSource = value; } }
        public double Coefficient { get { return mCoefficient; } set { mCoefficient = value; } }
        /// <summary>Activities (loads) assigned to this group.</summary>
        public IEnumerable<IfcStructuralActivity> Activities { get { return GroupedObjects.OfType<IfcStructuralActivity>(); } }
        internal IfcStructuralLoadGroup() : base() { }
        internal IfcStructuralLoadGroup(DatabaseIfc db, IfcStructuralLoadGroup g, DuplicateOptions options) : base(db, g, options)
        {
            mPredefinedType = g.mPredefinedType; mActionType = g.mActionType; mActionSource = g.mActionSource; mCoefficient = g.mCoefficient; mPurpose = g.mPurpose;
        }
        /// <summary>
        /// Sets name and type, then registers with the model: AddLoadGroup lists the group once in
        /// LoadedBy and assigns it to the model.
        /// </summary>
        protected IfcStructuralLoadGroup(IfcStructuralAnalysisModel sm, string name, IfcLoadGroupTypeEnum type) : base(sm.Database)
        {
            Name = name; mPredefinedType = type;
            sm.AddLoadGroup(this);
        }
        /// <summary>A load combination: each group scaled by its factor, in a nested group of its own.</summary>
        public IfcStructuralLoadGroup(IfcStructuralAnalysisModel sm, string name, List<double> factors, List<IfcStructuralLoadGroup> groups, bool ultimate) : this(sm, name, IfcLoadGroupTypeEnum.LOAD_COMBINATION)
        {
            // ultimate selects "ULS", otherwise "SLS"; the value is written as the group's
            // purpose.
            mPurpose = ultimate ? "ULS" : "SLS";
            // Groups and factors are paired by index; a null group is skipped but still uses its
            // index, and a missing factor defaults to 1.0. Example: groups [G, Q, W] with factors
            // [1.35, 1.5] give G×1.35, Q×1.5, W×1.0.
            for (int i = 0; i < groups.Count; i++)
            {
                if (groups[i] == null) continue;
                double factor = i < factors.Count ? factors[i] : 1.0;
                // One factor relationship per group, relating that group into this combination.
                new IfcRelAssignsToGroupByFactor(groups[i], this, factor);
            }
        }
        /// <summary>Groups combined in this combination with their factors.</summary>
        public IEnumerable<Tuple<IfcStructuralLoadGroup, double>> Combined
        {
            get
            {
                // Walks every grouping relationship of this group; a relationship without a factor
                // contributes each of its load groups with 1.0.
                foreach (IfcRelAssignsToGroup rel in mIsGroupedBy)
                    foreach (IfcStructuralLoadGroup g in rel.RelatedObjects.OfType<IfcStructuralLoadGroup>())
                        yield return new Tuple<IfcStructuralLoadGroup, double>(g, rel is IfcRelAssignsToGroupByFactor f ? f.Factor : 1.0);
            }
        }
        /// <summary>
        /// Appends group type, action type, action source, coefficient and purpose;
        /// ParseStepArguments reads them back in the same order.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release)
        {
            return base.BuildStringSTEP(release) + ",." + mPredefinedType + ".,." + mActionType + ".,." + mActionSource + ".," + Dbl(mCoefficient) + "," + Str(mPurpose);
        }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            // A missing or unreadable type becomes NOTDEFINED here, unlike the LOAD_GROUP default
            // of new instances.
            mPredefinedType = ParserIfc.StripEnum(str, ref pos, len, IfcLoadGroupTypeEnum.NOTDEFINED);
            mActionType = ParserIfc.StripEnum(str, ref pos, len, IfcActionTypeEnum.NOTDEFINED);
            mActionSource = ParserIfc.StripEnum(str, ref pos, len, IfcActionSourceTypeEnum.NOTDEFINED);
            mCoefficient = ParserSTEP.StripDouble(str, ref pos, len);
            mPurpose = ParserSTEP.StripString(str, ref pos, len);
        }
    }
    [Serializable]
    public partial class IfcStructuralLoadCase : IfcStructuralLoadGroup
    {
        /// <summary>
        /// Either null or three coefficients in x, y, z order; written only outside IFC2x3.
        /// </summary>
        internal double[] mSelfWeightCoefficients = null;
        /// <summary>Self weight as a vector of coefficients (unset: zero).</summary>
        public Vector3d SelfWeightVector
        {
            // A null array reads as the zero vector, so "no self weight" and zero coefficients
            // look the same to callers.
            get { return mSelfWeightCoefficients == null ? Vector3d.Zero : new Vector3d(mSelfWeightCoefficients[0], mSelfWeightCoefficients[1], mSelfWeightCoefficients[2]); }
            // Setting the zero vector stores null, which is written as "$"; any other vector
            // stores a new three-element array.
            set { mSelfWeightCoefficients = value.IsZero ? null : new[] { value.X, value.Y, value.Z }; }
        }
        internal IfcStructuralLoadCase() : base() { }
        /// <summary>
        /// The array reference is assigned, so both instances share one array until the setter
        /// replaces it.
        /// </summary>
        internal IfcStructuralLoadCase(DatabaseIfc db, IfcStructuralLoadCase c, DuplicateOptions options) : base(db, c, options) { mSelfWeightCoefficients = c.mSelfWeightCoefficients; }
        /// <summary>
        /// Creates a load group of type LOAD_CASE registered with the model.
        /// </summary>
        public IfcStructuralLoadCase(IfcStructuralAnalysisModel sm, string name) : base(sm, name, IfcLoadGroupTypeEnum.LOAD_CASE) { }
        /// <summary>IFC2x3 has no load case entity: there it is a load group of type LOAD_CASE.</summary>
        public override string StepClassName { get { return mDatabase != null && mDatabase.Release == ReleaseVersion.IFC2x3 ? "IfcStructuralLoadGroup" : base.StepClassName; } }
        /// <summary>Point actions with load on each connection.</summary>
        internal List<IfcStructuralPointAction> iwp(string name, IEnumerable<IfcStructuralPointConnection> points, IfcStructuralLoadSingleForce load, bool global, List<int> ids)
        {
            return actions(name, points, pc => new IfcStructuralPointAction(this, pc, load, global), ids);
        }
        /// <summary>Uniform linear actions with load on each curve member.</summary>
        internal List<IfcStructuralCurveAction> iwr(string name, IEnumerable<IfcStructuralCurveMember> members, IfcStructuralLoadLinearForce load, bool global, bool projected, List<int> ids)
        {
            // Delegates to iws with the CONST type, giving a uniform load along each member.
            return iws(name, members, load, global, projected, IfcStructuralCurveActivityTypeEnum.CONST, ids);
        }
        /// <summary>
        /// Creates one curve action per non-null member with the given load, length choice and
        /// activity type.
        /// </summary>
        internal List<IfcStructuralCurveAction> iws(string name, IEnumerable<IfcStructuralCurveMember> members, IfcStructuralLoad load, bool global, bool projected, IfcStructuralCurveActivityTypeEnum type, List<int> ids)
        {
            return actions(name, members, m => new IfcStructuralCurveAction(this, m, load, global, projected, type), ids);
        }
        /// <summary>Uniform planar actions with load on each surface member.</summary>
        internal List<IfcStructuralSurfaceAction> iwt(string name, IEnumerable<IfcStructuralSurfaceMember> members, IfcStructuralLoad load, bool global, bool projected, List<int> ids)
        {
            // Creates one CONST surface action per non-null member with the given load and length
            // choice.
            return actions(name, members, m => new IfcStructuralSurfaceAction(this, m, load, global, projected, IfcStructuralSurfaceActivityTypeEnum.CONST), ids);
        }
        /// <summary>One named action per item (nulls skipped), its id added to ids.</summary>
        private static List<A> actions<T, A>(string name, IEnumerable<T> items, Func<T, A> create, List<int> ids) where T : class where A : IfcStructuralAction
        {
            List<A> result = new List<A>();
            foreach (T item in items.Where(x => x != null))
            {
                // create runs the action constructor, which already joins this load case and
                // attaches to the item before the name is set.
                A a = create(item);
                a.Name = name; ids.Add(a.StepId); result.Add(a);
            }
            return result;
        }
        protected override string BuildStringSTEP(ReleaseVersion release)
        {
            // Outside IFC2x3 the self-weight coefficients follow as a list of doubles, or "$" when
            // unset.
            return base.BuildStringSTEP(release) + (release == ReleaseVersion.IFC2x3 ? "" : "," + (mSelfWeightCoefficients == null ? "$" : ParserSTEP.ListDoubleToString(mSelfWeightCoefficients)));
        }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            // Only a list of exactly three values is kept; any other count leaves
            // mSelfWeightCoefficients null, which reads as zero.
            if (release != ReleaseVersion.IFC2x3) { List<double> c = ParserSTEP.StripListDouble(str, ref pos, len); if (c.Count == 3) mSelfWeightCoefficients = c.ToArray(); }
        }
    }

    /// <summary>Groups that serve buildings (IfcRelServicesBuildings).</summary>
    [Serializable]
    public abstract partial class IfcSystem : IfcGroup
    {
        protected IfcSystem() : base() { }
        protected IfcSystem(DatabaseIfc db) : base(db) { }
        protected IfcSystem(DatabaseIfc db, IfcSystem s, DuplicateOptions options) : base(db, s, options) { }
    }
    [Serializable]
    public partial class IfcRelServicesBuildings : IfcRelOneToMany<IfcSpatialElement>
    {
        internal IfcSystem mRelatingSystem = null;
        internal IfcRelServicesBuildings() : base() { }
        /// <summary>
        /// The system is stored before Add, so Link can see which system relates the building.
        /// </summary>
        public IfcRelServicesBuildings(IfcSystem system, IfcSpatialElement building) : base(system.Database) { mRelatingSystem = system; Add(building); }
        /// <summary>
        /// Only an analysis model records its served buildings, and each building at most once.
        /// </summary>
        protected override void Link(IfcSpatialElement o) { if (mRelatingSystem is IfcStructuralAnalysisModel sam && !sam.mServicesBuildings.Contains(o)) sam.mServicesBuildings.Add(o); }
        /// <summary>
        /// Appends the relating system reference, then the list of related buildings.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + Ref(mRelatingSystem) + "," + RelatedStep(); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            // The relating system is read before the related list, in the order BuildStringSTEP
            // writes them.
            mRelatingSystem = Link<IfcSystem>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            ReadRelated(str, ref pos, len, dictionary);
        }
    }
    /// <summary>The analysis model: its members, connections, load groups and shared placement.</summary>
    [Serializable]
    public partial class IfcStructuralAnalysisModel : IfcSystem
    {
        /// <summary>
        /// LOADING_3D is the default for new models; parsing falls back to NOTDEFINED.
        /// </summary>
        internal IfcAnalysisModelTypeEnum mPredefinedType = IfcAnalysisModelTypeEnum.LOADING_3D;
        internal IfcAxis2Placement3D mOrientationOf2DPlane = null;
        /// <summary>
        /// Load groups of this model, kept without duplicates by AddLoadGroup; parsing appends the
        /// listed groups.
        /// </summary>
        internal List<IfcStructuralLoadGroup> mLoadedBy = new List<IfcStructuralLoadGroup>();
        /// <summary>
        /// Result entities of the model; written as "$" when empty.
        /// </summary>
        internal List<BaseClassIfc> mHasResults = new List<BaseClassIfc>();
        /// <summary>
        /// Placement shared by all members and nodes of the model; created lazily by
        /// GetSharedPlacement when null.
        /// </summary>
        internal IfcObjectPlacement mSharedPlacement = null;
        /// <summary>
        /// Extra surface members that SurfaceMembers merges with the grouped ones.
        /// </summary>
        internal List<IfcStructuralSurfaceMember> mSurfaceMembers = new List<IfcStructuralSurfaceMember>();
        internal List<IfcSpatialElement> mServicesBuildings = new List<IfcSpatialElement>();
        public IfcAnalysisModelTypeEnum PredefinedType { get { return mPredefinedType; } set { mPredefinedType = value; } }
        public List<IfcStructuralLoadGroup> LoadedBy { get { return mLoadedBy; } }
        /// <summary>
        /// The getter goes through GetSharedPlacement, so reading it creates a world-XY placement
        /// when none exists.
        /// </summary>
        public IfcObjectPlacement SharedPlacement { get { return GetSharedPlacement(); } set { mSharedPlacement = value; } }
        /// <summary>
        /// Items appear here once assigned to the model, which the item constructors do through
        /// Assign.
        /// </summary>
        public IEnumerable<IfcStructuralItem> Items { get { return GroupedObjects.OfType<IfcStructuralItem>(); } }
        public IEnumerable<IfcStructuralPointConnection> PointConnections { get { return Items.OfType<IfcStructuralPointConnection>(); } }
        public IEnumerable<IfcStructuralCurveMember> CurveMembers { get { return Items.OfType<IfcStructuralCurveMember>(); } }
        /// <summary>
        /// Union drops duplicates, so a member that is both grouped and held in mSurfaceMembers is
        /// listed once.
        /// </summary>
        public IEnumerable<IfcStructuralSurfaceMember> SurfaceMembers { get { return Items.OfType<IfcStructuralSurfaceMember>().Union(mSurfaceMembers); } }
        internal IfcStructuralAnalysisModel() : base() { }
        /// <summary>
        /// Copies only the predefined type; load groups, results and placement are not copied by
        /// this constructor.
        /// </summary>
        internal IfcStructuralAnalysisModel(DatabaseIfc db, IfcStructuralAnalysisModel m, DuplicateOptions options) : base(db, m, options) { mPredefinedType = m.mPredefinedType; }
        /// <summary>Model serving a building (IfcRelServicesBuildings).</summary>
        public IfcStructuralAnalysisModel(IfcSpatialElement host, string name, IfcAnalysisModelTypeEnum type) : base(host.Database)
        {
            Name = name; mPredefinedType = type;
            new IfcRelServicesBuildings(this, host);
            // Falls back to a new world-XY local placement without a parent when the host has
            // none.
            mSharedPlacement = host.ObjectPlacement ?? new IfcLocalPlacement(null, new IfcAxis2Placement3D(Database, Plane.WorldXY));
        }
        /// <summary>
        /// Creates a world-XY placement without a parent on first use; later calls return the same
        /// object, so all items share it.
        /// </summary>
        public IfcObjectPlacement GetSharedPlacement()
        {
            if (mSharedPlacement == null) mSharedPlacement = new IfcLocalPlacement(null, new IfcAxis2Placement3D(Database, Plane.WorldXY));
            return mSharedPlacement;
        }
        /// <summary>
        /// The Contains check keeps LoadedBy free of duplicates, while Assign runs on every call.
        /// </summary>
        internal void AddLoadGroup(IfcStructuralLoadGroup group) { if (!mLoadedBy.Contains(group)) mLoadedBy.Add(group); Assign(group); }
        /// <summary>Assigns a group (load group or other) to this model.</summary>
        public void AddRelated(IfcGroup group) { if (group is IfcStructuralLoadGroup lg) AddLoadGroup(lg); else Assign(group); }
        /// <summary>The point connection within tolerance of point, or a new one with the given id.</summary>
        public IfcStructuralPointConnection FindOrCreatePoint(Point3d point, IfcBoundaryNodeCondition condition, double tolerance, int id)
        {
            foreach (IfcStructuralPointConnection pc in PointConnections)
                if (pc.Location.DistanceTo(point) <= tolerance) { if (condition != null && pc.AppliedCondition == null) pc.AppliedCondition = condition; return pc; }
            Point3d local = point;
            // New vertices are stored relative to the shared placement. Example: placement origin
            // (100, 0, 0) and point (105, 2, 0) give vertex (5, 2, 0), whose Location reads back
            // as (105, 2, 0).
            Transform t = GetSharedPlacement().Transform();
            Transform inverse;
            // When the transform has no inverse the point is stored unchanged, as if placement and
            // world frames coincided.
            if (t.TryGetInverse(out inverse)) local.Transform(inverse);
            // The new node assigns itself to the model, so later calls with nearby points find it
            // in PointConnections.
            IfcStructuralPointConnection result = new IfcStructuralPointConnection(this, new IfcVertexPoint(Database, local), id);
            if (condition != null) result.AppliedCondition = condition;
            return result;
        }
        protected override string BuildStringSTEP(ReleaseVersion release)
        {
            // Writes type, 2D plane orientation, load groups and results, empty lists as "$"; the
            // shared placement is appended only outside IFC2x3.
            string s = base.BuildStringSTEP(release) + ",." + mPredefinedType + ".," + Ref(mOrientationOf2DPlane) + "," + (mLoadedBy.Count == 0 ? "$" : Refs(mLoadedBy)) + "," + (mHasResults.Count == 0 ? "$" : Refs(mHasResults));
            return release == ReleaseVersion.IFC2x3 ? s : s + "," + Ref(mSharedPlacement);
        }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            mPredefinedType = ParserIfc.StripEnum(str, ref pos, len, IfcAnalysisModelTypeEnum.NOTDEFINED);
            mOrientationOf2DPlane = Link<IfcAxis2Placement3D>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            // AddRange appends to whatever the list already holds instead of replacing it.
            mLoadedBy.AddRange(Links<IfcStructuralLoadGroup>(dictionary, ParserSTEP.StripListLink(str, ref pos, len)));
            mHasResults.AddRange(Links<BaseClassIfc>(dictionary, ParserSTEP.StripListLink(str, ref pos, len)));
            // The shared placement is read only outside IFC2x3, matching BuildStringSTEP.
            if (release != ReleaseVersion.IFC2x3) mSharedPlacement = Link<IfcObjectPlacement>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
        }
    }

    // ---- loads
    [Serializable]
    public abstract partial class IfcStructuralLoad : BaseClassIfc
    {
        internal string mName = "";
        /// <summary>
        /// A null name is stored as an empty string, so Name never returns null.
        /// </summary>
        public string Name { get { return mName; } set { mName = value ?? ""; } }
        protected IfcStructuralLoad() : base() { }
        protected IfcStructuralLoad(DatabaseIfc db) : base(db) { }
        protected IfcStructuralLoad(DatabaseIfc db, IfcStructuralLoad l, DuplicateOptions options) : base(db, l, options) { mName = l.mName; }
        /// <summary>
        /// The name is the first attribute of every load; subclasses append their values after it.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return Str(mName); }
        /// <summary>
        /// Reads the name, the only base attribute, leaving pos at the start of the subclass
        /// fields.
        /// </summary>
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary) { mName = ParserSTEP.StripString(str, ref pos, len); }
    }
    [Serializable]
    public abstract partial class IfcStructuralLoadOrResult : IfcStructuralLoad
    {
        protected IfcStructuralLoadOrResult() : base() { }
        protected IfcStructuralLoadOrResult(DatabaseIfc db) : base(db) { }
        protected IfcStructuralLoadOrResult(DatabaseIfc db, IfcStructuralLoadOrResult l, DuplicateOptions options) : base(db, l, options) { }
    }
    [Serializable]
    public abstract partial class IfcStructuralLoadStatic : IfcStructuralLoadOrResult
    {
        protected IfcStructuralLoadStatic() : base() { }
        protected IfcStructuralLoadStatic(DatabaseIfc db) : base(db) { }
        protected IfcStructuralLoadStatic(DatabaseIfc db, IfcStructuralLoadStatic l, DuplicateOptions options) : base(db, l, options) { }
        /// <summary>Writes the doubles as optional measures, after the name.</summary>
        protected string Values(ReleaseVersion release, params double[] values) { return base.BuildStringSTEP(release) + "," + string.Join(",", values.Select(ParserSTEP.DoubleToString)); }
        /// <summary>
        /// Reads exactly count doubles in order; unset values, which StripDouble returns as NaN,
        /// become 0, so the properties never hold NaN after parsing.
        /// </summary>
        protected double[] ReadValues(string str, ref int pos, int len, int count)
        {
            double[] result = new double[count];
            for (int i = 0; i < count; i++) { double d = ParserSTEP.StripDouble(str, ref pos, len); result[i] = double.IsNaN(d) ? 0 : d; }
            return result;
        }
    }
    [Serializable]
    public partial class IfcStructuralLoadSingleForce : IfcStructuralLoadStatic
    {
        public double ForceX { get; set; }
        public double ForceY { get; set; }
        public double ForceZ { get; set; }
        public double MomentX { get; set; }
        public double MomentY { get; set; }
        public double MomentZ { get; set; }
        /// <summary>
        /// Packs and unpacks the three force components; setting it overwrites ForceX, ForceY and
        /// ForceZ together.
        /// </summary>
        public Vector3d Force { get { return new Vector3d(ForceX, ForceY, ForceZ); } set { ForceX = value.X; ForceY = value.Y; ForceZ = value.Z; } }
        public Vector3d Moment { get { return new Vector3d(MomentX, MomentY, MomentZ); } set { MomentX = value.X; MomentY = value.Y; MomentZ = value.Z; } }
        internal IfcStructuralLoadSingleForce() : base() { }
        /// <summary>
        /// Copies force and moment vectors from the source load.
        /// </summary>
        internal IfcStructuralLoadSingleForce(DatabaseIfc db, IfcStructuralLoadSingleForce l, DuplicateOptions options) : base(db, l, options) { Force = l.Force; Moment = l.Moment; }
        public IfcStructuralLoadSingleForce(DatabaseIfc db) : base(db) { }
        /// <summary>
        /// Six values in the order force x, y, z then moment x, y, z; ParseStepArguments reads them
        /// back in that order.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return Values(release, ForceX, ForceY, ForceZ, MomentX, MomentY, MomentZ); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            double[] v = ReadValues(str, ref pos, len, 6);
            ForceX = v[0]; ForceY = v[1]; ForceZ = v[2]; MomentX = v[3]; MomentY = v[4]; MomentZ = v[5];
        }
    }
    [Serializable]
    public partial class IfcStructuralLoadLinearForce : IfcStructuralLoadStatic
    {
        /// <summary>
        /// Starts as the zero vector, so an unset load writes six zeros.
        /// </summary>
        public Vector3d LinearForce { get; set; } = Vector3d.Zero;
        public Vector3d LinearMoment { get; set; } = Vector3d.Zero;
        internal IfcStructuralLoadLinearForce() : base() { }
        internal IfcStructuralLoadLinearForce(DatabaseIfc db, IfcStructuralLoadLinearForce l, DuplicateOptions options) : base(db, l, options) { LinearForce = l.LinearForce; LinearMoment = l.LinearMoment; }
        public IfcStructuralLoadLinearForce(DatabaseIfc db) : base(db) { }
        /// <summary>
        /// Linear force components first, then linear moment components.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return Values(release, LinearForce.X, LinearForce.Y, LinearForce.Z, LinearMoment.X, LinearMoment.Y, LinearMoment.Z); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            double[] v = ReadValues(str, ref pos, len, 6);
            LinearForce = new Vector3d(v[0], v[1], v[2]); LinearMoment = new Vector3d(v[3], v[4], v[5]);
        }
    }
    [Serializable]
    public partial class IfcStructuralLoadPlanarForce : IfcStructuralLoadStatic
    {
        /// <summary>
        /// Only a force vector; planar loads write three values.
        /// </summary>
        public Vector3d PlanarForce { get; set; } = Vector3d.Zero;
        internal IfcStructuralLoadPlanarForce() : base() { }
        internal IfcStructuralLoadPlanarForce(DatabaseIfc db, IfcStructuralLoadPlanarForce l, DuplicateOptions options) : base(db, l, options) { PlanarForce = l.PlanarForce; }
        public IfcStructuralLoadPlanarForce(DatabaseIfc db) : base(db) { }
        protected override string BuildStringSTEP(ReleaseVersion release) { return Values(release, PlanarForce.X, PlanarForce.Y, PlanarForce.Z); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            double[] v = ReadValues(str, ref pos, len, 3);
            PlanarForce = new Vector3d(v[0], v[1], v[2]);
        }
    }
    [Serializable]
    public partial class IfcStructuralLoadTemperature : IfcStructuralLoadStatic
    {
        /// <summary>
        /// Constant temperature change; DeltaTY and DeltaTZ are the changes along y and z, written
        /// in that order.
        /// </summary>
        public double DeltaTConstant { get; set; }
        public double DeltaTY { get; set; }
        public double DeltaTZ { get; set; }
        internal IfcStructuralLoadTemperature() : base() { }
        internal IfcStructuralLoadTemperature(DatabaseIfc db, IfcStructuralLoadTemperature l, DuplicateOptions options) : base(db, l, options) { DeltaTConstant = l.DeltaTConstant; DeltaTY = l.DeltaTY; DeltaTZ = l.DeltaTZ; }
        public IfcStructuralLoadTemperature(DatabaseIfc db, double t, double ty, double tz) : base(db) { DeltaTConstant = t; DeltaTY = ty; DeltaTZ = tz; }
        /// <summary>
        /// Writes the three temperature values after the name.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return Values(release, DeltaTConstant, DeltaTY, DeltaTZ); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            double[] v = ReadValues(str, ref pos, len, 3);
            DeltaTConstant = v[0]; DeltaTY = v[1]; DeltaTZ = v[2];
        }
    }
    [Serializable]
    public partial class IfcStructuralLoadSingleDisplacement : IfcStructuralLoadStatic
    {
        /// <summary>
        /// Translational then rotational displacement, both zero until set.
        /// </summary>
        public Vector3d Displacement { get; set; } = Vector3d.Zero;
        public Vector3d RotationalDisplacement { get; set; } = Vector3d.Zero;
        internal IfcStructuralLoadSingleDisplacement() : base() { }
        public IfcStructuralLoadSingleDisplacement(DatabaseIfc db) : base(db) { }
        /// <summary>
        /// Six values: translation x, y, z then rotation x, y, z.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return Values(release, Displacement.X, Displacement.Y, Displacement.Z, RotationalDisplacement.X, RotationalDisplacement.Y, RotationalDisplacement.Z); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            double[] v = ReadValues(str, ref pos, len, 6);
            Displacement = new Vector3d(v[0], v[1], v[2]); RotationalDisplacement = new Vector3d(v[3], v[4], v[5]);
        }
    }
    /// <summary>Loads given at locations (distances) along a member.</summary>
    [Serializable]
    public partial class IfcStructuralLoadConfiguration : IfcStructuralLoad
    {
        /// <summary>
        /// Kept in parallel with mLocations: value i applies at location i.
        /// </summary>
        internal List<IfcStructuralLoadOrResult> mValues = new List<IfcStructuralLoadOrResult>();
        internal List<double> mLocations = new List<double>();
        public List<IfcStructuralLoadOrResult> Values { get { return mValues; } }
        internal IfcStructuralLoadConfiguration() : base() { }
        /// <summary>
        /// The configuration is created in the load's database.
        /// </summary>
        public IfcStructuralLoadConfiguration(IfcStructuralLoadOrResult load, double location) : base(load.Database) { mValues.Add(load); mLocations.Add(location); }
        /// <summary>
        /// Adds the second load and location after the first, keeping both lists aligned.
        /// </summary>
        public IfcStructuralLoadConfiguration(IfcStructuralLoadOrResult load1, double location1, IfcStructuralLoadOrResult load2, double location2) : this(load1, location1) { mValues.Add(load2); mLocations.Add(location2); }
        protected override string BuildStringSTEP(ReleaseVersion release)
        {
            // Writes the loads as references, then the locations as a list in which each location
            // is wrapped in its own parentheses.
            return base.BuildStringSTEP(release) + "," + Refs(mValues) + ",(" + string.Join(",", mLocations.Select(x => "(" + ParserSTEP.DoubleToString(x) + ")")) + ")";
        }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            mValues.AddRange(Links<IfcStructuralLoadOrResult>(dictionary, ParserSTEP.StripListLink(str, ref pos, len)));
            // Locations come from splitting the whole list field and parsing each part as a
            // double.
            mLocations.AddRange(ParserSTEP.SplitList(ParserSTEP.StripField(str, ref pos, len)).Select(x => ParserSTEP.ParseDouble(x)));
        }
    }

    // ---- boundary conditions
    [Serializable]
    public abstract partial class IfcBoundaryCondition : BaseClassIfc
    {
        internal string mName = "";
        /// <summary>
        /// A null name is stored as an empty string, so the name is always written as a string.
        /// </summary>
        public string Name { get { return mName; } set { mName = value ?? ""; } }
        protected IfcBoundaryCondition() : base() { }
        protected IfcBoundaryCondition(DatabaseIfc db) : base(db) { }
        protected IfcBoundaryCondition(DatabaseIfc db, IfcBoundaryCondition c, DuplicateOptions options) : base(db, c, options) { mName = c.mName; }
        protected override string BuildStringSTEP(ReleaseVersion release) { return Str(mName); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary) { mName = ParserSTEP.StripString(str, ref pos, len); }
    }
    [Serializable]
    public partial class IfcBoundaryNodeCondition : IfcBoundaryCondition
    {
        /// <summary>
        /// A null stiffness means the direction is unset; ToStep writes it as "$".
        /// </summary>
        internal IfcTranslationalStiffnessSelect mTranslationalStiffnessX = null, mTranslationalStiffnessY = null, mTranslationalStiffnessZ = null;
        internal IfcRotationalStiffnessSelect mRotationalStiffnessX = null, mRotationalStiffnessY = null, mRotationalStiffnessZ = null;
        public IfcTranslationalStiffnessSelect TranslationalStiffnessX { get { return mTranslationalStiffnessX; } set { mTranslationalStiffnessX = value; } }
        public IfcTranslationalStiffnessSelect TranslationalStiffnessY { get { return mTranslationalStiffnessY; } set { mTranslationalStiffnessY = value; } }
        public IfcTranslationalStiffnessSelect TranslationalStiffnessZ { get { return mTranslationalStiffnessZ; } set { mTranslationalStiffnessZ = value; } }
        public IfcRotationalStiffnessSelect RotationalStiffnessX { get { return mRotationalStiffnessX; } set { mRotationalStiffnessX = value; } }
        public IfcRotationalStiffnessSelect RotationalStiffnessY { get { return mRotationalStiffnessY; } set { mRotationalStiffnessY = value; } }
        public IfcRotationalStiffnessSelect RotationalStiffnessZ { get { return mRotationalStiffnessZ; } set { mRotationalStiffnessZ = value; } }
        internal IfcBoundaryNodeCondition() : base() { }
        /// <summary>
        /// Shares the stiffness objects of the source rather than creating new ones.
        /// </summary>
        internal IfcBoundaryNodeCondition(DatabaseIfc db, IfcBoundaryNodeCondition c, DuplicateOptions options) : base(db, c, options)
        {
            mTranslationalStiffnessX = c.mTranslationalStiffnessX; mTranslationalStiffnessY = c.mTranslationalStiffnessY; mTranslationalStiffnessZ = c.mTranslationalStiffnessZ;
            mRotationalStiffnessX = c.mRotationalStiffnessX; mRotationalStiffnessY = c.mRotationalStiffnessY; mRotationalStiffnessZ = c.mRotationalStiffnessZ;
        }
        public IfcBoundaryNodeCondition(DatabaseIfc db) : base(db) { }
        /// <summary>
        /// Each bool makes a direction rigid when true and free when false; all six are set.
        /// </summary>
        public IfcBoundaryNodeCondition(DatabaseIfc db, string name, bool x, bool y, bool z, bool xx, bool yy, bool zz) : base(db)
        {
            Name = name;
            mTranslationalStiffnessX = new IfcTranslationalStiffnessSelect(x); mTranslationalStiffnessY = new IfcTranslationalStiffnessSelect(y); mTranslationalStiffnessZ = new IfcTranslationalStiffnessSelect(z);
            mRotationalStiffnessX = new IfcRotationalStiffnessSelect(xx); mRotationalStiffnessY = new IfcRotationalStiffnessSelect(yy); mRotationalStiffnessZ = new IfcRotationalStiffnessSelect(zz);
        }
        protected override string BuildStringSTEP(ReleaseVersion release)
        {
            // Writes the three translational stiffnesses, then the three rotational ones, each
            // converted for the target release.
            return base.BuildStringSTEP(release) + "," + IfcStiffnessSelect.ToStep(mTranslationalStiffnessX, release) + "," + IfcStiffnessSelect.ToStep(mTranslationalStiffnessY, release) + "," + IfcStiffnessSelect.ToStep(mTranslationalStiffnessZ, release)
                + "," + IfcStiffnessSelect.ToStep(mRotationalStiffnessX, release) + "," + IfcStiffnessSelect.ToStep(mRotationalStiffnessY, release) + "," + IfcStiffnessSelect.ToStep(mRotationalStiffnessZ, release);
        }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            // Each field is parsed independently; an empty field yields null.
            mTranslationalStiffnessX = IfcTranslationalStiffnessSelect.Parse(ParserSTEP.StripField(str, ref pos, len));
            mTranslationalStiffnessY = IfcTranslationalStiffnessSelect.Parse(ParserSTEP.StripField(str, ref pos, len));
            mTranslationalStiffnessZ = IfcTranslationalStiffnessSelect.Parse(ParserSTEP.StripField(str, ref pos, len));
            mRotationalStiffnessX = IfcRotationalStiffnessSelect.Parse(ParserSTEP.StripField(str, ref pos, len));
            mRotationalStiffnessY = IfcRotationalStiffnessSelect.Parse(ParserSTEP.StripField(str, ref pos, len));
            mRotationalStiffnessZ = IfcRotationalStiffnessSelect.Parse(ParserSTEP.StripField(str, ref pos, len));
        }
        /// <summary>
        /// Compares the six stiffness entries only; names are not compared.
        /// </summary>
        internal bool IsSame(IfcBoundaryNodeCondition other)
        {
            return IfcStiffnessSelect.Same(mTranslationalStiffnessX, other.mTranslationalStiffnessX) && IfcStiffnessSelect.Same(mTranslationalStiffnessY, other.mTranslationalStiffnessY) && IfcStiffnessSelect.Same(mTranslationalStiffnessZ, other.mTranslationalStiffnessZ)
                && IfcStiffnessSelect.Same(mRotationalStiffnessX, other.mRotationalStiffnessX) && IfcStiffnessSelect.Same(mRotationalStiffnessY, other.mRotationalStiffnessY) && IfcStiffnessSelect.Same(mRotationalStiffnessZ, other.mRotationalStiffnessZ);
        }
    }
    /// <summary>A stiffness given either as rigid/free (boolean) or as a value.</summary>
    [Serializable]
    public abstract class IfcStiffnessSelect
    {
        /// <summary>
        /// Used when mStiffness is NaN: true means fixed, false means free.
        /// </summary>
        internal bool mRigid = false;
        /// <summary>
        /// NaN means the direction is given as rigid or free; any other value is a numeric
        /// stiffness.
        /// </summary>
        internal double mStiffness = double.NaN;
        public bool Rigid { get { return mRigid; } }
        /// <summary>The stiffness value, or null when the direction is given as rigid or free.</summary>
        public IfcMeasureValue Stiffness { get { return double.IsNaN(mStiffness) ? null : CreateMeasure(mStiffness); } }
        internal abstract IfcMeasureValue CreateMeasure(double value);
        internal abstract string MeasureName { get; }
        /// <summary>
        /// Null writes "$". IFC2x3 has no typed select, so rigid writes "-1.", free "0." and a
        /// value plain. Later releases write IFCBOOLEAN(...) for the boolean form or the measure
        /// name around the value.
        /// </summary>
        internal static string ToStep(IfcStiffnessSelect s, ReleaseVersion release)
        {
            if (s == null) return "$";
            if (release == ReleaseVersion.IFC2x3) return double.IsNaN(s.mStiffness) ? (s.mRigid ? "-1." : "0.") : ParserSTEP.DoubleToString(s.mStiffness);
            return double.IsNaN(s.mStiffness) ? "IFCBOOLEAN(" + ParserSTEP.BoolToString(s.mRigid) + ")" : s.MeasureName + "(" + ParserSTEP.DoubleToString(s.mStiffness) + ")";
        }
        /// <summary>
        /// An IFCBOOLEAN field, in any case, sets rigid when it contains ".T.". Otherwise a number
        /// is parsed: a negative one means rigid, anything else is stored as stiffness, so an
        /// IFC2x3 "0." reads back as stiffness 0.
        /// </summary>
        internal static void Read(IfcStiffnessSelect s, string field)
        {
            if (field.StartsWith("IFCBOOLEAN", StringComparison.OrdinalIgnoreCase)) { s.mRigid = field.ToUpperInvariant().Contains(".T."); return; }
            double d = ParserSTEP.ParseDouble(field);
            if (d < 0) s.mRigid = true; else s.mStiffness = d;
        }
        internal static bool Same(IfcStiffnessSelect a, IfcStiffnessSelect b)
        {
            // Two nulls match; a null against a non-null does not.
            if (a == null || b == null) return a == null && b == null;
            // NaN is never equal to itself, so two unset stiffnesses are matched explicitly.
            return a.mRigid == b.mRigid && (a.mStiffness == b.mStiffness || (double.IsNaN(a.mStiffness) && double.IsNaN(b.mStiffness)));
        }
    }
    /// <summary>
    /// Stiffness against displacement; written with the linear stiffness measure type.
    /// </summary>
    [Serializable]
    public class IfcTranslationalStiffnessSelect : IfcStiffnessSelect
    {
        internal override string MeasureName { get { return "IFCLINEARSTIFFNESSMEASURE"; } }
        internal override IfcMeasureValue CreateMeasure(double value) { return new IfcLinearStiffnessMeasure(value); }
        public IfcTranslationalStiffnessSelect(bool rigid) { mRigid = rigid; }
        public IfcTranslationalStiffnessSelect(IfcLinearStiffnessMeasure stiffness) { mStiffness = stiffness.Measure; }
        public IfcTranslationalStiffnessSelect(double stiffness) { mStiffness = stiffness; }
        /// <summary>
        /// Starts from a free instance that Read then updates; an empty field returns null.
        /// </summary>
        internal static IfcTranslationalStiffnessSelect Parse(string field) { if (ParserSTEP.IsNull(field)) return null; IfcTranslationalStiffnessSelect s = new IfcTranslationalStiffnessSelect(false); Read(s, field); return s; }
    }
    /// <summary>
    /// Stiffness against rotation; written with the rotational stiffness measure type.
    /// </summary>
    [Serializable]
    public class IfcRotationalStiffnessSelect : IfcStiffnessSelect
    {
        internal override string MeasureName { get { return "IFCROTATIONALSTIFFNESSMEASURE"; } }
        internal override IfcMeasureValue CreateMeasure(double value) { return new IfcRotationalStiffnessMeasure(value); }
        public IfcRotationalStiffnessSelect(bool rigid) { mRigid = rigid; }
        public IfcRotationalStiffnessSelect(IfcRotationalStiffnessMeasure stiffness) { mStiffness = stiffness.Measure; }
        public IfcRotationalStiffnessSelect(double stiffness) { mStiffness = stiffness; }
        /// <summary>
        /// Same as the translational Parse: null for an empty field, otherwise a free instance
        /// updated by Read.
        /// </summary>
        internal static IfcRotationalStiffnessSelect Parse(string field) { if (ParserSTEP.IsNull(field)) return null; IfcRotationalStiffnessSelect s = new IfcRotationalStiffnessSelect(false); Read(s, field); return s; }
    }
    /// <summary>Offset of a member end from its point connection.</summary>
    [Serializable]
    public partial class IfcConnectionPointEccentricity : BaseClassIfc
    {
        /// <summary>
        /// Geometry point of the node's vertex; null when the connection has no vertex.
        /// </summary>
        internal IfcPoint mPointOnRelatingElement = null;
        /// <summary>
        /// NaN marks an unset offset component.
        /// </summary>
        internal double mEccentricityInX = double.NaN, mEccentricityInY = double.NaN, mEccentricityInZ = double.NaN;
        /// <summary>
        /// Unset components read as 0, so the vector is always finite.
        /// </summary>
        public Vector3d Eccentricity { get { return new Vector3d(double.IsNaN(mEccentricityInX) ? 0 : mEccentricityInX, double.IsNaN(mEccentricityInY) ? 0 : mEccentricityInY, double.IsNaN(mEccentricityInZ) ? 0 : mEccentricityInZ); } }
        internal IfcConnectionPointEccentricity() : base() { }
        /// <summary>
        /// Built in the connection's database; the offsets come from the member end's
        /// ExtremityAttributes.
        /// </summary>
        public IfcConnectionPointEccentricity(IfcStructuralPointConnection point, Tuple<double, double, double> eccentricity) : base(point.Database)
        {
            IfcVertexPoint v = point.Vertex;
            mPointOnRelatingElement = v == null ? null : v.VertexGeometry;
            mEccentricityInX = eccentricity.Item1; mEccentricityInY = eccentricity.Item2; mEccentricityInZ = eccentricity.Item3;
        }
        // IfcConnectionPointGeometry: PointOnRelatingElement, PointOnRelatedElement; then the three eccentricities
        protected override string BuildStringSTEP(ReleaseVersion release) { return Ref(mPointOnRelatingElement) + ",$," + Dbl(mEccentricityInX) + "," + Dbl(mEccentricityInY) + "," + Dbl(mEccentricityInZ); }
        /// <summary>
        /// Reads the relating point, skips the second point field that is written as "$", then
        /// reads the three offsets.
        /// </summary>
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            mPointOnRelatingElement = Link<IfcPoint>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            ParserSTEP.StripField(str, ref pos, len);
            mEccentricityInX = ParserSTEP.StripDouble(str, ref pos, len);
            mEccentricityInY = ParserSTEP.StripDouble(str, ref pos, len);
            mEccentricityInZ = ParserSTEP.StripDouble(str, ref pos, len);
        }
    }
}
