/*
 * Holds the physical constants of a structural material (elastic and shear moduli, Poisson ratio,
 * density, thermal expansion, damping and, for some kinds, strength values) in internal fields
 * wrapped by public properties. The overloads that take elastic values chain through one core
 * constructor, which derives the shear modulus when none is given; wider overloads add a material
 * type or timber strengths. Static helpers build a material from text or a type name and map alias
 * names to generic names. ToIfcMaterial turns the material into an IFC material that is cached per
 * model by mapped name.
 */
using System;
using System.Collections.Generic;
using Rhino.Display;
using ZenviNia.Ifc;
using System.Windows.Forms;
using Rhino.Geometry;
using Rhino.UI.Controls;

namespace ZenviNia.Structure
{
    /// <summary>
    /// Class that defines physical characteristics of <see cref="StructMaterial"/>.  Class has tailored properties that are used depdending on the <see cref="StructMaterial.mMaterialType"/>.
    /// </summary>
    public partial class StructMaterial : StructObj
    {
        #region Properties
        /// <summary>
        /// Values are numbered explicitly, and ALL is 0, so default(MaterialTypes) is ALL, while
        /// new materials start at OTHER through the field initializer below.
        /// </summary>
        public enum MaterialTypes
        {
            ALL = 0,
            STEEL = 1,
            CONCRETE = 2,
            ALUMINIUM = 3,
            TIMBER = 4,
            OTHER = 5
        }
        /// <summary>
        /// Standard <see cref="StructMaterial"/>s
        /// </summary>
        public enum StandardMaterials
        {
            STEEL = 0,
            CONC_SHORT = 1,
            CONC_LONG = 2,
            ALUMINIUM = 3,
            GLASS = 4,
            Unset = -1
        }
        /// <summary>
        /// This stays OTHER unless a constructor sets it. The type constructor, the overload taking
        /// a type and the strength overload (which forces TIMBER) are the ones that do.
        /// </summary>
        public MaterialTypes mMaterialType = MaterialTypes.OTHER;
        internal string DescriptionText;
        /// <summary>
        /// Young Modulus of material.
        /// </summary>
        public double E { get { return ElasticModulus; } set { ElasticModulus = value; } }
        /// <summary>
        /// Poison ratio of material.
        /// </summary>
        public double ν { get { return PoissonValue; } set { PoissonValue = value; } }
        /// <summary>
        /// Defaults to 0.3, so materials built without elastic arguments still carry a Poisson
        /// ratio, while the other constants start at 0.
        /// </summary>
        internal double PoissonValue = 0.3;
        /// <summary>
        /// Shear Modulus of material.
        /// </summary>
        public double G { get { return ShearModulus; } set { ShearModulus = value; } }
        /// <summary>
        /// Density of material.
        /// </summary>
        public double ρ { get { return DensityValue; } set { DensityValue = value; } }
        /// <summary>
        /// Coefficient of Thermal Expansion of material.
        /// </summary>
        public double α { get { return ThermalValue; } set { ThermalValue = value; } }
        /// <summary>
        /// Predefined <see cref="StructMaterial"/> with <see cref="IsCatalouge"/> = <b>true</b>.
        /// </summary>
        public bool IsCatalouge;
        /// <summary>
        /// Backing store for the public properties. Fields without a property, such as the
        /// strengths and hardening values, are filled only by constructors or derived classes.
        /// </summary>
        internal double ElasticModulus, ShearModulus, DensityValue, ThermalValue, DampingValue, YieldStrength, UltimateStrength, HardeningModulus, Beta, BendingStrength, AxialTensileStrength, TransverseTensileStrength, AxialCompressiveStrength, TransverseCompressiveStrength, ShearStrength;
        public double Fy { get { return YieldStrength; } set { YieldStrength = value; } }
        public double DampingRatio { get { return DampingValue; } set { DampingValue = value; } }
        public string Description { get { return DescriptionText; } set { DescriptionText = value; } }

        #endregion

        #region Constructors
        public StructMaterial()
        { }
        public StructMaterial(int id, string name)
            : base(id, name)
        { }
        /// <summary>
        /// Builds a catalogue entry named after the enum member. Only the name, type and
        /// IsCatalouge are set, so E, G, ρ and α stay 0 and ν stays 0.3.
        /// </summary>
        public StructMaterial(MaterialTypes type)
        {
            mName = type.ToString();
            IsCatalouge = true;
            mMaterialType = type;
        }
        /// <summary>
        /// Core elastic constructor that the other overloads chain through. A G of zero or less is
        /// replaced by the isotropic relation G = E / (2(1 + ν)). For example, E = 2.05e11 and ν =
        /// 0.3 give 2.05e11 / 2.6 = 7.8846e10, the value Default passes explicitly.
        /// </summary>
        public StructMaterial(int id, string Name, double E, double ν, double G, double ρ, double α, double DampingRatio)
            : base(id, Name)
        {
            ElasticModulus = E;
            PoissonValue = ν;
            if (G > 0) ShearModulus = G;
            else ShearModulus = E / (2 * (1 + ν));
            DensityValue = ρ;
            ThermalValue = α;
            DampingValue = DampingRatio;
        }
        public StructMaterial(int id, string Name, double E, double ν, double G, double ρ, double α, double DampingRatio, MaterialTypes type)
            : this(id, Name, E, ν, G, ρ, α, DampingRatio)
        {
            mMaterialType = type;
        }
        /// <summary>
        /// Runs the elastic constructor first, then sets the type to TIMBER whatever the caller
        /// intends, and stores the six strength values.
        /// </summary>
        public StructMaterial(int id, string name, double E, double ν, double G, double ρ, double α, double DampingRatio, double strBend, double strAxTen, double strTransTen, double strAxComp, double strTransComp, double strShear)
            : this(id, name, E, ν, G, ρ, α, DampingRatio)
        {
            mMaterialType = MaterialTypes.TIMBER;
            BendingStrength = strBend;
            AxialTensileStrength = strAxTen;
            TransverseTensileStrength = strTransTen;
            AxialCompressiveStrength = strAxComp;
            TransverseCompressiveStrength = strTransComp;
            ShearStrength = strShear;
        }
        /// <summary>
        /// Returns the derived elastic-isotropic class with steel-like constants. Through its
        /// 12-argument constructor, the trailing zeros are yield, ultimate, hardening modulus, β
        /// and damping.
        /// </summary>
        public static StructMaterial Default()
        { return new StructMaterialElasticIso(0, "Generic Steel", 2.05e11, 0.3, 7.8846153846e10, 7850, 1.2e-5, 0, 0, 0, 0, 0); }
        #endregion


