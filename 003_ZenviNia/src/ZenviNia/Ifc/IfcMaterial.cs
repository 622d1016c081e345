/*
 * Models IFC material definitions (plain materials, layers, layer sets and their usage, profiles,
 * profile sets and material property sets) and reads and writes each as STEP arguments. Each
 * class's BuildStringSTEP emits its attributes in schema order, and ParseStepArguments consumes
 * them in the same order from a shared position, resolving references through the dictionary of
 * parsed entities. Where the release is IFC2x3, the IFC4-only text attributes are left out on both
 * sides. A static helper reduces any material select to one plain material, a profile or a total
 * thickness. IfcMaterialProperties registers itself with its material when constructed and again
 * in PostParse, so PropertyValue can search those sets.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using ZenviNia.STEP;

namespace ZenviNia.Ifc
{
    /// <summary>Material, layer, layer set, profile, profile set or usage.</summary>
    public interface IfcMaterialSelect : IBaseClassIfc { }
    /// <summary>
    /// Helpers that look through the different material select kinds; each branch tests the runtime
    /// type in turn and returns from the first that matches.
    /// </summary>
    internal static class IfcMaterialSelectExtensions
    {
        /// <summary>The first plain material found in a material select.</summary>
        internal static IfcMaterial PrimaryMaterial(IfcMaterialSelect m)
        {
            if (m is IfcMaterial material) return material;
            if (m is IfcMaterialLayer layer) return layer.Material;
            // Layers with no material are skipped, so layers holding [null, steel, concrete] give
            // steel; an empty layer set or one with no materials gives null.
            if (m is IfcMaterialLayerSet set) return set.MaterialLayers.Select(x => x.Material).FirstOrDefault(x => x != null);
            // A usage without a layer set gives null; otherwise this recurses once into the
            // layer-set branch above.
            if (m is IfcMaterialLayerSetUsage usage) return usage.ForLayerSet == null ? null : PrimaryMaterial(usage.ForLayerSet);
            if (m is IfcMaterialProfile profile) return profile.Material;
            if (m is IfcMaterialProfileSet pset) return pset.MaterialProfiles.Select(x => x.Material).FirstOrDefault(x => x != null);
            // Any other select, and a null argument (every `is` test fails on null), ends here
            // with null.
            return null;
        }
        /// <summary>Material and profile of a material profile (set); else the first plain material and no profile.</summary>
        internal static IfcMaterial MaterialAndProfile(IfcMaterialSelect m, out IfcProfileDef profile)
        {
            // A single profile is used directly; for a profile set only its first entry is taken,
            // even if that entry has no material; every other select leaves mp null.
            IfcMaterialProfile mp = m as IfcMaterialProfile ?? (m as IfcMaterialProfileSet)?.FirstProfile();
            // The out parameter is assigned before returning so it is set on every path, and it is
            // null whenever no profile entry was found.
            profile = mp == null ? null : mp.Profile;
            // Without a profile entry the material falls back to PrimaryMaterial, so a layer set
            // yields its first layer material with a null profile.
            return mp != null ? mp.Material : PrimaryMaterial(m);
        }
        /// <summary>Total layer thickness of a layer, layer set or usage; 0 otherwise.</summary>
        internal static double Thickness(IfcMaterialSelect m)
        {
            // A layer set sums its layers through raq, so layers of 0.1 and 0.05 give 0.15;
            // materials, profiles and profile sets all fall through to 0.
            if (m is IfcMaterialLayer layer) return layer.LayerThickness;
            if (m is IfcMaterialLayerSet set) return set.raq;
            // A usage with no layer set reports 0 through TotalThickness.
            if (m is IfcMaterialLayerSetUsage usage) return usage.TotalThickness();
            return 0;
        }
    }

    [Serializable]
    public abstract partial class IfcMaterialDefinition : BaseClassIfc, IfcMaterialSelect
    {
        /// <summary>
        /// Property sets attached to this definition; filled by the IfcMaterialProperties
        /// constructor and its PostParse, and searched by IfcMaterial.PropertyValue.
        /// </summary>
        internal List<IfcMaterialProperties> mHasProperties = new List<IfcMaterialProperties>();
        protected IfcMaterialDefinition() : base() { }
        protected IfcMaterialDefinition(DatabaseIfc db) : base(db) { }
        /// <summary>
        /// Duplicating constructor used by the database factory when copying a definition into
        /// another database.
        /// </summary>
        protected IfcMaterialDefinition(DatabaseIfc db, IfcMaterialDefinition m, DuplicateOptions options) : base(db, m, options) { }
    }
    [Serializable]
    public partial class IfcMaterial : IfcMaterialDefinition
    {
        internal string mName = "", mDescription = "", mCategory = "";
        /// <summary>
        /// A null assigned through these setters is stored as an empty string, so Str never
        /// receives null from them.
        /// </summary>
        public string Name { get { return mName; } set { mName = value ?? ""; } }
        public string Description { get { return mDescription; } set { mDescription = value ?? ""; } }
        public string Category { get { return mCategory; } set { mCategory = value ?? ""; } }
        public List<IfcMaterialProperties> HasProperties { get { return mHasProperties; } }
        /// <summary>The model material made from (or for) this material on import.</summary>
        internal ZenviNia.Structure.StructMaterial mStructMaterial = null;
        /// <summary>Steel properties: the mechanical set plus Pset_MaterialSteel (yield and ultimate stress, hardening).</summary>
        public void SetSteel(double strength, double youngModulus, double shearModulus, double poissonRatio, double thermalExpansion, double massDensity, double yieldStress, double ultimateStress, double ultimateStrain, double hardeningModule, double proportionalStress, double relaxation, List<int> ids)
        {
            // The mechanical sets are created first and the steel set after, so ids receives their
            // step ids in that order, skipping any set whose values were all NaN or zero.
            SetMechanical(strength, youngModulus, shearModulus, poissonRatio, thermalExpansion, massDensity, ids);
            // For example yieldStress 355 with every other steel value 0 gives a
            // Pset_MaterialSteel holding only YieldStress.
            addProperties("Pset_MaterialSteel", ids, ("YieldStress", new IfcPressureMeasure(yieldStress)), ("UltimateStress", new IfcPressureMeasure(ultimateStress)), ("UltimateStrain", new IfcPositiveRatioMeasure(ultimateStrain)),
                ("HardeningModule", new IfcModulusOfElasticityMeasure(hardeningModule)), ("ProportionalStress", new IfcPressureMeasure(proportionalStress)), ("Relaxations", new IfcPositiveRatioMeasure(relaxation)));
        }
        /// <summary>
        /// Mechanical properties as the IFC4 property set Pset_MaterialMechanical (and Pset_MaterialCommon for density);
        /// values that are NaN or zero are left out.
        /// </summary>
        public void SetMechanical(double strength, double youngModulus, double shearModulus, double poissonRatio, double thermalExpansion, double massDensity, List<int> ids)
        {
            // The strength argument is stored under the name YieldStress in this set.
            addProperties("Pset_MaterialMechanical", ids, ("YoungModulus", new IfcModulusOfElasticityMeasure(youngModulus)), ("ShearModulus", new IfcModulusOfElasticityMeasure(shearModulus)), ("PoissonRatio", new IfcPositiveRatioMeasure(poissonRatio)),
                ("ThermalExpansionCoefficient", new IfcThermalExpansionCoefficientMeasure(thermalExpansion)), ("YieldStress", new IfcPressureMeasure(strength)));
            // Density goes into its own set, so a call can add zero, one or two ids to the list.
            addProperties("Pset_MaterialCommon", ids, ("MassDensity", new IfcMassDensityMeasure(massDensity)));
        }
        /// <summary>A property set of the values that are neither NaN nor zero, if any; its id goes to ids.</summary>
        private void addProperties(string name, List<int> ids, params (string Name, IfcMeasureValue Value)[] values)
        {
            // The filter reads each value's numeric Measure, so with youngModulus 210000 and
            // shearModulus NaN only YoungModulus becomes an IfcPropertySingleValue.
            List<IfcProperty> props = values.Where(v => !double.IsNaN(v.Value.Measure) && v.Value.Measure != 0).Select(v => (IfcProperty)new IfcPropertySingleValue(mDatabase, v.Name, v.Value)).ToList();
            // The IfcMaterialProperties constructor adds itself to mHasProperties, so the new set
            // is visible to PropertyValue with no further call.
            if (props.Count > 0) ids.Add(new IfcMaterialProperties(name, this, props).StepId);
        }
        internal IfcMaterial() : base() { }
        /// <summary>
        /// Copies only the three text attributes here; the base constructor receives the rest of
        /// the duplication.
        /// </summary>
        internal IfcMaterial(DatabaseIfc db, IfcMaterial m, DuplicateOptions options) : base(db, m, options) { mName = m.mName; mDescription = m.mDescription; mCategory = m.mCategory; }
        /// <summary>
        /// Goes through the Name setter, so a null name is stored as an empty string.
        /// </summary>
        public IfcMaterial(DatabaseIfc db, string name) : base(db) { Name = name; }
        /// <summary>Value of a named material property (e.g. Pset_MaterialMechanical YoungModulus), NaN if absent.</summary>
        public double PropertyValue(string name)
        {
            // Sets are searched in attachment order and the first single value whose name matches,
            // ignoring case and set name, wins; after SetSteel, YieldStress is therefore read from
            // Pset_MaterialMechanical, which was attached first.
            foreach (IfcMaterialProperties mp in mHasProperties)
                foreach (IfcPropertySingleValue p in mp.Properties.OfType<IfcPropertySingleValue>())
                    if (string.Compare(p.Name, name, true) == 0 && p.NominalValue is IfcMeasureValue mv) return mv.Measure;
            // NaN is returned when no set has a matching single value with a numeric measure, so
            // callers test with double.IsNaN rather than comparing to zero.
            return double.NaN;
        }
        /// <summary>
        /// IFC2x3 writes only Name; other releases add Description and Category, and
        /// ParseStepArguments reads the same count per release.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return Str(mName) + (release == ReleaseVersion.IFC2x3 ? "" : "," + Str(mDescription) + "," + Str(mCategory)); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            mName = ParserSTEP.StripString(str, ref pos, len);
            if (release != ReleaseVersion.IFC2x3) { mDescription = ParserSTEP.StripString(str, ref pos, len); mCategory = ParserSTEP.StripString(str, ref pos, len); }
        }
    }
    /// <summary>Property set attached to a material (IfcMaterialProperties, IFC4).</summary>
    [Serializable]
    public partial class IfcMaterialProperties : BaseClassIfc
    {
        internal string mName = "", mDescription = "";
        internal List<IfcProperty> mProperties = new List<IfcProperty>();
        internal IfcMaterialDefinition mMaterial = null;
        public string Name { get { return mName; } }
        public List<IfcProperty> Properties { get { return mProperties; } }
        internal IfcMaterialProperties() : base() { }
        public IfcMaterialProperties(string name, IfcMaterialDefinition material, IEnumerable<IfcProperty> properties) : base(material.Database)
        {
            // Appending to the material's mHasProperties keeps the back reference in step with
            // mMaterial.
            mName = name; mMaterial = material; mProperties.AddRange(properties); material.mHasProperties.Add(this);
        }
        /// <summary>
        /// Arguments go out as name, description, property references and the material reference,
        /// the order ParseStepArguments reads back.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return Str(mName) + "," + Str(mDescription) + "," + Refs(mProperties) + "," + Ref(mMaterial); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            mName = ParserSTEP.StripString(str, ref pos, len);
            mDescription = ParserSTEP.StripString(str, ref pos, len);
            mProperties.AddRange(Links<IfcProperty>(dictionary, ParserSTEP.StripListLink(str, ref pos, len)));
            mMaterial = Link<IfcMaterialDefinition>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
        }
        /// <summary>
        /// Parsing sets mMaterial but not the material's list; this adds the back reference, and
        /// the Contains check stops it being added twice.
        /// </summary>
        internal override void PostParse() { if (mMaterial != null && !mMaterial.mHasProperties.Contains(this)) mMaterial.mHasProperties.Add(this); }
    }
    [Serializable]
    public partial class IfcMaterialLayer : IfcMaterialDefinition
    {
        internal IfcMaterial mMaterial = null;
        internal double mLayerThickness = 0;
        internal string mName = "", mDescription = "", mCategory = "";
        public IfcMaterial Material { get { return mMaterial; } set { mMaterial = value; } }
        public double LayerThickness { get { return mLayerThickness; } set { mLayerThickness = value; } }
        public string Name { get { return mName; } set { mName = value ?? ""; } }
        internal IfcMaterialLayer() : base() { }
        /// <summary>
        /// The material is duplicated through the factory into the target database, so the copied
        /// layer refers to an entity of that database.
        /// </summary>
        internal IfcMaterialLayer(DatabaseIfc db, IfcMaterialLayer l, DuplicateOptions options) : base(db, l, options) { mMaterial = db.Factory.Duplicate(l.mMaterial, options); mLayerThickness = l.mLayerThickness; mName = l.mName; }
        public IfcMaterialLayer(DatabaseIfc db, double thickness, string name) : base(db) { mLayerThickness = thickness; Name = name; }
        public IfcMaterialLayer(IfcMaterial material, double thickness, string name) : base(material.Database) { mMaterial = material; mLayerThickness = thickness; Name = name; }
        protected override string BuildStringSTEP(ReleaseVersion release)
        {
            // The $ after the thickness leaves the third attribute unset; other releases add name,
            // description, category and a final unset attribute.
            string s = Ref(mMaterial) + "," + ParserSTEP.DoubleToString(mLayerThickness) + ",$";
            return release == ReleaseVersion.IFC2x3 ? s : s + "," + Str(mName) + "," + Str(mDescription) + "," + Str(mCategory) + ",$";
        }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            mMaterial = Link<IfcMaterial>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            mLayerThickness = ParserSTEP.StripDouble(str, ref pos, len);
            // The third field is passed over unread, matching the $ written for it.
            ParserSTEP.StripField(str, ref pos, len);
            if (release != ReleaseVersion.IFC2x3)
            {
                mName = ParserSTEP.StripString(str, ref pos, len);
                mDescription = ParserSTEP.StripString(str, ref pos, len);
                mCategory = ParserSTEP.StripString(str, ref pos, len);
            }
        }
    }
    [Serializable]
    public partial class IfcMaterialLayerSet : IfcMaterialDefinition
    {
        internal List<IfcMaterialLayer> mMaterialLayers = new List<IfcMaterialLayer>();
        internal string mLayerSetName = "", mDescription = "";
        /// <summary>The 2D property this layer set was made from or mapped to on import.</summary>
        internal ZenviNia.Structure.Props.Struct2DProp mProp = null;
        public List<IfcMaterialLayer> MaterialLayers { get { return mMaterialLayers; } }
        public string LayerSetName { get { return mLayerSetName; } set { mLayerSetName = value ?? ""; } }
        /// <summary>
        /// Read-only alias of LayerSetName.
        /// </summary>
        public string Name { get { return mLayerSetName; } }
        /// <summary>Total thickness of the layers.</summary>
        public double raq { get { return mMaterialLayers.Sum(x => x.LayerThickness); } }
        internal IfcMaterialLayerSet() : base() { }
        internal IfcMaterialLayerSet(DatabaseIfc db, IfcMaterialLayerSet s, DuplicateOptions options) : base(db, s, options) { mMaterialLayers.AddRange(s.mMaterialLayers.Select(x => db.Factory.Duplicate(x, options))); mLayerSetName = s.mLayerSetName; }
        public IfcMaterialLayerSet(IfcMaterialLayer layer, string name) : base(layer.Database) { mMaterialLayers.Add(layer); LayerSetName = name; }
        /// <summary>
        /// layers.First() throws on an empty sequence, so at least one layer is needed, and its
        /// database becomes the set's database.
        /// </summary>
        public IfcMaterialLayerSet(IEnumerable<IfcMaterialLayer> layers, string name) : base(layers.First().Database) { mMaterialLayers.AddRange(layers); LayerSetName = name; }
        /// <summary>Total thickness and the material of the first layer that has one.</summary>
        public void Thickness(out double thickness, out IfcMaterial material)
        {
            thickness = raq;
            // Same choice as PrimaryMaterial: the first layer with a non-null material, or null.
            material = mMaterialLayers.Select(x => x.Material).FirstOrDefault(x => x != null);
        }
        /// <summary>
        /// Layer references come first, then the name; the description is written and read only
        /// outside IFC2x3.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return Refs(mMaterialLayers) + "," + Str(mLayerSetName) + (release == ReleaseVersion.IFC2x3 ? "" : "," + Str(mDescription)); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            mMaterialLayers.AddRange(Links<IfcMaterialLayer>(dictionary, ParserSTEP.StripListLink(str, ref pos, len)));
            mLayerSetName = ParserSTEP.StripString(str, ref pos, len);
            if (release != ReleaseVersion.IFC2x3) mDescription = ParserSTEP.StripString(str, ref pos, len);
        }
    }
    /// <summary>
    /// Written between dots as STEP enumeration values by the usage's BuildStringSTEP.
    /// </summary>
    public enum IfcLayerSetDirectionEnum { AXIS1, AXIS2, AXIS3 }
    public enum IfcDirectionSenseEnum { POSITIVE, NEGATIVE }
    [Serializable]
    public partial class IfcMaterialLayerSetUsage : BaseClassIfc, IfcMaterialSelect
    {
        internal IfcMaterialLayerSet mForLayerSet = null;
        /// <summary>
        /// AXIS3 and POSITIVE are both the defaults here and the fallbacks passed to StripEnum when
        /// parsing.
        /// </summary>
        internal IfcLayerSetDirectionEnum mLayerSetDirection = IfcLayerSetDirectionEnum.AXIS3;
        internal IfcDirectionSenseEnum mDirectionSense = IfcDirectionSenseEnum.POSITIVE;
        internal double mOffsetFromReferenceLine = 0;
        public IfcMaterialLayerSet ForLayerSet { get { return mForLayerSet; } }
        internal IfcMaterialLayerSetUsage() : base() { }
        public IfcMaterialLayerSetUsage(IfcMaterialLayerSet set, IfcLayerSetDirectionEnum direction, IfcDirectionSenseEnum sense, double offset) : base(set.Database)
        {
            mForLayerSet = set; mLayerSetDirection = direction; mDirectionSense = sense; mOffsetFromReferenceLine = offset;
        }
        /// <summary>
        /// Guarded so a usage parsed without a layer set reports 0 instead of throwing.
        /// </summary>
        public double TotalThickness() { return mForLayerSet == null ? 0 : mForLayerSet.raq; }
        /// <summary>
        /// Outside IFC2x3 a trailing $ leaves one further attribute unset; parsing stops after the
        /// offset and does not read it.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return Ref(mForLayerSet) + ",." + mLayerSetDirection + ".,." + mDirectionSense + ".," + ParserSTEP.DoubleToString(mOffsetFromReferenceLine) + (release == ReleaseVersion.IFC2x3 ? "" : ",$"); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            mForLayerSet = Link<IfcMaterialLayerSet>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            mLayerSetDirection = ParserIfc.StripEnum(str, ref pos, len, IfcLayerSetDirectionEnum.AXIS3);
            mDirectionSense = ParserIfc.StripEnum(str, ref pos, len, IfcDirectionSenseEnum.POSITIVE);
            mOffsetFromReferenceLine = ParserSTEP.StripDouble(str, ref pos, len);
        }
    }
    [Serializable]
    public partial class IfcMaterialProfile : IfcMaterialDefinition
    {
        internal string mName = "", mDescription = "", mCategory = "";
        internal IfcMaterial mMaterial = null;
        internal IfcProfileDef mProfile = null;
        public string Name { get { return mName; } set { mName = value ?? ""; } }
        public IfcMaterial Material { get { return mMaterial; } set { mMaterial = value; } }
        public IfcProfileDef Profile { get { return mProfile; } set { mProfile = value; } }
        internal IfcMaterialProfile() : base() { }
        internal IfcMaterialProfile(DatabaseIfc db, IfcMaterialProfile p, DuplicateOptions options) : base(db, p, options) { mName = p.mName; mMaterial = db.Factory.Duplicate(p.mMaterial, options); mProfile = db.Factory.Duplicate(p.mProfile, options); }
        /// <summary>
        /// The database comes from the profile, or from the material when the profile is null, so
        /// at least one of them must be non-null.
        /// </summary>
        public IfcMaterialProfile(string name, IfcMaterial material, IfcProfileDef profile) : base(profile == null ? material.Database : profile.Database) { Name = name; mMaterial = material; mProfile = profile; }
        /// <summary>
        /// The $ leaves the fifth attribute unset and the category follows it, the order
        /// ParseStepArguments reads back.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return Str(mName) + "," + Str(mDescription) + "," + Ref(mMaterial) + "," + Ref(mProfile) + ",$," + Str(mCategory); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            mName = ParserSTEP.StripString(str, ref pos, len);
            mDescription = ParserSTEP.StripString(str, ref pos, len);
            mMaterial = Link<IfcMaterial>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            mProfile = Link<IfcProfileDef>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            // Passes over the unset fifth field before the category.
            ParserSTEP.StripField(str, ref pos, len);
            mCategory = ParserSTEP.StripString(str, ref pos, len);
        }
    }
    [Serializable]
    public partial class IfcMaterialProfileSet : IfcMaterialDefinition
    {
        internal string mName = "", mDescription = "";
        internal List<IfcMaterialProfile> mMaterialProfiles = new List<IfcMaterialProfile>();
        /// <summary>Profile at the member end when the member tapers.</summary>
        internal IfcMaterialProfileSet mTaperEnd = null;
        public string Name { get { return mName; } set { mName = value ?? ""; } }
        public List<IfcMaterialProfile> MaterialProfiles { get { return mMaterialProfiles; } }
        /// <summary>
        /// Null when the set is empty; MaterialAndProfile then falls back to PrimaryMaterial.
        /// </summary>
        public IfcMaterialProfile FirstProfile() { return mMaterialProfiles.FirstOrDefault(); }
        internal IfcMaterialProfileSet() : base() { }
        public IfcMaterialProfileSet(string name, IfcMaterialProfile profile) : base(profile.Database) { Name = name; mMaterialProfiles.Add(profile); }
        /// <summary>
        /// profiles.First() throws on an empty sequence; the set takes the database of that first
        /// profile.
        /// </summary>
        public IfcMaterialProfileSet(string name, IEnumerable<IfcMaterialProfile> profiles) : base(profiles.First().Database) { Name = name; mMaterialProfiles.AddRange(profiles); }
        /// <summary>
        /// The trailing $ leaves the last attribute unset, and parsing reads only the first three
        /// fields.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return Str(mName) + "," + Str(mDescription) + "," + Refs(mMaterialProfiles) + ",$"; }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            mName = ParserSTEP.StripString(str, ref pos, len);
            mDescription = ParserSTEP.StripString(str, ref pos, len);
            mMaterialProfiles.AddRange(Links<IfcMaterialProfile>(dictionary, ParserSTEP.StripListLink(str, ref pos, len)));
        }
    }
}
