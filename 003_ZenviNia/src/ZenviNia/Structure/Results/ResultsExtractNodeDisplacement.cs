using System.Collections.Generic;
using ZenviNia.Structure.ROBOT;
using Rhino.Geometry;
using RobotOM;
using Rhino;
using ZenviNia.Properties;

namespace ZenviNia.Structure.Results
{
    /// <summary>
    /// Builds one node result set of displacement vectors. Max and min are chosen by vector length,
    /// not per component.
    /// </summary>
    public class ResultsExtractNodeDisplacement: ResultsExtract
    {
        public ResultsExtractNodeDisplacement(List<int> ids, int resultcase, StructureAnalysisModel mb) : base(ids, resultcase, mb)
        { }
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
            // The first node must have results, or the whole extraction returns null. Its raw
            // index is stored as its id, while later nodes store nd.Number.
            StructNode nd = model.robM.Nodes[indices[0]];
            IRobotDisplacementData tmpD = b.Nodes.Displacements.Value(nd.Number, mResultCase);
            if (tmpD == null)
                return null;
            ids.Add(indices[0]);
            max = new Vector3d(tmpD.UX, tmpD.UY, tmpD.UZ);
            min = max;
            values.Add(max);
            for (int i = 1; i < indices.Count; i++)
            {
                nd = model.robM.Nodes[indices[i]];
                tmpD = b.Nodes.Displacements.Value(nd.Number, mResultCase);
                ids.Add(nd.Number);
                // A node's id is added before the null check. If results are missing, ids can
                // become longer than values, and the two lists lose positional alignment.
                if (tmpD == null)
                    continue;
                Vector3d val = new Vector3d(tmpD.UX, tmpD.UY, tmpD.UZ);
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
