/*
 * Collects the support reaction forces of a list of nodes for one load case into a single
 * ResultSetNode. extractResult reads the first node on its own to seed both the largest and the
 * smallest reaction. It then walks the remaining nodes, keeping the vectors of greatest and least
 * length. Moments are not read; each vector is built only from FX, FY and FZ.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;

namespace ZenviNia.Structure.Results
{
    public class ResultsExtractNodeReactionF : ResultsExtract
    {
        public ResultsExtractNodeReactionF(List<int> ids, int resultcase, StructureAnalysisModel mb)
            : base(ids, resultcase, mb)
        { }
        public ResultsExtractNodeReactionF(int id, int resultcase, StructureAnalysisModel mb)
            : base(id, resultcase, mb)
        {
        }
        /// <summary>
        /// Returns a new empty list on each call.
        /// </summary>
        internal List<Object> EmptyResults()
        {
            List<Object> lo = new List<Object>();
            return lo;
        }

        internal override List<Object> extractResult(RobotOM.IRobotApplication a, RobotOM.RobotResultServer b, RobotOM.RobotObjObjectServer c)
        {
            List<int> ids = new List<int>();
            List<Vector3d> reactions = new List<Vector3d>();
            Vector3d max = new Vector3d();
            Vector3d min = new Vector3d();
            string caseName = _getReactionUnit();
            // At least one id is required, because mIDs[0] is read before any check.
            StructNode n = mModel.mNodes[mIDs[0]];
            RobotOM.IRobotReactionData data = (b.Nodes.Reactions as RobotOM.IRobotReactionServer).Value(n.mIndex, mCase);
            // A missing reaction on the first node makes the whole call return null, whereas later
            // nodes without one are simply skipped.
            if(data == null)
                return null;
            Vector3d temp = new Vector3d(data.FX, data.FY, data.FZ);
            max = temp;
            min = temp;
            ids.Add(n.mIndex); reactions.Add(temp);
            for (int i = 1; i < mIDs.Count; i++)
            {
                n = mModel.mNodes[mIDs[i]];
                data = (b.Nodes.Reactions as RobotOM.IRobotReactionServer).Value(n.mIndex, mCase);
                if (data != null)
                {
                    temp = new Vector3d(data.FX, data.FY, data.FZ);
                    // Vectors are compared by length: with (3,4,0) seeded as both max and min,
                    // (0,0,6) of length 6 becomes max and (1,0,0) of length 1 becomes min.
                    if (temp.Length > max.Length)
                        max = temp;
                    if (temp.Length < min.Length)
                        min = temp;
                    // ids and reactions grow together, so index i in one matches index i in the
                    // other.
                    ids.Add(n.mIndex); reactions.Add(temp);
                }
            }
            List<object> lo = new List<object>();
            // The _getReactionUnit value goes into the case slot, and the unit is left empty.
            lo.Add(new ResultSetNode(ids, caseName, "Reactions", "", reactions, max, min));
            return lo;
        }
    }
}
