/*
 * Declares five flags that select the derived strain components X, Y, XY, YZ and ZX, plus a
 * default constructor.
 */
using Rhino.Geometry;
using RobotOM;
using ZenviNia.Structure.ROBOT;

namespace ZenviNia.Structure.Results
{
    public class ResultsExtract2dDerivedStrain : ResultsExtract2d
    {
        internal bool ExtractDerivedStrainX, ExtractDerivedStrainY, ExtractDerivedStrainXY, ExtractDerivedStrainYZ, ExtractDerivedStrainZX;
        public ResultsExtract2dDerivedStrain() : base() { }
    }
}
