/*
 * Builds geometric representation contexts, shape representations, product shapes, mapped items,
 * styled items and layer assignments, and writes and reads them as STEP argument lists. FactoryIfc
 * caches one context per GeometricContextIdentifier and one sub-context per SubContextIdentifier.
 * For contexts it first reuses a matching one already in the database, and a new one is added to
 * the database context's list. Shape models register themselves in each item's Represents at
 * construction, on duplication and after parsing, and product representations register on each of
 * their shape models as they are added. Styled items and layer assignments keep the item's own
 * back-reference in step through a property setter and a collection subclass.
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
    public abstract partial class IfcRepresentationContext : BaseClassIfc
    {
        internal string mContextIdentifier = "", mContextType = "";
        protected IfcRepresentationContext() : base() { }
        protected IfcRepresentationContext(DatabaseIfc db) : base(db) { }
    }
    [Serializable]
    public partial class IfcGeometricRepresentationContext : IfcRepresentationContext
    {
        public enum GeometricContextIdentifier { Annotation, Model, Plan, NotDefined }
        /// <summary>
        /// Three by default; the public constructor sets two for the Plan identifier.
        /// </summary>
        internal int mCoordinateSpaceDimension = 3;
        /// <summary>
        /// Overwritten by the database tolerance in the public constructor.
        /// </summary>
        internal double mPrecision = 1e-5;
        internal IfcAxis2Placement mWorldCoordinateSystem = null;
        internal IfcDirection mTrueNorth = null;
        internal IfcGeometricRepresentationContext() : base() { }
        public IfcGeometricRepresentationContext(DatabaseIfc db, GeometricContextIdentifier id) : base(db)
        {
            // The enum name becomes the context type, for example Model gives "Model". FactoryIfc
            // finds existing contexts by comparing against id.ToString(), so the two must keep
            // matching.
            mContextType = id.ToString();
            mPrecision = db.Tolerance;
            // Always a 3D placement on the world XY plane, including for a Plan context of
            // dimension 2.
            mWorldCoordinateSystem = new IfcAxis2Placement3D(db, Plane.WorldXY);
            if (id == GeometricContextIdentifier.Plan) mCoordinateSpaceDimension = 2;
        }
        protected override string BuildStringSTEP(ReleaseVersion release)
        {
            // Order is identifier, type, dimension, precision, world coordinate system ("$" when
            // null, otherwise "#" and its StepId), then true north. ParseStepArguments reads the
            // same order.
            return Str(mContextIdentifier) + "," + Str(mContextType) + "," + mCoordinateSpaceDimension + "," + ParserSTEP.DoubleToString(mPrecision) + "," + (mWorldCoordinateSystem == null ? "$" : "#" + mWorldCoordinateSystem.StepId) + "," + Ref(mTrueNorth);
        }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            mContextIdentifier = ParserSTEP.StripString(str, ref pos, len);
            mContextType = ParserSTEP.StripString(str, ref pos, len);
            mCoordinateSpaceDimension = ParserSTEP.StripInt(str, ref pos, len);
            mPrecision = ParserSTEP.StripDouble(str, ref pos, len);
            mWorldCoordinateSystem = Link<IfcAxis2Placement>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            mTrueNorth = Link<IfcDirection>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
        }
    }
    [Serializable]
    public partial class IfcGeometricRepresentationSubContext : IfcGeometricRepresentationContext
    {
        public enum SubContextIdentifier { Axis, Body, Box, FootPrint, Reference, Profile, Annotation, Lighting, Clearance, CoG, SurveyPoints, Row, Plan, BoundingBox }
        internal IfcGeometricRepresentationContext mParentContext = null;
        /// <summary>
        /// Default view; the public constructor recomputes it from the identifier.
        /// </summary>
        internal string mTargetView = "MODEL_VIEW";
        /// <summary>
        /// Parses the stored identifier by enum name. For example "Axis" gives Axis, while an empty
        /// or unknown string falls back to Body.
        /// </summary>
        public SubContextIdentifier Identifier { get { SubContextIdentifier s; return Enum.TryParse(mContextIdentifier, out s) ? s : SubContextIdentifier.Body; } }
        internal IfcGeometricRepresentationSubContext() : base() { }
        /// <summary>
        /// Calls the parameterless base and adds itself to the parent's database, so parent must be
        /// non-null.
        /// </summary>
        public IfcGeometricRepresentationSubContext(IfcGeometricRepresentationContext parent, SubContextIdentifier id) : base()
        {
            parent.Database.Add(this);
            mParentContext = parent;
            // The context type is copied from the parent, which is why the factory lookup has to
            // exclude sub-contexts when it matches on type.
            mContextIdentifier = id.ToString(); mContextType = parent.mContextType;
            // Axis, FootPrint and Reference get GRAPH_VIEW and every other identifier gets
            // MODEL_VIEW; for example Body gives MODEL_VIEW.
            mTargetView = id == SubContextIdentifier.Axis || id == SubContextIdentifier.FootPrint || id == SubContextIdentifier.Reference ? "GRAPH_VIEW" : "MODEL_VIEW";
        }
        /// <summary>
        /// The four inherited attributes are written as "*" because they derive from the parent.
        /// Then come the parent reference, "$" for the target scale, the target view as an
        /// enumeration such as .MODEL_VIEW., and "$" for the user-defined view.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return Str(mContextIdentifier) + "," + Str(mContextType) + ",*,*,*,*," + Ref(mParentContext) + ",$,." + mTargetView + ".,$"; }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            mContextIdentifier = ParserSTEP.StripString(str, ref pos, len);
            mContextType = ParserSTEP.StripString(str, ref pos, len);
            // Skips the four derived fields written as "*", keeping pos aligned with the parent
            // reference.
            for (int i = 0; i < 4; i++) ParserSTEP.StripField(str, ref pos, len);
            mParentContext = Link<IfcGeometricRepresentationContext>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            // Skips the target scale before reading the target view enumeration; the trailing
            // user-defined view is not read.
            ParserSTEP.StripField(str, ref pos, len);
            mTargetView = ParserSTEP.StripEnum(str, ref pos, len);
        }
    }
    public partial class FactoryIfc
    {
        /// <summary>
        /// Per-factory caches filled on first request, so each identifier resolves to one object
        /// for the life of the factory.
        /// </summary>
        private Dictionary<IfcGeometricRepresentationContext.GeometricContextIdentifier, IfcGeometricRepresentationContext> mContexts = new Dictionary<IfcGeometricRepresentationContext.GeometricContextIdentifier, IfcGeometricRepresentationContext>();
        private Dictionary<IfcGeometricRepresentationSubContext.SubContextIdentifier, IfcGeometricRepresentationSubContext> mSubContexts = new Dictionary<IfcGeometricRepresentationSubContext.SubContextIdentifier, IfcGeometricRepresentationSubContext>();
        public IfcGeometricRepresentationContext GeometricRepresentationContext(IfcGeometricRepresentationContext.GeometricContextIdentifier id)
        {
            IfcGeometricRepresentationContext c;
            if (!mContexts.TryGetValue(id, out c))
            {
                // Looks for an existing top-level context whose type is the enum name.
                // Sub-contexts are excluded because they copy their parent's type and would
                // otherwise match.
                c = mDatabase.Objects.OfType<IfcGeometricRepresentationContext>().FirstOrDefault(x => !(x is IfcGeometricRepresentationSubContext) && x.mContextType == id.ToString());
                if (c == null)
                {
                    c = new IfcGeometricRepresentationContext(mDatabase, id);
                    // A new context is listed on the database's context only when one exists and
                    // does not already hold it.
                    if (mDatabase.mContext != null && !mDatabase.mContext.mRepresentationContexts.Contains(c)) mDatabase.mContext.mRepresentationContexts.Add(c);
                }
                // Cached whether it was found or created, so later calls skip both the search and
                // the creation.
                mContexts[id] = c;
            }
            return c;
        }
        /// <summary>The model sub-context with this identifier, made on first use.</summary>
        public IfcGeometricRepresentationSubContext SubContext(IfcGeometricRepresentationSubContext.SubContextIdentifier id)
        {
            IfcGeometricRepresentationSubContext c;
            if (!mSubContexts.TryGetValue(id, out c))
                mSubContexts[id] = c = new IfcGeometricRepresentationSubContext(GeometricRepresentationContext(IfcGeometricRepresentationContext.GeometricContextIdentifier.Model), id);
            return c;
        }
        /// <summary>
        /// Creates one +Z direction on first access and returns that same instance afterwards.
        /// </summary>
        public IfcDirection ZAxis { get { return mZAxis ?? (mZAxis = new IfcDirection(mDatabase, Vector3d.ZAxis)); } }
        private IfcDirection mZAxis = null;
    }

    /// <summary>A representation: its context, identifier, type and items.</summary>
    [Serializable]
    public abstract partial class IfcRepresentation : BaseClassIfc, IfcLayeredItem
    {
        internal IfcRepresentationContext mContextOfItems = null;
        internal string mRepresentationIdentifier = "", mRepresentationType = "";
        internal SET<IfcRepresentationItem> mItems = new SET<IfcRepresentationItem>();
        internal List<IfcProductRepresentation> mOfProductRepresentation = new List<IfcProductRepresentation>();
        public SET<IfcRepresentationItem> Items { get { return mItems; } }
        protected IfcRepresentation() : base() { }
        /// <summary>
        /// The database is taken from the first item, so items must contain at least one element or
        /// First throws.
        /// </summary>
        protected IfcRepresentation(IfcRepresentationContext context, IEnumerable<IfcRepresentationItem> items, string identifier, string type) : base(items.First().Database)
        {
            mContextOfItems = context; mRepresentationIdentifier = identifier; mRepresentationType = type;
            // Goes through AddItem, so null entries are dropped rather than stored.
            foreach (IfcRepresentationItem i in items) AddItem(i);
        }
        protected IfcRepresentation(DatabaseIfc db, IfcRepresentation r, DuplicateOptions options) : base(db, r, options)
        {
            // The context and each item are duplicated into db through the factory, so the copy
            // refers to objects of the target database.
            mContextOfItems = db.Factory.Duplicate(r.mContextOfItems, options); mRepresentationIdentifier = r.mRepresentationIdentifier; mRepresentationType = r.mRepresentationType;
            foreach (IfcRepresentationItem i in r.mItems) AddItem(db.Factory.Duplicate(i, options));
        }
        internal void AddItem(IfcRepresentationItem item) { if (item == null) return; mItems.Add(item); }
        /// <summary>
        /// Order is context, identifier, type, then the item references; ParseStepArguments reads
        /// them in the same order.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return Ref(mContextOfItems) + "," + Str(mRepresentationIdentifier) + "," + Str(mRepresentationType) + "," + Refs(mItems); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            mContextOfItems = Link<IfcRepresentationContext>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            mRepresentationIdentifier = ParserSTEP.StripString(str, ref pos, len);
            mRepresentationType = ParserSTEP.StripString(str, ref pos, len);
            mItems.AddRange(Links<IfcRepresentationItem>(dictionary, ParserSTEP.StripListLink(str, ref pos, len)));
        }
    }
    [Serializable]
    public abstract partial class IfcShapeModel : IfcRepresentation
    {
        protected IfcShapeModel() : base() { }
        /// <summary>
        /// Registers this shape model in the Represents collection of each given item after the
        /// base constructor has stored them.
        /// </summary>
        protected IfcShapeModel(IfcRepresentationContext context, IEnumerable<IfcRepresentationItem> items, string identifier, string type) : base(context, items, identifier, type) { foreach (IfcRepresentationItem i in items) i.Represents.Add(this); }
        /// <summary>
        /// Walks mItems, which at this point hold the duplicated items rather than the source ones.
        /// </summary>
        protected IfcShapeModel(DatabaseIfc db, IfcShapeModel m, DuplicateOptions options) : base(db, m, options) { foreach (IfcRepresentationItem i in mItems) i.Represents.Add(this); }
        /// <summary>
        /// Rebuilds the item-to-representation links once parsing has resolved the items.
        /// </summary>
        internal override void PostParse() { foreach (IfcRepresentationItem i in mItems) i.Represents.Add(this); }
    }
    [Serializable]
    public partial class IfcShapeRepresentation : IfcShapeModel
    {
        internal IfcShapeRepresentation() : base() { }
        internal IfcShapeRepresentation(DatabaseIfc db, IfcShapeRepresentation r, DuplicateOptions options) : base(db, r, options) { }
        public IfcShapeRepresentation(IfcRepresentationContext context, IfcRepresentationItem item, string identifier, string type) : base(context, new[] { item }, identifier, type) { }
        public IfcShapeRepresentation(IfcRepresentationContext context, IEnumerable<IfcRepresentationItem> items, string identifier, string type) : base(context, items, identifier, type) { }
        /// <summary>Body representation of an item, its type chosen from the item's kind.</summary>
        public IfcShapeRepresentation(IfcGeometricRepresentationItem item)
            : base(item.Database.Factory.SubContext(item is IfcCurve ? IfcGeometricRepresentationSubContext.SubContextIdentifier.Axis : IfcGeometricRepresentationSubContext.SubContextIdentifier.Body), new[] { item }, item is IfcCurve ? "Axis" : "Body", TypeOf(item)) { }
        /// <summary>
        /// Checks run in the order written and the first match wins. For example an
        /// IfcExtrudedAreaSolid gives "SweptSolid", and an item matching no check gives "Body".
        /// </summary>
        internal static string TypeOf(IfcRepresentationItem item)
        {
            if (item is IfcCurve) return "Curve3D";
            if (item is IfcTessellatedItem) return "Tessellation";
            if (item is IfcExtrudedAreaSolid) return "SweptSolid";
            if (item is IfcBooleanResult) return "Clipping";
            if (item is IfcFacetedBrep) return "Brep";
            if (item is IfcShellBasedSurfaceModel || item is IfcFaceBasedSurfaceModel) return "SurfaceModel";
            if (item is IfcMappedItem) return "MappedRepresentation";
            if (item is IfcGeometricSet) return "GeometricSet";
            return "Body";
        }
    }
    [Serializable]
    public partial class IfcTopologyRepresentation : IfcShapeModel
    {
        internal IfcTopologyRepresentation() : base() { }
        internal IfcTopologyRepresentation(DatabaseIfc db, IfcTopologyRepresentation r, DuplicateOptions options) : base(db, r, options) { }
        /// <summary>
        /// The identifier is always "Reference". The type comes from the item: a vertex gives
        /// "Vertex", an edge "Edge", a face "Face", and anything else "Undefined".
        /// </summary>
        public IfcTopologyRepresentation(IfcRepresentationContext context, IfcTopologicalRepresentationItem item) : base(context, new IfcRepresentationItem[] { item }, "Reference", item is IfcVertex ? "Vertex" : item is IfcEdge ? "Edge" : item is IfcFace ? "Face" : "Undefined") { }
    }
    /// <summary>Representation of a product, through its representations.</summary>
    [Serializable]
    public abstract partial class IfcProductRepresentation : BaseClassIfc
    {
        internal string mName = "", mDescription = "";
        internal LIST<IfcShapeModel> mRepresentations = new LIST<IfcShapeModel>();
        internal SET<IfcProduct> mShapeOfProduct = new SET<IfcProduct>();
        public LIST<IfcShapeModel> Representations { get { return mRepresentations; } }
        public SET<IfcProduct> ShapeOfProduct { get { return mShapeOfProduct; } }
        protected IfcProductRepresentation() : base() { }
        /// <summary>
        /// The database comes from the first representation, so the sequence must not be empty.
        /// </summary>
        protected IfcProductRepresentation(IEnumerable<IfcShapeModel> representations) : base(representations.First().Database) { foreach (IfcShapeModel m in representations) Add(m); }
        protected IfcProductRepresentation(DatabaseIfc db, IfcProductRepresentation r, DuplicateOptions options) : base(db, r, options) { foreach (IfcShapeModel m in r.mRepresentations) Add(db.Factory.Duplicate(m, options)); }
        /// <summary>
        /// Records both directions in one step and does not check for duplicates.
        /// </summary>
        internal void Add(IfcShapeModel m) { mRepresentations.Add(m); m.mOfProductRepresentation.Add(this); }
        protected override string BuildStringSTEP(ReleaseVersion release) { return Str(mName) + "," + Str(mDescription) + "," + Refs(mRepresentations); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            mName = ParserSTEP.StripString(str, ref pos, len);
            mDescription = ParserSTEP.StripString(str, ref pos, len);
            // Parsing goes through Add, so each shape model's back-reference is set here rather
            // than in a later PostParse.
            foreach (IfcShapeModel m in Links<IfcShapeModel>(dictionary, ParserSTEP.StripListLink(str, ref pos, len))) Add(m);
        }
    }
    [Serializable]
    public partial class IfcProductDefinitionShape : IfcProductRepresentation
    {
        internal IfcProductDefinitionShape() : base() { }
        internal IfcProductDefinitionShape(DatabaseIfc db, IfcProductDefinitionShape s, DuplicateOptions options) : base(db, s, options) { }
        public IfcProductDefinitionShape(IfcShapeModel representation) : base(new[] { representation }) { }
        public IfcProductDefinitionShape(IEnumerable<IfcShapeModel> representations) : base(representations) { }
    }
    [Serializable]
    public partial class IfcRepresentationMap : BaseClassIfc
    {
        internal IfcAxis2Placement mMappingOrigin = null;
        internal IfcShapeModel mMappedRepresentation = null;
        public IfcShapeModel MappedRepresentation { get { return mMappedRepresentation; } }
        internal IfcRepresentationMap() : base() { }
        public IfcRepresentationMap(IfcAxis2Placement origin, IfcShapeModel representation) : base(representation.Database) { mMappingOrigin = origin; mMappedRepresentation = representation; }
        /// <summary>
        /// The origin is written as "#" plus its StepId rather than through Ref, so mMappingOrigin
        /// must be set before writing.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return "#" + mMappingOrigin.StepId + "," + Ref(mMappedRepresentation); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            mMappingOrigin = Link<IfcAxis2Placement>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            mMappedRepresentation = Link<IfcShapeModel>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
        }
    }
    [Serializable]
    public partial class IfcMappedItem : IfcRepresentationItem
    {
        internal IfcRepresentationMap mMappingSource = null;
        internal IfcCartesianTransformationOperator mMappingTarget = null;
        public IfcRepresentationMap MappingSource { get { return mMappingSource; } }
        public IfcCartesianTransformationOperator MappingTarget { get { return mMappingTarget; } set { mMappingTarget = value; } }
        internal IfcMappedItem() : base() { }
        public IfcMappedItem(IfcRepresentationMap source, IfcCartesianTransformationOperator target) : base(source.Database) { mMappingSource = source; mMappingTarget = target; }
        protected override string BuildStringSTEP(ReleaseVersion release) { return Ref(mMappingSource) + "," + Ref(mMappingTarget); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            mMappingSource = Link<IfcRepresentationMap>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            mMappingTarget = Link<IfcCartesianTransformationOperator>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
        }
    }

    /// <summary>Presentation style (or style set) assigned to an item.</summary>
    public interface IfcStyleAssignmentSelect : IBaseClassIfc { }
    [Serializable]
    public partial class IfcStyledItem : IfcRepresentationItem
    {
        internal IfcRepresentationItem mItem = null;
        internal List<IfcStyleAssignmentSelect> mStyles = new List<IfcStyleAssignmentSelect>();
        internal string mName = "";
        /// <summary>
        /// Clears the old item's mStyledByItem only if it still points here, then points the new
        /// item at this. For example, moving from item A to item B leaves A unstyled by this and B
        /// styled by it.
        /// </summary>
        public IfcRepresentationItem Item { get { return mItem; } set { if (mItem != null && mItem.mStyledByItem == this) mItem.mStyledByItem = null; mItem = value; if (value != null) value.mStyledByItem = this; } }
        public List<IfcStyleAssignmentSelect> Styles { get { return mStyles; } }
        public string Name { get { return mName; } set { mName = value ?? ""; } }
        /// <summary>Style state carried while geometry is generated.</summary>
        public class StyleSettings { public System.Drawing.Color Colour = System.Drawing.Color.Empty; public double Transparency = 0; }
        internal IfcStyledItem() : base() { }
        internal IfcStyledItem(DatabaseIfc db, IfcStyledItem s, DuplicateOptions options) : base(db, s, options) { mStyles.AddRange(s.mStyles.Select(x => db.Factory.Duplicate(x as BaseClassIfc, options) as IfcStyleAssignmentSelect)); mName = s.mName; }
        /// <summary>
        /// Assigns through the Item property so the item's mStyledByItem is set as well.
        /// </summary>
        public IfcStyledItem(IfcRepresentationItem item, IfcStyleAssignmentSelect style) : base(item.Database) { Item = item; mStyles.Add(style); }
        public IfcStyledItem(IfcRepresentationItem item, IEnumerable<IfcStyleAssignmentSelect> styles) : base(item.Database) { Item = item; mStyles.AddRange(styles); }
        /// <summary>
        /// Equal when the other styled item has the same number of styles and each pair in order
        /// has the same StepId. The item and name are not compared, and styles #5,#7 do not equal
        /// #7,#5.
        /// </summary>
        internal override bool CompareTo(BaseClassIfc other, double tol) { return other is IfcStyledItem s && s.mStyles.Count == mStyles.Count && s.mStyles.Zip(mStyles, (a, b) => a.StepId == b.StepId).All(x => x); }
        protected override string BuildStringSTEP(ReleaseVersion release) { return Ref(mItem) + ",(" + string.Join(",", mStyles.Select(x => "#" + x.StepId)) + ")," + Str(mName); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            // Goes through the Item setter, so the item's back-reference is restored during
            // parsing.
            Item = Link<IfcRepresentationItem>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            mStyles.AddRange(Links<IfcStyleAssignmentSelect>(dictionary, ParserSTEP.StripListLink(str, ref pos, len)));
            mName = ParserSTEP.StripString(str, ref pos, len);
        }
    }
    [Serializable]
    public partial class IfcPresentationLayerAssignment : BaseClassIfc
    {
        internal string mName = "", mDescription = "", mIdentifier = "";
        /// <summary>
        /// Every constructor creates this with the owning layer, and LayerItems needs that owner to
        /// update items.
        /// </summary>
        internal LayerItems mAssignedItems;
        public LayerItems AssignedItems { get { return mAssignedItems; } }
        /// <summary>Items of a layer; adding or removing keeps each item's LayerAssignment in step.</summary>
        public class LayerItems : System.Collections.ObjectModel.Collection<IfcLayeredItem>
        {
            private readonly IfcPresentationLayerAssignment mOwner;
            internal LayerItems(IfcPresentationLayerAssignment owner) { mOwner = owner; }
            /// <summary>
            /// Collection.Add and Insert both route through here. A representation item's
            /// LayerAssignment is pointed at this layer, while other layered items are only listed.
            /// </summary>
            protected override void InsertItem(int index, IfcLayeredItem item) { base.InsertItem(index, item); if (item is IfcRepresentationItem ri) ri.LayerAssignment = mOwner; }
            /// <summary>
            /// Clears LayerAssignment only when it still names this layer, so an item since moved
            /// to another layer keeps that assignment.
            /// </summary>
            protected override void RemoveItem(int index) { if (this[index] is IfcRepresentationItem ri && ri.LayerAssignment == mOwner) ri.LayerAssignment = null; base.RemoveItem(index); }
            public void AddRange(IEnumerable<IfcLayeredItem> items) { foreach (IfcLayeredItem i in items) Add(i); }
            public void AddRange(IEnumerable<IfcRepresentationItem> items) { foreach (IfcRepresentationItem i in items) Add(i); }
        }
        internal IfcPresentationLayerAssignment() : base() { mAssignedItems = new LayerItems(this); }
        /// <summary>
        /// Copies the name, description and identifier but starts with an empty item collection.
        /// </summary>
        internal IfcPresentationLayerAssignment(DatabaseIfc db, IfcPresentationLayerAssignment l, DuplicateOptions options) : base(db, l, options) { mAssignedItems = new LayerItems(this); mName = l.mName; mDescription = l.mDescription; mIdentifier = l.mIdentifier; }
        public IfcPresentationLayerAssignment(DatabaseIfc db, string name) : base(db) { mAssignedItems = new LayerItems(this); mName = name; }
        public string Name { get { return mName; } set { mName = value ?? ""; } }
        /// <summary>
        /// Order is name, description, the assigned item references in collection order, then
        /// identifier.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return Str(mName) + "," + Str(mDescription) + ",(" + string.Join(",", mAssignedItems.Select(x => "#" + x.StepId)) + ")," + Str(mIdentifier); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            mName = ParserSTEP.StripString(str, ref pos, len);
            mDescription = ParserSTEP.StripString(str, ref pos, len);
            // Each parsed item is added through the collection, so representation items get their
            // LayerAssignment during parsing.
            foreach (IfcLayeredItem i in Links<IfcLayeredItem>(dictionary, ParserSTEP.StripListLink(str, ref pos, len))) mAssignedItems.Add(i);
            mIdentifier = ParserSTEP.StripString(str, ref pos, len);
        }
    }
}