        #region Methods
        public static StructMaterial Parse(string str)
        { return parseFields(getFields(str)); }
        public static StructMaterial parseFields(List<string> arrText)
        {
            if (arrText == null)
                return null;
            int start = 0;
            string type = ed.toDecimalIfPossible(arrText[0], ref start);
            return null;
        }
        internal static string[] GetMaterialTypeNames()
        { return System.Enum.GetNames(typeof(MaterialTypes)); }
        /// <summary>
        /// Compares the name case-insensitively against STEEL, CONCRETE, ALU, OTHER and TIMBER to
        /// build catalogue materials; only the short form ALU maps to ALUMINIUM. Other text that
        /// parses as an integer becomes an uncatalogued material with that id, so "12" gives id 12
        /// named "Material 12". Anything else yields a material from the parameterless constructor.
        /// </summary>
        internal static StructMaterial CreateFromName(string a)
        {
            if (string.Compare("STEEL", a, true) == 0)
                return new StructMaterial(MaterialTypes.STEEL);
            else if (string.Compare("CONCRETE", a, true) == 0)
                return new StructMaterial(MaterialTypes.CONCRETE);
            else if (string.Compare("ALU", a, true) == 0)
                return new StructMaterial(MaterialTypes.ALUMINIUM);
            else if (string.Compare("OTHER", a, true) == 0)
                return new StructMaterial(MaterialTypes.OTHER);
            else if (string.Compare("TIMBER", a, true) == 0)
                return new StructMaterial(MaterialTypes.TIMBER);
            int id = 0;
            if (int.TryParse(a, out id))
                return new StructMaterial(id, "Material " + a);
            return new StructMaterial();
        }
        /// <summary>
        /// Each of six generic names has two aliases, compared case-insensitively. The first match
        /// in order returns its generic name, and unmatched text comes back unchanged.
        /// </summary>
        internal static string MapMaterialName(string s)
        {
            if (string.Compare(GenericMaterialNames._ALIAS_A1, s, true) == 0 || string.Compare(GenericMaterialNames._ALIAS_A2, s, true) == 0)
                return GenericMaterialNames._NAME_A;
            if (string.Compare(GenericMaterialNames._ALIAS_B1, s, true) == 0 || string.Compare(GenericMaterialNames._ALIAS_B2, s, true) == 0)
                return GenericMaterialNames._NAME_B;
            if (string.Compare(GenericMaterialNames._ALIAS_C1, s, true) == 0 || string.Compare(GenericMaterialNames._ALIAS_C2, s, true) == 0)
                return GenericMaterialNames._NAME_C;
            if (string.Compare(GenericMaterialNames._ALIAS_D1, s, true) == 0 || string.Compare(GenericMaterialNames._ALIAS_D2, s, true) == 0)
                return GenericMaterialNames._NAME_D;
            if (string.Compare(GenericMaterialNames._ALIAS_E1, s, true) == 0 || string.Compare(GenericMaterialNames._ALIAS_E2, s, true) == 0)
                return GenericMaterialNames._NAME_E;
            if (string.Compare(GenericMaterialNames._ALIAS_F1, s, true) == 0 || string.Compare(GenericMaterialNames._ALIAS_F2, s, true) == 0)
                return GenericMaterialNames._NAME_F;
            return s;
        }
        public override string ToString()
        {           return mName;       }
        /// <summary>
        /// Maps the name through the model context's id mapping and uses the result as the cache
        /// key in model.mMaterials. Every material whose name maps to the same key therefore shares
        /// the first IfcMaterial created, including its mechanical values. On a miss, it creates
        /// the material with its description and type category, sets E, G, ν, α and ρ, and stores
        /// it before returning.
        /// </summary>
        internal IfcMaterial ToIfcMaterial(ZenviNia.Ifc.DatabaseIfc db, StructureModel.ModelInfo model)
        {
            string mat = ModelContext.mIDmapping.mapID(mName);
            if (model.mMaterials.TryGetValue(mat, out IfcMaterial im))
                return im;
            im = new IfcMaterial(db, mat) { Description = DescriptionText, Category = mMaterialType.ToString() };
            im.SetMechanical(0, ElasticModulus, ShearModulus, PoissonValue, ThermalValue, DensityValue, new List<int>());
            model.mMaterials[mat] = im;
            return im;
        }
        #endregion
    }
}
