/*
 * Defines an isotropic elastic material that adds constructors for plastic parameters (yield,
 * ultimate, hardening modulus and β). It also builds instances from a text field list, dispatching
 * on the keyword in the first field.
 */
using System.Collections.Generic;

namespace ZenviNia.Structure
{
    public class StructMaterialElasticIso : StructMaterial
    {
        #region Constructors
        /// <summary>
        /// Constructs an <see cref="StructMaterialElasticIso"/>
        /// </summary>
        public StructMaterialElasticIso() : base()
        {        }
        internal StructMaterialElasticIso(int id) :base(id,"")
        { }
        /// <summary>
        /// Constructs an <see cref="StructMaterialElasticIso"/>
        /// </summary>
        public StructMaterialElasticIso(int id, string Name,  double E, double ν, double G, double ρ, double α, double DampingRatio)
            : base(id, Name, E, ν, G, ρ, α, DampingRatio) 
        {        }
        /// <summary>
        /// Constructs an <see cref="StructMaterialElasticIso"/> of the given material type
        /// </summary>
        public StructMaterialElasticIso(int id, string name, MaterialTypes type, double E, double ν, double ρ, double α, double G, double DampingRatio)
            : this(id, name, E, ν, G, ρ, α, DampingRatio)
        {
            mMaterialType = type;
        }

        /// <summary>
        /// Elastic values go through the base chain, including the G derivation when G ≤ 0, before
        /// the yield, ultimate, hardening and β fields are set.
        /// </summary>
        public StructMaterialElasticIso(int id, string Name, double E, double ν, double G, double ρ, double α, double Yield, double Ultimate, double Eh, double β, double Damp)
            : this(id, Name, E, ν, G, ρ, α, Damp)
        {
            YieldStrength = Yield;
            UltimateStrength = Ultimate;
            HardeningModulus = Eh;
            Beta = β;            
        }
        #endregion
        #region Methods
        internal static StructMaterialElasticIso Parse(string str)
        { return CreateFromFields(getFields(str)); }
        /// <summary>
        /// Only fields whose first entry equals TO_MATERIAL_ISO, ignoring case, are parsed;
        /// otherwise the result is null. The layout is: 1 id, 2 description, 3 name, 4 E, 5 ν, 6 G,
        /// 7 ρ, 8 α, 9 yield, 10 ultimate, 11 hardening, 12 β, 13 damping. At least 14 fields are
        /// needed, and int.Parse and double.Parse throw on malformed numbers.
        /// </summary>
        internal static StructMaterialElasticIso CreateFromFields(List<string> fields)
        {
            if (fields == null)
                return null;
            string type = ed.toDecimalIfPossible(fields[0]);
            if (string.Compare(type, TO_MATERIAL_ISO, true) == 0)
            {
                StructMaterialElasticIso ret = new StructMaterialElasticIso(int.Parse(fields[1])
                , fields[3], double.Parse(fields[4], ni), double.Parse(fields[5], ni), double.Parse(fields[6], ni), double.Parse(fields[7], ni), double.Parse(fields[8], ni), double.Parse(fields[9], ni),
                 double.Parse(fields[10], ni), double.Parse(fields[11], ni), double.Parse(fields[12], ni), double.Parse(fields[13], ni)) { DescriptionText = fields[2] };
                return ret;
            }
            return null;
        }
        #endregion
    }
}
