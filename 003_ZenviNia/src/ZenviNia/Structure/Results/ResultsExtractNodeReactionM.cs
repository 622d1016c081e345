/*
 * Reads moment reactions (MX, MY, MZ) from the Robot result server for each node key in ctf under
 * load case ctg, and stores each as a vector next to its key. It also tracks the longest and
 * shortest vectors and returns them, with all values, in one ResultSetNode.
 */
using System;
using System.Collections.Generic;

using RobotOM;
using Rhino.Geometry;

namespace ZenviNia.Structure.Results
{
    public class ResultsExtractNodeReactionM : ResultsExtract
    {
        public ResultsExtractNodeReactionM(List<int> ids, int resultcase, StructureAnalysisModel  mb) : base(ids, resultcase, mb)
        {

        }

        internal List<object> EmptyResults()
        {
            return new List<object>();
        }
        internal override List<Object> extractResult(IRobotApplication app, RobotResultServer resServer, RobotObjObjectServer pObjectServer)
        {
            List<int> list = new List<int>();
            List<Vector3d> values = new List<Vector3d>();
            StructLoads.StructLoadCase pLoadCase = cth.Data.LoadCases[ctg];
            Vector3d empty = Vector3d.Zero;
            Vector3d empty2 = Vector3d.Zero;
            StructNode structNode = cth.Data.RobotNodes[this.ctf[0]];
            // Only the first node can cause a null return when it has no reaction data; later
            // nodes without data are skipped, which keeps list and values paired by index.
            IRobotReactionData robotReactionData = resServer.Nodes.Reactions.Value(structNode.ID, ctg);
            if (robotReactionData == null)
                return null;
            // Both extremes start at the first vector, so a single node is reported as both
            // maximum and minimum.
            empty = (empty2 = new Vector3d(robotReactionData.MX, robotReactionData.MY, robotReactionData.MZ));
            values.Add(empty);
            list.Add(this.ctf[0]);
            for (int j = 1; j < this.ctf.Count; j++)
            {
                structNode = cth.Data.RobotNodes[this.ctf[j]];
                robotReactionData = resServer.Nodes.Reactions.Value(structNode.ID, ctg);
                if (robotReactionData != null)
                {
                    Vector3d vector3d = new Vector3d(robotReactionData.MX, robotReactionData.MY, robotReactionData.MZ);
                    // Extremes are ranked by vector length: (3,4,0) has length 5 and replaces a
                    // maximum of (0,0,4), which has length 4.
                    if (vector3d.Length > empty.Length)
                        empty = vector3d;
                    if (vector3d.Length < empty2.Length)
                        empty2 = vector3d;
                    values.Add(vector3d);
                    list.Add(this.ctf[j]);
                }
            }
            return new List<object>
            {
                new ResultSetNode(list, pLoadCase.Name, afy.qax(29744), afy.qax(29563), values, empty, empty2)
            };
        }
    }
}
