/*
 * Builds node-displacement result queries to feed into a solver's Q input. It collects the ID of
 * every input node and creates one GH_ResultsExtract per analysis case, load case or combination.
 * Each query covers all nodes. For example, 3 nodes and 2 cases give 2 queries, each holding the
 * same 3 node IDs.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using System.Drawing;

namespace ZenviNia.GH.Structure
{
    public class ggQueryNodeDisp : GH_Component
    {
        public ggQueryNodeDisp()
            : base(ggGH.mPref + "QueryNodeDisplacements", "ggQNodeDisp", "Query Node Displacements", ggGH.mGHCat, ggGH.mGHSubCat + "Solver")
        { }
        public override GH_Exposure Exposure { get { return GH_Exposure.quinary; } }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Nodes", "N", "Nodes", GH_ParamAccess.list);
            // Flatten gathers nodes from every branch into the single list read by one
            // SolveInstance call.
            pManager[0].DataMapping = GH_DataMapping.Flatten;
            pManager.AddGenericParameter("Case", "C", "Analysis Case, Load Case or Combination", GH_ParamAccess.list);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager) {
            pManager.AddGenericParameter("Result Query", "Q", "Result Query", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<GH_Node> nodes = new List<GH_Node>();
            // Both inputs must yield lists; otherwise no queries are output.
            if(DA.GetDataList(0, nodes))
            {
                List<GH_LoadAggregate> cases = new List<GH_LoadAggregate>();
                if (DA.GetDataList(1, cases))
                {
                    // IDs are collected once, and the same list is passed to createResultNodeDisp
                    // for every case.
                    List<int> ids = new List<int>(nodes.Count);
                    for (int i = 0; i < nodes.Count; i++)
                        ids.Add(nodes[i].Value.ID);
                    List<GH_ResultsExtract> result = new List<GH_ResultsExtract>(cases.Count);
                    for(int i=0; i< cases.Count; i++)
                        result.Add(new GH_ResultsExtract(ggGHUtil.createResultNodeDisp(ids, cases[i].Value.ID)));
                    DA.SetDataList(0, result);
                }
            }
        }

        public override Guid ComponentGuid { get { return new Guid("{396de29d-95f4-4680-a14a-38e6864efd83}"); } }
        protected override Bitmap Icon { get { return Properties.Resources.NodeAttribute; } }
    }
}
