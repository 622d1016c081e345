/*
 * Declares the flags that select the Nx, Ny, Nxy, Mx, My and Mxy components, plus a default
 * constructor.
 */
using Rhino.Geometry;
using RobotOM;
using ZenviNia.Structure.ROBOT;

namespace ZenviNia.Structure.Results
{
    public class ResultsExtract2dDerivedForces : ResultsExtract2d
    {
        internal bool ExtractNx, ExtractNy, ExtractNxy, ExtractMx, ExtractMy, ExtractMxy;
        public ResultsExtract2dDerivedForces() : base() { }
    }
}
