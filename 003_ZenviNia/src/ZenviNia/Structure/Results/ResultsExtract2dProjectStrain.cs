/*
 * Declares flags that select the strain components X, Y, XY, YZ and ZX, plus a default
 * constructor.
 */
using Rhino.Geometry;
using RobotOM;
using ZenviNia.Structure.ROBOT;

namespace ZenviNia.Structure.Results
{
    public class ResultsExtract2dProjectStrain : ResultsExtract2d
    {
        internal bool ExtractStrainX, ExtractStrainY, ExtractStrainXY, ExtractStrainYZ, ExtractStrainZX;
        public ResultsExtract2dProjectStrain() : base() { }
    }
}
