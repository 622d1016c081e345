/*
 * Defines a fabric material holding separate moduli along two directions, a Poisson ratio, a shear
 * modulus and a compression flag.
 */
using ZenviNia.Ifc;
using System.Windows.Forms;
using Rhino.Geometry;
using Rhino.UI.Controls;

namespace ZenviNia.Structure
{
    public class StructMaterialFabric : StructMaterial
    {
        #region Custom Properties
        internal double ModulusX, ModulusY;
        private bool ω;
        #endregion

        #region Constructors
        public StructMaterialFabric() : base()
        { }
        /// <summary>
        /// Assigns fields directly instead of chaining the base elastic constructor, so G is kept
        /// as given with no derivation.
        /// </summary>
        public StructMaterialFabric(int id, string Name, double Ex, double Ey, double ν, double G, bool compression) 
        {
            mIndex = id;
            mName = Name;
            ModulusX = Ex;
            ModulusY = Ey;
            PoissonValue = ν;
            ShearModulus = G;
            ω = compression;
        }
        #endregion
    }
}
