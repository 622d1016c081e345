/*
 * Models the IFC object hierarchy, from rooted entities through products, building elements,
 * element types, contexts, spatial structure, grids and groups. Each level reads and writes its
 * own STEP attributes. Every BuildStringSTEP appends its attributes after its base class's text,
 * and every ParseStepArguments calls the base first, so a record is read left to right in the same
 * positional order it is written. Objects are linked through relationship entities: the methods
 * that add to a relation reuse the first relation already held and create one only when none
 * exists. The public beam, column, wall and slab constructors derive a local placement from Rhino
 * geometry, place the product in its host, attach its type and build an axis or extruded body from
 * the type's material.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using ZenviNia.STEP;

namespace ZenviNia.Ifc
{
    /// <summary>Entities with a GlobalId, name and description.</summary>
    [Serializable]
    public abstract partial class IfcRoot : BaseClassIfc
    {
        /// <summary>
        /// Each new root gets a fresh Guid, encoded through ParserIfc into text form. Reading a
        /// STEP record replaces it with the stored text, and the duplicating constructor copies it,
        /// so a duplicate shares its source's id.
        /// </summary>
        internal string mGlobalId = ParserIfc.EncodeGuid(System.Guid.NewGuid());
        /// <summary>
        /// Both start empty, and their setters turn null into an empty string, so code reading them
        /// through the properties gets an empty string rather than null.
        /// </summary>
        internal string mName = "", mDescription = "";
        /// <summary>
        /// The setter stores the text as given; the Guid property below decodes this same text on
        /// every read, so both views agree.
        /// </summary>
        public string GlobalId { get { return mGlobalId; } set { mGlobalId = value; } }
        /// <summary>The GlobalId as a Guid; an empty Guid keeps the (unique) id the entity has.</summary>
        public Guid Guid { get { return ParserIfc.DecodeGuid(mGlobalId); } set { if (value != Guid.Empty) mGlobalId = ParserIfc.EncodeGuid(value); } }
        public string Name { get { return mName; } set { mName = value ?? ""; } }
        public string Description { get { return mDescription; } set { mDescription = value ?? ""; } }
        /// <summary>
        /// Only the reference is kept. It is written as the second attribute and resolved against
        /// the parse dictionary when reading.
        /// </summary>
        internal IfcOwnerHistory mOwnerHistory = null;
        public IfcOwnerHistory OwnerHistory { get { return mOwnerHistory; } set { mOwnerHistory = value; } }
        protected IfcRoot() : base() { }
        protected IfcRoot(DatabaseIfc db) : base(db) { }
        /// <summary>
        /// Copies GlobalId, Name and Description, but not the owner history, which stays null on
        /// the copy.
        /// </summary>
        protected IfcRoot(DatabaseIfc db, IfcRoot r, DuplicateOptions options) : base(db, r, options) { mGlobalId = r.mGlobalId; mName = r.mName; mDescription = r.mDescription; }
        /// <summary>
        /// Writes the four IfcRoot attributes in schema order: GlobalId, OwnerHistory, Name,
        /// Description. Subclasses append their own attributes after this text with a leading
        /// comma.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return Str(mGlobalId) + "," + Ref(mOwnerHistory) + "," + Str(mName) + "," + Str(mDescription); }
        /// <summary>
        /// Reads the same four attributes in the order BuildStringSTEP writes them. Each Strip call
        /// advances pos past its field, so subclasses must call this first and then read their own
        /// fields from where it stops.
        /// </summary>
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            mGlobalId = ParserSTEP.StripString(str, ref pos, len);
            // StripLink takes the referenced entity number, and the link is resolved against the
            // dictionary of parsed entities passed in.
            mOwnerHistory = Link<IfcOwnerHistory>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            mName = ParserSTEP.StripString(str, ref pos, len);
            mDescription = ParserSTEP.StripString(str, ref pos, len);
        }
        /// <summary>Information a placement resolution may carry through representation items.</summary>
        public class PlacementContext { public Transform Transform = Transform.Identity; }
        /// <summary>Options for converting items to tessellated geometry.</summary>
        public class TessellationOptions
        {
            /// <summary>
            /// May be null; Tolerance below then falls back to a fixed value.
            /// </summary>
            public IfcRepresentationItem.GeometryGenerateOptions GenerateOptions;
            /// <summary>
            /// Release defaults to IFC4, and Cache stays null until a caller supplies a
            /// GeometryCache.
            /// </summary>
            public ReleaseVersion Release = ReleaseVersion.IFC4;
            public IfcProduct.GeometryCache Cache = null;
            /// <summary>
            /// Example: with no generate options the tolerance is 1e-5; otherwise the options' own
            /// Tolerance is passed through unchanged.
            /// </summary>
            public double Tolerance { get { return GenerateOptions == null ? 1e-5 : GenerateOptions.Tolerance; } }
            public TessellationOptions(IfcRepresentationItem.GeometryGenerateOptions options) { GenerateOptions = options; }
        }
    }

    [Serializable]
    public abstract partial class IfcObjectDefinition : IfcRoot
    {
        /// <summary>
        /// These lists and fields are back-references to relationship entities that name this
        /// object, not attributes written by BuildStringSTEP.
        /// </summary>
        internal List<IfcRelNests> mIsNestedBy = new List<IfcRelNests>();
        internal List<IfcRelAggregates> mIsDecomposedBy = new List<IfcRelAggregates>();
        /// <summary>
        /// The aggregation holding this object as a part is kept as a single reference, while
        /// IsDecomposedBy, the aggregations it owns, is a list.
        /// </summary>
        internal IfcRelAggregates mDecomposes = null;
        internal List<IfcRelAssignsToGroup> mHasAssignments = new List<IfcRelAssignsToGroup>();
        /// <summary>
        /// Shared by occurrences and types: GetMaterialSelect and SetMaterialSelect read and
        /// replace the material through this one association.
        /// </summary>
        internal IfcRelAssociatesMaterial mMaterialAssociation = null;
        public List<IfcRelNests> IsNestedBy { get { return mIsNestedBy; } }
        public IfcRelAggregates Decomposes { get { return mDecomposes; } }
        protected IfcObjectDefinition() : base() { }
        protected IfcObjectDefinition(DatabaseIfc db) : base(db) { }
        protected IfcObjectDefinition(DatabaseIfc db, IfcObjectDefinition o, DuplicateOptions options) : base(db, o, options) { }
        /// <summary>Material associated through IfcRelAssociatesMaterial.</summary>
        internal IfcMaterialSelect GetMaterialSelect() { return mMaterialAssociation == null ? null : mMaterialAssociation.RelatingMaterial; }
        /// <summary>
        /// Replacing the material first removes this object from the old association's related
        /// objects and clears the field, so the old relation no longer lists it. Passing null only
        /// removes the material.
        /// </summary>
        internal void SetMaterialSelect(IfcMaterialSelect value)
        {
            if (mMaterialAssociation != null) { mMaterialAssociation.mRelatedObjects.Remove(this); mMaterialAssociation = null; }
            // The new association is created and not kept here; linking it into
            // mMaterialAssociation is left to the relationship's constructor.
            if (value != null) new IfcRelAssociatesMaterial(value, this);
        }
        /// <summary>
        /// Resolves the primary material of the associated select; with no association, null is
        /// passed to PrimaryMaterial.
        /// </summary>
        public IfcMaterial Material { get { return IfcMaterialSelectExtensions.PrimaryMaterial(GetMaterialSelect()); } }
        /// <summary>Objects aggregated below this one.</summary>
        public IEnumerable<IfcObjectDefinition> ChildElements { get { return mIsDecomposedBy.SelectMany(x => x.RelatedObjects); } }
        /// <summary>
        /// Adds o as a part of this object, reusing the first aggregation relation already held, so
        /// all parts added this way share one IfcRelAggregates.
        /// </summary>
        public void AddAggregated(IfcObjectDefinition o)
        {
            IfcRelAggregates rel = mIsDecomposedBy.FirstOrDefault();
            // With no relation yet, a new one is made holding this object and o together.
            if (rel == null) rel = new IfcRelAggregates(this, o);
            else rel.Add(o);
        }
        /// <summary>The spatial element or context this object is placed in, if any.</summary>
        internal IfcObjectDefinition Host()
        {
            // Aggregation is checked before spatial containment, so an object that is both
            // aggregated and contained reports its aggregating parent.
            if (mDecomposes != null) return mDecomposes.RelatingObject;
            IfcProduct p = this as IfcProduct;
            // Only products carry a spatial containment; for other definitions the cast gives null
            // and the method falls through to null.
            if (p != null && p.mContainedInStructure != null) return p.mContainedInStructure.RelatingStructure;
            return null;
        }
    }

    [Serializable]
    public abstract partial class IfcObject : IfcObjectDefinition
    {
        internal string mObjectType = "";
        internal IfcRelDefinesByType mIsTypedBy = null;
        public string ObjectType { get { return mObjectType; } set { mObjectType = value ?? ""; } }
        public IfcTypeObject RelatingType
        {
            get { return mIsTypedBy == null ? null : mIsTypedBy.RelatingType; }
            // Changing the type removes this object from the old typing relation's list and clears
            // the field, then asks the new type to add it. Setting null leaves the object untyped.
            set { if (mIsTypedBy != null) mIsTypedBy.mRelatedObjects.Remove(this); mIsTypedBy = null; if (value != null) value.AddTyped(this); }
        }
        protected IfcObject() : base() { }
        protected IfcObject(DatabaseIfc db) : base(db) { }
        /// <summary>
        /// Copies ObjectType only; the typing relation is not carried over to the copy.
        /// </summary>
        protected IfcObject(DatabaseIfc db, IfcObject o, DuplicateOptions options) : base(db, o, options) { mObjectType = o.mObjectType; }
        /// <summary>
        /// ObjectType is written as the fifth attribute, after the four IfcRoot attributes.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + Str(mObjectType); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            // Base attributes are read first, so pos is at ObjectType when it is read.
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            mObjectType = ParserSTEP.StripString(str, ref pos, len);
        }
    }

    /// <summary>Objects with a placement and a shape.</summary>
    [Serializable]
    public abstract partial class IfcProduct : IfcObject, IfcStructuralActivityAssignmentSelect
    {
        /// <summary>
        /// Placement and representation are the two attributes IfcProduct adds after ObjectType.
        /// Containment and product assignments are inverse links filled by relationships.
        /// </summary>
        internal IfcObjectPlacement mObjectPlacement = null;
        internal IfcProductDefinitionShape mRepresentation = null;
        internal IfcRelContainedInSpatialStructure mContainedInStructure = null;
        internal List<IfcRelAssignsToProduct> mReferencedBy = new List<IfcRelAssignsToProduct>();
        public IfcObjectPlacement ObjectPlacement { get { return mObjectPlacement; } set { mObjectPlacement = value; } }
        public IfcProductDefinitionShape Representation
        {
            get { return mRepresentation; }
            // The setter keeps the shape's mShapeOfProduct list in step with this product: it
            // leaves the previous shape's list and joins the new one's, so the shape side tracks
            // every product that uses it.
            set { if (mRepresentation != null) mRepresentation.mShapeOfProduct.Remove(this); mRepresentation = value; if (value != null) value.mShapeOfProduct.Add(this); }
        }
        protected IfcProduct() : base() { }
        protected IfcProduct(DatabaseIfc db) : base(db) { }
        protected IfcProduct(DatabaseIfc db, IfcProduct p, DuplicateOptions options) : base(db, p, options)
        {
            // The database factory duplicates the placement and shape with the given options. They
            // are assigned through the properties, so the copy is registered on the duplicated
            // shape's product list.
            if (p.mObjectPlacement != null) ObjectPlacement = db.Factory.Duplicate(p.mObjectPlacement, options);
            if (p.mRepresentation != null) Representation = db.Factory.Duplicate(p.mRepresentation, options);
        }
        /// <summary>Places the product in host: a spatial element contains it, other hosts aggregate it.</summary>
        protected IfcProduct(IfcObjectDefinition host, IfcObjectPlacement placement, IfcProductDefinitionShape representation) : base(host.Database)
        {
            // Placement and representation are set before the product is linked to its host.
            // Either may be null; subclasses here pass a null shape and assign it afterwards.
            ObjectPlacement = placement;
            Representation = representation;
            // A spatial host contains a non-spatial product, such as a beam in a storey. A spatial
            // product under a spatial host, such as a storey under a building, or any product
            // under a non-spatial host, is aggregated instead.
            if (host is IfcSpatialElement spatial && !(this is IfcSpatialElement)) spatial.AddElement(this);
            else host.AddAggregated(this);
        }
        /// <summary>
        /// Appends ObjectPlacement and Representation as references after ObjectType.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + Ref(mObjectPlacement) + "," + Ref(mRepresentation); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            // Parsing goes through the properties, so reading a record also registers this product
            // on its shape's product list.
            ObjectPlacement = Link<IfcObjectPlacement>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            Representation = Link<IfcProductDefinitionShape>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
        }
        /// <summary>The product's placement as a plane in world coordinates.</summary>
        public Plane PlacementPlane() { return mObjectPlacement == null ? Plane.WorldXY : mObjectPlacement.Plane(); }
        /// <summary>
        /// Without a placement the product sits at the world origin: PlacementPlane gives WorldXY
        /// and this gives the identity transform.
        /// </summary>
        public Transform PlacementTransform() { return mObjectPlacement == null ? Transform.Identity : mObjectPlacement.Transform(); }

        /// <summary>Geometry built per representation item, reused when the same item is met again.</summary>
        public class GeometryCache
        {
            /// <summary>
            /// Entries are keyed by the item's StepId, so items with the same StepId share one
            /// cache slot.
            /// </summary>
            private Dictionary<int, List<GeometryBase>> mGeometry = new Dictionary<int, List<GeometryBase>>();
            /// <summary>
            /// Returns null both for a null item and for an item with nothing cached yet.
            /// </summary>
            public List<GeometryBase> Geometry(IfcRepresentationItem item) { List<GeometryBase> g; return item != null && mGeometry.TryGetValue(item.StepId, out g) ? g : null; }
            /// <summary>
            /// A null item is ignored; adding for an item already cached replaces its geometry
            /// list.
            /// </summary>
            public void Add(IfcRepresentationItem item, List<GeometryBase> geometry) { if (item != null) mGeometry[item.StepId] = geometry; }
            /// <summary>
            /// Forwards to Add, as GetGeometry below forwards to Geometry.
            /// </summary>
            public void SetGeometry(IfcRepresentationItem item, List<GeometryBase> geometry) { Add(item, geometry); }
            public List<GeometryBase> GetGeometry(IfcRepresentationItem item) { return Geometry(item); }
        }
    }

    [Serializable]
    public abstract partial class IfcElement : IfcProduct
    {
        /// <summary>
        /// Tag is the attribute IfcElement adds after Representation.
        /// </summary>
        internal string mTag = "";
        public string Tag { get { return mTag; } set { mTag = value ?? ""; } }
        /// <summary>
        /// Exposes, as a method, the material association inherited from IfcObjectDefinition.
        /// </summary>
        public IfcMaterialSelect MaterialSelect() { return GetMaterialSelect(); }
        protected IfcElement() : base() { }
        protected IfcElement(DatabaseIfc db) : base(db) { }
        protected IfcElement(DatabaseIfc db, IfcElement e, DuplicateOptions options) : base(db, e, options) { mTag = e.mTag; }
        /// <summary>
        /// Host-placing constructor used by the geometry-building subclasses; it only forwards to
        /// IfcProduct.
        /// </summary>
        protected IfcElement(IfcObjectDefinition host, IfcObjectPlacement placement, IfcProductDefinitionShape representation) : base(host, placement, representation) { }
        /// <summary>Structural members that represent this element in analysis, linked by IfcRelAssignsToProduct.</summary>
        public void AddMember(IfcStructuralMember member)
        {
            // Uses the first IfcRelAssignsToProduct in mReferencedBy, so all members added this
            // way share one assignment relation with this element.
            IfcRelAssignsToProduct rel = mReferencedBy.FirstOrDefault();
            if (rel == null) new IfcRelAssignsToProduct(member, this);
            else rel.Add(member);
        }
        /// <summary>
        /// Flattens the related objects of every product assignment and keeps only the structural
        /// members, skipping any other kind of assigned object.
        /// </summary>
        public IEnumerable<IfcStructuralMember> StructuralMembers { get { return mReferencedBy.SelectMany(x => x.RelatedObjects).OfType<IfcStructuralMember>(); } }
        protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + Str(mTag); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            mTag = ParserSTEP.StripString(str, ref pos, len);
        }
    }

    /// <summary>Building elements (IfcBuildingElement before IFC4X3) with their predefined type.</summary>
    [Serializable]
    public abstract partial class IfcBuiltElement : IfcElement
    {
        /// <summary>
        /// Stored as enumeration text without dots, so each subclass can parse it into its own
        /// enum. It stays NOTDEFINED until a constructor or the reader sets it.
        /// </summary>
        internal string mPredefinedTypeText = "NOTDEFINED";
        protected IfcBuiltElement() : base() { }
        protected IfcBuiltElement(DatabaseIfc db) : base(db) { }
        protected IfcBuiltElement(DatabaseIfc db, IfcBuiltElement e, DuplicateOptions options) : base(db, e, options) { mPredefinedTypeText = e.mPredefinedTypeText; }
        protected IfcBuiltElement(IfcObjectDefinition host, IfcObjectPlacement placement, IfcProductDefinitionShape representation) : base(host, placement, representation) { }
        /// <summary>
        /// IFC2x3 has no PredefinedType on building elements, so nothing is written for it. Later
        /// releases get the text wrapped in dots as a STEP enumeration, for example .BEAM.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + (release == ReleaseVersion.IFC2x3 ? "" : ",." + mPredefinedTypeText + "."); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            // Mirrors the writer: IFC2x3 records carry no such field. An empty enum ($ in the
            // file) keeps the current text instead of blanking it.
            if (release != ReleaseVersion.IFC2x3) { string t = ParserSTEP.StripEnum(str, ref pos, len); if (t.Length > 0) mPredefinedTypeText = t; }
        }
        /// <summary>Placement at the start of an axis line: local z along the axis (the extrusion direction), local y along the normal (the profile's up).</summary>
        internal static IfcLocalPlacement AxisPlacement(IfcObjectDefinition host, Line axis, Vector3d normal)
        {
            // The axis direction becomes local z, scaled to unit length.
            Vector3d z = axis.Direction; z.Unitize();
            // Removes the component of normal along the axis, so y is perpendicular to z. Example:
            // an axis along world x with normal (0,0,1) gives y = (0,0,1), and x = y cross z =
            // (0,1,0).
            Vector3d y = normal - (normal * z) * z;
            // When normal is zero or parallel to the axis, y cannot be unitized. The fallback then
            // crosses z with world Z, or with world X when |z.Z| is at least 0.9, that is, within
            // about 26 degrees of vertical. Example: a vertical axis with normal (0,0,1) gives y =
            // z cross X = (0,1,0).
            if (!y.Unitize()) { y = Vector3d.CrossProduct(z, Math.Abs(z.Z) < 0.9 ? Vector3d.ZAxis : Vector3d.XAxis); y.Unitize(); }
            // The plane is built from its x and y axes, with x = y cross z, so the plane's normal
            // comes out along the axis direction.
            return HostPlacement(host, new Plane(axis.From, Vector3d.CrossProduct(y, z), y));
        }
        /// <summary>Placement at the start of a wall's axis: local x along the axis, z up.</summary>
        internal static IfcLocalPlacement WallPlacement(IfcObjectDefinition host, Line axis)
        {
            // Local x follows the wall axis and local y is world Z cross x, the horizontal left
            // side of the axis, so the plane's normal stays world up. Example: an axis along world
            // x gives y = (0,1,0).
            Vector3d x = axis.Direction; x.Unitize();
            return HostPlacement(host, new Plane(axis.From, x, Vector3d.CrossProduct(Vector3d.ZAxis, x)));
        }
        /// <summary>Placement at plane, relative to the host's placement when the host is a product.</summary>
        internal static IfcLocalPlacement HostPlacement(IfcObjectDefinition host, Plane plane)
        {
            // For a product host, the new placement is relative to the host's placement; any other
            // host gives a placement with no parent.
            return new IfcLocalPlacement(host is IfcProduct hp ? hp.ObjectPlacement : null, new IfcAxis2Placement3D(host.Database, plane));
        }
        /// <summary>
        /// Fallback shape when no profile is known: a straight polyline along local z from 0 to
        /// length. Example: length 6 gives (0,0,0) to (0,0,6).
        /// </summary>
        internal static IfcProductDefinitionShape AxisShape(DatabaseIfc db, double length)
        {
            IfcPolyline pl = new IfcPolyline(new IfcCartesianPoint(db, 0, 0, 0), new IfcCartesianPoint(db, 0, 0, length));
            // The factory supplies the Axis sub-context; the representation is tagged Axis and
            // Curve3D.
            return new IfcProductDefinitionShape(new IfcShapeRepresentation(db.Factory.SubContext(IfcGeometricRepresentationSubContext.SubContextIdentifier.Axis), pl, "Axis", "Curve3D"));
        }
        /// <summary>Body representation: profile placed at position and extruded along its z by depth.</summary>
        internal static IfcShapeRepresentation BodyExtrusion(DatabaseIfc db, IfcProfileDef profile, Plane position, double depth)
        {
            // The extrusion runs along local z of position. With the WorldXY position used by
            // MemberShape, that is the placement's z, which AxisPlacement aligns with the member
            // axis.
            IfcExtrudedAreaSolid eas = new IfcExtrudedAreaSolid(profile, new IfcAxis2Placement3D(db, position), new IfcDirection(db, Vector3d.ZAxis), depth);
            // Tagged Body and SweptSolid in the Body sub-context.
            return new IfcShapeRepresentation(db.Factory.SubContext(IfcGeometricRepresentationSubContext.SubContextIdentifier.Body), eas, "Body", "SweptSolid");
        }
    }
    [Serializable] public partial class IfcBeam : IfcBuiltElement
    {
        internal IfcBeam() : base() { }
        internal IfcBeam(DatabaseIfc db, IfcBeam b, DuplicateOptions options) : base(db, b, options) { }
        /// <summary>Beam along axis, typed by beamType whose material profile gives the body.</summary>
        public IfcBeam(IfcObjectDefinition host, IfcBeamType beamType, Line axis, Vector3d normal) : base(host, AxisPlacement(host, axis, normal), null)
        {
            // The predefined type is fixed to BEAM, whatever the type object's own predefined type
            // is.
            mPredefinedTypeText = "BEAM";
            // A null type leaves the beam untyped and, through MemberShape, without a profile.
            if (beamType != null) RelatingType = beamType;
            // The base constructor received a null shape; the real one is built here, once
            // Database is available from the base.
            Representation = MemberShape(Database, beamType, axis.Length);
        }
        /// <summary>
        /// Shared by beams and columns: an extruded body when the type's material yields a profile,
        /// otherwise only the axis line.
        /// </summary>
        internal static IfcProductDefinitionShape MemberShape(DatabaseIfc db, IfcElementType type, double length)
        {
            IfcProfileDef profile;
            // MaterialAndProfile fills profile from the type's material select; a null type passes
            // null.
            IfcMaterialSelectExtensions.MaterialAndProfile(type == null ? null : type.MaterialSelect, out profile);
            // Example: a 4 m member with a profiled type becomes that profile extruded 4 m along
            // local z; without a profile it gets the 4 m Axis polyline.
            return profile == null ? AxisShape(db, length) : new IfcProductDefinitionShape(BodyExtrusion(db, profile, Plane.WorldXY, length));
        }
    }
    [Serializable] public partial class IfcBeamStandardCase : IfcBeam
    {
        internal IfcBeamStandardCase() : base() { }
        /// <summary>
        /// After the beam constructor finishes, the new entity's StepId is appended to ids, which
        /// must not be null.
        /// </summary>
        public IfcBeamStandardCase(IfcObjectDefinition host, IfcBeamType beamType, Line axis, Vector3d normal, IfcCardinalPointReference cardinal, List<Plane> cuts, List<int> ids) : base(host, beamType, axis, normal) { ids.Add(StepId); }
        /// <summary>
        /// From IFC4X3 on, the entity is written under the name IfcBeam. Earlier releases, or no
        /// database, keep IfcBeamStandardCase.
        /// </summary>
        public override string StepClassName { get { return mDatabase != null && mDatabase.Release >= ReleaseVersion.IFC4X3 ? "IfcBeam" : "IfcBeamStandardCase"; } }
    }
    [Serializable] public partial class IfcColumn : IfcBuiltElement
    {
        internal IfcColumn() : base() { }
        internal IfcColumn(DatabaseIfc db, IfcColumn c, DuplicateOptions options) : base(db, c, options) { }
        public IfcColumn(IfcObjectDefinition host, IfcColumnType columnType, Line axis, Vector3d normal) : base(host, AxisPlacement(host, axis, normal), null)
        {
            // COLUMN is fixed here, as BEAM is for beams.
            mPredefinedTypeText = "COLUMN";
            if (columnType != null) RelatingType = columnType;
            // Columns reuse the beam shape builder, so a column type's profile is extruded along
            // the column axis.
            Representation = IfcBeam.MemberShape(Database, columnType, axis.Length);
        }
        /// <summary>
        /// Chains to the four-argument constructor, then records the StepId in ids.
        /// </summary>
        public IfcColumn(IfcObjectDefinition host, IfcColumnType columnType, Line axis, Vector3d normal, IfcCardinalPointReference cardinal, List<Plane> cuts, List<int> ids) : this(host, columnType, axis, normal) { ids.Add(StepId); }
    }
    [Serializable] public partial class IfcWall : IfcBuiltElement
    {
        internal IfcWall() : base() { }
        internal IfcWall(DatabaseIfc db, IfcWall w, DuplicateOptions options) : base(db, w, options) { }
        /// <summary>Wall along line, height up, the layer set offset from the axis by offset.</summary>
        public IfcWall(IfcObjectDefinition host, IfcWallType wallType, Line axis, double height, double offset, bool openings, List<Plane> cuts, List<int> ids) : base(host, WallPlacement(host, axis), null)
        {
            // The StepId is recorded before any geometry is built; ids must not be null.
            ids.Add(StepId);
            mPredefinedTypeText = "STANDARD";
            if (wallType != null) RelatingType = wallType;
            // Thickness comes from the type's material select; an untyped wall gets 0, and so only
            // an axis representation.
            double thickness = wallType == null ? 0 : IfcMaterialSelectExtensions.Thickness(wallType.MaterialSelect);
            DatabaseIfc db = Database;
            List<IfcShapeModel> reps = new List<IfcShapeModel>();
            // The axis runs along local x from the origin to the axis length, matching
            // WallPlacement's x direction.
            IfcPolyline axisCurve = new IfcPolyline(new IfcCartesianPoint(db, 0, 0, 0), new IfcCartesianPoint(db, axis.Length, 0, 0));
            reps.Add(new IfcShapeRepresentation(db.Factory.SubContext(IfcGeometricRepresentationSubContext.SubContextIdentifier.Axis), axisCurve, "Axis", "Curve2D"));
            // A thickness of zero or less skips the body.
            if (thickness > 0)
            {
                // The rectangle's centre sits at half the length along x and at offset plus half
                // the thickness across it, so one long edge lies at offset. Example: length 5,
                // thickness 0.2 and offset 0 put the centre at (2.5, 0.1), filling x 0 to 5 and y
                // 0 to 0.2, on the left of the axis.
                IfcRectangleProfileDef rect = new IfcRectangleProfileDef(db, "", axis.Length, thickness) { Position = new IfcAxis2Placement2D(db, new Point2d(axis.Length / 2, offset + thickness / 2), new Vector2d(1, 0)) };
                // The profile is extruded from WorldXY by height along local z, which
                // WallPlacement keeps vertical.
                reps.Add(BodyExtrusion(db, rect, Plane.WorldXY, height));
            }
            // The axis and, when present, the body are combined into one product shape.
            Representation = new IfcProductDefinitionShape(reps);
        }
    }
    [Serializable] public partial class IfcSlab : IfcBuiltElement
    {
        internal IfcSlab() : base() { }
        internal IfcSlab(DatabaseIfc db, IfcSlab s, DuplicateOptions options) : base(db, s, options) { }
        /// <summary>Slab whose body is the planar brep's outline extruded by the type's layer thickness, offset along the face normal.</summary>
        public IfcSlab(IfcObjectDefinition host, IfcSlabType slabType, Brep brep, double offset, bool openings, List<Plane> cuts, IfcRepresentationItem.ConvertCurveOptions options, List<int> ids)
            : base(host, HostPlacement(host, Plane.WorldXY), null)
        {
            // Recorded before the early returns below, so ids gets the StepId even when no body is
            // built.
            ids.Add(StepId);
            mPredefinedTypeText = "FLOOR";
            if (slabType != null) RelatingType = slabType;
            DatabaseIfc db = Database;
            double thickness = slabType == null ? 0 : IfcMaterialSelectExtensions.Thickness(slabType.MaterialSelect);
            // Each early return leaves the slab placed and typed but with no representation.
            if (brep == null || brep.Faces.Count == 0) return;
            Plane plane;
            // Only the first face is used, and it must be planar within the database tolerance.
            if (!brep.Faces[0].TryGetPlane(out plane, db.Tolerance)) return;
            // The naked boundary edges are joined into loops. Only the first joined curve becomes
            // the outline, and it must convert to a polyline, so a curved outline produces no
            // body.
            Curve[] loops = brep.DuplicateNakedEdgeCurves(true, false);
            Curve[] joined = loops == null ? null : Curve.JoinCurves(loops, db.Tolerance);
            if (joined == null || joined.Length == 0) return;
            Polyline outline;
            if (!joined[0].TryGetPolyline(out outline)) return;
            // Moves the plane along its normal by offset. Example: a face at z = 3 with an upward
            // normal and offset 0.1 puts the profile plane at z = 3.1.
            plane.Origin = plane.Origin + plane.Normal * offset;
            // Maps the outline into the offset plane's own coordinates so it can be written as 2D
            // profile points.
            Transform toPlane = Transform.PlaneToPlane(plane, Plane.WorldXY);
            // Each point keeps its x and y in plane coordinates; its height relative to the offset
            // plane is dropped.
            List<Point2d> pts = outline.Select(p => { Point3d q = p; q.Transform(toPlane); return new Point2d(q.X, q.Y); }).ToList();
            IfcPolyline pl = new IfcPolyline(db, pts);
            IfcArbitraryClosedProfileDef profile = new IfcArbitraryClosedProfileDef("", pl);
            // The profile is positioned back on the offset plane and extruded along its normal.
            // Without a positive type thickness, the database tolerance is used as the depth, so
            // the extrusion is never zero.
            Representation = new IfcProductDefinitionShape(BodyExtrusion(db, profile, plane, thickness > 0 ? thickness : db.Tolerance));
        }
    }

    /// <summary>Element types; their material is associated the same way as for occurrences.</summary>
    [Serializable]
    public abstract partial class IfcTypeObject : IfcObjectDefinition
    {
        /// <summary>
        /// ApplicableOccurrence and HasPropertySets are the attributes IfcTypeObject adds after
        /// Description.
        /// </summary>
        internal string mApplicableOccurrence = "";
        /// <summary>
        /// One typing relation per type: AddTyped creates it on first use and adds to it
        /// afterwards.
        /// </summary>
        internal IfcRelDefinesByType mObjectTypeOf = null;
        internal List<IfcPropertySetDefinition> mHasPropertySets = new List<IfcPropertySetDefinition>();
        /// <summary>
        /// Types store their material through the same association field as occurrences.
        /// </summary>
        public IfcMaterialSelect MaterialSelect { get { return GetMaterialSelect(); } set { SetMaterialSelect(value); } }
        protected IfcTypeObject() : base() { }
        protected IfcTypeObject(DatabaseIfc db) : base(db) { }
        /// <summary>
        /// Copies ApplicableOccurrence only; property sets and typed objects are not carried over.
        /// </summary>
        protected IfcTypeObject(DatabaseIfc db, IfcTypeObject t, DuplicateOptions options) : base(db, t, options) { mApplicableOccurrence = t.mApplicableOccurrence; }
        internal void AddTyped(IfcObject o)
        {
            if (mObjectTypeOf == null) new IfcRelDefinesByType(o, this);
            else mObjectTypeOf.Add(o);
        }
        /// <summary>
        /// Returns the typed occurrences, or an empty sequence when this type has typed nothing
        /// yet.
        /// </summary>
        public IEnumerable<IfcObject> Types { get { return mObjectTypeOf == null ? Enumerable.Empty<IfcObject>() : mObjectTypeOf.RelatedObjects; } }
        /// <summary>
        /// An empty property set list is written as $ (unset) rather than as an empty list.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + Str(mApplicableOccurrence) + "," + (mHasPropertySets.Count == 0 ? "$" : Refs(mHasPropertySets)); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            mApplicableOccurrence = ParserSTEP.StripString(str, ref pos, len);
            // Parsed property set references are appended to any already in the list.
            mHasPropertySets.AddRange(Links<IfcPropertySetDefinition>(dictionary, ParserSTEP.StripListLink(str, ref pos, len)));
        }
    }
    [Serializable]
    public abstract partial class IfcElementType : IfcTypeObject
    {
        /// <summary>
        /// Tag, ElementType and predefined type text. The predefined type is kept as text so each
        /// concrete type's PredefinedType property can parse it into its own enum.
        /// </summary>
        internal string mTag = "", mElementType = "", mPredefinedTypeText = "NOTDEFINED";
        /// <summary>Profiles at the member end of a tapered type.</summary>
        public IfcMaterialProfileSet mTapering = null;
        protected IfcElementType() : base() { }
        /// <summary>
        /// Sets the name only; the material can be set later through MaterialSelect.
        /// </summary>
        protected IfcElementType(DatabaseIfc db, string name) : base(db) { Name = name; }
        protected IfcElementType(DatabaseIfc db, IfcElementType t, DuplicateOptions options) : base(db, t, options) { mTag = t.mTag; mElementType = t.mElementType; mPredefinedTypeText = t.mPredefinedTypeText; }
        /// <summary>
        /// Takes its database from the material, so material must not be null; the material is
        /// associated at once.
        /// </summary>
        protected IfcElementType(string name, IfcMaterialSelect material) : base(material.Database) { Name = name; SetMaterialSelect(material); }
        /// <summary>The type's material profile set (a single profile is wrapped in a new set).</summary>
        public IfcMaterialProfileSet getMaterialProfileSet()
        {
            // Checked in order: a profile set is returned as is, a single profile is wrapped in a
            // new set named after it, and any other material gives null. The wrapping creates a
            // new set on each call.
            IfcMaterialSelect ms = MaterialSelect;
            if (ms is IfcMaterialProfileSet set) return set;
            if (ms is IfcMaterialProfile mp) return new IfcMaterialProfileSet(mp.Name, mp);
            return null;
        }
        // RepresentationMaps, Tag, ElementType, PredefinedType
        protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + ",$," + Str(mTag) + "," + Str(mElementType) + ",." + mPredefinedTypeText + "."; }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            // The RepresentationMaps field is skipped and not stored; BuildStringSTEP writes $ in
            // its place.
            ParserSTEP.StripField(str, ref pos, len);
            mTag = ParserSTEP.StripString(str, ref pos, len);
            mElementType = ParserSTEP.StripString(str, ref pos, len);
            // An unset enum keeps the current text, NOTDEFINED by default.
            string t = ParserSTEP.StripEnum(str, ref pos, len); if (t.Length > 0) mPredefinedTypeText = t;
        }
    }
    /// <summary>
    /// Member names match the STEP enumeration texts, because the PredefinedType properties convert
    /// through ToString and Enum.TryParse.
    /// </summary>
    public enum IfcBeamTypeEnum { BEAM, JOIST, HOLLOWCORE, LINTEL, SPANDREL, T_BEAM, USERDEFINED, NOTDEFINED }
    public enum IfcColumnTypeEnum { COLUMN, PILASTER, USERDEFINED, NOTDEFINED }
    public enum IfcSlabTypeEnum { FLOOR, ROOF, LANDING, BASESLAB, USERDEFINED, NOTDEFINED }
    public enum IfcWallTypeEnum { MOVABLE, PARAPET, PARTITIONING, PLUMBINGWALL, SHEAR, SOLIDWALL, STANDARD, POLYGONAL, ELEMENTEDWALL, USERDEFINED, NOTDEFINED }
    [Serializable] public partial class IfcBeamType : IfcElementType
    {
        internal IfcBeamType() : base() { }
        internal IfcBeamType(DatabaseIfc db, IfcBeamType t, DuplicateOptions options) : base(db, t, options) { }
        public IfcBeamType(DatabaseIfc db, string name, IfcBeamTypeEnum type) : base(db, name) { mPredefinedTypeText = type.ToString(); }
        public IfcBeamType(string name, IfcMaterialSelect material, IfcBeamTypeEnum type) : base(name, material) { mPredefinedTypeText = type.ToString(); }
        /// <summary>
        /// Stored text that does not parse into this enum reads as NOTDEFINED; the setter stores
        /// the enum member's name as text.
        /// </summary>
        public IfcBeamTypeEnum PredefinedType { get { IfcBeamTypeEnum t; return Enum.TryParse(mPredefinedTypeText, out t) ? t : IfcBeamTypeEnum.NOTDEFINED; } set { mPredefinedTypeText = value.ToString(); } }
    }
    [Serializable] public partial class IfcColumnType : IfcElementType
    {
        internal IfcColumnType() : base() { }
        internal IfcColumnType(DatabaseIfc db, IfcColumnType t, DuplicateOptions options) : base(db, t, options) { }
        public IfcColumnType(DatabaseIfc db, string name, IfcColumnTypeEnum type) : base(db, name) { mPredefinedTypeText = type.ToString(); }
        public IfcColumnType(string name, IfcMaterialSelect material, IfcColumnTypeEnum type) : base(name, material) { mPredefinedTypeText = type.ToString(); }
        /// <summary>
        /// Same text-to-enum conversion as the beam type, with NOTDEFINED as the fallback.
        /// </summary>
        public IfcColumnTypeEnum PredefinedType { get { IfcColumnTypeEnum t; return Enum.TryParse(mPredefinedTypeText, out t) ? t : IfcColumnTypeEnum.NOTDEFINED; } set { mPredefinedTypeText = value.ToString(); } }
    }
    [Serializable] public partial class IfcSlabType : IfcElementType
    {
        internal IfcSlabType() : base() { }
        internal IfcSlabType(DatabaseIfc db, IfcSlabType t, DuplicateOptions options) : base(db, t, options) { }
        public IfcSlabType(DatabaseIfc db, string name, IfcSlabTypeEnum type) : base(db, name) { mPredefinedTypeText = type.ToString(); }
        public IfcSlabType(string name, IfcMaterialSelect material, IfcSlabTypeEnum type) : base(name, material) { mPredefinedTypeText = type.ToString(); }
        /// <summary>
        /// Same conversion for slab types; FLOOR, ROOF, LANDING and BASESLAB are the specific
        /// values.
        /// </summary>
        public IfcSlabTypeEnum PredefinedType { get { IfcSlabTypeEnum t; return Enum.TryParse(mPredefinedTypeText, out t) ? t : IfcSlabTypeEnum.NOTDEFINED; } set { mPredefinedTypeText = value.ToString(); } }
        /// <summary>The type's layer set (from a layer set usage too), or null.</summary>
        public IfcMaterialLayerSet grt() { return MaterialSelect as IfcMaterialLayerSet ?? (MaterialSelect as IfcMaterialLayerSetUsage)?.ForLayerSet; }
    }
    [Serializable] public partial class IfcWallType : IfcElementType
    {
        internal IfcWallType() : base() { }
        internal IfcWallType(DatabaseIfc db, IfcWallType t, DuplicateOptions options) : base(db, t, options) { }
        public IfcWallType(DatabaseIfc db, string name, IfcWallTypeEnum type) : base(db, name) { mPredefinedTypeText = type.ToString(); }
        public IfcWallType(string name, IfcMaterialSelect material, IfcWallTypeEnum type) : base(name, material) { mPredefinedTypeText = type.ToString(); }
        /// <summary>
        /// Same conversion for wall types; text outside this list reads as NOTDEFINED.
        /// </summary>
        public IfcWallTypeEnum PredefinedType { get { IfcWallTypeEnum t; return Enum.TryParse(mPredefinedTypeText, out t) ? t : IfcWallTypeEnum.NOTDEFINED; } set { mPredefinedTypeText = value.ToString(); } }
    }

    /// <summary>Project or project library: the units and representation contexts of the model.</summary>
    [Serializable]
    public abstract partial class IfcContext : IfcObjectDefinition
    {
        /// <summary>
        /// IfcContext's own ObjectType field, because IfcContext derives from IfcObjectDefinition
        /// rather than IfcObject. It is written right after the four root attributes.
        /// </summary>
        internal string mObjectType = "", mLongName = "", mPhase = "";
        /// <summary>
        /// Representation contexts and units are written as attributes; mDeclares holds the inverse
        /// declaration relations.
        /// </summary>
        internal List<IfcRepresentationContext> mRepresentationContexts = new List<IfcRepresentationContext>();
        internal IfcUnitAssignment mUnitsInContext = null;
        internal List<IfcRelDeclares> mDeclares = new List<IfcRelDeclares>();
        public string LongName { get { return mLongName; } set { mLongName = value ?? ""; } }
        public string Phase { get { return mPhase; } set { mPhase = value ?? ""; } }
        public IfcUnitAssignment UnitsInContext { get { return mUnitsInContext; } set { mUnitsInContext = value; } }
        public List<IfcRelDeclares> Declares { get { return mDeclares; } }
        protected IfcContext() : base() { }
        protected IfcContext(DatabaseIfc db, IfcContext c, DuplicateOptions options) : base(db, c, options) { mObjectType = c.mObjectType; mLongName = c.mLongName; mPhase = c.mPhase; }
        protected IfcContext(DatabaseIfc db) : base(db)
        {
            // The first context made in a database becomes its context, and later ones leave it
            // unchanged; the IfcProject constructors assign it again themselves.
            if (db.mContext == null) db.mContext = this;
            // The factory's Model geometric context is added once; the Contains check prevents a
            // second entry.
            IfcGeometricRepresentationContext model = db.Factory.GeometricRepresentationContext(IfcGeometricRepresentationContext.GeometricContextIdentifier.Model);
            if (!mRepresentationContexts.Contains(model)) mRepresentationContexts.Add(model);
        }
        /// <summary>
        /// Builds the context in root's database, names it, then aggregates the root spatial
        /// element directly below it.
        /// </summary>
        protected IfcContext(IfcSpatialElement root, string name) : this(root.Database)
        {
            Name = name;
            AddAggregated(root);
        }
        /// <summary>Declares a definition (e.g. an analysis model or library) within this context.</summary>
        public void AddDeclared(IfcDefinitionSelect definition)
        {
            // All declarations share the first IfcRelDeclares, created with the first definition
            // when none exists.
            IfcRelDeclares rel = mDeclares.FirstOrDefault();
            if (rel == null) new IfcRelDeclares(this, definition);
            else rel.Add(definition);
        }
        /// <summary>The spatial element aggregated directly below this context.</summary>
        public IfcSpatialElement RootElement() { return ChildElements.OfType<IfcSpatialElement>().FirstOrDefault(); }
        protected override string BuildStringSTEP(ReleaseVersion release)
        {
            // An empty representation context list is written as $; units follow as a reference.
            return base.BuildStringSTEP(release) + "," + Str(mObjectType) + "," + Str(mLongName) + "," + Str(mPhase) + "," + (mRepresentationContexts.Count == 0 ? "$" : Refs(mRepresentationContexts)) + "," + Ref(mUnitsInContext);
        }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            mObjectType = ParserSTEP.StripString(str, ref pos, len);
            mLongName = ParserSTEP.StripString(str, ref pos, len);
            mPhase = ParserSTEP.StripString(str, ref pos, len);
            // Parsed contexts are appended to the list. A parsed object starts from the
            // parameterless constructor, which adds none.
            mRepresentationContexts.AddRange(Links<IfcRepresentationContext>(dictionary, ParserSTEP.StripListLink(str, ref pos, len)));
            mUnitsInContext = Link<IfcUnitAssignment>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
        }
    }
    [Serializable]
    public partial class IfcProject : IfcContext
    {
        internal IfcProject() : base() { }
        internal IfcProject(DatabaseIfc db, IfcProject p, DuplicateOptions options) : base(db, p, options) { }
        /// <summary>
        /// The project becomes the database's context even if another context was made first.
        /// </summary>
        public IfcProject(DatabaseIfc db, string name) : base(db) { Name = name; db.mContext = this; }
        /// <summary>
        /// The root spatial element is aggregated under the new project, which then becomes the
        /// database context.
        /// </summary>
        public IfcProject(IfcSpatialElement root, string name) : base(root, name) { root.Database.mContext = this; }
        /// <summary>
        /// Creates a unit assignment in the project's database and sets its length unit.
        /// </summary>
        public IfcProject(IfcSpatialElement root, string name, IfcUnitAssignment.Length length) : this(root, name) { UnitsInContext = new IfcUnitAssignment(Database).SetUnits(length); }
        public IfcProject(IfcSpatialElement root, string name, IfcUnitAssignment units) : this(root, name) { UnitsInContext = units; }
        /// <summary>Adds the SI units structural values are given in (force, pressure) to the project's units.</summary>
        public void SetStructuralUnits()
        {
            // Without units, a metre-based assignment is made first, so jnd is called on an
            // existing unit assignment.
            if (UnitsInContext == null) UnitsInContext = new IfcUnitAssignment(Database).SetUnits(IfcUnitAssignment.Length.Metre);
            UnitsInContext.jnd();
        }
    }
    [Serializable]
    public partial class IfcProjectLibrary : IfcContext
    {
        internal IfcProjectLibrary() : base() { }
        /// <summary>
        /// A library becomes the database context only when none exists yet, through the base
        /// constructor.
        /// </summary>
        public IfcProjectLibrary(DatabaseIfc db, string name) : base(db) { Name = name; }
        public IfcProjectLibrary(DatabaseIfc db, string name, IfcUnitAssignment.Length length) : this(db, name) { UnitsInContext = new IfcUnitAssignment(db).SetUnits(length); }
    }

    /// <summary>Spatial structure: site, building, storey.</summary>
    [Serializable]
    public abstract partial class IfcSpatialElement : IfcProduct
    {
        /// <summary>
        /// LongName is the attribute IfcSpatialElement adds after Representation; mContainsElements
        /// holds the containment relations.
        /// </summary>
        internal string mLongName = "";
        internal List<IfcRelContainedInSpatialStructure> mContainsElements = new List<IfcRelContainedInSpatialStructure>();
        public string LongName { get { return mLongName; } set { mLongName = value ?? ""; } }
        protected IfcSpatialElement() : base() { }
        protected IfcSpatialElement(DatabaseIfc db) : base(db) { }
        protected IfcSpatialElement(DatabaseIfc db, IfcSpatialElement s, DuplicateOptions options) : base(db, s, options) { mLongName = s.mLongName; }
        protected IfcSpatialElement(IfcObjectDefinition host, IfcObjectPlacement placement, IfcProductDefinitionShape shape) : base(host, placement, shape) { }
        public void AddElement(IfcProduct product)
        {
            // All contained products share the first containment relation, which is made with the
            // first product added.
            IfcRelContainedInSpatialStructure rel = mContainsElements.FirstOrDefault();
            if (rel == null) new IfcRelContainedInSpatialStructure(this, product);
            else rel.Add(product);
        }
        /// <summary>The analysis model serving this element, made when there is none.</summary>
        public IfcStructuralAnalysisModel CreateOrFindStructAnalysisModel()
        {
            // Only a strict search is tried, so a model found only elsewhere in the database is
            // not reused. With none, a new LOADING_3D model is made for this element, using its
            // name.
            return FindStructAnalysisModel(true) ?? new IfcStructuralAnalysisModel(this, Name, IfcAnalysisModelTypeEnum.LOADING_3D);
        }
        /// <summary>Finds the structural analysis model assigned to this element, or (deep) to its children.</summary>
        public IfcStructuralAnalysisModel FindStructAnalysisModel(bool strict)
        {
            // First choice: an analysis model assigned to this element through a product
            // assignment.
            foreach (IfcRelAssignsToProduct rap in mReferencedBy)
                foreach (IfcObjectDefinition od in rap.RelatedObjects)
                    if (od is IfcStructuralAnalysisModel sam) return sam;
            // Second choice: any model in the database that lists this element among the buildings
            // it serves.
            foreach (IfcStructuralAnalysisModel sam in mDatabase.Objects.OfType<IfcStructuralAnalysisModel>())
                if (sam.mServicesBuildings.Contains(this)) return sam;
            // A non-strict search then tries spatial children recursively and finally takes the
            // first analysis model in the database, if there is one.
            if (!strict)
            {
                foreach (IfcSpatialElement child in ChildElements.OfType<IfcSpatialElement>())
                {
                    IfcStructuralAnalysisModel sam = child.FindStructAnalysisModel(false);
                    if (sam != null) return sam;
                }
                return mDatabase.Objects.OfType<IfcStructuralAnalysisModel>().FirstOrDefault();
            }
            // A strict search found nothing.
            return null;
        }
        protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + Str(mLongName); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            mLongName = ParserSTEP.StripString(str, ref pos, len);
        }
    }
    [Serializable]
    public abstract partial class IfcSpatialStructureElement : IfcSpatialElement
    {
        /// <summary>
        /// Composition type text, ELEMENT unless a read record sets another; written wrapped in
        /// dots as an enum.
        /// </summary>
        internal string mCompositionType = "ELEMENT";
        protected IfcSpatialStructureElement() : base() { }
        protected IfcSpatialStructureElement(DatabaseIfc db) : base(db) { }
        /// <summary>
        /// Spatial structure elements created this way start with no shape and take the given name.
        /// </summary>
        protected IfcSpatialStructureElement(IfcObjectDefinition host, string name, IfcObjectPlacement placement) : base(host, placement, null) { Name = name; }
        protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + ",." + mCompositionType + "."; }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            // An empty enum keeps the current text.
            string t = ParserSTEP.StripEnum(str, ref pos, len); if (t.Length > 0) mCompositionType = t;
        }
    }
    [Serializable]
    public abstract partial class IfcFacility : IfcSpatialStructureElement
    {
        protected IfcFacility() : base() { }
        protected IfcFacility(DatabaseIfc db) : base(db) { }
    }
    [Serializable]
    public partial class IfcBuilding : IfcFacility
    {
        /// <summary>
        /// Both elevations start as NaN, meaning unset.
        /// </summary>
        internal double mElevationOfRefHeight = double.NaN, mElevationOfTerrain = double.NaN;
        internal IfcBuilding() : base() { }
        public IfcBuilding(DatabaseIfc db, string name) : base(db)
        {
            Name = name;
            // A new building gets a placement at the world origin with no parent placement.
            ObjectPlacement = new IfcLocalPlacement(null, new IfcAxis2Placement3D(db, Plane.WorldXY));
        }
        /// <summary>
        /// After the two elevations, $ is written for the building address.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + Dbl(mElevationOfRefHeight) + "," + Dbl(mElevationOfTerrain) + ",$"; }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            mElevationOfRefHeight = ParserSTEP.StripDouble(str, ref pos, len);
            mElevationOfTerrain = ParserSTEP.StripDouble(str, ref pos, len);
        }
    }
    [Serializable]
    public partial class IfcBuildingStorey : IfcSpatialStructureElement
    {
        /// <summary>
        /// NaN means no elevation is known.
        /// </summary>
        internal double mElevation = double.NaN;
        public double Elevation { get { return mElevation; } set { mElevation = value; } }
        /// <summary>Horizontal plane at the storey's world level.</summary>
        public Plane ElevationPlane
        {
            get
            {
                Plane p = PlacementPlane();
                // The stored elevation is used only when there is no placement; otherwise the
                // placement's origin sets the level. The plane is always horizontal. Example:
                // elevation 3 with no placement gives the plane z = 3 with an upward normal.
                if (!double.IsNaN(mElevation) && mObjectPlacement == null) return new Plane(new Point3d(0, 0, mElevation), Vector3d.ZAxis);
                return new Plane(p.Origin, Vector3d.ZAxis);
            }
        }
        internal IfcBuildingStorey() : base() { }
        public IfcBuildingStorey(IfcFacility host, string name, IfcObjectPlacement placement) : base(host, name, placement)
        {
            Plane p = PlacementPlane();
            // Elevation is taken from the height of the placement plane's origin, which is 0 when
            // the placement is null, since PlacementPlane then returns WorldXY.
            mElevation = p.OriginZ;
        }
        public IfcBuildingStorey(IfcFacility host, string name, IfcObjectPlacement placement, IfcProductDefinitionShape shape) : this(host, name, placement) { Representation = shape; }
        /// <summary>
        /// The placement is relative to the host's placement and raised by elevation along z. The
        /// field ends as the given value, replacing the one the chained constructor took from the
        /// placement plane.
        /// </summary>
        public IfcBuildingStorey(IfcFacility host, string name, double elevation)
            : this(host, name, new IfcLocalPlacement(host.ObjectPlacement, new IfcAxis2Placement3D(new IfcCartesianPoint(host.Database, 0, 0, elevation)))) { mElevation = elevation; }
        protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + Dbl(mElevation); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            mElevation = ParserSTEP.StripDouble(str, ref pos, len);
        }
    }

    /// <summary>Elements that position other elements (grids, alignments).</summary>
    [Serializable]
    public abstract partial class IfcPositioningElement : IfcProduct
    {
        protected IfcPositioningElement() : base() { }
        protected IfcPositioningElement(DatabaseIfc db) : base(db) { }
        protected IfcPositioningElement(IfcObjectDefinition host, IfcObjectPlacement placement, IfcProductDefinitionShape shape) : base(host, placement, shape) { }
    }
    [Serializable]
    public abstract partial class IfcLinearElement : IfcPositioningElement
    {
        protected IfcLinearElement() : base() { }
    }
    [Serializable]
    public partial class IfcGrid : IfcPositioningElement
    {
        /// <summary>
        /// U and V axes are always written as lists; W axes are optional.
        /// </summary>
        internal List<IfcGridAxis> mUAxes = new List<IfcGridAxis>(), mVAxes = new List<IfcGridAxis>(), mWAxes = new List<IfcGridAxis>();
        internal IfcGrid() : base() { }
        /// <summary>
        /// Placed at the identity relative to the host's placement; the StepId is added to ids
        /// first.
        /// </summary>
        public IfcGrid(IfcSpatialElement host, List<IfcGridAxis> uAxes, List<IfcGridAxis> vAxes, List<IfcGridAxis> wAxes, List<int> ids)
            : base(host, new IfcLocalPlacement(host.ObjectPlacement, new IfcAxis2Placement3D(host.Database, Plane.WorldXY)), null)
        {
            ids.Add(StepId);
            // The U and V lists must not be null; W may be null.
            mUAxes.AddRange(uAxes); mVAxes.AddRange(vAxes);
            if (wAxes != null) mWAxes.AddRange(wAxes);
            // Only axis curves that are geometric set selects are gathered; other curves and null
            // curves are skipped.
            List<IfcGeometricSetSelect> curves = mUAxes.Concat(mVAxes).Concat(mWAxes).Select(x => x.AxisCurve as IfcGeometricSetSelect).Where(x => x != null).ToList();
            // With no such curves the grid has no representation; otherwise a FootPrint curve set
            // is built from them.
            if (curves.Count > 0)
                Representation = new IfcProductDefinitionShape(new IfcShapeRepresentation(Database.Factory.SubContext(IfcGeometricRepresentationSubContext.SubContextIdentifier.FootPrint), new IfcGeometricCurveSet(curves), "FootPrint", "GeometricCurveSet"));
        }
        /// <summary>
        /// The STEP name is fixed to IfcGrid.
        /// </summary>
        public override string StepClassName { get { return "IfcGrid"; } }
        protected override string BuildStringSTEP(ReleaseVersion release)
        {
            // Empty W axes are written as $, and releases after IFC2x3 get one more unset
            // attribute after the axes.
            return base.BuildStringSTEP(release) + "," + Refs(mUAxes) + "," + Refs(mVAxes) + "," + (mWAxes.Count == 0 ? "$" : Refs(mWAxes)) + (release == ReleaseVersion.IFC2x3 ? "" : ",$");
        }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            mUAxes.AddRange(Links<IfcGridAxis>(dictionary, ParserSTEP.StripListLink(str, ref pos, len)));
            mVAxes.AddRange(Links<IfcGridAxis>(dictionary, ParserSTEP.StripListLink(str, ref pos, len)));
            // All three axis lists are appended to the empty lists the parameterless constructor
            // leaves.
            mWAxes.AddRange(Links<IfcGridAxis>(dictionary, ParserSTEP.StripListLink(str, ref pos, len)));
        }
    }
    [Serializable]
    public partial class IfcGridAxis : BaseClassIfc
    {
        /// <summary>
        /// Defaults are an empty tag, no curve, and a same-sense flag of true.
        /// </summary>
        internal string mAxisTag = "";
        internal IfcCurve mAxisCurve = null;
        internal bool mSameSense = true;
        public IfcCurve AxisCurve { get { return mAxisCurve; } set { mAxisCurve = value; } }
        internal IfcGridAxis() : base() { }
        /// <summary>
        /// Takes the database from the curve, so axis must not be null.
        /// </summary>
        public IfcGridAxis(string tag, IfcCurve axis, bool sameSense) : base(axis.Database) { mAxisTag = tag; mAxisCurve = axis; mSameSense = sameSense; }
        /// <summary>
        /// Writes the tag, the curve reference and the sense flag as a STEP boolean.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return Str(mAxisTag) + "," + Ref(mAxisCurve) + "," + ParserSTEP.BoolToString(mSameSense); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            mAxisTag = ParserSTEP.StripString(str, ref pos, len);
            mAxisCurve = Link<IfcCurve>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            mSameSense = ParserSTEP.StripBool(str, ref pos, len);
        }
    }

    /// <summary>Groups of objects (IfcRelAssignsToGroup).</summary>
    [Serializable]
    public partial class IfcGroup : IfcObject
    {
        /// <summary>
        /// Inverse list of group assignment relations; GroupedObjects flattens their related
        /// objects.
        /// </summary>
        internal List<IfcRelAssignsToGroup> mIsGroupedBy = new List<IfcRelAssignsToGroup>();
        public List<IfcRelAssignsToGroup> IsGroupedBy { get { return mIsGroupedBy; } }
        public IEnumerable<IfcObjectDefinition> GroupedObjects { get { return mIsGroupedBy.SelectMany(x => x.RelatedObjects); } }
        internal IfcGroup() : base() { }
        protected IfcGroup(DatabaseIfc db) : base(db) { }
        protected IfcGroup(DatabaseIfc db, IfcGroup g, DuplicateOptions options) : base(db, g, options) { }
        /// <summary>
        /// Takes the database from the first object, so an empty sequence makes First throw; each
        /// object is then assigned in turn.
        /// </summary>
        public IfcGroup(IEnumerable<IfcObjectDefinition> objects) : base(objects.First().Database) { foreach (IfcObjectDefinition o in objects) Assign(o); }
        public IfcGroup(DatabaseIfc db, string name) : base(db) { Name = name; }
        public void Assign(IfcObjectDefinition o)
        {
            // All assignments share the first group relation, which is created with the first
            // object when none exists.
            IfcRelAssignsToGroup rel = mIsGroupedBy.FirstOrDefault();
            if (rel == null) new IfcRelAssignsToGroup(o, this);
            else rel.Add(o);
        }
    }
}

namespace ZenviNia.Ifc
{
    /// <summary>Position of a member's axis on its profile (IFC cardinal points).</summary>
    public enum IfcCardinalPointReference { DEFAULT = 0, BOTLEFT = 1, BOTMID = 2, BOTRIGHT = 3, MIDLEFT = 4, MID = 5, MIDRIGHT = 6, TOPLEFT = 7, TOPMID = 8, TOPRIGHT = 9, GEOMETRICCENTROID = 10, BOTINCENTROID = 11, LEFTINCENTROID = 12, RIGHTINCENTROID = 13, TOPINCENTROID = 14, SHEARCENTRE = 15, BOTINSHEARCENTRE = 16, LEFTINSHEARCENTRE = 17, RIGHTINSHEARCENTRE = 18, TOPINSHEARCENTRE = 19 }
    [Serializable]
    public abstract partial class IfcFeatureElement : IfcElement
    {
        /// <summary>
        /// Feature elements here have only the parameterless and duplicating constructors.
        /// </summary>
        protected IfcFeatureElement() : base() { }
        protected IfcFeatureElement(DatabaseIfc db, IfcFeatureElement f, DuplicateOptions options) : base(db, f, options) { }
    }
    [Serializable]
    public abstract partial class IfcFeatureElementSubtraction : IfcFeatureElement
    {
        protected IfcFeatureElementSubtraction() : base() { }
        protected IfcFeatureElementSubtraction(DatabaseIfc db, IfcFeatureElementSubtraction f, DuplicateOptions options) : base(db, f, options) { }
    }
}

namespace ZenviNia.Ifc
{
    /// <summary>Ownership and change record of a root entity; kept as read and written back unchanged.</summary>
    [Serializable]
    public partial class IfcOwnerHistory : BaseClassIfc
    {
        /// <summary>
        /// Holds the record's arguments as raw text; the default is a mostly unset history whose
        /// change action is NOCHANGE.
        /// </summary>
        internal string mArguments = "$,$,$,.NOCHANGE.,$,$,$,0";
        internal IfcOwnerHistory() : base() { }
        protected override string BuildStringSTEP(ReleaseVersion release) { return mArguments; }
        /// <summary>
        /// The remaining argument text from pos to len is kept as it is, and pos moves to len, so
        /// no field is parsed and writing returns the same text.
        /// </summary>
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary) { mArguments = str.Substring(pos, len - pos); pos = len; }
    }
    public partial class IfcStructuralSurfaceMember
    {
        /// <summary>Faces of slab members collected per storey, keyed by 2D property id.</summary>
        public class StructSurfaceEntities
        {
            /// <summary>
            /// The storey whose slab faces are collected.
            /// </summary>
            public IfcBuildingStorey Storey;
            /// <summary>
            /// Face sets keyed by an integer id; iym returns this same dictionary instance, so
            /// changes made through either are shared.
            /// </summary>
            public Dictionary<int, IfcConnectedFaceSet> m_2DIfcs = new Dictionary<int, IfcConnectedFaceSet>();
            public StructSurfaceEntities(IfcBuildingStorey storey) { Storey = storey; }
            /// <summary>
            /// Returns Storey, typed as its spatial element base.
            /// </summary>
            public IfcSpatialElement iyk { get { return Storey; } }
            public Dictionary<int, IfcConnectedFaceSet> iym { get { return m_2DIfcs; } }
        }
    }
}
