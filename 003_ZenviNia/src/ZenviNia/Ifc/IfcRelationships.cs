/*
 * Models relationship entities that tie one relating object to one or more related objects, and
 * writes and reads them as STEP argument lists. IfcRelOneToMany<T> holds the related list, and
 * each subclass supplies Link, which records the relationship on one related object. Public
 * constructors set the relating side and its inverse list first, then pass the related object
 * through Add. Parsing fills the fields from the dictionary without linking, and PostParse then
 * rebuilds the back-references on both sides. Argument order differs by subclass: some write the
 * relating reference before the related list and some after, with "$" for attributes that are
 * skipped.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using ZenviNia.STEP;

namespace ZenviNia.Ifc
{
    /// <summary>Object or property definitions (declared by a context).</summary>
    public interface IfcDefinitionSelect : IBaseClassIfc { }
    public abstract partial class IfcObjectDefinition : IfcDefinitionSelect { }

    [Serializable]
    public abstract partial class IfcRelationship : IfcRoot
    {
        protected IfcRelationship() : base() { }
        protected IfcRelationship(DatabaseIfc db) : base(db) { }
    }
    /// <summary>Relationship with one relating entity and a set of related objects of type T.</summary>
    [Serializable]
    public abstract partial class IfcRelOneToMany<T> : IfcRelationship where T : class, IBaseClassIfc
    {
        /// <summary>
        /// Backing list for RelatedObjects. The getter returns this same list, so anything added
        /// through it directly skips Add's null and duplicate checks and is not linked until
        /// PostParse runs.
        /// </summary>
        internal List<T> mRelatedObjects = new List<T>();
        public List<T> RelatedObjects { get { return mRelatedObjects; } }
        protected IfcRelOneToMany() : base() { }
        protected IfcRelOneToMany(DatabaseIfc db) : base(db) { }
        /// <summary>
        /// Null is ignored, and so is an object already in the list by List.Contains equality.
        /// Because of this, Link runs once per newly added object and never twice for the same one
        /// through this path.
        /// </summary>
        public void Add(T o) { if (o != null && !mRelatedObjects.Contains(o)) { mRelatedObjects.Add(o); Link(o); } }
        /// <summary>
        /// Hook that records this relationship on one related object. It is called from Add for new
        /// objects and from PostParse for every parsed one, so implementations must tolerate being
        /// called again for an object already linked.
        /// </summary>
        protected abstract void Link(T o);
        /// <summary>
        /// Formats the related references as a STEP list. For example, objects with StepId 12 and
        /// 40 give "(#12,#40)", and an empty list gives "()".
        /// </summary>
        protected string RelatedStep() { return "(" + string.Join(",", mRelatedObjects.Select(x => "#" + x.StepId)) + ")"; }
        /// <summary>
        /// Reads a list of links at pos, resolves them through the dictionary and appends them in
        /// file order. It does not call Add, so no duplicate check happens and linking is left to
        /// PostParse.
        /// </summary>
        protected void ReadRelated(string str, ref int pos, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary) { mRelatedObjects.AddRange(Links<T>(dictionary, ParserSTEP.StripListLink(str, ref pos, len))); }
        /// <summary>
        /// Runs after parsing has resolved the references and links every related object.
        /// Subclasses that override PostParse must call base to keep this step.
        /// </summary>
        internal override void PostParse() { foreach (T o in mRelatedObjects) Link(o); }
    }
    [Serializable]
    public partial class IfcRelAggregates : IfcRelOneToMany<IfcObjectDefinition>
    {
        /// <summary>
        /// The whole that the related objects are parts of.
        /// </summary>
        internal IfcObjectDefinition mRelatingObject = null;
        public IfcObjectDefinition RelatingObject { get { return mRelatingObject; } }
        internal IfcRelAggregates() : base() { }
        /// <summary>
        /// The relating object is registered in its mIsDecomposedBy before the related one is
        /// added. Both arguments are dereferenced, so the relating object must not be null.
        /// </summary>
        public IfcRelAggregates(IfcObjectDefinition relating, IfcObjectDefinition related) : base(relating.Database) { mRelatingObject = relating; relating.mIsDecomposedBy.Add(this); Add(related); }
        /// <summary>
        /// A single field, so each related part points at the most recently linked aggregation.
        /// </summary>
        protected override void Link(IfcObjectDefinition o) { o.mDecomposes = this; }
        /// <summary>
        /// STEP order is the root attributes, then the relating reference, then the related list,
        /// and ParseStepArguments reads them in that same order.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + Ref(mRelatingObject) + "," + RelatedStep(); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            mRelatingObject = Link<IfcObjectDefinition>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            ReadRelated(str, ref pos, len, dictionary);
        }
        /// <summary>
        /// Links the parts through base and then registers this relationship on the whole, which is
        /// the same pair of steps the public constructor performs.
        /// </summary>
        internal override void PostParse() { base.PostParse(); if (mRelatingObject != null) mRelatingObject.mIsDecomposedBy.Add(this); }
    }
    [Serializable]
    public partial class IfcRelNests : IfcRelOneToMany<IfcObjectDefinition>
    {
        internal IfcObjectDefinition mRelatingObject = null;
        public IfcObjectDefinition RelatingObject { get { return mRelatingObject; } }
        internal IfcRelNests() : base() { }
        /// <summary>
        /// Empty, so nested objects get no reference back to this relationship.
        /// </summary>
        protected override void Link(IfcObjectDefinition o) { }
        protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + Ref(mRelatingObject) + "," + RelatedStep(); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            mRelatingObject = Link<IfcObjectDefinition>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            ReadRelated(str, ref pos, len, dictionary);
        }
        /// <summary>
        /// Does not call base.PostParse and only adds this relationship to the relating object's
        /// mIsNestedBy.
        /// </summary>
        internal override void PostParse() { if (mRelatingObject != null) mRelatingObject.mIsNestedBy.Add(this); }
    }
    [Serializable]
    public partial class IfcRelContainedInSpatialStructure : IfcRelOneToMany<IfcProduct>
    {
        internal IfcSpatialElement mRelatingStructure = null;
        public IfcSpatialElement RelatingStructure { get { return mRelatingStructure; } }
        internal IfcRelContainedInSpatialStructure() : base() { }
        /// <summary>
        /// The structure's Database is read and its mContainsElements gets this relationship before
        /// the element is added, so structure must be non-null.
        /// </summary>
        public IfcRelContainedInSpatialStructure(IfcSpatialElement structure, IfcProduct element) : base(structure.Database) { mRelatingStructure = structure; structure.mContainsElements.Add(this); Add(element); }
        /// <summary>
        /// Overwrites the product's single mContainedInStructure, so a product keeps only the last
        /// containment linked to it.
        /// </summary>
        protected override void Link(IfcProduct o) { o.mContainedInStructure = this; }
        /// <summary>
        /// Here the related list comes before the relating structure, which is the reverse of
        /// IfcRelAggregates; ParseStepArguments reads in this order too.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + RelatedStep() + "," + Ref(mRelatingStructure); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            ReadRelated(str, ref pos, len, dictionary);
            mRelatingStructure = Link<IfcSpatialElement>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
        }
        internal override void PostParse() { base.PostParse(); if (mRelatingStructure != null) mRelatingStructure.mContainsElements.Add(this); }
    }
    [Serializable]
    public partial class IfcRelAssignsToGroup : IfcRelOneToMany<IfcObjectDefinition>
    {
        internal IfcGroup mRelatingGroup = null;
        public IfcGroup RelatingGroup { get { return mRelatingGroup; } }
        internal IfcRelAssignsToGroup() : base() { }
        public IfcRelAssignsToGroup(IfcObjectDefinition related, IfcGroup group) : base(group.Database) { mRelatingGroup = group; group.mIsGroupedBy.Add(this); Add(related); }
        /// <summary>
        /// The Contains check keeps mHasAssignments free of repeats when both the constructor path
        /// and PostParse link the same object.
        /// </summary>
        protected override void Link(IfcObjectDefinition o) { if (!o.mHasAssignments.Contains(this)) o.mHasAssignments.Add(this); }
        // RelatedObjects, RelatedObjectsType, RelatingGroup
        protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + RelatedStep() + ",$," + Ref(mRelatingGroup); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            // Reads the related list, then skips the RelatedObjectsType field, which is written as
            // "$", and then reads the group.
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            ReadRelated(str, ref pos, len, dictionary);
            ParserSTEP.StripField(str, ref pos, len);
            mRelatingGroup = Link<IfcGroup>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
        }
        internal override void PostParse() { base.PostParse(); if (mRelatingGroup != null) mRelatingGroup.mIsGroupedBy.Add(this); }
    }
    [Serializable]
    public partial class IfcRelAssignsToGroupByFactor : IfcRelAssignsToGroup
    {
        /// <summary>
        /// Defaults to 1 unless a constructor or the setter replaces it.
        /// </summary>
        internal double mFactor = 1;
        public double Factor { get { return mFactor; } set { mFactor = value; } }
        internal IfcRelAssignsToGroupByFactor() : base() { }
        public IfcRelAssignsToGroupByFactor(IfcObjectDefinition related, IfcGroup group, double factor) : base(related, group) { mFactor = factor; }
        /// <summary>
        /// Uses the database's release rather than the release being written, so in an IFC2x3
        /// database the record is named as the parent class.
        /// </summary>
        public override string StepClassName { get { return mDatabase != null && mDatabase.Release == ReleaseVersion.IFC2x3 ? "IfcRelAssignsToGroup" : base.StepClassName; } }
        /// <summary>
        /// In IFC2x3 no factor is appended, which makes the argument list identical to
        /// IfcRelAssignsToGroup and matches the class name given by StepClassName.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + (release == ReleaseVersion.IFC2x3 ? "" : "," + ParserSTEP.DoubleToString(mFactor)); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            // Reads one further double after the group link that the base class has just parsed.
            mFactor = ParserSTEP.StripDouble(str, ref pos, len);
        }
    }
    [Serializable]
    public partial class IfcRelAssignsToProduct : IfcRelOneToMany<IfcObjectDefinition>
    {
        internal IfcProduct mRelatingProduct = null;
        public IfcProduct RelatingProduct { get { return mRelatingProduct; } }
        internal IfcRelAssignsToProduct() : base() { }
        /// <summary>
        /// The product gets this relationship in mReferencedBy before the related object is added.
        /// </summary>
        public IfcRelAssignsToProduct(IfcObjectDefinition related, IfcProduct product) : base(product.Database) { mRelatingProduct = product; product.mReferencedBy.Add(this); Add(related); }
        /// <summary>
        /// Only related objects that are IfcStructuralMember record anything, and the Contains
        /// check prevents duplicates; other kinds are left untouched.
        /// </summary>
        protected override void Link(IfcObjectDefinition o) { if (o is IfcStructuralMember m && !m.mAssignedToProduct.Contains(this)) m.mAssignedToProduct.Add(this); }
        protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + RelatedStep() + ",$," + Ref(mRelatingProduct); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            ReadRelated(str, ref pos, len, dictionary);
            // Skips the RelatedObjectsType field, which BuildStringSTEP writes as "$".
            ParserSTEP.StripField(str, ref pos, len);
            mRelatingProduct = Link<IfcProduct>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
        }
        internal override void PostParse()
        {
            base.PostParse();
            // With no relating product there is no inverse list to update, but the related objects
            // have already been linked by base.PostParse.
            if (mRelatingProduct == null) return;
            mRelatingProduct.mReferencedBy.Add(this);
        }
    }
    [Serializable]
    public partial class IfcRelAssociatesMaterial : IfcRelOneToMany<IfcObjectDefinition>
    {
        internal IfcMaterialSelect mRelatingMaterial = null;
        public IfcMaterialSelect RelatingMaterial { get { return mRelatingMaterial; } }
        internal IfcRelAssociatesMaterial() : base() { }
        /// <summary>
        /// Nothing is recorded on the material side; only the related objects are linked, through
        /// Add.
        /// </summary>
        public IfcRelAssociatesMaterial(IfcMaterialSelect material, IfcObjectDefinition related) : base(material.Database) { mRelatingMaterial = material; Add(related); }
        /// <summary>
        /// Overwrites the object's single mMaterialAssociation, so the last material association
        /// linked to an object wins.
        /// </summary>
        protected override void Link(IfcObjectDefinition o) { o.mMaterialAssociation = this; }
        /// <summary>
        /// The material is written as "#" plus its StepId rather than through Ref, so
        /// mRelatingMaterial must be set before writing.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + RelatedStep() + ",#" + mRelatingMaterial.StepId; }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            ReadRelated(str, ref pos, len, dictionary);
            mRelatingMaterial = Link<IfcMaterialSelect>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
        }
    }
    [Serializable]
    public partial class IfcRelDefinesByType : IfcRelOneToMany<IfcObject>
    {
        internal IfcTypeObject mRelatingType = null;
        public IfcTypeObject RelatingType { get { return mRelatingType; } }
        internal IfcRelDefinesByType() : base() { }
        /// <summary>
        /// The type's mObjectTypeOf holds one relationship, so creating a second
        /// IfcRelDefinesByType for the same type replaces it there.
        /// </summary>
        public IfcRelDefinesByType(IfcObject related, IfcTypeObject type) : base(type.Database) { mRelatingType = type; type.mObjectTypeOf = this; Add(related); }
        /// <summary>
        /// Each object keeps only the last type relationship linked to it.
        /// </summary>
        protected override void Link(IfcObject o) { o.mIsTypedBy = this; }
        protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + RelatedStep() + "," + Ref(mRelatingType); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            ReadRelated(str, ref pos, len, dictionary);
            mRelatingType = Link<IfcTypeObject>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
        }
        /// <summary>
        /// Restores the type's single back-reference after base.PostParse has linked the typed
        /// objects.
        /// </summary>
        internal override void PostParse() { base.PostParse(); if (mRelatingType != null) mRelatingType.mObjectTypeOf = this; }
    }
    [Serializable]
    public partial class IfcRelDefinesByProperties : IfcRelOneToMany<IfcObjectDefinition>
    {
        internal IfcPropertySetDefinition mRelatingPropertyDefinition = null;
        internal IfcRelDefinesByProperties() : base() { }
        public IfcRelDefinesByProperties(IfcObjectDefinition related, IfcPropertySetDefinition pset) : base(pset.Database) { mRelatingPropertyDefinition = pset; Add(related); }
        /// <summary>
        /// Empty, so neither the objects nor the property set get a back-reference from this
        /// relationship.
        /// </summary>
        protected override void Link(IfcObjectDefinition o) { }
        protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + RelatedStep() + "," + Ref(mRelatingPropertyDefinition); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            ReadRelated(str, ref pos, len, dictionary);
            mRelatingPropertyDefinition = Link<IfcPropertySetDefinition>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
        }
    }
    [Serializable]
    public partial class IfcRelDeclares : IfcRelOneToMany<IfcDefinitionSelect>
    {
        internal IfcContext mRelatingContext = null;
        /// <summary>
        /// The same list as RelatedObjects, exposed under the attribute name this entity uses.
        /// </summary>
        public List<IfcDefinitionSelect> RelatedDefinitions { get { return mRelatedObjects; } }
        internal IfcRelDeclares() : base() { }
        /// <summary>
        /// The context is registered in its mDeclares before the definition is added, so context
        /// must be non-null.
        /// </summary>
        public IfcRelDeclares(IfcContext context, IfcDefinitionSelect definition) : base(context.Database) { mRelatingContext = context; context.mDeclares.Add(this); Add(definition); }
        protected override void Link(IfcDefinitionSelect o) { }
        public override string StepClassName { get { return "IfcRelDeclares"; } }
        protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + Ref(mRelatingContext) + "," + RelatedStep(); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            mRelatingContext = Link<IfcContext>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            ReadRelated(str, ref pos, len, dictionary);
        }
        /// <summary>
        /// Does not call base.PostParse, because Link is empty; only the context's mDeclares is
        /// restored.
        /// </summary>
        internal override void PostParse() { if (mRelatingContext != null) mRelatingContext.mDeclares.Add(this); }
    }
    [Serializable]
    public partial class IfcRelConnectsStructuralMember : IfcRelationship
    {
        internal IfcStructuralMember mRelatingStructuralMember = null;
        internal IfcStructuralConnection mRelatedStructuralConnection = null;
        internal IfcBoundaryCondition mAppliedCondition = null;
        /// <summary>
        /// NaN marks a supported length that was never set.
        /// </summary>
        internal double mSupportedLength = double.NaN;
        internal IfcAxis2Placement3D mConditionCoordinateSystem = null;
        public IfcStructuralConnection RelatedStructuralConnection { get { return mRelatedStructuralConnection; } }
        public IfcBoundaryCondition AppliedCondition { get { return mAppliedCondition; } set { mAppliedCondition = value; } }
        internal IfcRelConnectsStructuralMember() : base() { }
        public IfcRelConnectsStructuralMember(IfcStructuralMember member, IfcStructuralConnection connection) : base(member.Database)
        {
            mRelatingStructuralMember = member; mRelatedStructuralConnection = connection;
            // Reuses PostParse to register on the member, so a constructed relationship and a
            // parsed one end up wired the same way.
            PostParse();
        }
        protected override string BuildStringSTEP(ReleaseVersion release)
        {
            // Order is member, connection, applied condition, "$" for the skipped fifth attribute,
            // supported length, then coordinate system.
            return base.BuildStringSTEP(release) + "," + Ref(mRelatingStructuralMember) + "," + Ref(mRelatedStructuralConnection) + "," + Ref(mAppliedCondition) + ",$," + Dbl(mSupportedLength) + "," + Ref(mConditionCoordinateSystem);
        }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            mRelatingStructuralMember = Link<IfcStructuralMember>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            mRelatedStructuralConnection = Link<IfcStructuralConnection>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            mAppliedCondition = Link<IfcBoundaryCondition>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            // Skips the fifth attribute, which BuildStringSTEP always writes as "$".
            ParserSTEP.StripField(str, ref pos, len);
            mSupportedLength = ParserSTEP.StripDouble(str, ref pos, len);
            mConditionCoordinateSystem = Link<IfcAxis2Placement3D>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
        }
        internal override void PostParse()
        {
            // The Contains check means that calling PostParse after the constructor has already
            // called it adds no second entry.
            if (mRelatingStructuralMember != null && !mRelatingStructuralMember.mConnectedBy.Contains(this)) mRelatingStructuralMember.mConnectedBy.Add(this);
        }
    }
    [Serializable]
    public partial class IfcRelConnectsWithEccentricity : IfcRelConnectsStructuralMember
    {
        internal IfcConnectionPointEccentricity mConnectionConstraint = null;
        internal IfcRelConnectsWithEccentricity() : base() { }
        /// <summary>
        /// The base constructor has already registered on the member, so only the eccentricity is
        /// left to store.
        /// </summary>
        public IfcRelConnectsWithEccentricity(IfcStructuralMember member, IfcStructuralConnection connection, IfcConnectionPointEccentricity eccentricity) : base(member, connection) { mConnectionConstraint = eccentricity; }
        /// <summary>
        /// The constraint is appended after all the inherited attributes, and ParseStepArguments
        /// reads it last as well.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + Ref(mConnectionConstraint); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            mConnectionConstraint = Link<IfcConnectionPointEccentricity>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
        }
    }
    [Serializable]
    public partial class IfcRelConnectsStructuralActivity : IfcRelationship
    {
        internal IfcStructuralActivityAssignmentSelect mRelatingElement = null;
        internal IfcStructuralActivity mRelatedStructuralActivity = null;
        public IfcStructuralActivityAssignmentSelect RelatingElement { get { return mRelatingElement; } }
        internal IfcRelConnectsStructuralActivity() : base() { }
        /// <summary>
        /// The database is taken from the activity, so the activity must be non-null.
        /// </summary>
        public IfcRelConnectsStructuralActivity(IfcStructuralActivityAssignmentSelect element, IfcStructuralActivity activity) : base(activity.Database)
        {
            mRelatingElement = element; mRelatedStructuralActivity = activity;
            // Reuses PostParse, which points the activity's single mAssignedToStructuralItem at
            // this relationship.
            PostParse();
        }
        /// <summary>
        /// The relating element is written as "#" plus its StepId rather than through Ref, so it
        /// must be set before writing.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + ",#" + mRelatingElement.StepId + "," + Ref(mRelatedStructuralActivity); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            mRelatingElement = Link<IfcStructuralActivityAssignmentSelect>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            mRelatedStructuralActivity = Link<IfcStructuralActivity>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
        }
        internal override void PostParse()
        {
            // Overwrites the activity's single back-reference, so the activity points at the last
            // relationship that ran this step.
            if (mRelatedStructuralActivity != null) mRelatedStructuralActivity.mAssignedToStructuralItem = this;
        }
    }
}
