/*
 * Reads the translational displacement of each listed node for one result case and returns one
 * node result set. The values are UX, UY and UZ as vectors, together with the ids of the nodes
 * that had results. The extreme vectors are chosen by length, starting from the first node. Later
 * nodes without results are skipped, but if the first node has none, the whole call returns null.
 */
using System.Collections.Generic;
using ZenviNia.Structure.ROBOT;
using Rhino.Geometry;
using RobotOM;
using Rhino;
using ZenviNia.Properties;

namespace ZenviNia.Structure.Results
{
    public class ResultsExtractNodeDisplacement: ResultsExtract
    {
        public ResultsExtractNodeDisplacement(List<int> ids, int resultcase, StructureAnalysisModel mb) : base(ids, resultcase, mb)
        { }
        /// <summary>
        /// Returns an empty list, a result with nothing in it as opposed to the null returned by
        /// extractResult.
        /// </summary>
        internal List<object> EmptyResults()
        {
            return new List<object>();
        }
        internal override List<object> extractResult(IRobotApplication a, RobotResultServer b, RobotObjObjectServer c)
        {
            List<int> ids = new List<int>();
            List<Vector3d> values = new List<Vector3d>();
            Vector3d max = new Vector3d();
            Vector3d min = new Vector3d();
            string resultClass = GetDescription();
            // The first node must have results, or the whole extraction returns null. Every node
            // stores nd.Number as its id.
            StructNode nd = model.robM.Nodes[indices[0]];
            IRobotDisplacementData tmpD = b.Nodes.Displacements.Value(nd.Number, mResultCase);
            if (tmpD == null)
                return null;
            ids.Add(nd.Number);
            max = new Vector3d(tmpD.UX, tmpD.UY, tmpD.UZ);
            min = max;
            values.Add(max);
            for (int i = 1; i < indices.Count; i++)
            {
                nd = model.robM.Nodes[indices[i]];
                tmpD = b.Nodes.Displacements.Value(nd.Number, mResultCase);
                // A node's id is added after the null check, so ids and values stay aligned
                // when results are missing.
                if (tmpD == null)
                    continue;
                ids.Add(nd.Number);
                Vector3d val = new Vector3d(tmpD.UX, tmpD.UY, tmpD.UZ);
                // Max and min are compared by vector length, not by component; for example, with
                // (3,4,0) of length 5 and (0,0,2) of length 2, max is (3,4,0) and min is (0,0,2),
                // and equal lengths keep the earlier vector.
                if (val.Length > max.Length)
                    max = val;
                if (val.Length < min.Length)
                    min = val;
                values.Add(val);
            }
            return new List<object>() { new ResultSetNode(ids, resultClass, Resources.Magnitude, Resources.Vector3, values, max, min)
};
        }
    }
}
