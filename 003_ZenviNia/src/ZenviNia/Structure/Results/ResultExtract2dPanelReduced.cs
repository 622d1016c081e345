/*
 * Reads reduced panel results from Robot for each listed panel at one cut position and load case.
 * extractResult maps each id to a panel in the model and asks the finite-element result server for
 * that panel's reduced result. Each non-null answer is wrapped in a ResultPanelReduced tagged with
 * the cut position.
 */
using System;
using System.Collections.Generic;

namespace ZenviNia.Structure.Results
{
    public class ResultExtract2dPanelReduced : ResultsExtract
    {
        /// <summary>
        /// The initializer value is always replaced by the constructor's pos argument.
        /// </summary>
        internal ResultPanelReduced.PanelResultReducedCutPosition mPosition = ResultPanelReduced.PanelResultReducedCutPosition.VERTICAL_MIDDLE;
        public ResultExtract2dPanelReduced(List<int> elements, int resultcase, ResultPanelReduced.PanelResultReducedCutPosition pos, StructureAnalysisModel mb)
            : base(elements, resultcase, mb)
        {
            mPosition = pos;
        }
        internal override List<Object> extractResult(RobotOM.IRobotApplication app, RobotOM.RobotResultServer rs, RobotOM.RobotObjObjectServer objServer)
        {
            List<Object> lo = new List<Object>();
            for (int i = 0; i < mIDs.Count; i++)
            {
                ROBOT.RobotPanel sa = mModel.mPanels[mIDs[i]];
                RobotOM.IRobotFeResultReduced r = (rs.FiniteElems as RobotOM.IRobotFeResultServer).Reduced(sa.Number, mPosition, mCase);
                // Panels with no result are skipped, so the returned list can be shorter than
                // mIDs; each entry keeps sa.mIndex to show which panel it belongs to.
                if(r != null)
                    lo.Add(new ResultPanelReduced(sa.mIndex, mCase, r) { mCutPosition = mPosition });
            }
            return lo;
        }
    }
}
