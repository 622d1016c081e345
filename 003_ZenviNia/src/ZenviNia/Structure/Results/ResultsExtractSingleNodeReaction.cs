/*
 * Reads the full reaction of one node for one load case, both force and moment. The constructor
 * wraps the single id in a list. extractResult returns a one-element list holding a
 * ResultNodeReaction, or null when Robot has no reaction for that node.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;

namespace ZenviNia.Structure.Results
{
    public class ResultsExtractSingleNodeReaction : ResultsExtract
    {
        public ResultsExtractSingleNodeReaction(int id, int resultcase, StructureAnalysisModel mb)
            : base(new List<int>() { id }, resultcase, mb)
        { }

        internal List<Object> EmptyResults()
        {
            List<Object> lo = new List<Object>();
            return lo;
        }

        internal override List<Object> extractResult(RobotOM.IRobotApplication a, RobotOM.RobotResultServer b, RobotOM.RobotObjObjectServer c)
        {
            string caseName = _getReactionUnit();
            StructNode n = mModel.mNodes[mIDs[0]];
            RobotOM.IRobotReactionData data = (b.Nodes.Reactions as RobotOM.IRobotReactionServer).Value(n.mIndex, mCase);
            if (data == null)
                return null;
            Vector3d f = new Vector3d(data.FX, data.FY, data.FZ);
            Vector3d v = new Vector3d(data.MX, data.MY, data.MZ);
            // The stored id is n.ID, whereas the Robot query above used n.mIndex.
            return new List<object> { new ResultNodeReaction(n.ID, caseName, "Reactions", "", f, v) };
        }
    }
}
