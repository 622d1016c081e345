/*
 * Declares flags that select Von Mises, Tresca, principal maximum and minimum, and maximum shear
 * stress, plus a default constructor.
 */
using Rhino.Geometry;
using RobotOM;
using ZenviNia.Structure.ROBOT;

namespace ZenviNia.Structure.Results
{
    public class ResultsExtract2dDerivedStress : ResultsExtract2d
    {
        internal bool ExtractVonMises, ExtractTresca, ExtractPrincipalMax, ExtractPrincipalMin, ExtractMaxShear;
        public ResultsExtract2dDerivedStress() : base() { }
    }
}
