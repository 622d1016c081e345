/*
 * Models IFC units, inline typed measure values and simple property sets, and each entity writes
 * its attributes as a STEP argument string and reads them back in the same field order. Named
 * units report SIFactor, the multiplier to the SI unit of their kind. SI units derive it from
 * their prefix, conversion-based units from the measure they wrap, and derived units from the
 * product of their elements' factors raised to their exponents. IfcUnitAssignment collects a
 * project's units, and its SetUnit replaces any named unit of the same kind. FactoryIfc caches
 * units and boundary node conditions so that repeated requests return one shared instance.
 * IfcValueParser rebuilds inline typed fields as measure, real or label objects when a file is
 * read.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ZenviNia.STEP;
using ZenviNia.Structure.Elements;

namespace ZenviNia.Ifc
{
    public enum IfcUnitEnum { ABSORBEDDOSEUNIT, AMOUNTOFSUBSTANCEUNIT, AREAUNIT, DOSEEQUIVALENTUNIT, ELECTRICCAPACITANCEUNIT, ELECTRICCHARGEUNIT, ELECTRICCONDUCTANCEUNIT, ELECTRICCURRENTUNIT, ELECTRICRESISTANCEUNIT, ELECTRICVOLTAGEUNIT, ENERGYUNIT, FORCEUNIT, FREQUENCYUNIT, ILLUMINANCEUNIT, INDUCTANCEUNIT, LENGTHUNIT, LUMINOUSFLUXUNIT, LUMINOUSINTENSITYUNIT, MAGNETICFLUXDENSITYUNIT, MAGNETICFLUXUNIT, MASSUNIT, PLANEANGLEUNIT, POWERUNIT, PRESSUREUNIT, RADIOACTIVITYUNIT, SOLIDANGLEUNIT, THERMODYNAMICTEMPERATUREUNIT, TIMEUNIT, VOLUMEUNIT, USERDEFINED }
    /// <summary>
    /// Declaration order here is not used for scaling; PrefixFactor below maps each member to its
    /// power of ten.
    /// </summary>
    public enum IfcSIPrefix { NONE, EXA, PETA, TERA, GIGA, MEGA, KILO, HECTO, DECA, DECI, CENTI, MILLI, MICRO, NANO, PICO, FEMTO, ATTO }
    public enum IfcSIUnitName { AMPERE, BECQUEREL, CANDELA, COULOMB, CUBIC_METRE, DEGREE_CELSIUS, FARAD, GRAM, GRAY, HENRY, HERTZ, JOULE, KELVIN, LUMEN, LUX, METRE, MOLE, NEWTON, OHM, PASCAL, RADIAN, SECOND, SIEMENS, SIEVERT, SQUARE_METRE, STERADIAN, TESLA, VOLT, WATT, WEBER }
    public enum IfcDerivedUnitEnum { ANGULARVELOCITYUNIT, AREADENSITYUNIT, COMPOUNDPLANEANGLEUNIT, DYNAMICVISCOSITYUNIT, HEATFLUXDENSITYUNIT, INTEGERCOUNTRATEUNIT, ISOTHERMALMOISTURECAPACITYUNIT, KINEMATICVISCOSITYUNIT, LINEARVELOCITYUNIT, MASSDENSITYUNIT, MASSFLOWRATEUNIT, MOISTUREDIFFUSIVITYUNIT, MOLECULARWEIGHTUNIT, SPECIFICHEATCAPACITYUNIT, THERMALADMITTANCEUNIT, THERMALCONDUCTANCEUNIT, THERMALRESISTANCEUNIT, THERMALTRANSMITTANCEUNIT, VAPORPERMEABILITYUNIT, VOLUMETRICFLOWRATEUNIT, ROTATIONALFREQUENCYUNIT, TORQUEUNIT, MOMENTOFINERTIAUNIT, LINEARMOMENTUNIT, LINEARFORCEUNIT, PLANARFORCEUNIT, MODULUSOFELASTICITYUNIT, SHEARMODULUSUNIT, LINEARSTIFFNESSUNIT, ROTATIONALSTIFFNESSUNIT, MODULUSOFSUBGRADEREACTIONUNIT, ACCELERATIONUNIT, CURVATUREUNIT, HEATINGVALUEUNIT, IONCONCENTRATIONUNIT, LUMINOUSINTENSITYDISTRIBUTIONUNIT, MASSPERLENGTHUNIT, MODULUSOFLINEARSUBGRADEREACTIONUNIT, MODULUSOFROTATIONALSUBGRADEREACTIONUNIT, PHUNIT, ROTATIONALMASSUNIT, SECTIONAREAINTEGRALUNIT, SECTIONMODULUSUNIT, SOUNDPOWERLEVELUNIT, SOUNDPOWERUNIT, SOUNDPRESSURELEVELUNIT, SOUNDPRESSUREUNIT, TEMPERATUREGRADIENTUNIT, TEMPERATURERATEOFCHANGEUNIT, THERMALEXPANSIONCOEFFICIENTUNIT, WARPINGCONSTANTUNIT, WARPINGMOMENTUNIT, USERDEFINED }

    /// <summary>Named, derived or monetary unit.</summary>
    public interface IfcUnit : IBaseClassIfc { }

    [Serializable]
    public abstract partial class IfcNamedUnit : BaseClassIfc, IfcUnit
    {
        /// <summary>
        /// The parameterless constructor used during parsing leaves this at LENGTHUNIT until
        /// ParseStepArguments overwrites it from the file.
        /// </summary>
        internal IfcUnitEnum mUnitType = IfcUnitEnum.LENGTHUNIT;
        public IfcUnitEnum UnitType { get { return mUnitType; } }
        protected IfcNamedUnit() : base() { }
        protected IfcNamedUnit(DatabaseIfc db, IfcUnitEnum unitType) : base(db) { mUnitType = unitType; }
        /// <summary>Factor from this unit to the SI unit of its kind.</summary>
        public abstract double SIFactor { get; }
    }
    [Serializable]
    public partial class IfcSIUnit : IfcNamedUnit
    {
        internal IfcSIPrefix mPrefix = IfcSIPrefix.NONE;
        internal IfcSIUnitName mName = IfcSIUnitName.METRE;
        public IfcSIPrefix Prefix { get { return mPrefix; } }
        public IfcSIUnitName Name { get { return mName; } }
        internal IfcSIUnit() : base() { }
        public IfcSIUnit(DatabaseIfc db, IfcUnitEnum unitType, IfcSIPrefix prefix, IfcSIUnitName name) : base(db, unitType) { mPrefix = prefix; mName = name; }
        /// <summary>
        /// Returns the decimal multiplier of a prefix, for example KILO gives 1e3 and MICRO gives
        /// 1e-6. NONE, and any value not listed, gives 1.
        /// </summary>
        internal static double PrefixFactor(IfcSIPrefix p)
        {
            switch (p)
            {
                case IfcSIPrefix.EXA: return 1e18; case IfcSIPrefix.PETA: return 1e15; case IfcSIPrefix.TERA: return 1e12; case IfcSIPrefix.GIGA: return 1e9;
                case IfcSIPrefix.MEGA: return 1e6; case IfcSIPrefix.KILO: return 1e3; case IfcSIPrefix.HECTO: return 1e2; case IfcSIPrefix.DECA: return 10;
                case IfcSIPrefix.DECI: return 0.1; case IfcSIPrefix.CENTI: return 0.01; case IfcSIPrefix.MILLI: return 1e-3; case IfcSIPrefix.MICRO: return 1e-6;
                case IfcSIPrefix.NANO: return 1e-9; case IfcSIPrefix.PICO: return 1e-12; case IfcSIPrefix.FEMTO: return 1e-15; case IfcSIPrefix.ATTO: return 1e-18;
                default: return 1;
            }
        }
        /// <summary>
        /// Scales the prefix by the dimension of the unit name, so the prefix applies to the base
        /// length before squaring or cubing.
        /// </summary>
        public override double SIFactor
        {
            get
            {
                double f = PrefixFactor(mPrefix);
                // A MILLI SQUARE_METRE gives 1e-3 × 1e-3 = 1e-6, because the millimetre is
                // squared, not the square metre.
                if (mName == IfcSIUnitName.SQUARE_METRE) return f * f;
                if (mName == IfcSIUnitName.CUBIC_METRE) return f * f * f;
                // The SI mass unit is the kilogram, so grams are divided by 1000. KILO GRAM gives
                // 1e3 / 1000 = 1, and a bare GRAM gives 0.001.
                if (mName == IfcSIUnitName.GRAM) return f / 1000;
                return f;
            }
        }
        /// <summary>
        /// The first field is written as '*', with no dimensions reference. A prefix of NONE is
        /// written as '$'. A millimetre gives "*,.LENGTHUNIT.,.MILLI.,.METRE.".
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return "*,." + mUnitType + ".," + (mPrefix == IfcSIPrefix.NONE ? "$" : "." + mPrefix + ".") + ",." + mName + "."; }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            // Skips the '*' field so that the next three reads line up with unit type, prefix and
            // name in the order BuildStringSTEP writes them.
            ParserSTEP.StripField(str, ref pos, len);
            mUnitType = ParserIfc.StripEnum(str, ref pos, len, IfcUnitEnum.USERDEFINED);
            mPrefix = ParserIfc.StripEnum(str, ref pos, len, IfcSIPrefix.NONE);
            mName = ParserIfc.StripEnum(str, ref pos, len, IfcSIUnitName.METRE);
        }
    }
    /// <summary>Exponents of the seven SI base quantities.</summary>
    [Serializable]
    public partial class IfcDimensionalExponents : BaseClassIfc
    {
        /// <summary>
        /// Index order is length, mass, time, current, temperature, substance, intensity, matching
        /// the constructor parameters and the arrays returned by For.
        /// </summary>
        internal int[] mExponents = new int[7];
        internal IfcDimensionalExponents() : base() { }
        public IfcDimensionalExponents(DatabaseIfc db, int length, int mass, int time, int current, int temperature, int substance, int intensity) : base(db) { mExponents = new[] { length, mass, time, current, temperature, substance, intensity }; }
        /// <summary>
        /// Uses invariant culture so negative exponents and digits are written the same on every
        /// locale. Length gives "1,0,0,0,0,0,0".
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return string.Join(",", mExponents.Select(x => x.ToString(CultureInfo.InvariantCulture))); }
        /// <summary>
        /// Reads exactly seven integers into the existing array, so a parsed instance always keeps
        /// seven entries.
        /// </summary>
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary) { for (int i = 0; i < 7; i++) mExponents[i] = ParserSTEP.StripInt(str, ref pos, len); }
        /// <summary>
        /// Gives the exponent array for a unit kind. Every call returns a new array, so a caller
        /// may keep it without sharing state.
        /// </summary>
        internal static int[] For(IfcUnitEnum type)
        {
            switch (type)
            {
                case IfcUnitEnum.LENGTHUNIT: return new[] { 1, 0, 0, 0, 0, 0, 0 };
                case IfcUnitEnum.AREAUNIT: return new[] { 2, 0, 0, 0, 0, 0, 0 };
                case IfcUnitEnum.VOLUMEUNIT: return new[] { 3, 0, 0, 0, 0, 0, 0 };
                case IfcUnitEnum.MASSUNIT: return new[] { 0, 1, 0, 0, 0, 0, 0 };
                case IfcUnitEnum.TIMEUNIT: return new[] { 0, 0, 1, 0, 0, 0, 0 };
                case IfcUnitEnum.THERMODYNAMICTEMPERATUREUNIT: return new[] { 0, 0, 0, 0, 1, 0, 0 };
                // Force is mass × length / time², hence length 1, mass 1, time −2.
                case IfcUnitEnum.FORCEUNIT: return new[] { 1, 1, -2, 0, 0, 0, 0 };
                // Pressure is force per area: length 1 − 2 = −1, with the mass and time of force.
                case IfcUnitEnum.PRESSUREUNIT: return new[] { -1, 1, -2, 0, 0, 0, 0 };
                // Every other kind, including plane angle and user-defined, falls back to all
                // zeros.
                default: return new[] { 0, 0, 0, 0, 0, 0, 0 };
            }
        }
    }
    [Serializable]
    public partial class IfcConversionBasedUnit : IfcNamedUnit
    {
        public enum CommonUnitName { inch, foot, yard, mile, square_inch, square_foot, square_yard, acre, square_mile, cubic_inch, cubic_foot, cubic_yard, litre, fluid_ounce_UK, fluid_ounce_US, pint_UK, pint_US, gallon_UK, gallon_US, degree, ounce, pound, ton_UK, ton_US, lbf, kip, psi, ksi, minute, hour, day, btu }
        internal IfcDimensionalExponents mDimensions = null;
        internal string mName = "";
        internal IfcMeasureWithUnit mConversionFactor = null;
        public string Name { get { return mName; } }
        internal IfcConversionBasedUnit() : base() { }
        /// <summary>
        /// The database comes from the factor, so the factor must not be null. The dimensional
        /// exponents are created here from the unit kind rather than passed in.
        /// </summary>
        public IfcConversionBasedUnit(IfcUnitEnum unitType, string name, IfcMeasureWithUnit factor) : base(factor.Database, unitType)
        {
            mName = name; mConversionFactor = factor;
            int[] e = IfcDimensionalExponents.For(unitType);
            mDimensions = new IfcDimensionalExponents(factor.Database, e[0], e[1], e[2], e[3], e[4], e[5], e[6]);
        }
        /// <summary>
        /// With no factor the unit counts as already SI. Otherwise the stated value is scaled by
        /// the SI factor of the unit it is expressed in. Inch: 0.0254 in metres (factor 1) gives
        /// 0.0254.
        /// </summary>
        public override double SIFactor
        {
            get
            {
                if (mConversionFactor == null) return 1;
                // A derived or other non-named unit component contributes a factor of 1.
                double unitFactor = mConversionFactor.UnitComponent is IfcNamedUnit nu ? nu.SIFactor : 1;
                return mConversionFactor.Value * unitFactor;
            }
        }
        /// <summary>
        /// For IFC4X3 and later an extra trailing field is written as null '$'. Earlier releases
        /// end after the conversion factor reference.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return Ref(mDimensions) + ",." + mUnitType + ".," + Str(mName) + "," + Ref(mConversionFactor) + (release >= ReleaseVersion.IFC4X3 ? ",$" : ""); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            // The fields are read in the order written: dimensions link, unit kind, name, factor
            // link.
            mDimensions = Link<IfcDimensionalExponents>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            mUnitType = ParserIfc.StripEnum(str, ref pos, len, IfcUnitEnum.USERDEFINED);
            mName = ParserSTEP.StripString(str, ref pos, len);
            mConversionFactor = Link<IfcMeasureWithUnit>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
        }
    }
    [Serializable]
    public partial class IfcDerivedUnitElement : BaseClassIfc
    {
        internal IfcNamedUnit mUnit = null;
        /// <summary>
        /// Defaults to 1, so an element built without an explicit exponent counts the unit once.
        /// </summary>
        internal int mExponent = 1;
        public IfcNamedUnit Unit { get { return mUnit; } }
        public int Exponent { get { return mExponent; } }
        internal IfcDerivedUnitElement() : base() { }
        /// <summary>
        /// The element joins the database of its unit, so the unit must not be null.
        /// </summary>
        public IfcDerivedUnitElement(IfcNamedUnit unit, int exponent) : base(unit.Database) { mUnit = unit; mExponent = exponent; }
        protected override string BuildStringSTEP(ReleaseVersion release) { return Ref(mUnit) + "," + mExponent.ToString(CultureInfo.InvariantCulture); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            mUnit = Link<IfcNamedUnit>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
            mExponent = ParserSTEP.StripInt(str, ref pos, len);
        }
    }
    [Serializable]
    public partial class IfcDerivedUnit : BaseClassIfc, IfcUnit
    {
        internal List<IfcDerivedUnitElement> mElements = new List<IfcDerivedUnitElement>();
        internal IfcDerivedUnitEnum mUnitType = IfcDerivedUnitEnum.USERDEFINED;
        internal string mUserDefinedType = "";
        public IfcDerivedUnitEnum UnitType { get { return mUnitType; } }
        public List<IfcDerivedUnitElement> Elements { get { return mElements; } }
        internal IfcDerivedUnit() : base() { }
        /// <summary>
        /// The database comes from the first element. The two- and three-element constructors chain
        /// here and then append the rest, so element order is the argument order.
        /// </summary>
        public IfcDerivedUnit(IfcDerivedUnitElement element, IfcDerivedUnitEnum type) : base(element.Database) { mElements.Add(element); mUnitType = type; }
        public IfcDerivedUnit(IfcDerivedUnitElement element1, IfcDerivedUnitElement element2, IfcDerivedUnitEnum type) : this(element1, type) { mElements.Add(element2); }
        public IfcDerivedUnit(IfcDerivedUnitElement element1, IfcDerivedUnitElement element2, IfcDerivedUnitElement element3, IfcDerivedUnitEnum type) : this(element1, element2, type) { mElements.Add(element3); }
        /// <summary>
        /// Multiplies each element's unit factor raised to its exponent, starting from 1.
        /// Millimetre with exponent 2 and second with exponent −1 gives (1e-3)² × 1⁻¹ = 1e-6. An
        /// element with no unit contributes 1, and an empty list gives 1.
        /// </summary>
        public double SIFactor { get { return mElements.Aggregate(1.0, (f, e) => f * Math.Pow(e.Unit == null ? 1 : e.Unit.SIFactor, e.Exponent)); } }
        protected override string BuildStringSTEP(ReleaseVersion release) { return Refs(mElements) + ",." + mUnitType + ".," + Str(mUserDefinedType); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            // Appends the parsed elements to whatever the list already holds.
            mElements.AddRange(Links<IfcDerivedUnitElement>(dictionary, ParserSTEP.StripListLink(str, ref pos, len)));
            mUnitType = ParserIfc.StripEnum(str, ref pos, len, IfcDerivedUnitEnum.USERDEFINED);
            mUserDefinedType = ParserSTEP.StripString(str, ref pos, len);
        }
    }
    [Serializable]
    public partial class IfcMeasureWithUnit : BaseClassIfc
    {
        internal IfcValue mValueComponent = null;
        internal IfcUnit mUnitComponent = null;
        public IfcUnit UnitComponent { get { return mUnitComponent; } }
        /// <summary>
        /// Any value that is not a numeric measure, such as a label or a missing value, reads as 1.
        /// Conversion factors therefore fall back to a plain multiplier of 1.
        /// </summary>
        public double Value { get { return mValueComponent is IfcMeasureValue m ? m.Measure : 1; } }
        internal IfcMeasureWithUnit() : base() { }
        /// <summary>
        /// The database is taken from the unit, so a unit is required at construction.
        /// </summary>
        public IfcMeasureWithUnit(IfcValue value, IfcUnit unit) : base(unit.Database) { mValueComponent = value; mUnitComponent = unit; }
        /// <summary>
        /// The value is written inline in its typed form, for example IFCLENGTHMEASURE(0.0254),
        /// followed by a reference to the unit entity.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return mValueComponent.ToStep() + ",#" + mUnitComponent.StepId; }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            // The whole field is handed to IfcValueParser, which picks the measure class from the
            // type name in front of the parentheses.
            mValueComponent = IfcValueParser.Parse(ParserSTEP.StripField(str, ref pos, len));
            mUnitComponent = Link<IfcUnit>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
        }
    }
    /// <summary>The units in force for a project.</summary>
    [Serializable]
    public partial class IfcUnitAssignment : BaseClassIfc
    {
        /// <summary>
        /// Meter is an alias with the same value as Metre, so both reach the default branch of
        /// SetUnits.
        /// </summary>
        public enum Length { Metre, Meter = Metre, Millimetre, Centimetre, Inch, Foot }
        internal List<IfcUnit> mUnits = new List<IfcUnit>();
        public List<IfcUnit> Units { get { return mUnits; } }
        internal IfcUnitAssignment() : base() { }
        public IfcUnitAssignment(DatabaseIfc db) : base(db) { }
        /// <summary>
        /// The database is taken from the first unit, so an empty sequence makes First throw
        /// InvalidOperationException.
        /// </summary>
        public IfcUnitAssignment(IEnumerable<IfcUnit> units) : base(units.First().Database) { mUnits.AddRange(units); }
        /// <summary>The named unit of a kind, or null.</summary>
        public IfcNamedUnit this[IfcUnitEnum type] { get { return mUnits.OfType<IfcNamedUnit>().FirstOrDefault(x => x.UnitType == type); } }
        /// <summary>
        /// Looks only at derived units and returns the first with the requested kind, or null.
        /// </summary>
        public IfcDerivedUnit this[IfcDerivedUnitEnum type] { get { return mUnits.OfType<IfcDerivedUnit>().FirstOrDefault(x => x.UnitType == type); } }
        /// <summary>
        /// Falls back to 1 when no unit of the kind is assigned, so values are then treated as
        /// already SI. With millimetres assigned, ScaleSI(LENGTHUNIT) gives 0.001.
        /// </summary>
        public double ScaleSI(IfcUnitEnum type) { IfcNamedUnit u = this[type]; return u == null ? 1 : u.SIFactor; }
        /// <summary>
        /// Removes every named unit of the same kind before adding, so repeated calls replace
        /// rather than accumulate. Derived units are left untouched.
        /// </summary>
        internal void SetUnit(IfcNamedUnit unit) { mUnits.RemoveAll(x => x is IfcNamedUnit n && n.UnitType == unit.UnitType); mUnits.Add(unit); }
        /// <summary>Length, area, volume in the given unit; SI radians, kilograms, seconds and kelvin.</summary>
        internal IfcUnitAssignment SetUnits(Length length)
        {
            // Relies on the assignment having been created with a database. The factory calls
            // below belong to that database.
            DatabaseIfc db = mDatabase;
            switch (length)
            {
                case Length.Millimetre:
                    SetUnit(new IfcSIUnit(db, IfcUnitEnum.LENGTHUNIT, IfcSIPrefix.MILLI, IfcSIUnitName.METRE)); break;
                case Length.Centimetre:
                    SetUnit(new IfcSIUnit(db, IfcUnitEnum.LENGTHUNIT, IfcSIPrefix.CENTI, IfcSIUnitName.METRE)); break;
                case Length.Inch:
                    // Inch and foot come from the factory cache, so the same conversion unit
                    // instance is reused across calls.
                    SetUnit(db.Factory.ConversionUnit(IfcConversionBasedUnit.CommonUnitName.inch)); break;
                case Length.Foot:
                    SetUnit(db.Factory.ConversionUnit(IfcConversionBasedUnit.CommonUnitName.foot)); break;
                default:
                    // Metre and its alias Meter use the factory's cached unprefixed metre.
                    SetUnit(db.Factory.SILength); break;
            }
            // Both inch and foot select square and cubic feet for area and volume. Metric lengths
            // keep square and cubic metres whatever the length prefix.
            bool imperial = length == Length.Inch || length == Length.Foot;
            SetUnit(imperial ? db.Factory.ConversionUnit(IfcConversionBasedUnit.CommonUnitName.square_foot) : new IfcSIUnit(db, IfcUnitEnum.AREAUNIT, IfcSIPrefix.NONE, IfcSIUnitName.SQUARE_METRE));
            SetUnit(imperial ? db.Factory.ConversionUnit(IfcConversionBasedUnit.CommonUnitName.cubic_foot) : new IfcSIUnit(db, IfcUnitEnum.VOLUMEUNIT, IfcSIPrefix.NONE, IfcSIUnitName.CUBIC_METRE));
            SetUnit(new IfcSIUnit(db, IfcUnitEnum.PLANEANGLEUNIT, IfcSIPrefix.NONE, IfcSIUnitName.RADIAN));
            // Mass is kilogram, taken from the factory cache. Its SIFactor is 1e3 / 1000 = 1.
            SetUnit(db.Factory.SIUnit(IfcUnitEnum.MASSUNIT, IfcSIPrefix.KILO, IfcSIUnitName.GRAM));
            SetUnit(new IfcSIUnit(db, IfcUnitEnum.TIMEUNIT, IfcSIPrefix.NONE, IfcSIUnitName.SECOND));
            SetUnit(new IfcSIUnit(db, IfcUnitEnum.THERMODYNAMICTEMPERATUREUNIT, IfcSIPrefix.NONE, IfcSIUnitName.KELVIN));
            // Returns the same assignment so the call can be chained.
            return this;
        }
        /// <summary>Adds the SI units a structural model states its values in (force, pressure) where none is set.</summary>
        public void jnd()
        {
            DatabaseIfc db = mDatabase;
            // Each kind is added only when the indexer finds none. Units already assigned, in any
            // prefix or conversion, are kept as they are, and calling again adds nothing.
            if (this[IfcUnitEnum.FORCEUNIT] == null) mUnits.Add(new IfcSIUnit(db, IfcUnitEnum.FORCEUNIT, IfcSIPrefix.NONE, IfcSIUnitName.NEWTON));
            if (this[IfcUnitEnum.PRESSUREUNIT] == null) mUnits.Add(new IfcSIUnit(db, IfcUnitEnum.PRESSUREUNIT, IfcSIPrefix.NONE, IfcSIUnitName.PASCAL));
        }
        /// <summary>
        /// Writes the units as one STEP list of references, for example "(#12,#13,#14)", in list
        /// order.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return "(" + string.Join(",", mUnits.Select(x => "#" + x.StepId)) + ")"; }
        /// <summary>
        /// Appends the parsed references to the existing list rather than replacing it.
        /// </summary>
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary) { mUnits.AddRange(Links<IfcUnit>(dictionary, ParserSTEP.StripListLink(str, ref pos, len))); }
    }

    public partial class FactoryIfc
    {
        /// <summary>
        /// One cache for both SI and conversion-based units. Conversion keys start with "conv." and
        /// SI keys start with a unit kind name, so the two never collide.
        /// </summary>
        private Dictionary<string, IfcNamedUnit> mUnits = new Dictionary<string, IfcNamedUnit>();
        public IfcSIUnit SIUnit(IfcUnitEnum type, IfcSIPrefix prefix, IfcSIUnitName name)
        {
            // For the unprefixed metre the key is "LENGTHUNIT.NONE.METRE".
            string key = type + "." + prefix + "." + name;
            IfcNamedUnit u;
            // Creates and stores the unit on the first request only. Later calls with the same
            // kind, prefix and name return the stored instance.
            if (!mUnits.TryGetValue(key, out u)) mUnits[key] = u = new IfcSIUnit(mDatabase, type, prefix, name);
            return u as IfcSIUnit;
        }
        public IfcSIUnit SILength { get { return SIUnit(IfcUnitEnum.LENGTHUNIT, IfcSIPrefix.NONE, IfcSIUnitName.METRE); } }
        /// <summary>
        /// Only inch, foot, square_foot and cubic_foot are built. Every other name throws
        /// NotImplementedException the first time it is requested.
        /// </summary>
        public IfcConversionBasedUnit ConversionUnit(IfcConversionBasedUnit.CommonUnitName name)
        {
            string key = "conv." + name;
            IfcNamedUnit u;
            if (mUnits.TryGetValue(key, out u)) return u as IfcConversionBasedUnit;
            IfcConversionBasedUnit result;
            switch (name)
            {
                // Each factor is stated in an unprefixed SI unit from this factory, so SIFactor
                // equals the stated value. For example, foot gives 0.3048.
                case IfcConversionBasedUnit.CommonUnitName.inch: result = new IfcConversionBasedUnit(IfcUnitEnum.LENGTHUNIT, "inch", new IfcMeasureWithUnit(new IfcLengthMeasure(0.0254), SILength)); break;
                case IfcConversionBasedUnit.CommonUnitName.foot: result = new IfcConversionBasedUnit(IfcUnitEnum.LENGTHUNIT, "foot", new IfcMeasureWithUnit(new IfcLengthMeasure(0.3048), SILength)); break;
                // Square and cubic foot square and cube the foot length: 0.09290304 m² and about
                // 0.0283168 m³.
                case IfcConversionBasedUnit.CommonUnitName.square_foot: result = new IfcConversionBasedUnit(IfcUnitEnum.AREAUNIT, "square foot", new IfcMeasureWithUnit(new IfcAreaMeasure(0.3048 * 0.3048), SIUnit(IfcUnitEnum.AREAUNIT, IfcSIPrefix.NONE, IfcSIUnitName.SQUARE_METRE))); break;
                case IfcConversionBasedUnit.CommonUnitName.cubic_foot: result = new IfcConversionBasedUnit(IfcUnitEnum.VOLUMEUNIT, "cubic foot", new IfcMeasureWithUnit(new IfcVolumeMeasure(Math.Pow(0.3048, 3)), SIUnit(IfcUnitEnum.VOLUMEUNIT, IfcSIPrefix.NONE, IfcSIUnitName.CUBIC_METRE))); break;
                default: throw new NotImplementedException(name.ToString());
            }
            // Stored only after successful construction, so an unsupported name leaves the cache
            // unchanged.
            mUnits[key] = result;
            return result;
        }
        /// <summary>End condition of a member from its release: a released direction is free, others rigid.</summary>
        public IfcBoundaryNodeCondition GetBoundaryNodeCondition(StructElementRelease release, DatabaseIfc db)
        {
            // A missing release gives no condition at all.
            if (release == null) return null;
            // Each released direction is negated before it is passed on, so released becomes false
            // (free) and held becomes true (rigid) in each of the six directions.
            return FindOrCreateBoundaryNodeCondition(false, !release.x, !release.y, !release.z, !release.xx, !release.yy, !release.zz);
        }
        /// <summary>
        /// Conditions handed out so far. FindOrCreate searches this list so equal conditions share
        /// one entity.
        /// </summary>
        private List<IfcBoundaryNodeCondition> mConditions = new List<IfcBoundaryNodeCondition>();
        /// <summary>A shared condition with the given rigid (true) or free directions.</summary>
        public IfcBoundaryNodeCondition FindOrCreateBoundaryNodeCondition(bool support, bool x, bool y, bool z, bool xx, bool yy, bool zz)
        {
            // Each flag is wrapped as a stiffness select before lookup, so the boolean form and
            // the stiffness form share the same cache.
            return FindOrCreate(new IfcTranslationalStiffnessSelect(x), new IfcTranslationalStiffnessSelect(y), new IfcTranslationalStiffnessSelect(z), new IfcRotationalStiffnessSelect(xx), new IfcRotationalStiffnessSelect(yy), new IfcRotationalStiffnessSelect(zz));
        }
        /// <summary>A shared condition with the given stiffness per direction (null: free).</summary>
        public IfcBoundaryNodeCondition FindOrCreateBoundaryNodeCondition(bool support, ZenviNia.Triple<IfcTranslationalStiffnessSelect> translational, ZenviNia.Triple<IfcRotationalStiffnessSelect> rotational)
        {
            // Passes the three translational and three rotational components through in X, Y, Z
            // order.
            return FindOrCreate(translational.X, translational.Y, translational.Z, rotational.X, rotational.Y, rotational.Z);
        }
        internal IfcBoundaryNodeCondition FindOrCreate(IfcTranslationalStiffnessSelect x, IfcTranslationalStiffnessSelect y, IfcTranslationalStiffnessSelect z, IfcRotationalStiffnessSelect xx, IfcRotationalStiffnessSelect yy, IfcRotationalStiffnessSelect zz)
        {
            // The probe is built without a database so it can be compared before deciding whether
            // a new entity is needed.
            IfcBoundaryNodeCondition probe = new IfcBoundaryNodeCondition() { mTranslationalStiffnessX = x, mTranslationalStiffnessY = y, mTranslationalStiffnessZ = z, mRotationalStiffnessX = xx, mRotationalStiffnessY = yy, mRotationalStiffnessZ = zz };
            // IsSame decides equality. On a match the existing shared condition is returned and
            // the probe is dropped.
            IfcBoundaryNodeCondition found = mConditions.FirstOrDefault(c => c.IsSame(probe));
            if (found != null) return found;
            // The probe is added to the database first and only then cached, so every cached
            // condition belongs to the database.
            mDatabase.Add(probe);
            mConditions.Add(probe);
            return probe;
        }
    }

    // ---- values and measures
    /// <summary>A typed value written inline, e.g. IFCLENGTHMEASURE(2.5).</summary>
    public interface IfcValue { string ToStep(); object Value { get; } string ValueString { get; } }
    /// <summary>
    /// Base of every numeric measure. The class name itself becomes the STEP type keyword written
    /// by ToStep.
    /// </summary>
    [Serializable]
    public abstract class IfcMeasureValue : IfcValue
    {
        internal double mMeasure;
        public double Measure { get { return mMeasure; } set { mMeasure = value; } }
        public object Value { get { return mMeasure; } }
        public string ValueString { get { return mMeasure.ToString(CultureInfo.InvariantCulture); } }
        protected IfcMeasureValue(double value) { mMeasure = value; }
        /// <summary>
        /// IfcLengthMeasure holding 2.5 writes IFCLENGTHMEASURE(2.5). IfcValueParser finds the
        /// class again by that name, ignoring case.
        /// </summary>
        public string ToStep() { return GetType().Name.ToUpperInvariant() + "(" + ParserSTEP.DoubleToString(mMeasure) + ")"; }
        public override string ToString() { return mMeasure.ToString(CultureInfo.InvariantCulture); }
    }
    /// <summary>
    /// Each concrete measure has a public constructor taking one double. IfcValueParser depends on
    /// this when it creates measures by reflection.
    /// </summary>
    [Serializable] public class IfcLengthMeasure : IfcMeasureValue { public IfcLengthMeasure(double v) : base(v) { } }
    [Serializable] public class IfcPositiveLengthMeasure : IfcMeasureValue { public IfcPositiveLengthMeasure(double v) : base(v) { } }
    [Serializable] public class IfcAreaMeasure : IfcMeasureValue { public IfcAreaMeasure(double v) : base(v) { } }
    [Serializable] public class IfcVolumeMeasure : IfcMeasureValue { public IfcVolumeMeasure(double v) : base(v) { } }
    [Serializable] public class IfcMassMeasure : IfcMeasureValue { public IfcMassMeasure(double v) : base(v) { } }
    [Serializable] public class IfcMassDensityMeasure : IfcMeasureValue { public IfcMassDensityMeasure(double v) : base(v) { } }
    [Serializable] public class IfcMassPerLengthMeasure : IfcMeasureValue { public IfcMassPerLengthMeasure(double v) : base(v) { } }
    [Serializable] public class IfcForceMeasure : IfcMeasureValue { public IfcForceMeasure(double v) : base(v) { } }
    [Serializable] public class IfcPlaneAngleMeasure : IfcMeasureValue { public IfcPlaneAngleMeasure(double v) : base(v) { } }
    [Serializable] public class IfcThermodynamicTemperatureMeasure : IfcMeasureValue { public IfcThermodynamicTemperatureMeasure(double v) : base(v) { } }
    [Serializable] public class IfcLinearStiffnessMeasure : IfcMeasureValue { public IfcLinearStiffnessMeasure(double v) : base(v) { } }
    [Serializable] public class IfcRotationalStiffnessMeasure : IfcMeasureValue { public IfcRotationalStiffnessMeasure(double v) : base(v) { } }
    [Serializable] public class IfcMomentOfInertiaMeasure : IfcMeasureValue { public IfcMomentOfInertiaMeasure(double v) : base(v) { } }
    [Serializable] public class IfcSectionModulusMeasure : IfcMeasureValue { public IfcSectionModulusMeasure(double v) : base(v) { } }
    [Serializable] public class IfcWarpingConstantMeasure : IfcMeasureValue { public IfcWarpingConstantMeasure(double v) : base(v) { } }
    [Serializable] public class IfcModulusOfElasticityMeasure : IfcMeasureValue { public IfcModulusOfElasticityMeasure(double v) : base(v) { } }
    [Serializable] public class IfcPressureMeasure : IfcMeasureValue { public IfcPressureMeasure(double v) : base(v) { } }
    [Serializable] public class IfcPositiveRatioMeasure : IfcMeasureValue { public IfcPositiveRatioMeasure(double v) : base(v) { } }
    [Serializable] public class IfcThermalExpansionCoefficientMeasure : IfcMeasureValue { public IfcThermalExpansionCoefficientMeasure(double v) : base(v) { } }
    /// <summary>
    /// IfcReal is also the parser's fallback for bare numbers and unknown type names.
    /// </summary>
    [Serializable] public class IfcReal : IfcMeasureValue { public IfcReal(double v) : base(v) { } }
    [Serializable]
    public class IfcLabel : IfcValue
    {
        internal string mValue = "";
        public string Value { get { return mValue; } }
        object IfcValue.Value { get { return mValue; } }
        public string ValueString { get { return mValue; } }
        /// <summary>
        /// Null becomes an empty string, so Value and ToStep never see null.
        /// </summary>
        public IfcLabel(string value) { mValue = value ?? ""; }
        public string ToStep() { return "IFCLABEL(" + ParserSTEP.StringToString(mValue).Replace("$", "''") + ")"; }
        public override string ToString() { return mValue; }
    }
    [Serializable]
    public class IfcText : IfcLabel { public IfcText(string value) : base(value) { } public new string ToStep() { return "IFCTEXT(" + ParserSTEP.StringToString(mValue) + ")"; } }
    internal static class IfcValueParser
    {
        /// <summary>Reads an inline typed value like IFCLENGTHMEASURE(2.5) or IFCLABEL('x').</summary>
        internal static IfcValue Parse(string field)
        {
            // A STEP null field yields no value.
            if (ParserSTEP.IsNull(field)) return null;
            int open = field.IndexOf('(');
            // A field with no parentheses is read as a bare number and returned as IfcReal.
            if (open < 0) return new IfcReal(ParserSTEP.ParseDouble(field));
            string name = field.Substring(0, open).Trim();
            // Takes the text between the first '(' and the last ')'. In IFCLENGTHMEASURE(2.5) the
            // name is IFCLENGTHMEASURE and the inner text is 2.5.
            string inner = field.Substring(open + 1, field.LastIndexOf(')') - open - 1);
            // Any quoted inner text becomes an IfcLabel, whatever type name precedes it.
            if (inner.StartsWith("'")) return new IfcLabel(ParserSTEP.ParseString(inner));
            double d = ParserSTEP.ParseDouble(inner);
            // Builds the name-to-type map once, on the first numeric field, from every
            // non-abstract measure class. Later calls reuse it.
            if (mMeasures == null) mMeasures = DatabaseIfc.IfcTypes().Where(x => typeof(IfcMeasureValue).IsAssignableFrom(x) && !x.IsAbstract).ToDictionary(x => x.Name, StringComparer.OrdinalIgnoreCase);
            Type t;
            // A known name creates that measure class with the parsed number. An unknown name
            // still keeps the number, as IfcReal.
            return mMeasures.TryGetValue(name, out t) ? (IfcValue)Activator.CreateInstance(t, d) : new IfcReal(d);
        }
        /// <summary>
        /// Stays null until the first typed numeric value is parsed.
        /// </summary>
        private static Dictionary<string, Type> mMeasures = null;
    }

    // ---- properties
    [Serializable]
    public abstract partial class IfcProperty : BaseClassIfc
    {
        internal string mName = "", mDescription = "";
        /// <summary>
        /// Null is stored as an empty string, and the protected constructor goes through this
        /// setter.
        /// </summary>
        public string Name { get { return mName; } set { mName = value ?? ""; } }
        protected IfcProperty() : base() { }
        protected IfcProperty(DatabaseIfc db, string name) : base(db) { Name = name; }
        /// <summary>
        /// Writes name then description. Subclasses append their own fields after this pair.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return Str(mName) + "," + Str(mDescription); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            mName = ParserSTEP.StripString(str, ref pos, len);
            mDescription = ParserSTEP.StripString(str, ref pos, len);
        }
    }
    [Serializable]
    public partial class IfcPropertySingleValue : IfcProperty
    {
        internal IfcValue mNominalValue = null;
        internal IfcUnit mUnit = null;
        public IfcValue NominalValue { get { return mNominalValue; } set { mNominalValue = value; } }
        public IfcUnit Unit { get { return mUnit; } set { mUnit = value; } }
        internal IfcPropertySingleValue() : base() { }
        /// <summary>
        /// Created without a unit. The double and string overloads wrap the value as IfcReal and
        /// IfcLabel respectively.
        /// </summary>
        public IfcPropertySingleValue(DatabaseIfc db, string name, IfcValue value) : base(db, name) { mNominalValue = value; }
        public IfcPropertySingleValue(DatabaseIfc db, string name, double value) : this(db, name, new IfcReal(value)) { }
        public IfcPropertySingleValue(DatabaseIfc db, string name, string value) : this(db, name, new IfcLabel(value)) { }
        /// <summary>
        /// A missing value or unit is written as STEP null '$'. Otherwise the value is written
        /// inline and the unit by reference.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + (mNominalValue == null ? "$" : mNominalValue.ToStep()) + "," + (mUnit == null ? "$" : "#" + mUnit.StepId); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            // The base fields are read first because BuildStringSTEP writes name and description
            // ahead of the value and unit.
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            mNominalValue = IfcValueParser.Parse(ParserSTEP.StripField(str, ref pos, len));
            mUnit = Link<IfcUnit>(dictionary, ParserSTEP.StripLink(str, ref pos, len));
        }
    }
    [Serializable]
    public abstract partial class IfcPropertySetDefinition : IfcRoot, IfcDefinitionSelect
    {
        protected IfcPropertySetDefinition() : base() { }
        /// <summary>
        /// Name is set after the base constructor has run.
        /// </summary>
        protected IfcPropertySetDefinition(DatabaseIfc db, string name) : base(db) { Name = name; }
    }
    [Serializable]
    public partial class IfcPropertySet : IfcPropertySetDefinition
    {
        internal List<IfcProperty> mHasProperties = new List<IfcProperty>();
        public List<IfcProperty> HasProperties { get { return mHasProperties; } }
        /// <summary>
        /// Matches names ignoring case and returns the first match, or null.
        /// </summary>
        public IfcProperty this[string name] { get { return mHasProperties.FirstOrDefault(x => string.Compare(x.Name, name, true) == 0); } }
        internal IfcPropertySet() : base() { }
        /// <summary>
        /// The database comes from the first property, so an empty sequence makes First throw
        /// InvalidOperationException.
        /// </summary>
        public IfcPropertySet(string name, IEnumerable<IfcProperty> properties) : base(properties.First().Database, name) { mHasProperties.AddRange(properties); }
        public IfcPropertySet(string name, IfcProperty property) : base(property.Database, name) { mHasProperties.Add(property); }
        /// <summary>Attaches this set to an object (IfcRelDefinesByProperties).</summary>
        public void RelateObjectDefinition(IfcObjectDefinition o) { new IfcRelDefinesByProperties(o, this); }
        /// <summary>
        /// Writes the base attributes and then the property references as one list.
        /// </summary>
        protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + Refs(mHasProperties); }
        internal override void ParseStepArguments(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            // Reads the base fields first to match the write order, then appends the property
            // links to the existing list.
            base.ParseStepArguments(str, ref pos, release, len, dictionary);
            mHasProperties.AddRange(Links<IfcProperty>(dictionary, ParserSTEP.StripListLink(str, ref pos, len)));
        }
    }
}
