/*
 * Reads the natural frequencies and periods of every mode of one modal load case from Robot.
 * extractResult asks the case for its mode count and queries the eigenvalue server once per mode.
 * It returns a single ResultSetModalFreq holding both lists.
 */
using System.Collections.Generic;
using System.Linq;

namespace ZenviNia.Structure.Results
{
    public class ResultsExtractModalFreq : ResultsExtract
    {
        public ResultsExtractModalFreq()
            : base()
        {
        }
        public ResultsExtractModalFreq(ROBOT.StructLoadCaseModal modalCase)
        {
            mCase = modalCase.mIndex;
        }
        internal override List<object> extractResult(RobotOM.IRobotApplication a, RobotOM.RobotResultServer b, RobotOM.RobotObjObjectServer c)
        {
            RobotOM.RobotEigenvaluesServer rs = a.Project.Structure.Results.Advanced.Eigenvalues;
            // The case must be a simple case; otherwise the as cast gives null and reading
            // ModesCount throws.
            RobotOM.IRobotSimpleCase sc = a.Project.Structure.Cases.Get(mCase) as RobotOM.IRobotSimpleCase;
            int nEigenvaluesCount = sc.ModesCount;
            List<double> freqs = new List<double>();
            List<double> periods = new List<double>();
            // Modes are numbered from 1, so with 3 modes the loop asks for modes 1, 2 and 3, and
            // list index k holds mode k+1; with 0 modes both lists stay empty.
            foreach (int i in Enumerable.Range(1, nEigenvaluesCount))
            {
                RobotOM.RobotEigenvalues eigenvalues = rs.Value(mCase, i);
               freqs.Add(eigenvalues.Frequence);
               periods.Add(eigenvalues.Period);
            }
            return new List<object>(){ new ResultSetModalFreq(mCase, periods, freqs)};
        }
    }
}
