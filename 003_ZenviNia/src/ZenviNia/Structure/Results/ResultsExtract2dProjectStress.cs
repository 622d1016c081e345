/*
 * Declares flags that select SigmaX, SigmaY, TauXY, TauYZ and TauZX, plus a default constructor.
 */
using Rhino.Geometry;
using RobotOM;
using ZenviNia.Structure.ROBOT;
using ZenviNia.Structure.Results;
namespace ZenviNia.Structure.Results
{
    public class ResultsExtract2dProjectStress : ResultsExtract2d
    {
        internal bool ExtractSigmaX, ExtractSigmaY, ExtractTauXY, ExtractTauYZ, ExtractTauZX;
        public ResultsExtract2dProjectStress() : base() { }
    }
}
