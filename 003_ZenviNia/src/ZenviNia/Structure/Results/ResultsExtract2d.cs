/*
 * Base class for the 2D extractors: it adds the Results2DOption setting and passes the element
 * list, result case and model to ResultsExtract.
 */
using System.Collections.Generic;
using ZenviNia.Structure.ROBOT;
using RobotOM;

namespace ZenviNia.Structure.Results
{
    public class ResultsExtract2d : ResultsExtract
    {
        internal Results2DOption ResultOptions;
        public ResultsExtract2d() : base() { }
        public ResultsExtract2d(List<int> elements, int resultcase, Results2DOption opt, StructureAnalysisModel mb) : base(elements, resultcase, mb) { ResultOptions = opt; }
    }
}
